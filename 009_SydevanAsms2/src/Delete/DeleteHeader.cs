/*
 * Editor model for a delete profile, wrapping an ImportExportProfile whose fields most properties
 * read and write directly. Setting ProfileId either loads an existing profile or creates a new one
 * with Type "D" and a default name; it must be set before the other properties are read, since
 * they dereference Profile. Save validates the editor, then attaches the profile to a new context
 * as added or modified and writes it.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Sydevan.Asms2.Import;
using Sydevan.Asms2.ImportExport;
using Sydevan.Data.Business;
using Sydevan.Data.Dynamic;
using Sydevan.Data.Metadata;

namespace Sydevan.Asms2.Delete
{
    public class DeleteHeader : BusinessEntity
    {
        [Browsable(false)]
        public ImportExportProfile Profile { get; set; }

        static DeleteHeader()
        {

            Context.AddValidationRule<DeleteHeader>(x => x.EntityType, x => !string.IsNullOrWhiteSpace(x.EntityType), "Please select an entity type");
            // Name must start with a letter or underscore and contain only letters, digits and
            // underscores, ignoring case: "Del_1" passes, "1del" fails.
            Context.AddValidationRule<DeleteHeader>(x => x.Name, x => Regex.IsMatch(x.Name, @"^[a-z_][a-z0-9_]*$", RegexOptions.IgnoreCase), "Invalid profile name");
            // Raises a change notice for IsLookupTable whenever a non-blank entity type is set, so
            // views bound to it refresh.
            Context.AddTrigger<DeleteHeader>(x => !string.IsNullOrWhiteSpace(x.EntityType), x => x.Notify(nameof(IsLookupTable)), false);

        }

        public DeleteHeader()
        {
            // The filter page is bound to this header, so it reads and writes the same Profile.
            Filter = new DeleteFilter(this);
        }

        [ReadOnly(true)]
        [Display(Name = "resx:id")]
        public virtual int ProfileId
        {
            get { return Profile.Id; }
            set
            {
                // A positive id loads that profile and notes whether it has parameters; 0 or less
                // starts a new delete profile.
                if (value > 0)
                {
                    Profile = Asms2DbContext.GetThreadContext().Find<ImportExportProfile>(value);
                    HasParameters = Profile.Parameters.Count() > 0;
                }
                else
                {
                    Profile = Context.Create<ImportExportProfile>();
                    Profile.Type = "D";
                    Profile.Name = "NewDeleteProfile";
                }
            }
        }

        [Display(Name = "resx:name")]
        public virtual string Name
        {
            get { return Profile.Name; }
            set { Profile.Name = value; }
        }

        [Lookup(typeof(Metadata), nameof(Metadata.GetAllEntityTypes))]
        [Display(Name = "resx:entityType")]
        public virtual string EntityType
        {
            get { return Profile.EntityType; }
            set { Profile.EntityType = value; }
        }

        [Display(Name = "resx:isLookup")]
        public bool IsLookupTable => EntityType != null && EntityType.StartsWith(typeof(LookupTableItem).FullName);

        [Display(Name = "resx:hasParams")]
        [Browsable(false)]
        public virtual bool HasParameters { get; set; }

        [Display(Name = "resx:createServiceEndpoint")]
        public virtual bool CreateServiceEndpoint
        {
            get { return Profile.CreateServiceEndpoint; }
            set { Profile.CreateServiceEndpoint = value; }
        }

        [Browsable(false)]
        public virtual object Parameters { get; set; }

        public override int Save()
        {


            Context.Validate(this);

            Profile.RulesEnabled = false;

            using (var context = Asms2DbContext.CreateContext())
            {
                try
                {
                    var x = Profile.GetReferences<ImportExportMapping>(null);


                    context.Set(Profile.GetType()).Attach(Profile);
                    // IsNew decides whether the row is inserted or updated.
                    context.Entry(Profile).State = Profile.IsNew ? System.Data.Entity.EntityState.Added : System.Data.Entity.EntityState.Modified;

                    return context.SaveChanges();
                }
                catch
                {
                    // On failure the profile is reloaded through the ProfileId setter (or replaced
                    // by a new one when its Id is not positive), then the exception is rethrown.
                    ProfileId = Profile.Id;
                    throw;
                }
            }
        }

        [Browsable(false)]
        public DeleteFilter Filter { get; set; }
    }
}
