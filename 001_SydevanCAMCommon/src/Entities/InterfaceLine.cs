/*
 * Wraps a CAM operation as an editable 2D segment. The constructor copies the operation's start
 * and end points, callers change Start and End, and GetWrappedObject pushes them back into the
 * operation. Cloning copies the points and clones the wrapped operation.
 */
using System;
using Sydevan.CAM.Common.Interfaces;
using Sydevan.Tools.Math2D.Interfaces;

namespace Sydevan.CAM.Common.Entities
{
    /// <summary>
    /// Interface Storage for CAM Entities and Tools Position Calculations
    /// </summary>
    public class InterfaceLine : ILine2D, ICloneable {
        public IVector2D Start { get; set; }
        public IVector2D End { get; set; }
        internal ISydevanOperation WrappedObject { get; set; }

        /// <summary>
        /// Constructor for a InterfaceLine
        /// </summary>
        public InterfaceLine() {
        }

        /// <summary>
        /// Constructor of a InterfaceLine
        /// </summary>
        /// <param name="operation"></param>
        public InterfaceLine(ISydevanOperation operation) : this() {
            Start = operation.StartPoint;
            End = operation.EndPoint;
            WrappedObject = operation;
        }

        protected InterfaceLine(InterfaceLine line) : this() {
            Start = line.Start;
            End = line.End;
            // A null operation stays null, and so does a clone that is not an ISydevanOperation,
            // because of the as cast.
            WrappedObject = line.WrappedObject?.Clone() as ISydevanOperation;
        }

        public virtual ISydevanOperation GetWrappedObject() {
            // Saw tools are tested first, so an operation implementing both interfaces takes this
            // branch.
            if (WrappedObject is ISawToolBased tool) {
                // The start is moved before the end is set, so the new end is applied last.
                tool.MoveStartPoint(Start);
                tool.SetEndPoint(End);
            } else if (WrappedObject is IGeo geo) {
                geo.MoveStartPoint(Start);
                geo.SetEndPoint(End);
            } else {
                // This is also reached when WrappedObject is null, as after the parameterless
                // constructor.
                throw new NotSupportedException(
                    $"Operation of type {WrappedObject?.GetType().Name} is not supported ISydevanOperation logic");
            }

            return WrappedObject;
        }

        public virtual object Clone() {
            return new InterfaceLine(this);
        }

        public override string ToString() {
            return $"({Start}) -> ({End})";
        }
    }
}
