// Host is the one short example that does Unity's part: it builds the scenes and prefabs the game's scripts expect
// (Scenes.cs, Prefabs.cs), runs the player loop (EngineHost.Step) and turns typed commands into the player's input
// and the car's physics. Command results go to standard output, Debug.Log to standard error.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Commands are read line by line from standard input and each one is run against the hosted game.
/// Frames are then advanced so the game can react, and one reply is printed per command.
/// </summary>
static class Program
{
    const int Settle = 10; // frames run after each input command, so deferred loads and new objects' Start happen
    const int SleepMs = 5; // real time per frame (a quarter of game time), so replies of the online leaderboard can arrive
    const string Help = "commands: load SCENE | click NAME[#N] | press NAME | release NAME | tap X Y | type NAME TEXT | slider NAME VALUE |\n" +
        "  toggle NAME on|off | key KEY [down|up] | hold KEY | release KEY | axis NAME VALUE | tilt X Y Z | frames N | seconds S | fps N |\n" +
        "  enter TRIGGER | wheels road|offroad|air | slip FORWARD SIDEWAYS | speed MPS | show | quit";

    /// <summary>
    /// The wheel mode and slip values last across commands and across car changes, and Contact
    /// applies them before every frame. The starting mode "air" means wheels have no ground contact
    /// until a "wheels" command changes it.
    /// </summary>
    static string wheelMode = "air";
    static float forwardSlip, sidewaysSlip;

    static void Main(string[] args)
    {
        // The data folder defaults to ./data. "--data PATH" replaces it with the full path, and a
        // trailing "--data" with no value is ignored.
        string data = Path.Combine(Directory.GetCurrentDirectory(), "data");
        int d = Array.IndexOf(args, "--data");
        if (d >= 0 && d + 1 < args.Length) data = Path.GetFullPath(args[d + 1]);
        Directory.CreateDirectory(data);
        EngineHost.PersistentDataPath = data;
        // Both hooks must be set before LoadLevel, which builds the scene and loads prefabs
        // through them.
        EngineHost.SceneBuilder = Scenes.Build;
        EngineHost.AssetProvider = Prefabs.Load;
        EngineHost.LoadLevel(GameStateManager.MAIN_MENU);
        // Settle frames run before the first reply so the main menu's Start methods have happened.
        Frames(Settle);
        Console.WriteLine("level " + Application.loadedLevelName + ", data in " + data + "\n" + Help);

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // A comment starts only at " #" (with the space), so "click Item#2" keeps its index
            // suffix.
            int comment = line.IndexOf(" #");
            line = (comment >= 0 ? line.Substring(0, comment) : line).Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            // When input comes from a file or pipe, each command is echoed so the output reads as
            // a transcript.
            if (Console.IsInputRedirected) Console.WriteLine("> " + line);
            // The line splits into at most three parts, so the last part keeps its spaces. For
            // example, "type InputName my name" gives "type", "InputName" and "my name".
            string[] w = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (w[0] == "quit") break;
            string result;
            try { result = Run(w); }
            catch (Exception e) { result = "error: " + (e.InnerException ?? e).GetType().Name + ": " + (e.InnerException ?? e).Message; }
            Console.WriteLine(result);
            // A quit requested by the game is checked after every command and ends the loop.
            if (EngineHost.QuitRequested) { Console.WriteLine("the game quit (Application.Quit)"); break; }
        }
    }

    static string Run(string[] w)
    {
        // Missing arguments become "". Number commands then fail to parse, and Main reports that
        // as an error line.
        string a = w.Length > 1 ? w[1] : "", b = w.Length > 2 ? w[2] : "";
        switch (w[0])
        {
            case "load":
                if (!Scenes.Has(a)) return "no scene " + a + " (" + string.Join(" ", Scenes.Menus.Concat(TrackInfoFunctions.AllTracks.Select(t => t.TrackId))) + ")";
                EngineHost.LoadLevel(a);
                return Settled("loaded " + a);
            case "click": return Click(a);
            case "press": return Pointer(a, true);
            // If an active object of that name takes pointer-up, this releases a pointer on it.
            // Otherwise the name is treated as a key to release, so "release Space" ends a "hold
            // Space".
            case "release": return Find(a, g => g.GetComponent<IPointerUpHandler>() != null, out _) != null ? Pointer(a, false) : Key(a, false);
            case "tap": return Tap(F(a), F(b));
            case "type": return Type(a, b);
            case "slider": return SliderOrScroll(a, F(b));
            case "toggle": return SetToggle(a, b == "on");
            // "key A" with no direction presses and then releases, each followed by its own settle
            // frames. "hold" leaves the key down.
            case "key": return b == "" ? Key(a, true) + "; " + Key(a, false) : Key(a, b == "down");
            case "hold": return Key(a, true);
            case "axis": Input.SetAxis(a, F(b)); return Settled("axis " + a + " = " + F(b));
            case "tilt":
                string[] xyz = (a + " " + b).Split(' ', StringSplitOptions.RemoveEmptyEntries);
                Input.SetAcceleration(new Vector3(F(xyz[0]), F(xyz[1]), F(xyz[2])));
                return Settled("acceleration " + Input.acceleration);
            // For example, "fps 50" sets a frame time of 0.02 s of game time per Step.
            case "fps": EngineHost.FrameTime = 1f / F(a); return "frame time " + EngineHost.FrameTime.ToString("0.000") + " s (a device running at " + a + " fps)";
            case "frames": Frames(int.Parse(a)); return "ran " + a + " frames, time " + Time.time.ToString("0.00") + " s";
            case "seconds":
                // Ceiling makes sure at least the requested time runs. At a frame time of 0.02,
                // "seconds 0.05" gives 2.5, which rounds up to 3 frames.
                int n = (int)Math.Ceiling(F(a) / EngineHost.FrameTime);
                Frames(n);
                return "ran " + n + " frames, time " + Time.time.ToString("0.00") + " s";
            case "enter": return Enter(a);
            case "wheels":
                if (a != "road" && a != "offroad" && a != "air") return "wheels road|offroad|air";
                wheelMode = a;
                return Wheels();
            // The same slip values apply to all four wheels on every later frame.
            case "slip": forwardSlip = F(a); sidewaysSlip = F(b); return Wheels();
            case "speed": return Speed(F(a));
            case "show": return Show();
            default: return "unknown command " + w[0] + "\n" + Help;
        }
    }

    /// <summary>
    /// The invariant culture means "0.5" parses the same on every system locale.
    /// </summary>
    static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    static void Step()
    {
        // Ground contact is set before every engine step, so a car spawned in the previous frame
        // gets contact on the next one.
        GameObject car = Car();
        if (car != null) Contact(car);
        EngineHost.Step();
        System.Threading.Thread.Sleep(SleepMs);
    }

    static void Frames(int n) { for (int i = 0; i < n; i++) Step(); }

    // Runs the settle frames; on a level change also tells what the loading screen showed in its one frame.
    static string Settled(string done)
    {
        for (int i = 0; i < Settle; i++)
        {
            string level = Application.loadedLevelName;
            // The loading screen texts are read before each step, because the step that changes
            // the level can remove the loading screen.
            Text[] loading = UnityEngine.Object.FindObjectsOfType<LoadingScreen>().SelectMany(l => l.GetComponentsInChildren<Text>()).ToArray();
            Step();
            // Each level change inside the settle frames appends its new level name to the reply.
            if (Application.loadedLevelName == level) continue;
            done += ", now in " + Application.loadedLevelName;
            if (loading.Length > 0) done += " (loading screen: " + string.Join(" / ", loading.Select(t => t.text)) + ")";
        }
        return done;
    }

    /// <summary>The active object called NAME (NAME#N: the N-th of that name) that has what the command needs, or why not.</summary>
    static GameObject Find(string spec, Func<GameObject, bool> has, out string why)
    {
        string[] p = spec.Split('#');
        // "Name#2" gives index 2, and a name without '#' gives 1.
        int index = p.Length > 1 ? int.Parse(p[1]) : 1;
        // The "&& g" test drops destroyed objects that are still listed.
        List<GameObject> named = EngineHost.SceneObjects.Where(g => g.name == p[0] && g).ToList();
        List<GameObject> active = named.Where(g => g.activeInHierarchy).ToList();
        // The index counts only active objects with that name, in SceneObjects order. An index of
        // 0 or past the end gives null.
        GameObject go = index >= 1 && index <= active.Count ? active[index - 1] : null;
        // Reasons are checked in order: no such name, none active, index too high, and finally the
        // command's own test on the chosen object.
        why = named.Count == 0 ? "no object named " + p[0] : active.Count == 0 ? p[0] + " is not active"
            : go == null ? "only " + active.Count + " active " + p[0] : !has(go) ? spec + " does not take this command" : null;
        return why == null ? go : null;
    }

    static bool Usable(Selectable s, out string why)
    {
        // Interactable is checked before enabled, so an object that is both non-interactable and
        // disabled reports the first reason.
        why = !s.interactable ? s.name + " is not interactable" : !s.enabled ? s.name + " is disabled" : null;
        return why == null;
    }

    static string Click(string spec)
    {
        // A Button gets its onClick invoked. Any object with pointer-down handlers also gets a
        // press, one frame, then a release, so one object can receive both.
        GameObject go = Find(spec, g => g.GetComponent<Button>() != null || g.GetComponent<IPointerDownHandler>() != null, out string why);
        if (go == null) return why;
        Button button = go.GetComponent<Button>();
        if (button != null)
        {
            if (!Usable(button, out why)) return why;
            button.onClick.Invoke();
        }
        if (go.GetComponent<IPointerDownHandler>() != null)
        {
            PointerEvent(go, true);
            Step();
            PointerEvent(go, false);
        }
        return Settled("clicked " + spec);
    }

    static string Pointer(string spec, bool down)
    {
        GameObject go = Find(spec, g => g.GetComponent<IPointerDownHandler>() != null, out string why);
        if (go == null) return why;
        PointerEvent(go, down);
        return Settled((down ? "pressed " : "released ") + spec);
    }

    static void PointerEvent(GameObject go, bool down)
    {
        // The event data is made without an event system. Every component on the object that
        // implements the matching handler receives it.
        PointerEventData e = new PointerEventData(null);
        foreach (Component c in go.GetComponents<Component>())
            if (down && c is IPointerDownHandler h) h.OnPointerDown(e);
            else if (!down && c is IPointerUpHandler u) u.OnPointerUp(e);
    }

    // An IMGUI click at GUI coordinates (top-left origin), also a mouse press and release there for scripts reading Input.
    static string Tap(float x, float y)
    {
        // Input positions count from the bottom, so y is flipped. For example, "tap 100 50" on a
        // 600-pixel-high screen puts the mouse at y 550.
        Input.SetMousePosition(new Vector3(x, EngineHost.ScreenHeight - y, 0));
        Input.SetMouseButton(0, true);
        EngineHost.Click(x, y);
        // The mouse button stays down for exactly one frame before the release and the settle
        // frames.
        Step();
        Input.SetMouseButton(0, false);
        return Settled("tapped " + x + "," + y);
    }

    static string Type(string spec, string text)
    {
        GameObject go = Find(spec, g => g.GetComponent<InputField>() != null, out string why);
        if (go == null) return why;
        InputField field = go.GetComponent<InputField>();
        if (!Usable(field, out why)) return why;
        // The text is set, then onEndEdit is raised with it, as when a user finishes typing.
        field.text = text;
        field.onEndEdit.Invoke(text);
        return Settled(spec + " = \"" + text + "\"");
    }

    // A slider's value, or a scroll view's normalized position (both axes).
    static string SliderOrScroll(string spec, float v)
    {
        GameObject go = Find(spec, g => g.GetComponent<Slider>() != null || g.GetComponent<ScrollRect>() != null, out string why);
        if (go == null) return why;
        Slider slider = go.GetComponent<Slider>();
        if (slider != null)
        {
            if (!Usable(slider, out why)) return why;
            slider.value = v;
            // The reply shows the value read back from the slider after setting it.
            return Settled(spec + " = " + slider.value);
        }
        ScrollRect scroll = go.GetComponent<ScrollRect>();
        // A scroll view has no interactable check, and the one value is applied to both axes.
        scroll.horizontalNormalizedPosition = v;
        scroll.verticalNormalizedPosition = v;
        return Settled(spec + " scrolled to " + v);
    }

    static string SetToggle(string spec, bool on)
    {
        GameObject go = Find(spec, g => g.GetComponent<Toggle>() != null, out string why);
        if (go == null) return why;
        Toggle toggle = go.GetComponent<Toggle>();
        if (!Usable(toggle, out why)) return why;
        toggle.isOn = on;
        return Settled(spec + (on ? " on" : " off"));
    }

    static string Key(string name, bool down)
    {
        // Key names are matched without case, so "space" finds Space. An unknown name lists every
        // KeyCode name.
        if (!Enum.TryParse(name, true, out KeyCode key)) return "unknown key " + name + " (" + string.Join(" ", Enum.GetNames(typeof(KeyCode))) + ")";
        Input.SetKey(key, down);
        return Settled("key " + key + (down ? " down" : " up"));
    }

    static GameObject Car()
    {
        GameObject general = GameObject.Find("GeneralScriptsObject");
        // Only scenes with a GeneralScriptsObject have a car. Elsewhere this returns null and the
        // car commands answer that there is no car.
        return general == null ? null : general.GetComponent<CarSelector>().getActiveCar();
    }

    static string Enter(string spec)
    {
        GameObject car = Car();
        if (car == null) return "no car here (not in a track)";
        GameObject trigger = Find(spec, g => g.GetComponent<Collider>() != null, out string why);
        if (trigger == null) return why;
        // The car is moved onto the trigger before the enter event, so scripts handling it see the
        // car there.
        car.transform.position = trigger.transform.position;
        EngineHost.EnterTrigger(trigger.GetComponent<Collider>(), car.GetComponent<Collider>());
        return Settled("car entered " + spec);
    }

    // The wheels' ground contact: the Road collider, the terrain's, or none. Set again before every frame (also for a new car).
    static string Wheels()
    {
        // This only reports. The new mode takes effect through Contact during the settle frames.
        return Car() == null ? "no car here (not in a track)" : Settled("wheels " + wheelMode + ", slip " + forwardSlip + " " + sidewaysSlip);
    }

    static void Contact(GameObject car)
    {
        // Both "offroad" and "air" look up Terrain. In air mode the collider does not matter,
        // because the wheel is set as not grounded.
        GameObject ground = GameObject.Find(wheelMode == "road" ? "Road" : "Terrain");
        foreach (WheelCollider wc in car.GetComponentsInChildren<WheelCollider>(true))
        {
            WheelHit hit = new WheelHit
            {
                collider = ground == null ? null : ground.GetComponent<Collider>(),
                point = wc.transform.position - wc.transform.up * (wc.radius + wc.suspensionDistance / 2f),
                normal = wc.transform.up,
                force = car.GetComponent<Rigidbody>().mass * 9.81f / 4f,
                forwardSlip = forwardSlip,
                sidewaysSlip = sidewaysSlip,
            };
            wc.SetGroundHit(wheelMode != "air", hit);
        }
    }

    // The car's forward velocity, with its wheels turning to match.
    static string Speed(float mps)
    {
        GameObject car = Car();
        if (car == null) return "no car here (not in a track)";
        car.GetComponent<Rigidbody>().velocity = car.transform.forward * mps;
        foreach (WheelCollider wc in car.GetComponentsInChildren<WheelCollider>(true))
            wc.rpm = mps / (2f * Mathf.PI * wc.radius) * 60f;
        return Settled("speed " + mps + " m/s");
    }

    static string Show()
    {
        List<string> o = new List<string> { "level " + Application.loadedLevelName + ", time " + Time.time.ToString("0.00") + " s, timeScale " + Time.timeScale };
        List<GameObject> active = EngineHost.SceneObjects.Where(g => g && g.activeInHierarchy).ToList();
        Func<GameObject, string> id = g =>
        {
            // Duplicate names get "#N" by their position among active objects, which matches how
            // Find counts NAME#N.
            List<GameObject> same = active.Where(x => x.name == g.name).ToList();
            return same.Count > 1 ? g.name + "#" + (same.IndexOf(g) + 1) : g.name;
        };
        foreach (GameObject g in active)
        {
            // A list item (a prefab instance under a list) shows its texts on one line; a button's label shows with the button.
            Transform parent = g.transform.parent;
            // An item's texts are those of the object itself followed by those of its active
            // direct children.
            List<string> item = g.transform.Cast<Transform>().Where(c => c.gameObject.activeSelf).Prepend(g.transform)
                .SelectMany(c => c.GetComponents<Text>()).Select(t => t.text).ToList();
            bool isItem = g.name.EndsWith("(Clone)") && parent != null && item.Count > 0;
            // Objects directly inside a list item are skipped for text lines, since the item line
            // already shows their texts.
            bool inItem = parent != null && parent.name.EndsWith("(Clone)") && parent.parent != null;
            if (isItem) o.Add("  item " + id(g) + ": " + string.Join(" | ", item));
            else if (!inItem && (parent == null || parent.GetComponent<Button>() == null))
                foreach (Text t in g.GetComponents<Text>())
                    if (t.enabled) o.Add("  text " + id(g) + ": " + t.text.Replace("\n", " | "));
            foreach (TextMesh t in g.GetComponents<TextMesh>()) o.Add("  textmesh " + id(g) + ": " + t.text);
            Button b = g.GetComponent<Button>();
            if (b != null)
            {
                Text label = g.GetComponentInChildren<Text>();
                o.Add("  button " + id(g) + (label != null ? " \"" + label.text + "\"" : "") + (b.interactable ? "" : " (not interactable)"));
            }
            Slider s = g.GetComponent<Slider>();
            if (s != null) o.Add("  slider " + id(g) + " = " + s.value + " (" + s.minValue + ".." + s.maxValue + ")");
            Toggle tg = g.GetComponent<Toggle>();
            if (tg != null) o.Add("  toggle " + id(g) + (tg.isOn ? " on" : " off"));
            InputField f = g.GetComponent<InputField>();
            if (f != null) o.Add("  input " + id(g) + " \"" + f.text + "\"");
            // Only objects that respond to pointer presses but are neither buttons nor sliders are
            // listed as pointer targets.
            if (b == null && s == null && g.GetComponent<IPointerDownHandler>() != null) o.Add("  pointer " + id(g) + " (press/release)");
            if (g.GetComponent<ScrollRect>() != null) o.Add("  scroll " + id(g) + " at x " + g.GetComponent<ScrollRect>().horizontalNormalizedPosition + " y " + g.GetComponent<ScrollRect>().verticalNormalizedPosition);
        }
        // These are the IMGUI buttons from the last frame, numbered, with their rectangles in the
        // coordinates that "tap" takes.
        for (int i = 0; i < EngineHost.LastGuiButtons.Count; i++)
        {
            Rect r = EngineHost.LastGuiButtons[i].ScreenRect;
            o.Add("  gui button " + i + " \"" + EngineHost.LastGuiButtons[i].Text + "\" at x " + r.x + " y " + r.y + " w " + r.width + " h " + r.height);
        }
        Terrain terrain = UnityEngine.Object.FindObjectOfType<Terrain>();
        if (terrain != null) o.Add("  terrain foliage distance " + terrain.detailObjectDistance);
        GameObject car = Car();
        Camera topDown = car == null ? null : GameObject.Find("GeneralScriptsObject").GetComponent<CameraManager>().trackCamera;
        if (topDown != null && topDown.enabled)
            o.Add("  track view: screen centre over x " + topDown.transform.position.x.ToString("0") + " z " + topDown.transform.position.z.ToString("0") +
                ", 1 px = " + (2f * topDown.orthographicSize / EngineHost.ScreenHeight).ToString("0.00") + " m, screen up = +z");
        if (car != null)
        {
            CarController cc = car.GetComponent<CarController>();
            o.Add("  car " + car.name + " speed " + cc.getCarSpeed().ToString("0.0") + " m/s, steerInput " + cc.steerInput + ", motorInput " + cc.motorInput +
                ", brakeInput " + cc.brakeInput + ", off track " + cc.OutOfTrackTimer.ToString("0.0") + " s, wheels " + wheelMode);
            o.Add("  wheels (steer/motor/brake): " + string.Join(", ", car.GetComponentsInChildren<WheelCollider>(true).Select(wc =>
                wc.name + " " + (wc.steerAngle + 0f).ToString("0.0") + "/" + (wc.motorTorque + 0f).ToString("0") + "/" + (wc.brakeTorque + 0f).ToString("0"))));
        }
        return string.Join("\n", o);
    }
}
