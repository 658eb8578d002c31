// Stand-in for the engine's Component, Behaviour and MonoBehaviour: parts attached to a
// GameObject, with the enabled flag, coroutines and Invoke timers.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject owner;
        internal bool awoken, started;

        public GameObject gameObject => owner;
        public Transform transform => owner.transform;
        public override string name { get => owner != null ? owner.name : base.name; set { if (owner != null) owner.name = value; else base.name = value; } }
        public string tag { get => owner.tag; set => owner.tag = value; }
        public bool CompareTag(string t) => owner.tag == t;

        public T GetComponent<T>() => owner.GetComponent<T>();
        public Component GetComponent(System.Type type) => owner.GetComponent(type);
        public bool TryGetComponent<T>(out T component) => owner.TryGetComponent(out component);
        public T[] GetComponents<T>() => owner.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => owner.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => owner.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => owner.GetComponentInParent<T>();
        public void SendMessage(string methodName, object value = null) => owner.SendMessage(methodName, value);

        /// <summary>What a player would see of this part on the screen, or null.</summary>
        internal virtual string Describe() => null;
    }

    public class Behaviour : Component
    {
        bool enabledFlag = true;
        public bool enabled
        {
            get => enabledFlag;
            set
            {
                if (enabledFlag == value) return;
                enabledFlag = value;
                if (owner != null && owner.activeInHierarchy && awoken)
                    Host.Call(this, value ? "OnEnable" : "OnDisable");
            }
        }
        public bool isActiveAndEnabled => enabledFlag && owner != null && owner.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Host.StartCoroutine(this, routine);
        public Coroutine StartCoroutine(string methodName) => Host.StartCoroutine(this, (IEnumerator)Host.Call(this, methodName));
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.stopped = true; }
        public void StopCoroutine(IEnumerator routine) => Host.StopCoroutines(this, routine);

        public void Invoke(string methodName, float time) => Host.Invoke(this, methodName, time);
        public void CancelInvoke() => Host.CancelInvoke(this, null);
        public void CancelInvoke(string methodName) => Host.CancelInvoke(this, methodName);
        public bool IsInvoking(string methodName) => Host.IsInvoking(this, methodName);

        public static void print(object message) => Debug.Log(message);
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool stopped;
        internal int waitKind; // 0 next frame, 1 seconds, 2 end of frame
        internal float resumeAt;
        internal int yieldedFrame;
        internal bool yieldedAtEnd;
    }

    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    /// <summary>
    /// This stub's host resumes a routine that yields this on the next frame, as for any unknown
    /// yield; Unity resumes it after the next fixed update.
    /// </summary>
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
}
