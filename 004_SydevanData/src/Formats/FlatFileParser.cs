/*
 * Reads and writes delimited text. Three shared presets cover tab, comma and semicolon; GetParser
 * and Autodetect pick a parser by name or by counting separators in a first row; Parse turns text
 * into lists of field strings; and Save writes dictionaries or objects back as rows. Both
 * directions are gated by the static AllowTextInput and AllowTextOutput delegates, which return
 * false until replaced, so by default Parse and Save throw and the format lists are empty. A
 * parser with Separator set splits lines on that string with no quoting, while the others run a
 * character-by-character, quote-aware scanner.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Sydevan.Data.Formats
{
    public sealed class FlatFileParser
	{
	    public String Name { get; set; }

        /// <summary>
        /// Swappable switches read on every Parse, Save and format listing; assign a new delegate
        /// to enable text input or output.
        /// </summary>
        public static Func<bool> AllowTextInput = () => false;
        public static Func<bool> AllowTextOutput = () => false;

        /// <summary>
        /// Shared instances whose properties have public setters, so changing one changes it for
        /// every caller of GetParser, Autodetect and the format lists.
        /// </summary>
        public static FlatFileParser TabDelimited = new FlatFileParser()
        {
            ColumnsInFirstRow = true,
            ColumnQualifier = '"',
            ColumnSplitChar = '\t',
            FixedColumns = true,
            TrimWhiteSpace = false,
            RowSplitChars = "\r\n",
            Name = "Tab delimited"
        };

        public static FlatFileParser CsvDelimited = new FlatFileParser()
        {
            ColumnsInFirstRow = true,
            ColumnQualifier = '"',
            ColumnSplitChar = ',',
            FixedColumns = true,
            TrimWhiteSpace = false,
            RowSplitChars = "\r\n",
            Name = "Comma (,) delimited"
        };

        public static FlatFileParser SemicolonDelimited = new FlatFileParser()
        {
            ColumnsInFirstRow = true,
            ColumnQualifier = '"',
            ColumnSplitChar = ';',
            FixedColumns = true,
            TrimWhiteSpace = false,
            RowSplitChars = "\r\n",
            Name = "Semicolon (;) delimited"
        };

        /// <summary>
        /// A non-blank separator goes straight to GetParser. Otherwise each preset counts its split
        /// char in firstRow and the highest count wins. OrderByDescending is stable, so ties keep
        /// list order: "a,b;c" counts tab 0, comma 1 and semicolon 1 and picks CSV, and a row with
        /// none of the three picks tab.
        /// </summary>
        public static FlatFileParser Autodetect(String firstRow, String separator)
        {
            if (!String.IsNullOrWhiteSpace(separator))
            {
                return GetParser(separator);
            }
            return new FlatFileParser[] { FlatFileParser.TabDelimited, FlatFileParser.CsvDelimited, FlatFileParser.SemicolonDelimited }.Select(x => new { Format = x, Count = firstRow.Count(y => y == x.ColumnSplitChar) }).OrderByDescending(x => x.Count).First().Format;
        }

        public static FlatFileParser GetParser(String format)
        {
            // Null, or a name containing xml or json in any case, yields null rather than a
            // parser.
            if (format != null &&
               !format.Contains("xml", StringComparison.OrdinalIgnoreCase) &&
               !format.Contains("json", StringComparison.OrdinalIgnoreCase))
            {
                // Strips a trailing "Delimited" so "Csv" and "CsvDelimited" both look up the same
                // field below.
                if (format.EndsWith("Delimited", StringComparison.InvariantCultureIgnoreCase))
                {
                    format = format.Substring(0, format.Length - "Delimited".Length);
                }

                // Case-insensitive reflection lookup of a static field named <format>Delimited,
                // e.g. "tab" finds TabDelimited and returns that shared instance.
                var found = typeof(FlatFileParser).GetMember(format + "Delimited", BindingFlags.IgnoreCase | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).OfType<FieldInfo>().FirstOrDefault();
                if (found != null)
                {
                    return (FlatFileParser)found.GetValue(null);
                }

                // Any other name becomes the separator itself, e.g. "|" gives a parser that Parse
                // splits on "|" with no quote character.
                return new FlatFileParser
                {
                    RowSplitChars = "\r\n",
                    ColumnQualifier = null,
                    TrimWhiteSpace = true,
                    Separator = format
                };
            }
            return null;
        }

        public static string EscapeColumn(String column)
        {
            // Removes every character that is not a word character, e.g. "Unit Price ($)" becomes
            // "UnitPrice".
            return Regex.Replace(column, "[^\\w]", "");
        }

        public static System.Collections.IEnumerable GetInputFormats()
        {
            return GetFormats(false);
        }

        public static System.Collections.IEnumerable GetOutputFormats()
        {
            return GetFormats(true);
        }

        private static System.Collections.IEnumerable GetFormats(bool forOutput)
        {
            // Items expose Value, the shared parser, and Name for binding; when the matching
            // switch is off, Take(0) returns an empty sequence of the same shape.
            var text = new[]
            {
                new { Value = FlatFileParser.TabDelimited, Name = FlatFileParser.TabDelimited.Name },
                new { Value = FlatFileParser.CsvDelimited, Name = FlatFileParser.CsvDelimited.Name },
                new { Value = FlatFileParser.SemicolonDelimited, Name = FlatFileParser.SemicolonDelimited.Name },
            }
            .AsEnumerable();
            if (forOutput && FlatFileParser.AllowTextOutput() || !forOutput && FlatFileParser.AllowTextInput())
            {
                return text;
            }
            return text.Take(0);
        }

		public Boolean FixedColumns { get; set; }
		public Boolean ColumnsInFirstRow { get; set;  }
		
        public String RowSplitChars { get; set; }
		public Char ColumnSplitChar { get; set; }
        public String Separator { get; set; }
		public Char? ColumnQualifier { get; set; }
		public Boolean TrimWhiteSpace { get; set;  }


        public IEnumerable<List<String>> Parse(String contents)
        {
            // Parse is an iterator, so this check and its exception happen when enumeration
            // starts, not when Parse is called.
            if (!FlatFileParser.AllowTextInput())
            {
                throw new InvalidOperationException("Text based input files are not available!");
            }

            if (!String.IsNullOrEmpty(this.Separator))
            {
                // Lines are split on '\n' and trimmed, which drops a trailing '\r', and blank
                // lines are skipped; fields are split on the Separator string with no quote
                // handling, so "a|b" gives ["a", "b"].
                foreach (var line in contents.Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
                {
                    var columns = line.Split(this.Separator).ToList();
                    yield return columns;
                }

                yield break;
            }

            var row = new List<String>(128);
            var value = new System.Text.StringBuilder(128);
            // qvalue is set while the current field began with a quote. evalue is set while
            // characters are taken literally inside those quotes and is cleared by the next quote,
            // so a second quote right after it re-enters literal mode and appends one quote:
            // "a""b" yields a"b.
            var qvalue = false;
            var evalue = false;

            var column = "";

            for (var i = 0; i < contents.Length; i++)
            {
                var c = contents[i];
                // With ColumnQualifier null this comparison is never true, so quotes are plain
                // text.
                if (c == this.ColumnQualifier)
                {
                    // A quote only counts at the start of a field, while quoted, or right
                    // after a closing quote; elsewhere it counts as text.
                    if (evalue || qvalue || value.Length == 0)
                    {
                        if (evalue)
                        {
                            evalue = false;
                            continue;
                        }
                        else if (qvalue)
                        {
                            value.Append(c);
                            evalue = true;
                            continue;
                        }
                        else
                        {
                            evalue = true;
                            qvalue = true;
                            continue;
                        }
                    }
                }
                // Inside quotes, separators and line breaks are kept as field text.
                if (qvalue && evalue)
                {
                    value.Append(c);
                }
                else
                {
                    // A field ends at the column split char or at either row split char. A row-end
                    // char with an empty field and an empty row adds nothing, so the '\n' of
                    // "\r\n" and blank lines make no row. A split char always adds its field, so
                    // ",a" gives ["", "a"].
                    if (ColumnSplitChar == c || RowSplitChars.IndexOf(c) >= 0)
                    {
                        evalue = false;
                        qvalue = false;
                        column = value.ToString();

                        if (TrimWhiteSpace)
                        {
                            column = column.Trim();
                        }

                        if (column.Length > 0 || row.Count > 0 || ColumnSplitChar == c)
                        {
                            row.Add(column);
                        }

                        value.Clear();
                        if (RowSplitChars.IndexOf(c) >= 0 && row.Count > 0)
                        {
                            yield return row;

                            row = new List<String>(128);
                        }
                    }
                    else
                    {
                        // Text after a closing quote keeps that quote: "ab"c becomes ab"c.
                        if (qvalue)
                        {
                            value.Append(ColumnQualifier.ToString());
                            qvalue = false;
                        }
                        value.Append(c);
                    }
                }
            }
            // Flushes the last field when the text does not end with a row break, so "a,b" still
            // yields the row ["a", "b"].
            column = value.ToString();

            if (TrimWhiteSpace)
            {
                column = column.Trim();
            }

            if (row.Count > 0 || column.Length > 0)
            {
                row.Add(column);
            }

            if (row.Count > 0)
            {
                yield return row;
            }
        }

        /// <summary>
        /// Writes one row per item and returns the item count, header excluded. When the columns
        /// argument is null or empty, columns come from the first item: its keys for a dictionary,
        /// otherwise the visible properties from Context.GetRules that lack JsonIgnore. The
        /// variable is then reused, so every later item is written with the first item's columns.
        /// </summary>
        public Int32 Save(System.IO.TextWriter writer, System.Collections.IEnumerable items, params String[] columns)
        {
            if (!FlatFileParser.AllowTextOutput())
            {
                throw new InvalidOperationException("Text based output files are not available!");
            }
            var count = 0;
            var first = this.ColumnsInFirstRow;
            // A parser made for a custom separator writes that separator, as Parse splits on it.
            var split = String.IsNullOrEmpty(this.Separator) ? this.ColumnSplitChar.ToString() : this.Separator;

            foreach (var item in items)
            {
                var dict = item as IDictionary<String, Object>;
                if (dict != null)
                {
                    if (columns == null || !columns.Any())
                    {
                        columns = dict.Keys.ToArray();
                    }
                }
                else
                {
                    if (columns == null || !columns.Any())
                    {
                        columns = Sydevan.Data.Business.Context.GetRules(item).GetVisibleProperties().Where(x => x.GetCustomAttr<Newtonsoft.Json.JsonIgnoreAttribute>() == null).Select(x => x.Name).ToArray();
                    }
                }

                // The header is written once, before the first item's values, and only when
                // ColumnsInFirstRow is set; with no items nothing is written, not even the header.
                if (first)
                {
                    for (var i = 0; i < columns.Length; i++)
                    {
                        if (i > 0)
                        {
                            writer.Write(split);
                        }
                        writer.Write(Stringify(columns[i]));
                    }
                    writer.Write(this.RowSplitChars);

                    first = false;
                }

                if (dict != null)
                {
                    for (var i = 0; i < columns.Length; i++)
                    {
                        if (i > 0)
                        {
                            writer.Write(split);
                        }
                        writer.Write(Stringify(dict[columns[i]]));
                    }
                    writer.Write(this.RowSplitChars);
                }
                else
                {
                    for (var i = 0; i < columns.Length; i++)
                    {
                        if (i > 0)
                        {
                            writer.Write(split);
                        }
                        // Non-dictionary items read each column through a property lookup by name
                        // on the item's runtime type.
                        writer.Write(Stringify(item.GetType().GetCachedProperty(columns[i], true).GetValue(item)));
                    }
                    writer.Write(this.RowSplitChars);
                }

                ++count;
            }

            writer.Flush();
            return count;
        }

        private String Stringify(Object value)
        {
            // Null and DBNull both become an empty field; anything else goes through ToString
            // before quoting.
            return Stringify((value ?? DBNull.Value) is DBNull ? "" : value.ToString());
        }

        private String Stringify(String value)
        {
            // Without a ColumnQualifier, values are written unchanged even when they contain the
            // separator.
            if (this.ColumnQualifier != null)
            {
                // A value is quoted when it contains the quote character, the column separator or
                // a line break; quotes are doubled inside, so a"b becomes "a""b".
                if (value.Contains(ColumnQualifier.Value) || value.Contains(ColumnSplitChar) || value.AsSpan().IndexOfAny(RowSplitChars) >= 0)
                {
                    value = value.Replace(ColumnQualifier.Value.ToString(), ColumnQualifier.Value.ToString() + ColumnQualifier.Value.ToString());
                    value = ColumnQualifier + value + ColumnQualifier;
                }
            }
            return value;
        }

    }
}
