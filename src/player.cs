/*
 * Networked player for a two-player hide-and-seek match. While enabled, each instance adds itself
 * on the server to a static list. Every frame the server measures the distance between the two
 * listed players and writes it to a synced field, whose hook updates the local player's distance
 * display. When they come within 5 units, the server sends a completion RPC. At start the local
 * copy takes over the camera and finds its UI, with the host becoming the hider and the client the
 * seeker. Inspector-wired toggle events switch components on for shared, local or remote copies.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class player : NetworkBehaviour {

	[SerializeField]
	private ToggleEvent onToggleShared;

	[SerializeField]
	private ToggleEvent onToggleLocal;

	[SerializeField]
	private ToggleEvent onToggleRemote;

    public bool hide_bool;

    /// <summary>
    /// Each server write reaches clients, where the hook sync_dist receives the new value.
    /// </summary>
    [SyncVar(hook = "sync_dist")]
    private float dist = 0;

    /// <summary>
    /// Shared by every instance and filled only on the server through OnEnable, so clients never
    /// see entries here.
    /// </summary>
    static List<player> players = new List<player>();
    private bool ad_bool;
    private bool ready;
    private GameObject mainCam;
    private GameObject smooth_cam;
    public GameObject hide_indicator;
    public GameObject seek_indicator;
    public GameObject complete_panel;
    public GameObject getting_closer_img;
    public GameObject distance_text;

    // Use this for initialization
    void Start () {
        EnablePlayer();

    }
    private void Update()
    {
        distance();
    }



    [ServerCallback]
    private void distance()
    {
        if (!NetworkServer.active)
            return;

        print(players.Count);

        // Only acts with exactly two registered players. If either has been destroyed, the last
        // distance is reused.
        if (players.Count == 2)
        {
            if (players[0] != null && players[1] != null)
            {
                dist = Vector3.Distance(players[0].transform.position, players[1].transform.position);
                print(dist);
            }           
            // Called directly because SyncVar hooks run on clients, not on the server, so the
            // host's own display would otherwise never update.
            sync_dist(dist);

            // Stays true every frame while they are close, so the RPC is sent repeatedly. The
            // ad_bool check in Rpccomplete keeps the ad to one showing.
            if (dist < 5)
            {
                Rpccomplete();              
            }
        }
    }

     

    [ClientRpc]
    void Rpccomplete()
    {
        // The RPC runs on every copy of every player on each client, so only the local player's
        // copy touches the screen UI.
        if (isLocalPlayer)
        {
            hide_indicator.SetActive(false);
            seek_indicator.SetActive(false);
            getting_closer_img.SetActive(false);
            complete_panel.SetActive(true);
            complete_panel.transform.GetChild(0).gameObject.SetActive(true);

            // The host is the hider, so being reached counts as losing, and the client seeker
            // wins.
            if (isServer)
            {
                complete_panel.GetComponentInChildren<Text>().text = "You Lose";
            }
            if (!isServer)
            {
                complete_panel.GetComponentInChildren<Text>().text = "You Win";
            }

            if (ad_bool)
            {
                ad_bool = false;
                ads_code.instance.AdMob_Unity();
            }
        }
    }


    void sync_dist(float dis)
    {
        if (isLocalPlayer)
        {
            // ready is set only after EnablePlayer has found the UI objects, so a hook arriving
            // before Start does not use unset references.
            if (ready)
            {
                // The cast truncates, so 12.8 shows as 12.
                int d = (int)dis;

                distance_text.GetComponent<Text>().text = "" + d;

                // Under 20 units shows the warning image, and 20 or more hides it again.
                if (dis < 20)
                {
                    getting_closer_img.SetActive(true);
                    
                }
                if (dis >= 20)
                {
                    getting_closer_img.SetActive(false);
                }
            }

        }
    }

    [ServerCallback]
    void OnEnable()
    {
        if (!NetworkServer.active)
            return;

        // The Contains check stops a re-enabled player from being listed twice.
        if (!players.Contains(this))
            players.Add(this);
    }

    [ServerCallback]
    void OnDisable()
    {
        if (!NetworkServer.active)
            return;

        if (players.Contains(this))
            players.Remove(this);
    }

    /// <summary>
    /// Mirrors EnablePlayer: it gives the scene camera back to the local player and turns the
    /// toggle events off.
    /// </summary>
    void DisablePlayer()
    {
		if (isLocalPlayer) {
			mainCam.SetActive (true);
		}
		onToggleShared.Invoke(false);

		if (isLocalPlayer) {
			onToggleLocal.Invoke(false);
		} else {
			onToggleRemote.Invoke(false);
		}
    }

    void EnablePlayer()
    {
		if (isLocalPlayer) {
			// Objects are found by exact name and path in the scene hierarchy. The scene camera is
			// switched off while the follow camera tracks this player.
			mainCam = GameObject.Find ("_Main Camera");
			mainCam.SetActive (false);
            smooth_cam = Camera.main.gameObject;
            smooth_cam.SetActive(true);

            complete_panel = GameObject.Find("Canvas/complete_panel");
            hide_indicator = GameObject.Find("Canvas/hide_indicator");
            seek_indicator = GameObject.Find("Canvas/seek_indicator");
            getting_closer_img = GameObject.Find("Canvas/getting_closer_img");
            distance_text = GameObject.Find("Canvas/distance_img/distance_text");

            smooth_cam.GetComponent<UnityStandardAssets.Utility.SmoothFollow>().target = gameObject.transform;
            ready = true;
            ad_bool = true;

            if (isServer)
            {
                // The host always hides and a joining client always seeks. This role choice is
                // what decides the win and lose text in Rpccomplete.
                hide_bool = true;

                hide_indicator.SetActive(true);
                seek_indicator.SetActive(false);
                complete_panel.SetActive(false);
            }
            if (!isServer)
            {
                hide_bool = false;

                hide_indicator.SetActive(false);
                seek_indicator.SetActive(true);
                complete_panel.SetActive(false);
            }
        }
        
		onToggleShared.Invoke(true);

		if (isLocalPlayer) {
			onToggleLocal.Invoke(true);
		} else {
			onToggleRemote.Invoke(true);
		}
	}


}
