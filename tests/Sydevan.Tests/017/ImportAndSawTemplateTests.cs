/*
 * Checks template factories and persistence for imports and saw exports. An import template is
 * created from a type name, filled with rules, variables and custom classes, saved as JSON, and
 * read back by Import.GetTemplate, which picks the concrete class from the header type. Unknown
 * type names are refused both when creating and when reading. Saw posts come from
 * Export.GetDefaultSawPost, save under their type name and reload with their overrides.
 */
using System;
using System.IO;
using System.Linq;
using Sydevan.CAM.Common.Entities;
using Sydevan.CAM.CommonExport.Entities;
using Sydevan.CAM.CommonImport.Entities;
using Sydevan.CAM.Converter;
using Sydevan.CAM.ConvertDXF;
using Sydevan.CAM.ConvertHOP;
using Sydevan.CAM.Generic.Saws;
using Sydevan.CAM.Generic.Saws.Overrides;
using Xunit;

namespace Sydevan.Tests._017
{
    public class ImportAndSawTemplateTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance per test, so each test writes to its own folder, which
        /// Dispose deletes.
        /// </summary>
        private readonly string folder = Directory.CreateTempSubdirectory("cam017i").FullName;

        public void Dispose() => Directory.Delete(folder, true);

        [Fact]
        public void ImportTemplate_NewSaveRead_KeepsRulesVarsAndClasses()
        {
            // The lowercase "dxf" is accepted, and the header later reads "DXF".
            var template = Import.GetNewTemplate("dxf");
            Assert.IsType<Template_Dxf>(template);
            template.AddRules(new Rule[] { new Rule_Dxf { objectType = "LINE", sydevanType = "GROOVE", selection = "0" } });
            template.AddVars(new[] { new SydevanVar { Name = "Thick", Value = "18" } });
            // CADType is given as a Type, and only its short name comes back, as typeName "Uri".
            template.customClasses.Add(new CustomClass { Name = "Hinge", DrawTypeName = "DRILL", CADType = typeof(Uri), customAttributes = { new CustomAttribute { Name = "Depth", expression = "12" } } });
            string file = Path.Combine(folder, "t.ajson");
            template.Save(file);

            var read = Import.GetTemplate(file);
            var rule = Assert.IsType<Rule_Dxf>(read.GetAllRules().Single());
            Assert.Equal(("LINE", "GROOVE", "0"), (rule.objectType, rule.sydevanType, rule.selection));
            Assert.Equal("18", read.GetAllVars().Single().Value);
            Assert.Equal("Uri", read.customClasses.Single().typeName);
            Assert.Equal("12", read.customClasses.Single().customAttributes.Single().expression);
            Assert.Equal("DXF", read.Header.type);
        }

        [Fact]
        public void ImportTemplate_UnknownType_IsRefused()
        {
            Assert.Throws<NotSupportedException>(() => Import.GetNewTemplate("PDF"));
            // A file whose header names an unsupported type is refused at read time, not only at
            // creation.
            File.WriteAllText(Path.Combine(folder, "x.ajson"), "{\"Header\":{\"type\":\"PDF\"}}");
            Assert.Throws<NotSupportedException>(() => Import.GetTemplate(Path.Combine(folder, "x.ajson")));
        }

        [Fact]
        public void Rule_SameObjectTypeAndCondition_IsTheSameRule()
        {
            // Equality ignores the case of objectType and also compares Condition, while rules of
            // different classes stay unequal even with the same object type.
            Assert.Equal(new Rule_Dxf { objectType = "line", Condition = "a" }, new Rule_Dxf { objectType = "LINE", Condition = "a" });
            Assert.NotEqual<Rule>(new Rule_Dxf { objectType = "LINE" }, new Rule_Hop { objectType = "LINE" });
        }

        [Fact]
        public void SawPost_DefaultSaveRead_KeepsOverrides()
        {
            var post = Export.GetDefaultSawPost("ptx");
            Assert.Equal(ExportSawType.PTX, post.ExportType);
            post.Overrides.PartOverrides.Add(new PartOverride { PropertyName = "PartL", Expression = "input.PartL - 1" });
            // Save takes a folder and names the file after the saw type, here ptx.sppj, which is
            // what gets loaded below.
            Assert.True(post.Save(folder));

            var read = Component.Load<SawProductionPost>(Path.Combine(folder, "ptx.sppj"));
            Assert.Equal("input.PartL - 1", read.GetOverrideConfiguration().PartOverrides.Single().Expression);
            Assert.Contains("PartL", read.Overrides.PartOverrides[0].GetPropertyNames());
            // An unknown saw type throws ArgumentException, unlike the NotSupportedException of
            // the import factory.
            Assert.Throws<ArgumentException>(() => Export.GetDefaultSawMachine("nosaw"));
        }
    }
}
