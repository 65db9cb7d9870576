// Stand-in for Rewired's Player: reports, frame by frame, the actions the stand-in device holds, and owns the player's controller maps.
using System.Collections.Generic;
using System.Linq;

namespace Rewired
{
    public class Player
    {
        private Dictionary<int, float> current = new Dictionary<int, float>();
        private Dictionary<int, float> previous = new Dictionary<int, float>();
        private readonly HashSet<int> held = new HashSet<int>();
        private readonly Dictionary<int, float> axes = new Dictionary<int, float>();
        private readonly Dictionary<int, float> taps = new Dictionary<int, float>();

        internal Player(int id, string name)
        {
            this.id = id;
            this.name = name;
            controllers = new ControllerHelper();
        }

        public int id { get; }
        internal string name { get; }
        public ControllerHelper controllers { get; }

        public float GetAxis(string actionName)
        {
            return Value(current, actionName);
        }

        public bool GetButton(string actionName)
        {
            return Value(current, actionName) != 0f;
        }

        public bool GetButtonDown(string actionName)
        {
            return Value(current, actionName) != 0f && Value(previous, actionName) == 0f;
        }

        public bool GetButtonUp(string actionName)
        {
            return Value(current, actionName) == 0f && Value(previous, actionName) != 0f;
        }

        /// <summary>
        /// userAssignableMapsOnly is ignored and every map is saved, whereas Rewired, given true,
        /// keeps only the maps marked user-assignable.
        /// </summary>
        public PlayerSaveData GetSaveData(bool userAssignableMapsOnly)
        {
            return new PlayerSaveData(controllers.maps.All.Select(x => new ControllerMapSaveData(ReInput.controllers.Get(x.controllerType, x.controllerId), x)).ToList());
        }

        internal void Hold(int actionId, bool state)
        {
            if (state)
            {
                held.Add(actionId);
            }
            else
            {
                held.Remove(actionId);
            }
        }

        internal void SetAxis(int actionId, float value)
        {
            if (value == 0f)
            {
                axes.Remove(actionId);
            }
            else
            {
                axes[actionId] = value;
            }
        }

        internal void Tap(int actionId, float value)
        {
            taps[actionId] = value;
        }

        internal void Tick()
        {
            Dictionary<int, float> next = previous;
            previous = current;
            current = next;
            current.Clear();
            foreach (KeyValuePair<int, float> axis in axes)
            {
                current[axis.Key] = axis.Value;
            }
            foreach (int actionId in held)
            {
                current[actionId] = 1f;
            }
            foreach (KeyValuePair<int, float> tap in taps)
            {
                current[tap.Key] = tap.Value;
            }
            taps.Clear();
        }

        private static float Value(Dictionary<int, float> values, string actionName)
        {
            InputAction action = ReInput.mapping.GetAction(actionName);
            return action != null && values.TryGetValue(action.id, out float value) ? value : 0f;
        }

        public class ControllerHelper
        {
            internal ControllerHelper()
            {
                maps = new MapHelper();
            }

            public MapHelper maps { get; }
            internal Controller lastActive { get; set; }

            public Controller GetLastActiveController()
            {
                return lastActive ?? ReInput.controllers.Keyboard;
            }

            public Controller GetController(ControllerType type, int controllerId)
            {
                return ReInput.controllers.Get(type, controllerId);
            }
        }

        public class MapHelper
        {
            private readonly List<ControllerMap> maps = new List<ControllerMap>();

            internal IEnumerable<ControllerMap> All { get { return maps; } }

            public ControllerMap GetMap(ControllerType controllerType, int controllerId, int categoryId, int layoutId)
            {
                return maps.Find(x => x.controllerType == controllerType && x.controllerId == controllerId && x.categoryId == categoryId && x.layoutId == layoutId);
            }

            public ControllerMap GetFirstMapInCategory(Controller controller, int categoryId)
            {
                return maps.Find(x => x.controllerType == controller.type && x.controllerId == controller.id && x.categoryId == categoryId);
            }

            public ActionElementMap GetFirstElementMapWithAction(ControllerType controllerType, string actionName, bool skipDisabledMaps)
            {
                InputAction action = ReInput.mapping.GetAction(actionName);
                if (action == null)
                {
                    return null;
                }
                return maps.Where(x => x.controllerType == controllerType && (x.enabled || !skipDisabledMaps))
                    .SelectMany(x => x.ElementMapsWithAction(action.id))
                    .FirstOrDefault();
            }

            public void AddMapFromJson(ControllerType controllerType, int controllerId, string json)
            {
                ControllerMap.ReadHeader(json, out int categoryId, out string categoryName, out int layoutId);
                ControllerMap map = GetMap(controllerType, controllerId, categoryId, layoutId);
                if (map == null)
                {
                    map = new ControllerMap(controllerType, controllerId, categoryId, categoryName, layoutId);
                    maps.Add(map);
                }
                map.LoadJson(json);
            }

            public void LoadDefaultMaps(ControllerType controllerType)
            {
                foreach (ControllerMap map in maps.Where(x => x.controllerType == controllerType))
                {
                    ReInput.mapping.FillDefaults(map);
                }
            }

            public void SetMapsEnabled(bool state, ControllerType controllerType, string categoryName)
            {
                foreach (ControllerMap map in maps.Where(x => x.controllerType == controllerType && x.categoryName == categoryName))
                {
                    map.enabled = state;
                }
            }

            public void SetMapsEnabled(bool state, int categoryId)
            {
                foreach (ControllerMap map in maps.Where(x => x.categoryId == categoryId))
                {
                    map.enabled = state;
                }
            }

            internal void Add(ControllerMap map)
            {
                maps.Add(map);
            }
        }
    }
}
