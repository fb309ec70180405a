// Stand-in for the product's DXF reader (Sydevan.CAM.DXF), a CAD file converter: it reads the ENTITIES section of an
// ASCII DXF file (group code / value pairs) into one group of the netDxf stand-in's entities, LINE, CIRCLE, ARC and
// LWPOLYLINE with their layer and geometry, and skips every other entity kind; binary DXF is not read. It knows no
// entity types of its own (AllTypes is empty), as the drawing library (netDxf) is not served.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using netDxf;
using netDxf.Entities;
using netDxf.Tables;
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
            if (stream == null)
                return false;
            var group = new ShowGroup();
            showlist.Add(group);
            // The pairs of the entity being read, from its own "0" line up to the next one.
            string kind = null;
            var pairs = new List<KeyValuePair<int, string>>();
            bool inEntities = false, sectionName = false;
            using (var reader = new StreamReader(stream))
            {
                string code, value;
                while ((code = reader.ReadLine()) != null && (value = reader.ReadLine()) != null)
                {
                    int groupCode = int.Parse(code.Trim(), CultureInfo.InvariantCulture);
                    value = value.Trim();
                    if (groupCode == 0)
                    {
                        var entity = kind == null ? null : ReadEntity(kind, pairs);
                        if (entity != null)
                            group.allItems.Add(entity);
                        pairs.Clear();
                        if (value == "ENDSEC")
                            inEntities = false;
                        kind = inEntities ? value : null;
                        sectionName = value == "SECTION";
                    }
                    else if (sectionName && groupCode == 2)
                    {
                        inEntities = value == "ENTITIES";
                        sectionName = false;
                    }
                    else if (kind != null)
                        pairs.Add(new KeyValuePair<int, string>(groupCode, value));
                }
            }
            return true;
        }

        /// <summary>
        /// One entity from its group codes: 8 layer, 10/20/30 first point or centre, 11/21/31 end point, 40 radius,
        /// 50/51 start and end angle, 70 polyline flags (1 closed), 10/20 and 42 per polyline vertex. Null for the
        /// kinds that are not read.
        /// </summary>
        private static EntityObject ReadEntity(string kind, List<KeyValuePair<int, string>> pairs)
        {
            double Parse(string text) => double.Parse(text, CultureInfo.InvariantCulture);
            double Number(int code) => pairs.Where(p => p.Key == code).Select(p => Parse(p.Value)).FirstOrDefault();
            Vector3 Point(int code) => new Vector3(Number(code), Number(code + 10), Number(code + 20));
            EntityObject entity;
            switch (kind)
            {
                case "LINE":
                    entity = new Line { StartPoint = Point(10), EndPoint = Point(11) };
                    break;
                case "CIRCLE":
                    entity = new Circle { Center = Point(10), Radius = Number(40) };
                    break;
                case "ARC":
                    entity = new Arc { Center = Point(10), Radius = Number(40), StartAngle = Number(50), EndAngle = Number(51) };
                    break;
                case "LWPOLYLINE":
                    var polyline = new LwPolyline { IsClosed = ((int)Number(70) & 1) == 1 };
                    double x = 0;
                    foreach (var pair in pairs)
                    {
                        if (pair.Key == 10)
                            x = Parse(pair.Value);
                        else if (pair.Key == 20)
                            polyline.Vertexes.Add(new LwPolylineVertex { Position = new Vector2(x, Parse(pair.Value)) });
                        else if (pair.Key == 42 && polyline.Vertexes.Count > 0)
                            polyline.Vertexes[polyline.Vertexes.Count - 1].Bulge = Parse(pair.Value);
                    }
                    entity = polyline;
                    break;
                default:
                    return null;
            }
            entity.Layer = new Layer(pairs.Where(p => p.Key == 8).Select(p => p.Value).FirstOrDefault() ?? "0");
            return entity;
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
