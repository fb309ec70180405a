/*
 * Caches reflection handles for LINQ operators, resolved once when the class is first used, so
 * code that builds expression trees or calls these methods generically skips repeated lookups.
 * Each handle is an open generic method definition that callers close with MakeGenericMethod.
 * Overloads are told apart by parameter count, and Single throws during type initialization if
 * that count matches more than one overload.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace Sydevan.Data
{
    static public class LinqMethods
    {
        static public readonly MethodInfo EnumerableContains = typeof(Enumerable).GetMember("Contains").OfType<MethodInfo>().Single(x => x.GetParameters().Length == 2);
        static public readonly MethodInfo EnumerableAny = typeof(Enumerable).GetMember("Any").OfType<MethodInfo>().Single(x => x.GetParameters().Length == 1);
        static public readonly MethodInfo EnumerableToList = typeof(Enumerable).GetMethod("ToList");
        static public readonly MethodInfo EnumerableCast = typeof(Enumerable).GetMethod("Cast");
        /// <summary>
        /// Queryable also has a non-generic AsQueryable overload, so the generic definition is
        /// selected explicitly.
        /// </summary>
        static public readonly MethodInfo EnumerableAsQueryable = typeof(Queryable).GetMember("AsQueryable").OfType<MethodInfo>().Single(x => x.IsGenericMethodDefinition);
        static public readonly MethodInfo EnumerableIntersect = typeof(Enumerable).GetMember("Intersect").OfType<MethodInfo>().Single(x => x.GetParameters().Length == 2);

        static public readonly MethodInfo QueryableWhere = typeof(Queryable).GetMember("Where").OfType<MethodInfo>().First(x => x.GetParameters().Length == 2);
        static public readonly MethodInfo QueryableFirstOrDefault = typeof(Queryable).GetMember("FirstOrDefault").OfType<MethodInfo>().First(x => x.GetParameters().Length == 1);
        static public readonly MethodInfo QueryableSelect = typeof(Queryable).GetMember("Select").OfType<MethodInfo>().First(x => x.GetParameters().Length == 2);
    }
}
