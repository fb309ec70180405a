using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Sydevan.CAM.Common.Entities;
using Sydevan.CAM.CommonExport.Entities;
using Sydevan.CAM.CommonExport.Entities.EntitySettings;
using Sydevan.CAM.CommonExport.Entities.Saws;
using Sydevan.CAM.Generic.Saws.Overrides;
using Sydevan.XML;

namespace Sydevan.CAM.Generic.Saws
{
    public class SawGeneralSettings
    {
        public MutualSawSettings MutualSawSettings { get; set; } = new MutualSawSettings();
    }

    /// <summary>
    /// A saw machine (.smj) and the format of its programs.
    /// </summary>
    public class SawMachine : SawTemplate
    {
        public ExportSawType ExportType { get; set; }

        public SawGeneralSettings GeneralSettings { get; set; } = new SawGeneralSettings();

        public override string GetFileExtension() => "smj";

        protected override string GetFileName() => GeneralSettings?.MutualSawSettings?.Name;
    }

    /// <summary>
    /// A saw production post (.sppj): the filters and the overrides of the cut plans it writes.
    /// </summary>
    public class SawProductionPost : SawTemplate
    {
        public ExportSawType ExportType { get; set; }

        public SawGeneralSettings GeneralSettings { get; set; } = new SawGeneralSettings();

        public FilterSettings Filters { get; set; } = new FilterSettings();

        public OverrideConfiguration Overrides { get; set; } = new OverrideConfiguration();

        public override string GetFileExtension() => "sppj";

        protected override string GetFileName() => GeneralSettings?.MutualSawSettings?.Name;

        public OverrideConfiguration GetOverrideConfiguration() => Overrides;
    }
}

namespace Sydevan.CAM.Generic.Saws.Overrides
{
    /// <summary>
    /// The overrides of a saw post, one list per kind of object.
    /// </summary>
    public class OverrideConfiguration
    {
        public ObservableCollection<PartOverride> PartOverrides { get; set; } = new ObservableCollection<PartOverride>();

        public ObservableCollection<LayoutOverride> LayoutOverrides { get; set; } = new ObservableCollection<LayoutOverride>();
    }

    /// <summary>
    /// Overrides a property of the optimizer's result parts.
    /// </summary>
    public class PartOverride : PropertyConfigurationBase
    {
        public override object GetContext() => new SydevanOptimizerProjectResultPart();

        public override IEnumerable<string> GetPropertyNames() => typeof(SydevanOptimizerProjectResultPart).GetProperties().Where(x => x.CanWrite).Select(x => x.Name);
    }

    /// <summary>
    /// Overrides a property of the optimizer's result layouts.
    /// </summary>
    public class LayoutOverride : PropertyConfigurationBase
    {
        public override object GetContext() => new SydevanOptimizerProjectResultLayout();

        public override IEnumerable<string> GetPropertyNames() => typeof(SydevanOptimizerProjectResultLayout).GetProperties().Where(x => x.CanWrite).Select(x => x.Name);
    }
}
