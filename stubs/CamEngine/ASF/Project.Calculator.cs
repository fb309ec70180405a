// Stand-in for the saw manufacturing project (Sydevan.ASF.Manufacturing): what the front end's ASF calculator shows of
// it - the optimization type, the layouts with their sheets and cuts, and the parts of each material.
using System.Collections.Generic;
using System.Linq;

namespace Sydevan.ASF.Manufacturing
{
    public partial class Project
    {
        public ProjectSettings Settings { get; set; } = new ProjectSettings();

        public Layouts layouts { get; set; } = new Layouts();

        public Materials Materials { get; set; } = new Materials();
    }

    /// <summary>
    /// R2 and R2_nonROT cut rectangles (with and without rotating the parts), R3 nests true shapes.
    /// </summary>
    public enum OptimizationType
    {
        R2,
        R2_nonROT,
        R3
    }

    public class ProjectSettings
    {
        public OptimizationType optimizationType { get; set; }
    }

    public struct RectangleD
    {
        public double X { get; set; }

        public double Y { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }

        public override string ToString() => $"{X};{Y} {Width}x{Height}";
    }

    public struct PointD
    {
        public double X { get; set; }

        public double Y { get; set; }

        public override string ToString() => $"{X};{Y}";
    }

    /// <summary>
    /// A node of a 2D layout's cutting tree: the leaves are the pieces cut out.
    /// </summary>
    public interface ITreeModel
    {
        RectangleD rect { get; }

        IEnumerable<ITreeModel> Children { get; }
    }

    public class Sheet
    {
        public int Id { get; set; }
    }

    public class Sheet2D : Sheet
    {
        public double Length { get; set; }

        public double Width { get; set; }
    }

    public abstract class Layout
    {
        public int id { get; set; }

        public Sheet FirstSheet { get; set; }
    }

    public class Cut2D : ITreeModel
    {
        public RectangleD rect { get; set; }

        public List<Cut2D> Cuts { get; set; } = new List<Cut2D>();

        IEnumerable<ITreeModel> ITreeModel.Children => Cuts;
    }

    public class Layout2D : Layout, ITreeModel
    {
        public RectangleD rect { get; set; }

        public List<Cut2D> Cuts { get; set; } = new List<Cut2D>();

        IEnumerable<ITreeModel> ITreeModel.Children => Cuts;
    }

    public class CutTrueShape
    {
        public PointD coordinate { get; set; }
    }

    public class LayoutTrueShape : Layout
    {
        public List<CutTrueShape> cuts { get; set; } = new List<CutTrueShape>();
    }

    public class Layouts
    {
        public Dictionary<int, Layout2D> Sheet { get; set; } = new Dictionary<int, Layout2D>();

        public Dictionary<int, LayoutTrueShape> TrueShape { get; set; } = new Dictionary<int, LayoutTrueShape>();

        public IEnumerable<Layout> GetAll() => Sheet.Values.Cast<Layout>().Concat(TrueShape.Values);
    }

    public class Part
    {
        public int Id { get; set; }

        public string Name { get; set; }
    }

    public class Part2D : Part
    {
        public List<PartDraw2.Operations.Operation> Operations { get; set; } = new List<PartDraw2.Operations.Operation>();
    }

    public class Material
    {
        public List<Part> Parts { get; set; } = new List<Part>();

        public IEnumerable<Part> GetParts() => Parts;
    }

    public class Materials
    {
        public Dictionary<string, Material> Sheet { get; set; } = new Dictionary<string, Material>();
    }
}

namespace Sydevan.ASF.Manufacturing.PartDraw2.Operations
{
    /// <summary>
    /// An operation drawn on a part (a drill, a groove ...), known by its type.
    /// </summary>
    public class Operation
    {
        public string Type { get; set; }
    }
}
