// Stand-in for the licence runtime's Registry (Sydevan.CAM.Licensing): the checks and counts the CAM front end asks.
// It always refuses: nothing is allowed, every licensed amount is 0, and the help it would open is not there.
using System;

namespace Sydevan.CAM.Licensing
{
    public partial class Registry
    {
        /// <summary>
        /// Loads the licence named by the request; it stays refused.
        /// </summary>
        public bool loadWIBU(RegistryRequest request) => UpdateWIBU(request);

        public bool isAllowed(licType type) => false;

        public bool isAllowed(string key) => false;

        public bool LabelTypeAllowed(string exportType) => false;

        public bool DowelAllowed() => false;

        public bool WopsAllowed() => false;

        public bool ImplementationAllowed() => false;

        public bool StaydownAdvancedAllowed() => false;

        public bool CommonLineAllowed() => false;

        public int GetAmountCNC(string exportType) => 0;

        public int GetAmountSaw(string sawType) => 0;

        public int GetAmountProductionPost() => 0;

        public int GetAmountProductionPostSaw() => 0;

        public int GetAmountOfProductionStrategies() => 0;

        public int GetAmountEdgeBander(bool complex, bool advanced = false) => 0;

        /// <summary>
        /// Prepares the online help of the licence runtime; there is none here.
        /// </summary>
        public static void InitHelp(Registry registry)
        {
        }

        /// <summary>
        /// Opens the online help on a topic; there is none here.
        /// </summary>
        public static void ShowHelp(object topic)
        {
        }
    }
}
