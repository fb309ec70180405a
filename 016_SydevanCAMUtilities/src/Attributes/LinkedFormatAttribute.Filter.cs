using System.Linq;

namespace Sydevan.CAM.Utilities.Attributes
{
    public partial class LinkedFormatAttribute
    {
        /// <summary>
        /// A criteria that hides the object's properties that are not meant for the format (by their [Path]);
        /// null when all of them are.
        /// </summary>
        public static string GetFilter(string format, object obj)
        {
            var hidden = obj?.GetType().GetProperties().Where(x => !IsAllowed(x, format)).Select(x => "'" + x.Name + "'").ToList();
            return hidden == null || hidden.Count == 0 ? null : $"Not [Path] In ({string.Join(", ", hidden)})";
        }
    }
}
