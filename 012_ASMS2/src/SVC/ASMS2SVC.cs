/*
 * Serves as the ASMS2 service facade: reads of tables, property sets, barcodes and lookup tables
 * are forwarded to the static ASMS2DAL methods or to the shared cached dal instance. Writes to
 * products, locations, validations and lookup tables first check ALX_Validator.HasModule for a
 * named module and throw a localized exception when it is missing. Product, location, item and
 * table-save writes record an audit entry holding before and after values and a success flag.
 * Constructing an instance sets process-wide state, the dal language and ScriptValidator.Execute,
 * so every new instance overwrites these for all callers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Entity;
using System.Collections.ObjectModel;
using ASMS2.Common;
using ASMS2.BL;
using ASMS2.DAL;
using ASMS2.BO;
using ASMS2.BO.EF;
using ASMS2.BO.Generic;
using System.Collections;
using System.Linq;
using Sydevan.Data.Business;
using ASMS2.BL.BarcodeScanning;
using ASMS2.Licensing;
using Sydevan.Asms2.Localization;
using LookupTable = Sydevan.Asms2.LookupTable;

namespace ASMS2.SVC {
  public class ASMS2SVC : IDisposable {

    /// <summary>
    /// Static, so every service instance and every caller shares the same cached data layer taken
    /// from PropertySets.dal.
    /// </summary>
    public static ASMS2DALWithCache dal = PropertySets.dal;

    public ASMS2SVC()
    {
      // DefaultLanguage must be set before the next line copies it into the shared dal; changing
      // the property later does not update dal.CurrentLanguageCode.
      DefaultLanguage = "EN";
      dal.CurrentLanguageCode = DefaultLanguage;
      // Property validators that run scripts will call the DAL's stored-procedure rule executor
      // from now on.
      BO.Validation.ScriptValidator.Execute = ASMS2DAL.ExecuteValidationRule;
    }

    /// <summary>
    /// Releases nothing; the static dal outlives every instance.
    /// </summary>
    public void Dispose()
    {
    }

    public ObservableCollection<Dictionary<string, object>> GetData(string tableName, int rowCount=0)
    {
      return ASMS2DAL.GetData(tableName, rowCount);
    }

    public ObservableCollection<Dictionary<string, object>> GetCachedData(string tableName)
    {
      return ASMS2DAL.GetCachedData(tableName);
    }

    public ObservableCollection<Dictionary<string, object>> GetDataByIds(string tableName, string fieldName, int[] ids)
    {
      return ASMS2DAL.GetDataByIds(tableName, fieldName, ids);
    }

    public ObservableCollection<Dictionary<string, object>> GetProductLocations(int locationId)
    {
      // The quantity column name is resolved through the dal's item-location mapping, not passed
      // as a literal.
      return ASMS2DAL.GetProductLocations(locationId, dal.ItemLocationColumnName("Quantity"));
    }

    public TreeNode<PropertySet> GetMetaDataTypes(int propertySetID)
    {
      return dal.GetDerivedTypes(propertySetID);
    }

    public int GetPropertySetId(string PropSetName, ps_type type = ps_type.NotSet)
    {
      return dal.GetPropertySetIdByNameAndType(PropSetName, type);
    }

    public DataTable GetPropertySetValues(string name, bool favouriteOnly, int includeId)
    {
      return dal.GetPropertySetValues(name, favouriteOnly, includeId);
    }

    public PropertySet GetMetaData(int propertySetId)
    {
      return dal.GetMetaData(propertySetId);
    }

    public bool ExecuteValidationRule(string storeProcedure, string value)
    {
      return ASMS2DAL.ExecuteValidationRule(storeProcedure, value);
    }

    public ObservableCollection<Dictionary<string, object>> GetProductTypeDefaults(int typeId)
    {
      return ASMS2DAL.GetProductTypeDefaults(typeId);
    }

    public ObservableCollection<Dictionary<string, object>> GetStorageTypeDefaults(int typeId)
    {
      return ASMS2DAL.GetLocationTypeDefaults(typeId);
    }

    public ObservableCollection<Dictionary<string, object>> GetNamedPropertySets(string propertySetType)
    {
      return ASMS2DAL.GetNamedPropertySets(propertySetType);
    }

    public Dictionary<string, object> GetPropertySetValue(string propertySetType, int id)
    {
      return ASMS2DAL.GetPropertySetValue(propertySetType, id);
    }

    public BarcodeScan GetBarcodeScanningData(int BCID)
    {
      // An id of 0 is treated as no scan, and null is returned without querying.
      if (BCID == 0)
        return null;

      return dal.GetBarcodeScanningData(BCID);
    }
    public ArrayList Get_BarcodeState(string ClientID, string ReaderID)
    {
      return dal.Get_BarcodeState(ClientID, ReaderID);
    }

    /// <summary>
    /// Returns the id of the location based on barcode
    /// </summary>
    /// <param name="locationBCId"></param>
    /// <returns>
    /// If location exist returns id else 0
    /// </returns>
    public int GetLocationId(string locationBCId, string prefix)
    {
      return ASMS2DAL.GetLocationId(locationBCId, prefix);
    }

    public bool InsertNewProduct(BindingRow newProduct)
    {
      // Without PRD_PRDALLOWED the method throws before anything is inserted or audited.
      if (ALX_Validator.HasModule("PRD_PRDALLOWED"))
      {
        bool inserted = false;
        // The edited values and the ids are captured before the insert, so the log and audit use
        // what the row held at that point.
        var newDictionary = newProduct.EditedDictionary;
        int id = newProduct.GetIntOrZero("Id", 0);
        int typeId = newProduct.GetIntOrZero("TypeId", 0);
        if (dal.InsertNewProduct(newProduct) > 0)
          inserted = true;
        else
          Logger.Error("Failed to create product " + id);

        // OldValues is null because a new product has no prior state; the audit is written whether
        // the insert succeeded or not.
        var auditData = new { OldValues = (object)null, NewValues = newDictionary, Success = inserted };
        Audit.AddProdAsync(AuditEntryType.ProdCreated, typeId, id, auditData);
        return inserted;
      }
      else
        throw new Exception(Languages.GetLocalizedString("errorAddingNewProductNotAllowed"));

    }

    public bool InsertNewLocation(BindingRow newLocation)
    {
      // Both LOC_ALLOWLOC and LOC_MANLOC are required; a failed insert is logged and returns false
      // rather than throwing, and no audit entry is written.
      if (ALX_Validator.HasModule("LOC_ALLOWLOC") && ALX_Validator.HasModule("LOC_MANLOC"))
        if (dal.InsertNewLocation(newLocation) > 0)
          return true;
        else
        {
          Logger.Error("Failed to insert location " + newLocation.GetIntOrZero("Id"));
          return false;
        }
      else
        throw new Exception(Languages.GetLocalizedString("errorAddLocationNotAllowed"));
    }


    public bool UpdateProduct(BindingRow editedProduct)
    {
      if (ALX_Validator.HasModule("PRD_EDTPRDVAL"))
      {
        bool updated = false;
        // Both dictionaries are read before the row is cloned, so the audit keeps the initial and
        // edited values as they were.
        var originalDictionary = editedProduct.InitialDictionary;
        var editedDictionary = editedProduct.EditedDictionary;

        // The DAL receives the before and after states as separate rows: one clone with the edits
        // rejected, one with them accepted.
        var oldValue = editedProduct.CloneAndReject();
        var newValue = editedProduct.CloneAndAccept();

        int id = editedProduct.GetIntOrZero("Id", 0);
        int typeId = editedProduct.GetIntOrZero("TypeId", 0);
        if (dal.UpdateProduct(oldValue, newValue) > 0)
          updated = true;
        else
          Logger.Error("Failed to update product " + id);

        var auditData = new { OldValues = originalDictionary, NewValues = editedDictionary, Success = updated };
        Audit.AddProdAsync(AuditEntryType.ProdUpdate, typeId, id, auditData);
        return updated;
      }
      else
        throw new Exception(Languages.GetLocalizedString("errorCantModifyProducts"));
    }

    public bool UpdateLocation(BindingRow editedLocation)
    {
      // Only LOC_MANLOC is needed to edit, while inserting also needs LOC_ALLOWLOC.
      if ( ALX_Validator.HasModule("LOC_MANLOC"))
      {
        bool updated = false;

        var originalDictionary = editedLocation.InitialDictionary;
        var editedDictionary = editedLocation.EditedDictionary;

        var oldValue = editedLocation.CloneAndReject();
        var newValue = editedLocation.CloneAndAccept();

        int id = editedLocation.GetIntOrZero("Id", 0);
        int typeId = editedLocation.GetIntOrZero("TypeId", 0);
        if (dal.UpdateLocation(oldValue, newValue) > 0)
          updated = true;
        else
          Logger.Error("Failed to update location " + id);
        var auditData = new { OldValues = originalDictionary, NewValues = editedDictionary, Success = updated };
        Audit.AddLocAsync(AuditEntryType.LocUpdate, id, auditData);
        return updated;
      }
      // Reached only when the module check fails, because the block above always returns.
      throw new Exception(Languages.GetLocalizedString("errorCantModifyLocation"));
    }

    /// <summary>
    /// Has no module check. The caller supplies both rows, and the DAL's raw count is returned
    /// instead of a bool.
    /// </summary>
    public int UpdateItem(BindingRow oldValue, BindingRow newValue)
    {
      {
        bool updated = false;

        var originalDictionary = oldValue.InitialDictionary;
        var editedDictionary = newValue.EditedDictionary;

        int id = oldValue.GetIntOrZero("Id", 0);
        int res = dal.UpdateItem(oldValue, newValue);
        if (res > 0)
          updated = true;
        else
          Logger.Error("Failed to update location " + id);
        // The audit pairs the old row's initial values with the new row's edited values.
        var auditData = new { OldValues = originalDictionary, NewValues = editedDictionary, Success = updated };
        Audit.AddAsync(AuditEntryType.ItemUpdate, auditData);
        return res;
      }
    }

    /// <summary>
    /// Deletes without a module check or audit entry.
    /// </summary>
    public void DeleteRow(string table, int id)
    {
      dal.DeleteRow(table, id);
    }

    public int ItemLocationRootId
    {
      get { return dal.MetaItemLocation.RootId; }
    }

    public int LocationRootId { get { return dal.MetaLocation.RootId; } }

    public int ProductRootId { get { return dal.MetaProduct.RootId; } }

    public BarcodeASMS InsertBC(string clientId, string readerId, string bctext, Scanner scanner)
    {
      using (Context.CreateEventSourceScope(AuditEventSource.BARCODE_SCANNER.ToString()))
      {

        BarcodeASMS lastScan = null;
        // Several codes scanned together arrive joined by '&'; "A&B" becomes two scans, inserted
        // in order.
        string[] textArray = bctext.Split('&');

        foreach (var txt in textArray)
        {
          // Every scan in the group is stored with Property "OEM" and the current readerId.
          var data = new BarcodeScan { ClientID = clientId, ReaderID = readerId, Property = "OEM", Text = txt };

          if (dal.Insert_Barcode(data))
          {
            lastScan = new BarcodeASMS(data);
            // Only a successfully inserted scan is processed; the first one with an error stops
            // the loop, so later codes in the group are never inserted.
            lastScan.ProcessBarcode(scanner);
            if (lastScan.HasError)
              break;
          }

          // This retains the ReaderID read from the first barcode in the group, which gets lost if we just pass the 
          // var readerID from the method arg.
          if (String.IsNullOrWhiteSpace(readerId))
            readerId = data.ReaderID;

        }

        // Returns the last processed scan, or null when no insert succeeded.
        return lastScan;
      }
    }

    public Property GetPropertyById(int PropertyId, bool LoadValidators)
    {
      return dal.GetPropertyById(PropertyId, LoadValidators);
    }

    public void SaveValidations(Property prop)
    {
      // GEN_MANPROPSETVALUES gates replacing a property's validators.
      if (ALX_Validator.HasModule("GEN_MANPROPSETVALUES"))
      {
        dal.UpdateValidations(prop.Id, prop.Validators);
        return;
      }
      throw new Exception(Languages.GetLocalizedString("errorCantModifyPropertySettings"));
    }

    public int DeleteProduct(int ProductId)
    {
      // The delete runs without a module check and is always audited afterwards with the DAL
      // result and a null type id.
      int result = dal.DeleteProduct(ProductId);
      Audit.AddProdAsync(AuditEntryType.ProdDelete, null, ProductId, new { Result = result });
      return result;
    }

    public void InvalidateCachedProperty(int PropertyId)
    {
      dal.InvalidateCachedProperty(PropertyId);
    }

    public BindingList GetProductsByFilter(string SqlWhere, string complexFilter)
    {
      return dal.GetProductsByFilter(SqlWhere, complexFilter);
    }

    public List<int> GetChildrenPropertySets(int psID) {
      return ASMS2DAL.GetChildrenPropertySets(psID);
    }

    public bool TrySave(DataTable dataTable, PropertySet propertySet, bool allOrNothing)
    {

      // Make a change summary because DAL updates the table as it processes it and we'll lose track of the real
      // changes there.
      var changedTable = dataTable.GetChanges();
      // GetChanges returns null when no row changed, which is treated here as an empty change
      // list.
      var changes = changedTable == null ? Enumerable.Empty<DataRow>() : changedTable.Rows.Cast<DataRow>();
      // XP and HasCustomName are left out of the audit payload.
      var cols = dataTable.Columns.Cast<DataColumn>()
        .Where(c => !c.ColumnName.Eq("XP") && !c.ColumnName.Eq("HasCustomName"));
      // A deleted row's Current version can't be read, so its Original values are logged. The
      // query is lazy but runs over the copy from GetChanges, so the DAL's changes to dataTable
      // don't alter it.
      var ch = changes.Select(
        row => new { RowState = row.RowState.ToString(), Values = cols.ToDictionary(col => col.ColumnName, col => row[col.ColumnName, row.RowState == DataRowState.Deleted ? DataRowVersion.Original : DataRowVersion.Current]) });

      bool ret = dal.TrySave(dataTable, propertySet, allOrNothing);

      AuditEntry ae = new AuditEntry { EventSource = AuditEventSource.DAL_SERVER };
      string tableName = null;
      // With a property set, the entry is a property-set value update keyed by the set's Id and
      // named after it. Without one, it is a lookup-table item update named after the DataTable.
      if (propertySet != null)
      {
        ae.EntryType = AuditEntryType.PsValueUpdate;
        ae.ProductTypeId = propertySet.Id;
        tableName = propertySet.Name;
      }
      else
      {
        tableName = dataTable.TableName;
        ae.EntryType = AuditEntryType.LookupTableItemUpdate;
      }

      ae.PayloadAsObject = new
      {
        EditedTable = tableName,
        Changes = ch
      };
      // The audit entry is written whether or not the save succeeded; the outcome is only in the
      // return value.
      DAL_Audit.InsertAuditEntry(ae);

      return ret;

    }

    public LookupTable GetLookupTable(int lookupTableId)
    {
      return DAL_LookupTables.GetLookupTable(lookupTableId);
    }


    public DbContext GetDbContext()
    {
      return Asms2Database.Default;
    }

    public ExtendedDataTable GetLookupTableItems(int lookupTableId)
    {
      return LookupValuesManager.Default.GetLookupTableItems(lookupTableId);
    }

    public LookupTable UpdateLookupTable(LookupTable lookupTable)
    {
      // GEN_LKMAN gates changes to lookup tables.
      if (ALX_Validator.HasModule("GEN_LKMAN"))
      {
        return DAL_LookupTables.UpdateLookupTable(lookupTable);
      }
      throw new Exception(Languages.GetLocalizedString("errorCantModifyLookupTables"));
    }

    public void ValidateDatabaseModel()
    {
      TransactionExtensions.ValidateDatabaseModel(false);
    }

    public void InvalidateCachedTable(string tableName)
    {
      ASMS2DAL.InvalidateCachedTable(tableName);
    }

    /// <summary>
    /// Read only by the constructor when it is pushed into the shared dal.
    /// </summary>
    public string DefaultLanguage { get; set; }
  }
}
