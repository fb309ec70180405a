using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Sydevan.CAM.Common.Entities;
using Sydevan.CAM.Common.Entities.HeaderFooter;

namespace Sydevan.CAM.Common.Interfaces
{
    /// <summary>
    /// Interface that defines a vendor (CNC machine, saw or scanner) specific export format.
    /// </summary>
    public interface IExportFile
    {
        ReplaceableHeader GetHeader();

        ReplaceableHeader GetFooter();

        /// <summary>
        /// With no version given, the default extension is returned.
        /// </summary>
        string GetFileExtension(string version = null);

        [ExcludeFromCodeCoverage]
        List<string> GetSupportedVersions();

        /// <summary>
        /// Gives the whole file as text lines, without writing it.
        /// </summary>
        List<string> GetAllLines();

        [ExcludeFromCodeCoverage]
        bool WriteFile(string filePath, SerializeSettings settings);

        /// <summary>
        /// Fetches all of the types (classes, enums, structures etc.) contained in the current implementation.
        /// Usually only classes within implemented .dll
        /// </summary>
        ConcurrentDictionary<string, Type> GetAllTypes();

    }
}
