using System.Collections.Generic;
using System.Linq;
using ASMS2.BO.EF;

namespace ASMS2.DAL
{
    /// <summary>
    /// Device communication table
    /// </summary>
    public class DAL_Scanners
    {
        /// <summary>Binding to the scanners list</summary>
        public static List<Scanner> GetScanners()
        {
            List<Scanner> lst = null;
            // The query runs inside a monitoring scope; the list is materialised before the
            // context goes out of scope.
            using (new Common.MonitoringScope())
            {
                lst = new Asms2Database().Scanners.ToList();
            }
            return lst;
        }
    }
}
