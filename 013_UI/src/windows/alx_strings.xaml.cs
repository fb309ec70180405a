/*
 * Dialog that asks for a license file path and a product license ID. The caller passes an initial
 * path and ID, shows the window, and then reads succes, pathToALX and customerID. Opening the ID
 * drop-down checks the path text and loads the IDs found in that file. Accept demands an existing
 * file and a chosen ID; Cancel leaves succes false.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.IO;

using UI.Services;

namespace UI.windows
{
    /// <summary>
    /// Interaction logic for Alx_Strings.xaml
    /// </summary>
    public partial class Alx_Strings : Window
    {
        /// <summary>
        /// Stays false unless accept passes both checks, so closing the window any other way
        /// reports no result.
        /// </summary>
        public bool succes { get; private set; } = false;
        public string pathToALX { get; private set; } = null;
        public string customerID { get; private set; } = null;

        public Alx_Strings(string alxPath, string ID)
        {
            InitializeComponent();

            // Null or empty arguments leave the matching properties null.
            if (!String.IsNullOrEmpty(alxPath))
            {
                pathToALX = alxPath;
                pathALX.Text = alxPath;
            }

            if (!String.IsNullOrEmpty(ID))
            {
                customerID = ID;
            }
        }

        private void accept_Click(object sender, RoutedEventArgs e)
        {
            // Each failed check shows a localized error and returns, keeping the dialog open.
            if (!File.Exists(pathToALX))
            {
                LocalizationService.ShowError("Error_AlxPathNotExist", "Dialog_Title_Error");

                return;
            }

            if (this.IDString.SelectedIndex == -1)
            {
                LocalizationService.ShowError("Error_ProductLicenseIdRequired", "Dialog_Title_Error");

                return;
            }

            pathToALX = pathALX.Text;
            // The ID is the string form of the drop-down's selected item.
            customerID = IDString.SelectedItem.ToString();
            succes = true;

            this.Close();
        }
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            succes = false;
            this.Close();
        }

        private void openFile_Click(object sender, RoutedEventArgs e)
        {
            // The using block disposes the WinForms dialog after it closes; the path is taken only
            // when the user confirms.
            using (OpenFileDialog openFileDialog = new OpenFileDialog())
            {
                openFileDialog.InitialDirectory = "c:\\";
                openFileDialog.Filter = "License files (*.ALX)|*.ALX";
                openFileDialog.FilterIndex = 2;
                openFileDialog.RestoreDirectory = true;

                if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    pathToALX = openFileDialog.FileName;
                    pathALX.Text = openFileDialog.FileName;
                }
            }
        }

        /// <summary>
        /// Runs each time the drop-down opens, so the ID list is reloaded from the file every time.
        /// Any invalid path clears the list and shows an error. The extension is compared
        /// case-insensitively, so ".alx" also passes.
        /// </summary>
        private void textChanged()
        {
            if (!string.IsNullOrEmpty(pathALX.Text) && File.Exists(pathALX.Text) &&  Path.GetExtension(pathALX.Text).Equals(".ALX",StringComparison.InvariantCultureIgnoreCase))
            {
                addProductIds(pathALX.Text);
            }
            else
            {
                IDString.ItemsSource = null;
                LocalizationService.ShowError("Error_InvalidAlxFile", "Dialog_Title_Error");
            }
        }

        private void addProductIds(string path)
        {
            // Dispatcher.Invoke runs the assignment on the UI thread; called from the drop-down
            // handler, it runs synchronously there.
            System.Windows.Application.Current.Dispatcher.Invoke(() => {
                IDString.ItemsSource = Sydevan.CAM.Licensing.ALX_content.GetProductIds(path);
            });
        }

        private void IDString_DropDownOpened(object sender, EventArgs e)
        {
            textChanged();
        }
    }
}
