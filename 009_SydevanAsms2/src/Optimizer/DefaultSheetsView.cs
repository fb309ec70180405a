/*
 * Describes one sheet record as a flat set of properties, each Path attribute giving the dotted
 * path the property is tied to, such as Id for SheetID or TypeId.Name for ProductTypeName.
 * Properties without a Path, such as SheetPri, SheetNYld and SheetEDGE1, get no mapping here and
 * keep their default until something assigns them. Most values are nullable, so a value that is
 * never assigned stays null rather than zero, while SheetID and SheetQty are plain ints that start
 * at 0. SheetLocID is the only computed member and builds its text from LocationsQty, so
 * LocationsQty must be filled before it is read.
 */
using Sydevan.Data.Business;
using Sydevan.Data.Dynamic;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace Sydevan.Asms2.Optimizer
{
    public class DefaultSheetsView : BusinessEntity
    {
        static DefaultSheetsView()
        {
        }

        public DefaultSheetsView()
        {
        }

        /// <summary>
        /// A non-nullable int, so it reads 0 rather than null until it is assigned.
        /// </summary>
        [Path("Id")]
        public int SheetID
        {
            get;
            set;
        }

        /// <summary>
        /// JsonIgnore keeps this name out of Newtonsoft.Json output, while its Path still ties it
        /// to the Name of the record's type.
        /// </summary>
        [JsonIgnore]
        [Path("TypeId.Name")]
        public string ProductTypeName
        {
            get;
            set;
        }

        [Path("%_SheetThick")]
        public double? SheetThick
        {
            get;
            set;
        }

        [Path("%_SheetSpecific")]
        public string SheetSpecific
        {
            get;
            set;
        }

        [Path("%_SheetD.Code")]
        public string SheetD
        {
            get;
            set;
        }

        /// <summary>
        /// Length and width share the %_SheetDim segment in their paths, just as SheetMaxL and
        /// SheetMaxW further down share %_SheetMaxDim.
        /// </summary>
        [Path("%_SheetDim.%_SheetL")]
        public double? SheetL
        {
            get;
            set;
        }

        [Path("%_SheetDim.%_SheetW")]
        public double? SheetW
        {
            get;
            set;
        }

        /// <summary>
        /// Unlike most numeric members this is a plain int, so a sheet that is never assigned a
        /// quantity reads 0.
        /// </summary>
        [Path("AvailableQuantityForExport")]
        public int SheetQty
        {
            get;
            set;
        }

        /// <summary>
        /// Both location members are left out of JSON output. The text form that clients see comes
        /// from SheetLocID, which reads only LocationsQty and not this list of ids.
        /// </summary>
        [JsonIgnore]
        [Path("Locations")]
        [ServerIncludeAlways]
        public IEnumerable<int> Locations
        {
            get;
            set;
        }

        /// <summary>
        /// SheetLocID reads the Name and Quantity of each element. A null value here makes that
        /// getter throw.
        /// </summary>
        [JsonIgnore]
        [Path("LocationsQty")]
        [ServerIncludeAlways]
        public IEnumerable<Product.LocationQty> LocationsQty
        {
            get;
            set;
        }

        [Path("%_SheetNoLimit.Code")]
        public string SheetNoLimit
        {
            get;
            set;
        }

        [Path("%_Technical_Info.%_SheetPrice")]
        public double? SheetPrice
        {
            get;
            set;
        }

        /// <summary>
        /// Has no Path, so it is not tied to the record and stays null unless assigned.
        /// </summary>
        public int? SheetPri
        {
            get;
            set;
        }

        public double? SheetNYld
        {
            get;
            set;
        }

        [Path("%_Info.%_SheetRef")]
        public string SheetRef
        {
            get;
            set;
        }

        [Path("%_Info.%_SheetRemark")]
        public string SheetRemark
        {
            get;
            set;
        }

        /// <summary>
        /// The trim values come in pairs for the upper, right, bottom and left sides, with the
        /// minimum under %_Trim and the nominal value under %_TrimMax.
        /// </summary>
        [Path("%_Trim.%_SheetTrimMinUpper")]
        public double? SheetTrimMinUpper
        {
            get;
            set;
        }

        [Path("%_TrimMax.%_SheetTrimNomUpper")]
        public double? SheetTrimNomUpper
        {
            get;
            set;
        }

        [Path("%_Trim.%_SheetTrimMinRight")]
        public double? SheetTrimMinRight
        {
            get;
            set;
        }

        [Path("%_TrimMax.%_SheetTrimNomRight")]
        public double? SheetTrimNomRight
        {
            get;
            set;
        }

        [Path("%_Trim.%_SheetTrimMinBottom")]
        public double? SheetTrimMinBottom
        {
            get;
            set;
        }

        [Path("%_TrimMax.%_SheetTrimNomBottom")]
        public double? SheetTrimNomBottom
        {
            get;
            set;
        }

        [Path("%_Trim.%_SheetTrimMinLeft")]
        public double? SheetTrimMinLeft
        {
            get;
            set;
        }

        [Path("%_TrimMax.%_SheetTrimNomLeft")]
        public double? SheetTrimNomLeft
        {
            get;
            set;
        }

        [Path("%_Technical_Info.%_SheetParam")]
        public string SheetParam
        {
            get;
            set;
        }

        /// <summary>
        /// Joins each location as Name(Quantity) with commas and no spaces. For example, A with 5
        /// and B with 3 gives "A(5),B(3)", and an empty sequence gives an empty string. There is no
        /// setter, and a null LocationsQty makes Select throw ArgumentNullException.
        /// </summary>
        [ClientProperty]
        public string SheetLocID
        {
            get
            {
                return string.Join(",", LocationsQty.Select(x => string.Format("{0}({1})", x.Name, x.Quantity)));
            }
        }

        /// <summary>
        /// Has no Path, so it stays null unless assigned.
        /// </summary>
        public string SheetLocCond
        {
            get;
            set;
        }

        /// <summary>
        /// The maximum quantity and SheetMinQty further down are both nullable ints under the
        /// StockQty segment, so a missing value stays null instead of 0.
        /// </summary>
        [Path("%StockQty.%_SheetQtyMax")]
        public int? SheetQtyMax
        {
            get;
            set;
        }

        [Path("%_Technical_Info.%_SheetWeight")]
        public double? SheetWeight
        {
            get;
            set;
        }

        [Path("%_SheetMACH.%_SheetMach")]
        public string SheetMach
        {
            get;
            set;
        }

        [Path("%_SheetMACH.%_SheetMach2")]
        public string SheetMach2
        {
            get;
            set;
        }

        /// <summary>
        /// Paths ending in .Code, like this one and those of SheetD, SheetNoLimit, SheetProdUnit,
        /// SheetOptType and Sheet1LevelStrips, take the Code of a referenced value rather than the
        /// value itself.
        /// </summary>
        [Path("%_Technical_Info.%_SheetScrapPref.Code")]
        public string SheetScrapPref
        {
            get;
            set;
        }

        [Path("%_OffcutExtended.%_SheetScrapVal")]
        public double? SheetScrapVal
        {
            get;
            set;
        }

        [Path("%_OffcutExtended.%_SheetRestVal")]
        public double? SheetRestVal
        {
            get;
            set;
        }

        /// <summary>
        /// The three offcut sizes share the %_Offcut segment, while SheetScrapVal, SheetRestVal and
        /// SheetRestDef sit under %_OffcutExtended.
        /// </summary>
        [Path("%_Offcut.%_SheetRestmL")]
        public double? SheetRestmL
        {
            get;
            set;
        }

        [Path("%_Offcut.%_SheetRestmW")]
        public double? SheetRestmW
        {
            get;
            set;
        }

        [Path("%_Offcut.%_SheetRestmSurf")]
        public double? SheetRestmSurf
        {
            get;
            set;
        }

        /// <summary>
        /// Has no Path, although the offcut sizes above have one, so it stays null unless assigned.
        /// </summary>
        public string SheetOffcut
        {
            get;
            set;
        }

        [Path("%_SheetProdUnit.Code")]
        public string SheetProdUnit
        {
            get;
            set;
        }

        [Path("%_Technical_Info.%_SheetOptType.Code")]
        public string SheetOptType
        {
            get;
            set;
        }

        [Path("%_Sheet1LevelStrips.Code")]
        public string Sheet1LevelStrips
        {
            get;
            set;
        }

        [Path("%StockQty.%_SheetMinQty")]
        public int? SheetMinQty
        {
            get;
            set;
        }

        [Path("%_SheetMaxDim.%_SheetMaxL")]
        public double? SheetMaxL
        {
            get;
            set;
        }

        [Path("%_SheetMaxDim.%_SheetMaxW")]
        public double? SheetMaxW
        {
            get;
            set;
        }

        /// <summary>
        /// SheetMult and SheetNonFill have no Path and stay null unless assigned.
        /// </summary>
        public int? SheetMult
        {
            get;
            set;
        }

        public bool? SheetNonFill
        {
            get;
            set;
        }

        /// <summary>
        /// The three machine values here are nullable doubles under one segment, while the loading,
        /// post-form and side-pusher values that follow are nullable ints under
        /// %_CutCharacteristics.
        /// </summary>
        [Path("%CutCharacteristic.%_SheetMachBookH")]
        public double? SheetMachBookH
        {
            get;
            set;
        }

        [Path("%CutCharacteristic.%_SheetMachSawSpeed")]
        public double? SheetMachSawSpeed
        {
            get;
            set;
        }

        [Path("%CutCharacteristic.%_SheetMachRotationSpeed")]
        public double? SheetMachRotationSpeed
        {
            get;
            set;
        }

        [Path("%_CutCharacteristics.%_SheetLoading")]
        public int? SheetLoading
        {
            get;
            set;
        }

        [Path("%_CutCharacteristics.%_SheetMachPostForm")]
        public int? SheetMachPostForm
        {
            get;
            set;
        }

        [Path("%_CutCharacteristics.%_SheetMachSidePusher")]
        public int? SheetMachSidePusher
        {
            get;
            set;
        }

        /// <summary>
        /// Shares the %_SheetMACH segment with SheetMach and SheetMach2, but holds a nullable int
        /// where those hold strings.
        /// </summary>
        [Path("%_SheetMACH.%_MachHeadCutSaw")]
        public int? MachHeadCutSaw
        {
            get;
            set;
        }

        [Path("%_Technical_Info.%_SheetMaxScrap")]
        public double? SheetMaxScrap
        {
            get;
            set;
        }

        /// <summary>
        /// The ten extension strings EXT01 to EXT10 map one to one, in order, onto matching names
        /// under %_Ext.
        /// </summary>
        [Path("%_Ext.%_SheetEXT01")]
        public string SheetEXT01
        {
            get;
            set;
        }

        [Path("%_Ext.%_SheetEXT02")]
        public string SheetEXT02
        {
            get;
            set;
        }

        [Path("%_Ext.%_SheetEXT03")]
        public string SheetEXT03
        {
            get;
            set;
        }

        [Path("%_Ext.%_SheetEXT04")]
        public string SheetEXT04
        {
            get;
            set;
        }

        [Path("%_Ext.%_SheetEXT05")]
        public string SheetEXT05
        {
            get;
            set;
        }

        [Path("%_Ext.%_SheetEXT06")]
        public string SheetEXT06
        {
            get;
            set;
        }

        [Path("%_Ext.%_SheetEXT07")]
        public string SheetEXT07
        {
            get;
            set;
        }

        [Path("%_Ext.%_SheetEXT08")]
        public string SheetEXT08
        {
            get;
            set;
        }

        [Path("%_Ext.%_SheetEXT09")]
        public string SheetEXT09
        {
            get;
            set;
        }

        [Path("%_Ext.%_SheetEXT10")]
        public string SheetEXT10
        {
            get;
            set;
        }

        /// <summary>
        /// SheetLOT and SheetCAST take a single top-level segment with no parent, like SheetThick
        /// and SheetSpecific.
        /// </summary>
        [Path("%_SheetLOT")]
        public string SheetLOT
        {
            get;
            set;
        }

        [Path("%_SheetCAST")]
        public string SheetCAST
        {
            get;
            set;
        }

        [Path("%_Technical_Info.%_SheetCLoad")]
        public double? SheetCLoad
        {
            get;
            set;
        }

        /// <summary>
        /// The edge and TFC strings and SheetEdgeRule have no Path, so they stay null unless
        /// assigned.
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

        public int? SheetEdgeRule
        {
            get;
            set;
        }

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

        [Path("%_OffcutExtended.%_SheetRestDef")]
        public string SheetRestDef
        {
            get;
            set;
        }

        /// <summary>
        /// Has no Path, so it stays null unless assigned.
        /// </summary>
        public string SheetParent
        {
            get;
            set;
        }

        /// <summary>
        /// The three material strings take the Label of the top color, the core material and the
        /// bottom color, all under %_Mat.
        /// </summary>
        [Path("%_Mat.%_ColorTop.Label")]
        public string SheetMatTop
        {
            get;
            set;
        }

        [Path("%_Mat.%_Material.Label")]
        public string SheetMatCore
        {
            get;
            set;
        }

        [Path("%_Mat.%_ColorBottom.Label")]
        public string SheetMatBottom
        {
            get;
            set;
        }
    }
}
