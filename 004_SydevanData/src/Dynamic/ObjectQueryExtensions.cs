/*
 * Builds and reshapes Entity Framework LINQ queries whose element type is only known at runtime,
 * so most Queryable and Enumerable calls are made through MakeGenericMethod and Invoke. String
 * criteria are parsed with DevExpress CriteriaOperator and turned into Where clauses or single
 * expressions. Dictionaries of string values become equality or membership predicates. Queries are
 * projected onto view, proxy or runtime-derived types by binding each target property to a path
 * expression. The remaining helpers run queries into List<T> or EditList<T> instances.
 */
using Sydevan.Data.Business;
using Sydevan.Data.Editing;
using DevExpress.Data.Linq;
using DevExpress.Data.Linq.Helpers;
using DevExpress.Data.Filtering;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.SqlServer;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace Sydevan.Data.Dynamic
{
    public static class ObjectQueryExtensions
    {
        /// <summary>
        /// C# runs this before the first member of the class is used, so every converter created
        /// below sees DbFunctions and SqlFunctions assigned to the converter's static function-type
        /// settings.
        /// </summary>
        static ObjectQueryExtensions()
        {
            CriteriaToEFExpressionConverter.EntityFunctionsType = typeof(DbFunctions);
            CriteriaToEFExpressionConverter.SqlFunctionsType = typeof(SqlFunctions);
        }

        /// <summary>
        /// Appends the parsed criteria as a Where clause, with parameters for its ? marks; a null,
        /// empty or whitespace filter leaves the query unchanged.
        /// </summary>
        public static IQueryable Where(this IQueryable query, string filter, params object[] parameters)
        {
            if (!string.IsNullOrWhiteSpace(filter))
            {
                var converter = new CriteriaToEFExpressionConverter();
                query = CriteriaToQueryableExtender.AppendWhere(query, converter, CriteriaOperator.Parse(filter, parameters));
            }
            return query;
        }

        /// <summary>
        /// Works like the untyped overload, but passes no parameters to Parse, so the filter has no
        /// values to bind to ? marks. The result is cast back to IQueryable&lt;T&gt;.
        /// </summary>
        public static IQueryable<T> Where<T>(this IQueryable<T> query, string filter)
        {
            if (!string.IsNullOrWhiteSpace(filter))
            {
                var converter = new CriteriaToEFExpressionConverter();
                query = (IQueryable<T>)CriteriaToQueryableExtender.AppendWhere(query, converter, CriteriaOperator.Parse(filter));
            }
            return query;
        }

        /// <summary>
        /// Builds Queryable.FirstOrDefault for the runtime element type, runs it, and casts the
        /// boxed result to T. T must be assignable from the element type, or the cast throws. An
        /// empty query makes Invoke return null.
        /// </summary>
        public static T FirstOrDefault<T>(this IQueryable query)
        {
            var method = LinqMethods.QueryableFirstOrDefault.MakeGenericMethod(query.ElementType);
            return (T)method.Invoke(null, new[] { query });
        }

        /// <summary>
        /// Checks an expression without touching any data. It projects an empty array of the type
        /// through the parsed criteria and reads the resulting lambda's body type. Parse or
        /// conversion errors propagate as exceptions. If expectedType is given and its Accepts
        /// check rejects the body type, an exception names both types. For example, "Price * 2"
        /// over a decimal Price yields a decimal body.
        /// </summary>
        public static void ValidateExpression(this Type type, string expression, Type expectedType = null)
        {
            var converter = new CriteriaToEFExpressionConverter();
            // A zero-length array is enough, because only the expression tree that MakeSelect
            // builds is inspected and nothing is enumerated.
            var collection = Array.CreateInstance(type, 0).AsQueryable();
            // This relies on the shape Queryable.Select produces: argument 1 of the call is a
            // Quote UnaryExpression whose Operand is the selector lambda.
            var headerLambda = ((collection.MakeSelect(converter, CriteriaOperator.Parse(expression)).Expression as MethodCallExpression)
                .Arguments[1] as UnaryExpression).Operand as LambdaExpression;

            if (expectedType != null && !expectedType.Accepts(headerLambda.Body.Type))
            {
                throw new Exception(string.Format("Invalid expression type: {0}; expected {1}", headerLambda.Body.Type.GetFullName(), expectedType.GetFullName()));
            }
        }

        /// <summary>
        /// Uses the same empty-array trick as ValidateExpression to parse a criteria string into a
        /// lambda. It then swaps the lambda's own parameter for p, so the body can be embedded in a
        /// larger tree built on p. Select(Expression, string) falls back to this when the member is
        /// not a direct property or field.
        /// </summary>
        public static Expression ToLambda(this ParameterExpression p, string expression)
        {
            var converter = new CriteriaToEFExpressionConverter();
            var collection = Array.CreateInstance(p.Type, 0).AsQueryable();
            var q = collection.MakeSelect(converter, CriteriaOperator.Parse(expression)).Expression;
            var headerLambda = ((q as MethodCallExpression).Arguments[1] as UnaryExpression).Operand as LambdaExpression;
            return EFExpressionVisitor.ReplaceParameter(headerLambda.Body, headerLambda.Parameters.First(), p);
        }

        /// <summary>
        /// Each key must name a property of the element type. Each value must be a string array
        /// holding exactly one string, which is parsed into a list. The dictionary is changed in
        /// place: each value is replaced by its parsed list, so the caller sees the parsed values
        /// afterwards. A null or empty dictionary returns the query unchanged.
        /// </summary>
        public static IQueryable Filter(this IQueryable query, Dictionary<string, object> filter)
        {
            if (filter != null && filter.Any())
            {
                ParameterExpression item = Expression.Parameter(query.ElementType);
                Expression predicate = null;

                // Iterates a copy, because writing filter[condition.Key] while enumerating the
                // dictionary itself would throw InvalidOperationException.
                foreach (var condition in filter.ToList())
                {

                    PropertyInfo pi = item.Type.GetCachedProperty(condition.Key, true);
                    if (pi == null)
                    {
                        throw new InvalidOperationException("Filter property not found: " + condition.Key);
                    }

                    var type = pi.PropertyType;
                    // For collection properties, the element type is used for parsing and
                    // comparison. IEnumerable<int> gives int directly, and List<string> gives
                    // string through its IEnumerable<string> interface. String is excluded because
                    // it implements IEnumerable<char>.
                    if (type != typeof(string) && typeof(IEnumerable).Accepts(type))
                    {
                        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IEnumerable<>))
                        {
                            type = type.GetGenericArguments().Single();
                        }
                        else
                        {
                            type = type.GetInterfaces().Where(x => x.IsGenericType && x.GetGenericTypeDefinition() == typeof(IEnumerable<>)).First().GetGenericArguments().Single();
                        }
                    }

                    // The single string is parsed with List<type> as the target. A condition whose
                    // parsed list is empty adds no predicate at all.
                    var values = typeof(List<>).MakeGenericType(type).Parse((condition.Value as string[]).Single()) as IList;
                    filter[condition.Key] = values;
                    if (values.Count == 0)
                    {
                        continue;
                    }

                    Expression comparison = null;

                    // There are four cases. A scalar property with one value uses equality. A
                    // collection property with one value uses Contains on the property. A
                    // collection property with several values tests whether the property
                    // intersects the values. A scalar property with several values checks whether
                    // the value list contains the property. For example, Tags with values a and b
                    // becomes Tags.Intersect([a, b]).Any().
                    if (values.Count == 1)
                    {
                        if (type != pi.PropertyType)
                        {
                            // Here type is the collection's element type, so the constant is typed
                            // to match Enumerable.Contains<type>.
                            comparison = Expression.Call(LinqMethods.EnumerableContains.MakeGenericMethod(type), Expression.Property(item, pi), Expression.Constant(values[0], type));
                        }
                        else
                        {
                            comparison = Expression.Equal(Expression.Property(item, pi), Expression.Constant(values[0], type));
                        }
                    }
                    else
                    {
                        if (type != pi.PropertyType)
                        {
                            var enumerableAny = LinqMethods.EnumerableAny.MakeGenericMethod(type);
                            var enumerableIntersect = LinqMethods.EnumerableIntersect.MakeGenericMethod(type);

                            comparison = Expression.Call(enumerableAny,
                                 Expression.Call(enumerableIntersect, Expression.Property(item, pi), Expression.Constant(values)));
                        }
                        else
                        {
                            // The list itself is the source and the property is the item looked
                            // for, so the query becomes a membership test of the column against
                            // the parsed values.
                            comparison = Expression.Call(
                                LinqMethods.EnumerableContains.MakeGenericMethod(pi.PropertyType),
                                Expression.Constant(values), Expression.Property(item, pi));
                        }
                    }

                    // Conditions are joined with And, so a row must satisfy every key in the
                    // dictionary.
                    if (predicate != null)
                    {
                        predicate = Expression.And(predicate, comparison);
                    }
                    else
                    {
                        predicate = comparison;
                    }
                }

                // The predicate stays null when every parsed list was empty, and the query is then
                // returned unfiltered.
                if (predicate != null)
                {
                    var where = LinqMethods.QueryableWhere.MakeGenericMethod(query.ElementType);
                    var whereBy = Expression.Lambda(predicate, item);
                    query = (IQueryable)where.Invoke(null, new object[] { query, whereBy });
                }
            }

            return query;
        }



        /// <summary>
        /// Passes the expression tree through EFExpressionVisitor.Rewrite and builds a new query on
        /// the same provider. The cast requires the rewritten tree to keep the element type T.
        /// </summary>
        public static IQueryable<T> Rewrite<T>(this IQueryable<T> query)
        {
            var q = EFExpressionVisitor.Rewrite(query.Expression);
            query = (IQueryable<T>)query.Provider.CreateQuery(q);
            return query;
        }

        public static IQueryable Rewrite(this IQueryable query)
        {
            // Element types whose name starts with DynamicType_ are returned as they are, without
            // rewriting.
            if (query.ElementType.Name.StartsWith("DynamicType_"))
            {
                return query;
            }
            query = query.Provider.CreateQuery(EFExpressionVisitor.Rewrite(query.Expression));
            return query;
        }



        /// <summary>
        /// The output type is chosen in this order: the explicit type, then the derived type the
        /// thread's DynamicDbContext gives for a CustomView P, then the rules' ProxyType when P is
        /// a BusinessEntity, and finally P itself. A property is bound if it has a PathAttribute or
        /// matches a persisted property of the source. The cast to IQueryable&lt;P&gt; succeeds
        /// through covariance when the output type is a reference type derived from P.
        /// </summary>
        public static IQueryable<P> CreateProjection<P>(this IQueryable q, Type type = null)
        {
            q = q.Rewrite();

            
            if (type == null && typeof(P).GetCustomAttr<CustomViewAttribute>() != null)
            {
                type = DynamicDbContext.GetThreadContext().GetDerivedType(typeof(P));
            }

            Type outputType = type ?? (typeof(BusinessEntity).Accepts<P>() ? Context.GetRules<P>().ProxyType : typeof(P));

            ParameterExpression parameter = Expression.Parameter(q.ElementType);
            List<MemberAssignment> memberBindings = new List<MemberAssignment>();

            foreach (var targetProperty in outputType.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(x => x.GetCustomAttr<PathAttribute>() != null || q.ElementType.GetPersistedProperty(x.Name) != null))
            {
                var path = targetProperty.GetCustomAttr<PathAttribute>() ?? new PathAttribute(targetProperty.Name);

                try
                {
                    // Apply may return null, and such properties are left out of the initializer
                    // rather than failing.
                    Expression lambda = path.Apply(parameter);

                    if (lambda != null)
                    {
                        // A Convert is needed when the path's type differs from the property's
                        // type, for example int into int?. Without it, Expression.Bind throws.
                        if (targetProperty.PropertyType != lambda.Type)
                        {
                            lambda = Expression.Convert(lambda, targetProperty.PropertyType);
                        }

                        memberBindings.Add(Expression.Bind(targetProperty, lambda));
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }

            // The output type needs a public parameterless constructor. If it has none,
            // GetConstructor returns null and Expression.New throws.
            LambdaExpression newSelector = Expression.Lambda(Expression.MemberInit(Expression.New(outputType.GetConstructor(Type.EmptyTypes)), memberBindings), parameter);
            q = (IQueryable)typeof(Queryable)
                .GetMethods().Where(x => x.Name == "Select")
                .First().MakeGenericMethod(q.ElementType, outputType)
                .Invoke(null, new object[] { q, newSelector });


            // The projected query is rewritten again, so the Select just added also passes through
            // EFExpressionVisitor.
            q = q.Rewrite();
            return (IQueryable<P>)q;
        }

        /// <summary>
        /// Works like CreateProjection, but starts from the context's set for the entity's table
        /// name and projects straight onto viewType. It does no output-type selection and no
        /// Rewrite step.
        /// </summary>
        public static IQueryable CreateQuery(this DynamicDbContext context, Type entityType, Type viewType)
        {
            try
            {

                IQueryable q = context.Set(entityType.GetTableName());

                ParameterExpression parameter = Expression.Parameter(q.ElementType);
                List<MemberAssignment> memberBindings = new List<MemberAssignment>();

                foreach (var targetProperty in viewType.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(x => x.GetCustomAttr<PathAttribute>() != null || q.ElementType.GetPersistedProperty(x.Name) != null))
                {
                    var path = targetProperty.GetCustomAttr<PathAttribute>() ?? new PathAttribute(targetProperty.Name);
                    Expression lambda = path.Apply(parameter);

                    if (lambda != null)
                    {
                        if (targetProperty.PropertyType != lambda.Type)
                        {
                            lambda = Expression.Convert(lambda, targetProperty.PropertyType);
                        }

                        memberBindings.Add(Expression.Bind(targetProperty, lambda));
                    }

                }

                LambdaExpression newSelector = Expression.Lambda(Expression.MemberInit(Expression.New(viewType.GetConstructor(Type.EmptyTypes)), memberBindings), parameter);
                q = (IQueryable)typeof(Queryable)
                    .GetMethods().Where(x => x.Name == "Select")
                    .First().MakeGenericMethod(q.ElementType, viewType)
                    .Invoke(null, new object[] { q, newSelector });

                return q;

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// Calls Enumerable.ToList for the runtime element type, which runs the query and returns a
        /// List of that type.
        /// </summary>
        public static IList ToLocalList(this IQueryable query)
        {
            var type = query.ElementType;
            return (IList)LinqMethods.EnumerableToList.MakeGenericMethod(type).Invoke(null, new object[] { query });
        }

        /// <summary>
        /// Runs the query into a List of the element type, then passes it to the constructor of
        /// EditList of that same type.
        /// </summary>
        public static IList ToEditList(this IQueryable query)
        {
            var type = query.ElementType;
            object collection = LinqMethods.EnumerableToList.MakeGenericMethod(type).Invoke(null, new object[] { query });
            return (IList)Activator.CreateInstance(typeof(EditList<>).MakeGenericType(type), new object[] { collection });
        }

        /// <summary>
        /// Creates a List of the constrained type from the sequence through List's
        /// IEnumerable&lt;T&gt; constructor. The sequence must really be an IEnumerable of that
        /// type, or Activator finds no matching constructor and throws MissingMethodException.
        /// </summary>
        public static IList ToList(this IEnumerable list, Type castType)
        {
            Type type = Context.GetConstrainedType(castType);
            return (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(type), new object[] { list });
        }

        public static IList ToTypedList(this IEnumerable list)
        {
            // The element type comes from the runtime type of the first item, so the sequence is
            // enumerated twice. An empty sequence gives a List of the constrained object type. Any
            // later item not assignable to that type makes IList.Add throw ArgumentException.
            Type type = Context.GetConstrainedType(list.Cast<object>().Select(x => x.GetType()).FirstOrDefault() ?? typeof(object));
            IList output = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(type));
            foreach (object x in list)
            {
                output.Add(x);
            }

            return output;
        }

        /// <summary>
        /// Queryables take the query path and are materialized there. Other sequences are wrapped
        /// in an EditList typed by the first item's runtime type, or by object when the sequence is
        /// empty.
        /// </summary>
        public static IList ToEditList(this IEnumerable list)
        {
            if (list is IQueryable query)
            {
                return query.ToEditList();
            }

            Type type = list.Cast<object>().Select(x => x.GetType()).FirstOrDefault() ?? typeof(object);
            return (IList)Activator.CreateInstance(typeof(EditList<>).MakeGenericType(type), new object[] { list });
        }

        public static IEnumerable<T> ToEditList<T>(this IEnumerable<T> list)
        {
            // The cast holds through covariance when the EditList's runtime element type derives
            // from T.
            return (IEnumerable<T>)ToEditList((IEnumerable)list);
        }

        public static IEnumerable<T> ToEditList<T>(this IQueryable<T> query) where T : class
        {
            // This overload is chosen over the IEnumerable<T> one for queries. It rewrites the
            // expression before running it.
            return (IEnumerable<T>)((IQueryable)query).Rewrite().ToEditList();
        }

        public static IEnumerable<T> ToLocalList<T>(this IQueryable<T> query)
        {
            return (IEnumerable<T>)((IQueryable)query).Rewrite().ToLocalList();
        }



        /// <summary>
        /// Evaluates mappings in memory rather than in SQL. For each element, Context.Evaluator is
        /// invoked with a mapping's Expression value and the element. Each result is assigned to a
        /// runtime-derived BusinessEntity type whose properties are all typed object. The selector
        /// is compiled and applied with Enumerable.Select, so the source query is run and
        /// enumerated on the client.
        /// </summary>
        public static IEnumerable SelectLocal(this IQueryable query, IEnumerable<PropertyMapping> mappings)
        {
            var parameter = Expression.Parameter(query.ElementType);
            ConstantExpression evaluator = Expression.Constant(Context.Evaluator);
            var lambdas = mappings.Select(x => new
            {
                TargetProperty = x.TargetProperty,
                Lambda = Expression.Invoke(evaluator, Expression.Constant(x.Expression), parameter)
            }).ToList();

            var clientProperties = lambdas.Select(x => new KeyValuePair<string, string>(x.TargetProperty.Name, typeof(object).FullName)).ToList();
            // An instance is created only so its runtime type can be read.
            var type = DynamicProxies.CreateDerivedTypeInstance<BusinessEntity>(clientProperties).GetType();

            Delegate selector = Expression.Lambda(Expression.MemberInit(Expression.New(type.GetConstructor(Type.EmptyTypes)), lambdas.Select(x => Expression.Bind(type.GetProperty(x.TargetProperty.Name), x.Lambda))), parameter).Compile();
            typeof(Enumerable).GetMethod("ToList").MakeGenericMethod(query.ElementType).Invoke(null, new[] { query });
            var list = (IEnumerable)typeof(Enumerable).GetMethods().Where(x => x.Name == "Select").First().MakeGenericMethod(query.ElementType, type).Invoke(null, new object[] { query, selector });
            // The projected sequence is materialized here, so every evaluator call happens before
            // the method returns.
            list = (IEnumerable)typeof(Enumerable).GetMethod("ToList").MakeGenericMethod(type).Invoke(null, new object[] { list });
            return list;
        }

        /// <summary>
        /// Projects each row onto a derived type with no extra properties. A property is bound only
        /// if it is writable, is not a client property, has a Column or Path attribute, and is not
        /// a collection. String is still allowed, since it implements IEnumerable&lt;char&gt;.
        /// </summary>
        public static IQueryable SelectAll(this IQueryable query)
        {
            var parameter = Expression.Parameter(query.ElementType);
            Type type = DynamicProxies.DeriveTypeForQuery(parameter.Type, Enumerable.Empty<KeyValuePair<string, Type>>());
            IEnumerable<MemberAssignment> bindings = type.GetProperties()
                .Where(x =>
                            x.CanWrite
                            && x.GetCustomAttribute<ClientPropertyAttribute>() == null
                            && (x.GetCustomAttribute<ColumnAttribute>() != null || x.GetCustomAttribute<PathAttribute>() != null)
                            && (x.PropertyType == typeof(string) || !x.PropertyType.GetInterfaces().Any(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>)))
                )
                .Select(x => Bind(x, parameter.Select(x.Name)));

            var lambda = Expression.Lambda(
                Expression.MemberInit(Expression.New(type.GetConstructor(Type.EmptyTypes)),
                bindings
                ), parameter);
            query = (IQueryable)LinqMethods.QueryableSelect.MakeGenericMethod(query.ElementType, type)
                .Invoke(null, new object[] { query, lambda });

            return query;
        }

        /// <summary>
        /// Each mapping key is a target property name, and each value is a member or criteria path
        /// on the source element. The derived type gets one property per mapping, typed like its
        /// source expression. Duplicate target names make ToDictionary throw ArgumentException.
        /// Expressions on client-side members are left out of the initializer.
        /// </summary>
        public static IQueryable Select(this IQueryable query, IEnumerable<KeyValuePair<string, string>> mappings, Type viewType)
        {
            ParameterExpression parameter = Expression.Parameter(query.ElementType);
            var lambdas = mappings.Select(x => new
            {
                TargetProperty = x.Key,
                Lambda = parameter.Select(x.Value)
            }).ToList();

            var clientProperties = lambdas.Select(x => new KeyValuePair<string, string>(x.TargetProperty, x.Lambda.Type.GetValueType().GetFullName())).ToList();
            Type derivedType = DynamicProxies.DeriveTypeForQuery(viewType ?? typeof(BusinessEntity), lambdas.ToDictionary(x => x.TargetProperty, x => x.Lambda.Type));

            if (viewType != null)
            {
                // ServerIncludeAlways properties are added after the type is derived, so they must
                // already exist on viewType. Each must also carry a PathAttribute, because its
                // Path is read here.
                foreach (var p in viewType.GetProperties().Where(x => x.GetCustomAttr<ServerIncludeAlwaysAttribute>() != null))
                {
                    lambdas.Add(new
                    {
                        TargetProperty = p.Name,
                        Lambda = parameter.Select(p.GetCustomAttr<PathAttribute>().Path)
                    });
                }
            }

            Expression lambda = Expression.Lambda(
                Expression.MemberInit(Expression.New(derivedType.GetConstructor(Type.EmptyTypes)),
                lambdas.Where(x => !x.Lambda.IsClientSideProperty()).Select(x => Bind(derivedType.GetCachedProperty(x.TargetProperty, true), x.Lambda))
                ), parameter);

            query = (IQueryable)typeof(Queryable).GetMethods().Where(x => x.Name == "Select")
                .First()
                .MakeGenericMethod(query.ElementType, derivedType)
                .Invoke(null, new object[] { query, lambda });

            return query;
        }

        /// <summary>
        /// Gets a MethodInfo from a method group converted to Func, so the parser methods are found
        /// without string lookups.
        /// </summary>
        private static MethodInfo GetMethodInfo<K, V>(Func<K, V> fn)
        {
            return fn.Method;
        }

        /// <summary>
        /// Equal types are bound directly. A string source going into an int, double or decimal
        /// property, nullable or not, is passed through the matching DataFunctions parser. For
        /// example, a string column bound to an int? property becomes DataFunctions.ToInt(column).
        /// Any other mismatch gets a plain Convert.
        /// </summary>
        private static MemberAssignment Bind(PropertyInfo propertyInfo, Expression lambda)
        {
            if (propertyInfo.PropertyType != lambda.Type)
            {
                if (lambda.Type == typeof(string))
                {
                    MethodInfo parser = null;
                    if (propertyInfo.PropertyType.GetValueType() == typeof(int))
                    {
                        parser = GetMethodInfo<object, int?>(DataFunctions.ToInt);
                    }
                    else if (propertyInfo.PropertyType.GetValueType() == typeof(double))
                    {
                        parser = GetMethodInfo<object, double?>(DataFunctions.ToDouble);
                    }
                    else if (propertyInfo.PropertyType.GetValueType() == typeof(decimal))
                    {
                        parser = GetMethodInfo<object, decimal?>(DataFunctions.ToDecimal);
                    }

                    if (parser != null)
                    {
                        return Expression.Bind(propertyInfo, Expression.Call(parser, lambda));
                    }
                }

                return Expression.Bind(propertyInfo, Expression.Convert(lambda, propertyInfo.PropertyType));
            }

            return Expression.Bind(propertyInfo, lambda);
        }

        /// <summary>
        /// True only for a bare member access whose member carries ClientPropertyAttribute. A
        /// member wrapped in Convert is a UnaryExpression and so returns false.
        /// </summary>
        public static bool IsClientSideProperty(this Expression p)
        {
            return ((p as MemberExpression)?.Member?.GetCustomAttr<ClientPropertyAttribute>() != null);
        }

        /// <summary>
        /// First tries a property or field with that name. If none exists, the exception is caught
        /// and its message is written to the console. A member with a PathAttribute on a type that
        /// has a table name is replaced by its path. Results whose type IsNullable rejects are
        /// wrapped in a Convert to the ToNullable form. When there is no such member and p is a
        /// parameter, the member string is parsed as a criteria expression.
        /// </summary>
        public static Expression Select(this Expression p, string member)
        {
            MemberExpression lambda = null;
            try
            {
                lambda = Expression.PropertyOrField(p, member);
            }
            catch (Exception ex) { Console.WriteLine(ex.Message); }

            if (lambda != null)
            {
                var path = lambda.Member.GetCustomAttr<PathAttribute>();

                if (path != null && p.Type.HasTableName())
                {
                    p = path.Apply(p);
                }
                else
                {
                    p = lambda;
                }

                if (!p.Type.IsNullable())
                {
                    p = Expression.Convert(p, p.Type.ToNullable());
                }

                return p;
            }

            if (p is ParameterExpression px)
            {
                return px.ToLambda(member);
            }

            throw new ArgumentException("Invalid parameter!");
        }

        /// <summary>
        /// Adds an Include, by property name, for every property that is not NotMapped and whose
        /// type BusinessEntity accepts, one level deep. It then turns off change tracking, so
        /// returned entities are not tracked by the context.
        /// </summary>
        public static DbQuery IncludeAll(this DbQuery q)
        {
            foreach (var item in q.ElementType.GetProperties().Where(x => x.GetCustomAttr<NotMappedAttribute>() == null && typeof(BusinessEntity).Accepts(x.PropertyType)))
            {
                q = q.Include(item.Name);
            }

            q = q.AsNoTracking();

            return q;
        }

        /// <summary>
        /// Finds the single-argument Queryable.Count for the runtime element type and runs it at
        /// once, unlike the deferred helpers above.
        /// </summary>
        public static int Count(this IQueryable q)
        {
            return (int)typeof(Queryable).GetMethods().Where(x => x.Name == "Count" && x.GetParameters().Length == 1).Single()
                .MakeGenericMethod(q.ElementType)
                .Invoke(null, new object[] { q });
        }

        /// <summary>
        /// Both queries must have the same element type, or InvalidOperationException is thrown.
        /// Concat keeps duplicate rows from both sides.
        /// </summary>
        public static IQueryable Concat(this IQueryable q1, IQueryable q2)
        {
            MethodInfo concat = typeof(Queryable).GetMethods().Where(x => x.Name == "Concat").Single();
            if (q1.ElementType != q2.ElementType)
            {
                throw new InvalidOperationException();
            }
            return (IQueryable)concat
                .MakeGenericMethod(q1.ElementType)
                .Invoke(null, new object[] { q1, q2 });
        }


    }
}
