/*
 * Represents one export column: a target column name and a source expression evaluated over
 * QueryType, with ViewType used to show the type the column expects. Create is where instances get
 * their query and view types. Validation parses the expression against QueryType and records the
 * resulting type in ExpressionType.
 */
using Sydevan.Asms2.ImportExport;
using Sydevan.Data;
using Sydevan.Data.Business;
using Sydevan.Data.Dynamic;
using Sydevan.Data.Metadata;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Linq.Expressions;
using System.Text.RegularExpressions;

namespace Sydevan.Asms2.Export
{
    public class ExportMapping : BusinessEntity
    {
        static ExportMapping()
        {
            // Column names must start with a letter followed by word characters: "Total_1" passes
            // and "_x" fails.
            Context.AddValidationRule<ExportMapping>(x => x.ColumnName, x => Regex.IsMatch(x.ColumnName, @"^[a-z][\w]*$", RegexOptions.IgnoreCase), "Invalid property name");
            Context.AddValidationRule<ExportMapping>(x => x.Expression, x => x.ValidateSourceColumnExpression(), "Invalid Expression");
        }

        private bool ValidateSourceColumnExpression()
        {
            if (!string.IsNullOrWhiteSpace(this.Expression))
            {
                try
                {
                    // The expression is parsed as the body of a lambda over one parameter of
                    // QueryType, so QueryType must be set first.
                    var param = System.Linq.Expressions.Expression.Parameter(this.QueryType);
                    var queryable = param.ToLambda(this.Expression);


                    // The parsed expression's type name is stored and announced so it can be
                    // shown. A parse error shows "(error)" and is rethrown, which fails
                    // validation; a blank expression shows "(none)".
                    this.ExpressionType = queryable.Type.GetFullName();
                    Notify("ExpressionType");
                }
                catch (Exception ex)
                {
                    this.ExpressionType = "(error)";
                    Notify("ExpressionType");
                    throw ex;
                }
            }
            else
            {
                this.ExpressionType = "(none)";
                Notify("ExpressionType");
            }

            return true;
        }

        private string m_ColumnName;

        [Display(Name = "resx:name")]
        [Lookup("parent:TargetColumns", null)]
        public virtual string ColumnName
        {
            get
            {
                return this.m_ColumnName;
            }
            set
            {
                this.m_ColumnName = value;
                this.Notify(nameof(ColumnName));
                // ExpectedType depends on ColumnName, so its change is announced as well.
                this.Notify(nameof(ExpectedType));
            }
        }

        [Display(Name = "resx:expectedType")]
        public string ExpectedType
        {
            get
            {
                if (this.ViewType != null)
                {
                    // Looks the column up on ViewType; with no view type or no such property, the
                    // expected type is "(any)".
                    var prop = this.ViewType.GetCachedProperty(this.ColumnName, false);

                    if (prop != null)
                        return prop.PropertyType.GetFullName();
                }

                return "(any)";
            }
        }

        [Display(Name = "resx:exprType")]
        [ReadOnly(true)]
        public string ExpressionType
        {
            get; set;
        }

        private string m_Expression;

        [Display(Name = "resx:source")]
        [PropertyMetadata(Editor = PropertyEditor.Option)]
        [Lookup("parent:AvailableColumns", null)]
        public virtual string Expression
        {
            get
            {
                return this.m_Expression;
            }
            set
            {
                m_Expression = value;
                this.Notify(nameof(Expression));
            }
        }

        public static ExportMapping Create(string target, string type, string expression, Type queryType, Type viewType)
        {
            var result = Context.Create<ExportMapping>();
            result.ColumnName = target;
            result.Expression = expression;
            result.QueryType = queryType;
            // ViewType has an internal setter, so outside this assembly Create is where it gets
            // its value.
            result.ViewType = viewType;

            return result;
        }

        [System.ComponentModel.Browsable(false)]
        public Type QueryType { get; set; }

        [System.ComponentModel.Browsable(false)]
        public Type ViewType { get; internal set; }
    }
}
