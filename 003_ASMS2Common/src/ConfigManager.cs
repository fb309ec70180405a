/*
 * Resolves application settings from three sources: appSettings and connectionStrings in the
 * executable's own config, a per-user XML file (AppData STOCK\STOCK.config or a /ini= path), and
 * the ReadUserSettingFromDb delegate as a fallback. The typed properties call ReadUserSetting on
 * every access and turn parse or read failures into a fixed default. ReadUserSetting makes sure
 * the user file exists and parses, maps it over the application config and looks the key up under
 * userSettings/ASMS2.Properties.Settings. SaveUserSetting edits that same file directly as XML.
 * The connection string is built from a config template filled in from user settings and cached
 * until refreshed.
 */
using System;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Text.RegularExpressions;
using Microsoft.VisualBasic;

namespace ASMS2.Common
{
    public class ConfigManager
    {
        /// <summary>
        /// Called with (key, defvalue) whenever the user file yields no value, and its result
        /// becomes ReadUserSetting's result; it must be assigned before the first such read, or
        /// invoking null throws.
        /// </summary>
        public static Func<string, string, string> ReadUserSettingFromDb;

        /// <summary>
        /// Runs once, before any static member is used, so DBSchema is "dbo" and EmptyDBType is ""
        /// when appSettings lacks them.
        /// </summary>
        static ConfigManager()
        {
            DBSchema = ReadStringFromConfigFile("DBSchema", "dbo");
            EmptyDBType = ReadStringFromConfigFile("EmptyDBType", "");

            log4net.Config.XmlConfigurator.Configure();
        }

        public static string UserName => Environment.UserDomainName + "\\" + Environment.UserName;

        private static string _ConnectionStringASMS2 = null;
        /// <summary>
        /// Built on first use and kept for the whole process once non-empty; later changes to the
        /// user file or to the authentication mode are seen only through
        /// RefreshConnectionStringASMS2.
        /// </summary>
        public static string ConnectionStringASMS2
        {
            get
            {
                if (!string.IsNullOrEmpty(_ConnectionStringASMS2))
                    return _ConnectionStringASMS2;

                if (UseWindowsAuthentication)
                    _ConnectionStringASMS2 = ReadConnectionStringFromConfigFile("ConnectionStringASMS2");
                else
                    _ConnectionStringASMS2 = ReadConnectionStringFromConfigFile("ConnectionStringASMS2UserPass");
                return _ConnectionStringASMS2;
            }
        }

        /// <summary>
        /// Rebuilds the string on every access and overwrites the cache that ConnectionStringASMS2
        /// returns.
        /// </summary>
        public static string RefreshConnectionStringASMS2
        {
            get
            {
                if (UseWindowsAuthentication)
                    _ConnectionStringASMS2 = ReadConnectionStringFromConfigFile("ConnectionStringASMS2");
                else
                    _ConnectionStringASMS2 = ReadConnectionStringFromConfigFile("ConnectionStringASMS2UserPass");
                return _ConnectionStringASMS2;
            }
        }

        public static string MachineName
        {
            get
            {
                // With IgnoreMachineName the identity follows the signed-in account instead of the
                // computer.
                if (IgnoreMachineName) return UserName;
                return Environment.MachineName;
            }
        }

        public static bool IgnoreMachineName
        {
            get
            {
                try
                {
                    // bool.Parse accepts "true" or "false" in any case; any other text, or null
                    // from the fallback, throws and gives false.
                    return bool.Parse(ReadUserSetting("IgnoreMachineName", "false"));
                }
                catch
                {
                    return false;
                }
            }
        }

        public static double CefScaleFactor
        {
            get
            {
                try
                {
                    // Invariant culture, so "1.25" parses the same under any regional setting; 0
                    // means unset or unreadable.
                    return double.Parse(ReadUserSetting("CefScaleFactor", "0"), NumberFormatInfo.InvariantInfo);
                }
                catch
                {
                    return 0d;
                }
            }
        }

        public static bool DisableAutomaticReservations
        {
            get
            {
                try
                {
                    return bool.Parse(ReadUserSetting("DisableAutomaticReservations", "false"));
                }
                catch
                {
                    return false;
                }
            }
        }

        public static bool ScanOnlyReception
        {
            get
            {
                try
                {
                    return bool.Parse(ReadUserSetting("ScanOnlyReception", "false"));
                }
                catch
                {
                    return false;
                }
            }
        }

        public static int? EditProductProfileId
        {
            get
            {
                try
                {
                    // The default "null" is not a number, so int.Parse throws and the catch
                    // returns null whenever the setting is absent.
                    return int.Parse(ReadUserSetting("EditProductProfileId", "null"), NumberFormatInfo.InvariantInfo);
                }
                catch
                {
                    return null;
                }
            }
        }

        public static int? ReceptionProfileId
        {
            get
            {
                try
                {
                    // Same rule as EditProductProfileId: absent or non-numeric gives null.
                    return int.Parse(ReadUserSetting("ReceptionProfileId", "null"), NumberFormatInfo.InvariantInfo);
                }
                catch
                {
                    return null;
                }
            }
        }

        public static string BCR_OUTPUT_ERROR_FORMAT
        {
            get
            {
                try
                {
                    // The read value is passed through unchanged; "" comes back only when the read
                    // throws.
                    return ReadUserSetting("BCR_OUTPUT_ERROR_FORMAT", "");
                }
                catch
                {
                    return "";
                }
            }
        }

        public static string BCR_INPUT_ERROR_FORMAT
        {
            get
            {
                try
                {
                    return ReadUserSetting("BCR_INPUT_ERROR_FORMAT", "");
                }
                catch
                {
                    return "";
                }
            }
        }

        public static string BCR_OUTPUT_FORMAT
        {
            get
            {
                try
                {
                    return ReadUserSetting("BCR_OUTPUT_FORMAT", "");
                }
                catch
                {
                    return "";
                }
            }
        }

        public static string BCR_INPUT_FORMAT
        {
            get
            {
                try
                {
                    return ReadUserSetting("BCR_INPUT_FORMAT", "");
                }
                catch
                {
                    return "";
                }
            }
        }

        public static string BCR_ADD_FORMAT
        {
            get
            {
                try
                {
                    return ReadUserSetting("BCR_ADD_FORMAT", "");
                }
                catch
                {
                    return "";
                }
            }
        }

        public static string BCR_REMOVE_FORMAT
        {
            get
            {
                try
                {
                    return ReadUserSetting("BCR_REMOVE_FORMAT", "");
                }
                catch
                {
                    return "";
                }
            }
        }

        public static string PrefixOffcutID
        {
            get
            {
                try
                {
                    // Falls back to "XA" only when the read throws; otherwise the stored or
                    // default value is returned as read.
                    return ReadUserSetting("PrefixOffcutID", "XA");
                }
                catch
                {
                    return "XA";
                }
            }
        }

        public static string BarcodeHashPrefix
        {
            get
            {
                try
                {
                    return ReadUserSetting("BarcodeHashPrefix", "#");
                }
                catch
                {
                    return "#";
                }
            }
        }

        public static int BarcodeHashTimeout
        {
            get
            {
                try
                {
                    // Parsed with the current culture, unlike the other numeric settings here.
                    return int.Parse(ReadUserSetting("BarcodeHashTimeout", "15"));
                }
                catch
                {
                    return 15;
                }
            }
        }

        public static bool DbCleanupAtStartup
        {
            get
            {
                try
                {
                    // Case-insensitive match anywhere in the text, so "Yes", "TRUE" or "1" mean
                    // true and "False" or "" mean false; ?? covers a null read.
                    return Regex.IsMatch(ReadUserSetting("DbCleanupAtStartup", "False") ?? "False", "yes|true|1", RegexOptions.IgnoreCase);
                }
                catch
                {
                    return false;
                }
            }
        }
        public static bool BCR_DELETE_PROJECT_ON_FINISH
        {
            get
            {
                try
                {
                    // Same matching rule as DbCleanupAtStartup.
                    return Regex.IsMatch(ReadUserSetting("BCR_DELETE_PROJECT_ON_FINISH", "False") ?? "False", "yes|true|1", RegexOptions.IgnoreCase);
                }
                catch
                {
                    return false;
                }
            }
        }

        public static int RestServicesPort
        {
            get
            {
                try
                {
                    // 8000 when the setting is absent or not an integer.
                    return int.Parse(ReadUserSetting("RestServicesPort", "8000"), NumberFormatInfo.InvariantInfo);
                }
                catch
                {
                    return 8000;
                }
            }
        }

        public static int DbCleanupDaysBefore
        {
            get
            {
                try
                {
                    // 99 when the setting is absent or not an integer.
                    return int.Parse(ReadUserSetting("DbCleanupDaysBefore", "99"), NumberFormatInfo.InvariantInfo);
                }
                catch
                {
                    return 99;
                }
            }
        }

        /// <summary>
        /// No catch here, so a failing read propagates to the caller.
        /// </summary>
        public static string SydevanLicensePath => ReadUserSetting("SydevanLicensePath", "");

        /// <summary>
        /// Prompts through an input box only when no value is stored, then saves what the user
        /// types.
        /// </summary>
        public static string AskSydevanLicensePath => GetUserSetting("SydevanLicensePath", "Enter right path to sydevan license file", "path to sydevan license file");

        public static string AskProductLicense => GetUserSetting("ProductLicense", "Enter product license id", "product license id");

        public static string ProductLicense => ReadUserSetting("ProductLicense", "");

        /// <summary>
        /// Section group name in the user file; ASMSGroupSectionName below names the section inside
        /// it that holds the settings.
        /// </summary>
        public const string GENERAL_USER_SETTINGS = "userSettings";
        /// <summary>
        /// Old file name in the AppData folder; it is renamed to the new name when only the old one
        /// exists.
        /// </summary>
        public const string OLDASMSUserSettingsName = "ASMS2.config";
        public const string NEWASMSUserSettingsName = "STOCK.config";
        public const string ASMSGroupSectionName = "ASMS2.Properties.Settings";

        public static Func<string> GetLicenseFileName;


        public static bool UseWindowsAuthentication
        {
            get
            {
                var useWindowsAuth = ReadUserSetting("UseWindowsAuthentication", "");
                // Exact, case-sensitive test: only "True" or "" select Windows authentication, so
                // "true", "False" or null select the user/password string.
                if (useWindowsAuth == "True" || useWindowsAuth == "")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Returns the config file path for the given level; when that file is malformed, the
        /// ConfigurationException still carries its file name, which is returned instead.
        /// </summary>
        public static string GetDefaultExeConfigPath(ConfigurationUserLevel userLevel = ConfigurationUserLevel.PerUserRoamingAndLocal)
        {
            try
            {
                var config = ConfigurationManager.OpenExeConfiguration(userLevel);
                return config.FilePath;
            }
            catch (ConfigurationException ex)
            {
                return ex.Filename;
            }
        }


        public static string DBSchema = null;
        public static string EmptyDBType = null;

        /// <summary>
        /// Evaluated on every access: moves an existing ASMS2 folder to STOCK once, else creates
        /// STOCK, and falls back to the plain roaming AppData root on any failure.
        /// </summary>
        public static string AppDataFolder
        {
            get
            {
                try
                {
                    var folder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create);

                    string oldFolder = Path.Combine(folder, "ASMS2");
                    string newFolder = Path.Combine(folder, "STOCK");

                    if (!Directory.Exists(newFolder))
                    {
                        if (Directory.Exists(oldFolder))
                        {
                            Directory.Move(oldFolder, newFolder);
                        }
                        else
                        {
                            Directory.CreateDirectory(newFolder);
                        }
                    }
                    return newFolder;
                }
                catch (Exception)
                {
                    // not very important
                    return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                }
            }
        }

        private static string _AppConfigPath = null;
        /// <summary>
        /// Level None gives the application's own .config file path; the result is cached after the
        /// first non-empty value.
        /// </summary>
        public static string AppConfigPath
        {
            get
            {
                if (string.IsNullOrEmpty(_AppConfigPath))
                    _AppConfigPath = GetDefaultExeConfigPath(ConfigurationUserLevel.None);
                return _AppConfigPath;
            }
        }

        public static bool DarkMode
        {
            get
            {
                try
                {
                    return bool.Parse(ReadUserSetting("DarkMode", "False"));
                }
                catch
                {
                    return false;
                }
            }
            // Written to the user file, so the next read of DarkMode sees it.
            set
            {
                SaveUserSetting("DarkMode", value.ToString());
            }
        }

        /// <summary>
        /// Reads the key with a null default and shows an input box when the result is empty or
        /// promptUser is set, unless disallowPrompt; input is trimmed and only non-empty input is
        /// saved. Example: nothing stored, the user types "  abc " and "abc" is saved and returned;
        /// a cancelled box returns "" and saves nothing.
        /// </summary>
        public static string GetUserSetting(string key, string promptforuserinput, string title, ConfigurationUserLevel userLevel = ConfigurationUserLevel.PerUserRoamingAndLocal, bool promptUser = false, bool disallowPrompt = false)
        {
            string TempString;
            TempString = ReadUserSetting(key, null, userLevel);
            if ((string.IsNullOrEmpty(TempString) | promptUser) && !disallowPrompt)
            {
                TempString = Interaction.InputBox(promptforuserinput, title, TempString ?? "").Trim();
                if (!string.IsNullOrEmpty(TempString))
                {
                    SaveUserSetting(key, TempString);
                }
            }
            return TempString;
        }

        public static string ReadUserSetting(string key, string defvalue = null, ConfigurationUserLevel userLevel = ConfigurationUserLevel.PerUserRoamingAndLocal)
        {
            try
            {
                // The map and the configuration are rebuilt on every call, so values written by
                // SaveUserSetting are visible on the next read.
                ExeConfigurationFileMap exeConfigurationFileMap = new ExeConfigurationFileMap();

                string configPath = GetAppConfigPath();

                try
                {
                    // A missing file, or one that is not XML, is replaced by a fresh template. A
                    // file that cannot be read at the moment is left as it is.
                    new XmlDocument().Load(configPath);
                }
                catch (XmlException)
                {
                    GenerateNewXmlFile(configPath);
                }
                catch
                {
                    if (!File.Exists(configPath))
                        GenerateNewXmlFile(configPath);
                }

                // The application's config is the base, and user-level values are merged over it.
                exeConfigurationFileMap.ExeConfigFilename = AppConfigPath;
                // The user file is mapped as the roaming and the local user config, so
                // OpenMappedExeConfiguration merges it over the application config at either level.
                exeConfigurationFileMap.RoamingUserConfigFilename = configPath;
                exeConfigurationFileMap.LocalUserConfigFilename = configPath;

                // With ConfigurationUserLevel.None only the application config is opened, so
                // user-file values are found only at a per-user level.
                Configuration config = ConfigurationManager.OpenMappedExeConfiguration(exeConfigurationFileMap, userLevel);
                bool configHasFile = config.HasFile;

                // A section group of another type makes this cast throw, which the last catch logs
                // and rethrows.
                UserSettingsGroup userSettings = (UserSettingsGroup)config.SectionGroups[GENERAL_USER_SETTINGS];
                if (userSettings != null)
                {
                    ClientSettingsSection section1 = (ClientSettingsSection)userSettings.Sections[ASMSGroupSectionName];
                    if (section1 != null)
                    {
                        SettingElement setting = section1.Settings.Get(key);
                        // A found setting returns its text even when empty, so an empty value
                        // element gives "" here and defvalue is not used.
                        if (setting != null && setting.Value != null)
                        {
                            return setting.Value.ValueXml.InnerText;
                        }
                    }
                }
            }
            catch (ConfigurationException ce) { }
            catch (ArgumentException ex)
            {
                Logger.Error(ex);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                throw;
            }
            // Reached when the group, section or key is missing, or after a swallowed
            // configuration or argument error.
            return ReadUserSettingFromDb(key, defvalue);
        }

        /// <summary>
        /// Resolves the user settings path shared by reads, template generation and saves.
        /// </summary>
        private static string GetAppConfigPath()
        {
            // A "/ini=path" argument replaces the per-user file for reads, template generation
            // and SaveUserSetting.
            string configPathFromCmdLine = System.Environment.GetCommandLineArgs().FirstOrDefault(x => x.StartsWith("/ini=", StringComparison.OrdinalIgnoreCase));
            if (!string.IsNullOrWhiteSpace(configPathFromCmdLine))
            {
                return configPathFromCmdLine.Substring("/ini=".Length);
            }

            string newPath = Path.Combine(AppDataFolder, NEWASMSUserSettingsName);
            string oldPath = Path.Combine(AppDataFolder, OLDASMSUserSettingsName);

            // One-time migration: the old file name is kept only until the new one exists.
            if(File.Exists(oldPath) && !File.Exists(newPath))
            {
                // Rename File
                File.Move(oldPath, newPath);
            }

            return newPath;
        }

        /// <summary>
        /// Writes a configuration/userSettings/ASMS2.Properties.Settings skeleton with seven String
        /// settings to the given path, replacing whatever file is there.
        /// </summary>
        private static void GenerateNewXmlFile(string configpath)
        {
            XmlDocument document = new XmlDocument();

            XmlNode declarationNode = document.CreateXmlDeclaration("1.0", null, null);
            document.AppendChild(declarationNode);

            XmlNode configurationNode = document.CreateElement("configuration");
            document.AppendChild(configurationNode);

            XmlNode userSettingsNode = document.CreateElement(GENERAL_USER_SETTINGS);
            configurationNode.AppendChild(userSettingsNode);

            XmlNode groupSectionNode = document.CreateElement(ASMSGroupSectionName);
            userSettingsNode.AppendChild(groupSectionNode);

            XmlNode settingNode1 = document.CreateElement("setting");
            XmlAttribute nameAttribute = document.CreateAttribute("name");
            XmlAttribute serializeAsAttribute = document.CreateAttribute("serializeAs");
            var val = settingNode1.Attributes.Append(nameAttribute);
            val.InnerText = "SQLInstanceName";
            val = settingNode1.Attributes.Append(serializeAsAttribute);
            val.InnerText = "String";

            XmlNode settingNode2 = document.CreateElement("setting");
            // An attribute can belong to only one element, so each further setting gets clones of
            // the first pair.
            val = settingNode2.Attributes.Append((XmlAttribute)nameAttribute.Clone());
            val.InnerText = "DBName";
            val = settingNode2.Attributes.Append((XmlAttribute)serializeAsAttribute.Clone());
            val.InnerText = "String";

            XmlNode settingNode3 = document.CreateElement("setting");
            val = settingNode3.Attributes.Append((XmlAttribute)nameAttribute.Clone());
            val.InnerText = "SydevanLicensePath";
            val = settingNode3.Attributes.Append((XmlAttribute)serializeAsAttribute.Clone());
            val.InnerText = "String";

            XmlNode settingNode4 = document.CreateElement("setting");
            val = settingNode4.Attributes.Append((XmlAttribute)nameAttribute.Clone());
            val.InnerText = "ProductLicense";
            val = settingNode4.Attributes.Append((XmlAttribute)serializeAsAttribute.Clone());
            val.InnerText = "String";

            XmlNode settingNode5 = document.CreateElement("setting");
            val = settingNode5.Attributes.Append((XmlAttribute)nameAttribute.Clone());
            val.InnerText = "Username";
            val = settingNode5.Attributes.Append((XmlAttribute)serializeAsAttribute.Clone());
            val.InnerText = "String";

            XmlNode settingNode6 = document.CreateElement("setting");
            val = settingNode6.Attributes.Append((XmlAttribute)nameAttribute.Clone());
            val.InnerText = "Password";
            val = settingNode6.Attributes.Append((XmlAttribute)serializeAsAttribute.Clone());
            val.InnerText = "String";

            XmlNode settingNode7 = document.CreateElement("setting");
            val = settingNode7.Attributes.Append((XmlAttribute)nameAttribute.Clone());
            val.InnerText = "UseWindowsAuthentication";
            val = settingNode7.Attributes.Append((XmlAttribute)serializeAsAttribute.Clone());
            val.InnerText = "String";

            groupSectionNode.AppendChild(settingNode1);
            groupSectionNode.AppendChild(settingNode2);
            groupSectionNode.AppendChild(settingNode3);
            groupSectionNode.AppendChild(settingNode4);
            groupSectionNode.AppendChild(settingNode5);
            groupSectionNode.AppendChild(settingNode6);
            groupSectionNode.AppendChild(settingNode7);

            // Every setting gets an empty value element, so SaveUserSetting finds it and
            // overwrites the text instead of appending. It holds no text node, which the indented
            // save would write as a line break that reads back as the value.
            foreach (XmlElement childNode in groupSectionNode.ChildNodes)
            {
                XmlNode valueNode = document.CreateNode(XmlNodeType.Element, "value", null);
                childNode.AppendChild(valueNode);
            }

            // Overwrites the path, so a file that failed to parse is replaced together with its
            // contents.
            document.Save(configpath);
        }

        /// <summary>
        /// Writes the file that reads use: the /ini= file or the AppData STOCK.config file. The file
        /// must already exist with the group section, or loading or SelectSingleNode fails.
        /// </summary>
        public static void SaveUserSetting(string key, string v)
        {
            try
            {
                // This map is never used; the file is edited as plain XML below.
                ExeConfigurationFileMap exeConfigurationFileMap = new ExeConfigurationFileMap();

                string newPath = Path.Combine(AppDataFolder, NEWASMSUserSettingsName);
                string oldPath = Path.Combine(AppDataFolder, OLDASMSUserSettingsName);

                // The AppData rename runs even when /ini= sends the save to another file.
                if (File.Exists(oldPath) && !File.Exists(newPath))
                {
                    // Rename File
                    File.Move(oldPath, newPath);
                }

                string configPath = GetAppConfigPath();


                XmlDocument document = new XmlDocument();

                document.Load(configPath);
                XmlNode groupSection = document.SelectSingleNode("//configuration//userSettings//" + ASMSGroupSectionName);
                var settingNodes = groupSection.ChildNodes;
                var settingFound = false;

                foreach (XmlElement childNode in settingNodes)
                {
                    // Every child of the section must carry a name attribute for this lookup;
                    // every setting with this name is updated.
                    if (childNode.Attributes["name"].InnerText == key)
                    {
                        var childNode2 = childNode.ChildNodes;
                        var wasValueNodeFound = false;
                        // Every element child of the matching setting, not only one named value,
                        // receives the new text.
                        for (int nodeidx = 0; nodeidx < childNode2.Count; nodeidx++)
                        {
                            if (childNode2[nodeidx].NodeType == XmlNodeType.Element)
                            {
                                childNode2[nodeidx].InnerText = v;
                                wasValueNodeFound = true;
                                settingFound = true;
                            }
                        }
                        // A setting with no element child gets a new value element holding the
                        // text.
                        if (!wasValueNodeFound)
                        {
                            XmlNode valueNode = document.CreateNode(XmlNodeType.Element, "value", null);
                            valueNode.InnerText = v;
                            childNode.AppendChild(valueNode);
                            settingFound = true;
                        }
                    }
                }
                // An unknown key is appended at the end of the section as a String setting.
                if (!settingFound)
                {
                    XmlNode settingNode = document.CreateElement("setting");
                    XmlAttribute nameAttribute = document.CreateAttribute("name");
                    XmlAttribute serializeAsAttribute = document.CreateAttribute("serializeAs");
                    var val = settingNode.Attributes.Append((XmlAttribute)nameAttribute.Clone());
                    val.InnerText = key;
                    val = settingNode.Attributes.Append((XmlAttribute)serializeAsAttribute.Clone());
                    val.InnerText = "String";
                    XmlNode valueNode = document.CreateNode(XmlNodeType.Element, "value", null);
                    valueNode.InnerText = v;
                    settingNode.AppendChild(valueNode);
                    groupSection.AppendChild(settingNode);
                }

                document.Save(configPath);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Reads only the application config's appSettings, never the user file; a missing or empty
        /// value gives defvalue, or an exception naming the key when bObligatory.
        /// </summary>
        public static string ReadStringFromConfigFile(string key, string defvalue = null, bool bObligatory = false)
        {
            try
            {
                var temp = (System.Configuration.ConfigurationManager.AppSettings[key]);
                if (string.IsNullOrEmpty(temp))
                {
                    if (bObligatory)
                        throw new Exception(string.Format("Give value for {0} in .config file", key));
                    else
                        return defvalue;
                }
                else
                    return temp;
            }
            catch (Exception ex)
            {
                // Any failure of the lookup itself is handled the same way as a missing value.
                if (bObligatory)
                    throw new Exception(string.Format("Give value for {0} in .config file", key));
                else
                    return defvalue;
            }
        }

        public static int ReadIntFromConfigFile(string key, bool bObligatory)
        {
            // A missing non-obligatory key reaches SF.Int as "0".
            return ASMS2.Common.SF.Int(ReadStringFromConfigFile(key, "0", bObligatory));
        }

        public static bool ReadBoolFromConfigFile(string key, bool bObligatory)
        {
            // Convert.ToBoolean accepts "True" or "False" in any case; other text throws
            // FormatException, which is not caught here.
            return Convert.ToBoolean(ReadStringFromConfigFile(key, "False", bObligatory));
        }

        /// <summary>
        /// Fills the placeholders of a connectionStrings template from user settings, for example
        /// "Data Source={SQLInstanceName};Initial Catalog={DBName}" with the defaults becomes "Data
        /// Source=.\SQLEXPRESS;Initial Catalog=ASMS2DB". Any failure, including an absent key,
        /// becomes an exception with the message "resx:noValueConnectionString".
        /// </summary>
        public static string ReadConnectionStringFromConfigFile(string key)
        {
            string sConnectionString;
            try
            {
                sConnectionString = System.Configuration.ConfigurationManager.ConnectionStrings[key].ConnectionString;
                if (!string.IsNullOrEmpty(sConnectionString))
                {
                    var sqlInstanceName = ReadUserSetting("SQLInstanceName", ".\\SQLEXPRESS");
                    var dbName = ReadUserSetting("DBName", "ASMS2DB");

                    sConnectionString = sConnectionString.Replace("{SQLInstanceName}", sqlInstanceName);
                    sConnectionString = sConnectionString.Replace("{DBName}", dbName);

                    // The authentication mode is read again here, independently of which key the
                    // caller chose.
                    if (!UseWindowsAuthentication)
                    {
                        var userName = ReadUserSetting("Username");
                        var userPass = ReadUserSetting("Password");

                        sConnectionString = sConnectionString.Replace("{Username}", userName);
                        sConnectionString = sConnectionString.Replace("{Password}", userPass);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("resx:noValueConnectionString");
            }
            return sConnectionString;
        }
    }
}
