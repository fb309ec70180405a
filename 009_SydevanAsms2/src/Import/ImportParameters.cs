/*
 * Holds the user-input parameters of one import, bound to an ImportHeader that Create sets.
 * DefaultColumns, Parameters and the validation rule all read Header, so it must be set before any
 * of them is used. Parameters is built lazily from the header's profile columns and then cached.
 * DefaultColumns yields fixed column names for product and location imports.
 */
using Sydevan.Data.Business;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Sydevan.Asms2.Production;
using System.Collections.ObjectModel;
using Sydevan.Asms2.ImportExport;
using ComponentModel = System.ComponentModel;

namespace Sydevan.Asms2.Import
{
    public class ImportParameters : BusinessEntity
    {
        #region fields
        private ObservableCollection<ImportParameter> m_Parameters;
        #endregion

        #region properties
        [ComponentModel.Browsable(false)]
        public ImportHeader Header { get; set; }


        static ImportParameters()
        {
            // The condition checks that the header has no source columns; only then must
            // Parameters contain at least one item.
            Context.AddValidationRule<ImportParameters>(p => p.Parameters, p => !p.Header.SourceColumns.Any(), p => p.Parameters.Any(), "Please add some parameters since there are no datasource columns");
        }

        public ImportParameters()
        {
        }


        public static ImportParameters Create(ImportHeader header)
        {
            ImportParameters parameters = Context.Create<ImportParameters>();
            parameters.Header = header;
            return parameters;
        }


        [ComponentModel.Browsable(false)]
        public IEnumerable<string> DefaultColumns
        {
            get
            {
                // StartsWith matches any entity type name that begins with the Product or Location
                // full name. For any other type nothing is yielded, so the sequence is empty.
                if (Header.EntityType.StartsWith(typeof(Product).FullName) || Header.EntityType.StartsWith(typeof(Sydevan.Asms2.Location).FullName))
                {
                    yield return ImportExecution.PrototypeIdColumnName;
                    yield return ImportExecution.PrintLabelColumnName;
                    yield return ImportExecution.LabelCountColumnName;
                }
            }
        }

        public virtual ObservableCollection<ImportParameter> Parameters
        {
            get
            {
                // The collection is built once. The first get with HasParameters true copies the
                // profile's user-input columns, minus the source-file column (compared ignoring
                // case), into new ImportParameter objects that keep each column's name, type,
                // ordinal and default. Later gets return the same collection, so edits to it
                // persist but later profile changes are not picked up.
                if (Header.HasParameters && m_Parameters == null)
                {
                    m_Parameters = new ObservableCollection<ImportParameter>(
                            Header.Profile.Columns.Where(x => x.IsUserInput && !ImportExecution.SourceFileColumnName.Equals(x.Name, StringComparison.InvariantCultureIgnoreCase))
                            .Select(x => ImportParameter.Create(x.Name, x.DataType, x.Ordinal, x.DefaultValue)));
                }
                // When HasParameters is false and nothing was built yet, this is null.
                return m_Parameters;
            }
        }

        #endregion
    }
}
