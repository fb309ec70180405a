/*
 * Holds a Referer/Referee column pair, with the owning relation kept out of JSON; IsMatch compares
 * both names ignoring case.
 */
using System;
using Newtonsoft.Json;
namespace Sydevan.Data.Migrations
{
    public class SqlMapping
    {
        [JsonIgnore]
        public SqlRelation Owner { get; set; }
        public string Referer { get; set; }
        public string Referee { get; set; }
        public bool IsMatch(SqlMapping other)
        {
            if (!string.Equals(this.Referer, other.Referer, StringComparison.OrdinalIgnoreCase))
                return false;
            if (!string.Equals(this.Referee, other.Referee, StringComparison.OrdinalIgnoreCase))
                return false;
            return true;
        }
    }
}
