// Stand-in for UnityEngine.Screen (Unity engine): a fixed portrait phone screen, 1080 x 1920 pixels.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get { return 1080; } }
        public static int height { get { return 1920; } }
        public static float dpi { get { return 440f; } }
    }
}
