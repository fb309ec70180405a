/*
 * Tests TcpClient2Cowin against a TcpListener on loopback port 0, so the OS picks a free port,
 * which is read back from LocalEndpoint. SendCmd connects and writes an XML command. Replies
 * arrive on a reader thread, which raises OnDataReceived. That thread sits in the private field
 * readthread, which the tests read by reflection so they can join it. Other tests cover parsing
 * the "host:port" address, the SendCmd failure paths and the static Combine helper.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using TCP2COWIN;
using Xunit;

namespace Sydevan.Tests._006
{
	public class TcpClient2CowinTests
	{
		[Fact]
		public void SendCmd_writes_the_IPC_command_and_raises_the_reply()
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			var client = new TcpClient2Cowin("127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
			string reply = null;
			var received = new ManualResetEventSlim();
			client.OnDataReceived += (s, e) => { reply = ((StringEventArgs)e).data; received.Set(); };

			Assert.True(client.SendCmd("optimize", "7"), client.LastErrorMessage);
			using (var peer = listener.AcceptTcpClient())
			{
				var stream = peer.GetStream();
				string sent = "";
				var buffer = new byte[4096];
				// One Read may return only part of the message, so chunks are collected until the
				// closing root tag arrives.
				while (!sent.Contains("</sydevan>"))
					sent += Encoding.UTF8.GetString(buffer, 0, stream.Read(buffer, 0, buffer.Length));
				// The expected shape is sydevan, then IPC, then command. The second SendCmd
				// argument becomes the id attribute, and the first becomes the element text.
				var command = XElement.Parse(sent).Element("IPC").Element("command");
				Assert.Equal("7", (string)command.Attribute("id"));
				Assert.Equal("optimize", command.Value);

				stream.Write(Encoding.UTF8.GetBytes("<done/>"));
				Assert.True(received.Wait(5000));
				Assert.Equal("<done/>", reply);

				// Close ends the reader thread that is waiting for the next reply.
				client.Close();
				// readthread is private, so it is read by reflection; renaming that field breaks
				// these tests. Join then proves that Close ended the reader within five seconds.
				var reader = (Thread)typeof(TcpClient2Cowin).GetField("readthread", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(client);
				Assert.True(reader.Join(5000));
			}
			listener.Stop();
		}

		[Fact]
		public void Reader_ends_when_the_optimizer_closes_the_connection()
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			var client = new TcpClient2Cowin("127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
			client.OnDataReceived += (s, e) => { };
			Assert.True(client.SendCmd("optimize"), client.LastErrorMessage);
			var reader = (Thread)typeof(TcpClient2Cowin).GetField("readthread", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(client);
			// A reader still waiting does not keep the process from ending.
			Assert.True(reader.IsBackground);
			// The accepted connection is closed at once, so the peer hangs up first, and the
			// reader must end by itself before client.Close runs.
			listener.AcceptTcpClient().Close();
			Assert.True(reader.Join(5000));
			client.Close();
			listener.Stop();
		}

		[Fact]
		public void Address_is_host_and_port_or_a_port_on_this_machine()
		{
			// "host:port" splits into a name and a number, and a bare number means that port on
			// 127.0.0.1. A non-numeric port throws FormatException from the constructor.
			var c = new TcpClient2Cowin("optimizer:5001");
			Assert.Equal(("optimizer", 5001), (c.hostname, c.portnumber));
			c = new TcpClient2Cowin("5002");
			Assert.Equal(("127.0.0.1", 5002), (c.hostname, c.portnumber));
			Assert.Throws<FormatException>(() => new TcpClient2Cowin("optimizer:x"));
		}

		[Fact]
		public void SendCmd_fails_without_port_command_or_peer()
		{
			// Three failures return false instead of throwing: an address with no port, an empty
			// command to a live listener, and a port whose listener has stopped. In the last case
			// LastErrorMessage names the SocketException.
			Assert.False(new TcpClient2Cowin("").SendCmd("optimize"));
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			Assert.False(new TcpClient2Cowin(port.ToString()).SendCmd(""));
			listener.Stop();
			var client = new TcpClient2Cowin(port.ToString());
			Assert.False(client.SendCmd("optimize"));
			Assert.Contains("SocketException", client.LastErrorMessage);
		}

		[Fact]
		public void Combine_takes_whole_cut_or_no_lengths()
		{
			byte[] a = { 1, 2, 3, 4 }, b = { 5, 6 };
			// A negative length, or one past the end (10 for a four-byte array), takes the whole
			// array. A smaller length takes that many leading bytes, and a null array adds
			// nothing. So (a, -1, b, 1) gives 1, 2, 3, 4 and then 5.
			Assert.Equal(new byte[] { 1, 2, 3, 4, 5 }, TcpClient2Cowin.Combine(a, -1, b, 1));
			Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6 }, TcpClient2Cowin.Combine(a, 10, b, -1));
			Assert.Equal(new byte[] { 5, 6 }, TcpClient2Cowin.Combine(null, 3, b, 2));
			Assert.Equal(new byte[] { 1, 2 }, TcpClient2Cowin.Combine(a, 2, null, -1));
		}
	}
}
