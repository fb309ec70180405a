/*
 * Supplies the dropdown values for a SplitMethods property, leaving out any values listed by an
 * ExcludeSplitMethodAttribute on that property. The attribute is read from the property descriptor
 * each time the values are requested.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Sydevan.CAM.Common.Entities;

namespace Sydevan.CAM.Common
{
    [ExcludeFromCodeCoverage]
    public class ExcludeSplitMethodConverter : EnumConverter
    {
        public ExcludeSplitMethodConverter() : base(typeof(SplitMethods)) { }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            var dropdownValues = base.GetStandardValues(context);
            // The context must carry a PropertyDescriptor; without the attribute the exclusion
            // list is empty, so every enum value remains.
            var excludedValues = context.PropertyDescriptor.Attributes.OfType<ExcludeSplitMethodAttribute>().FirstOrDefault()?.Exclude ?? new SplitMethods[] {};
            
            var newValues = new StandardValuesCollection(dropdownValues.Cast<SplitMethods>().Except(excludedValues).ToList());
            this.Values = newValues;

            return newValues;
        }
    }

    [ExcludeFromCodeCoverage]
    public class ExcludeSplitMethodAttribute : Attribute
    {
        public SplitMethods[] Exclude { get; private set; }

        public ExcludeSplitMethodAttribute(params SplitMethods[] exclude)
        {
            Exclude = exclude;
        }
    }
}
