/*
 * Drives a NavMeshAgent around the assigned points in an endless loop, starting it running toward
 * the first point and handing it the next one each time it gets within half a unit of the current
 * one.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class patrol : MonoBehaviour
{
    public Transform[] points;
    private int destPoint = 0;
    private UnityEngine.AI.NavMeshAgent agent;
    public Animator animator;

    void Start()
        {
            agent = GetComponent<UnityEngine.AI.NavMeshAgent>();
            // With autobraking off, the agent keeps its speed through each point instead of
            // slowing on arrival.
            agent.autoBraking = false;
            animator.SetBool("isRunning", true);
            agent.speed = 4;
            GotoNextPoint();
         
        }
        void GotoNextPoint()
        {

            if (points.Length == 0)
            {
                return;
            }
            agent.destination = points[destPoint].position;
            // The index wraps: with three points the order is 0, 1, 2, 0, and so on.
            destPoint = (destPoint + 1) % points.Length;
            
        }

        void Update()
        {
            if (!agent.pathPending && agent.remainingDistance < 0.5f)
            {
                GotoNextPoint();
            }        

     
        }
    }
