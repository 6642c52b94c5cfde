using System;

namespace Model
{
	/// <summary>
	/// Prices in gems.
	/// </summary>
	public static class Economy
	{
		/// <summary>
		/// Gems to skip a wait of the given seconds: multiplier * seconds ^ exponent, rounded up.
		/// A wait that is over (zero or negative seconds) costs nothing.
		/// </summary>
		public static int Cost(int seconds, float multiplier, float exponent)
		{
			if (seconds <= 0)
			{
				return 0;
			}
			return (int)Math.Ceiling(multiplier * Math.Pow(seconds, exponent));
		}
	}
}
