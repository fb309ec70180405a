using System;

namespace Sydevan.STOCK.Common
{
    /// <summary>
    /// The display format of a numeric property, for example "n2".
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class MaskFormatAttribute : Attribute
    {
        public MaskFormatAttribute(string mask)
        {
            Mask = mask;
        }

        public string Mask { get; private set; }
    }
}
