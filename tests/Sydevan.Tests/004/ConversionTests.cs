/*
 * Tests the Parse extension on Type, which turns loose text into typed values, and FlatFileParser,
 * which reads and writes CSV and other delimited text only while its static AllowTextInput and
 * AllowTextOutput delegates allow it. The last class tests how UserMessage text prefixes set the
 * message kind. FlatFileParserTests belongs to the "Sydevan.Data serial" collection, so xUnit does
 * not run it in parallel with other classes that change those same static delegates. Tests that
 * switch the delegates on set them back to false in finally, and
 * TextFilesAreRefusedWhileNotAllowed depends on that.
 */
using Sydevan.Data;
using Sydevan.Data.Dynamic;
using Sydevan.Data.Formats;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace Sydevan.Tests.SydevanData
{
    public class DataTypesTests
    {
        [Fact]
        public void ParseConvertsLooseText()
        {
            // Blank or unreadable text gives null for a nullable type, and empty text gives 0 for
            // int. "Yes" reads as true, and "1,5" reads as 1.5 with a comma as the decimal
            // separator.
            Assert.Null(typeof(int?).Parse(" n/a "));
            Assert.Equal(0, typeof(int).Parse(""));
            Assert.Equal(true, typeof(bool).Parse("Yes"));
            Assert.Equal(1.5m, typeof(decimal).Parse("1,5"));
            Assert.Equal(TimeSpan.FromMinutes(90), typeof(TimeSpan).Parse("01:30:00"));
            // Bracketed text parses as a list. A lone value becomes a one-item list. An
            // unparseable Guid must throw a plain Exception with exactly this message.
            Assert.Equal(new List<int> { 1, 2 }, typeof(List<int>).Parse("[1, 2]"));
            Assert.Equal(new List<string> { "abc" }, typeof(List<string>).Parse("abc"));
            Assert.Equal("Could not parse 'x' to System.Guid", Assert.Throws<Exception>(() => typeof(Guid).Parse("x")).Message);
        }
    }

    [Collection("Sydevan.Data serial")]
    public class FlatFileParserTests
    {
        [Fact]
        public void CsvReadsQuotedFieldsAndWritesThemBack()
        {
            // One lambda is assigned to both delegates, so reading and writing are both allowed
            // for the test; finally switches them off again.
            FlatFileParser.AllowTextInput = FlatFileParser.AllowTextOutput = () => true;
            try
            {
                // The second record is a quoted field holding a comma, doubled quotes and a CRLF,
                // which must read back as a,"b", CRLF, c. The blank line gives no row, and the
                // last line has no line break, so exactly three rows come back.
                var rows = FlatFileParser.GetParser("Csv").Parse("Name,Qty\r\n\"a,\"\"b\"\"\r\nc\",3\r\n\r\nd,4").ToList();
                Assert.Equal(new[] { "Name", "Qty" }, rows[0]);
                Assert.Equal(new[] { "a,\"b\"\r\nc", "3" }, rows[1]);
                Assert.Equal(new[] { "d", "4" }, rows[2]);

                var writer = new StringWriter();
                // Save returns the number of records written. The header comes from the dictionary
                // keys. A quote in a value makes the field quoted with the quote doubled, null is
                // written as an empty field, and each line ends in CRLF.
                int count = FlatFileParser.SemicolonDelimited.Save(writer, new[] { new Dictionary<string, object> { { "Name", "x\"y" }, { "Qty", null } } });
                Assert.Equal(1, count);
                Assert.Equal("Name;Qty\r\n\"x\"\"y\";\r\n", writer.ToString());

                // Separators and line breaks in a value, and a custom separator, read back as written.
                writer = new StringWriter();
                FlatFileParser.CsvDelimited.Save(writer, new[] { new Dictionary<string, object> { { "Name", "a,b\r\nc" }, { "Qty", 1 } } });
                Assert.Equal(new[] { "a,b\r\nc", "1" }, FlatFileParser.CsvDelimited.Parse(writer.ToString()).Last());
                writer = new StringWriter();
                FlatFileParser.GetParser("|").Save(writer, new[] { new Dictionary<string, object> { { "A", "x" }, { "B", "y" } } });
                Assert.Equal(new[] { "x", "y" }, FlatFileParser.GetParser("|").Parse(writer.ToString()).Single());

                // Spaces around a line and a bare \n line end must not reach the values.
                Assert.Equal(new[] { "a", "b" }, FlatFileParser.GetParser("|").Parse(" a|b \n").Single());
                // With two semicolons and one comma in the sample, the shared SemicolonDelimited
                // instance itself is expected, not a copy.
                Assert.Same(FlatFileParser.SemicolonDelimited, FlatFileParser.Autodetect("a;b;c,d", null));
                Assert.Null(FlatFileParser.GetParser("application/json"));
            }
            finally
            {
                FlatFileParser.AllowTextInput = FlatFileParser.AllowTextOutput = () => false;
            }
        }

        [Fact]
        public void TextFilesAreRefusedWhileNotAllowed()
        {
            // ToList forces the lazy Parse to run far enough to reach the refusal.
            Assert.Throws<InvalidOperationException>(() => FlatFileParser.TabDelimited.Parse("a\tb").ToList());
            Assert.Throws<InvalidOperationException>(() => FlatFileParser.TabDelimited.Save(new StringWriter(), new object[0]));
            Assert.Empty(FlatFileParser.GetInputFormats().Cast<object>());
        }
    }

    public class UserMessageTests
    {
        [Fact]
        public void PrefixesSetTheKindAndRoundTrip()
        {
            // The lowercase "w:" makes the message a warning, and " E:" is also dropped from Text.
            // Casting back writes the upper-case "W:" prefix with no space.
            UserMessage warning = "w: E: Low stock";
            Assert.True(warning.IsWarning);
            Assert.Equal("Low stock", warning.Text);
            Assert.Equal("W:Low stock", (string)warning);

            UserMessage plain = "Saved";
            Assert.Equal(UserMessageType.Message, plain.Type);
            Assert.Equal("Saved", plain.ToString());
            // A prefix with no text after it counts as empty. Error() makes an error even when the
            // text starts with "x:".
            Assert.True(((UserMessage)"Q:").IsEmpty);
            Assert.True(UserMessage.Error("x:boom").IsError);
        }
    }
}
