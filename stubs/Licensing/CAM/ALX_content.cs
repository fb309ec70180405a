// Stand-in for the licence runtime's ALX_content (Sydevan.CAM.Licensing): what a loaded ALX file grants.
// Nothing is ever loaded here, so it grants nothing: no module, no extension, and its activation never loads.
using System.Collections.Generic;
using Sydevan.CAM.Common.Attributes;
using Sydevan.License.Info.ALX;
using Sydevan.SydevanLibrary.SydevanInfo;

namespace Sydevan.CAM.Licensing
{
    public partial class ALX_content
    {
        /// <summary>
        /// Description per module name; empty, since no ALX is read.
        /// </summary>
        public static Dictionary<string, string> InfoModule { get; } = new Dictionary<string, string>();

        public SydevanInfo SydevanInfo { get; }

        public Dictionary<licType, List<ModuleInfo>> ModuleInfo { get; } = new Dictionary<licType, List<ModuleInfo>>();

        private readonly RegistryRequest request;

        public ALX_content(RegistryRequest request = null)
        {
            this.request = request;
            SydevanInfo = new SydevanInfo(ProductLicenseActivation.CreateProductLicenseActivation(request?.PathToAlx, request?.ApplicationName,
                request?.ProductLicenseId, request?.SoftwareVersionDate ?? default, false));
        }

        public List<string> GetSupported(licType type)
        {
            return new List<string>();
        }

        public string GetHtml()
        {
            return SydevanInfo.GetHtmlPage(new ApplicationData { ApplicationId = request?.ProductLicenseId, Name = request?.ApplicationName });
        }
    }
}
