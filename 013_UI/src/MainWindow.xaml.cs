/*
 * Main WPF window of the application. It hosts tabs for import templates, CNC machines and posts,
 * saw machines and posts, production strategies, edgebanders and the log. At startup it loads the
 * licence, creates the shared static Registry, and shows or hides tabs and menu items according to
 * what that licence allows. Ribbon buttons are routed to the editor control of the selected tab
 * and nested tab, and each run request is handed to the TestRunner. It also handles zip import and
 * backup of template files, the user role (which switches the theme), and the expression editors
 * other code opens. Order matters: the constructor builds the controls before the logger, and
 * Window_Loaded runs loadAll, loads templates, then gates the UI by licence before setting the
 * user.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Sydevan.CAM.Common;
using Sydevan.CAM.Common.Entities;
using Sydevan.CAM.Common.Entities.Custom;
using Sydevan.CAM.Common.Entities.InputOpti;
using Sydevan.CAM.CommonImport;
using Sydevan.CAM.Licensing;
using Sydevan.CAM.SDK.Entities.Requests;
using Sydevan.CAM.Utilities;
using Sydevan.CAM.Utilities.Attributes;
using Sydevan.CAM.Utilities.Processing;
using DevExpress.Data.Filtering;
using DevExpress.Data.Filtering.Helpers;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Core.Native;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Design;
using Serilog;
using Serilog.Events;
using UI.infoFiles;
using UI.RoleBased;
using UI.Services;
using UI.WindowControls;

namespace UI
{
    [XwikiTag("CC-GENERAL")]
    public partial class MainWindow : ThemedWindow, INotifyPropertyChanged
    {
        /// <summary>
        /// Culture applied by the most recent changeLanguage call; that method also copies it onto
        /// the current thread's culture and UI culture.
        /// </summary>
        private CultureInfo cul;

        /// <summary>
        /// Shared licensing registry. loadAll creates it when it is null and publishes it to the
        /// licensing library's static currentRegistry. Most license checks in this window read it,
        /// and KillTaskLicense disposes it when the window closes, so it must not be used after
        /// that.
        /// </summary>
        public static Registry Registry { get; set; }

        /// <summary>
        /// First Localization object found in the application resources. It is looked up again in
        /// initWindow and changeLanguage, and it stays null when the resources hold no such object,
        /// which is why both callers test it before use.
        /// </summary>
        internal static Localization Localization { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Set by the constructor to the window being built, giving static members and other code a
        /// handle to the most recently created main window.
        /// </summary>
        public static MainWindow ParentWindow { get; set; }

        /// <summary>
        /// Current role object. The setter also switches the theme: leaving DevUser restores the
        /// light palette and white background, entering DevUser applies the dark theme. Example:
        /// going from DevUser to SuperUser first applies the light theme and enables the tabs, then
        /// stores SuperUser, and skips the dark branch because the new value is not a DevUser.
        /// </summary>
        public User User
        {
            get { return _User; }
            set
            {
                // Runs only on a DevUser-to-other transition, so assigning a DevUser while already
                // DevUser leaves the dark theme in place. EnableUI here also re-enables the tab
                // control.
                if (_User is DevUser && !(value is DevUser))
                {
                    App.SetTheme("CustomPaletteVS2019Light");
                    G_CenterWindow.Background = (Brush)bc.ConvertFrom("#FFFFFF");
                    EnableUI(null, null);
                }
                // A null assignment becomes a basicUser, so User is never null after any
                // assignment.
                _User = value ?? new basicUser();
                if (User is DevUser)
                {
                    App.SetTheme("Office2019Black");
                    G_CenterWindow.Background = (Brush)bc.ConvertFrom("#262626");
                }
                // Raises the change notification after the theme is settled, so bindings that
                // depend on User read the new value.
                OnPropertyChanged(nameof(User));
            }
        }

        /// <summary>
        /// Last request built for each tab, kept so btn_rerun_test can repeat it without asking for
        /// files again. Each stays null until its tab has run once, and the RunTest overloads treat
        /// null as "start the file dialogs instead".
        /// </summary>
        private List<ImportRequest> lastImportTest { get; set; }
        private ExportCncRequest lastCncTest { get; set; }
        private ExportProductionStrategyRequest lastStrategyTest { get; set; }
        private ExportSawRequest lastSawTest { get; set; }
        private ExportEdgebanderRequest lastEdgebandertest { get; set; }

        /// <summary>
        /// Starts as a basicUser named "init" so the first User assignment can test the old value
        /// without a null check. Window_Loaded replaces it with a plain basicUser.
        /// </summary>
        private User _User { get; set; } = new basicUser() { Name = "init" };

        /// <summary>
        /// Built during field initialization with the application dispatcher, so
        /// Application.Current must already exist when the window is constructed.
        /// </summary>
        private readonly TestRunner testRunner = new TestRunner(Application.Current.Dispatcher);

        /// <summary>
        /// Resource manager reading the "UI.languages.res" resources embedded in this assembly.
        /// </summary>
        internal static ResourceManager res_man { get; private set; } = new ResourceManager("UI.languages.res", Assembly.GetExecutingAssembly());

        /// <summary>
        /// Shared converter that turns the hex colour strings in the User setter into brushes.
        /// </summary>
        private static BrushConverter bc = new BrushConverter();

        /// <summary>
        /// Values are tabCont.SelectedIndex positions, not a dense sequence. Indices 1 and 5 have
        /// no member, so casting those indices in btn_rerun_test hits the default branch, and the
        /// if-chains elsewhere skip them.
        /// </summary>
        private enum MainTabs
        {
            Import = 0,
            CNC = 2,
            Saw = 3,
            Strategy = 4,
            Edgebander = 6,
            Log = 7,
        }

        /// <summary>
        /// Index of the selected tab inside both tabCont_CNC and tabCont_Saw; the same two values
        /// serve both nested tab controls.
        /// </summary>
        private enum NestedTabs
        {
            Machine = 0,
            Post = 1,
        }

        /// <summary>
        /// The order here is required: initWindow runs InitializeComponent, which creates WC_Log,
        /// and only then can the logger's sink point at WC_Log.MyRichTextBox.
        /// </summary>
        public MainWindow()
        {
            ParentWindow = this;
            initWindow();
            // The rich-text sink is wrapped in an async sink with a 10000-event buffer and writes
            // at Background dispatcher priority. Logging from worker threads therefore queues
            // behind UI work instead of blocking it.
            Log.Logger = LogSettings.GetLoggerConfiguration().WriteTo
                .Async(sink => sink.RichTextBox(WC_Log.MyRichTextBox, LogEventLevel.Verbose, "[{Timestamp:HH:mm:ss} {Level:u3}] {Message:lj}{NewLine}{Exception}", dispatcherPriority: DispatcherPriority.Background), 10000)
                .CreateLogger();
            // Binding to the window itself lets XAML read User and other members directly.
            DataContext = this;
            // The component ribbon group starts hidden; tabCont_SelectionChanged hides it again on
            // every tab switch.
            ImportCompRibbonPageGroup.IsVisible = false;
        }

        /// <summary>
        /// Picks the template folder. When the argument is empty or missing on disk, the setting is
        /// only replaced by the executable's folder if the setting itself is unusable. When the
        /// argument exists, it replaces the setting only if the setting is empty, missing, or
        /// "Auto". Example: argument "D:\T" exists and the setting is "Auto", so the setting
        /// becomes "D:\T".
        /// </summary>
        private static void fixPathTemp(string TemplFolder)
        {
            if (string.IsNullOrEmpty(TemplFolder) || !Directory.Exists(TemplFolder))
            {
                if (string.IsNullOrEmpty(CustomSettings.Settings.TemplateFolder) || !Directory.Exists(CustomSettings.Settings.TemplateFolder))
                {
                    CustomSettings.Settings.TemplateFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                }
            }
            else if (string.IsNullOrEmpty(CustomSettings.Settings.TemplateFolder) || !Directory.Exists(CustomSettings.Settings.TemplateFolder) || CustomSettings.Settings.TemplateFolder.Equals("Auto"))
            {
                CustomSettings.Settings.TemplateFolder = TemplFolder;
            }
        }

        /// <summary>
        /// Same fallback as fixPathTemp for an unusable argument. Unlike fixPathTemp, an existing
        /// argument always overwrites comFolder, even when the current setting is valid.
        /// </summary>
        private static void fixPathCom(string comFolder)
        {
            if (string.IsNullOrEmpty(comFolder) || !Directory.Exists(comFolder))
            {
                if (string.IsNullOrEmpty(CustomSettings.Settings.comFolder) || !Directory.Exists(CustomSettings.Settings.comFolder))
                {
                    CustomSettings.Settings.comFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                }
            }
            else
            {
                CustomSettings.Settings.comFolder = comFolder;
            }
        }

        /// <summary>
        /// Sets the Localization culture to English before InitializeComponent, so the XAML builds
        /// with English strings. changeLanguage later switches to the configured language. The
        /// stopwatch times only InitializeComponent.
        /// </summary>
        private void initWindow()
        {
            Localization = Application.Current.Resources.Values.OfType<Localization>().FirstOrDefault();
            if (Localization != null)
            {
                Localization.CurrentCulture = CultureInfo.GetCultureInfo("en");
            }
            Stopwatch stopwatch = Stopwatch.StartNew();
            InitializeComponent();
            Log.Verbose("Init main window took: " + CommonHelper.FormatElapsedTime(stopwatch, true));
        }

        /// <summary>
        /// Startup sequence called from Window_Loaded. Background work is split off first. The
        /// licence is then checked synchronously, because TrySetLicenseInfo may end the process.
        /// Tabs stay disabled until the licence link reports itself found.
        /// </summary>
        private void loadAll()
        {
            Stopwatch stopwatch = Stopwatch.StartNew();
            // Preloads splitter entities on the thread pool so the first use of that control does
            // not pay the load cost on the UI thread.
            Task.Run(() => UI.customControls.PGC_splitter.PreLoadEntities());
            // A registry assigned before the window loaded is reused rather than replaced.
            if (Registry == null)
            {
                Registry = new Registry(false);
            }
            Log.Verbose("Setting registry: " + CommonHelper.FormatElapsedTime(stopwatch, true));
            Application.Current.MainWindow.WindowState = WindowState.Maximized;
            setState(LocalizationService.GetString("Progress_CheckingBackup"));
            // The backup check runs on the thread pool while licensing continues here.
            Task.Run(() => CheckForUpdate());
            setState(LocalizationService.GetString("Progress_CheckingLicenses"));
            // Returns only once a licence is loaded; on repeated failure it exits the application.
            TrySetLicenseInfo();
            Log.Verbose("Try set license info: " + CommonHelper.FormatElapsedTime(stopwatch, true));
            // Tabs stay disabled until EnableUI fires through LinkFoundEvent, or the User setter
            // calls it.
            SetWindowEnabled(false);
            // Passing null makes changeLanguage use the language saved in settings.
            changeLanguage(null);
            Task.Run(() => PopulateFilterObjects());
            // Published after the licence is loaded, so the licensing library sees a registry with
            // content.
            Sydevan.CAM.Licensing.Registry.currentRegistry = Registry;
            setState(LocalizationService.GetString("Progress_LoadingLicenses"));
            if (!DXSplashScreen.IsActive)
            {
                DXSplashScreen.Show<SplashScreen>(WindowStartupLocation.CenterScreen, null, SplashScreenClosingMode.Default);
            }
            // A found licence link enables the tabs and a lost one blocks them. Both handlers
            // marshal to the UI thread themselves, so these events may fire from any thread.
            Registry.Alx_Content.LinkFoundEvent(EnableUI);
            Registry.Alx_Content.LinkLostEvent(BlockUI);
            // A valid start directory from the command line becomes the template folder. Clicking
            // refresh then reloads the templates from it.
            if (!string.IsNullOrEmpty(CommandLineArguments.Arguments.StartDirectory) && Directory.Exists(CommandLineArguments.Arguments.StartDirectory))
            {
                CustomSettings.Settings.TemplateFolder = CommandLineArguments.Arguments.StartDirectory;
                refreshBTN.PerformClick();
            }
        }

        /// <summary>
        /// When the version changed since the last run and AutoBackup is on, the splash is closed
        /// and a backup is made under the previous version's name. The settings are saved in every
        /// case.
        /// </summary>
        private void CheckForUpdate()
        {
            Log.Debug("Checking for update");
            if (CustomSettings.VersionUpdated && CustomSettings.Settings.AutoBackup)
            {
                closeProgressScreen();
                executeBackup(CustomSettings.PreviousVersion);
            }
            CustomSettings.Settings.save();
        }

        /// <summary>
        /// A null list means the settings passed. Any non-null list, even an empty one, shows the
        /// warning with one error per line and then opens the settings dialog.
        /// </summary>
        private void ValidateSettings()
        {
            List<string> errors = ProcHelper.ValidateUserInput(CustomSettings.Settings);
            if (errors != null)
            {
                ThemedMessageBox.Show(Properties.Resources.UI_Dialog_MessageBox_MissingSettings, string.Join(Environment.NewLine, errors) ?? "", MessageBoxButton.OK, MessageBoxImage.Warning);
                Settings_Click(null, null);
            }
        }

        /// <summary>
        /// Disables the tabs, then on the UI thread opens the About dialog modally and shows the
        /// invalid status icon. Dispatcher.Invoke is synchronous, so the caller waits until the
        /// dialog is closed before the warning is logged.
        /// </summary>
        private void BlockUI(object sender, EventArgs e)
        {
            SetWindowEnabled(false);
            Dispatcher.Invoke(() =>
            {
                About_Click(null, null);
                BBI_Status.Glyph = WpfSvgRenderer.CreateImageSource(new Uri("pack://application:,,,/DevExpress.Images.v21.1;component/SvgImages/XAF/State_Validation_Invalid.svg"), null, null, null, null, null, true);
            });
            Log.Warning("Disabled UI");
        }

        /// <summary>
        /// Starts help initialization in the background, enables the tabs, and switches the status
        /// icon to valid on the UI thread. The User setter also calls it with null arguments when
        /// leaving the dev role.
        /// </summary>
        private void EnableUI(object sender, EventArgs e)
        {
            Task.Run(() => Sydevan.CAM.Licensing.Registry.InitHelp(Registry));
            SetWindowEnabled(true);
            Log.Information("Enabled UI");
            Dispatcher.Invoke(() =>
            {
                BBI_Status.Glyph = WpfSvgRenderer.CreateImageSource(new Uri("pack://application:,,,/DevExpress.Images.v21.1;component/SvgImages/XAF/State_Validation_Valid.svg"), null, null, null, null, null, true);
            });
        }

        /// <summary>
        /// Builds a resource URI into the DevExpress images assembly. Example: "Save" resolves to
        /// "Office2013/Save.png" in that assembly.
        /// </summary>
        public static Uri GetDXImageUri(string path)
        {
            return DevExpress.Utils.AssemblyHelper.GetResourceUri(typeof(DevExpress.Images.DXImages).Assembly, string.Format("Office2013/{0}.png", path));
        }

        /// <summary>
        /// Goes through Dispatcher.Invoke so licence-event threads can call it. Only tabCont is
        /// toggled, so the ribbon stays usable while the tabs are blocked.
        /// </summary>
        private void SetWindowEnabled(bool enable)
        {
            Dispatcher.Invoke(() => tabCont.IsEnabled = enable);
        }

        /// <summary>
        /// Asks each visible editor whether shutdown may proceed, passing the CancelEventArgs so an
        /// editor can set Cancel. The production-combination editor gets no arguments. Before the
        /// window has loaded nothing is asked. Window_Closing also calls this with null when
        /// settings or the template folder change, so editors then receive null.
        /// </summary>
        private void checkSaved(CancelEventArgs e)
        {
            if (IsLoaded)
            {
                if (tab_Import.IsVisible)
                {
                    WC_import.ImportAction(ActionButtons.CanShutdown, new object[] { e });
                }
                if (tab_Machine.IsVisible)
                {
                    WC_Machine.MachineAction(ActionButtons.CanShutdown, new object[] { e });
                }
                if (tab_Production_strategy.IsVisible)
                {
                    WC_ProductionPost.ProductionPostAction(ActionButtons.CanShutdown, new object[] { e });
                }
                if (tab_Saw_Machine.IsVisible)
                {
                    WC_Saw_Machine.SawMachineAction(ActionButtons.CanShutdown, new object[] { e });
                }
                if (tab_Saw_ProductionPost.IsVisible)
                {
                    WC_Saw_ProductionPost.SawProductionPostAction(ActionButtons.CanShutdown, new object[] { e });
                }
                if (tab_Production_combination.IsVisible)
                {
                    WC_ProductionStrategy.ProductionStrategyAction(ActionButtons.CanShutdown);
                }
            }
        }

        /// <summary>
        /// Also called directly with null arguments before settings or template-folder changes, to
        /// prompt for unsaved work before the editors reload.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            checkSaved(e);
        }

        /// <summary>
        /// Shuts the application down, then disposes the licensing registry through
        /// KillTaskLicense.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            Application.Current.Shutdown();
            Application.Current.Shutdown();
            KillTaskLicense();
        }

        /// <summary>
        /// Disposes the static registry; every later Registry access in this window would hit a
        /// disposed object.
        /// </summary>
        private static void KillTaskLicense()
        {
            Registry.Dispose();
        }

        /// <summary>
        /// Builds a request for the selected tab from file dialogs, stores it in the matching last*
        /// property, and runs it. Returning early from any dialog leaves the previous stored
        /// request untouched.
        /// </summary>
        private void btn_ready_click(object sender, RoutedEventArgs e)
        {
            if (tabCont.SelectedIndex == (int)MainTabs.Import)
            {
                LocalizationService.ShowInfo("Message_SelectFolderAndFiles", "Title_Convert");
                ITemplate template = WC_import.GetSelectedFile()?.template;
                // A selected template that supports and enables Wops takes a single project XML
                // and produces one ImportByProjectRequest. Otherwise a destination folder and a
                // set of external files are chosen.
                if (template != null && template.SupportsWops() && template.WopsEnabled())
                {
                    string projectFile = UiHelper.GetFile("XML (*.XML)|*.XML|All files (*.*)|*.*", CustomSettings.Settings.TemplateFolder, null);
                    if (!string.IsNullOrEmpty(projectFile))
                    {
                        lastImportTest = new List<ImportRequest>
                        {
                            new ImportByProjectRequest
                            {
                                PathProjectFile = projectFile,
                                PathTemplateFile = WC_import.GetSelectedFile().fullPath
                            }
                        };
                        RunTest(lastImportTest);
                    }
                }
                else
                {
                    string selectedPath = UiHelper.GetDirectory(this, CustomSettings.Settings?.TemplateFolder ?? Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments));
                    if (!string.IsNullOrEmpty(selectedPath))
                    {
                        // The filter comes from the selected template. The null-conditional makes
                        // the whole chain null when nothing is selected.
                        List<string> files = UiHelper.GetFiles(WC_import.GetSelectedFile()?.template.GetFilter());
                        if (files.Count > 0)
                        {
                            string templateFile = WC_import.GetSelectedFile().fullPath;
                            // One ImportByFileRequest per chosen file, all sharing the destination
                            // and template. Example: three files give three requests run in
                            // sequence by RunTest.
                            lastImportTest = new List<ImportRequest>(files.Select(x => new ImportByFileRequest
                            {
                                DestinationDirectory = selectedPath,
                                PathExternalFile = x,
                                PathTemplateFile = templateFile
                            }));
                            RunTest(lastImportTest);
                            // Returns so a successful run does not overwrite the status label with
                            // the no-files message.
                            return;
                        }
                        // Shown only when a destination was chosen but no input files were picked.
                        failure.Content = LocalizationService.GetString("Message_NoFilesToDecode");
                    }
                }
            }
            else if (tabCont.SelectedIndex == (int)MainTabs.CNC)
            {
                LocalizationService.ShowInfo("Message_SelectXmlMachinePost", "Title_Input", "PPJ");
                List<string> projectFiles = UiHelper.GetFiles("XML (*.XML)|*.XML|All files (*.*)|*.*");
                if (projectFiles == null || !projectFiles.Any())
                {
                    if (projectFiles.All(x => !string.IsNullOrEmpty(x)))
                    {
                        return;
                    }
                }
                string machineFile = UiHelper.GetFile("Machine|*.mj;*.tmj|All files (*.*)|*.*", CustomSettings.Settings.TemplateFolder, null);
                if (string.IsNullOrEmpty(machineFile))
                {
                    return;
                }
                string postFile = UiHelper.GetFile("Production post|*.ppj;*.tppj|All files (*.*)|*.*", CustomSettings.Settings.TemplateFolder, null);
                if (string.IsNullOrEmpty(postFile))
                {
                    return;
                }
                // Each selected project runs its own CNC export, but lastCncTest is overwritten on
                // each pass. With three projects, three exports run and a rerun repeats only the
                // last one.
                foreach (string projectFile in projectFiles)
                {
                    lastCncTest = new ExportCncRequest
                    {
                        PathProjectFile = projectFile,
                        PathMachineFile = machineFile,
                        PathProductionPostFile = postFile
                    };
                    RunTest(lastCncTest);
                }
            }
            else if (tabCont.SelectedIndex == (int)MainTabs.Saw)
            {
                LocalizationService.ShowInfo("Message_SelectAsfMachinePost", "Title_Input");
                List<string> projectFiles = UiHelper.GetFiles("SYDEVAN PROJECT|*.ASFJ;*.XML|All files (*.*)|*.*");
                if (projectFiles == null || !projectFiles.Any())
                {
                    if (projectFiles.All(x => !string.IsNullOrEmpty(x)))
                    {
                        return;
                    }
                }
                string machineFile = UiHelper.GetFile(string.Format("Machine (*{0})|*{0}|All files (*.*)|*.*", ".smj"), CustomSettings.Settings.TemplateFolder, null);
                if (string.IsNullOrEmpty(machineFile))
                {
                    return;
                }
                string postFile = UiHelper.GetFile(string.Format("Production post (*{0})|*{0}|All files (*.*)|*.*", ".sppj"), CustomSettings.Settings.TemplateFolder, null);
                if (string.IsNullOrEmpty(postFile))
                {
                    return;
                }
                // Only the last selected project file is used for the saw export, even when
                // several were picked.
                lastSawTest = new ExportSawRequest
                {
                    PathProjectFile = projectFiles?.LastOrDefault(),
                    PathMachineFile = machineFile,
                    PathProductionPostFile = postFile
                };
                RunTest(lastSawTest);
            }
            else if (tabCont.SelectedIndex == (int)MainTabs.Strategy)
            {
                LocalizationService.ShowInfo("Message_SelectXmlMachineStrategy", "Title_Input");
                // The project dialog gets no initial folder; the strategy dialog starts in the
                // template folder.
                string projectFile = UiHelper.GetFile("XML (*.XML)|*.XML|All files (*.*)|*.*", null, null);
                if (string.IsNullOrEmpty(projectFile))
                {
                    return;
                }
                string strategyFile = UiHelper.GetFile("Production strategy (*.psj)|*.psj|All files (*.*)|*.*", CustomSettings.Settings.TemplateFolder, null);
                if (string.IsNullOrEmpty(strategyFile))
                {
                    return;
                }
                if (!string.IsNullOrEmpty(projectFile) && !string.IsNullOrEmpty(strategyFile))
                {
                    lastStrategyTest = new ExportProductionStrategyRequest
                    {
                        PathProjectFile = projectFile,
                        PathProductionStrategy = strategyFile
                    };
                    RunTest(lastStrategyTest);
                }
            }
            else if (tabCont.SelectedIndex == (int)MainTabs.Edgebander)
            {
                string projectFile = UiHelper.GetFile("XML|*.XML", null, this);
                if (string.IsNullOrEmpty(projectFile))
                {
                    return;
                }
                // The edgebander path comes from the combo box selection and is null when nothing
                // is selected.
                lastEdgebandertest = new ExportEdgebanderRequest
                {
                    PathProjectFile = projectFile,
                    PathEdgebander = (WC_EdgeBander.CB_EdgeBanders.SelectedItem as EdgeBanderInfo)?.Path
                };
                RunTestEbj(lastEdgebandertest);
            }
        }

        /// <summary>
        /// A null request restarts the dialog flow through btn_ready_click. That call always builds
        /// a non-null request or returns, so the two methods do not loop.
        /// </summary>
        private void RunTest(ExportProductionStrategyRequest lastStratTest)
        {
            if (lastStratTest == null)
            {
                btn_ready_click(null, null);
                return;
            }
            testRunner.StartExport(lastStratTest);
        }

        private void RunTest(ExportSawRequest sawRequest)
        {
            if (sawRequest == null)
            {
                btn_ready_click(null, null);
                return;
            }
            testRunner.StartExport(sawRequest);
        }

        private void RunTestEbj(ExportEdgebanderRequest input)
        {
            if (input == null)
            {
                btn_ready_click(null, null);
                return;
            }
            testRunner.StartExport(input);
        }

        /// <summary>
        /// Runs import requests behind a progress splash. Each request is validated with
        /// Validate(null), and only those returning no results run; the others are skipped without
        /// a message.
        /// </summary>
        private void RunTest(List<ImportRequest> tests)
        {
            double index = 0d;
            loadProgressScreen();
            foreach (ImportRequest request in tests)
            {
                // Progress is taken before the increment, so the fraction shows completed
                // requests. Example: with 4 requests the bar reads 0, 25, 50 and 75 percent as
                // each starts.
                updateProcessScreen(request?.ToString(), index / tests.Count);
                index++;
                var validationResults = request.Validate(null);
                if (validationResults?.Any() != true)
                {
                    try
                    {
                        testRunner.StartImport(request);
                    }
                    catch (Exception ex)
                    {
                        // The error is shown on the splash and left for one second so it can be
                        // read. The splash is then closed and the exception rethrown, so the
                        // remaining requests do not run.
                        updateProcessScreen($"Error on {request} with message {ex.Message}");
                        Thread.Sleep(1000);
                        Log.Error(ex, "Error when running test;");
                        closeProgressScreen();
                        throw;
                    }
                }
            }
            closeProgressScreen();
        }

        private void RunTest(ExportCncRequest lastExportTest)
        {
            if (lastExportTest == null)
            {
                btn_ready_click(null, null);
                return;
            }
            testRunner.StartExport(lastExportTest);
        }

        /// <summary>
        /// Repeats the stored request for the selected tab. An import list that is null or empty,
        /// or a missing edgebander request, falls back to the dialog flow. CNC, saw and strategy
        /// rely on the null check inside their RunTest overloads.
        /// </summary>
        private void btn_rerun_test(object sender, ItemClickEventArgs e)
        {
            switch ((MainTabs)tabCont.SelectedIndex)
            {
                case MainTabs.Import:
                    if (lastImportTest == null || !lastImportTest.Any())
                    {
                        btn_ready_click(null, e);
                        return;
                    }
                    RunTest(lastImportTest);
                    return;
                case MainTabs.CNC:
                    RunTest(lastCncTest);
                    return;
                case MainTabs.Saw:
                    RunTest(lastSawTest);
                    return;
                case MainTabs.Strategy:
                    RunTest(lastStrategyTest);
                    return;
                case MainTabs.Edgebander:
                    if (lastEdgebandertest == null)
                    {
                        btn_ready_click(sender, e);
                        return;
                    }
                    RunTestEbj(lastEdgebandertest);
                    return;
                default:
                    return;
            }
        }

        /// <summary>
        /// Opens the decode progress splash only when no splash is active. If the startup splash is
        /// still open, progress and state go to that one instead.
        /// </summary>
        private static void loadProgressScreen()
        {
            if (!DXSplashScreen.IsActive)
            {
                DXSplashScreen.Show<windows.DecodeProgressBar>(WindowStartupLocation.CenterScreen, null, SplashScreenClosingMode.Default);
            }
        }

        /// <summary>
        /// Does nothing when no splash is active, so callers can close unconditionally.
        /// </summary>
        private static void closeProgressScreen()
        {
            if (DXSplashScreen.IsActive)
            {
                DXSplashScreen.Close();
            }
        }

        /// <summary>
        /// Takes progress as a 0..1 fraction and scales it to 0..100 for the bar. The label shows
        /// the percentage rounded to two decimals plus the file name. Example: 1/3 gives bar 33.33
        /// and label "33.33".
        /// </summary>
        private static void updateProcessScreen(string fileName, double progress)
        {
            if (DXSplashScreen.IsActive)
            {
                DXSplashScreen.Progress(progress * 100d, 100d);
                setState(LocalizationService.GetString("Progress_DecodingFile", Math.Round(progress * 100d, 2).ToString(), Path.GetFileName(fileName)));
            }
        }

        /// <summary>
        /// Shows a free-text message without touching the progress bar.
        /// </summary>
        private static void updateProcessScreen(string message)
        {
            if (DXSplashScreen.IsActive)
            {
                setState(message);
            }
        }

        /// <summary>
        /// Every status update goes through this check, so the many setState calls made when no
        /// splash is active simply do nothing.
        /// </summary>
        private static void setState(string state)
        {
            if (DXSplashScreen.IsActive)
            {
                DXSplashScreen.SetState(state);
            }
        }

        /// <summary>
        /// Forwards Refresh to the editor of the selected tab and, for CNC and saw, the selected
        /// nested tab. The log tab reloads its log instead.
        /// </summary>
        private void Btn_refresh_Click(object sender, RoutedEventArgs e)
        {
            if (tabCont.SelectedIndex == (int)MainTabs.Import)
            {
                WC_import.ImportAction(ActionButtons.Refresh, null);
                return;
            }
            if (tabCont.SelectedIndex == (int)MainTabs.Log)
            {
                WC_Log.loadLog();
                return;
            }
            if (tabCont.SelectedIndex == (int)MainTabs.CNC)
            {
                if (tabCont_CNC.SelectedIndex == (int)NestedTabs.Machine)
                {
                    WC_Machine.MachineAction(ActionButtons.Refresh, null);
                }
                if (tabCont_CNC.SelectedIndex == (int)NestedTabs.Post)
                {
                    WC_ProductionPost.ProductionPostAction(ActionButtons.Refresh, null);
                }
            }
            else if (tabCont.SelectedIndex == (int)MainTabs.Saw)
            {
                if (tabCont_Saw.SelectedIndex == (int)NestedTabs.Machine)
                {
                    WC_Saw_Machine.SawMachineAction(ActionButtons.Refresh, null);
                }
                if (tabCont_Saw.SelectedIndex == (int)NestedTabs.Post)
                {
                    WC_Saw_ProductionPost.SawProductionPostAction(ActionButtons.Refresh, null);
                }
            }
            else if (tabCont.SelectedIndex == (int)MainTabs.Strategy)
            {
                WC_ProductionStrategy.ProductionStrategyAction(ActionButtons.Refresh);
            }
            else if (tabCont.SelectedIndex == (int)MainTabs.Edgebander)
            {
                WC_EdgeBander.EdgeBanderAction(ActionButtons.Refresh);
            }
        }

        /// <summary>
        /// Moving focus first makes the focused editor push its pending value to its binding before
        /// Save runs. WPF text bindings update on lost focus by default, so without this the last
        /// edit could be missed.
        /// </summary>
        private void Btn_save_temp_Click(object sender, RoutedEventArgs e)
        {
            MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            if (tabCont.SelectedIndex == (int)MainTabs.Import)
            {
                WC_import.ImportAction(ActionButtons.Save, null);
                return;
            }
            if (tabCont.SelectedIndex == (int)MainTabs.CNC)
            {
                if (tabCont_CNC.SelectedIndex == (int)NestedTabs.Machine)
                {
                    WC_Machine.MachineAction(ActionButtons.Save, null);
                }
                if (tabCont_CNC.SelectedIndex == (int)NestedTabs.Post)
                {
                    WC_ProductionPost.ProductionPostAction(ActionButtons.Save, null);
                }
            }
            else if (tabCont.SelectedIndex == (int)MainTabs.Saw)
            {
                if (tabCont_Saw.SelectedIndex == (int)NestedTabs.Machine)
                {
                    WC_Saw_Machine.SawMachineAction(ActionButtons.Save, null);
                }
                if (tabCont_Saw.SelectedIndex == (int)NestedTabs.Post)
                {
                    WC_Saw_ProductionPost.SawProductionPostAction(ActionButtons.Save, null);
                }
            }
            else if (tabCont.SelectedIndex == (int)MainTabs.Strategy)
            {
                WC_ProductionStrategy.ProductionStrategyAction(ActionButtons.Save);
            }
            else if (tabCont.SelectedIndex == (int)MainTabs.Edgebander)
            {
                WC_EdgeBander.EdgeBanderAction(ActionButtons.Save);
            }
        }

        /// <summary>
        /// Does nothing until the window has loaded, then forwards Delete to the selected editor
        /// the same way refresh does.
        /// </summary>
        private void Btn_delete_Click(object sender, RoutedEventArgs e)
        {
            if (!IsLoaded)
            {
                return;
            }
            if (IsLoaded && tabCont.SelectedIndex == (int)MainTabs.Import)
            {
                WC_import.ImportAction(ActionButtons.Delete, null);
                return;
            }
            if (tabCont.SelectedIndex == (int)MainTabs.CNC)
            {
                if (tabCont_CNC.SelectedIndex == (int)NestedTabs.Machine)
                {
                    WC_Machine.MachineAction(ActionButtons.Delete, null);
                }
                if (tabCont_CNC.SelectedIndex == (int)NestedTabs.Post)
                {
                    WC_ProductionPost.ProductionPostAction(ActionButtons.Delete, null);
                }
            }
            else if (tabCont.SelectedIndex == (int)MainTabs.Saw)
            {
                if (tabCont_Saw.SelectedIndex == (int)NestedTabs.Machine)
                {
                    WC_Saw_Machine.SawMachineAction(ActionButtons.Delete, null);
                }
                if (tabCont_Saw.SelectedIndex == (int)NestedTabs.Post)
                {
                    WC_Saw_ProductionPost.SawProductionPostAction(ActionButtons.Delete, null);
                }
            }
            else if (tabCont.SelectedIndex == (int)MainTabs.Strategy)
            {
                WC_ProductionStrategy.ProductionStrategyAction(ActionButtons.Delete);
            }
            else if (tabCont.SelectedIndex == (int)MainTabs.Edgebander)
            {
                WC_EdgeBander.EdgeBanderAction(ActionButtons.Delete);
            }
        }

        /// <summary>
        /// For CNC and saw, the request is the DataContext of the clicked menu item, set in
        /// CheckLicenseForUI. A null sender gives a null request, and a DataContext of another type
        /// makes the cast throw. For the edgebander, the sender chooses the simple or advanced
        /// variant, and any other sender passes false for both.
        /// </summary>
        private void Btn_new_file_Click(object sender, RoutedEventArgs e)
        {
            if (!IsLoaded)
            {
                return;
            }
            if (IsLoaded && tabCont.SelectedIndex == (int)MainTabs.Import)
            {
                WC_import.ImportAction(ActionButtons.New, null);
                return;
            }
            if (tabCont.SelectedIndex == (int)MainTabs.CNC)
            {
                NewFileRequestCnc request = (NewFileRequestCnc)(sender as BarButtonItem)?.DataContext;
                if (tabCont_CNC.SelectedIndex == (int)NestedTabs.Machine)
                {
                    WC_Machine.NewMachineAction(request);
                }
                if (tabCont_CNC.SelectedIndex == (int)NestedTabs.Post)
                {
                    WC_ProductionPost.New(request);
                }
            }
            else if (tabCont.SelectedIndex == (int)MainTabs.Saw)
            {
                NewFileRequestSaw request = (NewFileRequestSaw)(sender as BarButtonItem)?.DataContext;
                if (tabCont_Saw.SelectedIndex == (int)NestedTabs.Machine)
                {
                    WC_Saw_Machine.NewSawMachine(request);
                }
                if (tabCont_Saw.SelectedIndex == (int)NestedTabs.Post)
                {
                    WC_Saw_ProductionPost.NewSawProductionPost(request);
                }
            }
            else if (tabCont.SelectedIndex == (int)MainTabs.Strategy)
            {
                WC_ProductionStrategy.ProductionStrategyAction(ActionButtons.New);
            }
            else if (tabCont.SelectedIndex == (int)MainTabs.Edgebander)
            {
                WC_EdgeBander.EdgeBanderAction(ActionButtons.New, sender == ButtonSimpleEdgebander, sender == ButtonAdvancedEdgebander);
            }
        }

        /// <summary>
        /// Copy is supported only on the import tab; other tabs ignore the button.
        /// </summary>
        private void Btn_duplicate_Click(object sender, RoutedEventArgs e)
        {
            if (tabCont.SelectedIndex == (int)MainTabs.Import)
            {
                WC_import.ImportAction(ActionButtons.Copy, null);
            }
        }

        /// <summary>
        /// Opens settings seeded with the current settings and the user's role. On success it
        /// prompts for unsaved work, re-registers the licence if its path or ID changed, and stores
        /// and saves the new settings. It then applies the log level, reloads unless a reboot is
        /// pending, and reapplies role and licence UI.
        /// </summary>
        private void Settings_Click(object sender, RoutedEventArgs e)
        {
            changeSettings settingsDialog = new changeSettings(CustomSettings.Settings) { NewRole = User.Roles };
            settingsDialog.ShowDialog();
            if (settingsDialog.success)
            {
                Window_Closing(null, null);
                // The comparison counts as a change only when Equals returns false. Example: an
                // old pathToAlx of null makes the expression null, not false, so a new path is not
                // detected as a change.
                bool alxPathChanged = CustomSettings.Settings?.pathToAlx?.Equals(settingsDialog.newSet?.pathToAlx) == false;
                bool alxIdChanged = CustomSettings.Settings?.alxID?.Equals(settingsDialog.newSet?.alxID) == false;
                if (alxPathChanged || alxIdChanged)
                {
                    BlockUI(null, null);
                    Registry.UpdateWIBU(new RegistryRequest
                    {
                        PathToAlx = settingsDialog.newSet.pathToAlx,
                        ApplicationName = settingsDialog.newSet.productKey,
                        ProductLicenseId = settingsDialog.newSet.alxID,
                        SoftwareVersionDate = DateTime.Now,
                        IpAddress = settingsDialog.newSet.IpAddress
                    });
                    // The property is read only for whatever its getter does; the value is
                    // discarded.
                    _ = Registry.Alx_Content.SydevanInfo.ProductLicenseActivation.IsActive;
                }
                CustomSettings.Settings = settingsDialog.newSet;
                CustomSettings.Settings.save();
                Log.Information($"Setting log level to {settingsDialog.newSet.LogEventLevel}");
                // Changing the level switch affects the running logger at once, without rebuilding
                // it.
                LogSettings.levelSwitch.MinimumLevel = settingsDialog.newSet.LogEventLevel;
                Sydevan.CAM.Licensing.Registry.InitHelp(Registry);
                // When the dialog asks for a reboot, language and templates are not reloaded here.
                if (!settingsDialog.reboot)
                {
                    init_all();
                    refreshBTN.PerformClick();
                }
                enableUserLevelAdmin(settingsDialog.NewRole);
                CheckLicenseForUI();
            }
        }

        /// <summary>
        /// Opens help for the general tag and reports success or failure in the status label. Any
        /// exception from the help call is caught and turned into the failure text.
        /// </summary>
        private void Question_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Sydevan.CAM.Licensing.Registry.ShowHelp("CC-GENERAL");
                failure.Content = LocalizationService.GetString("xwikiSuc");
            }
            catch (Exception)
            {
                failure.Content = LocalizationService.GetString("xwikiFail");
            }
        }

        /// <summary>
        /// Shows licence content modally; BlockUI also uses it when the licence link is lost.
        /// </summary>
        private void About_Click(object sender, RoutedEventArgs e)
        {
            about aboutWindow = new about(Registry.Alx_Content);
            aboutWindow.ShowDialog();
        }

        private void init_all()
        {
            changeLanguage(null);
        }

        /// <summary>
        /// Uses the given culture or the saved language, with "EN" as the default.
        /// CreateSpecificCulture turns a neutral name such as "EN" into a specific culture. Only
        /// the calling thread's cultures change, so this must run on the UI thread. The
        /// ExpressionEditor caches are cleared afterwards.
        /// </summary>
        private void changeLanguage(CultureInfo culture = null)
        {
            cul = culture ?? CultureInfo.CreateSpecificCulture(CustomSettings.Settings.selectedLanguage ?? "EN");
            Thread.CurrentThread.CurrentCulture = cul;
            Thread.CurrentThread.CurrentUICulture = cul;
            Localization = Application.Current.Resources.Values.OfType<Localization>().FirstOrDefault();
            if (Localization != null)
            {
                Localization.CurrentCulture = cul;
            }
            windows.ExpressionEditor.ClearCaches();
        }

        /// <summary>
        /// Loads the licence from the settings. It returns false on a loading exception, an invalid
        /// registry, or an expired support date, closing the splash first so the message box is not
        /// hidden. On success it returns true and signals SupportedExportTypes.
        /// </summary>
        private bool LoadWibu()
        {
            // Missing path, product key or ID only produces a message. The method still tries to
            // load, and a failed load then returns false below.
            if (new List<string> { CustomSettings.Settings.pathToAlx, CustomSettings.Settings.productKey, CustomSettings.Settings.alxID }.Any(x => string.IsNullOrEmpty(x)))
            {
                closeProgressScreen();
                // Shows the path, whether that file exists, and the ID, or "none given" when it is
                // null.
                XtraMessageBox.Show(string.Format(Properties.Resources.UI_Dialog_MessageBox_FailedLoadingLicense, CustomSettings.Settings.pathToAlx, File.Exists(CustomSettings.Settings.pathToAlx ?? string.Empty), CustomSettings.Settings.alxID ?? "none given"), Properties.Resources.UI_Dialog_MessageBox_License, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
            try
            {
                Registry.loadWIBU(new RegistryRequest
                {
                    PathToAlx = CustomSettings.Settings.pathToAlx,
                    ApplicationName = CustomSettings.Settings.productKey,
                    ProductLicenseId = CustomSettings.Settings.alxID,
                    SoftwareVersionDate = Sydevan.CAM.Licensing.Registry.GetBuildDate(),
                    IpAddress = CustomSettings.Settings.IpAddress
                });
            }
            catch (Exception ex)
            {
                Log.Error(ex, "No valid ALX was used");
                closeProgressScreen();
                XtraMessageBox.Show(string.Format(Properties.Resources.UI_Dialog_MessageBox_NoValidALXWithException, ex?.Message), Properties.Resources.UI_Dialog_MessageBox_Error, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                return false;
            }
            if (!Registry.isValid)
            {
                closeProgressScreen();
                Log.Error("No valid ALX was used");
                XtraMessageBox.Show(Properties.Resources.UI_Dialog_MessageBox_NoValidALX, Properties.Resources.UI_Dialog_MessageBox_Error, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                return false;
            }
            if (Registry.Alx_Content.SydevanInfo.ProductLicenseActivation.IsSupportDateExpired)
            {
                closeProgressScreen();
                Log.Error("No valid ALX was used: Invalid support date");
                XtraMessageBox.Show(string.Format(Properties.Resources.UI_Dialog_MessageBox_InvalidSupportDate, Registry.Alx_Content.SydevanInfo.ProductLicenseActivation.SupportDate), Properties.Resources.UI_Dialog_MessageBox_Error, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                return false;
            }
            OnPropertyChanged("SupportedExportTypes");
            return true;
        }

        /// <summary>
        /// Returns at once when licence content is already present or the first load succeeds.
        /// Otherwise it offers up to five licence dialogs. A cancelled dialog stops the loop, and a
        /// failed load after a confirmed dialog tries again. Example: two wrong entries and then a
        /// correct one break out on the third attempt. After five failures or a cancel, the window
        /// closes and the process exits with code 0.
        /// </summary>
        private void TrySetLicenseInfo()
        {
            if (Registry?.Alx_Content?.SydevanInfo != null || LoadWibu())
            {
                return;
            }
            bool failed = true;
            for (int attempt = 0; attempt < 5; attempt++)
            {
                bool? newInfo = GetNewLicenseInfo();
                if (newInfo == true)
                {
                    failed = !LoadWibu();
                    if (!failed)
                    {
                        break;
                    }
                    failed = true;
                }
                else if (newInfo == false)
                {
                    failed = true;
                    break;
                }
            }
            if (failed)
            {
                XtraMessageBox.Show(Properties.Resources.UI_Dialog_MessageBox_ALXSetupFailed, Properties.Resources.UI_Dialog_MessageBox_ErrorLicense, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                Close();
                Environment.Exit(0);
            }
        }

        /// <summary>
        /// Shows the licence dialog prefilled with the current path and ID. On success both values
        /// are written to the settings and saved before returning true; otherwise it returns false.
        /// It never returns null.
        /// </summary>
        private static bool? GetNewLicenseInfo()
        {
            windows.Alx_Strings alxDialog = new windows.Alx_Strings(CustomSettings.Settings.pathToAlx, CustomSettings.Settings.alxID);
            closeProgressScreen();
            alxDialog.ShowDialog();
            if (alxDialog.succes)
            {
                CustomSettings.Settings.pathToAlx = alxDialog.pathToALX;
                CustomSettings.Settings.alxID = alxDialog.customerID;
                CustomSettings.Settings.save();
                return true;
            }
            return false;
        }

        /// <summary>
        /// A ResultOptimizerLayout is first converted to its custom object through a dynamic call.
        /// Its column infos are then registered at level 3, keyed on the original layout. The
        /// editor opens on the converted object. The method returns true with the edited formula
        /// unless the dialog was cancelled, in which case NewFormula is null.
        /// </summary>
        public static bool changeValueCondition(object filterObject, out string NewFormula, string currentFormula = "", DevExpress.Data.Controls.ExpressionEditor.ColumnInfo extraColumn = null, int level = 1)
        {
            if (filterObject is ResultOptimizerLayout)
            {
                object layout = filterObject;
                filterObject = ((dynamic)filterObject).toCustomObject();
                windows.ExpressionEditor.ColumnProvider.GetColumnInfos(layout, filterObject, 3);
            }
            NewFormula = null;
            windows.ExpressionEditor editor = new windows.ExpressionEditor(filterObject, currentFormula, extraColumn, level);
            editor.ShowDialog();
            if (!editor.Cancelled)
            {
                NewFormula = editor.CurrentFormula;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Opens the WinForms expression editor for obj. On OK the expression is parsed, and when
        /// shouldBeBool is set it is evaluated against obj's properties. A null result, including
        /// any evaluation exception, which is swallowed, or a non-boolean result only shows a
        /// message; the criteria are still returned. Cancel sets PressedCancel and returns null.
        /// </summary>
        public static CriteriaOperator getCondition(object obj, out bool PressedCancel, string expression = "", bool shouldBeBool = false, Sydevan.CAM.R41.Entities.Operations.Draw dr = null)
        {
            PressedCancel = false;
            ExpressionEditorEnt.ColumnInfo columnInfo = ExpressionEditorEnt.ColumnInfo.GetInfo(obj);
            columnInfo.UnboundExpression = expression;
            ExpressionEditorFormEx editorForm = new ExpressionEditorFormEx(columnInfo, null)
            {
                AutoValidate = System.Windows.Forms.AutoValidate.EnableAllowFocusChange
            };
            if (editorForm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                CriteriaOperator criteria = CriteriaOperator.Parse(editorForm.Expression);
                if (shouldBeBool)
                {
                    ExpressionEvaluator evaluator = new ExpressionEvaluator(TypeDescriptor.GetProperties(obj), criteria);
                    object result = null;
                    try
                    {
                        result = evaluator.Evaluate(obj);
                    }
                    catch (Exception)
                    {
                    }
                    if (result == null)
                    {
                        MessageBox.Show("Incorrect use of condition");
                    }
                    else if (!bool.TryParse(result.ToString(), out _))
                    {
                        MessageBox.Show(string.Format("Incorrect use of condition: result = {0}. Must be boolean!", result));
                    }
                }
                return criteria;
            }
            PressedCancel = true;
            return null;
        }

        /// <summary>
        /// Startup entry point. After loadAll it closes the window if no licence content exists.
        /// Otherwise it loads import templates, brings the window forward, closes the splash,
        /// validates settings, gates the UI by licence, offers extension migration, and finally
        /// sets a basic user.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            setState(LocalizationService.GetString("Progress_DllsLoaded"));
            setState(LocalizationService.GetString("Progress_ReadingSettings"));
            loadAll();
            if (Registry?.Alx_Content == null)
            {
                Close();
                return;
            }
            setState(LocalizationService.GetString("Progress_CheckingTemplates"));
            WC_import.ImportAction(ActionButtons.Load, null);
            Activate();
            closeProgressScreen();
            ValidateSettings();
            CheckLicenseForUI();
            checkExtensions();
            // The initial user is a basicUser, not a DevUser, so this assignment does not change
            // the theme.
            User = new basicUser();
        }

        /// <summary>
        /// Shows, hides and fills ribbon menus from the licence. The menus are cleared before
        /// refilling, so repeated calls from Settings_Click do not duplicate items.
        /// </summary>
        private void CheckLicenseForUI()
        {
            if (!Registry.isAllowed("DXF", licType.Import))
            {
                btn_Calculator_DXF.IsVisible = false;
            }
            if (!Registry.isAllowed(licType.PTP) && !Registry.isAllowed(licType.Nesting))
            {
                tab_CNC.Visibility = Visibility.Collapsed;
                tab_Machine.Visibility = Visibility.Collapsed;
                tab_Production_strategy.Visibility = Visibility.Collapsed;
                tab_Production_combination.Visibility = Visibility.Collapsed;
            }
            else
            {
                InfoMachine.Refresh();
                InfoGeneralProductionPost.Refresh();
                tab_Machine.Visibility = Visibility.Visible;
                tab_Production_strategy.Visibility = Visibility.Visible;
                tab_Production_combination.Visibility = Visibility.Visible;
                ButtonPTP.ItemLinks.Clear();
                ButtonNesting.ItemLinks.Clear();
                ButtonTrueshape.ItemLinks.Clear();
                // One new-file item per supported export type, in sorted order. The PTP entries
                // pass true as the first flag of NewFileRequestCnc, and Btn_new_file_Click reads
                // that request back from the item's DataContext.
                foreach (string exportType in Registry?.Alx_Content?.GetSupportedExport()?.OrderBy(x => x))
                {
                    BarButtonItem item = new BarButtonItem
                    {
                        Content = exportType,
                        DataContext = new NewFileRequestCnc(exportType, true, false, false, false, false)
                    };
                    item.ItemClick += Btn_new_file_Click;
                    ButtonPTP.ItemLinks.Add(item);
                }
                List<string> nestingTypes = Registry?.Alx_Content?.GetSupportedNesting();
                // The nesting menu appears only if some type other than "None" (case-insensitive)
                // is licensed. When it does, every type is added, "None" included. Example:
                // ["None"] hides the button; ["None","X"] lists both.
                if (nestingTypes.Where(x => !ExportFileType.None.ToString().Equals(x, StringComparison.InvariantCultureIgnoreCase)).Any())
                {
                    foreach (string nestingType in nestingTypes.OrderBy(x => x))
                    {
                        BarButtonItem item = new BarButtonItem
                        {
                            Content = nestingType,
                            DataContext = new NewFileRequestCnc(nestingType, false, false, false, false, false)
                        };
                        item.ItemClick += Btn_new_file_Click;
                        ButtonNesting.ItemLinks.Add(item);
                    }
                }
                else
                {
                    ButtonNesting.IsVisible = false;
                }
                List<string> trueShapeTypes = Registry?.Alx_Content?.GetSupportedTrueShape();
                // Same rule as nesting. Trueshape entries pass true as the last flag instead.
                if (trueShapeTypes.Where(x => !ExportFileType.None.ToString().Equals(x, StringComparison.InvariantCultureIgnoreCase)).Any())
                {
                    foreach (string trueShapeType in trueShapeTypes.OrderBy(x => x))
                    {
                        BarButtonItem item = new BarButtonItem
                        {
                            Content = trueShapeType,
                            DataContext = new NewFileRequestCnc(trueShapeType, false, false, false, false, true)
                        };
                        item.ItemClick += Btn_new_file_Click;
                        ButtonTrueshape.ItemLinks.Add(item);
                    }
                }
                else
                {
                    ButtonTrueshape.IsVisible = false;
                }
                // The fixed post buttons carry constant flag sets in their DataContext. The
                // licence checks below hide the Dowel, Wops and implementation variants when those
                // features are not allowed.
                Button_Post_PTP.DataContext = new NewFileRequestCnc(null, true, false, false, false, false);
                Button_Post_PTP_Dowel.DataContext = new NewFileRequestCnc(null, true, false, true, false, false);
                Button_Post_PTP_WOPS.DataContext = new NewFileRequestCnc(null, true, true, false, false, false);
                Button_Post_PTP_IMPLEMENTATION.DataContext = new NewFileRequestCnc(null, true, false, false, true, false);
                Button_Post_Nest.DataContext = new NewFileRequestCnc(null, false, false, false, false, false);
                Button_Post_Nest_WOPS.DataContext = new NewFileRequestCnc(null, false, true, false, false, false);
                Button_Post_Nest_IMPLEMENTATION.DataContext = new NewFileRequestCnc(null, false, false, false, true, false);
                Button_Post_Nest_Trueshape.DataContext = new NewFileRequestCnc(null, false, false, false, false, true);
                if (!Registry.DowelAllowed())
                {
                    Button_Post_PTP_Dowel.IsVisible = false;
                }
                if (!Registry.WopsAllowed())
                {
                    Button_Post_PTP_WOPS.IsVisible = false;
                    Button_Post_Nest_WOPS.IsVisible = false;
                }
                if (!Registry.ImplementationAllowed())
                {
                    Button_Post_PTP_IMPLEMENTATION.IsVisible = false;
                    Button_Post_Nest_IMPLEMENTATION.IsVisible = false;
                }
            }
            if (!Registry.isAllowed(licType.Saw))
            {
                tab_SAW.Visibility = Visibility.Collapsed;
                tab_Saw_Machine.Visibility = Visibility.Collapsed;
                tab_Saw_ProductionPost.Visibility = Visibility.Collapsed;
            }
            else
            {
                tab_Saw_Machine.Visibility = Visibility.Visible;
                tab_Saw_ProductionPost.Visibility = Visibility.Visible;
                Button_addNewSawMach.ItemLinks.Clear();
                Button_addNewSawPP.ItemLinks.Clear();
                // The same sorted saw list is added twice, once to the new-machine menu and once
                // to the new-post menu.
                foreach (string sawType in Registry?.Alx_Content?.GetSupportedSaws()?.OrderBy(x => x))
                {
                    BarButtonItem item = new BarButtonItem
                    {
                        Content = sawType,
                        DataContext = new NewFileRequestSaw(sawType.ToString())
                    };
                    item.ItemClick += Btn_new_file_Click;
                    Button_addNewSawMach.ItemLinks.Add(item);
                }
                foreach (string sawType in Registry?.Alx_Content?.GetSupportedSaws()?.OrderBy(x => x))
                {
                    BarButtonItem item = new BarButtonItem
                    {
                        Content = sawType,
                        DataContext = new NewFileRequestSaw(sawType.ToString())
                    };
                    item.ItemClick += Btn_new_file_Click;
                    Button_addNewSawPP.ItemLinks.Add(item);
                }
            }
            if (!Registry.isAllowed(licType.Edgebander))
            {
                tab_EdgeBander.Visibility = Visibility.Collapsed;
            }
            else
            {
                tab_EdgeBander.Visibility = Visibility.Visible;
                // Each edgebander kind's button shows only when the licence grants at least one
                // edgebander of that kind.
                ButtonComplexEdgebander.IsVisible = Registry.GetAmountEdgeBander(true, false) > 0;
                ButtonAdvancedEdgebander.IsVisible = Registry.GetAmountEdgeBander(true, true) > 0;
                ButtonSimpleEdgebander.IsVisible = Registry.GetAmountEdgeBander(false, false) > 0;
            }
            // This runs last, so the production-combination tab's final visibility depends only on
            // the strategy count, whatever the PTP branch set earlier.
            if (Registry.GetAmountOfProductionStrategies() > 0)
            {
                tab_Production_combination.Visibility = Visibility.Visible;
                return;
            }
            tab_Production_combination.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Warm-up run on the thread pool from loadAll. It builds base and custom objects for an
        /// operation, a part and a layout. Only the operation's column infos are registered, at
        /// level 3; the part and layout results are discarded.
        /// </summary>
        public static void PopulateFilterObjects()
        {
            ResultOptimizerOperation operation = new ResultOptimizerOperation();
            operation.getBaseObject();
            dynamic operationObject = operation.toCustomObject(true);
            windows.ExpressionEditor.ColumnProvider.GetColumnInfos(operation, operationObject, level: 3);
            ResultOptimizerLayout part = new ResultOptimizerPart();
            part.getBaseObject();
            part.toCustomObject(true);
            ResultOptimizerLayout layout = new ResultOptimizerLayout();
            layout.getBaseObject();
            layout.toCustomObject(true);
        }

        private void component_Click(object sender, RoutedEventArgs e)
        {
            WC_import.ImportAction(ActionButtons.GenerateComponents, null);
        }

        /// <summary>
        /// Hides the component group on every switch; on the import tab the builder re-checks its
        /// component button. CNC and saw load both nested editors at once, so switching nested tabs
        /// later needs no load.
        /// </summary>
        private void tabCont_SelectionChanged(object sender, TabControlSelectionChangedEventArgs e)
        {
            ImportCompRibbonPageGroup.IsVisible = false;
            if (tabCont.SelectedIndex == (int)MainTabs.Import)
            {
                WC_import?.builder?.CheckComponentButton();
            }
            else if (tabCont.SelectedIndex == (int)MainTabs.CNC)
            {
                WC_Machine.MachineAction(ActionButtons.Load, null);
                WC_ProductionPost.ProductionPostAction(ActionButtons.Load, null);
            }
            else if (tabCont.SelectedIndex == (int)MainTabs.Saw)
            {
                WC_Saw_Machine.SawMachineAction(ActionButtons.Load, null);
                WC_Saw_ProductionPost.SawProductionPostAction(ActionButtons.Load, null);
            }
            if (tabCont.SelectedIndex == (int)MainTabs.Strategy)
            {
                WC_ProductionStrategy.ProductionStrategyAction(ActionButtons.Load);
            }
            if (tabCont.SelectedIndex == (int)MainTabs.Edgebander)
            {
                WC_EdgeBander.EdgeBanderAction(ActionButtons.Load);
            }
        }

        private void SaveAll_ItemClick(object sender, ItemClickEventArgs e)
        {
            WC_import.ImportAction(ActionButtons.SaveAll, null);
        }

        /// <summary>
        /// Extracts every zip entry into the template folder, overwriting existing files. A
        /// destination is resolved with GetFullPath and extracted only if it starts with the
        /// template folder (ordinal comparison), so entries resolving elsewhere are skipped. The
        /// count includes every entry, extracted or not.
        /// </summary>
        private void Import_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (IsLoaded)
            {
                int importedCount = 0;
                string zipFile = UiHelper.GetFile("zip files (*.zip)|*.zip", null, null);
                string templateFolder = CustomSettings.Settings.TemplateFolder;
                if (!string.IsNullOrEmpty(zipFile))
                {
                    using (ZipArchive archive = ZipFile.OpenRead(zipFile))
                    {
                        foreach (ZipArchiveEntry entry in archive.Entries)
                        {
                            string destination = Path.GetFullPath(Path.Combine(templateFolder, entry.FullName));
                            importedCount++;
                            if (destination.StartsWith(templateFolder, StringComparison.Ordinal))
                            {
                                entry.ExtractToFile(destination, true);
                            }
                        }
                    }
                }
                // Runs even when no zip was picked, in which case the message reports 0 files.
                Btn_refresh_Click(null, null);
                MessageBox.Show(string.Format("Imported {0} file(s)", importedCount), "Import status", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        private void Export_ItemClick(object sender, ItemClickEventArgs e)
        {
            executeBackup(null);
        }

        /// <summary>
        /// Uses BackUpDir, or asks for a folder; a blank result aborts. Files are collected into a
        /// temp folder, zipped, and the temp folder removed. The temp folder is not emptied first,
        /// so leftovers from an earlier run would be zipped too.
        /// </summary>
        private void executeBackup(string versionName = null)
        {
            string backupPath = CustomSettings.Settings.BackUpDir ?? UiHelper.GetDirectory(this, null);
            if (string.IsNullOrEmpty(backupPath))
            {
                return;
            }
            string templateFolder = CustomSettings.Settings.TemplateFolder;
            Directory.CreateDirectory(templateFolder);
            string tempDirectory = Path.Combine(Path.GetTempPath(), "sydevan/Cadimport/tempBackUp");
            Directory.CreateDirectory(tempDirectory);
            // Collects each template extension from the template folder, plus the CI*.log files
            // from LogPath and the settings file. Copies are flattened into one folder, so
            // same-named files overwrite each other.
            List<string> files = Directory.GetFiles(templateFolder, "*.ajson").ToList();
            files.AddRange(Directory.GetFiles(templateFolder, "*.mj"));
            files.AddRange(Directory.GetFiles(templateFolder, "*.psj"));
            files.AddRange(Directory.GetFiles(templateFolder, "*.ppj"));
            files.AddRange(Directory.GetFiles(templateFolder, "*.ebj"));
            files.AddRange(Directory.GetFiles(templateFolder, "*.smj"));
            files.AddRange(Directory.GetFiles(templateFolder, "*.sppj"));
            files.AddRange(Directory.GetFiles(templateFolder, "*.tmj"));
            files.AddRange(Directory.GetFiles(templateFolder, "*.tppj"));
            files.AddRange(Directory.GetFiles(CustomSettings.Settings.LogPath, "CI*.log"));
            files.Add(CustomSettings.Settings.pathToSettings);
            foreach (string file in files)
            {
                string fileName = Path.GetFileName(file);
                string destination = Path.Combine(tempDirectory, fileName);
                File.Copy(file, destination, true);
                // Attributes are reset on the source file, not on the copy.
                File.SetAttributes(file, FileAttributes.Normal);
            }
            string version = string.IsNullOrEmpty(versionName) ? CustomSettings.Settings.Version : versionName;
            // The name is version, a dash, then day_month_year_hour_minute_second. "hh" is a
            // 12-hour clock, so morning and evening runs at the same minute get the same name.
            string zipName = version + "-" + DateTime.Now.ToString("dd_MM_yyyy_hh_mm_ss") + ".zip";
            // Zips are grouped in a subfolder per version under the backup directory.
            backupPath = Path.Combine(backupPath, version, zipName);
            Directory.CreateDirectory(Path.GetDirectoryName(backupPath));
            ZipFile.CreateFromDirectory(tempDirectory, backupPath);
            Directory.Delete(tempDirectory, true);
            if (MessageBox.Show($"Exported {files.Count()} file(s) for backup to {backupPath}, do you want to open the directory?", "Export status", MessageBoxButton.YesNo, MessageBoxImage.Information) == MessageBoxResult.Yes)
            {
                UiHelper.OpenFileInDir(backupPath);
            }
        }

        private void btn_ready_ItemClick(object sender, ItemClickEventArgs e)
        {
            btn_ready_click(null, null);
        }

        /// <summary>
        /// CallerMemberName fills in the calling property's name when no name is passed, as the
        /// User setter relies on.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Offers renaming of legacy extensions: .ps becomes .ppj and .mach becomes .mj.
        /// </summary>
        private static void checkExtensions()
        {
            changeExtensions(".ps", ".ppj");
            changeExtensions(".mach", ".mj");
        }

        /// <summary>
        /// Lists template-folder files with oldExt and, after one confirmation, renames each to
        /// newExt. Nothing happens when the folder is missing or no such files exist. Example: two
        /// ".mach" files give one prompt mentioning 2 files.
        /// </summary>
        public static void changeExtensions(string oldExt, string newExt)
        {
            if (!Directory.Exists(CustomSettings.Settings.TemplateFolder ?? ""))
            {
                return;
            }
            string[] oldFiles = Directory.GetFiles(CustomSettings.Settings.TemplateFolder, string.Format("*{0}", oldExt));
            if (oldFiles.Count() > 0 && MessageBox.Show(string.Format("Detected {0} files with old extension {1}, would you like to update these inorder to use them?", oldFiles.Count(), oldExt), "Update extension", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                foreach (string oldFile in oldFiles)
                {
                    string newFile = Path.ChangeExtension(oldFile, newExt);
                    if (File.Exists(newFile))
                    {
                        // When the target name already exists: OK deletes the existing new file
                        // and moves the old one into its place; Cancel deletes the old file and
                        // keeps the existing new one.
                        if (MessageBox.Show(string.Format("Oh no! The file {0} with the new extension already exists, do you want to skip this file?", Path.GetFileName(newFile)), "Update extension", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                        {
                            File.Delete(newFile);
                            File.Move(oldFile, newFile);
                        }
                        else
                        {
                            File.Delete(oldFile);
                        }
                    }
                    else
                    {
                        File.Move(oldFile, newFile);
                    }
                }
            }
        }

        private void userLevel_double_Click(object sender, ItemClickEventArgs e)
        {
            ChangeUserLevel();
        }

        private void userLevel_single_Click(object sender, RoutedEventArgs e)
        {
            ChangeUserLevel();
        }

        /// <summary>
        /// Whatever role the password dialog reports is applied, including after the dialog is
        /// simply closed.
        /// </summary>
        private void ChangeUserLevel()
        {
            windows.PassWord passwordDialog = new windows.PassWord();
            passwordDialog.ShowDialog();
            enableUserLevelAdmin(passwordDialog.Role);
        }

        /// <summary>
        /// Maps the role to a new user object. Any unlisted value leaves the current user
        /// unchanged. Assigning through User applies the theme switch in its setter.
        /// </summary>
        private void enableUserLevelAdmin(User.Role role)
        {
            switch (role)
            {
                case RoleBased.User.Role.Basic:
                    User = new basicUser();
                    return;
                case RoleBased.User.Role.SuperUser:
                    User = new SuperUser();
                    return;
                case RoleBased.User.Role.Admin:
                    User = new adminUser();
                    return;
                case RoleBased.User.Role.Dev:
                    User = new DevUser();
                    return;
                default:
                    return;
            }
        }

        private void btn_Calculator_ItemClick_xml(object sender, ItemClickEventArgs e)
        {
            string file = UiHelper.GetFile("XML files|*.XML", null, this);
            if (!string.IsNullOrEmpty(file))
            {
                // The project XML is read with a bottom-left origin before the calculator opens.
                new windows.Calculator(Sydevan.CAM.R41.R41File.Read(file, Sydevan.Common.OriginPosition.BOTTOM_LEFT)).ShowDialog();
            }
        }

        private void btn_Calculator_ItemClick_asf(object sender, ItemClickEventArgs e)
        {
            string file = UiHelper.GetFile("ASFJ (*.ASFJ)|*.ASFJ|XML (*.XML)|*.XML|All files (*.*)|*.*", null, null);
            if (!string.IsNullOrEmpty(file))
            {
                Sydevan.ASF.Project project = null;
                // A file whose extension ends in XML (any case) is converted from the optimizer
                // XML format; anything else is read as a JSON project. Both paths are mapped
                // before the filter tester opens.
                if (Path.GetExtension(file)?.ToUpperInvariant()?.EndsWith("XML") ?? false)
                {
                    project = Sydevan.Creator.GeneralFactory.XMLToASF(Sydevan.XML.SydevanOptimizerProject.FromXMLPath(file), true, true);
                }
                else
                {
                    project = Sydevan.ASF.Project.FromJsonFile(file, Sydevan.ASF.Common.ASFDataType.Project);
                }
                new windows.FilterTesterJs(Sydevan.ASF.Mapper.MapperASFToASFMANU.Map(project)).ShowDialog();
            }
        }

        private void btn_Calculator_ItemClick_DXF(object sender, ItemClickEventArgs e)
        {
            string file = UiHelper.GetFile("DXF files|*.dxf", null, this);
            if (!string.IsNullOrEmpty(file))
            {
                new windows.DxfCalculator(file).ShowDialog();
            }
        }

        /// <summary>
        /// A null folder choice is replaced by "ZZ:/" before the existence test, so a cancel leaves
        /// everything unchanged. A valid choice becomes the template folder. The user is then
        /// prompted about unsaved work and the templates are reloaded.
        /// </summary>
        internal void OpenNewTemplateFolder(object sender, ExecutedRoutedEventArgs e)
        {
            string folder = UiHelper.GetDirectory(this, CustomSettings.Settings.TemplateFolder);
            if (Directory.Exists(folder ?? "ZZ:/"))
            {
                CustomSettings.Settings.TemplateFolder = folder;
                Window_Closing(null, null);
                Btn_refresh_Click(null, null);
            }
        }

        private void MainWindow_OnKeyDown(object sender, KeyEventArgs e)
        {
            UiHelper.GetHelp_Down(e, this);
        }

        /// <summary>
        /// Returns the selected machine's or post's context on the CNC tab, throwing when none is
        /// selected. The saw tab always uses ASF_2D. Every other case, including a CNC nested index
        /// outside the two known values, falls back to R41.
        /// </summary>
        internal ExpressionEditorEnt.ExpressionContext GetExpressionContext()
        {
            if (tabCont.SelectedIndex == (int)MainTabs.CNC)
            {
                if (tabCont_CNC.SelectedIndex == (int)NestedTabs.Machine)
                {
                    return (WC_Machine.SelectedMachine ?? throw new InvalidOperationException("Selected machine template was not valid")).ExpressionContext;
                }
                if (tabCont_CNC.SelectedIndex == (int)NestedTabs.Post)
                {
                    return (WC_ProductionPost.SelectedProductionPost ?? throw new InvalidOperationException("Selected post template was not valid")).ExpressionContext;
                }
            }
            if (tabCont.SelectedIndex == (int)MainTabs.Saw)
            {
                return ExpressionEditorEnt.ExpressionContext.ASF_2D;
            }
            return ExpressionEditorEnt.ExpressionContext.R41;
        }
    }
}
