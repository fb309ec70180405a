/*
 * Lets the user pick an .alx license file and one of its product licenses for ASMS2, then
 * activates that choice. Choosing a file, either by browsing or through the constructor path,
 * parses the XML on a worker thread. It collects the ID of each ProductLicense under the
 * Application named ASMS2 and fills the ProductLicenses list back on the UI thread. The select
 * button saves the path and the chosen license as user settings, then calls
 * CreateProductLicenseActivation with the stored version date. It closes the window only when the
 * Default instance reports IsLoaded afterwards.
 */
using ASMS2.Common;

namespace ASMS2.Licensing;
using System;
using System.Threading.Tasks;
using Sydevan.License.Info.ALX;
using Sydevan.SydevanLibrary.SydevanInfo;
using DevExpress.Xpf.Core;
using System.Linq;
using System.IO;
using System.Windows;
using System.Xml.Linq;
using Microsoft.Win32;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Xml;

/// <summary>
/// Interaction logic for LicenseSelector.xaml
/// </summary>
public partial class LicenseSelector : DXWindow
{
    /// <summary>
    /// Passed to CreateProductLicenseActivation on every selection attempt.
    /// </summary>
    public DateTime versiondate;
    private static string asms2name = "ASMS2";

    /// <summary>
    /// When a path is given the file is loaded at once, and license is preselected if it appears
    /// among the loaded IDs. Without a path the window opens with an empty list.
    /// </summary>
    public LicenseSelector(DateTime versionDate, string path = null,string license=null)
    {
        InitializeComponent();
        versiondate = versionDate;
        browseButton.Click += BrowseButton_Click;
        btnSelectLicense.Click += BtnSelectLicense_Click;
        if (!string.IsNullOrWhiteSpace(path))
        {
            txtLicensePath.Text = path;
            ValidateFileAndLoadProductLicenses(license);
        }
    }

    private void BtnSelectLicense_Click(object sender, RoutedEventArgs e)
    {
        if (!string.IsNullOrWhiteSpace(txtLicensePath.Text) && ProductLicenses.SelectedItem != null)
        {
            ConfigManager.SaveUserSetting("SydevanLicensePath", txtLicensePath.Text);
            ConfigManager.SaveUserSetting("ProductLicense", ProductLicenses.SelectedItem.ToString());
            // The settings are saved before activation, so a license that then fails to load is
            // still stored.
            ProductLicenseActivation.CreateProductLicenseActivation(txtLicensePath.Text, asms2name,
                ProductLicenses.SelectedItem.ToString(), versiondate,true);
            if (ProductLicenseActivation.Default.IsLoaded)
            {
                this.Close();
                return;
            }

            DXMessageBox.Show("Please select a valid License file and Product License");
        }
        else
        {
            DXMessageBox.Show("Please select a valid License file and Product License");
        }
    }

    private void BrowseButton_Click(object sender, RoutedEventArgs e)
    {
        OpenFileDialog dlg = new OpenFileDialog();
        dlg.DefaultExt = ".alx";
        dlg.Filter = "ALX Files (.alx)|*.alx";
        Nullable<bool> result = dlg.ShowDialog();
        if (result == true)
        {
            string filename = dlg.FileName;
            txtLicensePath.Text = filename;
            if (!string.IsNullOrWhiteSpace(txtLicensePath.Text))
            {
                ValidateFileAndLoadProductLicenses();
            }
        }
    }

    /// <summary>
    /// Because this is async void, callers do not wait for it, and the list can still be empty when
    /// the constructor returns. The waiter stays visible until the load ends.
    /// </summary>
    async void ValidateFileAndLoadProductLicenses(string license=null)
    {
        waiter.DeferedVisibility = true;
        ProductLicenses.Items.Clear();
        List<string> vals = new List<string>();
        // The path is copied to a local because the WPF control must not be read from the worker
        // thread.
        var file = txtLicensePath.Text;

        await Task.Run(() =>
        {
            try
            {
                var doc = new XmlDocument();
                doc.Load(file);
                var licList =
                    ProductLicenseActivation.ToXDocument(doc).Descendants("Application").Where(px =>
                            px.Attribute("Name").Value == asms2name)
                        .SingleOrDefault();

                var licenses = licList?.Descendants("ProductLicense").ToList();
                // If no Application is named ASMS2, licenses is null and this loop throws. That
                // case ends in the catch, as do a missing attribute, more than one match for
                // SingleOrDefault, and unreadable XML.
                foreach (var elem in licenses)
                {
                    vals.Add(elem.Attribute("ID").Value);
                }
            }
            catch
            {
                // Clearing file empties the path box after the await, and the message box is shown
                // on the UI thread through the dispatcher.
                file = "";
                Application.Current.Dispatcher.Invoke((() =>
                {
                    DXMessageBox.Show("The given file is not a correct ALX File");
                }));
            }
        });
        // This runs after the await on the UI thread, so the controls can be updated here.
        txtLicensePath.Text = file;
        foreach (var v in vals)
        {
            ProductLicenses.Items.Add(v);
        }
        // A license that is not among the file's IDs is ignored, and nothing is selected.
        if (license!=null && ProductLicenses.Items.Contains(license))
            ProductLicenses.SelectedItem = license;
        waiter.DeferedVisibility = false;
    }
}
