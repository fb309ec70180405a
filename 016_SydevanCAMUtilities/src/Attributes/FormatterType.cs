namespace Sydevan.CAM.Utilities.Attributes
{
    /// <summary>
    /// The output formats whose names LinkedFormat attributes list (through nameof).
    /// </summary>
    public enum FormatterType
    {
        AES,
        ANDERSON,
        CIX,
        DXF,
        ELIX,
        EXCITECH,
        FANUC,
        FMC,
        FORMAT4,
        GCODE,
        GENERICGCODE,
        HOP,
        K45,
        KDT,
        KOCH,
        MPR,
        MPRXE,
        SYNTEC,
        THERMWOOD,
        Thermwood,
        TLF,
        TPA,
        WOODTRON,
        XCS,
        XXL
    }
}
