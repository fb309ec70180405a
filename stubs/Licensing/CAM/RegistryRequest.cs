// Stand-in for the licence runtime's RegistryRequest (Sydevan.CAM.Licensing): what a licence reload is asked with.
using System;

namespace Sydevan.CAM.Licensing
{
    public class RegistryRequest
    {
        public string PathToAlx { get; set; }

        public string ApplicationName { get; set; }

        public string ProductLicenseId { get; set; }

        public DateTime SoftwareVersionDate { get; set; }

        public string IpAddress { get; set; }
    }
}
