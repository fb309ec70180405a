using System.Data;
using System.Data.SqlClient;
using ASMS2.BO;
using System.Linq;
using ASMS2.BO.EF;
using System.Data.Entity;
using LookupTable = Sydevan.Asms2.LookupTable;

namespace ASMS2.DAL
{
    /// <summary>
    /// Lookup tables are accessed through the shared Asms2Database.Default context.
    /// </summary>
    public class DAL_LookupTables
    {
        public static LookupTable GetLookupTable(int lookupTableId)
        {
            return Asms2Database.Default.LookupTables.Find(lookupTableId);
        }


        /// <summary>
        /// Update the lookup table. The record is created in context from model
        /// </summary>
        /// <param name="lookupTable"></param>
        /// <returns></returns>
        public static LookupTable UpdateLookupTable(LookupTable lookupTable)
        {
            // Only an entity this context already tracks as modified is saved; otherwise nothing
            // is written and the object is returned unchanged.
            if (Asms2Database.Default.Entry(lookupTable).State == EntityState.Modified)
            {
                Asms2Database.Default.SaveChanges();
            }
            return lookupTable;
        }
    }

}
