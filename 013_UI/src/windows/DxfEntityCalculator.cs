/*
 * Loads a DXF file from a path and wraps each item of its show lists as a DxfInput row.
 */
using Sydevan.CAM.Common.Interfaces;
using Sydevan.CAM.DXF;
using Sydevan.CAM.DXF.Entities;
using netDxf.Entities;
using System.Collections.Generic;
using System.Linq;

namespace UI.windows
{
    public class DxfEntityCalculator
    {
        private static Dxf Reader = new Dxf();

        public List<DxfInput> Entities = new();

        public DxfEntityCalculator()
        {

        }
        public DxfEntityCalculator(string path)
        {
            IImportFile model = Reader.Read(path);
            // Entities becomes null if the second read does not yield a Dxf or if any list along
            // the chain is null.
            Entities = (model.Read(path) as Dxf)?.showlist?.SelectMany(x => x.allItems)?.Select(e => new DxfInput(e))?.ToList();
        }
    }
}
