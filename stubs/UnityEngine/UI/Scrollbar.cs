// Stand-in for Unity's UI Scrollbar: stores its value, kept within 0..1.
namespace UnityEngine.UI
{
    public class Scrollbar : Selectable
    {
        private float current;

        public float value
        {
            get { return current; }
            set { current = Mathf.Clamp01(value); }
        }
    }
}
