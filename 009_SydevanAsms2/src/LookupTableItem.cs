/*
 * Defines a lookup-table item, a coded and labelled value that belongs to one lookup table, with
 * cached lookups by label or id and a translated display name. The display name falls back from
 * the current language's translation to the default language, then to Label, Code and finally the
 * id. Deleting an item first deletes its property-set children. Saving an existing item also
 * re-saves its dependents unless NoChildUpdate is set. Duplicates are detected by matching Label,
 * then Code, then any translation within the same lookup table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Reflection;
using System.Data.Entity;
using System.Linq.Expressions;

using Sydevan.Data;
using Sydevan.Data.Business;
using Sydevan.Data.Dynamic;
using Newtonsoft.Json;
using Sydevan.Asms2.LookupTables;
using Sydevan.Asms2.Localization;
using Sydevan.Data.Cache;

namespace Sydevan.Asms2 {
    
    //Class Summary: Generic type of object.An item may define a product type, a color...
    [Serializable, System.ComponentModel.DataAnnotations.Schema.Table("LookupTableItems")]
     public  class LookupTableItem:Asms2PersistentEntity

    {
		#region Properties

		///<summary>
 		///Primary key
 		///</summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "resx:id")]
        public virtual int Id { get; set; }

		///<summary>
 		///Type of object the item is (color, product type...)
 		///</summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "resx:lookupTableId")]
        public virtual int LookupTableId { get; set; }

		///<summary>
 		///User defined code (does not need to be unique).
 		///</summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "resx:code")]
        public virtual string Code { get; set; }

		///<summary>
 		///Label of the item. Should be unique
 		///</summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "resx:label")]
        public virtual string Label { get; set; }
        #endregion
        #region Methods

        /// <summary>
        /// Resolves the table name to its id, then searches the cached items, comparing labels
        /// without regard to case. Because Id is an int, a miss yields 0 rather than null.
        /// </summary>
        public static int? GetIdByLabel(string lookupTableName, string label)
        {
            var lkid = LookupTable.GetIdByName(lookupTableName);
            return CacheFactory.Get<LookupTableItem>().Where(x => x.LookupTableId == lkid && x.Label.Equals(label, StringComparison.InvariantCultureIgnoreCase)).Select(x => x.Id).FirstOrDefault();
        }
        public override string GetWarningMessage()
        {
            // New items, and existing items with no children, get no warning and return null.
            if (!IsNew)
            {
                
                var children = GetAllChildren<BusinessEntity>();
                
                if (children.Any())
                {
                    // The message names the item by its translated Name and id, serialized as
                    // JSON, and gives the total number of referencing entities.
                    string message = Languages.GetLocalizedString("update") + " " + JsonConvert.SerializeObject(new { operation = Name, id = Id }) + "?\r\n" +
                        children.Count + " " + Languages.GetLocalizedString("referencedEntities");
                    // Products count both when they are direct children and when they hang below a
                    // child property set.
                    var products = children.OfType<Product>().ToList();
                    foreach (var child in children.OfType<Asms2PropertySet>())
                    {
                        products.AddRange(child.GetAllChildren<Product>());
                    }
                    if (products.Any())
                    {
                        // Distinct ids stop a product reached by both paths from being counted
                        // twice; for example, products 5 and 7 directly plus 7 again through a
                        // property set gives 2.
                        var nb = products.Select(x => x.Id).Distinct().Count();
                        message += "\r\nincluding " + nb + " products";
                    }
                    return message;

                }
            }
            return null;
        }

        /// <summary>
        /// Reads from the cache by id and returns null when no item is found.
        /// </summary>
        public static string GetLabel(int id)
        {
            var e = CacheFactory.Get<LookupTableItem>(id);
            return e?.Label;

        }
       

        /// <summary>
        /// Translation uses the same fallback chain as Name, so the view never carries an empty
        /// display text.
        /// </summary>
        public LookupTableItemView ToLookupTableItemView()
        {
            var view = new LookupTableItemView();
            view.Id = this.Id;
            view.Label = this.Label;
            view.Code = this.Code;
            view.Translation = GetTranslatedLabel(Languages.DefaultLanguage, Languages.CurrentLanguage);
            return view;
        }

        [Browsable(false)]
        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public string Name
        {
            get { return GetTranslatedLabel(Languages.DefaultLanguage, Languages.CurrentLanguage); }

        }

        #endregion

        /// <summary>
        /// Tries the Translation_ property for the current language, then for the default language.
        /// If both are blank, it falls back to Label, then Code, then the text "Id: " followed by
        /// the id. For example, an item with no translations, no label and code "RED" yields "RED".
        /// </summary>
        private string GetTranslatedLabel(string defaultLanguage, string currentLanguage)
        {
            
            string label = "";
            try
            {
                
                // Any exception while reading the property is swallowed, so a language without a
                // matching property simply falls through to the next choice.
                label = (string)GetProperty("Translation_" + currentLanguage).GetValue(this,null);
            }
            catch { }
            if (string.IsNullOrWhiteSpace(label))
            {
                try
                {
                    label = (string)GetProperty("Translation_" + defaultLanguage).GetValue(this, null);
                }
                catch { }
                if (string.IsNullOrWhiteSpace(label))
                {
                    label = Label;
                    if (string.IsNullOrWhiteSpace(label))
                    {
                        label = Code;
                        if (string.IsNullOrWhiteSpace(label))
                        {
                            label = "Id: " + Id;
                        }
                    }
                }
            }
            return label;
        }

        

        /// <summary>
        /// Creates the item through the context, sets only its table and label, and saves it. It
        /// returns the id assigned by Save.
        /// </summary>
        public static int Create(int lookupTableId,string label)
        {
            var item = Context.Create<LookupTableItem>();
            item.LookupTableId = lookupTableId;
            item.Label = label;
            item.Save();
            return item.Id;
        }

        /// <summary>
        /// Looks in the database, within the same lookup table and excluding this item, for another
        /// item with the same Label. If none is found, it tries the same Code, then each non-blank
        /// Translation property in turn. It returns the first id found, or null.
        /// </summary>
        protected override object FindExistingId()
        {
            if (!string.IsNullOrWhiteSpace(Label))
            {
                var id = Asms2DbContext.GetThreadContext().Set<LookupTableItem>().Where(x => x.LookupTableId == this.LookupTableId && x.Label == this.Label && this.Id != x.Id).Select(x => x.Id).FirstOrDefault();
                // A result of 0 means FirstOrDefault found no match.
                if (id != 0)
                    return id;
            }
            if (!string.IsNullOrWhiteSpace(Code))
            {
                var id = Asms2DbContext.GetThreadContext().Set<LookupTableItem>().Where(x => x.LookupTableId == this.LookupTableId && x.Code == this.Code && this.Id != x.Id).Select(x => x.Id).FirstOrDefault();
                if (id != 0)
                    return id;
            }

            foreach (var p in this.GetType().GetProperties().Where(x=>x.Name.StartsWith("Translation",StringComparison.Ordinal)))
            {
                string value = (string)p.GetValue(this, null);
                if (!string.IsNullOrWhiteSpace(value))
                {
                    // Translation columns are chosen at run time, so the filter is built as a text
                    // expression, with single quotes in the value doubled.
                    var id = Asms2DbContext.GetThreadContext().Set<LookupTableItem>().Where(x=>x.LookupTableId==this.LookupTableId && this.Id!=x.Id).Rewrite().Where(p.Name+" = '"+value.Replace("'", "''")+"'" ).Select(x => x.Id).FirstOrDefault();
                    if (id != 0)
                        return id;
                }
            }
         
            return null;
        }
        #region Deletion

        /// <summary>
        /// Deletion of an item. Also delete all its references within product descriptions.
        /// </summary>
        public override int Delete()
        {
            // Property sets that reference this item are deleted before the item itself.
            foreach (var x in GetAllChildren<Asms2PropertySet>())
            {
                x.Delete();
            }
            return base.Delete();
        }
        #endregion
        public override int Save()
        {
            HashSet<BusinessEntity> dependents = null;
            // Dependents are gathered and re-saved only for items already stored, and only when
            // NoChildUpdate is false.
            if (!IsNew && !NoChildUpdate) 
            {
                dependents = GetAllChildren<BusinessEntity>();
                // The loop runs over a copy because property sets are removed from the HashSet
                // during the loop. Property sets without a default name keep their state snapshot
                // but are not re-saved.
                foreach (var child in dependents.ToList())
                {
                    var cps = child as Asms2PropertySet;
                    if(cps!=null)
                    {
                        cps.SaveState();
                        if(!cps.HasDefaultName)
                        {
                            dependents.Remove(cps);
                        }
                    }
                    else
                    {
                        child.SaveState();
                    }
                }
                    
            }
            // Dependents are saved only after this item is saved.
            var res= base.Save();
            if(dependents!=null)
            {
                foreach (var child in dependents)
                {
                    // A change is signalled on each dependent before it is saved.
                    child.Notify("fakeProperty");
                    child.Save();
                }
            }
            return res;
        }
    }
}
