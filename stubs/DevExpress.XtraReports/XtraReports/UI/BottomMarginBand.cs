// Stand-in for DevExpress reporting's BottomMarginBand (not served): the band in the page's bottom margin.
namespace DevExpress.XtraReports.UI
{
  public class BottomMarginBand : Band
  {
  }
}
