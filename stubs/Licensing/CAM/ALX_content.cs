// Stand-in for the licence runtime's ALX_content (Sydevan.CAM.Licensing): what a loaded ALX file grants.
// Nothing is ever loaded here, so it grants nothing: no module, no extension, a support date that has long ended.
using System;
using System.Collections.Generic;
using System.Net;
using Sydevan.CAM.Common.Attributes;

namespace Sydevan.CAM.Licensing
{
    public class ALX_content
    {
        /// <summary>
        /// Description per module name; empty, since no ALX is read.
        /// </summary>
        public static Dictionary<string, string> InfoModule { get; } = new Dictionary<string, string>();

        public string PathToAlx { get; }

        public AlxInfo SydevanInfo { get; } = new AlxInfo();

        public Dictionary<licType, List<ModuleInfo>> ModuleInfo { get; } = new Dictionary<licType, List<ModuleInfo>>();

        public ALX_content(string pathToAlx = null)
        {
            PathToAlx = pathToAlx;
        }

        public List<string> GetSupported(licType type)
        {
            return new List<string>();
        }

        public string GetHtml()
        {
            return $"<html><body><p>No licence is loaded from {WebUtility.HtmlEncode(PathToAlx ?? string.Empty)}</p></body></html>";
        }
    }

    /// <summary>
    /// The product information of an ALX file.
    /// </summary>
    public class AlxInfo : IDisposable
    {
        public AlxActivation ProductLicenseActivation { get; } = new AlxActivation();

        public void Dispose()
        {
        }
    }

    public class AlxActivation
    {
        public DateTime SupportDate { get; } = DateTime.MinValue;
    }
}
