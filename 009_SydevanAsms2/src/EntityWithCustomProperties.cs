/*
 * Base class for persisted entities whose extra columns are custom properties named like P12_Name,
 * defined per property set and described by Asms2Property metadata read from caches. That metadata
 * drives default values, formula recalculation, visibility, read-only state, decimal rounding and
 * validation, each evaluated through Context.Evaluator against the entity. Save ties these
 * together: it selects triggers from their conditions, clears links to empty property sets,
 * refuses empty rows and saves, possibly more than once for production orders and new products so
 * regenerated names and formulas are stored. It then runs synchronous triggers inline and the
 * others on a background task.
 */
using Sydevan.Asms2.Production;
using Sydevan.Asms2.Triggers;
using Sydevan.Data;
using Sydevan.Data.Business;
using Sydevan.Data.Cache;
using Sydevan.Data.Dynamic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.SqlClient;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Sydevan.Asms2
{
	[Serializable]
	public abstract class EntityWithCustomProperties : Asms2PersistentEntity
	{
		/// <summary>
		/// The property set that says which custom properties apply to this row; when null,
		/// defaults, formulas, triggers, ToString and the row-level condition are all skipped.
		/// </summary>
		[NotMapped()]
		[Newtonsoft.Json.JsonIgnore()]
        [System.ComponentModel.Browsable(false)]
        public abstract PropertySetTable PropertySet
		{
			get;
		}
		/// <summary>
		/// A row counts as empty when every public instance property that has custom-property
		/// metadata under its name holds null; any non-null value, even an empty string, makes it
		/// non-empty, and properties without metadata are ignored.
		/// </summary>
		public override bool IsEmpty()
		{
            foreach (var psp in this.GetType().GetProperties(System.Reflection.BindingFlags.Instance|System.Reflection.BindingFlags.Public))
			{
                if (Asms2Property.GetCustomProperty(psp.Name) != null)
				{
					object val = psp.GetValue(this);
					if (val != null)
					{
						return false;
					}
					if (val is string)
					{
						if (!string.IsNullOrWhiteSpace((string)val))
						{
							return false;
						}
					}
				}
			}
			return true;
		}
        /// <summary>
        /// Pulls the numeric id from names that start with P, digits and an underscore, e.g.
        /// P12_Color gives id 12; case is ignored, so p12_color matches too.
        /// </summary>
        static System.Text.RegularExpressions.Regex PSIDRX = new System.Text.RegularExpressions.Regex("^P(?<id>\\d+)_", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        /// <summary>
        /// Assigns each custom property defined in the current property set the result of its
        /// default expression, evaluated with this entity as context.
        /// </summary>
        protected override void SetDefaultValues()
        {
			var psc = this.PropertySet;
			if (psc != null)
			{

                // Custom properties are recognised by name alone: p or P, digits, an underscore,
                // then word characters, e.g. P7_Weight.
                System.Text.RegularExpressions.Regex customProp = new System.Text.RegularExpressions.Regex(@"^p\d+_\w+$", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
				foreach (var psp in this.GetType().GetProperties().Where(x => customProp.IsMatch(x.Name)))
				{
					if (PropertySetTable.IsCustomPropertyDefined(psc.Id, psp.Name))
					{
						var property = Asms2Property.GetCustomProperty(psp.Name);
						if (property == null)
						{
							// A property that the set defines but that has no metadata stops the
							// whole default pass with an exception.
							throw new Exception("Custom Property `" + psp.Name + "` was not found");
						}
						// String-typed properties that point to another property set or to a
						// lookup table get no default here.
						if (property.ReferencedPropertySetId.HasValue || property.LookupTableId.HasValue)
						{
							if (psp.PropertyType == typeof(string))
							{
								continue;
							}
						}
						string defaultVal = property.GetDefaultExpression();
						if (!string.IsNullOrWhiteSpace(defaultVal))
						{
							// A default expression that throws leaves that property unchanged, and
							// the loop moves on to the next one.
							try
							{
								SetValue(psp.Name, Sydevan.Data.Business.Context.Evaluator(defaultVal, this));
							}
							catch (Exception)
							{
							}
						}
					}
				}
			}

        }
		/// <summary>
		/// Recomputes every formula-backed custom property of the current set, writes back values
		/// that differ from the current ones, and reports whether any changed; callers depend on
		/// this side effect, not only on the result.
		/// </summary>
		protected bool HasDirtyExpression()
		{
			bool hasDirtyExp = false;
			var psc = this.PropertySet;
			if (psc != null)
			{

                System.Text.RegularExpressions.Regex customProp = new System.Text.RegularExpressions.Regex(@"^p\d+_\w+$", System.Text.RegularExpressions.RegexOptions.IgnoreCase);

				foreach (var psp in this.GetType().GetProperties().Where(x => customProp.IsMatch(x.Name)))
				{
					if (PropertySetTable.IsCustomPropertyDefined(psc.Id, psp.Name))
					{
						var property = Asms2Property.GetCustomProperty(psp.Name);
						string exp = property?.GetFormulaExpression();
						if (!string.IsNullOrWhiteSpace(exp))
						{
							// The evaluator result goes through DataTypes.Parse for the property's
							// type before object.Equals compares it and before it is stored.
							var val = DataTypes.Parse(psp.PropertyType, Sydevan.Data.Business.Context.Evaluator(exp, this));
							if (!object.Equals(val, psp.GetValue(this)))
							{
								psp.SetValue(this, val);
								hasDirtyExp = true;
							}
						}
					}
				}
			}
			return hasDirtyExp;
		}
		/// <summary>
		/// Returns 1 whatever base.Save returns.
		/// </summary>
		public override int Save()
		{
            // Triggers are selected before any write, so their conditions see Row and Entry as
            // found before this save.
            EvaluateTriggers();
            this.RemoveEmptyPropertySets();
            if(this.IsEmpty())
            {
                throw new InvalidOperationException("Cannot save an empty row!");
			}

            // Production orders whose name is blank or still equals the generated default get it
            // regenerated; for a new order the first save happens before GetDefaultName is called
            // again, and a second save stores a changed name or recalculated formulas.
            if (this is ProductionOrder po && (po.GetDefaultName() == po.Name || string.IsNullOrEmpty(po.Name)))
			{
				if(po.IsNew)
					base.Save();
				var newName = po.GetDefaultName();
				// The non-short-circuit | makes HasDirtyExpression run even when the name already
				// differs, so formula values are refreshed before the second save.
				if ((po.Name != newName) | this.HasDirtyExpression())
				{
					po.Name = newName;
					base.Save();
				}
				else if (!po.IsNew)
					base.Save();
			}
            else if (this is Product prod && prod.IsNew)
            {
                base.Save();
                // Same rule for new products: after the first save the name is regenerated and
                // formulas recalculated, and a change in either causes one more save.
                if (prod.Name != prod.GetDefaultName() | HasDirtyExpression())
                {
                    prod.Name = prod.GetDefaultName();
                    base.Save();
                }
            }
            else
				base.Save();
            // Synchronous triggers run on the caller's thread after the save; the others run on a
            // thread-pool task that Save does not wait for.
            ApplyTriggers(true);
			Task.Run(() => {
				ApplyTriggers(false);
			});
            
			return 1;
		}

        /// <summary>
        /// Runs each trigger chosen by EvaluateTriggers with the given flag: the parameter
        /// expression is evaluated with Row bound to this entity and passed, in order, to the
        /// action, the export and the stored procedure, whichever the trigger has.
        /// </summary>
        private void ApplyTriggers(bool synchronous)
        {
            if (TriggersToApply.Where(x => x.Synchronous == synchronous).Any())
            {
                foreach (var tg in TriggersToApply.Where(x => x.Synchronous == synchronous))
                {
                    var parameter = Sydevan.Data.Business.Context.Evaluator(tg.Parameter, new { Row = this });
                    if (tg.ActionId.HasValue)
                    {
                        TriggerAction.Execute(tg.ActionId.Value, parameter);
                    }
                    if (tg.HasExport())
                    {
                        tg.Export(parameter);
                    }
                    if (tg.HasStoredProcedure())
                    {
                        tg.ExecuteStoredProcedure(parameter);
                    }
                }
            }
        }

        /// <summary>
        /// Clears custom-property keys that point to an empty property set; only int? properties
        /// whose names match PSIDRX are considered. E.g. P12_Dimensions = 5 is set to null when
        /// property 12 references a set and the loaded set reports IsEmpty.
        /// </summary>
        private void RemoveEmptyPropertySets()
        {
			foreach (var psp in this.GetType().GetProperties().Where(x => DataTypes.Accepts(typeof(int?), x.PropertyType)))
			{
				var m = PSIDRX.Match(psp.Name);
				if (m.Success)
				{
					int id = int.Parse(m.Groups["id"].Value);
					var val = psp.GetValue(this) as int?;
					if (val.HasValue)
					{
						var p = CacheFactory.Get<Asms2Property>(id);
						if (p.ReferencedPropertySetId.HasValue)
						{
							// The navigation property paired with the key is read as it stands; a
							// null reference leaves the key untouched.
							var ps = (Asms2PropertySet)psp.GetReference().GetValue(this);
							if (ps != null && ps.IsEmpty())
							{
								psp.SetValue(this, null);
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Serializes the non-null custom property values that have no lookup table as a JSON
		/// object keyed by property name; the SortedDictionary gives a stable key order. Returns
		/// null when no property set is attached.
		/// </summary>
		public override string ToString()
		{
            var psc = this.PropertySet;
            if (psc != null)
			{
                SortedDictionary<string, object> obj = new SortedDictionary<string, object>();
				foreach (var prop in psc.GetCustomProperties())
				{
                    var val = this.GetProperty($"{prop.GetPropertyName()}").GetValue(this);
					if (val != null)
					{
						if (prop.LookupTableId == null)
						{
							if(prop.LookupTableId == null)
								obj.Add(prop.Name, val);
                        }
						
					}
				}
				return JsonConvert.SerializeObject(obj);
			}
			return null;
		}
        /// <summary>
        /// Triggers chosen by the last EvaluateTriggers call, read by ApplyTriggers after the save;
        /// not mapped, serialized or shown.
        /// </summary>
        [NotMapped()]
        [System.ComponentModel.Browsable(false)]
        [Newtonsoft.Json.JsonIgnore()]
        private HashSet<Trigger> TriggersToApply { get; set; }
        /// <summary>
        /// Resets the selection, then keeps the triggers of this entity's property set that have an
        /// action, export or stored procedure, have both a parameter and a condition, and whose
        /// condition evaluates to true.
        /// </summary>
        public void EvaluateTriggers()
        {
            TriggersToApply = new HashSet<Trigger>();
            var psc = this.PropertySet;
            if (psc == null) return;
            var triggerSet = CacheFactory.Get<Trigger>().Where(x => x.PropertySetId == psc.Id).ToList();
            if (triggerSet.Count == 0) return;
            // Entry is what the thread's context finds for this table name and primary key, given
            // to conditions next to Row.
            var en = Asms2DbContext.GetThreadContext().Find(this.GetType().GetTableName(), this.GetPrimaryKey());
            var instances = new { Row = this, Entry = en };
            
			foreach (var trigger in triggerSet)
            {
                if (trigger.ActionId.HasValue || trigger.HasExport() || trigger.HasStoredProcedure())
                {
                    if (!string.IsNullOrWhiteSpace(trigger.Parameter) && !string.IsNullOrWhiteSpace(trigger.Condition))
                    {
                        var cond = Sydevan.Data.Business.Context.Evaluator(trigger.Condition, instances) as bool?;
                        // A null or non-boolean condition result counts as false.
                        if (cond.GetValueOrDefault()) { TriggersToApply.Add(trigger); }
                    }        
                }
            }
        }

        /// <summary>
        /// Rounds decimal custom properties to their configured decimals, 0 when unset;
        /// decimal.Round rounds halves to even, so 2.345 with 2 decimals becomes 2.34 and 2.5 with
        /// none becomes 2. The value is set only when rounding changes it.
        /// </summary>
        public override void Normalize([CallerMemberName()] string property = null)
        {
            var prop = Asms2Property.GetCustomProperty(property);
            if (prop != null && prop.Type == "decimal")
            {
                var val = this.GetValue<decimal?>(property);
                if (val.HasValue)
                {

                    decimal newval = decimal.Round(val.Value, prop.Decimals.GetValueOrDefault());
                    if (newval != val.GetValueOrDefault())
                        this.SetValue(property, decimal.Round(val.Value, prop.Decimals.GetValueOrDefault()));
                }
            }
        }
        /// <summary>
        /// Applies only to business-entity unions; other entities go straight to the base rule. A
        /// custom property is hidden when the set for the current type id does not define it, when
        /// its hide expression is literally True, or when a hide expression evaluates to true.
        /// </summary>
        public override bool IsVisible(string name)
        {
            if (this is Sydevan.Data.Business.IBusinessEntityUnion be)
            {
                var match = CustomPropertyMatcher.Match(name);
                if (match.Success)
                {
                    var typeId = be.GetTypeId();
                    if (typeId.HasValue && !PropertySetTable.IsCustomPropertyDefined(typeId.Value, name))
                        return false;
                    string visibleExpression = Asms2Property.GetHideExpression(int.Parse(match.Groups["id"].Value));
                    if ((visibleExpression??"").Trim().Equals("True", StringComparison.InvariantCultureIgnoreCase))
                        return false;
                    // With an id0 group, the id0 property's hide expression is evaluated on this
                    // entity, and the inner property's hide expression on the entity held in P
                    // plus id0, e.g. P12 for id0 12.
                    if (match.Groups["id0"].Success)
                    {
                        int id = int.Parse(match.Groups["id0"].Value);
                        string visibleLevel0Expression = Asms2Property.GetHideExpression(id);
                        if (!string.IsNullOrWhiteSpace(visibleLevel0Expression))
                        {
                            var val = Sydevan.Data.Business.Context.Evaluator(visibleLevel0Expression, this) as bool?;
                            if (val.GetValueOrDefault()) return false;
                        }
                        if (!string.IsNullOrWhiteSpace(visibleExpression))
                        {
                            var tle = this.GetValue<BusinessEntity>("P" + id.ToString());
                            var val = Sydevan.Data.Business.Context.Evaluator(visibleExpression, tle) as bool?;
                            if (val.GetValueOrDefault()) return false;
                        }
                    }
                    else if (!string.IsNullOrWhiteSpace(visibleExpression))
                    {
                        var val = Sydevan.Data.Business.Context.Evaluator(visibleExpression, this) as bool?;
                        if (val.GetValueOrDefault()) return false;
                    }
                }
            }
            return base.IsVisible(name);
        }
        /// <summary>
        /// With rules enabled, a custom property is read-only when the set referenced by its id0
        /// property has AllowCustomValues false (null counts as allowed), when it is a formula with
        /// an expression, or when its read-only expression evaluates to true.
        /// </summary>
        public override bool IsReadOnly(string name)
        {
            if (this.RulesEnabled)
            {
                var match = CustomPropertyMatcher.Match(name);
                if (match.Success)
                {
                    if (!string.IsNullOrEmpty(match.Groups["id0"].Value))
                    {
                        if (!CacheFactory.Get<Asms2Property>(int.Parse(match.Groups["id0"].Value)).GetReferencedPropertySet().AllowCustomValues.GetValueOrDefault(true))
                        {
                            return true;
                        }
                    }
                    Asms2Property prop = CacheFactory.Get<Asms2Property>(int.Parse(match.Groups["id"].Value));
                    if (prop.Type == "formula" && !string.IsNullOrWhiteSpace(prop.GetFormulaExpression()))
                    {
                        return true;
                    }
                    string readonlyExpression = prop.GetReadOnlyExpression();
                    if (!string.IsNullOrWhiteSpace(readonlyExpression))
                    {
                        var val = Sydevan.Data.Business.Context.Evaluator(readonlyExpression, this) as bool?;
                        if (val.GetValueOrDefault()) return true;
                    }
                }
            }
            return base.IsReadOnly(name);
        }
        /// <summary>
        /// Runs only while rules are enabled. When TypeId changes on a new row, custom properties
        /// the new type hides are cleared and visible ones are notified again; any other change
        /// restores a missing property-set reference and recomputes every visible level-0 property
        /// that has an expression.
        /// </summary>
        public override void Notify([CallerMemberName()] string property = null)
        {
            if (this.RulesEnabled)
            {
                base.Notify(property);
                if (IsNew && property == "TypeId")
                {
                    foreach (var psp in this.GetType().GetProperties().Where(x => EntityWithCustomProperties.CustomPropertyMatcher.IsMatch(x.Name)))
                    {
                        if (!IsVisible(psp.Name))
                        {
                            if (psp.CanWrite)
                            {
                                psp.SetValue(this, null);
                            }
                        }
                        else
                        {
                            base.Notify(psp.Name);
                        }
                    }
                }
                else
                {
                    // A foreign-key name is mapped to its navigation property, so a change to
                    // either restores the reference.
                    var pi = GetProperty(property, false);
                    if (pi != null)
                    {
                        if (pi.IsForeignKey())
                            pi = pi.GetReference();

                        if (DataTypes.Accepts(typeof(Asms2PropertySet), pi.PropertyType) && pi.GetValue(this) == null)
                        {
                            this.RestorePropertySetReference(pi);
                        }
                    }
                    foreach (var psp in this.GetType().GetProperties().Where(x => CustomPropertyLevel0Matcher.IsMatch(x.Name)))
                    {

                        if (IsVisible(psp.Name))
                        {
                            var customProperty = PropertySetTable.GetCustomProperty(int.Parse(CustomPropertyLevel0Matcher.Match(psp.Name).Groups["id"].Value));
                            if (!string.IsNullOrWhiteSpace(customProperty.Expression))
                            {

                                object val = Sydevan.Data.Business.Context.Evaluator(customProperty.Expression, this);
                                // Decimal results are rounded to the property's precision, 0 when
                                // unset, e.g. 3.14159 with precision 2 becomes 3.14; null stays
                                // null.
                                if (customProperty.Type.Equals("decimal", StringComparison.OrdinalIgnoreCase))
                                {
                                    if (val != null)
                                        val = decimal.Round(Convert.ToDecimal(val), customProperty.Precision.GetValueOrDefault());
                                }
                                psp.Set(this, val);
                            }
                        }
                    }
                }

            }

        }
        /// <summary>
        /// Fills every property-set navigation that is still null from the cache before calling
        /// base.SaveState.
        /// </summary>
        public override void SaveState()
        {
            foreach (var psp in this.GetType().GetProperties().Where(x => DataTypes.Accepts(typeof(Asms2PropertySet), x.PropertyType)))
            {
                this.RestorePropertySetReference(psp);
            }
            base.SaveState();
        }

        /// <summary>
        /// Loads a property-set navigation from the cache by its foreign key when the navigation is
        /// null and the key is set, notifying the change only when rules are enabled; otherwise
        /// nothing changes.
        /// </summary>
        private void RestorePropertySetReference(System.Reflection.PropertyInfo psp)
        {
            var refr = psp.GetValue(this) as Asms2PropertySet;
            if (refr == null)
            {
                var fk = psp.GetForeignKey().GetValue(this) as int?;
                if (fk.HasValue)
                {
                    refr = CacheFactory.Get<Asms2PropertySet>(psp.PropertyType.GetTableName(), fk.Value);
                    psp.SetValue(this, refr);
                    if (this.RulesEnabled)
                        this.NotifyPropertyChanged(psp.Name);
                }
            }

        }

        /// <summary>
        /// Checks one custom property in a fixed order and returns the first message: required,
        /// string minimum and maximum length, regex pattern, validation expression, then numeric
        /// minimum and maximum. Returns null when rules are off, the name is not a custom property,
        /// is hidden or has an id0 group, or nothing fails.
        /// </summary>
        public override string GetError(string name)
        {
            if (RulesEnabled)
            {
                var match = CustomPropertyMatcher.Match(name);
                if (match.Success)
                {
                    if (IsVisible(name) && string.IsNullOrEmpty(match.Groups["id0"].Value))
                    {
                        var val = this.GetValue<object>(name);
                        var prop = CacheFactory.Get<Asms2Property>(int.Parse(match.Groups["id"].Value));
                        // The metadata name must end the property name, e.g. property 12 named
                        // Color accepts P12_Color; any other name for id 12 is an alias and
                        // returns an empty string.
                        if (!name.EndsWith(prop.Name, StringComparison.OrdinalIgnoreCase))
                            return String.Empty; // Alias

                        if (prop.IsRequired())
                        {
                            if (val == null || (val is string && string.IsNullOrWhiteSpace((string)val)))
                            {
                                return prop.Name + " is Required";
                            }
                        }
                        if (prop.Type.Equals("string", StringComparison.InvariantCultureIgnoreCase))
                        {
                            var minLen = prop.GetMinLength();
                            if (minLen.HasValue && !string.IsNullOrWhiteSpace((string)val) && ((string)val).Length < minLen.Value)
                            {
                                return prop.Name + " Length Must Be >= " + minLen.Value;
                            }
                            var maxLen = prop.GetMaxLength();
                            if (maxLen.HasValue && !string.IsNullOrWhiteSpace((string)val) && ((string)val).Length > maxLen.Value)
                            {
                                return prop.Name + " Length Must Be <= " + maxLen.Value;
                            }
                            if (!string.IsNullOrWhiteSpace((string)val))
                            {
                                var pattern = prop.GetPatternExpression();
                                if (!string.IsNullOrWhiteSpace(pattern))
                                {
                                    // A pattern that Regex cannot parse throws, the exception is
                                    // swallowed, and the value passes the pattern check.
                                    try
                                    {
                                        if (!Regex.IsMatch((string)val, pattern, RegexOptions.IgnoreCase))
                                        {
                                            return prop.Name + " Pattern mismatch: " + pattern;
                                        }
                                    }
                                    catch
                                    {

                                    }
                                }
                            }
                        }
                        if (val != null || (val is string && !string.IsNullOrWhiteSpace((string)val)))
                        {
                            var raw = prop.GetValidationExpression();
                            if (!string.IsNullOrWhiteSpace(raw))
                            {
                                // A string result is returned as the error message itself, false
                                // gives a generic message, and null or any other result passes.
                                var evl = Sydevan.Data.Business.Context.Evaluator(raw, this);
                                if (evl is string err)
                                    return err;
                                var valid = evl as bool?;
                                if (!valid.GetValueOrDefault(true))
                                {
                                    return prop.Name + " Invalid Value (" + raw + ")";
                                }
                            }
                            // Range checks read the value as decimal?, e.g. a minimum of 10
                            // rejects 9.5 with the message Value Must Be >= 10.
                            var minVal = prop.GetMinRange();
                            if (minVal.HasValue)
                            {
                                var num = this.GetValue<decimal?>(name);
                                if (num.HasValue && num < minVal.Value)
                                {
                                    return prop.Name + " Value Must Be >= " + minVal.Value;
                                }
                            }
                            var maxVal = prop.GetMaxRange();
                            if (maxVal.HasValue)
                            {
                                var num = this.GetValue<decimal?>(name);
                                if (num.HasValue && num > maxVal.Value)
                                {
                                    return prop.Name + " Value Must Be <= " + maxVal.Value;
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// When the row condition fails, only its message is returned, without per-property errors;
        /// otherwise the GetError results for every public property and the base result are joined
        /// one per line, and an empty string means valid.
        /// </summary>
        public override string ValidateRow()
        {

            var psc = this.PropertySet;
            if (psc != null && !string.IsNullOrWhiteSpace(psc.RowValidationCondition))
            {
                var evl = Sydevan.Data.Business.Context.Evaluator(psc.RowValidationCondition, this);
                if (evl is string err)
                    return err;
                if (!(evl as bool?).GetValueOrDefault(true))
                    return "Row validation failed (" + psc.RowValidationCondition + ")";
            }
            StringBuilder stb = new StringBuilder();
            foreach (var psp in this.GetType().GetProperties())
            {
                var s = GetError(psp.Name);
                if (!string.IsNullOrWhiteSpace(s))
                {
                    stb.AppendLine(s);
                }
            }
            var rv = base.ValidateRow();
            if (!string.IsNullOrWhiteSpace(rv))
            {
                stb.AppendLine(rv);
            }

            return stb.ToString();
        }
	}
}
