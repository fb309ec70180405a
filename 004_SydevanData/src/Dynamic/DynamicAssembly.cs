/*
 * Builds an in-memory assembly at run time from a DbSchema: one entity class per table and per
 * view, plus a context class derived from DynamicDbContext's base context type. GenerateAssembly
 * first defines every type and files its TypeBuilder under its name in one shared dictionary.
 * Later passes add properties, because foreign-key, reference and inverse-collection properties
 * need the builders of other tables. CreateColumnProperty and CreateForeignKeyProperties pass that
 * dictionary and the builder being filled down to the smaller helpers. CreateAtribute produces
 * every attribute they attach, and types are baked with CreateType only after all their members
 * exist.
 */
using Sydevan.Data.Business;
using Sydevan.Data.Metadata;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;

namespace Sydevan.Data.Dynamic
{
    public static class DynamicAssembly
    {
        /// <summary>
        /// Picks the constructor of T whose parameter types exactly equal the runtime types of
        /// values, with a null value counted as object. For example,
        /// CreateAtribute&lt;BrowsableAttribute&gt;(null, false) boxes false as Boolean and finds
        /// Browsable(bool). Named properties come from the public properties of the names object,
        /// so new { Order = 3 } sets T.Order to 3. The match is exact, so an int passed where only
        /// a long constructor exists is not found.
        /// </summary>
        public static CustomAttributeBuilder CreateAtribute<T>(object names = null, params object[] values) where T : Attribute
        {
            // A null names object yields an empty array, so no named properties are set.
            var properties = names?.GetType()?.GetProperties() ?? Enumerable.Empty<PropertyInfo>().ToArray();
            // Each names property is looked up on T by the same name; a name T lacks leaves a null
            // entry here.
            var targetProperties = properties.Select(x => typeof(T).GetProperty(x.Name)).ToArray();
            var propertyValues = properties.Select(x => x.GetValue(names)).ToArray();
            return new CustomAttributeBuilder(typeof(T).GetConstructor(values.Select(x => x?.GetType() ?? typeof(object)).ToArray()), values, targetProperties, propertyValues);
        }

        private static Dictionary<string, Assembly> Assemblies = new Dictionary<string, Assembly>();
        /// <summary>
        /// Each call defines a fresh dynamic assembly with the same fixed name. It returns the
        /// first type that assembly reports.
        /// </summary>
        public static Type GenerateAssembly(DbSchema schema)
        {
            try
            {

                string assemblyName = "Sydevan.Data.DynamicEntities";
                string dllName = assemblyName + ".dll";
                var an = new AssemblyName(assemblyName);
                // Run access keeps the assembly in memory only; it cannot be saved to disk.
                AssemblyBuilder ab = AssemblyBuilder.DefineDynamicAssembly(an, AssemblyBuilderAccess.Run);
                ModuleBuilder mb = ab.DefineDynamicModule(dllName);

                // The context is defined before any entity and stored under "DynamicDb". A table
                // or view with that name, or a table and view sharing a name, makes types.Add
                // throw for the duplicate key.
                TypeBuilder contextBuilder = mb.DefineType("DynamicDb", TypeAttributes.Public | TypeAttributes.BeforeFieldInit, DynamicDbContext.GetBaseContextType());
                Dictionary<string, TypeBuilder> types = new Dictionary<string, TypeBuilder>();
                types.Add("DynamicDb", contextBuilder);
                foreach (var table in schema.Tables)
                {
                    // A null Interfaces list means the type implements no extra interfaces beyond
                    // those of table.BaseType.
                    TypeBuilder td = mb.DefineType(table.Name, TypeAttributes.Public | TypeAttributes.Class | TypeAttributes.BeforeFieldInit, table.BaseType, table.Interfaces?.ToArray() ?? Enumerable.Empty<Type>().ToArray());
                    td.SetCustomAttribute(CreateAtribute<SerializableAttribute>());
                    // The class is named after table.Name, but the mapped database table name is
                    // table.Id.
                    td.SetCustomAttribute(CreateAtribute<System.ComponentModel.DataAnnotations.Schema.TableAttribute>(null, table.Id));
                    types.Add(table.Name, td);
                }
                foreach (var view in schema.Views)
                {
                    TypeBuilder td = mb.DefineType(view.Name, TypeAttributes.Public | TypeAttributes.Class | TypeAttributes.BeforeFieldInit, view.BaseType, view.Interfaces?.ToArray() ?? Enumerable.Empty<Type>().ToArray());
                    td.SetCustomAttribute(CreateAtribute<SerializableAttribute>());

                    // Views, unlike tables, are mapped by their Name.
                    td.SetCustomAttribute(CreateAtribute<System.ComponentModel.DataAnnotations.Schema.TableAttribute>(null, view.Name));
                    types.Add(view.Name, td);
                }
                // Second pass: every table and view builder now exists, so foreign-key navigation
                // properties can be typed as any of them.
                foreach (var table in schema.Tables)
                {
                    TypeBuilder t = types[table.Name];

                    foreach (var column in table.Columns)
                    {
                        CreateColumnProperty(types, column, t);
                        if (column.IsForeignKey)
                        {
                            CreateForeignKeyProperties(types, column, t);
                        }
                    }
                }

                foreach (var view in schema.Views)
                {
                    TypeBuilder t = types[view.Name];

                    // No key information is read for views here, so the first column listed is
                    // marked with KeyAttribute.
                    bool isFirstColumn = true;
                    foreach (var column in view.Columns)
                    {
                        // View columns get plain field-backed accessors; the setter stores
                        // directly instead of going through BusinessEntity.SetFieldValue as table
                        // columns do.
                        var fieldBuilder = t.DefineField("m_Field_For" + column.PropertyName, column.DataType, FieldAttributes.Private);
                        var propertyBuilder = t.DefineProperty(column.PropertyName, PropertyAttributes.None, fieldBuilder.FieldType, Type.EmptyTypes);
                        MethodAttributes flags = MethodAttributes.HideBySig | MethodAttributes.SpecialName | MethodAttributes.Virtual | MethodAttributes.Public;
                        // The database column name is column.Id, and Order is set as a named
                        // property of ColumnAttribute.
                        propertyBuilder.SetCustomAttribute(CreateAtribute<System.ComponentModel.DataAnnotations.Schema.ColumnAttribute>(new { Order = column.Order }, column.Id));
                        if (isFirstColumn)
                        {
                            propertyBuilder.SetCustomAttribute(CreateAtribute<System.ComponentModel.DataAnnotations.KeyAttribute>());
                            isFirstColumn = false;
                        }
                        // Getter IL loads this, reads the backing field and returns it; the setter
                        // below stores argument 1 into the field.
                        MethodBuilder getter = t.DefineMethod("get_" + propertyBuilder.Name, flags, propertyBuilder.PropertyType, Type.EmptyTypes);
                        ILGenerator GetIL = getter.GetILGenerator();
                        GetIL.Emit(OpCodes.Ldarg_0);
                        GetIL.Emit(OpCodes.Ldfld, fieldBuilder);
                        GetIL.Emit(OpCodes.Ret);
                        propertyBuilder.SetGetMethod(getter);
                        MethodBuilder setter = t.DefineMethod("set_" + propertyBuilder.Name,
                           flags, null, new Type[] { propertyBuilder.PropertyType });
                        ILGenerator SetIL = setter.GetILGenerator();
                        SetIL.Emit(OpCodes.Ldarg_0);
                        SetIL.Emit(OpCodes.Ldarg_1);
                        SetIL.Emit(OpCodes.Stfld, fieldBuilder);
                        SetIL.Emit(OpCodes.Ret);
                        propertyBuilder.SetSetMethod(setter);
                    }
                }

                // The context gets one DbSet<T> property per table, named table.SetName. Views get
                // no DbSet in this loop.
                foreach (var table in schema.Tables)
                {
                    var setField = contextBuilder.DefineField("m_Field_For" + table.SetName, typeof(DbSet<>).MakeGenericType(types[table.Name]), FieldAttributes.Private);
                    var setProp = contextBuilder.DefineProperty(table.SetName, PropertyAttributes.None, setField.FieldType, Type.EmptyTypes);
                    MethodAttributes flags = MethodAttributes.HideBySig | MethodAttributes.SpecialName | MethodAttributes.Virtual | MethodAttributes.Public;
                    var getDB = contextBuilder.DefineMethod("get_" + setProp.Name, flags, setProp.PropertyType, Type.EmptyTypes);
                    ILGenerator g = getDB.GetILGenerator();
                    g.Emit(OpCodes.Ldarg_0);
                    g.Emit(OpCodes.Ldfld, setField);
                    g.Emit(OpCodes.Ret);
                    setProp.SetGetMethod(getDB);
                    var setDB = contextBuilder.DefineMethod("set_" + setProp.Name, flags, null, new Type[] { setProp.PropertyType });
                    ILGenerator s = setDB.GetILGenerator();
                    s.Emit(OpCodes.Ldarg_0);
                    s.Emit(OpCodes.Ldarg_1);
                    s.Emit(OpCodes.Stfld, setField);
                    s.Emit(OpCodes.Ret);
                    setProp.SetSetMethod(setDB);
                }




                // Types are baked only after all passes, because a builder cannot gain members
                // after CreateType.
                foreach (var type in types)
                {
                    type.Value.CreateType();
                }

                Compiler.CleanupFiles(dllName);
                // The context was the first type defined in the module; the method returns
                // whatever GetTypes lists first.
                return ab.GetTypes().First();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Adds a navigation property named column.ReferenceName, typed as the referenced entity
        /// and hidden from browsing and JSON. It then adds the derived properties that read through
        /// that navigation. types[column.Referee.Name] throws KeyNotFoundException if the
        /// referenced table or view is not in the schema.
        /// </summary>
        private static void CreateForeignKeyProperties(Dictionary<string, TypeBuilder> types, DbColumn column, TypeBuilder t)
        {
            MethodAttributes flags = MethodAttributes.HideBySig | MethodAttributes.Virtual | MethodAttributes.SpecialName | MethodAttributes.Public;
            var fieldBuilder2 = t.DefineField("m_Field_For" + column.ReferenceName, types[column.Referee.Name], FieldAttributes.Private);
            var propertyBuilder2 = t.DefineProperty(column.ReferenceName, PropertyAttributes.None, fieldBuilder2.FieldType, Type.EmptyTypes);
            propertyBuilder2.SetCustomAttribute(CreateAtribute<System.ComponentModel.BrowsableAttribute>(null, false));
            propertyBuilder2.SetCustomAttribute(CreateAtribute<Newtonsoft.Json.JsonIgnoreAttribute>());

            MethodBuilder getter2 = t.DefineMethod("get_" + propertyBuilder2.Name, flags, propertyBuilder2.PropertyType, Type.EmptyTypes);
            ILGenerator GetIL2 = getter2.GetILGenerator();
            GetIL2.Emit(OpCodes.Ldarg_0);
            GetIL2.Emit(OpCodes.Ldfld, fieldBuilder2);
            GetIL2.Emit(OpCodes.Ret);
            propertyBuilder2.SetGetMethod(getter2);
            MethodBuilder setter2 = t.DefineMethod("set_" + propertyBuilder2.Name,
               flags, null, new Type[] { propertyBuilder2.PropertyType });
            ILGenerator SetIL2 = setter2.GetILGenerator();
            SetIL2.Emit(OpCodes.Ldarg_0);
            SetIL2.Emit(OpCodes.Ldarg_1);
            SetIL2.Emit(OpCodes.Stfld, fieldBuilder2);
            SetIL2.Emit(OpCodes.Ret);
            propertyBuilder2.SetSetMethod(setter2);
            // References to LookupTableItems, compared ignoring case, also get read-only _Code and
            // _Label string properties.
            if (column.Referee.Name.Equals("LookupTableItems", StringComparison.OrdinalIgnoreCase))
            {
                CreateLookupTableProperty(types, column, t, "Code");
                CreateLookupTableProperty(types, column, t, "Label");
            }
            // Each column returned by GetReferencedCustomColumns becomes a flattened reference
            // property. When that column itself points at LookupTableItems, it also gets reverse
            // Code and Label properties that read two hops away.
            foreach (var refereed in column.GetReferencedCustomColumns())
            {
                if (refereed.IsForeignKey && refereed.Referee.Name.Equals("LookupTableItems", StringComparison.OrdinalIgnoreCase))
                {
                    CreateReverseLookupTableProperty(types, column, t, "Code", refereed);
                    CreateReverseLookupTableProperty(types, column, t, "Label", refereed);
                }
                CreateReferenceProperty(types, column, t, refereed);
            }
        }

        /// <summary>
        /// Defines an unmapped property that exposes one column of the referenced entity. Its name
        /// is ReferenceName + "x" + the column's property name with every leading p or P removed.
        /// For example, ReferenceName "Customer" with "pCity" gives "CustomerxCity", while "Price"
        /// gives "Customerxrice".
        /// </summary>
        private static void CreateReferenceProperty(Dictionary<string, TypeBuilder> types, DbColumn column, TypeBuilder t, DbColumn reference)
        {
            var type = reference.DataType;
            // When the foreign key allows null the referenced row may be absent, so the exposed
            // type is made nullable through DataTypes.ToNullable.
            if (column.AllowNull)
            {
                type = DataTypes.ToNullable(type);
            }
            MethodAttributes flags = MethodAttributes.HideBySig | MethodAttributes.Virtual | MethodAttributes.SpecialName | MethodAttributes.Public;
            var propertyBuilder2 = t.DefineProperty(column.ReferenceName + "x" + reference.PropertyName.TrimStart(new[] { 'p', 'P' }), PropertyAttributes.None, type, Type.EmptyTypes);
            var fieldBuilder2 = t.DefineField("m_FieldFor" + propertyBuilder2.Name, type, FieldAttributes.Private);
            propertyBuilder2.SetCustomAttribute(CreateAtribute<System.ComponentModel.DataAnnotations.Schema.NotMappedAttribute>());
            // PathAttribute carries the dotted path used by the accessors, e.g. "Customer.pCity".
            propertyBuilder2.SetCustomAttribute(CreateAtribute<PathAttribute>(null, new object[] { column.ReferenceName + "." + reference.PropertyName }));

            // The getter pushes this, the address of the backing field and the dotted path, then
            // calls BusinessEntity.GetFieldValue<type> on this with (ref field, path).
            MethodBuilder getter2 = t.DefineMethod("get_" + propertyBuilder2.Name, flags, propertyBuilder2.PropertyType, Type.EmptyTypes);
            ILGenerator GetIL2 = getter2.GetILGenerator();
            GetIL2.Emit(OpCodes.Ldarg_0);
            GetIL2.Emit(OpCodes.Ldarg_0);
            GetIL2.Emit(OpCodes.Ldflda, fieldBuilder2);
            GetIL2.Emit(OpCodes.Ldstr, column.ReferenceName + "." + reference.PropertyName);
            // Takes the first generic GetFieldValue overload, whose parameters must fit the ref
            // field and string pushed above.
            MethodInfo gfieldvalInfo = typeof(BusinessEntity).GetMember("GetFieldValue").OfType<MethodInfo>().First(x => x.IsGenericMethod).MakeGenericMethod(type);
            GetIL2.Emit(OpCodes.Call, gfieldvalInfo);
            GetIL2.Emit(OpCodes.Ret);
            propertyBuilder2.SetGetMethod(getter2);
            MethodBuilder setter2 = t.DefineMethod("set_" + propertyBuilder2.Name,
               flags, null, new Type[] { propertyBuilder2.PropertyType });
            // The setter pushes this, the field address, the new value, the property name and the
            // dotted path for SetFieldValue<type>. Single() throws if BusinessEntity has more than
            // one member named SetFieldValue.
            GetIL2 = setter2.GetILGenerator();
            GetIL2.Emit(OpCodes.Ldarg_0);
            GetIL2.Emit(OpCodes.Ldarg_0);
            GetIL2.Emit(OpCodes.Ldflda, fieldBuilder2);
            GetIL2.Emit(OpCodes.Ldarg_1);
            GetIL2.Emit(OpCodes.Ldstr, propertyBuilder2.Name);
            GetIL2.Emit(OpCodes.Ldstr, column.ReferenceName + "." + reference.PropertyName);
            MethodInfo mfieldvalInfo = typeof(BusinessEntity).GetMember("SetFieldValue").OfType<MethodInfo>().Single().MakeGenericMethod(type);
            GetIL2.Emit(OpCodes.Call, mfieldvalInfo);
            GetIL2.Emit(OpCodes.Ret);
            propertyBuilder2.SetSetMethod(setter2);
        }

        /// <summary>
        /// Defines a getter-only string property, for example "CustomerxStatus_Code". It reads
        /// Customer.&lt;referenced column's ReferenceName&gt;.Code through GetValue&lt;string&gt;,
        /// is hidden from browsing and JSON, and is tagged for the "Export" module.
        /// </summary>
        private static void CreateReverseLookupTableProperty(Dictionary<string, TypeBuilder> types, DbColumn column, TypeBuilder t, string name, DbColumn reference)
        {
            MethodAttributes flags = MethodAttributes.HideBySig | MethodAttributes.Virtual | MethodAttributes.SpecialName | MethodAttributes.Public;
            var propertyBuilder2 = t.DefineProperty(column.ReferenceName + "x" + reference.PropertyName.TrimStart(new[] { 'p', 'P' }) + "_" + name, PropertyAttributes.None, typeof(string), Type.EmptyTypes);
            propertyBuilder2.SetCustomAttribute(CreateAtribute<System.ComponentModel.BrowsableAttribute>(null, false));
            propertyBuilder2.SetCustomAttribute(CreateAtribute<Newtonsoft.Json.JsonIgnoreAttribute>());
            propertyBuilder2.SetCustomAttribute(CreateAtribute<PathAttribute>(null, new object[] { column.ReferenceName + "." + reference.ReferenceName + "." + name }));
            propertyBuilder2.SetCustomAttribute(CreateAtribute<Metadata.ModulesAttribute>(null, new object[] { new string[] { "Export" } }));


            MethodBuilder getter = t.DefineMethod("get_" + propertyBuilder2.Name, flags, propertyBuilder2.PropertyType, Type.EmptyTypes);
            ILGenerator GetIL = getter.GetILGenerator();
            GetIL.Emit(OpCodes.Ldarg_0);
            GetIL.Emit(OpCodes.Ldstr, column.ReferenceName + "." + reference.ReferenceName + "." + name);
            // Uses the generic GetValue overload that takes exactly one parameter, the path
            // string.
            MethodInfo fieldvalInfo = typeof(BusinessEntity).GetMember("GetValue").OfType<MethodInfo>().First(x => x.IsGenericMethod && x.GetParameters().Length == 1).MakeGenericMethod(typeof(string));
            GetIL.Emit(OpCodes.Call, fieldvalInfo);
            GetIL.Emit(OpCodes.Ret);
            propertyBuilder2.SetGetMethod(getter);
        }

        /// <summary>
        /// Defines a getter-only string property named column.PropertyName + "_" + name, e.g.
        /// "StatusId_Label", which reads ReferenceName.Label through GetValue&lt;string&gt;.
        /// </summary>
        private static void CreateLookupTableProperty(Dictionary<string, TypeBuilder> types, DbColumn column, TypeBuilder t, string name)
        {
            MethodAttributes flags = MethodAttributes.HideBySig | MethodAttributes.Virtual | MethodAttributes.SpecialName | MethodAttributes.Public;
            var propertyBuilder2 = t.DefineProperty(column.PropertyName + "_" + name, PropertyAttributes.None, typeof(string), Type.EmptyTypes);
            propertyBuilder2.SetCustomAttribute(CreateAtribute<System.ComponentModel.BrowsableAttribute>(null, false));
            propertyBuilder2.SetCustomAttribute(CreateAtribute<Newtonsoft.Json.JsonIgnoreAttribute>());
            propertyBuilder2.SetCustomAttribute(CreateAtribute<PathAttribute>(null, new object[] { column.ReferenceName + "." + name }));
            propertyBuilder2.SetCustomAttribute(CreateAtribute<Metadata.ModulesAttribute>(null, new object[] { new string[] { "Export" } }));


            MethodBuilder getter = t.DefineMethod("get_" + propertyBuilder2.Name, flags, propertyBuilder2.PropertyType, Type.EmptyTypes);
            ILGenerator GetIL = getter.GetILGenerator();
            GetIL.Emit(OpCodes.Ldarg_0);
            GetIL.Emit(OpCodes.Ldstr, column.ReferenceName + "." + name);
            MethodInfo fieldvalInfo = typeof(BusinessEntity).GetMember("GetValue").OfType<MethodInfo>().First(x => x.IsGenericMethod && x.GetParameters().Length == 1).MakeGenericMethod(typeof(string));
            GetIL.Emit(OpCodes.Call, fieldvalInfo);
            GetIL.Emit(OpCodes.Ret);
            propertyBuilder2.SetGetMethod(getter);
        }

        /// <summary>
        /// Defines the mapped property for a table column, named column.PropertyName, with database
        /// column name column.Id.
        /// </summary>
        private static void CreateColumnProperty(Dictionary<string, TypeBuilder> types, DbColumn column, TypeBuilder t)
        {
            var fieldBuilder = t.DefineField("m_Field_For" + column.PropertyName, column.DataType, FieldAttributes.Private);
            var propertyBuilder = t.DefineProperty(column.PropertyName, PropertyAttributes.None, fieldBuilder.FieldType, Type.EmptyTypes);
            MethodAttributes flags = MethodAttributes.HideBySig | MethodAttributes.Virtual | MethodAttributes.SpecialName | MethodAttributes.Public;
            propertyBuilder.SetCustomAttribute(CreateAtribute<System.ComponentModel.DataAnnotations.Schema.ColumnAttribute>(new { Order = column.Order }, column.Id));
            // A primary key is marked as key and read-only; an identity key is also marked as
            // database-generated.
            if (column.IsPrimaryKey)
            {
                propertyBuilder.SetCustomAttribute(CreateAtribute<System.ComponentModel.DataAnnotations.KeyAttribute>());
                propertyBuilder.SetCustomAttribute(CreateAtribute<System.ComponentModel.ReadOnlyAttribute>(null, true));
                if (column.IsIdentity)
                {
                    propertyBuilder.SetCustomAttribute(CreateAtribute<System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedAttribute>(null, System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity));
                }
            }
            if (column.IsForeignKey)
            {
                // ForeignKeyAttribute names the navigation property that
                // CreateForeignKeyProperties adds under column.ReferenceName.
                propertyBuilder.SetCustomAttribute(CreateAtribute<System.ComponentModel.DataAnnotations.Schema.ForeignKeyAttribute>(null, column.ReferenceName));
                if (column.Referee.Has("Id"))
                {
                    // The LookupAttribute gets the referenced table's Id and an empty string, and
                    // is added only when column.Referee.Has("Id") is true.
                    propertyBuilder.SetCustomAttribute(CreateAtribute<Metadata.LookupAttribute>(null, column.Referee.Id, ""));
                }
            }
            MethodBuilder getter = t.DefineMethod("get_" + propertyBuilder.Name, flags, propertyBuilder.PropertyType, Type.EmptyTypes);
            ILGenerator GetIL = getter.GetILGenerator();
            GetIL.Emit(OpCodes.Ldarg_0);
            GetIL.Emit(OpCodes.Ldfld, fieldBuilder);
            GetIL.Emit(OpCodes.Ret);
            propertyBuilder.SetGetMethod(getter);
            MethodBuilder setter = t.DefineMethod("set_" + propertyBuilder.Name,
               flags, null, new Type[] { propertyBuilder.PropertyType });
            // Unlike the getter, the setter routes through SetFieldValue<fieldType>, passing this,
            // the field address, the value and the property name twice, in the slots the reference
            // setter uses for name and path.
            GetIL = setter.GetILGenerator();
            GetIL.Emit(OpCodes.Ldarg_0);
            GetIL.Emit(OpCodes.Ldarg_0);
            GetIL.Emit(OpCodes.Ldflda, fieldBuilder);
            GetIL.Emit(OpCodes.Ldarg_1);
            GetIL.Emit(OpCodes.Ldstr, propertyBuilder.Name);
            GetIL.Emit(OpCodes.Ldstr, propertyBuilder.Name);
            MethodInfo fieldvalInfo = typeof(BusinessEntity).GetMember("SetFieldValue").OfType<MethodInfo>().Single().MakeGenericMethod(fieldBuilder.FieldType);
            GetIL.Emit(OpCodes.Call, fieldvalInfo);
            GetIL.Emit(OpCodes.Ret);
            propertyBuilder.SetSetMethod(setter);

            // Only primary-key columns receive inverse collections, one per referring column whose
            // HasInverseCollection is set.
            if (column.IsPrimaryKey)
            {
                foreach (var referer in column.Referers.Where(x => x.HasInverseCollection))
                {
                    CreateInverseProperty(types, column, t, referer);
                }
            }
        }

        /// <summary>
        /// Defines an ICollection&lt;T&gt; property on the referenced type, where T is the
        /// referring column's owner type, named referer.InversePropertyName.
        /// InversePropertyAttribute pairs it with that owner's navigation property,
        /// referer.ReferenceName. The backing field starts null until something assigns it.
        /// </summary>
        private static void CreateInverseProperty(Dictionary<string, TypeBuilder> types, DbColumn column, TypeBuilder t, DbColumn referer)
        {
            // The referring column's owner must be a table or view in the schema, or the
            // dictionary lookup throws.
            var icoltype = typeof(ICollection<>).MakeGenericType(types[referer.Owner.Name]);
            var fieldBuilder2 = t.DefineField("m_Field_For" + referer.InversePropertyName, icoltype, FieldAttributes.Private);
            var propertyBuilder2 = t.DefineProperty(referer.InversePropertyName, PropertyAttributes.None, fieldBuilder2.FieldType, Type.EmptyTypes);
            MethodAttributes flags = MethodAttributes.HideBySig | MethodAttributes.SpecialName | MethodAttributes.Virtual | MethodAttributes.Public;
            propertyBuilder2.SetCustomAttribute(CreateAtribute<System.ComponentModel.DataAnnotations.Schema.InversePropertyAttribute>(null, referer.ReferenceName));
            propertyBuilder2.SetCustomAttribute(CreateAtribute<System.ComponentModel.BrowsableAttribute>(null, false));
            propertyBuilder2.SetCustomAttribute(CreateAtribute<Newtonsoft.Json.JsonIgnoreAttribute>());
            MethodBuilder getter = t.DefineMethod("get_" + propertyBuilder2.Name, flags, propertyBuilder2.PropertyType, Type.EmptyTypes);
            ILGenerator getIL = getter.GetILGenerator();
            getIL.Emit(OpCodes.Ldarg_0);
            getIL.Emit(OpCodes.Ldfld, fieldBuilder2);
            getIL.Emit(OpCodes.Ret);
            propertyBuilder2.SetGetMethod(getter);

            MethodBuilder setter = t.DefineMethod("set_" + propertyBuilder2.Name,
               flags, null, new Type[] { propertyBuilder2.PropertyType });
            ILGenerator GetIL2 = setter.GetILGenerator();
            GetIL2.Emit(OpCodes.Ldarg_0);
            GetIL2.Emit(OpCodes.Ldarg_1);
            GetIL2.Emit(OpCodes.Stfld, fieldBuilder2);
            GetIL2.Emit(OpCodes.Ret);
            propertyBuilder2.SetSetMethod(setter);
        }
    }
}
