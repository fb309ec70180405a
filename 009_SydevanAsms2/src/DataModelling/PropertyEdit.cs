/*
 * Backs the editor for one property definition of a property set. Get builds an instance from the
 * cached property row, the property set it is viewed from, its labels and its validation-rule
 * rows. The static constructor registers read-only, visibility and validation rules with Context,
 * and these switch fields on and off by the chosen data type. Expression fields are checked by
 * running them through Context.Evaluator against an empty entity of PropertySet, so PropertySet
 * must be assigned first. A static, case-insensitive set of reserved names, seeded from the cache
 * when the type loads and extendable through AddInvalidName, stops new properties from reusing
 * names.
 */
using ASMS2.Common;
using Sydevan.Asms2.DataModelling;
using Sydevan.Asms2.Localization;
using Sydevan.Data;
using Sydevan.Data.Business;
using Sydevan.Data.Cache;
using Sydevan.Data.Dynamic;
using Sydevan.Data.Metadata;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Resources;
using System.Text.RegularExpressions;

namespace Sydevan.Asms2.DataModelling
{
    /// <summary>
    /// Instances are meant to come from Get, the only place that fills PropertySet and IsInherited;
    /// a PropertyEdit made any other way has a null PropertySet, which the expression validators
    /// and LicenseCondition dereference.
    /// </summary>
    public  class PropertyEdit : BusinessEntity
    {
        /// <summary>
        /// Zero or less marks a property not yet saved; the read-only rules in the static
        /// constructor lock Name, Type, LookupTableId and ReferencedPropertySetId as soon as Id is
        /// above zero.
        /// </summary>
        [ReadOnly(true)]
        [Display(Name = "resx:id", Order = 1)]
        public virtual int Id { get; set; }

        /// <summary>
        /// The lookup key points at the Owners member below, which lists every cached property set
        /// by id and name.
        /// </summary>
        [ReadOnly(true)]
        [Lookup("this:Owners")]
        [Display(Name = "resx:owner", Order = 2)]
        public virtual int? PropertySetId { get; set; }

        /// <summary>
        /// Set only in Get: true when the property set the editor was opened for differs from the
        /// set that owns the property; CanEdit then returns false.
        /// </summary>
        [ReadOnly(true)]
        [Display(Name = "resx:isInherited", Order = 3)]
        public bool IsInherited { get; private set; }

        [Display(Name = "resx:name", Order = 4)]
        public virtual string Name { get; set; }

        [Lookup("this:DataTypes")]
        [Display(Name = "resx:dataType", Order = 5)]
        public virtual string Type { get; set; }

        /// <summary>
        /// Get fills this from the stored row's Decimals value; a visibility rule shows it only for
        /// the decimal type, where it must not be negative.
        /// </summary>
        [Display(Name = "resx:precision", Order = 6)]
        [Path("Decimals")]
        public virtual int? Precision { get; set; }

        /// <summary>
        /// Shown and required (id above zero) only when Type is LK; the choices come from
        /// LookupTables.
        /// </summary>
        [Lookup("this:LookupTables")]
        [Display(Name = "resx:lookupTable", Order = 6)]
        public virtual int? LookupTableId { get; set; }

        /// <summary>
        /// Shown and required only for the PS type; for FK properties the PropertySets lookup lists
        /// every set rather than only Normal ones.
        /// </summary>
        [Lookup("this:PropertySets")]
        [Display(Name = "resx:propertySet", Order = 6)]
        public virtual int? ReferencedPropertySetId { get; set; }

        [Display(Name = "resx:seqNumber", Order = 7)]
        public virtual int? SeqNb { get; set; }

        [Display(Name = "resx:expression", Order = 8)]
        [PropertyMetadata(Editor = PropertyEditor.MultilineText)]
        public virtual string Expression { get; set; }

        [Display(Name = "resx:defValue", Order = 9)]
        [PropertyMetadata(Editor = PropertyEditor.MultilineText)]
        public virtual string DefaultValue { get; set; }

        [Display(Name = "resx:hideExpression", Order = 10)]
        [PropertyMetadata(Editor = PropertyEditor.Expression)]
        public virtual string HideExpression { get; set; }

        [Display(Name = "resx:readOnlyExpression", Order = 11)]
        [PropertyMetadata(Editor = PropertyEditor.Expression)]
        public virtual string ReadOnlyExpression { get; set; }

        [Display(Name = "Validations/Validation expression", GroupName = "Validations", Order = 10)]
        [PropertyMetadata(Editor = PropertyEditor.MultilineText)]
        public virtual string ValidationExpression { get; set; }

        [Display(Name = "Validations/Regular expression", GroupName = "Validations", Order = 11)]
        public virtual string RegularExpression { get; set; }

        [Display(Name = "Validations/Required", GroupName = "Validations", Order = 12)]
        public virtual bool Required { get; set; }

        [Display(Name = "Validations/Min value", Order = 13)]
        public virtual decimal? MinValue { get; set; }

        [Display(Name = "Validations/Max value", GroupName = "Validations", Order = 14)]
        public virtual int? MaxValue { get; set; }

        [Display(Name = "Validations/Min length", GroupName = "Validations", Order = 15)]
        public virtual int? MinLength { get; set; }

        [Display(Name = "Validations/Max length", GroupName = "Validations", Order = 16)]
        public virtual int? MaxLength { get; set; }

        /// <summary>
        /// Loaded from a defaultfolder validation-rule row and shown only for the url type.
        /// </summary>
        [Display(Name = "Default Folder", Order = 17)]
        [PropertyMetadata(Editor = PropertyEditor.Folder)]
        public virtual string DefaultFolder { get; set; }

        [Display(Name = "File Filter" , Order = 18)]
        public virtual string FileFilter { get; set; }

        [Display(Name = "License Condition", Order = 19)]
        public virtual string LicenseCondition
        {
            get
            {
                // The key is built from the owning set's kind, the column name P{Id}_{Name}; e.g.
                // property 7 named color in a Product set asks for Table.dbo.Product.P7_color. New
                // properties and other set kinds get the literal "True".
                if (!IsNew && this.PropertySet.Type == PropertySetType.Product)
                {
                    return FeatureManager.GetFeatureCondition("Table.dbo.Product.P" + this.Id.ToString() + "_" + this.Name);
                }
                else if (!IsNew && this.PropertySet.Type == PropertySetType.LocationInstance)
                {
                    return FeatureManager.GetFeatureCondition("Table.dbo.Location.P" + this.Id.ToString() + "_" + this.Name);
                }
                else
                    return "True";
            }
        }

        [Display(Name = "UniqueGroups", Order = 20)]
        public virtual string UniqueGroups { get; set; }

        /// <summary>
        /// The property set the editor works in, which is not always the owner; used to create a
        /// blank entity for evaluating expressions and, in LicenseCondition, to read the set kind.
        /// </summary>
        private PropertySetTable PropertySet
        {
            get;
            set;
        }


        /// <summary>
        /// Registers the per-property rules once per type; in the three-argument validation form
        /// the first lambda decides whether the rule applies and the second is the check, so e.g.
        /// Precision is validated only when Type is decimal.
        /// </summary>
        static PropertyEdit()
        {
            Context.AddReadOnlyRule<PropertyEdit>(x => x.Name, x => x.Id > 0);
            Context.AddReadOnlyRule<PropertyEdit>(x => x.ReferencedPropertySetId, x => x.Id > 0);
            Context.AddReadOnlyRule<PropertyEdit>(x => x.LookupTableId, x => x.Id > 0);

            // Names must look like identifiers, ignoring case: "_size2" passes, "2size" and
            // "my-size" fail; null is treated as empty and so fails.
            Context.AddValidationRule<PropertyEdit>(x => x.Name, x => Regex.IsMatch(x.Name ?? "", "^[a-z_][a-z_0-9]*$", RegexOptions.IgnoreCase));
            Context.AddValidationRule<PropertyEdit>(x => x.Name, x => x.ValidateName(), "This property name is reserved!");

            // Only applies when a type is set; picking bit, date or shortstring shows this
            // message.
            Context.AddValidationRule<PropertyEdit>(x => x.Type, x => !string.IsNullOrWhiteSpace(x.Type), x => !Obsolete.Contains(x.Type), "This datatype is not used anymore in ASMS2. Please change it");

            Context.AddValidationRule<PropertyEdit>(x => x.Type, x => !string.IsNullOrWhiteSpace(x.Type), "Required");

            Context.AddValidationRule<PropertyEdit>(x => x.Type, x => !string.IsNullOrWhiteSpace(x.Type), "Required");
            Context.AddReadOnlyRule<PropertyEdit>(x => x.Type, x => x.Id > 0);

            Context.AddVisibilityRule<PropertyEdit>(x => x.Precision, x => x.Type == "decimal");
            Context.AddValidationRule<PropertyEdit>(x => x.Precision, x => x.Type == "decimal", x => x.Precision >= 0);

            // Refs holds only "PS", so the referenced set is shown and must be above zero only for
            // that type.
            Context.AddVisibilityRule<PropertyEdit>(x => x.ReferencedPropertySetId, x => Refs.Contains(x.Type));
            Context.AddValidationRule<PropertyEdit>(x => x.ReferencedPropertySetId, x => Refs.Contains(x.Type), x => x.ReferencedPropertySetId > 0, "Required");

            // Formula properties hide the read-only and default fields and instead require a
            // non-blank Expression.
            Context.AddVisibilityRule<PropertyEdit>(x => x.ReadOnlyExpression, x => x.Type != "formula");
            Context.AddVisibilityRule<PropertyEdit>(x => x.DefaultValue, x => x.Type != "formula");
            Context.AddValidationRule<PropertyEdit>(x => x.Expression, x => x.Type == "formula", x => !string.IsNullOrWhiteSpace(x.Expression), "Required");

            Context.AddVisibilityRule<PropertyEdit>(x => x.LookupTableId, x => x.Type == "LK");
            Context.AddValidationRule<PropertyEdit>(x => x.LookupTableId, x => x.Type == "LK", x => x.LookupTableId > 0, "Required");

            Context.AddVisibilityRule<PropertyEdit>(x => x.RegularExpression, x => x.Type == "string");

            Context.AddVisibilityRule<PropertyEdit>(x => x.MinLength, x => x.Type == "string");
            Context.AddVisibilityRule<PropertyEdit>(x => x.MaxLength, x => x.Type == "string");


            Context.AddVisibilityRule<PropertyEdit>(x => x.MinValue, x => Numerics.Contains(x.Type));
            Context.AddVisibilityRule<PropertyEdit>(x => x.MaxValue, x => Numerics.Contains(x.Type));

            Context.AddValidationRule<PropertyEdit>(x => x.RegularExpression, x => !string.IsNullOrWhiteSpace(x.RegularExpression), x => Regex.Match("", x.RegularExpression) != null);

            // Each expression field goes through its Validate method below, which evaluates it
            // against a blank entity of PropertySet.
            Context.AddValidationRule<PropertyEdit>(x => x.Expression, x => x.ValidateExpression(), "Invalid Expression");
            Context.AddValidationRule<PropertyEdit>(x => x.DefaultValue, x => x.ValidateDefaultValue(), "Invalid Expression");
            Context.AddValidationRule<PropertyEdit>(x => x.ReadOnlyExpression, x => x.ValidateReadOnlyExpression(), "Invalid Expression");
            Context.AddValidationRule<PropertyEdit>(x => x.HideExpression, x => x.ValidateHideExpression(), "Invalid Expression");
            Context.AddValidationRule<PropertyEdit>(x => x.ValidationExpression, x => x.ValidateValidationExpression(), "Invalid Expression");

            // The paired rules put the same min/max check on both fields so the message appears on
            // whichever one the user edits; a null on either side passes.
            Context.AddValidationRule<PropertyEdit>(x => x.MaxLength, x => x.Type == "string", x => x.MaxLength == null || x.MinLength == null || x.MaxLength >= x.MinLength, "Max Length can't be smaller than Min Length");
            Context.AddValidationRule<PropertyEdit>(x => x.MinLength, x => x.Type == "string", x => x.MaxLength == null || x.MinLength == null || x.MaxLength >= x.MinLength, "Min Length can't be bigger than Max Length");

            Context.AddValidationRule<PropertyEdit>(x => x.MaxValue, x => Numerics.Contains(x.Type), x => x.MaxValue == null || x.MinValue == null || x.MaxValue >= x.MinValue, "Max Value can't be smaller than Min Value");
            Context.AddValidationRule<PropertyEdit>(x => x.MinValue, x => Numerics.Contains(x.Type), x => x.MaxValue == null || x.MinValue == null || x.MaxValue >= x.MinValue, "Min Value can't be bigger than Max Value");

            // The folder and file-filter fields are shown only for url properties.
            Context.AddVisibilityRule<PropertyEdit>(x => x.DefaultFolder, x => x.Type == "url");
            Context.AddVisibilityRule<PropertyEdit>(x => x.FileFilter, x => x.Type == "url");
        }

        /// <summary>
        /// Saved properties skip the check so their existing names stay valid; a new one fails if
        /// its name is in the reserved set, which ignores case, so "Name" or "ID" are rejected as
        /// well.
        /// </summary>
        private bool ValidateName()
        {
            if (this.Id > 0)
                return true;

            else
                return !InvalidPropertyNames.Contains(this.Name);
        }

        /// <summary>
        /// Types that get the min/max value fields and their ordering checks.
        /// </summary>
        private static readonly HashSet<string> Numerics = new HashSet<string> { "int", "bigint", "double", "decimal" };
        private static readonly HashSet<string> Refs = new HashSet<string> { "PS" };
        /// <summary>
        /// Types still stored but refused by the Type validation rule.
        /// </summary>
        private static readonly HashSet<string> Obsolete = new HashSet<string> { "bit", "date", "shortstring" };

        /// <summary>
        /// Valid unless the evaluator returns the Context.InvalidExpression marker; any other
        /// result, null included, counts as valid, and exceptions are not caught here.
        /// </summary>
        private bool ValidateExpression()
        {
            if (!string.IsNullOrWhiteSpace(this.Expression))
            {
                object val = Context.Evaluator(this.Expression, this.PropertySet.CreateEntity(false));
                return !Context.InvalidExpression.Equals(val);
            }
            return true;
        }

        /// <summary>
        /// A read-only condition must evaluate to a bool or null; a blank expression is always
        /// accepted.
        /// </summary>
        private bool ValidateReadOnlyExpression()
        {
            if (!string.IsNullOrWhiteSpace(this.ReadOnlyExpression))
            {
                try
                {
                    object val = Context.Evaluator(this.ReadOnlyExpression, this.PropertySet.CreateEntity(false));
                    return (val is bool || val == null);
                }
                catch (Exception ex)
                {
                    // A throwing evaluation is logged and then falls through to the final return
                    // true, so it does not fail validation.
                    Logger.Error(ex);
                }
            }
            return true;
        }

        /// <summary>
        /// Same result rule as the read-only check (bool or null), but exceptions from the
        /// evaluator propagate to the caller.
        /// </summary>
        private bool ValidateHideExpression()
        {
            if (!string.IsNullOrWhiteSpace(this.HideExpression))
            {
                object val = Context.Evaluator(this.HideExpression, this.PropertySet.CreateEntity(false));
                return (val is bool || val == null);
            }
            return true;
        }

        /// <summary>
        /// A validation script may also return a string in addition to bool or null; any other
        /// result type fails.
        /// </summary>
        private bool ValidateValidationExpression()
        {
            if (!string.IsNullOrWhiteSpace(this.ValidationExpression))
            {
                object val = Context.Evaluator(this.ValidationExpression, this.PropertySet.CreateEntity(false));
                return (val is bool || val is string || val == null);
            }
            return true;
        }

        /// <summary>
        /// Same rule as ValidateExpression: only the InvalidExpression marker makes it fail.
        /// </summary>
        private bool ValidateDefaultValue()
        {
            if (!string.IsNullOrWhiteSpace(this.DefaultValue))
            {
                object val = Context.Evaluator(this.DefaultValue, this.PropertySet.CreateEntity(false));
                return !Context.InvalidExpression.Equals(val);
            }
            return true;
        }

        /// <summary>
        /// Returns the columns of the owning set that an expression editor may refer to. For
        /// DefaultValue and Expression it also drops this property's own columns: with Id 12, names
        /// starting with "P12_" or "P12x" are left out.
        /// </summary>
        public IEnumerable<PropertyInfo> GetContextProperties(PropertyInfo editingProperty)
        {
            // Needs PropertySetId to have a value, since .Value throws otherwise; the Id column is
            // removed whatever its case.
            IEnumerable<PropertyInfo> ret = PropertySetTable.GetProperties(this.PropertySetId.Value).Where(x => !x.Name.Equals("Id", StringComparison.InvariantCultureIgnoreCase));

            if (editingProperty.Name == "DefaultValue")
            {
                ret = ret.Where(x => !x.Name.StartsWith("P" + this.Id.ToString() + "_") && !x.Name.StartsWith("P" + this.Id.ToString() + "x"));
            }
            else if (editingProperty.Name == "Expression")
            {
                ret = ret.Where(x => !x.Name.StartsWith("P" + this.Id.ToString() + "_") && !x.Name.StartsWith("P" + this.Id.ToString() + "x"));
            }
            return ret;
        }

        /// <summary>
        /// Every cached property set as an id/name pair sorted by name; ToList makes each read a
        /// new snapshot of the cache.
        /// </summary>
        [Browsable(false)]
        public IEnumerable<LookupItem> Owners
        {
            get
            {
                return CacheFactory.Get<PropertySetTable>().Select(x => new LookupItem { Id = x.Id, Name = x.Name }).OrderBy(x => x.Name).ToList();
            }
        }

        /// <summary>
        /// Offered for the referenced set: FK properties may point at any set, all other types only
        /// at sets of the Normal kind.
        /// </summary>
        [Browsable(false)]
        public IEnumerable<LookupItem> PropertySets
        {
            get
            {
                if (this.Type == "FK")
                {
                    return CacheFactory.Get<PropertySetTable>()
                                       .Select(x => new LookupItem { Id = x.Id, Name = x.Name })
                                       .OrderBy(x => x.Name).ToList();
                }
                else
                {
                    return CacheFactory.Get<PropertySetTable>()
                                       .Where(x => x.Type == PropertySetType.Normal)
                                       .Select(x => new LookupItem { Id = x.Id, Name = x.Name })
                                       .OrderBy(x => x.Name).ToList();
                }
            }
        }

        /// <summary>
        /// All cached lookup tables, sorted by name, for the LK type.
        /// </summary>
        [Browsable(false)]
        public IEnumerable<LookupItem> LookupTables
        {
            get
            {
                return CacheFactory.Get<LookupTable>().Select(x => new LookupItem { Id = x.Id, Name = x.Name }).OrderBy(x => x.Name).ToList();
            }
        }

        /// <summary>
        /// An iterator, so the list is rebuilt on every enumeration from the current Type; each
        /// item carries Id, the stored type code, and Value, the shown text.
        /// </summary>
        [Browsable(false)]
        public IEnumerable DataTypes
        {
            get
            {
                if (this.Type != "FK")
                {
                    yield return new { Id = "int", Value = "System.Int32" };
                    yield return new { Id = "bigint", Value = "System.Int64" };
                    yield return new { Id = "string", Value = "System.String" };
                    yield return new { Id = "bool", Value = "System.Boolean" };
                    yield return new { Id = "datetime", Value = "System.DateTime" };
                    yield return new { Id = "double", Value = "System.Double" };
                    yield return new { Id = "decimal", Value = "System.Decimal" };
                    yield return new { Id = "url", Value = "URL (System.String)" };
                    yield return new { Id = "time", Value = "System.TimeSpan" };
                    yield return new { Id = "formula", Value = "Formula (System.String)" };
                    yield return new { Id = "LK", Value = "Lookup Table" };
                    // PS is offered only when the owning set is not of the Normal kind, as
                    // AllowPropertySets reports.
                    if (AllowPropertySets)
                    {
                        yield return new { Id = "PS", Value = "Property Set" };
                    }
                }
                else
                {
                    // An FK property can only stay FK, and no other type can switch to FK from
                    // this list.
                    yield return new { Id = "FK", Value = "Foreign Key" };
                }

             
            }
        }

        [Display(Name = "resx:translations", Order = 50)]
        public IEnumerable<UILabel> Translations { get; set; }

        /// <summary>
        /// False for inherited properties and for foreign keys.
        /// </summary>
        [Browsable(false)]
        public bool CanEdit
        {
            get { return !this.IsInherited && this.Type != "FK"; }
        }

        /// <summary>
        /// Reads the owning set from the cache by PropertySetId, not the PropertySet field, so it
        /// works before Get assigns that field but throws if PropertySetId is null.
        /// </summary>
        [Browsable(false)]
        public bool AllowPropertySets
        {
            get { return CacheFactory.Get<PropertySetTable>(this.PropertySetId.Value, false).Type != PropertySetType.Normal; }
        }

        /// <summary>
        /// With propertyId above zero it copies the cached property row; otherwise it creates a new
        /// entity bound to propertySetId. Either way it then attaches the property set, labels and
        /// the rule rows for propertyId.
        /// </summary>
        public static PropertyEdit Get(int propertyId, int propertySetId)
        {
            PropertyEdit ret = null;
            if (propertyId > 0)
            {
                try
                {

                    Asms2Property asms2Property = CacheFactory.Get<Asms2Property>(propertyId, false);
                    ret = new PropertyEdit
                    {
                        Id = asms2Property.Id,
                        Name = asms2Property.Name,
                        PropertySetId = asms2Property.PropertySetId,
                        ReferencedPropertySetId = asms2Property.ReferencedPropertySetId,
                        LookupTableId = asms2Property.LookupTableId,
                        Type = asms2Property.Type,
                        SeqNb = asms2Property.SeqNb,
                        Precision = asms2Property.Decimals,
                        UniqueGroups = asms2Property.UniqueGroups,
                    };
                    // Compares the requested set with the owner; e.g. property 5 owned by set 3
                    // opened from set 8 is inherited, and PropertySet below becomes set 8.
                    ret.IsInherited = propertySetId != ret.PropertySetId;

                    // When no set is given, the owner's id is used to load PropertySet below.
                    if (propertySetId == 0)
                    {
                        propertySetId = ret.PropertySetId.Value;
                    }

                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            else
            {
                // New entities get only their owning set; Id stays at its default, so the
                // reserved-name check and the editable-field rules apply.
                ret = Context.Create<PropertyEdit>();
                ret.PropertySetId = propertySetId;
            }

            ret.PropertySet = CacheFactory.Get<PropertySetTable>(propertySetId, true);


            ret.Translations = Languages.GetPropertyLabels(propertyId).AsReadOnly();

            // Each rule row fills one field by its Type, compared without case; a later row of the
            // same type overwrites an earlier one.
            foreach (var validationRule in CacheFactory.Get<ValidationRuleTable>().Where(x => x.PropertyId == propertyId))
            {
                // The filefilter and defaultfolder checks are separate ifs, outside the else-if
                // chain that follows.
                if (validationRule.Type.Equals("filefilter", StringComparison.InvariantCultureIgnoreCase))
                {
                    ret.FileFilter = validationRule.ValidationRule;
                }
                if (validationRule.Type.Equals("defaultfolder", StringComparison.InvariantCultureIgnoreCase))
                {
                    ret.DefaultFolder = validationRule.ValidationRule;
                }
                // Only sets Required to true; with no such row it keeps its default of false.
                if (validationRule.Type.Equals("required", StringComparison.InvariantCultureIgnoreCase))
                {
                    ret.Required = true;
                }
                else if (validationRule.Type.Equals("default", StringComparison.InvariantCultureIgnoreCase))
                {
                    ret.DefaultValue = validationRule.ValidationRule;
                }
                else if (validationRule.Type.Equals("readonly", StringComparison.InvariantCultureIgnoreCase))
                {
                    ret.ReadOnlyExpression = validationRule.ValidationRule;
                }
                else if (validationRule.Type.Equals("hide", StringComparison.InvariantCultureIgnoreCase))
                {
                    ret.HideExpression = validationRule.ValidationRule;
                }
                else if (validationRule.Type.Equals("script", StringComparison.InvariantCultureIgnoreCase))
                {
                    ret.ValidationExpression = validationRule.ValidationRule;
                }
                else if (validationRule.Type.Equals("formula", StringComparison.InvariantCultureIgnoreCase))
                {
                    ret.Expression = validationRule.ValidationRule;
                }
                else if (validationRule.Type.Equals("pattern", StringComparison.InvariantCultureIgnoreCase))
                {
                    ret.RegularExpression = validationRule.Pattern;
                }
                else if (validationRule.Type.Equals("length", StringComparison.InvariantCultureIgnoreCase))
                {
                    // RangeFrom and RangeTo are parsed as int?; the as cast turns any result that
                    // is not an int into null, leaving that bound unset.
                    ret.MinLength = Sydevan.Data.Dynamic.DataTypes.Parse(typeof(int?), validationRule.RangeFrom) as int?;
                    ret.MaxLength = Sydevan.Data.Dynamic.DataTypes.Parse(typeof(int?), validationRule.RangeTo) as int?;
                }
                else if (validationRule.Type.Equals("range", StringComparison.InvariantCultureIgnoreCase))
                {
                    ret.MinValue = Sydevan.Data.Dynamic.DataTypes.Parse(typeof(int?), validationRule.RangeFrom) as int? ?? (decimal?)null;
                    ret.MaxValue = Sydevan.Data.Dynamic.DataTypes.Parse(typeof(int?), validationRule.RangeTo) as int?;
                }
            }

            return ret;
        }

        /// <summary>
        /// Adds to the static set shared by every instance, so the name becomes reserved for all
        /// later new properties in the process.
        /// </summary>
        public void AddInvalidName(string name)
        {
            InvalidPropertyNames.Add(name);
        }

        /// <summary>
        /// Built once, when the type is first used, so names saved afterwards are only added
        /// through AddInvalidName.
        /// </summary>
        private static readonly HashSet<string> InvalidPropertyNames = GenerateInvalidNames();

        private static HashSet<string> GenerateInvalidNames()
        {
            // Compares without regard to case, so lookups match any capitalisation of the seeded
            // words and of the cached names added next.
            HashSet<string> ret = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase) { "id", "name", "type","editid", "istemplate"};
            
            // Opens a database context around the cache read, then adds every cached property
            // name, so a new property cannot reuse any existing name in any set.
            using (Asms2DbContext.CreateContext())
            {
                ret.UnionWith(CacheFactory.Get<Asms2Property>().Select(x => x.Name));
            }

            return ret;
        }
    }

}
