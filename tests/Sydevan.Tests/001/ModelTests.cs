/*
 * Checks the model helpers. These flatten optimizer results into "object.property" dictionaries
 * for templates, parse and write CAM note variables and variable lists, and clone an XML-read
 * variable list. Further facts cover the CommonHelper string, property, list and culture
 * utilities, and the display attributes that label settings and enum values.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using System.Xml.Serialization;
using Sydevan.CAM.Common;
using Sydevan.CAM.Common.Entities;
using Sydevan.CAM.Common.Entities.Custom;
using Sydevan.CAM.Common.Entities.InputOpti;
using Sydevan.XML;
using Xunit;

namespace Sydevan.Tests._001
{
  public class ModelTests
  {
    [Fact]
    public void OptimizerResultIsFlattenedForTemplates()
    {
      var part = new ResultOptimizerPart { sheet = new SydevanOptimizerProjectResultSheet { SheetL = 2800 }, part = new SydevanOptimizerProjectResultPart { PartFNo = 3, KeySpecified = true } };

      // Each member is keyed as "sheet.X" or "part.X". The *Specified flags are left out, and the
      // source object sits under "input".
      var flat = (IDictionary<string, object>)part.toCustomObject(false);

      Assert.Equal(2800d, flat["sheet.SheetL"]);
      Assert.Equal(3, flat["part.PartFNo"]);
      Assert.False(flat.ContainsKey("part.KeySpecified"));
      Assert.Same(part, flat["input"]);

      // The layout template fills defaults ("" for text, 1 for part.Key), and repeated calls
      // return the same cached instance.
      var template = (IDictionary<string, object>)ResultOptimizerLayout.toCustomObject<ResultOptimizerOperation>();
      Assert.Equal("", template["operation.FUNCTNAME"]);
      Assert.Equal(1, template["part.Key"]);
      Assert.Equal("", template["project.ID"]);
      Assert.Same(template, ResultOptimizerLayout.toCustomObject<ResultOptimizerOperation>());
    }

    [Fact]
    public void CamNoteVariablesAreParsedAndWritten()
    {
      // The text starts with '=' and holds ':'-separated "name" VAR "value" entries. The numeric
      // value 70 is typed IsConstant.
      var vars = SydevanVar.getVars("=\"ALG_CYCLE\" VAR \"Pocket\":\"ALG_DEPTH\" VAR \"70\"");
      Assert.Equal(new[] { "ALG_CYCLE", "ALG_DEPTH" }, vars.Select(v => v.Name));
      Assert.Equal(new[] { "Pocket", "70" }, vars.Select(v => v.Value));
      Assert.Equal(VariableType.IsConstant, vars[1].ValueType);
      // Only the B=5 part of "A;B=5" yields a variable, and text without markers gives null.
      Assert.Equal(new[] { "B" }, SydevanVar.getVars("A;B=5").Select(v => v.Name));
      Assert.Null(SydevanVar.getVars("no markers"));

      Assert.Equal("\"ALG_DEPTH\" VAR \"70\"", vars[1].ToString());
      // A bare identifier becomes an IF (ISEMPTY …) fallback and arithmetic gets a leading '='.
      // Text with a space gets single quotes, Text type drops its double quotes, and IsExpression
      // normalizes "= a+1".
      Assert.Equal("\"D\" VAR \"=IF (ISEMPTY (depth) ; 'depth' ; depth)\"", new SydevanVar("D", "depth").ToString());
      Assert.Equal("\"E\" VAR \"=2*x\"", new SydevanVar("E", "2*x").ToString());
      Assert.Equal("\"F\" VAR \"'cut depth'\"", new SydevanVar("F", "cut depth").ToString());
      Assert.Equal("\"G\" VAR \"abc\"", new SydevanVar("G", "\"abc\"", VariableType.Text).ToString());
      Assert.Equal("\"H\" VAR \"=a+1\"", new SydevanVar("H", "= a+1", VariableType.IsExpression).ToString());
    }

    [Fact]
    public void VariableListsMergeAndRoundTrip()
    {
      var list = new SydevanVariables { new SydevanVar("b", "x", VariableType.Text) };
      // Adding an existing name overwrites its value, so b becomes y. The '' value is filtered as
      // invalid, leaving two entries, and ToString leaves it out.
      list.Add("A", "1");
      list.Add("b", "y");
      list.Add("empty", "''");

      Assert.Equal("y", list.Single(v => v.Name == "b").Value);
      Assert.Equal(2, list.FilterInvalid().Count);
      var text = list.ToString();
      Assert.Equal("=\"A\" VAR \"1\":\"b\" VAR \"y\"", text);

      var copy = new SydevanVariables();
      // The appended entry contains ':' inside single quotes. It must stay one value, so the split
      // ignores separators inside quotes.
      Assert.True(copy.SetFromString(text + ":\"c\" VAR \"IF (a ; 'x:y' ; 2)\""));
      Assert.Equal(new[] { "A", "b", "c" }, copy.Select(v => v.Name));
      Assert.Equal("IF (a ; 'x:y' ; 2)", copy.Single(v => v.Name == "c").Value);
      Dictionary<string, string> dictionary = copy;
      Assert.Equal("1", dictionary["A"]);
      // An empty list writes null rather than "=".
      Assert.Null(new SydevanVariables().ToString());
    }

    [Fact]
    public void VariableListReadsXmlAndClonesDeep()
    {
      var xml = "<VariableList><Variable Key=\"K1\"><Question>Q?</Question></Variable></VariableList>";
      var list = (VariableList)new XmlSerializer(typeof(VariableList)).Deserialize(new StringReader(xml));

      // The clone is deep: its Variable items are new objects holding the same Key and Question.
      var clone = (VariableList)list.Clone();

      Assert.Equal("K1", clone.Variable.Single().Key);
      Assert.Equal("Q?", clone.Variable.Single().Question);
      Assert.NotSame(list.Variable[0], clone.Variable[0]);
    }

    /// <summary>
    /// Receives values by property name from CastProperties.
    /// </summary>
    private class Target
    {
      public double Depth { get; set; }
      public int Count { get; set; }
      public string Label { get; set; }
    }

    [Fact]
    public void CommonHelpers()
    {
      // Column names are bracketed with ']' doubled, values are quoted with "'" doubled, and the
      // blank value " " is skipped.
      Assert.Equal("[Na]]me] = 'O''Neil' OR [Na]]me] = 'B'", CommonHelper.ConditionBuilder("OR", "Na]me", "O'Neil", " ", "B"));
      Assert.Equal("\"quoted", CommonHelper.CheckIllegalName("\"quoted"));
      // CheckIllegalName trims and spaces out operators and IF argument separators, and returns
      // names with other characters unchanged.
      Assert.Equal("a + b * 2", CommonHelper.CheckIllegalName(" a+b*2 "));
      Assert.Equal("IF (ISEMPTY (x) ; 'y' ; x)", CommonHelper.CheckIllegalName("IF(ISEMPTY(x);'y';x)"));
      Assert.Equal("bad name!", CommonHelper.CheckIllegalName("bad name!"));

      var target = new Target();
      // "1,5" is read as 1.5. "x" cannot fill the int, so Count stays 0, and the unknown "Other"
      // is ignored.
      CommonHelper.CastProperties(new List<SydevanVar> { new("Depth", "1,5"), new("Count", "x"), new("Label", "L"), new("Other", "1") }, target);
      Assert.Equal((1.5, 0, "L"), (target.Depth, target.Count, target.Label));

      // Seven items in groups of three give two full groups, with 7 returned in rest.
      var groups = CommonHelper.SplitList(Enumerable.Range(1, 7).ToList(), 3, out var rest);
      Assert.Equal(new[] { 7 }, rest);
      Assert.Equal(new[] { 4, 5, 6 }, groups[1]);
      // ShiftUntil rotates the list until the first item satisfies the predicate.
      Assert.Equal(new[] { 3, 1, 2 }, new List<int> { 1, 2, 3 }.ShiftUntil(x => x == 3));
      Assert.Equal("a\r\nb\r\nc", "a\nb\rc".CorrectLineBreaks(LineBreak.CarriageReturnLineFeed));
      // Sort orders child elements by name and drops the empty <e/>.
      Assert.Equal("<r><a>1</a><b>2</b></r>", XDocument.Parse("<r><b>2</b><e/><a>1</a></r>").Sort().ToString(SaveOptions.DisableFormatting));

      // SetCulture changes the thread culture to en-GB, so the old culture is restored in finally
      // for other tests.
      var culture = Thread.CurrentThread.CurrentCulture;
      try
      {
        CommonHelper.SetCulture();
        Assert.Equal("en-GB", Thread.CurrentThread.CurrentCulture.Name);
        // One unparsable value makes the whole result null and sets valid to false.
        Assert.Null(CommonHelper.GetDoubles(out bool valid, "1.5", "x"));
        Assert.False(valid);
        Assert.Equal(new[] { 1.5, 2 }, CommonHelper.GetDoubles(out valid, "1.5", "2"));
      }
      finally
      {
        Thread.CurrentThread.CurrentCulture = culture;
      }
    }

    [Fact]
    public void SettingsLabelsAndEnumDescriptionsReadAsText()
    {
      var comFolder = typeof(CustomSettings).GetProperty(nameof(CustomSettings.comFolder));

      Assert.Equal("Com folder", comFolder.GetCustomAttribute<DisplayAttribute>().GetName());
      Assert.Equal("Custom settings", comFolder.GetCustomAttribute<CategoryAttribute>().Category);
      Assert.Equal("Center longest line", typeof(SplitMethods).GetField(nameof(SplitMethods.CenterLongestLine)).GetCustomAttribute<DisplayAttribute>().GetDescription());
    }
  }
}
