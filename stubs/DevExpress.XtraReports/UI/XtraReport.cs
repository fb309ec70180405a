// Stand-in for DevExpress reporting's XtraReport (not served): a report with its page, data source and bands.
// SaveLayoutToXml writes the report's own properties and controls as XML (an own, plain format): one element per report, band
// and control, named after its type, with each property that is set as an attribute and the bands and controls as child elements.
using System;
using System.Collections;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;

namespace DevExpress.XtraReports.UI
{
  public class XtraReport
  {
    public string Name { get; set; }

    public int PageWidth { get; set; }

    public int PageHeight { get; set; }

    public bool Landscape { get; set; }

    public object DataSource { get; set; }

    public BandCollection Bands { get; } = new BandCollection();

    public void SaveLayoutToXml(Stream stream)
    {
      using XmlWriter writer = XmlWriter.Create(stream, new XmlWriterSettings { Encoding = new UTF8Encoding(false), Indent = true });
      WriteComponent(writer, "XtraReport", this);
    }

    private static void WriteComponent(XmlWriter writer, string elementName, object component)
    {
      writer.WriteStartElement(elementName);
      PropertyInfo[] properties = component.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
      foreach (PropertyInfo property in properties)
      {
        object value = property.GetValue(component);
        if (value == null || value is IEnumerable && !(value is string)
            || property.PropertyType.IsValueType && value.Equals(Activator.CreateInstance(property.PropertyType)))
          continue;
        writer.WriteAttributeString(property.Name, value switch
                                                   {
                                                     PointF point => string.Create(CultureInfo.InvariantCulture, $"{point.X},{point.Y}"),
                                                     SizeF size => string.Create(CultureInfo.InvariantCulture, $"{size.Width},{size.Height}"),
                                                     IConvertible convertible => convertible.ToString(CultureInfo.InvariantCulture),
                                                     _ => value.GetType().FullName
                                                   });
      }
      foreach (PropertyInfo property in properties)
      {
        if (!(property.GetValue(component) is ICollection items) || items.Count == 0)
          continue;
        writer.WriteStartElement(property.Name);
        foreach (object item in items)
          WriteComponent(writer, item.GetType().Name, item);
        writer.WriteEndElement();
      }
      writer.WriteEndElement();
    }
  }
}
