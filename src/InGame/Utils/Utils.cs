namespace InGame.Utils
{
	public static class Utils
	{
		public static int Clamp(int value, int min, int max)
		{
			return value < min ? min : value > max ? max : value;
		}
	}
}
