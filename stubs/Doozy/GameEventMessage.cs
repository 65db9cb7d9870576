// Stand-in for Doozy's GameEventMessage: SendEvent calls at once every handler registered for that event name.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Doozy.Engine
{
    public static class GameEventMessage
    {
        private static readonly Dictionary<string, List<Action>> listeners = new Dictionary<string, List<Action>>();

        static GameEventMessage()
        {
            EngineHost.Resetting += listeners.Clear;
        }

        public static void SendEvent(string eventName)
        {
            List<Action> handlers;
            if (listeners.TryGetValue(eventName, out handlers))
            {
                foreach (Action handler in handlers.ToArray())
                {
                    handler();
                }
            }
        }

        public static void AddListener(string eventName, Action handler)
        {
            List<Action> handlers;
            if (!listeners.TryGetValue(eventName, out handlers))
            {
                handlers = new List<Action>();
                listeners.Add(eventName, handlers);
            }
            handlers.Add(handler);
        }

        public static void RemoveListener(string eventName, Action handler)
        {
            List<Action> handlers;
            if (listeners.TryGetValue(eventName, out handlers))
            {
                handlers.Remove(handler);
            }
        }
    }
}
