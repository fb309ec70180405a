// Stand-in for the licence runtime's ALX_content (Sydevan.CAM.Licensing): the formats and counts the CAM front end
// asks of a loaded ALX. Nothing is loaded here: no format is supported, no amount granted, no key link is ever found.
using System;
using System.Collections.Generic;

namespace Sydevan.CAM.Licensing
{
    public partial class ALX_content
    {
        private event EventHandler linkFound;

        private event EventHandler linkLost;

        public int AmountOfProductionStrategy => 0;

        public bool supportsSaw => false;

        public List<string> GetSupportedExport() => new List<string>();

        public List<string> GetSupportedNesting() => new List<string>();

        public List<string> GetSupportedTrueShape() => new List<string>();

        public List<string> GetSupportedSaws() => new List<string>();

        /// <summary>
        /// The product licence ids an ALX file holds; none can be read here.
        /// </summary>
        public static List<string> GetProductIds(string pathToAlx) => new List<string>();

        /// <summary>
        /// Called when the licence key is found; with no key here it never is.
        /// </summary>
        public void LinkFoundEvent(EventHandler handler) => linkFound += handler;

        /// <summary>
        /// Called when the licence key is lost.
        /// </summary>
        public void LinkLostEvent(EventHandler handler) => linkLost += handler;
    }
}
