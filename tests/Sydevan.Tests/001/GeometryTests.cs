/*
 * Exercises the CAM geometry helpers through xUnit facts. The first facts cover side mapping, side
 * positioning and orientation checks in DrawHelper, and bulge values read from optimizer draw
 * records. The middle facts build milling paths from FakeGeo elements, given by start and end
 * coordinates with an optional bulge and depth. They run the path-editing extension methods, each
 * called with the operation, mill and element types as type arguments. The last facts check
 * polyline offsets and boolean operations by comparing enclosed areas, computed with a local
 * shoelace helper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sydevan.CAM.Common;
using Sydevan.CAM.Common.Entities;
using Sydevan.CAM.Common.Extensions;
using Sydevan.CAM.Utilities.Algebra;
using Sydevan.CAM.Utilities.Geometry;
using Sydevan.Tools.Polyline;
using Sydevan.XML;
using Xunit;

namespace Sydevan.Tests._001
{
  public class GeometryTests
  {
    [Fact]
    public void SidesMapAndPositionsTurn()
    {
      // The side map sends 0, 1 and 2 to 2, 0 and 1, and leaves 5 unchanged.
      Assert.Equal(new[] { 2, 0, 1, 5 }, new[] { 0, 1, 2, 5 }.Select(DrawHelper.SydevanMapOpside));
      // For a 10×5×3 part on TopEdge with zero offsets, the coordinates come back negated as (-10,
      // -5), with plane -3 and anchor 2. RightEdge gives anchor 4 instead.
      var (cords, zPlane, anchor) = DrawHelper.GetPositionOnSide(10, 5, 3, Side.TopEdge, 0, 0, 0);
      Assert.Equal((-10d, -5d, -3d, 2), (cords.X, cords.Y, zPlane, anchor));
      Assert.Equal(4, DrawHelper.GetPositionOnSide(10, 5, 3, Side.RightEdge, 0, 0, 0).anchor);
      // GetSide classifies a direction: +X gives 4, -Y gives 1 and +Z gives 5. A diagonal in the
      // XY plane matches none of these and gives 0.
      Assert.Equal(new[] { 4, 1, 5, 0 }, new[] { DrawHelper.GetSide(1, 0, 0), DrawHelper.GetSide(0, -1, 0), DrawHelper.GetSide(0, 0, 1), DrawHelper.GetSide(1, 1, 0) });
      Assert.Equal(2, DrawHelper.GetSideNormal(1, 0, 0));
      // A vector mostly along Z with a small X tilt still resolves to MainFace. With a tolerance
      // of 0.1, a 45° XY diagonal is close to no side and throws.
      Assert.Equal(Side.MainFace, DrawHelper.GetSideByVector(new Vector3(0.1, 0, 1)));
      Assert.Equal(Side.BackFace, DrawHelper.GetSideBasedOnAxisAngles(0, 180));
      Assert.Throws<InvalidOperationException>(() => DrawHelper.GetSideByVector(new Vector3(1, 1, 0), 0.1));
    }

    [Fact]
    public void ClockwiseTest()
    {
      // Walking (0,0), (0,1), (1,1), (1,0) turns clockwise in a Y-up frame, so the reversed list
      // is not clockwise. Two points enclose no area and also report false.
      var square = new[] { new Vector2(0, 0), new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 0) };
      Assert.True(DrawHelper.IsClockWise(square));
      Assert.False(DrawHelper.IsClockWise(square.Reverse()));
      Assert.False(DrawHelper.IsClockWise(new Vector2(0, 0), new Vector2(1, 1)));
    }

    [Fact]
    public void DrawItemsGiveCoordinatesAndBulge()
    {
      // The expected values match a chord of 10. With radius 5 the arc is a semicircle, so the
      // bulge is ±1, with the sign taken from DIR. With radius 10 the short arc spans π/3, so the
      // large clockwise arc sweeps 2π−π/3 and its bulge is −tan(sweep/4).
      var arc = new SydevanOptimizerProjectResultPartDraw { FUNCTNAME = "ARC", X = "0", Y = "0", LENGTH = "10", WIDTH = "0", RADIUS = "5", DIR = (int)Direction.CounterClockwise };
      Assert.Equal(1, arc.GetBulge(), 9);
      arc.DIR = (int)Direction.ClockWise;
      Assert.Equal(-1, arc.GetBulge(), 9);
      arc.RADIUS = "10";
      arc.DIR = (int)Direction.ClockWiseLarge;
      Assert.Equal(-Math.Tan((2 * Math.PI - Math.PI / 3) / 4), arc.GetBulge(), 9);
      // A LINE record has bulge 0 even with RADIUS and DIR set. An unset coordinate reads as 0,
      // and non-numeric text throws InvalidCastException.
      Assert.Equal(0, new SydevanOptimizerProjectResultPartDraw { FUNCTNAME = "LINE", RADIUS = "5", DIR = 1 }.GetBulge());
      Assert.Equal(0, new SydevanOptimizerProjectResultPartDraw().GetX());
      Assert.Throws<InvalidCastException>(() => new SydevanOptimizerProjectResultPartDraw { Y = "abc" }.GetY());
    }

    /// <summary>
    /// Builds a 10×10 square whose bottom edge is split at x=5, giving five elements, all at depth
    /// z.
    /// </summary>
    private static FakeMill Square(double z = 0) => new FakeMill(
      new FakeGeo(0, 0, 5, 0, depth: z), new FakeGeo(5, 0, 10, 0, depth: z), new FakeGeo(10, 0, 10, 10, depth: z),
      new FakeGeo(10, 10, 0, 10, depth: z), new FakeGeo(0, 10, 0, 0, depth: z));

    [Fact]
    public void AutoCloseAddsTheClosingElementWithItsDepths()
    {
      // The open path runs (0,0)→(10,0)→(10,10). Closing it should take StartDepth 2 from the
      // first element and Depth 5 from the last, and use the argument 0.5 as the bulge.
      var mill = new FakeMill(new FakeGeo(0, 0, 10, 0, depth: 3) { StartDepth = 2 }, new FakeGeo(10, 0, 10, 10, depth: 5));

      mill.AutoClose<FakeOperation, FakeMill, FakeGeo>(0.5);

      var closing = mill.Path.Last();
      Assert.Equal(3, mill.Path.Count);
      Assert.Equal((10d, 10d, 0d, 0d), (closing.StartPoint.X, closing.StartPoint.Y, closing.EndPoint.X, closing.EndPoint.Y));
      Assert.Equal((2d, 5d, 0.5), (closing.StartDepth.Value, closing.Depth, closing.Bulge));
      // The path is already closed now, so a second call adds nothing.
      mill.AutoClose<FakeOperation, FakeMill, FakeGeo>();
      Assert.Equal(3, mill.Path.Count);
    }

    [Fact]
    public void ChangeOrderKeepsThePathForStandardAndOpenPaths()
    {
      var square = Square();
      // Standard ordering returns the same mill instance as its single result. An open path is
      // left as it is even under CenterLongestLine, and a SplitMethodPtp value throws
      // NotSupportedException.
      Assert.Same(square, square.ChangeOrder<FakeOperation, FakeMill, FakeGeo>(SplitMethods.Standard).Single());
      var open = new FakeMill(new FakeGeo(0, 0, 5, 0), new FakeGeo(5, 0, 5, 5));
      Assert.Same(open, open.ChangeOrder<FakeOperation, FakeMill, FakeGeo>(SplitMethods.CenterLongestLine).Single());
      Assert.Equal(2, open.Path.Count);
      Assert.Throws<NotSupportedException>(() => square.ChangeOrder<FakeOperation, FakeMill, FakeGeo>(SplitMethodPtp.Standard));
    }

    [Fact]
    public void CollinearElementsAreMerged()
    {
      var square = Square();

      // The two bottom pieces 0→5 and 5→10 merge into 0→10, so five elements become four.
      // CreateClosedPath then repeats the start vertex at the end.
      square.RemoveColinear<FakeOperation, FakeMill, FakeGeo>(false);

      Assert.Equal(4, square.Path.Count);
      Assert.Equal((0d, 0d, 10d, 0d), (square.Path[0].StartPoint.X, square.Path[0].StartPoint.Y, square.Path[0].EndPoint.X, square.Path[0].EndPoint.Y));
      Assert.Equal(new double[] { 0, 0, 10, 0, 10, 10, 0, 10, 0, 0 }, square.CreateClosedPath<FakeOperation, FakeMill, FakeGeo>().SelectMany(v => new[] { v.X, v.Y }));
    }

    [Fact]
    public void MergeAcrossTheStartKeepsTheWholeOutline()
    {
      // A closed square whose path starts in the middle of its bottom edge, which is split in three.
      var mill = new FakeMill(
        new FakeGeo(5, 0, 7, 0), new FakeGeo(7, 0, 10, 0), new FakeGeo(10, 0, 10, 10),
        new FakeGeo(10, 10, 0, 10), new FakeGeo(0, 10, 0, 0), new FakeGeo(0, 0, 5, 0));

      // Passing true lets merging wrap across the path start. The pieces 5→7, 7→10 and 0→5 become
      // a single 0→10, and the result begins with that edge.
      mill.RemoveColinear<FakeOperation, FakeMill, FakeGeo>(true);

      Assert.Equal(new double[] { 0, 0, 10, 0, 10, 0, 10, 10, 10, 10, 0, 10, 0, 10, 0, 0 },
        mill.Path.SelectMany(g => new[] { g.StartPoint.X, g.StartPoint.Y, g.EndPoint.X, g.EndPoint.Y }));
    }

    [Fact]
    public void LargeArcsAreSplitInHalves()
    {
      // Bulge 2 on a chord of 10 sweeps 4·atan(2), about 254°, so each half gets bulge
      // tan(atan(2)/2). The arc's midpoint lies at sagitta bulge·chord/2 = 10 from the chord,
      // hence (5, -10).
      var mill = new FakeMill(new FakeGeo(0, 0, 10, 0, bulge: 2), new FakeGeo(10, 0, 0, 0));

      mill.SplitLargeArcs<FakeOperation, FakeMill, FakeGeo>();

      Assert.Equal(3, mill.Path.Count);
      var (first, second) = (mill.Path[0], mill.Path[1]);
      Assert.Equal(Math.Tan(Math.Atan(2) / 2), first.Bulge, 9);
      Assert.Equal(first.Bulge, second.Bulge, 9);
      Assert.True(Vector2.Equals(first.EndPoint, second.StartPoint, 1e-9));
      Assert.Equal((5d, -10d), (Math.Round(first.EndPoint.X, 9), Math.Round(first.EndPoint.Y, 9)));
      Assert.Equal((10d, 0d), (second.EndPoint.X, second.EndPoint.Y));

      // A single arc of bulge 0.5 is approximated by two elements.
      var approximated = new FakeMill(new FakeGeo(0, 0, 10, 0, bulge: 0.5)).ApproximateArcs<FakeOperation, FakeMill, FakeGeo>();
      Assert.Equal(2, approximated.Path.Count);
    }

    [Fact]
    public void PathVerticesSkipEmptyLinesAndEndOnTheLastPoint()
    {
      // The zero-length middle line yields no vertex. Each vertex carries the bulge of the element
      // that starts there, and the final point (20,0) repeats the last bulge of 1.
      var mill = new FakeMill(new FakeGeo(0, 0, 10, 0), new FakeGeo(10, 0, 10, 0), new FakeGeo(10, 0, 20, 0, bulge: 1));

      var vertices = mill.GetPathVertices<FakeOperation, FakeMill, FakeGeo>();

      Assert.Equal(new double[] { 0, 0, 0, 10, 0, 1, 20, 0, 1 }, vertices.SelectMany(v => new[] { v.X, v.Y, v.Bulge }));
      Assert.Empty(new FakeMill().GetPathVertices<FakeOperation, FakeMill, FakeGeo>());
    }

    /// <summary>
    /// Corners go counterclockwise (Y up) unless clockwise reverses them. The first corner is not
    /// repeated at the end.
    /// </summary>
    private static List<PolyLineVertex> Rect(double x1, double y1, double x2, double y2, bool clockwise = false)
    {
      var points = new List<PolyLineVertex> { new(x1, y1), new(x2, y1), new(x2, y2), new(x1, y2) };
      if (clockwise)
        points.Reverse();
      return points;
    }

    /// <summary>
    /// Shoelace sum with wrap-around indexing. Taking the absolute value makes orientation
    /// irrelevant, so Rect(0,0,10,10) gives 100 either way.
    /// </summary>
    private static double Area(List<PolyLineVertex> p) => Math.Abs(Enumerable.Range(0, p.Count).Sum(i => p[i].X * p[(i + 1) % p.Count].Y - p[(i + 1) % p.Count].X * p[i].Y)) / 2;

    [Fact]
    public void OffsetGoesInwardForBothOrientations()
    {
      var ccw = Rect(0, 0, 10, 10);
      // Adds a collinear midpoint on the bottom edge. The offset call removes it from the list
      // itself, which is why ccw.Count is 4 afterwards.
      ccw.Insert(1, new PolyLineVertex(5, 0));

      var inner = ccw.OffsetValidatedPath(isClockwise: false, isClosed: true, offset: 1, allowRoundedCorners: false);
      var innerCw = Rect(0, 0, 10, 10, true).OffsetValidatedPath(isClockwise: true, isClosed: true, offset: 1, allowRoundedCorners: false);

      Assert.Equal(4, ccw.Count);
      // An inward offset of 1 turns the 10×10 square into 8×8 = 64 for both orientations, with
      // every X between 1 and 9.
      Assert.Equal(64, Area(inner), 6);
      Assert.Equal(64, Area(innerCw), 6);
      Assert.All(inner.Concat(innerCw), v => Assert.InRange(v.X, 1 - 1e-6, 9 + 1e-6));
      Assert.Empty(new List<PolyLineVertex>().OffsetValidatedPath(isClosed: true, offset: 1));

      // The open corner (0,0)-(10,0)-(10,10) is shifted 1 toward the inside of its turn, to
      // (0,1)-(9,1)-(9,10).
      var open = new List<PolyLineVertex> { new(0, 0), new(10, 0), new(10, 10) }.OffsetValidatedSections(false, false, 1).Single();
      Assert.Equal(new double[] { 0, 1, 9, 1, 9, 10 }, open.SelectMany(v => new[] { Math.Round(v.X, 9), Math.Round(v.Y, 9) }));
    }

    [Fact]
    public void IslandsGrowWhileTheOutlineShrinks()
    {
      // The third polyline has a single vertex. The call drops it from the list, leaving two.
      var polylines = new List<Polyline<PolyLineVertex>> { new(Rect(0, 0, 20, 20)), new(Rect(5, 5, 15, 15)), new(new[] { new PolyLineVertex(1, 1) }) };

      var (outlines, holes) = polylines.OffsetValidatedPaths(true, 1);

      Assert.Equal(2, polylines.Count);
      // The outline shrinks to 18×18. The 10×10 island grows with rounded corners: 100 + 4·10 + π
      // ≈ 143.14, which is below the sharp-cornered 144.
      Assert.Equal(18 * 18, Area(outlines.Single()), 6);
      Assert.True(Area(holes.Single()) > 12 * 12 - 1 && Area(holes.Single()) < 12 * 12);
    }

    [Fact]
    public void BooleanOperationsOfOutlines()
    {
      // Two 10×10 squares overlapping in a 5×5 corner give a union of 100 + 100 − 25 = 175 and an
      // intersection of 25.
      var (union, unionHoles) = Rect(0, 0, 10, 10).ValidatedBooleanOperation(Rect(5, 5, 15, 15), BooleanOperation.Union);
      var (cut, _) = Rect(0, 0, 10, 10).ValidatedBooleanOperation(Rect(5, 5, 15, 15), BooleanOperation.Intersection);
      var (ring, ringHoles) = Rect(0, 0, 10, 10).ValidatedBooleanOperation(Rect(2, 2, 8, 8), BooleanOperation.Difference);

      Assert.Equal(175, Area(union.Single()), 6);
      Assert.Empty(unionHoles);
      Assert.Equal(25, Area(cut.Single()), 6);
      // The difference keeps the full 100 outline and reports the removed 6×6 square as a hole of
      // 36. A null second outline yields no outlines.
      Assert.Equal(36, Area(ringHoles.Single()), 6);
      Assert.Equal(100, Area(ring.Single()), 6);
      Assert.Empty(Rect(0, 0, 1, 1).ValidatedBooleanOperation(null, BooleanOperation.Union).Item1);
    }
  }
}
