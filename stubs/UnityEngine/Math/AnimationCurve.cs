// Stand-in for UnityEngine.AnimationCurve (Unity engine): real math, only the members Crest calls.
using System;

namespace UnityEngine
{
	// Cubic Hermite segments between keys sorted by time; before the first key and after the last the
	// curve holds the end values (Unity's default clamp wrap mode). An empty curve evaluates to 0.
	[Serializable]
	public class AnimationCurve
	{
		Keyframe[] m_Keys;

		public AnimationCurve()
		{
			m_Keys = new Keyframe[0];
		}

		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = keys;
		}

		public Keyframe[] keys
		{
			get { return (Keyframe[])m_Keys.Clone(); }
			set
			{
				Keyframe[] copy = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
				// Stable sort by time (Array.Sort is not stable).
				int[] order = new int[copy.Length];
				float[] times = new float[copy.Length];
				for (int i = 0; i < copy.Length; i++)
				{
					order[i] = i;
					times[i] = copy[i].time;
				}
				Array.Sort(order, (a, b) => times[a] != times[b] ? times[a].CompareTo(times[b]) : a.CompareTo(b));
				m_Keys = new Keyframe[copy.Length];
				for (int i = 0; i < copy.Length; i++)
				{
					m_Keys[i] = copy[order[i]];
				}
			}
		}

		public float Evaluate(float time)
		{
			int count = m_Keys.Length;
			if (count == 0)
			{
				return 0f;
			}
			if (count == 1 || time <= m_Keys[0].time)
			{
				return m_Keys[0].value;
			}
			if (time >= m_Keys[count - 1].time)
			{
				return m_Keys[count - 1].value;
			}
			int i = 0;
			while (i < count - 2 && time >= m_Keys[i + 1].time)
			{
				i++;
			}
			Keyframe k0 = m_Keys[i];
			Keyframe k1 = m_Keys[i + 1];
			float dt = k1.time - k0.time;
			if (dt <= 0f)
			{
				return k1.value;
			}
			if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
			{
				// A stepped (constant) tangent holds the left value until the next key.
				return k0.value;
			}
			float t = (time - k0.time) / dt;
			float t2 = t * t;
			float t3 = t2 * t;
			float h00 = 2f * t3 - 3f * t2 + 1f;
			float h10 = t3 - 2f * t2 + t;
			float h01 = -2f * t3 + 3f * t2;
			float h11 = t3 - t2;
			return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
		}

		// Flat tangents at both ends: a smooth S from (timeStart, valueStart) to (timeEnd, valueEnd).
		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			if (timeStart == timeEnd)
			{
				return new AnimationCurve(new Keyframe(timeStart, valueStart));
			}
			return new AnimationCurve(
				new Keyframe(timeStart, valueStart, 0f, 0f),
				new Keyframe(timeEnd, valueEnd, 0f, 0f));
		}

		// A straight line from (timeStart, valueStart) to (timeEnd, valueEnd).
		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			if (timeStart == timeEnd)
			{
				return new AnimationCurve(new Keyframe(timeStart, valueStart));
			}
			float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
			return new AnimationCurve(
				new Keyframe(timeStart, valueStart, 0f, tangent),
				new Keyframe(timeEnd, valueEnd, tangent, 0f));
		}
	}
}
