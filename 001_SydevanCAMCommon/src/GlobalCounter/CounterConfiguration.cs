/*
 * Holds the settings that choose a counter source: one SourceType plus the fields that type needs
 * (a file path, a connection string and procedure name, or an API URL and JSON path). It serves a
 * property grid, where Filter hides the properties that do not belong to the current SourceType.
 * Clone and DeepCloneTyped copy every property through a private copy constructor. Labels and
 * descriptions come from Resources keys given by nameof in the Display attributes.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using Sydevan.CAM.Common.Attributes;
using Sydevan.CAM.Common.Entities;
using Sydevan.CAM.Common.Interfaces;
using Sydevan.CAM.Common.Properties;
using Sydevan.Common.interfaces;

namespace Sydevan.CAM.Common.GlobalCounter;

/// <summary>
/// The typed-clone contract is met by Clone and DeepCloneTyped. The property-grid contract is met
/// by ShouldVisualize, Filter and ShowCategories.
/// </summary>
public class CounterConfiguration : ICloneableTyped<CounterConfiguration>, IPropertyGridVisualizer
{
    /// <summary>
    ///     Gets or sets the type of counter source.
    /// </summary>
    [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_GlobalCounter_CounterConfiguration_SourceType_Name),
        ResourceType = typeof(Resources),
        Description =
            nameof(Resources
                .Sydevan_CAM_Common_Entities_GlobalCounter_CounterConfiguration_SourceType_Description))]
    public CounterSourceType SourceType { get; set; }

    /// <summary>
    ///     Gets or sets the file path for file-based counter source.
    /// </summary>
    [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_GlobalCounter_CounterConfiguration_FilePath_Name),
        ResourceType = typeof(Resources),
        Description =
            nameof(Resources
                .Sydevan_CAM_Common_Entities_GlobalCounter_CounterConfiguration_FilePath_Description))]
    [FileSelectorEditor(TemplateKey = "OpenFileButton")]
    public string? FilePath { get; set; }

    /// <summary>
    ///     Gets or sets the connection string for database-based counter source.
    /// </summary>
    [Display(
        Name = nameof(Resources.Sydevan_CAM_Common_Entities_GlobalCounter_CounterConfiguration_ConnectionString_Name),
        ResourceType = typeof(Resources),
        Description =
            nameof(Resources
                .Sydevan_CAM_Common_Entities_GlobalCounter_CounterConfiguration_ConnectionString_Description))]
    public string? ConnectionString { get; set; }

    /// <summary>
    ///     Gets or sets the stored procedure name for database-based counter source.
    /// </summary>
    [Display(
        Name = nameof(Resources.Sydevan_CAM_Common_Entities_GlobalCounter_CounterConfiguration_StoredProcedureName_Name),
        ResourceType = typeof(Resources),
        Description =
            nameof(Resources
                .Sydevan_CAM_Common_Entities_GlobalCounter_CounterConfiguration_StoredProcedureName_Description))]
    public string? StoredProcedureName { get; set; }

    /// <summary>
    ///     Gets or sets the API endpoint URL for API-based counter source.
    /// </summary>
    [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_GlobalCounter_CounterConfiguration_ApiEndpointUrl_Name),
        ResourceType = typeof(Resources),
        Description =
            nameof(Resources
                .Sydevan_CAM_Common_Entities_GlobalCounter_CounterConfiguration_ApiEndpointUrl_Description))]
    public string? ApiEndpointUrl { get; set; }

    /// <summary>
    ///     Gets or sets the JSON path expression for API-based counter source.
    ///     This property defines the JSONPath expression that will be used to extract the counter value
    ///     from the JSON response of the API endpoint.
    /// </summary>
    [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_GlobalCounter_CounterConfiguration_ApiJsonPath_Name),
        ResourceType = typeof(Resources),
        Description =
            nameof(Resources
                .Sydevan_CAM_Common_Entities_GlobalCounter_CounterConfiguration_ApiJsonPath_Description))]
    public string? ApiJsonPath { get; set; }

    /// <summary>
    /// Its display text is looked up under the CustomSettings FailOnBadRead keys, not under
    /// CounterConfiguration keys like the other properties.
    /// </summary>
    [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_Custom_CustomSettings_FailOnBadRead_Name),
        ResourceType = typeof(Resources),
        Description =
            nameof(Resources.Sydevan_CAM_Common_Entities_Custom_CustomSettings_FailOnBadRead_Description))]
    public bool FailOnBadRead { get; set; }

    /// <summary>
    /// A new instance has SourceType at the enum default, every string null and FailOnBadRead
    /// false.
    /// </summary>
    public CounterConfiguration() {}

    // Clone constructor
    private CounterConfiguration(CounterConfiguration original)
    {
        // All seven properties are copied. Strings are immutable, so the copy shares no mutable
        // state with the original. A property added to the class must also be added here, or
        // clones will lose its value.
        SourceType = original.SourceType;
        FilePath = original.FilePath;
        ConnectionString = original.ConnectionString;
        StoredProcedureName = original.StoredProcedureName;
        ApiEndpointUrl = original.ApiEndpointUrl;
        ApiJsonPath = original.ApiJsonPath;
        FailOnBadRead = original.FailOnBadRead;
    }

    /// <summary>
    /// Returns the same result as DeepCloneTyped, typed as object for callers of the untyped
    /// interface.
    /// </summary>
    public object Clone()
    {
        return DeepCloneTyped();
    }

    public CounterConfiguration DeepCloneTyped()
    {
        return new CounterConfiguration(this);
    }

    [ExcludeFromCodeCoverage]
    public bool ShouldVisualize(object parent, object?[]? args = null)
    {
        // The configuration is always shown, whatever the parent or args.
        return true;
    }

    [ExcludeFromCodeCoverage]
    public string Filter(object parent, object?[]? args = null)
    {
        // The returned expression lists the property names the grid keeps. SourceType and
        // FailOnBadRead are in every list, so the type selector stays visible and the user can
        // switch. For example, File shows only FilePath, SourceType and FailOnBadRead.
        switch (SourceType)
        {
            case CounterSourceType.File:
                return "[Path] in ( 'FilePath', 'SourceType', 'FailOnBadRead')";
            case CounterSourceType.StoredProcedure:
                return
                    "[Path] in ( 'ConnectionString','StoredProcedureName', 'SourceType', 'FailOnBadRead')";
            case CounterSourceType.Api:
                return "[Path] in ( 'ApiEndpointUrl','ApiJsonPath', 'SourceType', 'FailOnBadRead')";
            default:
                // Any other enum value throws, so each new CounterSourceType needs its own case
                // here.
                throw new NotImplementedException($"Filter not implemented for CounterSourceType: {SourceType}");
        }
    }

    [ExcludeFromCodeCoverage]
    public bool ShowCategories()
    {
        // Properties are listed flat, without category grouping.
        return false;
    }
}
