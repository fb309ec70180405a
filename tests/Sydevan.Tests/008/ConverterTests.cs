/*
 * Drives the report converter's console entry point, which reads one base64 line from standard
 * input and writes its result to standard output as base64 UTF-8 text. One test builds a
 * serialized report class whose resource header holds a base64 resources blob, converts it, and
 * checks the XML layout for the data source, the label and the label text taken from that blob.
 * The Console collection keeps these tests apart from others that also swap the console streams.
 */
using System;
using System.IO;
using System.Linq;
using System.Resources;
using System.Text;
using System.Xml.Linq;
using Xunit;

namespace Sydevan.Tests._008
{
  [Collection("Console")]
  public class ConverterTests
  {
    private const string Report = @"/// <XRTypeInfo>
///   <Resources>
///     <Resource Name=""XtraReportSerialization.Label"">
/// RESOURCE
/// </Resource>
///   </Resources>
/// </XRTypeInfo>
namespace XtraReportSerialization {
    public class Label : DevExpress.XtraReports.UI.XtraReport {
        private DevExpress.XtraReports.UI.DetailBand Detail;
        private DevExpress.XtraReports.UI.XRLabel xrLabel1;
        public Label() {
            this.InitializeComponent();
        }
        private void InitializeComponent() {
            DevExpress.XtraReports.Serialization.XRResourceManager resources = new DevExpress.XtraReports.Serialization.XRResourceManager(this._resourceString);
            this.Detail = new DevExpress.XtraReports.UI.DetailBand();
            this.xrLabel1 = new DevExpress.XtraReports.UI.XRLabel();
            // Detail
            this.Detail.Controls.AddRange(new DevExpress.XtraReports.UI.XRControl[] {
                        this.xrLabel1});
            this.Detail.Name = ""Detail"";
            this.xrLabel1.Name = ""xrLabel1"";
            resources.ApplyResources(this.xrLabel1, ""xrLabel1"");
            this.Bands.AddRange(new DevExpress.XtraReports.UI.Band[] {
                        this.Detail});
            this.DataSource = new Sydevan.Reports.DataSource.ReportDataSet();
        }
    }
}
";

    /// <summary>
    /// Saves and restores Console.In and Console.Out in the finally block, so the streams are
    /// restored even when Main throws.
    /// </summary>
    private static string Convert(string line)
    {
      TextReader input = Console.In;
      TextWriter output = Console.Out;
      StringWriter writer = new StringWriter();
      try
      {
        // The trailing newline ends the single line that Main reads.
        Console.SetIn(new StringReader(line + "\n"));
        Console.SetOut(writer);
        Sydevan.Reports.Converter.Program.Main(new string[0]);
      }
      finally
      {
        Console.SetIn(input);
        Console.SetOut(output);
      }
      // The output is trimmed of its line ending before it is decoded from base64 and then as
      // UTF-8.
      return Encoding.UTF8.GetString(System.Convert.FromBase64String(writer.ToString().Trim()));
    }

    [Fact]
    public void ConvertsSerialisedReportToLayoutWithItsControlsAndResources()
    {
      MemoryStream resources = new MemoryStream();
      // Disposing the writer writes the resources into the stream; ToArray then reads them, which
      // works even on a closed MemoryStream.
      using (ResourceWriter resourceWriter = new ResourceWriter(resources))
        resourceWriter.AddResource("xrLabel1.Text", "Hello");
      // The resource element of the report header receives the base64 bytes of the resources
      // written above.
      string source = Report.Replace("RESOURCE", System.Convert.ToBase64String(resources.ToArray()));

      XElement report = XDocument.Parse(Convert(System.Convert.ToBase64String(Encoding.UTF8.GetBytes(source)))).Root;

      Assert.Equal("Sydevan.Reports.DataSource.ReportDataSet", (string)report.Attribute("DataSource"));
      XElement label = report.Descendants("DetailBand").Single().Descendants("XRLabel").Single();
      Assert.Equal("xrLabel1", (string)label.Attribute("Name"));
      Assert.Equal("Hello", (string)label.Attribute("Text"));
    }

    [Fact]
    public void BadInputGivesTheMessage()
    {
      // The expected text is the message that Convert.FromBase64String gives for the same input,
      // so the converter must pass that message through unchanged.
      string message = Assert.Throws<FormatException>(() => System.Convert.FromBase64String("not a report")).Message;

      Assert.Equal(message, Convert("not a report"));
    }
  }
}
