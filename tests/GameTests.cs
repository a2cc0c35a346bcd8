// One test a job of ../shared/jobs.md, played through the example's commands as a user would.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.AI;
using UnityStandardAssets.Utility;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Every test shares the static game, engine and ad state, which is why the assembly turns off
/// parallel test runs; the constructor resets what each test relies on.
/// </summary>
public class GameTests
{
    /// <summary>
    /// Captures Debug.Log, which writes to standard error.
    /// </summary>
    readonly StringWriter log = new StringWriter();
    /// <summary>
    /// The ad count when the test began; the ad service's instance is static and keeps counting
    /// across tests, so Ads gives this test's ads only.
    /// </summary>
    readonly int ads;
    readonly string first;

    // Each test starts the game anew, on its first launch, with the internet up.
    public GameTests()
    {
        Console.SetError(log);
        // Clearing also rewrites the prefs file, so no setting carries over from an earlier test.
        PlayerPrefs.DeleteAll();
        // "offline" in an earlier test would otherwise carry over.
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        // Starts each test from the main menu.
        first = Game.Open();
        ads = ads_code.instance.shown;
    }

    static string Play(params string[] commands)
    {
        string screen = null;
        // Runs each command in order and returns only the last screen.
        foreach (var command in commands) screen = Game.Run(command);
        return screen;
    }

    int Ads => ads_code.instance.shown - ads;
    static GameObject Enemy => GameObject.Find("enemy_player");
    /// <summary>
    /// Exact comparison: Vector3 has no custom Equals, so the struct's fields must match exactly.
    /// </summary>
    static bool KnobOnBase => GameObject.Find("joystickfg").transform.position.Equals(GameObject.Find("joystickbg").transform.position);

    [Fact]
    public void Opening_the_menu_resets_time_hides_the_internet_panel_removes_match_leftovers_and_applies_saved_data()
    {
        // Saved data was just cleared, so this is a first launch and the policy panel shows.
        Assert.StartsWith("scene 0  time 1  volume 1\nCanvas/sound_off_btn\nCanvas/policyPanel\n", first);
        // After sound_off, a round, pause and home, the menu shows time scale 1 again with volume
        // 0.
        Assert.Equal("scene 0  time 1  volume 0\nCanvas/sound_off_btn\n", Play("sound_off", "open_single_player_scene", "pause_fun", "home_fun"));
        Play("open_multi_player_scene");
        // A kept Player-tagged object, as a match could leave behind; leaving for the menu must
        // remove it along with the lobby.
        UnityEngine.Object.DontDestroyOnLoad(new GameObject("left") { tag = "Player" });
        Play("leave");
        Assert.Null(GameObject.FindGameObjectWithTag("lobby"));
        Assert.Null(GameObject.FindGameObjectWithTag("Player"));
    }

    [Fact]
    public void Policy_panel_closes_and_deleting_saved_data_shows_it_again_with_sound_on()
    {
        Assert.DoesNotContain("policyPanel", Play("policy_panel_off", "leave"));
        // delete clears saved data, so the next menu shows the policy panel again and volume
        // returns to 1.
        var screen = Play("sound_off", "delete", "leave");
        Assert.Contains("Canvas/policyPanel", screen);
        Assert.Contains("volume 1", screen);
    }

    [Fact]
    public void Sound_buttons_save_the_setting_swap_and_set_the_volume()
    {
        // Sound off is saved as 1 and swaps in sound_on_btn; sound on saves 0.
        Assert.Equal("scene 0  time 1  volume 0\nCanvas/sound_on_btn\n", Play("policy_panel_off", "sound_off"));
        Assert.Equal(1, PlayerPrefs.GetInt("sound"));
        Assert.Equal("scene 0  time 1  volume 1\nCanvas/sound_off_btn\n", Play("sound_on"));
        Assert.Equal(0, PlayerPrefs.GetInt("sound"));
    }

    [Fact]
    public void Single_player_opens_scene_3() => Assert.StartsWith("scene 3", Play("open_single_player_scene"));

    [Fact]
    public void Multiplayer_needs_the_internet()
    {
        // Offline, the multiplayer button keeps scene 0 and shows the internet panel.
        Assert.Contains("scene 0  time 1  volume 1\nCanvas/internet_check_panel\n", Play("offline", "open_multi_player_scene"));
        Assert.DoesNotContain("internet_check_panel", Play("internet_check_panel_off"));
        Assert.StartsWith("scene 1", Play("online", "open_multi_player_scene"));
    }

    [Fact]
    public void Escape_shows_the_quit_panel_with_one_ad_until_enjoy_more_and_leave_us_quits()
    {
        Assert.Contains("Canvas/quit_panel", Play("escape", "escape"));
        Assert.Equal(1, Ads);
        Assert.DoesNotContain("quit_panel", Play("enjoy_more"));
        Assert.Contains("Canvas/quit_panel", Play("escape"));
        Assert.Equal(2, Ads);
        Play("leave_us");
        Assert.True(Game.quit);
    }

    [Fact]
    public void Share_and_more_apps_hand_on_the_store_link()
    {
        Play("share", "more_apps");
        const string link = "https://play.google.com/store/apps/details?id=com.milevio.multiplayer.hide.seek";
        Assert.Contains("share sheet: Lets Play Multiplayer Hide and Seek " + link, log.ToString());
        Assert.Contains("OpenURL " + link, log.ToString());
    }

    [Fact]
    public void Round_opens_on_the_ask_panel_with_the_saved_sound_setting()
    {
        // Saved before the round opens, so it starts with volume 0.
        PlayerPrefs.SetInt("sound", 1);
        Assert.Contains("scene 3  time 1  volume 0\nCanvas/ask_panel\nCanvas/pause_btn\nCanvas/joystickbg\nCanvas/joystickbg/joystickfg\nmy_player",
            Play("open_single_player_scene"));
    }

    [Fact]
    public void Hiding_the_enemy_turns_runs_and_catches_the_user_with_one_ad()
    {
        var screen = Play("open_single_player_scene", "want_to_hide", "wait 1");
        Assert.Contains("Canvas/hide_img\nCanvas/distance_img\nCanvas/distance_img/distance_text \"10\"", screen);
        Assert.Contains("isRunning True", screen);
        Assert.Equal(4, Enemy.GetComponent<NavMeshAgent>().speed);
        // The enemy at (10, 0, 10) faces my_player at the origin: (-10, 0, -10) over 14.142 gives
        // (-0.7071, 0, -0.7071), compared within a tolerance.
        Assert.True(Vector3.Distance(Enemy.transform.forward, new Vector3(-0.7071f, 0, -0.7071f)) < 0.001f);
        // my_player moves to (-3, 0, 0), then 4 seconds, 120 frames, pass.
        screen = Play("me -3 0", "wait 4");
        Assert.Contains("time 0  volume 1\nCanvas/pause_btn\nCanvas/fail_panel\n", screen);
        Assert.Contains("isRunning False", screen);
        Assert.Equal(0, Enemy.GetComponent<NavMeshAgent>().speed);
        Assert.True(KnobOnBase);
        Assert.Equal(1, Ads);
    }

    [Fact]
    public void Seeking_the_enemy_patrols_in_a_loop_and_is_found_with_one_ad()
    {
        var screen = Play("open_single_player_scene", "want_to_seek", "wait 15");
        // The countdown shows 105 after 15 seconds; with 1 after 119 seconds below, it counts down
        // from 120.
        Assert.Contains("Canvas/seek_img\nCanvas/timer_img\nCanvas/timer_img/timer_text \"105\"\nCanvas/distance_img\n", screen);
        Assert.Equal(Enemy.GetComponent<patrol>().points[0].position, Enemy.GetComponent<NavMeshAgent>().destination);
        var at = Enemy.transform.position;
        // One unit from the enemy along x; the invariant format keeps the decimal point that Run
        // parses.
        screen = Play(FormattableString.Invariant($"me {at.x + 1} {at.z}"), "wait 1");
        Assert.Contains("time 0  volume 1\nCanvas/pause_btn\nCanvas/complete_panel\n", screen);
        Assert.True(KnobOnBase);
        Assert.Equal(1, Ads);
    }

    [Fact]
    public void Seeking_fails_when_the_countdown_reaches_0()
    {
        Assert.Contains("timer_text \"1\"", Play("open_single_player_scene", "want_to_seek", "wait 119"));
        Assert.Contains("time 0  volume 1\nCanvas/pause_btn\nCanvas/fail_panel\n", Play("wait 1"));
    }

    [Fact]
    public void Pause_stops_time_with_an_ad_and_the_knob_goes_back_at_start_and_pause()
    {
        // Moving my_player 3 units from the origin puts the knob 3 units off its base.
        Play("open_single_player_scene", "me 3 0");
        Assert.False(KnobOnBase);
        Play("want_to_seek", "wait 1");
        Assert.True(KnobOnBase);
        // With time scale 0 each frame's deltaTime is 0, so three seconds of frames leave the
        // timer at 119; resuming and waiting one second brings it to 118.
        var screen = Play("me 0 0", "pause_fun", "wait 3");
        Assert.Contains("time 0  volume 1\nCanvas/pause_btn\nCanvas/pause_panel\nCanvas/seek_img\nCanvas/timer_img\nCanvas/timer_img/timer_text \"119\"", screen);
        Assert.True(KnobOnBase);
        Assert.Equal(1, Ads);
        Assert.Contains("timer_text \"118\"", Play("resume_btn", "wait 1"));
    }

    [Fact]
    public void Home_loads_the_menu_with_an_ad_and_restart_a_fresh_round()
    {
        Play("open_single_player_scene", "want_to_hide", "wait 1", "pause_fun");
        Assert.Contains("time 1  volume 1\nCanvas/ask_panel\n", Play("restart_fun"));
        // A second restart puts the enemy back at its start, not running.
        Assert.Contains("enemy_player (10.00, 0.00, 10.00) isRunning False", Play("restart_fun"));
        Assert.StartsWith("scene 0", Play("home_fun"));
        Assert.Equal(2, Ads);
    }

    [Fact]
    public void Host_hides_guest_seeks_and_the_camera_follows_the_local_player()
    {
        Assert.Contains("Canvas/hide_indicator\nCanvas/distance_img", Play("open_multi_player_scene"));
        Assert.Same(GameObject.Find("me").transform, GameObject.Find("follow_camera").GetComponent<SmoothFollow>().target);
        // Shared children show on both players, local ones only on me and remote ones only on
        // other.
        foreach (var (toggle, on) in new[] { ("me/onToggleShared", true), ("me/onToggleLocal", true), ("me/onToggleRemote", false),
                                             ("other/onToggleShared", true), ("other/onToggleLocal", false), ("other/onToggleRemote", true) })
            Assert.Equal(on, GameObject.Find(toggle) != null);
        Assert.Contains("Canvas/seek_indicator\nCanvas/distance_img", Play("leave", "guest", "open_multi_player_scene"));
    }

    [Fact]
    public void Distance_shows_whole_units_and_the_closer_image_under_20()
    {
        // other at (19.7, 0, 0), 19.7 units from me at the origin, shows 19, whole units rounded
        // down, and the closer image shows below 20; at exactly 20 it does not.
        Assert.Contains("Canvas/getting_closer_img\nCanvas/distance_img\nCanvas/distance_img/distance_text \"19\"", Play("open_multi_player_scene", "other 19.7 0"));
        Assert.Contains("Canvas/hide_indicator\nCanvas/distance_img\nCanvas/distance_img/distance_text \"20\"", Play("other 20 0"));
    }

    [Fact]
    public void Within_5_units_the_host_loses_and_the_guest_wins_with_one_ad_each_match()
    {
        // 4.9 units apart: within 5, so the host, who hides, loses.
        var screen = Play("open_multi_player_scene", "other 4.9 0", "wait 1");
        Assert.Contains("volume 1\nCanvas/complete_panel\nCanvas/complete_panel/text \"You Lose\"\nCanvas/distance_img\n", screen);
        Assert.Equal(1, Ads);
        // As guest, me moves to (26, 0, 0), 4 units from other at x 30, and wins.
        screen = Play("leave", "guest", "open_multi_player_scene", "me 26 0", "wait 1");
        Assert.Contains("volume 1\nCanvas/complete_panel\nCanvas/complete_panel/text \"You Win\"\nCanvas/distance_img\n", screen);
        Assert.Equal(2, Ads);
    }
}
