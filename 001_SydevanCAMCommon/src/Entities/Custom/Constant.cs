/*
 * Holds a named, typed constant with a value expression, a comment and a group, with display
 * metadata for grid editing. The Type property maps the chosen TypeName to one of five supported
 * CLR types, and Clone builds a separate copy through the internal copy constructor.
 */
using Sydevan.CAM.Common.Interfaces;
using Sydevan.CAM.Common.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Text.Json.Serialization;
using DevExpress.Mvvm.DataAnnotations;

namespace Sydevan.CAM.Common.Entities.Custom
{
	public class Constant : ICloneable, IConstant
    {
        [Display(ResourceType = typeof(Resources), Name = "Sydevan_CAM_Common_Entities_Custom_Constant_Name_Name", Description = "Sydevan_CAM_Common_Entities_Custom_Constant_Name_Description")]
        [Required]
        public string Name { get; set; }

        [Display(ResourceType = typeof(Resources), Name = "Sydevan_CAM_Common_Entities_Custom_Constant_Value_Name", Description = "Sydevan_CAM_Common_Entities_Custom_Constant_Value_Description")]
        [Required]
        [GridEditor(TemplateKey = "ExpressionOperation")]
        public string Value { get; set; }

		[Display(ResourceType = typeof(Resources), Name = "Sydevan_CAM_Common_Entities_Custom_Constant_TypeName_Name", Description = "Sydevan_CAM_Common_Entities_Custom_Constant_TypeName_Description")]
        public SupportedTypes TypeName { get; set; }

        [Display(AutoGenerateField = false)]
        [JsonIgnore]
        public Type Type { get => Supported.FirstOrDefault(x => x.Name.Equals(TypeName.ToString(), StringComparison.InvariantCultureIgnoreCase)); }

        [Display(ResourceType = typeof(Resources), Name = "Sydevan_CAM_Common_Entities_Custom_Constant_Comment_Name", Description = "Sydevan_CAM_Common_Entities_Custom_Constant_Comment_Description")]
        public string Comment { get; set; }

		[Display(ResourceType = typeof(Resources), Name = "Sydevan_CAM_Common_Entities_Custom_Constant_Group_Name", Description = "Sydevan_CAM_Common_Entities_Custom_Constant_Group_Description")]
		public string Group { get; set; }

		public Constant() { }

        /// <summary>
        /// Copies each property value. The strings are shared with the source, which is harmless
        /// because strings are immutable.
        /// </summary>
        internal Constant(Constant constant) : this()
        {
            Name = constant.Name;
            Value = constant.Value;
            TypeName = constant.TypeName;
            Comment = constant.Comment;
			Group = constant.Group;
		}

        public object Clone()
        {
            return new Constant(this);
        }

        /// <summary>
        /// Lookup table used by Type. A type added here becomes resolvable only if SupportedTypes
        /// has a member whose name matches its Type.Name.
        /// </summary>
        internal static List<Type> Supported = new List<Type>()
        { typeof(bool), typeof(int), typeof(double), typeof(string), typeof(char) };

    }
}
