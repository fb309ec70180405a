/*
 * Gathers static helpers that turn loosely typed values, such as DataRow cells that may hold null
 * or DBNull, into strings and numbers with fallbacks, plus string quoting, joining, comparison and
 * parsing of delimiter-separated lines. Most converters first test the value with IsNullOrDBNull
 * or IsNullOrEmptyString, then call a Convert method inside a try block and return a
 * caller-supplied default on failure, so bad input yields a default instead of an exception. The
 * DataRow accessors chain FieldValue into these converters. SplitByDelimiter drives ParseString
 * repeatedly, each call consuming one field from the front of the line through its ref parameter.
 * No mutable state is kept; only constants are shared.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Globalization;

namespace ASMS2.Common
{
	public static class SF
	{

		public const string backslash = "\\";
		public const string slash = "/";
		public const char char_cr = '\r';
		public const char char_newline = '\n';
		public const char char_tab = '\t';
		public const char char_squote = '\'';
		public const char char_dquote = '"';
		public const char char_null = '\0';

		/// <summary>
		/// Appends a backslash unless the text already ends in either slash, so "logs" becomes
		/// "logs\" while "logs/" is kept; null or empty input is returned unchanged rather than
		/// turned into a lone separator.
		/// </summary>
		public static string SubdirTrail(string subdir)
		{
			if (string.IsNullOrEmpty(subdir))
			{
				return subdir;
			}

			if (subdir.EndsWith(backslash) || subdir.EndsWith(slash))
			{
				return subdir;
			}

			return subdir + backslash;
		}

		/// <summary>
		/// Bounds by a given prefix or suffix
		/// </summary>
		/// <param name="prefix">Prefix</param>
		/// <param name="str">Main string</param>
		/// <param name="suffix">Suffix</param>
		/// <returns>Concatenan or isolated string</returns>
		public static string Bound(string prefix, string str, string suffix)
		{
			return NZ(prefix) + NZ(str) + NZ(suffix);
		}

		/// <summary>
		/// Bounds by parentheses
		/// </summary>
		/// <param name="str">Main string</param>
		/// <returns>String enclosed in parentheses</returns>
		public static string BoundByParentheses(string str)
		{
			return "(" + NZ(str) + ")";
		}

		/// <summary>
		/// Wraps in double quotes without escaping embedded double quotes, unlike Quote1.
		/// </summary>
		public static string Quote2(string str)
		{
			return '"' + NZ(str) + '"';
		}

		/// <summary>
		/// Doubles embedded single quotes before wrapping, so it's becomes 'it''s'; null becomes
		/// ''.
		/// </summary>
		public static string Quote1(string str)
		{
			return "'" + SafeQuote(NZ(str)) + "'";
		}

		public static bool IsQuoted2(string str)
		{
			return !string.IsNullOrEmpty(str) && str[0] == char_dquote;
		}

		/// <summary>
		/// Null and a zero duration both count as empty.
		/// </summary>
		public static bool IsEmptyTimeSpan(TimeSpan? ts)
		{
			return !ts.HasValue || ts.Equals(TimeSpan.Zero);
		}

		/// <summary>
		/// Trim removes every leading and trailing double quote, so ""x" gives x; quotes inside the
		/// text stay.
		/// </summary>
		public static string TrimQuotes(string str)
		{
			return string.IsNullOrEmpty(str) ? str : str.Trim('"');
		}

		/// <summary>
		/// Checks if a file exists, with additional checks
		/// </summary>
		/// <param name="fpath"></param>
		/// <returns></returns>
		public static bool FileExists(string fpath)
		{
			// Blank or whitespace-only paths return false before the file system is queried.
			return !string.IsNullOrWhiteSpace(fpath) && File.Exists(fpath);
		}

		/// <summary>
		/// Both bounds are inclusive, so IsBetween(5, 5, 10) is true.
		/// </summary>
		public static bool IsBetween(double getal, double minwaarde, double maxwaarde)
		{
			return getal >= minwaarde && getal <= maxwaarde;
		}

		public static string SafeQuote(string s)
		{ return s.Replace("'", "''"); }


		/// <summary>
		/// Joins s and s2 with prefix as separator only when both are non-empty: ("a", ", ", "b")
		/// gives "a, b", ("", ", ", "b") gives "b", and an empty s2 returns s unchanged, even when
		/// s is null.
		/// </summary>
		public static string Concat(this string s, string prefix, string s2)
		{
			if (!string.IsNullOrEmpty(s2))
			{
				if (!string.IsNullOrEmpty(s) && !string.IsNullOrEmpty(prefix))
				{
					s += prefix;
				}
				if (string.IsNullOrEmpty(s))
				{
					s = s2;
				}
				else
				{
					s += s2;
				}
			}
			return s;
		}

		public static object Default(this object v, object defv)
		{
			if (IsNullOrDBNull(v))
			{
				return defv;
			}
			return v;
		}

		/// <summary>
		/// Zero String
		/// </summary>
		public static string NZ(this string v)
		{
			// Null and empty both map to string.Empty, so callers can concatenate without null
			// checks.
			if (!string.IsNullOrEmpty(v))
			{
				return v;
			}

			return string.Empty;
		}

		/// <summary>
		/// Zero String
		/// </summary>
		public static string NZ(this object v)
		{
			// DBNull is treated like null, so missing database cells give an empty string.
			if (IsNullOrDBNull(v))
			{
				return string.Empty;
			}

			return Convert.ToString(v);
		}

		public static object ReplaceDBNull(this object obj)
		{
			if (IsNullOrDBNull(obj))
				return null;

			return obj;
		}


		public static string NullableString(this object v)
		{
			// Unlike NZ, missing values stay null here rather than becoming empty text.
			if (IsNullOrDBNull(v))
			{
				return null;
			}

			return Convert.ToString(v);
		}


		/// <summary>
		/// Zero String
		/// </summary>
		public static string NZ(string v, string defaultOnEmpty)
		{
			// Only null or empty triggers the default; whitespace-only text is returned as is,
			// which is where NE differs.
			if (!string.IsNullOrEmpty(v))
			{
				return v;
			}

			return defaultOnEmpty;
		}

		public static string NE(string v, string defaultOnWhiteSpace)
		{
			// Whitespace-only text such as "  " also takes the default here.
			if (!string.IsNullOrWhiteSpace(v))
			{
				return v;
			}

			return defaultOnWhiteSpace;
		}


		public static string PrefixNE(this string prefix, string v)
		{
			// Null or empty v is returned unchanged, not prefixed, so PrefixNE("#", "") is ""
			// rather than "#".
			if (!string.IsNullOrEmpty(v))
			{
				return prefix + v;
			}

			return v;
		}

		public static string SuffixNE(string v, string suffix)
		{
			if (!string.IsNullOrEmpty(v))
			{
				return v + suffix;
			}

			return v;
		}

		public static bool Is0(double? v)
		{
			// A nullable without a value boxes to null, so IsNullOrDBNull covers the no-value case
			// before the zero comparison.
			return IsNullOrDBNull(v) || v == 0;
		}

		public static bool Is0(int? v)
		{
			return IsNullOrDBNull(v) || v == 0;
		}

		public static bool IsNullOrDBNull(object v)
		{
			// DBNull.Value is a singleton, so Equals identifies any database null.
			return (v == null) || DBNull.Value.Equals(v);
		}

		public static double StringToDouble(string s)
		{
			return StringToDouble(s, 0.0D);
		}

		public static double StringToDouble(string s, double defval)
		{
			if (string.IsNullOrEmpty(s))
			{
				return defval;
			}
			// Commas become dots because the invariant-culture parse in Double reads a comma as a
			// group separator, so "1,5" would otherwise parse as 15; with the swap it gives 1.5.
			// Text with both separators, such as "1.234,5", becomes "1.234.5", fails to parse and
			// returns defval.
			string v2 = s.Trim().Replace(',', '.');
			if (!string.IsNullOrEmpty(v2))
			{
				return Double(v2, defval);
			}
			return defval;
		}

		public static string DoubleToString(double v, bool bEmptyString)
		{
			// The boxed double is never null, so only the zero test decides; the current-culture
			// text has commas replaced by dots, and zero gives "0" or, when bEmptyString is true,
			// an empty string.
			if (!IsNullOrDBNull(v) && v != 0)
			{
				return v.ToString().Replace(",", ".");
			}

			if (!bEmptyString)
				return "0";

			return string.Empty;
		}

		/// <summary>
		/// Zero String
		/// </summary>
		public static string NZ(object v, string defaultOnEmpty)
		{
			if (!IsNullOrDBNull(v))
			{
				// The value's text is passed through NZ so an object whose text is empty also
				// receives the default.
				return NZ(Convert.ToString(v), defaultOnEmpty);
			}

			return defaultOnEmpty;
		}

		/// <summary>
		/// Convert to Boolean 
		/// </summary>
		/// <param name="v"></param>
		/// <returns></returns>
		public static bool Bool(this object v)
		{
			bool result = false;
			if (!IsNullOrDBNull(v))
			{
				try
				{
					// Convert.ToBoolean accepts true/false text and numbers, non-zero meaning
					// true; text such as "1" or "yes" throws and leaves the result false.
					result = Convert.ToBoolean(v);
				}
				catch (Exception)
				{
				}
			}
			return result;
		}

		/// <summary>
		/// Convert to Integer - with default value = 0
		/// </summary>
		/// <param name="v"></param>
		/// <returns></returns>
		public static int Int(this object v)
		{
			// Goes through the nullable overload with 0 as fallback, so the cast never sees null;
			// "12" gives 12 while "1.5" fails conversion and gives 0.
			return (int)Int(v, 0);
		}

		public static long Long(object v, long defv = 0)
		{
			// Whitespace-only strings count as empty, so they return defv without attempting
			// conversion.
			if (!IsNullOrEmptyString(v))
			{
				try
				{
					return Convert.ToInt64(v);
				}
				catch (Exception)
				{
				}
			}
			return defv;
		}


		public static string Subfield(string s, int index)
		{
			string result = "";
			if (!string.IsNullOrEmpty(s) && index >= 0)
			{
				// Fields are separated by semicolons: Subfield("a;b;c", 1) gives "b", and an index
				// past the end or a negative one gives "".
				string[] arr = s.Split(';');
				if (index < arr.Length)
				{
					result = arr[index];
				}
			}

			return result;
		}

		public static object FieldValue(DataRow r, string fieldname)
		{
			try
			{
				// A missing column makes the indexer throw; the catch turns that into null, so the
				// typed accessors below return null for absent columns as well as for DBNull
				// cells.
				return r[fieldname];
			}
			catch (Exception)
			{
			}
			return null;
		}

		public static string StringField(DataRow r, string fieldname)
		{
			// Passing null as the default makes empty text come back as null too.
			return NZ(FieldValue(r, fieldname), null);
		}

		public static double? DoubleField(DataRow r, string fieldname)
		{
			return Double(FieldValue(r, fieldname), null);
		}

		public static int? IntField(DataRow r, string fieldname)
		{
			return Int(FieldValue(r, fieldname), null);
		}

		public static int? Int(object v, int? nullvalue)
		{
			if (!IsNullOrEmptyString(v))
			{
				try
				{
					// Convert.ToInt32 rounds doubles to the nearest even integer at .5, so 2.5
					// gives 2 and 3.5 gives 4; overflow or unparseable text returns nullvalue.
					return Convert.ToInt32(v);
				}
				catch (Exception)
				{
				}
			}
			return nullvalue;
		}

		public static bool IsNullOrEmptyString(object value)
		{
			// Unlike IsNullOrDBNull, whitespace-only strings are also treated as no value; the
			// numeric converters rely on this to return their default without throwing.
			return (value == null) || (value is DBNull) || ((value is string) && value.ToString().Trim().Length == 0);
		}

		/// <summary>
		/// Convert to float - with default value = 0
		/// </summary>
		/// <param name="v"></param>
		/// <returns></returns>
		public static float Float(object v)
		{
			return (float)Float(v, 0);
		}

		public static float? Float(object v, float? nullvalue)
		{
			if (!IsNullOrEmptyString(v))
			{
				try
				{
					// Invariant culture makes the dot the decimal separator regardless of machine
					// settings.
					return Convert.ToSingle(v, CultureInfo.InvariantCulture);
				}
				catch (Exception)
				{
				}
			}
			return nullvalue;
		}

		/// <summary>
		/// Convert to Double - with default value = 0
		/// </summary>
		/// <param name="v"></param>
		/// <returns></returns>
		public static double Double(object v)
		{
			// Resolves to the non-nullable overload, so the result is 0 for missing or unparseable
			// input.
			return Double(v, 0D);
		}

		/// <summary>
		/// Same logic as the double overload below; the nullable default lets callers such as
		/// DoubleField tell a missing value from zero.
		/// </summary>
		public static double? Double(object v, double? nullvalue)
		{
			if (!IsNullOrEmptyString(v))
			{
				try
				{
					return Convert.ToDouble(v, CultureInfo.InvariantCulture);
				}
				catch (Exception)
				{
				}
			}
			return nullvalue;
		}

		public static double Double(object v, double nullvalue)
		{
			if (!IsNullOrEmptyString(v))
			{
				try
				{
					return Convert.ToDouble(v, CultureInfo.InvariantCulture);
				}
				catch (Exception)
				{
				}
			}
			return nullvalue;
		}


		public static string Rtrim(string data)
		{
			if (string.IsNullOrEmpty(data))
			{
				return data;
			}
			// Passing null to TrimEnd trims trailing whitespace.
			return data.TrimEnd(null);
		}

		public static bool IsInteger(this string data)
		{
			if (string.IsNullOrEmpty(data))
			{
				return false;
			}
			// Trimming trailing digits leaves nothing only when every character is one of 0-9, so
			// "123" is true while "-1", "1.0" and "12a" are false.
			return string.IsNullOrEmpty(data.TrimEnd("0123456789".ToCharArray()));
		}

		public static bool StartsWithNoCase(string s1, string s2)
		{
			// An empty s2 yields false here, although string.StartsWith would return true for it.
			return !string.IsNullOrEmpty(s1) && !string.IsNullOrEmpty(s2) &&
				s1.StartsWith(s2, StringComparison.CurrentCultureIgnoreCase);
		}

		public static bool EndsWithIgnoreCase(this string s1, string s2)
		{
			return s1 != null && s2 != null && s1.EndsWith(s2, StringComparison.CurrentCultureIgnoreCase);
		}

		public static bool EqualsNoCase(this string s1, string s2)
		{
			// Two nulls are equal; null never equals a non-null string.
			if (s1 != null)
			{
				return s2 != null && s1.Equals(s2, StringComparison.CurrentCultureIgnoreCase);
			}
			return s2 == null;
		}

		public static bool Equals(string s1, string s2)
		{
			if (s1 != null)
			{
				return s2 != null && s1.Equals(s2);
			}
			return s2 == null;
		}

		public static int CompareString(string s1, string s2)
		{
			if (s1 != null)
			{
				// Null sorts before any string, and two nulls compare as 0.
				return s2 != null ? s1.CompareTo(s2) : 1;
			}
			return (s2 == null) ? 0 : -1;
		}

		public static TimeSpan GetTimeSpan(object v)
		{
			// A non-null value must be a boxed TimeSpan, otherwise the cast throws.
			return IsNullOrDBNull(v) ? TimeSpan.Zero : (TimeSpan)v;
		}

		public static string Left(string s, int maxl)
		{
			// Left("abcdef", 3) gives "abc"; strings within the limit and null are returned as
			// they are.
			if (s != null)
			{
				if (s.Length <= maxl)
				{
					return s;
				}

				return s.Substring(0, maxl);
			}

			return null;
		}

		/// <summary>
		/// Helper function to swap 2 values
		/// </summary>
		/// <param name="g1"></param>
		/// <param name="g2"></param>
		public static void Swap(ref double g1, ref double g2)
		{
			var h = g1;
			g1 = g2;
			g2 = h;
		}

		/// <summary>
		/// Convert double value to int
		/// </summary>
		/// <param name="v"></param>
		/// <returns></returns>
		public static int RoundToInt(object v)
		{
			// Math.Round rounds halves to even, so 2.5 gives 2; text that Double cannot parse
			// gives 0.
			return v == null ? 0 : Convert.ToInt32(Math.Round(Double(v)));
		}

		/// <summary>
		/// Returns the id for this instance
		/// </summary>
		public static string ScannerThreadID
		{
			// Includes the user name but not the process id.
			get { return InstanceID(true, false); }
		}

		public static string InstanceID(bool bWithUser, bool bWithPID)
		{
			string s = ConfigManager.MachineName;
			if (bWithUser)
			{
				s += "\\" + Environment.UserName;
			}

			if (bWithPID)
			{
				Process p = System.Diagnostics.Process.GetCurrentProcess();
				if (p != null)
				{
					s = s + ":" + p.Id;
				}
			}
			return s;
		}

		public static string ArrayToString(string delim, string[] arr)
		{
			string result = "";
			if (arr != null)
			{
				bool isFirst = true;
				foreach (string item in arr)
				{
					if (isFirst)
					{
						isFirst = false;
					}
					else if (!string.IsNullOrEmpty(delim))
					{
						// The delimiter is added before every item after the first, even when the
						// item is empty, so {"a", null, "b"} with "," gives "a,,b" and positions
						// stay countable.
						result += delim;
					}

					if (!string.IsNullOrEmpty(item))
					{
						result += item;
					}
				}
			}
			return result;
		}

		public static bool EqualValue(object o1, object o2)
		{
			if (SF.IsNullOrDBNull(o1))
			{
				return IsNullOrDBNull(o2);
			}

			// Compares the two values' text with culture-sensitive CompareTo, so the int 5 equals
			// the string "5".
			return IsNullOrDBNull(o2) ? false : o1.ToString().CompareTo(o2.ToString()) == 0;
		}


		public static bool EqualValueOrBothEmpty(object o1, object o2)
		{
			bool retVal = false;
			// Only exact empty strings count as empty here; whitespace is a value.
			if (IsNullOrDBNull(o1) || IsEmptyString(o1))
			{
				retVal = IsNullOrDBNull(o2) || IsEmptyString(o2);
			}
			else if (IsNullOrDBNull(o2) || IsEmptyString(o2))
			{
				retVal = false;
			}
			else if (!(o1 is string) && o1.GetType() != o2.GetType())
			{
				// When types differ and o1 is not a string, o2 is converted to o1's type: int 5
				// against "5" converts "5" to 5 and gives true; a failed conversion gives false.
				try
				{
					retVal = o1.Equals(Convert.ChangeType(o2, o1.GetType()));
				}
				catch (Exception)
				{
					retVal = false;
				}
			}
			else if (!(o2 is string) && o1.GetType() != o2.GetType())
			{
				// Reached when o1 is a string, so o1 is converted to o2's type instead.
				try
				{
					retVal = o2.Equals(Convert.ChangeType(o1, o2.GetType()));
				}
				catch (Exception)
				{
					retVal = false;
				}
			}
			else
			{
				retVal = o1.Equals(o2);
			}
			return retVal;
		}

		public static string NotEmpty(params object[] pars)
		{
			foreach (object o in pars)
			{
				// Returns the first argument whose text is non-empty, skipping null and DBNull;
				// null when none qualify.
				var s = NZ(o);
				if (!string.IsNullOrEmpty(s))
				{
					return s;
				}
			}

			return null;
		}

		public static string ListToString(string delim, IList<string> l)
		{
			string result = "";
			if (l != null)
			{
				bool isFirst = true;
				foreach (string item in l)
				{
					if (isFirst)
					{
						isFirst = false;
					}
					else if (!string.IsNullOrEmpty(delim))
					{
						// Same joining rule as ArrayToString.
						result += delim;
					}

					if (!string.IsNullOrEmpty(item))
					{
						result += item;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Checks if a datatable has a given column
		/// </summary>
		/// <param name="dt"></param>
		/// <param name="colname"></param>
		/// <returns></returns>
		public static bool TableHasColumn(DataTable dt, string colname)
		{
			return dt != null && !string.IsNullOrEmpty(colname) && dt.Columns.Contains(colname);
		}

		/// <summary>
		/// Formats a number with given number of heading zeros
		/// </summary>
		/// <param name="sFormat"></param>
		/// <param name="no"></param>
		/// <returns></returns>
		public static string FormatNumber(string sFormat, int no)
		{
			if (!string.IsNullOrEmpty(sFormat))
			{
				var re = new Regex("(#+)");
				System.Text.RegularExpressions.Match m = re.Match(sFormat);
				if (m.Success)
				{
					// A run of n hash signs pads to n digits: "N-###" with 7 gives "N-007"; a
					// single # prints the number unpadded, and every # run gets the same text.
					string sNo = m.Value.Length > 1 ? no.ToString("D" + m.Value.Length.ToString()) : no.ToString();
					return re.Replace(sFormat, sNo);
				}
			}
			// Without a # run the number is appended, so "A" with 7 gives "A7" and a null format
			// gives "7".
			return sFormat + no.ToString();
		}

		public static int? IntDivide(double? nominator, double? denominator)
		{
			// A zero denominator is replaced by 1, so the numerator itself is returned; the
			// quotient goes through Int, so 7/2 = 3.5 gives 4 and 5/2 = 2.5 gives 2, and either
			// input missing gives null.
			return (!nominator.HasValue || !denominator.HasValue) ? new int?() : Int(nominator / ((!(denominator == 0.0)) ? denominator : 1.0));
		}

		public static bool IsInList(IEnumerable<string> list, string search)
		{
			// A match on an empty entry returns "" and so counts as not found.
			return !string.IsNullOrEmpty(FindInList(list, search));
		}

		public static string FindInList(IEnumerable<string> list, string search)
		{
			// Returns the list entry with its own casing, not the search text.
			return list.FirstOrDefault((string cn) =>
			{
				return EqualsNoCase(cn, search);
			});
		}

		public static bool IsEmptyString(object o)
		{
			return IsTypeString(o) && o.ToString() == string.Empty;
		}

		public static bool IsTypeString(object o)
		{
			return o != null && typeof(string) == o.GetType();
		}

		public static string GetPropertyName<T>(this Expression<Func<T>> propertyExpression)
		{
			// A constant body yields its value as text; a member access yields the member name, so
			// () => x.Length gives "Length"; any other body, such as a Convert node around a
			// value-type member, yields null.
			if (propertyExpression.Body is ConstantExpression)
			{
				var body1 = (ConstantExpression)propertyExpression.Body;
				return body1.Value.ToString();
			}

			var body = propertyExpression.Body as MemberExpression;

			if (body == null)
			{
				return null;
			}

			return body.Member.Name;
		}

		/// <summary>
		/// Determines string separator char by presumption that null is not valid in the specified line
		/// </summary>
		/// <param name="l"></param>
		/// <returns></returns>
		public static char FindFieldDelimiter(string l)
		{
			if (!string.IsNullOrEmpty(l))
			{
				char[] charSeparators = { char_tab, '|', ';', ',' };
				// IndexOfAny picks whichever candidate occurs first in the line, not the first in
				// the array, so "a,b;c" gives ','; a line with none of them, or an empty one,
				// falls back to tab.
				int pos = l.IndexOfAny(charSeparators);
				if (pos >= 0)
				{
					return l[pos];
				}
			}
			return char_tab;
		}

		/// <summary>
		/// Splits a string by a given delimiter - supports however quoted, open or double quoted strings
		/// </summary>
		/// <param name="l"></param>
		/// <param name="delim"></param>
		public static string[] SplitByDelimiter(string l, char delim)
		{
			List<string> result = new List<string>();
			// A trailing delimiter leaves an empty remainder and ends the loop, so "a," gives only
			// "a", while "a,,b" keeps the empty middle field: "a", "", "b".
			while (!string.IsNullOrEmpty(l))
			{
				var s = ParseString(ref l, delim);
				result.Add(s);
			}
			return result.ToArray();
		}

		public static string ParseString(ref string l, char delim)
		{
			string s = string.Empty;

			char charDelim = char_null;
			int pos = 0;
			if (!string.IsNullOrEmpty(l))
			{
				for (pos = 0; pos < l.Length; pos++)
				{
					char ch = l[pos];
					if (charDelim == char_null)
					{
						if (ch == delim)
						{
							break;
						}

						// no nullstring
						if (string.IsNullOrWhiteSpace(s))
						{
							// Only leading whitespace may precede an opening quote; the quote
							// resets s, dropping that whitespace, and is remembered as the closing
							// character.
							if (ch == char_squote || ch == char_dquote)
							{
								s = string.Empty;
								charDelim = ch;
								continue;
							}
						}
						s += ch.ToString();
					}
					else
					{
						// closing quote, unless it is doubled
						if (ch == charDelim)
						{
							// A doubled quote stands for one literal quote; pos is advanced past
							// the second one.
							if (pos + 1 < l.Length && l[pos + 1] == charDelim)
							{
								s += (ch.ToString());
								pos++;
								continue;
							}
							if (pos + 1 < l.Length)
							{
								//ignore too many charDelim
								int poscd = l.IndexOf(delim, pos + 1);
								if (poscd > pos)
								{
									pos = poscd;
									break;
								}
							}
							// With no later delimiter the rest of the line is consumed.
							pos = l.Length - 1;
							break;
						}
						else
						{
							s += ch.ToString();
						}
					}
				}
				// The remainder starts after the character that ended the field; an unterminated
				// quote runs to the end, taking the rest of the line as the field and leaving l
				// empty.
				l = pos + 1 < l.Length ? l.Substring(pos + 1) : string.Empty;
			}
			return s;
		}

		public static string TrimLeft(string s, string trims)
		{
			// Returns the rest after a case-insensitive prefix, so ("ABCdef", "abc") gives "def";
			// null when the prefix is absent or empty.
			if (!StartsWithNoCase(s, trims))
			{
				return null;
			}

			return s.Substring(trims.Length);
		}

		public static string ToStringInvariant(object v)
		{
			if (IsNullOrDBNull(v))
			{
				return null;
			}

			if (v is double)
			{
				return ((double)v).ToString(CultureInfo.InvariantCulture);
			}

			if (v is float)
			{
				return ((float)v).ToString(CultureInfo.InvariantCulture);
			}

			if (v is decimal)
			{
				return ((decimal)v).ToString(CultureInfo.InvariantCulture);
			}

			if (v is DateTime)
			{
				// Dates use a sortable format without fractional seconds or time zone.
				return ((DateTime)v).ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
			}

			// Other types fall back to their own ToString.
			return v.ToString();

		}
	}

}
