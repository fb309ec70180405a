/*
 * Tests the scanner-side parts of the barcode service: expiring element states, prefix handlers
 * and scan parsing, the serial reader that cuts raw input into lines, scanner matching, display
 * formatting and the audit queue. BarcodeParsingTests make ConfigManager.ReadUserSettingFromDb
 * return the default it is given, so prefixes come from built-in defaults rather than a database.
 * The serial reader is tested without a port and with a real pseudo-terminal from libc whose
 * master end plays the scanner: bytes written there must reach the data callback, and Write must
 * reach the master. The ConfigManager collection keeps tests that touch that static hook from
 * running in parallel.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using ASMS2.BL;
using ASMS2.BL.BarcodeScanning;
using ASMS2.BO.EF;
using ASMS2.Common;
using ASMS2.SVC;
using Xunit;

namespace Sydevan.Tests._012
{
    public class BarcodeElementStateTests
    {
        [Fact]
        public void ValuesExpireStrictlyAfterTheTimeout()
        {
            // With a five-minute timeout from a 10:00 stamp, 10:05:00 is still valid and 10:05:01
            // has expired, so expiry needs strictly more than the timeout; IsTimeOut without an
            // argument uses the current time, long past the stamp.
            var e = new BarcodeElementState(true) { Value = "LOC1", Data = "x", defdata = "d", timeout = TimeSpan.FromMinutes(5), TimeStamp = new DateTime(2024, 1, 1, 10, 0, 0) };
            Assert.False(e.IsTimeOut(new DateTime(2024, 1, 1, 10, 5, 0)));
            Assert.True(e.IsTimeOut(new DateTime(2024, 1, 1, 10, 5, 1)));
            Assert.True(e.IsTimeOut());
            // Once expired, Display shows ? and Data falls back to defdata.
            Assert.Equal(("?", "d", false), (e.Display, e.Data, e.HasValidValue));

            // A zero timeout turns expiry off and brings back the stored value and data.
            e.timeout = TimeSpan.Zero;
            Assert.Equal(("LOC1", "x", true), (e.Display, e.Data, e.HasValidValue));
            // An element made with false counts as valid with nothing set.
            Assert.True(new BarcodeElementState(false).HasValidValue);
        }

        [Fact]
        public void LocationsShowTheirDataAfterTheValue()
        {
            var loc = new BarcodeElementStateLocation { Value = "12", Data = "/A" };
            // Value reads back as the stored value with Data appended.
            Assert.Equal("12/A", loc.Value);
            // InitValue clears the location, so it shows ? and is no longer valid.
            loc.InitValue();
            Assert.Equal(("?", false), (loc.Display, loc.HasValidValue));
        }
    }

    [Collection("ConfigManager")]
    public class BarcodeParsingTests
    {
        public BarcodeParsingTests()
        {
            // As the service's Main does before the database is known.
            ConfigManager.ReadUserSettingFromDb = (key, defvalue) => defvalue;
        }

        [Fact]
        public void PrefixHandlersStripTheirPrefixAndWhatFollowsItsFirstCharacter()
        {
            var got = new List<(string, string)>();
            // The match is case-sensitive and an empty scan never matches; after #B# the data
            // stops at the next # (the prefix's first character), so 123 is passed with #B# and #X
            // is dropped.
            var hash = new BarcodeASMS.BCHandler(BarcodeASMS.PARAM_BCRID_HASH_BARCODE, (d, p) => { got.Add((d, p)); return true; });
            Assert.True(hash.Check("#B#123#X"));
            Assert.False(hash.Check("#b#123"));
            Assert.False(hash.Check(""));
            // LOC12 gives 12; the handler built from two settings joins them into STOCKORDER, so
            // STOCKORDER55 gives 55.
            Assert.True(new BarcodeASMS.BCHandler(BarcodeASMS.PARAM_BCRLOCATION_NAME, (d, p) => { got.Add((d, p)); return true; }).Check("LOC12"));
            Assert.True(new BarcodeASMS.BCHandler(BarcodeASMS.PARAM_BCRSTOCK_NAME, BarcodeASMS.PARAM_BCRREF_NAME, (d, p) => { got.Add((d, p)); return true; }).Check("STOCKORDER55"));
            Assert.Equal(new[] { ("123", "#B#"), ("12", "LOC"), ("55", "STOCKORDER") }, got);

            // A setting with no value gives a handler that never matches; a handler without any
            // setting passes the whole scan with a null prefix.
            Assert.False(new BarcodeASMS.BCHandler("NoSuchSetting", (d, p) => true).Check("anything"));
            Assert.True(new BarcodeASMS.BCHandler((d, p) => p == null && d == "free").Check("free"));
        }

        [Fact]
        public void ParseSkipsGarbageSplitsTheReaderAndTakesTheFirstHandlerInOrder()
        {
            var scan = new BarcodeASMS("/*junk*/7:New55");
            Assert.True(scan.Parse(true));
            Assert.Equal(("7", "Action", BarcodeASMS.BCR_NEW, "55", "7:"), (scan.bc.ReaderID, scan.bc.Property, scan.bc.Value, scan.bc.Extra, scan.AdressPrefix));
            // STOCK followed by ORDER is an R41 reservation; the plain STOCK handler comes after it.
            scan = new BarcodeASMS("STOCKORDER5");
            // With no reader part ReaderID is empty rather than null.
            Assert.True(scan.Parse(true));
            Assert.Equal(("", BarcodeASMS.BCR_R41, "5"), (scan.bc.ReaderID, scan.bc.Value, scan.bc.Extra));
        }

        [Fact]
        public void RepeatedIndexScansAreRecognised()
        {
            // IDX-12#3 is treated as a repeat to ignore, while idx-12# and LOC12#3 are not.
            Assert.True(BarcodeASMS.IgnoreScanIfRepeated("IDX-12#3"));
            Assert.False(BarcodeASMS.IgnoreScanIfRepeated("idx-12#"));
            Assert.False(BarcodeASMS.IgnoreScanIfRepeated("LOC12#3"));
        }
    }

    public class BarcodeReaderTests
    {
        [Fact]
        public void InputIsCutIntoLinesAndFragmentsWait()
        {
            var reader = new BarcodeSerialReader();
            var lines = new List<string>();
            // Data that arrives before a callback is attached is dropped, so lost never shows up.
            reader.ProcessData("lost\r\n");
            reader.AttachDataCallback((r, s) => { lines.Add(s); return null; });
            // C waits in the buffer and joins D from the next call to make CD; the empty line
            // between \n and \r\n is not delivered, and E waits for a line end.
            reader.ProcessData("AB\r\nC");
            reader.ProcessData("D\n\r\nE");
            Assert.Equal(new[] { "AB", "CD" }, lines);
            // A lone \r also ends a line, releasing the E held back.
            reader.ProcessData("\r");
            Assert.Equal("E", lines[2]);
        }

        [Fact]
        public void ScannersWithoutSerialSettingsOpenNoPort()
        {
            var reader = new BarcodeSerialReader();
            // With no COMSettings Init succeeds without opening anything, while TwoWays is still
            // taken from the scanner.
            Assert.True(reader.Init(new Scanner { ScannerId = "S1", TwoWays = true }));
            Assert.False(reader.IsConnected);
            Assert.True(reader.TwoWays);
        }

        [Fact]
        public void SerialSettingsGivePortParityDataAndStopBits()
        {
            var reader = new BarcodeSerialReader();
            // With stop bits 0 the error names StopBits; with 1 it names the missing tty9 device
            // instead.
            Assert.False(reader.Init(new Scanner { ScannerId = "S2", COMSettings = "/nonexistent/tty9;_;0;8;0" }));
            Assert.Contains("StopBits", reader.LastErrorMessage);
            Assert.False(reader.Init(new Scanner { ScannerId = "S3", COMSettings = "/nonexistent/tty9;_;0;8;1", BaudRate = 19200 }));
            Assert.Contains("tty9", reader.LastErrorMessage);
        }

        /// <summary>
        /// These libc calls create a pseudo-terminal pair, which exists only on Unix-like systems,
        /// so the serial test below depends on the platform.
        /// </summary>
        [DllImport("libc")] static extern int posix_openpt(int flags);
        [DllImport("libc")] static extern int grantpt(int fd);
        [DllImport("libc")] static extern int unlockpt(int fd);
        [DllImport("libc")] static extern IntPtr ptsname(int fd);
        [DllImport("libc")] static extern nint write(int fd, byte[] buf, nint count);
        [DllImport("libc")] static extern nint read(int fd, byte[] buf, nint count);

        [Fact]
        public void ASerialScannerDeliversLinesAndGetsAnswers()
        {
            // The test plays the scanner on the master side of a pseudo-terminal.
            int master = posix_openpt(0x102);
            // The master must be granted and unlocked before the slave path from ptsname can be
            // opened by the reader.
            Assert.True(master > 0 && grantpt(master) == 0 && unlockpt(master) == 0);
            var port = Marshal.PtrToStringAnsi(ptsname(master));
            var lines = new BlockingCollection<string>();
            var reader = new BarcodeSerialReader();
            reader.AttachDataCallback((r, s) => { lines.Add(s); return null; });

            // The slave path serves as the port with the same settings as above; the reader's
            // error message is shown if Init fails.
            Assert.True(reader.Init(new Scanner { ScannerId = "S9", COMSettings = port + ";_;0;8;1", BaudRate = 19200 }), reader.LastErrorMessage);
            // IsPort accepts the port followed by the next two settings fields.
            Assert.True(reader.IsConnected && reader.IsPort(port + ";_;0"));
            // A \r and a \n each end a line, giving two scans.
            var scan = Encoding.ASCII.GetBytes("LOC12\r#B#5\n");
            write(master, scan, scan.Length);
            // TryTake waits up to 5000 ms for each line from the reader's own thread.
            Assert.True(lines.TryTake(out var first, 5000));
            Assert.True(lines.TryTake(out var second, 5000));
            Assert.Equal(("LOC12", "#B#5"), (first, second));
            // Write sends the prefix and the text followed by \r, read back on the master as
            // $OK\r.
            reader.Write("$", "OK");
            var answer = new byte[16];
            var n = read(master, answer, answer.Length);
            Assert.Equal("$OK\r", Encoding.ASCII.GetString(answer, 0, (int)n));
            Assert.True(reader.DeInit());
        }

        [Fact]
        public void ScannerMatchesItsIdClientAndUser()
        {
            var s = new Scanner { ScannerId = "7", ClientId = "PC1", UserAccount = "DOM\\bob" };
            // Client and user are compared without regard to case; a scanner with neither set
            // matches any values for them, null included.
            Assert.True(s.Is("7", "pc1", "x", "dom\\BOB"));
            Assert.False(s.Is("7", "PC2", "x", "DOM\\bob"));
            Assert.True(new Scanner { ScannerId = "7" }.Is("7", "any", null, null));
            // SetDefaultTimeOuts leaves LocTO at zero and turns UserReq off.
            s.SetDefaultTimeOuts();
            Assert.Equal((TimeSpan.Zero, false), (s.LocTO.Value, s.UserReq));
        }
    }

    public class ScannerDisplayTests
    {
        [Fact]
        public void MessagesGetTheScannersEscapeCodes()
        {
            // Red turns the green LED off first; a blank format shows the message alone.
            Assert.Equal("\x1b[2JSaved\x1bE\x1b[7q\x1b[8q", BarcodeState.FormatScannerMessage("Saved", "$(CLS)$(MSG)$(CR)$(RED)"));
            Assert.Equal("Saved", BarcodeState.FormatScannerMessage("Saved", " "));
            // With false, Fmt leaves the tokens as they are.
            Assert.Equal("$(CLS)x", BarcodeState.Fmt("$(CLS)x", false));
        }
    }

    public class AuditQueueTests
    {
        [Fact]
        public void EntriesGetTheirAuthorAndJsonPayloadWhenQueued()
        {
            // AddAsync fills a blank Author and serialises PayloadAsObject into Payload before it
            // returns, so the entry can be checked without awaiting.
            var entry = new AuditEntry { EntryType = AuditEntryType.ProdUpdate, PayloadAsObject = new { Id = 5 }, Author = " " };
            Audit.AddAsync(entry);
            Assert.False(string.IsNullOrWhiteSpace(entry.Author));
            Assert.Equal("{\"Id\":5}", entry.Payload);
        }
    }
}
