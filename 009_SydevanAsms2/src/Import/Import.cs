/*
 * Builds an import preview: ImportExecution lets the user pick an enabled import profile, rebuilds
 * its parameter source whenever the profile id changes, and Preview maps each input record onto a
 * newly created entity of the profile's type, collecting one result row per entity. Input comes
 * from a source file parsed by FileParser, from rows of a database view narrowed by the profile's
 * filter, or, when neither applies, from the parameter object itself as a single record.
 * ImportFilter edits the profile's filter text and checks it against the view's column properties
 * and the declared parameters. Preview needs ImportProfileId set and Parameters already built by
 * the trigger.
 */
namespace Sydevan.Asms2.Import;

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Text.RegularExpressions;
using Sydevan.Asms2.ImportExport;
using ASMS2.Common;
using DevExpress.Data.Filtering;
using DevExpress.Data.Linq;
using DevExpress.Data.Linq.Helpers;
using Sydevan.Data;
using Sydevan.Data.Business;
using Sydevan.Data.Dynamic;
using Sydevan.Data.Metadata;
using Component = Sydevan.Asms2.Production.Component;

public abstract class ImportExecution : BusinessEntity {
	static ImportExecution() {
		Context.AddVisibilityRule<ImportExecution>(x => x.ImportProfileId,
			x => !x.ProfilesHidden);

		Context.AddValidationRule<ImportExecution>(x => x.ImportProfileId,
			x => (x.ImportProfileId ?? 0) > 0, "Required field");
		// These two triggers keep Parameters in step with ImportProfileId: clearing the id drops
		// the parameters, and setting it loads the profile from the thread's context and asks it
		// for a fresh source object shaped for that profile.
		Context.AddTrigger<ImportExecution>(x => !x.ImportProfileId.HasValue, x => x.Parameters = null);
		Context.AddTrigger<ImportExecution>(x => x.ImportProfileId.HasValue, x => {
			var profile = Asms2DbContext.GetThreadContext().Find<ImportExportProfile>(x.ImportProfileId);
			x.Parameters = profile.CreateSource();
		});
	}

	public static readonly string SourceFileColumnName = "SourceFile";
	public static readonly string PrintLabelColumnName = "PrintLabel";
	public static readonly string LabelCountColumnName = "LabelCount";
	public static readonly string PrototypeIdColumnName = "PrototypeId";
	public static readonly string IsLookupTableColumnName = "IsLookupTable";

	/// <summary>
	/// Filled by Preview for the entity's runtime type; null until Preview has run.
	/// </summary>
	public List<PropertyMapping> Mappings;

	public string User {
		get; private set;
	}

	public ImportExecution() {
		User = ConfigManager.UserName;
	}

	/// <summary>
	/// Same query as ImportProfiles with the prefix set to the Component type name plus "[" and
	/// PrototypeOnly on.
	/// </summary>
	public static IEnumerable GetComponentProfiles() {
		using(var c = Asms2DbContext.CreateContext()) {
			var prefix = typeof(Component).FullName + "[";
			var profiles = c.Set<ImportExportProfile>()
				.Where(x => x.Type == "i" && !x.IsDisabled)
				.Where(x => x.EntityType.StartsWith(prefix) && x.Columns.Any(p => p.Name == "PrototypeId"))
				.Rewrite()
				.Select(x => new LookupItem {
					Id = x.Id,
					Name = x.Name
				})
				.OrderBy(x => x.Name)
				.ToList();
			return profiles;
		}
	}

	[Display(Name = "resx:importProfile")]
	[Lookup(typeof(ImportExecution), "this:ImportProfiles")]
	public virtual int? ImportProfileId {
		get; set;
	}

	public virtual ImportSource Parameters {
		get; set;
	}

	[Browsable(false)]
	public string EntityTypePrefix {
		get; set;
	}

	[Browsable(false)]
	public bool PrototypeOnly {
		get; set;
	}

	[Browsable(false)]
	public bool ProfilesHidden {
		get; set;
	}

	[Browsable(false)]
	public IEnumerable<LookupItem> ImportProfiles {
		// A new context is opened on every read. With a prefix, profiles must match it and, if
		// PrototypeOnly is set, also have a PrototypeId column; with no prefix every enabled
		// import profile is listed.
		get {
			using(var c = Asms2DbContext.CreateContext()) {
                if (!string.IsNullOrEmpty(EntityTypePrefix)) {
                    var profiles = c.Set<ImportExportProfile>()
					    .Where(x => x.Type == "i" && !x.IsDisabled)
					    .Where(x => x.EntityType.StartsWith(EntityTypePrefix) && (!PrototypeOnly || x.Columns.Any(p => p.Name == "PrototypeId")))
					    .Rewrite()
					    .Select(x => new LookupItem {
						    Id = x.Id,
						    Name = x.Name
					    })
					    .OrderBy(x => x.Name)
					    .ToList();
				    return profiles;
                } else {
                    var profiles = c.Set<ImportExportProfile>()
					    .Where(x => x.Type == "i" && !x.IsDisabled)
					    .Select(x => new LookupItem {
						    Id = x.Id,
						    Name = x.Name
					    })
					    .OrderBy(x => x.Name)
					    .ToList();
				    return profiles;
                }
			}
		}
	}

	public ImportResults Preview() {
		var result = Context.Create<ImportResults>();
		using(var uow = Asms2DbContext.CreateContext()) {
			// ImportProfileId.Value throws when no profile is chosen.
			var profile = uow.Find<ImportExportProfile>(ImportProfileId.Value);
			result.Import = profile;
			var matchProperties = new List<string>();
			if(!string.IsNullOrWhiteSpace(profile.MatchExisting)) {
				// Splits MatchExisting into word tokens, so "Code, Name" gives Code and Name;
				// these properties are used to look up existing entities.
				for(var m = Regex.Match(profile.MatchExisting, @"\w+", RegexOptions.IgnoreCase); m.Success; m = m.NextMatch())
					matchProperties.Add(m.Value);
			}
			var expectedColumns = profile.DataColumns.Select(x => x.Name).ToList();

			// Mappings are built against the concrete type of a throwaway entity of the profile's
			// type.
			Mappings = profile.GetPropertyMappings(ImportSource.CreateEntity(profile.EntityType).GetType());
			if(Parameters.HasSourceFile() || !string.IsNullOrWhiteSpace(profile.ViewName)) {
				var quantity = 0;
				try {
					IEnumerable<BusinessEntity> input = null;
					if(Parameters.HasSourceFile()) {
						input = FileParser.Enumerate(expectedColumns, Parameters.GetSourceFileName(), () => Parameters, Parameters.Format, Parameters.Separator);
					} else {
						input = EnumerateView(Parameters, expectedColumns, profile.ViewName, profile.Filter);
					}
					foreach(var item in input) {
						quantity++;
						var entity = ImportSource.CreateEntity(profile.EntityType);
						try {
							item.Existing = null;

							// The first pass applies the mappings; if the entity turns out to
							// exist, a second pass runs with item.Existing pointing at it and the
							// profile's SkipNullMappings.
							Context.Import(entity, item, Mappings, profile.AllowUpdate);
							if(profile.AllowUpdate) {
								if(!entity.IsNew || entity.Exists()) {
									entity.ExistingId = null;
									item.Existing = entity;
									Context.Import(entity, item, Mappings, false, profile.SkipNullMappings);
								} else {
									// A record with no direct match may match several existing
									// entities: quantity drops by one and then rises once per
									// match, so three matches add three rows and three to
									// quantity, and continue skips the single row added below.
									var others = ImportResults.MatchExisting(matchProperties, entity);
									if(others.Any()) {
										quantity--;
										foreach(var other in others) {
											quantity++;
											entity = other;
											entity.SaveState();
											item.Existing = entity;
											Context.Import(entity, item, Mappings, false, profile.SkipNullMappings);

											result.Rows.Add(ImportResult.Create(entity));
										}
										continue;
									}
								}
								result.Rows.Add(ImportResult.Create(entity));
							} else {
								// Without AllowUpdate the row is only flagged as existing, found
								// either directly or through the match properties.
								bool exists = entity.Exists() || ImportResults.MatchExisting(matchProperties, entity).Any();
								result.Rows.Add(ImportResult.Create(entity, exists));
							}
						} catch(Exception ex) {
							var row = ImportResult.Create(entity);
							row.ErrorMessage = ex.Message;
							result.Rows.Add(row);
						}
					}
					result.Quantity = quantity;
				} catch(Exception ex) {
					throw ex;
				}
			} else {
				// Here Parameters is the only record; match properties are not consulted and the
				// existence check uses Exists(true).
				var entity = ImportSource.CreateEntity(profile.EntityType);
				try {
					((ImportSource)Parameters).Existing = null;
					Context.Import(entity, Parameters, Mappings, profile.AllowUpdate);
					if(profile.AllowUpdate) {
						if(!entity.IsNew || entity.Exists()) {
							entity.ExistingId = null;
							((ImportSource)Parameters).Existing = entity;
							Context.Import(entity, Parameters, Mappings, false, profile.SkipNullMappings);
						}
						result.Rows.Add(ImportResult.Create(entity));
					} else {
						bool exists = entity.Exists(true);
						result.Rows.Add(ImportResult.Create(entity, exists));
					}
				} catch(Exception ex) {
					var row = ImportResult.Create(entity);
					row.ErrorMessage = ex.Message;
					result.Rows.Add(row);
				}
			} 
		}
		return result;
	}

	/// <summary>
	/// This is a lazy iterator, so the view query runs only when Preview enumerates it. Each row
	/// overwrites the expected columns on the same parameters object and yields that object again,
	/// so each item must be fully used before the next is requested.
	/// </summary>
	private IEnumerable<BusinessEntity> EnumerateView(ImportSource parameters, List<string> expectedColumns, string viewName, string filter) {
		IQueryable request = Asms2DbContext.GetThreadContext().Set(viewName);
		if(!string.IsNullOrWhiteSpace(filter)) {
			var args = new List<object>();
			var criteria = CriteriaOperator.Parse(
				Regex.Replace(filter, @"\[@\w+\]|@\w+", m => {
					args.Add(parameters.GetValue<object>(m.Value.Trim('[', ']', '@')));
					return "?";
				})
				, args.ToArray());
			request = request.AppendWhere(new CriteriaToEFExpressionConverter(), criteria);
		}

		foreach(BusinessEntity record in request) {
			foreach (var column in expectedColumns) {
				parameters.GetProperty(column).SetValue(parameters, record.GetValue<object>(column));
			}
			yield return parameters;
		}
	}
}

public class ImportFilter : BusinessEntity {
    [Browsable(false)]
    public ImportHeader Header { get; set; }

    public ImportFilter() {
    }

    static ImportFilter() {

        Context.AddValidationRule<ImportFilter>(x => x.Filter, x => x.ValidateSourceColumnExpression(), "Invalid Filter");
    }

    [PropertyMetadata(Editor = PropertyEditor.MemoEditor)]
    public virtual string Filter {
        // Reads and writes go straight through to the profile, so Header and its Profile must be
        // set before use.
        get => Header.Profile.Filter;
        set => Header.Profile.Filter = value;
    }

    /// <summary>
    /// Each column name and "@"-prefixed parameter name maps to null; the filter is valid only if
    /// evaluating it yields a bool. An empty or whitespace filter is valid.
    /// </summary>
    private bool ValidateSourceColumnExpression() {
        if(!string.IsNullOrWhiteSpace(Filter)) {
            var ob = GetDefinedProperties().ToDictionary(x => x, x => null as object);
            return Context.Evaluator(Filter, ob) is bool;
        } else {
            return true;
        }
    }

    [Browsable(false)]
    public IEnumerable<string> GetDefinedProperties() {
        // Only properties carrying a ColumnAttribute count as view columns; Union drops duplicate
        // names.
        return Context.GetPersistentType(Header.ViewName).GetProperties().Where(x => x.GetCustomAttr<ColumnAttribute>() != null)
            .Select(x => x.Name)
            .Union(Header.Parameters.Parameters.Select(x => "@" + x.Name))
            .ToList();
    }
}
