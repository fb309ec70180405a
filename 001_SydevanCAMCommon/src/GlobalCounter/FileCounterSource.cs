using Sydevan.CAM.Common.Entities.Custom;
using Serilog;
using System;
using System.IO;

namespace Sydevan.CAM.Common.GlobalCounter
{
    public class FileCounterSource : ICounterSource
    {
        // using fixed path string in case there is no file path from Config.data
        private readonly string defaultPath = System.IO.Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            "SYDEVAN", "CADIMPORT", "GlobalCounter.data");

        private readonly string _filePath;

        /// <summary>
        /// Static, so every instance in this process shares one lock even across different files;
        /// other processes are not held off.
        /// </summary>
        private static readonly object _fileLock = new object();

        public FileCounterSource(string filePath, bool failOnBadRead)
        {
            // Without a path, strict mode throws; otherwise the default under the user's
            // application data folder is used.
            if (string.IsNullOrEmpty(filePath))
            {
                if (failOnBadRead)
                {
                    throw new GlobalCounterException("filePath is null");
                }
                Log.Information(filePath + " was not provided. Using default one.");
                filePath = defaultPath;

            }
            _filePath = filePath;

            // check if the path of the file exists, if not and failOnBadRead is true then throw an exception
            // if failOnBadRead is false, create the directory
            string directoryPath = Path.GetDirectoryName(_filePath);
            // A bare file name has no directory part, so nothing is checked or created for it.
            if (!string.IsNullOrEmpty(directoryPath) && !Directory.Exists(directoryPath))
            {
                if (failOnBadRead)
                {
                    throw new GlobalCounterException($"Directory does not exist {directoryPath}");
                }
                Log.Information($"Directory {directoryPath} does not exist. Creating it.");
                Directory.CreateDirectory(directoryPath);
            }


            // if file does not exist and failOnBadRead is true, throw an exception
            // if file does not exist and failOnBadRead is false, create the file with the value zero
            if (!File.Exists(_filePath))
            {
                if (failOnBadRead)
                {
                    throw new GlobalCounterException($"File does not exist {filePath}");
                }
                Log.Information($"{filePath} does not exist. Creating a new file.");
                // A new file starts at "0", so the first GetNumber returns 1.
                using (StreamWriter sw = File.CreateText(_filePath))
                {
                    sw.Write("0");
                }
            }

        }

        public int GetNumber()
        {
            // Read and write must stay under one lock, or two callers could read the same value
            // and hand out the same number.
            lock (_fileLock)
            {
                string content = File.ReadAllText(_filePath);
                int counter;

                if (!int.TryParse(content, out counter))
                {
                    // This reads the global settings, not the flag given to the constructor, so
                    // the two can differ.
                    bool failOnBadRead = CustomSettings.Settings.CounterConfiguration.FailOnBadRead;
                    if (failOnBadRead)
                    {
                        throw new GlobalCounterException($"Content could not be parsed as an integer. With content \"{content}\" in file {_filePath}");
                    }

                    Log.Warning($"Invalid content in file {_filePath}. Expected an integer, but got: {content} resetting value to zero");
                    // Non-numeric or empty content restarts the sequence: the next number returned
                    // is 1.
                    counter = 0;
                }

                // At int.MaxValue this wraps to int.MinValue under the default unchecked
                // arithmetic.
                int nextNumber = counter + 1;
                File.WriteAllText(_filePath, nextNumber.ToString());
                return nextNumber;

            }

        }
    }
}
