// Stand-in for Unity's Gradient: colour and alpha keys blended linearly by Evaluate.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color color, float time)
        {
            this.color = color;
            this.time = time;
        }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }
    }

    [Serializable]
    public class Gradient
    {
        /// <summary>
        /// The keys are private here: this stub has no colorKeys or alphaKeys properties to read
        /// them back, as Unity's Gradient has, and no blend mode, so Evaluate always blends
        /// linearly.
        /// </summary>
        private GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        private GradientAlphaKey[] alphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = (GradientColorKey[])colorKeys.Clone();
            this.alphaKeys = (GradientAlphaKey[])alphaKeys.Clone();
            Array.Sort(this.colorKeys, (a, b) => a.time.CompareTo(b.time));
            Array.Sort(this.alphaKeys, (a, b) => a.time.CompareTo(b.time));
        }

        public Color Evaluate(float time)
        {
            Color c = Color.white;
            int last = colorKeys.Length - 1;
            if (last >= 0)
            {
                int i = 0;
                while (i < last && colorKeys[i + 1].time < time)
                {
                    i++;
                }
                c = i == last || time <= colorKeys[i].time
                    ? colorKeys[i].color
                    : Color.Lerp(colorKeys[i].color, colorKeys[i + 1].color, (time - colorKeys[i].time) / (colorKeys[i + 1].time - colorKeys[i].time));
            }
            float alpha = 1f;
            last = alphaKeys.Length - 1;
            if (last >= 0)
            {
                int i = 0;
                while (i < last && alphaKeys[i + 1].time < time)
                {
                    i++;
                }
                alpha = i == last || time <= alphaKeys[i].time
                    ? alphaKeys[i].alpha
                    : Mathf.Lerp(alphaKeys[i].alpha, alphaKeys[i + 1].alpha, (time - alphaKeys[i].time) / (alphaKeys[i + 1].time - alphaKeys[i].time));
            }
            return new Color(c.r, c.g, c.b, alpha);
        }
    }
}
