/*
 * Edits the filtering settings of an export profile through an ExportHeader. PreFilter, Filter and
 * RunsSyncIds read and write straight through to the header's profile, so the header and its
 * profile must be set before any of them is used. Filter is validated by evaluating it against the
 * mapped column names.
 */
using Sydevan.Data.Business;
using Sydevan.Data.Metadata;
using ASMS2.Common;
using System.Collections.Generic;
using System.Linq;

namespace Sydevan.Asms2.Export
{
    public class ExportFilter : BusinessEntity
    {
        [System.ComponentModel.Browsable(false)]
        public ExportHeader Header { get; set; }

        public ExportFilter(ExportHeader header)
        {
            this.Header = header;
        }

        static ExportFilter()
        {
            Context.AddValidationRule<ExportFilter>(x => x.Filter, x => x.ValidateSourceColumnExpression(), "Invalid Filter");
        }

        private bool ValidateSourceColumnExpression()
        {
            if (!string.IsNullOrWhiteSpace(this.Filter))
            {
                // Each mapped column name becomes a variable with a null value; the filter is
                // valid only when evaluating it with those variables yields a bool.
                var props = Header.Mappings.Mappings.Select(x => x.ColumnName).ToList();
                var context = props.ToDictionary(x => x, x => (object)null);

                var compiled = Context.Evaluator(Filter, context);

                return compiled is bool;
            }

            // An empty or blank filter is always valid.
            return true;
        }

        [System.ComponentModel.Browsable(false)]
        public IEnumerable<string> GetDefinedProperties()
        {
            return Header.Mappings.Mappings.Select(x => x.ColumnName).ToList();
        }

        [System.ComponentModel.Browsable(false)]
        public IEnumerable<string> GetPreFilterProperties()
        {
            // Pre-filter choices come from the properties defined for the header's entity type,
            // not from the column mappings.
            return PropertySetTable.GetDefinedProperties(Header.EntityType, null);
        }

        [PropertyMetadata(Editor = PropertyEditor.Option, GetDefinedPropertiesMethod = nameof(GetPreFilterProperties))]
        public virtual string PreFilter
        {
            get
            {
                return Header.Profile.PreFilter;
            }
            set
            {
                Header.Profile.PreFilter = value;
            }
        }

        [PropertyMetadata(Editor = PropertyEditor.Option)]
        public virtual string Filter
        {
            get
            {
                return Header.Profile.Filter;
            }
            set
            {
                Header.Profile.Filter = value;
            }
        }

        /// <summary>
        /// Holds the sync profile ids that ExportExecution.GetResult runs before it reads the
        /// export items.
        /// </summary>
        public virtual string RunsSyncIds
        {
            get
            {
                return Header.Profile.RunSyncIds;
            }
            set
            {
                Header.Profile.RunSyncIds = value;
            }
        }
    }
}
