/*
 * Filter page of the delete profile editor: Filter reads and writes the profile's Filter through
 * the owning header, and a validation rule checks that the expression evaluates to a boolean
 * against the entity type's export properties.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Sydevan.Data.Business;
using Sydevan.Data.Metadata;

namespace Sydevan.Asms2.Delete
{
    public class DeleteFilter : BusinessEntity
    {
        [Browsable(false)]
        public DeleteHeader Header { get; set; }

        public DeleteFilter(DeleteHeader header)
        {
            Header = header;
        }

        static DeleteFilter()
        {

            Context.AddValidationRule<DeleteFilter>(x => x.Filter, x => x.ValidateSourceColumnExpression(), "Invalid Filter");


        }


        /// <summary>
        /// Evaluates the filter with every defined property bound to null; the filter is valid only
        /// if the result is a bool, and an empty filter is always valid.
        /// </summary>
        bool ValidateSourceColumnExpression()
        {
            if (!string.IsNullOrWhiteSpace(Filter))
            {
                var test = GetDefinedProperties().ToDictionary(x => x, x => (object)null);
                var result = Context.Evaluator(Filter, test);
                return result is bool;
            }
            return true;
        }

        [Browsable(false)]
        public IEnumerable<string> GetDefinedProperties()
        {
            // Properties defined for "Export" on the header's entity type, which the filter may
            // reference.
            return PropertySetTable.GetDefinedProperties(Header.EntityType, "Export");
        }

        [PropertyMetadata(Editor = PropertyEditor.MultilineText)]
        public virtual string Filter
        {
            get { return Header.Profile.Filter; }
            set { Header.Profile.Filter = value; }
        }
    }
}
