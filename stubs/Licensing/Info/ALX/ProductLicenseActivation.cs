// Stand-in for the licence runtime's ProductLicenseActivation (ALX licence files checked through WIBU), which
// cannot be had here. It always refuses: no activation ever loads, so no module is licensed and no language allowed.
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using Sydevan.SydevanLibrary.SydevanInfo;

namespace Sydevan.License.Info.ALX;

public class ProductLicenseActivation
{
    /// <summary>
    /// The activation the application checks against; before any is created it is one that never loaded.
    /// </summary>
    public static ProductLicenseActivation Default { get; private set; } = new ProductLicenseActivation();

    private readonly Dictionary<string, ModuleLicense> moduleLicenses = new Dictionary<string, ModuleLicense>();

    /// <summary>
    /// The licence file this activation was created from.
    /// </summary>
    public string SydevanLicensePath { get; private set; }

    /// <summary>
    /// False here: without the licence runtime no activation loads.
    /// </summary>
    public bool IsLoaded { get; private set; }

    /// <summary>
    /// When set, the indexer also answers for an activation that is not loaded.
    /// </summary>
    public bool NonActiveMode { get; set; }

    /// <summary>
    /// The modules the activation holds: none, as nothing is ever loaded.
    /// </summary>
    public IReadOnlyDictionary<string, ModuleLicense> ModuleLicenses => moduleLicenses;

    /// <summary>
    /// The end of support: long past, as nothing is ever loaded.
    /// </summary>
    public DateTime SupportDate => DateTime.MinValue;

    public bool IsSupportDateExpired => SupportDate < DateTime.Today;

    public bool IsActive => IsLoaded;

    public IEnumerable<string> AllowedLanguages => Array.Empty<string>();

    public ModuleLicense this[string moduleId] =>
        (IsLoaded || NonActiveMode) && moduleLicenses.TryGetValue(moduleId, out var license) ? license : default;

    public bool HasModule(string moduleId, bool nonActiveMode)
    {
        return (IsLoaded || nonActiveMode) && moduleLicenses.TryGetValue(moduleId, out var license) && (bool)license;
    }

    /// <summary>
    /// Activates the product licence id of the application in the given file. The licence check cannot run here,
    /// so the activation is never loaded; with makeDefault it replaces Default.
    /// </summary>
    public static ProductLicenseActivation CreateProductLicenseActivation(string path, string applicationName,
        string productLicenseId, DateTime versionDate, bool makeDefault)
    {
        var activation = new ProductLicenseActivation { SydevanLicensePath = path };
        if (makeDefault)
            Default = activation;
        return activation;
    }

    public static XDocument ToXDocument(XmlDocument document)
    {
        using var reader = new XmlNodeReader(document);
        return XDocument.Load(reader);
    }
}
