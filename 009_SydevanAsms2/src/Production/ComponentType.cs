/*
 * Maps a component type and keeps its companion property set, which shares its Id, in step with
 * it. NameFormula is not stored on the type. It is read lazily from the cached property set and
 * written back to that set when the type is saved. Save works in a fresh context: it inserts a new
 * type, or copies this instance's values onto a freshly loaded one and updates the set's name and
 * formula.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Resources;
using System.Linq;
using Sydevan.Data.Business;
using System.Linq.Expressions;
using Sydevan.Data.Dynamic;
using Sydevan.Data.Cache;
using System.Reflection;
using System.Data.Entity.Migrations;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel;
using Sydevan.Data.Metadata;
using Sydevan.Data;

namespace Sydevan.Asms2.Production
{
    [Serializable]
    [Table("ComponentTypes")]
    public class ComponentType : Asms2PersistentEntity
    {
        /// <summary>
        /// Name and Id are left out of the properties offered as formula context, matched without
        /// regard to case.
        /// </summary>
        private static readonly HashSet<string> nameIgnores = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase)
        {
            nameof(Name), nameof(Id)
        };

        private string m_nameformula;

        [Editable(false), ReadOnly(true)]
		public virtual int Id { get; set; }
		public virtual string Name { get; set; }
		public virtual string Code { get; set; }
        [Browsable(false)]
        public virtual string BarcodeFormula { get; set; }

        [NotMapped]
        [Display(Name = "resx:nameFormula")]
        [PropertyMetadata(Editor = PropertyEditor.ExpressionEditor)]
        public string NameFormula
        {
            // The first read stores the cached set's formula, or an empty string when the set or
            // its formula is missing. Because the empty string is not null, later reads do not
            // query the cache again.
            get
            {
                if(m_nameformula == null)
                {
                    m_nameformula = CacheFactory.Get<PropertySetTable>(this.Id)?.NameFormula ?? "";
                }
                return m_nameformula;
            }
            set
            {
                m_nameformula = value;
            }
        }

        /// <summary>
        /// Supplies the properties of this type's property set as context for the expression
        /// editor, leaving out Name and Id.
        /// </summary>
        public IEnumerable<PropertyInfo> GetContextProperties(PropertyInfo editingProperty)
        {
            return PropertySetTable.GetProperties(this.Id).
                Where(x => !nameIgnores.Contains(x.Name));
        }

        public override int Save()
        {
            using (var context = Asms2DbContext.CreateContext())
            {
                if (this.IsNew)
                {
                    context.Entry(this).State = System.Data.Entity.EntityState.Added;
                }
                else
                {
                    // For an existing type, the stored row is loaded and marked Modified, then
                    // this instance's values are imported onto it. The context therefore saves the
                    // loaded copy rather than this object.
                    var old = context.Find<ComponentType>(Id);
                    context.Set(old.GetType()).Attach(old);
                    context.Entry(old).State = System.Data.Entity.EntityState.Modified;
                    Context.Import(old, this, null, false, false);

                    // The property set name and formula are kept in step with the type. When no
                    // property set with this Id exists, there is nothing to update.
                    var settings = context.Find<PropertySetTable>(Id);
                    if (settings != null)
                    {
                        settings.Name = this.Name;
                        settings.NameFormula = NameFormula;
                        context.Entry(settings).State = System.Data.Entity.EntityState.Modified;
                    }

                }
                return context.SaveChanges();
            }
        }
    }
}
