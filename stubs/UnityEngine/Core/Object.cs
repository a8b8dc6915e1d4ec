// Stand-in for UnityEngine.Object (Unity engine): names, destruction, instantiation and scene searches.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        static int nextInstanceID = 1;
        readonly int instanceID = nextInstanceID++;
        internal bool destroyed;

        public string name { get; set; } = "";

        public int GetInstanceID() { return instanceID; }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }

        public override int GetHashCode() { return instanceID; }

        public static void Destroy(Object obj, float t = 0f)
        {
            // Destroying a game object's Transform is not refused here, unlike Unity, which does
            // not allow it.
            if (IsNull(obj)) return;
            PlayerLoop.ScheduleDestroy(obj, t);
        }

        /// <summary>
        /// allowDestroyingAssets is ignored, so an asset is destroyed here just like a scene
        /// object, whereas Unity refuses to destroy assets unless it is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false)
        {
            if (IsNull(obj)) return;
            PlayerLoop.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // A child object marks its root as kept across loads here, whereas Unity applies
            // DontDestroyOnLoad only to root game objects and only warns for a child.
            if (go != null) go.transform.root.gameObject.dontDestroyOnLoad = true;
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, null, null); }

        public static T Instantiate<T>(T original, Transform parent) where T : Object { return Instantiate(original, parent, false); }

        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
        {
            return (T)Clone(original, parent, null, null, instantiateInWorldSpace);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Clone(original, null, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Clone(original, parent, position, rotation);
        }

        public static Object Instantiate(Object original) { return Clone(original, null, null, null); }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Clone(original, null, position, rotation);
        }

        static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation, bool worldSpace = false)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject sourceGO = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceGO == null)
            {
                Object copy = Serialization.CloneAsset(original);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject clone = Serialization.CloneHierarchy(sourceGO, parent, worldSpace);
            clone.name = sourceGO.name + "(Clone)";
            if (position.HasValue) clone.transform.position = position.Value;
            if (rotation.HasValue) clone.transform.rotation = rotation.Value;
            PlayerLoop.Activate(clone);
            if (original is Component c)
                return clone.GetComponents(c.GetType())[Array.IndexOf(sourceGO.GetComponents(c.GetType()), c)];
            return clone;
        }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

        public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }

        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }

        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (GameObject go in PlayerLoop.SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (Component c in go.components)
                    if (type.IsInstanceOfType(c) && !c.destroyed) found.Add(c);
            }
            return found.ToArray();
        }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
}
