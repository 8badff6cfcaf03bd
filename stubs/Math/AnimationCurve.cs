// Stand-in for Unity's UnityEngine.AnimationCurve and Keyframe (headless; see README).
using System;

namespace UnityEngine
{
    /// <summary>
    /// One key of a curve: a value at a time, with the slopes coming in and going out.
    /// </summary>
    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;
    }

    /// <summary>
    /// A curve through keyframes (serialized as `keys`, sorted by time). Between two keys it is the
    /// cubic Hermite curve of their values and tangents; before the first key and after the last it
    /// keeps the end value.
    /// </summary>
    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys = new Keyframe[0];

        public float Evaluate(float time)
        {
            if (time <= keys[0].time)
            {
                return keys[0].value;
            }
            int i = 1;
            while (i < keys.Length && keys[i].time < time)
            {
                i++;
            }
            if (i == keys.Length)
            {
                return keys[i - 1].value;
            }
            Keyframe k0 = keys[i - 1], k1 = keys[i];
            float dt = k1.time - k0.time, s = (time - k0.time) / dt, s2 = s * s, s3 = s2 * s;
            return (2f * s3 - 3f * s2 + 1f) * k0.value + (s3 - 2f * s2 + s) * dt * k0.outTangent
                + (-2f * s3 + 3f * s2) * k1.value + (s3 - s2) * dt * k1.inTangent;
        }
    }
}
