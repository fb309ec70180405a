/*
 * Plain data holder pairing a Name with an Expression string.
 */
using Newtonsoft.Json;
namespace Sydevan.Data.Migrations
{
    public class SqlDefault
    {
        public string Expression { get; set; }
        public string Name { get; set; }
    }
}
