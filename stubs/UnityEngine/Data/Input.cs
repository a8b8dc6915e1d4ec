// Stand-in for UnityEngine.Input and UnityEngine.KeyCode (Unity engine): reports the keys that the host pressed.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Escape = 27,
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> pressedThisFrame = new HashSet<KeyCode>();

        public static bool GetKeyUp(KeyCode key) { return pressedThisFrame.Contains(key); }

        // Host hook: the key goes down and up within the next frame that runs.
        public static void PressKey(KeyCode key) { pressedThisFrame.Add(key); }

        // Host hook: the player loop calls this at the end of every frame.
        public static void EndFrame() { pressedThisFrame.Clear(); }
    }
}
