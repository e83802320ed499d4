// Part of the Unity engine stand-in: components, behaviours (enabled/disabled) and MonoBehaviour
// with its coroutines and Invoke calls (run by the Engine's frame loop).
using System;
using System.Collections;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Components reach their GameObject through gameObjectField, so name, tag, CompareTag and the
    /// GetComponent calls all read the owning object. Behaviour's enabled setter tells the Engine
    /// only on a real change, and the Engine then sends OnEnable or OnDisable. MonoBehaviour passes
    /// its coroutines to Coroutines and its Invoke calls to the Engine's queue.
    /// </summary>
    public class Component : Object
    {
        internal GameObject gameObjectField;
        /// <summary>Awake has been sent.</summary>
        internal bool awoken;
        /// <summary>OnEnable has been sent and OnDisable not since.</summary>
        internal bool enabledSent;

        public GameObject gameObject { get { return gameObjectField; } }
        public Transform transform { get { return gameObjectField.transformField; } }

        public override string name
        {
            get { return gameObjectField.name; }
            set { gameObjectField.name = value; }
        }

        public string tag
        {
            get { return gameObjectField.tag; }
            set { gameObjectField.tag = value; }
        }

        public bool CompareTag(string t) { return gameObjectField.tag == t; }
        public T GetComponent<T>() { return gameObjectField.GetComponent<T>(); }
        public Component GetComponent(Type type) { return gameObjectField.GetComponent(type); }
        public T[] GetComponents<T>() { return gameObjectField.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return gameObjectField.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return gameObjectField.GetComponentInChildren<T>(includeInactive); }
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                Engine.EnabledChanged(this);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new ArgumentNullException(nameof(routine));
            return Coroutines.Start(this, routine, null);
        }

        /// <summary>Starts the named method's coroutine, so that StopCoroutine(name) can stop it.</summary>
        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            var method = Engine.FindMethod(GetType(), methodName);
            if (method == null) throw new MissingMethodException(GetType().Name, methodName);
            object[] args = method.GetParameters().Length == 0 ? null : new[] { value };
            return Coroutines.Start(this, (IEnumerator)method.Invoke(this, args), methodName);
        }

        public void StopCoroutine(string methodName) { Coroutines.Stop(this, c => c.methodName == methodName); }
        public void StopAllCoroutines() { Coroutines.Stop(this, c => true); }

        /// <summary>Calls the named method time seconds (scaled) later.</summary>
        public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time, -1f); }

        public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.AddInvoke(this, methodName, time, repeatRate); }

        public void CancelInvoke() { Engine.CancelInvokes(this, null); }
        public void CancelInvoke(string methodName) { Engine.CancelInvokes(this, methodName); }

        public static void print(object message) { Debug.Log(message); }
    }
}
