using System.Collections.Generic;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts;
using Sydevan.XML;

namespace Sydevan.CAM.CommonImport.Entities
{
    /// <summary>
    /// Groups the imported operations of one import type: those with the same value of the property hold together,
    /// as far as the condition holds for them.
    /// </summary>
    public class Grouping
    {
        public string ImportType { get; set; }

        public string Property { get; set; }

        public string Condition { get; set; }

        /// <summary>
        /// The operation properties that can be grouped on.
        /// </summary>
        public List<string> getObjects() => FeedbackOpti.getParams(typeof(SydevanOptimizerProjectResultPartDraw));

        /// <summary>
        /// The operation the condition is written against.
        /// </summary>
        public object GetFilterObject() => new SydevanOptimizerProjectResultPartDraw();
    }
}
