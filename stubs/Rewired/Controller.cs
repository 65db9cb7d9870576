// Stand-in for Rewired's Controller and Mouse: the stand-in device's keyboard and mouse (no joysticks are attached).
using UnityEngine;

namespace Rewired
{
    public class Controller
    {
        internal Controller(ControllerType type, int id)
        {
            this.type = type;
            this.id = id;
        }

        public ControllerType type { get; }
        public int id { get; }

        internal static ControllerType TypeOfKey(KeyCode key)
        {
            return key == StandInDevice.MouseWheel || key.ToString().StartsWith("Mouse") ? ControllerType.Mouse : ControllerType.Keyboard;
        }
    }

    public class Mouse : Controller
    {
        internal Mouse(int id) : base(ControllerType.Mouse, id)
        {
        }

        public Vector2 screenPosition { get; internal set; }
        internal float wheelDelta { get; set; }
    }
}
