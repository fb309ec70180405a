/*
 * Describes a sync source column by name and a type-name string that defaults to System.String,
 * and converts that string through Metadata.ParseDataType.
 */
using System.ComponentModel.DataAnnotations;
using Sydevan.Data.Business;
using Sydevan.Data.Metadata;

namespace Sydevan.Asms2.Sync
{
    public class SyncSourceColumn : BusinessEntity
    {
        public string Name { get; set; }

        [Display(Name = "resx:dataType")]
        [Lookup(typeof(Metadata), nameof(Metadata.PrimitivesLookupItems))]
        public string DataType { get; set; }

        public SyncSourceColumn()
        {
            DataType = "System.String";
        }

        /// <summary>
        /// The string is parsed on each call and not stored, so a changed DataType takes effect at
        /// once.
        /// </summary>
        public System.Type GetDataType()
        {
            return Metadata.ParseDataType(DataType);
        }
    }
}
