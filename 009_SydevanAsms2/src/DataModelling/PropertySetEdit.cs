/*
 * Edits the settings of one property set row: flags for custom values, user editing and deleting,
 * naming, and two expression formulas. The static constructor wires visibility, read-only, trigger
 * and validation rules into the shared Context. The validators evaluate each formula against an
 * entity made from the PropertySet that Get attaches. Save writes the settings through a fresh
 * context and can check that the name formula yields unique names. It then saves, refreshes the
 * cache, regenerates names when forceSaveName is set, and saves again.
 */
using Sydevan.Asms2.Localization;
using Sydevan.Data.Cache;
using Sydevan.Data.Business;
using Sydevan.Data.Dynamic;
using Sydevan.Data.Metadata;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Security;
using System.Transactions;

namespace Sydevan.Asms2.DataModelling
{
    public class PropertySetEdit : BusinessEntity
    {
        /// <summary>
        /// When true, Save checks that the name formula gives unique names for PROPERTYSET types
        /// and regenerates stored names after the first save. It defaults to false.
        /// </summary>
        public bool forceSaveName;

        /// <summary>
        /// Only Get assigns this. ValidateName and ValidateRowValidation call CreateEntity on it,
        /// so an instance built any other way has nothing to evaluate against.
        /// </summary>
        private PropertySetTable PropertySet { get; set; }

        /// <summary>
        /// Property names hidden from the name formula editor, compared case-insensitively, so a
        /// name formula is not offered Name or Id.
        /// </summary>
        private static readonly HashSet<String> nameIgnores = new HashSet<String>(StringComparer.InvariantCultureIgnoreCase) { "Name", "Id" };

        /// <summary>
        /// Row validation hides only Id, so unlike the name formula it is offered Name.
        /// </summary>
        private static readonly HashSet<String> rowIgnores = new HashSet<String>(StringComparer.InvariantCultureIgnoreCase) { "Id" };

        static PropertySetEdit()
        {
            // The four flags are shown only for PROPERTYSET types, and NameFormula only while
            // HasName is true, with null counted as false.
            Context.AddVisibilityRule<PropertySetEdit>(x => x.AllowUsersToEditValues, x => x.Type == PropertySetTable.EntityTypes.PROPERTYSET);
            Context.AddVisibilityRule<PropertySetEdit>(x => x.AllowUsersToDeleteValues, x => x.Type == PropertySetTable.EntityTypes.PROPERTYSET);
            Context.AddVisibilityRule<PropertySetEdit>(x => x.AllowCustomValues, x => x.Type == PropertySetTable.EntityTypes.PROPERTYSET);
            Context.AddVisibilityRule<PropertySetEdit>(x => x.HasName, x => x.Type == PropertySetTable.EntityTypes.PROPERTYSET);
            Context.AddVisibilityRule<PropertySetEdit>(x => x.NameFormula, x => x.HasName ?? false);

            // Editing needs a name, and deleting needs both a name and editing, so each flag stays
            // read-only until the one before it is on.
            Context.AddReadOnlyRule<PropertySetEdit>(x => x.AllowUsersToEditValues, x => !(x.HasName ?? false));
            Context.AddReadOnlyRule<PropertySetEdit>(x => x.AllowUsersToDeleteValues, x => !(x.HasName ?? false) || !(x.AllowUsersToEditValues ?? false));

            // Turning HasName off clears editing and the formula. That in turn makes the next
            // trigger force deleting off too.
            Context.AddTrigger<PropertySetEdit>(x => !(x.HasName ?? false), x =>
            {
                x.AllowUsersToEditValues = false;
                x.NameFormula = null;
            });
            // A null delete flag also passes the "not false" test, so it is set to false as well
            // once editing is off.
            Context.AddTrigger<PropertySetEdit>(x => !(x.AllowUsersToEditValues ?? false) && (x.AllowUsersToDeleteValues != false), x =>
            {
                x.AllowUsersToDeleteValues = false;
            });

            // Both formulas are checked by the validators below, which evaluate them against an
            // entity built from PropertySet.
            Context.AddValidationRule<PropertySetEdit>(x => x.NameFormula, x => x.ValidateName(), "Invalid Expression for Name");
            Context.AddValidationRule<PropertySetEdit>(x => x.RowValidationCondition, x => x.ValidateRowValidation(), "Invalid Expression for Row Validation");
        }

        private bool ValidateName()
        {
            if (!String.IsNullOrWhiteSpace(this.NameFormula))
            {
                var result = Context.Evaluator(this.NameFormula, this.PropertySet.CreateEntity(true));

                // A blank formula is valid. Otherwise the result must be a string or null, so a
                // formula that yields a number or a bool fails.
                return result is string || result == null;
            }

            return true;
        }

        private bool ValidateRowValidation()
        {
            if (!String.IsNullOrWhiteSpace(this.RowValidationCondition))
            {
                var result = Context.Evaluator(this.RowValidationCondition, this.PropertySet.CreateEntity(false));
                // Row validation also accepts a bool result, such as a comparison, in addition to
                // a string or null.
                return result is string || result is bool || result == null;
            }

            return true;
        }

        /// <summary>
        /// All four flags start as false rather than null.
        /// </summary>
        public PropertySetEdit()
        {
            this.AllowCustomValues = false;
            this.AllowUsersToDeleteValues = false;
            this.AllowUsersToEditValues = false;
            this.HasName = false;
        }

        [Browsable(false)]
        public virtual Int32 Id { get; set; }

        [Browsable(false)]
        public virtual String Name { get; set; }

        [Browsable(false)]
        public virtual Int32 Type { get; set; }

        [Display(Name = "resx:allowCustomValues")]
        public virtual Boolean? AllowCustomValues { get; set; }

        [Display(Name = "resx:allowAddEdit")]
        public virtual Boolean? AllowUsersToEditValues { get; set; }

        [Display(Name = "resx:allowDelete")]
        public virtual Boolean? AllowUsersToDeleteValues { get; set; }

        [Display(Name = "resx:hasName")]
        public virtual Boolean? HasName { get; set; }

        [PropertyMetadata(Editor = PropertyEditor.ExpressionMemo)]
        [Display(Name = "resx:rowValidation")]
        public virtual String RowValidationCondition { get; set; }

        [PropertyMetadata(Editor = PropertyEditor.ExpressionMemo)]
        [Display(Name = "resx:nameFormula")]
        public virtual String NameFormula { get; set; }

        /// <summary>
        /// Supplies the properties of this set that a formula editor may offer. The ignore set
        /// depends on the property being edited: NameFormula uses nameIgnores, and any other
        /// property uses rowIgnores.
        /// </summary>
        public IEnumerable<PropertyInfo> GetContextProperties(PropertyInfo editingProperty)
        {
            if (editingProperty.Name == nameof(this.NameFormula))
            {
                return PropertySetTable.GetProperties(this.Id).Where(x => !nameIgnores.Contains(x.Name));
            }
            else
            {
                return PropertySetTable.GetProperties(this.Id).Where(x => !rowIgnores.Contains(x.Name));
            }
        }

        public static PropertySetEdit Get(Int32 propertySetId)
        {
            // Projects the stored row into this type. Single throws if no row, or more than one
            // row, has the id.
            var ret = Asms2DbContext.GetThreadContext().Set<PropertySetTable>()
                .CreateProjection<PropertySetEdit>().Single(x => x.Id == propertySetId);

            // The cached table is kept only for formula validation; Save reloads the row from the
            // database instead.
            ret.PropertySet = CacheFactory.Get<PropertySetTable>(propertySetId);

            return ret;
        }

        public override int Save()
        {
            var result = -1;

            using (var ctx = Asms2DbContext.CreateContext())
            {
                var opts = new TransactionOptions() { IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted, Timeout = TimeSpan.MaxValue };

                var dbps = ctx.Set<PropertySetTable>().Single(x => x.Id == this.Id);

                ctx.Entry(dbps).State = System.Data.Entity.EntityState.Unchanged;

                // Both formulas are normalized to trimmed text, with blank or null becoming an
                // empty string. The trimmed value is also written back to this object.
                var oldNameFormula = String.IsNullOrWhiteSpace(dbps.NameFormula) ? String.Empty : dbps.NameFormula.Trim();
                this.NameFormula = String.IsNullOrWhiteSpace(this.NameFormula) ? String.Empty : this.NameFormula.Trim();

                var nameChanged = string.Equals(oldNameFormula, this.NameFormula) && this.HasName == dbps.HasName;

                dbps.NameFormula = this.NameFormula;
                dbps.AllowCustomValues = this.AllowCustomValues;
                dbps.AllowUsersToDeleteValues = this.AllowUsersToDeleteValues;
                dbps.AllowUsersToEditValues = this.AllowUsersToEditValues;
                dbps.RowValidationCondition = this.RowValidationCondition;
                dbps.HasName = this.HasName;

                // The uniqueness check runs only for PROPERTYSET types that have a formula. It
                // loads every row of the set named by Name from the thread context, not from ctx.
                if (this.forceSaveName && dbps.Type == PropertySetTable.EntityTypes.PROPERTYSET && !String.IsNullOrEmpty(dbps.NameFormula))
                {
                    // Each row's name is the formula result passed through Convert.ToString, so
                    // null results become empty strings and group together. For example, rows 3
                    // and 7 both giving "A" form the first group with more than one member.
                    var duplicate = ((IQueryable<Asms2PropertySet>)Asms2DbContext.GetThreadContext().Set(this.Name)).ToList().Select(x => new { Row = x, Name = Convert.ToString(Sydevan.Data.Business.Context.Evaluator(dbps.NameFormula, x)) }).ToList().GroupBy(x => x.Name).Where(x => x.Count() > 1).FirstOrDefault();

                    if (duplicate != null)
                    {
                        // Nothing has been stored yet when this throws.
                        throw new InvalidOperationException("Duplicate name '" + duplicate.Key + "' generated for ids: " + String.Join(",", duplicate.Select(x => x.Row.Id.ToString())));
                    }
                }

                // This first save stores the settings, so the cached PropertySetTable reloaded
                // next reflects them.
                ctx.SaveChanges();

                CacheFactory.GetCache<PropertySetTable>().LoadItem(this.Id);

                if (this.forceSaveName)
                {

                    if (dbps.Type == PropertySetTable.EntityTypes.PROPERTYSET)
                    {
                        // Names are regenerated by entity type for property sets and by id and
                        // formula for product types; other types get no regeneration.
                        ctx.UpdatePropertySetNames(ctx, dbps.GetEntityType());
                    }
                    else if (dbps.Type == PropertySetTable.EntityTypes.PRODUCT)
                    {
                        ctx.UpdateProductTypeNames(ctx, dbps.Id, dbps.NameFormula);
                    }
                }

                // The returned count comes from this second save only, so it excludes the settings
                // saved above and is 0 when nothing further is pending in ctx.
                result = ctx.SaveChanges();

                if (dbps.Type == PropertySetTable.EntityTypes.PROPERTYSET)
                {
                    // Property set caches are invalidated by the set's name, not by its id.
                    CacheFactory.Invalidate(dbps.Name);
                }
            }

            return result;
        }
    }
}
