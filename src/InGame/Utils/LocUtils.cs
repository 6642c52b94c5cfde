using Lanes;
using UnityEngine;

namespace InGame.Utils
{
	/// <summary>
	/// The game's texts in the player's language (kept in PlayerPrefs "language", English by
	/// default), from the downloaded localization table.
	/// </summary>
	public static class LocUtils
	{
		static LocalizationParser texts = new LocalizationParser("");

		public static void Load(string tsv)
		{
			texts = new LocalizationParser(tsv);
		}

		/// <summary>
		/// The text of the tid, or the tid itself when it has none, with {0}, {1}... replaced by
		/// the arguments.
		/// </summary>
		public static string Localize(string tid, params object[] args)
		{
			string text = texts.Localize(tid, GetLanguage());
			return args.Length == 0 ? text : string.Format(text, args);
		}

		public static string GetLanguage()
		{
			return PlayerPrefs.GetString("language", "en");
		}

		public static void SetLanguage(string language)
		{
			PlayerPrefs.SetString("language", language);
		}
	}
}
