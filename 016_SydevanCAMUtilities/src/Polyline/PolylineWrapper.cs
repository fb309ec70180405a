using System;
using System.Collections.Generic;
using System.Linq;
using Clipper2Lib;
using Sydevan.CAM.Utilities.Geometry;

namespace Sydevan.Tools.Polyline
{
    /// <summary>
    /// Offsets and boolean operations on bulge polylines. Closed paths are handed to Clipper2;
    /// arcs are flattened into chords first (within <see cref="ArcTolerance"/>), so results hold
    /// straight segments only. The offset sign follows the travel direction: a positive offset
    /// goes to the left of it.
    /// </summary>
    public static class PolylineWrapper
    {
        /// <summary>
        /// Largest distance between an arc and the chords that replace it.
        /// </summary>
        public static double ArcTolerance { get; set; } = 0.01;

        private const int Precision = 6;

        public static List<List<PolyLineVertex>> OffsetPath(List<PolyLineVertex> path, double offset, bool isClosed, bool allowRoundedCorners)
        {
            if (path == null || path.Count < 2)
                return new List<List<PolyLineVertex>>();
            if (!isClosed)
                return new List<List<PolyLineVertex>> { offsetOpen(path, offset) };
            var pathD = toPathD(path, true);
            double delta = Clipper.IsPositive(pathD) ? -offset : offset;
            var result = Clipper.InflatePaths(new PathsD { pathD }, delta, allowRoundedCorners ? JoinType.Round : JoinType.Miter, EndType.Polygon, 2.0, Precision, ArcTolerance);
            // Results keep the orientation of the input path.
            bool positive = Clipper.IsPositive(pathD);
            return result.Select(p => toVertexes(Clipper.IsPositive(p) == positive ? p : reversed(p))).ToList();
        }

        /// <summary>
        /// A single offset path: the largest one that the offset gives, or an empty list.
        /// </summary>
        public static List<PolyLineVertex> RawOffsetPath(List<PolyLineVertex> path, double offset, bool isClosed, bool allowRoundedCorners)
        {
            return OffsetPath(path, offset, isClosed, allowRoundedCorners)
                .OrderByDescending(p => Math.Abs(Clipper.Area(toPathD(p, true))))
                .FirstOrDefault() ?? new List<PolyLineVertex>();
        }

        /// <summary>
        /// Offsets closed polylines together (an outline with its islands). Item1 holds the
        /// outlines, Item2 the holes of the result.
        /// </summary>
        public static (List<List<PolyLineVertex>>, List<List<PolyLineVertex>>) OffsetPath(List<Polyline<PolyLineVertex>> polylines, double offset)
        {
            var paths = new PathsD(polylines.Where(p => p.Vertexes.Count > 1).Select(p => toPathD(p.Vertexes, true)));
            // Outlines are made counter-clockwise and islands clockwise, so a positive offset
            // moves every edge to its left: into the material between them.
            var outer = paths.OrderByDescending(p => Math.Abs(Clipper.Area(p))).FirstOrDefault();
            var oriented = new PathsD(paths.Select(p => (p == outer) == Clipper.IsPositive(p) ? p : reversed(p)));
            var result = Clipper.InflatePaths(oriented, -offset, JoinType.Round, EndType.Polygon, 2.0, Precision, ArcTolerance);
            return split(result);
        }

        /// <summary>
        /// Boolean operation between two closed polylines. Item1 holds the outlines, Item2 the
        /// holes of the result.
        /// </summary>
        public static (List<List<PolyLineVertex>>, List<List<PolyLineVertex>>) BooleanOperation(List<PolyLineVertex> first, List<PolyLineVertex> second, BooleanOperation operation)
        {
            ClipType clipType;
            switch (operation)
            {
                case Polyline.BooleanOperation.Union: clipType = ClipType.Union; break;
                case Polyline.BooleanOperation.Intersection: clipType = ClipType.Intersection; break;
                case Polyline.BooleanOperation.Difference: clipType = ClipType.Difference; break;
                default: clipType = ClipType.Xor; break;
            }
            var result = Clipper.BooleanOp(clipType, new PathsD { toPathD(first, true) }, new PathsD { toPathD(second, true) }, FillRule.NonZero, Precision);
            return split(result);
        }

        private static (List<List<PolyLineVertex>>, List<List<PolyLineVertex>>) split(PathsD result)
        {
            return (result.Where(Clipper.IsPositive).Select(toVertexes).ToList(),
                    result.Where(p => !Clipper.IsPositive(p)).Select(toVertexes).ToList());
        }

        /// <summary>
        /// One-sided offset of an open path: each segment is moved along its left normal and
        /// neighbouring segments are joined where their moved lines meet.
        /// </summary>
        private static List<PolyLineVertex> offsetOpen(List<PolyLineVertex> path, double offset)
        {
            var points = toPathD(path, false);
            // Repeated points give no direction.
            var pts = new List<PointD> { points[0] };
            foreach (var p in points.Skip(1))
                if (Math.Abs(p.x - pts[pts.Count - 1].x) > 1e-9 || Math.Abs(p.y - pts[pts.Count - 1].y) > 1e-9)
                    pts.Add(p);
            var result = new List<PolyLineVertex>();
            if (pts.Count < 2)
                return result;
            var lines = new List<(PointD a, PointD b)>();
            for (int i = 0; i < pts.Count - 1; i++)
            {
                double dx = pts[i + 1].x - pts[i].x, dy = pts[i + 1].y - pts[i].y, len = Math.Sqrt(dx * dx + dy * dy);
                double nx = -dy / len * offset, ny = dx / len * offset;
                lines.Add((new PointD(pts[i].x + nx, pts[i].y + ny), new PointD(pts[i + 1].x + nx, pts[i + 1].y + ny)));
            }
            result.Add(new PolyLineVertex(lines[0].a.x, lines[0].a.y));
            for (int i = 1; i < lines.Count; i++)
            {
                var (p1, p2) = lines[i - 1];
                var (p3, p4) = lines[i];
                double d = (p2.x - p1.x) * (p4.y - p3.y) - (p2.y - p1.y) * (p4.x - p3.x);
                if (Math.Abs(d) < 1e-12)
                {
                    result.Add(new PolyLineVertex(p3.x, p3.y));
                    continue;
                }
                double t = ((p3.x - p1.x) * (p4.y - p3.y) - (p3.y - p1.y) * (p4.x - p3.x)) / d;
                result.Add(new PolyLineVertex(p1.x + t * (p2.x - p1.x), p1.y + t * (p2.y - p1.y)));
            }
            var last = lines[lines.Count - 1].b;
            result.Add(new PolyLineVertex(last.x, last.y));
            return result;
        }

        /// <summary>
        /// The points of a bulge polyline, arcs replaced by chords. On a closed path the last
        /// vertex's bulge leads back to the first vertex.
        /// </summary>
        private static PathD toPathD(List<PolyLineVertex> path, bool isClosed)
        {
            var result = new PathD();
            int count = path.Count;
            // A closing vertex that repeats the first one is dropped.
            if (isClosed && count > 2 && Math.Abs(path[0].X - path[count - 1].X) < 1e-9 && Math.Abs(path[0].Y - path[count - 1].Y) < 1e-9)
                count--;
            for (int i = 0; i < count; i++)
            {
                var v = path[i];
                result.Add(new PointD(v.X, v.Y));
                bool hasNext = i < count - 1 || isClosed;
                if (!hasNext || Math.Abs(v.Bulge) < 1e-9)
                    continue;
                var next = path[(i + 1) % count];
                if (i == count - 1 && count < path.Count)
                    next = path[path.Count - 1];
                addArc(result, v, next);
            }
            return result;
        }

        private static void addArc(PathD result, PolyLineVertex start, PolyLineVertex end)
        {
            double dx = end.X - start.X, dy = end.Y - start.Y, chord = Math.Sqrt(dx * dx + dy * dy);
            if (chord < 1e-12)
                return;
            double b = start.Bulge;
            double h = chord * (1 - b * b) / (4 * b);
            double cx = (start.X + end.X) / 2 - dy / chord * h, cy = (start.Y + end.Y) / 2 + dx / chord * h;
            double r = Math.Sqrt((start.X - cx) * (start.X - cx) + (start.Y - cy) * (start.Y - cy));
            double sweep = 4 * Math.Atan(b);
            double a0 = Math.Atan2(start.Y - cy, start.X - cx);
            double step = ArcTolerance < r ? 2 * Math.Acos(1 - ArcTolerance / r) : Math.PI / 4;
            int n = Math.Min(1024, Math.Max(2, (int)Math.Ceiling(Math.Abs(sweep) / step)));
            for (int k = 1; k < n; k++)
            {
                double a = a0 + sweep * k / n;
                result.Add(new PointD(cx + r * Math.Cos(a), cy + r * Math.Sin(a)));
            }
        }

        private static PathD reversed(PathD path)
        {
            var copy = new PathD(path);
            copy.Reverse();
            return copy;
        }

        private static List<PolyLineVertex> toVertexes(PathD path)
        {
            return path.Select(p => new PolyLineVertex(p.x, p.y)).ToList();
        }
    }
}
