// Stand-in for the optimizer's STKX file (Sydevan.CAM.OPTIMIZER.STKX): one part file, written as the optimizer project XML.
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Sydevan.XML;

namespace Sydevan.CAM.OPTIMIZER.STKX
{
    public class STKXfile
    {
        private static readonly XmlSerializer serializer = new XmlSerializer(typeof(SydevanOptimizerProject));

        public string FileName { get; set; }

        public SydevanOptimizerProjectPartFile PartFile { get; set; } = new SydevanOptimizerProjectPartFile();

        /// <summary>
        /// A part file named after the source file, with one part per non-empty line of its text, keyed from 1.
        /// </summary>
        public static STKXfile FromText(string sourceName, TextReader reader)
        {
            int count = reader.ReadToEnd().Split('\n').Count(x => x.Trim().Length > 0);
            return new STKXfile
            {
                FileName = Path.GetFileNameWithoutExtension(sourceName) + ".stkx",
                PartFile = new SydevanOptimizerProjectPartFile
                {
                    PartList = Enumerable.Range(1, count).Select(key => new SydevanOptimizerProjectPartFilePart { Key = key, KeySpecified = true }).ToArray()
                }
            };
        }

        public string Serialize()
        {
            using var writer = new StringWriter();
            serializer.Serialize(writer, new SydevanOptimizerProject { PartCollection = new[] { PartFile } });
            return writer.ToString();
        }

        public void Save(string path)
        {
            File.WriteAllText(path, Serialize());
        }

        public string GetFileExtension() => "stkx";
    }
}
