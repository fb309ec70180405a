/*
 * Drives an external optimizer program for production orders. OptimizeProductionOrder first tries
 * a TCP connection to localhost on the configured port through CheckTpcClient. If that fails, it
 * starts the executable, waits for its process and brings its window forward. It then fills the
 * order id into a configured script and posts the result to a queue. The queue handler writes each
 * command over the shared static TcpClient, retries every second until the write succeeds, and
 * closes the connection once no commands are waiting. Port, path, arguments and script are user
 * settings with built-in defaults.
 */
using Sydevan.Asms2.Production;
using ASMS2.Common;
using System;
using System.Text.RegularExpressions;
using System.Diagnostics;
using System.Net.Sockets;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace Sydevan.Asms2.Optimizer
{
    public static class Cowin
    {
        // HANDLING WINDOW WITH WIN32
        private enum WindowShowStyle: uint
        {
            Hide = 0,
            ShowNormal = 1,
            ShowMinimized = 2,
            ShowMaximized = 3,
            Maximize = 3,
            ShowNormalNoActivate = 4,
            Show = 5,
            Minimize = 6,
            ShowMinNoActivate = 7,
            ShowNoActivate = 8,
            Restore = 9,
            ShowDefault = 10,
            ForceMinimized = 11
        };

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern bool ShowWindow(IntPtr hWnd, WindowShowStyle nCmdShow);

        public static int CowinPort { 
            get {
                // A stored setting that does not parse as an int, such as "abc", falls back to
                // 22222 instead of throwing.
                try
                {
                    return Int32.Parse(ConfigManager.ReadUserSetting("CowinPort", "22222")); 
                }
                catch { }

                return 22222;
            }
            set {
                ConfigManager.SaveUserSetting("CowinPort", value.ToString());
            }
        }

        public static String CowinPath
        {
            get { 
                return ConfigManager.ReadUserSetting("CowinPath", @"C:\Sydevan\COWIN.exe"); 
            }
            set { 
                ConfigManager.SaveUserSetting("CowinPath", value); 
            }
        }
        public static String CowinArgs 
        { 
            get { 
                return ConfigManager.ReadUserSetting("CowinArgs", @"/Ini=""ASMS2.INI"""); 
            }
            set { 
                ConfigManager.SaveUserSetting("CowinArgs", value); 
            }
        }
        public static String CowinOptimizePOScript 
        { 
            get { 
                // Default script. OptimizeProductionOrder replaces each $(POId) with the order id;
                // other placeholders such as $(DocDir) are not substituted anywhere in this class.
                return ConfigManager.ReadUserSetting("CowinOptimizePOScript", @"OPEN ($(POId); 'ISM')
SAVE PATH ('$(DocDir)'; $(POId); 'R41')
OPTIMIZE
OPEN
RUNLINK('ISM')
MSG 'Optimized PO $(POId)'"); 
            }
            set { 
                ConfigManager.SaveUserSetting("CowinOptimizePOScript", value); 
            }
        }

        public static String CowinProcessName
        {
            // Processes are matched by file name without extension, ignoring case. For example,
            // C:\Sydevan\COWIN.exe matches a process named "cowin".
            get { return Path.GetFileNameWithoutExtension(CowinPath); }
        }

        public static Process CowinProcess {
            get {
                var cowinProcessName = CowinProcessName;

                // Scans all running processes and returns the first whose name matches
                // CowinProcessName, or null. Reading ProcessName can throw for a process that
                // exits during the scan, so such entries are logged and skipped.
                return Process.GetProcesses().FirstOrDefault(x=>
                    {
                        try
                        {
                            return cowinProcessName.Equals (x.ProcessName, StringComparison.InvariantCultureIgnoreCase);
                        }
                        catch (Exception ex) { Logger.Error(ex);
                         return false; }
                    });
            }
        }

        public static bool IsCowinRunning
        {
            get
            {
                // Each read enumerates every running process again.
                return CowinProcess != null;
            }
        }


        /// <summary>
        /// Starts the optimizer only when no TCP connection to it can be made; if the port accepts
        /// a connection, the program is treated as already running.
        /// </summary>
        public static void OptimizeProductionOrder(int id)
        {
            if(!CheckTpcClient()) { 
                Process cowin = null;
                if (cowin == null) // podigni Cowin
                {
                    try
                    {
                        // Process.Start can return null when no new process is created, so the
                        // loop below finds the process by name instead of relying on this handle.
                        var started = Process.Start(CowinPath, CowinArgs);

                        // Polls once a second until the process appears or the started process exits.
                        while((cowin = CowinProcess) == null)
                        {
                            // Gives up only after the launched process has exited and no matching
                            // process exists; otherwise the wait has no time limit.
                            if (started != null && started.HasExited && (cowin = CowinProcess) == null)
                            {
                                throw new Exception("Could not start up Cowin");
                            }
                            Thread.Sleep(1000);
                        }

                    } catch
                    {
                        // Any failure inside the try, including the exception thrown above or a
                        // bad path, surfaces as this same message.
                        throw new Exception("Could not start up Cowin");
                    }
                }

                // wake up the window on the task bar and bring it in front of other active windows
                ShowWindow(cowin.MainWindowHandle, WindowShowStyle.ShowMaximized);
                SetForegroundWindow(cowin.MainWindowHandle);
            }

            // Replaces the id case-insensitively, so $(poid) also matches; with id 42 the default
            // first line becomes OPEN (42; 'ISM'). The command is only queued, so this method
            // returns before anything is sent.
            SendCowinCommand(Regex.Replace(CowinOptimizePOScript, @"\$\(POId\)", id.ToString(), RegexOptions.IgnoreCase));
        }


        /// <summary>
        /// Shared connection used by CheckTpcClient and the queue handler; each of them replaces it
        /// when it is null or reports not connected.
        /// </summary>
        static TcpClient client = null;

        /// <summary>
        /// Returns true when the port setting is positive and the shared client is connected or a
        /// new connection to localhost succeeds. A port of 0 or less gives false, and so does a
        /// refused connection, which is logged first.
        /// </summary>
        public static bool CheckTpcClient()
        {
            bool connected = false;
            try
            {
                if (CowinPort>0)
                {
                    if (client == null || !client.Connected)
                    {
                        if (client != null)
                        {
                            client.Close();
                        }
                        client = new TcpClient();
                        client.Connect("localhost", CowinPort);
                    }
                    connected = true;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
            return connected;
        }

        /// <summary>
        /// Runs on the ActionBlock, which by default handles one message at a time, so commands
        /// reach the socket in posting order. A failed connect or write is logged and retried after
        /// one second, with no limit on attempts.
        /// </summary>
        private static void ProcessCowinCommand(String command)
        {
            var done = false;

            do
            {
                try
                {
                    if (client == null || !client.Connected)
                    {
                        if (client != null)
                        {
                            using (client) { client.Close(); }
                            client = null;
                        }
                        client = new TcpClient();
                        client.Connect("localhost", CowinPort);
                    }

                    // Each command is sent as ASCII text ending in CR LF; characters outside ASCII
                    // become '?'.
                    var message = System.Text.Encoding.ASCII.GetBytes(command + "\r\n");
                    client.GetStream().Write(message, 0, message.Length);

                    done = true;
                    // if there are no more commands in the queue
                    if (cowinQueue.Count == 0)
                    { 
                        // Closing only when nothing is waiting means a burst of queued commands
                        // shares one connection, while the next later command opens a fresh one.
                        using (client) { client.Close(); }
                        client = null;
                    }

                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                    done = false;
                }

                if (!done)
                {
                    Thread.Sleep(1000);
                }

            } while (!done);
        }

        private static ActionBlock<String> cowinQueue = new ActionBlock<string>(ProcessCowinCommand);
        public static void SendCowinCommand(String command)
        {
            // Post only queues the command and returns; the handler delivers it later.
            cowinQueue.Post(command);
        }


    }
}
