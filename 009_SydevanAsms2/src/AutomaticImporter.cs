/*
 * Runs an import/export profile's import automatically on files placed in the profile's configured
 * folder. The constructor first imports every file already in the folder that matches the
 * configured pattern. It then starts a FileSystemWatcher whose Created event imports each new
 * file. Each file goes through a single background task with three stages: a check for exclusive
 * access, the import itself, and then deletion of the file or a move to a destination folder.
 * Every outcome is logged and added to History.historyList on the application dispatcher.
 */
using Sydevan.Asms2.Import;
using Sydevan.Asms2.ImportExport;
using Sydevan.Data.Business;
using ASMS2.Common;
using Sydevan.Asms2;
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace Sydevan.Asms2
{
    public class AutomaticImporter
    {
        ImportExportProfile profile;
        ImportExportAutomatizationSettings settings;
        FileSystemWatcher watcher;

        public ImportExportProfile Profile
        {
            get
            {
                return profile;
            }
            set
            {
                profile = value;
            }
        }

        public ImportExportAutomatizationSettings Settings
        {
            get
            {
                return settings;
            }
            set
            {
                settings = value;
            }
        }

        public FileSystemWatcher Watcher
        {
            get
            {
                return watcher;
            }
            set
            {
                watcher = value;
            }
        }

        public AutomaticImporter(ImportExportProfile prof)
        {
            this.Profile = prof;
            this.Settings = this.Profile.AutomatizationSettings;

            // Files already present when the profile is set up are imported before watching
            // begins.
            var files = Directory.GetFiles(this.Settings.DefaultFolder, this.Settings.DefaultFileFormat==null?"":this.Settings.DefaultFileFormat);
            Import(files);

            // The watcher is created only after the existing files are queued and uses the same
            // folder and pattern.
            Watcher = new FileSystemWatcher()
            {
                Path = Settings.DefaultFolder,
                Filter = this.Settings.DefaultFileFormat,
                EnableRaisingEvents = true
            };
            Watcher.Created += Watcher_Created;
        }

        private async void Import(String[] files) {
            foreach (var file in files) {
                // The file name passed along is the part of the path after the last backslash.
                await Task.Run(() => Import(file, file.Split('\\').Last()));
            }
        }
        private void Watcher_Created(object sender, FileSystemEventArgs e)
        {
            // Runs on the watcher's thread; the work itself moves to a task inside Import.
            Import(e.FullPath, e.Name);
        }

        private async void Import(String fullPath, String name)
        {
            await Task.Run(() =>
            {
                Logger.Info("Start attempt to import file " + name + " using import profile with ID " + Profile.Id);
                // After a one-second pause, opening the file with FileShare.None fails while any
                // other process holds it. Such a file is reported and left unimported.
                Thread.Sleep(1000);

                try
                {
                    System.IO.File.Open(@fullPath, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Close();
                }
                catch
                {
                    Logger.Error("The file " + fullPath + " is opened by another process, automatic import did not start");
                    // The history list is changed through the UI dispatcher because this code runs
                    // on a worker thread; each entry's Id is the list count plus one.
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        History.historyList.Add(new MessageHistoryItem() { Id = History.historyList.Count + 1, Message = "Automatic import failed for file: " + name + " , the file is already opened by another process", Time = DateTime.Now, Type = "Error" });
                    }));
                    return;
                }
                Logger.Info("Succesfully read the file, continueing with the import");

                try
                {
                    // The execution takes its parameters from the profile's source definition,
                    // with the source-file column set to this path. Preview().Save() then runs and
                    // stores the import.
                    var execution = Context.Create<ImportExecution>();
                    execution.ImportProfileId = Profile.Id;
                    execution.Parameters = Profile.CreateSource();
                    execution.Parameters.SetValue(ImportExecution.SourceFileColumnName, fullPath); // specific FILE set here.
                    execution.Preview().Save();
                    Logger.Info("Successfully imported " + name);
                    Application.Current.Dispatcher.Invoke(new Action(() => {
                        History.historyList.Add(new MessageHistoryItem() { Id = History.historyList.Count + 1, Message = "Automatic import succeeded for file: " + name, Time = DateTime.Now, Type = "Success" });
                    }));
                }
                catch
                {
                    // Any import exception ends this file's handling and leaves the file where it
                    // was.
                    Logger.Error("Error during the importing of file " + name + " , import has been aborted");
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        History.historyList.Add(new MessageHistoryItem() { Id = History.historyList.Count + 1, Message = "Automatic import failed for file: " + name + " , import has been aborted", Time = DateTime.Now, Type = "Error" });
                    }));
                    return;
                }

                Logger.Info("Import finished, attempting to move or delete the file");
                try
                {
                    // With no destination folder the file is deleted; otherwise a same-named file
                    // in the destination is removed first so that the move can proceed.
                    if (String.IsNullOrEmpty(Settings.AutoImportDestinationFolder))
                    {
                        File.Delete(fullPath);
                        Logger.Info("File successfully deleted");
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            History.historyList.Add(new MessageHistoryItem() { Id = History.historyList.Count + 1, Message = "File has been deleted: " + name, Time = DateTime.Now, Type = "Success" });
                        }));
                    }
                    else
                    {
                        if (File.Exists(Settings.AutoImportDestinationFolder + "\\" + name))
                        {
                            File.Delete(Settings.AutoImportDestinationFolder + "\\" + name);
                        }
                        File.Move(fullPath, Settings.AutoImportDestinationFolder + "\\" + name);
                        Logger.Info("File successfully moved");
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            History.historyList.Add(new MessageHistoryItem() { Id = History.historyList.Count + 1, Message = "File has been moved: " + name + " to: " + Settings.AutoImportDestinationFolder + "\\" + name, Time = DateTime.Now, Type = "Success" });
                        }));
                    }
                }
                catch
                {
                    // A failure here is only reported, since the import has already been saved.
                    Logger.Error("Post Import handling of the file failed");
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        History.historyList.Add(new MessageHistoryItem() { Id = History.historyList.Count + 1, Message = "Post import failed for the file: " + name, Time = DateTime.Now, Type = "Error" });
                    }));
                }

            });


        }
    }
}
