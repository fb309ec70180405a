/*
 * Saves a new location-type property set named Name and links it as a child of property set 6
 * through a PropertySetSets row with RelType 2. Save returns the new property set's Id rather than
 * an id of this entity.
 */
using System.ComponentModel.DataAnnotations;
using Sydevan.Data.Business;

namespace Sydevan.Asms2
{
  public abstract class CreateLocationType : BusinessEntity
  {
    [Display(Name = "resx:locTypeName")]
    public virtual string Name { get; set; }

    public override int Save() {
      try {
        using(Asms2DbContext context = Asms2DbContext.CreateContext()) {
          var Object = PropertySetTable.CreateLocationType(Name);
          Object.Save();

          var CreateRelation = context.Create<PropertySetSets>(false);
          CreateRelation.Id = 6;
          CreateRelation.ChildId = Object.Id;
          CreateRelation.RelType = 2;
          CreateRelation.Save();
          return Object.Id;
        }
      }
      catch( System.Exception exc ) {
        throw exc;
      }
    }
  }
}
