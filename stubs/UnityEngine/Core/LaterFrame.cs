// Part of the stand-ins (not a Unity type): the service stand-ins (billing, ads) answer on a later
// frame through the player loop, never inside the caller's call, as the real services do.
using System;
using System.Collections;

namespace UnityEngine
{
    internal static class LaterFrame
    {
        class Host : MonoBehaviour { }

        static Host host;

        internal static void Run(Action answer)
        {
            if (host == null)
            {
                var go = new GameObject("Service stand-ins");
                Object.DontDestroyOnLoad(go);
                host = go.AddComponent<Host>();
            }
            host.StartCoroutine(Answer(answer));
        }

        static IEnumerator Answer(Action answer)
        {
            yield return null;
            answer();
        }
    }
}
