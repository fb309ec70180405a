/*
 * Holds one index sort entry, an expression and a direction, with a back link to its SqlIndex that
 * JSON skips; GetSort maps the direction to the ASC or DESC keyword.
 */
#region Using directives

using Newtonsoft.Json;

using System;

#endregion

namespace Sydevan.Data.Migrations
{
    public class SqlSort
    {
        [JsonIgnore]
        public SqlIndex Owner { get; set; }
        public string Expression { get; set; }
        public bool IsAscending { get; set; }

        public string GetSort()
        {
            if (IsAscending == false)
            {
                return "DESC";
            }

            return "ASC";
        }

        /// <summary>
        /// Case is ignored for the expression only: "Code" ascending matches "CODE" ascending but
        /// not "CODE" descending.
        /// </summary>
        public bool IsMatch(SqlSort other)
        {
            if (string.Equals(this.Expression, other.Expression,StringComparison.OrdinalIgnoreCase) == false)
            {
                return false;
            }
            if(this.IsAscending!= other.IsAscending)
            {
                return false;
            }

            return true;
        }
    }
}
