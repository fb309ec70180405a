/*
 * Connects a barcode scanner over a serial port. Init(Scanner) records the scanner and, for real
 * devices, turns its semicolon-separated COM settings into arguments for the lower-level Init,
 * which opens the port and attaches its event handlers. Received text and port errors go to the
 * base class's ProcessData and ProcessError, Write sends carriage-return-terminated commands, and
 * DeInit closes the port. IsConnected reports whether the shared port field is open.
 */
using System;
using System.IO.Ports;
using ASMS2.BO.EF;
using ASMS2.Common;

namespace ASMS2.BL.BarcodeScanning
{
  public class BarcodeSerialReader : BarcodeReader
  {
    public string ComSettings
    {
      get { return scanner != null ? scanner.COMSettings : null; }
    }

    public string Port
    {
      get { return this.m_Port != null ? this.m_Port.PortName : string.Empty; }
    }

    public bool IsPort(string com)
    {
      if (string.IsNullOrEmpty(com))
        return false;
      // Both sides get a trailing ";" so a port is matched only whole: with Port "COM1",
      // "COM10;9600" becomes "com10;9600;" and does not start with "com1;".
      string szTest = this.Port.ToLower() + ";";
      return (com.ToLower() + ";").StartsWith(szTest);
    }

    private SerialPort m_Port;


    public void Add(Scanner scanner)
    {
      this.scanners.Add(scanner.ScannerId, scanner);
      this.scanner = scanner;
    }

    public bool Init(Scanner scanner)
    {
      this.scanners.Add(scanner.ScannerId, scanner);
      this.scanner = scanner;
      var parameters = scanner.COMSettings;

      if (scanner.IsRealScanner)
      {
        // Fields are read by position: 0 port, 2 parity, 3 data bits, 4 stop bits. Field 1 is
        // skipped; the baud rate comes from scanner.BaudRate, or 9600 when that is not positive.
        var connectionParameters = parameters.Split(';');
        int value = 0;
        string port = string.Empty;
        int baudRate = 9600;
        if (scanner.BaudRate > 0)
          baudRate = scanner.BaudRate;

        int parity = 0;
        int dataBits = 8;
        int stopBits = 1;
        if (connectionParameters.Length > 0)
          port = connectionParameters[0];

        if (connectionParameters.Length > 2 && int.TryParse(connectionParameters[2], out value))
          parity = value;

        if (connectionParameters.Length > 3 && int.TryParse(connectionParameters[3], out value))
          dataBits = value;

        if (connectionParameters.Length > 4 && int.TryParse(connectionParameters[4], out value))
          stopBits = value;

        return this.Init(port, new int [] { baudRate, parity, dataBits, stopBits });
      }
      // A scanner that is not real is registered without opening any port and counts as a success.
      return true;
    }

    public override bool Init(string szParam01, int[] iParams)
    {
      bool bInited = false;
      // iParams order is baud rate, parity, data bits, stop bits, cast to the SerialPort enums.
      if (iParams == null || iParams.Length < 4)
        return false;
      try
      {
        m_Port = new SerialPort(szParam01, iParams[0], (Parity)iParams[1], iParams[2], (StopBits)iParams[3]);
        if (m_Port != null)
        {
          // Handlers are attached before Open so no incoming data is missed.
          m_Port.DataReceived += new SerialDataReceivedEventHandler(port_DataReceived);
          m_Port.ErrorReceived += new SerialErrorReceivedEventHandler(port_ErrorReceived);
          m_Port.Open();
          bInited = true;
        }
      }
      catch (Exception exc)
      {
        Logger.Error(exc);
        // A failed open is logged and left in LastErrorMessage, and the method returns false
        // instead of throwing.
        LastErrorMessage = exc.Message;
      }
      return bInited;
    }

    private void port_ErrorReceived(object sender, SerialErrorReceivedEventArgs e)
    {
      if (m_Port != null)
      {
        this.ProcessError(e.EventType.ToString());
      }
    }


    public override bool DeInit()
    {
      bool bDeInited = false;
      if (m_Port != null)
      {
        if (m_Port.IsOpen)
        {
          try
          {
            m_Port.Close();
            // True only when an open port was closed; an already closed or missing port gives
            // false.
            bDeInited = true;
          }
          catch (System.IO.IOException)
          {
            throw;
          }
        }
      }
      return bDeInited;
    }


    #region [-> (virtual) methods <-]

    private void port_DataReceived(object sender, SerialDataReceivedEventArgs e)
    {
      if (m_Port == null)
        return;

      // ReadExisting returns whatever is buffered, so one scan may arrive split over several
      // calls.
      this.ProcessData(m_Port.ReadExisting());
    }

    #endregion [-> (virtual) methods <-]


    #region [-> public interface <-]

    public override void Write(string prefix, string message)
    {
      if (m_Port == null)
        return;
      string msgToSend = (string.IsNullOrEmpty(prefix) ? message : prefix + message) + "\r";
      try
      {
        Logger.Debug("Sending to scanner: \'" + msgToSend + "\'");
        m_Port.Write(msgToSend);

      }
      catch (Exception exc)
      {
        Logger.Error(exc);
        throw;
      }
    }

    public override bool IsConnected
    {
      get { return m_Port != null && m_Port.IsOpen; }
    }

    #endregion [-> public interface <-]


  }
}
