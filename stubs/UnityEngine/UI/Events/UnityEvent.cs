// Stand-in for Unity's UnityEvent: keeps run-time listeners and calls them in order on Invoke, after the scene's persistent calls.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    [Serializable]
    public class UnityEvent
    {
        [Serializable]
        private sealed class PersistentCall
        {
            public Object target;
            public MethodInfo method;
            public object[] arguments;
        }

        private readonly List<UnityAction> listeners = new List<UnityAction>();
        private readonly List<PersistentCall> persistentCalls = new List<PersistentCall>();

        // Stand-in hook: a call set in the scene file (a persistent listener); it keeps its target, so Instantiate points it at the copy.
        public void AddPersistentListener(Object target, string methodName, params object[] arguments)
        {
            MethodInfo method = target.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Array.ConvertAll(arguments, a => a.GetType()), null);
            if (method == null)
            {
                throw new MissingMethodException(target.GetType().Name, methodName);
            }
            persistentCalls.Add(new PersistentCall { target = target, method = method, arguments = arguments });
        }

        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        public void RemoveListener(UnityAction call)
        {
            listeners.RemoveAll(l => l == call);
        }

        public void RemoveAllListeners()
        {
            listeners.Clear();
        }

        public void Invoke()
        {
            foreach (PersistentCall call in persistentCalls.ToArray())
            {
                if (call.target != null)
                {
                    call.method.Invoke(call.target, BindingFlags.DoNotWrapExceptions, null, call.arguments, null);
                }
            }
            foreach (UnityAction listener in listeners.ToArray())
            {
                listener?.Invoke();
            }
        }
    }

    /// <summary>
    /// Unlike Unity's generic UnityEvent, this one keeps no persistent calls, so Invoke reaches
    /// only listeners added at run time.
    /// </summary>
    [Serializable]
    public class UnityEvent<T0>
    {
        private readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            listeners.Add(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            listeners.RemoveAll(l => l == call);
        }

        public void RemoveAllListeners()
        {
            listeners.Clear();
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> listener in listeners.ToArray())
            {
                listener?.Invoke(arg0);
            }
        }
    }
}
