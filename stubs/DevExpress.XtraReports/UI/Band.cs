// Stand-in for DevExpress reporting's Band (not served): a horizontal strip of a report page that holds controls.
namespace DevExpress.XtraReports.UI
{
  public class Band : XRControl
  {
    public float HeightF { get; set; }
  }
}
