using Sydevan.CAM.Common.Entities.Custom;
using Sydevan.CAM.Licensing;

namespace SelfHost
{
    /// <summary>
    /// The licence to use, as the settings name it; given empty, a value stays as it is
    /// </summary>
    public class LicenseSettings
    {
        /// <summary>
        /// The ALX file
        /// </summary>
        public string pathToAlx { get; set; }

        /// <summary>
        /// The product licence in the ALX file
        /// </summary>
        public string alxID { get; set; }

        /// <summary>
        /// The licence server
        /// </summary>
        public string IpAddress { get; set; }

        /// <summary>
        /// Stores the licence in the settings and reloads it
        /// </summary>
        /// <returns>whether the reloaded licence is valid</returns>
        public bool UpdateLicense()
        {
            var settings = CustomSettings.Settings;
            settings.pathToAlx = string.IsNullOrEmpty(pathToAlx) ? settings.pathToAlx : pathToAlx;
            settings.alxID = string.IsNullOrEmpty(alxID) ? settings.alxID : alxID;
            settings.IpAddress = string.IsNullOrEmpty(IpAddress) ? settings.IpAddress : IpAddress;
            settings.save();

            return Registry.currentRegistry.UpdateWIBU(new RegistryRequest()
            {
                PathToAlx = settings.pathToAlx,
                ApplicationName = settings.productKey,
                ProductLicenseId = settings.alxID,
                SoftwareVersionDate = Registry.GetBuildDate(),
                IpAddress = settings.IpAddress
            });
        }

        public override string ToString()
        {
            return $"{pathToAlx} ({alxID})";
        }
    }
}
