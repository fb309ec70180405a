using Sydevan.Asms2.Workflows;
using System.IO;
using Xunit;

namespace Sydevan.Tests._009;

// A workflow's file steps given a bare file name work in the current folder (it has no folder part to create).
public class ActivitiesBareNameTests
{
    [Fact]
    public void FileStepsTakeABareFileName()
    {
        var name = "act009_" + System.Guid.NewGuid().ToString("N");
        try
        {
            Activities.WriteFile(name + ".txt", "out", null);
            Activities.CopyFile(name + ".txt", name + "_copy.txt");
            Activities.RenameFile(name + ".txt", name + "_moved.txt");
            Assert.Equal("out", File.ReadAllText(name + "_copy.txt"));
            Assert.Equal("out", File.ReadAllText(name + "_moved.txt"));
            Assert.False(File.Exists(name + ".txt"));
        }
        finally
        {
            File.Delete(name + ".txt");
            File.Delete(name + "_copy.txt");
            File.Delete(name + "_moved.txt");
        }
    }
}
