/*
 * Keeps stock as a ledger of signed ItemLocation rows, positive where stock arrives and negative
 * where it leaves, so the stock at a place is the sum of its rows. Move is the main write path. It
 * checks its arguments and the locations, then inside one transaction checks stock and
 * reservations, writes the ledger rows and updates the project's reservation. It then saves,
 * re-checks and commits, and only after that fires the post-event handlers and stamps the product.
 * GetAvailability reads totals and outstanding reservations, and ClearProject and ExecuteProject
 * settle a project's reservations.
 */
using System;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.ComponentModel.DataAnnotations;
using Sydevan.Data.Dynamic;
using Sydevan.Asms2.Reservations;

#nullable enable

namespace Sydevan.Asms2.ItemLocation
{
    /// <summary>
    /// Projection over ItemLocation rows, where each Path attribute maps a property onto a column
    /// or a joined column.
    /// </summary>
    public abstract class ItemLocationView : Sydevan.Data.Dynamic.EntityView<ItemLocation,ItemLocationView>
    {
        public int Id { get; set; }

        public ItemLocationView() {}

        [Path("%_Item")]
        public virtual int? ItemId { get; set; }

        [Path("%_Item.PS%_Product")]
        public virtual int? ProductId { get; set; }

        [Path("PS%_Location" )]
        public virtual int? LocationId { get; set; }

        [Path("P%_Quantity" )]
        public virtual double? Quantity { get; set; }

		public static IQueryable<ItemLocationView> CreateQuery()
		{
			
			// The context is created on each call and is not disposed here, so the returned query
			// can still be enumerated by the caller.
			return DynamicDbContext.CurrentSchema.CreateContext(false).Set<ItemLocation>().CreateProjection<ItemLocationView>();
				
		}
		
		public static ProductAvailability GetAvailability(int productId)
		{
            // Sums every ledger row of the product across all locations, so rows of +10 and -3
            // give a total of 7.
            var total = Asms2DbContext.GetThreadContext().Set<ItemLocation>().CreateProjection<ItemLocationView>().Where(x => x.ProductId == productId).Sum(x => x.Quantity) ?? 0;
			// Outstanding reservation is ReservedQuantity minus UsedQuantity summed over the
			// product's reservations; the cast to int? makes an empty set give null and then 0.
			var reserved = Asms2DbContext.GetThreadContext()
				.Set<Reservation>()
				.Where(x => x.ProductId == productId)
				.Sum(x => (int?)(x.ReservedQuantity - x.UsedQuantity)) ?? 0;

			// Total is a double sum and is truncated by the int cast.
			return new ProductAvailability {Total = (int) total, Reserved = (int) reserved};
		}

        /// <summary>
        /// Throws when the location holds less than quantity, and for a positive non-move request
        /// also checks that the item's stock outside other projects' reservations covers it;
        /// quantity 0 is used after saving to detect a negative balance.
        /// </summary>
        private static void CheckQuantity(Asms2DbContext context, int locationId, int itemId, int productId, int quantity, int? projectId, bool ismove = false, bool ignoreReservations = false)
		{
			var itemLocations = context.Set<ItemLocation>();

			int totalInLocation = GetQuantity(locationId, itemId, context);
				
			// For example, 3 on hand against a request of 5 fails here; with quantity 0 this fails
			// only when the balance is already negative.
			if (totalInLocation < quantity)
			{
				string locationName = String.Empty;
				// The name is only for the message, so a lookup failure falls back to the id; if
				// no row matches, the name is null and prints as empty.
				try
				{
					locationName = context.Set<Location>().Where(l => l.Id == locationId).Select(x => x.Name).FirstOrDefault();
				}
				catch
				{
					locationName = locationId.ToString();
				}
				if (quantity == 0)
				{
					throw new InvalidOperationException(
						Sydevan.Asms2.Localization.Languages.GetLocalizedString("errorNegativeQuantity", "") + " (" + totalInLocation + ") " + Sydevan.Asms2.Localization.Languages.GetLocalizedString("inLocation", "") + " " + locationName);
				}
				throw new InvalidOperationException(
					Sydevan.Asms2.Localization.Languages.GetLocalizedString("errorNotEnoughQuantity", "") + " (" + totalInLocation + " " + Sydevan.Asms2.Localization.Languages.GetLocalizedString("versus", "") + " " + quantity + ") " + Sydevan.Asms2.Localization.Languages.GetLocalizedString("inLocation", "") + " " +
					locationName);
			}
			else if (quantity > 0 && !ismove  && !ignoreReservations)
			{
				// The project's own outstanding reservations dated before tomorrow are tried
				// first; if they cover the request, no further check is made.
				if (projectId.HasValue)
				{
					var projectReservation =
						context.Set<Reservation>()
							.Where(x => x.ProjectId == projectId.Value && 
								x.ProductId == productId && 
								x.ReservationDate < DbFunctions.AddDays(DateTime.Now, 1)).Rewrite().Sum(x => (int?)(x.ReservedQuantity - x.UsedQuantity)) ??
						0;

					if (projectReservation >= quantity)
					{
						return;
					}
				}

				// Stock here is the item's sum over all locations, not only the source.
				var allStock = itemLocations.Where(x => x.ItemId == itemId).Select(x => x.Quantity).Rewrite().Sum()??0;

				
				// Reservations of other projects only; with no project the filter compares against
				// 0. For example, stock 10, others reserved 6 and request 5 gives 10-6-5 = -1,
				// which throws.
				var allReserved =
					context.Set<Reservation>().Where(
						x => x.ProjectId != (projectId ?? 0) && x.ProductId == productId && x.ReservationDate < DbFunctions.AddDays(DateTime.Now, 1)).Rewrite().Sum(x => (int?)(x.ReservedQuantity-x.UsedQuantity))??0;

				if(allStock - allReserved - quantity < 0)
					throw new InvalidOperationException(Sydevan.Asms2.Localization.Languages.GetLocalizedString("itemsReserved", ""));
			}
		}

        public static int GetQuantity(int locationId, int itemId, Asms2DbContext context = null)
        {
            // Falls back to the thread's shared context when none is passed in.
            return (context ?? Asms2DbContext.GetThreadContext()).Set<ItemLocation>().Where(x => x.Location == locationId && x.ItemId == itemId)
                .Select(x => x.Quantity).Rewrite().Sum() ?? 0;
        }

		/// <summary>
		/// Releases a project's unused reservations by lowering each ReservedQuantity to its
		/// UsedQuantity and deleting those left at zero. It returns the SaveChanges count, or the
		/// project's Delete result when the configuration flag is set.
		/// </summary>
		public static int ClearProject(int projectId)
		{
			using (var context = Asms2DbContext.CreateContext())
			{
				// Only reservations that still hold unused quantity are touched.
				foreach (var reservation in context.Set<Reservation>().Where(x => x.ProjectId == projectId && x.ReservedQuantity > x.UsedQuantity))
				{
					context.Entry(reservation).State = System.Data.Entity.EntityState.Unchanged;
					reservation.ReservedQuantity = reservation.UsedQuantity;

					// A reservation that was never used would sit at zero, so it is removed
					// instead.
					if (reservation.ReservedQuantity == 0)
					{
						context.Entry(reservation).State = System.Data.Entity.EntityState.Deleted;
					}
				}

                var result = context.SaveChanges();
                if (ASMS2.Common.ConfigManager.BCR_DELETE_PROJECT_ON_FINISH)
                {
                    return context.Find<Project>(projectId).Delete();
                }
                return result;
			}
		}

		public static int ExecuteProject(int projectId, int locationId)
		{
			using (var context = Asms2DbContext.CreateContext())
			{ 
				
				// Each reservation with more picked than used has the difference removed from
				// locationId. Because the destination is null, Move records it as used.
				foreach (var reservation in context.Set<Reservation>().Where(x => x.ProjectId == projectId && x.PickedQuantity > x.UsedQuantity))
				{
					// Each Move opens its own context and transaction, so moves that finished stay
					// committed if a later one throws.
					Move(locationId,
						ItemView.FindByProductId(reservation.ProductId),
						reservation.PickedQuantity - reservation.UsedQuantity, 
						null,
						null,
						projectId,
						false,
						false,
						false);
				}

				return (context.SaveChanges());
			}
		}

#nullable disable

        /// <summary>
        /// With only a source it removes (consumes) stock, with only a destination it adds stock,
        /// and with both it moves stock. It returns 1 on success and throws on any failure.
        /// </summary>
        public static int Move(int? srcLocationId, ItemView item, int quantity, int? destLocationId, string userId, int? projectId = null, bool acceptLockedLocation = false, bool ignoreReservations = false, bool fromSync = false)
		{
			if (item == null)
			{
				throw new ArgumentException(Sydevan.Asms2.Localization.Languages.GetLocalizedString("errorItemNull", ""));
			}

			if (quantity <= 0)
			{
				throw new ArgumentException(Sydevan.Asms2.Localization.Languages.GetLocalizedString("invalidQuantity", ""));
			}

			if (srcLocationId == null && destLocationId == null)
			{
				throw new ArgumentException(Sydevan.Asms2.Localization.Languages.GetLocalizedString("errorSpecifyLocation", ""));
			}

			// Source and destination must differ, since a move onto itself would write two rows
			// that cancel out.
			if (srcLocationId != null && destLocationId != null && srcLocationId.Value == destLocationId.Value)
			{
				throw new ArgumentException(Sydevan.Asms2.Localization.Languages.GetLocalizedString("errorSpecifyDifferentLocation", ""));
			}

			if (srcLocationId.HasValue)
			{
				LocationView.CheckLocked(srcLocationId.Value, acceptLockedLocation);
			}

			if (destLocationId.HasValue)
			{
                // The destination's check is told whether the stock belongs to a project.
                LocationView.CheckAcceptsProducts(destLocationId.Value, projectId != null);
				LocationView.CheckLocked(destLocationId.Value, acceptLockedLocation);
			}

			// Project stock must come out of a location; a project-only addition is refused.
			if (projectId != null && destLocationId != null && srcLocationId == null)
			{
				throw new ArgumentException(Sydevan.Asms2.Localization.Languages.GetLocalizedString("errorProjectIdAdd", ""));
			}

			using (var context = Asms2DbContext.CreateContext())
			{
                // The ledger rows and the reservation change commit together; an exception before
                // Commit leaves the transaction uncommitted when it is disposed.
                using (var transaction = context.Database.BeginTransaction(System.Data.IsolationLevel.ReadCommitted))
                {
                    if (srcLocationId != null)
                    {
						// A plain move with no project checks stock only (ismove true); project
						// moves and removals also check reservations.
						if(destLocationId != null && projectId == null)
						{
							//Move ignores reservations
							CheckQuantity(context, srcLocationId.Value, item.Id, item.ProductId, quantity, projectId, ismove:true, ignoreReservations);
						}
						else
						{
							CheckQuantity(context, srcLocationId.Value, item.Id, item.ProductId, quantity, projectId, false, ignoreReservations);
						}

						var itemLocation = context.AddNew<ItemLocation>();
                        itemLocation.ItemId = item.Id;
                        itemLocation.User = userId;
                        itemLocation.Location = srcLocationId.Value;
                        // The source side is recorded as a negative row.
                        itemLocation.Quantity = -quantity;

						if (projectId != null)
						{
							// A project keeps one reservation per product; the first match is
							// updated.
							var reservation = context.Set<Reservation>().FirstOrDefault(x => x.ProjectId == projectId && x.ProductId == item.ProductId);

                            if (reservation == null)
                            {
                                // Without a reservation, one is created with Picked and Reserved
                                // equal to quantity, and Used equal to quantity only for a
                                // removal. If automatic reservations are disabled, the throw
                                // undoes it all.
                                reservation = context.AddNew<Reservation>();
								reservation.ProjectId = (int) projectId;
								reservation.ProductId = item.ProductId;
								reservation.PickedQuantity = quantity;

                                if (!destLocationId.HasValue)
                                    reservation.UsedQuantity = quantity;

                                reservation.ReservedQuantity = quantity;

                                if (ASMS2.Common.ConfigManager.DisableAutomaticReservations)
                                    throw new InvalidOperationException("Reservation not found!");
							}
							else
                            {
                                context.Entry(reservation).State = System.Data.Entity.EntityState.Modified;

								int quantityToCheck = 0;
								// Moving to a destination counts as picking, and removing counts
								// as using, which also raises Picked to at least Used. For
								// example, with reserved 5 and picked 2, a move of 4 gives picked
								// 6, which exceeds 5, so Reserved grows to 6 or the call throws.
								if (destLocationId != null)
								{
									reservation.PickedQuantity = reservation.PickedQuantity + quantity;
									quantityToCheck = reservation.PickedQuantity;
								}
								else
								{
									reservation.UsedQuantity = reservation.UsedQuantity + quantity;
									quantityToCheck = reservation.UsedQuantity;
									if (reservation.PickedQuantity < reservation.UsedQuantity)
										reservation.PickedQuantity = reservation.UsedQuantity;
								}

								if (quantityToCheck > reservation.ReservedQuantity)
								{
									reservation.ReservedQuantity = quantityToCheck;
                                    if (ASMS2.Common.ConfigManager.DisableAutomaticReservations)
                                        throw new InvalidOperationException("Reservation exceeded!");
                                }
                            }
						}
					}

					if (destLocationId != null)
					{
						var itemLocation = context.AddNew<ItemLocation>();
                        itemLocation.ItemId = item.Id;
                        itemLocation.User = userId;
                        itemLocation.Location = destLocationId.Value;
                        itemLocation.Quantity = quantity;
					}
					// Saved before the re-check so that the new negative row is part of the sum.
					context.SaveChanges();

					if (destLocationId == null)
					{
						// Quantity 0 skips the reservation branch and throws only if the source
						// balance went below zero.
						CheckQuantity(context, srcLocationId.Value, item.Id, item.ProductId, 0, projectId, ismove:false);
					}

					if (destLocationId.HasValue)
					{
						// A unique product's item may total at most 1 across all locations once
						// the addition is in place.
						if (item.IsUnique)
						{
							var totalItemQuantity =
								context.Set<ItemLocation>().Where(x => x.ItemId == item.Id)
									.Select(x => x.Quantity)
									.Rewrite()
									.Sum() ?? 0;

							if (totalItemQuantity > 1)
							{
								throw new InvalidOperationException("Invalid total quantity " + totalItemQuantity + " for unique product with id " + item.ProductId);
							}
						}
					}

					transaction.Commit();
				}
				// The handlers run after the commit and outside the transaction, so a failure in
				// them does not undo the stock change.
				if (srcLocationId != null)
				{
					if (destLocationId != null)
					{
						Asms2.Triggers.PostEventHandlers.MoveStock(fromSync, srcLocationId.Value, destLocationId.Value, item.ProductId, quantity);
					}
					else
					{
						Asms2.Triggers.PostEventHandlers.RemoveStock(fromSync, srcLocationId.Value, item.ProductId, quantity, projectId);	
					}
				}
				else if (destLocationId != null)
				{
					Asms2.Triggers.PostEventHandlers.AddStock(fromSync, destLocationId.Value, item.ProductId, quantity);
				}

				// UpdateStock is called in every mode, after the mode-specific handler.
				Asms2.Triggers.PostEventHandlers.UpdateStock(fromSync, srcLocationId, destLocationId, item.ProductId, quantity, projectId);
				   
			}
            // Stamping UpdatedAt is best effort, and any failure in it is swallowed so the move
            // still returns 1.
            try
            {
                var product = Asms2DbContext.GetThreadContext().Find<Product>(item.ProductId);
                product.UpdatedAt = DateTime.Now;
                product.Save();
            }
            catch
            {

            }

            return 1;
		}

#nullable restore
    }
} 
