/*
 * Pins what the SF helpers and Data.Convert return, with one test per group: text, conversions,
 * comparisons, delimited lines, row fields and property names. Many inputs are edge cases on
 * purpose (null, DBNull, blank, malformed or out-of-range values), so each assert records what a
 * helper gives at that edge rather than throwing.
 */
using System;
using System.Data;
using ASMS2.Common;
using Xunit;

namespace Sydevan.Tests._003
{
	// Sydevan.Data (004) is a namespace too, and would hide ASMS2.Common.Data here.
	using Data = ASMS2.Common.Data;

	public class SFTests
	{
		[Fact]
		public void Text_helpers_quote_join_pad_and_cut()
		{
			// Inner single quotes are doubled and the whole value is wrapped in single quotes.
			Assert.Equal("'O''Brien'", SF.Quote1("O'Brien"));
			Assert.Equal("a, b", SF.Concat("a", ", ", "b"));
			// The separator is only added when both sides hold text; an empty or null side leaves
			// just the other one.
			Assert.Equal("b", SF.Concat("", ", ", "b"));
			Assert.Equal("a", SF.Concat("a", ", ", null));
			Assert.Equal(@"c:\x\", SF.SubdirTrail(@"c:\x"));
			Assert.Equal("x/", SF.SubdirTrail("x/"));
			Assert.Equal("abc", SF.Left("abcdef", 3));
			Assert.Equal("Fix", SF.TrimLeft("PreFix", "pre"));
			// The prefix match ignores case ("pre" matches "PreFix"), and a missing prefix gives
			// null, not the input.
			Assert.Null(SF.TrimLeft("Fix", "pre"));
			Assert.Equal("b", SF.Subfield("a;b;c", 1));
			// An index past the last ';' field gives an empty string rather than an exception.
			Assert.Equal("", SF.Subfield("a;b", 2));
			Assert.Equal("INV-007/007", SF.FormatNumber("INV-###/##", 7));
			// A mask with no '#' gets the number appended as it is.
			Assert.Equal("N7", SF.FormatNumber("N", 7));
			// A null element becomes empty text between separators.
			Assert.Equal("a,,b", SF.ArrayToString(",", new[] { "a", null, "b" }));
			// Returns the first argument that is not null, not DBNull and not empty.
			Assert.Equal("x", SF.NotEmpty(null, DBNull.Value, "", "x"));
			Assert.Equal("", SF.NZ(DBNull.Value));
		}

		[Fact]
		public void Conversions_use_invariant_text_and_defaults()
		{
			// Blank text gives 0 by default; with a null default, text that cannot be parsed gives
			// null.
			Assert.Equal(0, SF.Int("  "));
			Assert.Null(SF.Int("x", null));
			Assert.Equal(9L, SF.Long("9"));
			Assert.Equal(1.5, SF.Double("1.5"));
			// A single comma is read as the decimal point; "1,234.5" mixes both separators, fails,
			// and yields the default -1.
			Assert.Equal(1.5, SF.StringToDouble("1,5"));
			Assert.Equal(-1, SF.StringToDouble("1,234.5", -1));
			Assert.Equal(2.5f, SF.Float("2.5"));
			// Halves round to even: 2.5 gives 2 and 3.5 gives 4.
			Assert.Equal((2, 4), (SF.RoundToInt(2.5), SF.RoundToInt(3.5)));
			// Dividing by zero returns the dividend unchanged; 7 / 2.5 = 2.8 rounds to 3; a null
			// dividend gives null.
			Assert.Equal(7, SF.IntDivide(7, 0));
			Assert.Equal(3, SF.IntDivide(7, 2.5));
			Assert.Null(SF.IntDivide(null, 2));
			// The true flag turns zero into empty text; false writes "0".
			Assert.Equal(("", "0", "1.5"), (SF.DoubleToString(0, true), SF.DoubleToString(0, false), SF.DoubleToString(1.5, true)));
			// Fractional seconds are dropped from the invariant date text.
			Assert.Equal("2024-01-02T03:04:05", SF.ToStringInvariant(new DateTime(2024, 1, 2, 3, 4, 5, 600)));
			Assert.Equal("0.5", SF.ToStringInvariant(0.5m));
			Assert.False(SF.Bool("x"));
			Assert.True(SF.Bool("True"));
			Assert.Equal(TimeSpan.Zero, SF.GetTimeSpan(DBNull.Value));
		}

		[Fact]
		public void Comparisons_handle_null_case_and_type()
		{
			Assert.True(SF.EqualsNoCase(null, null));
			Assert.False(SF.EqualsNoCase("a", null));
			Assert.True("a".Eq("A"));
			Assert.False("a".EqAny());
			Assert.True("b".EqAny("a", "B"));
			// Null sorts before any string, and two nulls compare equal.
			Assert.Equal((-1, 1, 0), (SF.CompareString(null, "a"), SF.CompareString("a", null), SF.CompareString(null, null)));
			// Values are compared across types, so 5 equals "5" and null equals DBNull.
			Assert.True(SF.EqualValue(5, "5"));
			Assert.True(SF.EqualValue(null, DBNull.Value));
			Assert.True(SF.EqualValueOrBothEmpty("", null));
			Assert.True(SF.EqualValueOrBothEmpty(5, "5"));
			Assert.True(SF.EqualValueOrBothEmpty("5", 5L));
			// An empty value only matches another empty value, never 5.
			Assert.False(SF.EqualValueOrBothEmpty(5, ""));
			Assert.True(SF.IsInteger("0123"));
			// Leading zeros are accepted but a sign is not, so "-1" is not an integer here.
			Assert.False(SF.IsInteger("-1"));
			Assert.True(SF.IsInList(new[] { "A", "B" }, "b"));
			Assert.True("File.TXT".EndsWithIgnoreCase(".txt"));
		}

		[Fact]
		public void Delimited_lines_split_with_quotes()
		{
			// ';' is picked for "a;b,c"; text with no candidate delimiter falls back to tab.
			Assert.Equal(';', SF.FindFieldDelimiter("a;b,c"));
			Assert.Equal('\t', SF.FindFieldDelimiter("abc"));
			// Both quote kinds group a field, a doubled quote inside one stands for a single
			// quote, an empty field is kept, and a trailing delimiter adds no field.
			Assert.Equal(new[] { "a'b", "c,d", "", "e" }, SF.SplitByDelimiter("'a''b',\"c,d\",,e,", ','));
			string l = "'ab'x,c";
			// Text after the closing quote up to the delimiter ("x") is discarded, and l keeps
			// only what follows the delimiter.
			Assert.Equal("ab", SF.ParseString(ref l, ','));
			Assert.Equal("c", l);
			l = "'ab";
			// With an unclosed quote, the rest of the line becomes the field and l is left empty.
			Assert.Equal("ab", SF.ParseString(ref l, ','));
			Assert.Equal("", l);
		}

		[Fact]
		public void Row_fields_are_null_when_missing_or_empty()
		{
			var t = new DataTable();
			t.Columns.Add("Name");
			t.Columns.Add("Qty");
			var r = t.Rows.Add("", "5");
			// A missing column gives null rather than throwing, and an empty string field also
			// reads as null.
			Assert.Null(SF.FieldValue(r, "Missing"));
			Assert.Null(SF.StringField(r, "Name"));
			Assert.Equal(5, SF.IntField(r, "Qty"));
			Assert.Equal(5.0, SF.DoubleField(r, "Qty"));
			// The column lookup ignores case.
			Assert.True(SF.TableHasColumn(t, "qty"));
		}

		[Fact]
		public void Property_name_comes_from_the_member_or_the_constant()
		{
			var t = new DataTable();
			// A member access gives the member's name; a constant string is returned as it is.
			Assert.Equal("TableName", SF.GetPropertyName(() => t.TableName));
			Assert.Equal("Qty", SF.GetPropertyName(() => "Qty"));
		}

		[Fact]
		public void Data_Convert_unwraps_nullable_and_maps_null_values()
		{
			Assert.Equal(5, Data.Convert<int?>("5"));
			// DBNull maps to the given default; in the next line the predicate makes 0 count as
			// empty, so it also yields -1.
			Assert.Equal(-1, Data.Convert<int>(DBNull.Value, -1));
			Assert.Equal(-1, Data.Convert<int>("0", -1, x => x == 0));
			Assert.Null(Data.Convert<string>(null));
		}
	}
}
