/*
 * Runs CAM export and import requests on thread-pool tasks and reports the outcome in a message
 * box. Each public method wraps a single call on one lazily created SDK processor in Task.Run, so
 * it returns to the caller at once. Failures are logged with Serilog and turned into an error
 * popup instead of propagating. ShowPopup hands the dialog back to the dispatcher supplied in the
 * constructor, so background work never touches the UI directly.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using SDK = Sydevan.CAM.SDK;

namespace UI
{
    internal class TestRunner
    {
        /// <summary>
        /// The processor is built on first use and then shared by every request. The default Lazy
        /// mode is thread-safe, so tasks that start together still get a single instance.
        /// </summary>
        private readonly Lazy<SDK.CamProcessor> camProcessor = new(() => new());
        const string debugTitle = "Done";
        /// <summary>
        /// Popups must be raised through this dispatcher because every request body runs on a pool
        /// thread rather than the UI thread.
        /// </summary>
        private readonly System.Windows.Threading.Dispatcher _dispatcher;

        public TestRunner(System.Windows.Threading.Dispatcher dispatcher)
        {
            _dispatcher = dispatcher;
        }

        /// <summary>
        /// The task is not returned, so callers cannot await it or observe its exceptions. The
        /// popup is the only signal of completion.
        /// </summary>
        public void StartExport(SDK.Entities.Requests.ExportEdgebanderRequest test)
        {
            Task.Run(() =>
            {
                try
                {
                    camProcessor.Value.ExportProjectForEdgebander(test);
                    ShowPopup("Done with execution", debugTitle);
                }
                catch (Exception ex)
                {
                    Serilog.Log.Error(ex, "Error when testing export");
                    ShowPopup("Error: " + ex.Message, "ERROR", MessageBoxIcon.Error);
                }
            });
        }

        public void StartExport(SDK.Entities.Requests.ExportCncRequest test)
        {
            Task.Run(() =>
            {
                try
                {
                    camProcessor.Value.ExportProjectForCNC(test);

                    ShowPopup("Done with execution", debugTitle);
                }
                catch (Exception ex)
                {
                    Serilog.Log.Error(ex, "Error when testing export");
                    ShowPopup("Error: " + ex.Message, "ERROR", MessageBoxIcon.Error);
                }
            });
        }

        public void StartExport(SDK.Entities.Requests.ExportProductionStrategyRequest test)
        {
            Task.Run(() =>
            {
                try
                {
                    camProcessor.Value.ExportProjectByStrategy(test);

                    ShowPopup("Done with execution", debugTitle);
                }
                catch (Exception ex)
                {
                    Serilog.Log.Error(ex, "Error when testing export");
                    ShowPopup("Error: " + ex.Message, "ERROR", MessageBoxIcon.Error);
                }
            });
        }

        public void StartExport(SDK.Entities.Requests.ExportSawRequest test)
        {
            Task.Run(() =>
            {
                try
                {
                    camProcessor.Value.ExportProjectForSaw(test);
                    ShowPopup("Done with execution", debugTitle);
                }
                catch (Exception ex)
                {
                    Serilog.Log.Error(ex, "Error when testing export");
                    ShowPopup("Error: " + ex.Message, "ERROR", MessageBoxIcon.Error);
                }
            });
        }

        public void StartImport(SDK.Entities.Requests.ImportRequest test)
        {
            Task.Run(() =>
            {
                try
                {
                    // The request type picks which processor call runs. A null request matches
                    // neither branch, and test.GetType() then throws NullReferenceException, which
                    // the catch turns into an error popup.
                    if (test is SDK.Entities.Requests.ImportByFileRequest byFile)
                    {
                        camProcessor.Value.ImportExternalFile(byFile);
                    }
                    else if (test is SDK.Entities.Requests.ImportByProjectRequest byProject)
                    {
                        camProcessor.Value.ImportByProject(byProject);
                    }
                    else
                    {
                        throw new NotSupportedException($"Test of type {test.GetType()} is not supported");
                    }
                }
                catch (Exception ex)
                {
                    Serilog.Log.Error(ex, "Error when testing export");
                    ShowPopup("Error: " + ex.Message, "ERROR", MessageBoxIcon.Error);
                }
            });
        }

        /// <summary>
        /// The icon defaults to Information, so only the catch paths, which pass
        /// MessageBoxIcon.Error, show a different icon.
        /// </summary>
        void ShowPopup(string message, string title,
            System.Windows.Forms.MessageBoxIcon icon = MessageBoxIcon.Information)
        {
            // Invoke is synchronous, so the worker task waits here until the dialog has been shown
            // and closed.
            _dispatcher.Invoke(() =>
            {
                // The box closes itself after 3000 ms, with the countdown shown on its single OK
                // button, so an unattended run is not held open.
                var messageOpts = new XtraMessageBoxArgs
                {
                    AutoCloseOptions =
                    {
                        ShowTimerOnDefaultButton = true, Delay = 3000
                    },
                    Text = message,
                    Caption = title,
                    Buttons = new[]
                    {
                        DialogResult.OK
                    }
                };
                XtraMessageBox.Show(messageOpts);
            });
        }
    }
}
