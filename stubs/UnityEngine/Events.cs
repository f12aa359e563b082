// Stands in for UnityEngine.Events: UnityEvent with runtime listeners and the persistent calls a scene
// serializes (these are the ones Instantiate copies, pointed at the copied objects).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        [NonSerialized] readonly List<(Object target, MethodInfo method)> persistent = new List<(Object, MethodInfo)>();
        [NonSerialized] readonly List<Delegate> calls = new List<Delegate>();

        // Joins a method of a scene object as the scene's serialized event would.
        public void AddPersistentListener(Delegate call)
        {
            persistent.Add(((Object)call.Target, call.Method));
        }

        protected void Add(Delegate call) { calls.Add(call); }
        protected void Remove(Delegate call) { calls.Remove(call); }
        public void RemoveAllListeners() { calls.Clear(); }
        public int GetPersistentEventCount() { return persistent.Count; }

        protected void InvokeAll(object[] args)
        {
            // A persistent call gets either the event's argument or no argument. Unity also lets a
            // persistent call carry a fixed argument set in the Inspector, which this stub cannot
            // hold.
            foreach (var (target, method) in persistent.ToArray())
                if (target)
                    method.Invoke(target, method.GetParameters().Length == 0 ? null : args);
            foreach (Delegate call in calls.ToArray())
                call.DynamicInvoke(args);
        }

        internal UnityEventBase CloneFor(Dictionary<Object, Object> map)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (var (target, method) in persistent)
                copy.persistent.Add((map.TryGetValue(target, out Object mapped) ? mapped : target, method));
            return copy;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }
        public void RemoveListener(UnityAction call) { Remove(call); }

        public void Invoke()
        {
            try
            {
                InvokeAll(new object[0]);
            }
            catch (TargetInvocationException e)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void RemoveListener(UnityAction<T0> call) { Remove(call); }

        public void Invoke(T0 arg0)
        {
            try
            {
                InvokeAll(new object[] { arg0 });
            }
            catch (TargetInvocationException e)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }
    }
}
