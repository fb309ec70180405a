// Stand-in for the licence runtime's SydevanInfo (licence information of an activation), which cannot be had here.
// Its page tells that no licence is loaded, as the refusing ProductLicenseActivation stand-in never loads one.
using System;
using System.Net;
using Sydevan.License.Info.ALX;

namespace Sydevan.SydevanLibrary.SydevanInfo;

public class SydevanInfo : IDisposable
{
    public SydevanInfo(ProductLicenseActivation productLicenseActivation)
    {
        ProductLicenseActivation = productLicenseActivation;
    }

    public ProductLicenseActivation ProductLicenseActivation { get; }

    public string GetHtmlPage(ApplicationData application)
    {
        return "<html><head></head><body><h1>" + WebUtility.HtmlEncode(application.ApplicationId + " " + application.Name)
            + "</h1><p>Version " + WebUtility.HtmlEncode(application.Version) + "</p><p>"
            + WebUtility.HtmlEncode(application.Path) + "</p><p>"
            + (ProductLicenseActivation.IsLoaded ? "" : "No license is loaded. ")
            + WebUtility.HtmlEncode(ProductLicenseActivation.SydevanLicensePath) + "</p></body></html>";
    }

    public void Dispose()
    {
    }
}
