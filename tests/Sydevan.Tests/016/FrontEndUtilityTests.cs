/*
 * Exercises the helpers that guard template creation and form input. CheckPath and CheckName
 * decide whether a new template file may be written. ValidateUserInput turns data-annotation
 * failures into messages. LinkedFormatAttribute builds a filter that hides properties tied to
 * another export format. Sample carries one attribute of each kind plus an unmarked Width.
 */
using System.ComponentModel.DataAnnotations;
using System.IO;
using Sydevan.CAM.Utilities.Attributes;
using Sydevan.CAM.Utilities.Processing;
using Sydevan.Common.helper;
using Xunit;

namespace Sydevan.Tests._016
{
    public class FrontEndUtilityTests
    {
        private class Sample
        {
            [Required(ErrorMessage = "Path is required")]
            public string Path { get; set; }

            /// <summary>
            /// Depth belongs only to MPR, so a filter built for any other format names it.
            /// </summary>
            [LinkedFormat("MPR")]
            public int Depth { get; set; }

            public int Width { get; set; }
        }

        [Fact]
        public void CheckNameAndPath_DecideWhetherANewTemplateMayBeWritten()
        {
            string folder = Directory.CreateTempSubdirectory("cam016").FullName;
            try
            {
                File.WriteAllText(Path.Combine(folder, "Taken.ppj"), "{}");
                // The extension is accepted with or without its dot, so the second call fails
                // because Taken.ppj already exists.
                Assert.True(folder.CheckPath("New", "ppj"));
                Assert.False(folder.CheckPath("Taken", ".ppj"));
                // A missing folder and a null folder both give false rather than throwing.
                Assert.False(Path.Combine(folder, "missing").CheckPath("New", "ppj"));
                Assert.False(((string)null).CheckPath("New", "ppj"));
                // Names with a separator, a leading space or no characters are all refused.
                Assert.False("a/b".CheckName());
                Assert.False(" padded".CheckName());
                Assert.False("".CheckName());
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void ValidateUserInput_NamesWhatIsMissing_NullWhenComplete()
        {
            Assert.Equal(new[] { "Path is required" }, ProcHelper.ValidateUserInput(new Sample()));
            // A complete object yields null, not an empty list.
            Assert.Null(ProcHelper.ValidateUserInput(new Sample { Path = "C:/x" }));
        }

        [Fact]
        public void LinkedFormatFilter_HidesThePropertiesOfOtherFormats()
        {
            Assert.Equal("Not [Path] In ('Depth')", LinkedFormatAttribute.GetFilter("CIX", new Sample()));
            // The format match ignores case ("mpr" against "MPR"), and null means there is nothing
            // to hide.
            Assert.Null(LinkedFormatAttribute.GetFilter("mpr", new Sample()));
        }
    }
}
