using Sydevan.Asms2.Optimizer;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace Sydevan.Tests._009;

// The COWIN link: the test plays COWIN with a TcpListener on 127.0.0.1, on the port the CowinPort setting names.
[Collection("ConfigManager")]
public class CowinTests
{
    [Fact]
    public async Task OptimizeSendsTheScriptForTheOrder()
    {
        var cowin = new TcpListener(IPAddress.Loopback, 0);
        cowin.Start();
        var port = ((IPEndPoint)cowin.LocalEndpoint).Port;
        // The CowinPort user setting points COWIN at this machine's listener (reading it first
        // makes the settings file); where the file can't be read the database lookup gives them.
        var script = "OPEN ($(POId); 'ISM')\r\nMSG 'Optimized PO $(poid)'";
        var before = ASMS2.Common.ConfigManager.ReadUserSettingFromDb;
        ASMS2.Common.ConfigManager.ReadUserSettingFromDb = (key, value) => key == "CowinPort" ? port.ToString() : key == "CowinOptimizePOScript" ? script : value;
        _ = Cowin.CowinPort;
        Cowin.CowinPort = port;
        Cowin.CowinOptimizePOScript = script;
        var accept = cowin.AcceptTcpClientAsync();
        // COWIN answers on the port, so it is not started; the script is queued with the order id
        // (the placeholder matched in any case).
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
        Assert.Equal("OPEN (42; 'ISM')|MSG 'Optimized PO 42'", await read.WaitAsync(System.TimeSpan.FromSeconds(10)));
        cowin.Stop();
    }
}
