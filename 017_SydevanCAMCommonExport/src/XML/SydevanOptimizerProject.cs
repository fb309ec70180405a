using System.IO;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Sydevan.XML
{
    /// <summary>
    /// The optimizer's project file (XML): the part list that imports fill and exports read.
    /// </summary>
    [XmlRoot("SydevanOptimizerProject")]
    public class SydevanOptimizerProject
    {
        public SydevanOptimizerProjectPartFile PartFile { get; set; } = new SydevanOptimizerProjectPartFile();

        private static readonly XmlSerializer serializer = new XmlSerializer(typeof(SydevanOptimizerProject));

        public static SydevanOptimizerProject FromXML(XDocument document)
        {
            using var reader = document.CreateReader();
            return (SydevanOptimizerProject)serializer.Deserialize(reader);
        }

        public static SydevanOptimizerProject FromXMLPath(string path)
        {
            return FromXML(XDocument.Load(path));
        }

        public string ToXML()
        {
            using var writer = new StringWriter();
            serializer.Serialize(writer, this);
            return writer.ToString();
        }

        public void Save(string path)
        {
            File.WriteAllText(path, ToXML());
        }
    }

    public class SydevanOptimizerProjectPartFile
    {
        [XmlElement("Part")]
        public SydevanOptimizerProjectPartFilePart[] PartList { get; set; }
    }

    public class SydevanOptimizerProjectPartFilePart
    {
        [XmlAttribute]
        public int Key { get; set; }

        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public int Quantity { get; set; } = 1;
    }
}
