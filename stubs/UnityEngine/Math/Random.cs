// Stand-in for UnityEngine.Random (Unity engine): real math, only the members Crest calls.
using System;

namespace UnityEngine
{
	// One global xorshift128 generator (as Unity's), seeded by InitState. Until InitState is called it
	// starts from seed 0, so runs are reproducible (Unity seeds it from the clock instead).
	public static class Random
	{
		[Serializable]
		public struct State
		{
			internal uint s0;
			internal uint s1;
			internal uint s2;
			internal uint s3;
		}

		static State current = Seeded(0);

		public static State state
		{
			get { return current; }
			set { current = value; }
		}

		public static void InitState(int seed)
		{
			current = Seeded(seed);
		}

		// A float in [0, 1], both ends included.
		public static float value
		{
			get { return (Next() & 0x7FFFFFu) / 8388607f; }
		}

		// A float in [minInclusive, maxInclusive].
		public static float Range(float minInclusive, float maxInclusive)
		{
			float t = value;
			return minInclusive + (maxInclusive - minInclusive) * t;
		}

		// An int in [minInclusive, maxExclusive); min when both are equal; (max, min] when max < min.
		public static int Range(int minInclusive, int maxExclusive)
		{
			if (minInclusive < maxExclusive)
			{
				long span = (long)maxExclusive - minInclusive;
				return (int)(minInclusive + (long)(Next() % (ulong)span));
			}
			if (minInclusive > maxExclusive)
			{
				long span = (long)minInclusive - maxExclusive;
				return (int)(minInclusive - (long)(Next() % (ulong)span));
			}
			return minInclusive;
		}

		static State Seeded(int seed)
		{
			State s;
			s.s0 = (uint)seed;
			s.s1 = s.s0 * 1812433253u + 1u;
			s.s2 = s.s1 * 1812433253u + 1u;
			s.s3 = s.s2 * 1812433253u + 1u;
			return s;
		}

		static uint Next()
		{
			uint t = current.s0 ^ (current.s0 << 11);
			current.s0 = current.s1;
			current.s1 = current.s2;
			current.s2 = current.s3;
			current.s3 = current.s3 ^ (current.s3 >> 19) ^ t ^ (t >> 8);
			return current.s3;
		}
	}
}
