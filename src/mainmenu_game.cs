/*
 * Drives the main menu: Start clears leftover lobby and Player objects, applies the saved sound
 * choice and shows the policy panel on first launch. Buttons load scenes, toggle sound, share,
 * open the store page, and show or hide panels. Escape opens the quit panel, and ad_bool lets the
 * ads call run only once until enjoy_more resets it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class mainmenu_game : MonoBehaviour
{

    public GameObject internet_check_panel, quit_panel, sound_off_btn, sound_on_btn, policyPanel;
    bool ad_bool;

    void Start()
    {
        // Undoes any pause left at timeScale 0.
        Time.timeScale = 1;
        ad_bool = true;
        internet_check_panel.SetActive(false);
        if (GameObject.FindGameObjectWithTag("lobby"))
        {
            Destroy(GameObject.FindGameObjectWithTag("lobby"));
        }

        if (GameObject.FindGameObjectWithTag("Player"))
        {
            Destroy(GameObject.FindGameObjectWithTag("Player"));
        }


        // A sound value of 0, which is also the value when the key is unset, means on and 1 means
        // off; any other value leaves the volume as it is.
        if (PlayerPrefs.GetInt("sound") == 0)
        {
            AudioListener.volume = 1;
        }
        if (PlayerPrefs.GetInt("sound") == 1)
        {
            AudioListener.volume = 0;
        }


        // first_time is set before the panel is shown, so the panel appears only on first launch
        // or after delete.
        if (PlayerPrefs.GetInt("first_time") == 0)
        {
            PlayerPrefs.SetInt("first_time", 1);
            policyPanel.SetActive(true);

        }


    }


    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            quit_fun();
            if (ad_bool == true)
            {
                ad_bool = false;
                ads_code.instance.AdMob_Unity();
            }

        }
    }

    public void delete()
    {
        // Clears sound and first_time too, so the next Start acts like a first launch.
        PlayerPrefs.DeleteAll();
    }

    public void policy_panel_off()
    {
        policyPanel.SetActive(false);

    }
    public void open_single_player_scene()
    {

        SceneManager.LoadScene(3);
    }

    public void open_multi_player_scene()
    {
        // Scene 1 is loaded only if a network is reachable; otherwise the panel is shown.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Debug.Log("Error. Check internet connection!");
            internet_check_panel.SetActive(true);

        }
        else
        {
            SceneManager.LoadScene(1);
        }


    }
    public void internet_check_panel_off()
    {
        internet_check_panel.SetActive(false);

    }
    public void quit_fun()
    {
        quit_panel.SetActive(true);
    }
    public void leave_us()
    {
        Application.Quit();
    }
    public void enjoy_more()
    {
        ad_bool = true;
        quit_panel.SetActive(false);
    }
    public void share()
    {

        SocialNetworks.ShareURL("Lets Play Multiplayer Hide and Seek", "https://play.google.com/store/apps/details?id=com.milevio.multiplayer.hide.seek");
    }

    public void more_apps()
    {
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.milevio.multiplayer.hide.seek");
    }
    public void sound_on()
    {
        PlayerPrefs.SetInt("sound", 0);
        sound_off_btn.SetActive(true);
        sound_on_btn.SetActive(false);
        AudioListener.volume = 1;
    }
    public void sound_off()
    {
        PlayerPrefs.SetInt("sound", 1);
        sound_off_btn.SetActive(false);
        sound_on_btn.SetActive(true);
        AudioListener.volume = 0;
    }
}
