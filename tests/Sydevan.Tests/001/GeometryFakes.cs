/*
 * FakeGeo and FakeMill are test doubles for IGeo and IExpandedMill<FakeGeo>, built on
 * FakeOperation. FakeOperation holds the shared operation members: plain settable properties,
 * fixed answers for the tool and part-identifier queries, and NotSupportedException for
 * transforms, clipping and expression contexts. FakeGeo stores a start point plus an X/Y extent
 * and derives its end from them. FakeMill keeps a mutable list of FakeGeo and reads its own start
 * and end from the first and last element. Tests that use these fakes must not reach any member
 * that throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sydevan.CAM.Common.Entities;
using Sydevan.CAM.Common.Entities.Tooling;
using Sydevan.CAM.Common.Interfaces;
using Sydevan.CAM.Utilities.Algebra;
using Sydevan.CAM.Utilities.Geometry;
using Sydevan.Tools.Math2D.Interfaces;

namespace Sydevan.Tests._001
{
  // Minimal path element and milling: the plug-ins that hand these to 001 are not part of this repository.
  public abstract class FakeOperation : ISydevanOperation, IMillToolBased
  {
    public string ID { get; set; }
    public string GroupId { get; set; }
    public HorizontalSplitGroup HorizontalSplitGroup { get; set; }
    public int Plane { get; set; }
    public string ToolId { get; set; }
    public bool InternallyAdded { get; set; }
    public abstract Vector2 StartPoint { get; }
    public abstract Vector2 EndPoint { get; }
    /// <summary>
    /// Tool assignment never takes effect: ToolObject stays null whatever ToolId holds, and
    /// AssignTool always reports failure.
    /// </summary>
    public MillingTool ToolObject => null;
    public bool AssignTool(Tool tool) => false;
    public abstract object Clone();
    /// <summary>
    /// These members throw instead of returning a default, so a test fails loudly if the code under
    /// test calls them.
    /// </summary>
    public C GetExpressionContext<C>() where C : class => throw new NotSupportedException();
    public object GetExpressionContext() => throw new NotSupportedException();
    public object GetFeedbackObject() => throw new NotSupportedException();
    public BoundingRectangle GetBoundingRectangle() => throw new NotSupportedException();
    public bool HasRepetition() => false;
    /// <summary>
    /// The part identifier is always 0, and the setter below discards its argument.
    /// </summary>
    public int GetUniquePartIdentifier() => 0;
    public void SetUniquePartIdentifier(int ID) { }
    public void Move(double x, double y) => throw new NotSupportedException();
    public void MirrorAlongX(double LPX) => throw new NotSupportedException();
    public void MirrorAlongY(double LPY) => throw new NotSupportedException();
    public void Rotate(double degrees) => throw new NotSupportedException();
    public void CorrectDepth(decimal thick) => throw new NotSupportedException();
    public void CheckThroughOperation(double partThick, double saveDistance) => throw new NotSupportedException();
    public void CheckMaxDepth(double partThick, double saveDistance) => throw new NotSupportedException();
    public void Round(int numberOfDecimals) => throw new NotSupportedException();
    public List<List<PolyLineVertex>> GetEffectiveArea(double sawBlade) => throw new NotSupportedException();
    public IEnumerable<O> ClipTo<O>(double partLength, double partWidth, bool connect, double extension, double tolerance, Func<int> maxId) where O : class, ISydevanOperation => throw new NotSupportedException();
  }

  public class FakeGeo : FakeOperation, IGeo
  {
    // The element keeps its start and its extent, so its end follows a new start point.
    public Vector2 Start = new Vector2();
    public override Vector2 StartPoint => Start;
    /// <summary>
    /// The end is rebuilt on every read: Start (1,2) with DistanceX 3 and DistanceY 4 gives (4,6).
    /// </summary>
    public override Vector2 EndPoint => new Vector2(Start.X + DistanceX, Start.Y + DistanceY);
    /// <summary>
    /// This is the straight distance between the end points and ignores Bulge, so for an arc it is
    /// the chord: extents 3 and 4 give 5.
    /// </summary>
    public double Distance => Math.Sqrt(DistanceX * DistanceX + DistanceY * DistanceY);
    public double DistanceX { get; set; }
    public double DistanceY { get; set; }
    public double Bulge { get; set; }
    /// <summary>
    /// The comparison is exact, so even a tiny nonzero bulge counts as an arc.
    /// </summary>
    public bool IsStraight => Bulge == 0;
    public int SequenceNumber { get; set; }
    public double? StartDepth { get; set; }
    public double Depth { get; set; }

    public FakeGeo() { }
    public FakeGeo(double x1, double y1, double x2, double y2, double bulge = 0, double depth = 0)
    {
      // Start must be set before SetEndPoint, because the extent is measured from the current
      // Start: (1,1) to (4,5) stores DistanceX 3 and DistanceY 4.
      Start = new Vector2(x1, y1);
      SetEndPoint(new Vector2(x2, y2));
      Bulge = bulge;
      Depth = depth;
    }

    /// <summary>
    /// Both start setters only replace Start and keep the extent. Moving start (0,0), end (2,0) to
    /// (1,1) therefore gives end (3,1).
    /// </summary>
    public void MoveStartPoint(IVector2D newStart) => Start = new Vector2(newStart);
    public void SetStartPoint(IVector2D newStart) => Start = new Vector2(newStart);
    public void SetEndPoint(IVector2D newEnd)
    {
      // The extent is fixed against the Start held now, so a later start change shifts this end
      // again.
      DistanceX = newEnd.X - Start.X;
      DistanceY = newEnd.Y - Start.Y;
    }
    public void SetBulge(double bulge) => Bulge = bulge;
    /// <summary>
    /// True when this end and the other element's start are equal within the tolerance, whose
    /// default is 1e-6.
    /// </summary>
    public bool IsFollowedBy(IGeo geo, double tolerance = 0.000001d) => Vector2.Equals(EndPoint, geo.StartPoint, tolerance);
    public List<G> SplitInTwo<O, G>(double splitPercentage = 0.5) where G : class, IGeo => throw new NotSupportedException();
    /// <summary>
    /// Wraps this element itself: a straight one becomes an InterfaceLine, any other an
    /// InterfaceArc.
    /// </summary>
    public ILine2D AsInterfaceOperation() => IsStraight ? new InterfaceLine(this) : new InterfaceArc(this);
    /// <summary>
    /// The copy carries over only the points, Bulge, Depth and StartDepth. ID, ToolId,
    /// SequenceNumber and the other properties start at their defaults.
    /// </summary>
    public override object Clone() => new FakeGeo(Start.X, Start.Y, EndPoint.X, EndPoint.Y, Bulge, Depth) { StartDepth = StartDepth };
  }

  public class FakeMill : FakeOperation, IExpandedMill<FakeGeo>
  {
    public List<FakeGeo> Path = new List<FakeGeo>();
    /// <summary>
    /// The setter copies the sequence into a new list, so later changes to the source do not reach
    /// Path.
    /// </summary>
    public IEnumerable<FakeGeo> PathElements { get => Path; set => Path = value.ToList(); }
    /// <summary>
    /// First and Last throw InvalidOperationException on an empty path, so StartPoint, EndPoint and
    /// IsClosed all need at least one element.
    /// </summary>
    public override Vector2 StartPoint => Path.First().StartPoint;
    public override Vector2 EndPoint => Path.Last().EndPoint;
    public bool IsClosed => Vector2.Equals(StartPoint, EndPoint, 1e-6);
    /// <summary>
    /// Always false, whatever the direction of the path.
    /// </summary>
    public bool IsClockwise => false;
    public double? StartDepth { get; set; }
    public OperationSide OperationSide { get; set; }

    public FakeMill() { }
    public FakeMill(params FakeGeo[] path) => Path = path.ToList();

    /// <summary>
    /// The decimal count is ignored; the fixed 1e-6 check of IsClosed decides.
    /// </summary>
    public bool IsClosedWithinTolerance(int precisionDecimals) => IsClosed;
    /// <summary>
    /// FakeGeo does not override Equals, so this finds the same instance only, not an equal copy.
    /// </summary>
    public int IndexOf(FakeGeo newGeo) => Path.IndexOf(newGeo);
    public FakeGeo AppendGeo(Vector2 end, double bulge, double endDepth) => throw new NotSupportedException();
    public FakeGeo AddGeo(Vector2 start, Vector2 end, double bulge, double endDepth, double? startDepth = null)
    {
      // endDepth becomes Depth and startDepth becomes StartDepth. The element is appended last,
      // and the returned instance is the one held in Path.
      var geo = new FakeGeo(start.X, start.Y, end.X, end.Y, bulge, endDepth) { StartDepth = startDepth };
      Path.Add(geo);
      return geo;
    }
    /// <summary>
    /// These edit the list directly and never check that the elements chain or renumber
    /// SequenceNumber.
    /// </summary>
    public void AddGeo(FakeGeo newGeo) => Path.Add(newGeo);
    public void AddRange(IEnumerable<FakeGeo> path) => Path.AddRange(path);
    public void Insert(int index, FakeGeo newGeo) => Path.Insert(index, newGeo);
    public void InsertRange(int index, IEnumerable<FakeGeo> path) => Path.InsertRange(index, path);
    public void RemoveAt(int index) => Path.RemoveAt(index);
    /// <summary>
    /// Runs the action on each element in path order; List.ForEach throws if the action changes
    /// Path.
    /// </summary>
    public void ExecuteOnPath(Action<FakeGeo> action) => Path.ForEach(action);
    public void Reverse() => throw new NotSupportedException();
    public bool ElementsAreChained() => throw new NotSupportedException();
    public bool ContainsOperation<O>(O operation, IExpressionEvaluator expressionEvaluator) where O : ISydevanOperation => throw new NotSupportedException();
    public C ConvertToContour<O, C, G>() where O : ISydevanOperation where C : class, IBasicMill<G>, O, new() where G : O, IGeo => throw new NotSupportedException();
    public EP ConvertToEvaluatedPocket<O, EP, G>() where O : ISydevanOperation where EP : class, IExpandedMill<G>, O, new() where G : O, IGeo => throw new NotSupportedException();
    public P ConvertToPocket<O, P, G>() where O : ISydevanOperation where P : class, IPocket, IBasicMill<G>, O, new() where G : O, IGeo => throw new NotSupportedException();
    public List<M> SplitOnGeoPath<O, M, G>(G pieceToSplit) where O : ISydevanOperation where M : class, IExpandedMill<G>, O, new() where G : O, IGeo => throw new NotSupportedException();
    public void SplitLinesInCenter() => throw new NotSupportedException();
    public void CorrectScapLines(double lpxData, double lpyData, double offset) => throw new NotSupportedException();
    /// <summary>
    /// Each element is deep-copied through FakeGeo.Clone, but the new mill keeps none of this
    /// mill's StartDepth, OperationSide or ID.
    /// </summary>
    public override object Clone() => new FakeMill(Path.Select(g => (FakeGeo)g.Clone()).ToArray());
  }
}
