/*
 * Builds subclasses at run time with Reflection.Emit, all in one shared collectible dynamic
 * module, and caches them. DeriveType, DeriveTypeForQuery and CreateDerivedTypeInstance add
 * field-backed properties for named extra columns, and share one string-keyed cache in which each
 * entry is first a null placeholder and later the built Type or the exception CreateType threw.
 * GetBusinessEntityProxyType overrides an entity's virtual setters so that each assignment also
 * calls Notify with the property name. CreateViewType adds properties described by member paths,
 * and GetDerivedViewType caches its results separately. ClearCache empties the first two caches
 * and starts a new module, so later builds reuse no earlier type.
 */
using Sydevan.Data.Business;
using Sydevan.Data.Metadata;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Reflection.Emit;
using System.Security.Cryptography;
using System.Text;

namespace Sydevan.Data.Dynamic
{
    public static class DynamicProxies
    {
        /// <summary>
        /// Proxy cache keyed by base type. A value is null while the type is being built, and after
        /// that either the created Type or the exception from CreateType.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, object> m_proxyTypes = new ConcurrentDictionary<Type, object>();
        /// <summary>
        /// Cache shared by DeriveType, DeriveTypeForQuery and CreateDerivedTypeInstance, keyed by
        /// the descriptive strings they build. Equal keys from different methods therefore resolve
        /// to the same entry.
        /// </summary>
        private static readonly ConcurrentDictionary<string, object> m_dictionaries = new ConcurrentDictionary<string, object>();
        /// <summary>
        /// Every emitted type is defined here. It is replaced by ClearCache, so a type name that
        /// was already used can be defined again in the new module.
        /// </summary>
        private static ModuleBuilder dynamicModule;
        
        static DynamicProxies()
        {
            // RunAndCollect makes the assembly collectible, so its types can be unloaded once
            // nothing references them.
            dynamicModule = AssemblyBuilder.DefineDynamicAssembly(new AssemblyName("Dynamic Types"), AssemblyBuilderAccess.RunAndCollect)
                .DefineDynamicModule("Dynamic Types Module");
        }

        /// <summary>
        /// Returns a subclass of T with one nullable-backed property per ExtendedProperty, built
        /// once per key. The key keeps the order of props, so the same properties given in a
        /// different order produce a second type.
        /// </summary>
        public static Type DeriveType<T>(IEnumerable<ExtendedProperty> props)
        {
            // Example: base type full name "Ns.Person" with props Age:Int and Name:Text gives
            // "Ns.PersonExtendedWith{Age: Int, Name: Text}".
            var key = typeof(T).GetFullName() + "ExtendedWith{" + string.Join(", ", props.Select(x => $"{x.Name}: {x.DataType}")) + "}";
            object obj;
            // The lock lets only one thread find the null placeholder and build the type, while
            // other callers wait and then read the stored result. If building throws before the
            // try block, the null stays and the next call retries.
            lock (m_dictionaries)
            if ((obj = m_dictionaries.GetOrAdd(key, default(object))) == null)
            {
                // The key is hashed into 32 lowercase hex characters, so equal keys get equal type
                // names and type names stay free of the key's punctuation.
                var typeName = "DynamicType_" + typeof(T).Name + "_" + string.Join("", System.Security.Cryptography.MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(key)).Select(x => x.ToString("x2")));
                var type = dynamicModule.DefineType(typeName, System.Reflection.TypeAttributes.Public, typeof(T));

                foreach (var prop in props)
                {
                    var sourceType = DataTypes.GetType(prop.DataType);
                    // The field, the property and both accessors all use this single nullable
                    // storage type, so the emitted IL loads and stores the field with no
                    // conversion.
                    var data = type.DefineField("m_" + prop.Name, sourceType.GetStorageType().ToNullable(), System.Reflection.FieldAttributes.Private);

                    var property = type.DefineProperty(prop.Name, PropertyAttributes.None, data.FieldType, Type.EmptyTypes);

                    // FamANDAssem (2) OR Family (4) equals 6, the Public access value. Because
                    // NewSlot is not set, a virtual accessor with a base member's name and
                    // signature takes over the base's slot.
                    MethodAttributes propertyAccessAttributes = MethodAttributes.FamANDAssem | MethodAttributes.Family | MethodAttributes.Virtual | MethodAttributes.HideBySig | MethodAttributes.SpecialName;
                    // Copies the lookup name and filter of the data type onto the generated
                    // property as a LookupAttribute, so code reading attributes by reflection sees
                    // them.
                    var lookup = DataTypes.GetLookupAttribute(prop.DataType);
                    if (lookup != null)
                        property.SetCustomAttribute(new CustomAttributeBuilder(
                            typeof(LookupAttribute).GetConstructor(new Type[] { typeof(string), typeof(string) }), new object[] { lookup.Name, lookup.Filter }));

                    var method = type.DefineMethod("get_" + property.Name, propertyAccessAttributes, property.PropertyType, Type.EmptyTypes);

                    var generator = method.GetILGenerator();

                    // Getter IL: push this, load the backing field, return it.
                    generator.Emit(OpCodes.Ldarg_0);
                    generator.Emit(OpCodes.Ldfld, field: data);
                    generator.Emit(OpCodes.Ret);

                    property.SetGetMethod(method);

                    method = type.DefineMethod("set_" + property.Name, propertyAccessAttributes, null, new Type[] { property.PropertyType });

                    generator = method.GetILGenerator();

                    // Setter IL: push this and the value, then store the value into the backing
                    // field.
                    generator.Emit(OpCodes.Ldarg_0);
                    generator.Emit(OpCodes.Ldarg_1);
                    generator.Emit(OpCodes.Stfld, field: data);

                    // For entity bases, after storing the value the setter calls T's Notify with
                    // this and the property name, so changes to extension properties are reported
                    // the same way as built-in ones.
                    if (DataTypes.Accepts<T>(typeof(BusinessEntity)))
                    {
                        generator.Emit(OpCodes.Ldarg_0);
                        generator.Emit(OpCodes.Ldstr, property.Name);
                        generator.Emit(OpCodes.Call, typeof(T).GetMethod("Notify"));
                    }

                    generator.Emit(OpCodes.Ret);

                    property.SetSetMethod(method);
                }

                // A failure is cached instead of thrown here, so every later call with the same
                // key rethrows the same exception without emitting the type again.
                try { obj = type.CreateType(); }
                catch (Exception ex) { obj = ex; }
                m_dictionaries[key] = obj;
            }

            if (obj is Exception)
                throw (Exception)obj;

            return (Type)obj;
        }

        /// <summary>
        /// Extension form used for query results: derives from baseType and adds plain get/set
        /// properties for each name/type pair that the base does not already have. These setters
        /// call nothing else, and no lookup attributes are added.
        /// </summary>
        public static Type DeriveTypeForQuery(this Type baseType, IEnumerable<KeyValuePair<string, Type>> props)
        {
            // The entries are sorted, so the same set of pairs in any order maps to one key. The
            // "ForQuery" marker keeps these keys apart from DeriveType's keys.
            var key = baseType.GetFullName() + "ForQueryExtendedWith{" + string.Join(", ", props.Select(x => $"{x.Key}: {x.Value.GetFullName()}").OrderBy(x => x)) + "}";
            object obj;
            lock (m_dictionaries)
            if ((obj = m_dictionaries.GetOrAdd(key, default(object))) == null)
            {
                // Here the 16-byte hash becomes a Guid in "N" format, which is also 32 hex
                // characters. Guid reorders its first eight bytes, so the text differs from a
                // plain hex dump of the same hash.
                var typeName = "DynamicType_" + baseType.Name + "_" + new Guid(System.Security.Cryptography.MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(key))).ToString("N");
                var type = dynamicModule.DefineType(typeName, System.Reflection.TypeAttributes.Public, baseType);

                foreach (var prop in props)
                {
                    // Names the base already exposes are skipped, so no second property shadows an
                    // inherited one.
                    if (baseType.GetCachedProperty(prop.Key, false) != null)
                        continue;
                    var sourceType = prop.Value;
                    var data = type.DefineField("m_" + prop.Key, sourceType.GetStorageType().ToNullable(), System.Reflection.FieldAttributes.Private);
                    var property = type.DefineProperty(prop.Key, PropertyAttributes.None, data.FieldType, Type.EmptyTypes);

                    MethodAttributes propertyAccessAttributes = MethodAttributes.FamANDAssem | MethodAttributes.Family | MethodAttributes.Virtual | MethodAttributes.HideBySig | MethodAttributes.SpecialName;

                    var method = type.DefineMethod("get_" + property.Name, propertyAccessAttributes, property.PropertyType, Type.EmptyTypes);

                    var generator = method.GetILGenerator();

                    generator.Emit(OpCodes.Ldarg_0);
                    generator.Emit(OpCodes.Ldfld, field: data);
                    generator.Emit(OpCodes.Ret);

                    property.SetGetMethod(method);

                    method = type.DefineMethod("set_" + property.Name, propertyAccessAttributes, null, new Type[] { property.PropertyType });

                    generator = method.GetILGenerator();

                    generator.Emit(OpCodes.Ldarg_0);
                    generator.Emit(OpCodes.Ldarg_1);
                    generator.Emit(OpCodes.Stfld, field: data);
                    generator.Emit(OpCodes.Ret);

                    property.SetSetMethod(method);
                }

                // As in DeriveType, a CreateType failure is stored under the key and rethrown by
                // this and later calls.
                try { obj = type.CreateType(); }
                catch (Exception ex) { obj = ex; }
                m_dictionaries[key] = obj;
            }

            if (obj is Exception)
                throw (Exception)obj;

            return (Type)obj;
        }

        /// <summary>
        /// Builds or reuses a subclass of T whose properties are given as name/data-type-name
        /// pairs, then returns a new instance of it. The key has the same format as DeriveType's,
        /// so an equal key reuses whichever type was built first.
        /// </summary>
        public static T CreateDerivedTypeInstance<T>(List<KeyValuePair<string, string>> props) where T : class
        {
            var key = typeof(T).GetFullName() + "ExtendedWith{" + string.Join(", ", props.Select(x => $"{x.Key}: {x.Value}")) + "}";
            object obj;
            lock (m_dictionaries)
            if ((obj = m_dictionaries.GetOrAdd(key, default(object))) == null)
            {
                // This name has no underscore after "DynamicType", unlike DeriveType's.
                var typeName = "DynamicType" + typeof(T).Name + "_" + string.Join("", System.Security.Cryptography.MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(key)).Select(x => x.ToString("x2")));
                var type = dynamicModule.DefineType(typeName, System.Reflection.TypeAttributes.Public, typeof(T));

                foreach (var prop in props)
                {
                    var sourceType = DataTypes.GetType(prop.Value);
                    var data = type.DefineField("m_" + prop.Key, sourceType.GetStorageType().ToNullable(), System.Reflection.FieldAttributes.Private);

                    var property = type.DefineProperty(prop.Key, PropertyAttributes.None, data.FieldType, Type.EmptyTypes);

                    MethodAttributes propertyAccessAttributes = MethodAttributes.FamANDAssem | MethodAttributes.Family | MethodAttributes.Virtual | MethodAttributes.HideBySig | MethodAttributes.SpecialName;
                    var lookup = DataTypes.GetLookupAttribute(prop.Value);
                    if (lookup != null)
                        property.SetCustomAttribute(new CustomAttributeBuilder(
                            typeof(LookupAttribute).GetConstructor(new Type[] { typeof(string), typeof(string) }), new object[] { lookup.Name, lookup.Filter }));

                    var method = type.DefineMethod("get_" + property.Name, propertyAccessAttributes, property.PropertyType, Type.EmptyTypes);

                    var generator = method.GetILGenerator();

                    generator.Emit(OpCodes.Ldarg_0);
                    generator.Emit(OpCodes.Ldfld, field: data);
                    generator.Emit(OpCodes.Ret);

                    property.SetGetMethod(method);

                    method = type.DefineMethod("set_" + property.Name, propertyAccessAttributes, null, new Type[] { property.PropertyType });

                    generator = method.GetILGenerator();

                    generator.Emit(OpCodes.Ldarg_0);
                    generator.Emit(OpCodes.Ldarg_1);
                    generator.Emit(OpCodes.Stfld, field: data);

                    // Same change notification as in DeriveType: entity bases get a call to Notify
                    // with the property name after each store.
                    if (DataTypes.Accepts<T>(typeof(BusinessEntity)))
                    {
                        generator.Emit(OpCodes.Ldarg_0);
                        generator.Emit(OpCodes.Ldstr, property.Name);
                        generator.Emit(OpCodes.Call, typeof(T).GetMethod("Notify"));
                    }

                    generator.Emit(OpCodes.Ret);

                    property.SetSetMethod(method);
                }

                try { obj = type.CreateType(); }
                catch (Exception ex) { obj = ex; }
                m_dictionaries[key] = obj;
            }

            // No constructor is defined, so CreateType adds a public parameterless one that calls
            // the base's, and Activator uses that one.
            return (T)Activator.CreateInstance((Type)obj);
        }

        public static Type GetBusinessEntityProxyType<T>() where T : BusinessEntity
        {
            return GetBusinessEntityProxyType(typeof(T));
        }

        /// <summary>
        /// One proxy type per entity type. It overrides each public instance, non-indexed property
        /// whose public setter is virtual, and the setter forwards to the base setter and then
        /// raises BusinessEntity.Notify.
        /// </summary>
        public static Type GetBusinessEntityProxyType(this Type baseType)
        {
            object obj;
            lock (m_proxyTypes)
            if ((obj = m_proxyTypes.GetOrAdd(baseType, default(object))) == null)
            {
                // Example: "App.Model.Order" becomes "DynamicProxy_App_Model_Order". A second
                // definition of this name in the same module would fail, which the cache and the
                // module reset in ClearCache prevent.
                var type = dynamicModule.DefineType("DynamicProxy_" + baseType.FullName.Replace('.', '_'), TypeAttributes.Public, baseType);
                
                foreach (var prop in baseType.GetProperties(BindingFlags.Instance | BindingFlags.Public).Where(x => x.CanWrite && x.GetSetMethod() != null && x.GetSetMethod().IsVirtual && x.GetIndexParameters().Length == 0))
                {
                    var PropertyType = prop.PropertyType;
                    var property = type.DefineProperty(prop.Name, PropertyAttributes.None, PropertyType, Type.EmptyTypes);

                    MethodAttributes propertyAccessAttributes = MethodAttributes.FamANDAssem | MethodAttributes.Family | MethodAttributes.Virtual | MethodAttributes.HideBySig | MethodAttributes.SpecialName;

                    var method = type.DefineMethod("get_" + prop.Name, propertyAccessAttributes, PropertyType, Type.EmptyTypes);

                    var generator = method.GetILGenerator();

                    generator.Emit(OpCodes.Ldarg_0);
                    // OpCodes.Call binds to the base getter without virtual dispatch, so the
                    // override does not call itself.
                    generator.Emit(OpCodes.Call, prop.GetGetMethod());
                    generator.Emit(OpCodes.Ret);

                    property.SetGetMethod(method);

                    method = type.DefineMethod("set_" + prop.Name, propertyAccessAttributes, null, new Type[] { PropertyType });

                    generator = method.GetILGenerator();

                    generator.Emit(OpCodes.Ldarg_0);
                    generator.Emit(OpCodes.Ldarg_1);
                    // The base setter runs first, so Notify is only raised after the value has
                    // been stored.
                    generator.Emit(OpCodes.Call, prop.GetSetMethod());
                    generator.Emit(OpCodes.Ldarg_0);
                    generator.Emit(OpCodes.Ldstr, prop.Name);
                    // Notify is resolved on BusinessEntity, not on the derived type, so every
                    // proxy calls that same method.
                    generator.Emit(OpCodes.Call, typeof(BusinessEntity).GetMethod("Notify"));
                    generator.Emit(OpCodes.Ret);

                    property.SetSetMethod(method);
                }

                try { obj = type.CreateType(); }
                catch (Exception ex) { obj = ex; }
                m_proxyTypes[baseType] = obj;
            }

            return (Type)obj;
        }

        public static Type CreateViewType<TEntity, TView>(params string[] paths) where TEntity : BusinessEntity
        {
            return CreateViewType<TEntity, TView>(paths.AsEnumerable());
        }

        public static Type CreateViewType<TEntity, TView>(IEnumerable<string> paths) where TEntity : BusinessEntity
        {
            // Each path is also used as the property name, with dots turned into underscores.
            // Example: "Customer.Address.City" becomes property Customer_Address_City.
            return CreateViewType<TEntity, TView>(paths.Select(x => new KeyValuePair<string, string>(x.Replace('.', '_'), x)));
        }

        public static Type CreateViewType<TEntity, TView>(IEnumerable<KeyValuePair<string, string>> paths) where TEntity : BusinessEntity
        {
            return CreateViewType(typeof(TEntity), typeof(TView), paths);
        }

        /// <summary>
        /// Cache of view types keyed by the view type, its view path and the requested properties.
        /// </summary>
        private static readonly ConcurrentDictionary<string, Type> derivedViewTypes = new ConcurrentDictionary<string, Type>();

        /// <summary>
        /// Only types marked with CustomViewAttribute get a derived view. Other types return null.
        /// </summary>
        public static Type GetDerivedViewType(this Type deriveType, IEnumerable<KeyValuePair<string, string>> props)
        {            
            var viewAttr = deriveType.GetCustomAttr<CustomViewAttribute>();
            if (viewAttr != null)
            {
                var persistentType = Context.GetPersistentType(viewAttr.Path);
                var key = deriveType.GetFullName() + "Of" + viewAttr.Path + "_ExtendedWith{" + string.Join(", ", props.Select(x => $"{x.Key}: {x.Value}")) + "}";
                // GetOrAdd's factory can run more than once when threads race on a new key. Each
                // run emits a separate type, and only one of them is stored and returned.
                return derivedViewTypes.GetOrAdd(key, x => CreateViewType(persistentType, deriveType, props));
            }

            return null;
        }

        /// <summary>
        /// Emits a new subclass of deriveType each time it is called, with no caching here, so
        /// callers must cache the result themselves.
        /// </summary>
        public static Type CreateViewType(Type persistentType, Type deriveType, IEnumerable<KeyValuePair<string, string>> paths)
        {
            persistentType = Context.GetPersistentType(persistentType);
            // A fresh Guid name avoids clashes between the uncached types in the shared module.
            var typeName = "DynamicType" + Guid.NewGuid().ToString("N");
            var type = dynamicModule.DefineType(typeName, System.Reflection.TypeAttributes.Public, deriveType);
            // Paths are resolved against an expression parameter of the persistent type. The type
            // of the last property reached sets the type of the new field.
            var parameter = Expression.Parameter(persistentType);
            foreach (var prop in paths)
            {
                if(deriveType.GetCachedProperty(prop.Key, false) != null)
                    continue;
                // Only the path's resulting property type is used here. The path string itself is
                // also attached as a PathAttribute, so later code can read the path back from the
                // property.
                var path = new PathAttribute(prop.Value);
                var pty = path.Apply(parameter).GetLastProperty();
                var data = type.DefineField("m_" + prop.Key, pty.PropertyType.ToNullable(), System.Reflection.FieldAttributes.Private);

                var property = type.DefineProperty(prop.Key, PropertyAttributes.None, data.FieldType, Type.EmptyTypes);

                MethodAttributes propertyAccessAttributes = MethodAttributes.FamANDAssem | MethodAttributes.Family | MethodAttributes.Virtual | MethodAttributes.HideBySig | MethodAttributes.SpecialName;
                property.SetCustomAttribute(new CustomAttributeBuilder(
                    typeof(PathAttribute).GetConstructor(new Type[] { typeof(string) }), new object[] { prop.Value }));
                // Also attaches a DisplayAttribute with Order set to 15 through a named property
                // argument.
                property.SetCustomAttribute(new CustomAttributeBuilder(
                    typeof(DisplayAttribute).GetConstructor(Type.EmptyTypes), new object[] { }, new PropertyInfo[] { typeof(DisplayAttribute).GetProperty("Order") }, new object[] { 15 }));

                var method = type.DefineMethod("get_" + property.Name, propertyAccessAttributes, property.PropertyType, Type.EmptyTypes);

                var generator = method.GetILGenerator();

                generator.Emit(OpCodes.Ldarg_0);
                generator.Emit(OpCodes.Ldfld, field: data);
                generator.Emit(OpCodes.Ret);

                property.SetGetMethod(method);

                method = type.DefineMethod("set_" + property.Name, propertyAccessAttributes, null, new Type[] { property.PropertyType });

                generator = method.GetILGenerator();

                generator.Emit(OpCodes.Ldarg_0);
                generator.Emit(OpCodes.Ldarg_1);
                generator.Emit(OpCodes.Stfld, field: data);
                generator.Emit(OpCodes.Ret);

                property.SetSetMethod(method);
            }
            // Not wrapped in try, so an emission failure goes straight to the caller, and for
            // GetDerivedViewType nothing is cached in that case.
            return type.CreateType();
        }

        /// <summary>
        /// Not locked against builds that are running, so a type being built during the reset is
        /// stored in a cleared cache but was defined in the old module.
        /// </summary>
        public static void ClearCache()
        {
            m_dictionaries.Clear();
            m_proxyTypes.Clear();
            dynamicModule = AssemblyBuilder.DefineDynamicAssembly(new AssemblyName("Dynamic Types"), AssemblyBuilderAccess.RunAndCollect)
                .DefineDynamicModule("Dynamic Types Module");
        }
    }
}
