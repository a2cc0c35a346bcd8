/*
 * Each frame, this agent chases the player on the NavMesh, turns to face it on the horizontal
 * plane, and switches its run animation.
 */
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

public class find_player : MonoBehaviour
{
    public GameObject player;
    NavMeshAgent nav;
    public Animator animator;
    void Start()
    {


        nav = GetComponent<NavMeshAgent>();
        // Update compares remainingDistance with this, so the agent stops within 2 units of the
        // player.
        nav.stoppingDistance = 2;
    }

    // Update is called once per frame
    void Update()
    {

        // Keeps this object's own y so LookAt only turns sideways and never tilts.
        Vector3 look_at = new Vector3(player.transform.position.x, this.transform.position.y, player.transform.position.z);
        this.transform.LookAt(look_at);

        nav.SetDestination(player.transform.position);
        // Speed 0 holds it in place.
        if (nav.remainingDistance <= nav.stoppingDistance)
        {

            nav.speed = 0;
            animator.SetBool("isRunning", false);
        }
        else
        {

            nav.speed = 4f;
            animator.SetBool("isRunning", true);
        }


    }



}
