using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;

namespace Sydevan.CAM.SDK.Entities.Requests
{
    /// <summary>
    /// An import of files named by their paths on this machine, read through an import template.
    /// </summary>
    public abstract class ImportRequest : IValidatableObject
    {
        /// <summary>
        /// The import template (.ajson) that tells how the files are read.
        /// </summary>
        public string PathTemplateFile { get; set; }

        /// <summary>
        /// Names each given path that does not lead to a file or folder.
        /// </summary>
        public virtual IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            if (string.IsNullOrEmpty(PathTemplateFile) || !File.Exists(PathTemplateFile))
                yield return new ValidationResult($"Template file {PathTemplateFile} was not found", new[] { nameof(PathTemplateFile) });
        }
    }

    /// <summary>
    /// Imports one external CAD file and writes the result into a folder.
    /// </summary>
    public class ImportByFileRequest : ImportRequest
    {
        public string PathExternalFile { get; set; }

        public string DestinationDirectory { get; set; }

        public override IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            foreach (var result in base.Validate(validationContext))
                yield return result;
            if (string.IsNullOrEmpty(PathExternalFile) || !File.Exists(PathExternalFile))
                yield return new ValidationResult($"External file {PathExternalFile} was not found", new[] { nameof(PathExternalFile) });
            if (string.IsNullOrEmpty(DestinationDirectory) || !Directory.Exists(DestinationDirectory))
                yield return new ValidationResult($"Destination directory {DestinationDirectory} was not found", new[] { nameof(DestinationDirectory) });
        }

        public override string ToString() => PathExternalFile;
    }

    /// <summary>
    /// Imports the CNC programs that a project file names into that project.
    /// </summary>
    public class ImportByProjectRequest : ImportRequest
    {
        public string PathProjectFile { get; set; }

        public override IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            foreach (var result in base.Validate(validationContext))
                yield return result;
            if (string.IsNullOrEmpty(PathProjectFile) || !File.Exists(PathProjectFile))
                yield return new ValidationResult($"Project file {PathProjectFile} was not found", new[] { nameof(PathProjectFile) });
        }

        public override string ToString() => PathProjectFile;
    }
}
