// Stand-in for Unity's ScriptableObject: a data object that gets Awake and OnEnable when created.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            T instance = (T)Cloner.FillSerialized(Activator.CreateInstance(typeof(T), true), 0);
            EngineHost.InitScriptableObject(instance);
            return instance;
        }
    }
}
