/*
 * Entity for rows of the PropertySets table, where each set carries a Type code that picks the
 * entity class it configures. Static factories create sets, and CreateEntity and GetEntityType
 * turn that code into a new instance or a persistent CLR type. The list of property names for a
 * set comes from three sources: reflected properties of the entity type, custom Asms2Property rows
 * encoded as "P{id}_{name}" names, and names inherited from base sets. Base sets are found through
 * PropertySetSets rows with RelType 2. Base links, defined names and property edits are held in
 * static concurrent caches that only refresh after ClearCache.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Reflection;
using Sydevan.Asms2.DataModelling;
using Sydevan.Asms2.ItemLocation;
using Sydevan.Asms2.Production;
using Sydevan.Asms2.Reservations;
using Sydevan.Data;
using Sydevan.Data.Business;
using Sydevan.Data.Cache;
using Sydevan.Data.Dynamic;
using Sydevan.Data.Metadata;
using System.Collections.Concurrent;
using System.ComponentModel.DataAnnotations;
using Sydevan.Asms2.Localization;
using System.Text.RegularExpressions;

namespace Sydevan.Asms2
{
    [Serializable]
    [Table("PropertySets")]
    public class PropertySetTable : BusinessEntity, IBusinessEntityFactory
    {
        /// <summary>
        /// Names given to sets auto-created by GetCustomPropertySet, keyed by type code; a code
        /// missing here makes that method throw KeyNotFoundException when no set of that type
        /// exists yet.
        /// </summary>
        private static readonly Dictionary<int, string> m_CustomPropertySets = new Dictionary<int, string>()
        {
            { 3, "ItemLocation" },
            { 4, "Projects" },
            { 8, "Assemblies" },
            { 5, "ProductionOrders" },
            { 9, "Layouts" },
            { 11, "Project" }
        };

        /// <summary>
        /// Display names keyed by the same numeric codes as EntityTypes.
        /// </summary>
        private static Dictionary<int, string> entityTypeNames = new Dictionary<int, string>()
        {
            { 0, "PropertySet" },
            { 1, "Product" },
            { 2, "Location" },
            { 3, "ItemLocation" },
            { 4, "SalesOrder" },
            { 5, "ProductionOrder" },
            { 6, "ComponentType" },
            { 7, "OperationType" },
            { 8, "Assembly" },
            { 9, "Layout" },
            { 10, "MachineType" },
            { 11, "Reservation" }
        };

        /// <summary>
        /// Numeric codes stored in Type; CreateEntity and GetEntityType dispatch on these values.
        /// </summary>
        public static class EntityTypes
        {
            public const int PROPERTYSET = 0;
            public const int PRODUCT = 1;
            public const int LOCATION = 2;
            public const int ITEMLOCATION = 3;
            public const int SALESORDER = 4;
            public const int PRODUCTIONORDER = 5;
            public const int COMPONENTTYPE = 6;
            public const int OPERATIONTYPE = 7;
            public const int ASSEMBLY = 8;
            public const int LAYOUT = 9;
            public const int MACHINETYPE = 10;
            public const int RESERVATION = 11;
        }

        /// <summary>
        /// Compared case-insensitively, so "product" and "PRODUCT" both match "Product".
        /// </summary>
        public static readonly HashSet<string> LockedEntityNames = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase)
            {
                "Location",
                "BC",
                "StorageProperties",
                "Space",
                "Location",
                "Container",
                "Cart",
                "Pallet",
                "Box",
                "Product",
                "Item",
                "ItemLocation",
                "Sheet",
                "Mat",
                "SheetDim",
                "Trim",
                "TrimMax",
                "Ext",
                "Info",
                "Technical_Info",
                "OffcutExtended",
                "AdvisedStockQty",
                "CutCharacteristics",
                "OptParam",
                "Offcut",
                "SheetMaxDim",
                "SheetMach"
            };

        /// <summary>
        /// Per property set id, the cached names from GetDefinedProperties without a module; a null
        /// value marks a key that was reserved but not filled yet.
        /// </summary>
        private static readonly ConcurrentDictionary<int, HashSet<string>> m_DefinedProperties = new ConcurrentDictionary<int, HashSet<string>>();
        /// <summary>
        /// PropertyEdit objects by property id, filled lazily by GetCustomProperty.
        /// </summary>
        private static readonly ConcurrentDictionary<int, PropertyEdit> m_Properties = new ConcurrentDictionary<int, PropertyEdit>();
        /// <summary>
        /// Base set id per set id, including null for sets with no base, so roots are not looked up
        /// again until ClearCache.
        /// </summary>
        private static readonly ConcurrentDictionary<int, int?> m_baseTypes = new ConcurrentDictionary<int, int?>();

        /// <summary>
        /// A root is a Location set with no base link. At least one must exist in the cache,
        /// otherwise FirstOrDefault returns null and reading Id throws.
        /// </summary>
        public static int LocationTypeRootId()
        {
            return CacheFactory.Get<PropertySetTable>()
                .FirstOrDefault(x => x.Type == EntityTypes.LOCATION && x.ParentId.HasValue == false).Id;
        }

        /// <summary>
        /// Same rule as LocationTypeRootId, applied to Product sets.
        /// </summary>
        public static int ProductTypeRootId()
        {
            return CacheFactory.Get<PropertySetTable>()
                .FirstOrDefault(x => x.Type == EntityTypes.PRODUCT && x.ParentId.HasValue == false).Id;
        }

        /// <summary>
        /// Same rule as LocationTypeRootId, applied to ItemLocation sets.
        /// </summary>
        public static int ItemLocationRootId()
        {
            return CacheFactory.Get<PropertySetTable>()
                .FirstOrDefault(x => x.Type == EntityTypes.ITEMLOCATION && x.ParentId.HasValue == false).Id;
        }

        /// <summary>
        /// Builds a component-type set and a ComponentType that references it; the name is used as
        /// both Name and Code. Only the ComponentType is saved by this method.
        /// </summary>
        public static PropertySetTable CreateComponentType(string name)
        {
            var ps = Context.Create<PropertySetTable>();
            ps.Name = name;
            ps.Type = EntityTypes.COMPONENTTYPE;
            ps.HasName = true;
            ps.AllowCustomValues = true;
            ps.AllowUsersToDeleteValues = true;
            ps.AllowUsersToEditValues = true;
            ps.IsCustom = true;
            var c = Context.Create<ComponentType>();
            c.Name = name;
            c.Code = name;
            c.SetReference(ps);
            c.Save();
            return ps;
        }

        /// <summary>
        /// Falls back to Name when no translation exists for this set's Id.
        /// </summary>
        [NotMapped]
        [Browsable(false)]
        public string Translation => Sydevan.Asms2.Localization.Languages.Translate("PropertySet", this.Id) ?? this.Name;
    
       
        /// <summary>
        /// Same pattern as CreateComponentType, but OperationType gets no Code.
        /// </summary>
        public static PropertySetTable CreateOperationType(string name)
        {
            var ps = Context.Create<PropertySetTable>();
            ps.Name = name;
            ps.Type = EntityTypes.OPERATIONTYPE;
            ps.HasName = true;
            ps.AllowCustomValues = true;
            ps.AllowUsersToDeleteValues = true;
            ps.AllowUsersToEditValues = true;
            ps.IsCustom = true;
            var c = Context.Create<OperationType>();
            c.Name = name;
            c.SetReference(ps);
            c.Save();
            return ps;
        }

        /// <summary>
        /// Same pattern as CreateOperationType, for MachineType.
        /// </summary>
        public static PropertySetTable CreateMachineType(string name)
        {
            var ps = Context.Create<PropertySetTable>();
            ps.Name = name;
            ps.Type = EntityTypes.MACHINETYPE;
            ps.HasName = true;
            ps.AllowCustomValues = true;
            ps.AllowUsersToDeleteValues = true;
            ps.AllowUsersToEditValues = true;
            ps.IsCustom = true;
            var c = Context.Create<MachineType>();
            c.Name = name;
            c.SetReference(ps);
            c.Save();
            return ps;
        }

        /// <summary>
        /// Returns a new, unsaved product set with IsCustom false and no companion entity.
        /// </summary>
        public static PropertySetTable CreateProductType(string name)
        {
            var ps = Context.Create<PropertySetTable>();
            ps.Name = name;
            ps.Type = EntityTypes.PRODUCT;
            ps.HasName = true;
            ps.AllowCustomValues = true;
            ps.AllowUsersToDeleteValues = true;
            ps.AllowUsersToEditValues = true;
            ps.IsCustom = false;
            return ps;
        }

        /// <summary>
        /// Unlike the other factories, this sets HasName to false and leaves
        /// AllowUsersToDeleteValues unset, so it stays null.
        /// </summary>
        public static PropertySetTable CreateLocationType(string name)
        {
            var ps = Context.Create<PropertySetTable>();
            ps.Name = name;
            ps.Type = EntityTypes.LOCATION;
            ps.HasName = false;
            ps.AllowCustomValues = true;
            ps.AllowUsersToEditValues = true;
            ps.IsCustom = false;
            return ps;
        }

        /// <summary>
        /// Lazy: the Asms2Property cache is scanned only when the result is enumerated, and each
        /// matching row is yielded in cache order.
        /// </summary>
        public IEnumerable<Asms2Property> GetCustomProperties()
        {
            foreach (var x in CacheFactory.Get<Asms2Property>())
                if (x.PropertySetId == this.Id)
                    yield return x;
        }

        /// <summary>
        /// Returns the first cached set of this type, or creates and saves one named from
        /// m_CustomPropertySets. For example, typeId 4 creates "Projects". ViewName and
        /// RowValidationCondition are set to empty strings rather than left null.
        /// </summary>
        public static PropertySetTable GetCustomPropertySet(int typeId)
        {
            var ps = CacheFactory.Get<PropertySetTable>().FirstOrDefault(x => x.Type == typeId);
            if (ps == null)
            {
                ps = Context.Create<PropertySetTable>();
                ps.Type = typeId;
                ps.Name = m_CustomPropertySets[typeId];
                ps.HasName = true;
                ps.IsCustom = true;
                ps.AllowCustomValues = true;
                ps.AllowUsersToDeleteValues = true;
                ps.AllowUsersToEditValues = true;
                ps.ViewName = "";
                ps.RowValidationCondition = "";
                ps.Save();
            }
            return ps;
        }

        [System.ComponentModel.DataAnnotations.Display(Name = "resx:id")]
        public virtual int Id { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Name = "resx:name")]
        public virtual string Name { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Name = "resx:type")]
        [System.ComponentModel.ReadOnly(true)]
        public virtual int Type { get; set; }

        /// <summary>
        /// Computed on every read from the static base-type cache, so it is null for root sets.
        /// </summary>
        [NotMapped]
        public int? ParentId => GetBaseTypeId(this.Id);

        [System.ComponentModel.DataAnnotations.Display(Name = "resx:viewName")]
        public virtual string ViewName { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Name = "resx:isCustom")]
        public virtual Boolean? IsCustom { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Name = "resx:allowCustomValues")]
        public virtual Boolean? AllowCustomValues { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Name = "resx:allowUsersToEditValues")]
        public virtual Boolean? AllowUsersToEditValues { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Name = "resx:allowUsersToDeleteValues")]
        public virtual Boolean? AllowUsersToDeleteValues { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Name = "resx:rowValidationCondition")]
        public virtual string RowValidationCondition { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Name = "resx:hasName")]
        public virtual Boolean? HasName { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Name = "resx:nameFormula")]
        public virtual string NameFormula { get; set; }

        /// <summary>
        /// Builds a new entity for this set's Type through the thread's context. Product, Location,
        /// Component, Operation and Machine instances are bound to this set with ChangeType(Id).
        /// For PROPERTYSET the dynamic entity is created by Name, and rulesDisabled is not passed.
        /// ItemLocation, Reservation and unknown codes throw InvalidOperationException.
        /// </summary>
        public BusinessEntity CreateEntity(bool rulesDisabled = false)
        {
            if (Type == EntityTypes.PROPERTYSET)
                return Asms2DbContext.GetThreadContext().Create(Name);
            if (Type == EntityTypes.PRODUCT)
            {
                var product = Asms2DbContext.GetThreadContext().Create<Product>(rulesDisabled);
                product.ChangeType(Id);
                return product;
            }
            if (Type == EntityTypes.LOCATION)
            {
                var location = Asms2DbContext.GetThreadContext().Create<Location>(rulesDisabled);
                location.ChangeType(Id);
                return location;
            }
            if (Type == EntityTypes.ITEMLOCATION)
            {
                throw new InvalidOperationException($"{nameof(ItemLocation)}s are created via stock operations");
            }
            if (Type == EntityTypes.SALESORDER)
                return Asms2DbContext.GetThreadContext().Create<SalesOrder>(rulesDisabled);
            if (Type == EntityTypes.PRODUCTIONORDER)
                return Asms2DbContext.GetThreadContext().Create<ProductionOrder>(rulesDisabled);
            if (Type == EntityTypes.ASSEMBLY)
                return Asms2DbContext.GetThreadContext().Create<Production.Assembly>(rulesDisabled);
            if (Type == EntityTypes.LAYOUT)
                return Asms2DbContext.GetThreadContext().Create<Layout>(rulesDisabled);
            if (Type == EntityTypes.COMPONENTTYPE)
            {
                var x = Asms2DbContext.GetThreadContext().Create<Production.Component>(rulesDisabled);
                x.ChangeType(Id);
                return x;
            }
            if (Type == EntityTypes.OPERATIONTYPE)
            {
                var x = Asms2DbContext.GetThreadContext().Create<Operation>(rulesDisabled);
                x.ChangeType(Id);
                return x;
            }
            if (Type == EntityTypes.MACHINETYPE)
            {
                var x = Asms2DbContext.GetThreadContext().Create<Machine>(rulesDisabled);
                x.ChangeType(Id);
                return x;
            }
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Maps Type to the persistent CLR type. For PROPERTYSET the type is resolved from Name,
        /// and RESERVATION yields the Project type. For an unknown code the exception message
        /// carries this set's Id, not the code.
        /// </summary>
        public Type GetEntityType()
        {
            if (Type == EntityTypes.PROPERTYSET)
                return Context.GetPersistentType(Name);
            if (Type == EntityTypes.PRODUCT)
                return Context.GetPersistentType(typeof(Product));
            if (Type == EntityTypes.LOCATION)
                return Context.GetPersistentType(typeof(Location));
            if (Type == EntityTypes.ITEMLOCATION)
                return Context.GetPersistentType(typeof(ItemLocation.ItemLocation));
            if (Type == EntityTypes.SALESORDER)
                return Context.GetPersistentType(typeof(SalesOrder));
            if (Type == EntityTypes.PRODUCTIONORDER)
                return Context.GetPersistentType(typeof(ProductionOrder));
            if (Type == EntityTypes.ASSEMBLY)
                return Context.GetPersistentType(typeof(Production.Assembly));
            if (Type == EntityTypes.COMPONENTTYPE)
                return Context.GetPersistentType(typeof(Production.Component));
            if (Type == EntityTypes.OPERATIONTYPE)
                return Context.GetPersistentType(typeof(Operation));
            if (Type == EntityTypes.MACHINETYPE)
                return Context.GetPersistentType(typeof(Machine));
            if (Type == EntityTypes.LAYOUT)
                return Context.GetPersistentType(typeof(Layout));
            if (Type == EntityTypes.RESERVATION)
                return Context.GetPersistentType(typeof(Project));
            throw new InvalidOperationException("Unknown entity type: " + Id);
        }

        /// <summary>
        /// Empties the three static caches. Per-instance maps built by GetUniqueGroups are not
        /// affected.
        /// </summary>
        public static void ClearCache()
        {
            m_baseTypes.Clear();
            m_DefinedProperties.Clear();
            m_Properties.Clear();
        }

        /// <summary>
        /// The value from PropertyEdit.Get(id, 0) stays cached until ClearCache. Under concurrent
        /// first calls, ConcurrentDictionary may run the factory more than once but stores a single
        /// result.
        /// </summary>
        public static PropertyEdit GetCustomProperty(int propertyId)
        {
            return m_Properties.GetOrAdd(propertyId, x => PropertyEdit.Get(x, 0));
        }

        /// <summary>
        /// Returns the reflected properties of the entity type that are defined for the given property set.
        /// </summary>
        public static IEnumerable<PropertyInfo> GetProperties(int propertySetId)
        {
            // The second argument is passed as true; the set must resolve, because GetEntityType
            // is called on it without a null check.
            var ps = CacheFactory.Get<PropertySetTable>(propertySetId, true);
            var type = ps.GetEntityType();
            // Names with no reflected property on the type, for example custom "P12_Color" names
            // unless the type declares them, become null and are filtered out.
            return PropertySetTable.GetDefinedProperties(propertySetId)
                .Select(x => type.GetProperty(x)).Where(x => x != null);
        }
        /// <summary>
        /// Keeps non-entity properties that are not marked Browsable(false), plus any property
        /// whose ModulesAttribute matches "Export". A property with no Browsable attribute counts
        /// as browsable.
        /// </summary>
        public static IEnumerable<PropertyInfo> GetProductProperties()
        {
            var mattr = ModulesAttribute.Get("Export");
            return Context.GetPersistentType<Product>().GetProperties()
                .Where(x => (!typeof(BusinessEntity).IsAssignableFrom(x.PropertyType) && !System.ComponentModel.BrowsableAttribute.No.Match(x.GetCustomAttr<System.ComponentModel.BrowsableAttribute>())) || mattr.Match(x.GetCustomAttr<ModulesAttribute>()));
        }

        /// <summary>
        /// Returns nothing for a blank module name; otherwise returns the names of properties whose
        /// ModulesAttribute matches that module.
        /// </summary>
        public static IEnumerable<string> GetDefinedProperties(Type type, string moduleName)
        {
            if (!string.IsNullOrWhiteSpace(moduleName))
            {
                var mattr = ModulesAttribute.Get(moduleName);
                return type.GetProperties().Where(x => mattr.Match(x.GetCustomAttr<ModulesAttribute>())).Select(x => x.Name);
            }
            else
                return Enumerable.Empty<string>();
        }

        /// <summary>
        /// Resolves the property names for a type given by name, picking a path from the parsed
        /// type id and the name prefix.
        /// </summary>
        public static IEnumerable<string> GetDefinedProperties(string typeName, string moduleName = null)
        {
            var typeId = Metadata.ParseDataTypeId(typeName);

            // Dynamic property-set types: visible rule properties merged with module-tagged ones,
            // with duplicates removed by Union.
            if (typeId == PropertySetTable.EntityTypes.PROPERTYSET)
            {
                var type = Metadata.ParseDataType(typeName);
                var entityRules = Context.GetRules(type);
                return entityRules.GetVisibleProperties().Select(x => x.Name).Union(GetDefinedProperties(entityRules.EntityType, moduleName));
            }

            // For lookup items the parsed id is used as the LookupTable key, and the table must
            // exist because HasCode and AllowTranslations are read from it.
            if (typeName.StartsWith(typeof(LookupTableItem).FullName))
            {
                var properties = new List<string>();
                var propSet = Asms2DbContext.GetThreadContext().Find<LookupTable>(typeId);
                var rules = Context.GetPersistentType<LookupTableItem>();
                foreach (var property in rules.GetProperties())
                {
                    // Label is always shown. Id and LookupTableId are never shown. Code is shown
                    // only when the table has codes, and Translation_* columns only when
                    // translations are allowed. Every other column stays hidden.
                    var isVisible = property.Name.Equals("Label", StringComparison.InvariantCultureIgnoreCase);
                    if (!isVisible)
                    {
                        if (property.Name.Equals("Id", StringComparison.InvariantCultureIgnoreCase))
                            isVisible = false;
                        else if (property.Name.Equals("LookupTableId", StringComparison.InvariantCultureIgnoreCase))
                            isVisible = false;
                        else if (property.Name.Equals("Code", StringComparison.InvariantCultureIgnoreCase) && propSet.HasCode)
                            isVisible = true;
                        else if (property.Name.StartsWith("Translation_", StringComparison.InvariantCultureIgnoreCase) && propSet.AllowTranslations)
                            isVisible = true;
                    }
                    if (isVisible)
                        properties.Add(property.Name);
                }
                return properties;
            }

            // All remaining types go through the cached id-based overload.
            return GetDefinedProperties(typeId, moduleName);
        }

        /// <summary>
        /// Built once per instance on first call and never refreshed afterwards.
        /// </summary>
        private Dictionary<string, HashSet<string>> m_uniqueGroups;
        /// <summary>
        /// Groups this set's properties by the words in their UniqueGroups text. For example,
        /// UniqueGroups "A, b" on p1 and "a" on p2 give A → {p1, p2} and b → {p1}, because group
        /// keys ignore case while the name sets do not.
        /// </summary>
        public Dictionary<string, HashSet<string>> GetUniqueGroups()
        {
            if (m_uniqueGroups == null)
            {
                var map = new Dictionary<string, HashSet<string>>(StringComparer.OrdinalIgnoreCase);
                var match = new Regex(@"\w+", RegexOptions.IgnoreCase);
                foreach (var prop in CacheFactory.Get<Asms2Property>().Where(x => x.PropertySetId == this.Id))
                {
                    if (!string.IsNullOrWhiteSpace(prop.UniqueGroups))
                    {
                        for (var x = match.Match(prop.UniqueGroups); x.Success; x = x.NextMatch())
                        {
                            if (!map.TryGetValue(x.Value, out var values))
                                map.Add(x.Value, values = new HashSet<string>());
                            values.Add(prop.GetPropertyName());
                        }
                    }
                }
                m_uniqueGroups = map;
            }
            return m_uniqueGroups;
        }

        /// <summary>
        /// Core name builder. It reuses the cached set unless a module is given; with a module the
        /// list is always rebuilt and never cached.
        /// </summary>
        public static HashSet<string> GetDefinedProperties(int propertySetId, string moduleName = null)
        {
            // Reserves the key with null so that a missing entry and an unfilled entry are handled
            // the same way below.
            var res = m_DefinedProperties.GetOrAdd(propertySetId, (HashSet<string>)null);
            //NOTE: If a module is defined we always recalculate the list of dinamic properties
            if (res == null || !string.IsNullOrEmpty(moduleName))
            {
                res = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
                var ps = CacheFactory.Get<PropertySetTable>(propertySetId, true);
                if (ps != null)
                {
                    var type = ps.GetEntityType();
                    var mattr = ModulesAttribute.Get(moduleName);
                    // Because && binds tighter than ||, a property is taken if its
                    // ModulesAttribute matches, or if it is mapped, writable, not shadowed by a
                    // custom property of the same name and not an entity or entity collection, or
                    // if it is named AutoId.
                    foreach (var pi in type.GetProperties().Where(x => mattr.Match(x.GetCustomAttr<ModulesAttribute>())
                        || x.GetCustomAttr<System.ComponentModel.DataAnnotations.Schema.NotMappedAttribute>() == null
                        && x.CanWrite
                        && Asms2Property.GetCustomProperty(x.Name) == null
                        && !DataTypes.Accepts(typeof(IEnumerable<BusinessEntity>), x.PropertyType)
                        && !DataTypes.Accepts(typeof(BusinessEntity), x.PropertyType)
                        || x.Name == "AutoId"))
                    {
                        // Removes the names in ignorePropertyNames, such as EditId, regardless of
                        // case.
                        if (!PropertySetTable.ignorePropertyNames.Contains(pi.Name))
                        {
                            res.Add(pi.Name);
                        }
                    }

                    //NOTE: Only 1-1 are possible, so no collections in custom props
                    foreach (var prop in CacheFactory.Get<Asms2Property>().Where(x => x.PropertySetId == ps.Id && x.Type.ToLower() != "fk"))
                    {
                        // Custom names take the form P{id}_{name}. For example, lookup property 12
                        // "Color" adds P12_Color, P12_Color_Code and P12_Color_Label. Type "fk" is
                        // skipped case-insensitively.
                        res.Add("P" + prop.Id + "_" + prop.Name);
                        if (prop.Type.ToLower() == "lk")
                        {
                            res.Add("P" + prop.Id + "_" + prop.Name + "_Code");
                            res.Add("P" + prop.Id + "_" + prop.Name + "_Label");
                        }
                        if (prop.ReferencedPropertySetId.HasValue)
                        {
                            // Flattens the properties of the referenced set one level deep. For
                            // example, property 7 "Size" there adds P12x7_Size, and fk rows are
                            // skipped again.
                            foreach (var referencedProperty in CacheFactory.Get<Asms2Property>().Where(x => x.PropertySetId == prop.ReferencedPropertySetId.Value && x.Type.ToLower() != "fk"))
                            {
                                res.Add("P" + prop.Id + "x" + referencedProperty.Id + "_" + referencedProperty.Name);
                                if (referencedProperty.Type.ToLower() == "lk")
                                {
                                    res.Add("P" + prop.Id + "x" + referencedProperty.Id + "_" + referencedProperty.Name + "_Label");
                                    res.Add("P" + prop.Id + "x" + referencedProperty.Id + "_" + referencedProperty.Name + "_Code");
                                }
                            }
                        }
                    }
                    // Merges in names from the base set, recursing up the chain; the parent call
                    // passes no module, so it uses the parent's cache.
                    var parentId = GetBaseTypeId(ps.Id);
                    if (parentId.HasValue)
                        foreach (var x in GetDefinedProperties(parentId.Value))
                            res.Add(x);
                }
                // When ps is null, an empty set is still cached for that id.
                if (string.IsNullOrEmpty(moduleName))
                    m_DefinedProperties[propertySetId] = res;
            }

            return res;
        }

        /// <summary>
        /// Name matching ignores case, because every set returned by GetDefinedProperties uses an
        /// ignore-case comparer.
        /// </summary>
        public static bool IsCustomPropertyDefined(int typeId, string name)
        {
            return GetBaseTypes(typeId).Any(x => GetDefinedProperties(x).Contains(name));
        }

        public static PropertySetTable GetPropertySetByName(string tableName)
        {
            // Only PROPERTYSET-typed sets are searched, the name is compared ignoring case, and
            // null is returned when none matches.
            return CacheFactory.Get<PropertySetTable>().FirstOrDefault(x => x.Type == EntityTypes.PROPERTYSET && x.Name.Equals(tableName, StringComparison.InvariantCultureIgnoreCase));
        }

        public List<int> GetChildPropertySets()
        {
            // Returns the children from every link row of this set, whatever its RelType.
            return CacheFactory.Get<PropertySetSets>().Where(x => x.Id == this.Id).Select(x => x.ChildId).ToList();
        }

        public static int? GetBaseTypeId(int propertySetId)
        {
            // Takes the first RelType 2 row whose ChildId is this set. Its Id is the base, and
            // null means a root. Link rows added later stay unseen until ClearCache.
            return m_baseTypes.GetOrAdd(propertySetId, id => CacheFactory.Get<PropertySetSets>()
                .Where(x => x.ChildId == id && x.RelType == 2)
                .Select(x => (int?)x.Id)
                .FirstOrDefault());
        }

        /// <summary>
        /// Walks base links upward and includes the starting id. For example, with 5 → 3 → 1 the
        /// result is {5, 3, 1}.
        /// </summary>
        public static HashSet<int> GetBaseTypes(int propertySetId)
        {
            var res = new HashSet<int>(new int[] { propertySetId });
            while (true)
            {
                var baseTypeId = GetBaseTypeId(propertySetId);
                if (baseTypeId.HasValue == false)
                    break;
                res.Add(baseTypeId.Value);
                propertySetId = baseTypeId.Value;
            }
            return res;
        }

        public PropertySetTable()
        {
        }
        /// <summary>
        /// Case-insensitive names that GetDefinedProperties drops from the reflected properties.
        /// </summary>
        private static readonly HashSet<string> ignorePropertyNames = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase) { "EditId" };

        /// <summary>
        /// Settable hook that starts as null, so any caller has to check it before invoking.
        /// </summary>
        public static Action<Dictionary<string, HashSet<int>>> EnsurePropertySetIds = null;
    }

    /// <summary>
    /// Marker attribute with no members; only its presence carries meaning.
    /// </summary>
    public class ReportSourceAttribute : Attribute
    {
        public ReportSourceAttribute() { }
    }
}
