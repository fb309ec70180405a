/*
 * Checks tool and header models for machine exports. A mixed tool library must survive both JSON
 * serializers with its concrete types. Property filters depend on the export format. A tool is
 * assigned by name or kept as an id. Header defaults come from the export type, and the header
 * mode rules are checked.
 */
using System.Collections.Generic;
using System.Linq;
using Sydevan.CAM.Common.Entities;
using Sydevan.CAM.Common.Entities.HeaderFooter;
using Sydevan.CAM.Common.Entities.Tooling;
using Sydevan.CAM.Common.Interfaces;
using Sydevan.CAM.ExportLogic.ModelExtensions;
using Xunit;

namespace Sydevan.Tests._001
{
  public class ToolingTests
  {
    /// <summary>
    /// One tool of each type. The milling tool's Spindle is expected to serialize as GroupId.
    /// </summary>
    private static List<Tool> Library() => new List<Tool>
    {
      new MillingTool { Name = "M", Diameter = 12, Spindle = "S1" },
      new DrillTool { Name = "D" },
      new SawTool { Name = "S" },
      new HingeTool { Name = "H" },
      new MultiDrillTool { Name = "MD", ToolList = "a;b" },
      new CustomMillingTool { Name = "C" },
    };

    [Fact]
    public void LibraryRoundTripsThroughBothJsonSerializers()
    {
      var tools = Library();

      // Both serializers must restore each concrete subtype from a List<Tool>. The "a;b" ToolList
      // reads back as two sub-drills, and an unknown Type value throws.
      var json = System.Text.Json.JsonSerializer.Serialize(tools);
      var read = System.Text.Json.JsonSerializer.Deserialize<List<Tool>>(json);
      var newton = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Tool>>(Newtonsoft.Json.JsonConvert.SerializeObject(tools));

      Assert.Contains("\"GroupId\":\"S1\"", json);
      foreach (var copy in new[] { read, newton })
      {
        Assert.Equal(tools.Select(t => t.GetType()), copy.Select(t => t.GetType()));
        Assert.Equal(tools.Select(t => t.Name), copy.Select(t => t.Name));
        Assert.Equal(12, copy[0].Diameter);
        Assert.Equal(new[] { "a", "b" }, ((MultiDrillTool)copy[4]).SubDrills.Select(s => s.Name));
      }
      Assert.ThrowsAny<System.Exception>(() => System.Text.Json.JsonSerializer.Deserialize<Tool>("{\"Type\":\"NoSuchTool\"}"));
    }

    [Fact]
    public void FilterShowsOnlyThePropertiesOfTheFormat()
    {
      var tool = new MillingTool();

      // For MPR, HoodPosition is excluded while EnableHoodPosition is false, and indexed paths
      // containing '[' stay visible. A null format returns null.
      var mpr = tool.Filter("MPR");
      Assert.StartsWith("Not([Path] = 'HoodPosition') And (", mpr);
      Assert.Contains("[Path] = 'Side'", mpr);
      Assert.Contains("[Path] = 'Name'", mpr);
      Assert.DoesNotContain("[Path] = 'ToolTypology'", mpr);
      Assert.EndsWith("OR Contains([Path], '['))", mpr);
      Assert.Null(tool.Filter(null));

      tool.EnableHoodPosition = true;
      // With the hood enabled, XCS lists HoodPosition and has no Not(...) exclusion.
      var xcs = tool.Filter("XCS");
      Assert.Contains("[Path] = 'HoodPosition'", xcs);
      Assert.DoesNotContain("Not(", xcs);
    }

    /// <summary>
    /// Minimal IToolBased: AssignTool stores the tool and reports success for a non-null one.
    /// </summary>
    private class Operation : IToolBased
    {
      public string ToolId { get; set; }
      public Tool Tool;
      public bool AssignTool(Tool tool)
      {
        Tool = tool;
        return tool != null;
      }
    }

    [Fact]
    public void NamedToolIsAssignedOrKeptAsId()
    {
      var op = new Operation();
      // A known name assigns the tool. An unknown name is kept as ToolId with no tool, and an
      // empty name leaves the existing ToolId.
      op.AssignNamedTool(Library(), "D");
      Assert.Equal("D", op.Tool.Name);

      var unknown = new Operation();
      unknown.AssignNamedTool(Library(), "X");
      Assert.Equal("X", unknown.ToolId);
      Assert.Null(unknown.Tool);

      var none = new Operation { ToolId = "keep" };
      none.AssignNamedTool(Library(), "");
      Assert.Equal("keep", none.ToolId);
    }

    [Fact]
    public void HeaderDefaultsComeByExportType()
    {
      // Defaults are chosen by the Type string. DXF has none, and a null Type throws
      // ArgumentNullException.
      Assert.Contains("PRO1", new HeaderInfo { Type = "EXCITECH" }.GetDefault(Sections.Header));
      Assert.Contains("Thermwood Control", new HeaderInfo { Type = ExportFileType.Thermwood.ToString() }.GetDefault(Sections.Header));
      Assert.NotEmpty(new HeaderInfo { Type = "FMC" }.GetDefault(Sections.Footer));
      Assert.Equal("", new HeaderInfo { Type = "DXF" }.GetDefault(Sections.Header));
      Assert.Throws<System.ArgumentNullException>(() => new HeaderInfo().GetDefault(Sections.Header));
    }

    [Fact]
    public void HeaderModeRules()
    {
      var info = new HeaderInfo { HeaderInfoType = HeaderInfoType.KeyValue, Value = "v" };
      // Switching to Replace clears Value, and the genericgcode type forces Replace even when
      // KeyValue is requested.
      info.HeaderInfoType = HeaderInfoType.Replace;
      Assert.Null(info.Value);

      var generic = new HeaderInfo { Type = "genericgcode", HeaderInfoType = HeaderInfoType.KeyValue, Value = "G" };
      Assert.Equal(HeaderInfoType.Replace, generic.HeaderInfoType);

      var infos = new HeaderInfos(new[] { generic });
      // Cloning copies each HeaderInfo into a new object with the same Value and mode.
      var copy = (HeaderInfos)infos.Clone();
      Assert.NotSame(generic, copy[0]);
      Assert.Equal("G", copy[0].Value);
      Assert.Equal(HeaderInfoType.Replace, copy[0].HeaderInfoType);
    }
  }
}
