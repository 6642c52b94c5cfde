using System;

namespace InGame.Utils
{
	public static class Utils
	{
		public static int Clamp(int value, int min, int max)
		{
			return UnityEngine.Mathf.Clamp(value, min, max);
		}

		/// <summary>
		/// What is left of durationHours counted from start: start + durationHours - now (negative
		/// once it has passed).
		/// </summary>
		public static TimeSpan GetRemainingTime(float durationHours, DateTime start, DateTime now)
		{
			return start + TimeSpan.FromHours(durationHours) - now;
		}
	}
}
