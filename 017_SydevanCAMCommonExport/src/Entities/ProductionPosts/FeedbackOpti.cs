using System;
using System.Collections.Generic;
using System.Linq;

namespace Sydevan.CAM.CommonExport.Entities.ProductionPosts
{
    /// <summary>
    /// Writes a value back into the optimizer's results after the export: the property of the object kind gets
    /// the expression's value.
    /// </summary>
    public class FeedbackOpti
    {
        public enum FeedbackObjects
        {
            Layout,
            PartDraw,
            Part,
            Sheet
        }

        public FeedbackObjects FeedbackObject { get; set; }

        public string Property { get; set; }

        public string Expression { get; set; }

        /// <summary>
        /// The names of the type's public properties that can be written, in order.
        /// </summary>
        public static List<string> getParams(Type type) =>
            type.GetProperties().Where(x => x.CanWrite && x.GetIndexParameters().Length == 0).Select(x => x.Name).OrderBy(x => x).ToList();
    }
}
