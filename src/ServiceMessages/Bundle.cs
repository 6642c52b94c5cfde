using System.Collections.Generic;

namespace ServiceMessages
{
	/// <summary>
	/// Everything a reward or a purchase gives: gems, hero tokens, clan coins, boxes (gachas),
	/// materials, xp, avatars, and the heroes or bundles it unlocks.
	/// </summary>
	public class Bundle : MessageData
	{
		public string id = string.Empty;
		public int gems;
		public List<Token> tokens = new List<Token>();
		public List<ClanCoins> clanCoins = new List<ClanCoins>();
		public List<string> heroUnlocks = new List<string>();
		public List<string> bundleUnlocks = new List<string>();
		public List<string> gachas = new List<string>();
		public int materials;
		public int xp;
		public List<string> avatars = new List<string>();

		public Bundle Copy()
		{
			return CopyAs<Bundle>();
		}

		/// <summary>
		/// Adds the other bundle's contents into this one; a null bundle adds nothing.
		/// </summary>
		public void AddAssign(Bundle other)
		{
			if (other == null)
			{
				return;
			}
			Bundle copy = other.Copy();
			gems += copy.gems;
			tokens.AddRange(copy.tokens);
			clanCoins.AddRange(copy.clanCoins);
			heroUnlocks.AddRange(copy.heroUnlocks);
			bundleUnlocks.AddRange(copy.bundleUnlocks);
			gachas.AddRange(copy.gachas);
			materials += copy.materials;
			xp += copy.xp;
			avatars.AddRange(copy.avatars);
		}
	}
}
