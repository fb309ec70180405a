using System.IO;

namespace Sydevan.Common.helper
{
    public static partial class Utils
    {
        /// <summary>
        /// A name that a file can carry: not blank, without surrounding blanks and without characters a file name may not hold.
        /// </summary>
        public static bool CheckName(this string name)
        {
            return !string.IsNullOrWhiteSpace(name) && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0 && name.Trim() == name;
        }

        /// <summary>
        /// The folder exists and holds no file of that name and extension (given with or without its dot) yet.
        /// </summary>
        public static bool CheckPath(this string folder, string name, string extension)
        {
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder) || !name.CheckName())
                return false;
            return !File.Exists(Path.Combine(folder, name + "." + (extension ?? string.Empty).TrimStart('.')));
        }
    }
}
