/*
 * Keeps the application-wide settings in a process-wide singleton, loading them from a JSON file
 * and writing them back. The Settings getter creates a throwaway instance and calls init on it.
 * init resolves the file path, moves in a staged copy from the temp folder, and reads the file or
 * an embedded default. It then fills in defaults for older files and installs the loaded object
 * through the Settings setter, which also initializes the global counter. Template paths for each
 * import extension live in one dictionary that several properties read and write by key, and
 * setStd toggles them and saves. save stamps the assembly version, makes the saved instance the
 * singleton and writes indented JSON, and InitializeWatcher reloads through init when the file is
 * rewritten.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.IO;
using System.Text;
using DevExpress.Mvvm.DataAnnotations;
using Sydevan.Common.interfaces;
using System.Text.Json;
using System.Text.Json.Serialization;
using Sydevan.CAM.Utilities;
using Sydevan.CAM.Common.GlobalCounter;
using Sydevan.CAM.Common.Attributes;
using Serilog;
using Serilog.Events;
using System.Collections.ObjectModel;
using System.Linq;
using Sydevan.Common.helper;


namespace Sydevan.CAM.Common.Entities.Custom
{
    /// <summary>
    /// Most public properties carry display, category and editor attributes for a property grid,
    /// and Browsable(false) hides a property there. Members marked JsonIgnore are not stored in the
    /// file, so values such as pathToSettings must be restored in code after loading. The template
    /// properties for each extension are stored only through their dictionary.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class CustomSettings : IDisposable, ICloneableTyped<CustomSettings>, ICloneable
    {

        /// <summary>
        /// Singleton since settings are a cross app thing that are not changed following the initial loading
        /// </summary>
        [JsonIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public static CustomSettings Settings {
            // Creates the singleton lazily. The instance made here only serves as the object init
            // runs on. init assigns the loaded object through the Settings setter, so by the
            // return below _Settings refers to the loaded instance, not this one.
            get
            {
                if(_Settings != null) return _Settings;
                _Settings = new CustomSettings();
                string path = CommandLineArguments.Arguments?.SettingsPath;
                if(path == null)
                {
                    // Fallback used when no settings path came from the command line. If this file
                    // does not exist either, init receives null and picks its own default
                    // location.
                    path = System.IO.Path.GetFullPath("./TestFiles/generalSettings.json");
                }


                // A path is passed only when the file exists. init still prefers the command-line
                // settings path over this argument, so the argument matters only when none was
                // given. Example: with no command-line arguments and no file here, init(null) ends
                // up at generalSettings.json in the application-data folder.
                _Settings.init(!string.IsNullOrEmpty(path) && File.Exists(path)? path : null);
                return _Settings;
            }
            // The assigned value must not be null, because its CounterConfiguration is read at
            // once. Every assignment re-initializes the global counter from the new instance,
            // including the ones made inside init and serialize.
            set
            {
                _Settings = value;
                GlobalCounter.GlobalCounter.Initialize(_Settings.CounterConfiguration);
            }
        }

        /// <summary>
        /// Stays null until Settings is first read or assigned.
        /// </summary>
        private static CustomSettings _Settings { get; set; }

        /// <summary>
        /// Keeps track of the change to the general Settings File done by another application (File System Watcher)
        /// </summary>
        [JsonIgnore]
        [Display(AutoGenerateField = false)]
        public FileSystemWatcher watcher { get; set; }


        /// <summary>
        /// Ignored by both JSON serializers, so a deserialized instance has it null until init sets
        /// it. save writes to this path.
        /// </summary>
        [Browsable(false)]
        [JsonIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public string pathToSettings { get; set; }

        [Browsable(false)]
        public string topic { get; set; }

        [Browsable(false)]
        public string selectedTheme { get; set; }

        /// <summary>
        /// Raw stored key, which may be empty. Unlike productKey it does not substitute a default,
        /// which is why the copy constructor copies it directly.
        /// </summary>
        string _productKey { get; set; }
        [Browsable(false)]
        public string productKey 
        { 
            // A null or empty stored key reads as "CO". Because the serializer uses this getter,
            // saving an instance with no key writes "CO" to the file.
            get
            {
                if(string.IsNullOrEmpty(_productKey))
                    return "CO";
                return _productKey;
            }
            set
            {
                _productKey = value;
            } 
        }

        [PropertyGridEditor(TemplateKey = "OpenFolderButton")]
        [Display(Name = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Custom_CustomSettings_comFolder_Name), ResourceType = typeof(Properties.Resources), Description = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Custom_CustomSettings_comFolder_Description))]
        [LocalizedCategory(typeof(Properties.Resources), nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Custom_CustomSettings_comFolder_LocalizedCategory))]
        public string comFolder { get; set; }

        [Display(Name = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Custom_CustomSettings_deleteAfter_Name), ResourceType = typeof(Properties.Resources), Description = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Custom_CustomSettings_deleteAfter_Description))]
        [LocalizedCategory(typeof(Properties.Resources), nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Custom_CustomSettings_deleteAfter_LocalizedCategory))]
        public int deleteAfter { get; set; }

        /// <summary>
        /// Required validation applies in the editor, and init fills a default for files from
        /// before 2021.4.1.0.
        /// </summary>
        [Display(Name = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Custom_CustomSettings_LogPath_Name), ResourceType = typeof(Properties.Resources), Description = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Custom_CustomSettings_LogPath_Description))]
        [LocalizedCategory(typeof(Properties.Resources), nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Custom_CustomSettings_LogPath_LocalizedCategory))]
        [PropertyGridEditor(TemplateKey = "OpenFolderButton")]
        [System.ComponentModel.DataAnnotations.Required(ErrorMessage = "Log path  is Required")]
        public string LogPath { get; set; }

        [Display(ResourceType = typeof(Properties.Resources), Name = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Custom_CustomSettings_pathToAlx_Name), Description = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Custom_CustomSettings_pathToAlx_Description))]
        [LocalizedCategory(typeof(Properties.Resources), nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Custom_CustomSettings_pathToAlx_LocalizedCategory))]
        [FileSelectorEditor(TemplateKey = "OpenFileButton", Filter = "ALX FILES(*.ALX)|*.ALX|All files(*.*)|*.*")]
        [Required(ErrorMessage = "Alx path is required")]
        public string pathToAlx { get; set; }

        [Display(Name = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Custom_CustomSettings_alxID_Name), ResourceType = typeof(Properties.Resources), Description = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Custom_CustomSettings_alxID_Description))]
        [LocalizedCategory(typeof(Properties.Resources), nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Custom_CustomSettings_alxID_LocalizedCategory))]
        [Required(ErrorMessage = "Product license ID is Required")]
        [PropertyGridEditor(TemplateKey = "dropDown")]
        public string alxID { get; set; }

        [Display(Name = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Custom_CustomSettings_IpAddress_Name), Description = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Custom_CustomSettings_IpAddress_Description), ResourceType = typeof(Properties.Resources))]
        [LocalizedCategory(typeof(Properties.Resources), nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Custom_CustomSettings_IpAddress_LocalizedCategory))]
        public string IpAddress { get; set; }

        [Display(Name = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Custom_CustomSettings_DefaultExportFolder_Name), ResourceType = typeof(Properties.Resources), Description = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Custom_CustomSettings_DefaultExportFolder_Description))]
        [LocalizedCategory(typeof(Properties.Resources), nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Custom_CustomSettings_DefaultExportFolder_LocalizedCategory))]
        [PropertyGridEditor(TemplateKey = "OpenFolderButton")]
        public string DefaultExportFolder { get; set; }

        /// <summary>
        /// Returns the Version of the program that was used to approve the Settings JSON
        /// </summary>
        [JsonIgnore]
        [Newtonsoft.Json.JsonIgnore]
        [LocalizedCategory(typeof(Properties.Resources), nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Custom_CustomSettings_ProgramVersion_LocalizedCategory))]
        public Version ProgramVersion
        {
            // Parses the persisted Version string and returns null when it is empty. A string the
            // Version constructor cannot parse makes this getter throw. Example: "2021.4.1.0"
            // becomes a Version comparable with the assembly version.
            get => !string.IsNullOrEmpty(Version)? new Version(Version): null;
        }

        /// <summary>
        /// The persisted version text. serialize overwrites it with the executing assembly's
        /// version on every save.
        /// </summary>
        [Browsable(false)]
        public string Version { get; set; }

        /// <summary>
        /// Returns a boolean that denotes whether the loaded settings were saved by an older program version
        /// </summary>
        [JsonIgnore]
        [Newtonsoft.Json.JsonIgnore]
        [Browsable(false)]
        public static bool VersionUpdated { get; private set; } = false;

        /// <summary>
        /// Returns the previous version prior to the current application
        /// </summary>
        [JsonIgnore]
        [Newtonsoft.Json.JsonIgnore]
        [Browsable(false)]
        public static string PreviousVersion { get; private set; } = null;


        [Display(Name = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdMachine_Name), ResourceType = typeof(Properties.Resources), Description = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdMachine_Description))]
        [LocalizedCategory(typeof(Properties.Resources), nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdMachine_LocalizedCategory))]
        [FileSelectorEditor(TemplateKey = "OpenFileButton", Filter = "Machine files(*.mj)|*.mj|All files(*.*)|*.*")]
        public string stdMachine { get; set; }

        [Display(Name = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdProductionStrat_Name), ResourceType = typeof(Properties.Resources), Description = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdProductionStrat_Description))]
        [LocalizedCategory(typeof(Properties.Resources), nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdProductionStrat_LocalizedCategory))]
        [FileSelectorEditor(TemplateKey = "OpenFileButton", Filter = "Production post files(*.ppj)|*.ppj|All files(*.*)|*.*")]
        public string stdProductionStrat { get; set; }


        [Display(Name = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdProductionPath_Name), ResourceType = typeof(Properties.Resources), Description = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdProductionPath_Description))]
        [LocalizedCategory(typeof(Properties.Resources), nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdProductionPath_LocalizedCategory))]
        [FileSelectorEditor(TemplateKey = "OpenFileButton", Filter = "Production Strategy files(*.psj)|*.psj|All files(*.*)|*.*")]
        public string stdProductionPath { get; set; }
        
        /// <summary>
        /// Maps an uppercase extension with a leading dot, such as ".DXF", to a template path, and
        /// a null value means no standard template. The getter never returns null, because it calls
        /// fillInDict when nothing is set. A dictionary assigned by deserialization is not migrated
        /// here; init calls fillInDict for that.
        /// </summary>
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [Browsable(false)]
        public Dictionary<string, string> stdTemplate
        {
            get
            {
                if (_stdTemplate == null)
                    fillInDict();
                return _stdTemplate;
            }
            set { _stdTemplate = value; }
        }

        private Dictionary<string, string> _stdTemplate { get; set; }


        /// <summary>
        /// Like the other properties for each extension below, this is a view over one stdTemplate
        /// key and is not serialized itself. Reading returns null when the key is missing, and
        /// writing adds the key if it is absent.
        /// </summary>
        [Display(Name = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdDXF_Name), ResourceType = typeof(Properties.Resources), Description = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdDXF_Description))]
        [JsonIgnore]
        [LocalizedCategory(typeof(Properties.Resources), nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdDXF_LocalizedCategory))]
        [FileSelectorEditor(TemplateKey = "OpenFileButton", Filter = "Import files(*.ajson)|*.ajson|All files(*.*)|*.*")]
        public string stdDXF
        {
            get
            {
                if (!stdTemplate.TryGetValue(".DXF", out var temp))
                    return null;
                return temp;
            }
            set { stdTemplate[".DXF"] = value; }
        }

        [Display(Name = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdHOP_Name), ResourceType = typeof(Properties.Resources), Description = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdHOP_Description))]
        [JsonIgnore]
        [LocalizedCategory(typeof(Properties.Resources), nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdHOP_LocalizedCategory))]
        [FileSelectorEditor(TemplateKey = "OpenFileButton", Filter = "Import files(*.ajson)|*.ajson|All files(*.*)|*.*")]
        public string stdHOP
        {
            get
            {
                if (!stdTemplate.TryGetValue(".HOP", out var temp))
                    return null;
                return temp;
            }
            set { stdTemplate[".HOP"] = value; }
        }

        [Display(Name = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdMPR_Name), ResourceType = typeof(Properties.Resources), Description = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdMPR_Description))]
        [JsonIgnore]
        [LocalizedCategory(typeof(Properties.Resources), nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdMPR_LocalizedCategory))]
        [FileSelectorEditor(TemplateKey = "OpenFileButton", Filter = "Import files(*.ajson)|*.ajson|All files(*.*)|*.*")]
        public string stdMPR
        {
            get
            {
                if (!stdTemplate.TryGetValue(".MPR", out var temp))
                    return null;
                return temp;
            }
            set { stdTemplate[".MPR"] = value; }
        }

        [Display(Name = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdCIX_Name), ResourceType = typeof(Properties.Resources), Description = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdCIX_Description))]
        [JsonIgnore]
        [LocalizedCategory(typeof(Properties.Resources), nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdCIX_LocalizedCategory))]
        [FileSelectorEditor(TemplateKey = "OpenFileButton", Filter = "Import files(*.ajson)|*.ajson|All files(*.*)|*.*")]
        public string stdCIX
        {
            get
            {
                if (!stdTemplate.TryGetValue(".CIX", out var temp))
                    return null;
                return temp;
            }
            set { stdTemplate[".CIX"] = value; }
        }

        [Display(Name = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdBXF2_Name), ResourceType = typeof(Properties.Resources), Description = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdBXF2_Description))]
        [JsonIgnore]
        [LocalizedCategory(typeof(Properties.Resources), nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdBXF2_LocalizedCategory))]
        [FileSelectorEditor(TemplateKey = "OpenFileButton", Filter = "Import files(*.ajson)|*.ajson|All files(*.*)|*.*")]
        public string stdBXF2
        {
            get
            {
                if (!stdTemplate.TryGetValue(".BXF2", out var temp))
                    return null;
                return temp;
            }
            set { stdTemplate[".BXF2"] = value; }
        }

        [Display(Name = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdPYXCAM_Name), ResourceType = typeof(Properties.Resources), Description = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdPYXCAM_Description))]
        [JsonIgnore]
        [LocalizedCategory(typeof(Properties.Resources), nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdPYXCAM_LocalizedCategory))]
        [FileSelectorEditor(TemplateKey = "OpenFileButton", Filter = "Import files(*.ajson)|*.ajson|All files(*.*)|*.*")]
        public string stdPYXCAM
        {
            get
            {
                if (!stdTemplate.TryGetValue(".PYXCAM", out var temp))
                    return null;
                return temp;
            }
            set { stdTemplate[".PYXCAM"] = value; }
        }

        [Display(Name = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdXXL_Name), ResourceType = typeof(Properties.Resources), Description = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdXXL_Description))]
        [JsonIgnore]
        [LocalizedCategory(typeof(Properties.Resources), nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdXXL_LocalizedCategory))]
        [FileSelectorEditor(TemplateKey = "OpenFileButton", Filter = "Import files(*.ajson)|*.ajson|All files(*.*)|*.*")]
        public string stdXXL
        {
            get
            {
                if (!stdTemplate.TryGetValue(".XXL", out var temp))
                    return null;
                return temp;
            }
            set { stdTemplate[".XXL"] = value; }
        }

        [JsonIgnore]
        [Display(Name = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdWoodDevelop_Name), ResourceType = typeof(Properties.Resources), Description = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdWoodDevelop_Description))]
        [LocalizedCategory(typeof(Properties.Resources), nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdWoodDevelop_LocalizedCategory))]
        [FileSelectorEditor(TemplateKey = "OpenFileButton", Filter = "Import files(*.ajson)|*.ajson|All files(*.*)|*.*")]
        public string stdWoodDevelop
        {
            // Uses the ".XML" key, which fillInDict never creates, so this reads null until it is
            // assigned.
            get
            {
                if (!stdTemplate.TryGetValue(".XML", out var temp))
                    return null;
                return temp;
            }
            set { stdTemplate[".XML"] = value; }
        }

        /// <summary>
        /// Validation requires a value in e-mail address format.
        /// </summary>
        [Display(ResourceType = typeof(Properties.Resources), Name = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Custom_CustomSettings_Email_Name), Description = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Custom_CustomSettings_Email_Description))]
        [LocalizedCategory(typeof(Properties.Resources), nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Custom_CustomSettings_Email_LocalizedCategory))]
        [System.ComponentModel.DataAnnotations.Required(ErrorMessage = "Email is Required for help")]
        [System.ComponentModel.DataAnnotations.EmailAddress]
        public string Email { get; set; }

        
        [System.ComponentModel.DataAnnotations.Required(ErrorMessage = "First name is Required for help")]
        [LocalizedCategory(typeof(Properties.Resources), nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Custom_CustomSettings_FirstName_LocalizedCategory))]
        [Display(Name = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Custom_CustomSettings_FirstName_Name), ResourceType = typeof(Properties.Resources), Description = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Custom_CustomSettings_FirstName_Description))]
        public string FirstName { get; set; }


        [System.ComponentModel.DataAnnotations.Required(ErrorMessage = "Last name is Required for help")]
        [LocalizedCategory(typeof(Properties.Resources), nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Custom_CustomSettings_LastName_LocalizedCategory))]
        [Display(Name = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Custom_CustomSettings_LastName_Name), ResourceType = typeof(Properties.Resources), Description = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Custom_CustomSettings_LastName_Description))]
        public string LastName { get; set; }

        /// <summary>
        /// Write-only, so serialization never emits it. When the JSON contains it, the deserializer
        /// passes the value into whatever CounterConfiguration the instance holds at that moment.
        /// </summary>
        [Browsable(false)]
        [JsonInclude]
        public string GlobalCounterPath
        {
            set => CounterConfiguration.FilePath = value;
        }

        /// <summary>
        /// Write-only like GlobalCounterPath, forwarding the flag into CounterConfiguration during
        /// deserialization.
        /// </summary>
        [Browsable(false)]
        [JsonInclude]
        public bool FailOnBadRead
        {
            set => CounterConfiguration.FailOnBadRead = value;
        }

        /// <summary>
        /// Starts as an empty collection, and the copy constructor replaces it with a copy made by
        /// Utils.CloneCollection.
        /// </summary>
        [Display(AutoGenerateField = false)]
        public ObservableCollection<Constant> ConstantDefinition { get; set; } = new ObservableCollection<Constant>();

        [Display(AutoGenerateField = false)]
        public ObservableCollection<JavaScriptConstant> ConstantValues { get; set; } = new ObservableCollection<JavaScriptConstant>();

        /// <summary>
        /// Not persisted, so every loaded instance has these four codes regardless of the file.
        /// </summary>
        [JsonIgnore]
        [Newtonsoft.Json.JsonIgnore]
        [Browsable(false)]
        public List<string> languages { get; set; } = new List<string> { "EN", "NL", "DE", "FR" };

        [Browsable(false)]
        public string selectedLanguage { get; set; } = "EN";

        [Display(Name = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Custom_CustomSettings_UseAdvancedFormulaeBuilder_Name), ResourceType = typeof(Properties.Resources), Description = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Custom_CustomSettings_UseAdvancedFormulaeBuilder_Description))]
        [LocalizedCategory(typeof(Properties.Resources), nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Custom_CustomSettings_UseAdvancedFormulaeBuilder_LocalizedCategory))]
        [Browsable(false)]
        public bool UseAdvancedFormulaeBuilder { get; set; } = true;


        [Display(Name = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Custom_CustomSettings_TemplateFolder_Name), ResourceType = typeof(Properties.Resources), Description = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Custom_CustomSettings_TemplateFolder_Description))]
        [LocalizedCategory(typeof(Properties.Resources), nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Custom_CustomSettings_TemplateFolder_LocalizedCategory))]
        [PropertyGridEditor(TemplateKey = "OpenFolderButton")]
        [Required(ErrorMessage = "Template folder is Required")]
        public string TemplateFolder { get; set; } = @"C:\SYDEVAN\Settings"; //default value

        [Display(Name = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Custom_CustomSettings_LogEventLevel_Name), ResourceType = typeof(Properties.Resources), Description = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Custom_CustomSettings_LogEventLevel_Description))]
        [LocalizedCategory(typeof(Properties.Resources), nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Custom_CustomSettings_LogEventLevel_LocalizedCategory))]
        public LogEventLevel LogEventLevel { get; set; } = LogEventLevel.Debug;

        [Display(Name = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Custom_CustomSettings_AutoBackup_Name), ResourceType = typeof(Properties.Resources), Description = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Custom_CustomSettings_AutoBackup_Description))]
        [LocalizedCategory(typeof(Properties.Resources), nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Custom_CustomSettings_Backup_LocalizedCategory))]
        public bool AutoBackup { get; set; } = true;

        /// <summary>
        /// Computed from the application-data folder when the instance is constructed; a value in
        /// the file overrides it.
        /// </summary>
        [Display(Name = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Custom_CustomSettings_BackUpDir_Name), ResourceType = typeof(Properties.Resources), Description = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Custom_CustomSettings_BackUpDir_Description))]
        [LocalizedCategory(typeof(Properties.Resources), nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Custom_CustomSettings_Backup_LocalizedCategory))]
        [PropertyGridEditor(TemplateKey = "OpenFolderButton")]
        public string BackUpDir { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "SYDEVAN", "CAM", "BACKUP");

        /// <summary>
        /// Handed to GlobalCounter.Initialize whenever an instance is assigned to Settings.
        /// Deserialization may replace or update it, so the setter must run after loading.
        /// </summary>
        [Browsable(false)]
        public CounterConfiguration CounterConfiguration { get; set; } = new CounterConfiguration(); //default value

        public CustomSettings() { }

        /// <summary>
        /// Calling this() first runs all property initializers, and the assignments below then
        /// overwrite them. The watcher is not copied, so a clone never reacts to file changes. The
        /// language list and dictionary get new containers, and collections and the counter
        /// configuration go through their clone helpers.
        /// </summary>
        protected CustomSettings(CustomSettings customsettings) : this()
        {
            this.UseAdvancedFormulaeBuilder = customsettings.UseAdvancedFormulaeBuilder;
            this.TemplateFolder = customsettings.TemplateFolder;
            this.languages = customsettings.languages !=null? new List<string>(customsettings.languages):null;
            this.selectedLanguage = customsettings.selectedLanguage;
            this.deleteAfter = customsettings.deleteAfter;
            this.comFolder = customsettings.comFolder;
            this.topic = customsettings.topic;
            this.selectedTheme = customsettings.selectedTheme;
            this.pathToAlx = customsettings.pathToAlx;
            LogPath = customsettings.LogPath;
            // Through the getter, an empty source key is copied as "CO" here.
            productKey = customsettings.productKey;
            // Overwrites the value from the line above with the raw source field. An empty source
            // key therefore stays empty in the copy instead of becoming a stored "CO".
            this._productKey = customsettings._productKey;
            alxID = customsettings.alxID;
            Version = customsettings.Version;
            LogEventLevel = customsettings.LogEventLevel;
            DefaultExportFolder = customsettings.DefaultExportFolder;
            // A new dictionary keeps template edits on the clone from reaching the source. The
            // source getter fills the dictionary when it is null, so a value is always present
            // here.
            stdTemplate = customsettings.stdTemplate != null? new Dictionary<string,string>(customsettings.stdTemplate):null;
            stdMachine = customsettings.stdMachine;
            stdProductionStrat = customsettings.stdProductionStrat;
            stdProductionPath = customsettings.stdProductionPath;
            // These writes go into the dictionary copied above. stdWoodDevelop adds an ".XML"
            // entry set to null when the source had none.
            stdDXF = customsettings.stdDXF;
            stdHOP = customsettings.stdHOP;
            stdMPR = customsettings.stdMPR;
            stdCIX = customsettings.stdCIX;
            stdBXF2 = customsettings.stdBXF2;
            stdPYXCAM = customsettings.stdPYXCAM;
            stdXXL = customsettings.stdXXL;
            stdWoodDevelop = customsettings.stdWoodDevelop;
            Email = customsettings.Email;
            FirstName = customsettings.FirstName;
            LastName = customsettings.LastName;
            IpAddress = customsettings.IpAddress;
            ConstantDefinition = Utils.CloneCollection<ObservableCollection<Constant>, Constant>(customsettings.ConstantDefinition);
            ConstantValues = Utils.CloneCollection<ObservableCollection<JavaScriptConstant>, JavaScriptConstant>(customsettings.ConstantValues);
            pathToSettings = customsettings.pathToSettings;
            CounterConfiguration = customsettings.CounterConfiguration.DeepCloneTyped();
            AutoBackup = customsettings.AutoBackup;
            BackUpDir = customsettings.BackUpDir;
        }



        /// <summary>
        /// The path is taken from the command line first, then the argument, then the
        /// application-data folder. The returned instance is the loaded one and is also installed
        /// as the singleton. This instance itself only receives pathToSettings.
        /// </summary>
        public CustomSettings init(string path=null)
        {
            // A settings file left in this temp location takes precedence and is moved over the
            // regular file below.
            string tempSettingsPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "SYDEVAN/CADIMPORT", "generalSettings.json");

            pathToSettings = CommandLineArguments.Arguments?.SettingsPath ?? path ?? System.IO.Path.Combine(getAppDir(), "generalSettings.json");

            // Creating the directory first lets the move below and any later save write into it.
            if (!Directory.Exists(Path.GetDirectoryName(Path.GetFullPath(pathToSettings))))
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(pathToSettings)));

            if (File.Exists(tempSettingsPath))
            {
                // The existing file is deleted first, because File.Move with two arguments throws
                // when the destination already exists.
                if (File.Exists(pathToSettings))
                    File.Delete(pathToSettings);

                File.Move(tempSettingsPath, pathToSettings);
            }


            // Fallback when neither a file nor a non-empty embedded default exists. The fresh
            // default instance is not saved.
            CustomSettings loaded = new CustomSettings();

            // FileShare.ReadWrite lets the read succeed while another process still has the file
            // open for writing, as happens when the watcher triggers a reload.
            if (File.Exists(pathToSettings))
                using (FileStream fs = new FileStream(pathToSettings, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (StreamReader stream = new StreamReader(fs))
                {
                    loaded = JsonSerializer.Deserialize<CustomSettings>(stream.ReadToEnd());
                }
            else if (!string.IsNullOrEmpty(System.Text.Encoding.Default.GetString(Properties.Resources.defaultSettings)))
            {
                loaded = JsonSerializer.Deserialize<CustomSettings>(System.Text.Encoding.Default.GetString(Properties.Resources.defaultSettings));
                loaded.pathToSettings = this.pathToSettings;
                loaded.save();
            }
            // Needed for every path, because pathToSettings is ignored by the serializer and a
            // deserialized instance has it null.
            loaded.pathToSettings = this.pathToSettings;


            Log.Information("Reading settings from path "+ pathToSettings);


            // ProgramVersion is read from this instance, not from loaded. When this is a fresh
            // instance its Version is empty, so these upgrade blocks always run. They only fill in
            // values that are missing, so running them twice is harmless.
            if(ProgramVersion == null || ProgramVersion < new Version(2021,1,28,0))
            {
                if(string.IsNullOrEmpty(loaded.selectedTheme))
                    loaded.selectedTheme = "Office2019White";
                // Creates the template dictionary or migrates its keys, as described at
                // fillInDict.
                loaded.fillInDict();
            }

            if(ProgramVersion == null || ProgramVersion < new Version(2021,4,1,0))
            {
                if(string.IsNullOrEmpty(loaded.LogPath))
                    loaded.LogPath = @"C:\sydevan\LOG";
            }
            
            // The Settings setter also initializes the global counter from
            // loaded.CounterConfiguration. That is why it must run after deserializing, which fills
            // CounterConfiguration through GlobalCounterPath and FailOnBadRead.
            Settings = loaded;
            // The executing assembly's version is compared with the version stored in the loaded
            // file.
            var version = Assembly.GetExecutingAssembly().GetName().Version;
            // If loaded has no Version, ProgramVersion is null, the comparison with null is false, and
            // VersionUpdated stays false. A file just built from the defaults was saved with the
            // current version, so it also counts as not updated.
            if (loaded.ProgramVersion < version)
            {
                // VersionUpdated is static and only ever set to true, so once set it stays true
                // for the rest of the process.
                VersionUpdated = true;
                PreviousVersion = loaded.ProgramVersion?.ToString();
            }

            // When the command line names an existing file, TemplateFolder points to that file's
            // directory. The change is made only in memory and is not saved here.
            if(!string.IsNullOrEmpty(CommandLineArguments.Arguments?.FilePath))
                if(File.Exists(CommandLineArguments.Arguments?.FilePath))
                    loaded.TemplateFolder = Path.GetDirectoryName(CommandLineArguments.Arguments?.FilePath);
            
            return loaded;
        }

        /// <summary>
        /// Default folder for the settings file, under the user's application-data folder.
        /// </summary>
        private static string getAppDir()
        {
            return System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"SYDEVAN\CADIMPORT");
        }

        /// <summary>
        /// Without a dictionary, creates one with seven extension keys, all set to null. With an
        /// existing dictionary, it moves a legacy "pyxcam" entry to ".PYXCAM" and adds ".XXL" and
        /// ".CIX" when they are missing. It leaves all other keys and values unchanged. Add throws
        /// ArgumentException if the dictionary already holds both "pyxcam" and ".PYXCAM".
        /// </summary>
        private void fillInDict()

        {
            if (_stdTemplate == null)
                _stdTemplate = new Dictionary<string, string>() {
                {".DXF", null},
                {".BXF2", null},
                {".HOP", null},
                {".PYXCAM", null},
                {".MPR", null},
                {".XXL", null},
                {".CIX", null}
            };
            else
            {
                if (_stdTemplate.ContainsKey("pyxcam"))
                {
                    _stdTemplate.Add(".PYXCAM", _stdTemplate["pyxcam"]);
                    _stdTemplate.Remove("pyxcam");
                }

                if (!_stdTemplate.ContainsKey(".XXL"))
                {
                    _stdTemplate.Add(".XXL", null);
                }

                if (!_stdTemplate.ContainsKey(".CIX"))
                {
                    _stdTemplate.Add(".CIX", null);
                }
            }
        }
        /// <summary>
        /// Dictionary keys are stored in uppercase and compared case-sensitively, so the type is
        /// uppercased first. Example: ".dxf" becomes ".DXF" and returns that path or null. A null
        /// or whitespace type returns null, and an unknown extension returns null because
        /// TryGetValue leaves its out value at default.
        /// </summary>
        public string getTemp(string type)
        {
            if (string.IsNullOrWhiteSpace(type))
                return null;
            var key = type.ToUpper();

            stdTemplate.TryGetValue(key, out var tempPath);
            return tempPath;
        }

        [ExcludeFromCodeCoverage]
        public bool isAStdTemp(string path)
        {
            // When nothing matches, FirstOrDefault yields a default pair whose Key is null, so a
            // non-null Key means some non-empty template equals the path. All comparisons are
            // ordinal and case-sensitive. A null path returns false, because no branch can match
            // it.
            return stdTemplate.FirstOrDefault(x => !string.IsNullOrEmpty(x.Value) && x.Value.Equals(path)).Key != null || (path?.Equals(stdProductionPath) ?? false) || (path?.Equals(stdProductionStrat) ?? false) || (path?.Equals(stdMachine) ?? false) ? true : false;

        }

        /// <summary>
        /// The whole file is overwritten. A watcher on the same file sees the write and reloads the
        /// settings through init.
        /// </summary>
        public void save()
        {
            var value = serialize();
            File.WriteAllText(pathToSettings, value);
        }

        private string serialize()
        {
            // Version is stamped before serializing so the file records the current assembly
            // version. Settings = this then makes the saved instance the singleton and
            // re-initializes the global counter, so saving a clone replaces the global settings.
            var version = Assembly.GetExecutingAssembly().GetName().Version;
            Version = version.ToString();
            Settings = this;
            JsonSerializerOptions options = new JsonSerializerOptions{
                WriteIndented = true
            };
            return JsonSerializer.Serialize(this, options);
        }

        [ExcludeFromCodeCoverage]
        public void setStd(string path, string type)
        {
            if (stdTemplate.TryGetValue(type, out var value))
            {
                // A null or empty stored value never counts as the same path, so the path is
                // stored.
                if (!string.IsNullOrEmpty(value) && value.Equals(path))
                    stdTemplate[type] = null;
                else
                    stdTemplate[type] = path;
                save();
            }
            else if (".mj".Equals(type))
            {
                if (!string.IsNullOrEmpty(path) && path.Equals(stdMachine))
                    stdMachine = null;
                else
                    stdMachine = path;
                save();
            }
            else if (".ppj".Equals(type))
            {
                if (!string.IsNullOrEmpty(path) && path.Equals(stdProductionStrat))
                    stdProductionStrat = null;
                else
                    stdProductionStrat = path;
                save();

            }
            else if (".psj".Equals(type))
            {
                if (!string.IsNullOrEmpty(path) && path.Equals(stdProductionPath))
                    stdProductionPath = null;
                else
                    stdProductionPath = path;
                save();
            }
        }

        [ExcludeFromCodeCoverage]
        public object Clone()
        {
            // Copies through the protected copy constructor, so the watcher is left out.
            return new CustomSettings(this);
        }

        [ExcludeFromCodeCoverage]
        public CustomSettings DeepCloneTyped()
        {
            // Typed form of Clone.
            return Clone() as CustomSettings;
        }

        /// <summary>
        /// Defaults to the settings path and throws FileNotFoundException when the path is empty or
        /// the file does not exist. The watcher observes only last-write changes to that one file
        /// name in its directory, not subdirectories. Each call assigns a new watcher to the
        /// property.
        /// </summary>
        public void InitializeWatcher(string path = null)
        {
            path = path ?? pathToSettings;
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
                throw new FileNotFoundException($"The given path {path} was not found");

            watcher = new FileSystemWatcher(Path.GetDirectoryName(path));
            watcher.NotifyFilter = NotifyFilters.LastWrite;
            watcher.Filter = Path.GetFileName(path);
            watcher.IncludeSubdirectories = false;
            watcher.Changed += onChanged;
            watcher.EnableRaisingEvents = true;
        }

        private void onChanged(object sender, FileSystemEventArgs e)
        {

            // Only content changes lead to a reload.
            if (e.ChangeType != WatcherChangeTypes.Changed)
            {
                return;
            }
            Log.Warning($"Changed: " + e.FullPath);
            // The return value of init is not used; the reloaded settings reach callers through
            // Settings, which init reassigns. init still prefers the command-line settings path
            // over e.FullPath.
            init(e.FullPath);
        }

        public void Dispose()
        {
            // Only the watcher holds resources here, and an instance without one disposes nothing.
            watcher?.Dispose();
        }
    }
}
