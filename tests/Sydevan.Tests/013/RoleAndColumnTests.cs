/*
 * Checks the role levels, where a user type grants every level at or below its own. It also checks
 * the column info provider, which lists a type's properties as dotted paths down to a given depth,
 * caches each result, and reads expando objects against a typed original.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Dynamic;
using System.Resources;
using UI.RoleBased;
using UI.windows;
using Xunit;

namespace Sydevan.Tests._013
{
    public class RoleBasedTests
    {
        [Fact]
        public void HigherLevels_IncludeLowerOnes()
        {
            // The levels run Dev, Admin, SuperUser, then the basic user, and each one includes
            // those below it.
            Assert.True(new DevUser().HasAccess("Admin"));
            Assert.True(new adminUser().HasAccess("SuperUser"));
            Assert.False(new basicUser().HasAccess("SuperUser"));
            Assert.False(new SuperUser().HasAccess("Dev"));
        }

        [Fact]
        public void UnknownLevelName_GrantsNoAccess()
        {
            // An unknown or null level name gives false rather than an exception.
            Assert.False(new basicUser().HasAccess("Owner"));
            Assert.False(new basicUser().HasAccess(null));
        }
    }

    public class ColumnInfoProviderTests
    {
        public class Tool
        {
            [Display(Description = "Diameter of the tool")]
            public double Diameter { get; set; }
        }

        public class Operation
        {
            public string Name { get; set; }
            public Tool Tool { get; set; }
        }

        public class Station
        {
            public Operation Holder { get; set; }
            public Tool Main { get; set; }
            public Tool Spare { get; set; }
        }

        private static ColumnInfoProvider Provider() =>
            new ColumnInfoProvider(new PropertyDescriptionProvider(new ResourceManager("none", typeof(RoleBasedTests).Assembly)));

        [Fact]
        public void Levels_NestOnePropertyStepEach()
        {
            var provider = Provider();
            // Depth 1 lists only the type's own properties; depth 2 adds Tool.Diameter, one
            // property step further.
            Assert.Equal(new[] { "Name", "Tool" }, provider.GetColumnInfos(typeof(Operation), 1).ConvertAll(x => x.Name));
            Assert.Equal(new[] { "Name", "Tool", "Tool.Diameter" }, provider.GetColumnInfos(typeof(Operation), 2).ConvertAll(x => x.Name));
            // The same instance comes back for the same type and depth, so results are cached.
            Assert.Same(provider.GetColumnInfos(typeof(Operation), 2), provider.GetColumnInfos(typeof(Operation), 2));
            // Depth 11 is outside the accepted range.
            Assert.Throws<ArgumentOutOfRangeException>(() => provider.GetColumnInfos(typeof(Operation), 11));
        }

        [Fact]
        public void NestedNames_FollowTheirPath_AndSiblingsOfOneTypeEachGetTheirFields()
        {
            // Rows come level by level, all first-level names before nested ones. Main and Spare
            // share the Tool type, yet each gets its own Diameter row.
            Assert.Equal(new[] { "Holder", "Main", "Spare", "Holder.Name", "Holder.Tool", "Holder.Tool.Diameter", "Main.Diameter", "Spare.Diameter" },
                Provider().GetColumnInfos(typeof(Station), 3).ConvertAll(x => x.Name));
        }

        [Fact]
        public void ExpandoKeys_TakeTheOriginalsDescriptionAndCurrentType()
        {
            var provider = Provider();
            dynamic expando = new ExpandoObject();
            expando.Diameter = 12;
            // The type comes from the expando's current value, an int, and the description comes
            // from the Display attribute on Tool.Diameter.
            var column = provider.GetColumnInfos(new Tool(), (object)expando, 3)[0];
            Assert.Equal(typeof(int), column.Type);
            Assert.Contains("Diameter of the tool", column.Description);

            expando.Diameter = 12.5;
            // After the value changes to 12.5, the type follows it, even though the same provider
            // read the key before.
            Assert.Equal(typeof(double), provider.GetColumnInfos((object)expando)[0].Type);
        }
    }
}
