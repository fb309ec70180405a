/*
 * Turns a raw scanner character stream into whole barcode lines and hands them to the owner
 * through callbacks. A concrete reader reports incoming text via ProcessData and failures via
 * ProcessError, and callers register handlers first with AttachDataCallback and
 * AttachErrorCallback. The class keeps partial input between calls, so one handler consumes the
 * lines in order. The assigned scanner record supplies the two-way and confirm flags, and
 * BarcodeScanResult carries what a data handler decides back to the caller.
 */
using System;
using System.Collections.Generic;

namespace ASMS2.BL.BarcodeScanning
{
    public abstract class BarcodeReader
    {
        public const int TYPE_SCANNER_NONE = 0;
        public const int TYPE_SCANNER_COM = 1;
        public const int TYPE_SCANNER_FILE = 2;

        public delegate BarcodeScanResult ProcessBcrBuffer(BarcodeReader bcr, string szData);
        public delegate void ProcessBcrError(BarcodeReader bcr, string szError);

        private ProcessBcrBuffer m_ProcessBuffer = null;
        private ProcessBcrError m_ProcessError = null;

        public BO.EF.Scanner scanner = null;
        public Dictionary<string, BO.EF.Scanner> scanners = new Dictionary<string, BO.EF.Scanner>();

		/// <summary>
		/// Setting this while no scanner record is assigned does nothing, and the getter then
		/// reports false.
		/// </summary>
		public bool TwoWays
        {
            set
            {
                if (scanner != null)
                    scanner.TwoWays = value;
            }
            get
            {
                return scanner != null ? scanner.TwoWays : false;
            }
        }

        /// <summary>
        /// Read-only view of the assigned scanner's Confirm flag, false when no scanner is
        /// assigned.
        /// </summary>
        public bool NeedsConfirm
        {
            get
            {
                return scanner != null ? scanner.Confirm : false;
            }
        }
        public string LastErrorMessage { set; get; }
        public abstract bool Init(string szParam01, int[] iParams);
        public abstract bool DeInit();
        public abstract void Write(string szPrefix, string szData);
        public abstract bool IsConnected { get;}

        /// <summary>
        /// Holds text received after the last CR or LF, so a barcode split across several
        /// ProcessData calls is only delivered once its line ending arrives.
        /// </summary>
        private string bcrBuffer = "";
        public static char[] delim_crlf = new char[] { '\r', '\n' };

        public void AttachDataCallback(ProcessBcrBuffer procBuffer)
        {
            m_ProcessBuffer = procBuffer;
        }

        public void AttachErrorCallback(ProcessBcrError procError)
        {
            m_ProcessError = procError;
        }

        /// <summary>
        /// Raw data is neither buffered nor delivered until a data callback is attached. Any data
        /// passed in before then is lost.
        /// </summary>
        public void ProcessData(string szDataRaw)
        {
            if (m_ProcessBuffer == null || string.IsNullOrEmpty(szDataRaw))
                return;

            bcrBuffer += szDataRaw;

            int delimPos;

            // Example: the buffer "AB\r\nCD" delivers "AB", drops the "\r", drops the "\n", then
            // leaves "CD" waiting for its line ending.
            while ((delimPos = bcrBuffer.IndexOfAny(delim_crlf)) >= 0)
            {
                // A delimiter at position 0 means an empty segment, such as the LF of a CRLF pair,
                // so nothing is delivered for it.
                if (delimPos > 0)
                {
                    var scannerData = bcrBuffer.Substring(0, delimPos);

                    m_ProcessBuffer(this, scannerData);
                }

                // The delimiter is removed together with the text before it, so the loop always
                // shortens the buffer and ends.
                bcrBuffer = bcrBuffer.Remove(0, delimPos + 1);
            }
        }

        /// <summary>
        /// The message is stored even when no error callback is attached, so LastErrorMessage still
        /// shows the latest failure.
        /// </summary>
        public void ProcessError(string szError)
        {
            LastErrorMessage = szError;
            if (m_ProcessError != null)
                m_ProcessError(this, szError);
        }

	} // end class BarcodeReader

    /// <summary>
    /// Filled in by the data callback. ScannerMessage and ScannerPrefix are the text to send back
    /// to the scanner, presumably through Write.
    /// </summary>
    public class BarcodeScanResult
    {
        public bool EditArticleAction;
        public bool NewArticleAction;
        public int ProfileId;
        public string MachineName;
        public string Message;
        public string ScannerMessage; // Message to be sent back to scanner
        public string ScannerPrefix;
        public int? ArticleId;
        public bool Error;
    }


}
