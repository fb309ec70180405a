using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace Sydevan.CAM.Utilities.Processing
{
    public static partial class ProcHelper
    {
        /// <summary>
        /// The messages of the settings' validation attributes that fail (a required setting left empty …);
        /// null when all hold.
        /// </summary>
        public static List<string> ValidateUserInput(object settings)
        {
            var results = new List<ValidationResult>();
            if (Validator.TryValidateObject(settings, new ValidationContext(settings), results, true))
                return null;
            return results.Select(x => x.ErrorMessage).ToList();
        }
    }
}
