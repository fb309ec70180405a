/*
 * Reads scanner definitions from the data layer. It finds the first one whose Is check matches the
 * given scanner, machine, user and domain-user ids.
 */
using System.Collections.Generic;
using System.Linq;
using ASMS2.DAL;

namespace ASMS2.BL
{
    public class Scanners
    {
        public static List<BO.EF.Scanner> GetScanners()
        {
            return DAL_Scanners.GetScanners();
        }

        public static BO.EF.Scanner GetScanner(string scannerid, string machineid, string userid, string domainuserid)
        {
            // The full list is loaded again on each call. The result is null when no scanner
            // matches.
            return GetScanners().FirstOrDefault(x => x.Is(scannerid, machineid, userid, domainuserid));
        }
    }
}
