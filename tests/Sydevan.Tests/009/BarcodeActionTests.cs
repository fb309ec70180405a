using Sydevan.Asms2.Rest;
using Xunit;

namespace Sydevan.Tests._009;

// The /barcode action hands the scan to ProcessBarcode; it needs no database.
public class BarcodeActionTests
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
}
