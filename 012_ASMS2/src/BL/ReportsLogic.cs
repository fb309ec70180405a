/*
 * Manages label settings for property sets, including choosing the label that applies to a data
 * row. FindLabel collects the set's labels, including inherited ones, and adds lookup labels and
 * codes to the row's values. It then evaluates each label's condition in position order and falls
 * back to the default label. Reordering and editing labels require a licensed module, and adding
 * labels is capped by a licensed count. Each change writes an audit entry synchronously through
 * DAL_Audit.
 */
using ASMS2.BO;
using ASMS2.DAL;
using ASMS2.BO.Generic;
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using Sydevan.Asms2;
using ASMS2.BO.EF;
using Sydevan.Asms2.Localization;

namespace ASMS2.BL
{
    public class ReportsLogic
    {
        #region labelManagement

        /// <summary>
        /// Resets label settings inheritance.
        /// </summary>
        /// <param name="PropSetId">The property set id.</param>
        /// <returns></returns>
        public static bool ResetLabelSettingsInheritance(int PropSetId)
        {
            // The audit entry below is written whatever the reset returns, and it does not record
            // that result.
            var Return = DAL_LabelsReports.ResetLabelSettingsInheritance(PropSetId);

			DAL_Audit.InsertAuditEntry(null, AuditEntryType.LabelSettingsReset, AuditEventSource.Asms2, new
            {
                PropertySetId= PropSetId
            });

			return Return;
        }


        public static List<LabelSetting> GetLabelSettings(int PropSetId, bool IncludeInherited = false)
        {
            return DAL_LabelsReports.GetLabelSettings(PropSetId, IncludeInherited);
        }

        /// <summary>
        /// The property set comes from the row's TypeId, or from ProductTypeId when TypeId is
        /// missing or 0. If both are absent, 0 is used.
        /// </summary>
        public static ASMS2.BO.LabelSetting FindLabel(BindingRow row)
        {
            int propSetId = row.GetIntOrZero("TypeId");

            if (propSetId == 0)
                propSetId = row.GetIntOrZero("ProductTypeId");

            return FindLabel(propSetId, row);
        }

        public static ASMS2.BO.LabelSetting FindLabel(int PropertySetId, ASMS2.BO.BindingRow br)
        {
            // Inherited labels are included, so a set without its own labels can still resolve one
            // from its parent.
            var ll = DAL_LabelsReports.GetLabelSettings(PropertySetId, true);

            if (ll != null)
            {
                var allValues = AddLookupProperties(br);

                //return all conditional labels in ascending order
                //  if return true -> return what we have
                foreach (var label in ll.OrderBy(x => x.Position).Where(x => !string.IsNullOrWhiteSpace(x.Condition)))
                {
                    var r = ExtendedDataSet.Evaluator(label.Condition, allValues);

                    // Only a real boolean true counts. A condition that evaluates to a non-boolean
                    // value is treated as not matching.
                    if (r is bool && (bool)r)
                    {
                        return label;
                    }
                }

                //if a condition is NOT defined or received false-values
                //  return the element that IS_DEFAULT
                return ll.Where(x => x.Default).FirstOrDefault();
            }

            return null;
        }

        /// <summary>
        /// Example: the row key "Color" with value 7, where the property has a lookup table, adds
        /// "Color_Label" and "Color_Code" from cached lookup item 7. Conditions can then test the
        /// readable values.
        /// </summary>
        private static IDictionary<string, object> AddLookupProperties(BO.BindingRow row)
        {
            var Dict = row.ToDictionary(X => X.Key, x => x.Value);

            foreach (var p in row.Keys
                .Select(x => new { Name = x, Prop = Asms2Property.GetCustomProperty(x) })
                .Where(x => x.Prop != null && x.Prop.LookupTableId.HasValue))
            {
                int propValue = row.GetIntOrZero(p.Name);
                // A value of 0 or less, or a value that is not an integer, still adds both keys as
                // null, so conditions that name them can evaluate. Dictionary.Add throws if the
                // row already holds a key with one of these names.
                if (propValue > 0)
                {
                    Dict.Add(p.Name + "_Label", Sydevan.Data.Cache.CacheFactory.Get<LookupTableItem>(propValue).Label);
                    Dict.Add(p.Name + "_Code", Sydevan.Data.Cache.CacheFactory.Get<LookupTableItem>(propValue).Code);
                }
                else
                {
                    Dict.Add(p.Name + "_Label", null);
                    Dict.Add(p.Name + "_Code", null);
                }
            }

            return Dict;
        }

		
        public static bool MoveLabelSettingsUp(int LabelSettingsId)
        {
            // Without the licensed module, this throws a localized error and the order is left
            // unchanged.
            if (Licensing.ALX_Validator.HasModule("PRD_EDTPRDLBL"))
            {
                var Return = DAL_LabelsReports.MoveLabelSettings(LabelSettingsId, Up: true);

				DAL_Audit.InsertAuditEntry(null, AuditEntryType.LabelSettingsUpdated, AuditEventSource.Asms2, new
				{
					LabelSettingsId = LabelSettingsId,
					up = true
				});

				return Return;
            }
            else
            {
                throw new Exception(Languages.GetLocalizedString("errorModifyLabelNotAllowed"));
            }
        }

        /// <summary>
        /// Same as MoveLabelSettingsUp with the direction reversed. The audit payload records up =
        /// false.
        /// </summary>
        public static bool MoveLabelSettingsDown(int LabelSettingsId)
        {
            if (Licensing.ALX_Validator.HasModule("PRD_EDTPRDLBL"))
            {
                var Return = DAL_LabelsReports.MoveLabelSettings(LabelSettingsId, Up: false);

				DAL_Audit.InsertAuditEntry(null, AuditEntryType.LabelSettingsUpdated, AuditEventSource.Asms2, new
				{
					LabelSettingsId = LabelSettingsId,
					up = false
				});

				return Return;
            }
            else
            {
                throw new Exception(Languages.GetLocalizedString("errorModifyLabelNotAllowed"));
            }
        }

        /// <summary>
        /// Requires the same licensed module as reordering. The audit payload stores the new values
        /// and the data layer's result.
        /// </summary>
        public static bool UpdateLabelSetting(int LabelSettingsId, string Name, string Printer, string Condition)
        {
            if (Licensing.ALX_Validator.HasModule("PRD_EDTPRDLBL"))
            {
                var Return = DAL_LabelsReports.UpdateLabelSetting(LabelSettingsId, Name, Printer, Condition);

				DAL_Audit.InsertAuditEntry(null, AuditEntryType.LabelSettingsUpdated, AuditEventSource.Asms2, new
				{
					LabelSettingsId = LabelSettingsId,
					Name = Name,
                    Printer=Printer,
                    Condition=Condition,
                    Result=Return
				});

				return Return;
            }
            else
            {
                throw new Exception(Languages.GetLocalizedString("errorModifyLabelNotAllowed"));
            }
        }

		/// <summary>
		/// Inserts a new label with specified name.
		/// </summary>
		/// <param name="PropertySetId">The property set id.</param>
		/// <param name="LabelName">Name of the label.</param>
		/// <returns></returns>
		public static bool InsertNewLabel(int PropertySetId, string LabelName)
        {
            var ll = GetLabelSettings(PropertySetId);

            // Only the set's own labels count, because inherited ones are excluded by default, and
            // a null list counts as 0. With a licensed count of 3, a set that already has 3 labels
            // throws.
            if ((ll?.Count() ?? 0) < Licensing.ALX_Validator.NofModule("PRD_NOOFPRDLBL"))
            {
                var r = DAL_LabelsReports.InsertNewLabel(PropertySetId, LabelName);

				// The entry is logged as a property-set update with Inherit = true, not as a
				// label-specific entry type.
				DAL_Audit.InsertAuditEntry(null, AuditEntryType.PropertySetUpdated, AuditEventSource.Asms2, new
				{
					Inherit = true,
					PropertySetId = PropertySetId,
					LabelName = LabelName
				});

				return r;
            }
            else
            {
                throw new Exception(Languages.GetLocalizedString("errorAddingNewLabelNotAllowed"));
            }
        }

        #endregion labelManagement

    }
}
