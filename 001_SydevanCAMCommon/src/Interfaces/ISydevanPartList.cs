using System.Collections.Generic;
using Sydevan.CAM.Common.Entities;

namespace Sydevan.CAM.Common.Interfaces
{
    /// <summary>
    /// Represents a complete project of SydevanParts. It can be either an export file from Sydevan Annotation project module (limited objects supported) or the complete output of a layout.
    /// The complete part (that holds parts) can contain one or more SydevanParts in total.
    /// </summary>
    /// <typeparam name="P">Complete SydevanPart type (either layout, part or trim part)</typeparam>
    /// <typeparam name="O">The Sydevan Operation type of the Part object</typeparam>
    public interface ISydevanPartList<P, O> : System.ICloneable where P : ISydevanPart<O> where O : ISydevanOperation
    {
        /// <summary>
        /// Each entry may be a layout, a part or a trim part.
        /// </summary>
        List<P> Parts { get; set; }

        string ID { get; set; }
        string Name { get; set; }
        string Path { get; set; }

        Unit GetUnit();

        /// <summary>
        /// Converts to inch when mmToInch is true and back to mm when it is false.
        /// </summary>
        void ChangeUnit(bool mmToInch);
    }
}
