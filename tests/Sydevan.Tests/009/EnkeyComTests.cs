/*
 * Checks the ASCII frames that the device communication class produces: one sent at once over UDP
 * to a board listening on loopback, and one queued for a board reached another way. Objects are
 * created uninitialized and only the members the calls read are set. Each frame is the command
 * text followed by a two-digit checksum and a closing #.
 */
using Sydevan.Asms2.Enkey;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using Xunit;

namespace Sydevan.Tests._009;

// A SydevanIO board on UDP: the test plays the board on 127.0.0.1.
public class EnkeyComTests
{
    [Fact]
    public void SignalSendsOneFramedCommandOverUdp()
    {
        // Port 0 lets the system choose a free port, which is read back when the device is
        // configured.
        using var board = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
        var device = (Sydevan.Asms2.Devices.EnkeyDevice)RuntimeHelpers.GetUninitializedObject(typeof(TestDevice));
        device.SydevanIO = true;
        device.IPAddress = "127.0.0.1";
        device.IPPort = ((IPEndPoint)board.Client.LocalEndPoint).Port;
        device.Address = 7;
        EnkeyCom.Signal(device, 3, 5);
        var from = new IPEndPoint(IPAddress.Any, 0);
        // The timeout makes the test fail after five seconds if no frame arrives, instead of
        // blocking.
        board.Client.ReceiveTimeout = 5000;
        var frame = Encoding.ASCII.GetString(board.Receive(ref from));
        // The checksum is the sum of the character codes of the command text, modulo 100, written
        // as two digits.
        var sum = 0;
        foreach (var c in "*04150720305")
            sum += c;
        Assert.Equal("*04150720305" + (sum % 100).ToString("00") + "#", frame);
    }

    // An Enkey board (not SydevanIO): Set queues its command until the handshake is done; the
    // port itself is not opened here.
    [Fact]
    public void SetQueuesTheDurationInSeconds()
    {
        var com = (EnkeyCom)RuntimeHelpers.GetUninitializedObject(typeof(EnkeyCom));
        var commands = new List<object>();
        // Supplying the command list makes the queued frame visible to the test.
        typeof(EnkeyCom).GetField("m_commands", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(com, commands);
        typeof(EnkeyCom).GetField("address", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(com, 99);
        com.Set(3, 5);
        var sum = 0;
        foreach (var c in "*041699203005")
            sum += c;
        Assert.Equal("*041699203005" + (sum % 100).ToString("00") + "#", commands.Single());
    }

    /// <summary>
    /// Exists only as the type handed to GetUninitializedObject to get a device instance.
    /// </summary>
    class TestDevice : Sydevan.Asms2.Devices.EnkeyDevice
    {
    }
}
