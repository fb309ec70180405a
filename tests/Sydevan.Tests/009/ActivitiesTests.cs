/*
 * Calls the Activities file steps directly on unique temporary paths: writing in a chosen encoding
 * or as JSON, matching file masks, and waiting for a file to appear.
 */
using Sydevan.Asms2.Workflows;
using System.IO;
using System.Threading;
using Xunit;

namespace Sydevan.Tests._009;

// The file activities that workflows call by name (a Workflow itself runs a Script row, which needs the database).
public class ActivitiesTests
{
    [Fact]
    public void WriteFileChoosesEncodingAndFormat()
    {
        var dir = Path.Combine(Path.GetTempPath(), "act009_" + System.Guid.NewGuid().ToString("N"));
        // The missing "new" folder is created, and since "ansi" cannot hold é it is written as
        // '?'.
        Activities.WriteFile(Path.Combine(dir, "new", "a.txt"), "é1", "ansi");
        Assert.Equal("?1", File.ReadAllText(Path.Combine(dir, "new", "a.txt")));
        // Content that is not a string is written as compact JSON.
        Activities.WriteFile(Path.Combine(dir, "b.json"), new { N = 8 }, null);
        Assert.Equal("{\"N\":8}", File.ReadAllText(Path.Combine(dir, "b.json")));
        Assert.True(Activities.FitsMask("out/8.TXT", "*.txt"));
        // The mask must match the whole name, ignoring case, so a trailing ".bak" fails.
        Assert.False(Activities.FitsMask("out/8.txt.bak", "*.txt"));
        Directory.Delete(dir, true);
    }

    [Fact]
    public void WaitForFileContinuesOnceTheFileIsThere()
    {
        var file = Path.Combine(Path.GetTempPath(), "act009_" + System.Guid.NewGuid().ToString("N"));
        using var done = new ManualResetEventSlim();
        // The callback comes later, on its own; the 1.5 s check makes sure it does not fire early,
        // and 20 s is how long the step waits.
        Activities.WaitForFile(file, x => done.Set(), System.TimeSpan.FromSeconds(20));
        Assert.False(done.Wait(1500));
        File.WriteAllText(file, "x");
        Assert.True(done.Wait(10000));
        File.Delete(file);
    }
}
