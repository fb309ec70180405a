/*
 * Rewrites LINQ expression trees so they run against persistent types. Parameters whose type has a
 * table name but a different persistent type are swapped for parameters of that persistent type.
 * Generic query-operator calls are rebuilt with type arguments recomputed from the rewritten
 * arguments. Member accesses are redirected through PathAttribute paths or to matching mapped
 * properties. Each static entry point builds a fresh visitor; paramMappings lives on that
 * instance, so within one rewrite each original parameter maps to a single new parameter.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Collections.Concurrent;
using System.Collections;
using Sydevan.Data.Business;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace Sydevan.Data.Dynamic
{
    public class EFExpressionVisitor : ExpressionVisitor
    {
        /// <summary>
        /// Parameter to substitute with replacement; null in Rewrite, so there only the type
        /// mapping applies.
        /// </summary>
        private ParameterExpression parameter;
        private Expression replacement;
        protected override Expression VisitParameter(ParameterExpression node)
        {
            // ParameterExpression does not override ==, so this matches only the very same
            // parameter object, not one with an equal name or type.
            if (node == parameter)
            {
                //particular case: lambda expressions uses internal objects that must be translated to the Business Expression
                return replacement;
            }
            else
            {
                //Si el tipo del parámetro es un IView, hay que reemplazarlo por el tipo de la vista de respaldo.
                if (DataTypes.HasTableName(node.Type) && (Context.GetPersistentType(node.Type) != node.Type))
                {
                    // Caching keeps one replacement per original parameter, so a lambda's declared
                    // parameter and its uses in the body stay the same object; fresh parameters
                    // per use would leave the body referring to parameters the lambda never
                    // declares.
                    return paramMappings.GetOrAdd(node, f =>
                    {
                        return Expression.Parameter(Context.GetPersistentType(node.Type), node.Name);
                    });
                }
                return base.VisitParameter(node);
            }
        }

        protected override Expression VisitUnary(UnaryExpression node)
        {
            return base.VisitUnary(node);
        }

        protected override Expression VisitLambda<T>(Expression<T> node)
        {
            // OfType keeps only results that are still parameters, so a parameter substituted by a
            // non-parameter expression disappears from the rebuilt lambda's list. Lambda without a
            // delegate type infers it from the new body and parameter types, so Func<View,bool>
            // can become Func<Persistent,bool>.
            var parms = node.Parameters.Select(x => VisitParameter(x)).OfType<ParameterExpression>().ToList();
            var body = Visit(node.Body);
            return Expression.Lambda(body, parms);
        }
        protected override Expression VisitMethodCall(MethodCallExpression node)
        {
            var objExpr = node.Object;
            if (objExpr != null)
            {
                objExpr = Visit(objExpr);
            }
            // Arguments are visited before the method is rebuilt, so the type arguments below come
            // from the rewritten types rather than the original ones.
            var arguments = node.Arguments.Select(x => Visit(x)).ToList();
            Expression expr;

            if (node.Method.IsGenericMethod)
            {
                var method = node.Method.GetGenericMethodDefinition();
                var types = new Type[method.GetGenericArguments().Length];
                // Source element type: an array's element type, or else the first generic
                // argument, e.g. IQueryable<Order> gives Order.
                types[0] = arguments.First().Type.IsArray ? arguments.First().Type.GetElementType() : arguments.First().Type.GetGenericArguments().First();
                // A source type with several generic arguments does not expose its element type
                // first, so it is read from the second argument's lambda parameter instead.
                if (arguments.First().Type.GetGenericArguments().Length > 1)
                {
                    types[0] = (arguments.ElementAt(1) as LambdaExpression).Parameters.First().Type;
                }
                // For OfType and Cast the type argument is the target type rather than the source
                // element, so it is mapped to its persistent type when it has a table name.
                if (method.Name == "OfType" || method.Name == "Cast")
                {
                    var target = node.Method.GetGenericArguments()[0];
                    types[0] = DataTypes.HasTableName(target) ? Context.GetPersistentType(target) : target;
                }

                if (method.Name == "Where")
                {
                    if (arguments.ElementAt(1).NodeType == ExpressionType.Quote)
                    {
                        var ex = (arguments.ElementAt(1) as UnaryExpression).Operand as LambdaExpression;
                        var param = ex.Parameters[0];
                        var expectedType = arguments.ElementAt(0).Type.GetGenericArguments().First();
                        // A quoted predicate still typed for the view would not match the
                        // rewritten source, so its parameter is swapped for a new one of the
                        // source element type throughout the lambda.
                        if (param.Type != expectedType)
                        {
                            arguments[1] = ReplaceParameter(arguments[1], param, Expression.Parameter(expectedType));
                        }
                    }
                }
                if (method.Name == "Select")
                {
                    // A quoted Expression<Func<...>> is treated as wrapping the delegate as its
                    // first generic argument; otherwise the argument type is taken as the delegate
                    // itself. In both cases Invoke's return type is the result, e.g.
                    // Func<Order,string> gives string.
                    if (DataTypes.Accepts(typeof(LambdaExpression), arguments.ElementAt(1).Type))
                    {
                        var projection = arguments.ElementAt(1).Type.GetGenericArguments().First().GetMember("Invoke").OfType<MethodInfo>().Select(x => x.ReturnType).Single();
                        types[1] = projection;
                    }
                    else
                    {
                        var resultType = arguments.ElementAt(1).Type.GetMember("Invoke").OfType<MethodInfo>().Select(x => x.ReturnType).Single();
                        types[1] = resultType;
                    }
                }
                else if (method.Name == "OrderBy" || method.Name == "OrderByDescending" || method.Name == "ThenBy" || method.Name == "ThenByDescending")
                {
                    if (DataTypes.Accepts(typeof(LambdaExpression), arguments.ElementAt(1).Type))
                    {
                        var projection = arguments.ElementAt(1).Type.GetGenericArguments().First().GetMember("Invoke").OfType<MethodInfo>().Select(x => x.ReturnType).Single();
                        types[1] = projection;
                    }
                    else
                    {
                        var resultType = arguments.ElementAt(1).Type.GetMember("Invoke").OfType<MethodInfo>().Select(x => x.ReturnType).Single();
                        types[1] = resultType;
                    }
                }
                else if (method.Name == "SelectMany")
                {
                    // The selector returns a sequence, so its single generic argument is the
                    // element type, e.g. Func<Order,List<Line>> gives Line. The return type must
                    // have exactly one type argument, otherwise Single throws.
                    if (DataTypes.Accepts(typeof(LambdaExpression), arguments.ElementAt(1).Type))
                    {
                        var projection = arguments.ElementAt(1).Type.GetGenericArguments().First().GetMember("Invoke").OfType<MethodInfo>().Select(x => x.ReturnType).Single().GetGenericArguments().Single();
                        types[1] = projection;
                    }
                    else
                    {
                        var resultType = arguments.ElementAt(1).Type.GetMember("Invoke").OfType<MethodInfo>().Select(x => x.ReturnType).Single().GetGenericArguments().Single();
                        types[1] = resultType;
                    }
                }
                else if (method.Name == "GroupBy")
                {
                    // For GroupBy the second type argument is the key, taken from the key
                    // selector's return type.
                    if (DataTypes.Accepts(typeof(LambdaExpression), arguments.ElementAt(1).Type))
                    {
                        var projection = arguments.ElementAt(1).Type.GetGenericArguments().First().GetMember("Invoke").OfType<MethodInfo>().Select(x => x.ReturnType).Single();
                        types[1] = projection;
                    }
                    else
                    {
                        var resultType = arguments.ElementAt(1).Type.GetMember("Invoke").OfType<MethodInfo>().Select(x => x.ReturnType).Single();
                        types[1] = resultType;
                    }
                }
                // Type arguments still unset are inferred from the visited argument types.
                var methodParams = method.GetParameters();
                // InferTypes only fills slots that are still null, so the values set above take
                // precedence over inferred ones.
                for (int i = 0; i < methodParams.Length && i < arguments.Count; i++)
                {
                    InferTypes(methodParams[i].ParameterType, arguments[i].Type, types);
                }
                // MakeGenericMethod throws if any type argument was left null.
                method = method.MakeGenericMethod(types);
                try
                {
                    // Expression.Call checks each argument against the closed method's parameter
                    // types and throws on a mismatch.
                    expr = Expression.Call(method, arguments);
                }
                catch (Exception ee)
                {
                    throw ee;
                }
            }
            else
            {
                try
                {
                    // Non-generic methods keep their MethodInfo; the visited object and arguments
                    // must still fit its parameter types.
                    expr = node.Update(objExpr, arguments);
                }
                catch (Exception ee)
                {
                    throw ee;
                }
            }
            return expr;



        }

        protected override Expression VisitMember(MemberExpression node)
        {

            //Solo analizo los member expressions.
            //Es posible, por ejemplo, que la visita al parámetro produzca cambio de tipos.
            //En entity framework, se puede extender el query por ser parametrizado, y en los acceso a propiedades (con las attributes propias) puedo modificar
            //la ruta sin afectar la conversión del tipo. Forzando la conversión también, los resultados podrían ser erroneos porque se obtienen los resultados
            //seleccionando la entidad primaria y no los datos empleados en el path.
            if (node.Expression == null)
            {
                //<- we have a static property
                //this is for expressions that end in a static field (like: DateTime.Now)
                return node;
            }
            // The inner expression is visited first so the path or property lookup below sees the
            // rewritten type.
            var expr = Visit(node.Expression);
            if (node.Member.GetCustomAttr<PathAttribute>() != null) //es propiedad
            {
                PathAttribute pa = node.Member.GetCustomAttr<PathAttribute>();

                if (pa.Path.StartsWith("invoke:"))
                {
                    // An invoke: path can produce members that need rewriting themselves, so its
                    // result is visited again; plain paths below are not revisited.
                    Expression expr2 = pa.Apply(expr);
                    if (expr2 != null)
                    {
                        expr2 = Visit(expr2);
                        if (node.Type != expr2.Type)
                        {
                            // The conversion keeps the node's original type, so the enclosing
                            // expression still type-checks against it.
                            return Expression.Convert(expr2, node.Type);
                        }
                        return expr2;
                    }
                    else
                    {
                        return node.Update(expr);
                    }
                }
                else
                {
                    Expression expr2 = pa.Apply(expr);
                    if (expr2 != null)
                    {
                        if (node.Type != expr2.Type)
                        {
                            return Expression.Convert(expr2, node.Type);
                        }
                        return expr2;
                    }
                    else
                    {
                        return node.Update(expr);
                    }
                }
            }
            else if (node.Member.GetCustomAttr<NotMappedAttribute>() != null)
            {
                //Si no hay path, entonces buscar la mejor FK.

                //Son propiedades interconectadas que no tienen path, pero la relación se realiza por la foreign key con la que termina en propiedad al final.

                //if p1 is property without path
                if (node.Member is PropertyInfo)
                {
                    var pp1 = node.Member as PropertyInfo;
                    if (DataTypes.Accepts(typeof(IEnumerable<BusinessEntity>), pp1.PropertyType))
                    {
                        //si es collection, hay que averiguar cuál de todas las collection de expr.Type es la correspondiente.
                        var innerType = typeof(IEnumerable<>).MakeGenericType(pp1.PropertyType.GetGenericArguments().First());
                        // Single requires exactly one mapped property on the rewritten type whose
                        // type accepts a sequence of the element type; zero or several matches
                        // throw.
                        var pp2 = expr.Type.GetProperties().Single(x => DataTypes.Accepts(innerType, x.PropertyType) && x.GetCustomAttr<NotMappedAttribute>() == null);
                        return Expression.Property(expr, pp2);
                    }
                    if (DataTypes.Accepts(typeof(BusinessEntity), pp1.PropertyType))
                    {
                        // The same single-match rule applies to a one-entity navigation: exactly
                        // one mapped property must accept the unmapped property's type.
                        var pp2 = expr.Type.GetProperties().Single(x => DataTypes.Accepts(pp1.PropertyType, x.PropertyType) && x.GetCustomAttr<NotMappedAttribute>() == null);
                        return Expression.Property(expr, pp2);
                    }
                }

            }
            // Resolving by name on the rewritten expression finds the same-named member on the
            // persistent type, since the original MemberInfo belongs to the view type.
            return Expression.PropertyOrField(expr, node.Member.Name);
        }

        /// <summary>
        /// Projection must have exactly one parameter. Its body is returned with that parameter
        /// replaced, e.g. x =&gt; x.Customer with parameter o.Order yields o.Order.Customer,
        /// rewritten as well.
        /// </summary>
        public static Expression Eval<T, TResult>(Expression parameter, Expression<Func<T, TResult>> projection) 
            where T : BusinessEntity
        {
            return new EFExpressionVisitor
            {
                parameter = projection.Parameters.Single(),
                replacement = parameter
            }.Visit(projection.Body);
        }


        /// <summary>
        /// Visits with no substitution, so only the persistent-type mapping and member redirection
        /// apply.
        /// </summary>
        public static Expression Rewrite(Expression expression)
        {
            try
            {
                return new EFExpressionVisitor
                {
                    parameter = null,
                    replacement = null
                }.Visit(expression);
            }
            catch (Exception mm)
            {
                throw mm;
            }
        }
        /// <summary>
        /// Substitutes p with newp everywhere in the expression and applies the same type
        /// rewriting.
        /// </summary>
        public static Expression ReplaceParameter(Expression expression, ParameterExpression p, Expression newp)
        {
            return new EFExpressionVisitor
            {
                parameter = p,
                replacement = newp
            }.Visit(expression);
        }
        /// <summary>
        /// Recursively matches a declared parameter type against an argument type to fill method
        /// type arguments. E.g. Expression&lt;Func&lt;TSource,bool&gt;&gt; against
        /// Expression&lt;Func&lt;Order,bool&gt;&gt; descends through Func and sets the TSource slot
        /// to Order. The DeclaringMethod check skips generic parameters that belong to a type
        /// rather than the method.
        /// </summary>
        private static void InferTypes(Type param, Type arg, Type[] types)
        {
            if (param.IsGenericParameter)
            {
                if (param.DeclaringMethod != null && types[param.GenericParameterPosition] == null)
                {
                    types[param.GenericParameterPosition] = arg;
                }
                return;
            }
            if (!param.IsGenericType || !param.ContainsGenericParameters)
            {
                return;
            }
            var def = param.GetGenericTypeDefinition();
            // Only the argument type itself or one of its interfaces is matched; base classes are
            // not searched, e.g. List<Order> matches IEnumerable<TSource> through its
            // IEnumerable<Order> interface.
            var match = arg.IsGenericType && arg.GetGenericTypeDefinition() == def ? arg
                : arg.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == def);
            if (match == null)
            {
                return;
            }
            var pa = param.GetGenericArguments();
            var ma = match.GetGenericArguments();
            for (int i = 0; i < pa.Length && i < ma.Length; i++)
            {
                InferTypes(pa[i], ma[i], types);
            }
        }
        /// <summary>
        /// Holds the persistent-type parameters created during this visitor's rewrite.
        /// </summary>
        ConcurrentDictionary<ParameterExpression, ParameterExpression> paramMappings = new ConcurrentDictionary<ParameterExpression, ParameterExpression>();
    }
}
