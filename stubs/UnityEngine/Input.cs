// Stand-in for the Unity engine: the input device, the cursor and key codes.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        W, A, S, D, R, Space, LeftShift, Escape, Mouse0, Mouse1
    }

    public static class Input
    {
        static HashSet<KeyCode> held = new HashSet<KeyCode>(), before = new HashSet<KeyCode>();
        static float mouseX, mouseY;

        // host: the keys held and the mouse motion for the next frame
        public static void Set(IEnumerable<KeyCode> keys, float x, float y)
        {
            held = new HashSet<KeyCode>(keys);
            mouseX = x;
            mouseY = y;
        }

        internal static void Next() => before = held;
        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => held.Contains(key) && !before.Contains(key);
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => before.Contains(KeyCode.Mouse0 + button) && !GetKey(KeyCode.Mouse0 + button);

        /// <summary>
        /// An unmatched axis name gives mouse Y here, where Unity throws for an axis not set up;
        /// the key axes also skip Unity's smoothing.
        /// </summary>
        public static float GetAxis(string axisName) => axisName switch
        {
            "Horizontal" => Key(KeyCode.D) - Key(KeyCode.A),
            "Vertical" => Key(KeyCode.W) - Key(KeyCode.S),
            "Mouse X" => mouseX,
            _ => mouseY
        };

        static float Key(KeyCode key) => held.Contains(key) ? 1 : 0;
    }

    public enum CursorLockMode
    {
        None, Locked
    }

    public static class Cursor
    {
        public static CursorLockMode lockState;
        public static bool visible = true;
    }
}
