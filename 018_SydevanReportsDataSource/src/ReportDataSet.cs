/*
 * An empty report data set class, holding no members or behaviour.
 */
namespace Sydevan.Reports.DataSource
{
  public class ReportDataSet
  {
  }
}
