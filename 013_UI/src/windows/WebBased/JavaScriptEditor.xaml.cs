/*
 * Hosts a Monaco-based JavaScript editor page in a WebView2 control and passes script text to and
 * from it. On load it creates a WebView2 environment with a fixed user-data folder under AppData.
 * Once the core is ready, the control navigates to a local HTML page, and each completed
 * navigation sends the DataContext to initEditor. Accept reads the editor text into Result and
 * raises Accepted, while Cancel only raises Canceled.
 */
using System;

using System.IO;
using System.Windows;
using System.Windows.Controls;

using UI.Expressions;

namespace UI.windows.WebBased;



public partial class JavaScriptEditor : System.Windows.Controls.UserControl, IDisposable
{
    public string Result { get; set; }
    public event System.EventHandler Accepted;
    public event System.EventHandler Canceled;

    /// <summary>
    /// These expose the built-in buttons and their grid to the code that hosts this control.
    /// </summary>
    public Button AcceptButton => BTN_Accept;
    public Button CancelButton => BTN_Cancel;
    public Grid ButtonGrid => G_buttons;

    public JavaScriptEditor()
    {
        InitializeComponent();
    }

    private async void Window_Loaded(object sender, RoutedEventArgs e)
    {
        // This is subscribed before EnsureCoreWebView2Async so the completion event cannot be
        // missed.
        webView21.CoreWebView2InitializationCompleted += CoreWebView2InitializationCompleted;

        // Defining expliicit directory for user-data
        string userDataFolder = System.IO.Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            "SYDEVAN",
            "CAM");

        // CreateDirectory does nothing when the folder already exists, so repeated loads are
        // harmless.
        Directory.CreateDirectory(userDataFolder);

        // Create the WebView2 environment with the custom user-data folder
        var environment = await Microsoft.Web.WebView2.Core.CoreWebView2Environment.CreateAsync(
            userDataFolder: userDataFolder,
            options: new Microsoft.Web.WebView2.Core.CoreWebView2EnvironmentOptions());

        // Ensure WebView2 is initialized with the specified environment
        await webView21.EnsureCoreWebView2Async(environment);
    }

    private void CoreWebView2InitializationCompleted(object? sender, Microsoft.Web.WebView2.Core.CoreWebView2InitializationCompletedEventArgs e)
    {
        // This is hooked here because CoreWebView2 only exists after initialisation has completed.
        webView21.CoreWebView2.NavigationCompleted += CoreWebView2_NavigationCompleted;

        // The path is resolved against the application's base directory, so the Monaco folder must
        // sit beside the executable.
        var path = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Monaco\index_JS_full.html");
        webView21.Source = new Uri(path);

    }

    private void CoreWebView2_NavigationCompleted(object? sender, Microsoft.Web.WebView2.Core.CoreWebView2NavigationCompletedEventArgs e)
    {
        Init();
    }

    private async void Init()
    {
        // Without a Context as DataContext, the editor page is left uninitialised.
        var context = this.DataContext as Context;

        if (context is not null)
        {
            // The serialised JSON is passed straight in as initEditor's argument object.
            string jsonString = System.Text.Json.JsonSerializer.Serialize(context);
            _ = await webView21.CoreWebView2.ExecuteScriptAsync($"initEditor({jsonString})");
        }
    }

    private void Button_Click_Cancel(object sender, RoutedEventArgs e)
    {
        Canceled(this, EventArgs.Empty);
    }

    private async void Button_Click_Accept(object sender, RoutedEventArgs e)
    {
        // ExecuteScriptAsync returns the script's result JSON-encoded, so a string comes back in
        // quotes with its escapes.
        var text = await webView21.ExecuteScriptAsync($"getValue()");

        // This strips the outer quotes and unescapes the rest, so a quoted a\nb becomes a, a
        // newline and b. A null result gives an empty string.
        Result = System.Text.RegularExpressions.Regex.Unescape(text?.Substring(1, text.Length - 2) ?? string.Empty);

        this.Accepted(this, EventArgs.Empty);
    }

    public void Dispose()
    {
        webView21.Dispose();
    }
}
