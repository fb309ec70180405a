// Stand-in for the licence runtime's ModuleLicense (one module of an ALX licence), which cannot be had here.
// The refusing ProductLicenseActivation stand-in never holds one, so every check sees the empty default.
namespace Sydevan.SydevanLibrary.SydevanInfo;

public readonly struct ModuleLicense
{
    /// <summary>
    /// The licensed count of the module; 0 when it is not licensed.
    /// </summary>
    public int Count { get; init; }

    public static explicit operator bool(ModuleLicense license) => license.Count > 0;

    public static explicit operator int(ModuleLicense license) => license.Count;
}
