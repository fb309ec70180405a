using System.Collections.Generic;
using Sydevan.CAM.Common.Entities;
using Sydevan.CAM.Utilities.Algebra;

namespace Sydevan.CAM.Common.Interfaces
{
    public interface ISydevanPart
    {
        /// <summary>
        /// Filename of the source Sydevan project part file to which this object pertains.
        /// </summary>
        string PartsFileName { get; set; }
        
        /// <summary>
        /// Bottom left position of the part.
        /// </summary>
        Vector2 StartPoint { get; set; }

        /// <summary>
        /// Variable Thickness.
        /// </summary>
        double Thickness { get; }

        /// <summary>
        /// Variable XMAX = LengthX
        /// </summary>
        double Length { get; }

        /// <summary>
        /// Variable YMAX = WidthY
        /// </summary>
        double Width { get; }

        /// <summary>
        /// The finished sizes are separate from Length, Width and Thickness, so raw and finished
        /// measures can differ.
        /// </summary>
        double FinishedThick { get; }
        double FinishedLength { get; }
        double FinishedWidth { get; }
        double MinLength { get; }
        double MinWidth { get; }

        /// <summary>
        /// Several of these flags tell what kind of piece this is, such as layout, part, offcut,
        /// scrap or trim.
        /// </summary>
        bool IsLayout { get; }
        bool IsLevelOne { get; }
        bool IsPart { get; }
        bool IsOffcut { get; }
        bool IsScrap { get; }
        bool IsTrim { get; }

        /// <summary>
        /// Has a setter, unlike the other flags, so the piece can be switched between main face and
        /// back.
        /// </summary>
        bool IsBack { get; set; }

        C GetExpressionContext<C>() where C : class;

        object GetExpressionContext();
        object GetExpressionContextPart();

        object GetFeedbackObject();

        string GetIdentifier();

        int GetLayoutIdentifier();
        string GetProjectIdentifier();
        int GetUniqueIdentifier();
        int GetMaxOperationIdentifier();
        Unit GetUnit();
        void ExplodeOperations();

        void CorrectDimsAfterEdgebander();

        /// <summary>
        /// The grouping condition is an expression worked out by the given evaluator.
        /// </summary>
        void GroupDrillings(string groupingCondition, IExpressionEvaluator expressionEvaluator);

        void SetVariablesPD(List<SydevanVar> machVars);

        void ApplyMirror(Mirrors mirroring, Level level, string feedbackFieldName);

        void ApplyRotation(RotationAngle rotation, Level level, string feedbackFieldName);

        /// <summary>
        /// With entirePart true the whole part is moved, not only the operations picked by level.
        /// </summary>
        void ApplyTranslation(double translationX, double translationY, Level level, string feedbackFieldName, bool entirePart);

        /// <summary>
        /// rotateAll defaults to true.
        /// </summary>
        void Rotate90Degrees(bool rotateAll = true);

        void Rotate(double degrees);

        /// <summary>
        /// Used to recalculate all operations by the part edge length
        /// </summary>
        void SetDimension(double? length = null, double? width = null, double? thick = null);

        /// <summary>
        /// Round all values to pre-defined amount
        /// </summary>
        void Round(int amountOfDecimals);
    }
}
