// Stand-in for Unity's AnimationCurve and Keyframe: keys with tangents, evaluated by cubic Hermite interpolation and clamped outside the keys.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float time, float value)
            : this(time, value, 0f, 0f)
        {
        }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }
    }

    [Serializable]
    public class AnimationCurve
    {
        private readonly List<Keyframe> keyList = new List<Keyframe>();

        public AnimationCurve(params Keyframe[] keys)
        {
            keyList.AddRange(keys);
            keyList.Sort((a, b) => a.time.CompareTo(b.time));
        }

        public float Evaluate(float time)
        {
            int count = keyList.Count;
            if (count == 0)
            {
                return 0f;
            }
            // Outside the keys the end value is always held; Unity does this with its default wrap
            // modes but can also loop or ping-pong.
            if (time <= keyList[0].time)
            {
                return keyList[0].value;
            }
            if (time >= keyList[count - 1].time)
            {
                return keyList[count - 1].value;
            }
            int i = 1;
            while (keyList[i].time < time)
            {
                i++;
            }
            Keyframe k0 = keyList[i - 1];
            Keyframe k1 = keyList[i];
            float dt = k1.time - k0.time;
            if (dt <= 0f || float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
            {
                return k0.value;
            }
            float s = (time - k0.time) / dt;
            float s2 = s * s;
            float s3 = s2 * s;
            float h00 = 2f * s3 - 3f * s2 + 1f;
            float h10 = s3 - 2f * s2 + s;
            float h01 = -2f * s3 + 3f * s2;
            float h11 = s3 - s2;
            // Tangents are unweighted here; Unity's weighted keyframes are not modelled.
            return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
        }
    }
}
