/*
 * Holds the optimizer project's XML shape: a project with part files, each listing parts by key,
 * plus result types for parts, sheets, layouts and drawing items. One static XmlSerializer built
 * for SydevanOptimizerProject serves every load and save. FromXMLPath loads the document and hands
 * it to FromXML. Members marked XmlIgnore, such as a result part's Project, are never written to
 * or read from the file.
 */
using System;
using System.IO;
using System.Xml.Linq;
using System.Xml.Serialization;
using Sydevan.XML.interfaces;

namespace Sydevan.XML
{
    /// <summary>
    /// An optimizer project as read from and written to its XML file: the part files given to the
    /// optimizer.
    /// </summary>
    [Serializable]
    [XmlRoot("SydevanOptimizerProject")]
    public class SydevanOptimizerProject
    {
        [XmlAttribute]
        public string ID { get; set; }

        [XmlArray("PartCollection")]
        [XmlArrayItem("PartFile")]
        public SydevanOptimizerProjectPartFile[] PartCollection { get; set; }

        /// <summary>
        /// Building an XmlSerializer is costly, so one is built once and shared by FromXML and
        /// Save.
        /// </summary>
        private static readonly XmlSerializer serializer = new XmlSerializer(typeof(SydevanOptimizerProject));

        public static SydevanOptimizerProject FromXML(XDocument document)
        {
            // The reader walks the in-memory tree; if the root element is not
            // SydevanOptimizerProject, Deserialize throws InvalidOperationException.
            using (var reader = document.CreateReader())
                return (SydevanOptimizerProject)serializer.Deserialize(reader);
        }

        public static SydevanOptimizerProject FromXMLPath(string path)
        {
            return FromXML(XDocument.Load(path));
        }

        public void Save(string path)
        {
            // File.Create overwrites any existing file from its start, so the saved project fully
            // replaces the old one; the stream is closed even when serializing throws.
            using (var stream = File.Create(path))
                serializer.Serialize(stream, this);
        }
    }

    [Serializable]
    public class SydevanOptimizerProjectPartFile
    {
        [XmlArray("PartList")]
        [XmlArrayItem("Part")]
        public SydevanOptimizerProjectPartFilePart[] PartList { get; set; }
    }

    [Serializable]
    public class SydevanOptimizerProjectPartFilePart
    {
        [XmlAttribute]
        public int Key { get; set; }

        /// <summary>
        /// By the XmlSerializer "Specified" convention, Key is written only while this is true, and
        /// reading sets it true when the Key attribute is present; a part without the attribute
        /// keeps Key 0 and this false.
        /// </summary>
        [XmlIgnore]
        public bool KeySpecified { get; set; }
    }

    /// <summary>
    /// A part of the optimizer result: its key and where it comes from in the project (part file
    /// number and record number).
    /// </summary>
    [Serializable]
    public class SydevanOptimizerProjectResultPart
    {
        /// <summary>
        /// Not serialized: after deserialization this is null until code assigns it.
        /// </summary>
        [XmlIgnore]
        public SydevanOptimizerProject Project { get; set; }

        [XmlAttribute]
        public double PartL { get; set; }

        [XmlAttribute]
        public double PartW { get; set; }

        [XmlAttribute]
        public int PartFNo { get; set; }

        [XmlAttribute]
        public int PartFRecNo { get; set; }

        [XmlAttribute]
        public int Key { get; set; }

        /// <summary>
        /// Same convention as the project part: it decides whether Key is written and reports
        /// whether Key was read.
        /// </summary>
        [XmlIgnore]
        public bool KeySpecified { get; set; }
    }

    [Serializable]
    public class SydevanOptimizerProjectResultPartFileProperties
    {
    }

    [Serializable]
    public class SydevanOptimizerProjectResultLayout
    {
        [XmlAttribute]
        public int LayNo { get; set; }
    }

    [Serializable]
    public class SydevanOptimizerProjectResultLayoutStrip
    {
    }

    [Serializable]
    public class SydevanOptimizerProjectResultLayoutLayPart
    {
    }

    /// <summary>
    /// A sheet of the optimizer result: its length, width and thickness.
    /// </summary>
    [Serializable]
    public class SydevanOptimizerProjectResultSheet
    {
        [XmlAttribute]
        public double SheetL { get; set; }

        [XmlAttribute]
        public double SheetW { get; set; }

        [XmlAttribute]
        public double SheetThick { get; set; }
    }

    [Serializable]
    public class SydevanOptimizerProjectResultSheetFileProperties
    {
    }

    [Serializable]
    public class SydevanOptimizerProjectResultEdge : ICloneable
    {
        /// <summary>
        /// MemberwiseClone gives a shallow copy of the object.
        /// </summary>
        public object Clone() => MemberwiseClone();
    }

    /// <summary>
    /// A drawing item of a result part.
    /// </summary>
    [Serializable]
    public class SydevanOptimizerProjectResultPartDraw : IPartDraw, ICloneable
    {
        [XmlAttribute]
        public string FUNCTNAME { get; set; }
        [XmlAttribute]
        public string X { get; set; }
        [XmlAttribute]
        public string Y { get; set; }
        [XmlAttribute]
        public string LENGTH { get; set; }
        [XmlAttribute]
        public string WIDTH { get; set; }
        [XmlAttribute]
        public string RADIUS { get; set; }
        [XmlAttribute]
        public int DIR { get; set; }

        /// <summary>
        /// A shallow copy is enough here because every member is a string or an int, so changing
        /// the copy's properties never touches the original; this lets ProcHelper.CloneCollection
        /// copy lists of drawing items.
        /// </summary>
        public object Clone() => MemberwiseClone();
    }
}
