// The start: plays Unity's part for the game in src/, and no more. It builds each scene when it is
// loaded, wired as Unity's inspector would wire it, runs the frames, reads one command a line from
// standard input, runs a frame after each and prints the screen.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.Utility;

static class Game
{
    /// <summary>
    /// The scene's script; Run's default case calls its public parameterless methods as button
    /// commands. It is null in scene 1, where such commands are unknown.
    /// </summary>
    static MonoBehaviour script;
    static GameObject canvas, me, other;
    /// <summary>
    /// Whether multiplayer players are built as server; "guest" clears it and Build resets it to
    /// true after making the players, so it lasts one match.
    /// </summary>
    static bool host = true;
    internal static bool quit;

    static Game()
    {
        // Engine.Frame calls Build with the new index after destroying the old scene's unkept root
        // objects.
        SceneManager.build = Build;
        Application.quitting += () => quit = true;
    }

    static void Main()
    {
        Console.Write(Open());
        // Ends at end of input or once the game quits.
        for (string line; !quit && (line = Console.ReadLine()) != null;) Console.Write(Run(line));
    }

    // Starts the game at its main menu.
    internal static string Open() => Run("leave");

    internal static string Run(string command)
    {
        // The appended empty word keeps words[0] valid on a blank line, which then falls to the
        // default case as unknown; a missing number reaches float.Parse as "" and throws.
        var words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries).Append("").ToArray();
        float Number(int i) => float.Parse(words[i], CultureInfo.InvariantCulture);
        int frames = 1;
        switch (words[0])
        {
            // The key is down for the first frame only, since the frame loop clears Input.down
            // after each frame.
            case "escape": Input.down = KeyCode.Escape; break;
            // Seconds at 30 frames each, rounded: "wait 0.5" runs 15 frames.
            case "wait": frames = (int)MathF.Round(Number(1) * 30); break;
            case "offline": Application.internetReachability = NetworkReachability.NotReachable; break;
            case "online": Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork; break;
            case "guest": host = false; break;
            case "leave": SceneManager.LoadScene(0); break;
            case "me":
            case "other":
                var who = words[0] == "me" ? me : other;
                // Object's bool conversion treats a null or destroyed object as absent.
                if (!who) return "no " + words[0] + " in this scene\n";
                var to = new Vector3(Number(1), 0, Number(2));
                // A phone's joystick: moving the user's character pushes the knob off its base.
                if (who == me && GameObject.Find("joystickfg") is GameObject knob)
                    knob.transform.position = knob.transform.parent.position + (to - me.transform.position);
                // Moved after the knob, whose offset is taken from the character's old position;
                // "me 3 0" from the origin puts the knob 3 units right of its base.
                who.transform.position = to;
                break;
            default:
                // Only methods declared on the script's own class match, by the first word;
                // further words are ignored, e.g. "sound_off" calls the menu script's sound_off().
                var button = script?.GetType().GetMethod(words[0], BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly, Type.EmptyTypes);
                if (button == null) return "unknown command: " + command + "\n";
                button.Invoke(script, null);
                break;
        }
        // A frame that loads a scene is followed by one more, in which the new scene starts.
        for (bool loaded = false; frames-- > 0 || loaded;) { loaded = Engine.Frame(); Input.down = null; }
        return Screen();
    }

    static string Screen()
    {
        var screen = new StringBuilder($"scene {SceneManager.index}  time {Time.timeScale}  volume {AudioListener.volume}\n");
        // Depth-first under the canvas, skipping the canvas itself and every object not active in
        // the hierarchy, so a hidden panel hides its children; text objects add their text in
        // quotes.
        foreach (var t in canvas.transform.Tree().Skip(1).Where(t => t.gameObject.activeInHierarchy))
            screen.Append(Path(t) + (t.GetComponent<Text>() is Text text ? " \"" + text.text + "\"" : "") + "\n");
        foreach (var c in new[] { me, other }.Where(c => c))
            screen.Append(c.name + " " + c.transform.position + (c.GetComponent<Animator>() is Animator a ? " isRunning " + a.GetBool("isRunning") : "") + "\n");
        return screen.ToString();
    }

    static string Path(Transform t) => t.parent == null ? t.gameObject.name : Path(t.parent) + "/" + t.gameObject.name;

    static GameObject Ui(string name, GameObject parent = null, bool active = true)
    {
        var ui = new GameObject(name);
        ui.transform.SetParent((parent ?? canvas).transform);
        ui.SetActive(active);
        return ui;
    }

    // Sets each public field of the script to the scene's object of that name, as the inspector does.
    static T Wire<T>(T script) where T : MonoBehaviour
    {
        // Only fields declared on T; the newest object of that name wins, and a field not of type
        // GameObject gets that object's first component of its type, or null. Unmatched fields
        // keep their value.
        foreach (var f in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
            if (GameObject.all.LastOrDefault(g => g.name == f.Name) is GameObject g)
                f.SetValue(script, f.FieldType == typeof(GameObject) ? g : g.GetComponent(f.FieldType));
        return script;
    }

    static void Build(int index)
    {
        canvas = new GameObject("Canvas");
        me = other = null;
        script = null;
        // Scene 0, the main menu; quit_panel, sound_on_btn and policyPanel start hidden.
        if (index == 0)
        {
            Ui("internet_check_panel");
            Ui("quit_panel", active: false);
            Ui("sound_off_btn");
            Ui("sound_on_btn", active: false);
            Ui("policyPanel", active: false);
            // The script comes last so Wire finds every object built above.
            script = Wire(new GameObject("mainmenu").AddComponent<mainmenu_game>());
        }
        if (index == 3)
        {
            foreach (var name in new[] { "ask_panel", "pause_btn", "pause_panel", "complete_panel", "fail_panel", "seek_img", "hide_img" }) Ui(name);
            Ui("timer_text", Ui("timer_img")).AddComponent<Text>();
            Ui("distance_text", Ui("distance_img")).AddComponent<Text>();
            Ui("joystickfg", Ui("joystickbg"));
            me = new GameObject("my_player");
            // The enemy starts at (10, 0, 10), 14.14 units from my_player at the origin.
            other = new GameObject("enemy_player") { transform = { position = new Vector3(10, 0, 10) } };
            var animator = other.AddComponent<Animator>();
            // The agent and both behaviours are switched off right after being added, so the
            // engine calls none of their Start or Update until they are enabled.
            other.AddComponent<NavMeshAgent>().enabled = false;
            var chase = other.AddComponent<find_player>();
            (chase.enabled, chase.player, chase.animator) = (false, me, animator);
            var walk = other.AddComponent<patrol>();
            (walk.enabled, walk.animator) = (false, animator);
            walk.points = new[] { (20, 10), (20, 30), (0, 30) }
                .Select(p => new GameObject("waypoint") { transform = { position = new Vector3(p.Item1, 0, p.Item2) } }.transform).ToArray();
            script = Wire(new GameObject("singleplayer").AddComponent<singleplayer_code>());
        }
        if (index == 1)
        {
            // The lobby manager keeps itself across scenes and, on this one process, plays the server.
            UnityEngine.Object.DontDestroyOnLoad(new GameObject("lobby") { tag = "lobby" });
            NetworkServer.active = true;
            // Both cameras are tagged MainCamera; Camera.main returns _Main Camera, the first
            // enabled one added.
            new GameObject("_Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
            var follow = new GameObject("follow_camera") { tag = "MainCamera" };
            follow.AddComponent<Camera>();
            follow.AddComponent<SmoothFollow>();
            Ui("text", Ui("complete_panel"), false).AddComponent<Text>();
            foreach (var name in new[] { "hide_indicator", "seek_indicator", "getting_closer_img" }) Ui(name);
            Ui("distance_text", Ui("distance_img")).AddComponent<Text>();
            me = Player("me", 0, true);
            other = Player("other", 30, false);
            host = true;
        }
    }

    // A spawned player; each of its toggle events switches a child object of the same name.
    static GameObject Player(string name, float x, bool local)
    {
        var body = new GameObject(name) { tag = "Player", transform = { position = new Vector3(x, 0, 0) } };
        var p = body.AddComponent<player>();
        (p.isLocalPlayer, p.isServer) = (local, host);
        // Each toggle event's listener is SetActive on a child named after the event, built
        // inactive, so invoking it with true shows, e.g., me/onToggleLocal.
        foreach (var e in new[] { "onToggleShared", "onToggleLocal", "onToggleRemote" })
            ((ToggleEvent)typeof(player).GetField(e, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(p)).AddListener(Ui(e, body, false).SetActive);
        return body;
    }
}
