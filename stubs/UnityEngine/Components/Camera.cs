// Stand-in for UnityEngine.Camera (Unity engine): holds its settings and maps screen, viewport and world points orthographically over the whole screen.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
        public bool orthographic { get; set; } = true;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);

        // The first enabled camera tagged "MainCamera" among the active ones in the scene.
        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType<Camera>())
                    if (c.enabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        public float aspect { get { return Screen.height > 0 ? (float)Screen.width / Screen.height : 1f; } }

        /// <summary>
        /// The mapping is always orthographic, built from the camera's position and axes, even when
        /// orthographic is false. Unity would project in perspective in that case.
        /// </summary>
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float halfH = orthographicSize, halfW = orthographicSize * aspect;
            Transform t = transform;
            return t.position + t.right * ((position.x - 0.5f) * 2f * halfW)
                + t.up * ((position.y - 0.5f) * 2f * halfH) + t.forward * position.z;
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            float halfH = orthographicSize, halfW = orthographicSize * aspect;
            Transform t = transform;
            Vector3 d = position - t.position;
            return new Vector3(Vector3.Dot(d, t.right) / (2f * halfW) + 0.5f,
                Vector3.Dot(d, t.up) / (2f * halfH) + 0.5f, Vector3.Dot(d, t.forward));
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(new Vector3(position.x / Screen.width, position.y / Screen.height, position.z));
        }

    }
}
