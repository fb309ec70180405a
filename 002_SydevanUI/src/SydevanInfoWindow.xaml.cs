/*
 * Shows the application, environment and license details held in a SydevanInfo object, which is
 * also the window's data context. Once the XAML is loaded, each group header and field label is
 * replaced with its localized string. The details button opens the license file in Notepad when
 * the file exists.
 */
using Sydevan.SydevanLibrary.SydevanInfo;
using Sydevan.Asms2.Localization;
using DevExpress.Xpf.Core;
using System.Windows;
using System.Windows.Controls;

namespace Sydevan.UI;
public partial class SydevanInfoWindow : DXWindow
{
    /// <summary>
    /// Set once in the constructor; it is the binding source and also supplies the path for the
    /// details button.
    /// </summary>
    public SydevanInfo SydevanInfo { get; private set; }

    public SydevanInfoWindow(SydevanInfo appInfo)
    {
        SydevanInfo = appInfo;
        // The data context is set before InitializeComponent, so XAML bindings resolve against the
        // info object as soon as they are created.
        DataContext = SydevanInfo;
        InitializeComponent();
        // Translations run after InitializeComponent because the named elements exist only once
        // the XAML has been loaded.
        PerformTranslations();
    }

    /// <summary>
    /// Each element gets its text from a fixed localization key; the process and Windows version
    /// 64-bit fields share the "64bit" key.
    /// </summary>
    private void PerformTranslations()
    {
        DetailsButton.Content = Languages.GetLocalizedString("details...");

        GroupApplication.Header = Languages.GetLocalizedString("application");
        ApplicationName.Label = Languages.GetLocalizedString("name");
        ApplicationPath.Label = Languages.GetLocalizedString("path");
        ApplicationVersion.Label = Languages.GetLocalizedString("version");

        GroupEnvironment.Header = Languages.GetLocalizedString("environment");
        EnvironmentAdministrator.Label = Languages.GetLocalizedString("administrator");
        EnvironmentCertifiedCurrentTime.Label = Languages.GetLocalizedString("certifiedCurrentTime");
        EnvironmentComputer.Label = Languages.GetLocalizedString("computer");
        EnvironmentDomain.Label = Languages.GetLocalizedString("domain");
        EnvironmentNetVersion.Label = Languages.GetLocalizedString("netVersion");
        EnvironmentProcess.Label = Languages.GetLocalizedString("process");
        EnvironmentProcess64Bit.Label = Languages.GetLocalizedString("64bit");
        EnvironmentTerminalServicesSession.Label = Languages.GetLocalizedString("terminalServicesSession");
        EnvironmentUser.Label = Languages.GetLocalizedString("user");
        EnvironmentWindowsVersion.Label = Languages.GetLocalizedString("windowsVersion");
        EnvironmentWindowsVersion64Bit.Label = Languages.GetLocalizedString("64bit");

        GroupLicense.Header = Languages.GetLocalizedString("license");
        LicenseActive.Label = Languages.GetLocalizedString("active");
        LicenseActiveKey.Label = Languages.GetLocalizedString("activeKey");
        LicenseActiveProductCode.Label = Languages.GetLocalizedString("activeProductCode");
        LicenseApplicationLicense.Label = Languages.GetLocalizedString("applicationLicense");
        LicenseDate.Label = Languages.GetLocalizedString("licenseDate");
        LicenseKeys.Label = Languages.GetLocalizedString("keys");
        LicensePath.Label = Languages.GetLocalizedString("sydevanLicensePath");
        LicenseSupportDate.Label = Languages.GetLocalizedString("supportDate");
        LicenseTrialDate.Label = Languages.GetLocalizedString("trialDate");      
    }

    private void Button_Click(object sender, RoutedEventArgs e)
    {
        // The path comes from the product license activation data of the shown info.
        var path = SydevanInfo.ProductLicenseActivation.SydevanLicensePath;

        // A missing file does nothing, so Notepad is started only with a path that exists at the
        // time of the check.
        if (System.IO.File.Exists(path))
        {
            System.Diagnostics.Process.Start("notepad.exe", path);
        }
    }
}
