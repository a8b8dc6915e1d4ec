/*
 * Holds plain geometry value types.
 */
using UnityEngine;

namespace Tools
{
    public static class Geo
    {
        /// <summary>
        /// Edge.
        /// </summary>
        public class Edge
        {
            /// <summary>
            /// Stored as supplied and not computed from p1 and p2, so callers must keep it
            /// consistent with the points.
            /// </summary>
            public float angleDegs;
            public Vector2 p1;
            public Vector2 p2;

            public Edge(Vector2 p1, Vector2 p2, float angleDegs)
            {
                this.p1 = p1;
                this.p2 = p2;
                this.angleDegs = angleDegs;
            }
        }
    }
}
