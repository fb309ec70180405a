/*
 * Validators turn one property's rule into an error text, built from the property's label, or into
 * null when the value passes. Every rule except Required first lets blank values through, through
 * the shared IsBlank test. ScriptValidator hands the check to the static Execute delegate, which
 * is set from outside; while it is unset, every value passes.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace ASMS2.BO.Validation
{
	/// <summary>
	/// A row of ValidationRules for one property. Check returns the error text for a value, or null
	/// when the value passes; blank values pass every rule but Required.
	/// </summary>
	[Serializable]
	public abstract class BaseValidator
	{
		/// <summary>
		/// Property may be null. Label is then null too, and messages begin directly with their
		/// fixed text, such as " is required".
		/// </summary>
		protected BaseValidator(Property property)
		{
			Property = property;
		}

		public Property Property { get; }

		protected string Label => Property?.DefaultUILabel ?? Property?.Name;

		protected static bool IsBlank(object value)
		{
			// Zero, false and DateTime.MinValue are not blank; only null, DBNull or a string that
			// is empty or all whitespace is.
			return value == null || value is DBNull || (value is string s && string.IsNullOrWhiteSpace(s));
		}

		public abstract string Check(object value);
	}

	[Serializable]
	public class RequiredValidator : BaseValidator
	{
		public RequiredValidator(Property property) : base(property) { }

		public override string Check(object value)
		{
			return IsBlank(value) ? Label + " is required" : null;
		}
	}

	[Serializable]
	public class RangeValidator : BaseValidator
	{
		public RangeValidator(Property property) : base(property) { }

		public string From { get; set; }
		public string To { get; set; }

		public override string Check(object value)
		{
			if (IsBlank(value))
				return null;
			// A value that does not convert throws, for example the string "abc". With From "1"
			// and To "10", the value 12 fails on 12 > 10 and gives "… must be between 1 and 10". A
			// blank From or To leaves that side of the range unchecked.
			var v = Convert.ToDouble(value, CultureInfo.InvariantCulture);
			if ((!string.IsNullOrWhiteSpace(From) && v < double.Parse(From, CultureInfo.InvariantCulture))
				|| (!string.IsNullOrWhiteSpace(To) && v > double.Parse(To, CultureInfo.InvariantCulture)))
				return $"{Label} must be between {From} and {To}";
			return null;
		}
	}

	[Serializable]
	public class LengthValidator : BaseValidator
	{
		public LengthValidator(Property property) : base(property) { }

		public int Min { get; set; }
		public int Max { get; set; }

		public override string Check(object value)
		{
			if (IsBlank(value))
				return null;
			// The length counted is that of the invariant text form, so 3.5 counts as "3.5", three
			// characters. With Min and Max left at 0, every value that is not blank fails.
			var l = Convert.ToString(value, CultureInfo.InvariantCulture).Length;
			return l < Min || l > Max ? $"{Label} must have {Min} to {Max} characters" : null;
		}
	}

	[Serializable]
	public class PatternValidator : BaseValidator
	{
		public PatternValidator(Property property) : base(property) { }

		public string Pattern { get; set; }

		public override string Check(object value)
		{
			if (IsBlank(value) || string.IsNullOrEmpty(Pattern))
				return null;
			// IsMatch succeeds when the pattern matches anywhere in the text unless the pattern is
			// anchored; for example, "\d" accepts "a1".
			return Regex.IsMatch(Convert.ToString(value, CultureInfo.InvariantCulture), Pattern) ? null : $"{Label} does not match {Pattern}";
		}
	}

	/// <summary>Script names a database validation function, run through Execute (the service's ExecuteValidationRule, handed in by ASMS2SVC).</summary>
	[Serializable]
	public class ScriptValidator : BaseValidator
	{
		public ScriptValidator(Property property) : base(property) { }

		/// <summary>
		/// The delegate is static, so one function serves every ScriptValidator instance. It
		/// receives the script name and the value as invariant text.
		/// </summary>
		public static Func<string, string, bool> Execute;

		public string Script { get; set; }

		public override string Check(object value)
		{
			if (IsBlank(value) || Execute == null)
				return null;
			return Execute(Script, Convert.ToString(value, CultureInfo.InvariantCulture)) ? null : $"{Label} does not pass {Script}";
		}
	}
}
