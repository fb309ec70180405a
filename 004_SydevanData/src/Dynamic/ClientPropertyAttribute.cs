using System;

namespace Sydevan.Data.Dynamic
{
    /// <summary>
    /// Marker attribute with no data; only its presence matters.
    /// </summary>
    public sealed class ClientPropertyAttribute : Attribute
    {
    }
}
