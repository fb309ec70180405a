/*
 * Sends timed channel signals to Enkey devices. Signal picks one of two paths. SydevanIO devices
 * get one framed ASCII command over serial or UDP. Other devices get an EnkeyCom instance that
 * opens the serial port, sends an opening command and runs a challenge-response exchange before
 * the commands held back for it are released. Port writes, reads and shutdown are all posted as
 * items on the one m_ReadWriteQueue, and Read decides from the hanshaked and expected fields which
 * stage the exchange is at.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO.Ports;
using System.Threading;
using System.Net.Sockets;
using System.Net;
using System.Security.Cryptography;
using Sydevan.Asms2.Devices;

namespace Sydevan.Asms2.Enkey
{
    public class EnkeyCom
    {
        /// <summary>
        /// Opened in the constructor. Its DataReceived handler only posts Read onto the queue, so
        /// reads go through the same queue as writes.
        /// </summary>
        SerialPort m_port;
        /// <summary>
        /// Collects received text across DataReceived events until a complete frame is present: a
        /// '#' with two characters after it.
        /// </summary>
        StringBuilder m_buffer;
        /// <summary>
        /// Holds frames and actions until the handshake completes. Signal appends Shutdown after
        /// the held Set frame, so the port is closed after that frame is posted.
        /// </summary>
        private List<Object> m_commands;

        public static void Signal(EnkeyDevice device, int channel, int duration)
        {
            // SydevanIO devices take one self-contained framed command with no handshake. The
            // serial port is tried first and UDP is used only when no port is set.
            if (device.SydevanIO)
            {
                if (!string.IsNullOrWhiteSpace(device.ComPort))
                {
                    using (var port = new SerialPort(device.ComPort, device.BaudRate))
                    {
                        port.Open();
                        port.Write(SignalSydevanIO(device.Address, channel, duration));
                        port.Close();
                    }
                }
                else if (!string.IsNullOrWhiteSpace(device.IPAddress))
                {
                    using (var client = new UdpClient())
                    {
                        var ip = IPAddress.Parse(device.IPAddress);
                        // UDP uses port 55056 when the device has no IPPort. Every character of
                        // the frame is ASCII, so cmd.Length equals the byte count.
                        client.Connect(new IPEndPoint(ip, device.IPPort.GetValueOrDefault(55056)));
                        var cmd = SignalSydevanIO(device.Address, channel, duration);
                        client.Send(Encoding.ASCII.GetBytes(cmd), cmd.Length);
                    }
                }
            }
            else
            {
                // Set is built with immediate false, so before the handshake it waits in
                // m_commands.
                var controller = new EnkeyCom(device.ComPort, device.BaudRate, device.Address);
                controller.Set(channel, duration);
                controller.m_commands.Add(new Action(controller.Shutdown));
            }
        }

        /// <summary>
        /// Builds the frame "*04" + length + address + data + checksum + "#". The data is "2" plus
        /// two-digit channel plus two-digit seconds. For channel 3, seconds 5 and address 7, the
        /// data is 20305 and the frame is *04150720305cc#, 15 characters long. The checksum adds
        /// the character codes before the "cc#" tail (597) and keeps 597 % 100 = 97, giving
        /// *0415072030597#.
        /// </summary>
        static string SignalSydevanIO(int address, int channel, int seconds)
        {
            const string key = "2ppss";
            var data = key.Remove(1, 2).Insert(1, channel.ToString().PadLeft(2, '0'));
            data = data.Remove(3, 2).Insert(3, seconds.ToString().PadLeft(2, '0'));

            var cmd = new StringBuilder();
            cmd.Append("*04LLaa").Append(data).Append("cc#");

            var len = cmd.Length.ToString().PadLeft(2, '0');
            cmd.Remove(3, 2).Insert(3, len);
            cmd.Remove(5, 2).Insert(5, address.ToString().PadLeft(2, '0'));

            var checksum = 0;
            for (var i = 0; i < cmd.Length - 3; i++)
            {
                checksum += cmd[i];
            }

            checksum %= 100;
            // Insert's argument is evaluated after Remove, so cmd.Length - 1 points just before
            // the '#'.
            cmd.Remove(cmd.Length - 3, 2).Insert(cmd.Length - 1, checksum.ToString().PadLeft(2, '0'));
            return cmd.ToString();
        }

        /// <summary>
        /// Opens the port at 8 data bits, no parity and one stop bit, then posts opcode 22 with
        /// data 1. The first complete frame Read receives after this is handled as the
        /// serial-number frame.
        /// </summary>
        public EnkeyCom(string com, int baudrate = 57600, int address = 99)
        {
            this.m_commands = new List<object>();
            this.address = 99;
            m_signal = new ManualResetEvent(false);
            m_buffer = new StringBuilder();

            m_port = new SerialPort(com, baudrate, Parity.None, 8, StopBits.One);
            m_port.Open();
            m_port.DataReceived += Port_DataReceived;

            m_ReadWriteQueue = new ASMS2.Common.ActionBlock<object>(this.ReadWrite);
            PostCommand("22", "1", this.address);
        }

        /// <summary>
        /// Runs as a queue item itself. It closes the port and then marks the queue complete.
        /// </summary>
        private void Shutdown()
        {
            m_port.Close();
            m_ReadWriteQueue.Complete();
        }

        ASMS2.Common.ActionBlock<object> m_ReadWriteQueue;

        /// <summary>
        /// Queue worker. A string is a finished frame and is written to the port. An Action, such
        /// as Read or Shutdown, is invoked. Any other item is ignored.
        /// </summary>
        void ReadWrite(object arg)
        {
            if (arg is string)
            {
                m_port.Write((string)arg);
                Console.WriteLine("Write: " + (string)arg);
            }
            else if (arg is Action)
            {
                ((Action)arg)();
            }
        }

        private void Read()
        {
            m_buffer.Append(m_port.ReadExisting());

            if (!hanshaked)
            {
                var full = m_buffer.ToString();
                var hash = full.IndexOf('#');

                // A '#' at position 0 does not count as a frame end, and the two characters after
                // '#' must already be in the buffer.
                if (hash > 0 && hash + 3 <= full.Length)
                {
                    // First frame: 26 serial characters are taken from offset 10, and a random
                    // 13-character challenge is drawn from CHARS. The expected reply is the serial
                    // digit pairs reordered by a fixed table, added digit by digit to the
                    // challenge's ASCII codes written as 26 hex digits, then rearranged by a
                    // second table.
                    if (string.IsNullOrWhiteSpace(expected))
                    {
                        m_buffer.Remove(0, hash + 3);
                        full = full.Substring(10, 26);

                        var source = new string(Enumerable.Range(0, 13).Select(x => CHARS[RandomNumberGenerator.GetInt32(CHARS.Length)]).ToArray());

                        var serialChars = full.ToCharArray();
                        var order = new[] { 5, 8, 2, 1, 12, 6, 3, 10, 0, 4, 7, 9, 11 };

                        var reordered = new StringBuilder();
                        for (var i = 0; i < 13; i++)
                        {
                            reordered.Append(serialChars[order[i] * 2]);
                            reordered.Append(serialChars[(order[i] * 2) + 1]);
                        }

                        var serialDigits = new int[26];
                        for (var i = 0; i < 26; i++)
                        {
                            serialDigits[i] = (int)char.GetNumericValue(reordered[i]);
                        }

                        var sourceChars = source.ToCharArray();
                        var sourceCodes = new int[13];

                        for (var i = 0; i < 13; i++)
                        {
                            sourceCodes[i] = (int)sourceChars[i];
                        }

                        var sourceHex = "";

                        for (var i = 0; i < 13; i++)
                        {
                            // Each code is at least 48, so x2 always gives two digits. For
                            // example, 'A' is 65, which is written as 41.
                            sourceHex += string.Format("{0:x2}", Convert.ToUInt32(sourceCodes[i].ToString()));
                        }

                        var sums = new int[26];
                        for (var i = 0; i < 26; i++)
                        {
                            sums[i] = (int)int.Parse(sourceHex[i].ToString(), System.Globalization.NumberStyles.HexNumber) + serialDigits[i];
                            if (i != 0)
                            {
                                // The carry goes to the preceding digit: f plus 9 is 24, which
                                // adds 1 to the previous position and leaves 24 % 16 = 8.
                                sums[i - 1] = sums[i - 1] + (sums[i] / 16);
                            }
                        }

                        var sumHex = "";
                        for (var i = 0; i < 26; i++)
                        {
                            sumHex = sumHex + (sums[i] % 16).ToString("x");
                        }

                        var permutation = new int[] { 13, 0, 12, 21, 25, 10, 20, 1, 22, 8, 11, 19, 2, 18, 3, 7, 14, 24, 4, 23, 5, 15, 6, 16, 9, 17 };

                        var response = new StringBuilder();
                        for (var i = 0; i < 26; i++)
                        {
                            var c = permutation[i];
                            var ch = sumHex[c].ToString(); ;
                            response.Append(ch);
                        }

                        expected = response.ToString().ToUpper();

                        Console.WriteLine("Serial Number");
                        // The challenge goes out as opcode 22 with data "4" followed by the 13
                        // characters.
                        PostCommand("22", "4" + source, address);

                    }
                    else
                    {
                        // The next complete frame is taken as the reply to the challenge. It is
                        // removed, the handshake is marked done, and the held items are posted in
                        // their original order and then cleared.
                        m_buffer.Remove(0, hash + 3);
                        full = full.Substring(10, 26);
                        Console.WriteLine("HS Response");
                        hanshaked = true;

                        if (m_commands.Any())
                        {
                            foreach (var n in m_commands)
                            {
                                m_ReadWriteQueue.Post(n);
                            }
                            m_commands.Clear();
                        }
                    }
                }
            }
            else
            {
                // After the handshake, each complete frame is removed from the buffer and logged
                // without its '*' and '#'.
                var full = m_buffer.ToString();
                var hash = full.IndexOf('#');

                if (hash > 0 && hash + 3 <= full.Length)
                {
                    m_buffer.Remove(0, hash + 3);
                    Console.WriteLine("Read: " + full.Trim('*', '#'));
                }
            }
        }

        ManualResetEvent m_signal;
        /// <summary>
        /// Once true, PostCommand sends at once and Read only logs frames.
        /// </summary>
        bool hanshaked;
        int address;
        /// <summary>
        /// Empty until the serial frame is handled. Read uses empty versus set to tell the first
        /// frame from the challenge reply.
        /// </summary>
        string expected;
        /// <summary>
        /// RandomNumberGenerator.GetInt32 gives a uniform index into this alphabet.
        /// </summary>
        const string CHARS = "ABCDEFGHIJKLMNOPQRSTUVWXYZ1234567890";

        void Port_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            m_ReadWriteQueue.Post(new Action(Read));
        }

        public void Set(int channel, int duration)
        {
            PostCommand("04", "2" + channel.ToString().PadLeft(2, '0') + "0" + duration.ToString().PadLeft(2, '0'), address, false);
        }

        /// <summary>
        /// The length field is data.Length + 10, which is the whole frame length. For example,
        /// Set(3, 5) with address 99 gives *041699203005, and its checksum 57 completes
        /// *04169920300557#, which is 16 characters.
        /// </summary>
        private void PostCommand(string opcode, string data, int address, bool immediate = true)
        {
            var cmd = new StringBuilder("*");
            cmd.Append(opcode);
            cmd.Append((data.Length + 10).ToString());
            cmd.Append(address.ToString().PadLeft(2, '0'));
            cmd.Append(data);
            cmd.Append(CheckSum(cmd).ToString().PadLeft(2, '0'));
            cmd.Append("#");

            if (hanshaked || immediate)
            {
                m_ReadWriteQueue.Post(cmd.ToString());
            }
            else
            {
                m_commands.Add(cmd.ToString());
            }
        }

        /// <summary>
        /// Adds the low byte of every character code so far and keeps the last two decimal digits,
        /// so a sum of 657 gives 57.
        /// </summary>
        int CheckSum(StringBuilder cmd)
        {
            var sum = 0;
            for (var i = 0; i < cmd.Length; i++)
            {
                sum += (byte)cmd[i];
            }
            return sum % 100;
        }
    }
}
