using Sydevan.Asms2.Optimizer;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace Sydevan.Tests._009;

// The COWIN link: the test plays COWIN with a TcpListener on 127.0.0.1, on the port the CowinPort setting names.
public class CowinTests
{
    [Fact]
    public async Task OptimizeSendsTheScriptForTheOrder()
    {
        var cowin = new TcpListener(IPAddress.Loopback, 0);
        cowin.Start();
        var port = ((IPEndPoint)cowin.LocalEndpoint).Port.ToString();
        // The settings the program reads from its database; the optimize script keeps its default.
        var before = ASMS2.Common.ConfigManager.ReadUserSettingFromDb;
        ASMS2.Common.ConfigManager.ReadUserSettingFromDb = (key, value) => key == "CowinPort" ? port : value;
        var accept = cowin.AcceptTcpClientAsync();
        // COWIN answers on the port, so it is not started; the script is queued with the order id.
        try
        {
            Cowin.OptimizeProductionOrder(42);
        }
        finally
        {
            ASMS2.Common.ConfigManager.ReadUserSettingFromDb = before;
        }
        using var client = await accept.WaitAsync(System.TimeSpan.FromSeconds(10));
        var reader = new StreamReader(client.GetStream(), Encoding.ASCII);
        var read = Task.Run(async () => await reader.ReadLineAsync() + "|" + await reader.ReadLineAsync());
        Assert.Equal("OPEN (42; 'ISM')|SAVE PATH ('$(DocDir)'; 42; 'R41')", await read.WaitAsync(System.TimeSpan.FromSeconds(10)));
        cowin.Stop();
    }
}
