/*
 * Round-trips export templates through save and load: production posts with polymorphic conversion
 * steps, machines with edge tools, production strategies with relative step paths, and edge
 * banders flattened into a filter object. Components save under their Settings name in a given
 * folder and return false when they have no name. A label migrator moves label settings from a
 * post onto a machine. Each test writes to its own temp folder, which Dispose deletes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Sydevan.CAM.Common.Entities;
using Sydevan.CAM.CommonExport.Entities;
using Sydevan.CAM.CommonExport.Entities.Dowels;
using Sydevan.CAM.CommonExport.Entities.EdgeBanders;
using Sydevan.CAM.CommonExport.Entities.Machines;
using Sydevan.CAM.CommonExport.Entities.Machines.Edge;
using Sydevan.CAM.CommonExport.Entities.Machines.Edge.Tools;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.Grouping;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.PreCalculation.DefaultConvert;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.PreCalculation.OnionSkins;
using Sydevan.CAM.Converter.ExportEntities;
using Xunit;

namespace Sydevan.Tests._017
{
    public class TemplateFileTests : IDisposable
    {
        /// <summary>
        /// A new instance per test gives each test a clean folder, which the empty-folder check at
        /// Component_WithoutName relies on.
        /// </summary>
        private readonly string folder = Directory.CreateTempSubdirectory("cam017").FullName;

        public void Dispose() => Directory.Delete(folder, true);

        [Fact]
        public void ProductionPost_RoundTrip_KeepsStepKindsAndSettings()
        {
            // The post mixes nesting, grouping, two conversion step classes, onion steps and a
            // dowel setting, so every kind must survive serialization.
            var post = new ProductionPost();
            post.Settings.Name = "Nest";
            post.Settings.PreCalcSettings.IsNesting = true;
            // The true argument seeds a default rule, which is read back as a single rule grouping
            // by "[operation.TOOL]".
            post.GroupingSorting.groupingRules = new GroupingRules(true);
            post.PreCalc.DrawConversion.Steps.Add(new DrillToPocket { Condition = "[operation.DIAMETER] > 20" });
            post.PreCalc.DrawConversion.Steps.Add(new GrooveToMilling());
            // The reloaded list holds exactly one step, with IsRNew set.
            post.PreCalc.ThroughMaterialOperation.steps = new Steps<OnionStepNesting>(true, true);
            post.PreCalc.DowelSettings = new List<DowelFileSettings> { new DowelFileSettings { Name = "Left", Side = Side.MainFace, Rotation = RotationAngle.ninety, FileNameSetting = DowelFileNameSetting.WithNamingConvention } };
            Assert.True(post.Save(folder));
            // Save sets path to the folder plus Settings.Name plus ".ppj".
            Assert.Equal(Path.Combine(folder, "Nest.ppj"), post.path);

            var read = Component.Load<ProductionPost>(post.path);
            // Steps come back as their concrete classes in the saved order, so the file must keep
            // type information per step.
            Assert.Equal(new[] { typeof(DrillToPocket), typeof(GrooveToMilling) }, read.PreCalc.DrawConversion.Steps.Select(x => x.GetType()));
            Assert.Equal("[operation.DIAMETER] > 20", read.PreCalc.DrawConversion.Steps[0].Condition);
            // IsNesting reflects PreCalcSettings.IsNesting set before saving.
            Assert.True(read.IsNesting());
            Assert.Equal("[operation.TOOL]", read.GroupingSorting.groupingRules.Single().GroupBy);
            Assert.True(read.PreCalc.ThroughMaterialOperation.steps.Single().IsRNew);
            Assert.Equal(RotationAngle.ninety, read.PreCalc.DowelSettings.Single().Rotation);

            // Renaming and saving writes Nest2.ppj, and reloading it shows the removed step stays
            // gone.
            read.Settings.Name = "Nest2";
            read.PreCalc.DrawConversion.Steps.RemoveAt(0);
            Assert.True(read.Save(folder));
            var again = Component.Load<ProductionPost>(Path.Combine(folder, "Nest2.ppj"));
            Assert.IsType<GrooveToMilling>(again.PreCalc.DrawConversion.Steps.Single());
            // A freshly loaded copy is not flagged as changed from outside.
            Assert.False(again.isDirtyExternal);
        }

        [Fact]
        public void Component_WithoutName_IsNotSaved()
        {
            // With no name, Save returns false and no file is written.
            Assert.False(new Machine().Save(folder));
            Assert.Empty(Directory.GetFiles(folder));
        }

        [Fact]
        public void Machine_RoundTrip_ExportTypeByNameAndEdgeTools()
        {
            var machine = new Machine();
            machine.settings.Name = "NEST_MPR";
            // ExportType is stored as text, and lowercase "mpr" still maps to ExportFileType.MPR.
            machine.settings.unitSettings.ExportType = "mpr";
            machine.settings.edgeStrategies.Add(new CncEdgeStrategy { Mode = EdgeMode.Advanced });
            machine.settings.edgeStrategies[0].EdgeSettings.Tools.Add(new BlowTool());
            machine.settings.edgeStrategies[0].EdgeSettings.Tools.Add(new CutOffTool());
            Assert.True(machine.Save(folder));

            var read = Component.Load<Machine>(Path.Combine(folder, "NEST_MPR.mj"));
            Assert.Equal(ExportFileType.MPR, read.GetExportFileType());
            // Edge tools keep their concrete classes, shown by ToolType in the order they were
            // added.
            Assert.Equal(new[] { EdgeToolType.Blow, EdgeToolType.CutOff }, read.GetEdgeStrategies().Single().EdgeSettings.Tools.Select(x => x.ToolType));

            read.settings.unitSettings.ExportType = "no such format";
            // Unrecognized text maps to None rather than throwing.
            Assert.Equal(ExportFileType.None, read.GetExportFileType());
        }

        [Fact]
        public void ProductionStrategy_RoundTrip_ResolvesRelativePathsAgainstItsFile()
        {
            // The machine path is relative, the post path absolute, and the edge bander path
            // relative in a subfolder, covering each case of resolution.
            var strategy = new ProductionStrategy { Name = "Line", steps = new ProductionSteps
            {
                new ProductionStepCNC { PathMachine = "m.mj", PathProductionPost = Path.Combine(folder, "p.ppj") },
                new ProductionStepEdgeBander { PathEdgeBander = "sub/e.EBJ" }
            } };
            string file = Path.Combine(folder, "Line.psj");
            Assert.True(strategy.Save(file));

            var read = ProductionStrategy.Read(file);
            foreach (var step in read.steps)
                step.CheckRelativePath(file);
            var cnc = Assert.IsType<ProductionStepCNC>(read.steps[0]);
            Assert.Equal(Path.Combine(folder, "m.mj"), cnc.PathMachine);
            Assert.Equal(Path.Combine(folder, "p.ppj"), cnc.PathProductionPost);
            Assert.Equal(Path.Combine(folder, "sub", "e.EBJ"), Assert.IsType<ProductionStepEdgeBander>(read.steps[1]).PathEdgeBander);
        }

        [Fact]
        public void EdgeBander_RoundTrip_FilterObjectHoldsHeadersAndVariables()
        {
            var bander = new EdgeBander();
            bander.Settings.Name = "EB";
            // Header mappings become top-level entries of the filter object.
            bander.Settings.HeaderMapping["Length"] = "[part.PartL]";
            bander.Variables.Add(new EdgeBanderVariable { Name = "speed", Value = "10" });
            // Two variables share a name, and the filter shows the later value "12", so the last
            // one wins.
            bander.Variables.Add(new EdgeBanderVariable { Name = "speed", Value = "12" });
            string file = Path.Combine(folder, "EB.EBJ");
            bander.Save(file);

            var filter = (IDictionary<string, object>)EdgeBander.Read(file).GetFilterObject();
            Assert.Equal("[part.PartL]", filter["Length"]);
            // Variables sit in a nested dictionary under the "variables" key.
            Assert.Equal("12", ((IDictionary<string, object>)filter["variables"])["speed"]);
        }

        [Fact]
        public void LabelMigrator_MovesPostLabelsToMachine()
        {
            var post = new ProductionPost();
            post.Settings.LabelSettings.Enable = true;
            post.Settings.LabelSettings.LabelTemplate = "label.repx";
            var machine = new Machine();

            // Migrate copies Enable and the template onto the machine's part label settings and
            // turns the post's labels off. A null machine throws ArgumentNullException.
            LabelMigrator.Migrate(post, machine);

            var labels = machine.GetLabelSettings().GetPartLabelSettings();
            Assert.True(labels.Enable);
            Assert.Equal("label.repx", labels.LabelTemplate);
            Assert.False(post.Settings.LabelSettings.Enable);
            Assert.Throws<ArgumentNullException>(() => LabelMigrator.Migrate(post, null));
        }
    }
}
