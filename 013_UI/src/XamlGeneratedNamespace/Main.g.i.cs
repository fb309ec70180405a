#pragma warning disable 1591

using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Sydevan.CAM.Common;
using Sydevan.CAM.Common.Entities;
using Sydevan.CAM.Common.Entities.Custom;
using Sydevan.CAM.Common.Entities.InputOpti;
using DevExpress.Xpf.Core;
using Serilog;

namespace XamlGeneratedNamespace {
    
    
    /// <summary>
    /// GeneratedInternalTypeHelper
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "9.0.1.0")]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public sealed class GeneratedInternalTypeHelper : global::System.Windows.Markup.InternalTypeHelper {
        
        /// <summary>
        /// CreateInstance
        /// </summary>
        protected override object CreateInstance(global::System.Type type, global::System.Globalization.CultureInfo culture) {
            return global::System.Activator.CreateInstance(type, ((global::System.Reflection.BindingFlags)((((global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public) 
                            | global::System.Reflection.BindingFlags.NonPublic) 
                            | global::System.Reflection.BindingFlags.CreateInstance))), null, null, culture);
        }
        
        /// <summary>
        /// GetPropertyValue
        /// </summary>
        protected override object GetPropertyValue(global::System.Reflection.PropertyInfo propertyInfo, object target, global::System.Globalization.CultureInfo culture) {
            return propertyInfo.GetValue(target, global::System.Reflection.BindingFlags.Default, null, null, culture);
        }
        
        /// <summary>
        /// SetPropertyValue
        /// </summary>
        protected override void SetPropertyValue(global::System.Reflection.PropertyInfo propertyInfo, object target, object value, global::System.Globalization.CultureInfo culture) {
            propertyInfo.SetValue(target, value, global::System.Reflection.BindingFlags.Default, null, null, culture);
        }
        
        /// <summary>
        /// CreateDelegate
        /// </summary>
        protected override global::System.Delegate CreateDelegate(global::System.Type delegateType, object target, string handler) {
            return ((global::System.Delegate)(target.GetType().InvokeMember("_CreateDelegate", ((global::System.Reflection.BindingFlags)((global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.NonPublic) 
                            | global::System.Reflection.BindingFlags.InvokeMethod)), null, target, new object[] {
                            delegateType,
                            handler}, null)));
        }
        
        /// <summary>
        /// AddEventHandler
        /// </summary>
        protected override void AddEventHandler(global::System.Reflection.EventInfo eventInfo, object target, global::System.Delegate handler) {
            eventInfo.AddEventHandler(target, handler);
        }
    }
}

namespace UI {
    
    
    /// <summary>
    /// App
    /// </summary>
    public class App : System.Windows.Application, System.Windows.Markup.IStyleConnector {
        internal const string darkModeTheme = "Office2019Black";
        private bool _contentLoaded;

        /// <summary>
        /// Everything that happens on startup
        /// </summary>
        protected override void OnStartup(System.Windows.StartupEventArgs e)
        {
            setupLogging();
            Stopwatch sw = Stopwatch.StartNew();
            base.OnStartup(e);
            Log.Verbose($"App boot: {sw.FormatElapsedTime(true)}");
            setupExceptionHandling();
            Log.Verbose($"Exception handling boot: {sw.FormatElapsedTime(true)}");
            LoadTheme();
            Log.Verbose($"Load theme boot: {sw.FormatElapsedTime(true)}");
            SetTheme();
            Log.Verbose($"Set theme boot: {sw.FormatElapsedTime(true)}");

            // Initialize LocalizationService
            var localization = System.Windows.Application.Current.Resources["localization"] as Localization;
            if (localization != null)
            {
                Services.LocalizationService.Initialize(localization);
                Log.Information("LocalizationService initialized successfully");
            }
            else
            {
                Log.Error("Failed to initialize LocalizationService - localization resource not found");
            }

            DXSplashScreen.Show<SplashScreen>(WindowStartupLocation.CenterScreen, null, SplashScreenClosingMode.Default);
            Log.Verbose($"Load controls boot: {sw.FormatElapsedTime(true)}");

            Task.Run(PreLoadExpressionContext);
            Log.Verbose($"Load expression context boot: {sw.FormatElapsedTime(true)}");
            Task.Run(() => ThemeManager.PreloadThemeResourceAsync(App.darkModeTheme, default, false));
        }

        /// <summary>
        /// Preload expressioncontexts for faster loading
        /// </summary>
        private static void PreLoadExpressionContext()
        {
            ResultOptimizerLayout.toCustomObject<ResultOptimizerLayout>(true);
            ResultOptimizerLayout.toCustomObject<ResultOptimizerPart>(true);
            ResultOptimizerLayout.toCustomObject<ResultOptimizerOperation>(true);
        }

        /// <summary>
        /// Sets the theme to a custom theme
        /// </summary>
        /// <param name="themeName"></param>
        internal static void SetTheme(string themeName = "CustomPaletteVS2019Light")
        {
            var availableThemes = Theme.Themes.Select(x => x.Name);
            if (availableThemes.Contains(themeName))
            {
                ApplicationThemeHelper.ApplicationThemeName = themeName;
            }
            else
                throw new NotSupportedException("Switching of themes is not supported");
        }

        /// <summary>
        /// Preloads the custom theme
        /// </summary>
        private static void LoadTheme()
        {

            var palette = new ThemePalette("CustomPalette");
            Color accentColor = (Color)ColorConverter.ConvertFromString("#FF61B4E5"); //Changes border color (e.g. window border)
            Color backgroundColor = (Color)ColorConverter.ConvertFromString("White");

            palette.SetColor("Focused", accentColor);
            palette.SetColor("Backstage.Focused", accentColor);
            palette.SetColor("Backstage.Window.Background", accentColor);
            palette.SetColor("Window.Background", backgroundColor);
            palette.SetColor("Control.Background", backgroundColor);

            var preloadTheme = Theme.CreateTheme(palette, Theme.VS2019Light);
            Theme.RegisterTheme(preloadTheme);
            ThemeManager.PreloadThemeResourceAsync(preloadTheme.Name, System.Threading.CancellationToken.None, true);

        }

        /// <summary>
        /// Hooks up event-handlers to the app to make sure 
        /// that unhandled exceptions gets correctly logged and handled if possible.
        /// </summary>
        private void setupExceptionHandling()
        {
            AppDomain.CurrentDomain.UnhandledException += (s, e) => LogUnhandledException((Exception)e.ExceptionObject, "AppDomain.CurrentDomain.UnhandledException");

            this.DispatcherUnhandledException += (s, e) =>
            {
                LogUnhandledException(e.Exception, "Application.Current.DispatcherUnhandledException");
                e.Handled = true;
            };

            TaskScheduler.UnobservedTaskException += (s, e) =>
            {
                LogUnhandledException(e.Exception, "TaskScheduler.UnobservedTaskException");
                e.SetObserved();
            };
        }    

        /// <summary>
        /// Setup Logging
        /// </summary>
        private static void setupLogging()
        {
            Log.Logger = LogSettings.GetLoggerConfiguration().CreateLogger();
            Log.Information("Started Logging");
            LogSettings.levelSwitch.MinimumLevel = CustomSettings.Settings.LogEventLevel;

            Serilog.Log.Information($"Setting log level to {LogSettings.levelSwitch.MinimumLevel}");
            Task.Run(() =>
            {
                var files = Directory.GetFiles(CustomSettings.Settings.LogPath ?? @"C:\SYDEVAN\LOG", @"CI-*.log");
                foreach (var file in files)
                {
                    FileInfo fi = new FileInfo(file);
                    if (fi.LastAccessTime < DateTime.Now.AddDays(-CustomSettings.Settings.deleteAfter))
                    {
                        try
                        {
                            fi.Delete();
                            Log.Information("Deleted old log file " + fi.FullName);
                        }
                        catch (Exception ex)
                        {
                            Log.Error(ex, "Error when deleting old log file " + file + " with error "
                                + (ex.InnerException ?? ex).Message);
                        }

                    }

                }
            });
        }

        private static void LogUnhandledException(Exception exception, string source)
        {
            string message = $"Unhandled exception in ({source}) with exception: ({(exception.InnerException ?? exception).Message})";
            try
            {
                AssemblyName assemblyName = Assembly.GetExecutingAssembly().GetName();
                message = $"Unhandled exception in {assemblyName.Name} v{assemblyName.Version} with exception: {exception.InnerException ?? exception}";
                Log.Error(message, exception);
                if (exception is ReflectionTypeLoadException)
                {
                    ReflectionTypeLoadException ex = exception as ReflectionTypeLoadException;
                    foreach (Exception exSub in ex.LoaderExceptions)
                    {
                        Log.Error(exSub, $"Unhandled exception in {assemblyName.Name} v{assemblyName.Version} with exception: {exSub.InnerException ?? exSub}");
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, $"Error when writing error with exception {ex?.InnerException?.Message ?? ex.Message}");
            }
            finally
            {
                Log.Information(message);
            }
            string username = Environment.UserName;
            if (!string.IsNullOrEmpty(username))
            {
                if (username.StartsWith("ard"))
                {
                    string promptMessage = UI.Properties.Resources.UI_Dialog_InputBox_DefaultInput;
                    string s = DevExpress.XtraEditors.XtraInputBox.Show(string.Format(UI.Properties.Resources.UI_Dialog_InputBox_CrashMessage, username), UI.Properties.Resources.UI_Dialog_InputBox_CrashFeedback, promptMessage);
                    if (!string.IsNullOrEmpty(s) && !promptMessage.Equals(s))
                    {
                        Log.Error("Input user: " + s);
                    }
                }
            }
        }
        /// <summary>
        /// Opens the help page of a tab when F1 is pressed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ShowHelp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F1)
            {
                DXTabItem item = sender as DXTabItem;
                if (item != null)
                {
                    if (!string.IsNullOrEmpty(item.Tag?.ToString()))
                    {
                        Sydevan.CAM.Licensing.Registry.ShowHelp(item.Tag?.ToString());
                        e.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// InitializeComponent
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "9.0.1.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            this.StartupUri = new System.Uri("MainWindow.xaml", System.UriKind.Relative);
            System.Uri resourceLocater = new System.Uri("/CAMCENTER;component/app.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\..\..\I\SYDEVAN.CAM.UI\App.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "9.0.1.0")]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IStyleConnector.Connect(int connectionId, object target) {
            if (connectionId == 1) {
                System.Windows.EventSetter eventSetter = new System.Windows.EventSetter();
                eventSetter.Event = System.Windows.UIElement.KeyDownEvent;
                
                #line 11 "..\..\..\..\..\I\SYDEVAN.CAM.UI\App.xaml"
                eventSetter.Handler = new System.Windows.Input.KeyEventHandler(this.ShowHelp);
                
                #line default
                #line hidden
                ((System.Windows.Style)(target)).Setters.Add(eventSetter);
            }
        }
        
        /// <summary>
        /// Application Entry Point.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "9.0.1.0")]
        [global::System.STAThreadAttribute()]
        public static void Main() {
            UI.App app = new UI.App();
            app.InitializeComponent();
            app.Run();
        }
    }
}

namespace UI {
    
    
    /// <summary>
    /// SplashScreen
    /// </summary>
    public class SplashScreen : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        
        #line 20 "..\..\..\dxsplashscreen\SplashScreen.xaml"
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal System.Windows.Controls.Grid LayoutRoot;
        
        #line default
        #line hidden
        
        #line 21 "..\..\..\dxsplashscreen\SplashScreen.xaml"
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal System.Windows.Controls.Grid Splash;
        
        #line default
        #line hidden
        
        #line 23 "..\..\..\dxsplashscreen\SplashScreen.xaml"
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal System.Windows.Controls.Grid Back;
        
        #line default
        #line hidden
        
        #line 42 "..\..\..\dxsplashscreen\SplashScreen.xaml"
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal System.Windows.Controls.Grid Content_Area;
        
        #line default
        #line hidden
        
        #line 50 "..\..\..\dxsplashscreen\SplashScreen.xaml"
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal System.Windows.Controls.TextBlock Info;
        
        #line default
        #line hidden
        
        #line 53 "..\..\..\dxsplashscreen\SplashScreen.xaml"
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal System.Windows.Controls.ProgressBar progressBar;
        
        #line default
        #line hidden
        
        #line 71 "..\..\..\dxsplashscreen\SplashScreen.xaml"
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal System.Windows.Controls.DockPanel Footer;
        
        #line default
        #line hidden
        
        #line 75 "..\..\..\dxsplashscreen\SplashScreen.xaml"
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal System.Windows.Controls.TextBlock Footer_Text;
        
        #line default
        #line hidden
        
        #line 82 "..\..\..\dxsplashscreen\SplashScreen.xaml"
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal System.Windows.Controls.Image Image;
        
        #line default
        #line hidden
        private bool _contentLoaded;

        /// <summary>
        /// SplashScreen
        /// </summary>
        public SplashScreen()
        {
            Log.Information("Booting up the splashscreen");
            this.InitializeComponent();
            if (DateTime.Now.Month == 12 && DateTime.Now.Day > 15 || DateTime.Now.Month == 1 && DateTime.Now.Day < 15)
                Image.Source = new BitmapImage(new Uri(@"/CAMCENTER;component/images/Christmas.png", UriKind.Relative));
            else if (DateTime.Now.Month == 10 && DateTime.Now.Day > 25 || DateTime.Now.Month == 11 && DateTime.Now.Day < 5)
                Image.Source = new BitmapImage(new Uri(@"/CAMCENTER;component/images/halloween.png", UriKind.Relative));
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "9.0.1.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/CAMCENTER;component/dxsplashscreen/splashscreen.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\dxsplashscreen\SplashScreen.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "9.0.1.0")]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            this.LayoutRoot = ((System.Windows.Controls.Grid)(target));
            return;
            case 2:
            this.Splash = ((System.Windows.Controls.Grid)(target));
            return;
            case 3:
            this.Back = ((System.Windows.Controls.Grid)(target));
            return;
            case 4:
            this.Content_Area = ((System.Windows.Controls.Grid)(target));
            return;
            case 5:
            this.Info = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 6:
            this.progressBar = ((System.Windows.Controls.ProgressBar)(target));
            return;
            case 7:
            this.Footer = ((System.Windows.Controls.DockPanel)(target));
            return;
            case 8:
            this.Footer_Text = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 9:
            this.Image = ((System.Windows.Controls.Image)(target));
            return;
            }
            this._contentLoaded = true;
        }
    }
}

namespace UI {
    
    
    /// <summary>
    /// getInfo
    /// </summary>
    public class getInfo {
        
        public Sydevan.CAM.Common.Entities.Header Header { get; set; }

        public static Sydevan.CAM.Common.Entities.Header Load(string path)
        {
            if (File.Exists(path))
            {
                return JsonSerializer.Deserialize<getInfo>(File.ReadAllText(path)).Header;
            }
            return null;
        }
    }
}
