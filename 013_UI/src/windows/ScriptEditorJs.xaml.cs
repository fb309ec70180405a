using DevExpress.Xpf.Core;
using Serilog;
using System;
using UI.Expressions;

namespace UI.windows
{
    /// <summary>
    /// Window around the JavaScript editor (WebBased.JavaScriptEditor) for the scripts of a setting; its own
    /// accept and cancel buttons close the window.
    /// </summary>
    public partial class ScriptEditorJs : ThemedWindow
    {
        public string Result { get; private set; }
        internal bool Success { get; private set; } = false;

        public ScriptEditorJs(Context context)
        {
            InitializeComponent();
            se.Accepted += Se_Accepted;
            se.Canceled += Se_Canceled;
            se.DataContext = context;
            Closed += (s, e) => se.Dispose();
        }

        private void Se_Canceled(object sender, EventArgs e)
        {
            Log.Debug("Closing script editor because canceled");
            Close();
        }

        private void Se_Accepted(object sender, EventArgs e)
        {
            // Success is set only here, so it stays false after a cancel or a plain window close.
            Result = se.Result;
            Success = true;
            Log.Debug("Closing script editor because accepted");
            Close();
        }
    }
}
