// Stand-in for Unity's UnityEngine.Events: UnityAction delegates and UnityEvent, which calls its
// persistent listeners (set up as the inspector does, see UnityEditor.Events.UnityEventTools) and
// then its runtime ones. Persistent calls are serialized fields, so Instantiate copies them with
// their targets pointing into the copy; runtime listeners are not copied, as in Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    // One persistent call: a method of a target object, found by name when invoked.
    [Serializable]
    internal class PersistentCall
    {
        public Object target;
        public string methodName;
        public bool passesArgument;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        private List<PersistentCall> _persistentCalls = new List<PersistentCall>();

        [NonSerialized] private List<Delegate> _runtimeCalls;

        // The call's target must be a UnityEngine.Object, as for Unity's inspector.
        internal void AddPersistentCall(Delegate call, bool passesArgument)
        {
            _persistentCalls.Add(new PersistentCall { target = (Object)call.Target, methodName = call.Method.Name, passesArgument = passesArgument });
        }

        protected void AddCall(Delegate call)
        {
            _runtimeCalls ??= new List<Delegate>();
            _runtimeCalls.Add(call);
        }

        protected void RemoveCall(Delegate call) => _runtimeCalls?.RemoveAll(c => c.Equals(call));

        // The calls to make now: persistent ones first (as UnityAction, or as argumentType when they
        // take the event's argument), then runtime ones. Calls on destroyed objects are skipped.
        protected List<Delegate> PrepareInvoke(Type argumentType)
        {
            var calls = new List<Delegate>();
            foreach (var call in _persistentCalls)
            {
                if (call.target != null)
                {
                    calls.Add(Delegate.CreateDelegate(call.passesArgument ? argumentType : typeof(UnityAction), call.target, call.methodName));
                }
            }
            if (_runtimeCalls != null)
            {
                foreach (var call in _runtimeCalls)
                {
                    if (!(call.Target is Object target) || target != null)
                    {
                        calls.Add(call);
                    }
                }
            }
            return calls;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => AddCall(call);

        public void RemoveListener(UnityAction call) => RemoveCall(call);

        public void Invoke()
        {
            foreach (UnityAction call in PrepareInvoke(null))
            {
                call();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void Invoke(T0 arg0)
        {
            foreach (var call in PrepareInvoke(typeof(UnityAction<T0>)))
            {
                if (call is UnityAction<T0> withArgument)
                {
                    withArgument(arg0);
                }
                else
                {
                    ((UnityAction)call)();
                }
            }
        }
    }
}
