// Stand-in for the BTLX reader (Sydevan.CAM.BTLX) and the XYZ writer (Sydevan.CAM.XYZ): both hold their parts as
// lines of text, one part per non-empty line.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Sydevan.CAM.Converter
{
    public abstract class PartLineFile
    {
        public List<string> Parts { get; set; } = new List<string>();

        public void Read(string path)
        {
            Parts = File.ReadAllLines(path).Select(x => x.Trim()).Where(x => x.Length > 0).ToList();
        }
    }
}

namespace Sydevan.CAM.BTLX
{
    public class BtlxFile : Sydevan.CAM.Converter.PartLineFile
    {
    }
}

namespace Sydevan.CAM.XYZ
{
    public class XyzFile : Sydevan.CAM.Converter.PartLineFile
    {
        public void Export(string path)
        {
            File.WriteAllLines(path, Parts);
        }
    }
}
