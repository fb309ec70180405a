/*
 * Editor-side model for an action's property mappings. TriggerActionMappings needs its Header set
 * first; on first read of Mappings it builds one TriggerActionMapping per defined property of the
 * header's entity type, prefilled from the header profile's expressions. Each mapping checks its
 * expression by evaluating it against the available column names, and the collection requires at
 * least one non-blank source.
 */
using Sydevan.Data.Business;
using Sydevan.Data.Dynamic;
using Sydevan.Data.Metadata;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;

namespace Sydevan.Asms2.Triggers
{
    public class TriggerActionMapping : BusinessEntity
    {
        static TriggerActionMapping()
        {
            Context.AddValidationRule<TriggerActionMapping>(x => x.SourceColumn, x => x.ValidateSourceColumnExpression(), "Invalid Expression");
        }

        /// <summary>
        /// Only the InvalidExpression sentinel fails the check; an expression that merely evaluates
        /// to null or any other value passes.
        /// </summary>
        private bool ValidateSourceColumnExpression()
        {
            // Each column name is bound to null, which means Columns must be set, as Create does,
            // before validation runs.
            var evaluationParameters = Columns.ToDictionary(x => x, x => default(object));
            var result = Context.Evaluator(SourceColumn, evaluationParameters);
            return !Context.InvalidExpression.Equals(result);
        }

        [Browsable(false)]
        public IEnumerable<string> Columns { get; set; }

        [Display(Name = "resx:target")]
        [ReadOnly(true)]
        public virtual string TargetColumn { get; set; }

        [Display(Name = "resx:targetType")]
        [ReadOnly(true)]
        [Lookup(typeof(Metadata), "PrimitivesLookupItems")]
        public virtual string TargetType { get; set; }

        [Display(Name = "resx:source")]
        [PropertyMetadata(Editor = PropertyEditor.Source)]
        [Lookup("parent:AvailableColumnsWithDataType")]
        public virtual string SourceColumn { get; set; }

        public static TriggerActionMapping Create(string target, string type, string expression, IEnumerable<string> columns)
        {
            var mapping = Context.Create<TriggerActionMapping>();
            mapping.TargetColumn = target;
            mapping.TargetType = type;
            mapping.SourceColumn = expression;
            mapping.Columns = columns;
            return mapping;
        }
    }

    public class TriggerActionMappings : BusinessEntity
    {
        static TriggerActionMappings()
        {
            // Reading Mappings here builds the collection if it has not been built yet.
            Context.AddValidationRule<TriggerActionMappings>(x => x.Mappings, x => x.Mappings.Any(y => !string.IsNullOrWhiteSpace(y.SourceColumn)), "Please define at least one mapping");
        }

        public virtual ReadOnlyCollection<TriggerActionMapping> Mappings
        {
            get
            {
                // The list is built once and cached, so later changes to Header are not reflected.
                // The read-only wrapper is made before filling, and the entries added afterwards
                // show through it.
                if (m_Mappings == null)
                {
                    var mappings = new List<TriggerActionMapping>();
                    m_Mappings = new ReadOnlyCollection<TriggerActionMapping>(mappings);

                    var entityTypeId = Metadata.ParseDataTypeId(Header.EntityType);
                    var type = Metadata.ParseDataType(Header.EntityType);
                    var okprops = PropertySetTable.GetDefinedProperties(Header.EntityType);
                    foreach (var property in type.GetProperties().Where(x => okprops.Contains(x.Name)))
                    {
                        // The profile mapping is matched to the property name ignoring case, and
                        // the first match wins. With no match, the source is null and the row
                        // starts empty.
                        var source = Header.Profile.GetMappings().Where(x => property.Name.Equals(x.Property,StringComparison.InvariantCultureIgnoreCase)).Select(x => x.Expression).FirstOrDefault();
                        // The target type is stored as the full name of the property's value type.
                        mappings.Add(TriggerActionMapping.Create(property.Name, DataTypes.GetValueType(property.PropertyType).FullName, source, AvailableColumns));
                    }
                }

                return m_Mappings;
            }
        }
                
        [Browsable(false)]
        [Newtonsoft.Json.JsonIgnore]
        public TriggerActionHeader Header { get; set; }

        public static TriggerActionMappings Create(TriggerActionHeader header)
        {
            var mapping = Context.Create<TriggerActionMappings>();
            mapping.Header = header;
            return mapping;
        }

        [Browsable(false)]
        public IEnumerable<string> AvailableColumns
        {
            get
            {
                return Enumerable.Empty<string>()
                    .Concat(new[] { "Parameter" })
                    .OrderBy(x => x);
            }
        }

        [Browsable(false)]
        public Dictionary<string, Type> AvailableColumnsWithDataType
        {
            get
            {
                var attributes = new Dictionary<string, Type>();
                attributes["Parameter"] = typeof(object);

                return attributes;
            }
        }

        /// <summary>
        /// Null until the first read of Mappings.
        /// </summary>
        private ReadOnlyCollection<TriggerActionMapping> m_Mappings;
    }
}
