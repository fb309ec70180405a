/*
 * Resolves the text shown in the UI. Localized strings come from embedded resource sets, searched
 * in order for the current language, the default language and English. When none has the text, the
 * caller's fallback or the key itself is returned, and a shortened set follows the same order
 * under its own key prefix. The resource managers live in static fields and are built once,
 * lazily, on the first lookup. Labels for property sets, properties and product groups come
 * instead from cached Translation rows, and CheckForTranslation picks between these sources from
 * the shape of a name.
 */
using Sydevan.Asms2.DataModelling;
using ASMS2.Common;
using Sydevan.Data.Cache;
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Text.RegularExpressions;

namespace Sydevan.Asms2.Localization
{
    public class Languages
    {
        /// <summary>
        /// Gets the language codes
        /// </summary>
        public static List<string> LanguageCodes { get { return Asms2DbContext.GetUsedLanguages(); } }

        /// <summary>
        /// Gets the current language
        /// </summary>
        public static string CurrentLanguage { get { return Asms2DbContext.GetCurrentLanguage(); } }

        /// <summary>
        /// Gets the default language
        /// </summary>
        public static string DefaultLanguage { get { return Asms2DbContext.GetDefaultLanguage(); } }

        /// <summary>
        /// Set once all managers have been probed; while it is false, each lookup calls
        /// GenerateResourceManagers first.
        /// </summary>
        static bool alreadyTested = false;
        /// <summary>
        /// Each manager stays null when its resource set is absent or was not needed, and lookups
        /// skip null managers.
        /// </summary>
        static ResourceManager currentLanguageResourceManager = null;
        static ResourceManager defaultLanguageResourceManager = null;
        static ResourceManager englishResourceManager = null;
        static ResourceManager currentLanguageResourceManagerShort = null;
        static ResourceManager defaultLanguageResourceManagerShort = null;
        static ResourceManager englishResourceManagerShort = null;
        /// <summary>
        /// Holds display names per property id, filled by GetPropertyDisplayName when translating.
        /// Entries are never removed here, so a name keeps the language that was current at its
        /// first lookup.
        /// </summary>
        static ConcurrentDictionary<int, string> m_propertyDisplayNames = new ConcurrentDictionary<int, string>();

        /// <summary>
        /// Determines whether some resource files exists and generates the corresponding resx managers
        /// </summary>
        public static void GenerateResourceManagers()
        {
            if (!alreadyTested)
            {
                //Current language
                try
                {
                    // The base name is the translations resource with the language code appended
                    // directly, e.g. current language "DE" gives "...Translations.TranslationsDE".
                    currentLanguageResourceManager = new ResourceManager("Sydevan.Asms2.Localization.Translations.Translations" + Languages.CurrentLanguage, System.Reflection.Assembly.GetExecutingAssembly());
                    currentLanguageResourceManager.IgnoreCase = true;
                    // The probe forces the resource set to load, so a missing set throws here and
                    // the catch leaves the manager null rather than failing on every later lookup.
                    currentLanguageResourceManager.GetString("");
                }
                catch 
                {
                    currentLanguageResourceManager = null;
                }
                try
                {
                    currentLanguageResourceManagerShort = new ResourceManager("Sydevan.Asms2.Localization.Translations.Translations_Shortened" + Languages.CurrentLanguage, System.Reflection.Assembly.GetExecutingAssembly());
                    currentLanguageResourceManagerShort.IgnoreCase = true;
                    currentLanguageResourceManagerShort.GetString("");
                }
                catch 
                {
                    currentLanguageResourceManagerShort = null;
                }

                // When the current and default languages are the same, the default managers stay
                // null and fallback goes straight to English.
                if (Languages.CurrentLanguage != Languages.DefaultLanguage)
                {
                    //Default Language
                    try
                    {
                        defaultLanguageResourceManager = new ResourceManager("Sydevan.Asms2.Localization.Translations.Translations" + Languages.DefaultLanguage, System.Reflection.Assembly.GetExecutingAssembly());
                        defaultLanguageResourceManager.IgnoreCase = true;
                        defaultLanguageResourceManager.GetString("");
                    }
                    catch 
                    {
                        defaultLanguageResourceManager = null;
                    }
                    try
                    {
                        defaultLanguageResourceManagerShort = new ResourceManager("Sydevan.Asms2.Localization.Translations.Translations_Shortened" + Languages.DefaultLanguage, System.Reflection.Assembly.GetExecutingAssembly());
                        defaultLanguageResourceManagerShort.IgnoreCase = true;
                        defaultLanguageResourceManagerShort.GetString("");
                    }
                    catch 
                    {
                        defaultLanguageResourceManagerShort = null;
                    }
                }

                // English managers are built only when neither the current nor the default
                // language is "EN", compared case-sensitively; otherwise English is already
                // covered above.
                if (Languages.CurrentLanguage != "EN" && Languages.DefaultLanguage != "EN")
                {
                    //English
                    try
                    {
                        englishResourceManager = new ResourceManager("Sydevan.Asms2.Localization.Translations.TranslationsEN", System.Reflection.Assembly.GetExecutingAssembly());
                        englishResourceManager.IgnoreCase = true;
                        englishResourceManager.GetString("");
                    }
                    catch 
                    {
                        englishResourceManager = null;
                    }
                    try
                    {
                        englishResourceManagerShort = new ResourceManager("Sydevan.Asms2.Localization.Translations.Translations_ShortenedEN", System.Reflection.Assembly.GetExecutingAssembly());
                        englishResourceManagerShort.IgnoreCase = true;
                        englishResourceManagerShort.GetString("");
                    }
                    catch 
                    {
                        englishResourceManagerShort = null;
                    }
                }

                // Set after probing even when every manager ended up null, so missing resources
                // are not probed again.
                alreadyTested = true;
            }
        }

        /// <summary>
        /// Gets a translated string from "key" from the current or default language resx file, otherwise from the english resx file, otherwise an empty string
        /// </summary>
        private static string GetLocalizedStringFromResx(string code)
        {
            if (!alreadyTested) { GenerateResourceManagers(); }

            // Resource keys carry the "ASMS2_" prefix, e.g. code "product" is looked up as
            // "ASMS2_product".
            string Tag = "ASMS2_" + code;

            string LT = "";
            if (currentLanguageResourceManager != null)
            {
                LT = currentLanguageResourceManager.GetString(Tag);
            }
            // The default and English sets are consulted only when the current language gave null
            // or blank text, and English only if the default also gave nothing. Example: current
            // FR has no entry and default DE has one, so the DE text is returned.
            if (string.IsNullOrWhiteSpace(LT))
            {
                if (defaultLanguageResourceManager != null)
                {
                    LT = defaultLanguageResourceManager.GetString(Tag);
                }
                if (string.IsNullOrWhiteSpace(LT) && englishResourceManager != null)
                {
                    LT = englishResourceManager.GetString(Tag);
                }
            }

            // Never returns null: no match yields "", and found text is trimmed.
            return (LT == null) ? "" : LT.Trim();
        }

        /// <summary>
        /// Gets a translated string from "key" from the current or default language resx file, otherwise from the english resx file, otherwise null
        /// </summary>
        private static string GetLocalizedStringFromShortenedResx(string code)
        {
            if (!alreadyTested) { GenerateResourceManagers(); }

            // Shortened keys use their own prefix, "ASMS2Short_".
            string Tag = "ASMS2Short_" + code;

            string LT = "";
            if (currentLanguageResourceManagerShort != null)
            {
                LT = currentLanguageResourceManagerShort.GetString(Tag);
            }
            if (string.IsNullOrWhiteSpace(LT))
            {
                if (defaultLanguageResourceManagerShort != null)
                {
                    LT = defaultLanguageResourceManagerShort.GetString(Tag);
                }
                if (string.IsNullOrWhiteSpace(LT) && englishResourceManagerShort != null)
                {
                    LT = englishResourceManagerShort.GetString(Tag);
                }
            }

            // Unlike the full variant, the text is not trimmed, and null comes back when no
            // manager exists or none has the key.
            return LT;
        }

        /// <summary>
        /// Returns a shortened string for the specified key
        /// </summary>
        public static string GetShortenedString(string key, string fallbackvalue = "")
        {
            string T = GetLocalizedStringFromShortenedResx(key);
            if (!string.IsNullOrWhiteSpace(T))
            {
                return T;
            }
            // A blank fallback means the key itself is returned, e.g. GetShortenedString("qty")
            // with no entry gives "qty".
            if (string.IsNullOrWhiteSpace(fallbackvalue))
            {
                return key;
            }
            return fallbackvalue;
        }

        /// <summary>
        /// Returns a localized string for the specified key
        /// </summary>
        public static string GetLocalizedString(string key, string fallbackvalue = "")
        {
            string T = GetLocalizedStringFromResx(key);
            if (!string.IsNullOrWhiteSpace(T))
            {
                return T;
            }
            // Gives the same three-step result: the translation, then a non-blank fallback, then
            // the raw key.
            if (string.IsNullOrWhiteSpace(fallbackvalue))
            {
                return key;
            }
            return fallbackvalue;
        }

        /// <summary>
        /// Gets the labels for the specified property set id
        /// </summary>
        public static List<UILabel> GetPropertySetLabels(int propertySetId)
        {
            if (propertySetId > 0)
            {
                // Keeps this property set's rows that have a non-blank Title or Label, and maps
                // each language code to the trimmed Label, or to the Title when Label is blank.
                // Codes compare case-insensitively, and two rows for one language make
                // ToDictionary throw.
                Dictionary<string, string> labels = Sydevan.Data.Cache.CacheFactory.Get<Translation>().Where(x => x.Type == "PropertySet" && x.FKId == propertySetId && ((x.Title ?? "").Trim().Length > 0 || (x.Label ?? "").Trim().Length > 0)).ToList().ToDictionary(x => x.LanguageCd, x => ((string.IsNullOrWhiteSpace(x.Label) ? x.Title : x.Label) ?? "").Trim(), StringComparer.InvariantCultureIgnoreCase);
                // Yields one label per used language in LanguageCodes order, with "" where no row
                // exists.
                return (from x in Languages.LanguageCodes select new UILabel { Language = x, Label = labels.ContainsKey(x) ? labels[x] : "" }).ToList();
            }
            // Ids of zero or below get a blank label for each language without reading the cache.
            return (from x in Languages.LanguageCodes select new UILabel { Language = x, Label = "" }).ToList();
        }

        /// <summary>
        /// Gets the culture info for saving/retrieving decimals
        /// </summary>
        public static CultureInfo GetCultureInfo()
        {
            // Always invariant, so decimals are saved and parsed with '.' whatever the UI
            // language.
            return CultureInfo.InvariantCulture;
        }

        /// <summary>
        /// Gets the property display names for the specified property id
        /// </summary>
        public static List<UILabel> GetPropertyLabels(int propertyId)
        {
            if (propertyId > 0)
            {
                Dictionary<string, string> labels = Sydevan.Data.Cache.CacheFactory.Get<Translation>().Where(x => x.Type == "Property" && x.FKId == propertyId && ((x.Title ?? "").Trim().Length > 0 || (x.Label ?? "").Trim().Length > 0)).ToList().ToDictionary(x => x.LanguageCd, x => ((string.IsNullOrWhiteSpace(x.Label) ? x.Title : x.Label) ?? "").Trim(), StringComparer.InvariantCultureIgnoreCase);
                return (from x in Languages.LanguageCodes select new UILabel { Language = x, Label = labels.ContainsKey(x) ? labels[x] : "" }).ToList();
            }
            return (from x in Languages.LanguageCodes select new UILabel { Language = x, Label = "" }).ToList();
        }

        /// <summary>
        /// Gets the translation for the specified foriegn key from the table
        /// </summary>
        /// <param name="type"></param>
        /// <param name="foreignKey"></param>
        /// <param name="languageCode"></param>
        static string GetTranslation(string type, int foreignKey, string languageCode = null)
        {
            // A null or blank language code falls back to the current language.
            if (string.IsNullOrWhiteSpace(languageCode))
            {
                languageCode = CurrentLanguage;
            }
            // Only Label counts here, not Title; returns null when no row matches.
            return (from x in Sydevan.Data.Cache.CacheFactory.Get<Translation>()
                    where x.Type.Eq(type) && x.FKId == foreignKey && (x.Label ?? "").Trim().Length > 0 && x.LanguageCd.Eq(languageCode)
                    select x.Label).FirstOrDefault();
        }

        /// <summary>
        /// Gets the property display names for the specified property id
        /// </summary>
        public static string GetPropertyDisplayName(int propertyId, bool translate = true)
        {
            if (translate)
            {
                // Cached per id only, so the factory runs once per property. Later calls return
                // the stored name even if the current language has changed since.
                return m_propertyDisplayNames.GetOrAdd(propertyId, (pid) =>
                   {
                       // Takes the current-language row's Label, or its Title when Label is blank.
                       string LT = (from x in Sydevan.Data.Cache.CacheFactory.Get<Translation>().ToList() where x.Type.Eq("Property") && x.FKId == propertyId && ((x.Title ?? "").Trim().Length > 0 || (x.Label ?? "").Trim().Length > 0) && x.LanguageCd.Eq(Languages.CurrentLanguage) select (string.IsNullOrWhiteSpace(x.Label) ? x.Title : x.Label).Trim()).FirstOrDefault();
                       if (LT == null)
                       {
                           // Falls back to the property's own Name and then to "PropertyId." plus
                           // the id, e.g. 42 gives "PropertyId.42".
                           LT = (from x in Sydevan.Data.Cache.CacheFactory.Get<Asms2Property>() where x.Id == propertyId select x.Name).FirstOrDefault() ?? "PropertyId." + propertyId.ToString();
                       }
                       return LT;
                   }
                );
            }
            // The untranslated path bypasses the name cache and reads the property's name
            // directly.
            return Sydevan.Data.Cache.CacheFactory.Get<Asms2Property>(propertyId, false)?.Name ?? "PropertyId." + propertyId.ToString();
        }

        /// <summary>
        /// Gets the labels for the specified product group id
        /// </summary>
        public static List<UILabel> GetProductGroupLabels(int productGroupId)
        {
            if (productGroupId > 0)
            {
                Dictionary<string, string> labels = Sydevan.Data.Cache.CacheFactory.Get<Translation>().Where(x => x.Type.Eq("ProductGroup") && x.FKId == productGroupId && ((x.Title ?? "").Trim().Length > 0 || (x.Label ?? "").Trim().Length > 0)).ToList().ToDictionary(x => x.LanguageCd, x => ((string.IsNullOrWhiteSpace(x.Label) ? x.Title : x.Label) ?? "").Trim(), StringComparer.InvariantCultureIgnoreCase);
                return (from x in Languages.LanguageCodes select new UILabel { Language = x, Label = labels.ContainsKey(x) ? labels[x] : "" }).ToList();
            }
            return (from x in Languages.LanguageCodes select new UILabel { Language = x, Label = "" }).ToList();
        }

        /// <summary>
        /// Matches column names such as "P12_Width", capturing id 12; CheckForTranslation does not
        /// use the name group.
        /// </summary>
        public static Regex CustomColumnMatch1 = new Regex("^P(?<id>\\d+)_(?<name>.+)$", RegexOptions.IgnoreCase);
        /// <summary>
        /// Matches pairs such as "P3x7_Size". Such a name fails the first pattern, because "x"
        /// follows the first digits instead of "_".
        /// </summary>
        public static Regex CustomColumnMatch2 = new Regex("^P(?<id1>\\d+)x(?<id2>\\d+)_(?<name>.+)$", RegexOptions.IgnoreCase);

        /// <summary>
        /// Checks if the name refers to a localized constant or a property and returns the appropriate translation. Otherwise it returns the name as it was passed into the function.
        /// </summary>
        public static string CheckForTranslation(string name, bool translate = true)
        {
            //find message from the localized string w/ the index passed in the name
            if (name.StartsWith("resx:"))
            {
                // Strips the five-character "resx:" prefix, so "resx:product" looks up "product";
                // name must not be null, since StartsWith is called on it.
                name = name.Substring(5);
                return GetLocalizedString(name, "") ?? name;
            }

            Match m1 = CustomColumnMatch1.Match(name);
            if (m1.Success)
            {
                // A digit run beyond int range makes int.Parse throw.
                return GetPropertyDisplayName(int.Parse(m1.Groups["id"].Value), translate);
            }

            Match m2 = CustomColumnMatch2.Match(name);
            if (m2.Success)
            {
                int propid1 = int.Parse(m2.Groups["id1"].Value);
                int propid2 = int.Parse(m2.Groups["id2"].Value);
                // Joins the two display names with "/", e.g. names "Length" and "Width" give
                // "Length/Width".
                return GetPropertyDisplayName(propid1, translate) + "/" + GetPropertyDisplayName(propid2, translate);
            }

            // Any other name is treated as a resource key and comes back unchanged when no
            // translation exists.
            return GetLocalizedString(name, "");
        }

        /// <summary>
        /// Translate 
        /// </summary>
        /// <param name="type"></param>
        /// <param name="fkid"></param>
        public static string Translate(string type, int fkid)
        {
            // Tries the current language, then the default; returns null when neither has a
            // labelled row.
            return GetTranslation(type, fkid, CurrentLanguage) ?? GetTranslation(type, fkid, DefaultLanguage);
        }
    }
}
