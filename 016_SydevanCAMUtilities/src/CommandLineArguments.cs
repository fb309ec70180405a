using System;
using System.Collections.Generic;
using System.Linq;

namespace Sydevan.CAM.Utilities
{
    /// <summary>
    /// The options given to the program on its command line:
    /// <c>--settings PATH</c> (the settings file), <c>--file PATH</c> (a file to open),
    /// <c>--port N</c> (the port to listen on) and <c>--startdir PATH</c> (the first folder shown).
    /// Both <c>--name value</c> and <c>--name=value</c> are read; names ignore case and may start
    /// with "-" or "/". Other arguments are ignored.
    /// </summary>
    public class CommandLineArguments
    {
        /// <summary>
        /// The options of this process, read from its command line on first use.
        /// </summary>
        public static CommandLineArguments Arguments
        {
            get => _arguments ??= Parse(Environment.GetCommandLineArgs().Skip(1));
            set => _arguments = value;
        }

        private static CommandLineArguments _arguments;

        public string SettingsPath { get; set; }
        public string FilePath { get; set; }
        public int Port { get; set; }
        public string StartDirectory { get; set; }

        public static CommandLineArguments Parse(IEnumerable<string> args)
        {
            var result = new CommandLineArguments();
            var list = args?.ToList() ?? new List<string>();
            for (int i = 0; i < list.Count; i++)
            {
                var arg = list[i];
                if (string.IsNullOrEmpty(arg) || !(arg.StartsWith("-") || arg.StartsWith("/")))
                    continue;
                var name = arg.TrimStart('-', '/');
                string value;
                int eq = name.IndexOf('=');
                if (eq >= 0)
                {
                    value = name.Substring(eq + 1);
                    name = name.Substring(0, eq);
                }
                else if (i + 1 < list.Count)
                    value = list[++i];
                else
                    continue;
                switch (name.ToLowerInvariant())
                {
                    case "settings":
                        result.SettingsPath = value;
                        break;
                    case "file":
                        result.FilePath = value;
                        break;
                    case "port":
                        if (int.TryParse(value, out int port))
                            result.Port = port;
                        break;
                    case "startdir":
                        result.StartDirectory = value;
                        break;
                }
            }
            return result;
        }
    }
}
