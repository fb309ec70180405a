using Sydevan.Asms2.Rest;
using System.IO;
using Xunit;

namespace Sydevan.Tests._009;

// The REST actions that answer without a database: /barcode hands the scan to ProcessBarcode, /Html serves files.
public class RestActionTests
{
    static object Run(string scan)
    {
        var action = new BarcodeAction();
        ((BarcodeAction.ScanArgs)action.Parameters).Scan = scan;
        action.Execute();
        return action.Result;
    }

    [Fact]
    public void ScanIsHandedOnWithItsSeparator()
    {
        BarcodeAction.ProcessBarcode = x => "got " + x;
        Assert.Equal(new { result = true, message = "got A#B" }.ToString(), Run("A<>B").ToString());
        Assert.Equal(new { result = true, message = "got A#<>B" }.ToString(), Run("A#<>B").ToString());
        Assert.Equal(new { result = false, message = "Scan parameter is missing" }.ToString(), Run(" ").ToString());
        BarcodeAction.ProcessBarcode = x => throw new System.InvalidOperationException("bad scan");
        Assert.Equal(new { result = false, message = "bad scan" }.ToString(), Run("X").ToString());
    }

    [Fact]
    public void HtmlFilesComeFromTheirFolderOnly()
    {
        var root = Path.GetDirectoryName(typeof(FileAction).Assembly.Location);
        Directory.CreateDirectory(Path.Combine(root, "Html"));
        File.WriteAllText(Path.Combine(root, "Html", "map009.html"), "<p>map</p>");
        File.WriteAllText(Path.Combine(root, "secret009.txt"), "secret");
        var page = new FileAction("Html", "map009.html", "text/html");
        page.Execute();
        Assert.Equal("<p>map</p>", page.Result);
        // A path out of the folder is not read from disk; no resource holds it either.
        Assert.ThrowsAny<System.ArgumentException>(() => new FileAction("Html", "../secret009.txt", "text/html").Execute());
        File.Delete(Path.Combine(root, "secret009.txt"));
        File.Delete(Path.Combine(root, "Html", "map009.html"));
        // The workflow dialog's page ships beside the assembly.
        page = new FileAction("Html", "workflow.html", "text/html");
        page.Execute();
        Assert.Contains("function getWorkflowAsString()", (string)page.Result);
    }
}
