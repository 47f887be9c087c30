// Stand-in for Unity's screen, time, application, saved preferences and input (UnityEngine is not available here).
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Fixed screen size and frame time, a quit flag, file-backed preferences, and mouse, keys and
    /// GUI controls driven by commands.
    /// </summary>
    public static class Screen
    {
        public static int width => 1024;
        public static int height => 768;
    }

    public static class Time
    {
        /// <summary>
        /// Always 0.02 here; Unity gives each frame's real duration.
        /// </summary>
        public static float deltaTime => 0.02f;
    }

    public static class Application
    {
        internal static bool quitting;
        public static int targetFrameRate { get; set; }
        public static void Quit() => quitting = true;
    }

    // kept in a file, one "key<TAB>value" a line
    public static class PlayerPrefs
    {
        public static string path = "PlayerPrefs.txt";

        public static string GetString(string key, string defaultValue) => Read().TryGetValue(key, out var value) ? value : defaultValue;

        public static void SetString(string key, string value)
        {
            var all = Read();
            all[key] = value ?? "";
            File.WriteAllLines(path, all.Select(p => p.Key + "\t" + p.Value));
        }

        static Dictionary<string, string> Read() => File.Exists(path)
            ? File.ReadAllLines(path).Select(l => l.Split('\t', 2)).ToDictionary(p => p[0], p => p[1])
            : new Dictionary<string, string>();
    }

    public enum KeyCode { Tab, W, A, S, D, UpArrow, DownArrow, LeftArrow, RightArrow, LeftShift, RightShift, LeftControl, RightControl }

    // set by the player's commands, frame by frame; the mouse axes are the pixels it moved this frame
    public static class Input
    {
        internal static Vector3 mouse, lastMouse;
        internal static bool held, pressed, released;
        internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>();
        public static Vector3 mousePosition => mouse;
        public static bool GetMouseButton(int button) => button == 0 && held;
        public static bool GetMouseButtonDown(int button) => button == 0 && pressed;
        public static bool GetMouseButtonUp(int button) => button == 0 && released;
        public static bool GetKey(KeyCode key) => keys.Contains(key);
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
        /// <summary>
        /// Unity scales Mouse X and Mouse Y by the axis sensitivity; here they are raw pixels.
        /// </summary>
        public static float GetAxis(string axis) => axis == "Mouse X" ? mouse.x - lastMouse.x : axis == "Mouse Y" ? mouse.y - lastMouse.y : 0;
    }
}

namespace UnityEngine
{
    // immediate-mode controls, y from the top of the screen; `show` lists those drawn in its frame
    public static class GUI
    {
        internal static readonly List<string> drawn = new List<string>();
        internal static string typed;

        public static void DrawTexture(Rect rect, Texture texture) => Draw("Texture", "", rect);

        // pressed when the mouse goes down in its rect
        public static bool Button(Rect rect, string text)
        {
            Draw("Button", text, rect);
            var (x, y) = (Input.mouse.x, Screen.height - Input.mouse.y);
            // Unity's GUI.Button instead fires when the mouse is released over it.
            return Input.pressed && x >= rect.x && x <= rect.x + rect.width && y >= rect.y && y <= rect.y + rect.height;
        }

        public static string TextField(Rect rect, string text)
        {
            text = typed ?? text;
            Draw("TextField", text, rect);
            return text;
        }

        static void Draw(string kind, string text, Rect r) => drawn.Add(string.Format(CultureInfo.InvariantCulture,
            "{0} \"{1}\" ({2:F0}, {3:F0}, {4:F0}, {5:F0}) click ({6:F0}, {7:F0})", kind, text, r.x, r.y, r.width, r.height, r.x + r.width / 2, Screen.height - r.y - r.height / 2));
    }
}
