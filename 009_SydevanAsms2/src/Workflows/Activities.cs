/*
 * Provides the static operations a workflow script calls by name: prompts and messages, file and
 * process handling, HTTP reads, waits, branching, and import, export and sync calls. Workflow
 * finds these methods by reflection. A WaitCallback parameter marks a method that must later queue
 * that callback, and the value it is queued with becomes the step's result; other methods' return
 * value is the result directly. The PromptFn, ConfirmFn and MessageFn hooks let a host replace the
 * console fallbacks. The data operations log failures and return -1 or null instead of throwing.
 */
using ASMS2.Common;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Sydevan.Asms2.Workflows
{
    public class Activities
    {
        /// <summary>
        /// Optional host hooks; when a hook is null, Prompt, Confirm or Message falls back to the
        /// console.
        /// </summary>
        public static Func<string, string, string, string> PromptFn;
        public static Func<string, string, bool> ConfirmFn;
        public static Action<string, string> MessageFn;

        /// <summary>
        /// After the delay, next is queued with no state, so the step's result is null.
        /// </summary>
        public static void WaitFor(TimeSpan delay, WaitCallback next)
        {
            Console.WriteLine("Waiting for: {0}", delay);
            Task.Delay(delay).ContinueWith(t => ThreadPool.QueueUserWorkItem(next));
        }

        public static string Prompt(string title, string message, string @default)
        {
            if (PromptFn != null)
                return PromptFn(title, message, @default);
            
            Console.WriteLine("{0}, {1}:", title, message);
            var result = Console.ReadLine();
            // An empty or whitespace console answer yields the default; a PromptFn hook decides
            // defaults for itself.
            if (string.IsNullOrWhiteSpace(result))
                result = @default;
            return result;
        }

        public static bool Confirm(string title, string message)
        {
            if (ConfirmFn != null)
                return ConfirmFn(title, message);

            Console.WriteLine("{0}, {1}:", title, message);
            // Any answer not starting with n or N counts as yes, including an empty line.
            return !Console.ReadLine().StartsWith("n", StringComparison.InvariantCultureIgnoreCase);
        }

        public static string ReadFile(string filename)
        {
            return File.ReadAllText(filename);
        }

        /// <summary>
        /// Shows the dialog on the WPF dispatcher thread and returns at once; next later receives
        /// the chosen file name, or null when the dialog is cancelled.
        /// </summary>
        public static void OpenFile(string path, WaitCallback next)
        {
            Action action = () =>
            {
                var dlg = new OpenFileDialog();
                // Any exception from assigning the initial path is swallowed, so the dialog still
                // opens without it.
                try
                {
                    dlg.FileName = path;
                }
                catch
                {
                }
                
                if (dlg.ShowDialog().GetValueOrDefault())
                    ThreadPool.QueueUserWorkItem(next, dlg.FileName);
                else
                    ThreadPool.QueueUserWorkItem(next, null);
            };
            Application.Current.Dispatcher.BeginInvoke(action);
        }

        public static void Log(string message)
        {
            Logger.Info(message);
        }

        public static void Message(string type, string message)
        {
            if (MessageFn != null)
            {
                MessageFn(type, message);
                return;
            }

            Console.WriteLine("{0}: {1}", type ?? "Message", message);
        }

        /// <summary>
        /// Returns its argument unchanged, so a step with a Result name can store an evaluated
        /// value in the workflow arguments.
        /// </summary>
        public static object Assign(object value)
        {
            return value;
        }

        /// <summary>
        /// Workflow fills context with the running workflow's argument dictionary, so this writes a
        /// named script variable.
        /// </summary>
        public static void Set(string name, object value, Dictionary<string, object> context)
        {
            context[name] = value;
        }

        /// <summary>
        /// The chosen branch runs as a child workflow that shares context and has the top-level
        /// workflow as its owner; the child's completion queues next so this workflow resumes, and
        /// with no branch to run, next is queued at once.
        /// </summary>
        public static void If(bool test, Script then, Script @else, Dictionary<string, object> context, Workflow owner, WaitCallback next)
        {
            if (test && then != null)
                then.Execute(next, context, 1, owner.Owner ?? owner);
            else if (!test && @else != null)
                @else.Execute(next, context, 1, owner.Owner ?? owner);
            else if (next != null)
                ThreadPool.QueueUserWorkItem(next);
        }

        public static void WriteFile(string filename, object content, string format)
        {
            var folder = Path.GetDirectoryName(filename);
            if (!string.IsNullOrEmpty(folder))
                Directory.CreateDirectory(folder);

            // ANSI or ASCII, in any case, selects ASCII; anything else, including null, selects
            // UTF-8.
            var formatEncoder = string.Equals(format ?? "", "ANSI", StringComparison.OrdinalIgnoreCase) || string.Equals(format ?? "", "ASCII", StringComparison.OrdinalIgnoreCase) ? Encoding.ASCII : Encoding.UTF8;

            // Strings are written as text, byte arrays as raw bytes, and any other non-null object
            // as JSON; null content writes nothing.
            var text = content as string;
            if (text != null)
                File.WriteAllText(filename, text, formatEncoder);

            else
            {
                var bytes = content as byte[];
                if (bytes != null)
                    File.WriteAllBytes(filename, bytes);

                else if (content != null)
                    File.WriteAllText(filename, JsonConvert.SerializeObject(content), formatEncoder);
            }
        }

        public static string HttpGet(string url)
        {
            using (var web = new WebClient())
                return web.DownloadString(new Uri(url));
        }

        public static Process Run(string filename, string args)
        {
            var process = new Process { StartInfo = { FileName = filename, Arguments = args } };
            process.Start();
            return process;
        }

        /// <summary>
        /// Turns a wildcard mask into an anchored, case-insensitive regex where . is literal, *
        /// matches any run and ? matches one character; for example, *.csv becomes ^.*[.]csv$ and
        /// matches data.CSV.
        /// </summary>
        public static bool FitsMask(string filename, string filemask)
        {
            var regex = new Regex("^" + filemask.Replace(".", "[.]").Replace("*", ".*").Replace("?", ".") + "$", RegexOptions.IgnoreCase);
            return regex.IsMatch(filename);
        }

        /// <summary>
        /// Creates the destination folder first; File.Move throws if newname already exists.
        /// </summary>
        public static void RenameFile(string oldname, string newname)
        {
            var folder = Path.GetDirectoryName(newname);
            if (!string.IsNullOrEmpty(folder))
                Directory.CreateDirectory(folder);
            File.Move(oldname, newname);
        }
        
        /// <summary>
        /// Creates the destination folder first; File.Copy without overwrite throws if the target
        /// exists.
        /// </summary>
        public static void CopyFile(string from, string to)
        {
            var folder = Path.GetDirectoryName(to);
            if (!string.IsNullOrEmpty(folder))
                Directory.CreateDirectory(folder);
            File.Copy(from, to);
        }

        public static void DeleteFile(string filename)
        {
            if (File.Exists(filename))
                File.Delete(filename);
        }

        /// <summary>
        /// Polls once a second until the file exists or the timeout passes, then queues next with
        /// the file name in both cases, so the callback cannot tell a timeout from success; errors
        /// while checking are swallowed and retried.
        /// </summary>
        async static void WaitForNetworkFile(string filename, WaitCallback next, TimeSpan timeout)
        {
            var sw = Stopwatch.StartNew();

            while (true)
            {
                try
                {
                    if (File.Exists(filename) || sw.Elapsed > timeout)
                    {
                        ThreadPool.QueueUserWorkItem(next, filename);
                        break;
                    }
                } catch (Exception) { }

                await Task.Delay(1000);
            }
        }

        /// <summary>
        /// The timeout defaults to five minutes; the method returns immediately while the polling
        /// continues asynchronously.
        /// </summary>
        public static void WaitForFile(string filename, WaitCallback next, TimeSpan? timeout = null)
        {
            timeout = timeout ?? TimeSpan.FromMinutes(5);

            WaitForNetworkFile(filename, next, timeout.Value);
        }

        /// <summary>
        /// Same polling as WaitForNetworkFile, but resumes once the file is absent or the timeout
        /// has passed.
        /// </summary>
        async static void WaitNoNetworkFile(string filename, WaitCallback next, TimeSpan timeout)
        {
            var sw = Stopwatch.StartNew();

            while (true)
            {
                try
                {
                    if (!File.Exists(filename) || sw.Elapsed > timeout)
                    {
                        ThreadPool.QueueUserWorkItem(next, filename);
                        break;
                    }
                }
                catch (Exception) { }

                await Task.Delay(1000);
            }
        }

        public static void WaitNoFile(string filename, WaitCallback next, TimeSpan? timeout = null)
        {
            timeout = timeout ?? TimeSpan.FromMinutes(5);

            WaitNoNetworkFile(filename, next, timeout.Value);
        }

        /// <summary>
        /// This and the profile calls below log any exception and return -1, so a script sees
        /// failure only through that value.
        /// </summary>
        public static int Sync(int id, string filename)
        {
            try
            {
                return Sydevan.Asms2.Sync.SyncProfile.SyncNow(id, filename, false);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                return -1;
            }
        }

        public static int Import(int id, string filename)
        {
            try
            {
                return ImportExport.ImportExportProfile.Import(id, filename);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                return -1;
            }
        }

        public static int DBExport(int id)
        {
            try
            {
                return ImportExport.ImportExportProfile.DBExport(id);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                return -1;
            }
        }

        /// <summary>
        /// On failure both database calls return null, which a Result variable will then hold.
        /// </summary>
        public static object DbExecNonQuery(string sql)
        {
            try
            {
                return Asms2DbContext.GetThreadContext().ExecuteNonQuery(sql);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                return null;
            }
        }

        public static object DbExecScalar(string sql)
        {
            try
            {
                return Asms2DbContext.ExecuteScalar(sql);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                return null;
            }
        }

        public static int Export(int id, string filename, string separator = null)
        {
            try
            {
                return ImportExport.ImportExportProfile.Export(id, filename, separator);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                return -1;
            }
        }

        public static int Delete(int id)
        {
            try
            {
                return ImportExport.ImportExportProfile.Delete(id);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                return -1;
            }
        }
        
        /// <summary>
        /// Runs the top-level workflow's script again as a new workflow with a start count one
        /// higher and fresh arguments; nothing here stops the current workflow, and next is null,
        /// so no caller resumes afterwards.
        /// </summary>
        public static void Restart(Workflow workflow)
        {
            workflow = workflow.Owner ?? workflow;
            workflow.Script.Execute(null, null, workflow.CurrentStartCount + 1);
        }
    }
}
