// Stand-in for DevExpress reporting's DetailBand (not served): the band printed once for each record.
namespace DevExpress.XtraReports.UI
{
  public class DetailBand : Band
  {
  }
}
