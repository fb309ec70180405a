// Stand-in for DevExpress reporting's TopMarginBand (not served): the band in the page's top margin.
namespace DevExpress.XtraReports.UI
{
  public class TopMarginBand : Band
  {
  }
}
