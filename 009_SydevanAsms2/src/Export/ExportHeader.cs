/*
 * Edits an export profile. Most properties are thin wrappers over an ImportExportProfile, which
 * ProfileId either loads from the database or creates fresh. The constructor wires up the mappings
 * and filter editors that work on this header. Triggers refresh the lookup-table flag when the
 * entity type is set and the remote table list when the connection string is set. Save validates
 * the header and its mappings, then writes the profile and reconciles its stored mappings with the
 * edited ones in one SaveChanges call.
 */
using Sydevan.Asms2;
using Sydevan.Asms2.Import;
using Sydevan.Asms2.ImportExport;
using Sydevan.Data;
using Sydevan.Data.Business;
using Sydevan.Data.Dynamic;
using Sydevan.Data.Metadata;
using Sydevan.Data.Migrations;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Data.SqlClient;
using System.Linq;
using System.Text.RegularExpressions;

namespace Sydevan.Asms2.Export
{
    public class ExportHeader : BusinessEntity
    {
        [Browsable(false)]
        public ImportExportProfile Profile { get; set; }

        static ExportHeader()
        {
            Context.AddValidationRule<ExportHeader>(x => x.EntityType, x => !string.IsNullOrWhiteSpace(x.EntityType), "Please select an entity type");
            // Profile names must start with a letter or underscore and hold only letters, digits
            // and underscores, ignoring case: "Orders_2" passes and "2Orders" fails.
            Context.AddValidationRule<ExportHeader>(x => x.Name, x => Regex.IsMatch(x.Name, "^[a-z_][a-z0-9_]*$", RegexOptions.IgnoreCase), "Invalid profile name");

            Context.AddTrigger<ExportHeader>(x => !string.IsNullOrWhiteSpace(x.EntityType), x => x.Notify("IsLookupTable"));
            Context.AddValidationRule<ExportHeader>(x => x.ConnectionString, x => x.ValidateConnectionString(), "Invalid connection string");
            // Setting a non-blank connection string reloads RemoteTables, which feeds the
            // TableName lookup.
            Context.AddTrigger<ExportHeader>(x => !string.IsNullOrWhiteSpace(x.ConnectionString), x => x.RefreshTables());

            Context.AddVisibilityRule<ExportHeader>(x => x.TableName, x => !string.IsNullOrWhiteSpace(x.ConnectionString));
        }

        private void RefreshTables()
        {
            try
            {
                // The list is cleared first, so names from an earlier connection are dropped even
                // when reading the new schema fails; any error is swallowed.
                RemoteTables.Clear();
                // Each table is listed as "schema.name", sorted.
                foreach (var item in SqlDatabase.Open(this.ConnectionString).GetSchema().Select(x => x.Schema + "." + x.Name).OrderBy(x => x))
                    RemoteTables.Add(item);


            }
            catch (Exception)
            {

            }
        }

        private bool ValidateConnectionString()
        {
            // The string is checked by actually opening a connection, so a failed open throws out
            // of the rule rather than returning false. A blank string always passes.
            if (!string.IsNullOrWhiteSpace(this.ConnectionString))
            {
                using (var cnn = new SqlConnection(ConnectionString))
                {
                    cnn.Open();
                }
            }

            return true;
        }

        public ExportHeader()
        {
            this.Mappings = ExportMappings.Create(this);
            // The filter reads and writes Profile through this header, so Profile must be set via
            // ProfileId before the filter's properties are used.
            this.Filter = new ExportFilter(this);
            this.RemoteTables = new ObservableCollection<string>();
        }

        [ReadOnly(true)]
        [Display(Name = "resx:id")]
        public virtual int ProfileId
        {
            get
            {
                return Profile.Id;
            }
            set
            {
                // A positive id loads that profile from the thread's context and records whether
                // it has parameters. Zero or less starts a new export profile named
                // "NewExportProfile".
                if (value > 0)
                {
                    Profile = Asms2DbContext.GetThreadContext().Find<ImportExportProfile>(value);
                    this.HasParameters = Profile.Parameters.Any();
                }
                else
                {
                    Profile = Context.Create<ImportExportProfile>();
                    Profile.Type = "E";
                    Profile.Name = "NewExportProfile";
                }
            }
        }

        [Display(Name = "resx:name")]
        public virtual string Name
        {
            get
            {
                return Profile.Name;
            }
            set
            {
                Profile.Name = value;
            }
        }


        [Browsable(false)]
        public virtual ExportMappings Mappings { get; set; }

        [Lookup(typeof(Metadata), nameof(Metadata.GetAllEntityTypesForExport))]
        [Display(Name = "resx:entityType")]
        public virtual string EntityType
        {
            get
            {
                return Profile.EntityType;
            }
            set
            {
                Profile.EntityType = value;
            }
        }

        [Display(Name = "resx:isLookup")]
        public bool IsLookupTable
        {
            get
            {
                // True when the entity type name begins with the full name of LookupTableItem, so
                // any type name with that prefix counts.
                return this.EntityType != null && this.EntityType.StartsWith(typeof(LookupTableItem).FullName);
            }
        }

        [Display(Name = "resx:hasParams")]
        [Browsable(false)]
        public virtual bool HasParameters { get; set; }

        [PropertyMetadata(Editor = PropertyEditor.SqlConnectionStringBuilder)]
        [AcceptNull]
        public virtual string ConnectionString
        {
            get
            {
                return Profile.ConnectionString;
            }
            set
            {
                Profile.ConnectionString = value;
            }
        }

        [Browsable(false)]
        public virtual ObservableCollection<string> RemoteTables { get; set; }

        [Lookup("this:RemoteTables", null, AllowMissingValues = true)]
        public virtual string TableName
        {
            get
            {
                return Profile.TableName;
            }
            set
            {
                Profile.TableName = value;
            }
        }

        [Display(Name = "resx:createServiceEndpoint")]
        public virtual bool CreateServiceEndpoint
        {
            get
            {
                return Profile.CreateServiceEndpoint;
            }
            set
            {
                Profile.CreateServiceEndpoint = value;
            }
        }

        #region Parameters
        [Browsable(false)]
        public virtual object Parameters { get; set; }
        #endregion

        public override int Save()
        {
            Context.Validate(this);
            Context.Validate(this.Mappings);

            Profile.RulesEnabled = false;

            using (var db = Asms2DbContext.CreateContext())
            {
                try
                {
                    var mappings = (IList)Profile.GetReferences<ImportExportMapping>(null);

                    // For a new profile, any mappings already referenced are dropped, so only the
                    // edited mappings are written.
                    if (Profile.IsNew && mappings.Count > 0)
                        mappings.Clear();

                    db.Set(Profile.GetType()).Attach(Profile);
                    db.Entry(Profile).State = Profile.IsNew ? System.Data.Entity.EntityState.Added : System.Data.Entity.EntityState.Modified;
                    var expMappings = mappings.Cast<ImportExportMapping>().AsEnumerable();

                    // Only mappings with a non-blank expression are kept, keyed by column name
                    // ignoring case. A duplicate column name makes ToDictionary throw.
                    var newMappings = Mappings.Mappings.Where(x => !string.IsNullOrWhiteSpace(x.Expression)).ToDictionary(x => x.ColumnName, x => x.Expression, StringComparer.InvariantCultureIgnoreCase);

                    // Stored mappings whose property no longer has an expression are marked
                    // deleted. ToList takes a snapshot before any state changes.
                    foreach (var mapping in expMappings.Where(x => !newMappings.ContainsKey(x.Property)).ToList())
                    {
                        db.Entry(mapping).State = System.Data.Entity.EntityState.Deleted;
                    }

                    foreach (var item in newMappings)
                    {
                        // Stored mappings are matched by property ignoring case and receive the
                        // new expression. Unmatched names get a new mapping added to the profile's
                        // collection. SingleOrDefault throws if two stored mappings match.
                        var prop = expMappings.SingleOrDefault(x => x.Property.Equals(item.Key, StringComparison.InvariantCultureIgnoreCase));

                        if (prop == null)
                        {
                            prop = db.AddNew<ImportExportMapping>();
                            prop.Property = item.Key;
                            mappings.Add(prop);
                        }

                        prop.Expression = item.Value;
                    }

                    return db.SaveChanges();
                }
                catch
                {
                    // On failure ProfileId is reassigned from the profile's current id before
                    // rethrowing. This reloads the profile from the thread context, or creates a
                    // new one when the id is not positive.
                    this.ProfileId = Profile.Id;
                    throw;
                }
            }
        }

        [System.ComponentModel.Browsable(false)]
        public ExportFilter Filter { get; set; }
    }
}
