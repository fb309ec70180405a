/*
 * Defines the persisted project that reservations belong to, with defaults, validation and
 * visibility rules set up in its constructors. The static constructor also registers the rule that
 * a Reservation's reserved quantity is not negative, and hides any property of the Reservation
 * rule set's entity type that Reservation does not declare. Computed counts and report sources
 * query reservation views filtered by the project's Id on every read. Delete removes the project's
 * reservation rows with raw SQL before the base delete, and ParseProjectId turns free text into a
 * project Id.
 */
using Sydevan.Asms2.Reservations;
using Sydevan.Asms2.Views;
using Sydevan.Data.Business;
using Sydevan.Data.Dynamic;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Linq;

namespace Sydevan.Asms2.Reservations
{
    [Serializable]
    [Table("Project")]
    public abstract class Project : Asms2PersistentEntity
    {
        static Project()
        {
            Context.AddValidationRule<Project>(x => x.Type, x => (x.Type ?? "").Trim().Length > 0, "Please select a project type");
            Context.AddValidationRule<Project>(x => x.Name, x => (x.Name ?? "").Trim().Length > 0, "Please enter a project name");
            // The comparison is strict, so midnight on 1 January 2000 itself fails.
            Context.AddValidationRule<Project>(x => x.ReservationDate, x => x.ReservationDate > new DateTime(2000, 1, 1), "Please select a date from this century");

            // Last-update time and the product counts are shown only once the project has an Id,
            // that is after it has been saved.
            Context.AddVisibilityRule<Project>(x => x.UpdatedAt, x => x.Id > 0, null);
            Context.AddVisibilityRule<Project>(x => x.DistinctProductCount, x => x.Id > 0, null);
            Context.AddVisibilityRule<Project>(x => x.TotalProductCount, x => x.Id > 0, null);

            // Placed here so the rule exists as soon as the Project type is initialised, before
            // CreateReservation.Save validates a reservation.
            Context.AddValidationRule<Reservation>(x => x.ReservedQuantity, x => x.ReservedQuantity >= 0, "The reserved quantity cannot be negative");

            BusinessEntityRules metaData = Context.GetRules<Reservation>();
            // Any property found on the rules' entity type but not on Reservation by name is
            // hidden; a Reservation property of the same name keeps it visible.
            foreach (var p in metaData.EntityType.GetProperties())
            {
              if(typeof(Reservation).GetProperty(p.Name) == null)
                  metaData.Hide(p.Name);
            }
        }
        public Project()
        {
            // A new project starts dated now, which passes the post-2000 date rule.
            ReservationDate = DateTime.Now;
            Type = "R41";
        }

        #region Serializable members

        [Display(Name = "resx:id")]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public virtual int Id { get; set; }

        [Display(Name = "resx:type")]
        public virtual string Type { get; set; }

        [Display(Name = "resx:name")]
        public virtual string Name { get; set; }

        [Display(Name = "resx:reservationDate")]
        public virtual DateTime ReservationDate { get; set; }

        [Display(Order = 9, Name = "resx:createdAt")]
        [ReadOnly(true)]
        [JsonIgnore]
        public virtual DateTime CreatedAt { get; set; }

        [Display(Order = 9, Name = "resx:updatedAt")]
        [ReadOnly(true)]
        [JsonIgnore]
        public virtual DateTime UpdatedAt { get; set; }

        [ReadOnly(true)]
        public virtual string CreatedBy { get; set; }

        [ReadOnly(true)]
        public virtual string UpdatedBy { get; set; }

        [Browsable(false)]
        [JsonIgnore]
        public virtual int? EditId { get; set; }
        #endregion

        #region Non-serializable members

        [NotMapped]
        [JsonIgnore]
        [Browsable(false)]
        public IEnumerable<Reservation> Reservations
        {
            get
            {
                // Not mapped to a column; the related reservations are fetched through
                // GetReferences on each read.
                return GetReferences<Reservation>(null);
            }
        }

        [NotMapped]
        public int DistinctProductCount
        {
            get
            {
                // Runs a query on every read; a product reserved in several rows counts once.
                return ReservationView.CreateQuery().Where(x => x.ProjectId == Id).Select(x => x.ProductId).Distinct().Count();
            }
        }
        [NotMapped]
        public int TotalProductCount
        {
            get
            {
                // The cast to int? lets Sum return null when the project has no rows, which
                // becomes 0 instead of failing on an empty set.
                return ReservationView.CreateQuery().Where(x => x.ProjectId == Id).Sum(x => (int?)x.Quantity) ?? 0;
            }
        }

        #endregion

        /// <summary>
        /// Loads the project through the thread context and hands off to the instance Delete.
        /// </summary>
        public static int Delete(int projectId)
        {
            Project project = Asms2DbContext.GetThreadContext().Find<Project>(projectId);
            return project.Delete();
        }

        public override int Delete()
        {
            using (var context = Asms2DbContext.CreateContext())
            {
                // The {0} placeholder is passed as a SQL parameter; the second statement is a SQL
                // comment, so only Reservation rows go here and the project row is removed by
                // base.Delete, the result being both counts added.
                return context.Database.ExecuteSqlCommand(@"
delete from Reservation where ProjectId={0}
--delete from Project where Id={0}", Id) + base.Delete();
            }
        }

        /// <summary>
        /// Blank input gives null. Numeric text is tried first as an Id and then as a name, so "17"
        /// finds a project named "17" when no Id 17 exists; other text is matched by name only, and
        /// no match throws ArgumentException.
        /// </summary>
        public static int? ParseProjectId(string orderRef)
        {
            int? result = null;
            if (!string.IsNullOrWhiteSpace(orderRef))
            {
                int projectId = 0;

                if (int.TryParse(orderRef, out projectId))
                {
                    result = Asms2DbContext.GetThreadContext().Set<Project>().Where(x => x.Id == projectId).Select(x => (int?)x.Id).FirstOrDefault();
                    if (!result.HasValue)
                    {
                        result = Asms2DbContext.GetThreadContext().Set<Project>().Where(x => x.Name == orderRef).Select(x => (int?)x.Id).FirstOrDefault();
                        if (!result.HasValue)
                            throw new ArgumentException(string.Format("The Project with id or name '{0}' was not found: ", orderRef));
                    }
                }
                else
                {
                    result = Asms2DbContext.GetThreadContext().Set<Project>().Where(x => x.Name == orderRef).Select(x => (int?)x.Id).FirstOrDefault();
                    if (!result.HasValue)
                        throw new ArgumentException(string.Format("The Project with name '{0}' was not found: ", orderRef));
                }
            }
            return result;
        }

        /// <summary>
        /// Lists all the reserved products
        /// </summary>
        /// <returns></returns>
        [NotMapped]
        [ReportSource]
        [Browsable(false)]
        [JsonIgnore]
        public System.Linq.IQueryable ReservedProducts
        {
            get
            {
                // Reservations of this project, projected onto ReservationView2 for reporting.
                return Asms2DbContext.GetThreadContext().Set<Reservation>().Where(x => x.ProjectId == Id).CreateProjection<ReservationView2>();
            }
        }

        /// <summary>
        /// Lists all locations of all reserved products
        /// </summary>
        /// <returns></returns>
        [NotMapped]
        [ReportSource]
        [Browsable(false)]
        [JsonIgnore]
        public System.Linq.IQueryable ReservationLocations
        {
            // Location rows of this project's reservations, filtered on its Id.
            get => Asms2DbContext.GetThreadContext().Set<ReservationLocationView>().
                Where(x => x.ProjectId == Id);
        }
    }
}
