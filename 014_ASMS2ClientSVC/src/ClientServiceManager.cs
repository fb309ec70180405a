/*
 * A static facade over one shared ASMS2SVC instance that forwards metadata, data, lookup and save
 * requests to it and turns the returned dictionaries and rows into BindingList, BindingRow,
 * Product, Locations and Property objects. Several methods add work before or after delegating:
 * they validate rows before inserts and updates, check a location-count limit, and time calls with
 * debug logging. Column names of the form P<number>_ or P<number>x<number>_ are parsed to rebuild
 * Property metadata for a row. Product edits are not sent through the service; they are written
 * through an entity created from the cached property-set table for the row's TypeId.
 */
using ASMS2.BO;
using ASMS2.BO.EF;
using ASMS2.BO.Generic;
using ASMS2.Common;
using ASMS2.SVC;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using ASMS2.Licensing;
using Sydevan.Asms2;
using Sydevan.Asms2.Localization;
using Sydevan.Data;
using Sydevan.Data.Cache;
using Sydevan.Data.Dynamic;

namespace ASMS2.ClientSVC
{
    public static class ClientServiceManager
    {
        /// <summary>
        /// Created once, when the class is first used, and shared by every static member, so all
        /// callers reach the same service object.
        /// </summary>
        private static ASMS2SVC svc = new ASMS2SVC();

        /// <summary>
        /// Each read asks the service again for the tree under the product root id; nothing is
        /// cached here.
        /// </summary>
        public static BO.TreeNode<BO.PropertySet> MetadataProductTypes
        {
            get
            {
                return GetMetaDataTypes(GetProductRootId());
            }
        }

        public static BO.TreeNode<BO.PropertySet> MetadataLocationTypes
        {
            get
            {
                return GetMetaDataTypes(GetLocationRootId());
            }
        }

        /// <summary>
        /// Unlike MetadataLocationTypes, this returns only the root property set itself, read
        /// through BL.PropertySets, not the tree below it.
        /// </summary>
        public static BO.PropertySet MetadataLocationType
        {
            get
            {
                return BL.PropertySets.Get(GetLocationRootId());
            }
        }

        public static BO.PropertySet MetadataItemLocationType
        {
            get
            {
                return BL.PropertySets.Get(GetItemLocationRootId());
            }
        }

        /// <summary>
        /// The three root-id getters read the value from the service on every call.
        /// </summary>
        public static int GetItemLocationRootId()
        {
            return svc.ItemLocationRootId;
        }

        public static int GetLocationRootId()
        {
            return svc.LocationRootId;
        }

        public static int GetProductRootId()
        {
            return svc.ProductRootId;
        }

        /// <summary>
        /// Converts the service's barcode result into a BarcodeScanResult; a null service result
        /// throws ArgumentNullException with a localized message instead of returning null.
        /// </summary>
        public static BL.BarcodeScanning.BarcodeScanResult InsertBC(string clientId, string readerId, string bctext, BO.EF.Scanner scanner)
        {
            var r = svc.InsertBC(clientId, readerId, bctext, scanner);
            if (r == null)
            {
                throw new ArgumentNullException(Languages.GetLocalizedString("barcodeResult", ""));
            }
            var result = new BL.BarcodeScanning.BarcodeScanResult();
            result.Message = r.Message;
            result.ScannerMessage = r.ScannerMessage;
            result.ScannerPrefix = r.AdressPrefix;
            result.Error = r.HasError;
            // When the scan reports an error, only the messages, prefix and error flag are copied;
            // the action flags, profile, machine and article id stay at their defaults.
            if (!r.HasError)
            {
                result.EditArticleAction = r.IsActionEdit;
                result.NewArticleAction = r.IsActionNew;
                result.ProfileId = r.ProfileID;
                result.MachineName = r.MachineName;
                // ArtID is converted with Int(), and a result of 0 is treated as "no article",
                // leaving ArticleId unset.
                var iId = r.ArtID.Int();
                if (iId != 0)
                {
                    result.ArticleId = iId;
                }
            }

            return result;
        }


        public static BO.TreeNode<BO.PropertySet> GetMetaDataTypes(int id)
        {
            return svc.GetMetaDataTypes(id);
        }

        /// <summary>
        /// Without a type argument the lookup uses ps_type.UserDefined, so sets of other kinds need
        /// their type passed explicitly, as GetPropertyOwners does for ItemLocation.
        /// </summary>
        public static int GetPropertySetId(string PropSetName, BO.ps_type type = BO.ps_type.UserDefined)
        {
            return svc.GetPropertySetId(PropSetName, type);
        }

        public static DataTable GetPropertySetValues(string PropSetName, bool favouriteOnly = false, int includeId = 0)
        {
            return svc.GetPropertySetValues(PropSetName, favouriteOnly, includeId);
        }

        /// <summary>
        /// The merged base-plus-own properties are copied into a new list, so adding or removing
        /// entries does not change the property set's own collection; the Property objects
        /// themselves are shared.
        /// </summary>
        public static List<BO.Property> GetProductTypeProperties(int ProductTypeId)
        {
            return new List<BO.Property>(svc.GetMetaData(ProductTypeId).MergedWithBase.Properties);
        }

        /// <summary>
        /// Only the first row the service yields is wrapped and returned; an empty result gives
        /// null.
        /// </summary>
        public static BO.BindingRow GetProductTypeDefaults(int typeId)
        {
            foreach (var row in svc.GetProductTypeDefaults(typeId))
            {
                return new BO.BindingRow(row);
            }
            return null;
        }

        public static BO.BindingRow GetStorageTypeDefaults(int typeId)
        {
            foreach (var row in svc.GetStorageTypeDefaults(typeId))
            {
                return new BO.BindingRow(row);
            }
            return null;
        }


        /// <summary>
        /// A null service result becomes an empty list, so callers can iterate without a null
        /// check; rowCount is passed through unchanged.
        /// </summary>
        public static BO.BindingList GetData(string name, int rowCount = 0)
        {
            var data = svc.GetData(name, rowCount);
            if (data == null)
            {
                return new BindingList();
            }
            var list = new BO.BindingList();
            foreach (var dic in data)
            {
                list.Add(new BO.BindingRow(dic));
            }
            return list;
        }

        /// <summary>
        /// Builds one Property per column of the first row only; an empty or null list gives an
        /// empty result.
        /// </summary>
        public static List<Property> GetPropertiesFromData(BindingList data)
        {
            var list = new List<Property>();
            if (data != null && data.Count > 0)
            {
                foreach (var key in data[0].Keys)
                {
                    BO.Property prop = null;
                    // Only keys starting with "P" and holding an underscore after the first
                    // character are parsed as encoded property columns.
                    if (key.StartsWith("P") && key.IndexOf("_") > 0)
                    {
                        // The text between "P" and the first underscore is split on "x". For
                        // "P12x34_Name" the text is "12x34", so inner becomes 12 and propID 34;
                        // for "P7_Color" the text is "7" and propID becomes 7.
                        var parts = key.Substring(1, key.IndexOf("_") - 1).Split("x".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                        var propID = 0;
                        var inner = 0;
                        if (parts.Length > 1)
                        {
                            int.TryParse(parts[0], out inner);
                            int.TryParse(parts[1], out propID);
                        }
                        else
                        {
                            int.TryParse(parts[0], out propID);
                        }
                        // If no positive id can be parsed, as in "Pabc_d", prop stays null and the
                        // column is left out of the result.
                        if (propID > 0)
                        {
                            prop = GetPropertyById(propID, false);
                            if (prop != null)
                            {
                                // Changes below, the column name and inner property, are made on
                                // the clone rather than on the object GetPropertyById returned.
                                prop = prop.Clone();
                                if (inner > 0)
                                {
                                    prop.InnerProperty = GetPropertyById(inner, false);
                                }
                            }
                            else
                            {
                                // A parsed id that the service does not know still yields a
                                // column, typed as a plain string.
                                prop = new Property(key, "string");
                            }
                            prop.DBColumnName = key;
                        }
                    }
                    else
                    {
                        // Columns without the encoded prefix, such as "Price" or "PartNo", become
                        // string properties named after the column.
                        prop = new BO.Property(key, "string");
                        prop.DBColumnName = key;
                    }
                    if (prop != null)
                    {
                        list.Add(prop);
                    }
                }
            }
            return list;
        }

        public static bool ExecuteValidationRule(string nameStoreProcedure, string value)
        {
            return svc.ExecuteValidationRule(nameStoreProcedure, value);
        }

        public static void SaveValidations(BO.Property prop)
        {
            svc.SaveValidations(prop);
        }

        public static void InvalidateCachedProperty(int PropertyId)
        {
            svc.InvalidateCachedProperty(PropertyId);
        }


        /// <summary>
        /// Reads "View_Location" directly from the service with no row limit on each call;
        /// InsertNewLocation uses this to count the existing locations.
        /// </summary>
        public static Locations GetLocationsNoCache()
        {
            var data = svc.GetData("View_Location", 0);
            var list = new BO.BindingList();
            foreach (var dic in data)
            {
                list.Add(new BO.BindingRow(dic));
            }

            return new BO.Locations(list);
        }
        /// <summary>
        /// Returns null when the product view is empty, but an empty list when rows exist and none
        /// match.
        /// </summary>
        public static List<BO.Product> GetFirstProducts(int ProductTypeId, bool IncludeChildrenProductTypes, int Count, string Condition)
        {
            var result = new List<BO.Product>();
            var data = svc.GetData("View_Product", 0);
            if ((data == null) || (data.Count == 0))
            {
                return null;
            }
            var typeIds = new List<int>();
            typeIds.Add(ProductTypeId);
            // Type ids returned by GetChildrenPropertySets are added next to the requested type; a
            // null answer leaves only the requested type.
            if (IncludeChildrenProductTypes)
            {
                var children = svc.GetChildrenPropertySets(ProductTypeId);
                if (children != null)
                {
                    typeIds.AddRange(children);
                }
            }

            foreach (var dic in data)
            {
                var bRow = new BO.BindingRow(dic);
                var product = new BO.Product(bRow);

                // The type filter runs first; the Condition is evaluated only for rows of an
                // accepted type.
                if (typeIds.Contains(product.ProductTypeId))
                {
                    var ok = true;
                    if (!string.IsNullOrWhiteSpace(Condition))
                    {
                        // The Condition is evaluated against the row and kept only when its result
                        // compares equal to true, so any other value, including null, drops the
                        // row.
                        if (SF.EqualValue(BO.Generic.ExtendedDataSet.Evaluator(Condition, bRow), true) == false)
                        {
                            ok = false;
                        }
                    }
                    if (ok)
                    {
                        result.Add(product);
                        // The loop stops once Count matches have been collected; a Count of 0 or
                        // less never matches after the first add, so every match is returned.
                        if (result.Count == Count)
                        {
                            break;
                        }
                    }
                }
            }

            return result;
        }
        public static ObservableCollection<Dictionary<string, object>> GetDataList(string name)
        {
            return new ObservableCollection<Dictionary<string, object>>(svc.GetData(name, 0));
        }

        /// <summary>
        /// Loads the list from the service's cached data for the given name.
        /// </summary>
        public static BindingList GetDataList(string name, string userName)
        {
            return BindingList.Load(svc.GetCachedData(name));
        }
        /// <summary>
        /// Blank user names are rejected before any data is read.
        /// </summary>
        public static List<ConfigurationSetting> GetConfigurationSettingsForUser(string user)
        {
            if (string.IsNullOrWhiteSpace(user))
            {
                throw new ArgumentNullException("user");
            }

            var stopwatch = new Stopwatch();
            stopwatch.Start();
            var list = GetDataList("ConfigurationSettings", user);
            var results = new List<ConfigurationSetting>();
            foreach (BindingRow br in list)
            {
                var cs = new ConfigurationSetting(br);
                // A setting is kept when it has no user name, so it applies to every user, or when
                // its user name matches the requested one according to Eq.
                if (string.IsNullOrWhiteSpace(cs.UserName) || cs.UserName.Eq(user))
                {
                    results.Add(cs);
                }
            }
            stopwatch.Stop();
            // Elapsed time is written to the debug log, for example
            // "GetConfigurationSettingsForUser(anna)=>14ms".
            Logger.Debug("GetConfigurationSettingsForUser(" + user + ")=>" + stopwatch.ElapsedMilliseconds.ToString() + "ms");
            return results;
        }
        /// <summary>
        /// Times BL.ConfigurationSettings.GetPropertySetCollapsedState and logs the duration at
        /// debug level under the label GetConfigurationSettings.
        /// </summary>
        public static string GetPropertySetCollapsedState(int id)
        {
            var stopwatch = new Stopwatch();
            stopwatch.Start();
            var state = BL.ConfigurationSettings.GetPropertySetCollapsedState(id);
            stopwatch.Stop();
            Logger.Debug("GetConfigurationSettings(" + id.ToString() + ")=>" + stopwatch.ElapsedMilliseconds.ToString() + "ms");
            return state;
        }


        /// <summary>
        /// Wraps the service's product locations for one location id in a BindingList and logs how
        /// long the call took.
        /// </summary>
        public static BindingList GetProductLocations(int locationId)
        {
            var stopwatch = new Stopwatch();
            stopwatch.Start();
            var list = BindingList.Load(svc.GetProductLocations(locationId));
            stopwatch.Stop();
            Logger.Debug("GetProductLocations(" + locationId.ToString() + ")=>" + stopwatch.ElapsedMilliseconds.ToString() + "ms");

            return list;
        }


        /// <summary>
        /// Both filter strings go to the service unchanged and its BindingList is returned as is.
        /// </summary>
        public static BindingList GetProductsByFilter(string SqlWhere, string complexFilter)
        {
            return svc.GetProductsByFilter(SqlWhere, complexFilter);
        }

        /// <summary>
        /// Fetches through GetDataByIds with a single id and wraps the first row as a Product, or
        /// returns null when no row comes back.
        /// </summary>
        public static BO.Product GetProductById(int ProductId)
        {
            var data = GetDataByIds("View_Product", "Id", new[] { ProductId });
            if (data == null || data.Count == 0)
            {
                return null;
            }
            return new BO.Product(new BO.BindingRow(data[0]));
        }

        /// <summary>
        /// Wraps each row from the service in a BindingRow; the debug log lists the requested ids,
        /// for example ids 3 and 5 log "GetDataByIds(3,5)=&gt;12ms".
        /// </summary>
        public static BO.BindingList GetDataByIds(string view, string keyName, int[] IDs)
        {
            var stopwatch = new Stopwatch();
            stopwatch.Start();
            var data = svc.GetDataByIds(view, keyName, IDs);
            BO.BindingList result = new BO.BindingList();
            foreach (var row in data)
            {
                result.Add(new BO.BindingRow(row));
            }
            stopwatch.Stop();
            Logger.Debug("GetDataByIds(" + string.Join(",", IDs.Select(x => x.ToString()).ToArray()) + ")=>" + stopwatch.ElapsedMilliseconds.ToString() + "ms");

            return result;
        }

        /// <summary>
        /// Wraps every row the service returns for the named property set in a BindingRow.
        /// </summary>
        public static BindingList GetNamedPropertySets(string namePropertySet)
        {
            var data = svc.GetNamedPropertySets(namePropertySet);
            var result = new BO.BindingList();
            foreach (var row in data)
            {
                result.Add(new BO.BindingRow(row));
            }

            return result;
        }

        /// <summary>
        /// Returns null when the service has no value for that id, otherwise the values wrapped in
        /// a BindingRow.
        /// </summary>
        public static BO.BindingRow GetPropertySetValue(string namePropertySet, int id)
        {
            var values = svc.GetPropertySetValue(namePropertySet, id);
            if (values != null)
            {
                return new BO.BindingRow(values);
            }
            else
            {
                return null;
            }
        }

        public static bool InsertNewProduct(BO.BindingRow newProduct)
        {
            try
            {
                // Any validation exception is rethrown as OperationCanceledException whose message
                // starts with "Validation failed, update canceled", so callers can handle all
                // validation failures with one exception type.
                newProduct.Validate(false);
            }
            catch (Exception ex)
            {
                throw new OperationCanceledException("Validation failed, update canceled\r\n" + ex.Message);
            }

            return svc.InsertNewProduct(newProduct);
        }

        /// <summary>
        /// The full location list is reloaded on every insert so the count reflects the current
        /// data.
        /// </summary>
        public static bool InsertNewLocation(BO.BindingRow newLocation)
        {
            var allLocations = GetLocationsNoCache();
            // With a limit of 10, nine existing locations allow the insert, while ten or more skip
            // it and throw the localized errorAddLocationNotAllowed exception.
            if (allLocations.Count < ALX_Validator.NofModule("LOC_NOOFLOC")) // Control - Amount of locations is exceded
            {
                try
                {
                    newLocation.Validate(false);
                }
                catch (Exception ex)
                {
                    throw new OperationCanceledException("Validation failed, update canceled\r\n" + ex.Message);
                }

                return svc.InsertNewLocation(newLocation);
            }

            throw new Exception(Languages.GetLocalizedString("errorAddLocationNotAllowed", ""));
        }

        /// <summary>
        /// This is a generic function to persist a binding row to the database, given all of the column names a type id.
        /// </summary>
        private static bool UpsertTypedBusinessEntity(BindingRow toSave)
        {
            // Values are read from this accepted clone, while the resulting Id is written back to
            // the caller's original row at the end.
            var brToSave = toSave.CloneAndAccept();
            var id = toSave.GetIntOrZero("Id");
            var tid = toSave.GetIntOrZero("TypeId");
            // Missing or non-numeric Id and TypeId values read as 0; a TypeId of 0 throws
            // InvalidOperationException before anything is created.
            if (tid > 0)
            {
                // The entity class comes from the cached PropertySetTable for the type, so its
                // properties correspond to that type's columns.
                var entity = CacheFactory.Get<PropertySetTable>(tid).CreateEntity();
                entity.CancelState();

                // A positive Id marks the entity as existing and sets its primary key; with Id 0
                // the entity is left in its new state.
                if (id > 0)
                {
                    entity.IsNew = false;
                    entity.GetPrimaryKeyProperty().SetValue(entity, id);
                }

                foreach (var key in brToSave.Keys)
                {
                    if (key != "TypeId")
                    {
                        // Row keys with no matching entity property, and properties marked
                        // NotMapped, are skipped without error.
                        var pi = entity.GetType().GetCachedProperty(key);
                        // don't set the type id (its always primary type id, and its never specified with the type specified)
                        if (pi != null)
                        {
                            if (pi.GetCustomAttr<System.ComponentModel.DataAnnotations.Schema.NotMappedAttribute>() == null)
                            {
                                pi.Set(entity, brToSave[key]);

                                if (pi.IsForeignKey())
                                {
                                    // foreign key was re-set, therefore also set the related subtype values
                                    var value = pi.GetValue(entity);
                                    // Only when the foreign key ends up as an Int32 0 are the
                                    // related columns copied too. For "P15_Supplier" the regex
                                    // yields 15, and each entity property whose name starts with
                                    // "P15x" is filled from the row if the row has that column.
                                    if (0.Equals(value))
                                    {
                                        // extract property id
                                        var rx = new Regex("^P(?<id>\\d+)_");
                                        var propid = int.Parse(rx.Match(pi.Name).Groups["id"].Value);
                                        foreach (var t in entity.GetType().GetProperties().Where(x => x.Name.StartsWith("P" + propid + "x", StringComparison.InvariantCultureIgnoreCase)))
                                        {
                                            if (brToSave.ContainsKey(t.Name))
                                            {
                                                t.Set(entity, brToSave[t.Name]);
                                            }
                                        }     
                                    }
                                }                            
                            }
                        }
                    }
                }

                // Save runs only after every column has been copied, so the entity is persisted
                // with all row values set.
                entity.Save();

                // The primary key is read back after saving and cast to int, so a newly inserted
                // entity reports its generated id.
                id = (int)entity.GetPrimaryKey();


                // Improve the supplied row by ensuring that the Id is set to reflect the saved item.
                toSave["Id"] = id;
            }
            else
            {
                throw new InvalidOperationException("Type id was not set");
            }

            // Reaching this line means the save completed; failures surface as exceptions rather
            // than a false return.
            return true;
        }

        /// <summary>
        /// Insert and update both go through the upsert, chosen by whether the row's Id is
        /// positive; no Validate call precedes it here.
        /// </summary>
        public static bool UpdateProduct(BO.BindingRow editedProduct)
        {
            return UpsertTypedBusinessEntity(editedProduct);
        }

        /// <summary>
        /// Returns the service's integer result unchanged.
        /// </summary>
        public static int DeleteProduct(int ProductId)
        {
            return svc.DeleteProduct(ProductId);
        }

        /// <summary>
        /// A row with Id 0 is treated as new and goes through InsertNewLocation, including its
        /// location-count limit check.
        /// </summary>
        public static bool UpdateLocation(BindingRow editedLocation)
        {
            if (editedLocation.GetIntOrZero("Id") == 0)
            {
                return InsertNewLocation(editedLocation);
            }

            // Validation runs only when the row carries property metadata; rows without it are
            // sent to the service unvalidated.
            if (editedLocation.Properties != null)
            {
                try
                {
                    editedLocation.Validate(false);
                }
                catch (Exception ex)
                {
                    throw new OperationCanceledException("Validation failed, update canceled\r\n" + ex.Message);
                }
            }

            return svc.UpdateLocation(editedLocation);
        }

        /// <summary>
        /// Goes straight to the service, without the new-row routing, validation or location limit
        /// used by UpdateLocation.
        /// </summary>
        public static bool SystemUpdateLocation(BindingRow editedLocation)
        {
            return svc.UpdateLocation(editedLocation);
        }

        /// <summary>
        /// Both the old and the new row are passed to the service, which returns the integer
        /// result.
        /// </summary>
        public static int UpdateItem(BO.BindingRow oldValue, BO.BindingRow newValue)
        {
            return svc.UpdateItem(oldValue, newValue);
        }
        /// <summary>
        /// This overload always asks the service to load validators; GetPropertiesFromData uses the
        /// other overload with false.
        /// </summary>
        public static BO.Property GetPropertyById(int PropertyId)
        {
            return svc.GetPropertyById(PropertyId, true);
        }
        public static BO.Property GetPropertyById(int PropertyId, bool LoadValidators)
        {
            return svc.GetPropertyById(PropertyId, LoadValidators);
        }


        /// <summary>
        /// Collects the ids of the property sets whose properties may appear in the row, used to
        /// filter metadata in GetMetaDataFromData.
        /// </summary>
        public static HashSet<int> GetPropertyOwners(BindingRow row)
        {
            var typeIds = new HashSet<int>();
            // A row with ItemId, ProductTypeId and LocationTypeId is treated as an item-location
            // row and draws on four sets; any other row uses only its TypeId.
            if (row.ContainsKey("ItemId") && row.ContainsKey("ProductTypeId") && row.ContainsKey("LocationTypeId"))
            {
                typeIds.Add(GetPropertySetId("ItemLocation", ps_type.ItemLocation));
                typeIds.Add(GetPropertySetId("Item", ps_type.UserDefined));
                typeIds.Add(row.GetIntOrZero("ProductTypeId"));
                typeIds.Add(row.GetIntOrZero("LocationTypeId"));
            }
            else
            {
                typeIds.Add(row.GetIntOrZero("TypeId"));
            }

            // The loop runs over a snapshot because base ids are added to the set while iterating;
            // only the direct ids' BaseTypes are visited, and duplicates collapse in the HashSet.
            foreach (var id in typeIds.ToList())
            {
                foreach (var baseId in (BL.PropertySets.Get(id).BaseTypes ?? Enumerable.Empty<BO.PropertySet>()).Select(x => x.Id))
                {
                    typeIds.Add(baseId);
                }
            }

            return typeIds;
        }

        /// <summary>
        /// Rebuilds a PropertySet describing each column of the row, using the column name to
        /// choose the property type.
        /// </summary>
        public static BO.PropertySet GetMetaDataFromData(BindingRow row, int propertySetId)
        {
            HashSet<int> typeIds = null;

            var metadata = new BO.PropertySet();
            var PropertyId = 0;
            string PropertyName = null;
            var PropertyIdInner = 0;
            BO.Property prop = null;
            BO.Property orgProp = null;

            // Item-location rows are recognised by their key columns and always get the
            // ItemLocation set's id and name, whatever propertySetId says.
            if (row.ContainsKey("ItemId") && row.ContainsKey("ProductTypeId") && row.ContainsKey("LocationTypeId"))
            {
                metadata.Id = GetPropertySetId("ItemLocation", ps_type.ItemLocation);
                metadata.Name = "ItemLocation";
                // by value relationships are [Item], [Location], [Product]...
                typeIds = GetPropertyOwners(row);
            }
            else if (propertySetId > 0)
            {
                var propertySet = BL.PropertySets.Get(propertySetId);
                metadata.Id = propertySet.Id;
                metadata.Name = propertySet.Name;
                metadata.NameFormula = propertySet.NameFormula;
                metadata.RowValidationCondition = propertySet.RowValidationCondition;
                typeIds = GetPropertyOwners(row);
            }
            else
            {
                // With no owner ids, the filter at the end of the loop is skipped and every
                // recognised property is kept.
                typeIds = new HashSet<int>();
            }

            foreach (var key in row.Keys)
            {
                // The id columns are matched case-insensitively via ToLower, while IsLocked,
                // IgnoreQuantity and IgnoreOnExport must match exactly.
                if (key.ToLower().In(new[] { "id", "itemid", "producttypeid", "locationid", "productid", "producttypeid", "typeid" }))
                {
                    prop = metadata.AddProperty(key, KnownTypes.Int32);
                    prop.DBColumnName = key;
                }
                else if (key == "IsLocked")
                {
                    prop = metadata.AddProperty(key, KnownTypes.Boolean);
                    prop.DBColumnName = key;
                }
                else if (key == "IgnoreQuantity")
                {
                    prop = metadata.AddProperty(key, KnownTypes.Boolean);
                    prop.DBColumnName = key;
                }
                else if (key == "IgnoreOnExport")
                {
                    prop = metadata.AddProperty(key, KnownTypes.Boolean);
                    prop.DBColumnName = key;
                }
                else if (BO.Property.ExtractIdAndName(key, ref PropertyId, ref PropertyName, ref PropertyIdInner))
                {
                    // Loads the property with validators; an unknown id still produces a column,
                    // typed as String.
                    orgProp = GetPropertyById(PropertyId);
                    if (orgProp == null)
                    {
                        prop = metadata.AddProperty(key, KnownTypes.String);
                        prop.DBColumnName = key;
                        continue;
                    }
                    if (orgProp.IsPropertySet && PropertyIdInner == 0 && !PropertyName.Eq(orgProp.Name))
                    {
                        //if the property is a propertyset but the name doesn't match, we have found a property set column.
                        //Don't add this, we just want the id columns.
                        continue;
                    }
                    // The clone keeps changes such as the inner property off the object returned
                    // by GetPropertyById.
                    prop = orgProp.Clone();
                    if (PropertyIdInner > 0)
                    {
                        var innerProp = GetPropertyById(PropertyIdInner);
                        if (innerProp != null)
                        {
                            prop.InnerProperty = innerProp.Clone();
                        }
                    }
                    //defined properties in dataset filtering to reduce metadata.
                    if (typeIds.Any())
                    {
                        // A property is kept only when its owning set, or its inner property's
                        // owning set if one exists, is among the owner ids.
                        if (!typeIds.Contains((prop.InnerProperty ?? prop).ParentPropertySetId))
                        {
                            continue;
                        }
                    }
                    metadata.AddProperty(prop);
                }
                else
                {
                    prop = metadata.AddProperty(key, KnownTypes.String);
                    prop.DBColumnName = key;
                }
            }

            return metadata;
        }


        /// <summary>
        /// Calls the main overload with propertySetId 0, so only item-location rows get owner
        /// filtering.
        /// </summary>
        public static BO.PropertySet GetMetaDataFromData(BindingRow row)
        {
            return GetMetaDataFromData(row, 0);
        }

        /// <summary>
        /// Forwards the table name and id to the service.
        /// </summary>
        public static void DeleteRow(string table, int id)
        {
            svc.DeleteRow(table, id);
        }

        public static async Task<bool> TrySaveAsync(DataTable dataTable, BO.PropertySet propertySet, bool allOrNothing)
        {
            // GetChanges returns null when the table has no pending changes, in which case nothing
            // is sent and true is returned.
            var toSave = dataTable.GetChanges();
            if (toSave != null)
            {
                // The service call runs on a thread-pool task so the caller's thread is not
                // blocked while saving.
                var saveResult = await Task.Run(() =>
                {
                    return svc.TrySave(toSave, propertySet, allOrNothing);
                });
                // When allOrNothing is set and the save fails, nothing is merged and the caller's
                // table keeps its pending changes.
                if (saveResult || !allOrNothing)
                {
                    //it is possible that the save reported false as an overall result, but partially worked
                    //we must thus merge the results back
                    DataUtils.MergeAfterSave(dataTable, toSave);
                }
                return saveResult;
            }
            return true;
        }

        /// <summary>
        /// Returns the service's Entity Framework DbContext.
        /// </summary>
        public static System.Data.Entity.DbContext GetDbContext()
        {
            return svc.GetDbContext();
        }

        /// <summary>
        /// The lookup-table methods each forward their id or table to the service and return what
        /// it returns.
        /// </summary>
        public static LookupTable GetLookupTable(int lookupTableId)
        {
            return svc.GetLookupTable(lookupTableId);
        }

        public static ExtendedDataTable GetLookupTableItems(int lookupTableId)
        {
            return svc.GetLookupTableItems(lookupTableId);
        }

        /// <summary>
        /// The caller gets back the table the service returns from the update.
        /// </summary>
        public static LookupTable UpdateLookupTable(LookupTable lookupTable)
        {
            return svc.UpdateLookupTable(lookupTable);
        }

        /// <summary>
        /// Forwards the model validation request to the service.
        /// </summary>
        public static void ValidateDatabaseModel()
        {
            svc.ValidateDatabaseModel();
        }

        /// <summary>
        /// Forwards the table name to the service so its cached data for that table is invalidated.
        /// </summary>
        public static void InvalidateCachedTable(string tableName)
        {
            svc.InvalidateCachedTable(tableName);
        }
    }
}
