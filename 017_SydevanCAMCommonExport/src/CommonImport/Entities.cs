using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.Json.Serialization;
using Sydevan.CAM.Common.Entities.Custom;
using Sydevan.CAM.Utilities.IO;

namespace Sydevan.CAM.CommonImport.Entities
{
    /// <summary>
    /// Maps the CAD objects of one type onto a part's operation type; stored with its class name.
    /// </summary>
    [JsonConverter(typeof(PolymorphicSystemJsonConverter<Rule>))]
    public abstract class Rule : ITypeDiscriminator
    {
        public string Type => GetType().Name;

        /// <summary>
        /// The CAD object type the rule is for.
        /// </summary>
        public string objectType { get; set; }

        /// <summary>
        /// The operation type the objects become.
        /// </summary>
        public string sydevanType { get; set; }

        public string Condition { get; set; }

        /// <summary>
        /// Set for a rule that a file brought and nobody saved yet.
        /// </summary>
        [JsonIgnore]
        public bool isNewRule { get; set; }

        /// <summary>
        /// The operation types the rule may map to.
        /// </summary>
        public abstract IOrderedEnumerable<string> GetTypeNames();

        /// <summary>
        /// An object of the rule's CAD type, for writing its condition against.
        /// </summary>
        public abstract object GetObjectInstance();

        /// <summary>
        /// Two rules are the same when they map the same object type under the same condition.
        /// </summary>
        public override bool Equals(object obj) =>
            obj is Rule rule && rule.GetType() == GetType() && string.Equals(rule.objectType, objectType, StringComparison.InvariantCultureIgnoreCase)
            && rule.Condition == Condition;

        public override int GetHashCode() => (objectType ?? string.Empty).ToUpperInvariant().GetHashCode();
    }

    /// <summary>
    /// A class of CAD objects the user defines: objects of CADType that become DrawTypeName with extra attributes.
    /// </summary>
    public class CustomClass
    {
        private Type cadType;

        public string Name { get; set; }

        public string DrawTypeName { get; set; }

        /// <summary>
        /// The name of the CAD type; kept in the file instead of the type.
        /// </summary>
        public string typeName { get; set; }

        [JsonIgnore]
        public Type CADType
        {
            get => cadType;
            set
            {
                cadType = value;
                typeName = value?.Name;
            }
        }

        /// <summary>
        /// Whether the class extends the draw type's own attributes instead of replacing them.
        /// </summary>
        public bool Extend { get; set; }

        public List<CustomAttribute> customAttributes { get; set; } = new List<CustomAttribute>();

        public List<CustomAttributePart> partProperties { get; set; } = new List<CustomAttributePart>();
    }

    /// <summary>
    /// An attribute of a custom class and the expression that gives it.
    /// </summary>
    public class CustomAttribute
    {
        public string Name { get; set; }

        public string expression { get; set; }

        /// <summary>
        /// Whether the attribute is handed to the optimizer.
        /// </summary>
        public bool IsForOpti { get; set; }
    }

    /// <summary>
    /// A part property a custom class sets.
    /// </summary>
    public class CustomAttributePart : CustomAttribute
    {
    }

    /// <summary>
    /// How the millings of an import are grouped: by the fields in order.
    /// </summary>
    public class OptimizeMilling
    {
        public GroupElementList parameters { get; set; } = new GroupElementList();
    }

    public class GroupElement
    {
        public GroupElement()
        {
        }

        public GroupElement(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
    }

    public class GroupElementList : ObservableCollection<GroupElement>
    {
    }

    /// <summary>
    /// The compile (autocam) settings of a template.
    /// </summary>
    public class CompileSupport
    {
        public bool Enable { get; set; }

        public ObservableCollection<JavaScriptConstant> Constants { get; set; } = new ObservableCollection<JavaScriptConstant>();
    }

    /// <summary>
    /// Name and CAD format of a new import template.
    /// </summary>
    public class ImportProperties
    {
        public string Name { get; set; }

        public string FileType { get; set; }
    }

    /// <summary>
    /// What a new import template is made from.
    /// </summary>
    public class ImportTemplateBuilder
    {
        public ImportProperties ImportProperties { get; set; } = new ImportProperties();
    }
}
