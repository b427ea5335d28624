using System;

namespace Obnenex
{
	/// <summary>
	/// Pseudo-random number generator
	/// </summary>
	public class PseudoRandomNumber
	{
		public const int Min = 0; // inclusive
		public const int Max = int.MaxValue; // inclusive
		public const int DefaultSeed = 1740262; // some random but known seed

		/// <summary>
		/// Four words of state. Next shifts them down one place per call.
		/// </summary>
		private const int HistoryLength = 4;
		private uint[] _history = new uint[HistoryLength];

		public PseudoRandomNumber(int seed = DefaultSeed)
		{
			// generate seed data
			for (int i = 0; i < HistoryLength; i++)
			{
				// For i = 0 this is always all ones (~s ^ s = -1), whatever the seed. Only the
				// other three words depend on the seed.
				_history[i] = (uint)(~seed ^ (seed << i));
			}

			// and throw-away the first few numbers
			for (int i = 0; i < HistoryLength; i++)
			{
				// The first outputs still reflect the simple seed pattern, so four are discarded.
				Next();
			}
		}

		/// <summary>
		/// Generate the next random number
		/// </summary>
		/// <returns>The random number Min .. Max (inclusive)</returns>
		public int Next()
		{
			// Step order matters: t is taken from the second-oldest word before the shift
			// overwrites it.
			uint t = _history[1] ^ (_history[1] << 11);
			for (int i = 1; i < (HistoryLength - 1); i++)
			{
				_history[i] = _history[i + 1];
			}
			_history[HistoryLength - 1] = _history[0];

			_history[0] = (_history[0] ^ (_history[0] >> 19)) ^ (t ^ (t >> 8));

			// bits 0 .. 30
			return (_history[0] == 0x80000000u) ? 0 : Math.Abs((int)_history[0]);
		}
		// return 0 .. 2147483647 = int.MaxValue

		/// <summary>
		/// Generate the next fraction (0 .. 1)
		/// </summary>
		/// <returns>Fraction</returns>
		public double NextPct()
		{
			// Next can return Max itself, so the result covers 0 to 1 with both ends included.
			return (Next() / (double)(double)Max);
		}

		/// <summary>
		/// Generate next integer within the specified range
		/// </summary>
		/// <param name="min">Minimum value</param>
		/// <param name="max">Maximum value (inclusive)</param>
		/// <returns>Random number</returns>
		public int Next(int min, int max)
		{
			// Truncation means max is returned only when NextPct is exactly 1. For example,
			// Next(0, 10) with a fraction of 0.55 gives 5.
			return min + (int)((max - min) * NextPct());
		}

		/// <summary>
		/// Generate next double within the specified range
		/// </summary>
		/// <param name="min">Minimum value</param>
		/// <param name="max">Maximum value (inclusive)</param>
		/// <returns>Random number</returns>
		public double Next(double min, double max)
		{
			return min + (max - min) * NextPct();
		}

		/// <summary>
		/// Generates a new shuffle index table
		/// This table changes the order of the integers 0 .. (length - 1)
		/// </summary>
		public static int[] NewShuffleIndexTable(int length)
		{
			int[] workingArray = new int[length];
			// initialize the array to [0, .. length-1]
			for (int i = 0; (i < length); i++) { workingArray[i] = i; }

			PseudoRandomNumber rand = new PseudoRandomNumber(DefaultSeed);
			int[] shuffledArray = new int[length];
			//We take a number at random between the first and last values in the working array, put it in the shuffled (result) array and throw it out of the woriking array.
			//So the sets don't overlap, we put the last value of the to-shuffle array in the place of the thrown out number.
			for (int i = 0; (i < length); i++)
			{
				// The live part of workingArray is 0 .. length-1-i. For example, with length 3 the
				// first pick is in 0..2, then 0..1, then 0.
				int n = rand.Next(0, (length - 1 - i));
				int x = workingArray[n];
				// The last live value fills the gap, so values not yet taken stay in the shrinking
				// front part.
				workingArray[n] = workingArray[((length - 1) - i)];
				shuffledArray[i] = x;
			}
			return shuffledArray;
		}
	}
}
