/*
 * Arc path element: reports large-arc flag, direction, a radius taking a decimal count (default
 * 6), and its center with start and end angles.
 */
using Sydevan.CAM.Utilities.Algebra;

namespace Sydevan.CAM.Common.Interfaces
{

    public interface IArc : IGeo
    {
        bool IsLarge();

        bool IsClockWise();

        double GetRadius(int decimalNumber = 6);

        Vector2 GetCenterPoint(out double startAngle, out double endAngle);
    }
}
