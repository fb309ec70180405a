/*
 * Form entity that creates a PropertySetTable row with the entered Name and Type inside a fresh
 * context and returns the new row's Id.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Sydevan.Data.Dynamic;
using System;
using Sydevan.Data.Metadata;
using Sydevan.Data;
using System.ComponentModel;
using System.Linq.Expressions;
using Sydevan.Data.Business;
using System.Text.RegularExpressions;
using Sydevan.Asms2.Localization;

namespace Sydevan.Asms2
{
  public abstract class CreatePropertySet : BusinessEntity
  {
    [Display(Name = "resx:propSetName")]
    public virtual string Name { get; set; }
    [Browsable(false)]
    [NotMapped]
    public virtual int Type { get; set; }

    /// <summary>
    /// Registered once per type. Name must start with a letter or underscore and continue with
    /// letters, digits or underscores, ignoring case. Null counts as empty and fails: "stock_2"
    /// passes, "2stock" fails.
    /// </summary>
    static CreatePropertySet() {
       Context.AddValidationRule<CreatePropertySet>( x=> x.Name, x => 
        Regex.IsMatch(x.Name??"", "^[a-z_][a-z_0-9]*$", RegexOptions.IgnoreCase),
        Languages.GetLocalizedString("required", "Required"));
    }

    public override int Save() {
      using(Asms2DbContext context = Asms2DbContext.CreateContext()) {
          var newPropertyset = context.Create<PropertySetTable>(false);
          newPropertyset.Name = Name;
          newPropertyset.Type = Type;
          newPropertyset.Save();
          return newPropertyset.Id;
      }
    }
  }
}
