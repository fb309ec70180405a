/*
 * Base class for property-set rows whose display name is either chosen by the user, which marks it
 * Favourite, or built from the property set's name formula or from its column values. Notify keeps
 * Name, Favourite and HasDefaultName in step as properties change. On save, FindExistingId
 * compares the row with stored rows by row identity, name and unique groups, and can turn an
 * insert into an update of the matching row. When an existing row is resolved to another row, its
 * old Id goes into OriginalId. Save then re-points or re-saves the children captured before the
 * base save and deletes the row at OriginalId.
 */
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using Sydevan.Data;
using Sydevan.Data.Business;
using Sydevan.Data.Dynamic;
using Sydevan.Data.Metadata;
using Sydevan.Data.Cache;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Sydevan.Asms2
{
  [Serializable]
  public abstract partial class Asms2PropertySet : EntityWithCustomProperties, IEntityWithId, IEntityWithName, ILookupItem, IEntityWithFavouriteName
  {
    public virtual Int32 Id { get; set; }
    public virtual string Name { get; set; }
    /// <summary>
    /// Once true, Notify keeps a user-entered Name; while false, any property change overwrites
    /// Name with the default name.
    /// </summary>
    public virtual bool? Favourite { get; set; }

    [Browsable(false)]
    public virtual int? EditId {get; set; }

    /// <summary>
    /// Compared with GetRowIdentity() to tell whether the identifying values changed since the row
    /// was last stored.
    /// </summary>
    [Browsable(false)]
    public virtual Guid? RowIdentity { get; set; }

    public Asms2PropertySet()
    {
      // Starting with an empty, non-favourite name means the first Notify of any other property
      // fills in the default name.
      Favourite = false;
      Name = "";
    }    

    [NotMapped]
    [Browsable(false)]
    [JsonIgnore]
    public override PropertySetTable PropertySet
    {
      get
      {
        // Looks up the cached metadata row of type PROPERTYSET whose name matches this type's
        // table name, ignoring case; Single throws if there is no match or more than one.
        var tableName = GetType().GetTableName();
        return CacheFactory.Get<PropertySetTable>().Single(x => (x.Type == PropertySetTable.EntityTypes.PROPERTYSET)
          && x.Name.Equals(tableName,StringComparison.InvariantCultureIgnoreCase));
      }
    }    

    public override void Notify( string property = null )
    {
      // Blank names fall back to the default, a name that differs from the default becomes a
      // favourite, and a name equal to the default is flagged as default.
      if( property == "Name" ) {
        if (string.IsNullOrWhiteSpace(Name)) {
          Favourite = false;
          Name = GetDefaultName();
          HasDefaultName = true;
        } else if (Name != GetDefaultName()) {
          Favourite = true;
          HasDefaultName = false;
        } else {
          HasDefaultName = true;
        }
      } else  {
        // A change to a custom property also raises a notification for DefaultName, which passes
        // through this same else branch.
        if( property != null && Asms2Property.GetCustomProperty( property ) != null ) Notify("DefaultName");
        // Only a favourite, non-default, non-blank name survives a change to another property.
        if( Favourite == false || HasDefaultName || string.IsNullOrWhiteSpace(Name) ) {
          Name = GetDefaultName();
          HasDefaultName = true;
        }
      }

      base.Notify( property );
    }

    [NotMapped]
    [Browsable(false)]
    public string DefaultName
    {
      get
      {
        // Follows the same formula choice as GetDefaultName, but uses BuildName even when HasName
        // is false and wraps the result in parentheses, e.g. "ABC/Y" becomes "(ABC/Y)".
        var ps = PropertySetTable.GetPropertySetByName( GetType().GetTableName() );
        var name = String.Empty;

        if( ps.HasName == true && !String.IsNullOrWhiteSpace(ps.NameFormula) ) {
          name = (string) Context.Evaluator( ps.NameFormula, this );
        }
        else 
        {
          name = BuildName();
        }

        return "("+name+")";
      }
    }

    [NotMapped]
    [Browsable(false)]
    public bool HasDefaultName {get; set;}

    public void RefreshHasDefaultName()
    {
      HasDefaultName = Name == GetDefaultName();
    }

    public override void SaveState()
    {
      base.SaveState();                                                                                       
      // Only a false flag is recomputed, so a row already flagged as default stays flagged.
      if (!HasDefaultName) RefreshHasDefaultName();
    }

    public override string GetDefaultName()
    {
      var ps = PropertySetTable.GetPropertySetByName( GetType().GetTableName() );
      if ( ps.HasName == true) {
        if (!String.IsNullOrWhiteSpace(ps.NameFormula)) {
          return (string)Context.Evaluator(ps.NameFormula, this);
        }
        return BuildName();
      }
      else
      {
        return base.GetDefaultName();
      }
    }

    private string BuildName()
    {
      var SList = new List<string>();
      // Takes mapped columns whose name has an underscore after the first character, in name
      // order, so the same values always give the same name.
      foreach (var x in GetPersistedProperties().Where(x => x.GetCustomAttr<ColumnAttribute>() != null).Where(x=>x.Name.IndexOf('_')>0).OrderBy( x=>x.Name)) {
        var val = x.GetValue(this);
        if (x.IsForeignKey() && val != null) {
          var refProp = x.GetReference();
          // A foreign key still equal to 0 has no stored target yet, so the name of the attached
          // navigation object is used instead.
          if (val.Equals(0)) {
            var obj = refProp.GetValue(this);
            if (obj is Asms2PropertySet) val = (obj as Asms2PropertySet).Name;
            else val = "?";
          }
          else if (refProp.PropertyType.IsSubclassOf(typeof(LookupTableItem)))
            val = CacheFactory.Get<LookupTableItem>((int)val, false).Label;
          else if (refProp.PropertyType.IsSubclassOf(typeof(Asms2PropertySet)))
            val = CacheFactory.Get<Asms2PropertySet>(refProp.PropertyType.GetTableName(), (int)val, false).Name;
          else val = "?";
        }
        // Dates become yyyy-MM-dd, booleans become Y or N, strings are cut to 50 characters, and
        // decimals drop trailing zeros (1.50m gives "1.5").
        if (val is DateTime)    val = ((DateTime)val).ToString("yyyy-MM-dd");
        if (val is bool)        val = (bool)val ? "Y" : "N";
        if (val is string)      val = ((string)val).Substring(0, Math.Min(50,((string)val).Length));
        else if (val is decimal) val = ((decimal)val).ToString("0.##########", System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
        else if (val is double)  val = ((double)val).ToString(System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
        else if (val != null)   val = val.ToString();

        // Null values are shown as "*", which keeps every column's slot in the joined name.
        SList.Add((val ?? "*").ToString());
      }
      var name = string.Join("/", SList);
      if (name.Length>128) name = name.Substring(0,128);
      return name;
    }

    public override string GetConfirmationMessage()
    {
      // A prompt is returned only for a stored row whose identity changed and that other entities
      // still reference; null means no confirmation is needed.
      if( !IsNew && RowIdentity != GetRowIdentity() ) { 
	      var referencesCount = GetAllChildren<BusinessEntity>().Count();
	      if( referencesCount > 0 ) {
	        return Localization.Languages.GetLocalizedString("update", "") + " " + JsonConvert.SerializeObject(new { Name, Id }) + "?\r\n"+
                   Localization.Languages.GetLocalizedString("yesUpdate", "")+ " "+referencesCount+" "+Localization.Languages.GetLocalizedString("referencedEntities", "")+";\r\n"+
                   Localization.Languages.GetLocalizedString("noCreateNewRow", "") + ";\r\n" +
                   Localization.Languages.GetLocalizedString("cancelDoNothing", "") + ".";
	      }
      }
      return null;
    }

    protected override object FindExistingId()
    {
      var currentIdentity = GetRowIdentity();

      // If the identity changed and the save is not an explicit Update, an existing row is turned
      // into an insert with Id 0; otherwise the new identity is accepted.
      if( RowIdentity != currentIdentity ) {
        if( SaveAction != SaveActionType.Update && !IsNew ) {
          IsNew = true;
          Id = 0;
        }
        else
          RowIdentity = currentIdentity;
      }

      // check the scrable doc id
      var existingName = Name; 
      // A blank name is replaced by a random GUID so that it cannot match other rows by name.
      if (string.IsNullOrWhiteSpace(existingName)) 
        existingName = Guid.NewGuid().ToString();
      
      var queryForExistingName = (IQueryable<Asms2PropertySet>)Asms2DbContext.GetThreadContext().SetNoInclude(GetType());
		
      // Finds any other row that has the same current identity or the same name.
      var currEntityWithSameIdentityOrName = queryForExistingName
        .Where( x => (x.RowIdentity == currentIdentity) || (x.Name == existingName))
        .Where( x => x.Id != Id )
        .FirstOrDefault();
		

      if (currEntityWithSameIdentityOrName != null) {
        // Otherwise, for a new row, the save fails only when both the stored and the recomputed
        // identity of the match differ, which means only the name clashes.
        if( IsNew == false ) this.OriginalId = Id; // keep track of the updated object, so all it's childs will reference the new object, as set as new.
        else {
          if (RowIdentity != currEntityWithSameIdentityOrName.RowIdentity) {
            if (RowIdentity != currEntityWithSameIdentityOrName.GetRowIdentity()) {
              throw new Exception("The name '" + Name + "' is used by the row with id " + currEntityWithSameIdentityOrName.Id + " in propertyset " + GetType().GetTableName());
            }
          }
        }

        // From here the save updates the matching row.
        IsNew = false;
        Id = currEntityWithSameIdentityOrName.Id;
        RowIdentity = currentIdentity;

        return null;
      }

      // check other unique groups
      var uniqueGroups = PropertySet.GetUniqueGroups();

      foreach( var group in uniqueGroups ) {
        // Builds a dynamic LINQ filter; for example, Id 0 and group values Code="A'B" and Region=5
        // give "Id != 0 And Code='A''B' And Region=5".
        var qstr = "Id != " + Id;
        foreach( var prop in group.Value) {
          qstr += " And "+prop;
          object val = GetValue<object>(prop);
          if (val == null) qstr += " Is Null";
          else if (val is string) qstr += "='" + ((string)val).Replace("'", "''") + "'";
          else qstr += "=" + JsonConvert.SerializeObject(val);
        }

        var sameKey = queryForExistingName
          .Where(qstr)
          .FirstOrDefault();

        if( sameKey != null ) {
          IsNew = false; // = update instead if create new row
          Id = sameKey.Id;
          Refresh(); // refresh object - all values will be updated

          return null;
        }
      }

      return null;
    }

    public override int Save()
    {
      // we need to capture original childs because save will recalculte scrable id and it won't be the same as before
      HashSet<BusinessEntity> childlist = null;
      // Children are captured before base.Save, while they still reference this row under its
      // current identity.
      if (!IsNew && SaveAction == SaveActionType.Update)
      {
        childlist = GetAllChildren<BusinessEntity>();
      }

      var res = base.Save();

      if (childlist != null)
      {
        foreach (var c in childlist)
        {
          c.SaveState();
          // find every child and update it's reference after setting the
          // new id. The filterning is not necessary, but is done for performance
          // to avoid inspection of objects that can't mathc anyway.
          if (OriginalId != null)
          {
            // Only properties typed as this entity can point to it; their foreign key is moved
            // from OriginalId to the new Id.
            foreach (var prop in c.GetType().GetProperties().Where(p => GetType() == p.PropertyType))
            {
              var fk = prop.GetForeignKey();
              if (object.Equals(fk.GetValue(c), OriginalId)) fk.SetValue(c, Id);
            }
          }
          else
            c.Notify("fakeProperty"); // just to recalc scrable id when saving the child!
          c.Save(); // The object will do the required update
        }
      }

      // cleanup. if we inserted a new row with unique name (specifically the timestamp)
      // and we later resolved it to another entity, we need to clean up the newly created entity,
      // since it was not used.
      if (OriginalId != null)
      {
        // Loads the row that was replaced, without tracking, and deletes it; Single throws if that
        // row is gone.
        var inst = ((IQueryable<Asms2PropertySet>)Asms2DbContext.GetThreadContext().Set(GetType())).AsNoTracking().Single(x => x.Id == (int)OriginalId);
        inst.Delete();
      }
      return res;
    }
  }
}
