/*
 * A marker attribute with no data; only its presence matters.
 */
using System;

namespace Sydevan.Data.Dynamic
{
    public sealed class ServerIncludeAlwaysAttribute : Attribute
    {
        public ServerIncludeAlwaysAttribute()
        {
        }
    }
}
