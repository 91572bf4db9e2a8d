// Stand-in for the Unity engine (UnityEngine): AnimationCurve, only the members the project calls.
using System;

namespace UnityEngine
{
    public class AnimationCurve
    {
        Keyframe[] m_Keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            m_Keys = keys == null ? new Keyframe[0] : (Keyframe[])keys.Clone();
            Array.Sort(m_Keys, (a, b) => a.time.CompareTo(b.time));
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
        }

        // Cubic Hermite between the two keys around time, using their tangents; clamped outside the keys.
        public float Evaluate(float time)
        {
            if (m_Keys.Length == 0)
            {
                return 0f;
            }
            Keyframe first = m_Keys[0];
            Keyframe last = m_Keys[m_Keys.Length - 1];
            if (time <= first.time)
            {
                return first.value;
            }
            for (int i = 1; i < m_Keys.Length; i++)
            {
                Keyframe k0 = m_Keys[i - 1];
                Keyframe k1 = m_Keys[i];
                if (time > k1.time)
                {
                    continue;
                }
                float dt = k1.time - k0.time;
                if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
                {
                    // An infinite tangent makes a step: the value holds until the next key.
                    return time < k1.time ? k0.value : k1.value;
                }
                float s = (time - k0.time) / dt;
                float s2 = s * s;
                float s3 = s2 * s;
                return (2f * s3 - 3f * s2 + 1f) * k0.value + (s3 - 2f * s2 + s) * k0.outTangent * dt
                    + (-2f * s3 + 3f * s2) * k1.value + (s3 - s2) * k1.inTangent * dt;
            }
            return last.value;
        }
    }
}
