// Stand-in for UnityEngine's 2D physics components (Rigidbody2D, Collider2D and kinds, joints, Collision2D): they hold their values;
// nothing is simulated and no contact is detected. PhysicsHost lets the host or a test deliver contacts.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }

    public enum RigidbodyInterpolation2D { None = 0, Interpolate = 1, Extrapolate = 2 }

    public enum ForceMode2D { Force = 0, Impulse = 1 }

    [System.Flags]
    public enum RigidbodyConstraints2D
    {
        None = 0,
        FreezePositionX = 1,
        FreezePositionY = 2,
        FreezeRotation = 4,
        FreezePosition = 3,
        FreezeAll = 7
    }

    public class Rigidbody2D : Component
    {

        public Vector2 velocity { get; set; }
        public float angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
        public float gravityScale { get; set; } = 1f;
        public bool simulated { get; set; } = true;
        public RigidbodyType2D bodyType { get; set; } = RigidbodyType2D.Dynamic;
        public RigidbodyInterpolation2D interpolation { get; set; }
        public RigidbodyConstraints2D constraints { get; set; }

        public bool isKinematic
        {
            get { return bodyType == RigidbodyType2D.Kinematic; }
            set { bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
        }

        // Position and rotation are the transform's, as after a physics step.
        public Vector2 position
        {
            get { Vector3 p = transform.position; return new Vector2(p.x, p.y); }
            set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
        }

        public float rotation
        {
            get { return transform.eulerAngles.z; }
            set { transform.rotation = Quaternion.Euler(0f, 0f, value); }
        }

        // No simulation step follows, so moves take effect at once.
        public void MovePosition(Vector2 position) { this.position = position; }

        public void MoveRotation(float angle) { rotation = angle; }

    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }

        public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }

        // The shape's box in local space (before the transform).
        internal abstract void LocalBox(out Vector2 min, out Vector2 max);

        internal abstract bool LocalContains(Vector2 p);

        // The world-space box around the transformed shape.
        public Bounds bounds
        {
            get
            {
                Vector2 min, max;
                LocalBox(out min, out max);
                Vector3 lo = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
                Vector3 hi = new Vector3(float.MinValue, float.MinValue, float.MinValue);
                for (int i = 0; i < 4; i++)
                {
                    Vector3 c = transform.TransformPoint(new Vector3((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, 0f));
                    lo = new Vector3(Mathf.Min(lo.x, c.x), Mathf.Min(lo.y, c.y), Mathf.Min(lo.z, c.z));
                    hi = new Vector3(Mathf.Max(hi.x, c.x), Mathf.Max(hi.y, c.y), Mathf.Max(hi.z, c.z));
                }
                return new Bounds((lo + hi) * 0.5f, hi - lo);
            }
        }

        internal static void PointsBox(Vector2[] points, Vector2 offset, out Vector2 min, out Vector2 max)
        {
            min = max = offset;
            if (points.Length == 0) return;
            min = max = points[0] + offset;
            foreach (Vector2 p in points)
            {
                min = new Vector2(Mathf.Min(min.x, p.x + offset.x), Mathf.Min(min.y, p.y + offset.y));
                max = new Vector2(Mathf.Max(max.x, p.x + offset.x), Mathf.Max(max.y, p.y + offset.y));
            }
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1f, 1f);

        internal override void LocalBox(out Vector2 min, out Vector2 max)
        {
            min = new Vector2(offset.x - size.x * 0.5f, offset.y - size.y * 0.5f);
            max = new Vector2(offset.x + size.x * 0.5f, offset.y + size.y * 0.5f);
        }

        internal override bool LocalContains(Vector2 p)
        {
            return Mathf.Abs(p.x - offset.x) <= size.x * 0.5f && Mathf.Abs(p.y - offset.y) <= size.y * 0.5f;
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        internal override void LocalBox(out Vector2 min, out Vector2 max)
        {
            min = new Vector2(offset.x - radius, offset.y - radius);
            max = new Vector2(offset.x + radius, offset.y + radius);
        }

        internal override bool LocalContains(Vector2 p)
        {
            float dx = p.x - offset.x, dy = p.y - offset.y;
            return dx * dx + dy * dy <= radius * radius;
        }
    }

    public class EdgeCollider2D : Collider2D
    {
        /// <summary>
        /// The getter hands back the stored array itself, so editing its elements changes the edge.
        /// Unity's getter returns a copy.
        /// </summary>
        public Vector2[] points { get; set; } = { new Vector2(-0.5f, 0f), new Vector2(0.5f, 0f) };
        public int pointCount { get { return points.Length; } }
        public int edgeCount { get { return points.Length - 1; } }

        internal override void LocalBox(out Vector2 min, out Vector2 max) { PointsBox(points, offset, out min, out max); }

        // An edge has no inside.
        internal override bool LocalContains(Vector2 p) { return false; }
    }

    public class PolygonCollider2D : Collider2D
    {
        List<Vector2[]> paths = new List<Vector2[]>
        {
            new[] { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) }
        };

        /// <summary>
        /// This returns path 0's stored array itself, so editing its elements reshapes the
        /// collider. Unity's getter returns a copy.
        /// </summary>
        public Vector2[] points { get { return paths[0]; } set { paths[0] = value; } }

        public int pathCount
        {
            get { return paths.Count; }
            set
            {
                while (paths.Count < value) paths.Add(new Vector2[0]);
                if (paths.Count > value) paths.RemoveRange(value, paths.Count - value);
            }
        }

        internal override void LocalBox(out Vector2 min, out Vector2 max)
        {
            var all = new List<Vector2>();
            foreach (Vector2[] path in paths) all.AddRange(path);
            PointsBox(all.ToArray(), offset, out min, out max);
        }

        // Even-odd rule over all paths.
        internal override bool LocalContains(Vector2 p)
        {
            bool inside = false;
            foreach (Vector2[] path in paths)
                for (int i = 0, j = path.Length - 1; i < path.Length; j = i++)
                {
                    Vector2 a = path[i] + offset, b = path[j] + offset;
                    if ((a.y > p.y) != (b.y > p.y) && p.x < (b.x - a.x) * (p.y - a.y) / (b.y - a.y) + a.x)
                        inside = !inside;
                }
            return inside;
        }
    }

    public class Joint2D : Behaviour
    {
        public Rigidbody2D attachedRigidbody { get { return GetComponent<Rigidbody2D>(); } }
    }

    public class AnchoredJoint2D : Joint2D
    {
        public Vector2 anchor { get; set; }
        public bool autoConfigureConnectedAnchor { get; set; } = true;
    }

    public class FixedJoint2D : AnchoredJoint2D
    {
        public float dampingRatio { get; set; }
        public float frequency { get; set; }
    }

    // What one side of a contact is told about the other side.
    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public Collider2D otherCollider { get; internal set; }
        public Rigidbody2D rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
        public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public Vector2 relativeVelocity { get; internal set; }
    }

    // Host hook, not a Unity type: the host or a test plays the physics engine and reports contacts here. Each side's game
    // object (and its rigidbody's game object, when that is another one) gets the message, as Unity sends it, about the other.
    public static class PhysicsHost
    {
        /// <summary>
        /// Messages go out even when neither side has a Rigidbody2D. Unity sends trigger messages
        /// only when at least one side has a rigidbody.
        /// </summary>
        public static void Trigger(Collider2D a, Collider2D b, bool enter)
        {
            if (!Live(a) || !Live(b)) return;
            string message = enter ? "OnTriggerEnter2D" : "OnTriggerExit2D";
            Deliver(a, message, b);
            Deliver(b, message, a);
        }

        /// <summary>
        /// isTrigger is not checked here, so trigger colliders passed in still get
        /// OnCollisionEnter2D. Unity never sends that message for a contact involving a trigger.
        /// </summary>
        public static void Collide(Collider2D a, Collider2D b)
        {
            if (!Live(a) || !Live(b)) return;
            Deliver(a, "OnCollisionEnter2D", Collision(a, b));
            Deliver(b, "OnCollisionEnter2D", Collision(b, a));
        }

        /// <summary>
        /// A collider whose rigidbody has simulated set to false still counts as live here. Unity
        /// reports no contacts for such a body.
        /// </summary>
        static bool Live(Collider2D c) { return c != null && c.enabled && c.gameObject.activeInHierarchy; }

        static Collision2D Collision(Collider2D self, Collider2D other)
        {
            Vector2 vs = self.attachedRigidbody != null ? self.attachedRigidbody.velocity : Vector2.zero;
            Vector2 vo = other.attachedRigidbody != null ? other.attachedRigidbody.velocity : Vector2.zero;
            return new Collision2D { collider = other, otherCollider = self, relativeVelocity = vo - vs };
        }

        static void Deliver(Collider2D self, string message, object argument)
        {
            GameObject go = self.gameObject;
            go.SendMessage(message, argument, SendMessageOptions.DontRequireReceiver);
            Rigidbody2D body = self.attachedRigidbody;
            if (body != null && body.gameObject != go)
                body.gameObject.SendMessage(message, argument, SendMessageOptions.DontRequireReceiver);
        }
    }
}
