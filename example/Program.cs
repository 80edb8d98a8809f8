// The start: does the engine's part. Loads "MainMenu", then reads one command a line from standard input,
// feeds it to the engine stand-in as input, steps frames (60 fps) and prints the game's log.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using Object = UnityEngine.Object;

/// <summary>
/// Most commands put input into the engine and then step frames so the game reacts before the next
/// line is read; only show reads state without stepping.
/// </summary>
public static class Program
{
    /// <summary>Where the saved preferences live unless the first argument names another file.</summary>
    public static readonly string DefaultPrefsFile = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "DetectiveGame", "PlayerPrefs.txt");

    public static void Main(string[] args)
    {
        // Log lines are indented by two spaces, so they stand apart from the echoed "> " commands
        // and the "  ? " error lines.
        Engine.LogWriter = line => Console.WriteLine("  " + line);
        // The prefs file is chosen before Scenes.Register and the first load, so everything after
        // this line reads and writes the same file.
        Engine.PrefsFile = args.Length > 0 ? args[0] : DefaultPrefsFile;
        Scenes.Register();
        Engine.LoadScene("MainMenu");
        // One step after loading lets the menu's objects run once before the command list is
        // printed and the first line is read.
        Engine.Step();
        Console.WriteLine("MainMenu loaded. Commands: key|hold|release <Key>, mouse <x> <y>, look <dx> <dy>, aim <object>, walk <object>, click [<name>], type <text>, wait <seconds>, show, quit");
        string line;
        // The loop ends on the game's own quit request, on end of input (ReadLine returns null),
        // or on the quit command below.
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            // Blank lines and lines starting with # are skipped without an echo, so a command file
            // can carry its own notes.
            if (line.Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            if (line == "quit") break;
            // Only malformed-input errors are caught and reported, and the loop goes on; any other
            // exception leaves Main.
            try { Run(line); }
            catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException) { Console.WriteLine("  ? " + e.Message); }
        }
        if (Engine.QuitRequested) Console.WriteLine("The game quit.");
        // Preferences are saved on every way out of the loop: quit, end of input, or the game
        // quitting.
        PlayerPrefs.Save();
    }

    static void Run(string line)
    {
        // Splitting into at most two parts keeps the argument whole, so "type hello world" passes
        // "hello world" and "click Start Button" looks for "Start Button".
        string[] w = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        string arg = w.Length > 1 ? w[1].Trim() : "";
        // Every token becomes a float, and one that fails to parse becomes 0, so "mouse 10 x"
        // moves to (10, 0). Fewer than two numbers makes v[1] throw IndexOutOfRangeException,
        // which Main reports.
        float[] v = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(s => float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : 0f).ToArray();
        switch (w[0])
        {
            case "key": Engine.PressKey(Key(arg)); Engine.Step(); Engine.Step(); break;
            case "hold": Engine.HoldKey(Key(arg)); Engine.Step(); break;
            case "release": Engine.ReleaseKey(Key(arg)); Engine.Step(); break;
            // mouse sets an absolute screen position, while look passes a relative delta to turn
            // the view.
            case "mouse": Engine.MoveMouseTo(new Vector2(v[0], v[1])); Engine.Step(); break;
            case "look": Engine.MoveMouse(v[0], v[1]); Engine.Step(); break;
            case "aim": Aim(Find(arg)); Engine.Step(); break;
            // walk steps frames itself through RunUntil, so it has no Step here.
            case "walk": Walk(Find(arg)); break;
            case "click":
                // With no name the click lands wherever the mouse already is. An object with a
                // RectTransform is clicked as UI, and anything else is clicked at the screen point
                // where a camera sees it.
                if (arg == "") Engine.Click();
                else if (Find(arg).transform is RectTransform) Engine.ClickUI(Find(arg));
                else Engine.ClickAt(Seen(Find(arg).transform.position));
                Engine.Step();
                break;
            case "type": Engine.TypeText(arg); Engine.Step(); break;
            // wait parses strictly instead of using the lenient v, so a bad number throws
            // FormatException and is reported instead of waiting 0 seconds.
            case "wait": Engine.Run(float.Parse(arg, CultureInfo.InvariantCulture)); break;
            case "show": Show(); break;
            // The ArgumentException is caught in Main, so an unknown word is reported and reading
            // goes on.
            default: throw new ArgumentException("unknown command " + w[0]);
        }
    }

    /// <summary>Where a point in the room shows on screen: through a close-up's own camera when one is on and sees it (it decides the mouse, as in Unity), else the main camera.</summary>
    static Vector2 Seen(Vector3 point)
    {
        // Enabled cameras other than the main one are tried first, in no fixed order, and the
        // first that has the point in view decides.
        foreach (Camera cam in Object.FindObjectsByType<Camera>(FindObjectsSortMode.None).Where(c => c.enabled && c != Camera.main))
        {
            Vector3 p = cam.WorldToScreenPoint(point);
            if (InView(p)) return p;
        }
        // The main camera is the fallback even when the point is off its screen, so the result can
        // lie outside the window.
        return Camera.main.WorldToScreenPoint(point);
    }

    /// <summary>True for a screen point (z the depth) in front of its camera and on the screen.</summary>
    static bool InView(Vector3 p) => p.z > 0 && p.x >= 0 && p.x <= Screen.width && p.y >= 0 && p.y <= Screen.height;

    /// <summary>
    /// Parsing ignores case, so "key escape" and "key Escape" both work; an unknown name throws
    /// ArgumentException.
    /// </summary>
    static KeyCode Key(string name) => Enum.Parse<KeyCode>(name, true);

    /// <summary>
    /// Only active objects are searched, and with duplicate names the unsorted search decides which
    /// one is found.
    /// </summary>
    static GameObject Find(string name) =>
        Object.FindObjectsByType<Transform>(FindObjectsSortMode.None).Select(t => t.gameObject).FirstOrDefault(g => g.name == name)
        ?? throw new ArgumentException("no active object named " + name);

    /// <summary>Turns the view onto an object: the player's body turns to it and the head holding the camera tilts; before the player holds the camera, the camera itself turns.</summary>
    public static void Aim(GameObject target)
    {
        Camera cam = Camera.main;
        PlayerMovement player = PlayerMovement.Instance;
        // Engine.AimAt takes over when there is no player, when the camera is not under the
        // player, or when the camera hangs straight off the player with no head object between
        // them.
        if (player == null || !cam.transform.IsChildOf(player.transform) || cam.transform.parent == player.transform) { Engine.AimAt(target); return; }
        Vector3 d = target.transform.position - cam.transform.position;
        // Yaw comes from the horizontal offset: for d = (1, 0, 1), Atan2(1, 1) gives 45 degrees.
        player.transform.rotation = Quaternion.Euler(0, Mathf.Atan2(d.x, d.z) * Mathf.Rad2Deg, 0);
        // Pitch is negated because a positive X rotation tilts the view down. For d = (0, 1, 1)
        // the head gets -45 and looks up.
        cam.transform.parent.localRotation = Quaternion.Euler(-Mathf.Atan2(d.y, new Vector2(d.x, d.z).magnitude) * Mathf.Rad2Deg, 0, 0);
    }

    /// <summary>Walks the player up to an object, as a player holding W while facing it, and stops within reach, facing it.</summary>
    public static void Walk(GameObject target)
    {
        Transform player = PlayerMovement.Instance.transform;
        // Distance is measured in the floor plane and ignores height, so a photo on a shelf counts
        // as reached when the player stands beside it.
        float Distance() { Vector3 d = target.transform.position - player.position; return new Vector2(d.x, d.z).magnitude; }
        Engine.HoldKey(KeyCode.W);
        // Aiming again every frame keeps W pointed at the target. Walking stops under 1.5 units or
        // when RunUntil's limit of 10 runs out, whichever comes first.
        Engine.RunUntil(() => { Aim(target); return Distance() < 1.5f; }, 10);
        Engine.ReleaseKey(KeyCode.W);
        // The last aim comes after W is released and a frame has passed, so the player ends facing
        // the target from where it stopped.
        Engine.Step();
        Aim(target);
        Engine.Step();
    }

    /// <summary>The active scene, the player and settings, the UI showing on screen and the texts showing.</summary>
    static void Show()
    {
        string head = $"  scene {SceneManager.GetActiveScene().name}, time {Time.time:0.0}s, timeScale {Time.timeScale}, cursor {(Cursor.lockState == CursorLockMode.Locked ? "locked" : "free")}";
        PlayerMovement player = PlayerMovement.Instance;
        if (Camera.main != null) head += $", camera at ({Camera.main.transform.position.x:0.0}, {Camera.main.transform.position.y:0.0}, {Camera.main.transform.position.z:0.0})";
        if (player != null)
            head += $", player at ({player.transform.position.x:0.0}, {player.transform.position.z:0.0}) movement {(player.enabled ? "on" : "off")}, interaction {(player.GetComponent<PlayerInteract>().enabled && !PlayerState.IsInteracting ? "on" : "off")}";
        Console.WriteLine(head);
        // What the player sees and hears of the room: the object under the crosshair, the lights on, the sounds and videos playing.
        var room = new List<string>();
        // The ray has no length limit; when it hits nothing, no "looking at" entry appears.
        if (Camera.main != null && Physics.Raycast(Camera.main.transform.position, Camera.main.transform.forward, out RaycastHit hit))
            room.Add($"looking at {hit.collider.name} ({hit.distance:0.0} m)");
        var lights = Object.FindObjectsByType<Light>(FindObjectsSortMode.None).Where(l => l.enabled).Select(l => $"{l.name} {l.intensity:0.00}").ToList();
        if (lights.Count > 0) room.Add("lights " + string.Join(", ", lights));
        var sounds = Object.FindObjectsByType<AudioSource>(FindObjectsSortMode.None).Where(a => a.isPlaying).Select(a => $"{a.name} {a.clip.name} vol {a.volume:0.00}")
            .Concat(Object.FindObjectsByType<VideoPlayer>(FindObjectsSortMode.None).Where(vp => vp.isPlaying).Select(vp => $"{vp.name} video")).ToList();
        if (sounds.Count > 0) room.Add("playing " + string.Join(", ", sounds));
        var outlined = Object.FindObjectsByType<Outline>(FindObjectsSortMode.None).Where(o => o.enabled).Select(o => o.name).ToList();
        if (outlined.Count > 0) room.Add("outlined " + string.Join(", ", outlined));
        // Animators at the usual speed of 1 are left out; only slowed, sped-up or stopped ones are
        // listed.
        foreach (Animator an in Object.FindObjectsByType<Animator>(FindObjectsSortMode.None).Where(an => an.enabled && an.speed != 1f))
            room.Add($"{an.name} animates at speed {an.speed:0.00}");
        // Every camera other than the main one is listed, enabled or not, with its place, rotation
        // and field of view.
        foreach (Camera c in Object.FindObjectsByType<Camera>(FindObjectsSortMode.None).Where(c => c != Camera.main))
            room.Add($"{c.name} at {V(c.transform.position)} turned {V(c.transform.eulerAngles)} fov {c.fieldOfView:0.0}");
        if (room.Count > 0) Console.WriteLine("  " + string.Join("; ", room));
        SettingsManager settings = Object.FindAnyObjectByType<SettingsManager>();
        // This line prints only when both mixer parameters exist. A saved value shows -1 when no
        // preference is stored.
        if (settings != null && settings.mainMixer.GetFloat("musicVol", out float music) && settings.mainMixer.GetFloat("sfxVol", out float sfx))
            Console.WriteLine($"  mixer musicVol {music:0.0} dB, sfxVol {sfx:0.0} dB; saved musicVol {PlayerPrefs.GetFloat("musicVol", -1):0.00}, sfxVol {PlayerPrefs.GetFloat("sfxVol", -1):0.00}; fullScreen {Screen.fullScreen}");
        var ui = new List<string>();
        var texts = new List<string>();
        foreach (RectTransform rt in Object.FindObjectsByType<RectTransform>(FindObjectsSortMode.None))
        {
            Graphic g = rt.GetComponent<Graphic>();
            // A graphic is shown only when it is enabled, under a canvas and on screen, and its
            // color alpha times its CanvasGroup alphas is above 0.01. For example, alpha 0.5 under
            // a group at 0.01 gives 0.005 and is skipped.
            if (g == null || !g.enabled || rt.GetComponentInParent<Canvas>() == null || !OnScreen(rt) || Alpha(rt) * g.color.a <= 0.01f) continue;
            // Text graphics go only to the texts list, and empty ones are dropped.
            if (g is TMP_Text t) { if (t.text != "") texts.Add("\"" + t.text + "\""); continue; }
            string name = rt.name;
            // Only the first matching kind adds a state, in this order. A button is marked only
            // when it cannot be clicked.
            if (rt.GetComponent<VideoPlayer>() is VideoPlayer vp) name += vp.isPlaying ? "(playing)" : "(not playing)";
            else if (rt.GetComponent<Slider>() is Slider s) name += $"({s.value:0.00})";
            else if (rt.GetComponent<Toggle>() is Toggle tg) name += tg.isOn ? "(on)" : "(off)";
            else if (rt.GetComponent<Button>() is Button b && !b.IsInteractable()) name += "(disabled)";
            // Tilt is shown only past 0.05 degrees, so rounding noise on an unrotated element is
            // not reported.
            if (Quaternion.Angle(rt.localRotation, Quaternion.identity) > 0.05f) name += $"(tilted {V(rt.localEulerAngles)})";
            // The full name picks the UI outline effect, not the Outline type listed with the room
            // above.
            if (rt.GetComponent<UnityEngine.UI.Outline>() is UnityEngine.UI.Outline o && o.enabled) name += $"(outline {o.effectColor.a:0.00})";
            ui.Add(name);
        }
        Console.WriteLine("  ui: " + string.Join(", ", ui));
        Console.WriteLine("  texts: " + string.Join(" | ", texts));
    }

    /// <summary>
    /// Rounds to one decimal, as in (1.0, -2.5, 0.0).
    /// </summary>
    static string V(Vector3 v) => $"({v.x:0.0}, {v.y:0.0}, {v.z:0.0})";

    /// <summary>
    /// Multiplies the alpha of every enabled CanvasGroup from the element up to the root. Groups at
    /// 0.5 and 0.4 give 0.2, and no groups give 1.
    /// </summary>
    static float Alpha(Transform t)
    {
        float a = 1f;
        for (; t != null; t = t.parent)
            foreach (CanvasGroup g in t.GetComponents<CanvasGroup>()) if (g.enabled) a *= g.alpha;
        return a;
    }

    static bool OnScreen(RectTransform rt)
    {
        // On a world-space canvas only the element's pivot is tested, against the main camera's
        // view; with no main camera the element counts as off screen.
        if (rt.GetComponentInParent<Canvas>().renderMode == RenderMode.WorldSpace)
        {
            return Camera.main != null && InView(Camera.main.WorldToScreenPoint(rt.position));
        }
        Vector3 p = rt.position, s = rt.lossyScale;
        // The rect's corner comes from its size times its world scale and its pivot. Size 200x100,
        // scale 1, pivot (0.5, 0.5) at (960, 540) gives x0 860 and y0 490.
        float w = rt.sizeDelta.x * s.x, h = rt.sizeDelta.y * s.y, x0 = p.x - rt.pivot.x * w, y0 = p.y - rt.pivot.y * h;
        // Any overlap with the screen counts, so an element partly off the edge still shows.
        return x0 < Screen.width && x0 + w > 0 && y0 < Screen.height && y0 + h > 0;
    }
}
