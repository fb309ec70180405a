/*
 * Dialog that lets the user pick a folder, a file search pattern and whether to include
 * subfolders. The caller reads success, folderPath, pattern and CheckSubDir after it closes.
 */
using System.IO;
using System.Windows;

namespace UI.windows
{
    /// <summary>
    /// Interaction logic for compontSelection.xaml
    /// </summary>
    public partial class compontSelection : Window
    {
        public string folderPath { get; set; }

        public string pattern { get; set; }

        public bool CheckSubDir { get; set; }

        public bool success { get; set; }

        public compontSelection(string ext)
        {
            InitializeComponent();
            // The ext argument fills the pattern box, and null becomes empty.
            search.Text = ext ?? "";
        }

        private void SimpleButton_Click(object sender, RoutedEventArgs e)
        {
            // Only an existing directory closes the dialog with success. Otherwise the folder box
            // is cleared and the dialog stays open.
            if (Directory.Exists(folder.Text))
            {
                success = true;
                folderPath = folder.Text;
                pattern = search.Text;
                this.Close();
            }
            else
            {
                folder.Text = "";
            }
        }

        private void SimpleButton_Click_1(object sender, RoutedEventArgs e)
        {
            success = false;
            this.Close();
        }

        private void SimpleButton_Click_2(object sender, RoutedEventArgs e)
        {
            // The browse dialog starts at the comFolder setting. A null or empty result leaves the
            // current folder text unchanged.
            string? result = UiHelper.GetDirectory(this, Sydevan.CAM.Common.Entities.Custom.CustomSettings.Settings.comFolder);
            if (!string.IsNullOrEmpty(result))
            {
                folderPath = result;
                folder.Text = folderPath;
            }
        }

        /// <summary>
        /// CheckSubDir changes only here, so it stays at its default of false until the box is
        /// clicked.
        /// </summary>
        private void checkSubDir_Click(object sender, RoutedEventArgs e) => CheckSubDir = (bool)this.checkSubDir.IsChecked;
    }
}
