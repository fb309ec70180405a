using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Sydevan.CAM.Common.Entities;
using Sydevan.CAM.CommonImport.Entities;
using Sydevan.CAM.CommonImport.Entities.FixChip;
using Sydevan.CAM.CommonImport.Entities.MachineAreas;

namespace Sydevan.CAM.CommonImport
{
    /// <summary>
    /// An import template (.ajson): how the files of one CAD format are read into parts, through its rules,
    /// variables and custom classes.
    /// </summary>
    public interface ITemplate
    {
        Header Header { get; }

        ObservableCollection<CustomClass> customClasses { get; set; }

        IEnumerable<Rule> GetAllRules();

        IEnumerable<SydevanVar> GetAllVars();

        void InitRules();

        void AddRules(IEnumerable<Rule> rules);

        void AddVars(IEnumerable<SydevanVar> vars);

        /// <summary>
        /// The rules a file of the format would need: one per object type it holds.
        /// </summary>
        IEnumerable<Rule> GetFileRules(string fileName);

        /// <summary>
        /// The CAD object types of the format, by name.
        /// </summary>
        Dictionary<string, Type> GetAllTypes();

        /// <summary>
        /// The file dialog filter of the format's files.
        /// </summary>
        string GetFilter();

        string GetFileExtension();

        bool SupportsVar();

        bool SupportsVariableFiles();

        bool SupportsComponents();

        bool SupportsCustomClasses();

        bool SupportsGrouping();

        bool SupportsGeoPath();

        bool SupportsWops();

        bool WopsEnabled();

        OptimizeMilling GetOptimizeMilling();

        void Save(string path);
    }

    /// <summary>
    /// A template whose variables can be read from variable files.
    /// </summary>
    public interface IVariableTemplate
    {
        string GetFilterVariableFile();

        IEnumerable<SydevanVar> DecodeVariableFiles(string file);
    }

    /// <summary>
    /// A template whose files carry variables (WOPS).
    /// </summary>
    public interface IWopsTemplate
    {
        IEnumerable<SydevanVar> GetFileVars(string fileName);
    }

    /// <summary>
    /// A template that makes components.
    /// </summary>
    public interface ICompTemplate
    {
        string GetComponentFilter();
    }

    public interface ISupportCompiler
    {
        CompileSupport GetCompileSupport();
    }

    public interface IFixChip
    {
        FixChipSupport GetFixChipSupport();
    }

    public interface ISupportsMachineArea
    {
        ObservableCollection<MachineArea> GetMachineAreas();
    }
}

namespace Sydevan.CAM.CommonImport.Entities.FixChip
{
    /// <summary>
    /// Whether imported parts get fix chips, and from which condition.
    /// </summary>
    public class FixChipSupport
    {
        public bool Enable { get; set; }

        public string Condition { get; set; }
    }
}

namespace Sydevan.CAM.CommonImport.Entities.MachineAreas
{
    /// <summary>
    /// A named area of the machine table that parts are placed in.
    /// </summary>
    public class MachineArea
    {
        public string Name { get; set; }

        public string Condition { get; set; }
    }
}
