// Stand-in for DevExpress reporting's XRLabel (not served): a control that shows its text.
namespace DevExpress.XtraReports.UI
{
  public class XRLabel : XRControl
  {
  }
}
