/*
 * Holds per-type rules for business entities: which properties are hidden or read-only,
 * per-property editor metadata, and delegate rules for visibility, read-only state, validation and
 * change triggers. The constructor seeds the hidden and read-only sets and the metadata from
 * attributes, and links foreign keys with their reference properties. The Add methods then
 * register delegates. Queries combine the static sets, the delegates in registration order and the
 * target entity's own answers. Pulse uses the dependency maps built by AddReferees to re-notify
 * dependent properties after a change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Reflection.Emit;
using System.Collections;
using System.Data;
using System.ComponentModel.DataAnnotations;
using Sydevan.Data.Dynamic;
using System.Collections.Concurrent;
using Sydevan.Data.Metadata;
using System.Data.Entity;
using IsolationLevel = System.Data.IsolationLevel;
using System.ComponentModel;
using Newtonsoft.Json;

namespace Sydevan.Data.Business
{
  public class BusinessEntityRules
  {
    /// <summary>
    /// Reverse dependency index: the key is a property that changes, the value is the properties to
    /// re-notify when it does; Pulse reads it.
    /// </summary>
    private readonly Dictionary<string, HashSet<string>> referers;
    /// <summary>
    /// Forward index: the key is a dependent property, the value is the properties it depends on;
    /// AddReferees writes it together with referers.
    /// </summary>
    private readonly Dictionary<string, HashSet<string>> referees;

    /// <summary>
    /// Statically hidden names, taken from [Browsable(false)] in the constructor and extended by
    /// Hide.
    /// </summary>
    private readonly HashSet<string> hidden;
    private readonly HashSet<string> readOnly;

    /// <summary>
    /// For visibility and read-only rules a null result means no opinion, and the next rule in the
    /// list is asked.
    /// </summary>
    private readonly Dictionary<string, List<Func<object, bool?>>> visibleRules;
    private readonly Dictionary<string, List<Func<object, bool?>>> readOnlyRules;
    private readonly Dictionary<string, List<Func<object, bool>>> triggers;
    private readonly Dictionary<string, List<Func<object, string>>> validationRules;
    private readonly Dictionary<string, Sydevan.Data.Metadata.PropertyMetadataAttribute> propertyMetadata;

    private Type m_ProxyType;

    public Type EntityType { get; private set; }

    /// <summary>
    /// Types that carry a table name are used directly; otherwise a proxy type is built on first
    /// access and cached in m_ProxyType until Reset clears it.
    /// </summary>
    public Type ProxyType
    {
      get
      {
        if(EntityType.HasTableName())
          return EntityType;

        if(m_ProxyType == null)
          m_ProxyType = EntityType.GetBusinessEntityProxyType();

        return m_ProxyType;
      }
    }

    public IEnumerable<PropertyInfo> GetDefinedProperties()
    {
      return EntityType.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(x => !x.GetIndexParameters().Any() && IsDefined(x.Name));
    }

    public PropertyInfo GetProperty(string name)
    {
      return EntityType.GetCachedProperty(name, true);
    }

    private bool IsDefined(string name)
    {
      return true;
    }

    public void SetPropertyMetadata(string name, PropertyMetadataAttribute metadata)
    {
      propertyMetadata[name] = metadata;
    }

    public PropertyEditor GetEditor(string name)
    {
      if(propertyMetadata.TryGetValue(name, out PropertyMetadataAttribute att))
        return att.Editor;

      return PropertyEditor.Default;
    }

    public void Hide(string name)
    {
      hidden.Add(name);
    }

    /// <summary>
    /// Unlike GetEditor, this stores a new default entry when none exists, so changes made to the
    /// returned instance persist for later calls.
    /// </summary>
    public PropertyMetadataAttribute GetMetadata(string name)
    {
      if(!propertyMetadata.TryGetValue(name, out PropertyMetadataAttribute em))
        propertyMetadata[name] = em = new PropertyMetadataAttribute { Editor = PropertyEditor.Default };

      return em;
    }

    public IEnumerable<PropertyInfo> GetVisibleProperties()
    {
      return GetDefinedProperties().Where(x => IsVisible(x.Name));
    }

    /// <summary>
    /// Uses only the static read-only set, not the per-instance rules of IsReadOnly(object,
    /// string).
    /// </summary>
    public IEnumerable<PropertyInfo> GetWriteableProperties()
    {
      return GetVisibleProperties().Where(x => !IsReadOnly(x.Name));
    }

    public IEnumerable<PropertyInfo> GetMappedProperties()
    {
      return GetVisibleProperties();
    }

    public BusinessEntityRules(Type type)
    {
      // EntityType must be set first because GetDefinedProperties reflects over it, and every
      // dictionary must exist before the loop below, which writes to them.
      EntityType = type;

      propertyMetadata = new Dictionary<string, PropertyMetadataAttribute>(StringComparer.InvariantCultureIgnoreCase);
      validationRules = new Dictionary<string, List<Func<object, string>>>(StringComparer.InvariantCultureIgnoreCase);
      triggers = new Dictionary<string, List<Func<object, bool>>>(StringComparer.InvariantCultureIgnoreCase);
      visibleRules = new Dictionary<string, List<Func<object, bool?>>>(StringComparer.InvariantCultureIgnoreCase);
      readOnlyRules = new Dictionary<string, List<Func<object, bool?>>>(StringComparer.InvariantCultureIgnoreCase);
      referees = new Dictionary<string, HashSet<string>>(StringComparer.InvariantCultureIgnoreCase);
      referers = new Dictionary<string, HashSet<string>>(StringComparer.InvariantCultureIgnoreCase);
      hidden = new HashSet<string>(from x in GetDefinedProperties()
                                   where BrowsableAttribute.No.Equals(x.GetCustomAttr<BrowsableAttribute>())
                                   select x.Name, StringComparer.InvariantCultureIgnoreCase);
      // A property is read-only when it has no setter, its setter is not public (as with a private
      // set), or it carries [ReadOnly(true)].
      readOnly = new HashSet<string>(from x in GetDefinedProperties()
                                     where !x.CanWrite || x.GetSetMethod() == null || !x.GetSetMethod().Attributes.HasFlag(MethodAttributes.Public) || ReadOnlyAttribute.Yes.Equals(x.GetCustomAttr<ReadOnlyAttribute>())
                                     select x.Name, StringComparer.InvariantCultureIgnoreCase);

      foreach(PropertyInfo pi in GetDefinedProperties())
      {
        // Links the foreign key and its reference property in both directions, so a change to
        // either one notifies the other through Pulse.
        if(pi.IsForeignKey())
        {
          PropertyInfo pn = pi.GetReference();
          AddReferees(pi.Name, pn.Name);
          AddReferees(pn.Name, pi.Name);
        }
        PropertyMetadataAttribute meta = pi.GetCustomAttr<PropertyMetadataAttribute>();
        if(meta != null)
          SetPropertyMetadata(pi.Name, meta);

        // A [Lookup] property gets the LookUp editor only when no explicit
        // PropertyMetadataAttribute was found.
        if(pi.GetCustomAttr<LookupAttribute>() != null && meta == null)
          SetPropertyMetadata(pi.Name, new PropertyMetadataAttribute { Editor = PropertyEditor.LookUp });
      }
    }

    /// <summary>
    /// Runs every trigger registered for the property in registration order, then raises Notify on
    /// each dependent recorded in referers; the name lookup ignores case.
    /// </summary>
    public void Pulse(BusinessEntity target, string property)
    {
      if(triggers.TryGetValue(property, out List<Func<object, bool>> funcs))
        foreach(var fn in funcs)
          fn(target);

      if(referers.TryGetValue(property, out HashSet<string> names))
        foreach(var name in names)
          target.Notify(name);
    }

    /// <summary>
    /// Records that name depends on each member, so a Pulse of any member re-notifies name; the
    /// rule is appended, so earlier rules take precedence.
    /// </summary>
    public void AddVisibilityRule(string name, Func<object, bool?> visibilityFn, HashSet<string> members)
    {
      foreach(string m in members)
        AddReferees(name, m);

      if(!visibleRules.TryGetValue(name, out List<Func<object, bool?>> fns))
      {
        visibleRules.Add(name, fns = new List<Func<object, bool?>>());
      }
      fns.Add(visibilityFn);
    }

    public void AddValidationRule(string name, Func<object, string> validateFn, HashSet<string> members)
    {
      foreach(string m in members)
        AddReferees(name, m);

      if(!validationRules.TryGetValue(name, out List<Func<object, string>> fns))
      {
        validationRules.Add(name, fns = new List<Func<object, string>>());
      }
      fns.Add(validateFn);
    }

    public void AddReadOnlyRule(string name, Func<object, bool?> readOnlyFn, HashSet<string> members)
    {
      foreach(string m in members)
        AddReferees(name, m);

      if(!readOnlyRules.TryGetValue(name, out List<Func<object, bool?>> fns))
      {
        readOnlyRules.Add(name, fns = new List<Func<object, bool?>>());
      }
      fns.Add(readOnlyFn);
    }

    /// <summary>
    /// The same action is appended under every name, so a Pulse of any of those names runs it.
    /// </summary>
    public void AddTrigger(Func<object, bool> action, IEnumerable<string> names)
    {
      foreach(string name in names)
      {
        if(!triggers.TryGetValue(name, out List<Func<object, bool>> fns))
        {
          triggers.Add(name, fns = new List<Func<object, bool>>());
        }
        fns.Add(action);
      }
    }

    public bool IsReadOnly(string name)
    {
      return readOnly.Contains(name);
    }

    /// <summary>
    /// The static CustomVisibleCallback, shared by all instances, can veto visibility before the
    /// hidden set is checked.
    /// </summary>
    public bool IsVisible(string name)
    {
      if(CustomVisibleCallback != null)
      {
        if(!CustomVisibleCallback(name))
          return false;
      }

      return !hidden.Contains(name);
    }

    /// <summary>
    /// The entity's own IsVisible can veto first, then the static checks apply, then the first rule
    /// returning non-null decides; with no deciding rule the property is visible. For example,
    /// rules returning null and then false give false.
    /// </summary>
    public bool IsVisible(object target, string name)
    {
      var be = target as BusinessEntity;
      if(be != null)
      {
        if(!be.IsVisible(name))
          return false;
      }

      if(IsVisible(name))
      {
        if(visibleRules.TryGetValue(name, out List<Func<object, bool?>> fns))
        {
          foreach(var f in fns)
          {
            bool? v = f(target);
            if(v.HasValue)
              return v.Value;
          }
        }
        return true;
      }

      return false;
    }

    /// <summary>
    /// Lazy iterator: nothing runs, including target.GetType(), which throws for a null target,
    /// until enumeration starts. Targets that EntityType does not accept yield no errors, and blank
    /// messages are skipped.
    /// </summary>
    public IEnumerable<string> GetErrors(object target, string name)
    {
      if(EntityType.Accepts(target.GetType()))
      {
        if(validationRules.TryGetValue(name, out List<Func<object, string>> fns))
        {
          foreach(var fn in fns)
          {
            string result = fn(target);
            if(!String.IsNullOrWhiteSpace(result))
              yield return result;
          }
        }

        if(target is BusinessEntity)
        {
          string result = ((BusinessEntity)target).GetError(name);
          if(!string.IsNullOrWhiteSpace(result))
            yield return result;
        }
      }
    }

    /// <summary>
    /// Statically read-only names give true. Otherwise the first non-null rule decides, and then a
    /// BusinessEntity target answers for itself; any other target with no deciding rule falls
    /// through to true.
    /// </summary>
    public bool IsReadOnly(object target, string name)
    {
      if(!IsReadOnly(name))
      {
        if(readOnlyRules.TryGetValue(name, out List<Func<object, bool?>> fns))
        {
          foreach(var f in fns)
          {
            bool? v = f(target);
            if(v.HasValue)
              return v.Value;
          }
        }

        if(target is BusinessEntity)
          return ((BusinessEntity)target).IsReadOnly(name);
      }

      return true;
    }

    /// <summary>
    /// Adds each of the given properties to the dependency set of property and registers property
    /// as a referer of each, so Pulse(target, p) notifies property.
    /// </summary>
    public void AddReferees(string property, params string[] properties)
    {
      if(!referees.TryGetValue(property, out HashSet<string> set))
      {
        referees.Add(property, set = new HashSet<string>());
      }
      set.UnionWith(properties);
      foreach(string p in properties)
      {
        if(!referers.TryGetValue(p, out HashSet<string> os))
        {
          referers.Add(p, os = new HashSet<string>());
        }
        os.Add(property);
      }
    }
    /// <summary>
    /// Static and process-wide: when set, returning false for a name hides that name in every rules
    /// instance.
    /// </summary>
    public static Func<string, bool> CustomVisibleCallback = null;

    public Type GetValueType(string name)
    {
      return EntityType.GetCachedProperty(name, true).PropertyType.GetValueType();
    }

    public bool AllowNull(string name)
    {
      return EntityType.GetCachedProperty(name, true).PropertyType.IsNullable();
    }

    /// <summary>
    /// Makes ProxyType rebuild the proxy on its next access; types with a table name are
    /// unaffected.
    /// </summary>
    public void Reset()
    {
      m_ProxyType = null;
    }
  }
}
