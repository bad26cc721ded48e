using System;

namespace Alpha
{
	public class MSRandom
	{
		public MSRandom()
		{
			DateTime dateTime = DateTime.Now.ToLocalTime();
			DateTime dateTime2 = new DateTime(1970, 1, 1).ToLocalTime();
			this.Seed = (long)(dateTime - dateTime2).TotalSeconds;
		}

		public MSRandom(long seed)
		{
			this.Seed = seed;
		}

		public long Seed { get; set; }

		public int Next()
		{
			return (int)(this.RandomTable() % 2147483647L);
		}

		public int Next(int max)
		{
			return (int)(this.RandomTable() % (long)max);
		}

		public int Next(int min, int max)
		{
			return (int)(this.RandomTable() % (long)(max - min) + (long)min);
		}

		private long RandomTable()
		{
			this.Seed = this.Seed * 214013L + 2531011L;
			return this.Seed >> 16 & 32767L;
		}
	}
}
