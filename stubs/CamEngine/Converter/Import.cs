// Stand-in for the import converters (Sydevan.CAM.Converter.Import): the file type comes from the extension, and each
// non-empty line of an imported file becomes one part of the STKX file (see STKXfile.FromText).
using System;
using System.Collections.Generic;
using System.IO;
using Sydevan.CAM.Common.Entities;
using Sydevan.CAM.Common.Interfaces;
using Sydevan.CAM.Licensing;
using Sydevan.CAM.OPTIMIZER.STKX;

namespace Sydevan.CAM.Converter
{
    public static partial class Import
    {
        /// <summary>
        /// The import type named by the file's extension, in any case; null when no type has that name.
        /// </summary>
        public static ImportFileType? GetFileType(string fileName, Stream content)
        {
            string extension = Path.GetExtension(fileName ?? string.Empty).TrimStart('.');
            if (extension.Length > 0 && Enum.TryParse(extension, true, out ImportFileType type) && type != ImportFileType.None)
                return type;
            return null;
        }

        public static ImportFileType? GetFileTypeFromFile(string path)
        {
            return GetFileType(path, null);
        }

        public static List<T> ConvertToPartFile<T>(string path, IExpressionEvaluator engine, string pathTemplate, string fileType, Registry registry, bool logProgress, object progress) where T : STKXfile
        {
            using var reader = new StreamReader(path);
            return new List<T> { (T)STKXfile.FromText(path, reader) };
        }
    }

    public static class BulkConversion
    {
        /// <summary>
        /// Converts each named upload in memory, in the order given.
        /// </summary>
        public static List<T> ConvertBulkFileContent<T>(this List<Tuple<string, Stream>> files, Stream template, string fileType, Registry registry) where T : STKXfile
        {
            var result = new List<T>();
            foreach (var file in files)
            {
                using var reader = new StreamReader(file.Item2);
                result.Add((T)STKXfile.FromText(file.Item1, reader));
            }
            return result;
        }
    }
}
