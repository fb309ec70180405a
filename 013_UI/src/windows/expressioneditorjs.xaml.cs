/*
 * Window hosting an expression control whose own button bar is hidden. The window's buttons
 * forward their clicks to the control, and its Accepted or Canceled event stores the result or not
 * and then closes the window.
 */
using DevExpress.Xpf.Core;
using Serilog;
using System;
using System.Windows;
using UI.Expressions;

namespace UI.windows
{
    /// <summary>
    /// Interaction logic for ExpressionEditorJs.xaml
    /// </summary>
    public partial class ExpressionEditorJs : ThemedWindow
    {
        public string Result { get; private set; }
        /// <summary>
        /// Success stays false unless Accepted fires, and Result is only set then.
        /// </summary>
        internal bool Success { get; private set; } = false;
        public ExpressionEditorJs(Context context)
        {
            InitializeComponent();
            ee.Accepted += Ee_Accepted;
            ee.Canceled += Ee_Canceled;
            ee.ButtonGrid.Visibility = Visibility.Collapsed;

            ee.DataContext = context;
        }

        private void Ee_Canceled(object sender, EventArgs e)
        {
            Log.Debug("Closing expression because canceled");
            Close();
        }

        private void Ee_Accepted(object sender, EventArgs e)
        {
            Result = ee.Result;
            Success = true;
            Log.Debug("Closing expression because accepted");
            Close();
        }

        private void Cancel_click(object sender, RoutedEventArgs e)
        {
            // Raising the click on the control's own button lets the control's cancel handling run
            // instead of closing the window directly.
            ee.CancelButton.RaiseEvent(e);
        }

        private void Accept_click(object sender, RoutedEventArgs e)
        {
            ee.AcceptButton.RaiseEvent(e);
        }
    }
}
