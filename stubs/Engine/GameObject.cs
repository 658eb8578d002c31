// Stand-in for the engine's GameObject: a named node with a transform, components, tag, layer
// and an active flag, living in a scene (or, as a prefab, in none).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true;
        /// <summary>The scene the object lives in; Host.PrefabScene for prefabs.</summary>
        internal int sceneHandle;

        /// <summary>
        /// A plain field here, so any string is accepted; Unity's tag setter rejects a tag not
        /// defined in the project.
        /// </summary>
        public string tag = "Untagged";
        /// <summary>
        /// Any int is kept here; Unity accepts only layers 0 to 31 and logs an error otherwise.
        /// </summary>
        public int layer;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] componentTypes)
        {
            this.name = name;
            sceneHandle = Host.CurrentSceneHandle;
            var rect = componentTypes.Contains(typeof(RectTransform));
            Host.Attach(this, rect ? new RectTransform() : new Transform());
            Host.Register(this);
            foreach (var t in componentTypes)
                if (t != typeof(RectTransform) && t != typeof(Transform)) AddComponent(t);
        }

        public Transform transform => (Transform)components[0];
        public bool activeSelf => activeSelfFlag;
        public bool activeInHierarchy => activeSelfFlag && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public Scene scene => new Scene(sceneHandle);

        /// <summary>
        /// An undefined tag simply compares unequal here, whereas Unity reports an error for it.
        /// </summary>
        public bool CompareTag(string t) => tag == t;

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value) return;
            var before = Host.ActiveComponents(this);
            activeSelfFlag = value;
            Host.ActivityChanged(this, before);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var needed in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (needed != null && GetComponent(needed) == null) AddComponent(needed);
            if (type == typeof(RectTransform))
            {
                if (transform is RectTransform r) return r;
                var rect = new RectTransform();
                rect.CopyFrom(transform);
                Host.ReplaceTransform(this, rect);
                return rect;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            Host.Attach(this, c);
            Host.FillSerialized(c);
            Host.Awaken(c);
            return c;
        }

        public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
        public T GetComponent<T>() => (T)(object)components.FirstOrDefault(c => c is T && !c.destroyed);
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            list.AddRange(go.GetComponents<T>());
            foreach (var child in go.transform.children.ToArray()) Collect(child.gameObject, includeInactive, list);
        }

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }

        public void SendMessage(string methodName, object value = null) => Host.SendMessage(this, methodName, value, true);
        public void SendMessage(string methodName, SendMessageOptions options) => Host.SendMessage(this, methodName, null, options == SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => Host.SendMessage(this, methodName, value, options == SendMessageOptions.RequireReceiver);

        /// <summary>Finds an active object in the loaded scenes by name.</summary>
        public static GameObject Find(string name) => Host.SceneObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        /// <summary>
        /// Returns null for an undefined tag in this stub; Unity throws an exception instead.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => Host.SceneObjects().FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
}
