using System;
using System.Collections.Generic;
using System.IO;

namespace Localization
{
	/// <summary>
	/// The UI's texts by key, read on first use from the language file that ships with the game,
	/// Localization/texts.tsv: a header line "key TAB language", then one "key TAB text" a line.
	/// The language named in the header picks the fonts (Russian, ChineseSimplified, ChineseTraditional).
	/// </summary>
	public static class LocalizationManager
	{
		public enum CharModes { Latin, ChineseSimplified, ChineseTraditional }

		public static event Action OnUpdateLanguage;

		private static Dictionary<string, string> texts;
		private static bool useRussianFont;
		private static CharModes charMode;

		public static bool UseRussianFont {
			get { LoadTexts(); return useRussianFont; }
		}

		public static CharModes CharMode {
			get { LoadTexts(); return charMode; }
		}

		/// <summary>
		/// Returns the fallback for a key the language file lacks.
		/// </summary>
		public static string getLocalizedString(string key, string fallback)
		{
			LoadTexts();
			string text;
			return texts.TryGetValue(key, out text) ? text : fallback;
		}

		private static void LoadTexts()
		{
			if (texts != null)
				return;
			string[] lines = File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Path.Combine("Localization", "texts.tsv")));
			string language = lines[0].Split('\t')[1];
			var loaded = new Dictionary<string, string>();
			for (int i = 1; i < lines.Length; i++) {
				string[] cells = lines[i].Split('\t');
				if (cells.Length > 1)
					loaded[cells[0]] = cells[1];
			}
			useRussianFont = language == "Russian";
			charMode = Enum.IsDefined(typeof(CharModes), language) ? (CharModes)Enum.Parse(typeof(CharModes), language) : CharModes.Latin;
			texts = loaded;
			if (OnUpdateLanguage != null)
				OnUpdateLanguage();
		}
	}
}
