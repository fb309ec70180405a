/*
 * Wraps the shared ProductLicenseActivation.Default object in static helpers. For a given module
 * id they answer whether it is licensed, what count it carries and whether it is exempt from the
 * key check. Other helpers build the license HTML page and return the allowed languages. Every
 * call reads the same Default instance, which LicenseSelector sets up through
 * CreateProductLicenseActivation.
 */
using System.Collections.Generic;
using Sydevan.License.Info;
using Sydevan.License.Info.ALX;
using Sydevan.SydevanLibrary.SydevanInfo;

namespace ASMS2.Licensing;

public class ALX_Validator
{
    public static bool ModuleWithoutKey(string modid)
    {
        return ModulesWithoutKeyCheckHash.Contains(modid);
    }
    /// <summary>
    /// The set below is built from this array once, when the type is initialized, so later edits to
    /// the array have no effect on ModuleWithoutKey.
    /// </summary>
    protected static string[] ModulesWithoutKeyCheck = new string[]
        {
            ALXConstants.PRD_NOOFPRDTYPES, ALXConstants.PRD_NOOFPRDLBL,
            ALXConstants.LOC_NOOFLOC, ALXConstants.PRD_NOOFPRDTYPES,
  ALXConstants.GEN_MANDATAMODEL,ALXConstants.EXT_NOOFENKEY,
            ALXConstants.EXT_NOOFScanners,ALXConstants.PRD_PRDALLOWED,
            ALXConstants.GEN_ICON,ALXConstants.LOC_ALLOWLOC,
  ALXConstants.LOC_ALLOWCONTAINER,ALXConstants.GEN_LK,
            ALXConstants.GEN_LKMAN
        };
    protected static HashSet<string> ModulesWithoutKeyCheckHash = new HashSet<string>(ModulesWithoutKeyCheck);
    public static int NofModule(string modid)
    {
        // Check if module exists
        if (HasModule(modid) && (ProductLicenseActivation.Default.ModuleLicenses.TryGetValue(modid, out var nofmod)))
            return (int)nofmod;
        else
            return 0;
    }

    public static bool HasModuleInALX(string modid)
    {
        // NonActiveMode is turned on only for the indexer read and reset right after it. The
        // ModuleLicense result is then converted to bool by an explicit cast.
        ProductLicenseActivation.Default.NonActiveMode = true;
        Sydevan.SydevanLibrary.SydevanInfo.ModuleLicense nofmod = ProductLicenseActivation.Default[modid];
        ProductLicenseActivation.Default.NonActiveMode = false;
        return (bool)nofmod;
    }

    public static string GetLicenseHtmlPage()
    {
        var version = "<version>";
        try
        {
            // If the entry assembly or its version cannot be read, the exception is swallowed and
            // the placeholder text stays as the version.
            version = System.Reflection.Assembly.GetEntryAssembly().GetName().Version.ToString();
        }
        catch
        {
        }

        // Once the page is built, a title is inserted into the head, every backtick becomes a
        // single quote, and every occurrence of the text const anywhere in the page becomes var.
        return new SydevanInfo(ProductLicenseActivation.Default).GetHtmlPage(new ApplicationData
        {
            ApplicationId = "ASMS2",
            Name = "STOCK",
            Path = System.Reflection.Assembly.GetEntryAssembly().Location,
            Version = version
        }).Replace("<head>", "<head><title>SYDEVAN License Information</title>").Replace("`", "'")
            .Replace("const", "var");
    }

    public static bool HasModule(string modid)
    {
        return ProductLicenseActivation.Default.HasModule(modid, false);
    }

    public static IEnumerable<string> GetAllowedLanguages()
    {
        return ProductLicenseActivation.Default.AllowedLanguages;
    }
}
