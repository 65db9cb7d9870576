// Stand-in for Rewired's InputMapper: while listening, the next key the stand-in device presses on the context's controller is bound to the context's action.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public class InputMapper
    {
        private static readonly List<InputMapper> listening = new List<InputMapper>();
        private Context context;
        private float listenedSeconds;

        public Options options { get; } = new Options();

        public event Action<InputMappedEventData> InputMappedEvent;
        public event Action<StoppedEventData> StoppedEvent;

        public void Start(Context context)
        {
            this.context = context;
            listenedSeconds = 0f;
            if (!listening.Contains(this))
            {
                listening.Add(this);
            }
        }

        public void Stop()
        {
            if (listening.Remove(this))
            {
                context = null;
                StoppedEvent?.Invoke(new StoppedEventData());
            }
        }

        internal static void Tick(float unscaledDeltaTime)
        {
            foreach (InputMapper mapper in listening.ToArray())
            {
                mapper.listenedSeconds += unscaledDeltaTime;
                // A timeout here only stops the session and raises StoppedEvent, while Rewired
                // raises its TimedOutEvent as well.
                if (mapper.options.timeout > 0f && mapper.listenedSeconds >= mapper.options.timeout)
                {
                    mapper.Stop();
                }
            }
        }

        // Offers a pressed key to the listening mappers; true when a mapping session took it.
        internal static bool Poll(KeyCode key)
        {
            if (listening.Count == 0)
            {
                return false;
            }
            foreach (InputMapper mapper in listening.ToArray())
            {
                if (listening.Contains(mapper))
                {
                    mapper.TryMap(key);
                }
            }
            return true;
        }

        internal static void Reset()
        {
            listening.Clear();
        }

        private void TryMap(KeyCode key)
        {
            ControllerMap map = context.controllerMap;
            ControllerType type = Controller.TypeOfKey(key);
            if (map == null || map.controllerType != type)
            {
                return;
            }
            if (options.isElementAllowedCallback != null)
            {
                ControllerPollingInfo info = new ControllerPollingInfo(type, key);
                foreach (Func<ControllerPollingInfo, bool> callback in options.isElementAllowedCallback.GetInvocationList())
                {
                    if (!callback(info))
                    {
                        return;
                    }
                }
            }
            // The key is bound without any conflict check, unlike Rewired, whose mapper can find
            // other elements bound to the same action and raise ConflictFoundEvent.
            ActionElementMap elementMap = context.actionElementMapToReplace;
            if (elementMap != null && elementMap.controllerMap == map)
            {
                elementMap.actionId = context.actionId;
                elementMap.keyCode = key;
                elementMap.axisContribution = context.actionRange;
            }
            else
            {
                elementMap = map.Add(context.actionId, key, context.actionRange);
            }
            InputMappedEvent?.Invoke(new InputMappedEventData(elementMap));
            Stop();
        }

        public class Context
        {
            public int actionId;
            public ControllerMap controllerMap;
            public AxisRange actionRange;
            public ActionElementMap actionElementMapToReplace;
        }

        /// <summary>
        /// Only timeout and isElementAllowedCallback are read here, while in Rewired the other
        /// options also decide which polled elements may be mapped.
        /// </summary>
        public class Options
        {
            public float timeout;
            public bool allowAxes;
            public bool ignoreMouseXAxis;
            public bool ignoreMouseYAxis;
            public bool allowKeyboardKeysWithModifiers;
            public Func<ControllerPollingInfo, bool> isElementAllowedCallback;
        }

        public class InputMappedEventData
        {
            internal InputMappedEventData(ActionElementMap actionElementMap)
            {
                this.actionElementMap = actionElementMap;
            }

            public ActionElementMap actionElementMap { get; }
        }

        public class StoppedEventData
        {
            internal StoppedEventData()
            {
            }
        }
    }

    public class ControllerPollingInfo
    {
        internal ControllerPollingInfo(ControllerType controllerType, KeyCode keyboardKey)
        {
            this.controllerType = controllerType;
            this.keyboardKey = keyboardKey;
        }

        public ControllerType controllerType { get; }
        public KeyCode keyboardKey { get; }
    }
}
