using System.Collections.Generic;

namespace Model
{
	/// <summary>
	/// The clan coins: their kinds, in the order of the profile's clanCoins.
	/// </summary>
	public static class ClanShop
	{
		public static readonly List<string> type_of_clan_coins = new List<string> { "coinCommon", "coinRare", "coinEpic" };

		public static bool isValidCoin(string type)
		{
			return type_of_clan_coins.Contains(type);
		}
	}
}
