using System;
using System.Collections.Generic;

namespace ASMS2.BO
{
	/// <summary>A row of Translations: the texts of one item (TypeCd, FKId, ValueId) in one language.</summary>
	[Serializable]
	public class Translation
	{
		/// <summary>The languages labels are kept in; null until the program sets them.</summary>
		public static List<Language> USED_LANGUAGES;

		public int TranslationId { get; set; }
		public string TypeCd { get; set; }
		public string LanguageCd { get; set; }
		public string Title { get; set; }
		public string Label { get; set; }
		public string Description { get; set; }
		public int FKId { get; set; }
		public int? ValueId { get; set; }
	}

	[Serializable]
	public class Language
	{
		/// <summary>Language code, as Translations.LanguageCd holds it.</summary>
		public string ShortName { get; set; }
	}
}
