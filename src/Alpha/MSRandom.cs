/*
 * Linear congruential generator: each step sets Seed to Seed * 214013 + 2531011 and returns bits
 * 16 to 30, so raw values lie in 0..32767. The default seed is seconds since 1970.
 */
using System;

namespace Alpha
{
	public class MSRandom
	{
		public MSRandom()
		{
			DateTime now = DateTime.Now.ToLocalTime();
			DateTime epoch = new DateTime(1970, 1, 1).ToLocalTime();
			Seed = (long)(now - epoch).TotalSeconds;
		}

		public MSRandom(long seed)
		{
			Seed = seed;
		}

		public long Seed { get; set; }

		public int Next()
		{
			return (int)(RandomTable() % int.MaxValue);
		}

		public int Next(int max)
		{
			return (int)(RandomTable() % max);
		}

		public int Next(int min, int max)
		{
			return (int)(RandomTable() % (max - min) + min);
		}

		private long RandomTable()
		{
			Seed = Seed * 214013L + 2531011L;
			return Seed >> 16 & 32767L;
		}
	}
}
