/*
 * Edits a trigger action stored as an ImportExportProfile of type "A". Name, EntityType and
 * CreateServiceEndpoint read and write straight through to the profile, while Filter lives on the
 * header and is copied to the profile only during Save. Setting ProfileId must come first: it
 * either loads an existing profile or creates a new one, and every profile-backed getter needs it.
 * InitMappings must run before Save, which validates the header and the mappings, syncs the
 * mapping children in a fresh context and then sets ProfileId again.
 */
using Sydevan.Asms2.ImportExport;
using Sydevan.Data;
using Sydevan.Data.Business;
using Sydevan.Data.Metadata;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Text.RegularExpressions;

namespace Sydevan.Asms2.Triggers
{
    public class TriggerActionHeader : BusinessEntity
    {
        static TriggerActionHeader()
        {
            Context.AddValidationRule<TriggerActionHeader>(x => x.EntityType, x => !string.IsNullOrWhiteSpace(x.EntityType), "Please select an entity type");
            // Allows a letter or underscore first, then letters, digits or underscores in any
            // case: "NewTriggerAction" passes, "1action" fails.
            Context.AddValidationRule<TriggerActionHeader>(x => x.Name, x => Regex.IsMatch(x.Name, @"^[a-z_][a-z0-9_]*$", RegexOptions.IgnoreCase), "Invalid profile name");
        }

        public TriggerActionHeader()
        {
            // Default used for new profiles; loading an existing profile through ProfileId
            // replaces it.
            Filter = "Id = Parameter";
        }

        [Display(Name = "resx:id")]
        [ReadOnly(true)]
        public virtual int ProfileId
        {
            get
            {
                // Profile is only assigned by the ProfileId setter, so that setter must have run
                // first.
                return Profile.Id;
            }
            set
            {
                // A positive id loads the stored profile and copies its filter onto the header;
                // zero or less creates a type "A" profile whose default name passes the name rule,
                // and Filter keeps its current value.
                if (value > 0)
                {
                    Profile = Asms2DbContext.GetThreadContext().Find<ImportExportProfile>(value);
                    EntityType = Profile.EntityType;
                    Filter = Profile.Filter;
                }
                else
                {
                    Profile = Context.Create<ImportExportProfile>();
                    Profile.Type = "A";
                    Profile.Name = "NewTriggerAction";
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

        public void InitMappings()
        {
            // Save reads Mappings.Mappings, so this must be called before any Save.
            Mappings = TriggerActionMappings.Create(this);
        }

        [Browsable(false)]
        public virtual TriggerActionMappings Mappings { get; set; }

        [Display(Name = "resx:entityType")]
        [Lookup(typeof(Metadata), "GetCustomEntityTypes")]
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

        [Display(Name = "resx:filter")]
        [PropertyMetadata(Editor = PropertyEditor.Source)]
        public string Filter { get; set; }


        [Browsable(false)]
        public ImportExportProfile Profile { get; private set; }


        public override int Save()
        {
            // Header and mappings are validated before any database context is opened.
            Context.Validate(this);
            Context.Validate(Mappings);

            using (var db = Asms2DbContext.CreateContext())
            {
                try
                {
                    // The existing children are captured before the profile is attached to the new
                    // context.
                    IList children = Profile.GetReferences<ImportExportMapping>().ToList();

                    // attach the parent profile - may be new, modified or unchanged
                    db.Set(Profile.GetType()).Attach(Profile);
                    // IsNew decides between inserting and updating the profile row.
                    db.Entry(Profile).State = (Profile.IsNew ? System.Data.Entity.EntityState.Added : System.Data.Entity.EntityState.Modified);

                    Profile.Filter = Filter;  //filter is not bound to header object 
                    // after attaching Profile, we need to add its existing children (otherwise they will not be updated)
                    IEnumerable<ImportExportMapping> existingMappings = children.Cast<ImportExportMapping>();

                    // Mappings with a blank source column are left out, so their existing rows are
                    // deleted below; two target columns differing only by case, such as "Code" and
                    // "code", make ToDictionary throw.
                    Dictionary<string, string> newMappings = Mappings.Mappings.Where(x => !string.IsNullOrWhiteSpace(x.SourceColumn)).ToDictionary(x => x.TargetColumn, x => x.SourceColumn, StringComparer.InvariantCultureIgnoreCase);

                    // delete all mappings removed by the user
                    foreach (var item in existingMappings.Where(x => !newMappings.ContainsKey(x.Property)).ToList())
                    {
                        db.Entry(item).State = System.Data.Entity.EntityState.Deleted;
                    }

                    // update all changed, reuse others
                    foreach (var item in newMappings)
                    {
                        // Matching ignores case, as the dictionary does; two existing mappings
                        // with the same Property make SingleOrDefault throw.
                        var mapping = existingMappings.SingleOrDefault(x => x.Property.Equals(item.Key, StringComparison.InvariantCultureIgnoreCase));
                        if (mapping == null)
                        {
                            mapping = db.AddNew<ImportExportMapping>();
                            mapping.Property = item.Key;
                            children.Add(mapping);
                        }
                        // New and reused mappings both take the current source expression.
                        mapping.Expression = item.Value;
                    }

                    var result = db.SaveChanges();
                    // do this in order to indicate that the object is not new anymore
                    ProfileId = Profile.Id;
                    return result;
                }
                catch
                {
                    // A failed save keeps the profile and the user's edits, so it can be saved again.
                    throw;
                }
            }
        }
    }
}
