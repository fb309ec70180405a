/*
 * Reorders and reshapes milling paths built from lines and arcs, where each arc is described by
 * its bulge. ChangeOrder chooses a split element in one of three ways: the longest straight line,
 * the element at a bounding-box corner picked by the closest side, or the element starting nearest
 * the origin. It may cut that element in two, then hands it to SplitOnGeoPath, which builds the
 * resulting mills. The helpers merge collinear neighbours, close open paths, split arcs whose
 * bulge exceeds 1, and turn a path into polyline vertices. Most methods edit PathElements on the
 * mill itself, so callers see the changed path afterwards; ApproximateArcs works on a clone
 * instead.
 */
using Serilog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Sydevan.CAM.Common.Entities;
using Sydevan.CAM.Common.Interfaces;
using Sydevan.CAM.Utilities.Algebra;
using Sydevan.CAM.Utilities.Geometry;
using Sydevan.Tools.Math2D;

namespace Sydevan.CAM.Common.Extensions
{
    public static class IMillingExtensions
    {
        /// <summary>
        /// Returns the mill unchanged in a one-item list in four cases: the Standard method, fewer
        /// than two elements, an open path, or no split element found. halfLength and halfWidth
        /// give the centre point passed to the helpers, and distPercentage is the split fraction
        /// used only by FinishTowardsCenter.
        /// </summary>
        public static List<M> ChangeOrder<O,M,G>(this M mill, SplitMethods splitMethod,
            double halfLength = double.NaN, double halfWidth = double.NaN, double distPercentage = double.NaN, bool isClockWise=false)
            where M : class, O, IExpandedMill<G>, new()
            where G : class, O, IGeo
            where O : class, ISydevanOperation
        {
            // A null PathElements counts as zero elements through the ?? 0 fallback.
            if (splitMethod==SplitMethods.Standard || (mill.PathElements?.Count() ?? 0) < 2)
                return new List<M>() { mill };

            if (!mill.IsClosed)
            {
                Log.Warning($"Milling is not closed, so not applying split method {splitMethod}");
                return new List<M>() { mill };
            }
            G split = null;

            if(splitMethod== SplitMethods.CenterLongestLine || splitMethod == SplitMethods.CenterInnerLongestLine)
            {
                // This call can replace mill.PathElements with a copy whose collinear runs are
                // merged, so the index lookup below must run after it.
                split = mill.getLongestLine<O,M,G>(useCenterOne:  splitMethod == SplitMethods.CenterInnerLongestLine, cx:halfLength, cy:halfWidth);
                if (split == null)
                    return new List<M>() { mill };
                // The line is cut at its midpoint and the second half becomes the split element,
                // so the reordered path starts in the middle of the longest line.
                var splitLine = split.SplitInTwo<O,G>(0.5);
                // The split element must still be found in the current path; if it is not, the
                // path and the chosen element disagree and an exception is thrown rather than
                // editing the wrong position.
                int splitIndex = mill.IndexOf(split);
                if (splitIndex < 0)
                    throw new InvalidDataException("Could not find the index of the path element");
                mill.RemoveAt(splitIndex);
                mill.InsertRange(splitIndex, splitLine);
                split = splitLine[1];
            }
            else if (splitMethod == SplitMethods.FinishTowardsCenter)
            {
                // Collinear runs are merged first, with the start point allowed to move, so the
                // chosen element covers a whole straight edge instead of one fragment of it.
                mill.RemoveColinear<O,M,G>(true);
                split = mill.getClosestToCenter<O,M,G>(halfLength, halfWidth, isClockWise);
                if (split == null)
                    return new List<M>() { mill };
                // distPercentage defaults to NaN and is passed through unchanged, so callers
                // choosing FinishTowardsCenter are expected to supply it.
                var splitLine = split.SplitInTwo<O,G>(distPercentage);
                int splitIndex = mill.IndexOf(split);
                if (splitIndex < 0)
                    throw new InvalidDataException("Could not find the index of the path element");
                mill.RemoveAt(splitIndex);
                mill.InsertRange(splitIndex, splitLine);
                split = splitLine[1];
            }
            else if(splitMethod == SplitMethods.Corner)
            {
                // Corner does not cut any element; the path is simply split at the element whose
                // start point lies closest to (0,0).
                split = mill.getClosestToOrigin<O,M,G>();
            }

            if(split!=null)
                return mill.SplitOnGeoPath<O,M,G>(split);

            return new List<M>() { mill };
        }

        /// <summary>
        /// Maps the two supported point-to-point methods onto the general overload, leaving its
        /// centre and fraction parameters at their NaN defaults; any other value throws
        /// NotSupportedException.
        /// </summary>
        public static List<M> ChangeOrder<O,M,G>(this M mill, SplitMethodPtp splitMethod)
            where M : class, O, IExpandedMill<G>, new()
            where G : class, O, IGeo
            where O : class, ISydevanOperation
            {
                switch (splitMethod)
                {
                    case SplitMethodPtp.Corner:
                        return ChangeOrder<O,M,G>(mill, SplitMethods.Corner);
                    case SplitMethodPtp.CenterLongestLine:
                        return ChangeOrder<O,M,G>(mill, SplitMethods.CenterLongestLine);
                    default:
                        throw new NotSupportedException($"Split method {splitMethod} is not supported for PTP machines");
                }
            }

        private static G getLongestLine<O,M,G>(this M mill, bool useCenterOne, double cx, double cy)
            where M : class, O, IBasicMill<G>, new()
            where G : class, O, IGeo
            where O : class, ISydevanOperation
        {
            if (mill.PathElements?.Where(el => el.IsStraight)?.Count() < 1)
                return null;
            // The merge runs on a clone, and its result is copied back only if at least one
            // element survives, so the mill is never left with an empty path by this step.
            var workingMill = mill.Clone() as M;
            workingMill.RemoveColinear<O,M,G>(true);
            if (workingMill.PathElements.Count() > 0)
                mill.PathElements = workingMill.PathElements;

            if (!useCenterOne)
            {
                return mill.PathElements?.Where(el => el.IsStraight).OrderByDescending(x => x.Distance).FirstOrDefault();
            }
            else
            {
                // Equal lengths are broken by the squared distance from the line's midpoint to
                // (cx, cy). For example, two 50-long lines with midpoints (10,0) and (40,0) and a
                // centre of (50,0) give 1600 and 100, so the second line is returned.
                return mill.PathElements?.Where(el => el.IsStraight).OrderByDescending(x => x.Distance)
                    .ThenBy(line => MathHelper.CalcDistanceSquared(
                        (line.StartPoint.X + line.EndPoint.X) / 2, (line.StartPoint.Y + line.EndPoint.Y) / 2,
                        cx, cy)).FirstOrDefault();
            }
        }

        /// <summary>
        /// Doubles the centre to get the far extents passed to getClosestSide. It then returns the
        /// first element whose start point sits exactly at a bounding-box corner of all start
        /// points; the side and the clockWise flag choose which corner. It returns null when no
        /// element starts exactly there.
        /// </summary>
        private static G getClosestToCenter<O,M,G>(this M mill, double centerX, double centerY, bool clockWise = false)
            where M : class, O, IBasicMill<G>, new()
            where G : class, O, IGeo
            where O : ISydevanOperation
        {
            if (!(mill?.PathElements?.Any() ?? false))
                return null;
            switch (mill.getClosestSide<O,M,G>(centerX * 2, centerY * 2))
            {
                // TopEdge selects the lowest start Y, paired with the largest start X when
                // clockwise and the smallest otherwise.
                case Side.TopEdge:
                    return mill.PathElements.FirstOrDefault(x =>
                        x.StartPoint.Y == mill.PathElements.Min(geo => geo.StartPoint.Y) &&
                        x.StartPoint.X == (clockWise
                            ? (mill.PathElements.Max(geo => geo.StartPoint.X))
                            : (mill.PathElements.Min(geo => geo.StartPoint.X))));
                case Side.RightEdge:
                    return mill.PathElements.FirstOrDefault(x =>
                        x.StartPoint.X == mill.PathElements.Min(geo => geo.StartPoint.X) &&
                        x.StartPoint.Y == (clockWise
                            ? (mill.PathElements.Min(geo => geo.StartPoint.Y))
                            : (mill.PathElements.Max(geo => geo.StartPoint.Y))));
                case Side.LeftEdge:
                    return mill.PathElements.FirstOrDefault(x =>
                        x.StartPoint.X == mill.PathElements.Max(geo => geo.StartPoint.X) &&
                        x.StartPoint.Y == (clockWise
                            ? (mill.PathElements.Max(geo => geo.StartPoint.Y))
                            : (mill.PathElements.Min(geo => geo.StartPoint.Y))));
                // MainFace, BottomEdge and any other value select the highest start Y.
                case Side.MainFace:
                case Side.BottomEdge:
                default:
                    return mill.PathElements.FirstOrDefault(x =>
                        x.StartPoint.Y == mill.PathElements.Max(geo => geo.StartPoint.Y) &&
                        x.StartPoint.X == (clockWise
                            ? (mill.PathElements.Min(geo => geo.StartPoint.X))
                            : (mill.PathElements.Max(geo => geo.StartPoint.X))));
            }
        }

        /// <summary>
        /// Compares four values and returns the side of the smallest: the lowest start X, the
        /// lowest start Y, and the smallest gaps lpx - X and lpy - Y. Ties resolve in the order
        /// Bottom, Left, Right, Top. Example: start X from 10 to 90, Y from 5 to 40, lpx 100 and
        /// lpy 50 give minX 10, distToTop 10, minY 5 and distToRight 10, so BottomEdge wins.
        /// </summary>
        private static Side getClosestSide<O,M,G>(this M mill, double lpx, double lpy)
            where M : class, O, IBasicMill<G>, new()
            where G : class, O, IGeo
            where O : ISydevanOperation
        {
            // With no elements this returns MainFace, which getClosestToCenter treats like
            // BottomEdge.
            if (!(mill?.PathElements?.Any() ?? false))
                return Side.MainFace;
            var minX = mill.PathElements.Min(x => x.StartPoint.X);
            var distToTop = mill.PathElements.Min(x => lpy - x.StartPoint.Y);
            var distToRight = mill.PathElements.Min(x => lpx - x.StartPoint.X);
            var minY = mill.PathElements.Min(x => x.StartPoint.Y);

            var m = new List<double>() { minX, distToTop, minY, distToRight }.Min();
            if (m == minY)
                return Side.BottomEdge;
            if (m == minX)
                return Side.LeftEdge;
            if (m == distToRight)
                return Side.RightEdge;
            return Side.TopEdge;
        }

        private static G getClosestToOrigin<O,M,G>(this M mill)
            where M : class, O, IBasicMill<G>, new()
            where G : class, O, IGeo 
            where O : ISydevanOperation
        {
            if (!(mill?.PathElements?.Any() ?? false))
                return null;
            // Squared distances avoid a square root. The exact comparison below holds because the
            // same expression is recomputed, and ties go to the first element in path order.
            double minDist = mill.PathElements.Min(el => el.StartPoint.X * el.StartPoint.X +
                                                             el.StartPoint.Y * el.StartPoint.Y);
            return mill.PathElements.FirstOrDefault(el =>
                (el.StartPoint.X * el.StartPoint.X + el.StartPoint.Y * el.StartPoint.Y) == minDist);
        }

        /// <summary>
        /// Walks adjacent pairs. When a pair is collinear, the later element is stretched back to
        /// cover the earlier one, using the earlier element's start and its X/Y extent, and the
        /// earlier element is dropped; otherwise the earlier element is kept as is.
        /// </summary>
        public static void RemoveColinear<O,M,G>(this M mill, bool allowStartPointChange)
            where M : class, O, IBasicMill<G>, new()
            where G : class, O, IGeo
            where O : class, ISydevanOperation
        {
            // Paths with fewer than two elements are left untouched.
            if (mill.PathElements.Count() < 2)
                return;
            var newPath = new List<G>();
            for (int i = 1; i < mill.PathElements.Count(); i++)
            {
                G prevItem = mill.PathElements.ElementAt(i - 1);
                G item = mill.PathElements.ElementAt(i);
                if (MathHelper.AreCollinear(prevItem.StartPoint, prevItem.Bulge, prevItem.EndPoint,
                    item.Bulge, item.EndPoint))
                {
                    item.SetStartPoint(prevItem.StartPoint);
                    item.SetEndPoint(new Vector2(item.EndPoint.X + prevItem.DistanceX, item.EndPoint.Y + prevItem.DistanceY));
                }
                else
                    newPath.Add(prevItem);
            }
            // Handles the wrap-around of a closed path. If the last element continues straight
            // into the first kept one, the first absorbs it and the path's start point moves back
            // to the last element's start; otherwise the last element is appended as it is.
            if (allowStartPointChange)
            {
                var lastItem = mill.PathElements.Last();
                // If every pair merged, newPath is empty and the first original element is used
                // instead.
                var firstItem = newPath.FirstOrDefault() ?? mill.PathElements.First();
                if (MathHelper.AreCollinear(lastItem.StartPoint, lastItem.Bulge, lastItem.EndPoint, firstItem.Bulge, firstItem.EndPoint))
                {
                    // The first element keeps its end point, so it spans the last one too.
                    var firstEnd = new Vector2(firstItem.EndPoint);
                    firstItem.MoveStartPoint(lastItem.StartPoint);
                    firstItem.SetEndPoint(firstEnd);
                }
                else
                    allowStartPointChange = false;
            }
            if (!allowStartPointChange)
                newPath.Add(mill.PathElements.Last());
            Log.Debug($"Removed {mill.PathElements.Count() - newPath.Count} elements from pocket milling {mill.ID} due to collinearity");
            // An empty result is only logged; PathElements is still replaced by it.
            if (newPath.Count<1)
            {
                Log.Warning($"All the elements were removed from the milling");
            }
            mill.PathElements = newPath;
        }

        /// <summary>
        /// Adds one element from the path's end point back to its start point with the given bulge.
        /// Its start depth comes from the first element's StartDepth or Depth and its end depth
        /// from the last element's Depth, each falling back to 0. Returns the same instance so
        /// calls can be chained.
        /// </summary>
        public static M AutoClose<O,M,G>(this M mill, double bulge = 0)
            where M : class, O, IBasicMill<G>
            where G : class, O, IGeo
            where O : class, ISydevanOperation
        {
            if (!mill.IsClosed)
                mill.AddGeo(mill.EndPoint, mill.StartPoint, bulge: bulge, startDepth: mill.PathElements?.First()?.StartDepth ?? mill.PathElements?.First()?.Depth ?? 0, endDepth: mill.PathElements?.Last()?.Depth ?? 0);
            return mill;
        }

        /// <summary>
        /// Under the polyline bulge convention, a bulge magnitude above 1 means an arc sweeping
        /// more than a half circle; each such arc is replaced in place by the two arcs from
        /// SplitArcInTwo.
        /// </summary>
        public static void SplitLargeArcs<O,M,G>(this M mill)
            where M : class, O, IBasicMill<G>, new()
            where G : class, O, IGeo
            where O : class, ISydevanOperation
        {
            for (int i = 0; i < mill.PathElements.Count(); i++)
            {
                var item = mill.PathElements.ElementAt(i);
                if (Math.Abs(item.Bulge) > 1)
                {
                    mill.RemoveAt(i);
                    mill.InsertRange(i, (item.AsInterfaceOperation() as InterfaceArc).SplitArcInTwo().Select(iArc => iArc.GetWrappedObject() as G));
                    // Together with the loop increment, this steps past the inserted second half
                    // instead of examining it again.
                    i++;
                }
            }
        }

        /// <summary>
        /// The source mill is left untouched and only the clone is edited. An arc with |bulge|
        /// above 1 is split and the index steps back, so the first half is examined again. Any
        /// other arc is split once and the index skips the inserted second half.
        /// </summary>
        public static M ApproximateArcs<O,M,G>(this M mill)
            where M : class, O, IBasicMill<G>
            where G : class, O, IGeo
            where O : class, ISydevanOperation
        {
            var workingMill = mill.Clone() as M;
            for (int i = 0; i < workingMill.PathElements.Count(); i++)
            {
                var item = workingMill.PathElements.ElementAt(i);
                if (!item.IsStraight)
                {

                    if (Math.Abs(item.Bulge) > 1)
                    {
                        workingMill.RemoveAt(i);
                        workingMill.InsertRange(i, (item.AsInterfaceOperation() as InterfaceArc).SplitArcInTwo().Select(iArc => iArc.GetWrappedObject() as G));
                        i--;
                    }
                    else
                    {
                        workingMill.RemoveAt(i);
                        workingMill.InsertRange(i, (item.AsInterfaceOperation() as InterfaceArc).SplitArcInTwo().Select(iArc => iArc.GetWrappedObject() as G));
                        i++;
                    }
                }
            }
            return workingMill;
        }

        /// <summary>
        /// Emits one vertex per element at its start point with its bulge, skipping zero-length
        /// straight segments. It then adds a final vertex at the last element's end point carrying
        /// that element's bulge. A null or empty path yields an empty list.
        /// </summary>
        public static List<PolyLineVertex> GetPathVertices<O,M,G>(this M mill)
            where M : class, O, IBasicMill<G>
            where G : class, O, IGeo
            where O : class, ISydevanOperation
        {
            if (!mill.PathElements?.Any() ?? true)
                return new List<PolyLineVertex>();
            List<PolyLineVertex> vertices = new List<PolyLineVertex>();
            foreach (var item in mill.PathElements.Where(el => !el.IsStraight || el.Distance > 0))
            {
                vertices.Add(getVertex<O,G>(item));
            }
            var lastElement = mill.PathElements?.Last();
            vertices.Add(new PolyLineVertex(lastElement.EndPoint.X, lastElement.EndPoint.Y, lastElement.Bulge));
            return vertices;
        }

        /// <summary>
        /// Unlike GetPathVertices, this keeps every element, including zero-length lines, and
        /// closes the list by repeating the first element's start vertex; a four-element square
        /// yields five vertices.
        /// </summary>
        public static List<PolyLineVertex> CreateClosedPath<O,M,G>(this M mill)
            where M : class, O, IBasicMill<G>, new()
            where G : class, O, IGeo
            where O : class, ISydevanOperation
        {
            if (!mill.PathElements?.Any() ?? true)
                return new List<PolyLineVertex>();
            List<PolyLineVertex> vertices = new List<PolyLineVertex>();
            foreach (var item in mill.PathElements)
            {
                vertices.Add(getVertex<O,G>(item));
            }
            vertices.Add(getVertex<O,G>(mill.PathElements.First()));
            return vertices;
        }

        /// <summary>
        /// A vertex holds an element's start point together with the bulge of the segment that
        /// leaves it.
        /// </summary>
        private static PolyLineVertex getVertex<O,G>(G item)
            where G : class, O, IGeo
            where O : class, ISydevanOperation
        {
            return new PolyLineVertex(item.StartPoint.X, item.StartPoint.Y, item.Bulge);
        }
    }
}
