// Part of the Unity engine stand-in: UnityEvent, as buttons, toggles and sliders use it. Persistent
// calls (what a scene wires in the inspector: a target object, a method name and an optional
// argument) are serialized, so Instantiate copies them and points them at the clone; listeners
// added at run time with AddListener are not.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public enum PersistentListenerMode { EventDefined, Void, Object, Int, Float, String, Bool }

    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public PersistentListenerMode mode;
        public Object objectArgument;
        public int intArgument;
        public float floatArgument;
        public string stringArgument;
        public bool boolArgument;

        internal void Invoke(object[] eventArgs)
        {
            if (target == null) return;
            object[] args;
            switch (mode)
            {
                case PersistentListenerMode.EventDefined: args = eventArgs; break;
                case PersistentListenerMode.Void: args = new object[0]; break;
                case PersistentListenerMode.Object: args = new object[] { objectArgument }; break;
                case PersistentListenerMode.Int: args = new object[] { intArgument }; break;
                case PersistentListenerMode.Float: args = new object[] { floatArgument }; break;
                case PersistentListenerMode.String: args = new object[] { stringArgument }; break;
                default: args = new object[] { boolArgument }; break;
            }
            // The method is picked by name and parameter count alone, as the first such instance
            // method found, whatever its parameter types; Unity also matches the parameter types
            // to the call's mode.
            MethodInfo method = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == args.Length);
            if (method == null) throw new MissingMethodException(target.GetType().Name, methodName);
            method.Invoke(target, args);
        }
    }

    public abstract class UnityEventBase
    {
        [SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        /// <summary>What the scene's inspector wires: calls methodName on target (with the event's own arguments).</summary>
        public void AddPersistentListener(Object target, string methodName)
        {
            m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName, mode = PersistentListenerMode.EventDefined });
        }

        /// <summary>An inspector call with a fixed argument (bool, int, float, string or an object).</summary>
        public void AddPersistentListener(Object target, string methodName, object argument)
        {
            var call = new PersistentCall { target = target, methodName = methodName };
            switch (argument)
            {
                case null: call.mode = PersistentListenerMode.Void; break;
                case bool b: call.mode = PersistentListenerMode.Bool; call.boolArgument = b; break;
                case int i: call.mode = PersistentListenerMode.Int; call.intArgument = i; break;
                case float f: call.mode = PersistentListenerMode.Float; call.floatArgument = f; break;
                case string s: call.mode = PersistentListenerMode.String; call.stringArgument = s; break;
                case Object o: call.mode = PersistentListenerMode.Object; call.objectArgument = o; break;
                default: throw new ArgumentException("Unsupported argument " + argument.GetType());
            }
            m_PersistentCalls.Add(call);
        }

        protected void InvokeAll(object[] args, Delegate[] runtime)
        {
            foreach (PersistentCall call in m_PersistentCalls.ToArray())
                Run(() => call.Invoke(args));
            foreach (Delegate d in runtime)
                Run(() => d.DynamicInvoke(args));
        }

        static void Run(Action a)
        {
            // Each listener runs in its own try, so one that throws is logged (the inner exception
            // when reflection wrapped it) and the later listeners still run; Unity's
            // UnityEvent.Invoke lets the exception out, and the remaining listeners are skipped.
            try { a(); }
            catch (TargetInvocationException e) { Engine.Log(e.InnerException); }
            catch (Exception e) { Engine.Log(e); }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void Invoke() { InvokeAll(new object[0], listeners.ToArray()); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void Invoke(T0 arg0) { InvokeAll(new object[] { arg0 }, listeners.ToArray()); }
    }
}
