// Stand-in for DevExpress.Data's in-memory criteria evaluator, which no registry serves: evaluates a
// criteria against objects through CriteriaToEFExpressionConverter, compiled once per row type.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using DevExpress.Data.Linq;

namespace DevExpress.Data.Filtering.Helpers
{
    /// <summary>
    /// Evaluates a criteria on rows by compiling a delegate through
    /// CriteriaToEFExpressionConverter, once for each runtime row type, and reading members from
    /// that type by reflection. The property descriptors passed to the constructors are ignored in
    /// this stub, unlike DevExpress, whose evaluator reads row values through them.
    /// </summary>
    public class ExpressionEvaluator
    {
        readonly CriteriaOperator criteria;
        readonly Dictionary<Type, Func<object, object>> compiled = new Dictionary<Type, Func<object, object>>();

        public ExpressionEvaluator(PropertyDescriptorCollection properties, CriteriaOperator criteria)
        {
            this.criteria = criteria;
        }

        public ExpressionEvaluator(PropertyDescriptorCollection properties, string criteria)
            : this(properties, CriteriaOperator.Parse(criteria))
        {
        }

        /// <summary>The criteria's value for the row; no criteria gives true.</summary>
        public object Evaluate(object row)
        {
            if (ReferenceEquals(criteria, null))
            {
                return true;
            }
            var type = row.GetType();
            Func<object, object> f;
            lock (compiled)
            {
                if (!compiled.TryGetValue(type, out f))
                {
                    f = Compile(type, criteria);
                    compiled[type] = f;
                }
            }
            return f(row);
        }

        /// <summary>The rows for which the criteria is true.</summary>
        public ICollection Filter(IEnumerable rows)
        {
            var result = new List<object>();
            if (rows != null)
            {
                foreach (var row in rows)
                {
                    if (Evaluate(row) is bool b && b)
                    {
                        result.Add(row);
                    }
                }
            }
            return result;
        }

        static Func<object, object> Compile(Type type, CriteriaOperator criteria)
        {
            var row = Expression.Parameter(typeof(object), "row");
            var x = Expression.Parameter(type, "x");
            var body = new CriteriaToEFExpressionConverter().Convert(x, criteria);
            var lambda = Expression.Lambda<Func<object, object>>(
                Expression.Block(new[] { x }, Expression.Assign(x, Expression.Convert(row, type)), Expression.Convert(body, typeof(object))), row);
            return lambda.Compile();
        }
    }
}
