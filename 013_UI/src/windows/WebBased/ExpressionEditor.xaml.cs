/*
 * A reusable control hosting a JavaScript Monaco editor in WebView2, which raises events instead
 * of closing anything itself. Loading creates the browser environment and loads the local JS page.
 * After navigation, a DataContext of type Context is serialized into initEditor; any other
 * DataContext leaves the editor uninitialized, so it must be set before the page finishes loading.
 * Accept decodes the editor value into Result and raises Accepted, and Cancel raises Canceled. The
 * host handles both events and can restyle the exposed buttons and button grid.
 */
using Microsoft.Web.WebView2.Core;
using Serilog;
using System;
using System.IO;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using UI.Expressions;

namespace UI.windows.WebBased
{
    /// <summary>
    /// Lógica de interacción para ExpressionEditor.xaml
    /// </summary>
    public partial class ExpressionEditor : UserControl, IDisposable
    {
        public string Result { get; set; }

        public event EventHandler Accepted;
        public event EventHandler Canceled;
        /// <summary>
        /// Exposed so a host can change or hide the built-in buttons and their container.
        /// </summary>
        public Button AcceptButton => BTN_Accept;
        public Button CancelButton => BTN_Cancel;
        public Grid ButtonGrid => G_buttons;

        public ExpressionEditor()
        {
            InitializeComponent();
        }

        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            webView21.CoreWebView2InitializationCompleted += CoreWebView2InitializationCompleted;
            var appData = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Contoso", "CAM");
            Directory.CreateDirectory(appData);

            var environment = await CoreWebView2Environment.CreateAsync(null, appData);
            await webView21.EnsureCoreWebView2Async(environment);
        }

        private void CoreWebView2InitializationCompleted(object sender, CoreWebView2InitializationCompletedEventArgs e)
        {
            webView21.CoreWebView2.NavigationCompleted += CoreWebView2_NavigationCompleted;
            webView21.Source = new Uri(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Monaco\index_JS.html"));
        }
        private void CoreWebView2_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            Init();
        }

        private async void Init()
        {
            // DataContext is read at navigation time, not when the control is created.
            var context = this.DataContext as Context;
            if (context != null)
            {
                var jsonObject = JsonSerializer.Serialize(context);
                await webView21.CoreWebView2.ExecuteScriptAsync("initEditor(" + jsonObject + ")");
            }
        }

        /// <summary>
        /// Only raises the event; closing or hiding the control is up to the host.
        /// </summary>
        private void Button_Click_Cancel(object sender, RoutedEventArgs e)
            => Canceled.Invoke(this, EventArgs.Empty);

        private async void Button_Click_Accept(object sender, RoutedEventArgs e)
        {
            var jsValue = await webView21.ExecuteScriptAsync($"getValue()");
            // Strips the JSON quotes from the script result and unescapes it before Accepted
            // fires, so handlers can read Result.
            Result = Regex.Unescape(jsValue?.Substring(1, jsValue.Length - 2) ?? "");
            Accepted.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Releases the WebView2 control; the host calls this when it discards the editor.
        /// </summary>
        public void Dispose() => webView21.Dispose();
    }
}
