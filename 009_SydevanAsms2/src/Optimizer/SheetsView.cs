/*
 * Describes a sheet as a projection of Product records in which DefaultMapping attributes tie most
 * properties to flat @-prefixed names, and narrows each sheet's stock to chosen locations. The
 * CustomView default filter decides which products appear at all. After LocationsQty is filled, a
 * caller can pass a location filter to Apply, which removes the locations that do not match,
 * recomputes SheetQty and reports whether any location is left. SheetLocID then describes only the
 * remaining locations. Several members that are numbers in DefaultSheetsView, such as SheetPri,
 * SheetLoading and SheetEdgeRule, are strings here.
 */
using Sydevan.Data.Business;
using Sydevan.Data.Dynamic;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Sydevan.Asms2.Optimizer
{
    /// <summary>
    /// The default filter keeps a product when SheetQty is above 0 and SheetNoLimit is not null, or
    /// when SheetNoLimit is '1'. For example, quantity 0 with SheetNoLimit '1' is kept by the
    /// second branch, while quantity 5 with a null SheetNoLimit fails both branches.
    /// </summary>
    [CustomView("Product", DefaultFilter = "(SheetQty > 0 And IsNull(SheetNoLimit) = False) Or SheetNoLimit = '1'")]
    public class SheetsView : BusinessEntity, IFilteredEntity, IProjection
    {
        static SheetsView()
        {
        }

        /// <summary>
        /// Returns the literal "error" when LocationsQty is null. Otherwise it returns
        /// Name(Quantity) entries joined by commas, for example "A(5),B(3)", or an empty string for
        /// no locations. After Apply, only the locations that passed the filter appear.
        /// </summary>
        [ClientProperty]
        [DefaultMapping("SheetLocID")]
        public string SheetLocID
        {
            get
            {
                if (LocationsQty == null)
                    return "error";
                return string.Join(",", LocationsQty.Select(x => string.Format("{0}({1})", x.Name, x.Quantity)));
            }
        }

        /// <summary>
        /// A non-nullable int, so it reads 0 until it is assigned.
        /// </summary>
        [DefaultMapping("@Id")]
        public int SheetID
        {
            get;
            set;
        }

        [DefaultMapping("@%_SheetThick")]
        public double? SheetThick
        {
            get;
            set;
        }

        [DefaultMapping("@%_SheetSpecific")]
        public string SheetSpecific
        {
            get;
            set;
        }

        [DefaultMapping("@%_SheetD_Code")]
        public string SheetD
        {
            get;
            set;
        }

        [DefaultMapping("@%_SheetL")]
        public double? SheetL
        {
            get;
            set;
        }

        [DefaultMapping("@%_SheetW")]
        public double? SheetW
        {
            get;
            set;
        }

        /// <summary>
        /// Apply overwrites this with the sum of the remaining location quantities, but only when
        /// at least one location is left.
        /// </summary>
        [DefaultMapping("@AvailableQuantityForExport")]
        public int SheetQty
        {
            get;
            set;
        }

        /// <summary>
        /// The only member tied with Path instead of DefaultMapping. It is left out of JSON output
        /// and is replaced by a filtered list in Apply, so it must not be null when Apply runs with
        /// a non-blank filter.
        /// </summary>
        [JsonIgnore]
        [Path("LocationsQty")]
        [ServerIncludeAlways]
        public IEnumerable<Product.LocationQty> LocationsQty
        {
            get;
            set;
        }

        [DefaultMapping("@%_SheetNoLimit_Code")]
        public string SheetNoLimit
        {
            get;
            set;
        }

        [DefaultMapping("@%_SheetPrice")]
        public double? SheetPrice
        {
            get;
            set;
        }

        /// <summary>
        /// A string here, with no mapping, so it stays null unless assigned.
        /// </summary>
        public string SheetPri
        {
            get;
            set;
        }

        public double? SheetNYld
        {
            get;
            set;
        }

        [DefaultMapping("@%_SheetRef")]
        public string SheetRef
        {
            get;
            set;
        }

        [DefaultMapping("@%_SheetRemark")]
        public string SheetRemark
        {
            get;
            set;
        }

        /// <summary>
        /// Each trim value maps to its own flat name, with no parent segment as in
        /// DefaultSheetsView.
        /// </summary>
        [DefaultMapping("@%_SheetTrimMinUpper")]
        public double? SheetTrimMinUpper
        {
            get;
            set;
        }

        [DefaultMapping("@%_SheetTrimNomUpper")]
        public double? SheetTrimNomUpper
        {
            get;
            set;
        }

        [DefaultMapping("@%_SheetTrimMinRight")]
        public double? SheetTrimMinRight
        {
            get;
            set;
        }

        [DefaultMapping("@%_SheetTrimNomRight")]
        public double? SheetTrimNomRight
        {
            get;
            set;
        }

        [DefaultMapping("@%_SheetTrimMinBottom")]
        public double? SheetTrimMinBottom
        {
            get;
            set;
        }

        [DefaultMapping("@%_SheetTrimNomBottom")]
        public double? SheetTrimNomBottom
        {
            get;
            set;
        }

        [DefaultMapping("@%_SheetTrimMinLeft")]
        public double? SheetTrimMinLeft
        {
            get;
            set;
        }

        [DefaultMapping("@%_SheetTrimNomLeft")]
        public double? SheetTrimNomLeft
        {
            get;
            set;
        }

        [DefaultMapping("@%_SheetParam")]
        public string SheetParam
        {
            get;
            set;
        }

        /// <summary>
        /// SheetLocCond and SheetQtyMax have no mapping here and stay null unless assigned.
        /// </summary>
        public string SheetLocCond
        {
            get;
            set;
        }

        public int? SheetQtyMax
        {
            get;
            set;
        }

        [DefaultMapping("@%_SheetWeight")]
        public double? SheetWeight
        {
            get;
            set;
        }

        [DefaultMapping("@%_SheetMach")]
        public string SheetMach
        {
            get;
            set;
        }

        [DefaultMapping("@%_SheetMach2")]
        public string SheetMach2
        {
            get;
            set;
        }

        [DefaultMapping("@%_SheetScrapPref_Code")]
        public string SheetScrapPref
        {
            get;
            set;
        }

        [DefaultMapping("@%_SheetScrapVal")]
        public double? SheetScrapVal
        {
            get;
            set;
        }

        [DefaultMapping("@%_SheetRestVal")]
        public double? SheetRestVal
        {
            get;
            set;
        }

        [DefaultMapping("@%_SheetRestmL")]
        public double? SheetRestmL
        {
            get;
            set;
        }

        [DefaultMapping("@%_SheetRestmW")]
        public double? SheetRestmW
        {
            get;
            set;
        }

        [DefaultMapping("@%_SheetRestmSurf")]
        public double? SheetRestmSurf
        {
            get;
            set;
        }

        /// <summary>
        /// Has no mapping, so it stays null unless assigned, unlike the offcut sizes above.
        /// </summary>
        public string SheetOffcut
        {
            get;
            set;
        }

        [DefaultMapping("@%_SheetProdUnit_Code")]
        public string SheetProdUnit
        {
            get;
            set;
        }

        [DefaultMapping("@%_SheetOptType_Code")]
        public string SheetOptType
        {
            get;
            set;
        }

        [DefaultMapping("@%_Sheet1LevelStrips_Code")]
        public string Sheet1LevelStrips
        {
            get;
            set;
        }

        /// <summary>
        /// Has no mapping, so it stays null unless assigned.
        /// </summary>
        public int? SheetMinQty
        {
            get;
            set;
        }

        [DefaultMapping("@%_SheetMaxL")]
        public double? SheetMaxL
        {
            get;
            set;
        }

        [DefaultMapping("@%_SheetMaxW")]
        public double? SheetMaxW
        {
            get;
            set;
        }

        public int? SheetMult
        {
            get;
            set;
        }

        /// <summary>
        /// A nullable bool tied to a _Code name, where the other _Code mappings feed strings.
        /// </summary>
        [DefaultMapping("@%_SheetNonFill_Code")]
        public bool? SheetNonFill
        {
            get;
            set;
        }

        [DefaultMapping("@%_SheetMachBookH")]
        public double? SheetMachBookH
        {
            get;
            set;
        }

        [DefaultMapping("@%_SheetMachSawSpeed")]
        public double? SheetMachSawSpeed
        {
            get;
            set;
        }

        [DefaultMapping("@%_SheetMachRotationSpeed")]
        public double? SheetMachRotationSpeed
        {
            get;
            set;
        }

        /// <summary>
        /// The loading, post-form, side-pusher and head-cut-saw values are strings mapped from
        /// _Code names, not the nullable ints used in DefaultSheetsView.
        /// </summary>
        [DefaultMapping("@%_SheetLoading_Code")]
        public string SheetLoading
        {
            get;
            set;
        }

        [DefaultMapping("@%_SheetMachPostForm_Code")]
        public string SheetMachPostForm
        {
            get;
            set;
        }

        [DefaultMapping("@%_SheetMachSidePusher_Code")]
        public string SheetMachSidePusher
        {
            get;
            set;
        }

        [DefaultMapping("@%_MachHeadCutSaw_Code")]
        public string MachHeadCutSaw
        {
            get;
            set;
        }

        [DefaultMapping("@%_SheetMaxScrap")]
        public double? SheetMaxScrap
        {
            get;
            set;
        }

        /// <summary>
        /// The ten extension strings EXT01 to EXT10 map one to one onto matching flat names.
        /// </summary>
        [DefaultMapping("@%_SheetEXT01")]
        public string SheetEXT01
        {
            get;
            set;
        }

        [DefaultMapping("@%_SheetEXT02")]
        public string SheetEXT02
        {
            get;
            set;
        }

        [DefaultMapping("@%_SheetEXT03")]
        public string SheetEXT03
        {
            get;
            set;
        }

        [DefaultMapping("@%_SheetEXT04")]
        public string SheetEXT04
        {
            get;
            set;
        }

        [DefaultMapping("@%_SheetEXT05")]
        public string SheetEXT05
        {
            get;
            set;
        }

        [DefaultMapping("@%_SheetEXT06")]
        public string SheetEXT06
        {
            get;
            set;
        }

        [DefaultMapping("@%_SheetEXT07")]
        public string SheetEXT07
        {
            get;
            set;
        }

        [DefaultMapping("@%_SheetEXT08")]
        public string SheetEXT08
        {
            get;
            set;
        }

        [DefaultMapping("@%_SheetEXT09")]
        public string SheetEXT09
        {
            get;
            set;
        }

        [DefaultMapping("@%_SheetEXT10")]
        public string SheetEXT10
        {
            get;
            set;
        }

        [DefaultMapping("@%_SheetLOT")]
        public string SheetLOT
        {
            get;
            set;
        }

        [DefaultMapping("@%_SheetCAST")]
        public string SheetCAST
        {
            get;
            set;
        }

        [DefaultMapping("@%_SheetCLoad")]
        public double? SheetCLoad
        {
            get;
            set;
        }

        /// <summary>
        /// SheetEDGE1 and SheetEDGE2 have no mapping, while SheetEdgeRule below is a string mapped
        /// from a _Code name.
        /// </summary>
        public string SheetEDGE1
        {
            get;
            set;
        }

        public string SheetEDGE2
        {
            get;
            set;
        }

        [DefaultMapping("@%_SheetEdgeRule_Code")]
        public string SheetEdgeRule
        {
            get;
            set;
        }

        /// <summary>
        /// SheetTFCRIP, SheetTFCCROSS and SheetParent have no mapping and stay null unless
        /// assigned.
        /// </summary>
        public string SheetTFCRIP
        {
            get;
            set;
        }

        public string SheetTFCCROSS
        {
            get;
            set;
        }

        [DefaultMapping("@%_SheetRestDef")]
        public string SheetRestDef
        {
            get;
            set;
        }

        public string SheetParent
        {
            get;
            set;
        }

        /// <summary>
        /// The three material strings take labels from flat names for the top color, the core
        /// material and the bottom color.
        /// </summary>
        [DefaultMapping("@%_ColorTop_Label")]
        public string SheetMatTop
        {
            get;
            set;
        }

        [DefaultMapping("@%_Material_Label")]
        public string SheetMatCore
        {
            get;
            set;
        }

        [DefaultMapping("@%_ColorBottom_Label")]
        public string SheetMatBottom
        {
            get;
            set;
        }

        /// <summary>
        /// Reads every run of digits in the filter as a location id and keeps only the locations
        /// whose id path shares at least one of those ids. It returns whether any location is left,
        /// and true for a blank filter.
        /// </summary>
        public bool Apply(string filter)
        {
            // A null, empty or whitespace filter leaves LocationsQty and SheetQty unchanged and
            // counts as a match.
            if (!string.IsNullOrWhiteSpace(filter))
            {
                var ids = new HashSet<int>();
                // Any non-digit text separates the ids. For example, "12, 40;12" gives the set
                // {12, 40}, with the repeated 12 collapsed by the HashSet. A minus sign is not
                // captured, so "-5" yields 5, and a digit run too large for an int makes int.Parse
                // throw OverflowException.
                for (var match = Regex.Match(filter, @"\d+"); match.Success; match = match.NextMatch())
                    ids.Add(int.Parse(match.Value));

                // A location stays if any id returned by GetIdPath for it is in the set. ToList
                // runs GetIdPath once per location, so the Any and Sum calls below work on the
                // stored list. A null LocationsQty makes Where throw.
                LocationsQty = LocationsQty.Where(x => ids.Intersect(Sydevan.Asms2.Location.GetIdPath(x.Id)).Any()).ToList();
                
                // When locations remain, SheetQty becomes their total; for example, quantities 4
                // and 6 give 10. When none remain, SheetQty keeps its earlier value, but the false
                // result below marks the sheet as not matching.
                if (LocationsQty.Any())
                    SheetQty = LocationsQty.Select(x => x.Quantity).Sum();
                
                // Returns false when the filter removed every location, even though the sheet
                // itself is not discarded here.
                return LocationsQty.Any();
            }

            return true;
        }
    }
}
