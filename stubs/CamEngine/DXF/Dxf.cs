// Stand-in for the product's DXF reader (Sydevan.CAM.DXF), a CAD file converter: it knows the drawing file and the
// groups it shows, but no DXF entity types, as the drawing library (netDxf) is not served; so a drawing reads empty.
using System;
using System.Collections.Generic;
using System.IO;
using Sydevan.CAM.Common.Interfaces;
using Sydevan.CAM.DXF.Entities;

namespace Sydevan.CAM.DXF
{
    public class Dxf : IImportFile
    {
        /// <summary>
        /// The DXF entity types the reader knows, by name.
        /// </summary>
        public static Dictionary<string, Type> AllTypes { get; } = new Dictionary<string, Type>();

        /// <summary>
        /// The groups of entities the drawing shows.
        /// </summary>
        public List<ShowGroup> showlist { get; set; } = new List<ShowGroup>();

        public IImportFile Read(string path)
        {
            var dxf = new Dxf();
            return dxf.Populate(path) ? dxf : null;
        }

        public IImportFile Read(Stream stream)
        {
            var dxf = new Dxf();
            return dxf.Populate(stream) ? dxf : null;
        }

        public bool Populate(string path)
        {
            if (!File.Exists(path))
                throw new FileNotFoundException("DXF file not found", path);
            using (var stream = File.OpenRead(path))
                return Populate(stream);
        }

        public bool Populate(Stream stream)
        {
            showlist = new List<ShowGroup>();
            return stream != null;
        }
    }
}

namespace Sydevan.CAM.DXF.Entities
{
    /// <summary>
    /// Entities of a drawing shown together.
    /// </summary>
    public class ShowGroup
    {
        public List<netDxf.Entities.EntityObject> allItems { get; set; } = new List<netDxf.Entities.EntityObject>();
    }
}
