// Stand-in for Unity's BaseEventData and PointerEventData: a plain record of one pointer event, filled by whoever sends it.
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left = 0,
            Right = 1
        }

        public InputButton button { get; set; }

        public int clickCount { get; set; }

        public bool dragging { get; set; }

        public Vector2 position { get; set; }

        public Vector2 scrollDelta { get; set; }
    }
}
