// Stand-in for the DevExpress editors' error kinds (DevExpress.XtraEditors.DXErrorProvider.ErrorType),
// which no registry serves.
namespace DevExpress.XtraEditors.DXErrorProvider
{
    public enum ErrorType
    {
        None,
        Default,
        Critical
    }
}
