/*
 * Reflection helpers that cache property and attribute lookups and set property values from loose
 * input. GetCachedProperty and the PropertyInfo overload of GetCustomAttr store their results,
 * misses included, in the two static concurrent dictionaries. Set converts a value through
 * DataTypes and, for foreign keys, swaps it for the primary key of the entity found through
 * Context.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Spatial;
using System.Linq.Expressions;
using System.Reflection;
using Sydevan.Data.Business;
using Sydevan.Data.Dynamic;
using System.Collections.Concurrent;

namespace Sydevan.Data
{
    static public class PropertyExtensions
    {
        /// <summary>
        /// Maps each type to a case-insensitive table of property name to PropertyInfo, storing
        /// null for names that were not found.
        /// </summary>
        static public ConcurrentDictionary<Type, ConcurrentDictionary<string, PropertyInfo>> pcache = new ConcurrentDictionary<Type, ConcurrentDictionary<string, PropertyInfo>>();
        /// <summary>
        /// Maps each property to the first attribute found for each attribute type, or null.
        /// </summary>
        static public ConcurrentDictionary<PropertyInfo, ConcurrentDictionary<Type, Attribute>> acache = new ConcurrentDictionary<PropertyInfo, ConcurrentDictionary<Type, Attribute>>();
        static readonly Dictionary<string, object> m_overrides = new Dictionary<string, object>();

        /// <summary>
        /// Walks a dotted path such as "Customer.Address". Each segment is looked up on the type
        /// reached so far, and the walk continues from the property type of its GetReference
        /// result. Segments use the throwing lookup, so a missing one raises an exception.
        /// </summary>
        static public PropertyInfo GetReferenceProperty(this Type type, string name, bool orThrow = true)
        {
            PropertyInfo p = null;
            foreach (var pname in name.Split('.'))
            {
                p = type.GetCachedProperty(pname).GetReference();
                type = p.PropertyType;
            }
            return p;
        }

        static public PropertyInfo GetCachedProperty(this Type type, string name, bool orThrow = true)
        {
            // A null name becomes empty, and a leading @ is dropped so "@class" finds a property
            // named class.
            name = (name ?? "").TrimStart('@');
            ConcurrentDictionary<string, PropertyInfo> d;
            if (!pcache.TryGetValue(type, out d))
            {
                pcache[type] = d = new ConcurrentDictionary<string, PropertyInfo>(StringComparer.OrdinalIgnoreCase);
            }
            PropertyInfo p;
            if (!d.TryGetValue(name, out p))
            {
                // Searches non-public members and ignores case; GetProperty throws
                // AmbiguousMatchException when two properties differ only by case.
                d[name] = p = type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.IgnoreCase);
            }
            if (orThrow && p == null)
            {
                throw new Exception("Property " + name + " not found on type " + type.Name);
            }
            return p;
        }

        /// <summary>
        /// Reads static properties and fields and invokes parameterless static methods; any other
        /// member kind gives null.
        /// </summary>
        static public object GetStaticMemberValue(this MemberInfo member)
        {
            if (member is PropertyInfo)
            {
                return ((PropertyInfo)member).GetValue(null);
            }
            else if (member is FieldInfo)
            {
                return ((FieldInfo)member).GetValue(null);
            }
            else if (member is MethodInfo)
            {
                return ((MethodInfo)member).Invoke(null, new object[0]);
            }
            return null;
        }

        static public object GetValue(this PropertyInfo prop, object target)
        {
            return prop.GetValue(target, null);
        }

        static public void SetValue(this PropertyInfo prop, object target, object value)
        {
            // Read-only properties are skipped silently.
            if (prop.CanWrite)
            {
                prop.SetValue(target, value, null);
            }
        }

        static public T GetCustomAttr<T>(this MemberInfo member) where T : Attribute
        {
            var list = member.GetCustomAttributes(typeof(T), true);
            if (list != null && list.Length > 0)
            {
                return (T)list[0];
            }
            return null;
        }

        /// <summary>
        /// Chosen over the MemberInfo overload for PropertyInfo arguments. When the property lacks
        /// the attribute, the same-named property on the reflecting type's base is tried
        /// recursively, and the outcome, null included, is cached per attribute type.
        /// </summary>
        static public T GetCustomAttr<T>(this PropertyInfo property) where T : Attribute
        {
            if (property == null)
            {
                return null;
            }
            ConcurrentDictionary<Type, Attribute> d;
            if (!acache.TryGetValue(property, out d))
            {
                acache[property] = d = new ConcurrentDictionary<Type, Attribute>();
            }
            Attribute a;
            if (!d.TryGetValue(typeof(T), out a))
            {
                var list = property.GetCustomAttributes(typeof(T), true);
                if (list != null && list.Length > 0)
                {
                    a = (T)list[0];
                }
                else if (property.ReflectedType.BaseType != null)
                {
                    a = GetCustomAttr<T>(property.ReflectedType.BaseType.GetProperty(property.Name));
                }
                else
                {
                    a = null;
                }
                d[typeof(T)] = a;
            }
            return (T)a;
        }

        /// <summary>
        /// Handles non-blank values on int-accepting properties other than EditId that Context
        /// marks as foreign keys. Such a value is replaced by the primary key of the entity
        /// FindReference returns, if any, before DataTypes.Parse converts it. Nothing is written
        /// when the property is read-only.
        /// </summary>
        static public void Set(this PropertyInfo property, object instance, object value)
        {
            var s = (value ?? "").ToString().Trim();
            if (
                 !property.Name.Equals("EditId", StringComparison.InvariantCultureIgnoreCase) &&
                DataTypes.Accepts<int>(property.PropertyType)
                && s != null && s.Trim().Length > 0
                && Context.IsForeignKey(property)
                )
            {
                var e = Context.FindReference(property.GetReference() ?? property, value);
                if (e != null)
                {
                    value = e.GetPrimaryKey();
                }
            }
            if (property.CanWrite)
            {
                property.SetValue(instance, DataTypes.Parse(property.PropertyType, value));
            }
        }
    }
}
