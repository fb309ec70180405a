/*
 * Wraps an optional predicate expression. An empty filter, such as Null or a default value,
 * converts back as x => true, so it matches every item.
 */
using System;
using System.Linq.Expressions;

namespace Sydevan.Data.Dynamic
{
	public struct DynamicFilter<T>
	{
		public static readonly DynamicFilter<T> Null = new DynamicFilter<T>();

		public static readonly Expression<Func<T, bool>> TrueExpression = x => true;
		public static readonly Expression<Func<T, bool>> FalseExpression = x => false;

		public Expression<Func<T, bool>> Expression { get; private set; }

		public static implicit operator Expression<Func<T, bool>>(DynamicFilter<T> filter)
		{
			// A filter without an expression is treated as TrueExpression.
			return filter.Expression ?? DynamicFilter<T>.TrueExpression;
		}

		public static implicit operator DynamicFilter<T>(Expression<Func<T, bool>> expr)
		{
			var ret = new DynamicFilter<T>();
			ret.Expression = expr;

			return ret;
		}
	}
}
