/*
 * Holds the string ids of licensable modules, and each constant's value is spelled exactly like
 * its name. An id is passed as is to the license checks in ALX_Validator and compared by exact
 * string. The ids are grouped by prefix (GEN, PRD, LOC, EXT), and ALX_Validator lists several of
 * them as modules that need no key check.
 */
namespace ASMS2.Licensing;
/// <summary>
/// All members are const, so their values are compiled into each caller, and changing a value here
/// means rebuilding every assembly that uses it.
/// </summary>
public class ALXConstants
{
    // "String" module ids 

    public const string GEN_LK = "GEN_LK";
    public const string GEN_LKMAN = "GEN_LKMAN";
    public const string GEN_MANDATAMODEL = "GEN_MANDATAMODEL";
    public const string GEN_MANPROPSET = "GEN_MANPROPSET";
    public const string GEN_ADDPROPSET = "GEN_ADDPROPSET";
    public const string GEN_EDTPROPSETATTRIB = "GEN_EDTPROPSETATTRIB";
    public const string GEN_MANPROPSETVALUES = "GEN_MANPROPSETVALUES";
    public const string GEN_EDTPROPSETSUSAGE = "GEN_EDTPROPSETSUSAGE";
    public const string GEN_EDTLABELS = "GEN_EDTLABELS";
    public const string GEN_TEMPLATE = "GEN_TEMPLATE";
    public const string GEN_ICON = "GEN_ICON";
    public const string GEN_PRODUCTION = "GEN_PRODUCTION";

    /// <summary>
    /// Stands apart from the other PRD ids but is one of those ALX_Validator puts in its
    /// no-key-check list.
    /// </summary>
    public const string PRD_PRDALLOWED = "PRD_PRDALLOWED";

    public const string EXT_EXP_SQL_STOCKRESERV = "EXT_EXP_SQL_STOCKRESERV";

    public const string PRD_MANPRDTYPES = "PRD_MANPRDTYPES";
    public const string PRD_ADDPRDTYPE = "PRD_ADDPRDTYPE";
    public const string PRD_NOOFPRDTYPES = "PRD_NOOFPRDTYPES";
    public const string PRD_ADDPRDATTRIB = "PRD_ADDPRDATTRIB";
    public const string PRD_EDTPRDLBL = "PRD_EDTPRDLBL";
    public const string PRD_NOOFPRDLBL = "PRD_NOOFPRDLBL";
    public const string PRD_PRINTCOND = "PRD_PRINTCOND";
    public const string PRD_MANRPT = "PRD_MANRPT";
    public const string PRD_EDTPRDVAL = "PRD_EDTPRDVAL";
    public const string LOC_ALLOWLOC = "LOC_ALLOWLOC";
    public const string LOC_MANLOC = "LOC_MANLOC";
    public const string LOC_NOOFLOC = "LOC_NOOFLOC";

    public const string LOC_ALLOWCONTAINER = "LOC_ALLOWCONTAINER";

    public const string LOC_ALLOWPRINT = "LOC_ALLOWPRINT";

    public const string EXT_SYDEVAN = "EXT_SYDEVAN";

    /// <summary>
    /// The Import and Export ids mix their casing (TXT, JSON, Xml), and lookups use the exact
    /// string, so the spelling must be kept as it is.
    /// </summary>
    public const string EXT_Import_TXT = "EXT_Import_TXT";
    public const string EXT_Import_JSON = "EXT_Import_JSON";
    public const string EXT_Import_Xml = "EXT_Import_Xml";
    public const string EXT_NOOFIMPORTPROF = "EXT_NOOFIMPORTPROF";
    public const string EXT_EXPORT_TXT = "EXT_EXPORT_TXT";
    public const string EXT_EXPORT_JSON = "EXT_EXPORT_JSON";
    public const string EXT_EXPORT_Xml = "EXT_EXPORT_Xml";
    public const string EXT_NOOFEXPORTPROF = "EXT_NOOFEXPORTPROF";
    public const string EXT_NOOFScanners = "EXT_NOOFScanners";
    public const string EXT_NOOFENKEY = "EXT_NOOFENKEY";
    public const string EXT_AUTOIMPORT = "EXT_AUTOIMPORT";
    /// <summary>
    /// Listed after the EXT ids but keeps the same rule as every other entry: its value equals its
    /// name.
    /// </summary>
    public const string GEN_WAREHOUSE = "GEN_WAREHOUSE";
}
