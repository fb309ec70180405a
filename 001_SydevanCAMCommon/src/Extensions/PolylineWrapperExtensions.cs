/*
 * Wraps the PolylineWrapper offset and boolean calls with a cleanup pass on each side. Each public
 * method runs PreProcessInput on its input, which removes collinear points, splits arcs whose
 * bulge magnitude is above 1 and drops a duplicate closing arc vertex. It then calls the wrapper
 * and runs PostProcessOutput on each result, which patches NaN bulges, drops NaN positions,
 * removes collinear points and trims a repeated closing pair. Input lists are changed in place.
 * Except for OffsetValidatedPaths, null or empty input returns empty results without calling the
 * wrapper.
 */
using Sydevan.CAM.Common.Entities;
using Sydevan.CAM.Utilities.Algebra;
using Sydevan.CAM.Utilities.Geometry;
using Sydevan.Tools.Math2D;
using Sydevan.Tools.Polyline;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Sydevan.CAM.Common.Extensions
{
    public static class PolylineWrapperExtensions
    {
        public static (List<List<PolyLineVertex>>, List<List<PolyLineVertex>>) ValidatedBooleanOperation(this List<PolyLineVertex> polyline, List<PolyLineVertex> secondPolyline, BooleanOperation operation)
        {
            if (polyline?.Any() != true || secondPolyline?.Any() != true)
                return (new List<List<PolyLineVertex>>(), new List<List<PolyLineVertex>>());
            
            // Only the first polyline is cleaned, as an open path; secondPolyline goes to the
            // wrapper as given, and both results skip collinear removal afterwards.
            PreProcessInput(polyline, false, true);

            var (polylineResult, secondResult) = PolylineWrapper.BooleanOperation(polyline, secondPolyline, operation);

            polylineResult.ForEach(poly => PostProcessOutput(poly, false));
            secondResult.ForEach(poly => PostProcessOutput(poly, false));

            return (polylineResult, secondResult);
        }
        public static List<List<PolyLineVertex>> OffsetValidatedSections(this List<PolyLineVertex> polyline, bool isClockwise, bool isClosed, double offset, bool allowRoundedCorners = true, bool removeColinearPoints = true)
        {
            if (polyline?.Any() != true)
                return new List<List<PolyLineVertex>>();

            PreProcessInput(polyline, isClosed, removeColinearPoints);

            // The offset sign is flipped for clockwise input, so an offset of 2 on a clockwise
            // path reaches the wrapper as -2.
            var result = PolylineWrapper.OffsetPath(polyline, isClockwise ? -offset : offset, isClosed, allowRoundedCorners);
            result.ForEach(poly => PostProcessOutput(poly, removeColinearPoints));
            
            return result;
        }
        /// <summary>
        /// Changes the caller's list: every polyline is preprocessed with collinear removal, and
        /// any polyline with fewer than three vertices and no bulge above tolerance is dropped
        /// before the multi-path offset. Both result lists are cleaned the same way, and a
        /// non-empty second list is logged as unexpected but still returned.
        /// </summary>
        public static (List<List<PolyLineVertex>>, List<List<PolyLineVertex>>) OffsetValidatedPaths(this List<Polyline<PolyLineVertex>> polylines, bool isClosed, double offset)
        {
            // Prepare PolyLines
            polylines.ForEach(poly => poly.Vertexes.PreProcessInput(isClosed, true));
            // Remove single dots
            polylines.RemoveAll(poly => poly.Vertexes.Count < 3 && poly.Vertexes.All(v => Math.Abs(v.Bulge) < MathHelper.Tolerance));

            var result = PolylineWrapper.OffsetPath(polylines, offset);

            if(result.Item2.Any()) 
                Log.Debug("Got unexpected results, validating");
          
            result.Item2.ForEach(poly => PostProcessOutput(poly, true));
            // This runs after PostProcessOutput because collinear removal can shrink a result
            // below three vertices.
            result.Item2.removeSingleLines();
            result.Item1.ForEach(poly => PostProcessOutput(poly, true));
            result.Item1.removeSingleLines();

            return result;
        }
        #region Single Geometry

        /// <summary>
        /// Only negates the offset for clockwise input and forwards to the overload that takes
        /// isClosed first.
        /// </summary>
        public static List<PolyLineVertex> OffsetValidatedPath(this List<PolyLineVertex> polyline, bool isClockwise, bool isClosed, double offset, bool allowRoundedCorners = true, bool removeColinearPoints = true)
        {
            return polyline.OffsetValidatedPath(isClosed, isClockwise ? -offset : offset, allowRoundedCorners, removeColinearPoints);
        }
        public static List<PolyLineVertex> OffsetValidatedPath(this List<PolyLineVertex> polyline, bool isClosed, double offset, bool allowRoundedCorners = true, bool removeColinearPoints = true)
        {
            if (polyline?.Any() != true)
                return new List<PolyLineVertex>();
            PreProcessInput(polyline, isClosed, removeColinearPoints);

            // RawOffsetPath returns a single vertex list, unlike OffsetPath, which can return
            // several sections.
            var output = PolylineWrapper.RawOffsetPath(polyline, offset, isClosed, allowRoundedCorners);

            PostProcessOutput(output, removeColinearPoints);

            return output;
        }

        /// <summary>
        /// Fewer than three points, or a path where every consecutive triple is collinear, is
        /// returned untouched. So a straight run such as (0,0),(1,0),(2,0) keeps its middle point
        /// instead of collapsing.
        /// </summary>
        internal static void PreProcessInput(this List<PolyLineVertex> polyline, bool isClosed, bool removeColinearPoints)
        {
            // Nothing to check, return 
            if (polyline.Count < 3)
                return;

            // If all points are colinear return
            if (Enumerable.Range(1, polyline.Count - 2).All(i => polyline[i - 1].AreCollinear(polyline[i], polyline[i + 1])))
                return;

            if (removeColinearPoints)
            {
                // Remove identical or colinear points in the path to guarantee valid results from Polyline Wrapper
                for (int i = 1; i < polyline.Count() - 1; i++)
                {
                    // Nothing else to do, return
                    if (polyline.Count < 3 || (polyline.Count == 3 && isClosed))
                        break;

                    // ElementAt reads the live list, so these are the neighbours after any earlier
                    // removals or insertions in this loop.
                    var p1 = polyline.ElementAt(i - 1);
                    var p2 = polyline.ElementAt(i);
                    var p3 = polyline.ElementAt(i + 1);

                    if (Math.Abs(p2.Bulge) > 1)
                    {
                        Log.Debug("Input contained large arcs, which are unsupported, splitting into small arcs instead");
                        // p2 takes the bulge of the first half of the split arc. A new vertex is
                        // inserted after p2 at the start of the second half, carrying that half's
                        // bulge, so one large arc becomes two smaller ones between the same end
                        // points.
                        var arc = new InterfaceArc()
                        {
                            Start = new Vector2(p2.X, p2.Y),
                            End = new Vector2(p3.X, p3.Y),
                            Bulge = p2.Bulge
                        }.SplitArcInTwo<InterfaceArc, Vector2>(MathHelper.Tolerance);
                        p2.Bulge = arc.First().Bulge;
                        polyline.Insert(i + 1, new PolyLineVertex()
                        {
                            X = arc.Last().Start.X,
                            Y = arc.Last().Start.Y,
                            Bulge = arc.Last().Bulge
                        });
                    }

                    // The middle point is dropped only when p1 and p3 are at different positions,
                    // so a point where the path doubles back to where it came from is kept. The
                    // i-- makes the loop test the same index again against its new neighbour.
                    if (p1.AreCollinear(p2, p3) && !Vector2.Equals(new Vector2(p1), new Vector2(p3), MathHelper.Tolerance))
                    {
                        polyline.RemoveAt(i);
                        i--;
                    }
                }

                // Polyline can become colinear after removing nodes, check again
                if (polyline.Count > 2 && polyline.ElementAt(polyline.Count - 2).AreCollinear(polyline.Last(), polyline.First()))
                {
                    // This wrap-around check runs whether or not the path is closed. It removes
                    // the last vertex when it lies in line between its predecessor and the first
                    // vertex.
                    polyline.Remove(polyline.Last());
                }
            }

            // On a closed path an arc-carrying last vertex that lies on the first vertex but whose
            // bulge differs from it is treated as a duplicate closing vertex and removed.
            if (isClosed && polyline.Count > 2 && Math.Abs(polyline.Last().Bulge) > MathHelper.Tolerance && Math.Abs(polyline.First().Bulge - polyline.Last().Bulge) > MathHelper.Tolerance &&
                Math.Abs(polyline.First().X - polyline.Last().X) < MathHelper.Tolerance && Math.Abs(polyline.First().Y - polyline.Last().Y) < MathHelper.Tolerance)
            {
                polyline.RemoveAt(polyline.Count - 1);
            }
        }
        /// <summary>
        /// Only the first NaN bulge is patched, by copying the bulge of the vertex after it.
        /// Vertices with NaN coordinates are then removed, and collinear points follow only when
        /// removeColinearPoints is set.
        /// </summary>
        internal static void PostProcessOutput(this List<PolyLineVertex> output, bool removeColinearPoints = true)
        {
            if (output.Any(v => Double.IsNaN(v.Bulge)))
            {
                Log.Error("Received invalid result bulge (NaN) from PolylineWrapper OffsetPath");
                var index = output.IndexOf(output.First(v => Double.IsNaN(v.Bulge)));

                output.ElementAt(index).Bulge = output.ElementAt(index + 1).Bulge;
            }
            if (output.Any(v => Double.IsNaN(v.X) || Double.IsNaN(v.Y)))
            {
                Log.Error("Received invalid result position (NaN) from PolylineWrapper OffsetPath");
                output.RemoveAll(v => Double.IsNaN(v.X) || Double.IsNaN(v.Y));
            }
            if (removeColinearPoints)
            {
                for (int i = 1; i < output.Count() - 1; i++)
                {
                    // Nothing else to do, return
                    if (output.Count < 3)
                        break;

                    var p1 = output.ElementAt(i - 1);
                    var p2 = output.ElementAt(i);
                    var p3 = output.ElementAt(i + 1);

                if (p1.AreCollinear(p2, p3))
                {
                  // If p1 and p3 are on the same position leave the very first and very last point
                  output.RemoveAt(i);
                  // Unlike PreProcessInput, a collinear triple whose outer points coincide is
                  // collapsed. After p2 goes, p1 is removed as well, leaving p3 in its place, so a
                  // spike (0,0),(1,0),(0,0) ends as the single point (0,0).
                  if (Math.Abs(p3.X - p1.X) <= MathHelper.Tolerance && Math.Abs(p3.Y - p1.Y) <= MathHelper.Tolerance)
                  {
                    output.RemoveAt(i - 1);
                  }
                  i--;
                }
            }

                // Output can become colinear after removing nodes, check again
                if (output.Count > 2 && output.ElementAt(output.Count - 2).AreCollinear(output.Last(), output.First()))
                {
                    output.Remove(output.Last());
                }
            }
            // This matches a result that repeats its opening segment at the end: the first vertex
            // equals the second-to-last one with the same bulge, and the second vertex equals the
            // last. For A,B,C,A,B, the final two vertices are removed, leaving A,B,C.
            if (output.Count > 2 && Math.Abs(output.First().X - output.ElementAt(output.Count - 2).X) < MathHelper.Tolerance && Math.Abs(output.First().Y - output.ElementAt(output.Count - 2).Y) < MathHelper.Tolerance &&
              Math.Abs(output.Skip(1).First().X - output.ElementAt(output.Count - 1).X) < MathHelper.Tolerance && Math.Abs(output.Skip(1).First().Y - output.ElementAt(output.Count - 1).Y) < MathHelper.Tolerance &&
              Math.Abs(output.First().Bulge - output.ElementAt(output.Count - 2).Bulge) < MathHelper.Tolerance)
            {
                Log.Error("Received invalid overlapping result from PolylineWrapper OffsetPath");
                output.RemoveAt(output.Count - 1);
                output.RemoveAt(output.Count - 1);
            }
        }
        /// <summary>
        /// Drops results with fewer than three vertices whose first vertex has no bulge. A
        /// two-point result that starts with an arc is kept.
        /// </summary>
        private static void removeSingleLines(this List<List<PolyLineVertex>> polylines)
        {
            // Remove lines that have no volume
            polylines.RemoveAll(poly => poly.Count < 3 && Math.Abs(poly.First().Bulge) < MathHelper.Tolerance);
        }
        #endregion

    }
}
