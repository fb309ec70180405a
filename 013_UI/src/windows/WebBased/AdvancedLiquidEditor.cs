/*
 * Edits a Liquid script with a live preview, evaluated either against one ILiquidSolvable or
 * against a collection of them. Each constructor stores its data source and builds a
 * ContextLiquid. Only the UI part (filter names, data, script and name) is serialized to the
 * page's initEditors once navigation completes. When the page posts the message "evaluate", the
 * current script is solved with the shared parser and the output, or the error text, goes to
 * updatePreview. Accepting stores the script text in ResultString, sets Success and closes; F1
 * opens help.
 */
using Sydevan.CAM.Common.Interfaces;
using Sydevan.CAM.CommonExport.LiquidEngine;
using Sydevan.CAM.Licensing;
using DevExpress.Xpf.Core;
using Fluid;
using Microsoft.Web.WebView2.Core;
using Serilog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using UI.Expressions;
using UI.Services;
using Application = System.Windows.Application;

namespace UI.windows.WebBased
{
    /// <summary>
    /// Lógica de interacción para AdvancedLiquidEditor.xaml
    /// </summary>
    public partial class AdvancedLiquidEditor : ThemedWindow, IDisposable
    {
        /// <summary>
        /// Help topic key passed to Registry.ShowHelp when F1 is pressed.
        /// </summary>
        const string liquidHelp = "CC-Liquid";
        /// <summary>
        /// A single parser instance is shared by every editor window.
        /// </summary>
        private readonly static ILiquidParser parser = new FluidLiquidParser();

        private ContextLiquid context;
        /// <summary>
        /// Only one of these two sources is set, depending on the constructor. GenerateResult
        /// chooses Solve when the single source is non-null and SolveCollection otherwise.
        /// </summary>
        private ILiquidSolvable solverContext;
        private IEnumerable<ILiquidSolvable> solverContextCollection;

        internal bool Success { get; set; }
        internal string ResultString { get; set; }

        public AdvancedLiquidEditor(ILiquidSolvable drop, string currentExpression)
        {
            solverContext = drop;
            context = GetCommon(drop, currentExpression, "input");

            InitializeComponent();
        }

        public AdvancedLiquidEditor(IEnumerable<ILiquidSolvable> drop, string currentExpression)
        {
            solverContextCollection = drop;
            context = GetCommon(drop, currentExpression, "collection");

            InitializeComponent();
        }

        /// <summary>
        /// The filter list is the CustomMethods keys followed by three fixed names. With keys "a"
        /// and "b" it becomes a, b, format_date, format_number, format_string. A null expression is
        /// replaced by "{{}}". The name ("input" or "collection") is sent to the page with the rest
        /// of UI.
        /// </summary>
        private ContextLiquid GetCommon(object drop, string currentExpression, string name)
        {
            var ctx = new ContextLiquid
            {
                Input = "xml",
                UI = new InfoUI
                {
                    Filters = new List<string>(FluidLiquidParser.CustomMethods?.Select(x => x.Key))
                    {
                        "format_date", "format_number", "format_string"
                    }.ToArray(),
                    Data = drop,
                    Script = currentExpression ?? "{{}}",
                    Name = name,
                },
            };

            return ctx;
        }

        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Failures while creating the environment are shown to the user and not rethrown,
            // since this async void handler has no caller to receive them.
            try
            {
                webView21.CoreWebView2InitializationCompleted += CoreWebView2InitializationCompleted;
                var appData = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Contoso", "CAM_LIQUID");
                System.IO.Directory.CreateDirectory(appData);

                var environment = await CoreWebView2Environment.CreateAsync(null, appData);
                await webView21.EnsureCoreWebView2Async(environment);
            }
            catch (Exception ex)
            {
                LocalizationService.ShowError(ex.Message);
            }
        }

        private void CoreWebView2InitializationCompleted(object sender, CoreWebView2InitializationCompletedEventArgs e)
        {
            webView21.CoreWebView2.NavigationCompleted += CoreWebView2_NavigationCompleted;

            // Only the exact string "evaluate" triggers evaluation; any other message is ignored.
            webView21.WebMessageReceived += (a, b) =>
            {
                var message = b.TryGetWebMessageAsString();
                if ("evaluate".Equals(message))
                {
                    GenerateResult();
                }
            };

            webView21.Source = new Uri(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Monaco/index_Liquid_Advanced.HTML"));
        }


        private void CoreWebView2_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            Init();
        }
            
        /// <summary>
        /// Reads the current script from the page, solves it, and pushes the output into the
        /// preview pane.
        /// </summary>
        private async void GenerateResult()
        {
            string result;
            var scriptCode = await GetScriptValueAsync();

            try
            {
                if (solverContext != null)
                    result = parser.Solve(scriptCode, solverContext);
                else
                    result = parser.SolveCollection(scriptCode, solverContextCollection);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error when evaluating liquid script");
                // The exception text becomes the preview content, so evaluation errors show where
                // the output would appear.
                result = ex.Message;
            }

            // The result is serialized so that quotes and newlines reach the script as a valid
            // string literal.
            await webView21.ExecuteScriptAsync("updatePreview(" + JsonSerializer.Serialize(result ?? string.Empty) + ")");
        }

        private async Task<string> GetScriptValueAsync()
        {
            var scriptCode = await webView21.ExecuteScriptAsync($"getValue()");
            // The JSON-quoted return value is stripped of its outer quotes and unescaped, the same
            // decoding MonacoEditor uses.
            return Regex.Unescape(scriptCode?.Substring(1, scriptCode.Length - 2) ?? "");
        }

        private async void Init()
        {
            if (context != null)
            {
                // Only context.UI is serialized, so the Input value set in GetCommon is not sent
                // to the page.
                var jsonContext = JsonSerializer.Serialize(context.UI);
                await webView21.ExecuteScriptAsync("initEditors(" + jsonContext + ")");
            }
        }

        public void Dispose() => webView21.Dispose();

        private async void Button_Click(object sender, RoutedEventArgs e)
        {
            Success = true;
            // ResultString holds the script text itself, not its evaluated output.
            ResultString = await GetScriptValueAsync();

            Close();
        }

        private void ThemedWindow_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F1) Registry.ShowHelp(liquidHelp);
        }
    }
}
