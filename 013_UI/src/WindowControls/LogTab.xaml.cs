/*
 * Lists the CI-*.log files in the configured log folder in a grid and opens a chosen file through
 * explorer, either when the selection changes or when a row is double-clicked. loadLog runs on
 * Loaded and can be called again; while it rebinds the grid, the selection handler is detached so
 * clearing the selection opens nothing. A rich text box keeps itself scrolled to its end and can
 * be emptied with a button.
 */
using Sydevan.CAM.Common.Entities.Custom;
using DevExpress.Xpf.Grid;
using Serilog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using UI.Properties;

namespace UI.WindowControls
{
	public partial class LogTab : System.Windows.Controls.UserControl
	{
		public LogTab()
		{
			InitializeComponent();
			MyRichTextBox.ScrollToEnd();
		}

		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			loadLog();
		}

		internal void loadLog()
		{
			// When the path is empty or missing, or no file matches, nothing is rebound and the
			// grid keeps the list it last showed.
			if (!String.IsNullOrEmpty(CustomSettings.Settings.LogPath)
				&& Directory.Exists(CustomSettings.Settings.LogPath))
			{
				List<string> logfiles = Directory.GetFiles(CustomSettings.Settings.LogPath, "CI-*.log").ToList();

				if (logfiles.Count > 0)
				{
					// Invoke runs the grid changes on the control's dispatcher thread and blocks
					// until they finish.
					Dispatcher.Invoke(new Action(() =>
					{
						gridAllLogFiles.SelectedItemChanged -= GridAllLogFiles_SelectedItemChanged;

						gridAllLogFiles.ItemsSource = logfiles;

						GridColumn column = gridAllLogFiles.Columns.FirstOrDefault();
						if (column is not null)
						{
							column.Header = Properties.Resources.UI_LogTab_ColumnHeader_Path;
						}

						tableLogFiles.BestFitColumns();

						// Clear selection with the handler removed
						gridAllLogFiles.SelectedItem = null;

						// Re-subscribe after the clean reset to prevent false events from changing SelectedItem
						gridAllLogFiles.SelectedItemChanged += GridAllLogFiles_SelectedItemChanged;
					}));
				}
			}
		}

		private void GridAllLogFiles_SelectedItemChanged(object sender, SelectedItemChangedEventArgs e)
		{
			// Only an existing file path opens; a null selection, such as the one set after a
			// double-click, does nothing.
			if (gridAllLogFiles.SelectedItem is string logFilePath && File.Exists(logFilePath))
			{
				OpenWithDefaultProgram(logFilePath);
				e.Handled = true;
			}
		}
		/// <summary>
		/// The path is wrapped in double quotes so a path with spaces stays one argument to
		/// explorer, which opens the file with the program associated with its extension.
		/// </summary>
		public static void OpenWithDefaultProgram(string path)
		{
			using System.Diagnostics.Process fileopener = new System.Diagnostics.Process();
			fileopener.StartInfo.FileName = "explorer";
			fileopener.StartInfo.Arguments = "\"" + path + "\"";
			fileopener.Start();
		}

        private void tableLogFiles_RowDoubleClick(object sender, RowDoubleClickEventArgs e)
        {
            if (gridAllLogFiles.SelectedItem is string logFilePath && File.Exists(logFilePath))
            {
                OpenWithDefaultProgram(logFilePath);
                e.Handled = true;
                // Clearing the selection lets the same row open again later, and the null
                // selection does not reopen anything because null is not a string.
                gridAllLogFiles.SelectedItem = null;
            }
        }

        private void MyRichTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            MyRichTextBox.ScrollToEnd();
        }

        private void SimpleButton_Click(object sender, RoutedEventArgs e)
        {
            MyRichTextBox.Document.Blocks.Clear();
        }
    }
}
