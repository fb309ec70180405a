// Stand-in for DevExpress.Utils.DefaultBoolean, which no registry serves: a three-state flag whose
// Default leaves the choice to the control.
namespace DevExpress.Utils
{
    public enum DefaultBoolean
    {
        True,
        False,
        Default
    }
}
