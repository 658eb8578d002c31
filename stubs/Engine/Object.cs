// Stand-in for the engine's base object (UnityEngine.Object): a destroyed object equals null, and
// the static helpers for destroying, cloning and finding objects.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        readonly int id = ++nextId;
        string objectName = "";
        internal bool destroyed;

        public virtual string name { get => objectName; set => objectName = value ?? ""; }
        public int GetInstanceID() => id;
        public override string ToString() => $"{name} ({GetType().Name})";
        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
        public override int GetHashCode() => id;

        static bool IsNull(Object o) => o is null || o.destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);

        public static void Destroy(Object obj, float t = 0f) => Host.Destroy(obj, t);
        public static void DontDestroyOnLoad(Object target) => Host.KeepOnLoad(target);

        public static T Instantiate<T>(T original) where T : Object => Host.Clone(original, null, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Host.Clone(original, null, null, parent);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Host.Clone(original, position, rotation, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => Host.Clone(original, position, rotation, parent);

        public static T FindFirstObjectByType<T>() where T : Object => FindObjectsOfType<T>(false).FirstOrDefault();
        public static T FindObjectOfType<T>() where T : Object => FindFirstObjectByType<T>();
        public static T FindObjectOfType<T>(bool includeInactive) where T : Object => FindObjectsOfType<T>(includeInactive).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType<T>(false);
        /// <summary>
        /// Only components on the objects that Host.SceneObjects yields are searched, so asking for
        /// GameObject finds nothing, unlike Unity, whose FindObjectsOfType also returns
        /// GameObjects.
        /// </summary>
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
        {
            var found = new List<T>();
            foreach (var go in Host.SceneObjects())
                if (includeInactive || go.activeInHierarchy)
                    foreach (var c in go.components)
                        if (c is T t && !c.destroyed) found.Add(t);
            return found.ToArray();
        }
    }
}
