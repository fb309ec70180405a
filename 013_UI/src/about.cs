using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.LayoutControl;
using Sydevan.CAM.Licensing;

namespace UI
{
    /// <summary>
    ///     Interaction logic for about.xaml
    /// </summary>
    public partial class about : ThemedWindow
    {
        /// <summary>
        ///     The Common Licensing Library
        /// </summary>
        public Sydevan.SydevanLibrary.SydevanInfo.SydevanInfo SydevanInfo { get; private set; }
        /// <summary>
        ///     Initializes a new instance of the <see cref="about" /> class.
        /// </summary>
			public about(ALX_content appInfo)
			{
            // The data context is set before InitializeComponent so bindings declared in the
            // window resolve against the license info on first load.
            SydevanInfo = appInfo.SydevanInfo;
            DataContext = SydevanInfo;
            InitializeComponent();
            
            // The property grid shows the whole application info object, not only the license part
            // bound above.
            PGC_LicenseOverview.SelectedObject = appInfo;

            Version.Content = Assembly.GetEntryAssembly().GetName().Version.ToString();
            BuildDateValue.Content = Registry.GetBuildDate();
        }

        #region Private

        /// <summary>
        ///     Opens the license file in Notepad if it exists
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            string path = SydevanInfo.ProductLicenseActivation.SydevanLicensePath;

            // A missing license file does nothing here; no message is shown.
            if (File.Exists(path))
            {
                Process.Start("notepad.exe", path);
            }
        }
        /// <summary>
        ///     The KeyDown event of this class. Shows the help topic if help-button is pressed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ThemedWindow_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Only F1 is handled; other keys pass through unchanged.
            if (e.Key == System.Windows.Input.Key.F1)
            {
                Registry.ShowHelp("CC-about_section");
            }
        }

        #endregion
    }
}
