// Stand-in for the optimizer's STKX file (Sydevan.CAM.OPTIMIZER.STKX): a part file written as the optimizer project XML.
using System.IO;
using System.Linq;
using Sydevan.XML;

namespace Sydevan.CAM.OPTIMIZER.STKX
{
    public class STKXfile
    {
        public string FileName { get; set; }

        public SydevanOptimizerProjectPartFile PartFile { get; set; } = new SydevanOptimizerProjectPartFile();

        /// <summary>
        /// A part file named after the source file, one part per non-empty line of its text, keyed from 1.
        /// </summary>
        public static STKXfile FromText(string sourceName, TextReader reader)
        {
            var names = reader.ReadToEnd().Split('\n').Select(x => x.Trim()).Where(x => x.Length > 0).ToList();
            return new STKXfile
            {
                FileName = Path.GetFileNameWithoutExtension(sourceName) + ".stkx",
                PartFile = new SydevanOptimizerProjectPartFile
                {
                    PartList = names.Select((name, index) => new SydevanOptimizerProjectPartFilePart { Key = index + 1, Name = name }).ToArray()
                }
            };
        }

        public string Serialize()
        {
            return new SydevanOptimizerProject { PartFile = PartFile }.ToXML();
        }

        public void Save(string path)
        {
            File.WriteAllText(path, Serialize());
        }
    }
}
