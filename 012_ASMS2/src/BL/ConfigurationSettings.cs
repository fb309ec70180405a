/*
 * Static access to application settings. Most values come from the cached data layer's parameter
 * table, and grid and UI layouts come from the settings cache. The reporting and printer
 * properties wrap fixed keys and turn the stored text into typed values. The printer list and the
 * default printer are read from the per-user roaming configuration first. Only when no value is
 * set there do they fall back to the shared parameter setting, and writing them changes only the
 * user's copy.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using ASMS2.Common;

namespace ASMS2.BL
{
    public class ConfigurationSettings
    {
        private static readonly DAL.ASMS2DALWithCache dal = DAL.ASMS2DALWithCache.Instance;

        public static void SaveConfigurationSettings(string key, string value)
        {
            dal.AddParamSetting(key, value);
        }

        public static string GetConfigurationSettings(string key)
        {
            return dal.GetParamSetting(key);
        }

        /// <summary>
        /// Returns the stored layout text of the first Grid or UI setting with this name whose user
        /// id matches user under the Eq comparison. It returns null when nothing matches.
        /// </summary>
        public static string GetLayoutSettings(string name, string user = null)
        {
            return Sydevan.Data.Cache.CacheFactory.Get<Sydevan.Asms2.Settings.ConfigurationSetting>()
                .Where(x => (x.SettingType.Eq("Grid") || x.SettingType.Eq("UI"))
                    && x.SettingName.Eq(name) && user.Eq(x.UserId))
                .Select(x => x.Settings).FirstOrDefault();
        }

        public static DAL.GridLayout GetGridSettings(string name)
        {
            return dal.GetGridSettings(name);
        }

        public static void SaveConfigurationSettings(List<BO.ConfigurationSetting> listConfigurationSettings)
        {
            dal.SaveConfigurationSettings(listConfigurationSettings);
        }

        /// <summary>
        /// The default is true. Only a stored value of "false", in any letter case, turns it off,
        /// so a missing or empty value or "no" still reads as true.
        /// </summary>
        public static bool PrintReportsInProcess
        {
            get
            {
                var Result = true;
                var Val = GetConfigurationSettings("ReportingPrintInProcess");

                if (!string.IsNullOrWhiteSpace(Val) && Val.Equals("false", StringComparison.InvariantCultureIgnoreCase))
                {
                    Result = false;
                }

                return Result;
            }

            set
            {
                // bool.ToString() writes "True" or "False", and the getter's case-insensitive
                // comparison reads that back correctly.
                SaveConfigurationSettings("ReportingPrintInProcess", value.ToString());
            }
        }

        public static string RemotePrinterAddress
        {
            get { return GetConfigurationSettings("ReportingRemotePrinterAddress"); }

            set { SaveConfigurationSettings("ReportingRemotePrinterAddress", value); }
        }

        /// <summary>
        /// Returns null when the setting is blank. Non-numeric text makes TryParse yield 0, so
        /// "abc" reads as port 0 rather than null.
        /// </summary>
        public static int? RemotePrinterPort
        {
            get 
            {
                var val = GetConfigurationSettings("RemotePrinterPort");

                if (String.IsNullOrWhiteSpace(val))
                    return null;

                int value;
                int.TryParse(val, out value);
                return value;
            }
            set 
            {
                // Assigning null stores an empty string, which the getter turns back into null.
                if (value == null)
                    SaveConfigurationSettings("RemotePrinterPort", "");
                else
                    SaveConfigurationSettings("RemotePrinterPort", value.Value.ToString());
            }
        }

        /// <summary>
        /// The per-user roaming value wins. The shared parameter setting is used only when the user
        /// value is null, and the setter writes only the user value.
        /// </summary>
        public static string AvailablePrinters
        {
            get
            {
                // Passing null as the default lets the null check below tell a missing user
                // setting apart from a stored empty string.
                var val = Common.ConfigManager.ReadUserSetting("AvailablePrinters", null, ConfigurationUserLevel.PerUserRoaming);
                if (val==null)
                    val = GetConfigurationSettings("AvailablePrinters");

                return val;
            }
            set { Common.ConfigManager.SaveUserSetting("AvailablePrinters", value); }
        }

        /// <summary>
        /// Uses the same lookup order as AvailablePrinters: the roaming user setting first, then
        /// the shared parameter. Assigning writes only the user setting.
        /// </summary>
        public static string DefaultPrinter
        {
            get
            {
                var val = Common.ConfigManager.ReadUserSetting("DefaultPrinter", null, ConfigurationUserLevel.PerUserRoaming);
                if (val == null)
                    val = GetConfigurationSettings("DefaultPrinter");

                return val;
            }
            set {
                Common.ConfigManager.SaveUserSetting("DefaultPrinter", value);
            } 
        }

        /// <summary>
        /// Unlike GetLayoutSettings, this looks only at UI settings whose user id matches null
        /// under Eq, meaning the shared default rather than a user's copy.
        /// </summary>
        public static string GetDefaultConfigurationSettingForLayoutWithName(string name)
        {

            return Sydevan.Data.Cache.CacheFactory.Get<Sydevan.Asms2.Settings.ConfigurationSetting>()
                .Where(x => x.SettingType.Eq("UI") && x.SettingName.Eq(name) && x.UserId.Eq(null))
                .Select(x => x.Settings).FirstOrDefault();
        }
        /// <summary>
        /// Only delegates to GetGridSettings. It has no separate default lookup for grids.
        /// </summary>
        public static DAL.GridLayout GetDefaultConfigurationSettingForGridWithName(string name)
        {
            return GetGridSettings(name);
        }

        public static string GetPropertySetCollapsedState(int id)
        {
            return dal.GetPropertySetCollapsedState(id);
        }
    }
}
