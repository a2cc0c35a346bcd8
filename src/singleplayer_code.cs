/*
 * Runs a single-player hide-and-seek round against one NavMesh enemy. Start restores time and
 * sound, hides the game panels and shows the role choice. The want_to_hide or want_to_seek buttons
 * then enable the enemy with a chasing or patrolling component and start per-frame distance
 * checks. When the two come within 2 units, the round ends in complete_fun or fail_fun depending
 * on the role. As seeker, a 120-second countdown also calls fail_fun at zero. Both endings freeze
 * time and show at most one ad.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class singleplayer_code : MonoBehaviour {

    public GameObject ask_panel, pause_btn, pause_panel;
    public GameObject complete_panel, seek_img, hide_img;
    public GameObject enemy_player, my_player;
    public GameObject timer_img, distance_img;
    public GameObject joystickbg,joystickfg;
    public GameObject fail_panel;
    public Text distance_text,timer_text;
    private float dist;
    private float currCountdownValue;

    public List<GameObject> playerslist = new List<GameObject>();
    bool startBool, seek_bool, hide_bool;
    bool ad_bool;

    // Use this for initialization
    void Start () {
        // Time.timeScale is global and is left at 0 by pause or round end, so it must be reset
        // when this scene starts.
        Time.timeScale = 1;
        ad_bool = true;

        // A stored 0, or a missing key, gives full volume and 1 mutes. Any other value leaves the
        // volume unchanged.
        if (PlayerPrefs.GetInt("sound")==0)
            AudioListener.volume = 1;
        if (PlayerPrefs.GetInt("sound") == 1)
            AudioListener.volume = 0;


        pause_panel.SetActive(false);

        hide_img.SetActive(false);
        seek_img.SetActive(false);

        distance_img.SetActive(false);
        timer_img.SetActive(false);

        complete_panel.SetActive(false);

        fail_panel.SetActive(false);

        ask_panel.SetActive(true);
        // Order matters: index 0 is the player and index 1 the enemy.
        playerslist.Add(my_player);
        playerslist.Add(enemy_player);

        // Snaps the joystick knob back to its background centre after a 0.2 second delay.
        Invoke("joystick_isu", .2f);

    }

    public void joystick_isu(){
        joystickfg.transform.position = joystickbg.transform.position;
    }




    // Update is called once per frame
    void Update () {
	    if (startBool)
        {
            distance();
        }
	}

    public void want_to_hide()
    {
        hide_img.SetActive(true);
        ask_panel.SetActive(false);
        distance_img.SetActive(true);
        timer_img.SetActive(true);

        startBool = true;
        hide_bool = true;

        // Hiding has no time limit, so the timer shown just above is hidden again.
        timer_img.SetActive(false);
        enemy_player.GetComponent<UnityEngine.AI.NavMeshAgent>().enabled = true;
        enemy_player.GetComponent<find_player>().enabled = true;
    }

    public void want_to_seek()
    {
        seek_img.SetActive(true);
        ask_panel.SetActive(false);
        distance_img.SetActive(true);
        timer_img.SetActive(true);

        startBool = true;
        seek_bool = true;

        StartCoroutine(StartCountdown(120f));

        enemy_player.GetComponent<UnityEngine.AI.NavMeshAgent>().enabled = true;
        enemy_player.GetComponent<patrol>().enabled = true;
    }

    void distance()
    {
        print(playerslist.Count);

        if (playerslist.Count == 2)
        {
            if (playerslist[0] != null && playerslist[1] != null)
            {
                dist = Vector3.Distance(playerslist[0].transform.position, playerslist[1].transform.position);
                // Truncating leaves the under-2 test unchanged: 1.9 becomes 1 and passes, while
                // 2.5 becomes 2 and fails.
                dist = (int)dist;
                print(dist);
                distance_text.text = "" + dist;
            }

            // A seeker reaching the enemy wins, and a hider being reached loses. This keeps firing
            // each frame while they are close, so ad_bool limits the ad.
            if (dist<2 && hide_bool==false)
            {
                complete_fun();
                
            }

            else if (dist < 2 && hide_bool == true)
            {
                fail_fun();
                
            }
        }
    }

    public IEnumerator StartCountdown(float countdownValue = 120)
    {
        currCountdownValue = countdownValue;
        // From 120, the value is shown, then decremented after each one-second wait. When it
        // reaches 0 a seeker fails, and the loop ends once it reaches -1. WaitForSeconds uses
        // scaled time, so pausing halts the count.
        while (currCountdownValue > -1)
        {
            Debug.Log("Countdown: " + currCountdownValue);
            timer_text.text = currCountdownValue.ToString();
            yield return new WaitForSeconds(1.0f);
            currCountdownValue--;

            if (currCountdownValue == 0)
            {
                if (seek_bool)
                {
                    fail_fun();
                    
                }
            }

        }
    }

    public void pause_fun()
    {
        // A time scale of 0 freezes scaled-time movement and the countdown until resume_btn sets
        // it back to 1.
        Time.timeScale = 0;
        pause_panel.SetActive(true);

        joystick_isu();

        ads_code.instance.AdMob_Unity();
    }

    public void home_fun()
    {
        // Loads build index 0. restart_fun below loads build index 3.
        SceneManager.LoadScene(0);
        ads_code.instance.AdMob_Unity();
    }

    public void restart_fun()
    {
        SceneManager.LoadScene(3);
    }

    public void resume_btn()
    {
        Time.timeScale = 1;
        pause_panel.SetActive(false);
    }

    public void complete_fun()
    {
        joystick_isu();

        Time.timeScale = 0;
        pause_panel.SetActive(false);

        hide_img.SetActive(false);
        seek_img.SetActive(false);

        distance_img.SetActive(false);
        timer_img.SetActive(false);


        complete_panel.SetActive(true);

        // Shared with fail_fun, so only the first ending in a round shows an ad, even though
        // distance() calls these every frame.
        if (ad_bool)
        {
            ad_bool = false;
            ads_code.instance.AdMob_Unity();
        }
    }

    public void fail_fun()
    {
        joystick_isu();


        Time.timeScale = 0;
        pause_panel.SetActive(false);

        hide_img.SetActive(false);
        seek_img.SetActive(false);

        distance_img.SetActive(false);
        timer_img.SetActive(false);

        fail_panel.SetActive(true);

        if (ad_bool)
        {
            ad_bool = false;
            ads_code.instance.AdMob_Unity();
        }
    }
}
