// Stand-in for Unity's UnityEngine.Input: reads the pointer and keys the host passes to StandIn.Engine.
// The pointer is mouse button 0 (and KeyCode.Mouse0); other buttons are never pressed.
using StandIn;

namespace UnityEngine
{
    public static class Input
    {
        public static Vector3 mousePosition { get { return Engine.PointerPosition; } }

        /// <summary>
        /// Always true here, while Unity reports whether a mouse device is present.
        /// </summary>
        public static bool mousePresent { get { return true; } }

        public static bool GetMouseButton(int button) { return button == 0 && Engine.PointerHeld; }

        public static bool GetMouseButtonDown(int button) { return button == 0 && Engine.PointerPressedThisFrame; }

        public static bool GetMouseButtonUp(int button) { return button == 0 && Engine.PointerReleasedThisFrame; }

        public static bool GetKey(KeyCode key)
        {
            return key == KeyCode.Mouse0 ? GetMouseButton(0) : Engine.HeldKeys.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return key == KeyCode.Mouse0 ? GetMouseButtonDown(0) : Engine.KeysDownThisFrame.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return key == KeyCode.Mouse0 ? GetMouseButtonUp(0) : Engine.KeysUpThisFrame.Contains(key);
        }

        public static bool anyKey { get { return Engine.PointerHeld || Engine.HeldKeys.Count > 0; } }

        public static bool anyKeyDown { get { return Engine.PointerPressedThisFrame || Engine.KeysDownThisFrame.Count > 0; } }
    }
}
