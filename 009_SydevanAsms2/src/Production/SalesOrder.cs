/*
 * Entity for a sales order stored in the Projects table, with a name, customer, due date and an
 * optional parent project. A static rule requires a non-blank Name, and FindExistingId looks for
 * another order with the same name. Delete removes the order's components with raw SQL and removes
 * the order itself through Entity Framework, both inside one transaction. ProjectComponents and
 * the nested Metadata class supply a report query and a translated label for the sales-order
 * property set.
 */
using Sydevan.Asms2.Localization;
using System;
using System.Linq;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Sydevan.Data.Business;
using Sydevan.Data;
using Sydevan.Asms2.Views;
using Sydevan.Data.Cache;
using Sydevan.Data.Metadata;
using Newtonsoft.Json;

namespace Sydevan.Asms2.Production
{
    [Serializable]
    [Table("Projects")]
    public class SalesOrder : EntityWithCustomProperties
    {
        static SalesOrder()
        {
            Context.AddValidationRule<SalesOrder>(x => x.Name, x => !String.IsNullOrWhiteSpace(x.Name), "Required");
        }

        [Display(Name = "resx:id")]
        public virtual int Id { get; set; }

        [Display(Name = "Parent Project")]
        [PropertyMetadata(Editor = PropertyEditor.Combo, Name = "Projects", TreeParentColumn = "IdParent")]
        [Browsable(false)]
        public virtual int? IdParent { get; set; }

        [Display(Name = "resx:name")]
        public virtual string Name { get; set; }

        public override bool IsEmpty()
        {
            return false;
        }

        [NotMapped]
        [ReportSource]
        [Browsable(false)]
        [JsonIgnore]
        public IQueryable ProjectComponents
        {
            get
            {
                // Filters the components view to rows whose Project_Id equals this order's Id; the
                // query runs only when enumerated.
                return Asms2DbContext.GetThreadContext().Set<ProjectComponentsView>().Where(x => x.Project_Id == this.Id);
            }
        }


        [Display(Name = "resx:customer")]
        [Browsable(false)]
        public virtual string Customer { get; set; }

        [Display(Name = "resx:dueDate")]
        public virtual DateTime? DueDate { get; set; }

        [Browsable(false)]
        public virtual int? EditId { get; set; }

        #region Property set support

        public override PropertySetTable PropertySet
        {
            get { return CacheFactory.Get<PropertySetTable>().Single(x => x.Type == PropertySetTable.EntityTypes.SALESORDER); }
        }

        #endregion

        #region MS-9034
        /// <summary>
        /// Components are deleted with SQL first, then the entity is marked Deleted and saved in
        /// the same context and transaction, and the result adds both affected counts. If either
        /// step throws, Commit is never reached and disposing the transaction rolls the work back.
        /// </summary>
        public override int Delete() // Need to raw sql this to prevent Linq Entity framework from deleting child objects
        {
            using (var context = Asms2DbContext.CreateContext())
            using (var transaction = context.Database.BeginTransaction())
            {
                var action = context.Database.ExecuteSqlCommand(@"
delete from Components where IdProject={0}
--delete from Projects where Id={0}
", this.Id);

                // Setting the state through Entry attaches the entity to this new context if
                // needed, so the order does not have to be loaded there first.
                context.Entry<SalesOrder>(this).State = System.Data.Entity.EntityState.Deleted;

                var result = action + context.SaveChanges();
                transaction.Commit();
                return result;
            }
        }
        #endregion

        protected override object FindExistingId()
        {
            // Returns the id of another sales order with the same name, or null; excluding this Id
            // stops a saved order from matching itself.
            return Asms2DbContext.GetThreadContext().SetNoInclude<SalesOrder>().Where(x => x.Name == this.Name && x.Id != this.Id).Select(x => (int?)x.Id).FirstOrDefault();
        }

        #region Metadata

        public class Metadata
        {
            /// <summary>
            /// Translates the sales-order property set's Id under the PropertySet key; Single
            /// throws unless exactly one such set is cached.
            /// </summary>
            public static string SalesOrder { get { return Languages.Translate("PropertySet", CacheFactory.Get<PropertySetTable>().Single(x => x.Type == PropertySetTable.EntityTypes.SALESORDER).Id); } }
        }

        #endregion
    }
}
