/*
 * Represents one mapping row from a source expression to a target column whose name and type are
 * read-only in the editor. The imported and deleted expressions are hidden from browsing and are
 * used for advanced mappings. A validation rule registered in the static constructor flags
 * SourceColumn when evaluating it against the available column names yields Context's
 * invalid-expression marker. Create builds a SyncAdvancedMapping with all fields and the column
 * list filled in.
 */
using Sydevan.Data.Business;
using Sydevan.Data.Metadata;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace Sydevan.Asms2.Sync
{
    public class SyncMapping : BusinessEntity
    {
        [Display(Name="resx:target", Order=6)]
        [System.ComponentModel.ReadOnly(true)]
        public virtual string TargetColumn
        {
            get; set;
        }

        [Display(Name="resx:targetType", Order=7)]
        [System.ComponentModel.ReadOnly(true)]
        public virtual string TargetType
        {
            get; set;
        }

        static SyncMapping()
        {
            Context.AddValidationRule<SyncMapping>(x => x.SourceColumn, x => x.ValidateSourceColumnExpression(), "Invalid Expression");
        }

        /// <summary>
        /// Binds every name in Columns to null and evaluates SourceColumn. The row is valid unless
        /// the result equals Context.InvalidExpression. Columns must be non-null, and a duplicated
        /// name makes ToDictionary throw.
        /// </summary>
        protected bool ValidateSourceColumnExpression()
        {
            var parameters = Columns.ToDictionary(x => x, x => (object)null);
            var value = Context.Evaluator(SourceColumn, parameters);
            return !Context.InvalidExpression.Equals(value);
        }

        [Display(Name = "resx:source", Order = 8)]
        [PropertyMetadata(Editor = PropertyEditor.FormulaEditor)]
        [Lookup("parent:AvailableColumnsWithDataType", null)]
        public virtual string SourceColumn
        {
            get; set;
        }

        [Display(Name = "resx:sourceImported", Order = 9)]
        [PropertyMetadata(Editor = PropertyEditor.FormulaEditor)]
        [Lookup("parent:AvailableColumnsWithDataType", null)]
        [Browsable(false)]
        public virtual string SourceImported
        {
            get; set;
        }


        [Display(Name = "resx:sourceDeleted", Order = 10)]
        [PropertyMetadata(Editor = PropertyEditor.FormulaEditor)]
        [Lookup("parent:AvailableColumnsWithDataType", null)]
        [Browsable(false)]
        public virtual string SourceDeleted
        {
            get; set;
        }

        /// <summary>
        /// Returns a SyncAdvancedMapping rather than a plain SyncMapping. The columns passed in
        /// become the names that validation can bind.
        /// </summary>
        public static SyncAdvancedMapping Create(string target, string type, string expression, string imported, string deleted, IEnumerable<String> columns)
        {
            var sm = Context.Create<SyncAdvancedMapping>();
            sm.TargetColumn = target;
            sm.TargetType = type;
            sm.SourceColumn = expression;
            sm.SourceImported = imported;
            sm.SourceDeleted = deleted;
            sm.Columns = columns;
            return sm;
        }

        /// <summary>
        /// Names that SourceColumn expressions may refer to. They are set by Create and read by the
        /// validation rule.
        /// </summary>
        [Browsable(false)]
        public IEnumerable<string> Columns
        {
            get; set;
        }
    }
}
