/*
 * Persists named configuration entries in the ConfigurationSettings table and exposes typed static
 * accessors over them. Reads go through CacheFactory's cached set of ConfigurationSetting. Writes
 * open a fresh Asms2DbContext, update or insert a row, save, and then invalidate that row in the
 * cache so later reads see the change. Per-user lookups fall back from the user's UserParam row to
 * a global AppParam row and then to a global Param row. A static constructor registers a trigger
 * that, for entries with a name, fills Settings from an application settings default or the
 * roaming per-user configuration.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Linq;
using ASMS2.BO;
using ASMS2.Common;
using Sydevan.Asms2.Sync;
using Sydevan.Data.Business;
using Sydevan.Data.Cache;
using Sydevan.Data.Metadata;

namespace Sydevan.Asms2.Settings
{
    /// <summary>
    /// Each row is one named value: UserId, SettingType and SettingName decide which lookup finds
    /// it, and Settings holds the text.
    /// </summary>
    [Serializable]
    [Table("ConfigurationSettings")]
    public class ConfigurationSetting : Asms2PersistentEntity
    {
        /// <summary>
        /// SettingType written on rows created by the typed setters, and matched as the last
        /// fallback level in GetUserSetting.
        /// </summary>
        public const string SettingTypeParam = "Param";

        /// <summary>
        /// SettingFormat given to every row this class inserts.
        /// </summary>
        public const string SettingFormatText = "Text";

        public const string SettingFormatRepx = "REPX";

        public const string SettingFormatXML = "XML";

        public const string SettingTypeUI = "UI";

        public const string SettingTypePropSetUI = "PropSetUI";

        public const string SettingTypeReport = "REPORT";

        public const string SettingTypePropertySet = "PropertySet";

        public const string SettingTypeLabelProduct = "LabelProduct";

        public const string SettingTypeLabelLocation = "LabelLocation";

        /// <summary>
        /// Unlike the constants around it, this is a SettingName value rather than a type or
        /// format.
        /// </summary>
        public const string SettingProductGroupDiagramVisible = "PGDiagramVisible";


        public static Action DoServicesCheck;

        static ConfigurationSetting()
        {
            // The static constructor runs once, before the type is first used, so the trigger is
            // registered before any static member runs; the predicate limits it to entries whose
            // SettingName is not blank.
            Context.AddTrigger<ConfigurationSetting>(x => !String.IsNullOrWhiteSpace(x.SettingName), SetDefaultValue, true);
        }

        /// <summary>
        /// Looks up a default for the entry's name in the application Settings and passes it to
        /// ConfigManager.ReadUserSetting at the roaming per-user level. A non-blank result is
        /// copied into Settings.
        /// </summary>
        static void SetDefaultValue(ConfigurationSetting obj)
        {
            // Repeats the trigger predicate, so a direct call with a blank name does nothing.
            if (!String.IsNullOrWhiteSpace(obj.SettingName))
            {
                string def = null;
                try
                {
                    // An unknown name or a non-string value throws here; the empty catch leaves
                    // def null so the per-user read still happens.
                    def = (string)global::ASMS2.BO.Properties.Settings.Default[obj.SettingName];
                }
                catch (Exception)
                {
                }
                string value = ConfigManager.ReadUserSetting(obj.SettingName, def, System.Configuration.ConfigurationUserLevel.PerUserRoaming);
                // A blank result leaves Settings as it was rather than clearing it.
                if (!String.IsNullOrWhiteSpace(value))
                {
                    obj.Settings = value;
                }
            }
        }

        /// <summary>
        /// Key passed to Find and CacheFactory.Invalidate by the setters.
        /// </summary>
        public virtual int Id { get; set; }

        /// <summary>
        /// Blank for global rows. SetUserSetting fills it with ConfigManager.UserName, and
        /// GetUserSetting compares it ignoring case.
        /// </summary>
        [ReadOnly(true)]
        public virtual string UserId { get; set; }

        [Browsable(false)]
        public virtual int? EditId { get; set; }

        /// <summary>
        /// GetUserSetting matches the values UserParam, AppParam and Param, ignoring case; the
        /// typed boolean and title properties ignore this field.
        /// </summary>
        [ReadOnly(true)]
        public virtual string SettingType { get; set; }

        /// <summary>
        /// Lazily yields 57 names: 26 fixed ones, then a Name, View and Url entry for production
        /// screens for each index 0 to 4, then the same for warehouse screens, and finally
        /// ServerServicesUrlCheck.
        /// </summary>
        public static IEnumerable<string> GetSettingNames()
        {
            yield return "ScanOnlyReception";
            yield return "DisableAutomaticReservations";
            yield return "RestServicesPort";
            yield return "DbCleanupAtStartup";
            yield return "DbCleanupDaysBefore";
            yield return "PrefixOffcutID";
            yield return "EditProductProfileId";
            yield return "ReceptionProfileId";
            yield return "CefScaleFactor";
            yield return "BarcodeHashPrefix";
            yield return "BarcodeHashTimeout";
            yield return "IgnoreMachineName";
            yield return "BCR_DELETE_PROJECT_ON_FINISH";
            yield return "BcrInput";
            yield return "BcrMove";
            yield return "BcrOutput";
            yield return "BcrEdit";
            yield return "BcrRef";
            yield return "BcrIndex";
            yield return "BcrID";
            yield return "BcrNew";
            yield return "BcrExecute";
            yield return "BcrFinish";
            yield return "BcrPrint";
            yield return "BcrReception";
            yield return "BcrMaxQty";
            // Index 0 yields ProductionScreenName0, ProductionScreenView0 and
            // ProductionScreenUrl0. The screen getters below take any index, but only 0 to 4
            // appear in this list.
            for (int i = 0; i < 5; i++)
            {
                yield return string.Format("ProductionScreenName{0}", i);
                yield return string.Format("ProductionScreenView{0}", i);
                yield return string.Format("ProductionScreenUrl{0}", i);
            }
            for (int i = 0; i < 5; i++)
            {
                yield return string.Format("WarehouseScreenName{0}", i);
                yield return string.Format("WarehouseScreenView{0}", i);
                yield return string.Format("WarehouseScreenUrl{0}", i);
            }
            yield return "ServerServicesUrlCheck";
        }

        /// <summary>
        /// Resolved through the user, app and global fallback of GetUserSetting, so it is null when
        /// no level holds a non-blank value.
        /// </summary>
        public static string ServerServicesUrlCheck
        {
            get
            {
                return GetUserSetting("ServerServicesUrlCheck");
            }
        }

        /// <summary>
        /// The Lookup attribute points at GetSettingNames for the suggested names.
        /// </summary>
        [Display(Name = "resx:settingName")]
        [Lookup(typeof(ConfigurationSetting), nameof(GetSettingNames), AllowMissingValues = true, Combo = true)]
        public virtual string SettingName { get; set; }

        [ReadOnly(true)]
        public virtual string SettingFormat { get; set; }

        /// <summary>
        /// Raw text; the typed properties parse it with bool.Parse or split it into lines.
        /// </summary>
        public virtual string Settings { get; set; }

        public static bool DisplayHistory
        {
            get
            {
                // Matches by name only, ignoring case, UserId and SettingType, and takes the first
                // cached match.
                var settings = CacheFactory.Get<ConfigurationSetting>().Where(x => x.SettingName.Equals("DisplayHistory", StringComparison.InvariantCultureIgnoreCase)).Select(x => x.Settings).FirstOrDefault();
                if (String.IsNullOrWhiteSpace(settings))
                {
                    // A missing or blank value defaults to true. Any text bool.Parse does not
                    // accept, such as yes, throws FormatException.
                    settings = "True";
                }
                return bool.Parse(settings);
            }
            set
            {
                // Setter pattern shared by the typed properties: find the cached row by name, then
                // reload it by Id in a new context and mark it modified. If no row exists, insert
                // a global Param/Text row instead. Then save.
                int? id = null;
                var current = CacheFactory.Get<ConfigurationSetting>().FirstOrDefault(x => x.SettingName.Equals("DisplayHistory", StringComparison.InvariantCultureIgnoreCase));
                if (current != null)
                {
                    id = current.Id;
                }
                using (var context = Asms2DbContext.CreateContext())
                {
                    ConfigurationSetting obj;
                    if (id.HasValue)
                    {
                        obj = context.Find<ConfigurationSetting>(id.Value);
                        context.Entry(obj).State = EntityState.Modified;
                    }
                    else
                    {
                        obj = context.AddNew<ConfigurationSetting>();
                        obj.SettingType = SettingTypeParam;
                        obj.SettingFormat = SettingFormatText;
                        obj.SettingName = "DisplayHistory";
                    }
                    // bool.ToString gives True or False, which the getter's bool.Parse reads back.
                    obj.Settings = value.ToString();
                    context.SaveChanges();
                    // Invalidation comes after SaveChanges, so a newly inserted row already has
                    // its Id and later cached reads see the new value.
                    CacheFactory.Invalidate<ConfigurationSetting>(obj.Id);
                }
            }
        }

        public static bool ShowAllTab
        {
            get
            {
                var settings = CacheFactory.Get<ConfigurationSetting>().Where(x => x.SettingName.Equals("ShowAllTab", StringComparison.InvariantCultureIgnoreCase)).Select(x => x.Settings).FirstOrDefault();
                if (String.IsNullOrWhiteSpace(settings))
                {
                    // Unlike DisplayHistory, a missing or blank value means false.
                    settings = "False";
                }
                return bool.Parse(settings);
            }
            set
            {
                int? id = null;
                var current = CacheFactory.Get<ConfigurationSetting>().FirstOrDefault(x => x.SettingName.Equals("ShowAllTab", StringComparison.InvariantCultureIgnoreCase));
                if (current != null)
                {
                    id = current.Id;
                }
                using (var context = Asms2DbContext.CreateContext())
                {
                    ConfigurationSetting obj;
                    if (id.HasValue)
                    {
                        obj = context.Find<ConfigurationSetting>(id.Value);
                        context.Entry(obj).State = EntityState.Modified;
                    }
                    else
                    {
                        obj = context.AddNew<ConfigurationSetting>();
                        obj.SettingType = SettingTypeParam;
                        obj.SettingFormat = SettingFormatText;
                        obj.SettingName = "ShowAllTab";
                    }
                    obj.Settings = value.ToString();
                    context.SaveChanges();
                    CacheFactory.Invalidate<ConfigurationSetting>(obj.Id);
                }
            }
        }

        public static List<string> AvailablePrintersList
        {
            get
            {
                // Queries the thread context directly, unlike the other getters in this class,
                // which read CacheFactory.
                var cs = Asms2DbContext.GetThreadContext().Set<ConfigurationSetting>().FirstOrDefault(x => x.SettingName == "AvailablePrinters");
                string settings = "";
                if (cs != null)
                {
                    settings = cs.Settings;
                }
                if (string.IsNullOrWhiteSpace(settings))
                {
                    return new List<string>();
                }
                // Splits on both carriage return and line feed and drops empty entries, so CRLF
                // breaks leave no blanks; for example, B CRLF A CRLF yields A then B after Sort.
                List<string> availablePrinters = settings.Split(Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries).ToList();
                availablePrinters.Sort();
                return availablePrinters;
            }
        }

        public static bool DisplayScanMessages
        {
            get
            {
                var settings = CacheFactory.Get<ConfigurationSetting>().Where(x => x.SettingName.Equals("DisplayScanMessages", StringComparison.InvariantCultureIgnoreCase)).Select(x => x.Settings).FirstOrDefault();
                if (String.IsNullOrWhiteSpace(settings))
                {
                    // Defaults to true when missing or blank, as DisplayHistory does.
                    settings = "True";
                }
                return bool.Parse(settings);
            }
            set
            {
                int? id = null;
                var current = CacheFactory.Get<ConfigurationSetting>().FirstOrDefault(x => x.SettingName.Equals("DisplayScanMessages", StringComparison.InvariantCultureIgnoreCase));
                if (current != null)
                {
                    id = current.Id;
                }
                using (var context = Asms2DbContext.CreateContext())
                {
                    ConfigurationSetting obj;
                    if (id.HasValue)
                    {
                        obj = context.Find<ConfigurationSetting>(id.Value);
                        context.Entry(obj).State = EntityState.Modified;
                    }
                    else
                    {
                        obj = context.AddNew<ConfigurationSetting>();
                        obj.SettingType = SettingTypeParam;
                        obj.SettingFormat = SettingFormatText;
                        obj.SettingName = "DisplayScanMessages";
                    }
                    obj.Settings = value.ToString();
                    context.SaveChanges();
                    CacheFactory.Invalidate<ConfigurationSetting>(obj.Id);
                }
            }
        }

        /// <summary>
        /// The index is appended to the name, so index 2 reads ProductionScreenName2 through
        /// GetUserSetting; the other five screen getters build their keys the same way.
        /// </summary>
        public static string GetProductionScreenName(int index)
        {
            return GetUserSetting($"ProductionScreenName{index}");
        }

        public static string GetProductionScreenView(int index)
        {
            return GetUserSetting($"ProductionScreenView{index}");
        }

        public static string GetProductionScreenUrl(int index)
        {
            return GetUserSetting($"ProductionScreenUrl{index}");
        }

        public static string GetWarehouseScreenName(int index)
        {
            return GetUserSetting($"WarehouseScreenName{index}");
        }

        public static string GetWarehouseScreenView(int index)
        {
            return GetUserSetting($"WarehouseScreenView{index}");
        }

        public static string GetWarehouseScreenUrl(int index)
        {
            return GetUserSetting($"WarehouseScreenUrl{index}");
        }


        public static string ProductionCustomFormTitle
        {
            get
            {
                // Returns null when no row has this name; there is no default.
                return CacheFactory.Get<ConfigurationSetting>().Where(x => x.SettingName.Equals("ProductionCustomFormTitle", StringComparison.InvariantCultureIgnoreCase)).Select(x => x.Settings).FirstOrDefault();
            }
            set
            {
                int? id = null;
                var current = CacheFactory.Get<ConfigurationSetting>().FirstOrDefault(x => x.SettingName.Equals("ProductionCustomFormTitle", StringComparison.InvariantCultureIgnoreCase));
                if (current != null)
                {
                    id = current.Id;
                }
                using (var context = Asms2DbContext.CreateContext())
                {
                    ConfigurationSetting obj;
                    if (id.HasValue)
                    {
                        obj = context.Find<ConfigurationSetting>(id.Value);
                        context.Entry(obj).State = EntityState.Modified;
                    }
                    else
                    {
                        obj = context.AddNew<ConfigurationSetting>();
                        obj.SettingType = SettingTypeParam;
                        obj.SettingFormat = SettingFormatText;
                        obj.SettingName = "ProductionCustomFormTitle";
                    }
                    // Stored as given, including null, since there is no parse step.
                    obj.Settings = value;
                    context.SaveChanges();
                    CacheFactory.Invalidate<ConfigurationSetting>(obj.Id);
                }
            }
        }

        /// <summary>
        /// Searches the cache in three steps: the current user's UserParam row, then a global
        /// AppParam row with a blank UserId, then a global Param row. A row with a blank value
        /// counts as absent. For example, a blank UserParam and an AppParam of 8080 return 8080.
        /// defaultValue is returned only when all three are absent.
        /// </summary>
        public static string GetUserSetting(string key, string defaultValue = null)
        {
            string user = ConfigManager.UserName;
            var option = CacheFactory.Get<ConfigurationSetting>().FirstOrDefault(x => user.Equals(x.UserId, StringComparison.OrdinalIgnoreCase) && x.SettingName.Equals(key, StringComparison.OrdinalIgnoreCase) && x.SettingType.Equals("UserParam", StringComparison.OrdinalIgnoreCase));
            if (option == null || String.IsNullOrWhiteSpace(option.Settings))
            {
                option = CacheFactory.Get<ConfigurationSetting>().FirstOrDefault(x => String.IsNullOrWhiteSpace(x.UserId) && x.SettingName.Equals(key, StringComparison.OrdinalIgnoreCase) && x.SettingType.Equals("AppParam", StringComparison.OrdinalIgnoreCase));
                if (option == null || String.IsNullOrWhiteSpace(option.Settings))
                {
                    option = CacheFactory.Get<ConfigurationSetting>().FirstOrDefault(x => String.IsNullOrWhiteSpace(x.UserId) && x.SettingName.Equals(key, StringComparison.OrdinalIgnoreCase) && x.SettingType.Equals(SettingTypeParam, StringComparison.OrdinalIgnoreCase));
                    if (option == null || String.IsNullOrWhiteSpace(option.Settings))
                    {
                        return defaultValue;
                    }
                    return option.Settings;
                }
                return option.Settings;
            }
            return option.Settings;
        }

        public static void SetUserSetting(string key, string value)
        {
            // Writes only the current user's UserParam row. Global AppParam and Param rows are
            // untouched, so this value overrides them in GetUserSetting.
            string user = ConfigManager.UserName;
            var option = CacheFactory.Get<ConfigurationSetting>().FirstOrDefault(x => user.Equals(x.UserId, StringComparison.OrdinalIgnoreCase) && x.SettingName.Equals(key, StringComparison.OrdinalIgnoreCase) && x.SettingType.Equals("UserParam", StringComparison.OrdinalIgnoreCase));
            using (var db = Asms2DbContext.CreateContext())
            {
                ConfigurationSetting obj;
                // An existing row is found in the cache, then reloaded by Id in this context
                // before it is changed.
                if (option != null)
                {
                    obj = db.Find<ConfigurationSetting>(option.Id);
                    db.Entry(obj).State = EntityState.Modified;
                }
                else
                {
                    // A new row is stamped with the user, UserParam and Text, so GetUserSetting's
                    // first step will find it.
                    obj = db.AddNew<ConfigurationSetting>();
                    obj.UserId = user;
                    obj.SettingType = "UserParam";
                    obj.SettingFormat = SettingFormatText;
                    obj.SettingName = key;
                }
                obj.Settings = value;
                db.SaveChanges();
                // The cache is invalidated after saving, so the next GetUserSetting sees the
                // stored value.
                CacheFactory.Invalidate<ConfigurationSetting>(obj.Id);
            }
        }
    }
}
