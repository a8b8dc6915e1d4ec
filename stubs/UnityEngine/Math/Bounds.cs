// Stand-in for UnityEngine.Bounds (Unity engine): an axis-aligned box given by centre and extents.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Bounds
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] Vector3 m_Extent;

        public Bounds(Vector3 center, Vector3 size)
        {
            m_Center = center;
            m_Extent = size * 0.5f;
        }

        public Vector3 center { get { return m_Center; } }
        public Vector3 extents { get { return m_Extent; } }
        public Vector3 size { get { return m_Extent * 2f; } }
    }
}
