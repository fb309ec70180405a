// Stand-in for the licence runtime's ALX_content (Sydevan.CAM.Licensing): what a loaded ALX file grants.
// Nothing is ever loaded here, so it grants nothing: no module, no extension, and its activation never loads;
// its licence information (SydevanInfo) stays null while no licence is loaded, and its page says none is.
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

        /// <summary>
        /// The licence information of the loaded licence; null while none is loaded (here: always).
        /// </summary>
        public SydevanInfo SydevanInfo => info.ProductLicenseActivation.IsLoaded ? info : null;

        private readonly SydevanInfo info;

        public Dictionary<licType, List<ModuleInfo>> ModuleInfo { get; } = new Dictionary<licType, List<ModuleInfo>>();

        private readonly RegistryRequest request;

        public ALX_content(RegistryRequest request = null)
        {
            this.request = request;
            info = new SydevanInfo(ProductLicenseActivation.CreateProductLicenseActivation(request?.PathToAlx, request?.ApplicationName,
                request?.ProductLicenseId, request?.SoftwareVersionDate ?? default, false));
        }

        public List<string> GetSupported(licType type)
        {
            return new List<string>();
        }

        public string GetHtml()
        {
            return info.GetHtmlPage(new ApplicationData { ApplicationId = request?.ProductLicenseId, Name = request?.ApplicationName });
        }
    }
}
