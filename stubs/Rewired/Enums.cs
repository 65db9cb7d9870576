// Stand-in for Rewired's controller, action and axis-range enums: the members src names.
namespace Rewired
{
    public enum ControllerType
    {
        Keyboard,
        Mouse,
        Joystick
    }

    public enum InputActionType
    {
        Axis,
        Button
    }

    public enum AxisRange
    {
        Positive,
        Negative
    }
}
