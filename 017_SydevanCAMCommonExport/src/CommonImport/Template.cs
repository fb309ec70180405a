/*
 * Keeps the state all import templates share and writes it as indented JSON. A format's subclass
 * supplies its object types and file extension and overrides the Supports flags, which all default
 * to false. Rules start null and are created by InitRules, which AddRules calls first. Save stamps
 * the header's modified time before writing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.Json;
using Sydevan.CAM.Common.Entities;
using Sydevan.CAM.CommonImport.Entities;

namespace Sydevan.CAM.CommonImport
{
    /// <summary>
    /// What every import template holds: header, rules, variables and custom classes, stored as JSON (.ajson).
    /// A format's template says which object types it knows and which of the features it offers.
    /// </summary>
    public abstract class Template<TRule> : ITemplate where TRule : Rule
    {
        private static readonly JsonSerializerOptions options = new JsonSerializerOptions { WriteIndented = true };

        /// <summary>
        /// Set when the template is constructed; Save later updates only its modified time.
        /// </summary>
        public Header Header { get; set; } = new Header(DateTime.Now);

        /// <summary>
        /// No initializer: this stays null until InitRules, AddRules or deserialization sets it, so
        /// GetAllRules can return null.
        /// </summary>
        public List<TRule> Rules { get; set; }

        public ObservableCollection<SydevanVar> Vars { get; set; } = new ObservableCollection<SydevanVar>();

        public ObservableCollection<CustomClass> customClasses { get; set; } = new ObservableCollection<CustomClass>();

        public OptimizeMilling OptimizeMilling { get; set; } = new OptimizeMilling();

        public IEnumerable<Rule> GetAllRules() => Rules;

        public IEnumerable<SydevanVar> GetAllVars() => Vars;

        public void InitRules()
        {
            Rules ??= new List<TRule>();
        }

        public void AddRules(IEnumerable<Rule> rules)
        {
            InitRules();
            // OfType keeps only rules of this template's own rule type and drops all others and
            // any nulls; a null argument adds nothing.
            Rules.AddRange(rules?.OfType<TRule>() ?? Enumerable.Empty<TRule>());
        }

        public void AddVars(IEnumerable<SydevanVar> vars)
        {
            foreach (var var in vars ?? Enumerable.Empty<SydevanVar>())
                Vars.Add(var);
        }

        public virtual IEnumerable<Rule> GetFileRules(string fileName) => Enumerable.Empty<Rule>();

        public abstract Dictionary<string, Type> GetAllTypes();

        public abstract string GetFileExtension();

        /// <summary>
        /// For the extension "dxf" this gives "DXF files (*.dxf)|*.dxf|All files (*.*)|*.*".
        /// </summary>
        public virtual string GetFilter() => $"{GetFileExtension().ToUpperInvariant()} files (*.{GetFileExtension()})|*.{GetFileExtension()}|All files (*.*)|*.*";

        public virtual bool SupportsVar() => false;

        public virtual bool SupportsVariableFiles() => false;

        public virtual bool SupportsComponents() => false;

        public virtual bool SupportsCustomClasses() => false;

        public virtual bool SupportsGrouping() => false;

        public virtual bool SupportsGeoPath() => false;

        public virtual bool SupportsWops() => false;

        public virtual bool WopsEnabled() => false;

        public OptimizeMilling GetOptimizeMilling() => OptimizeMilling;

        /// <summary>
        /// Writes the template to the path; its modified date is now.
        /// </summary>
        public void Save(string path)
        {
            Header.modified = DateTime.Now;
            // Passing GetType() serializes the concrete subclass, so its own properties are
            // written too, not just those of Template.
            File.WriteAllText(path, JsonSerializer.Serialize(this, GetType(), options));
        }
    }
}
