/*
 * Exposes an import profile as a REST action. The constructor looks up an enabled import profile
 * by name and builds a dynamic row type from its ordered columns. Execute reads the profile's
 * match-existing field list and its property mappings, then runs the import inline or on a
 * long-running task. Each posted row becomes a business entity that is saved in order, optionally
 * inside one transaction, with a result per row and audit entries at start, finish or error.
 * Execute relies on the constructor having found a profile.
 */
using Sydevan.Data.Business;
using Sydevan.Data.Dynamic;
using Sydevan.Asms2.Import;
using Sydevan.Asms2.ImportExport;
using Sydevan.Data.Interfaces;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Transactions;
using System.Data;
using System.Collections.Concurrent;
using Newtonsoft.Json;

namespace Sydevan.Asms2.Rest
{
	public class ImportAction : IAction
	{
		public ImportSource importRow;
		public ImportParameters Args { get; private set; }
		public string ContentType => null;
		public object Result { get; private set; }
		public string ProfileName { get; private set; }
		public bool TryNext { get; private set; }
		public object Parameters => Args;

		public ImportAction(string profileName)
		{
			ProfileName = profileName;
			// Only a profile with this name that creates a service endpoint, has type "I" and is
			// not disabled matches; SingleOrDefault throws if several match.
			Profile = Asms2DbContext.GetThreadContext().Set<ImportExportProfile>().SingleOrDefault(x => x.Name == ProfileName && x.CreateServiceEndpoint && x.Type == "I" && !x.IsDisabled);
			if (Profile == null)
			{
				// With no matching profile, TryNext is set and Args, importRow and Body stay
				// unset.
				TryNext = true;
				return;
			}
			try
			{
				Args = new ImportParameters();
				var columns = Profile.GetReferences<ImportExportColumn>().OrderBy(x => x.Ordinal).Select(x => new { Column = x, x.Name, x.DataType }).ToList();
				// The row type derives from ImportSource and has one property per column, named
				// and typed from that column, in ordinal order.
				importRow = DynamicProxies.CreateDerivedTypeInstance<ImportSource>(columns.Select(x => new KeyValuePair<string, string>(x.Name, x.DataType)).ToList());
				importRow.Separator = Profile.Separator;
				foreach (var column in columns)
				{
					if (!string.IsNullOrEmpty(column.Column.DefaultValue))
						importRow.SetValue(column.Column.Name, column.Column.DefaultValue);
				}
				HasBody = importRow.HasSourceFile();
				var importRowType = importRow.GetType();
				// Body is a List of the generated row type, so deserialized rows arrive typed;
				// Execute and LongRunningAction read it as a non-generic IList.
				var bodyType = typeof(List<>).MakeGenericType(importRowType);
				Args.Body = Activator.CreateInstance(bodyType);
			}
			catch (Exception e)
			{
				// Setup failures are logged and swallowed, so Args.Body may be null afterwards.
				ASMS2.Common.Logger.Error(e);
			}
		}

		/// <summary>
		/// Adds one anonymous result per outcome to result; rowindex counts result entries, not
		/// source rows, so updating three matches of one row advances it by three.
		/// </summary>
		private void LongRunningAction(List<dynamic> result, List<string> matchExisting, List<PropertyMapping> mappings, bool notify)
		{
			Stopwatch sw = Stopwatch.StartNew();
			Asms2DbContext.AddAudit("Import", "ImportProfile", "STARTED_IMPORT", Profile.Id);
			try
			{
				TransactionScope ts = null;
				// Inside a transaction, the first failing row without an ExistingId disposes the
				// scope uncompleted, rolling back every row, and sets Result to a single failure
				// object instead of the list.
				if (Args.UseTransaction)
					ts = new TransactionScope();
				using (Asms2DbContext.CreateContext())
				{
					int rowindex = 0;
					foreach (ImportSource row in (System.Collections.IList)Args.Body)
					{
						row.Existing = null;
						BusinessEntity entity = null;
						try
						{
							entity = ImportSource.CreateEntity(Profile.EntityType);
							Context.Import(entity, row, mappings, Profile.AllowUpdate);
							if (Profile.AllowUpdate)
							{
								// The entity counts as existing if the first import left it not
								// new or Exists finds it; it is then imported again with
								// row.Existing set, so mappings can use the stored values.
								if (!entity.IsNew || entity.Exists(true))
								{
									entity.ExistingId = null;
									row.Existing = entity;
									Context.Import(entity, row, mappings, false, Profile.SkipNullMappings);	//if updates allowed define row.Existing for "{ Existing }" syntax

								}
							}
							else if (entity.Exists(true))
							{
								// Without updates, an existing row is reported and not saved; its
								// Success value follows ReturnSuccessOnExists.
								result.Add(new { Row = rowindex++, Success = Args.ReturnSuccessOnExists, Message = "This row exists", Key = entity.GetPrimaryKey() });
								continue;
							}
							// Entities matching on the match-existing fields are all overwritten
							// and saved when updates are allowed; otherwise only the first match's
							// key is returned.
							var matches = ImportResults.MatchExisting(matchExisting, entity);
							if (matches.Any())
							{
								if (!Profile.AllowUpdate)
								{
									entity = matches.First();		//not updating so return the first match
									result.Add(new { Row = rowindex++, Success = true, Message = "OK", Key = entity.GetPrimaryKey() });
									continue;
								}
								foreach (var m in matches)			//updating all matches because it is what matters then
								{
									entity = m;
									entity.SaveState();
									row.Existing = entity;
									Context.Import(entity, row, mappings, false, Profile.SkipNullMappings);
									entity.Save();
									result.Add(new { Row = rowindex++, Success = true, Message = "OK", Key = entity.GetPrimaryKey() });
								}
								continue;
							}
							entity.Save();
							result.Add(new { Row = rowindex++, Success = true, Message = "OK", Key = entity.GetPrimaryKey() });
						}
						catch (Exception e)
						{
							// The innermost exception's message is the one reported.
							while (e.InnerException != null)
								e = e.InnerException;
							// A failure on an entity with ExistingId set is reported like an
							// existing row and never aborts the transaction.
							if (entity != null && entity.ExistingId != null)
								result.Add(new { Row = rowindex++, Success = Args.ReturnSuccessOnExists, Message = e.Message, Key = entity.ExistingId });
							else
							{
								if (ts != null)
								{
									ts.Dispose();
									Result = new { Success = false, Row = rowindex++, Message = e.Message };
									return;
								}
								else
									result.Add(new { Row = rowindex++, Success = false, Message = e.Message });
							}
						}
					}
				}
				if (ts != null)
				{
					// Complete before Dispose commits, and this is reached only when no row
					// aborted the import.
					ts.Complete();
					ts.Dispose();
				}
				Asms2DbContext.AddAudit("Import", "ImportProfile", "FINISHED_IMPORT", Profile.Id);
				if (notify)
					Workflows.Activities.Message("Success", $"Import Profile {Profile.Name} finished in {sw.Elapsed.ToString()}");
			}
			catch (Exception e)
			{
				// Errors outside per-row handling are audited and logged, not rethrown.
				while (e.InnerException != null)
					e = e.InnerException;
				Asms2DbContext.AddAudit("Import", "ImportProfile", "ERROR_ON_IMPORT", Profile.Id, e.Message);
				if (notify)
					Workflows.Activities.Message("Error", $"Import Profile {Profile.Name} errored in {sw.Elapsed.ToString()}");
				ASMS2.Common.Logger.Error(e);
			}
		}

		public void Execute()
		{
			List<string> matchExisting = new List<string>();
			if (!string.IsNullOrWhiteSpace(Profile.MatchExisting))
			{
				// Every word run becomes a field name, so "Code, Name;Site" yields Code, Name and
				// Site.
				Match m = Regex.Match(Profile.MatchExisting, @"\w+", RegexOptions.IgnoreCase);
				while (m.Success)
				{
					matchExisting.Add(m.Value);
					m = m.NextMatch();
				}
			}
			var mappings = Profile.GetPropertyMappings((ImportSource.CreateEntity(Profile.EntityType).GetType()));
			List<dynamic> result = new List<dynamic>();
			var count = ((System.Collections.IList)Args.Body).Count;
			if (HasBody && count > 0)
			{
				if (Args.Async)
				{
					// The background run gets its own throwaway result list, so only the audit
					// entries and the notification report its outcome.
					Task.Factory.StartNew(() => LongRunningAction(new List<dynamic>(), matchExisting, mappings, true), TaskCreationOptions.LongRunning);
					result.Add(new { Success = true, Message = $"Importing of {count} rows started", Count = count });
				}
				else
				{
					// Result is cleared so that a non-null value after the run can only come from
					// a transaction abort, which is returned as it is.
					Result = null;
					LongRunningAction(result, matchExisting, mappings, false);
					if (Result != null)
						return;
				}
			}
			// With no body or zero rows, Result is an empty list.
			Result = result;
		}

		public bool HasBody
		{
			get;
			set;
		}

		public ImportExportProfile Profile
		{
			get;
			set;
		}
	}
}
