/*
 * Carries extra tag and value string pairs; because they sit in a list, a tag may repeat.
 */
using System.Collections.Generic;

namespace Sydevan.CAM.Common.Interfaces
{
    public interface IExtendableParameters
    {
        List<(string tag, string value)> Extensions { get; }
    }
}
