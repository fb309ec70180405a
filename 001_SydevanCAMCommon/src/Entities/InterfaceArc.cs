/*
 * Extends the line wrapper with a bulge, so a curved operation can be edited as a 2D arc and
 * written back.
 */
using Sydevan.CAM.Common.Interfaces;
using Sydevan.Tools.Math2D.Interfaces;

namespace Sydevan.CAM.Common.Entities
{
    public class InterfaceArc : InterfaceLine, IArc2D {
        public double Bulge { get; set;}

        public InterfaceArc() {
        }

        public InterfaceArc(IGeo operation) : base(operation) {
            // Straight operations leave Bulge at 0.
            if (!operation.IsStraight)
                Bulge = operation.Bulge;
        }

        protected InterfaceArc(InterfaceArc arc) : base(arc) {
            Bulge = arc.Bulge;
        }

        public override ISydevanOperation GetWrappedObject() {
            var op = base.GetWrappedObject();
            // The bulge is written back only for curved IGeo operations; straight ones and saw
            // tools keep theirs.
            if (op is IGeo geo && !geo.IsStraight)
                geo.SetBulge(Bulge);
            return op;
        }

        public override object Clone() {
            return new InterfaceArc(this);
        }

        public override string ToString() {
            return $"{base.ToString()} with Bulge {Bulge}";
        }
    }
}
