/*
 * Static hub that shares three pieces of state: a per-thread event source, a case-insensitive
 * cache from table name to generated persistent type, and one BusinessEntityRules per constrained
 * type. The Add*Rule and AddTrigger methods compile expressions, collect the member names they
 * read as dependencies, and store delegates in the rules for typeof(T). GetConstrainedType folds
 * proxy and persistent types onto one key, so rules registered and rules looked up meet in the
 * same entry. Validate, GetError, IsVisible and IsReadOnly read those rules back. Create, Find,
 * CreateQuery and Import go through DynamicDbContext, and ClearCache empties the type cache and
 * resets every stored rules object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading;
using Sydevan.Data.Dynamic;
using System.Collections;
using Newtonsoft.Json;
using System.Security.Principal;


namespace Sydevan.Data.Business
{

    public static class Context
    {
        /// <summary>
        /// Each thread sees its own value; null means no scope is active on that thread, and
        /// EventSource then reports USER_INTERFACE.
        /// </summary>
        [ThreadStatic]
        static string m_EventSource;

        public static string EventSource
        {
            get
            {
                return m_EventSource ?? "USER_INTERFACE";
            }
        }

        /// <summary>
        /// Scopes do not nest: disposing any scope sets the thread's value back to null, not to an
        /// outer scope's source, so dispose on the thread that created the scope.
        /// </summary>
        public static IDisposable CreateEventSourceScope(string eventSource)
        {
            return new EventSourceScope(eventSource);
        }


        class EventSourceScope : IDisposable
        {
            public EventSourceScope(string eventSource)
            {
                Context.m_EventSource = eventSource;
            }

            public void Dispose()
            {
                Context.m_EventSource = null;
            }
        }



        public static Func<string, object, object> Evaluator;

        public static readonly object InvalidExpression = new object();

        /// <summary>
        /// Set only by SetMainThread, and null until that runs.
        /// </summary>
        public static Thread MainThread { get; private set; }

        public static void InitializeEntityType<T>()
        {

        }
        public static Action<Action> QueueOnMainThread { get; set; }

        /// <summary>
        /// Keys ignore case, so "Orders" and "orders" share one entry; an entry may hold a null
        /// placeholder until its type is resolved.
        /// </summary>
        static readonly ConcurrentDictionary<string, Type> persistentTypes = new(StringComparer.InvariantCultureIgnoreCase);
        public static void ClearCache()
        {
            persistentTypes.Clear();
            
            foreach (var rule in rules.Values)
            {
                rule.Reset();
            }
        }
        /// <summary>
        /// Anything from the first dot on is dropped, so "Orders.Detail" looks up "Orders"; a dot
        /// at index 0 is kept because the check is &gt; 0.
        /// </summary>
        public static Type GetPersistentType(string tableName)
        {
            if (tableName.IndexOf('.') > 0)
            {
                tableName = tableName.Substring(0, tableName.IndexOf('.'));
            }
            // GetOrAdd with null inserts a placeholder on a miss, so a null result means the type
            // still has to be found.
            var result = persistentTypes.GetOrAdd(tableName, null as Type);
            if (result == null)
            {
                // Scans the dynamic context assembly for the one type whose TableAttribute name
                // matches, ignoring case; Single throws when none or several match, leaving the
                // null placeholder so the next call scans again.
                result = DynamicDbContext.CurrentSchema.GetDynamicContextType(false).Assembly.GetTypes().Where(x => tableName.Equals(x.GetCustomAttr<TableAttribute>()?.Name, StringComparison.OrdinalIgnoreCase)).Single();
                persistentTypes[tableName] = result;
            }
            return result;
        }

        public static Type GetPersistentType<TEntity>()
            where TEntity : BusinessEntity
        {
            return GetPersistentType(typeof(TEntity));
        }

        /// <summary>
        /// Maps any type to the generated type that declares the same table name.
        /// </summary>
        public static Type GetPersistentType(Type baseType)
        {
            return GetPersistentType(baseType.GetCustomAttr<TableAttribute>().Name);
        }

        /// <summary>
        /// The stored delegate returns thenContinue after the action runs and true when the
        /// condition is false, so with the default a fired trigger hands false to the rules object.
        /// </summary>
        public static void AddTrigger<T>(Expression<Func<T, bool>> when, Action<T> action, bool thenContinue = false)
            where T : BusinessEntity
        {
            var dependencies = when.GetMemberNames();
            var fn = when.Compile();
            Context.GetRules(typeof(T)).AddTrigger(x =>
            {
                if (fn((T)x))
                {
                    action((T)x);
                    return thenContinue;
                }
                return true;
            }, dependencies);
        }
        /// <summary>
        /// Entities can have multiple dependent types (ie. a POCO class that has been augmented with BusinessEntity class). This method determines the type to use when setting rules.
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static Type GetConstrainedType(this Type type)
        {
            // An EF proxy is swapped for its base type and still goes through the table check, so
            // a proxy of a persistent type resolves to the generated type; a DynamicProxy_ type
            // returns its base type with no table check.
            if (type.FullName.StartsWith("System.Data.Entity.DynamicProxies"))
            {
                type = type.BaseType;
            }
            else if (type.Name.StartsWith("DynamicProxy_"))
            {
                return type.BaseType;
            }
            // Get the base entity if the given type is a persistent type
            if (type.HasTableName())
            {
                return GetPersistentType(type);
            }
            return type;
        }


        /// <summary>
        /// Looks only in the dynamic context assembly; Assembly.GetType returns null when the name
        /// is not found there.
        /// </summary>
        public static Type GetType(string fullname)
        {
            return DynamicDbContext.CurrentSchema.GetDynamicContextType(false).Assembly.GetType(fullname);
        }
        /// <summary>
        /// A Type is resolved as itself rather than as typeof(Type), an entity resolves through its
        /// own method, and anything else uses its runtime type; a null target throws at
        /// target.GetType().
        /// </summary>
        public static Type GetConstrainedType(object target)
        {
            if (target is Type)
            {
                return GetConstrainedType((Type)target);
            }
            else if (target is BusinessEntity)
            {
                return ((BusinessEntity)target).GetConstrainedType();

            }

            return target.GetType();
        }

        public static BusinessEntityRules GetRules<T>()
        {
            return GetRules(typeof(T));
        }
        /// <summary>
        /// Registration via GetRules(typeof(T)) and lookup via an instance land on the same entry
        /// because both go through GetConstrainedType; GetOrAdd may run the factory twice under
        /// contention but stores only one instance.
        /// </summary>
        public static BusinessEntityRules GetRules(this object target)
        {

            var targetType = GetConstrainedType(target);
            return rules.GetOrAdd(targetType, x => new BusinessEntityRules(x));
        }
        static readonly ConcurrentDictionary<Type, BusinessEntityRules> rules = new ConcurrentDictionary<Type, BusinessEntityRules>();

        /// <summary>
        /// Unlike Validate(object), this checks only the property rules and never calls
        /// ValidateRow.
        /// </summary>
        public static T Validate<T>(object target)
            where T : class
        {
            if (target == null)
            {
                throw new WarningException("No selection");
            }
            if (!(target is T))
            {
                throw new WarningException($"Unexpected type: '{target.GetType().Name}' instead of '{typeof(T).Name}'");
            }
            var error = GetError(target);
            if (!string.IsNullOrWhiteSpace(error))
            {
                throw new Exception(error);
            }
            return target as T;
        }

        public static T Find<T>(object id)
            where T : BusinessEntity
        {
            return DynamicDbContext.GetThreadContext().Find<T>(id);
        }

        /// <summary>
        /// Property rule errors are checked first; only when they are blank does an entity's
        /// row-level ValidateRow run, and the first non-blank message is thrown.
        /// </summary>
        public static void Validate(object target)
        {
            var error = GetError(target);
            if (!string.IsNullOrWhiteSpace(error))
            {
                throw new Exception(error);
            }
            if (target is BusinessEntity)
            {
                error = ((BusinessEntity)target).ValidateRow();
                if (!string.IsNullOrWhiteSpace(error))
                {
                    throw new Exception(error);
                }
            }
        }
        /// <summary>
        /// Errors for one property are joined with "; " and properties with a newline, skipping
        /// those without errors; for example, Name with two errors gives "Name: Required; Too
        /// long", and no errors gives an empty string.
        /// </summary>
        public static string GetError(object target)
        {
            if (target == null)
                throw new InvalidOperationException("Nothing to validate");
            var typeRules = GetRules(target);
            var errorDescription = string.Join(Environment.NewLine,
                typeRules.GetDefinedProperties().Select(x =>
                    new { Name = x.Name, Error = string.Join("; ", typeRules.GetErrors(target, x.Name)) })
                .Where(x => !string.IsNullOrWhiteSpace(x.Error))
                .Select(x => $"{x.Name}: {x.Error}")
                );
            return errorDescription;

        }
        public static string GetError(this object target, string name)
        {
            var typeRules = GetRules(target);
            return string.Join("; ", typeRules.GetErrors(target, name));


        }
        /// <summary>
        /// A null target counts as neither visible nor read-only.
        /// </summary>
        public static bool IsVisible(object target, string name)
        {
            return target == null ? false : GetRules(target).IsVisible(target, name);
        }
        public static bool IsReadOnly(object target, string name)
        {
            return target == null ? false : GetRules(target).IsReadOnly(target, name);
        }

        /// <summary>
        /// Dependencies are the members read by when and rule, minus the target member itself; when
        /// the condition is false the delegate returns null instead of a visibility answer.
        /// </summary>
        public static void AddVisibilityRule<T>(Expression<Func<T, object>> member, Expression<Func<T, bool>> rule, Expression<Func<T, bool>> when = null)
            where T : BusinessEntity
        {
            var dependencies = new[] { when, rule }.GetMemberNames();
            dependencies.Remove(member.GetMemberName());

            var rulefn = rule.Compile();

            Func<object, bool?> fn;

            if (when == null)
            {
                fn = x =>
                       rulefn((T)x);
            }
            else
            {
                var whenfn = when.Compile();

                fn = (x) =>
                    {
                        if (whenfn((T)x))
                        {
                            return rulefn((T)x);
                        }
                        else
                        {
                            return null;
                        }
                    };
            }
            Context.GetRules(typeof(T)).AddVisibilityRule(member.GetMemberName(), fn, dependencies);
        }

        /// <summary>
        /// Registers the rule with no condition, so it is checked on every evaluation.
        /// </summary>
        public static void AddValidationRule<T>(Expression<Func<T, object>> member, Expression<Func<T, bool>> rule, string errorMessage = null)
          where T : BusinessEntity
        {
            AddValidationRule<T>(member, null, rule, errorMessage);

        }
        public static void Pulse(BusinessEntity entity, string property)
        {
            Context.GetRules(entity).Pulse(entity, property);
        }
        public static void AddValidationRule<T>(Expression<Func<T, object>> member, Expression<Func<T, bool>> when, Expression<Func<T, bool>> rule, string errorMessage = null)
        where T : BusinessEntity
        {

            // A blank message falls back to "Invalid Value"; for example, rule x => x.Qty > 0 with
            // Qty 0 yields "Invalid Value", and a passing rule yields string.Empty.
            errorMessage = string.IsNullOrWhiteSpace(errorMessage) ? "Invalid Value" : errorMessage;
            var dependencies = new[] { when, rule }.GetMemberNames();
            dependencies.Remove(member.GetMemberName());

            var rulefn = rule.Compile();

            Func<object, string> fn;

            if (when == null)
            {
                fn = x =>
                {
                    try
                    {
                        return rulefn((T)x) ? string.Empty : errorMessage;
                    }
                    catch (Exception ex)
                    {
                        // Without a condition, the innermost exception's message is reported; the
                        // conditional branch reports the outer message, and exceptions from when
                        // itself are not caught.
                        while (ex.InnerException != null)
                            ex = ex.InnerException;
                        return ex.Message;
                    }
                };
            }
            else
            {
                var whenfn = when.Compile();

                fn = (x) =>
                    {
                        if (whenfn((T)x))
                        {
                            try
                            {

                                return !rulefn((T)x) ? errorMessage : string.Empty;
                            }
                            catch (Exception ex2)
                            {
                                return ex2.Message;
                            }
                        }
                        else
                        {
                            // A false condition means the rule does not apply, reported as an
                            // empty error.
                            return string.Empty;
                        }
                    };
            }
            Context.GetRules(typeof(T)).AddValidationRule(member.GetMemberName(), fn, dependencies);
        }
        /// <summary>
        /// Built like the visibility rule: null when the condition is false, otherwise the rule's
        /// result.
        /// </summary>
        public static void AddReadOnlyRule<T>(Expression<Func<T, object>> member, Expression<Func<T, bool>> rule, Expression<Func<T, bool>> when = null)
            where T : BusinessEntity
        {

            var dependencies = new[] { when, rule }.GetMemberNames();
            dependencies.Remove(member.GetMemberName());

            var rulefn = rule.Compile();
            Func<object, bool?> fn;
            if (when == null)
            {
                fn = x =>
                       rulefn((T)x);
            }
            else
            {
                var whenfn = when.Compile();

                fn = (x) =>
                    {
                        if (whenfn((T)x))
                        {
                            return rulefn((T)x);
                        }
                        else
                        {
                            return null;
                        }
                    };
            }
            Context.GetRules(typeof(T)).AddReadOnlyRule(member.GetMemberName(), fn, dependencies);
        }

        public static IQueryable<TView> CreateQuery<TEntity, TView>()
            where TEntity : BusinessEntity
            where TView : EntityView<TEntity, TView>
        {
            // The untyped query is cast, so a result that is not IQueryable<TView> throws
            // InvalidCastException.
            return (IQueryable<TView>)DynamicDbContext.GetThreadContext().CreateQuery(typeof(TEntity), typeof(TView));
        }
        public static BusinessEntity Create(Type entityType)
        {
            return DynamicDbContext.GetThreadContext().Create(entityType);
        }
        public static T Create<T>()
            where T : BusinessEntity
        {

            var rules = GetRules(typeof(T));

            // Table-backed entities are created by a short-lived context that is disposed on
            // return; other types are built from ProxyType and flagged new with rules on.
            if (rules.EntityType.HasTableName())
            {
                using var context = DynamicDbContext.CurrentSchema.CreateContext();
                return (T)context.Create(rules.EntityType);
            }
            else
            {
                var result = (T)Activator.CreateInstance(rules.ProxyType);

                result.IsNew = true;
                result.RulesEnabled = true;
                return result;
            }
        }

        public static void Import(object target, object source, IEnumerable<PropertyMapping> mappings = null, bool allowPK = false, bool skipNullMappings = false)
        {
            if (mappings == null)
            {
                var entityType = target.GetType();
                var targetRules = GetRules(target);
                var sourceRules = GetRules(source);


                // Default mappings pair target writeable properties with source defined properties
                // of the same name, ignoring case; target {Name, Code} and source {name, Price}
                // give one mapping, Name to Name.
                mappings = targetRules.GetWriteableProperties().Select(x => x.Name)
                    .Intersect(sourceRules.GetDefinedProperties().Select(x => x.Name), StringComparer.InvariantCultureIgnoreCase)
                    .Select(x => new PropertyMapping(entityType, x, x)).ToList();
            }

            var valuesImported = false;
            // With allowPK set and a primary-key first mapping, only that mapping is applied; an
            // empty list makes First throw here.
            if (allowPK && mappings.First().TargetProperty.IsPrimaryKey())
            {
                mappings = new[] { mappings.First() };
            }

            foreach (var mapping in mappings)
            {
                try
                {
                    mapping.Apply(target, source, allowPK, skipNullMappings);
                    // Any failing Apply throws, so this flag stays false only when the mapping
                    // list is empty.
                    valuesImported = true;
                }
                catch (BusinessException)
                {
                    // Business errors pass through unchanged; any other error is rewrapped with
                    // the mapping expression and target property.
                    throw;
                }
                catch (Exception ex)
                {
                    Console.Write(ex.Message);
                    throw new InvalidCastException($"Cannot apply expression {mapping.Expression} for property {mapping.TargetProperty}{Environment.NewLine}{ex.Message}");
                }
            }
            if (!valuesImported)
            {
                throw new InvalidOperationException($"No mappings found or mapping process failed when importing '{GetConstrainedType(source).Name}' into '{target}'");
            }
        }

        public static BusinessEntity FindReference(PropertyInfo property, object value)
        {
            // The reference is read through a context that is disposed as soon as this method
            // returns.
            using var context = Dynamic.DynamicDbContext.CreateContext();
            return context.GetReference(property, value);

        }

        internal static bool IsForeignKey(PropertyInfo property)
        {
            // The property's own foreign-key check runs first; the thread's context is asked only
            // when that returns false.
            return property.IsForeignKey() || DynamicDbContext.GetThreadContext().IsForeignKey(property);
        }

        public static void SetMainThread()
        {
            MainThread = Thread.CurrentThread;
        }

        internal static void AssertMainThread()
        {
        }
    }
}
