using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Globalization;

using Sydevan.CAM.Common.Entities;
using Sydevan.Tools.Math2D;
using Sydevan.Tools.Math2D.MathEnums;
using Sydevan.CAM.Utilities.Algebra;
using Serilog;

namespace Sydevan.CAM.Common
{

    /// <summary>
    /// Some useful methods for the drawing of the part
    /// </summary>
    public static class DrawHelper
    {
        /// <summary>
        /// Unit normals of the six box sides, used only by GetSideByVector to find the closest side
        /// to a vector.
        /// </summary>
        static ReadOnlyDictionary<Side, Vector3> axisVectors = new ReadOnlyDictionary<Side, Vector3>(new Dictionary<Side, Vector3>()
        {
            { Side.MainFace, new Vector3(0,0,1) },
            { Side.TopEdge, new Vector3(0,1,0) },
            { Side.RightEdge, new Vector3(1,0,0) },
            { Side.BottomEdge, new Vector3(0,-1,0) },
            { Side.LeftEdge, new Vector3(-1,0,0) },
            { Side.BackFace, new Vector3(0, 0, -1) },
        });

        /// <summary>
        /// CAM has defined a different order for the sides from 1 to 6.
        /// We need to adapt the index to our internal one
        /// </summary>
        /// <param name="number">The side from the workplane of SYDEVAN</param>
        /// <returns>The same side as used in our own Side and System.Numerics.3.unit_vectors</returns>
        public static int SydevanMapOpside(int number)
        {
            // Swaps the numbering of the first three sides: 0 becomes 2, 1 becomes 0, 2 becomes 1.
            // Any other value, including negatives and values above 5, is returned unchanged.
            if (number == 0)
            {
                return 2;
            }
            else if (number == 1)
            {
                return 0;
            }
            else if (number == 2)
            {
                return 1;
            }
            else
            {
                return number;
            }
        }

        /// <summary>
        /// This will determine the real position on the side, returning the 2D coordinates, the z-plane, the left anchor index and if needed to reverse the orientation of a blind hole
        /// </summary>
        /// <param name="X">The x position on the side</param>
        /// <param name="Y">The y position on the side</param>
        /// <param name="Z">The z position from the side</param>
        /// <param name="side">The side</param>
        /// <param name="lpx">The X position of the drilling</param>
        /// <param name="lpy">The Y position of the drilling</param>
        /// <param name="lpz">The Z position of the drilling</param>
        /// <returns>The coordinate and other properties</returns>
        public static (Vector2 cords, double zPlane, int anchor) GetPositionOnSide(double X, double Y, double Z, Entities.Side side, double lpx, double lpy, double lpz)
        {
            //Z is always positive. We always view a part from the upper side (in the negative axis of Z).
            switch (side)
            {
                // Every case negates Z, so a positive depth from the side becomes a negative
                // z-plane. The third value is the anchor index for that side.
                case Side.MainFace:
                    // The Y-axis direction is the same (down is positive)
                    return (new Vector2(X, Y), - Z, 0);
                // Both axes are mirrored, so a point at X=10, Y=5 is drawn at (-10, -5) with
                // anchor 2.
                case Side.TopEdge: //We need to rotate 90 counter-clock wise so that the Z-axis goes to the right (positive) and -X is downwards
                    // We are going to use the drawing from the top. As such we need to mirror everything to use negative axis (top is 0 and bottom would be the negative part). Mirroring both axis (vertical and horizontal)
                    //  This produces a more confortable arrangement in relation with the anchors
                    return (new Vector2(-X, -Y), -Z, 2);
                // Only Y is mirrored here, so X=10, Y=5 gives (10, -5) with anchor 4.
                case Side.RightEdge: // We need to rotate -90 counter-clock wise so that the Z-axis goes downwards (positive) and X is to the right
                    // We are going to use the drawing from the top. As such we need to mirror the Y-axis (vertical) to use negative axis (top is 0 and bottom would be the negative part).
                    //  This produces a more confortable arrangement in relation with the anchors
                    return (new Vector2(X, -Y), - Z, 4);
                // This gives the same mapping and anchor as RightEdge, so changing one of them
                // leaves the other unchanged.
                case Side.BottomEdge: // We need to rotate -90 counter-clock wise so that the Z-axis goes downwards (positive) and X is to the right
                    // We are going to use the drawing from the top. As such we need to mirror the Y-axis (vertical) to use negative axis (top is 0 and bottom would be the negative part).
                    //  This produces a more confortable arrangement in relation with the anchors
                    return (new Vector2(X, -Y), - Z, 4); //gives a verboose Y (max length) position of the side
                // The mapping is the same as TopEdge, but the anchor is 3 instead of 2.
                case Side.LeftEdge: // We need to rotate 90 counter-clock wise so that the Z-axis goes to the right  (positive) and -X is downwards
                    // We are going to use the drawing from the top. As such we need mirror both axis (vertical and horizontal) to use negative axis (top is 0 and bottom would be the negative part).
                    //  This produces a more confortable arrangement in relation with the anchors
                    return (new Vector2(-X, -Y), - Z, 3); //gives a verboose Y (max length) position of the side, we are using the back anchor
                // Only X is mirrored. Y keeps its sign, as on MainFace.
                case Side.BackFace:
                    // The Y-axis direction is the same (down is positive)
                    //  This produces a more confortable arrangement in relation with the anchors
                    return (new Vector2(-X, Y), -Z, 2);
                // Parent and any unlisted value fall through to a zero vector, a zero plane and
                // anchor 0, with no warning.
                case Side.Parent:
                default:
                    // It will never reach here
                    return (new Vector2(), 0, 0);
            }
        }

        /// <summary>
        /// This will calculate the area of a given polygon's list of points.
        /// </summary>
        /// <param name="allPoints">The list of points.</param>
        /// <returns></returns>
        public static bool IsClockWise(params Vector2[] allPoints)
        {
            // Materialising params into an enumerable lets both overloads share one
            // implementation.
            return IsClockWise(allPoints.AsEnumerable());
        }

        /// <summary>
        /// This will calculate the area of a given polygon's list of points.
        /// </summary>
        /// <param name="allPoints">The list of points.</param>
        /// <returns></returns>
        public static bool IsClockWise(IEnumerable<Vector2> allPoints)
        {
            // this is a modified version from: https://stackoverflow.com/a/1165943
            var signedArea = 0.0;

            // Count() and ElementAt() are evaluated again on each pass, so a lazy sequence is
            // enumerated many times. The modulo closes the polygon by pairing the last point with
            // the first.
            for (int i = 0; i < allPoints.Count(); i++)
            {
                Vector2 start = allPoints.ElementAt(i);
                Vector2 end = allPoints.ElementAt((i + 1) % allPoints.Count());
                // Each edge adds (x2-x1)*(y2+y1). For the square (0,0),(0,1),(1,1),(1,0) the sum
                // is 2, which counts as clockwise in a Y-up frame.
                signedArea += (end.X - start.X) * (end.Y + start.Y);
            }

            // A zero sum happens with fewer than three points, an empty list, collinear points, or
            // a figure-eight whose lobes cancel.
            if (signedArea == 0) { Log.Warning("Couldn't determine if the path is clockwise or counterclockwise (signed area = 0) => assuming CCW"); }

            // Zero and negative sums both return false, which means counter-clockwise.
            return signedArea > 0;
        }

        /// <summary>
        /// Calculates the angle in radians between two given vectors
        /// </summary>
        /// <param name="v">The first vector</param>
        /// <param name="u">The second vector</param>
        /// <returns>The angle in radians</returns>
        public static double GetAngleBetween(Vector3 v, Vector3 u)
        {
            // A zero-length vector divides by zero and gives NaN. A ratio that rounding pushes
            // slightly past ±1 also makes Acos return NaN.
            return Math.Acos(Vector3.DotProduct(v, u) / (v.Length * u.Length));
        }

        /// <summary>
        /// Transforms the normalized normal to the identified side for the XML
        /// </summary>
        /// <param name="vector">The normal of the side in the form of a unit normal vector</param>
        /// <returns></returns>
        public static int GetSideNormal(System.Numerics.Vector3 vector)
        {
            // Rounding to 6 decimals lets float noise such as 0.9999999 pass the exact ±1 and 0
            // checks in GetSide. This overload does not negate the vector, unlike the double
            // overload.
            return GetSide(Math.Round(vector.X, 6), Math.Round(vector.Y, 6), Math.Round(vector.Z, 6));
        }

        /// <summary>
        /// Transforms the normalized normal to the identified side for the XML
        /// </summary>
        /// <param name="X">The normal of the side in the X axis, expressed in a unit normal vector</param>
        /// <param name="Y">The normal of the side in the Y axis, expressed in a unit normal vector</param>
        /// <param name="Z">The normal of the side in the Z axis, expressed in a unit normal vector</param>
        /// <returns></returns>
        public static int GetSideNormal(double X, double Y, double Z)
        {
            // X, Y and Z are the normal of the side, the location of the unit vector in the same axis are opposite depending on the side
            // The rest are 0 and must be identified using that rule
            return GetSide(-1.0 * X, -1.0 * Y, -1.0 * Z);
        }

        /// <summary>
        /// Transforms the normalized normal to the identified side for the XML
        /// </summary>
        /// <param name="X">The normal of the side in the X axis, expressed in a unit vector</param>
        /// <param name="Y">The normal of the side in the Y axis, expressed in a unit vector</param>
        /// <param name="Z">The normal of the side in the Z axis, expressed in a unit vector</param>
        /// <returns></returns>
        public static int GetSide(double X, double Y, double Z)
        {
            // Only one axis must have value. The rest are 0 and must be identified using that rule
            // The value must be either 1 or -1
            if ((Math.Abs(X) != 1 || Y != 0 || Z != 0) && (Math.Abs(Y) != 1 || X != 0 || Z != 0) && (Math.Abs(Z) != 1 || X != 0 || Y != 0))
            {
                // A vector that is not axis-aligned and of unit length maps to 0, the same result
                // as Z = -1, so the caller cannot tell the two apart.
                Log.Warning($"Invalid side defined for vector {X},{Y},{Z}");
                return 0;
            }

            // Only one axis must have value. The rest are 0 and must be identified using that rule
            // We normalize the vectors since the side normal is always expected to be UNIT or in this case normal
            if (X != 0)
            {
                // +X maps to 4 and -X maps to 2. Y maps to 3 or 1, and Z maps to 5 or 0.
                return (X > 0) ? 4 : 2;
            }
            if (Y != 0)
            {
                return (Y > 0) ? 3 : 1;
            }
            if (Z != 0)
            {
                return (Z > 0) ? 5 : 0;
            }
            // This line is reached only through the exact-zero guards, which the validity check
            // above never lets through.
            return 0;
        }

        /// <summary>
        /// Determines what vector an external coordinate is pointing
        /// </summary>
        /// <param name="v">The external vector to analyze</param>
        /// <param name="tolerance">The closer it's to 2PI, the more relaxed the analysis is</param>
        /// <returns></returns>
        public static Side GetSideByVector(Vector3 v, double tolerance = double.MaxValue)
        {
            // Keeps the side whose normal makes the smallest angle with v. When two sides tie, the
            // earlier one wins. A NaN angle never compares greater, so the current minimum is
            // kept.
            Side newSide = axisVectors.Aggregate((curMin, x) => GetAngleBetween(v, curMin.Value) > GetAngleBetween(v, x.Value) ? x : curMin).Key;

            // In case it matches one of the six sides
            if (Math.Abs(GetAngleBetween(axisVectors[newSide], v)) < tolerance)
            {
                return newSide;
            }

            // This is thrown only when a tolerance is passed, because the default MaxValue accepts
            // every finite angle.
            throw new InvalidOperationException($"The vector {v} is not coplanar with one of the six faces of a box");
        }

        /// <summary>
        /// Returns the side of the external axis by angle of rotation around the Z and X axis
        /// </summary>
        /// <param name="aroundZ">The angle in degrees of the rotation around the axis Z</param>
        /// <param name="aroundX">The angle in degrees of the rotation around the axis X</param>
        /// <returns></returns>
        public static Side GetSideBasedOnAxisAngles(double aroundZ, double aroundX)
        {
            // Degrees to radians: for example, 90° becomes about 1.5708 rad. The precision drops
            // to float for the System.Numerics matrices.
            float angleToPlanarZ = (float)(Math.PI * aroundZ / 180);
            float angleToPlanarX = (float)(Math.PI * aroundX / 180);
            System.Numerics.Vector3 TBackSideVector = new System.Numerics.Vector3(0, 0, 1.0f);
            System.Numerics.Matrix4x4 RZ = System.Numerics.Matrix4x4.CreateFromAxisAngle(new System.Numerics.Vector3(0f, 0f, 1.0f), angleToPlanarZ);
            // With row vectors, the X rotation is applied to the +Z axis first and the Z rotation
            // after it.
            System.Numerics.Matrix4x4 TRotX = System.Numerics.Matrix4x4.Multiply(System.Numerics.Matrix4x4.CreateFromAxisAngle(new System.Numerics.Vector3(1.0f, 0.0f, 0.0f), angleToPlanarX), RZ);
            System.Numerics.Vector3 newTBackSideVector = System.Numerics.Vector3.Transform(TBackSideVector, TRotX);
            // The tolerance is high since the quaternion calculations are performed through floating points, and as such there's a bit of a round 
            return GetSideByVector((Vector3)newTBackSideVector, 0.0174533);
        }


        #region Extensions

        /// <summary>
        /// Translates a string to a valid X coord for a IPartDraw
        /// </summary>
        /// <param name="partDraw"></param>
        /// <returns></returns>
        public static double GetX(this Sydevan.XML.interfaces.IPartDraw partDraw)
        {
            // A missing value reads as 0, but an unparsable one throws. Parsing uses the invariant
            // culture, so the decimal separator is always a dot. The same applies to the
            // other getters below.
            if (!double.TryParse(partDraw.X ?? "0", NumberStyles.Float, CultureInfo.InvariantCulture, out double xPos))
            {
                throw new InvalidCastException("The value " + partDraw.X + " is not valid for a X-coord");
            }
            return xPos;
        }

        /// <summary>
        /// Translates a string to a valid Y coord for a IPartDraw
        /// </summary>
        /// <param name="partDraw"></param>
        /// <returns></returns>
        public static double GetY(this Sydevan.XML.interfaces.IPartDraw partDraw)
        {
            if (!double.TryParse(partDraw.Y ?? "0", NumberStyles.Float, CultureInfo.InvariantCulture, out double yPos))
            {
                throw new InvalidCastException("The value " + partDraw.Y + " is not valid for a Y-coord");
            }
            return yPos;
        }

        /// <summary>
        /// Translates a string to a valid LENGTH value for a IPartDraw
        /// </summary>
        /// <param name="partDraw"></param>
        /// <returns></returns>
        public static double GetLength(this Sydevan.XML.interfaces.IPartDraw partDraw)
        {
            if (!double.TryParse(partDraw.LENGTH ?? "0", NumberStyles.Float, CultureInfo.InvariantCulture, out double length))
            {
                throw new InvalidCastException("The value " + partDraw.LENGTH + " is not valid for a LENGTH");
            }
            return length;
        }

        /// <summary>
        /// Translates a string to a valid WIDTH value for a IPartDraw
        /// </summary>
        /// <param name="partDraw"></param>
        /// <returns></returns>
        public static double GetWidth(this Sydevan.XML.interfaces.IPartDraw partDraw)
        {
            if (!double.TryParse(partDraw.WIDTH ?? "0", NumberStyles.Float, CultureInfo.InvariantCulture, out double width))
            {
                throw new InvalidCastException("The value " + partDraw.WIDTH + " is not valid for a WIDTH");
            }
            return width;
        }

        /// <summary>
        /// Translates a string to a valid RADIUS value for a IPartDraw
        /// </summary>
        /// <param name="partDraw"></param>
        /// <returns></returns>
        public static double GetRadius(this Sydevan.XML.interfaces.IPartDraw partDraw)
        {
            if (!double.TryParse(partDraw.RADIUS ?? "0", NumberStyles.Float, CultureInfo.InvariantCulture, out double radius))
            {
                throw new InvalidCastException("The value " + partDraw.RADIUS + " is not valid for a RADIUS");
            }
            return radius;
        }

        /// <summary>
        /// Calculates the bulge of an arc based on the draw items of an IPartDraw
        /// </summary>
        /// <param name="partDraw"></param>
        /// <returns></returns>
        public static double GetBulge(this Sydevan.XML.interfaces.IPartDraw partDraw)
        {
            // Returns 0 for a null draw item and for any function name other than exact,
            // case-sensitive "ARC".
            if (partDraw?.FUNCTNAME?.Equals("ARC") != true) { return 0; }
            // The end point is the start offset by LENGTH and WIDTH. For example, X=10, Y=0,
            // LENGTH=5, WIDTH=5 gives an end point of (15, 5).
            return ArcHelper.CalculateBulge(new Vector2(partDraw.GetX(), partDraw.GetY()), new Vector2(partDraw.GetX() + partDraw.GetLength(), partDraw.GetY() + partDraw.GetWidth()), partDraw.GetRadius(), (Direction)partDraw.DIR);
        }

        #endregion // Extensions
    }
}
