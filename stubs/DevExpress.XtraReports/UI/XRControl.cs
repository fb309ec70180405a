// Stand-in for DevExpress reporting's XRControl (not served): a report control with its name, text, place and size, and the
// controls it holds; SaveLayoutToXml writes these.
using System.Drawing;

namespace DevExpress.XtraReports.UI
{
  public class XRControl
  {
    public string Name { get; set; }

    public string Text { get; set; }

    public PointF LocationFloat { get; set; }

    public SizeF SizeF { get; set; }

    public XRControlCollection Controls { get; } = new XRControlCollection();
  }
}
