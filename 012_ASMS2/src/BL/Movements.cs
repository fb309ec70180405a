/*
 * Records stock movements of products and items between locations, then writes matching audit
 * entries. RegisterProductLocationMovements is the entry point that maps a movement code to
 * MoveOut, MoveIn or MoveOutAndIn, or drives the item-location mover itself. Each move resolves
 * the item, truncates the float quantity to an int and calls ItemLocationView.Move. Failures are
 * logged and rethrown, so audit entries are written only after a move succeeds. A transfer writes
 * two linked entries, and PalletAction adds pallets to or removes them from locations.
 */
using System;
using Sydevan.Asms2;
using Sydevan.Asms2.ItemLocation;
using ASMS2.BO;
using ASMS2.Common;
using ASMS2.BO.EF;
using ASMS2.DAL;
using ASMS2.BO.Generic;
using ASMS2.Licensing;

namespace ASMS2.BL
{
    public class Movements
    {
        private static DAL.ASMS2DALWithCache dal = DAL.ASMS2DALWithCache.Instance;

        /// <summary>
        /// A positive ItemId selects that exact item. Otherwise an item is looked up by product.
        /// </summary>
        public static bool MoveOut(int ProductId, int ItemId, int LocationId, string UserId, float Quantity, string OrderRef)
        {
            bool returnVal = false;

            var item = ItemId>0?ItemView.FindByItemId(ItemId): ItemView.FindByProductId(ProductId);

            try
            {
                // The order reference is parsed into a project id, which is passed to the move.
                var projectId = Sydevan.Asms2.Reservations.Project.ParseProjectId(OrderRef);

                // A null target means stock only leaves LocationId. The cast truncates, so a
                // quantity of 2.9 moves 2.
                ItemLocationView.Move(LocationId, item, (int)Quantity, null, UserId, projectId, false, false, false);
                returnVal = true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                throw ex;
            }

            // This point is reached only when Move succeeded, because the catch rethrows. Result
            // in the payload is therefore true here.
            var cache_product = Sydevan.Data.Cache.CacheFactory.Get<Sydevan.Asms2.Product>(ProductId);

            var Entry = new AuditEntry
            {
                EventSource = AuditEventSource.Asms2,
                EntryType = AuditEntryType.ProductMoveOut,
                LocationId = LocationId,
                LocationName = Sydevan.Data.Cache.CacheFactory.Get<Sydevan.Asms2.Location>(LocationId).Name,
                ProductId = ProductId,
                ProductName = cache_product.Name,
                ProductTypeId = cache_product.TypeId,
                ProductTypeName = cache_product.TypeName,
                Author = UserId,
                PayloadAsObject = new
                {
                    Quantity = Quantity,
                    ProductionOrder= OrderRef,
                    Result = returnVal
                }
            };
            // The audit write is fire-and-forget, so the caller's result does not depend on it.
            Audit.AddAsync(Entry);

            return returnVal;
        }

        /// <summary>
        /// Incoming stock has no source location. The item is always looked up by product, and no
        /// item id is taken.
        /// </summary>
        public static bool MoveIn(int ProductId, int LocationId, string UserId, float Quantity, string OrderRef)
        {
            bool returnVal = false;

            var item = ItemView.FindByProductId(ProductId,true);

            try
            {
                ItemLocationView.Move(null, item, (int)Quantity, LocationId, UserId);
                returnVal = true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                throw;
            }

            var Entry = new AuditEntry
            {
                EventSource = AuditEventSource.Asms2,
                EntryType = AuditEntryType.ProductMoveIn,
                LocationId = LocationId,
                LocationName = Sydevan.Data.Cache.CacheFactory.Get<Sydevan.Asms2.Location>(LocationId).Name,
                ProductId = ProductId,
                Author = UserId,
                Quantity=(int)Quantity
            };

            var cache_product = Sydevan.Data.Cache.CacheFactory.Get<Sydevan.Asms2.Product>(ProductId);
            Entry.ProductName= cache_product.Name;
            Entry.ProductTypeId = cache_product.TypeId;
            Entry.ProductTypeName = cache_product.TypeName;

            Entry.PayloadAsObject = new
            {
                Quantity = Quantity,
                ProductionOrder=OrderRef,
                Result = returnVal
            };

            Audit.AddAsync(Entry);

            return returnVal;
        }

        /// <summary>
        /// One Move call takes the stock from the source location to the target, so both sides
        /// change together. Two audit entries are then written and linked.
        /// </summary>
        public static bool MoveOutAndIn(int ProductId, int ItemId, int FromLocationId, int ToLocationId, string UserId, float Quantity, string OrderRef)
        {
            bool returnVal = false;

            var item =  ItemId>0? ItemView.FindByItemId(ItemId): ItemView.FindByProductId(ProductId);

            try
            {
                ItemLocationView.Move(FromLocationId, item, (int)Quantity, ToLocationId, UserId);
                returnVal = true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                throw ex;
            }

            var FromEntry = new AuditEntry
            {
                EventSource = AuditEventSource.Asms2,
                EntryType = AuditEntryType.ProductMoveOut,
                LocationId = FromLocationId,
                LocationName = Sydevan.Data.Cache.CacheFactory.Get<Sydevan.Asms2.Location>(FromLocationId).Name
            };

            // Product details come from the resolved item's ProductId, not the parameter. A caller
            // that passes only an item id still gets correct product data in both entries.
            var cache_product = Sydevan.Data.Cache.CacheFactory.Get<Sydevan.Asms2.Product>(item.ProductId);
            FromEntry.ProductId = cache_product.Id;
            FromEntry.ProductName = cache_product.Name;
            FromEntry.ProductTypeName = cache_product.TypeName;
            FromEntry.ProductTypeId = cache_product.TypeId;

            FromEntry.Author = UserId;
            FromEntry.Quantity = (int)Quantity;

            FromEntry.PayloadAsObject = new
            {
                Quantity = Quantity,
                ProductionOrder=OrderRef,
                ItemId=ItemId,
                Result = returnVal
            };

            // Unlike the other writes, this one is synchronous, because its id is needed as
            // ParentId of the incoming entry that follows.
            var parent = Audit.Add(FromEntry);

            var ToEntry = new AuditEntry
            {
                ParentId = parent?.Id,
                EventSource = AuditEventSource.Asms2,
                EntryType = AuditEntryType.ProductMoveIn,
                LocationId = ToLocationId,
                LocationName = Sydevan.Data.Cache.CacheFactory.Get<Sydevan.Asms2.Location>(ToLocationId).Name
            };


            ToEntry.Author = UserId;
            ToEntry.ProductId = cache_product.Id;
            ToEntry.ProductName= cache_product.Name;
            ToEntry.ProductTypeId = cache_product.TypeId;
            ToEntry.ProductTypeName = cache_product.TypeName;
            ToEntry.Quantity = (int)Quantity;


            ToEntry.PayloadAsObject = new
            {
                Quantity = Quantity,
                ProductionOrder=OrderRef,
                ItemId = ItemId,
                Result = returnVal
            };

           

            Audit.AddAsync(ToEntry);

            return returnVal;
        }


        /// <summary>
        /// The codes are "O" for out and "I" for in. Any other value, including null, means a
        /// transfer from oldLocationId to newLocationId.
        /// </summary>
        public static bool RegisterProductLocationMovements(string inOutMovement, int productId, int itemId, int oldLocationId, int newLocationId, string userId, float quantity, string orderRef)
        {
            try
            {
                var actualProductId = productId;
                // With no product id but an item id, the product is looked up from the item. A
                // failed lookup leaves 0.
                if (productId == 0 && itemId > 0)
                {
                    actualProductId = Asms2Database.GetProductIdByItemId(itemId) ?? 0;

                }

                bool returnVal = false;

                if (inOutMovement == "O")
                {
                    returnVal = MoveOut(actualProductId, itemId, oldLocationId, userId, quantity, orderRef);

                }
                else if (inOutMovement == "I")
                {
                    // MoveIn takes no item id, so an incoming move always works by product.
                    returnVal = MoveIn(actualProductId, newLocationId, userId, quantity, orderRef);

                }
                else
                {
                    returnVal = MoveOutAndIn(actualProductId, itemId, oldLocationId, newLocationId, userId, quantity, orderRef);
                }

                return returnVal;
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// Codes here are "+" for in, "-" for out, anything else for a transfer. LocationId is the
        /// source or target location, and targetLocationId is the transfer target. No audit
        /// entry is written on this path.
        /// </summary>
        public static void RegisterProductLocationMovements(string InOutMovement, int productId, int LocationId, string userId, float quantity, string orderRef, int targetLocationId)
        {
            // Both checks run before any lookup, so an empty code or a zero location fails without
            // touching stock.
            if (string.IsNullOrWhiteSpace(InOutMovement))
                throw new Exception("Error");

            if (LocationId == 0)
                throw new Exception("Error");

            // The product lookup gets true only for incoming stock.
            var item = ItemView.FindByProductId(productId, InOutMovement == "+");

            if (InOutMovement == "+")
            {
                try
                {
                    ItemLocationView.Move(null, item, (int)quantity, LocationId, userId);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                    throw ex;
                }
            }
            else if (InOutMovement == "-")
            {
                try
                {
                    var projectId = Sydevan.Asms2.Reservations.Project.ParseProjectId(orderRef);

                    ItemLocationView.Move(LocationId, item, (int)quantity, null, userId, projectId, false, false, false);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                    throw ex;
                }
            }
            else
            {
                try
                {
                    var projectId = Sydevan.Asms2.Reservations.Project.ParseProjectId(orderRef);
                    ItemLocationView.Move(LocationId, item, (int)quantity, targetLocationId, userId, projectId, false, false, false);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                    throw ex;
                }
            }
        }

        /// <summary>
        /// "+" adds the pallet to the location. Any other action, including null, removes it.
        /// </summary>
        public static void PalletAction(string action, int locationId, int palletId)
        {
            if (action == "+")
            {
                LocationView.AddPalletToLocation(locationId, palletId);
            }
            else
            {
                LocationView.RemovePalletFromLocation(locationId, palletId);
            }

        }
    }
}
