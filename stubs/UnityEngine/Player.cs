// Stand-in for the Unity player (UnityEngine is not available here): the scene's objects, the player loop,
// the keyboard, mouse and typing driven by text commands, and `show`, which prints what a frame would render.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Keeps every game object created, treats the active, non-asset, undestroyed ones as the
    /// scene, and runs frames: Start, Update, waiting coroutines, then OnGUI, after which one-frame
    /// input is cleared. Run turns each command line into mouse, button, key or typed input and one
    /// or more frames.
    /// </summary>
    public static class Player
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<(MonoBehaviour owner, IEnumerator routine)> routines = new List<(MonoBehaviour, IEnumerator)>();
        static TextWriter output = Console.Out;

        // a prefab is an asset: it is not in the scene, its clones are
        public static GameObject Prefab(GameObject gameObject) { gameObject.asset = true; return gameObject; }

        // empties the scene and the input, for the next scene to be built
        public static void Reset()
        {
            objects.Clear();
            routines.Clear();
            Input.keys.Clear();
            Input.mouse = Input.lastMouse = Vector3.zero;
            Application.quitting = false;
        }

        static IEnumerable<GameObject> Active() => objects.Where(g => !g.asset && !g.destroyed && g.active);
        internal static IEnumerable<T> Scene<T>() => Active().SelectMany(g => g.components).OfType<T>();

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (Step(owner, routine)) routines.Add((owner, routine));
        }

        static bool Step(MonoBehaviour owner, IEnumerator routine)
        {
            try { return routine.MoveNext(); }
            catch (Exception e) { Log(owner, e); return false; }
        }

        static void Log(MonoBehaviour script, Exception e) => output.WriteLine($"{e.GetType().Name} in {script.GetType().Name}: {e.Message}");

        static object Call(MonoBehaviour script, string method, params object[] args)
        {
            try { return script.GetType().GetMethod(method)?.Invoke(script, args); }
            catch (TargetInvocationException e) { Log(script, e.InnerException); return null; }
        }

        static void Send(string method, params object[] args)
        {
            foreach (var script in Scene<MonoBehaviour>().Where(s => s.started).ToArray()) Call(script, method, args);
        }

        // Start once before the first Update, Update, the coroutines that waited for this frame, OnGUI
        static void Frame()
        {
            var waiting = routines.ToArray();
            foreach (var script in Scene<MonoBehaviour>().ToArray().Where(s => !s.started))
            {
                script.started = true;
                if (Call(script, "Start") is IEnumerator routine) script.StartCoroutine(routine);
            }
            Send("Update");
            foreach (var (owner, routine) in waiting)
                if (!owner || !Step(owner, routine)) routines.Remove((owner, routine));
            GUI.drawn.Clear();
            // OnGUI runs once a frame here; Unity calls it several times per frame, once per GUI
            // event.
            Send("OnGUI");
            GUI.typed = null;
            Input.lastMouse = Input.mouse;
            Input.pressed = Input.released = false;
            Input.keysDown.Clear();
        }

        static void Mouse(float x, float y) { Input.mouse = new Vector3(x, y, 0); Frame(); }
        static void Button(bool down) { Input.held = Input.pressed = down; Input.released = !down; Frame(); }

        // runs the first frame, then one command a line; at the end of the input, `show`
        public static void Run(TextReader input, TextWriter writer)
        {
            output = writer;
            Frame();
            for (string line; !Application.quitting && (line = input.ReadLine()) != null;)
            {
                var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0 || words[0].StartsWith('#')) continue;
                var n = words.Select(w => float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : 0).ToArray();
                switch (words[0])
                {
                    case "frames": for (var i = 0; i < n[1]; i++) Frame(); break;
                    case "mouse": Mouse(n[1], n[2]); break;
                    case "click": Mouse(n[1], n[2]); Button(true); Button(false); break;
                    case "drag":
                        var modifier = words.Length < 6 ? (KeyCode?)null : words[5] == "ctrl" ? KeyCode.LeftControl : KeyCode.LeftShift;
                        if (modifier.HasValue) Input.keys.Add(modifier.Value);
                        Mouse(n[1], n[2]);
                        Button(true);
                        for (var i = 1; i <= 10; i++) Mouse(n[1] + (n[3] - n[1]) * i / 10, n[2] + (n[4] - n[2]) * i / 10);
                        Button(false);
                        if (modifier.HasValue) Input.keys.Remove(modifier.Value);
                        break;
                    case "key":
                        var key = Enum.Parse<KeyCode>(words[1]);
                        Input.keys.Add(key);
                        Input.keysDown.Add(key);
                        for (var i = 0; i < n[2]; i++) Frame();
                        Input.keys.Remove(key);
                        break;
                    case "type": GUI.typed = line.Trim().Substring(5); Frame(); break;
                    case "blur": Send("OnApplicationFocus", false); break;
                    case "show": Show(); break;
                    default: output.WriteLine("unknown command: " + line); break;
                }
            }
            if (!Application.quitting) Show();
        }

        // renders a frame: the camera, the light, each shown object and each text, then the controls drawn
        static void Show()
        {
            Frame();
            foreach (var g in Active())
            {
                var (renderer, text, light) = (g.GetComponent<Renderer>(), g.GetComponent<TextMesh>(), g.GetComponent<Light>());
                if (renderer && !renderer.enabled || !renderer && !text && !light && !g.GetComponent<Camera>()) continue;
                var line = g.name + " " + g.transform.position;
                if (renderer)
                {
                    var screen = Camera.main.WorldToScreenPoint(g.transform.position);
                    line += FormattableString.Invariant($" screen ({screen.x:F0}, {screen.y:F0}) {renderer.material.color}");
                }
                if (text) line += $" \"{text.text}\"";
                if (light) line += FormattableString.Invariant($" intensity {light.intensity:F2}");
                output.WriteLine(line);
            }
            GUI.drawn.ForEach(output.WriteLine);
        }
    }
}
