// Stand-in for the licence runtime's licType (Sydevan.CAM.Licensing): the kinds of module an ALX file licenses.
// Only the members that the callers name are here; 0 is the import modules (LicenseController.GetImportModules).
namespace Sydevan.CAM.Licensing
{
    public enum licType
    {
        import = 0,
        exporter = 1,
        general,
        BASIC,
        EXPERT,
        numeric,
        autocam,
        Edging,
        PTP,
        Nesting,
        Saw,
        Edgebander,
        M_RE1,
        M_RE2,
        PATH_ADVANCED,
        export,
        Import
    }
}
