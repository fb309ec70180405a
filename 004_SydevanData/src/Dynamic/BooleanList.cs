/*
 * Exposes a fixed two-item list that pairs true with "Yes" and false with "No".
 */
using System.Collections;
using System.Collections.Generic;

namespace Sydevan.Data.Dynamic
{
    public static class BooleanList
    {
        public static readonly IEnumerable Values = new[] { (true, "Yes"), (false, "No") };
    }
}
