/*
 * Opens a modal Liquid editor hosted in WebView2 and returns the edited text. The setup runs as a
 * chain of events. Loaded creates a browser environment with a profile folder under the user's
 * AppData. Initialization completion loads the local Liquid HTML page, and navigation completion
 * passes the input text to initEditorLiquid. The button reads the editor value, decodes it into
 * Result, sets Success and closes, so a caller can tell acceptance from a plain close.
 */
using Microsoft.Web.WebView2.Core;
using System;
using System.IO;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;

namespace UI.windows
{
    /// <summary>
    /// Lógica de interacción para MonacoEditor.xaml
    /// </summary>
    public partial class MonacoEditor : Window
    {
        public MonacoEditor(string inputData)
        {
            input = inputData;
            InitializeComponent();
        }

        private string input { get; set; }
        public string Result { get; set; }
        public bool Success { get; set; }

        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Subscribed before EnsureCoreWebView2Async so the completion event is not missed.
            webView21.CoreWebView2InitializationCompleted += CoreWebView2InitializationCompleted;
            var appData = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Contoso", "CAM");
            Directory.CreateDirectory(appData);

            var environment = await CoreWebView2Environment.CreateAsync(null, appData);
            await webView21.EnsureCoreWebView2Async(environment);
        }

        private void CoreWebView2InitializationCompleted(object sender, CoreWebView2InitializationCompletedEventArgs e)
        {
            webView21.CoreWebView2.NavigationCompleted += CoreWebView2_NavigationCompleted;
            webView21.Source = new Uri(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Monaco\index_Liquid.html"));
        }

        private async void CoreWebView2_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            // Serializing gives a quoted, escaped JavaScript string literal: input a"b becomes
            // "a\"b". A null input is sent as "".
            var escaped = JsonSerializer.Serialize(input ?? string.Empty);
            await webView21.CoreWebView2.ExecuteScriptAsync("initEditorLiquid(" + escaped + ")");
        }

        private async void Button_Click(object sender, RoutedEventArgs e)
        {
            Result = await webView21.ExecuteScriptAsync($"getValue()");
            // ExecuteScriptAsync returns JSON text. The outer quotes are cut off and escapes are
            // undone, so "x\ny" becomes x, a newline, then y.
            Result = Regex.Unescape(Result?.Substring(1, Result.Length - 2) ?? "");
            Success = true;

            this.Close();
        }
    }
}
