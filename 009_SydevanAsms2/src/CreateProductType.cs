/*
 * Form entity for creating a product type. The user picks a parent product from ParentProducts,
 * which lists every property set of type PRODUCT as an Id/Name pair. Save creates a product-type
 * property set named Name and a PropertySetSets row with RelType 2 that links the chosen parent to
 * it, then returns the new Id.
 */
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Sydevan.Data.Business;
using Sydevan.Data.Metadata;

namespace Sydevan.Asms2
{
  public abstract class CreateProductType : BusinessEntity
  {
    [Display(Name = "resx:parentProduct")]
    [Lookup("this:ParentProducts")]
    public virtual int? ProductId { get; set; }

    [Browsable(false)]
    public IEnumerable<LookupItem> ParentProducts {
      get {
        // Queries the thread's context each time the getter is read and materialises the list
        // immediately.
        return Asms2DbContext.GetThreadContext().Set<PropertySetTable>()
          .Where(x => x.Type == PropertySetTable.EntityTypes.PRODUCT).Select(x => new LookupItem() { Id = x.Id, Name = x.Name}).ToList();
      }
    }

    [Display(Name = "resx:productTypeName")]
    public virtual string Name { get; set; }

    public override int Save() {
      try {
        using(Asms2DbContext context = Asms2DbContext.CreateContext()) {
          // ProductId must be chosen. A null value throws InvalidOperationException before
          // anything is saved.
          int parentId = ProductId.Value;
          var Object = PropertySetTable.CreateProductType(Name);
          Object.Save();

          var Relation = context.Create<PropertySetSets>(false);
          Relation.Id = parentId;
          Relation.ChildId = Object.Id;
          Relation.RelType = 2;
          Relation.Save();
          return Object.Id;
        }
      }
      catch( System.Exception exc ) {
        throw exc;
      }
    }
  }
}
