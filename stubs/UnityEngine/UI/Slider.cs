// Stand-in for Unity's UI Slider: value is kept within minValue..maxValue and onValueChanged fires when it changes.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        private float min;
        private float max = 1f;
        private float current;

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        public float minValue
        {
            get { return min; }
            set
            {
                min = value;
                Set(current);
            }
        }

        public float maxValue
        {
            get { return max; }
            set
            {
                max = value;
                Set(current);
            }
        }

        public float value
        {
            get { return current; }
            set { Set(value); }
        }

        private void Set(float input)
        {
            // This stub has no wholeNumbers option, so unlike Unity's Slider the value is never
            // rounded, only clamped.
            float clamped = Mathf.Clamp(input, min, max);
            if (clamped == current)
            {
                return;
            }
            current = clamped;
            onValueChanged.Invoke(current);
        }
    }
}
