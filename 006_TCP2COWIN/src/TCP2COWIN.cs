/*
 * Sends text commands to a TCP server inside an XML envelope and raises an event with each chunk
 * of text read back. The constructor only parses the target; SendCmd connects on demand through
 * Open, writes the XML, then calls StartReading. StartReading launches a single background thread,
 * and only if an OnDataReceived handler exists. That thread runs Read on the shared client,
 * raising the event once per read until the peer closes or Close interrupts it.
 */
using System;
using System.Net.Sockets;
using System.Threading;
using System.Text;
using System.Xml.Linq;

namespace TCP2COWIN {
	public class StringEventArgs : EventArgs {
		public string data { get; set; }

		public StringEventArgs(string data) {
			this.data = data;
		}
	}

	/// <summary>
	/// OnDataReceived is a plain EventHandler, so handlers must cast the EventArgs to
	/// StringEventArgs to get the text.
	/// </summary>
	public class TcpClient2Cowin {
		public string hostname;
		public int portnumber;
		const bool bAsXML = true;
		public string LastErrorMessage { get; set; }
		public event EventHandler OnDataReceived;

		readonly TcpClient client;
		private Thread readthread;
		public TcpClient2Cowin(string ipaddress) {
			client = new TcpClient();
			if (!String.IsNullOrEmpty(ipaddress)) {
				if (ipaddress.IndexOf(':') >= 0) {
					String[] s = ipaddress.Split(':');
					hostname = s[0];
					this.portnumber = Convert.ToInt32(s[1]);
				}
				else {
					this.portnumber = Convert.ToInt32(ipaddress);
					hostname = "127.0.0.1";
				}
			}
		}
		~TcpClient2Cowin() {
			Close();
		}
		public void Close() {
			// Closing the socket ends the reader thread's waiting read and so the thread.
			client.Close();
		}
		public bool Open() {
			if (client!=null) {
				if (!client.Connected) {
					client.Connect(hostname, portnumber);
				}
				return true;
			}
			return false;
		}

	public bool SendCmd(String cmd, String id=null) {
		try {
	    // Returns false on an empty host, port 0 or an empty cmd, and on any exception, whose text
	    // goes to LastErrorMessage.
	    if (!String.IsNullOrEmpty(hostname) && portnumber!=0 && !String.IsNullOrEmpty(cmd)) {
		if (Open()) {
		    XElement command = new XElement("command", cmd);
		    if (!String.IsNullOrEmpty(id)) {
			command.SetAttributeValue("id", id);
		    }
		    // For cmd "status" and id "7" this yields <sydevan><IPC><command
		    // id="7">status</command></IPC></sydevan>.
		    String sxml = new System.Xml.Linq.XElement("sydevan", new System.Xml.Linq.XElement("IPC", command)).ToString();
		    NetworkStream stream = client.GetStream();
		    byte[] msg = System.Text.Encoding.Default.GetBytes(sxml);
		    stream.Write(msg, 0, msg.Length);
		    StartReading(stream);
		    return true;
		    }
		}
	    }
	    catch (System.Exception ex) {
		LastErrorMessage = ex.ToString();
	    }
	return false;
	}
	static public byte[] Combine(byte[] first, int firstl, byte[] second, int secondl) {
	    // A negative length means the whole array, a longer one is clipped, and null counts as 0.
	    // For a 4-byte first with firstl 10 and a 3-byte second with -1, the result has 7 bytes.
	    firstl = first!=null?firstl<0? first.Length:Math.Min(firstl,first.Length):0;
	    secondl = second!=null?secondl<0? second.Length:Math.Min(secondl, second.Length):0;
	    byte[] combined = new byte[firstl + secondl];
	    if (firstl > 0)
		    System.Buffer.BlockCopy(first, 0, combined, 0, firstl);
	    if (secondl > 0)
		    System.Buffer.BlockCopy(second, 0, combined, firstl, secondl);
	    return combined;
	}
	protected void Read() {
	    try {
	    while (client.Connected) {
		NetworkStream ns = client.GetStream();
		if (ns.CanRead) {
		    byte[] dataArray = new Byte[client.ReceiveBufferSize];
		    // Each event carries what one Read returned, so one reply may span several events.
		    int ilen = ns.Read(dataArray, 0, dataArray.Length);
		    if (ilen > 0) {
			string data = Encoding.UTF8.GetString(dataArray, 0, ilen);
					OnDataReceived?.Invoke(this, new StringEventArgs(data));
		    }
		    // A read that returns no bytes means the peer closed the connection; that ends the reader thread.
		    else break;
		}
	    }
	    }
	    // A read cut off by Close (or a lost connection) throws; that ends the reader thread.
	    catch (Exception) when (!client.Connected) { }
	}
	static private void Reading(Object obj) {
	if (obj != null)
	    ((TcpClient2Cowin)obj).Read();
	}
	private void StartReading(NetworkStream stream) {
	    if (client.Connected && OnDataReceived!=null) {
	    // The thread is created once, and later sends reuse it.
	    if (readthread == null) {
		ParameterizedThreadStart st = new ParameterizedThreadStart(Reading);
		// A background thread, so a reader still waiting for a reply does not keep the process alive.
		readthread = new Thread(st) { IsBackground = true };
		readthread.Start(this);
	    }
	    }
	}
    }
}
