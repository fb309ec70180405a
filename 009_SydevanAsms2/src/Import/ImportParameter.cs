/*
 * Describes one user-supplied import parameter: a name, a data type given as a full .NET type
 * name, an ordinal and a default value kept as text. The static constructor registers validation
 * rules and triggers with the shared Context, so they are in place before the type is first used.
 * Create builds instances through Context.Create and sets all four properties. The names
 * PrintLabel and LabelCount are tied to Boolean and Int32 by both a trigger and a matching rule.
 */
using Sydevan.Data.Business;
using Sydevan.Data.Dynamic;
using Sydevan.Data.Metadata;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using System.ComponentModel.DataAnnotations;

namespace Sydevan.Asms2.Import
{
    public class ImportParameter : BusinessEntity
    {
        #region fields

        /// <summary>
        /// Backing field for Name, needed because its setter raises Notify("Name") while the other
        /// properties are plain auto-properties.
        /// </summary>
        private string name;
        #endregion

        #region properties

        [Display(Name = "resx:name")]
        [PropertyMetadata(Editor = PropertyEditor.EditText)]
        [Lookup("parent:DefaultColumns")]
        public virtual string Name
        {
            get { return this.name; }
            set { this.name = value; Notify("Name"); }
        }

        [Display(Name = "resx:dataType")]
        [Lookup(typeof(Metadata), "GetAllDataTypes")]
        public virtual string DataType { get; set; }


        [Display(Name = "resx:ordinal")]
        public virtual int Ordinal { get; set; }

        [Display(Name = "resx:defValue")]
        [PropertyMetadata(Editor = PropertyEditor.EditText)]
        public virtual string DefaultValue { get; set; }

        #endregion

        static ImportParameter()
        {
            // DataType must be a name that DataTypes.GetType resolves; an unresolved name yields
            // null and fails with "Invalid data type".
            Context.AddValidationRule<ImportParameter>(p => p.DataType, p => DataTypes.GetType(p.DataType) != null, "Invalid data type");
            // Null is treated as an empty name, which the pattern rejects. A name must start with
            // a letter or underscore and continue with letters, digits or underscores, in any
            // case: "_Qty2" passes, while "2Qty" and "Qty-2" fail.
            Context.AddValidationRule<ImportParameter>(p => p.Name, p => Regex.IsMatch((p.Name ?? ""), @"^[a-z_][a-z0-9_]*$", RegexOptions.IgnoreCase), "Invalid parameter name");
            // The condition is Name equal to PrintLabel. The action sets a Boolean type with
            // default "True" and raises Notify for DataType itself, since that auto-property's
            // setter does not.
            Context.AddTrigger<ImportParameter>(p => p.Name == "PrintLabel", x => { x.DataType = typeof(bool).FullName; x.DefaultValue = "True"; x.Notify("DataType"); });
            Context.AddTrigger<ImportParameter>(p => p.Name == "LabelCount", x => { x.DataType = typeof(int).FullName; x.DefaultValue = "1"; x.Notify("DataType"); });
            // These rules apply only when Name is PrintLabel or LabelCount, so a DataType changed
            // away from System.Boolean or System.Int32 after the trigger ran is still reported.
            Context.AddValidationRule<ImportParameter>(p => p.DataType, p => p.Name == "PrintLabel", p => p.DataType == typeof(bool).FullName, "Expected System.Boolean");
            Context.AddValidationRule<ImportParameter>(p => p.DataType, p => p.Name == "LabelCount", p => p.DataType == typeof(int).FullName, "Expected System.Int32");
        }


        /// <summary>
        /// DataType and DefaultValue are assigned after Name, so the passed values are the ones
        /// left even if assigning Name changed them.
        /// </summary>
        public static ImportParameter Create(string name, string dataType, int ordinal, string defaultValue)
        {
            ImportParameter parameter = Context.Create<ImportParameter>();
            parameter.Ordinal = ordinal;
            parameter.Name = name;
            parameter.DataType = dataType;
            parameter.DefaultValue = defaultValue;
            return parameter;
        }


        /// <summary>
        /// Instances start with the System.String type name until DataType is set.
        /// </summary>
        public ImportParameter()
        {
            this.DataType = typeof(string).FullName;
        }
    }
}
