/*
 * Reads and writes a SQL Server database whose tables, columns and relations are described by
 * metadata rows (PropertySets, Properties, PropertySetSets, ValidationRules, Translations), and
 * keeps the physical schema in step with that metadata. Readers either open their own ADO.NET
 * connection per call or go through GetCachedTableReader, which serves metadata from an in-memory
 * cache that writers clear with InvalidateCachedTable. A row save runs SaveData, then
 * SavePropertySet.New, SetBinding and Save, recursing into base types and nested sets so that each
 * table gets one INSERT or UPDATE. Tables, views, functions and procedures are regenerated from
 * metadata through SMO helpers or by dropping and recreating them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data;
using System.Data.Common; 
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections.ObjectModel;
using Sydevan.Data;
using Sydevan.Data.Business;
using Sydevan.Data.Cache;
using Sydevan.Data.Dynamic;

using ASMS2.Common;
using ASMS2.BO;
using ASMS2.BO.Generic;
using ASMS2.BO.Validation;
using System.Reflection;

using Asms2 = Sydevan.Asms2;
using Asms2DbContext = Sydevan.Asms2.Asms2DbContext;
using ASMS2ConfigurationSetting = Sydevan.Asms2.Settings.ConfigurationSetting;
using Database = Microsoft.SqlServer.Management.Smo.Database;
using DataType = Microsoft.SqlServer.Management.Smo.DataType;
using LookupTable = Sydevan.Asms2.LookupTable;


namespace ASMS2.DAL
{
	/// <summary>
	/// Static members open a connection from ConfigManager on every call and hold no per-call
	/// state; instance members share the lazily filled _DatabaseName, sqlsvr and sqlDB fields, so
	/// one instance should serve one database.
	/// </summary>
	public class ASMS2DAL
	{
		/// <summary>
		/// Names of the barcode scanning and scanner tables and their columns, used by the Barcode
		/// Scanning region.
		/// </summary>
		public const string table_Scanning = "Scanning"; // Barcode.Scanning
		public const string table_Scanner = "Scanner"; // Barcode.Scanner
		public const string col_bc_PKIndex = "PKIndex";
		public const string col_bc_Barcode = "Barcode";
		public const string col_bc_ClientID = "ClientID";
		public const string col_bc_ReaderID = "ReaderID";
		public const string col_bc_Property = "Property";
		public const string col_bc_Value = "Value";
		public const string col_bc_Extra = "Extra";
		public const string col_bc_Scandate = "Scandate";
		
		public const string UrlWebServiceBC = "http://stockservice.example/";

		/// <summary>
		/// Raw SQL expression rather than a string literal, so it must go through AddField and not
		/// through a quoted-string builder.
		/// </summary>
		public const string SQL_NOW = "GETDATE()";
		public const int dal_error_propertyset = -1000;
		/// <summary>
		/// Filled once by the DatabaseName getter from the connection string; it stays null while
		/// the keyword cannot be read.
		/// </summary>
		protected string _DatabaseName;

		public const string schema_dbo = "dbo";

		public const string table_PropertySetSets = "PropertySetSets";
		public const string table_PropertySets = "PropertySets";
		public const string table_Properties = "Properties";
		public const string table_Translations = "Translations";
		public const string table_ConfigurationSettings = "ConfigurationSettings";
		public const string table_DBEdit = "DBEdit";
		public const string table_ValidationRules = "ValidationRules";
		public const string table_LabelSettings = "LabelSettings";
		public const string table_Reports = "Reports";
		public const string table_LookupTables = "LookupTables";
		public const string table_LookupTableItems = "LookupTableItems";
		public const string table_Product = "Product";
		public const string table_Location = "Location";
		public const string table_Item = "Item";
		public const string table_ItemLocation = "ItemLocation";
		public const string table_Order = "Order";
		public const string table_SalesOrder = "Projects"; 
		public const string table_Assembly = "Assemblies";
		public const string table_ProductionOrder = "ProductionOrders";
		public const string table_BC = "BC";
		
		public const string lang_EN = "EN";
		public const string lang_NL = "NL";
		public const string DefaultLanguage = lang_EN;
		public const string suffix_Template = "Template";
		public const string suffix_Balance = "Balance";

		public const string sp_GetLookupTable = "sp_GetLookupTable";
		public const string sp_GetLocationNames = "sp_GetLocationNames";
		public const string sp_GetProductLabelDefs = "sp_GetProductLabelDefs";
		public const string sp_GetPropertySetTypes = "sp_GetPropertySetTypes";
		public const string sp_GetProductTypesForFamilyId = "sp_GetProductTypesForFamilyId";
		public const string sp_AddItemLocation = "sp_AddItemLocation";
		public const string sp_MoveContainerToLocation = "sp_MoveContainerToLocation";
		public const string sp__InsertBC = "InsertBC";
		public const string sp_InsertBC = "sp_InsertBC";

		public const string udf_GetLocationIds = "GetLocationIds";
		public const string udf_GetLocationIDbyBC = "GetLocationIDbyBC";
		public const string udf_GetProductIDbyBC = "GetProductIDbyBC";
		public const string udf_GetItemIDbyBC = "GetItemIDbyBC";
		public const string UDF_GetLanguage = "GetLanguage";
		public const string SettingNameLanguage = "DefaultLanguage";
		public const string SettingNameUrlWebServiceBC = "UrlWebServiceBC";


		#region columns
		/// <summary>
		/// Column names shared by the metadata tables and by the generated data tables; names
		/// listed in ReservedColumnNames or SpecialColumnNames keep their plain form in data tables
		/// instead of the P-prefixed form.
		/// </summary>
		public const string col_Id = "Id";
		public const string col_Name = "Name";
		public const string col_FilePath = "FilePath";
		public const string col_Type = "Type";
		public const string col_ParentGroupId = "ParentGroupId";
		public const string col_ParentId = "ParentId";
		public const string col_IsLocked = "IsLocked";
		public const string col_IgnoreQuantity = "IgnoreQuantity";
		public const string col_IgnoreOnExport = "IgnoreOnExport";
		public const string col_ChildId = "ChildId";
		public const string col_RecurringCnt = "RecurringCnt";
		public const string col_SeqNb = "SeqNb";
		public const string col_Decimals = "Decimals";
		public const string col_UniqueGroups = "UniqueGroups";
		public const string col_HasName = "HasName";
		public const string col_AccessLevel = "AccessLevel";
		public const string col_Level = "Level";
		public const string col_RelType = "RelType";
		public const string col_Lang = "LanguageCd";
		public const string col_Title = "Title";
		public const string col_Label = "Label";
		public const string col_Description = "Description";
		public const string col_ValueId = "ValueId";
		public const string col_UserId = "UserId";
		public const string col_TimeStamp = "TimeStamp";
		public const string col_SettingType = "SettingType";
		public const string col_SettingName = "SettingName";
		public const string col_SettingFormat = "SettingFormat";
		public const string col_Settings = "Settings";
		public const string col_ValidationRule = "ValidationRule";

		public const string col_RangeFrom = "RangeFrom";
		public const string col_RangeTo = "RangeTo";
		public const string col_Pattern = "Pattern";
		public const string col_MessageId = "MessageId";
		public const string col_FKId = "FKId";
		public const string col_PropertyId = "PropertyId";
		public const string col_PropSetId = "PropSetId";
		public const string col_PropertySetId = "PropertySetId";
		public const string col_ReferencedPropertySetId = "ReferencedPropertySetId";

		public const string col_EditId = "EditId";
		public const string col_TypeId = "TypeId";
		public const string col_TypeName = "TypeName";
		public const string col_ParentName = "ParentName";
		public const string col_LookupTableId = "LookupTableId";
		public const string col_ProductTypeId = "ProductTypeId";
		
		public const string col_LabelId = "LabelId";
		public const string col_Condition = "Condition";
		public const string col_Position = "Position";
		public const string col_IsDefault = "IsDefault";
		public const string col_IsLabel = "IsLabel";
		public const string col_IsTemplate = "IsTemplate";
		public const string col_RowIdentity = "RowIdentity";
		public const string col_Favourite = "Favourite";
		public const string col_Barcode = "Barcode";
		public const string col_OrderNb = "OrderNb";

		public const string StorageTypeNameContainer = "Container";
		public const string col_IsContainer = "IsContainer";
		public const string col_CanContainProducts = "CanContainProducts";
		public const string col_CanContainContainers = "CanContainContainers";
		public const string col_X = "X";
		public const string col_Y = "Y";
		public const string col_Z = "Z";
		public const string col_DX = "DX";
		public const string col_DY = "DY";
		public const string col_DZ = "DZ";

		public const string col_ViewName = "ViewName";
		public const string col_Quantity = "Quantity";
		public const string col_IsCustom	= "IsCustom";
		public const string col_LabelDef = "LabelDef";
		public const string col_AllowCustomValues = "AllowCustomValues";
		public const string col_AllowUsersToEditValues = "AllowUsersToEditValues";
		public const string col_RowValidationCondition = "RowValidationCondition";
		public const string col_AllowUsersToDeleteValues = "AllowUsersToDeleteValues";
		public const string col_NameFormula = "NameFormula";
		public const string col_HasCode = "HasCode";
		public const string col_AllowNewValues = "AllowNewValues";
		public const string col_AllowTranslations = "AllowTranslations";
		public const string col_IsDisabled = "IsDisabled";
		public const string col_Translation_ = "Translation_"; 
		public const string col_Code = "Code";
		public const string col_ = "";
		#endregion columns

		/// <summary>
		/// Column names of the PlcLogEntries table written by Insert_PlcLog.
		/// </summary>
		public const string table_PlcLogEntries = "PlcLogEntries";
		public const string col_plclog_Date = "Date";
		public const string col_plclog_ID = "ID";
		public const string col_plclog_State = "State";
		public const string col_plclog_Details = "Details";
		public const string col_plclog_InstrID = "InstrID";
		public const string col_plclog_JobID = "JobID";
		public const string col_plclog_JobSeq = "JobSeq";
		public const string col_plclog_R41 = "R41";
		public const string col_plclog_LayNr = "LayNr";
		public const string col_plclog_SeqNr = "SeqNr";
		public const string col_plclog_Location = "Location";
		public const string col_plclog_Qty = "Qty";
		public const string col_plclog_Ref01 = "Ref01";
		public const string col_plclog_Ref02 = "Ref02";
		public const string col_plclog_Ref03 = "Ref03";
		public const string col_plclog_LocBeginID = "LocBeginID";
		public const string col_plclog_LocEndID = "LocEndID";
		public const string col_plclog_ArtID = "ArtID";
		public const string col_plclog_DateEnd = "DateEnd";
		public const string col_plclog_OccID = "OccID";
		public const string col_plclog_Code = "Code";
		public const string col_plclog_BCID = "BCID";

		/// <summary>
		/// Type codes stored in Translations.Type; SetPropertyTitle writes
		/// value_TranslationTypeProperty.
		/// </summary>
		public const string value_TranslationTypeValue = "Value";
		public const string value_TranslationTypeMessage = "Message";
		public const string value_TranslationTypeLabel = "Label";
		public const string value_TranslationTypeProperty = "Property";
		public const string value_TranslationTypePropertySet = "PropertySet";

		/// <summary>
		/// Saves one bound row into the table of one property set. sql is the INSERT or UPDATE
		/// being built, oldValue and newValue are the row before and after editing, and PK comes
		/// from the binding column of newValue. Savers for base types share the sql builder and PK
		/// of the saver that created them, and savers for nested sets share its row dictionaries,
		/// so a whole tree of savers fills and reads the same newValue.
		/// </summary>
		public class SavePropertySet : ASMS2DAL
		{
			public SQLString sql;
			protected PropertySet ps;
			protected BindingRow oldValue;
			protected BindingRow newValue;
			/// <summary>
			/// Sentinel meaning "not bound": SetBinding sets 0 for a new row, the existing key for
			/// an update, and leaves a negative value when the binding fails.
			/// </summary>
			public long PK = -1;
			/// <summary>
			/// Read only by SaveData, which returns it instead of PK when Save fails and the code
			/// is non-zero.
			/// </summary>
			public int ErrorCode = 0;
			/// <summary>
			/// Column of newValue that holds this row's key: "Id" for a top-level row, the
			/// foreign-key column of the parent row for a nested set (PreparePropertySet).
			/// </summary>
			public string PK_BindingColName { get; set; }
			/// <summary>
			/// Column of newValue that holds the row's name: "Name" at top level, the foreign-key
			/// column name plus "Name" for a nested set.
			/// </summary>
			public string PSName_BindingColName { get; set; }

			/// <summary>
			/// Set to the property set's BaseName; TableName returns the same value, so the table
			/// written is always the base name.
			/// </summary>
			public string prefix { get;protected set; }
			public string ParentPrefix { get;protected set; }
			public Property InnerProperty { get; set; }
			public bool IsDerived { get; protected set; }
			/// <summary>
			/// A key of 0 marks a row still to be inserted; ExecInsert replaces it with the new
			/// identity.
			/// </summary>
			public bool bInsert { get { return PK == 0; } }
			public string FullPrefix { get { return ParentPrefix + prefix; } }
			public string TableName { get { return prefix; } }
			/// <summary>
			/// Only records the set and its default binding columns; nothing can be saved until one
			/// of the SetBinding overloads succeeds.
			/// </summary>
			public SavePropertySet(PropertySet ps, Property innerProperty = null)
			{
				InnerProperty = innerProperty;
				this.ps = ps;
				this.prefix = ps.BaseName;
				this.IsDerived = false;
				this.PK_BindingColName = col_Id;
				this.PSName_BindingColName = col_Name;
				
			}
			/// <summary>
			/// Binds a base-type saver to its derived saver: both work on the same rows, the same
			/// SQL builder and the same key, so base-type columns join the derived statement.
			/// IsDerived stops Exec from running that statement a second time. Returns false when
			/// the shared key is negative.
			/// </summary>
			public bool SetBinding(SavePropertySet sps)
			{
				this.oldValue = sps.oldValue;
				this.newValue = sps.newValue;
				this.sql = sps.sql;
				this.IsDerived = true;
				this.PK = sps.PK;
				return this.PK >= 0;
				
			}
			/// <summary>
			/// Reads the key from newValue[PK_BindingColName] and chooses the statement: Id 0 gives
			/// an SQLStringInsert, Id 42 gives an SQLStringUpdate, a negative key returns false
			/// with no statement. A null newValue returns false before anything is stored.
			/// ParentPrefix is kept for FullPrefix.
			/// </summary>
			public bool SetBinding(BindingRow oldValue, BindingRow newValue, string ParentPrefix)
			{
				if (newValue == null)
					return false;
				this.ParentPrefix = ParentPrefix;
				this.oldValue = oldValue;
				this.newValue = newValue;

				object v;
				if (newValue.TryGetValue(this.PK_BindingColName, out v))
				{
					this.PK = SF.Long(v, -1);
					if (this.PK >= 0)
					{
						if (this.bInsert)
							this.sql = new SQLStringInsert(TableName, false);
						else
							this.sql = new SQLStringUpdate(TableName, true);

						return true;
					}
					return false;
				}
				else
				{
					// DBLogError rethrows the exception it receives, so a missing binding column
					// surfaces as an exception and the false below is not reached.
					DBLogError("SaveData", new Exception("Binding column " + this.PK_BindingColName + " not found"));
					return false;
				}
			}
			
			/// <summary>
			/// Chooses the saver by the set's kind, testing product type before location type;
			/// product and location savers never keep an inner property.
			/// </summary>
			public static SavePropertySet New(PropertySet ps, Property innerProperty)
			{
				SavePropertySet sps = null;
				if (ps.IsProductType)
					sps = new SaveProductType(ps);
				else if (ps.IsLocationType)
					sps = new SaveLocationType(ps);
				else
					sps = new SavePropertySet(ps, innerProperty);
				return sps;
			}
			/// <summary>
			/// Inserts a DBEdit row stamped with the server time and the current User, then adds
			/// its identity to this.sql as EditId so the saved row points to its edit record.
			/// ExecInsert and ExecUpdate call it before building their command, so each execution
			/// writes a new DBEdit row.
			/// </summary>
			protected void AddTimeLog()
			{
				// This local builder hides the sql field, which is why the field is reached
				// through this.sql below.
				var sql = new SQLStringInsert("DBEdit", false);
				sql.AddField("TimeStamp", "GETDATE()");
				sql.AddStringField("UserId", User);
				long editId = 0;
				if (SQLInsertExec(new SqlCommand(sql.ToString()), out editId))
				{
					// add editId
					if (this.sql != null)
						this.sql.AddNumberField("EditId", editId);
				}
			}
			/// <summary>
			/// Looks the property up in newValue under its view column name, which differs for
			/// properties of a nested set (see ColumnNameInView).
			/// </summary>
			protected virtual bool MustSaveProp(Property p, Property innerProperty, out object v)
			{
				return MustSaveValue(ColumnNameInView(p, innerProperty), out v);
			}
			/// <summary>
			/// Decides whether a column goes into the statement. A column absent from newValue is
			/// never written. On insert, or when there is no oldValue, every present value is
			/// written. On update, a top-level saver writes only values that differ from oldValue
			/// (old 5, new 5 is skipped; old 5, new 6 is written), while a saver for a nested inner
			/// property writes nothing.
			/// </summary>
			protected virtual bool MustSaveValue(string bindingcolname, out object v)
			{
				if (this.newValue.GetValue(bindingcolname, out v))
				{
					if (bInsert || this.oldValue == null)
					{
						return true;
					}
					else
					{
						if (InnerProperty == null)
						{
							object oldv = this.oldValue.GetValue(bindingcolname);
							return !SF.EqualValue(v, oldv);
						}
						else
						{
							return false;
						}
					}
				}
				return false;
			}
			
			/// <summary>
			/// Reserved names (Id, Name, EditId, FKId, IsTemplate) are skipped here because the
			/// table manages them. A property that references a property set is saved into that
			/// set's own table first; a plain value is passed through p.CheckValue and added as a
			/// parameter under its P-prefixed column name. A property flagged IsPropertySet without
			/// a referenced set adds nothing.
			/// </summary>
			protected virtual bool PrepareProperty(Property p)
			{
				if (IsReservedColumn(p.Name))
					return false;

				if (p.HasPropertySet)
				{
					return PreparePropertySet(p.ReferencedPropertySet, ColumnNameInView(p), p);
				}
				else
				{
					object v;
					if (!p.IsPropertySet && MustSaveProp(p, this.InnerProperty, out v))
					{
						this.sql.AddFieldByParam(ColumnName(p), p.CheckValue(v));
						return true;
					}
				}
				return false;
			}
			
			/// <summary>
			/// Copies newValue[bindingcolname] into column colname when MustSaveValue allows it;
			/// returns true only when AddFieldByParam hands back a non-null field.
			/// </summary>
			protected virtual bool PrepareColumnValue(string bindingcolname, string colname)
			{
				object v;
				if (MustSaveValue(bindingcolname, out v))
				{
					if (this.sql.AddFieldByParam(colname, v) is object)
						return true;
				}
				return false;
			}
					 
			/// <summary>
			/// For base types the Name column is written directly, but only at top level, since
			/// nested rows take their name from the FK-named column; location types also carry
			/// IsLocked. The result is true when anything was added, so an unchanged row reports
			/// false and Exec is never reached.
			/// </summary>
			protected virtual bool PrepareProperties()
			{
				bool r = false;
				// Write directly col values (Name, IsLocked)
				if (this.ps.IsBaseType)
				{
					if (this.ps.HasName && InnerProperty == null)
						r |= PrepareColumnValue(this.PSName_BindingColName, col_Name);
					if (this.ps.IsLocationType)
					{
						PrepareColumnValue(col_IsLocked, col_IsLocked);
					}
				}
				
				foreach (Property p in this.ps.Properties)
				{
					r |= PrepareProperty(p);
				}	
				return r;
			}

			// override in subclasses (ProdType, LocType) to handle ParentId, Position, ...)
			protected virtual bool Prepare()
			{
				// C# gives | higher precedence than &&, so this reads as sql and newValue being
				// non-null AND (properties | base types | nested sets); the non-short-circuit |
				// makes all three run even when the first already returned true.
				return this.sql != null 
				&& this.newValue != null 
				&& PrepareProperties() 
				| PrepareBaseTypes()
				| PreparePropertySets();
			}

			/// <summary>
			/// The nested saver reads its key from the parent's FK column, e.g. FKColName
			/// "P12_Address" with name column "P12_AddressName". It is saved before the parent
			/// column is added: an insert writes the new identity back into newValue[FKColName],
			/// and PrepareColumnValue then puts that identity into the parent statement, so the
			/// child row exists before the parent points at it.
			/// </summary>
			protected virtual bool PreparePropertySet(PropertySet cps, string FKColName, Property innerProperty)
			{
				// save nested propertyset into its table
				var sps = New(cps, innerProperty);
				sps.PK_BindingColName = FKColName;
				sps.PSName_BindingColName = FKColName + col_Name;

				if (sps.SetBinding(this.oldValue, this.newValue, this.prefix) && sps.Save())
					if (PrepareColumnValue(FKColName, FKColName))
						return true;

				return false;
			}

			protected virtual bool PreparePropertySets()
			{
				// nested sets must be managed within PrepareProperties
				return false;
			}
			
			/// <summary>
			/// The base-type saver shares this saver's statement and key, so its Save only adds
			/// columns; the statement runs once, when this saver executes.
			/// </summary>
			protected virtual bool PrepareBaseType(PropertySet bps)
			{
				// save the propertyset into its table
				var sps = New(bps, this.InnerProperty);
				return sps.SetBinding(this) && sps.Save();
			}

			protected virtual bool PrepareBaseTypes()
			{
				bool r = false;
				if (this.ps.HasBaseType)
				{
					foreach (PropertySet bps in this.ps.BaseTypes)
						r |= PrepareBaseType(bps);
				}
				return r;
			}

			/// <summary>
			/// The DBEdit row is added first so EditId is part of the insert. On success the new
			/// identity is written back to newValue under the binding column, which is how parent
			/// savers and SaveData see the new key.
			/// </summary>
			protected virtual bool ExecInsert()
			{
				AddTimeLog();
				var sqlcmd = new SqlCommand(this.sql.ToString());
				this.sql.ParamsToCmd(sqlcmd);
				if (SQLInsertExec(sqlcmd, out PK))
				{
					newValue[this.PK_BindingColName] = this.PK;
					return true;
				}
				return false;
			}
			
			/// <summary>
			/// Appends WHERE Id = PK to the UPDATE; IsExecOK accepts any result of -1 or above,
			/// including 0 rows touched.
			/// </summary>
			protected virtual bool ExecUpdate()
			{
				AddTimeLog();
				var sqlWhere = new SQLStringAnd(true);
				sqlWhere.AddNumberField(col_Id, this.PK);
				var sqlcmd = new SqlCommand(this.sql.ToString() + sqlWhere.Where);
				this.sql.ParamsToCmd(sqlcmd);
				return IsExecOK(SQLExec(sqlcmd));
			}
			/// <summary>
			/// Derived savers report success without executing because the saver that owns the
			/// statement runs it; a statement with no fields returns false, which Save turns into
			/// its fallback result.
			/// </summary>
			protected virtual bool Exec()
			{
				if (IsDerived)
					return true;
				if (this.sql is object && this.sql.HasFields)
				{
					return this.bInsert ? ExecInsert() : ExecUpdate();
				}
				return false;
			}
			/// <summary>
			/// Two paths: a nested set reached through an inner property, where only a new nested
			/// record is created, and the normal prepare-and-execute path for a table row.
			/// </summary>
			public bool Save()
			{
				if (this.ps.IsPropertySet && this.InnerProperty != null)
				{
					// handle nested product type (array_id, array_id2, ...)
					var t = newValue[this.InnerProperty.DBColumnName] as int?;
					// Only a boxed int equal to 0 asks for a new nested record; a long, a string
					// or a null gives no value through "as int?", and an existing non-zero id is
					// kept as it is.
					if (t.HasValue && t.Value == 0)
					{
						// we must CREATE a new record and return its id
						ExtendedDataTable dt = TransactionExtensions.GetPropertySetValues(ps.Name, false, 0, true);
						((DataTable)dt).TableName = this.ps.Name; // we must save into the nested set
						// The fresh one-row table for the nested set is renamed to the set's name
						// so TrySave writes into the nested table, and its references are
						// refreshed for the set's NameFormula before the row is filled.
						dt.DataSet.RefreshReferences(this.ps.NameFormula, false);
						var fav = dt.GetColumn(col_Favourite);
						if (fav is object) // disable favourite to prevent to save favourites to all new records
							fav.Column.DefaultValue = false;
						var NewRow = dt.NewRow();
						dt.Add(NewRow);
						// get and set params from (array_x, array_x2, ...) to (x, x2, ...)
						foreach (ExtendedDataColumn col in dt.Columns.Where(x=>x.Name.StartsWith("P", StringComparison.InvariantCultureIgnoreCase)))
						{
							// Maps each nested column back to its raw name in the parent row:
							// InnerProperty 10 and column "P7_Width" read newValue["P10x7_Width"],
							// the same form ColumnNameInView builds.
							string rawName = "P" + InnerProperty.Id.ToString() + "x" + col.Name.Substring(1);
							if (this.newValue.ContainsKey(rawName))
								col.TrySetConverted(NewRow, this.newValue[rawName]);
						}
						// The nested row's name comes from the inner property's column name plus
						// "Name", matching PSName_BindingColName of nested savers.
						string name = InnerProperty.DBColumnName + col_Name;
						if (this.newValue.ContainsKey(name))
							((DataRow)NewRow)[col_Name] = this.newValue[name];

						// On success the new nested id replaces the 0 in the parent row, so the
						// parent statement stores a reference to the created record.
						var b = TrySave(dt, ps, false);
						if (b)
						{
							this.newValue[InnerProperty.DBColumnName] = NewRow.Id;
							InvalidateCachedTable(this.ps.Name); // close caching
						}

						return b;
					}
					// An existing reference or a missing value means nothing is created and the
					// save counts as successful.
					return true;
				}

				// Clears the cached copy of the written table after a successful execution so
				// later cached reads see the new row.
				if (Prepare() && Exec())
				{
					InvalidateCachedTable(this.TableName); // invalidate caching (Be carefull to make it work, inside TransactionExtensions.TrySave, DataTable dt must be the right one)
					// automatic Name filling for ProductType and LocationType is the Id is set
					if (ps.IsProductType || ps.IsLocationType)
					{
						// The (string) cast throws when Name holds a non-string value. A blank
						// name is replaced by the row's Id both in the table and in newValue, e.g.
						// a new product with Id 57 gets Name "57"; the doubled braces leave a
						// literal {0} placeholder for the id parameter.
						var name = (string)newValue[col_Name];
						if (String.IsNullOrWhiteSpace(name))
						{
							using (var dc = Asms2DbContext.CreateContext())
							{
								var id = SF.Int(newValue[col_Id]);
								dc.Database.ExecuteSqlCommand($"update {(ps.IsProductType ? table_Product : table_Location)} set {col_Name} = {col_Id} where {col_Id} = {{0}}", id);
								newValue[col_Name] = id.ToString();
							}
						}
					}
					return true;
				}
				// Reached when nothing was prepared or execution failed: plain property sets count
				// this as success, product and location types as failure (SaveData then still
				// returns PK while ErrorCode is 0).
				return  this.ps.IsPropertySet;
			}
		}
		
		/// <summary>
		/// Adds no behavior to SavePropertySet; New picks it for product types, and its constructor
		/// always passes a null inner property.
		/// </summary>
		public class SaveProductType : SavePropertySet
		{
			public SaveProductType(PropertySet ps) : base(ps, null) {}
		}
		
		public class SaveLocationType : SavePropertySet
		{
			public SaveLocationType(PropertySet ps) : base(ps, null) {}
			/// <summary>
			/// Location savers add the base property-set logic; for a location set without base
			/// types the result is forced to true, so Prepare reports work to do even when no
			/// column changed.
			/// </summary>
			protected override bool PrepareProperties()
			{
				bool r = base.PrepareProperties();

				if (!ps.HasBaseType)
				{
					// base Location properties are not managed in PropertySets UI
					newValue.GetInt(ColumnName(ps, col_ParentId), 0);
					r = true;
				}				
				return r;
			}
		}

		public string CurrentLanguageCode { get; set; }

		/// <summary>
		/// Empty in this class; SaveMetaData(Property) calls it on ASMS2DALWithCache.Instance after
		/// a column rename, so an override there is the hook that runs at that point.
		/// </summary>
		public virtual void Init()
		{

		}

		/// <summary>
		/// Reads the set with both its derived and its base types; overrides may serve the same
		/// call from a cache.
		/// </summary>
		public virtual PropertySet GetMetaData(int propertySetId)
		{
			return this.ReadPropertySet(propertySetId, true, true);
		}
		/// <summary>
		/// Turns each row of the cached reader into a name-to-value dictionary with DBNull replaced
		/// by null; no database round trip happens here.
		/// </summary>
		public static ObservableCollection<Dictionary<string, object>> GetCachedData(string tableName)
		{
            using (var reader = GetCachedTableReader(tableName))
            {


                ObservableCollection<Dictionary<string, object>> rows = new ObservableCollection<Dictionary<string, object>>();
                while (reader.Read())
                {
                    rows.Add(Enumerable.Range(0, reader.FieldCount).ToDictionary(x => reader.GetName(x), x => ReplaceDBNull(reader.GetValue(x))));
                }
                return rows;
            }
        }
		/// <summary>
		/// Returns null for a blank name. rowcount above 0 adds TOP, e.g. ("Location", 50) gives
		/// "select top 50 * from Location"; a name starting with "SP_" in any case runs as a
		/// procedure instead, e.g. "sp_GetLocationNames" gives "exec dbo.sp_GetLocationNames", and
		/// then rowcount is ignored. The name is concatenated as given, so it may carry a schema.
		/// </summary>
		public static ObservableCollection<Dictionary<string, object>> GetData(string tableName, int rowcount)
		{
			Logger.Debug(tableName);

			if (string.IsNullOrWhiteSpace(tableName))
				return null;
			var sw = new System.Diagnostics.Stopwatch(); sw.Start();
			ObservableCollection<Dictionary<string, object>> rows = new ObservableCollection<Dictionary<string, object>>();
			using (SqlConnection conn = new SqlConnection(ConfigManager.ConnectionStringASMS2))
			{
				var qry = "select * from " + tableName;
				if ( rowcount > 0)
                    qry = "select top " + rowcount.ToString() + " * from " + tableName;

               // The length check keeps a name that is exactly "SP_" as a table name.
               if (tableName.Length > 3 && tableName.Substring(0, 3).ToUpper() == "SP_")
                    qry = "exec dbo." + tableName;

                SqlCommand cmd = new SqlCommand(qry, conn);
				conn.Open();
				using (var reader = cmd.ExecuteReader())
				{
					int c = 0;
					while (reader.Read())
					{
						Dictionary<string, object> row = Enumerable.Range(0, reader.FieldCount).ToDictionary(reader.GetName, i => ReplaceDBNull(reader.GetValue(i)) );
						rows.Add(row);
						c++;
					}
				}
			}
			sw.Stop();
			Logger.Debug("Got " + rows.Count().ToString() + " rows in " + sw.ElapsedMilliseconds.ToString() + "ms");
			return rows;

		}
		/// <summary>
		/// Same table-or-procedure rule as GetData, but the name is bracketed under [dbo], all rows
		/// are read, and the result is one filled DataTable.
		/// </summary>
		public static DataTable GetDataAsDataTable(string tableName)
		{
			if (string.IsNullOrWhiteSpace(tableName))
				return null;
			var sw = new System.Diagnostics.Stopwatch(); sw.Start();
			var tbl = new DataTable();
			using (SqlConnection conn = new SqlConnection(ConfigManager.ConnectionStringASMS2))
			{
				var qry = "select * from [dbo].[" + tableName + "]";
                if (tableName.Length > 3 && tableName.Substring(0, 3).ToUpper() == "SP_")
                    qry = "exec [dbo].[" + tableName + "]";

                SqlCommand cmd = new SqlCommand(qry, conn);
				conn.Open();
				using (var adapter = new SqlDataAdapter(cmd))
				{
					adapter.Fill(tbl);
				}
			}
			sw.Stop();
			Logger.Info("Got " + tbl.Rows.Count.ToString() + " rows for table '" + tableName + "' in " + sw.ElapsedMilliseconds.ToString() + "ms");
			return tbl;

		}
		public static bool ExecuteValidationRule(string storeProcedure, string value)
		{
			Logger.Debug("StoreProcedure : " + storeProcedure + " value : " + value);

			if (string.IsNullOrWhiteSpace(storeProcedure))
				return false;

			bool result =  SF.Bool(ASMS2DAL.SQLExecuteScalar(storeProcedure, "@value", value));
			Logger.Debug("StoreProcedure : " + storeProcedure + " Result : " + result.ToString());
			return result;
		}
		/// <summary>
		/// Returns the template rows (IsTemplate = 1) of View_Product for the type. With no
		/// template, one row is synthesized with every column set to "" plus TypeId and the type's
		/// name from metadata, so callers always get at least one row for a non-zero type; type 0
		/// returns null.
		/// </summary>
		public static ObservableCollection<Dictionary<string, object>> GetProductTypeDefaults(int typeId)
		{
			Logger.Debug(typeId.ToString());

			if (typeId == 0)
				return null;

			ObservableCollection<Dictionary<string, object>> rows = new ObservableCollection<Dictionary<string, object>>();
			using (SqlConnection conn = new SqlConnection(ConfigManager.ConnectionStringASMS2))
			{
				SqlCommand cmd = new SqlCommand("select * from View_Product where TypeID = @ProductTypeID and IsTemplate = 1", conn);
				AddCommandParameter(cmd, "@ProductTypeID", DbType.Int32, typeId);
				conn.Open();
				using (var reader = cmd.ExecuteReader())
				{
					int c = 0;
					while (reader.Read())
					{
						Dictionary<string, object> row = Enumerable.Range(0, reader.FieldCount).ToDictionary(reader.GetName, i => ReplaceDBNull(reader.GetValue(i)) );
						rows.Add(row);
						c++;
					}
					if (c == 0) // create default, empty data line if no default
					{
						Dictionary<string, object> row = new Dictionary<string, object>();
						for (int i = 0; i < reader.FieldCount; i++)
						{
							row.Add(reader.GetName(i), "");
						}
						row[col_TypeId] = typeId;
						row[col_TypeName] = ASMS2DALWithCache.Instance.GetMetaData(typeId).Name;
						rows.Add(row);
					}
				}
			}

			return rows;
		}
		/// <summary>
		/// Returns every descendant id below typeId in PropertySetSets: direct children first, then
		/// each child's descendants appended, e.g. 1→{2,3} and 2→{4} gives [2,3,4]. The loop walks
		/// a snapshot taken with ToArray because AddRange grows the list during iteration. Type 0
		/// returns null, a leaf returns an empty list.
		/// </summary>
		public static List<int> GetChildrenPropertySets(int typeId)
		{
			Logger.Debug(typeId.ToString());
			var swx = System.Diagnostics.Stopwatch.StartNew();

            if (typeId == 0)
                return null;

            List<int> ids = new List<int>();
            using (var conn = new SqlConnection(ConfigManager.ConnectionStringASMS2))
            {
                var cmd = new SqlCommand("select ChildId from PropertySetSets where Id=@PropSetID", conn);
                AddCommandParameter(cmd, "@PropSetID", DbType.Int32, typeId);
                conn.Open();

                using (var reader = cmd.ExecuteReader())
                    while (reader.Read())
                    {
                        ids.Add(reader.GetInt32(0));
                    }
                conn.Close();
            }
            foreach (var i in ids.ToArray())
            {
                var lc = GetChildrenPropertySets(i);
                if (lc is object)
                    ids.AddRange(lc);
            }
			swx.Stop();
			Logger.Debug(typeId.ToString() + " => " + String.Join(",", ids) + " in " + swx.ElapsedMilliseconds.ToString() + "ms");

			return ids;
        }
		/// <summary>
		/// Same as GetProductTypeDefaults for View_Location, but the synthesized row sets ParentId
		/// to null and has no TypeName.
		/// </summary>
		public static ObservableCollection<Dictionary<string, object>> GetLocationTypeDefaults(int typeId)
		{
			if (typeId == 0)
				return null;
			
			ObservableCollection<Dictionary<string, object>> rows = new ObservableCollection<Dictionary<string, object>>();
			using (SqlConnection conn = new SqlConnection(ConfigManager.ConnectionStringASMS2))
			{
				SqlCommand cmd = new SqlCommand("select * from View_Location where [TypeId] = @LocationTypeId and [IsTemplate] = 1", conn);
				AddCommandParameter(cmd, "@LocationTypeId", DbType.Int32, typeId);
				conn.Open();
				using (var reader = cmd.ExecuteReader())
				{
					int c = 0;
					while (reader.Read())
					{
						Dictionary<string, object> row = Enumerable.Range(0, reader.FieldCount).ToDictionary(reader.GetName, i => ReplaceDBNull(reader.GetValue(i)) );
						rows.Add(row);
						c++;
					}
					if (c == 0) // create default, empty data line if no default
					{
						Dictionary<string, object> row = new Dictionary<string, object>();
						for (int i = 0; i < reader.FieldCount; i++)
						{
							row.Add(reader.GetName(i), "");
						}
						row[col_TypeId] = typeId;
						row[col_ParentId] = null;
						rows.Add(row);
					}
				}
			}
			return rows;
		}

		/// <summary>
		/// The {IDs} placeholder is expanded by AddArrayParameters from ids, so ids are bound as
		/// parameters while tableName and fieldName are concatenated as given.
		/// </summary>
		public static ObservableCollection<Dictionary<string, object>> GetDataByIds(string tableName, string fieldName, int[] ids)
		{
			Logger.Debug("Table: " + tableName + " fieldName: " + fieldName + " ids: " + String.Join(", ", ids));
            ObservableCollection<Dictionary<string, object>> rows = new ObservableCollection<Dictionary<string, object>>();
			using (SqlConnection conn = new SqlConnection(ConfigManager.ConnectionStringASMS2))
			{
				SqlCommand cmd = new SqlCommand("select * from " + tableName + " where " + fieldName + " in ({IDs})", conn);
				cmd.AddArrayParameters(ids, "IDs", 1, ", ");
				conn.Open();
				using (var reader = cmd.ExecuteReader())
				{
					int c = 0;
					while (reader.Read())
					{
						Dictionary<string, object> row = Enumerable.Range(0, reader.FieldCount).ToDictionary(reader.GetName, i => ReplaceDBNull(reader.GetValue(i)));
						rows.Add(row);
						c++;
					}
				}
			}
			Logger.Debug("Table : " + tableName + " Count : " + rows.Count());
			return rows;
		}

		/// <summary>
		/// Reads the PropertySets row with Type 2 and its parent relation; returns an empty
		/// dictionary when nothing matches, unlike GetProductType, which returns null.
		/// </summary>
		public static Dictionary<string, object> GetLocationType(int LocationTypeId)
		{
			string cnstr = ConfigManager.ConnectionStringASMS2;
			Dictionary<string, object> result = new Dictionary<string, object>();
			using (SqlConnection conn = new SqlConnection(cnstr))
			{
				SqlCommand cmd = new SqlCommand("select ps.Id as TypeId, pss.Id as TypeParentId, ps.Name as TypeName \r\n"
					+ "from PropertySets ps left join PropertySetSets pss on ps.Id=pss.ChildId "
					+ "where ps.[Type]=2 and ps.Id=@LocationTypeId", conn);
				cmd.Parameters.AddWithValue("@LocationTypeId", LocationTypeId);
				conn.Open();
				using (var reader = cmd.ExecuteReader())
				{
					if (reader.Read())
					{
						result = Enumerable.Range(0, reader.FieldCount).ToDictionary(reader.GetName, i => ReplaceDBNull(reader.GetValue(i)));
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Lists stock per product below a location, including all descendant locations through
		/// GetLocationIds. TotalQuantity sums ItemLocation quantities per product, ReservedQuantity
		/// sums open reservations of projects whose ReservationDate is not in the future, and
		/// AvailableQuantity is Total minus Reserved, e.g. 10 in stock and 3 reserved gives 7. The
		/// balance quantity comes out under the column name qName.
		/// </summary>
		public static ObservableCollection<Dictionary<string, object>> GetProductLocations(int locationId, string qName)
		{
			bool retry = false;
			ObservableCollection<Dictionary<string, object>> rows;
			while (true)
			{
				rows = new ObservableCollection<Dictionary<string, object>>();
				string cnstr = ConfigManager.ConnectionStringASMS2;
				try
	            {
	                using (var conn = new SqlConnection(cnstr))
	                {
	                    var cmd = new SqlCommand("select ItemLocationQuantity as " + qName + ", a.*, b.*,\r\n"
	                        + "    ts.Quantity as TotalQuantity,\r\n"
	                        + "    IsNull(tr.Quantity, 0) as ReservedQuantity,\r\n"
	                        + "    ts.Quantity - IsNull(tr.Quantity, 0) as AvailableQuantity\r\n"
	                        + "from View_ItemLocationBalance a\r\n"
	                        + "inner join View_Product b on a.ProductId = b.Id\r\n"
	                        + "join (select IsNull(PS10_Product, 0) as Id, \r\n"
	                        + "    IsNull(convert(int, sum(P37_Quantity)), 0) as Quantity\r\n"
	                        + "from ItemLocation a\r\n"
	                        + "inner\r\n"
	                        + "join Item b\r\n"
	                        + "on a.PS17_Item = b.Id\r\n"
	                        + "group by PS10_Product) as ts on a.ProductId = ts.Id\r\n"
	                        + "LEFT JOIN (select ProductId, \r\n"
	                        + "	sum(ReservedQuantity - UsedQuantity) as Quantity \r\n"
	                        + "from Reservation a\r\n"
	                        + "inner join Project b \r\n"
	                        + "	on a.ProjectId = b.Id\r\n"
	                        + "where b.ReservationDate <= getdate()\r\n"
	                        + "group by a.ProductId) tr ON ts.Id = tr.ProductId\r\n"
	                        + "where a.LocationId in (select * from " + SchemaName + ".GetLocationIds(@locationId)) order by LocationName", conn);

	                    AddCommandParameter(cmd, "@locationId", DbType.Int32, locationId);

	                    conn.Open();
	                    using (var reader = cmd.ExecuteReader())
	                    {
	                        int c = 0;
	                        // a.* and b.* repeat column names, so columns are grouped by name
	                        // ignoring case and only the first occurrence is kept; Id, Name,
	                        // TypeId, TypeName, IsTemplate and the raw ItemLocationQuantity are
	                        // dropped, leaving the qName copy of the quantity.
	                        var ignore = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase) { col_Id, col_Name, "ItemLocationQuantity", col_IsTemplate, col_TypeId, col_TypeName };
	                        var cols = Enumerable.Range(0, reader.FieldCount).Select(x => new { Index = x, Name = reader.GetName(x) }).ToList();
	                        cols = cols.GroupBy(x => x.Name, StringComparer.InvariantCultureIgnoreCase).Where(x => !ignore.Contains(x.Key)).Select(x => x.OrderBy(y => y.Index).First()).ToList();

	                        while (reader.Read())
	                        {
	                            var row = cols.ToDictionary(x => x.Name, x => ReplaceDBNull(reader.GetValue(x.Index)));
	                            rows.Add(row);
	                            c++;
	                        }
	                    }
	                }
	            }
				catch(Exception e)
	            {
					// When the query fails with a message naming GetLocationIds, the function is
					// recreated once and the query retried; a second failure, or any other error,
					// is rethrown.
					if(!retry && e.Message.Contains(udf_GetLocationIds) && DDL_GetLocationIds())
	                {
						retry = true;
						continue;
	                }
					throw;
	            }
				break;
			}
			return rows;
		}

		/// <summary>
		/// "Property" is mapped to the Properties table. Returns the row with the given Id as a
		/// dictionary, or null; the finally block logs the timing and the found flag on every exit,
		/// including exceptions.
		/// </summary>
		public static Dictionary<string, object> GetPropertySetValue(string propertySetType, int id)
		{
			if (propertySetType == "Property") propertySetType = table_Properties;
			var swx = new System.Diagnostics.Stopwatch(); swx.Start();
			bool found = false;
			string cnstr = ConfigManager.ConnectionStringASMS2;
			try
			{
				using (SqlConnection conn = new SqlConnection(cnstr))
				{
					SqlCommand cmd = new SqlCommand("select * from [" + propertySetType + "] where Id = " + id.ToString(), conn);
					conn.Open();
					using (var reader = cmd.ExecuteReader())
					{
						if (reader.Read())
						{
							found = true;
							return Enumerable.Range(0, reader.FieldCount).ToDictionary(reader.GetName, i =>  ReplaceDBNull(reader.GetValue(i)) );
						}
						return null;
					}
				}
			}
			finally
			{ 
				swx.Stop();
				Logger.Info("PropertySetType '" + propertySetType + "[" + found + "]' " + (found ? "found" : "not found") + " in " + swx.ElapsedMilliseconds.ToString() + "ms");
			}
			
		}

		/// <summary>
		/// Returns every row of the named table whose Name is neither null nor empty, with DBNull
		/// values turned into null.
		/// </summary>
		public static ObservableCollection<Dictionary<string, object>> GetNamedPropertySets(string propertySetType)
		{
			if (propertySetType == "Property") propertySetType = table_Properties;
			var swx = new System.Diagnostics.Stopwatch(); swx.Start();
			var rows = new ObservableCollection<Dictionary<string, object>>();
			
			string cnstr = ConfigManager.ConnectionStringASMS2;
			using (SqlConnection conn = new SqlConnection(cnstr))
			{
				SqlCommand cmd = new SqlCommand("select * from [" + propertySetType + "] where Name is NOT NULL and Name <> ''", conn);
				conn.Open();
				using (var reader = cmd.ExecuteReader())
				{
					int c = 0;
					while (reader.Read())
					{
						Dictionary<string, object> row = Enumerable.Range(0, reader.FieldCount).ToDictionary(reader.GetName, i => ReplaceDBNull(reader.GetValue(i)) );
						rows.Add(row);
						c++;
					}
				}
			}
			swx.Stop();
			Logger.Info("PropertySetType '" + propertySetType + "' returned " + rows.Count().ToString() + " rows in " + swx.ElapsedMilliseconds.ToString() + "ms");
			return rows;
			
		}

		public static int GetLocationId(string locationBCId, string prefix)
		{
			return SF.Int(ASMS2DAL.SQLExecuteScalar(SQLString.SQLName(SchemaName, udf_GetLocationIDbyBC), "@BCID", locationBCId, "@prefix", prefix));
		}

	
		public int InsertNewProduct(BindingRow newValue)
		{
			// The type id column name is resolved from Product metadata on every call; a null
			// oldValue makes every present value be written.
			var ptid = SF.Int(newValue[this.ProductTypeIdColumnName]);
			return SaveData(ptid, null, newValue);
		}
		public int InsertNewLocation(BindingRow newValue)
		{
			// Same as InsertNewProduct, with the type id read from the Location metadata column.
			var ltid = SF.Int(newValue[this.LocationTypeIdColumnName]);
			return SaveData(ltid, null, newValue);
		}

		public int UpdateProduct(BindingRow oldValue, BindingRow newValue)
		{
			// With oldValue given, only columns whose value changed are written; the result is the
			// row key or a negative code from SaveData.
			var ptid = SF.Int(newValue[this.ProductTypeIdColumnName]);
			return SaveData(ptid, oldValue, newValue);
		}
		public int UpdateLocation(BindingRow oldValue, BindingRow newValue)
		{
			var ltid = SF.Int(newValue[this.LocationTypeIdColumnName]);
			return SaveData(ltid, oldValue, newValue);
		}

		public TreeNode<PropertySet> GetDerivedTypes(int propertySetID)
		{
			// Returns the derivation tree of the set, or null when the set does not exist.
			var ps = this.GetMetaData(propertySetID);
			if (ps is object)
				return ps.TreeDerivations(0);
			return null;
		}

		public int SaveConfigurationSettings(List<ConfigurationSetting> settings)
		{
			// Returns how many settings were saved; the settings cache is cleared once after the
			// loop, not per setting.
			int i = 0;
			foreach (var s in settings)
			{
				if (SaveConfigurationSetting(s))
					i++;
			}
			CacheFactory.Invalidate<ASMS2ConfigurationSetting>();
			return i; 
		}

		public static object ReplaceDBNull(Object obj)
		{
			if (obj == DBNull.Value)
				return null;
			return obj;
		}

		/// <summary>
		/// The DbType is set after construction so it overrides the type the parameter would infer
		/// from the value.
		/// </summary>
		private static void AddCommandParameter(SqlCommand command, String databaseField, DbType typeDb, Object objectProperty)
		{
			SqlParameter param = new SqlParameter(databaseField, objectProperty);
			param.DbType = typeDb;
			command.Parameters.Add(param);
		}

        #region Barcode Scanning
		/// <summary>
		/// Rewrites the text fields of the scan with Id barcode.Id; Scandate is left unchanged.
		/// </summary>
		public bool Update_Barcode(BarcodeScan barcode)
		{
			SQLStringUpdate sql = new SQLStringUpdate(table_Scanning, true);
			sql.AddStringField("Barcode", barcode.Text);
			sql.AddStringField(col_bc_ClientID, barcode.ClientID);
			sql.AddStringField(col_bc_ReaderID, barcode.ReaderID);
			sql.AddStringField("Property", barcode.Property);
			sql.AddStringField("Value", barcode.Value);
			sql.AddStringField(col_bc_Extra, barcode.Extra);
			var sqlWhere = new SQLStringAnd(true);
			sqlWhere.AddNumberField(col_bc_PKIndex, barcode.Id);
			return IsExecOK( SQLExec(sql.ToString() + sqlWhere.Where));
		}

		public bool Insert_Barcode(BarcodeScan barcode)
		{
			// Scandate is bound as a parameter with the local clock of this process, not the
			// server time. On success the new identity is stored in barcode.Id; Convert.ToInt32
			// throws when the identity exceeds the int range.
			SQLStringInsert sql = new SQLStringInsert(table_Scanning, true);
			sql.AddStringField("Barcode", barcode.Text);
			sql.AddStringField(col_bc_ClientID, barcode.ClientID);
			sql.AddStringField(col_bc_ReaderID, barcode.ReaderID);
			sql.AddStringField("Property", barcode.Property);
			sql.AddStringField("Value", barcode.Value);
			sql.AddStringField(col_bc_Extra, barcode.Extra);
			sql.AddField(col_bc_Scandate, "@TIJD");
			var cmd = new SqlCommand(sql.ToString());
			cmd.Parameters.Add("@TIJD", SqlDbType.DateTime).Value = DateTime.Now;

			long i = 0;
			if (SQLInsertExec(cmd, out i))
			{
				barcode.Id = Convert.ToInt32(i);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Only Scandate is changed, bound as a DateTime parameter.
		/// </summary>
		public bool Update_BarcodeTimeStamp(int PKIndex, DateTime t)
		{
			SQLStringUpdate sql = new SQLStringUpdate(table_Scanning, true);
			sql.AddField(col_bc_Scandate, "@TIJD");
			var sqlWhere = new SQLStringAnd(true);
			sqlWhere.AddNumberField(col_bc_PKIndex, PKIndex);
			var cmd = new SqlCommand(sql.ToString() + sqlWhere.Where);
			cmd.Parameters.Add("@TIJD", SqlDbType.DateTime).Value = t;
			return IsExecOK(SQLExec(cmd));
		}


		/// <summary>
		/// Only Value is changed, bound as an NVarChar(255) parameter.
		/// </summary>
		public bool Update_BarcodeValue(int PKIndex, string v)
		{
			SQLStringUpdate sql = new SQLStringUpdate(table_Scanning, true);
			sql.AddField("Value", "@BCVALUE");
			var sqlWhere = new SQLStringAnd(true);
			sqlWhere.AddNumberField(col_bc_PKIndex, PKIndex);
			var cmd = new SqlCommand(sql.ToString() + sqlWhere.Where);
			cmd.Parameters.Add("@BCVALUE", SqlDbType.NVarChar, 255).Value = v;
			return IsExecOK(SQLExec(cmd));
		}


		public ArrayList Get_BarcodeState(string ClientID, string ReaderID)
		{
			// Each name becomes one CTE holding the newest scan (highest PKIndex) for the client
			// and reader with that Property, e.g. "WITH T1 AS (... Property='Confirm' ...), T2 AS
			// (... 'Location' ...) SELECT * FROM T1 UNION SELECT * FROM T2 ... ORDER BY PKIndex
			// DESC". The result therefore holds at most one scan per listed property, newest
			// first. The names are fixed literals; client and reader are bound as parameters.
			string[] tables = { "Confirm", "Location", "MoveLocation", "Location2", "Article", "Pallet", col_plclog_Qty, "PurchaseOrder", table_Order, "User", "Action" };
			int i = 1;
			string unions = string.Empty,
				topn = string.Empty;
			foreach (var t in tables)
			{
				var tn = string.Format("T{0}", i.ToString());
				topn += string.Format("\r\n{0} {1} AS (SELECT TOP 1 * FROM Scanning WHERE ClientID=@CLIENTID AND ReaderID=@READERID AND Property='{2}'  ORDER BY PKIndex DESC)", (i == 1) ? "WITH" : ",", tn, t);
				if (i > 1)
					unions += "UNION";
				unions += string.Format(" SELECT * FROM {0} ", tn);
				i++;
			}
			var x = new SqlCommand(topn + unions + " ORDER BY PKIndex DESC");
			x.Parameters.Add("@CLIENTID", SqlDbType.NVarChar, 255).Value = ClientID;
			x.Parameters.Add("@READERID", SqlDbType.NVarChar, 255).Value = SF.NZ(ReaderID);

			return Get_BarcodeListCmd(x);
		}

		private ArrayList Get_BarcodeListCmd(string strCommand)
		{
			var sqlComm = new SqlCommand(strCommand);
			return Get_BarcodeListCmd(sqlComm);
		}

		/// <summary>
		/// Reads each row into a BarcodeScan; the catch hands errors to DBLogError, which rethrows,
		/// so a failing read does not return a partial list.
		/// </summary>
		private ArrayList Get_BarcodeListCmd(SqlCommand sqlComm)
		{
			var bc = new SQLCommConn(sqlComm);
			ArrayList arr = new ArrayList();
			try
			{
				while (bc.Read())
				{
					var bl = bc.ToBarcodeScan();
					arr.Add(bl);
				}
			}
			catch (Exception err)
			{
				DBLogError("Get_BarcodeListCmd", err);
			}
			return arr;
		}

		/// <summary>
		/// Returns the scan with the given PKIndex, or null when none exists.
		/// </summary>
		public BarcodeScan GetBarcodeScanningData(int BCID)
		{
			SQLStringTable sql = new SQLStringTable(table_Scanning);
			var sqlWhere = new SQLStringAnd(true);
			sqlWhere.AddNumberField(col_bc_PKIndex, BCID);
            SQLCommConn bc = new SQLCommConn(sql.SelectTop(1) + sqlWhere.Where);
			if (bc.Read())
				return bc.ToBarcodeScan();
			return null;
		}

        #endregion


        #region SQLFunction UPDATE

        public bool UpdateCustomSPFunctions()
		{
			// b &= f() still calls f when b is already false, so every object is recreated and the
			// result is true only when all succeed; the lookup functions are created before the
			// procedure that calls them.
			bool b = true;
			b &= DDL_GetBC();
			b &= DDL_GetLocationIDbyBC();
			b &= DDL_GetProductIDbyBC();
			b &= DDL_GetItemIDbyBC();
			b &= DDL_AddItemLocation();
			b &= DDL_MoveContainerToLocation();
			return b;
		}

		private bool DDL_AddItemLocation()
		{
			// Column names are resolved from metadata at run time, so the procedure has to be
			// regenerated after the Item, BC or ItemLocation sets change.
			string cBC = PS_ColumnName(table_Item, table_BC);
			string cProduct = PS_ColumnName(table_Item, table_Product);
			string cItem = ItemLocationColumnName(table_Item);
			string cQuantity = ItemLocationColumnName(col_Quantity);
			string cLocation = ItemLocationColumnName("Location");
            // The body goes through string.Format in SQLUpdateProcedure, where {2} becomes the
            // schema-qualified name, so literal braces in the SQL would need doubling. The
            // procedure finds a product from the barcode when none is given, then an item from the
            // barcode, or else the first item of the product, or inserts a new one (linked to the
            // BC record only when the barcode was not a product barcode). It adds an ItemLocation
            // row when a location is given and returns its id, or 0.
            return SQLUpdateProcedure(SchemaName, sp_AddItemLocation, @"
CREATE PROCEDURE {2} 
	@ProductId int,
	@ItemId int,
	@LocationId int,
	@UserId sys.sysname,
	@Barcode sys.sysname,
	@Quantity float,
	@OrderNb nvarchar(4000)
AS
BEGIN
	DECLARE @IsProductBC bit = 0
	DECLARE @Id int = 0
	DECLARE @BCId int = " + SQLString.SQLName(SchemaName, "Get_BC") + @"(@Barcode)
	--DECLARE @OrderId int = " + SQLString.SQLName(SchemaName, "Get_Order") + @"(@OrderNb)
	DECLARE @EditId int = null
	
	IF ISNULL(@ProductId, 0) = 0 AND ISNULL(@BCId, 0) > 0
	BEGIN
		SET @ProductId=" + SQLString.SQLName(SchemaName, udf_GetProductIDbyBC) + @"(@Barcode, NULL)
		IF ISNULL(@ProductId, 0) > 0 SET @IsProductBC=1
	END

	IF ISNULL(@ProductId, 0) > 0 OR ISNULL(@ItemId, 0) > 0
	BEGIN
		IF LEN(ISNULL(@UserId, '')) > 0
		BEGIN
			INSERT INTO " + SQLString.SQLName(SchemaName, table_DBEdit) + @" (UserId)
			VALUES (@UserId)
			SET @EditId=SCOPE_IDENTITY()
		END
		
		IF ISNULL(@ItemId, 0) = 0 AND ISNULL(@BCId, 0) > 0 AND @IsProductBC = 0
		BEGIN
			SET @ItemId=" + SQLString.SQLName(SchemaName, udf_GetItemIDbyBC) + @"(@Barcode)
		END

        IF ISNULL(@ItemId, 0) = 0 AND ISNULL(@ProductId, 0) > 0
		BEGIN -- 2015.12.24 TFS 2380
			SET @ItemId=(SELECT top(1) Id FROM dbo.Item where " + cProduct + @"=@ProductId)
		END

		IF ISNULL(@ItemId, 0) = 0
		BEGIN
			INSERT INTO " + SQLString.SQLName(SchemaName, table_Item) + " (" + cBC + ", /* + Item_CN_Order +  */" + cProduct + @", EditId)
			VALUES (CASE WHEN @IsProductBC = 1 THEN NULL ELSE @BCId END, /*@OrderId,*/ @ProductId, @EditId)
			SET @ItemId=SCOPE_IDENTITY()
		END

		IF ISNULL(@LocationId, 0) > 0
		BEGIN
			INSERT INTO " + SQLString.SQLName(SchemaName, table_ItemLocation) + " (" + cItem + ", " + cQuantity + ", " + cLocation + @", EditId)
			VALUES (@ItemId, @Quantity, @LocationId, @EditId)
			SET @Id=SCOPE_IDENTITY()
		END
	END

	RETURN @Id
END
");
        }
        
        private bool DDL_GetBC()
		{
			// Creates Get_BC, which returns the first BC record id for a barcode text, or NULL for
			// an empty barcode.
			string cId = PS_ColumnName(table_BC, "Barcode");
			return SQLUpdateFunction(SchemaName, "Get_BC",  @"
CREATE FUNCTION {2}
(	
	@Barcode sys.sysname
)
RETURNS INT
AS
BEGIN	
	-- returns Id of an existing BC-record, base on barcode content
	DECLARE @BCId INT = NULL
	IF LEN(ISNULL(@Barcode, '')) > 0
		SET @BCId=(SELECT TOP 1 Id FROM " + SQLString.SQLName(SchemaName, table_BC) + " WHERE " + cId + @"=@Barcode)

	RETURN @BCId
END
");
		}

		private bool DDL_MoveContainerToLocation()
		{
			  // The procedure sets ParentId of the container to the target only when both Location
			  // rows exist, and returns the target id, or 0 when either is missing.
			  return SQLUpdateProcedure(SchemaName, sp_MoveContainerToLocation, @"
-- =============================================
-- Author:		JD
-- Create date: 2015.09.04
-- Description:	Move a container to another
-- =============================================
CREATE PROCEDURE {2}
	-- Add the parameters for the stored procedure here
	@ContainerId int, 
	@LocationId int
AS
BEGIN
	SET NOCOUNT ON;

	declare @rc int = 0 ;

	IF EXISTS(SELECT Id from Location where Id=@ContainerId) and EXISTS(SELECT Id from Location where Id=@LocationId)
	BEGIN
		UPDATE Location 
		SET ParentId=@LocationId
		WHERE Id=@ContainerId

		SET @rc = @LocationId
	END
	RETURN @rc
END
");

		}

		#endregion SQLFunction UPDATE

		#region public methodes

		public static string SchemaName { get { return ConfigManager.DBSchema; } }

		public static string ConnectionString { get { return ConfigManager.ConnectionStringASMS2; } }

        private static string _User = null;
        /// <summary>
        /// A value set here overrides ConfigManager.UserName for the whole process; setting null
        /// falls back to it again.
        /// </summary>
        public static string User { get { return _User??ConfigManager.UserName; } set { _User=value; } }

		public string ServerName
		{
			get
			{
				// Any exception while reading the keyword gives an empty string.
				SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(ConnectionString);
				string s = string.Empty;
				try
				{
					s = SF.NZ(builder["Data Source"]);
				}
				catch (System.Exception) { }
				return s;
			}
		}

		public string DatabaseName
		{
			get
			{
				// Caches only a successful read; after a failure the next call tries again.
				if (_DatabaseName == null)
				{
					SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(ConnectionString);
					try
					{
						_DatabaseName = SF.NZ(builder["Initial Catalog"]);
					}
					catch (System.Exception) { }
				}
				return _DatabaseName;
			}
		}

		/// <summary>
		/// The caller owns the returned connection and must dispose it.
		/// </summary>
		public static SqlConnection SqlConn(bool bOpen)
		{
			var conn = new SqlConnection(ConnectionString);
			if (bOpen)
				conn.Open();
			return conn;
		}

		public static object SQLExecuteScalar(SqlCommand sqlComm)
		{
			using (SQLCommConn conn = new SQLCommConn(sqlComm))
			{
				return conn.ExecuteScalar();
			}
		}
		public static object SQLExecuteScalar(string sqltext)
		{
			using (SQLCommConn conn = new SQLCommConn(sqltext))
			{
				return conn.ExecuteScalar();
			}
		}
		public static int SQLExecute(string spname, params object[] pars)
		{
			var command = new SqlCommand(spname);
			for (int i = 0; i < pars.Length; i = i + 2)
			{
				SQLAddParameter(command, pars[i], pars[i + 1]);
			}
			return SQLExec(command);
		}
		/// <summary>
		/// pars may be null. Each parameter name is both added to the call text built by
		/// SQLStringFunction and bound with its value; the command text is replaced just before
		/// execution.
		/// </summary>
		public static object SQLExecuteScalar(string functname, params object[] pars)
		{
			using (SQLCommConn conn = new SQLCommConn(functname))
			{
				SQLStringFunction sql = new SQLStringFunction(functname);
				if (pars is object)
				{
					for (int i = 0; i < pars.Length; i = i + 2)
					{
						sql.Add(pars[i].ToString());
						SQLAddParameter(conn.sqlComm, pars[i], pars[i + 1]);
					}
				}
				conn.sqlComm.CommandText = sql.ToString();
				return conn.ExecuteScalar();
			}
		}
		/// <summary>
		/// Returns true only for an identity above 0; an exception goes to DBLogError, which
		/// rethrows it.
		/// </summary>
		public static bool SQLInsertExec(SqlCommand sqlComm, out long PKIndex)
		{
			using (SQLCommConn conn = new SQLCommConn(sqlComm))
			{
				try
				{
					PKIndex = conn.Insert();
					return PKIndex > 0;
				}
				catch (Exception err)
				{
					DBLogError(err);
				}
			}
			PKIndex = -1;
			return false;
		}

		/// <summary>
		/// {0} is the schema, {1} the bare name and {2} the qualified name in the body; the drop
		/// runs first so the CREATE replaces any earlier version.
		/// </summary>
		public static bool SQLUpdateFunction(string SchemaName, string FunctionName, string FunctionBody)
		{
			return ASMS2DAL.SQLExec(new List<string> {
				 SQLString.Build_Cmd_DropFunction(SchemaName, FunctionName),
				string.Format(FunctionBody, SchemaName, FunctionName, SQLString.SQLName(SchemaName, FunctionName))  });
		}

		public static bool SQLUpdateProcedure(string SchemaName, string Name, string Body)
		{
			return ASMS2DAL.SQLExec(new List<string> {
				 SQLString.Build_Cmd_DropProcedure(SchemaName, Name),
				string.Format(Body, SchemaName, Name, SQLString.SQLName(SchemaName, Name))  });
		}
		public static bool SQLUpdateView(string SchemaName, string Name, string Body)
		{
			return ASMS2DAL.SQLExec(new List<string> {
				 SQLString.Build_Cmd_DropView(SchemaName, Name),
				string.Format(Body, SchemaName, Name, SQLString.SQLName(SchemaName, Name))  });
		}


		/// <summary>
		/// Runs the statements in order on one connection and returns false at the first that
		/// reports an error; the remaining statements are not run.
		/// </summary>
		public static bool SQLExec(List<string> sqls)
		{
			using (SQLCommConn conn = new SQLCommConn())
			{
				foreach (var sql in sqls)
				{
					conn.CommandText = sql;
					conn.Exec();
					if (conn.HasError )
						return false;
				}
			}
			return true;
		}

		/// <summary>
		/// -1 and 0 both count as success; only results below -1, e.g. -2, fail.
		/// </summary>
		public static bool IsExecOK(int rc) { return rc >= -1; }

		public static int SQLExec(string sqltext)
		{
			var cmd = new SqlCommand(sqltext);
			return SQLExec(cmd);
		}

		public static int SQLExec(SqlCommand sqlComm)
		{
			using (SQLCommConn conn = new SQLCommConn(sqlComm))
			{
				return conn.Exec();
			}
		}

		/// <summary>
		/// A blank name adds nothing. A null value is sent as DBNull, and IsNullable is set on the
		/// parameter just added, found by its index.
		/// </summary>
		public static void SQLAddParameter(SqlCommand sql, object fieldname, object fieldvalue)
		{
			if (!String.IsNullOrEmpty(SF.NZ(fieldname)))
			{
				var value = fieldvalue ?? System.DBNull.Value;
				var i = sql.Parameters.Count;
				sql.Parameters.AddWithValue(fieldname.ToString(), value);
				sql.Parameters[i].IsNullable = true;
			}
		}
		public static int SQLExecSP(string spname, params object[] pars)
		{
			var command = new SqlCommand(spname);
			command.CommandType = CommandType.StoredProcedure;
			for (int i = 0; i < pars.Length; i = i + 2)
			{
				SQLAddParameter(command, pars[i], pars[i + 1]);
			}
			return SQLExec(command);
		}

		/// <summary>
		/// The schema defaults to SchemaName; true only when the existence query returns exactly 1.
		/// </summary>
		public static bool DBTableExists(string tablename, string schemaname = null)
		{
			if (schemaname == null)
				schemaname = ASMS2DAL.SchemaName;

			using (SQLCommConn conn = new SQLCommConn(new SQLStringTable(schemaname, tablename).TableExists))
			{
				return 1 == SF.Int(conn.ExecuteScalar());
			}
		}
		public static void DBLogInfo(string msg)
		{
			Logger.Info(msg);
		}

		public static void DBLogInfo(string format, params Object[] args)
		{
			DBLogInfo(string.Format(format, args));
		}
		public static void DBLogError(Exception error)
		{
			DBLogError("DB(): ***ERROR*** ", error);
		}
		/// <summary>
		/// Does not log: it throws the given exception, so each call site that "logs" an error ends
		/// the operation with that exception.
		/// </summary>
		public static void DBLogError(string szFuncName, Exception error)
		{
			throw error;
		}



		#endregion public methodes


		#region SQLStringTable SQLStringWhere
		// For reading config setting, in asms2 database.
		public ConfigurationSetting GetConfigurationSetting(string where)
		{
			// The where text is appended directly after the SELECT, so it has to carry its own
			// WHERE keyword, as the SQLStringAnd.Where text passed by the overloads does.
			using (SQLCommConn conn = new SQLCommConn(new SQLStringTable(table_ConfigurationSettings).SelectTop(1) + where))
			{
				if (conn.Read())
				{
					return conn.ToConfigurationSetting();
				}
				return null;
			}
		}

		public ConfigurationSetting GetConfigurationSetting(int Id)
		{
			SQLStringAnd sqlWhere = new SQLStringAnd();
			sqlWhere.AddNumberField(col_Id, Id);
			return GetConfigurationSetting(sqlWhere.Where);
		}

		public ConfigurationSetting GetConfigurationSetting(string UserId, string type, string name)
		{
			SQLStringAnd sqlWhere = new SQLStringAnd();
			// Filters on user and setting name only; the first matching row wins.
			sqlWhere.AddStringField(col_UserId, UserId);
			sqlWhere.AddStringField(col_SettingName, name);
			return GetConfigurationSetting(sqlWhere.Where);
		}
		
		public bool AddParamSetting(string name, string value)
		{
			// Stores a Param setting in Text format; SaveConfigurationSetting decides between
			// global and per-user rows from UserName.
			return this.SaveConfigurationSetting(new ConfigurationSetting()
			{
				SettingType = "Param",
				SettingName = name,
				SettingFormat = "Text",
				Settings = value
			});
		}




		public string GetParamSetting(string name)
		{
			// Passes a null user, so the lookup compares a null user with each row's UserId.
			return GetParamSetting(null, name);
		}

		public string GetPropertySetCollapsedState(int id)
		{
			// Matches rows of type PropSetUI named after the set id whose UserId equals the
			// operating-system login from Environment.UserName, not ConfigManager.UserName.
			return CacheFactory.Get<ASMS2ConfigurationSetting>()
				.Where(x => x.SettingType.Eq("PropSetUI") && x.SettingName == id.ToString() && Environment.UserName.Eq(x.UserId)).Select(x => x.Settings).FirstOrDefault();
		}


		public static string CurrentUserName => ConfigManager.UserName;

		public GridLayout GetGridSettings(string name)
		{
			return GetGridSetting(CurrentUserName, name);
		}

		private GridLayout GetGridSetting(string user, string name)
		{
			// A user-specific row takes precedence; without one, or with a blank user, the global
			// row (blank UserId) is used, and null is returned when neither exists.
			ASMS2ConfigurationSetting setting = null;
			if (!string.IsNullOrWhiteSpace(user))
				setting = CacheFactory.Get<ASMS2ConfigurationSetting>().FirstOrDefault(x => x.SettingName.Eq(name) && x.UserId.Eq(user));

			if (setting == null)
				setting = CacheFactory.Get<ASMS2ConfigurationSetting>().FirstOrDefault(x => x.SettingName.Eq(name) && string.IsNullOrWhiteSpace(x.UserId));

			if (setting != null)
				return GridLayout.Parse(setting.Settings);

			return null;
		}

		public string GetParamSetting(string user, string name)
		{
			// Reads cached Param settings; the first row matching type, name and user wins.
			return CacheFactory.Get<ASMS2ConfigurationSetting>().Where(x => x.SettingType.Eq("Param") && x.SettingName.Eq(name) && user.Eq(x.UserId)).Select(x => x.Settings).FirstOrDefault();
		}

		/// <summary>
		/// Insert or Update configuration setting.
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		public bool SaveConfigurationSetting(ConfigurationSetting s)
		{
			// A null setting returns false. A blank UserName saves the global setting: the newest
			// global row (highest Id) is reused, and the current user's rows with the same name
			// are deleted so they no longer shadow the new global value in GetGridSetting.
			if (s != null)
			{
				ASMS2ConfigurationSetting cfg = null;
				if (string.IsNullOrWhiteSpace(s.UserName))
				{ // find user global setting
					cfg = Asms2DbContext.GetThreadContext().Set<ASMS2ConfigurationSetting>().Where(x => (x.UserId ?? "").Trim().Length == 0 && x.SettingName == s.SettingName).OrderByDescending(x => x.Id).FirstOrDefault();
					// delete user entries
					Asms2DbContext.GetThreadContext().Database.ExecuteSqlCommand($"DELETE FROM {ASMS2DAL.table_ConfigurationSettings} WHERE {col_UserId}={{0}} And {col_SettingName}={{1}}", CurrentUserName, s.SettingName);
				}
				else
				{
					// For a named user the newest row for that user and name is reused, so older
					// duplicates stay untouched.
					cfg = Asms2DbContext.GetThreadContext().Set<ASMS2ConfigurationSetting>().Where(x => x.UserId == s.UserName && x.SettingName == s.SettingName).OrderByDescending(x => x.Id).FirstOrDefault();
				}
				// Every field is overwritten on the reused or new row before Save, so an update
				// also changes type and format.
				if (cfg == null) // if setting not present, create a new one
					cfg = Context.Create<ASMS2ConfigurationSetting>();
				
				cfg.UserId = s.UserName;
				cfg.SettingName = s.SettingName;
				cfg.SettingType = s.SettingType;
				cfg.SettingFormat = s.SettingFormat;
				cfg.Settings = s.Settings;
				cfg.Save();
				return true;
			}
			return false;
		}



		#endregion SQLStringTable  SQLStringWhere



		#region PropertySet Database Object Model (new conception)

		public bool IsConnected
		{
			get
			{
				// Builds the SMO Server once from a second connection and caches it; a failure is
				// logged and rethrown, so the getter never returns false.
				try
				{
					if (sqlsvr == null)
					{
						var connection = new Microsoft.Data.SqlClient.SqlConnection(ConnectionString + ";TrustServerCertificate=True");
						connection.Open();

						sqlsvr = new Microsoft.SqlServer.Management.Smo.Server(new Microsoft.SqlServer.Management.Common.ServerConnection(connection));
					}
					return true;
				}
				catch (Exception e)
				{
					Logger.Error(e);
					throw;
				}
			}
		}
		public bool ValidDB
		{
			get
			{
				return DB is object;
			}
		}
		public Database DB
		{
			get
			{
				// Reading DB has a side effect: a database missing from the server is created
				// through SMO. The result stays null while DatabaseName is empty.
				if (sqlDB == null && !(String.IsNullOrEmpty(DatabaseName)) && IsConnected)
				{
					if (!sqlsvr.Databases.Contains(DatabaseName))
					{
						sqlDB = new Database(sqlsvr, DatabaseName);
						sqlDB.Create();
					}
					else
						sqlDB = sqlsvr.Databases[DatabaseName];
				}
				return sqlDB;
			}
		}


		public static DataType GetDataType(Property property)
		{
			// Maps metadata types to SQL types: a string uses the Max of its first
			// LengthValidator, e.g. 50 gives nvarchar(50), or nvarchar(max) when there is none;
			// decimal passes Decimals as scale with precision 18, e.g. 2 gives decimal(18,2); LK
			// and FK are int columns; any other type throws ArgumentException.
			if (property.Type.Eq("bool"))
				return DataType.Bit;
			else if (property.Type.Eq("time"))
				return DataType.Time(7);
			else if (property.Type.Eq("url"))
				return DataType.NVarChar(2048);
			else if (property.Type.Eq("string"))
			{
				var l = property.Validators.OfType<LengthValidator>().FirstOrDefault();
				if (l is object && l.Max > 0)
					return DataType.NVarChar(l.Max);
				return DataType.NVarCharMax;
			}
			else if (property.Type.Eq("decimal"))
				return DataType.Decimal(property.Decimals, 18);
			else if (property.Type.Eq("datetime"))
				return DataType.DateTime;
			else if (property.Type.Eq("int"))
				return DataType.Int;
			else if (property.Type.Eq("bigint"))
				return DataType.BigInt;
			else if (property.Type.Eq("double"))
				return DataType.Float;
			else if (property.Type.Eq("formula"))
				return DataType.NVarCharMax;
			else if (property.Type.Eq("LK"))
				return DataType.Int;
			else if (property.Type.Eq("FK"))
				return DataType.Int;
			else
				throw new ArgumentException("Invlaid data type: " + property.Type);
		}

		private bool DDL_GetProductIDbyBC()
		{
			// When SF.IsEmptyString holds for the resolved column name, creation is skipped and
			// true is returned.
			string cProduct = ProductColumnName(table_BC);
			string cBarcode = PS_ColumnName(table_BC, "Barcode");
			var sql1 = new SQLStringTable(SchemaName, table_Product) { alias = "P" };
			sql1.AddFieldName(col_Id);
			var sql2 = new SQLStringTable(SchemaName, table_BC) { alias = table_BC };

			// With @prefix '#B#' the function treats @BCID as a product id; otherwise it looks up
			// the product whose BC column points at a BC record with that barcode.
			return SF.IsEmptyString(cProduct) || SQLUpdateFunction(SchemaName, udf_GetProductIDbyBC, @"
CREATE FUNCTION {2} 
(
	@BCID nvarchar(4000),
	@prefix nvarchar(4000)
)
RETURNS int
AS
BEGIN
	DECLARE @Result int

	IF @prefix = '#B#'
		SET @Result = (" + sql1.SelectTop(1) + " WHERE ID = CAST (@BCID AS INT))\r\n" +
	@"	ELSE
		-- search on barcode
		SET @Result = (" + sql1.SelectTop(1) + " LEFT JOIN " + sql2.TableWithAliasName + " ON BC." + col_Id + "=P." + cProduct + " WHERE BC." + cBarcode + " = @BCID)\r\n" +
	@"
	RETURN @Result
END");

		}

		private bool DDL_GetItemIDbyBC()
		{
			// Same pattern as DDL_GetProductIDbyBC but for items, with no prefix parameter and
			// only the barcode lookup.
			string cItem = PS_ColumnName(table_Item, table_BC);
			string cBarcode = PS_ColumnName(table_BC, "Barcode");

			var sql1 = new SQLStringTable(SchemaName, table_Item) { alias = "I" };
			sql1.AddFieldName(col_Id);
			var sql2 = new SQLStringTable(SchemaName, table_BC) { alias = table_BC };
			return SF.IsEmptyString(cItem) || SQLUpdateFunction(SchemaName, udf_GetItemIDbyBC, @"
CREATE FUNCTION {2} 
(
	@BCID nvarchar(4000)
)
RETURNS int
AS
BEGIN
	DECLARE @Result int

	SET @Result = (" + sql1.SelectTop(1) + " LEFT JOIN " + sql2.TableWithAliasName + " ON BC." + col_Id + "=I." + cItem + " WHERE BC." + cBarcode + " = @BCID)\r\n" +
	@"
	RETURN @Result
END");
		}

		public static bool DDL_GetLocationIds()
		{
			// Static because the static GetProductLocations recreates it on retry. The recursive
			// CTE returns the given location and all its descendants by ParentId; a NULL id starts
			// from every root location.
			return SQLUpdateFunction(SchemaName, udf_GetLocationIds,
@"CREATE FUNCTION {2} (@locationId int)
returns table as
return 
with cte as (
	select Id from Location where @locationId = Id or (@locationId is null and ParentId is null)
	union all
	select a.Id from Location a
	inner join cte b on a.ParentId = b.Id
)
select Id from cte;");
		}
        private bool DDL_GetLocationIDbyBC()
		{
			// The function matches on the linked barcode, or, for a location without one, on its
			// Id as text or its Name.
			string cLocation = LocationColumnName(table_BC);
			string cBarcode = PS_ColumnName(table_BC, "Barcode");
			
			var sql1 = new SQLStringTable(SchemaName, "Location") { alias = "L" };
			sql1.AddFieldName(col_Id);
			var sql2 = new SQLStringTable(SchemaName, table_BC) { alias = table_BC };

			return SF.IsEmptyString(cLocation) || SQLUpdateFunction(SchemaName, udf_GetLocationIDbyBC, @"
CREATE FUNCTION {2} 
(
	@BCID nvarchar(4000),
	@prefix nvarchar(4000)
)
RETURNS int
AS
BEGIN
	DECLARE @Result int

	-- search on barcode
	SET @Result = (" + sql1.SelectTop(1) + " LEFT JOIN " + sql2.TableWithAliasName + " ON BC." + col_Id + "=L." + cLocation + " WHERE BC." + cBarcode + " = @BCID OR (ISNULL(BC." + cBarcode + @", '') = '' AND (@BCID = CAST(L.Id AS sys.sysname) OR @BCID = L.NAME)))\r\n" +
	@"
	RETURN @Result
END");
		}

		protected bool DDL_ViewItemLocationBalance()
		{
			// Builds the balance view: quantities summed per item and location, groups totalling 0
			// dropped, then joined to the item, product and location views. ItemLocation, Item,
			// Product and Location metadata must exist because field names are resolved through
			// GetMetaData.
			var ItemRef = "ItemId";
			var LocationRef = "LocationId";
			var ProductRef = "ProductId";
			var cQuantity = ItemLocationColumnName(col_Quantity);

			string viewItemLocation = ViewName(table_ItemLocation, null);
			string viewItem = ViewName(table_Item, null);
			string viewLocation = ViewName(table_Location, null);
			string viewProduct = ViewName(table_Product, null);
			var ItemFields = new SQLString();
			ItemFields.AddFieldName("a", "Q", "ItemLocationQuantity");
			GetViewFieldNames(ItemFields, GetMetaData(table_Item, ps_type.PropertySet), "vi");
			GetViewFieldNames(ItemFields, GetMetaData(table_Product, ps_type.ProductType), "vp");
			GetViewFieldNames(ItemFields, GetMetaData(table_Location, ps_type.LocationType), "vl");

			var BalanceJoin = string.Format(@"
SELECT {10} FROM
(select {2}, {3}, sum({4}) as Q
from {0}.{1}
group by {2}, {3}
having sum({4}) <> 0
) a
inner join {0}.{5} vi on a.{2} = vi.{8}
inner join dbo.{7} vp on vi.{9} = vp.{8}
inner join {0}.{6} vl on a.{3} = vl.{8}
"
				, SchemaName, viewItemLocation, ItemRef, LocationRef, cQuantity,
				viewItem,
				viewLocation,
				viewProduct,
				col_Id,
				ProductRef,
				ItemFields.FieldList
				);

			// ViewName(table_ItemLocation, suffix_Balance) gives "View_ItemLocationBalance", the
			// view GetProductLocations reads.
			return SQLUpdateView(SchemaName, ViewName(table_ItemLocation, suffix_Balance), "CREATE VIEW {2} AS " + BalanceJoin);

		}

		#endregion PropertySet Database Object Model (new conception)

		#region PropertySet SQL Schema/DDL updates

		public bool UpdatePropertySet(int propertysetid)
		{
			// Ids of 0 or below are a no-op that still returns true. The set is read with base
			// types, which UpdatePropertySet(PropertySet) walks first.
			if (propertysetid > 0)
			{
				var ps = this.ReadPropertySet(propertysetid, false, true);
				return this.UpdatePropertySet(ps);
			}
			return true;
		}

		public bool UpdateExtraViews()
		{
			bool b= true;
			b &= DDL_ViewItemLocationBalance();
			return b;
		}
		/// <summary>
		/// Update the view of each PropertySet that has a view name
		/// </summary>
		public bool UpdateViews()
		{
			// Regenerates the view of every PropertySets row with a non-empty ViewName, in Id
			// order; UpdateView always returns true, so the result is false only through an
			// exception.
			bool x = true;
			var t = new SQLStringTable(table_PropertySets);
			var ordby = new SQLStringOrderBy();
			ordby.Asc(col_Id);

			var whr = new SQLStringAnd();
			whr.AddNotNullOrEmpty(col_ViewName);

			using (SQLCommConn conn = new SQLCommConn(t.Select + whr.Where + ordby.ToString()))
			{
				while (conn.Read())
				{
					x &= this.UpdateView(SF.Int(conn.sdr[col_Id]));
				}
			}

			return x;
		}
		/// <summary>
		/// Ids of 0 or below return true without any work; otherwise the set is read with derived
		/// and base types.
		/// </summary>
		protected bool UpdateView(int propertysetid)
		{
			if (propertysetid > 0)
			{
				var ps = this.ReadPropertySet(propertysetid, true, true);
				return this.UpdateView(ps);
			}
			return true;
		}
		protected bool UpdateView(PropertySet ps)
		{
			if (ps != null && ValidDB)
			{
				CheckDerivedTypes(ps);

				SQLStringTable x = null;
				if (ps.HasAutoGeneratedView)
				{
					x = BuildSelect(null, ps, null);
				}
				else if (ps.IsItemLocationType)
				{
					x = BuildSelectItemLocation(ps);
				}
				if (x != null && x.HasFields)
				{
					var vHelper = new ViewHelper(sqlDB, ps.ViewName, SchemaName);
					vHelper.Update(x.ToString());
				}
			}
			return true;
		}
		protected SQLStringTable BuildSelectItemLocation(PropertySet ps)
		{
			// Passes the set's own BaseName as prefix, so column aliases carry that prefix.
			return this.BuildSelect(null, ps, ps.BaseName);
		}

		protected SQLStringTable BuildSelect(Property parentProperty, PropertySet ps, string parentprefix, string tablealias = null)
		{
			// Selects from the set's table. Property sets and item-location sets get Id only when
			// they are item types and Name only when HasName. Product and location tables also get
			// IsTemplate, TypeId and TypeName through a join to PropertySets, and locations add
			// IsLocked plus ParentId and ParentName through a self-join. Derived types are built
			// with no prefix and their fields and joins are appended to this select.
			string BaseName = ps.BaseName;
			var t = new SQLStringTable(SchemaName, BaseName) { alias = tablealias };

			if (ps.IsBaseType)
			{
				SQLAlias aliasPrefix = new SQLAlias(parentprefix);
				// These kinds lack IsTemplate and TypeId columns, matching UpdatePropertySet,
				// which adds IsTemplate only for union types.
				if (ps.IsPropertySet || ps.IsItemLocationType) // these types don't have these columns
				{
					if (ps.IsItemType)
						t.AddAlias(col_Id, aliasPrefix[col_Id]);
					if (ps.HasName)
						t.AddAlias(col_Name, aliasPrefix[col_Name]);
				}
				else
				{
					t.AddAlias(col_Id, aliasPrefix[col_Id]);
					t.AddAlias(col_Name, aliasPrefix[col_Name]);
					t.AddAlias(col_IsTemplate, aliasPrefix[col_IsTemplate]);
					t.AddFKField(t.TableName, col_TypeId, aliasPrefix[col_TypeId], table_PropertySets, col_Id);
					t.AddFKField(t.TableName, col_TypeId, aliasPrefix[col_TypeName], table_PropertySets, col_Id, col_Name);

					if (ps.IsLocationType)
					{
						t.AddAlias(col_IsLocked, aliasPrefix[col_IsLocked]);
						t.AddFKField(t.TableName, col_ParentId, aliasPrefix[col_ParentId], BaseName, col_Id);
						t.AddFKField(t.TableName, col_ParentId, aliasPrefix[col_ParentName], BaseName, col_Id, col_Name);
					}
				}
			}
			this.AddSelectProperties(t, parentProperty, ps, parentprefix);
			this.AddSelectRelations(t, parentProperty, ps, parentprefix);

			if (ps.HasDerivedType)
			{
				foreach (PropertySet derived in ps.DerivedTypes)
				{
					SQLStringTable dt = this.BuildSelect(parentProperty, derived, null);
					if (dt.HasFields)
					{
						t.Add(dt.FieldList);
						t.suffix += dt.suffix;
					}
				}
			}

			return t;
		}


		protected bool AddBuildSelect(SQLStringTable t, Property parentProperty, PropertySet ps, string prefix, string prop_colname)
		{
			// Joins the nested select with LEFT JOIN on prop_colname = nested Id, under the alias
			// "T" plus the column name; it always returns false, and no caller reads the result.
			if (t is object && ps is object)
			{
				var tajoin = "T" + prop_colname;
				
				var v = BuildSelect(parentProperty, ps, prefix, tajoin);
				t.AddJoinTable(" LEFT JOIN ", prop_colname, v, col_Id);
			}
			return false;
		}

		protected void AddSelectProperties(SQLStringTable t, Property parentProperty, PropertySet ps, string parentprefix)
		{
			if (t is object && ps is object)
			{
				foreach (Property prop in ps.Properties)
				{
					// Special names are skipped here because BuildSelect adds them itself with
					// their joins. Each column is aliased to its view name, and a nested set adds
					// its own joined select.
					if (!IsReservedColumn(prop.Name) && !IsSpecialColumn(prop.Name))
					{
						string prop_colname = ColumnName(prop);
						string prop_colnameinview = ColumnNameInView(prop, parentProperty);

						t.AddAlias(prop_colname, prop_colnameinview);
						if (prop.IsPropertySet)
						{
							AddBuildSelect(t, prop, prop.ReferencedPropertySet, prop_colname, prop_colname);
						}
					}
				}
			}

		}
		protected void AddSelectRelations(SQLStringTable t, Property parentProperty, PropertySet ps, string parentprefix)
		{
			// Each related set is joined through its PS-prefixed foreign-key column with the
			// related set's base name as prefix.
			if (ps.HasRelations)
			{
				foreach (PropertySet relps in ps.Relations)
				{
					string BaseName = relps.BaseName;
					string col_name = ColumnName(relps);

					AddBuildSelect(t, parentProperty, relps, BaseName, col_name);
				}
			}
		}



		protected bool UpdatePropertySet(PropertySet ps)
		{
			// Base types are processed first so their tables exist before this table refers to
			// them. Base types get Id, Name and EditId; union types add IsTemplate and property
			// sets add Favourite and RowIdentity. ParentId becomes a self-reference, TypeId a
			// reference to PropertySets, nested sets get their table built first and then a
			// reference, lookups refer to the lookup items table, and other properties become
			// typed columns.
			if (ps != null && ValidDB)
			{
				if (ps.HasBaseType)
				{
					foreach (PropertySet bps in ps.BaseTypes)
						this.UpdatePropertySet(bps);
				}


				var th = new TableHelper(DB, ps.BaseName, SchemaName);

				if (ps.IsBaseType)
				{
					th.AddColumnID(true);
					th.AddColumnName(true);
					th.AddEditID(true); // for time stamping
					if (ps.IsUnionType)
						th.AddColumn(col_IsTemplate, DataType.Bit, true);
					else if (ps.IsPropertySet)
					{
						th.AddColumn(col_Favourite, DataType.Bit, true);
						th.AddColumn(col_RowIdentity, DataType.UniqueIdentifier, true);
					}
				}

				if (ps.HasProperties)
				{
					foreach (Property prop in ps.Properties)
					{
						string prop_colname = ColumnName(prop);
						if (SF.EqualsNoCase(prop.Name, col_ParentId))
						{
							th.AddFKId(prop_colname, th.TableName);
						}
						else if (SF.EqualsNoCase(prop.Name, col_TypeId))
						{
							th.AddFKId(prop_colname, table_PropertySets);
						}
						else if (!IsReservedColumn(prop.Name))
						{
							if (prop.HasPropertySet)
							{
								UpdatePropertySet(prop.ReferencedPropertySet);
								th.AddFKId(prop_colname, prop.ReferencedPropertySet.BaseName);
							}
							else if (prop.IsLookup)
							{
								th.AddFKId(prop_colname, LookupValuesManager.LookupTableItemsTableName);
							}
							else
							{
								th.AddColumn(prop_colname, GetDataType(prop), true);
							}
						}
					}
				}
				if (ps.HasRelations)
				{
					foreach (PropertySet relps in ps.Relations)
					{
						string relTable = relps.BaseName;
						th.AddFKId(ColumnName(relps), relTable);
					}
				}
			}
			return true;
		}

		public BindingList GetData(SqlCommand sql)
		{
			// Every row becomes a BindingRow; errors go to DBLogError, which rethrows them.
			var sqlComm = new SQLCommConn(sql);
			var ret = new BindingList();
			try
			{
				while (sqlComm.Read())
				{
					ret.Add(new BindingRow(sqlComm.CurrentDataRow));
				}
			}
			catch (Exception err)
			{
				DBLogError("GetData", err);
			}
			return ret;
		}
		public BindingList GetProductsByFilter(string SqlWhere, string complexFilter)
		{
			// A filter on a label or code column, e.g. "P5_Color_Label" (which contains
			// "_Color_Label"), makes the SQL where be dropped, so only complexFilter restricts the
			// rows.
			if (Regex.IsMatch(complexFilter??"", "_[^_]+_(Label|Code)", RegexOptions.IgnoreCase))
				SqlWhere = null;
					 
			// Stock is summed from ItemLocation through Item, and reservations count only projects
			// whose ReservationDate is before now; both wrappers let SqlWhere refer to Quantity
			// and AvailableQuantity.
			string sqlText = "select * from (select *, StockQuantity  as Quantity, StockQuantity - ReservedQuantity as AvailableQuantity \r\n" +
                "from(\r\n" +
				"select *,\r\n" +
				"(select convert(int, IsNull(Sum(x.P37_Quantity), 0)) from ItemLocation x\r\n" +
                "inner join Item y on y.Id = x.PS17_Item where y.PS10_Product = a.Id) StockQuantity,\r\n" +
				"(select convert(int, IsNull(Sum(x.ReservedQuantity - x.UsedQuantity), 0)) from Reservation x \r\n" +
				"inner join Project y on x.ProjectId = y.Id and y.ReservationDate < getdate()\r\n"+
                "where x.ProductId = a.Id) ReservedQuantity\r\n"+
                "from View_Product a\r\n"+
                ") a" +
				") a";
			if (!String.IsNullOrWhiteSpace(SqlWhere))
				sqlText += " WHERE " + SqlWhere;
			var bindingList = GetData(new SqlCommand(sqlText));

			if (bindingList.Count > 0 && !String.IsNullOrWhiteSpace(complexFilter))
			{
				// complexFilter is applied as a string filter on Product entities, and rows whose
				// Id is not among the matching ids are removed from the list.
				var ids = new HashSet<int>(Asms2DbContext.GetThreadContext().SetNoInclude<Asms2.Product>().Where(complexFilter).Select(x => x.Id).Rewrite().ToList());
				foreach(var item in bindingList.ToList())
                {
					if (!ids.Contains(item.GetIntOrZero(col_Id)))
						bindingList.Remove(item);
                }
            }
			return bindingList;
		}

		public int InsertNewPropertySet(string PropertySetName)
		{
			// With ParentId 0 no PropertySetSets row is written; a set with the same name and type
			// is reused and updated rather than duplicated.
			var ps = new PropertySet() { Name = PropertySetName, Type = ps_type.PropertySet, RelType = 0 /*first level*/ };
			SaveMetaData(ps, 0);
			return ps.Id;
		}

		/// <summary>
		/// Change name of property set (and rename its table when it has properties)
		/// </summary>
		/// <param name="PropertySetId"></param>
		/// <param name="newname"></param>
		/// <returns></returns>
		public int RenamePropertySet(int PropertySetId, string newname)
		{
			// Returns 0 when the set is missing or the new name equals the old one ignoring case.
			// Only property sets with properties have their table renamed; the returned Id is the
			// set's id.
			PropertySet ps = ReadPropertySet(PropertySetId, false, false);
			if (ps is object && !string.Equals(ps.Name, newname, StringComparison.InvariantCultureIgnoreCase))
			{
				if (ps.IsPropertySet && ps.Properties.Any() == true)
				{
					// rename table
					TransactionExtensions.RenameTable(ps.Name, newname);
				}


				ps.Name = newname;
				SaveMetaData(ps, 0);
				return ps.Id;
			}
			return 0;
		}

		/// <summary>
		/// Delete the property set from database, with its table and attached metadata
		/// </summary>
		/// <param name="propertySetId"></param>
		/// <returns></returns>
		public bool DeletePropertySet(int propertySetId)
		{
			// Property sets drop their table; other kinds except location, product, Property,
			// Printer and ConfigurationSetting throw NotSupportedException. Rows that depend on
			// the set are deleted before its PropertySets row, in one transaction. A foreign-key
			// failure becomes an ArgumentException saying the set is in use; without Commit the
			// transaction is rolled back when disposed, table drop included.
			PropertySet ps = ReadPropertySet(propertySetId, false, false);
			if (ps is object)
			{
				StringBuilder commandText = new StringBuilder();
				// remove attached metadata: PropertySetSets, Properties, ValidationRules, LabelSettings, Reports
				if (ps.IsPropertySet)
				{
					commandText.AppendFormat("if object_id('{0}') is not null drop table {0} \r\n", SQLString.SQLQuotedIdentifier(ps.Name));
				}
				else if (!ps.IsLocationType && !ps.IsProductType 
					&& ps.Type != ps_type.Property && ps.Type != ps_type.Printer && ps.Type != ps_type.ConfigurationSetting)
				{
					throw new NotSupportedException("Delete not supported yet for " + ps.Type.ToString());
				}

				// Validation rules are removed through the set's properties, before the properties
				// themselves.
				commandText.AppendFormat("DELETE FROM {0} WHERE {1} in (SELECT {2} FROM {3} WHERE {4} = @Id)  \r\n", 
					table_ValidationRules, col_PropertyId, col_Id, table_Properties, col_PropertySetId);
				commandText.AppendFormat("DELETE FROM {0} WHERE {1}=@Id \r\n", table_Properties, col_PropertySetId);
				commandText.AppendFormat("DELETE FROM {0} WHERE {1}=@Id \r\n", table_PropertySetSets, col_ChildId);

				commandText.AppendFormat("DELETE FROM {0} WHERE ProductTypeId=@Id \r\n", table_LabelSettings);
				commandText.AppendFormat("DELETE FROM {0} WHERE PropSetId=@Id \r\n", table_Reports);

				commandText.AppendFormat("if object_id('ComponentTypes') is not null DELETE FROM ComponentTypes WHERE Id = @Id \r\n");
                commandText.AppendFormat("if object_id('OperationTypes') is not null DELETE FROM OperationTypes WHERE Id = @Id \r\n");

				commandText.AppendFormat("DELETE FROM {0} WHERE {1}=@Id \r\n", table_PropertySets, col_Id);
				using (SqlConnection conn = new SqlConnection(ConfigManager.ConnectionStringASMS2))
				{
					conn.Open();
					using (var transaction = conn.BeginTransaction()) // execute the script as a transaction
					{
						using (SqlCommand cmd = conn.CreateCommand())
						{
							cmd.Transaction = transaction;
							cmd.CommandText = commandText.ToString();
							cmd.Parameters.AddWithValue("@Id", propertySetId);
							try
							{
								cmd.ExecuteNonQuery();
							}
							catch (Exception e)
							{
								if (e.Message.IndexOf("FOREIGN KEY", StringComparison.InvariantCultureIgnoreCase) >= 0
									|| (e.Message.IndexOf("DELETE", StringComparison.InvariantCultureIgnoreCase) >= 0
									&& e.Message.IndexOf("REFERENCE", StringComparison.InvariantCultureIgnoreCase) >= 0))
								{
									throw new ArgumentException(String.Format("'{0}' is used and could not be deleted", ps.Name));
								}
								else
								{
									throw e;
								}
							}
						}
						transaction.Commit();
					}
				}

				try
				{
					// The data model is rebuilt after the commit; a failure there is wrapped, and
					// the delete already done stays committed.
					TransactionExtensions.ValidateDatabaseModel(true);
				}
				catch (Exception e)
				{
					throw new Exception(String.Format("Error regenerating the model: {0}", e.Message));
				}
				return true;
			}
			return false;
		}



		#endregion PropertySet SQL Schema/DDL removal

		#region addtional db methodes

		/// <summary>
		/// Insert data to table PlcLog
		/// </summary>
		/// <param name="ple"></param>
		/// <returns></returns>
		public bool Insert_PlcLog(PlcLogEntry ple)
		{
			// String fields given an explicit parameter name are bound through AddParams; true
			// when at least one row was inserted.
			SQLStringInsert sql = new SQLStringInsert(table_PlcLogEntries, false);
			sql.AddDateTimeField(col_plclog_Date, ple.DateBegin);
			sql.AddStringField(col_plclog_ID, ple.ID);
			sql.AddNumberField(col_plclog_State, ple.State);
			sql.AddStringField(col_plclog_Details, ple.Details, "@Details");
			sql.AddNumberField(col_plclog_InstrID, ple.InstrID);
			sql.AddStringField(col_plclog_JobID, ple.JobID, "@JobID");
			sql.AddNumberField(col_plclog_JobSeq, ple.JobSeq);
			sql.AddStringField(col_plclog_R41, ple.R41, "@R41");
			sql.AddNumberField(col_plclog_LayNr, ple.LayNr);
			sql.AddNumberField(col_plclog_SeqNr, ple.SeqNr);
			sql.AddStringField("Location", ple.LocID, "@Location");
			sql.AddNumberField(col_plclog_Qty, ple.Qty);
			sql.AddStringField(col_plclog_Ref01, ple.Ref01, "@Ref01");
			sql.AddStringField(col_plclog_Ref02, ple.Ref02, "@Ref02");
			sql.AddStringField(col_plclog_Ref03, ple.Ref03, "@Ref03");
			sql.AddStringField(col_plclog_LocBeginID, ple.BeginLocID);
			sql.AddStringField(col_plclog_LocEndID, ple.EndLocID);
			sql.AddStringField(col_plclog_ArtID, ple.ArtID);
			sql.AddDateTimeField(col_plclog_DateEnd, ple.DateEnd);
			sql.AddNumberField(col_plclog_OccID, ple.OccID);
			sql.AddNumberField("Code", ple.Code);
			sql.AddNumberField(col_plclog_BCID, ple.BCID);

			SQLCommConn sqlc = new SQLCommConn(sql.ToString());
			sqlc.AddParams(sql);
			return sqlc.Exec() > 0;
		}

		public int DeleteProduct(int Id)
		{
			return Asms2.Product.Delete(Id);
		}

		public static Dictionary<string, object> GetProductType(int ProductTypeId)
		{
			string cnstr = ConfigManager.ConnectionStringASMS2;
			Dictionary<string, object> result = null;
			using (SqlConnection conn = new SqlConnection(cnstr))
			{
				// Reads the PropertySets row with Type 1 and its parent relation; null when
				// nothing matches.
				SqlCommand cmd = new SqlCommand("select ps.Id as TypeId, pss.Id as TypeParentId, ps.Name as TypeName from PropertySets ps left join PropertySetSets pss on ps.Id=pss.ChildId where ps.[Type]=1 and ps.Id=@ProdTypeId", conn);
				cmd.Parameters.AddWithValue("@ProdTypeId", ProductTypeId);
				conn.Open();
				using (var reader = cmd.ExecuteReader())
				{
					if (reader.Read())
					{
						result = Enumerable.Range(0, reader.FieldCount).ToDictionary(reader.GetName, i => ReplaceDBNull(reader.GetValue(i)) );
					}
				}
			}
			return result;
		}

		public void UpdateValidations(int PropertyId, List<BaseValidator> Validators)
		{
			string cnstr = ConfigManager.ConnectionStringASMS2;
			SqlCommand cmd = null;
			using (SqlConnection conn = new SqlConnection(cnstr))
			{
				string cmdtxt = string.Empty;
				conn.Open();
				cmd = new SqlCommand(cmdtxt, conn);
				// Replaces the required, range, length, pattern and script rules of the property;
				// rules of other types, such as formula or hide, are kept. The one command is
				// reused: parameters are cleared and @propid re-added for each validator, and the
				// table cache is cleared at the end.
				cmd.CommandText = "delete from " + table_ValidationRules + " where " + col_PropertyId + "=@propid and " + col_Type + " in ('required', 'range', 'length', 'pattern', 'script')";
				AddCommandParameter(cmd, "@propid", DbType.Int32, PropertyId);
				cmd.ExecuteNonQuery();
				foreach (var v in Validators)
				{
					cmd.Parameters.Clear();
					AddCommandParameter(cmd, "@propid", DbType.Int32, PropertyId);
					if (v is RequiredValidator)
					{
						cmd.CommandText = "insert into " + table_ValidationRules + " (" + col_PropertyId + ", [" + col_Type + "]) values(@propid, @validationtype)";
						AddCommandParameter(cmd, "@validationtype", DbType.String, "required");
					}
					if (v is RangeValidator)
					{
						cmd.CommandText = "insert into " + table_ValidationRules + " (" + col_PropertyId + ", [" + col_Type + "], " + col_RangeFrom + ", " + col_RangeTo + ") values(@propid, @validationtype, @rfrom, @rto)";
						AddCommandParameter(cmd, "@validationtype", DbType.String, "range");
						AddCommandParameter(cmd, "@rfrom", DbType.String, ((RangeValidator)v).From);
						AddCommandParameter(cmd, "@rto", DbType.String, ((RangeValidator)v).To);
					}
					if (v is LengthValidator)
					{
						cmd.CommandText = "insert into " + table_ValidationRules + " (" + col_PropertyId + ", [" + col_Type + "], " + col_RangeFrom + ", " + col_RangeTo + ") values(@propid, @validationtype, @rfrom, @rto)";
						AddCommandParameter(cmd, "@validationtype", DbType.String, "length");
						AddCommandParameter(cmd, "@rfrom", DbType.String, ((LengthValidator)v).Min.ToString());
						AddCommandParameter(cmd, "@rto", DbType.String, ((LengthValidator)v).Max.ToString());
					}
					if (v is PatternValidator)
					{
						cmd.CommandText = "insert into " + table_ValidationRules + " (" + col_PropertyId + ", [" + col_Type + "], " + col_Pattern + ") values(@propid, @validationtype, @pattern)";
						AddCommandParameter(cmd, "@validationtype", DbType.String, "pattern");
						AddCommandParameter(cmd, "@pattern", DbType.String, ((PatternValidator)v).Pattern);
					}
					if (v is ScriptValidator)
					{
						cmd.CommandText = "insert into " + table_ValidationRules + " (" + col_PropertyId + ", [" + col_Type + "], " + col_ValidationRule + ") values(@propid, @validationtype, @scriptcontent)";
						AddCommandParameter(cmd, "@validationtype", DbType.String, "script");
						AddCommandParameter(cmd, "@scriptcontent", DbType.String, ((ScriptValidator)v).Script);
					}
					cmd.ExecuteNonQuery();
				}
				InvalidateCachedTable(table_ValidationRules);
				conn.Close();
			}
		}

		/// <summary>
		/// Replaces the property's single formula rule; a blank formula only deletes the existing
		/// one.
		/// </summary>
		public void UpdateFormula(int PropertyId, string Formula)
		{
			using (SqlConnection conn = new SqlConnection(ConfigManager.ConnectionStringASMS2))
			{
				string cmdtxt = string.Empty;
				conn.Open();
				using (SqlCommand cmd = new SqlCommand(cmdtxt, conn))
				{
					cmd.CommandText = "delete from " + table_ValidationRules + " where " + col_PropertyId + "=@propid and [" + col_Type + "]='formula'";
					AddCommandParameter(cmd, "@propid", DbType.Int32, PropertyId);
					cmd.ExecuteNonQuery();
					if (!string.IsNullOrWhiteSpace(Formula))
					{
						cmd.Parameters.Clear();
						cmd.CommandText = "insert into " + table_ValidationRules + " (" + col_PropertyId + ", [" + col_Type + "], " + col_ValidationRule + ") values(@propid, 'formula', @ruletext)";
						AddCommandParameter(cmd, "@propid", DbType.Int32, PropertyId);
						AddCommandParameter(cmd, "@ruletext", DbType.String, Formula);
						cmd.ExecuteNonQuery();
					}
				}
				InvalidateCachedTable(table_ValidationRules);
			}
		}

		/// <summary>
		/// Replaces the hide, readonly, default, defaultfolder and filefilter rules of the
		/// property; each non-blank argument is inserted as its own row, and blank ones are simply
		/// left out.
		/// </summary>
		public void UpdateFormatting(int PropertyId, string HideCondition, string ReadOnlyCondition, string defaultValueExpression, string defaultFolder, string fileFilter)
		{
			string cnstr = ConfigManager.ConnectionStringASMS2;
			SqlCommand cmd = null;
			using (SqlConnection conn = new SqlConnection(cnstr))
			{
				string cmdtxt = string.Empty;
				conn.Open();
				cmd = new SqlCommand(cmdtxt, conn);
				cmd.CommandText = "delete from " + table_ValidationRules + " where " + col_PropertyId + "=@propid and [" + col_Type + "] in ('hide', 'readonly', 'default', 'filefilter', 'defaultfolder')";
				AddCommandParameter(cmd, "@propid", DbType.Int32, PropertyId);
				cmd.ExecuteNonQuery();
				if (!string.IsNullOrWhiteSpace(HideCondition))
				{
					cmd.Parameters.Clear();
					cmd.CommandText = "insert into " + table_ValidationRules + " (" + col_PropertyId + ", [" + col_Type + "], " + col_ValidationRule + ") values(@propid, 'hide', @ruletext)";
					AddCommandParameter(cmd, "@propid", DbType.Int32, PropertyId);
					AddCommandParameter(cmd, "@ruletext", DbType.String, HideCondition);
					cmd.ExecuteNonQuery();
				}
				if (!string.IsNullOrWhiteSpace(ReadOnlyCondition))
				{
					cmd.Parameters.Clear();
					cmd.CommandText = "insert into " + table_ValidationRules + " (" + col_PropertyId + ", [" + col_Type + "], " + col_ValidationRule + ") values(@propid, 'readonly', @ruletext)";
					AddCommandParameter(cmd, "@propid", DbType.Int32, PropertyId);
					AddCommandParameter(cmd, "@ruletext", DbType.String, ReadOnlyCondition);
					cmd.ExecuteNonQuery();
				}
				if (!string.IsNullOrWhiteSpace(defaultValueExpression))
				{
					cmd.Parameters.Clear();
					cmd.CommandText = "insert into " + table_ValidationRules + " (" + col_PropertyId + ", [" + col_Type + "], " + col_ValidationRule + ") values(@propid, 'default', @ruletext)";
					AddCommandParameter(cmd, "@propid", DbType.Int32, PropertyId);
					AddCommandParameter(cmd, "@ruletext", DbType.String, defaultValueExpression);
					cmd.ExecuteNonQuery();
				}
				if (!string.IsNullOrWhiteSpace(defaultFolder))
				{
					cmd.Parameters.Clear();
					cmd.CommandText = "insert into " + table_ValidationRules + " (" + col_PropertyId + ", [" + col_Type + "], " + col_ValidationRule + ") values(@propid, 'defaultfolder', @ruletext)";
					AddCommandParameter(cmd, "@propid", DbType.Int32, PropertyId);
					AddCommandParameter(cmd, "@ruletext", DbType.String, defaultFolder);
					cmd.ExecuteNonQuery();
				}
				if (!string.IsNullOrWhiteSpace(fileFilter))
				{
					cmd.Parameters.Clear();
					cmd.CommandText = "insert into " + table_ValidationRules + " (" + col_PropertyId + ", [" + col_Type + "], " + col_ValidationRule + ") values(@propid, 'filefilter', @ruletext)";
					AddCommandParameter(cmd, "@propid", DbType.Int32, PropertyId);
					AddCommandParameter(cmd, "@ruletext", DbType.String, fileFilter);
					cmd.ExecuteNonQuery();
				}
				InvalidateCachedTable(table_ValidationRules);
			}
		}

		/// <summary>
		/// Shared by all instances and threads; keys ignore case. InvalidateCachedTable removes
		/// both a table and its "View_" entry.
		/// </summary>
		public static readonly ConcurrentDictionary<string, DataTable> cache = new ConcurrentDictionary<string, DataTable>(StringComparer.InvariantCultureIgnoreCase);
		static readonly HashSet<string> IgnoreEmptyHits = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase) { table_ValidationRules, table_Translations, table_PropertySetSets };
		static readonly HashSet<string> RequeryEmptyHits = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase) { table_Properties, table_PropertySets };
		static readonly ConcurrentDictionary<string, bool> emptyCacheHits = new ConcurrentDictionary<string, bool>(StringComparer.InvariantCultureIgnoreCase);

		/// <summary>
		/// Clears the table and its view from this cache and the property set values held by
		/// TransactionExtensions, e.g. "Product" removes "Product" and "View_Product".
		/// </summary>
		public static void InvalidateCachedTable(string table)
		{
			DataTable dt;
			cache.TryRemove(table, out dt);
			cache.TryRemove("View_" + table, out dt);

			TransactionExtensions.InvalidatePSValues(table);
		}

		public static IDataReader GetCachedTableReader(string table, string filter = null, string orderBy = null, bool force = false)
		{
			// Accepts SQL-like fragments: " where PropertySetId=5" becomes "PropertySetId=5" and
			// "order by SeqNb" becomes "SeqNb".
			filter = (filter ?? "").Trim();
			if (filter.StartsWith("where ", StringComparison.InvariantCultureIgnoreCase))
				filter = filter.Substring("where ".Length);

			orderBy = (orderBy ?? "").Trim();
			if (orderBy.StartsWith("order by ", StringComparison.InvariantCultureIgnoreCase))
				orderBy = orderBy.Substring("order by ".Length);

			// Only mapped scalar properties become columns; NotMapped properties, inverse
			// navigations and properties holding BusinessEntity subclasses are skipped.
			var cols = Context.GetPersistentType(table).GetProperties().Where(x => x.GetCustomAttr<NotMappedAttribute>() == null && x.GetCustomAttr<InversePropertyAttribute>() == null && !x.PropertyType.IsSubclassOf(typeof(BusinessEntity))).ToList();
			DataTable dt = new DataTable();
			foreach (var x in cols)
				dt.Columns.Add(x.Name, DataTypes.GetValueType(x.PropertyType));

			// Rows come from the cached queryable of the table filtered by the filter text, so no
			// database query runs here.
			foreach (var row in CacheFactory.GetQueryable(table).Where(filter))
			{
				var dr = dt.NewRow();
				foreach (var col in cols)
				{
					dr[col.Name] = col.GetValue(row) ?? DBNull.Value;
				}
				dt.Rows.Add(dr);
			}
			// Sorting goes through the DataView and ToTable copies the rows in that order, since a
			// DataTableReader over the original table would ignore the view's sort.
			if (!String.IsNullOrWhiteSpace(orderBy))
            {
				dt.DefaultView.Sort = orderBy;
				dt = dt.DefaultView.ToTable();
            }

			return new DataTableReader(dt);
		}



		public void LoadValidators(Property prop)
		{
			if (prop == null)
			{
				Logger.Info("prop is null");
				return;
			}
			var sw = new System.Diagnostics.Stopwatch(); sw.Start();
			// Validators are rebuilt from scratch on every call. The rule rows are tested one
			// after the other, not as an else-chain, and non-validator rules set the matching
			// property on prop instead.
			prop.Validators = new List<BaseValidator>();
			foreach (DataRow dr in ASMS2DALWithCache.Instance.GetValidationRules(prop.Id))
			{
				string validationtype = dr.Field<string>(col_Type);
				string rfrom = dr.Field<string>(col_RangeFrom);
				string rto = dr.Field<string>(col_RangeTo);
				string pattern = dr.Field<string>(col_Pattern);
				string ruletext = dr.Field<string>(col_ValidationRule);
				if ("required".Eq(validationtype))
				{
					var v = new RequiredValidator(prop);
					prop.Validators.Add(v);
				}
				if ("range".Eq(validationtype))
				{
					var v = new RangeValidator(prop); v.From = rfrom; v.To = rto;
					prop.Validators.Add(v);

				}
				if ("length".Eq(validationtype))
				{
					// int.Parse throws FormatException when RangeFrom or RangeTo of a length rule
					// is blank or not a number.
					var v = new LengthValidator(prop); v.Min = int.Parse(rfrom); v.Max = int.Parse(rto);
					prop.Validators.Add(v);
				}
				if ("pattern".Eq(validationtype))
				{
					var v = new PatternValidator(prop); v.Pattern = pattern;
					prop.Validators.Add(v);
				}
				if ("script".Eq(validationtype))
				{
					var v = new ScriptValidator(prop); v.Script = ruletext;
					prop.Validators.Add(v);
				}
				if ("picklist".Eq(validationtype))
				{
					prop.PossibleValues = new List<string>();
					string sep_Options = "__##__";
					// Options are split on "__##__" with empty entries removed, e.g.
					// "A__##__B__##__" gives ["A", "B"].
					var options = ruletext.Split(sep_Options, StringSplitOptions.RemoveEmptyEntries);
					prop.PossibleValues.AddRange(options);
				}
				if ("hide".Eq(validationtype))
				{
					prop.HideCondition = ruletext;
				}
				if ("readonly".Eq(validationtype))
				{
					prop.ReadOnlyCondition = ruletext;
				}
				if ("filefilter".Eq(validationtype))
				{
					prop.FileFilter = ruletext;
				}
				if ("defaultfolder".Eq(validationtype))
				{
					prop.DefaultFolder = ruletext;
				}
				if ("Default".Eq(validationtype))
				{
					prop.DefaultValueExpression = ruletext;
				}
				if ("formula".Eq(validationtype))
				{
					prop.Formula = ruletext;
				}
			}
			sw.Stop();
			Logger.Debug("Retrieved validators for " + prop.Name + " in " + sw.ElapsedMilliseconds.ToString() + "ms");
		}
		public string SQLName(string n)
		{
			return SQLString.SQLName(SchemaName, n);
		}

        #region ====================================================== PROPERTY SET META DATA

        public virtual PropertySet ReadPropertySet(int propertySetId, bool bDerivedTypes, bool bBaseTypes)
		{
            // Returns null for an unknown id. Properties (each with validators and referenced
            // sets) and relations with RelType 1 are always loaded; base and derived types are
            // loaded only for location and product types, and only when asked.
            using (var mon = new MonitoringScope(propertySetId.ToString()))
            {
                var ps = this.ReadPropertySetFromId(propertySetId);
                if (ps != null)
                {
                    // PropertySets are read on demand
                    //Read requested and default info about this PropertySet
                    this.ReadPropertySetProperties(ps);

                    ps.Relations = this.ReadRelatedPropertySets(propertySetId, PropSetRelatedTypeCode, 0, false, false, true);
                    if (ps.IsLocationType || ps.IsProductType)
                    {
                        if (bBaseTypes)
                            ps.BaseTypes = this.ReadBaseTypes(propertySetId);
                        if (bDerivedTypes)
                            this.CheckDerivedTypes(ps);
                    }
                }
                return ps;
            }
		}
		protected bool CheckDerivedTypes(PropertySet ps)
		{
			// Derived types are read once per instance; each derived set gets this set added as a
			// base type, so the two stay linked both ways.
			if (ps.DerivedTypes == null)
			{
				ps.DerivedTypes = this.ReadDerivedTypes(ps.Id);
				if (ps.HasDerivedType)
				{
					foreach (PropertySet derived in ps.DerivedTypes)
					{
						derived.AddBaseType(ps);
					}
				}
			}
			return ps.HasDerivedType;
		}


		public virtual Property GetPropertyById(int PropertyId, bool WithValidators)
		{
			// An unknown id goes to DBLogError, which throws; validators are loaded only when
			// asked.
			var sqlWhere = new SQLStringAnd(true);
			sqlWhere.AddNumberField(col_Id, PropertyId);
			Property prop = null;
			using (SQLCommConn bc = new SQLCommConn(GetCachedTableReader(table_Properties, sqlWhere.Where)))
			{
				if (bc.Read())
				{
					prop = this.ToProperty_Extended(bc, null);
				}
				else
				{
					DBLogError("GetPropertyById", new Exception("Invalid PropertyId " + PropertyId.ToString()));
				}
			}
			if (prop != null && WithValidators)
			{
				LoadValidators(prop);
			}
			return prop;
		}

        private Property ToProperty_Extended(SQLCommConn cc, PropertySet ParentPropertySet)
        {
            // With a known parent the set is attached directly instead of being read again, and a
            // mismatching parent id throws through DBLogError; otherwise the parent and any
            // referenced set are read without base or derived types.
            int parentPsId, refPsId;
            var prop = cc.ToProperty(out parentPsId, out refPsId);
            if (ParentPropertySet is object)
            {
                // performance improvement
                prop.ParentPropertySet = ParentPropertySet;

                if (parentPsId != ParentPropertySet.Id)
                {
                    DBLogError("ToProperty_Extended", new Exception("Invalid ParentPropertySetId for Property Id" + prop.Id.ToString()));
                }

            }
            else if (parentPsId > 0)
                prop.ParentPropertySet = this.ReadPropertySet(parentPsId, false, false);

            if (refPsId > 0)
                prop.ReferencedPropertySet = this.ReadPropertySet(refPsId, false, false);
            
            return prop;
        }

        //********************************************************
        //
        // Properties
        //
        //********************************************************
        public void ReadPropertySetProperties(PropertySet propertySet)
		{
			// Properties are read in SeqNb order and appended without clearing, which relies on
			// the freshly read set ReadPropertySet passes in.
			if (propertySet == null) throw new ArgumentNullException("propertySet");
			using (SQLCommConn sqlUser = new SQLCommConn(GetCachedTableReader(table_Properties, $"{col_PropertySetId}={propertySet.Id}", col_SeqNb)))
			{
				while (sqlUser.Read())
				{
					var p = ToProperty_Extended(sqlUser, propertySet);

                    LoadValidators(p);
                    propertySet.Properties.Add(p);
				}
			}
		}

		public PropertySet ReadPropertySetRelation(int ParentId, int ChildId)
		{
			// Looks up the relation of any RelType (-1) between the two sets; the first match or
			// null.
			if (ParentId > 0 && ChildId > 0)
			{
				var ll = this.ReadRelatedPropertySets(ParentId, -1, ChildId, false, false, true);
				if (ll is object && ll.Count > 0)
					return ll[0];
			}
			return null;
		}
		
		protected List<PropertySet> ReadRelatedPropertySets(int ParentId, int relType, int ChildId, bool bDerivedTypes, bool bBaseTypes, bool bTopDown)
		{
			List<PropertySet> ll = new List<PropertySet>();
			var sqlWhere = new SQLStringAnd();
			// relType 0 matches NULL or 0, a positive value matches exactly, and a negative one
			// does not filter. A zero ParentId or ChildId adds no condition. Top-down reads
			// children through ChildId; bottom-up reads parents through Id. AccessLevel and
			// RelType of each relation row are copied onto the set that is read.
			if (relType >= 0)
            {
				if(relType == 0)
					sqlWhere.AddNullOr0(col_RelType);
				else
					sqlWhere.AddNumberField(col_RelType,relType);
			}
			
			if(ParentId != 0)
				sqlWhere.AddNumberField(col_Id, ParentId);
			if(ChildId != 0)
				sqlWhere.AddNumberField(col_ChildId, ChildId);
			var sqlOrdBy = new SQLStringOrderBy();
			sqlOrdBy.Asc(col_SeqNb);

			using (var bc = new SQLCommConn(GetCachedTableReader(table_PropertySetSets, sqlWhere.Where, sqlOrdBy.ToString())))
			{
				while (bc.Read())
				{
					int id = SF.Int(bc.sdr[bTopDown ? col_ChildId : col_Id]);
					var ps = ReadPropertySet(id, bDerivedTypes, bBaseTypes);
					if (ps is object)
					{
						ps.AccessLevel = SF.Int(bc.sdr[col_AccessLevel]);
						ps.RelType = SF.Int(bc.sdr[col_RelType]);
						ll.Add(ps);
					}
				}
			}
			return ll;
		}
		
		protected List<PropertySet> ReadBaseTypes(int propertySetId)
		{
			// Base types are the parents of relations with ChildId equal to the set and RelType
			// PropSetDerivedTypeCode, read bottom-up and with their own base types.
			return ReadRelatedPropertySets(0, PropSetDerivedTypeCode, propertySetId, false, true, false);
		}
		protected List<PropertySet> ReadDerivedTypes(int propertySetId)
		{
			// Derived types are the children of relations from the set with RelType
			// PropSetDerivedTypeCode, read top-down and with their own derived types.
			return ReadRelatedPropertySets(propertySetId, PropSetDerivedTypeCode, 0, true, false, true);
		}
		
		public PropertySet ReadPropertySetFromId(int propertySetID)
		{
			// Reads the set from the cached PropertySets table; null when no row matches.
			var bc = new SQLCommConn(GetCachedTableReader(table_PropertySets, "Id=" + propertySetID));
			if (bc.Read())
				return bc.ToPropertySet();
			return null;
		}


		public int GetTypeRootId(ps_type pstype)
		{
			// Returns the first set of the given type for which no PropertySetSets row lists it as
			// ChildId with RecurringCnt 2.
			var st1 = new SQLStringTable(SchemaName, table_PropertySets);
			st1.AddFieldName(col_Id);

			var qand1 = new SQLStringAnd(true);
			qand1.AddNumberField(col_Type, (int)pstype);

			var st2 = new SQLStringTable(SchemaName, table_PropertySetSets);

			var qand2 = new SQLStringAnd(true);
			qand2.AddField(col_ChildId, SQLString.SQLTableField(table_PropertySets, col_Id));
			qand2.AddNumberField(col_RecurringCnt, 2);

			qand1.Add(SQLString.NotExists(st2.Select + qand2.Where));

			using (var bc = new SQLCommConn(st1.SelectTop(1) + qand1.Where))
			{
				return bc.ExecuteInt();
			}
		}

		public bool DeletePropertyOfPropertySet(int propertySetID, int PropertyId)
		{
			PropertySet ps = this.ReadPropertySet(propertySetID, false, false);
			// Single throws InvalidOperationException when the property does not belong to the
			// set. Only the listed kinds allow deleting a property; its rules and its Properties
			// row are removed in one transaction, a foreign-key failure becomes an
			// ArgumentException, and the caches are cleared and the model rebuilt afterwards.
			var prop = ps.Properties.Single(x => x.Id == PropertyId);
			if (ps != null && prop != null)
			{
				StringBuilder commandText = new StringBuilder();

				if (!ps.IsPropertySet && !ps.IsLocationType && !ps.IsProductType 
					&& ps.Type != ps_type.Translation && ps.Type != ps_type.Entry && ps.Type != ps_type.UserLevel
					&& ps.Type != ps_type.ConfigurationSetting && ps.Type != ps_type.Property && ps.Type != ps_type.Printer
						&& ps.Type != ps_type.DBEdit && ps.Type != ps_type.Report)
					throw new NotSupportedException("Delete not supported yet for properties of " + ps.Type.ToString());


				commandText.AppendFormat("DELETE FROM {0} WHERE {1} = @Id  \r\n", table_ValidationRules, col_PropertyId);
				commandText.AppendFormat("DELETE FROM {0} WHERE {1}=@Id \r\n", table_Properties, col_Id);

				using (SqlConnection conn = new SqlConnection(ConfigManager.ConnectionStringASMS2))
				{
					conn.Open();
					using (var transaction = conn.BeginTransaction()) // execute the script as a transaction
					{
						using (SqlCommand cmd = conn.CreateCommand())
						{
							cmd.Transaction = transaction;
							cmd.CommandText = commandText.ToString();
							cmd.Parameters.AddWithValue("@Id", PropertyId);
							try
							{
								cmd.ExecuteNonQuery();
							}
							catch (Exception e)
							{
								if (e.Message.IndexOf("FOREIGN KEY", StringComparison.InvariantCultureIgnoreCase) >= 0
									|| (e.Message.IndexOf("DELETE", StringComparison.InvariantCultureIgnoreCase) >= 0
									&& e.Message.IndexOf("REFERENCE", StringComparison.InvariantCultureIgnoreCase) >= 0))
								{
									throw new ArgumentException(String.Format("'{0}' is used and could not be deleted", ps.Name));
								}
								else
								{
									throw e;
								}
							}
						}
						transaction.Commit();
					}
				}


				try
				{
					InvalidateCachedTable(table_ValidationRules);
					InvalidateCachedTable(table_Properties);
					TransactionExtensions.ValidateDatabaseModel(true);
				}
				catch (Exception e)
				{
					throw new Exception(String.Format("Error regenerating the model: {0}", e.Message));
				}
				return true;
			}
			return false;
		}

		public bool UpdatePropertyOfPropertySet(int propertySetID, Property Prop)
		{
			// Order matters: the parent is resolved first, a SeqNb of 0 or less becomes the
			// parent's max plus one (max 4 gives 5), and SaveMetaData assigns Prop.Id before the
			// formula, formatting and label rows that need it are written; then the table and the
			// model are rebuilt. Invalid arguments throw ArgumentOutOfRangeException.
			if (Prop != null && propertySetID > 0)
			{
				if (Prop.ParentPropertySetId != propertySetID)
				{
					Prop.ParentPropertySet = this.ReadPropertySet(propertySetID, false, false);
				}
				if (Prop.ParentPropertySet != null && Prop.SeqNb <= 0)
				{
					Prop.SeqNb = Prop.ParentPropertySet.MaxPropertySeqNb + 1;
				}
				this.SaveMetaData(Prop);

				this.UpdateFormula(Prop.Id, Prop.Formula);

				this.UpdateFormatting(Prop.Id, Prop.HideCondition, Prop.ReadOnlyCondition, Prop.DefaultValueExpression, Prop.DefaultFolder, Prop.FileFilter);

				if (Prop.HasUILabels)
				{
					foreach(var pair in Prop.UILabels)
						SetPropertyTitle(Prop, pair.Key);
				}

				UpdatePropertySetTable(propertySetID);

				TransactionExtensions.ValidateDatabaseModel(true);
				return true;
			}
			throw new ArgumentOutOfRangeException("Invalid propertySetID " + propertySetID.ToString());
		}
		public void UpdatePropertySetTable(int propertySetID)
		{
			// The table, property and validation-rule caches are cleared before the table is
			// rebuilt, so the rebuild works from current metadata.
			CacheFactory.Invalidate<Asms2.PropertySetTable>(propertySetID);
			CacheFactory.Invalidate<Asms2.Asms2Property>();
			CacheFactory.Invalidate<Asms2.DataModelling.ValidationRuleTable>();

			this.UpdatePropertySet(propertySetID);
		}


		#endregion PropertySet META DATA

		#region new database schema METhodes


		public static string ViewName(string tablename, string suffix)
		{
			// ("Product", null) gives "View_Product"; a null suffix adds nothing.
			return "View_" + tablename + suffix;
		}

		#region ReservedColumnNames

        /// <summary>
        /// Columns the tables manage themselves: ColumnName keeps their plain name, and savers and
        /// view builders skip them as properties.
        /// </summary>
        public static List<string> ReservedColumnNames = new List<string>()
		{ 
			col_Id,
			col_Name,
			col_EditId,
			col_FKId,
			col_IsTemplate
		};
		/// <summary>
		/// Columns kept under their plain name that BuildSelect and GetViewFieldNames add with
		/// their own joins, so the generic property loops skip them.
		/// </summary>
		public static List<string> SpecialColumnNames = new List<string>()
		{
			col_ParentId,
			col_IsLocked,
			col_TypeId,
			col_TypeName,
			col_ParentName
		};
		public static bool IsReservedColumn(string colname)
		{
			return SF.IsInList(ReservedColumnNames, colname);
		}
		public static bool IsSpecialColumn(string colname)
		{
			return SF.IsInList(SpecialColumnNames, colname);
		}

		#endregion ReservedColumnNames

		/// <summary>
		/// RelType values in PropertySetSets: 2 links base and derived types (ReadBaseTypes,
		/// ReadDerivedTypes) and 1 links related sets (ReadPropertySet).
		/// </summary>
		public const int PropSetDerivedTypeCode = 2;
		public const int PropSetRelatedTypeCode = 1;

		#region SavePropertySet


		/// <summary>
		/// SMO objects cached by IsConnected and DB for the life of the instance.
		/// </summary>
		Microsoft.SqlServer.Management.Smo.Server sqlsvr;
		Microsoft.SqlServer.Management.Smo.Database sqlDB;

		/// <summary>
		/// Save Relation in PropertySetSets
		/// </summary>
		/// <param name="ps"></param>
		/// <param name="ParentId"></param>
		/// <returns></returns>
		protected bool SaveMetaDataRelation(PropertySet ps, int ParentId)
		{
			// Needs a parent id and a saved set id above 0. An existing relation is updated and a
			// missing one inserted, keyed on Id and ChildId, with AccessLevel and RelType written;
			// the cache is cleared before execution.
			if (ParentId > 0 && ps != null && ps.Id > 0)
			{
				bool bInsert = ReadPropertySetRelation(ParentId, ps.Id) == null;
				var sql = new SQLStringInsertOrUpdate(SchemaName, table_PropertySetSets, bInsert);
				sql.SetFilter(col_Id, ParentId, true);
				sql.SetFilter(col_ChildId, ps.Id, true);
				sql.AddFieldByParam(col_AccessLevel, ps.AccessLevel);
				sql.AddFieldByParam(col_RelType, ps.RelType);
				InvalidateCachedTable(table_PropertySetSets);
				return IsExecOK(SQLExec(sql.ToSqlCommand()));
			}
			return false;
		}
		/// <summary>
		/// Save a PropertySet into PropertySets, where types are "propertyset", "product" or 
		/// "location".
		/// Returns true if success
		/// </summary>
		/// <param name="ps"></param>
		/// <param name="ParentId"></param>
		/// <param name="bAll"></param>
		/// <returns></returns>
		protected bool SaveMetaData(PropertySet ps, int ParentId, bool bAll = false)
		{
			// Store PropertySet in table PropertySets
			// Read inserted Id of metadata object

			if (ps.Id <= 0)
			{
				// A set with Id 0 or less but an existing name and type takes that Id, so saving
				// updates the row instead of inserting a duplicate. After an insert the new
				// identity is stored in ps.Id. With bAll, properties, derived types (related to
				// this set as parent) and relations are saved too; each step runs only while the
				// earlier ones succeeded, and the caches are cleared even after a failure.
				int id = GetPropertySetIdByNameAndType(ps.Name, ps.Type);
				if (id > 0)
				{
					ps.Id = id;
				}
			}

			var sqlt = new SQLStringInsertOrUpdate(SchemaName, table_PropertySets, ps.Id <= 0);
			sqlt.SetFilter(col_Id, ps.Id, false);
			sqlt.AddFieldByParam(col_Type, ps.Type);
			sqlt.AddFieldByParam(col_Name, ps.Name);
			
			sqlt.AddFieldByParam(col_ViewName, ps.ViewName);
			sqlt.AddFieldByParam(col_IsCustom, ps.IsCustom);
			sqlt.AddFieldByParam(col_AllowCustomValues, ps.AllowCustomValues);
			sqlt.AddFieldByParam(col_AllowUsersToEditValues, ps.AllowUsersToEditValues);
			sqlt.AddFieldByParam(col_RowValidationCondition, ps.RowValidationCondition);
			sqlt.AddFieldByParam(col_NameFormula, ps.NameFormula);
			sqlt.AddFieldByParam(col_AllowUsersToDeleteValues, ps.AllowUsersToDeleteValues);
			sqlt.AddFieldByParam(col_HasName, ps.HasName);

			var sqlCommand = sqlt.ToSqlCommand();
			bool bResult = true;
			
			if (sqlt.IsInsert)
			{
				long i = 0;
				bResult &= SQLInsertExec(sqlCommand, out i);
				if (bResult)
					ps.Id = (int)i;
			}				
			else
				bResult &= IsExecOK(SQLExec(sqlCommand));

			// Save relation to parentpropset
			if (bResult && ParentId > 0)
			{
				bResult &= SaveMetaDataRelation(ps, ParentId);
			}
			// save properties
			if (bResult && bAll)
			{
				foreach (Property p in ps.Properties)
				{
					p.ParentPropertySet = ps;
					bResult &= SaveMetaData(p);
				}
				// save derived types
				if (bResult && ps.HasDerivedType)
				{
					foreach (PropertySet derived in ps.DerivedTypes)
						bResult &= SaveMetaData(derived, ps.Id, true);
					
				}
				// save relations
				if (bResult && ps.HasRelations)
				{
					foreach (PropertySet derived in ps.Relations)
						bResult &= SaveMetaDataRelation(derived, ps.Id);
				}
			}
			InvalidateCachedTable(ps.Name);
			InvalidateCachedTable(table_PropertySets);
			return bResult;
		}

		public int GetPropertySetIdByNameAndType(String propsetname, ps_type propset_type)
		{
			var st = new SQLStringTable(table_PropertySets);
			st.Add(col_Id);

			var qAnd = new SQLStringAnd(true);
			qAnd.AddStringField(col_Name, propsetname);
			qAnd.AddNumberField(col_Type, (int)propset_type);
			// Returns the first matching Id; SaveMetaData treats any result of 0 or less as not
			// found.
			return SF.Int(ASMS2DAL.SQLExecuteScalar(st.SelectTop(1) + qAnd.Where));
		}

		public virtual PropertySet GetMetaData(string propsetname, ps_type propset_type)
		{
			return this.GetMetaData(GetPropertySetIdByNameAndType(propsetname, propset_type));
		}

		/// <summary>
		/// Save Property into table Properties
		/// </summary>
		/// <param name="p"></param>
		/// <returns></returns>
		public bool SaveMetaData(Property p)
		{
			// A property with Id 0 or less but an existing name in the same set takes that Id. A
			// referenced set is saved first with all its parts, so it has an Id before
			// ReferencedPropertySetId is written.
			if (p.Id <= 0)
			{
				int id = GetPropertyIdByName(p.Name, p.ParentPropertySetId);
				if (id > 0)
				{
					p.Id = id;
				}
			}
			if (p.IsPropertySet && p.ReferencedPropertySet != null)
			{
				// refresh for new inserted propertyset
				SaveMetaData(p.ReferencedPropertySet, 0, true);
			}
			if (p.Id > 0)
			{
				var previousProp = GetPropertyById(p.Id, false);
				if (previousProp is object && !string.Equals(p.Name, previousProp.Name, StringComparison.InvariantCultureIgnoreCase))
                {
					// A renamed property has its physical column renamed in the table that holds
					// it: product types in Product, location types in Location, item-location sets
					// in ItemLocation, other sets in a table named after the set; e.g. property 12
					// "Color" of a product type moves from [Product].P12_Color to P12_Colour.
					var tablename = p.ParentPropertySet.Name;
                    if (p.ParentPropertySet.IsProductType)
						tablename = table_Product;
					else if (p.ParentPropertySet.IsLocationType)
						tablename = table_Location;
					else if(p.ParentPropertySet.IsItemLocationType)
						tablename = table_ItemLocation;

					TransactionExtensions.RenameColumn(string.Format("[{0}].P{1}_{2}", tablename, p.Id, previousProp.Name), 
						$"P{p.Id}_{p.Name}");

					// Prevents DB0. When creating two newly Property Sets with same Lookup Property. 
					ASMS2DALWithCache.Instance.Init();
				}

				
			}
			InvalidateCachedTable(p.ParentPropertySet.Name);
			InvalidateCachedTable(table_Properties);

			var sqlt = new SQLStringInsertOrUpdate(SchemaName, table_Properties, p.Id <= 0);
			sqlt.SetFilter(col_Id, p.Id, false);
			sqlt.AddFieldByParam(col_Name, p.Name);
			sqlt.AddFieldByParam(col_Type, p.Type);
			sqlt.AddFieldByParam(col_PropertySetId, p.ParentPropertySetId);
			sqlt.AddFieldByParam(col_SeqNb, p.SeqNb);
			sqlt.AddFieldByParam(col_Decimals, p.Decimals);
			sqlt.AddFieldByParam(col_UniqueGroups, p.UniqueGroups);
			
			// LookupTableId and ReferencedPropertySetId are written only when set, so an update
			// never clears them. After an insert the new identity is stored in p.Id.
			if (p.LookupTableId.HasValue)
				sqlt.AddFieldByParam(col_LookupTableId, p.LookupTableId);
			if (p.ReferencedPropertySetId > 0)
				sqlt.AddFieldByParam(col_ReferencedPropertySetId, p.ReferencedPropertySetId);

			var sqlCommand = sqlt.ToSqlCommand();
			if (sqlt.IsInsert)
			{
				long i = 0;
				if (SQLInsertExec(sqlCommand, out i))
				{
					p.Id = (int)i;
					return true;
				}
				return false;
			}
			else
				return IsExecOK(SQLExec(sqlCommand));
		}

		/// <summary>
		/// Returns the first property with that name in the set; SaveMetaData treats 0 or less as
		/// not found.
		/// </summary>
		private int GetPropertyIdByName(string propname, int propsetid)
		{
			var st = new SQLStringTable(table_Properties);
			st.Add(col_Id);
			var sqlWhere = new SQLStringAnd(true);
			sqlWhere.AddStringField(col_Name, propname);
			sqlWhere.AddNumberField(col_PropertySetId, propsetid);
			return SF.Int(ASMS2DAL.SQLExecuteScalar(st.SelectTop(1) + sqlWhere.Where));
		}


		public void GetViewFieldNames(SQLString fieldlist, PropertySet ps, string tablealias, string parentprefix = null, Property parentProperty = null)
		{
			// Top-level base types add Id and Name, and product and location types also TypeId and
			// TypeName. Nested sets are expanded recursively under the parent's alias prefix,
			// except product types, whose columns are not repeated.
			var alias = new SQLAlias(parentprefix, ps.BaseName);
			if (ps.IsBaseType && parentProperty == null)
			{
				fieldlist.AddFieldName(tablealias, col_Id, alias[col_Id]);
				if (ps.HasName)
				{
					fieldlist.AddFieldName(tablealias, col_Name, alias[col_Name]);
				}
				if (ps.IsLocationType || ps.IsProductType)
				{
					fieldlist.AddFieldName(tablealias, col_TypeId, alias[col_TypeId]);
					fieldlist.AddFieldName(tablealias, col_TypeName, alias[col_TypeName]);
				}
			}

			foreach (Property prop in ps.Properties)
			{
				if (!IsReservedColumn(prop.Name) && !IsSpecialColumn(prop.Name))
				{
					fieldlist.AddFieldName(tablealias, ColumnNameInView(prop, parentProperty));

					if (prop.HasPropertySet && !prop.ReferencedPropertySet.IsProductType)
						GetViewFieldNames(fieldlist, prop.ReferencedPropertySet, tablealias, alias.prefix, prop);
				}
			}
		}

		protected void GetDataProperties(List<Property> list, PropertySet ps, string languageCd, string parentprefix, bool bDerivedTypes)
		{
			// Base types add Id and Name, and union types also TypeName and IsTemplate as strings.
			// Properties are added as clones. Relations are always followed; derived types are
			// followed when bDerivedTypes is true, otherwise base types, so the walk never goes
			// both ways.
			string BaseName = ps.BaseName;
			var alias = new SQLAlias(parentprefix, ps.BaseName);
			var aliasDetail = new SQLAlias(BaseName);
			if (ps.IsBaseType)
			{
				list.Add(new Property(alias[col_Id], "int") { DefaultUILabel = aliasDetail[col_Id], ParentPropertySet = ps });
				list.Add(new Property(alias[col_Name], "string") { DefaultUILabel = aliasDetail[col_Name], ParentPropertySet = ps });
				if (ps.IsUnionType)
				{
					list.Add(new Property(alias[col_TypeName], "string") { DefaultUILabel = aliasDetail[col_TypeName], ParentPropertySet = ps });
					list.Add(new Property(alias[col_IsTemplate], "string") { DefaultUILabel = aliasDetail[col_IsTemplate], ParentPropertySet = ps });
				}
			}
			foreach (Property prop in ps.Properties)
			{
				if (!IsReservedColumn(prop.Name))
				{
					Property p_local = prop.Clone();
					GetPropertyTitle(prop); // Get Translated PropertyLabels
					list.Add(p_local);
				}
			}
			if (ps.HasRelations)
			{
				foreach (PropertySet relps in ps.Relations)
				{
					GetDataProperties(list, relps, languageCd, null, false);
				}
			}
			if (bDerivedTypes)
			{
				if (ps.HasDerivedType)
				{
					foreach (PropertySet derived in ps.DerivedTypes)
					{
						GetDataProperties(list, derived, languageCd, null, bDerivedTypes);
					}
				}
			}
			else
			{
				if (ps.HasBaseType)
				{
					foreach (PropertySet bt in ps.BaseTypes)
					{
						GetDataProperties(list, bt, languageCd, null, bDerivedTypes);
					}
				}
			}
		}

		#endregion SavePropertySet
		#endregion new database schema


		#region update and save the product fixed schema model



		public static string ColumnName(Property p)
		{
			// Reserved and special names stay as they are; other properties get the P-prefixed
			// form of Id and Name, which the rename in SaveMetaData(Property) also builds by hand
			// as P{Id}_{Name}, so the two must stay in step.
			if (IsReservedColumn(p.Name))
				return p.Name;
			if (IsSpecialColumn(p.Name))
				return p.Name;

			return new SQLAlias("P", null)[p.Id, p.Name];
		}

		/// <summary>
		/// Three cases: a property already tied to an inner property keeps its DBColumnName, and a
		/// different innerProperty throws InvalidOperationException; a property read through
		/// innerProperty 10 with Id 7 and Name "Width" becomes "P10x7_Width"; otherwise its
		/// DBColumnName.
		/// </summary>
		public static string ColumnNameInView(Property p, Property innerProperty = null)
		{
			if (p.InnerProperty is object)
			{
                if (innerProperty is object && p.InnerProperty.Id != innerProperty.Id)
					throw new InvalidOperationException();
				return p.DBColumnName; // P10x7_id -> P10_id, P10x7_name -> P10_name
			}
			else if (innerProperty is object)
				return $"P{innerProperty.Id}x{p.Id}_{p.Name}";
			else
				return p.DBColumnName;
        }

		public static string ColumnName(PropertySet ps)
		{
			// Foreign-key column of a relation, built from the set's Id and Name with the "PS"
			// prefix.
			return new SQLAlias("PS")[ps.Id, ps.Name];
		}

		/// <summary>
		/// Serch in disctionary Property set the Column name for a give property name
		/// </summary>
		/// <param name="ps"></param>
		/// <param name="PropertyName"></param>
		/// <returns></returns>
		public static string ColumnName(PropertySet ps, string PropertyName)
		{
			// A relation with that name takes precedence over a property of the same name; when
			// neither exists the given name itself is returned.
			if (ps != null)
			{
				var ps2 = ps.FindRelationByName(PropertyName);
				if (ps2 != null)
					return ColumnName(ps2);
				var p = ps.GetPropertyByName(PropertyName);
				if (p != null)
					return ColumnName(p);
			}
			return PropertyName;
		}

		public string ProductColumnName(string PropertyName)
		{
			// Resolves the Product metadata through GetMetaData on every call.
			return ColumnName(GetMetaData(table_Product, ps_type.ProductType), PropertyName);
		}
		public string ProductTypeIdColumnName { get { return ProductColumnName(col_TypeId); } }

		public string LocationColumnName(string PropertyName)
		{
			return ColumnName(GetMetaData(table_Location, ps_type.LocationType), PropertyName);
		}
		public string LocationTypeIdColumnName { get { return this.LocationColumnName(col_TypeId); } }

		public string ItemLocationColumnName(string PropertyName)
		{
			return ColumnName(GetMetaData(table_ItemLocation, ps_type.Item_Location), PropertyName);
		}

		public string PS_ColumnName(string PropertySetName, string PropertyName)
		{
			return ColumnName(GetMetaData(PropertySetName, ps_type.PropertySet), PropertyName);
		}

		public void DeleteRow(string table, int id)
		{
			// Exactly one row must be deleted, otherwise an InvalidOperationException reports the
			// row as not found. A reference failure is turned into an "is used" message; other SQL
			// errors are rethrown.
			using (SqlConnection conn = new SqlConnection(ConfigManager.ConnectionStringASMS2))
			{
				conn.Open();
				using (SqlCommand cmd = conn.CreateCommand())
				{
					cmd.CommandText = $"DELETE FROM {table} WHERE ID={id}";
					try
					{
						if (cmd.ExecuteNonQuery() != 1)
						{
							throw new InvalidOperationException(String.Format("The '{0}' with Id={1} was not found.", table, id));
						}
					}
					catch (SqlException ex)
					{
						if (ex.Message.IndexOf("DELETE", StringComparison.InvariantCultureIgnoreCase) >= 0
							&& ex.Message.IndexOf("REFERENCE", StringComparison.InvariantCultureIgnoreCase) > 0)
						{
							throw new InvalidOperationException(String.Format("The '{0}' with Id={1}\r\ncould not be deleted because it's used.", table, id));
						}
						throw;
					}
				}
			}
		}

		/// <summary>
		/// Saved data into database (e.g. PropertySets or a Product Type)
		/// </summary>
		/// <param name="ps"></param>
		/// <param name="oldValue"></param>
		/// <param name="newValue"></param>
		/// <returns></returns>
		public int SaveData(PropertySet ps, BindingRow oldValue, BindingRow newValue)
		{
			// Returns -1001 for a null set or Id 0, and -1003 when binding fails. A successful
			// save returns the row key. A failed save also returns the key while ErrorCode is 0,
			// e.g. an unchanged product row returns its existing Id.
			if (ps is null || ps.Id == 0)
				return -1001;

			var sps = SavePropertySet.New(ps, null);
			if (sps != null
				&& sps.SetBinding(oldValue, newValue, null))
			{
				if (sps.Save())
				{
					return (int)sps.PK;
				}
				if (sps.ErrorCode == 0)
					return (int)sps.PK;
				return sps.ErrorCode;
			}
			return -1003;
		}



		public DataTable GetPropertySetValues(string name, bool favouriteOnly, int includeId = 0)
		{
			// Reads the set's rows through TransactionExtensions; the nested save in
			// SavePropertySet.Save calls the same method with true as the last argument.
			return TransactionExtensions.GetPropertySetValues(name, favouriteOnly, includeId, false);
		}

		public bool TrySave(DataTable dataTable, PropertySet propertySet, bool allOrNothing)
		{
			// the table name can be differnt from the name of the PropertySet (e.g. Product, Location)
			string name = dataTable.TableName;
			// Walks up to the root base type and saves under its name; Single throws when a set on
			// the way has more than one base type. Without a set, the DataTable's own name is
			// used.
			if(propertySet is object)
            {
				var ps0 = propertySet;
				while (ps0.HasBaseType)
					ps0 = ps0.BaseTypes.Single();
				name = ps0.Name;
            }

			return TransactionExtensions.TrySave(dataTable, name, allOrNothing);
		}

		public List<LookupTable> GetLookupTables()
		{
			// Lookup tables go through the shared Asms2Database.Default context, so changes are
			// saved by SaveChanges on that context.
			return Asms2Database.Default.LookupTables.ToList();
		}

		public ExtendedDataTable GetLookupTableItems(int lookupTableId)
		{
			return LookupValuesManager.Default.GetLookupTableItems(lookupTableId);
		}

		public LookupTable InsertNewLookupTable(string name)
		{
			var tbl = new LookupTable();
			tbl.Name = name;
			Asms2Database.Default.LookupTables.Add(tbl);
			Asms2Database.Default.SaveChanges();
			return tbl;
		}

		public LookupTable UpdateLookupTable(LookupTable lookupTable)
		{
			// Saves only when the context tracks the entity as Modified; other states leave the
			// database untouched.
			if (Asms2Database.Default.Entry(lookupTable).State == System.Data.Entity.EntityState.Modified)
			{
				Asms2Database.Default.SaveChanges();
			}
			return lookupTable;
		}

		public void DeleteLookupTable(int lookupTableId)
		{
			try
			{
				// A missing id throws InvalidOperationException("Not found"); other failures are
				// rethrown as caught.
				var lt = Asms2Database.Default.LookupTables.Find(lookupTableId);
				if (lt is object)
				{
					Asms2Database.Default.LookupTables.Remove(lt);
					Asms2Database.Default.SaveChanges();
				}
				else
					throw new InvalidOperationException("Not found");
			}
			catch(Exception ex)
            {
				throw ex;
            }
			
		}

		public int SaveData(int PropertySetId, BindingRow oldValue, BindingRow newValue)
		{
			// Returns -1001 for id 0 and -1002 for an unknown set; the set is read with base
			// types, which the saver needs for PrepareBaseTypes.
			if (PropertySetId == 0)
				return -1001;

			var ps = this.ReadPropertySet(PropertySetId, false, true);
			if (ps == null)
				return -1002;

			return SaveData(ps, oldValue, newValue);
		}

		public Translation GetTranslation(string where)
		{
			// A leading " where" is stripped because the cached reader takes a bare filter.
			// Returns the first matching translation; a blank Title falls back to Label.
			if(where.StartsWith(" where", StringComparison.InvariantCultureIgnoreCase))
				where = where.Substring(" where".Length);
			var bc = GetCachedTableReader(table_Translations, where);
			if (bc.Read())
			{
				var translation = new Translation()
				{
					TranslationId = SF.Int(bc[col_Id]),
					TypeCd = SF.NZ(bc[col_Type]),
					LanguageCd = SF.NZ(bc[col_Lang]),
					Title = SF.NZ(bc[col_Title]),
					Label = SF.NZ(bc["Label"]),
					Description = SF.NZ(bc[col_Description]),
					FKId = SF.Int(bc[col_FKId]),
					ValueId = SF.Int(bc[col_ValueId], null)
				};

				if (string.IsNullOrWhiteSpace(translation.Title)) // backward compatibility
					translation.Title = translation.Label;

				return translation;
			}
			return null;
		}

		public Translation GetTranslation(int Id)
		{

			// Looks the translation up by its Id in the cached Translations table.
			var sqlWhere = new SQLStringAnd();
			sqlWhere.AddNumberField(col_Id, Id);
			return GetTranslation(sqlWhere.Where);
		}
		public Translation GetTranslation(string type, string lang, int FKId, int? ValueId = default(int?))
		{
			// Looks up one translation by type, language, foreign key and value id, in the form
			// AddTranslation uses to find an existing row.
			var sqlWhere = new SQLStringAnd();
			sqlWhere.AddStringField(col_Type, type);
			sqlWhere.AddStringField(col_Lang, lang);
			sqlWhere.AddNumberField(col_FKId, FKId);
			sqlWhere.AddNumberField(col_ValueId, ValueId);
			return GetTranslation(sqlWhere.Where);
		}
		public bool GetPropertyTitle(Property p)
		{
			// Only sets with UI labels and a non-null USED_LANGUAGES are filled; each non-blank
			// cached label replaces the entry for its language, and the result says whether any
			// was found.
			bool bResult = false;
			if (p.HasUILabels && Translation.USED_LANGUAGES is object)
			{
				foreach (var l in Translation.USED_LANGUAGES)
				{
					var tr = ASMS2DALWithCache.Instance.GetPropertyLabel(p.Id, l.ShortName);
					if (!string.IsNullOrWhiteSpace(tr))
					{
						p.UILabels[l.ShortName] = tr;
						bResult = true;
					}
				}
			}
			return bResult;
		}

		public bool AddTranslation(Translation t, bool bOverwrite)
		{
			// The existing row is found by TranslationId first, then by type, language, FKId and
			// ValueId. A new translation is inserted; an existing one is updated only when
			// bOverwrite is set, otherwise false is returned. The cache is cleared only after a
			// successful write.
			if (t is object)
			{
				Translation prev = null;
				if(t.TranslationId > 0)
					prev = GetTranslation(t.TranslationId);
				if(prev == null)
					prev = GetTranslation(t.TypeCd, t.LanguageCd, t.FKId, t.ValueId);
				if(prev == null || bOverwrite)
				{
					var sqle = new SQLStringInsertOrUpdate(SchemaName, table_Translations, prev == null);
					if (t.TranslationId > 0 )
						sqle.SetFilter(col_Id, t.TranslationId, false);
					sqle.SetFilter(col_FKId, t.FKId, true);
					sqle.SetFilter(col_Lang, t.LanguageCd, true);
					sqle.SetFilter(col_ValueId, t.ValueId, true);
					sqle.SetFilter(col_Type, t.TypeCd, true);
					sqle.AddFieldByParam(col_Title, t.Title);
					sqle.AddFieldByParam(col_Label, t.Label); // dont' delete: for backward compatibility
					sqle.AddFieldByParam(col_Description, t.Description);

					var ret = IsExecOK(SQLExec(sqle.ToSqlCommand()));
					if (ret) InvalidateCachedTable(table_Translations);
					return ret;
				}
			}
			return false;
		}

		public bool SetPropertyTitle(Property p, string languageCd)
		{
			// Writes the label for one language as type Property and always overwrites; Title is
			// left unset, so GetTranslation falls back to this Label.
			var t = new Translation
			{
				FKId = p.Id,
				Label = p.UILabels[languageCd],
				TypeCd = value_TranslationTypeProperty,
				LanguageCd = languageCd
			};
			return AddTranslation(t, true);
		}
		#endregion update and save the product fixed schema model
	}
	#endregion PropertySet Database Object Model (new conception)
}
