/*
 * Maps a flat reservation row, combining product and project names with the quantities, onto the
 * Reservation and Project tables. FindExistingId resolves product and project from their names
 * when no ids are given, and finds any other row for the same product and project. Save validates
 * the quantities. A zero reserved quantity deletes the reservation, and then the project if it no
 * longer holds any reservations. Otherwise Save creates or updates the project and the
 * reservation. Delete simply zeroes the quantities and goes through Save.
 */
using Sydevan.Data.Business;
using Sydevan.Data.Metadata;
using System.Security.Cryptography;
using System.Text;
using Sydevan.Asms2.Reservations;
using Newtonsoft.Json;
using System;
using System.Linq;

namespace Sydevan.Asms2.Views;

[View("view_ProjectReservations")]
public abstract class ProjectReservation : BusinessEntity
{
    public abstract int Id { get; set; }
    public abstract int ProductId { get; set; }
    public abstract string ProductName { get; set; }
    public abstract int ProjectId { get; set; }
    public abstract string ProjectName { get; set; }
    public abstract DateTime? ReservationDate { get; set; }
    public abstract int ReservedQuantity { get; set; }
    public abstract int PickedQuantity { get; set; }
    public abstract int UsedQuantity { get; set; }

    /// <summary>
    /// Product is an inner join, so a reservation whose product row is missing is left out. Project
    /// is a left join, so ProjectName and ReservationDate may be null.
    /// </summary>
    public static string GetSql(DbSchema schema)
    {
        return @"select
	a.Id,
	a.ProductId,
	c.Name as ProductName,
	a.ProjectId,
	b.Name as ProjectName,
	b.ReservationDate,
	a.ReservedQuantity,
    a.PickedQuantity,
	a.UsedQuantity
from Reservation a
left join Project b on a.ProjectId = b.Id
inner join Product c on a.ProductId = c.Id";
    }

    /// <summary>
    /// Called by Save when Id is 0. It fills ProductId and ProjectId as side effects.
    /// </summary>
    protected override object FindExistingId()
    {
        if (ProductId == 0)
        {
            if (string.IsNullOrWhiteSpace(this.ProductName))
                throw new InvalidOperationException("Product not found");

            // FirstOrDefault returns 0 when no product has that name, which the following check
            // turns into an error.
            ProductId = Asms2DbContext.GetThreadContext().Set<Product>().Where(x => x.Name == ProductName).Select(x => x.Id).FirstOrDefault();
            if (ProductId == 0)
                throw new InvalidOperationException("Product not found: " + ProductName);
        }

        if (ProjectId == 0)
        {
            if (string.IsNullOrWhiteSpace(ProjectName))
                throw new InvalidOperationException("Project not found");
            // An unknown project name leaves ProjectId at 0 without throwing, so Save will later
            // create a project with that name.
            ProjectId = Asms2DbContext.GetThreadContext().Set<Sydevan.Asms2.Reservations.Project>()
                .Where(x => x.Name == ProjectName).Select(x => x.Id).ToList().FirstOrDefault();
        }

        // With no project there can be no existing reservation to match.
        if (ProjectId == 0)
        {
            return null;
        }

        // Excludes the row's own Id and returns the first other reservation for the same project
        // and product, or null if there is none.
        return Asms2DbContext.GetThreadContext().Set<ProjectReservation>()
            .Where(
                x => x.ProjectId == ProjectId && x.ProductId == ProductId && x.Id != Id)
            .Select(x => (int?)x.Id).FirstOrDefault();
    }

    /// <summary>
    /// Save treats a zero reserved quantity as a request to delete, so this removes the reservation
    /// row and possibly its project.
    /// </summary>
    public override int Delete()
    {
        ReservedQuantity = 0;
        UsedQuantity = 0;
        return Save();
    }

    /// <summary>
    /// Hashes a JSON array with MD5. The 16-byte digest is exactly the size a Guid needs.
    /// ReservationDate?.Date drops the time of day, and only the remaining quantity (reserved minus
    /// used) is hashed.
    /// </summary>
    public override Guid GetCheckSum()
    {
        var crypt = MD5.Create();
        var encoding = UTF8Encoding.UTF8;

        return new Guid(crypt.ComputeHash(encoding.GetBytes(JsonConvert.SerializeObject(new object[] { Id, ProjectId, ProjectId, ReservedQuantity - UsedQuantity, ReservationDate?.Date }))));
    }

    /// <summary>
    /// Always returns 1.
    /// </summary>
    public override int Save()
    {
        if (this.Id == 0)
        {
            // Adopts an existing reservation's Id if FindExistingId finds one. Its exceptions for
            // unknown products come before the quantity checks.
            Id = FindExistingId() as int? ?? 0;
        }

        // Used may not exceed reserved. For example, reserved 5 and used 6 is rejected.
        if (ReservedQuantity < UsedQuantity)
            throw new ArgumentException("The reserved quantity cannot be less then the used quantity");
        if (ReservedQuantity < 0)
            throw new ArgumentException("The reserved quantity cannot be less then 0");
        if (UsedQuantity < 0)
            throw new ArgumentException("The used quantity cannot be less then 0");

        // If Id is still 0 here, nothing is written and Save returns 1.
        if (ReservedQuantity == 0)
        {
            if (this.Id > 0)
            {
                var e = Asms2DbContext.GetThreadContext().Set<Sydevan.Asms2.Reservations.Reservation>().FirstOrDefault(x => x.Id == Id);
                if (e != null)
                {
                    // The project is removed only when no reservation row with its ProjectId
                    // remains.
                    e.Delete();
                    // When we remove a reservation, and there is no more entries, remove the project as well
                    if (!Asms2DbContext.GetThreadContext().Set<Sydevan.Asms2.Reservations.Reservation>().Where(x => x.ProjectId == this.ProjectId).Any())
                    {
                        var project = Asms2DbContext.GetThreadContext().Set<Sydevan.Asms2.Reservations.Project>().Where(x => x.Id == this.ProjectId).FirstOrDefault();
                        if (project != null)
                            project.Delete();
                    }
                }
            }
        }
        else
        {
            Sydevan.Asms2.Reservations.Project project;
            // ProjectId is 0 when no project matched ProjectName, so a new one is created. The
            // date is set only if one was supplied.
            if (ProjectId == 0)
            {
                project = Sydevan.Data.Business.Context.Create<Sydevan.Asms2.Reservations.Project>();
                if (this.ReservationDate.HasValue)
                    project.ReservationDate = this.ReservationDate.Value;
                project.Name = this.ProjectName;
                project.Save();
                // Reads the date back after saving, so this row shows whatever date the saved
                // project holds.
                this.ReservationDate = project.ReservationDate;
                this.ProjectId = project.Id;
            }
            else
            {
                project = Asms2DbContext.GetThreadContext().Set<Sydevan.Asms2.Reservations.Project>().Where(x => x.Id == this.ProjectId).FirstOrDefault();
                if (project == null)
                    throw new ArgumentException("Project Id " + this.ProjectId + " was not found");

                if (this.ReservationDate.HasValue)
                {
                    // The project is saved only when a supplied date differs from its current one.
                    // SaveState is called before the change.
                    if (this.ReservationDate.Value != project.ReservationDate)
                    {
                        project.SaveState();
                        project.ReservationDate = this.ReservationDate.Value;
                        project.Save();
                    }
                }

                // Without a supplied date, the row takes the project's existing date.
                this.ReservationDate = project.ReservationDate;
            }

            if (this.Id == 0)
            {
                var r = Sydevan.Data.Business.Context.Create<Sydevan.Asms2.Reservations.Reservation>();
                r.ProjectId = this.ProjectId;
                r.ProductId = this.ProductId;
                r.ReservedQuantity = this.ReservedQuantity;
                r.UsedQuantity = this.UsedQuantity;
                // Picked is never less than used. For example, used 4 and picked 2 stores 4.
                r.PickedQuantity = Math.Max(UsedQuantity, PickedQuantity);
                r.Save();
                this.Id = r.Id;
            }
            else
            {
                var r = Asms2DbContext.GetThreadContext().Set<Sydevan.Asms2.Reservations.Reservation>().Where(x => x.Id == this.Id).FirstOrDefault();
                if (r == null)
                    throw new ArgumentException("Reservation with id " + this.Id + " was not found");
                // SaveState is called before the quantities are overwritten on an existing row.
                r.SaveState();
                r.ReservedQuantity = this.ReservedQuantity;
                r.UsedQuantity = this.UsedQuantity;
                r.PickedQuantity = Math.Max(UsedQuantity, PickedQuantity);
                r.Save();
            }
        }

        return 1;
    }


}
