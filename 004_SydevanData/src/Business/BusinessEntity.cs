/*
 * Base class for data-bound entity objects. After a load, SaveState takes a snapshot of the
 * entity's mapped scalar values. From then on, each setter that goes through SetFieldValue calls
 * Normalize and Notify. Notify keeps foreign key ids and their reference objects in step, records
 * which properties differ from the snapshot, raises PropertyChanged and calls Context.Pulse. Save
 * validates the entity and checks for duplicates through IdentityCheck and FindExistingId. It then
 * writes the entity, and any new referenced entities, in one transaction on a fresh
 * DynamicDbContext, and resets the snapshot afterwards. Properties are found by name through
 * reflection, and several members need a snapshot before they work: SetPathValue throws without
 * one.
 */
using ASMS2.Common;
using Sydevan.Data.Cache;
using Sydevan.Data.Dynamic;
using TypeExtensions = Sydevan.Data.Dynamic.TypeExtensions;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;

namespace Sydevan.Data.Business
{
    [Serializable]
    public abstract partial class BusinessEntity : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Default and Update are both 0, so a newly constructed entity's SaveAction reads as
        /// either name.
        /// </summary>
        public enum SaveActionType
        {
            Default = Update, Update = 0, Create = 1
        }

        /// <summary>
        /// When true, Notify skips raising PropertyChanged but still updates change tracking and
        /// calls Context.Pulse. It is set for the duration of SetValueSilent, CancelState and
        /// RestoreState.
        /// </summary>
        private bool eventsDisabled;

        /// <summary>
        /// Backing delegate for the explicitly implemented PropertyChanged event. Notify reads this
        /// field from the entity reached by a dotted path, so handlers registered on a related
        /// entity receive that path's change.
        /// </summary>
        private PropertyChangedEventHandler handlers;

        /// <summary>
        /// Per-column error cache for the IDataErrorInfo indexer, keyed case-insensitively. Entries
        /// are filled lazily from Context.GetError or by SetError. Notify removes an entry when its
        /// property changes, so the next lookup recomputes it.
        /// </summary>
        private readonly Dictionary<string, string> m_Errors = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);

        /// <summary>
        /// Snapshot of the mapped, writable scalar properties, taken by SaveState; null means no
        /// tracking. Whether it is null also decides whether GetFieldValue and SetFieldValue use
        /// the backing field or go through the dotted path.
        /// </summary>
        private IDictionary<string, object> m_originalValues;

        /// <summary>
        /// Names of properties whose Notify is currently running. It stops the recursion that
        /// occurs when a foreign key change re-notifies path properties that lead back to the same
        /// property.
        /// </summary>
        private readonly HashSet<string> m_referers = new HashSet<string>();

        /// <summary>
        /// Names of properties whose current value differs from m_originalValues. SaveState creates
        /// it, Notify maintains it, and GetChanges, HasChanges and LoadExisting read it.
        /// </summary>
        protected HashSet<string> m_changes;

        /// <summary>
        /// When set, LoadExisting re-applies the values in m_changes after reloading the existing
        /// row, so imported edits survive the reload. IdentityCheck copies this flag to new
        /// referenced entities.
        /// </summary>
        [JsonIgnore] public bool _FromImport;

        public static Action<HashSet<string>> KeysRefreshAction { get; set; }

        /// <summary>
        /// Save calls Delete instead of writing when this is set on an entity that is not new.
        /// </summary>
        [Browsable(false)]
        [NotMapped]
        [JsonIgnore]
        [Metadata.Modules("none")]
        public bool DeleteOnSave { get; set; }

        /// <summary>
        /// When set, GetChildren queries child rows by this value instead of the current primary
        /// key.
        /// </summary>
        [Browsable(false)]
        [NotMapped]
        [JsonIgnore]
        public object OriginalId { get; set; }
        
        [Browsable(false)]
        [NotMapped]
        [JsonIgnore]
        public bool NoChildUpdate { get; set; }

        [Browsable(false)]
        [NotMapped]
        [JsonIgnore]
        public BusinessEntity __This => this;

        /// <summary>
        /// LoadExisting and IdentityCheck reset this to null.
        /// </summary>
        [Browsable(false)]
        [NotMapped]
        [JsonIgnore]
        public BusinessEntity Existing { get; set; }

        /// <summary>
        /// Holds the id returned by FindExistingId. Exists reports it, and Save refuses to write
        /// while it is non-null.
        /// </summary>
        [Browsable(false)]
        [NotMapped]
        [JsonIgnore]
        [Metadata.Modules("none")]
        public object ExistingId { get; set; }

        /// <summary>
        /// SaveState sets this to true when the single primary key is a boxed int 0. Save sets it
        /// to false on every entity it tracked, and Copy sets it to true.
        /// </summary>
        [Browsable(false)]
        [NotMapped]
        [JsonIgnore]
        public bool IsNew { get; set; }

        public object Eval(string formula)
        {
            // Formula evaluation is delegated to Context, with this entity as the evaluation
            // target.
            return Context.Evaluator(formula, this);
        }

        public static Expression Invoke(Expression expression, string member)
        {
            // Finds a static method, public or not, named by member (case-insensitive and
            // including inherited ones) on the expression's runtime type, and calls it with the
            // expression as its only argument. If no such method exists, GetMethod returns null
            // and the call throws NullReferenceException.
            return (Expression)expression.Type.GetMethod(member, BindingFlags.IgnoreCase | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy).Invoke(null, new object[] { expression });
        }

        /// <summary>
        /// Builds a content hash of the entity. The values are sorted by property name and
        /// serialized to JSON, then hashed with MD5, whose 16 bytes fill a Guid exactly. Entities
        /// with the same values therefore get the same Guid, whatever order reflection returns the
        /// properties in.
        /// </summary>
        public virtual Guid GetCheckSum()
        {
            var props = new SortedDictionary<string, object>();
            var values = GetType().GetProperties();
            // For types with a TableAttribute, only properties marked with ColumnAttribute are
            // part of the hash.
            if (GetType().GetCustomAttribute<TableAttribute>() != null) {
                values = values.Where(x => x.GetCustomAttr<ColumnAttribute>() != null).ToArray();
            }
            foreach (var p in values) {
                // Audit fields are left out, so saving with a new user or timestamp does not
                // change the checksum.
                if (p.Name.Equals("CreatedBy", StringComparison.OrdinalIgnoreCase) ||
                p.Name.Equals("UpdatedBy", StringComparison.OrdinalIgnoreCase) ||
                p.Name.Equals("UpdatedAt", StringComparison.OrdinalIgnoreCase) ||
                p.Name.Equals("CreatedAt", StringComparison.OrdinalIgnoreCase) ||
                p.Name.Equals("EditId", StringComparison.OrdinalIgnoreCase))
                    continue;
                var value = p.GetValue(this);
                // Null values are skipped entirely, so a null property and a missing property hash
                // the same.
                if (value != null) {
                    if (value is decimal) {
                        // This normalizes the decimal scale: 2.500m becomes "2.5" and then 2.5m,
                        // so the JSON matches the value 2.5m. Digits beyond 13 decimal places are
                        // rounded away.
                        value = decimal.Parse(((decimal)value).ToString("0.#############"));
                    }
                    props.Add(p.Name, value);
                }
            }

            var text = JsonConvert.SerializeObject(props);
            var hash = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(text));
            return new Guid(hash);
        }

        public bool HasTableName(string tableName = null)
        {
            // With no name given, this reports only whether the type has any TableAttribute. With
            // a name, the comparison is case-insensitive.
            if (string.IsNullOrWhiteSpace(tableName))
                return GetType().GetCustomAttr<TableAttribute>() != null;
            else
                return GetType().GetCustomAttr<TableAttribute>() != null && tableName.Equals(GetType().GetCustomAttr<TableAttribute>().Name, StringComparison.InvariantCultureIgnoreCase);
        }

        public virtual bool IsEmpty() { return false; }

        public virtual bool Refresh()
        {
            // Reloads the row with the same primary key through the thread's DbContext.
            // GetPrimaryKeyProperty throws for composite or missing keys.
            var pk = GetPrimaryKeyProperty();
            var found = DynamicDbContext.GetThreadContext().Find(GetType(), pk.GetValue(this));
            if (found != null) {
                // The old snapshot is dropped, the stored values are copied in, and a new snapshot
                // is taken. The entity ends up clean, with no changes. SaveState then derives
                // IsNew from the key again. If no row is found, nothing changes and the method
                // returns false.
                CancelState();
                IsNew = false;
                CopyFrom(found);
                SaveState();

                return true;
            }
            return false;
        }

        public void CopyFrom(BusinessEntity entity)
        {
            // Rules are turned off so the setters called below do not Notify. The snapshot, the
            // change set and the cached errors are cleared. The entity is left untracked with
            // rules off, and a caller that needs tracking must call SaveState.
            RulesEnabled = false;
            m_originalValues = null;
            m_changes = null;
            Error = null;
            m_Errors.Clear();

            // When neither type is assignable from the other, only properties declared directly on
            // this type are copied. They are matched by name through GetValue, which throws if the
            // source lacks the property. Null source values are skipped, so they do not overwrite
            // existing values.
            if (!entity.GetType().Accepts(GetType()) && !GetType().Accepts(entity.GetType()))
            {
                foreach (var p in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(x => x.DeclaringType == GetType()))
                {
                    var value = entity.GetValue<object>(p.Name);
                    if (value != null)
                    {
                        p.SetValue(this, value);
                    }
                }

                return;
            }
            // Only mapped, writable, non-inverse properties are copied. Reference properties come
            // first because of OrderByDescending on a bool, and scalar values, including foreign
            // key ids, are copied after them.
            var copiedProperties = GetType().GetProperties().Where(x => x.GetCustomAttr<InversePropertyAttribute>() == null && x.GetCustomAttr<NotMappedAttribute>() == null && x.CanWrite).OrderByDescending(x => typeof(BusinessEntity).Accepts(x.PropertyType));
            foreach (var p in copiedProperties)
            {
                if (typeof(BusinessEntity).Accepts(p.PropertyType))
                {
                    var refer = (BusinessEntity)p.GetValue(entity);
                    p.SetValue(this, refer);
                }
                else
                {
                    p.SetValue(this, p.GetValue(entity));
                }
            }
            // IsNew is taken from the source, because IsNew is NotMapped and so the loop above
            // skips it.
            IsNew = entity.IsNew;
        }

        public BusinessEntity Clone()
        {
            // The clone comes from Context.Create and has no snapshot, and CopyFrom leaves its
            // rules disabled.
            var clone = Context.Create(GetType());
            clone.CopyFrom(this);
            return clone;
        }

        public virtual BusinessEntity Copy()
        {
            var clone = Context.Create(GetType());
            clone.CopyFrom(this);
            // The snapshot is taken while the copy still has the source's key, so SaveState does
            // not treat it as new. The Id is then set to 0 and IsNew is forced to true so Save
            // inserts it. The copy needs an "Id" property, because SetValue throws otherwise.
            clone.SaveState();
            clone.SetValue("Id", 0);
            clone.IsNew = true;
            return clone;
        }

        public BusinessEntity()
        {
        }

        private void BusinessEntity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Forwards the change to Notify.
            Notify(e.PropertyName);
        }

        public virtual Type GetConstrainedType()
        {
            // Context resolves the type used for naming and for matching references, as in
            // GetEntityTypeName and TrySetReference.
            return Context.GetConstrainedType(GetType());
        }

        [Browsable(false)]
        [NotMapped]
        [JsonIgnore]
        public SaveActionType SaveAction { get; set; }

        [Browsable(false)]
        [NotMapped]
        [JsonIgnore]
        public virtual bool RulesEnabled { get; set; }

        [NotMapped, Browsable(false), JsonIgnore]
        public string Error { get; set; }

        /// <summary>
        /// Default validation checks only the new (unsaved) referenced entities, recursively. It
        /// returns the first non-blank message, and an empty string means the entity is valid.
        /// Subclasses can add their own checks.
        /// </summary>
        public virtual string ValidateRow()
        {
            foreach (var entity in GetForeignKeys().Select(x => (BusinessEntity)x.GetValue(this)).Where(x => x != null && x.IsNew))
            {
                string result = entity.ValidateRow();
                if (!string.IsNullOrWhiteSpace(result))
                    return result;
            }
            return string.Empty;
        }

        public void SetError(string name, string error)
        {
            // The name is resolved through GetProperty, so the entry is stored under the
            // property's real casing. Unknown names are ignored. The entry stays until Notify for
            // that property removes it.
            var p = GetProperty(name);
            if (p != null)
                m_Errors[p.Name] = error;
        }

        string IDataErrorInfo.Error
        {
            get
            {
                // The row error is computed only when Error is null, and Notify resets it to null.
                // Context.GetError is checked first, and ValidateRow runs only when that returns
                // nothing.
                if (Error == null)
                {
                    Error = Context.GetError(this) ?? string.Empty;
                    if (string.IsNullOrWhiteSpace(Error))
                    {
                        Error = ValidateRow() ?? string.Empty;
                    }
                }
                return Error;
            }
        }

        string IDataErrorInfo.this[string columnName]
        {
            get
            {
                // Column errors are cached on first request. Notify removes the entry when its
                // property changes, so the error is recomputed then.
                if (!m_Errors.ContainsKey(columnName))
                {
                    m_Errors[columnName] = Context.GetError(this, columnName) ?? string.Empty;
                }
                return m_Errors[columnName];
            }
        }

        public virtual string GetEntityTypeName()
        {
            return GetConstrainedType().Name;
        }

        public HashSet<T> GetAllChildren<T>()
        {
            var set = new HashSet<T>();
            // Selects every InverseProperty collection whose first generic argument is assignable
            // to T. Each collection is queried from the database through GetChildren, and the
            // results are merged, so duplicate entities appear once.
            var children = GetType().GetProperties().Where(x => x.GetCustomAttr<InversePropertyAttribute>() != null && typeof(T).Accepts(x.PropertyType.GetGenericArguments().First()));
            foreach (var child in children)
            {
                var entities = GetChildren<T>(child);
                if (entities != null)
                {
                    set.UnionWith(entities);
                }
            }
            return set;
        }

        public HashSet<BusinessEntity> GetReferences()
        {
            var set = new HashSet<BusinessEntity>();
            // For each foreign key id property, its paired reference object is added if it has
            // been loaded. References that are null are skipped.
            var fks = GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(x => x.IsForeignKey());
            foreach (var p in fks)
            {
                var o = p.GetReference().GetValue(this) as BusinessEntity;
                if (o != null)
                    set.Add(o);
            }
            return set;
        }

        public BusinessEntity EnsureReference(string fk)
        {
            // fk names the foreign key id property, and GetProperty throws if it is not found. A
            // missing reference object is created with Activator, snapshotted and assigned. The
            // foreign key id itself is not changed.
            var reference = GetProperty(fk, true).GetReference();
            var entity = (BusinessEntity)reference.GetValue(this);
            if (entity == null)
            {
                entity = (BusinessEntity)Activator.CreateInstance(reference.PropertyType);
                entity.SaveState();
                reference.SetValue(this, entity);
            }
            return entity;
        }

        public T GetEntityReference<T>() where T : BusinessEntity
        {
            var properties = GetType().GetProperties();
            // Single throws when no mapped property of a compatible type exists or when more than
            // one exists.
            var p = properties.Single(x => typeof(T).Accepts(x.PropertyType) && x.GetCustomAttr<NotMappedAttribute>() == null);
            if (p == null)
                throw new ArgumentException("Business Entity Reference property not found: '" + typeof(T).Name + "'");

            return (T)p.GetValue(this);
        }

        public BusinessEntity GetEntityReference(string propertyName)
        {
            // Accepts either a reference property name or its foreign key id name, and maps the id
            // to its reference property. It throws if the name resolves to something other than a
            // BusinessEntity property.
            var p = GetType().GetCachedProperty(propertyName, true);
            if (p.IsForeignKey()) {
                p = p.GetReference();
            }
            if (p == null)
                throw new ArgumentException("Business Entity Reference property not found: '" + propertyName + "'", "propertyName");
            if (!typeof(BusinessEntity).Accepts(p.PropertyType))
                throw new ArgumentException("Property '" + p.Name + "' does not point to a Business Entity Reference", "propertyName");

            return (BusinessEntity)p.GetValue(this);
        }

        /// <summary>
        /// Hook called by the setters before Notify, with the changed property's name.
        /// </summary>
        public virtual void Normalize([CallerMemberName] string property = null) { }

        public virtual void Notify([CallerMemberName] string property = null)
        {
            // With rules off, loading and copying values triggers no side effects.
            if (!RulesEnabled)
                return;
            // Any change invalidates the cached row error and that property's column error.
            Error = null;
            m_Errors.Remove(property);
            // Re-entrant calls for a property that is already being notified return immediately.
            // The finally block below removes the guard.
            if (m_referers.Contains(property))
            {
                return;
            }
            m_referers.Add(property);
            try
            {
                // Foreign key syncing and change tracking apply only to plain property names.
                // Dotted paths go straight to event routing.
                if (property.IndexOf('.') < 0)
                {
                    var prop = GetProperty(property);
                    if (prop.IsForeignKey())
                    {
                        var referenceProperty = prop.GetReference();
                        // Only int keys are read here; a key of any other type is seen as null,
                        // and then a loaded reference is cleared. Key 0 means "new related row": a
                        // fresh unsaved instance is created and, if a reference was already
                        // loaded, that reference's values are imported into it. A non-zero key
                        // that differs from the loaded reference's key causes a reload.
                        var keyValue = prop.GetValue(this) as int?;
                        var reference = (BusinessEntity)referenceProperty.GetValue(this);
                        bool referenceOK = false;
                        if (keyValue != null)
                        {
                            if (keyValue == 0)
                            {
                                var s = DynamicDbContext.GetThreadContext().Create(referenceProperty.PropertyType, false);
                                if (reference != null)
                                {
                                    s.CancelState();
                                    Context.Import(s, reference, null, false, false);

                                    s.SaveState();
                                    // For a copy made from a reference whose Favourite flag is
                                    // set, Name is blanked.
                                    if (s.GetProperty("Favourite") != null && s.GetValue<bool>("Favourite"))
                                        s.SetValue("Name", "");
                                }
                                referenceProperty.SetValue(this, s);
                            }
                            else if (reference != null && (int)reference.GetPrimaryKey() != (int)keyValue)
                            {
                                // The new key is looked up by table name. If no row exists, the
                                // foreign key id is cleared to null.
                                reference = DynamicDbContext.GetThreadContext().Find(referenceProperty.PropertyType.GetTableName(), keyValue.Value);
                                if (reference == null)
                                    prop.SetValue(this, null);
                                referenceProperty.SetValue(this, reference);
                                referenceOK = true;
                            }
                            else
                                referenceOK = true;
                        }
                        else if (reference != null)
                        {
                            referenceProperty.SetValue(this, null);
                            referenceOK = true;
                        }
                        if (referenceOK)
                        {
                            // After a reference change, each property whose PathAttribute starts
                            // with "ReferenceName." is re-notified, so values derived through that
                            // reference refresh. For example, Customer changing re-notifies a
                            // property with Path "Customer.Name".
                            foreach (var p in GetType().GetProperties().Select(x => new { Property = x, Path = x.GetCustomAttr<PathAttribute>() }).Where(x => x.Path != null && x.Path.Path.StartsWith(referenceProperty.Name + ".")))
                            {
                                Notify(p.Property.Name);
                            }
                        }
                    }
                    // Change tracking needs a snapshot. Strings are compared after trimming, so
                    // "abc " against "abc" is not a change, and setting a value back to its
                    // original removes the property from m_changes.
                    if (m_changes != null && m_originalValues != null && m_originalValues.ContainsKey(property))
                    {
                        var value = GetValue<object>(property);
                        var oldValue = m_originalValues[property];
                        var sameText = false;
                        if (value is string s1 && oldValue is string s2)
                            sameText = s1.Trim().Equals(s2.Trim());
                        if (sameText || Equals(value, oldValue))
                        {
                            m_changes.Remove(property);
                        }
                        else
                        {
                            m_changes.Add(property);
                        }
                    }
                }

                var entity = this;
                // Walks to the entity that owns the last segment, so "Customer.Name" is raised on
                // Customer. If any step along the path is null, the method returns without raising
                // the event or calling Pulse.
                var path = property.Split('.');
                var beforeLast = path.Take(path.Length - 1);
                foreach (string p in beforeLast)
                {
                    entity = entity.GetEntityReference(p);
                    if (entity == null)
                        return;
                }

                if (!eventsDisabled)
                {
                    var entityHandlers = entity.handlers;
                    if (entityHandlers != null)
                    {
                        var p = GetProperty(property);
                        if (p != null)
                            entityHandlers(entity, new PropertyChangedEventArgs(p.Name));
                    }
                }
                // Pulse runs even while events are disabled.
                Context.Pulse(entity, property);
            }
            catch (Exception)
            {
                // Exceptions thrown during notification are swallowed.
                return;
            }
            finally
            {
                m_referers.Remove(property);
            }
        }

        protected void NotifyPropertyChanged(string info)
        {
            // Raises PropertyChanged directly, with no rules, change tracking or Pulse.
            handlers?.Invoke(this, new PropertyChangedEventArgs(info));
        }

        event PropertyChangedEventHandler INotifyPropertyChanged.PropertyChanged
        {
            add { handlers += value; }
            remove { handlers -= value; }
        }

        public virtual bool Exists(bool discardChanges = false)
        {
            // discardChanges is passed as acceptExistingId. When it is true and a duplicate
            // exists, this entity is overwritten with the stored row and takes its id.
            IdentityCheck(discardChanges);
            return ExistingId != null;
        }

        public virtual IDictionary<string, object> ToDictionary()
        {
            var result = new Dictionary<string, object>();
            // Includes properties not marked Browsable(false), plus any property whose name ends
            // in _Code or _Label even when it is hidden. Properties whose getter throws are left
            // out.
            foreach (var p in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase).Where(x => !BrowsableAttribute.No.Match(x.GetCustomAttr<BrowsableAttribute>()) ||
            x.Name.EndsWith("_Code") || x.Name.EndsWith("_Label")))
            {
                try
                {
                    var value = p.GetValue(this, null);
                    result.Add(p.Name, value);
                }
                catch (Exception) { }
            }
            return result;
        }

        public static string GetEntityKey(Type type, params object[] values)
        {
            // The key is the table name followed by the JSON array of key values. For example, a
            // table named Orders with key 5 gives "Orders[5]".
            return type.GetTableName() + JsonConvert.SerializeObject(values);
        }

        public string GetEntityKey()
        {
            // Key values are taken in reflection order of the properties that have the primary key
            // mark.
            return GetEntityKey(GetType(), GetType().GetProperties().Where(x => x.IsPrimaryKey()).Select(x => x.GetValue(this)).ToArray());
        }

        public PropertyInfo GetPrimaryKeyProperty()
        {
            // Single throws when the type has a composite key or no key.
            return GetType().GetProperties().Single(x => x.IsPrimaryKey());
        }

        public object GetPrimaryKey()
        {
            return GetPrimaryKeyProperty().GetValue(this);
        }

        public object[] GetPrimaryKeys()
        {
            return GetType().GetProperties().Where(x => x.IsPrimaryKey()).Select(x => x.GetValue(this)).ToArray();
        }

        protected void LoadExisting(bool acceptExistingId)
        {
            // Both fields are reset, so a stale duplicate never lingers when FindExistingId
            // returns null this time.
            Existing = null;
            ExistingId = null;

            var existingId = FindExistingId();
            if (existingId != null)
            {
                // When accepting, the entity takes the existing id and reloads that row with rules
                // off.
                if (acceptExistingId)
                {
                    var rulesEnabled = RulesEnabled;
                    RulesEnabled = false;

                    GetPrimaryKeyProperty().SetValue(this, existingId);

                    IDictionary<string, object> values = null;
                    // For imports, the pending changed values are captured before Refresh discards
                    // them. They are re-applied afterwards with the caller's rules setting
                    // restored, so they are recorded as changes against the freshly loaded
                    // snapshot.
                    if (_FromImport && m_changes != null)
                    {
                        values = m_changes.ToDictionary(x => x, x => GetValue<object>(x));
                    }

                    Refresh();

                    if (values != null)
                    {
                        RulesEnabled = rulesEnabled;
                        foreach (var v in values)
                        {
                            SetValue(v.Key, v.Value);
                        }
                    }
                }
                // ExistingId is set whether or not the id was accepted. Save treats any non-null
                // value as a duplicate.
                ExistingId = existingId;
            }
        }

        protected virtual object FindExistingId()
        {
            // Subclasses return the id of a stored row that duplicates this one. The default of
            // null disables duplicate detection.
            return null;
        }

        protected void IdentityCheck(bool discardChanges = false)
        {
            Existing = null;
            // New referenced entities are resolved first, and always accept an existing match so
            // they become the stored row. UpdateForeignKeys then copies their keys into this
            // entity's foreign key ids before this entity's own FindExistingId runs.
            var children = GetForeignKeys().Select(x => (BusinessEntity)x.GetValue(this)).Where(x => x != null && x.IsNew);
            foreach (var child in children)
            {
                child._FromImport = this._FromImport;
                child.LoadExisting(true);
            }

            UpdateForeignKeys();
            LoadExisting(discardChanges);
        }
        
        public void SetReference(BusinessEntity other)
        {
            if (!TrySetReference(other))
            {
                // Throws when TrySetReference finds no matching reference property.
                throw new InvalidOperationException("Reference property not found");
            }
        }

        public void TrySetEditFields()
        {
            // Audit fields are found by conventional names, and any that are absent are skipped.
            // EditId is cleared only when it is an int?. The Created fields are set only for new
            // entities, and the Updated fields always, using local DateTime.Now and
            // ConfigManager.UserName.
            var editId = GetProperty("EditId");
            if (editId != null && editId.PropertyType == typeof(int?))
            {
                editId.SetValue(this, null);
            }

            if (IsNew)
            {
                var CreatedAt = GetProperty("CreatedAt");
                if (CreatedAt != null)
                    CreatedAt.SetValue(this, DateTime.Now);
                
                var CreatedBy = GetProperty("CreatedBy");
                if (CreatedBy != null)
                    CreatedBy.SetValue(this, ConfigManager.UserName);

            }
            var UpdatedAt = GetProperty("UpdatedAt");
            if (UpdatedAt != null)
                UpdatedAt.SetValue(this, DateTime.Now);

            var UpdatedBy = GetProperty("UpdatedBy");
            if (UpdatedBy != null)
                UpdatedBy.SetValue(this, ConfigManager.UserName);
        }

        public bool TrySetReference(BusinessEntity other)
        {
            var refType = other.GetConstrainedType();
            var entityType = GetConstrainedType();
            // SingleOrDefault throws when more than one mapped property accepts the other entity's
            // type. The foreign key id property whose ForeignKeyAttribute names it must exist
            // exactly once, or Single throws.
            PropertyInfo prop = entityType.GetProperties().SingleOrDefault(x => x.GetCustomAttr<NotMappedAttribute>() == null && x.PropertyType.Accepts(refType));
            if (prop != null)
            {
                var key = entityType.GetProperties().Single(x => x.GetCustomAttr<ForeignKeyAttribute>() != null && x.GetCustomAttr<ForeignKeyAttribute>().Name == prop.Name);
                var rulesEnabled = RulesEnabled;
                try
                {
                    // The id is written before the reference object.
                    key.Set(this, other.GetPrimaryKey());
                    prop.SetValue(this, other);
                }
                finally
                {
                    RulesEnabled = rulesEnabled;
                }
                return true;
            }
            return false;
        }

        public object GetChanges()
        {
            // For an existing entity, each changed property maps to an object holding Before (from
            // the snapshot) and After. For a new entity, each changed property maps to its current
            // value. The result is null when there is no change set or it is empty.
            if (!IsNew)
            {
                if (m_changes != null && m_changes.Any())
                {
                    var diff = new Dictionary<string, object>();
                    foreach (string change in m_changes)
                    {
                        diff.Add(change, new { Before = m_originalValues[change], After = this.GetValue<object>(change) });
                    }
                    return diff;
                }
            }
            else
            {
                if (m_changes != null && m_changes.Any())
                {
                    var diff = new Dictionary<string, object>();
                    foreach (var change in m_changes)
                    {
                        diff.Add(change, this.GetValue<object>(change));
                    }
                    return diff;
                }
            }
            return null;
        }

        public void UpdateForeignKeys()
        {
            // Iterates the reference properties. Each loaded reference's primary key is copied
            // into the paired id when they differ, so keys assigned to related rows after
            // resolving or saving reach this entity. A null reference leaves its id untouched.
            foreach (var child in GetForeignKeys())
            {
                var parent = (BusinessEntity)child.GetValue(this);
                if (parent != null)
                {
                    var parentKey = parent.GetPrimaryKey();
                    var childKey = child.GetForeignKey();
                    if (!Equals(parentKey, childKey.GetValue(this))) {
                        childKey.SetValue(this, parentKey);
                    }
                }
            }
        }

        public IEnumerable<T> GetChildren<T>(PropertyInfo childrenProperty)
        {
            // The child type is the collection's only generic argument. Its foreign key back to
            // this entity is found through the InverseProperty name. The rows are queried
            // untracked with a dynamic filter such as "OrderId=5", and a new list is returned on
            // each call.
            var enumerableType = childrenProperty.PropertyType.GetGenericArguments().Single();
            var key = enumerableType.GetProperty(childrenProperty.GetCustomAttr<InversePropertyAttribute>().Property).GetForeignKey();
            return (IEnumerable<T>)(object)DynamicDbContext.GetThreadContext().Set(enumerableType).AsNoTracking().Where(key.Name + "=" + (OriginalId ?? GetPrimaryKey())?.ToString()).ToLocalList();
        }

        public IEnumerable<T> GetReferences<T>(string fk = null)
        {
            // T must have a TableAttribute, whose name is mapped to a persistent type. The
            // collection property is either the inverse of the named foreign key on that type, or
            // the single ICollection of that type on this entity.
            var collectionType = Context.GetPersistentType(typeof(T).GetCustomAttr<TableAttribute>().Name);
            var enumerableType = typeof(ICollection<>).MakeGenericType(collectionType);
            var entityType = GetType();
            PropertyInfo prop;
            if (!string.IsNullOrWhiteSpace(fk))
            {
                prop = entityType.GetInverseProperty(collectionType.GetForeignKey(fk).GetReference().Name);
            }
            else
            {
                prop = entityType.GetProperties().SingleOrDefault(x => enumerableType.Accepts(x.PropertyType));
            }
            object collection = prop.GetValue(this);
            // A collection that has not been loaded is queried once from the database and stored
            // in the property, so later calls reuse it.
            if (collection == null)
            {
                var invForeignKey = collectionType.GetProperty(prop.GetCustomAttr<InversePropertyAttribute>().Property).GetForeignKey();
                collection = DynamicDbContext.GetThreadContext().Set(collectionType).AsNoTracking().Where(invForeignKey.Name + "=" + GetPrimaryKey()?.ToString()).ToLocalList();
                prop.SetValue(this, collection);
            }
            return (IEnumerable<T>)collection;
        }

        protected void RemoveNonNewReferences()
        {
            // Rules stay off afterwards. For each stored (not new) reference, the object is
            // dropped and only its key is kept in the foreign key id, so Save attaches only new
            // references. New references are processed recursively.
            RulesEnabled = false;
            foreach (var fkId in GetForeignKeys())
            {
                var reference = (BusinessEntity)fkId.GetValue(this);
                if (reference != null)
                {
                    if (reference.IsNew)
                    {
                        reference.RemoveNonNewReferences();
                        continue;
                    }
                    else
                    {
                        var fkObject = fkId.GetForeignKey();
                        fkId.SetValue(this, null);
                        // The key is read from the reference captured before it was cleared, so
                        // the id still receives it.
                        var key = reference.GetPrimaryKey();
                        fkObject.SetValue(this, key);
                    }
                }
            }
        }

        public virtual int Save()
        {
            if (!IsNew && DeleteOnSave)
            {
                return Delete();
            }

            // Entities of a type named with the DynamicType_ prefix are saved through a clone made
            // by Context.Create. The clone's saved state is then copied back.
            if (GetType().Name.StartsWith("DynamicType_"))
            {
                var row = Clone();
                var result = row.Save();
                CopyFrom(row);
                return result;
            }
            // IdentityCheck runs without accepting, so a match only sets ExistingId, which is
            // reported below as a duplicate.
            Context.Validate(this);
            IdentityCheck();

            if (ExistingId != null)
            {
                // Rules are turned back on before throwing, because RemoveNonNewReferences has not
                // yet disabled them.
                RulesEnabled = true;
                var msg = "This row (" + GetEntityTypeName() + ", Id: " + GetPrimaryKey() + ") has a duplicate with Id=" + ExistingId;
                throw new Exception(msg);
            }

            RemoveNonNewReferences();
            var set = new HashSet<string>();
            // Each save uses its own context and transaction.
            using (var con = DynamicDbContext.CurrentSchema.CreateContext(false))
            {
                using (var tran = con.Database.BeginTransaction())
                {
                    // Parents marked with IncludeParent are saved through their own Save calls
                    // first, and their keys are written into this entity's foreign key ids.
                    SaveParents();

                    try
                    {
                        var fks = GetForeignKeys().Select(x => (BusinessEntity)x.GetValue(this)).Where(x => x != null && x.IsNew);

                        foreach (var fk in fks)
                        {
                            // New references are added, so they are inserted in the same
                            // SaveChanges.
                            con.Entry(fk).State = EntityState.Added;
                        }

                        // The entity is attached as Unchanged, then set to Added or Modified
                        // according to IsNew.
                        con.Entry(this).State = EntityState.Unchanged;

                        con.Entry(this).State = IsNew ? EntityState.Added : EntityState.Modified;
                        var result = con.SaveChanges();

                        tran.Commit();

                        // Every entity the context tracked is marked as not new and has its cache
                        // entry invalidated.
                        foreach (var x in con.ChangeTracker.Entries().Select(x => (BusinessEntity)x.Entity))
                        {
                            set.Add(x.GetEntityKey());
                            x.IsNew = false;
                            CacheFactory.Invalidate(x);
                        }

                        // The snapshot is retaken from the saved values, so the entity is clean
                        // afterwards. RestoreState then clears all reference objects and reapplies
                        // those values, leaving only the ids.
                        CancelState();
                        RulesEnabled = false;
                        SaveState();

                        foreach (var x in con.ChangeTracker.Entries())
                        {
                            x.State = EntityState.Detached;
                        }

                        RestoreState();


                        return result;
                    }
                    catch (Exception e)
                    {
                        throw e;
                    }
                    finally
                    {
                        // Entries are detached even on failure, so the short-lived context holds
                        // no references to the entities.
                        foreach (var x in con.ChangeTracker.Entries())
                        {
                            x.State = EntityState.Detached;
                        }
                    }
                }
            }
        }
        private void SaveParents()
        {
            // The attribute's Path names the foreign key id property to fill. Its reference object
            // is cleared so only the parent's key remains.
            foreach (var p in GetType().GetProperties().Where(x => x.GetCustomAttr<IncludeParentAttribute>() != null))
            {
                var parent = (BusinessEntity)p.GetValue(this);
                if (parent != null)
                {
                    parent.SaveAction = (SaveActionType.Update);
                    parent.Save();
                    var prop = GetProperty(p.GetCustomAttr<IncludeParentAttribute>().Path, true);
                    prop.GetReference().Set(this, null);
                    prop.SetValue(this, parent.GetPrimaryKey());
                }
            }
        }

        public bool TrySetValue(string name, object value)
        {
            // Returns false for unknown names. A setter failure is rethrown with the property
            // name, its type and the value in the message.
            var p = GetProperty(name);
            if (p != null)
            {
                try
                {
                    p.Set(this, value);
                }
                catch (Exception e) { throw new Exception($"Could not set {name} of type {p.PropertyType.GetFullName()} to {value}\r\n" + e.Message); }
                return true;
            }
            return false;
        }

        public void SetValue(string name, object value)
        {
            // Throws ArgumentException for an unknown property name.
            GetProperty(name, true).Set(this, value);
        }

        public void SetValueSilent(string name, object value)
        {
            // A snapshot is taken first if none exists, then PropertyChanged is suppressed during
            // the set. Notify still updates change tracking and calls Pulse.
            SaveState();
            eventsDisabled = true;
            try
            {
                GetProperty(name, true).Set(this, value);
            }
            finally
            {
                eventsDisabled = false;
            }
        }

        public PropertyInfo GetProperty(string name, bool orThrow = false)
        {
            // With orThrow set, a missing property raises ArgumentException naming the constrained
            // type. Otherwise the method returns null.
            PropertyInfo prop = GetType().GetCachedProperty(name, orThrow);
            if (orThrow && prop == null)
                throw new ArgumentException("Property '" + name + "' not found on type '" + GetConstrainedType().Name + "'");
            return prop;
        }

        public T GetValue<T>(string name) { return GetValue<T>(name, true); }

        public T GetValue<T>(string name, bool orThrow = true, T defaultValue = default)
        {
            // Resolves a dotted path. At each intermediate segment, a foreign key id name is
            // mapped to its reference. A reference that has not been loaded is fetched from
            // CacheFactory by table name and an int key, and a null key returns defaultValue. For
            // example, "Customer.Name" with Customer null and CustomerId 7 reads Name from cached
            // row 7.
            var path = name.Split('.');
            var entity = this;
            for (int i = 0; i < path.Length - 1; i++)
            {
                var pp = entity.GetProperty(path[i], orThrow);
                if (pp == null)
                {
                    entity = null;
                    break;
                }

                if (!typeof(BusinessEntity).Accepts(pp.PropertyType))
                {
                    pp = pp.GetReference();
                    if (orThrow && pp == null)
                        throw new InvalidOperationException("Reference property not found for: " + path[i]);
                }
                if (pp == null)
                    return defaultValue;

                var linked = (BusinessEntity)pp.GetValue(entity);
                if (linked == null)
                {
                    var key = pp.GetForeignKey().GetValue(entity, null);
                    if (key != null)
                        linked = CacheFactory.Get<BusinessEntity>(pp.PropertyType.GetTableName(), (int)key, false);
                    else
                        return defaultValue;
                }
                entity = linked;
            }
            if (entity == null)
                return defaultValue;

            var prop = entity.GetProperty(path.Last(), orThrow);
            if (prop == null)
                return defaultValue;

            var value = prop.GetValue(entity);
            // An unloaded reference at the last segment also falls back to the cache when its
            // foreign key holds an int.
            if (value == null && typeof(BusinessEntity).Accepts(prop.PropertyType))
            {
                var keyObj = prop.GetForeignKey().GetValue(entity) as int?;
                if (keyObj.HasValue)
                    return (T)(object)CacheFactory.Get<BusinessEntity>(prop.PropertyType.GetTableName(), keyObj.Value, false);
            }
            // The raw value is converted to T by DataTypes.Parse.
            return (T)DataTypes.Parse(typeof(T), value);
        }

        public TResult GetValue<TEntity, TResult>(Expression<Func<TEntity, TResult>> member) where TEntity : BusinessEntity
        {
            // The lambda is turned into a dotted name, so x => x.Customer.Name reads
            // "Customer.Name".
            Stack<PropertyInfo> path = TypeExtensions.GetPath<TEntity, TResult>(member);
            return GetValue<TResult>(string.Join(".", path.Select(x => x.Name)));
        }

        public T GetFieldValue<T>(ref T field, string path)
        {
            // With tracking on, a dotted path reads through the related entity instead of the
            // backing field.
            if (m_originalValues != null && path.IndexOf('.') >= 0)
            {
                return GetValue<T>(path);
            }
            return field;
        }

        public void SetFieldValue<T>(ref T field, T value, string name, string path)
        {
            // A plain name, or an entity without a snapshot, writes the backing field. Normalize
            // and Notify run only when the value changed, rules are on and a name is given. A
            // dotted path with a snapshot is delegated to SetPathValue.
            if (m_originalValues == null || path.IndexOf('.') < 0)
            {
                if (!Equals(field, value))
                {
                    field = value;
                    if (RulesEnabled && !string.IsNullOrWhiteSpace(name))
                    {
                        Normalize(name);
                        Notify(name);
                    }
                }
            }
            else
            {
                SetPathValue(path, value, name);
            }
        }

        public void SetPathValue<T>(string member, T value, string caller)
        {
            // Requires a snapshot, which SaveState creates.
            if (m_originalValues == null)
            {
                throw new InvalidOperationException();
            }
            // Nothing is written when the path already holds the value.
            if (!Equals(GetValue<T>(member), value))
            {
                BusinessEntity entity = this;
                var path = member.Split('.');
                for (int i = 0; entity != null && i + 1 < path.Length; i++)
                {
                    var pp = entity.GetProperty(path[i]);

                    var owner = entity;
                    entity = (BusinessEntity)pp.GetValue(owner);
                    // An intermediate reference that is null or already stored gets its foreign
                    // key set to 0. This relies on that setter reacting to 0, as Notify does when
                    // rules are on, by putting a new unsaved copy in place, so the edit does not
                    // change the stored row.
                    if (entity == null || !entity.IsNew)
                    {
                        pp.GetForeignKey().SetValue(owner, 0);
                        entity = (BusinessEntity)pp.GetValue(owner);
                    }
                }
                if (entity != null)
                {
                    entity.SetValue(path.Last(), value);
                    if (RulesEnabled && !string.IsNullOrWhiteSpace(caller))
                    {
                        Normalize(caller);
                        Notify(caller);
                    }
                }
            }
        }

        /// <summary>
        /// Walks the path in the same way as SetPathValue, but sets the final property by
        /// reflection with no Normalize or Notify here. Returns true whenever the value differed,
        /// including when a step along the path ended in null.
        /// </summary>
        public bool SetValue<TEntity, TResult>(Expression<Func<TEntity, TResult>> member, TResult value)
            where TEntity : BusinessEntity
        {
            if (!Equals(GetValue<TEntity, TResult>(member), value))
            {
                BusinessEntity entity = this;
                Stack<PropertyInfo> path = TypeExtensions.GetPath<TEntity, TResult>(member);

                while (path.Count > 1 && entity != null)
                {
                    var pp = path.Pop();

                    var owner = entity;
                    entity = (BusinessEntity)pp.GetValue(owner);
                    if (entity == null || !entity.IsNew)
                    {
                        pp.GetForeignKey().SetValue(owner, 0);
                        entity = (BusinessEntity)pp.GetValue(owner);
                    }
                }

                if (entity != null)
                {
                    var lastProp = path.Pop();
                    lastProp.SetValue(entity, value);
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        #region Iteration

        /// <summary>
        /// Yields the reference property paired with each foreign key id property, rather than the
        /// id properties themselves.
        /// </summary>
        public IEnumerable<PropertyInfo> GetForeignKeys()
        {
            return GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(x => x.IsForeignKey()).Select(x => x.GetReference());
        }

        public IEnumerable<PropertyInfo> GetInverseProperties()
        {
            return GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(x => x.GetCustomAttr<InversePropertyAttribute>() != null);
        }

        #endregion

        #region ViewRules
        /// <summary>
        /// Default view rules show everything and allow editing, and report no field errors;
        /// subclasses override them.
        /// </summary>
        public virtual bool IsVisible(string name)
        {
            return true;
        }
        public virtual bool IsReadOnly(string name)
        {
            return false;
        }
        public virtual string GetError(string name)
        {
            return null;
        }
        #endregion

        #region State Management

        public virtual void SaveState()
        {
            // Does nothing if a snapshot already exists. A single primary key equal to a boxed int
            // 0 marks the entity as new. Composite keys, or failures while reading keys, leave
            // IsNew unchanged.
            if (m_originalValues == null)
            {
                try
                {
                    var key = GetPrimaryKeys();
                    if (key.Length == 1)
                    {
                        IsNew = 0.Equals(key.First());
                    }
                }
                catch { }
                m_changes = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
                // Rules are turned on before the snapshot, and defaults are applied after it.
                // Default values set through notifying setters are therefore recorded as changes.
                RulesEnabled = true;
                m_originalValues = GetState();
                if (IsNew)
                {
                    SetDefaultValues();
                }
            }
        }

        protected virtual void SetDefaultValues() { }

        protected IDictionary<string, object> GetState()
        {
            // Covers the mapped, writable, non-inverse, non-reference properties; RestoreState
            // uses the same filter.
            var state = new Dictionary<string, object>(StringComparer.InvariantCultureIgnoreCase);
            foreach (var p in GetType().
                GetProperties().
                Where(x => x.GetCustomAttr<InversePropertyAttribute>() == null &&
                x.GetCustomAttr<NotMappedAttribute>() == null &&
                !typeof(BusinessEntity).Accepts(x.PropertyType) && x.CanWrite))
            {
                state.Add(p.Name, p.GetValue(this));
            }
            return state;
        }

        public void CancelState()
        {
            // Drops tracking without reverting any values. RulesEnabled ends up true whatever it
            // was before.
            if (m_originalValues != null)
            {
                RulesEnabled = false;
                eventsDisabled = true;

                m_originalValues = null;
                m_changes.Clear();

                RulesEnabled = true;
                eventsDisabled = false;
            }
        }

        public virtual string GetConfirmationMessage() { return null; }

        public virtual string GetWarningMessage() { return null; }

        public void RestoreState()
        {
            // Reverts scalar properties to the snapshot with rules and events off. All reference
            // objects are cleared first, so only the restored ids remain. The snapshot is kept, so
            // the entity can be restored again, and m_changes is emptied.
            if (m_originalValues != null)
            {
                Error = null;
                RulesEnabled = false;
                eventsDisabled = true;

                foreach (var p in GetForeignKeys())
                {
                    p.SetValue(this, null);
                }

                foreach (var p in GetType().
                    GetProperties().
                    Where(x => x.GetCustomAttr<InversePropertyAttribute>() == null &&
                    !typeof(BusinessEntity).Accepts(x.PropertyType) &&
                    x.GetCustomAttr<NotMappedAttribute>() == null && x.CanWrite))
                {
                    p.SetValue(this, m_originalValues[p.Name]);
                }
                m_changes.Clear();

                RulesEnabled = true;
                eventsDisabled = false;
            }
        }
        #endregion

        [Browsable(false)]
        [NotMapped]
        [JsonIgnore]
        public bool HasChanges
        {
            get
            {
                // Types marked with ViewAttribute always report changes. Other types need rules
                // on, a change set, and at least one change.
                if (GetType().GetCustomAttr<Metadata.ViewAttribute>() != null)
                {
                    return true;
                }
                return RulesEnabled && m_changes != null && m_changes.Count > 0;
            }
        }

    }
}
