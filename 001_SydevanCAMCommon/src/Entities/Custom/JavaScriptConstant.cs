/*
 * Describes a named, typed constant that is edited through localized Display metadata and checked
 * by the class-level IsConstantValidation attribute. That attribute tests whether the string Value
 * parses as the type chosen in TypeName. GetIntellisense turns the constant into a JavaScript
 * declaration, and Clone copies it through the internal copy constructor.
 */
using Sydevan.CAM.Common.Interfaces;
using Sydevan.CAM.Common.Properties;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text.Json.Serialization;

namespace Sydevan.CAM.Common.Entities.Custom
{
    [IsConstantValidation]
    public class JavaScriptConstant : IConstant, ICloneable
    {
        [Required,
        Display(ResourceType = typeof(Resources), Name = nameof(Resources.Sydevan_CAM_Common_Entities_Custom_Constant_Name_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_Custom_Constant_Name_Description))]
        public string Name { get; set; }

        [Required,
        Display(ResourceType = typeof(Resources), Name = nameof(Resources.Sydevan_CAM_Common_Entities_Custom_Constant_Value_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_Custom_Constant_Value_Description))]
        public string Value { get; set; }

        [Display(ResourceType = typeof(Resources), Name = nameof(Resources.Sydevan_CAM_Common_Entities_Custom_Constant_TypeName_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_Custom_Constant_TypeName_Description))]
        public SupportedTypes TypeName { get; set; }

        /// <summary>
        /// Derived on each read by matching TypeName's name against Constant.Supported without
        /// regard to case, and null when nothing matches; it is hidden from generated fields and
        /// skipped by JSON.
        /// </summary>
        [Display(AutoGenerateField = false), JsonIgnore]
        public Type Type => Constant.Supported.FirstOrDefault(x => x.Name.Equals(TypeName.ToString(), StringComparison.InvariantCultureIgnoreCase));

        [Display(ResourceType = typeof(Resources), Name = nameof(Resources.Sydevan_CAM_Common_Entities_Custom_Constant_Comment_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_Custom_Constant_Comment_Description))]
        public string Comment { get; set; }

        [Display(ResourceType = typeof(Resources), Name = nameof(Resources.Sydevan_CAM_Common_Entities_Custom_Constant_Group_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_Custom_Constant_Group_Description))]
        public string Group { get; set; }

        public JavaScriptConstant() { }

        /// <summary>
        /// Copies the five stored properties; Type is derived and needs no copy, and any new stored
        /// property must be added here for Clone to carry it.
        /// </summary>
        internal JavaScriptConstant(JavaScriptConstant constant)
            : this()
        {
            Name = constant.Name;
            Value = constant.Value;
            TypeName = constant.TypeName;
            Comment = constant.Comment;
            Group = constant.Group;
        }

        [ExcludeFromCodeCoverage]
        public string GetIntellisense()
        {
            return "/** " + Comment + " */" + Environment.NewLine + "const " + Name + " = " + Value + ";";
        }

        public object Clone()
        {
            return new JavaScriptConstant(this);
        }

    }

    /// <summary>
    /// Applied to the class, so value is the whole constant; null values, objects that are not
    /// IConstant, and any TypeName the switch does not list all pass.
    /// </summary>
    public class IsConstantValidationAttribute : ValidationAttribute
    {
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            if (value == null)
            {
                return null; // this will pass the check because it is not required
            }
            if (value is IConstant constant)
            {
                switch (constant.TypeName)
                {
                    case SupportedTypes.String:
                        return null;
                    case SupportedTypes.Boolean:
                        // bool.TryParse accepts "true" or "false" in any case; failing that, only
                        // the integers 0 and 1 pass, so "1" is valid and "2" or "yes" is not.
                        if (!bool.TryParse(constant.Value, out _))
                        {
                            if (!int.TryParse(constant.Value, out var boolean) || boolean is < 0 or > 1)
                            {
                                return new ValidationResult($"The value {constant.Value} of constant {constant.Name} is not of type {constant.TypeName}");
                            }
                        }
                        return null;
                    case SupportedTypes.Int32:
                        if (!int.TryParse(constant.Value, out _)) return new ValidationResult($"The value {constant.Value} of constant {constant.Name} is not of type {constant.TypeName}");
                        return null;
                    // double.TryParse uses the current culture, so whether "1,5" or "1.5" passes
                    // depends on the machine's settings.
                    case SupportedTypes.Double:
                        if (!double.TryParse(constant.Value, out _)) return new ValidationResult($"The value {constant.Value} of constant {constant.Name } is not of type {constant.TypeName}");
                        return null;
                    case SupportedTypes.Char:
                        // Counts UTF-16 characters, so a single letter passes, while an empty
                        // string or two characters fail.
                        return constant.Value.Length != 1 ? new ValidationResult("The value '" + constant.Value + "' of constant " + constant.Name + " is not 1 character in size") : null;
                }
            }
            return null;
        }
    }

}
