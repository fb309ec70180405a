/*
 * Abstract entity for a label setting: a name, a printer chosen from AvailablePrinters, a fallback
 * flag, and a condition expression. The static constructor registers a rule that validates
 * Condition by evaluating it against a fresh entity of the property set whose Id equals TypeId.
 * The condition is accepted only when that evaluation yields a bool, and a blank condition always
 * passes. GetContextProperties lists that same property set's properties, leaving out Name and Id.
 */
using Sydevan.Data;
using Sydevan.Data.Business;
using Sydevan.Data.Metadata;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;

namespace Sydevan.Asms2
{
	public abstract class LabelEdit : BusinessEntity
	{
		static LabelEdit()
		{
			// Runs once per process when the type is first used, so the rule applies to every
			// subclass instance.
			Context.AddValidationRule<LabelEdit>(x => x.Condition, x => x.ValidateCondition(), "Invalid Expression for Condition");
		}

		/// <summary>
		/// The comparer is case-insensitive, so "id" or "NAME" are excluded as well.
		/// </summary>
		private static readonly HashSet<string> nameIgnores = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase) { "Name", "Id" };
		/// <summary>
		/// Offers the properties of the property set chosen by TypeId, minus Name and Id.
		/// </summary>
		public IEnumerable<PropertyInfo> GetContextProperties(PropertyInfo editingProperty)
		{
			return PropertySetTable.GetProperties(this.TypeId).Where(x => !nameIgnores.Contains(x.Name));
		}

		/// <summary>
		/// Only the result type matters: an expression that evaluates to true or false is valid,
		/// while one that yields a number or a string fails.
		/// </summary>
		private bool ValidateCondition()
		{
			if (!string.IsNullOrWhiteSpace(this.Condition))
			{
				// The property set is looked up in the current thread's context on every
				// validation, so TypeId must be set before validation runs.
				var context = Asms2DbContext.GetThreadContext().Set<PropertySetTable>().FirstOrDefault(x => x.Id == this.TypeId);
				var result = Context.Evaluator(this.Condition, context.CreateEntity());
				return result is bool;
			}
			else
				return true;
		}

		[Display(Name = "resx:id")]
		[ReadOnly(true)]
		public virtual int Id { get; set; }
		[Display(Name = "resx:name")]
		public virtual string Name { get; set; }
		IEnumerable<string> availablePrinters;
		
		/// <summary>
		/// Hidden from property grids; it supplies the list that the Printer lookup draws from.
		/// </summary>
		[Browsable(false)]
		public IEnumerable<string> AvailablePrinters { 
			get { return availablePrinters; } 
			set { availablePrinters = value; } 
		}

		int typeId;
		[Browsable(false)]
		public int TypeId {
			get { return typeId; }
			set {typeId = value; }
		}

		[Display(Name = "resx:printer")]
		[Lookup("this:AvailablePrinters", null, AllowMissingValues = true)]
		public virtual string Printer { get; set; }

		[Display(Name = "resx:isFallback"), ReadOnly(true)]
		public virtual bool IsFallbackLabel { get; set; }

		[Display(Name = "resx:condition")]
		[PropertyMetadata(Editor=PropertyEditor.ExpressionBuilder)]
		public virtual string Condition { get; set; }
		
		[Browsable(false)]
		public virtual int? ReportId { get; set; }
	}

}
