/*
 * Builds the list of column mappings for one import: for each writable target property of the
 * header's entity type, or of a lookup table item, it creates an ImportMapping whose source
 * expression comes from the saved profile or, for a new profile, is guessed from source columns or
 * parameters by name suffix. AvailableColumns and AvailableColumnsWithDataType list the names an
 * expression may use: FileName, source columns, parameters, prototype properties when a
 * PrototypeId parameter exists, and Existing properties when updates are allowed. Each
 * ImportMapping checks its expression by evaluating it with those names bound to null. Header must
 * be set, via Create, before any member that reads it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Linq.Expressions;
using Sydevan.Data.Metadata;
using Sydevan.Data.Business;
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;
using System.Collections.ObjectModel;
using Sydevan.Asms2.ImportExport;
using System.Reflection;
using Sydevan.Data;
using Sydevan.Data.Dynamic;

namespace Sydevan.Asms2.Import {

    public class ImportMappings : BusinessEntity {

        public ImportMappings() {
        }
        static ImportMappings() {
            // The rule passes only if some mapping has a non-blank source; an empty list fails
            // because Any returns false.
            Context.AddValidationRule<ImportMappings>(x => x.Mappings, x => x.Mappings.Any(y => !string.IsNullOrWhiteSpace(y.SourceColumn)), "Please define at least one mapping");
        }

        [Browsable(false)]
        [JsonIgnore]
        public ImportHeader Header { get; set; }

        /// <summary>
        /// Built through Context like other business entities, then given the header that every
        /// other member of this class reads.
        /// </summary>
        public static ImportMappings Create(ImportHeader header) {
            var ret = Context.Create<ImportMappings>();
            ret.Header = header;
            return ret;
        }

        [Browsable(false)]
        public IEnumerable<string> AvailableColumns {
            get {
                IEnumerable<string> ret = Enumerable.Empty<string>();
                // FileName is offered even when there are no source columns, parameters or update
                // names.
                ret = ret.Concat(new string[] {
                    "FileName"
                });

                if(Header.SourceColumns != null) {
                    ret = ret.Concat(Header.SourceColumns.Select(x => x.Name));
                }

                if(Header.HasParameters) {
                    ret = ret.Concat(Header.Parameters.Parameters.Select(x => x.Name));

                    // If there's a PrototypeId parameter as well
                    // Add all properties from the prototype

                    if(Header.Parameters.Parameters.Any(x => x.Name == "PrototypeId")) {
                        // The parameter name check above is exact and case-sensitive, and each
                        // defined property is offered with a "Prototype." prefix, so Serial
                        // becomes "Prototype.Serial".
                        var protoProps =
                            PropertySetTable
                            .GetDefinedProperties(Header.EntityType)
                            .Select(x => $"Prototype.{x}")
                            ;

                        ret = ret.Concat(protoProps);
                    }
                }

                // With updates allowed, an expression can read the matched existing record whole
                // ("Existing") or per property ("Existing.Serial").
                if(Header.AllowUpdate) {
                    var existingProps = PropertySetTable
                        .GetDefinedProperties(Header.EntityType)
                        .Select(x => "Existing." + x)
                        ;

                    ret = ret
                        .Concat(existingProps)
                        .Concat(new string[] {
                                    "Existing"
                        });
                }

                // Concat keeps duplicates and the final sort is alphabetical, so FileName is not
                // necessarily first; a source column also named FileName appears twice.
                return ret.OrderBy(x => x);
            }
        }
        [Browsable(false)]
        public Dictionary<string, Type> AvailableColumnsWithDataType {
            // Unlike AvailableColumns, this fills a Dictionary, so a source column, parameter or
            // prototype/existing name that appears twice is listed once, with the type of its
            // first source.
            get {
                var ret = new Dictionary<string, Type>();

                ret.Add("FileName", typeof(string));

                if(Header.SourceColumns != null) {
                    foreach(var col in Header.SourceColumns) {
                        // Type.GetType returns null for a type name it cannot resolve, so a value
                        // here may be null.
                        ret.TryAdd(col.Name, Type.GetType(col.DataType));
                    }
                }

                if(Header.HasParameters) {
                    foreach(var param in Header.Parameters.Parameters) {
                        ret.TryAdd(param.Name, Type.GetType(param.DataType));
                    }

                    // If there's a PrototypeId parameter as well
                    // Add all properties from the prototype

                    if(Header.Parameters.Parameters.Any(x => x.Name == "PrototypeId")) {
                        foreach(var colName in
                            PropertySetTable
                            .GetDefinedProperties(Header.EntityType)
                            .Select(x => $"Prototype.{x}")
                        ) {
                            // Prototype and existing values are typed object because their
                            // property types are not looked up here.
                            ret.TryAdd(colName, typeof(object));
                        }
                    }
                }

                if(Header.AllowUpdate) {
                    ret.TryAdd("Existing", typeof(object));

                    var existingProps = PropertySetTable
                        .GetDefinedProperties(Header.EntityType)
                        .Select(x => "Existing." + x)
                        ;

                    foreach(var prop in existingProps) {
                        ret.TryAdd(prop, typeof(object));
                    }
                }

                return ret;
            }
        }
        /// <summary>
        /// The value lives on the header's profile, so reads and writes pass straight through to
        /// it.
        /// </summary>
        public virtual string MatchExisting {
            get => Header.Profile.MatchExisting;
            set => Header.Profile.MatchExisting = value;
        }
        /// <summary>
        /// Cache for Mappings; it stays null until the first read and nothing in this class clears
        /// it, so later header changes do not rebuild the list.
        /// </summary>
        ReadOnlyCollection<ImportMapping> m_Mappings;
        public virtual ReadOnlyCollection<ImportMapping> Mappings {
            get {
                if(m_Mappings == null) {
                    var ml = new List<ImportMapping>();
                    // The read-only wrapper is a live view of ml, so the mappings added below show
                    // through m_Mappings.
                    m_Mappings = new ReadOnlyCollection<ImportMapping>(ml);

                    // The parsed id is used only in the lookup-table branch to find the table.
                    var eid = Metadata.ParseDataTypeId(Header.EntityType);

                    if(!Header.IsLookupTable) {

                        var ty = Metadata.ParseDataType(Header.EntityType);
                        var okprops = PropertySetTable.GetDefinedProperties(Header.EntityType).ToList();
                        // Only properties defined for the entity type are candidates, minus the
                        // _Code and _Label names; DeleteOnSave becomes a target only when updates
                        // are allowed.
                        okprops = okprops.Where(x => !x.EndsWith("_Code") && !x.EndsWith("_Label")).ToList();
                        if(Header.AllowUpdate)
                            okprops.Add("DeleteOnSave");
                        // True when a parameter is named like the prototype id column, ignoring
                        // case; it enables the prototype fallback below.
                        var protoMapReq = Header.HasParameters && Header.Parameters.Parameters.Any(x => x.Name.Equals(ImportExecution.PrototypeIdColumnName, StringComparison.InvariantCultureIgnoreCase));

                        foreach(var property in ty.GetProperties().Where(x => okprops.Contains(x.Name))) {
                            // Primary key properties get a mapping only when updates are allowed.
                            if(!Header.AllowUpdate && property.IsPrimaryKey())
                                continue;
                            // The saved expression is the first profile mapping whose Property
                            // equals this name ignoring case, or null if none does.
                            var src = Header.Profile.GetMappings().Where(x => property.Name.Equals(x.Property, StringComparison.InvariantCultureIgnoreCase)).Select(x => x.Expression).FirstOrDefault();
                            // Guessing runs only for a new profile with no saved mappings at all.
                            // A data source takes precedence, so parameters are tried only when
                            // there is none.
                            if(Header.Profile.IsNew && !Header.Profile.GetMappings().Any()) {
                                // NOTE: This logic must match the header format logic
                                if(string.IsNullOrWhiteSpace(src) && Header.HasDataSource) {
                                    // A column matches when the property name ends with it,
                                    // ignoring case, and only a single match is used: for
                                    // SerialNumber, columns "Number" and "SerialNumber" both
                                    // match, so nothing is guessed, while "Number" alone gives src
                                    // = "Number".
                                    var poscols = Header.SourceColumns.Where(x => property.Name.EndsWith(x.Name, StringComparison.InvariantCultureIgnoreCase)).ToList();
                                    if(poscols.Count == 1) {
                                        src = poscols.First().Name;
                                    }
                                }
                                else if(string.IsNullOrWhiteSpace(src) && Header.HasParameters) {

                                    var posparam = Header.Parameters.Parameters.Where(x => property.Name.EndsWith(x.Name, StringComparison.InvariantCultureIgnoreCase)).ToList();
                                    if(posparam.Count == 1) {
                                        src = posparam.First().Name;
                                    }
                                    else if(protoMapReq) {
                                        // No single parameter matched, so the value comes from the
                                        // prototype's property of the same name, except a custom
                                        // string property tied to a lookup table, which gets an
                                        // empty expression.
                                        var custprop = Asms2Property.GetCustomProperty(property.Name);

                                        // The upload logic is being used to link existing prototypes
                                        // to be detailed stock records
                                        // We scale back the root properties which are mostly for master/new lots/prototypes
                                        if(custprop != null
                                            && (custprop.LookupTableId != null)
                                            && property.PropertyType == typeof(string)) {
                                            src = "";
                                        }
                                        else {
                                            src = $"Prototype.{property.Name}";
                                        }
                                    }
                                }
                            }
                            // AvailableColumns returns a deferred query, so each mapping's Columns
                            // is enumerated afresh whenever its validation runs.
                            ml.Add(ImportMapping.Create(property.Name, DataTypes.GetValueType(property.PropertyType).FullName, src, AvailableColumns));
                        }
                        // Properties marked IncludeParent expose the writable properties of the
                        // referenced parent type as dotted targets, such as "Lot.Name"; these take
                        // only saved expressions, with no guessing, okprops filter or primary key
                        // rule.
                        foreach(var property in ty.GetProperties().Where(x => x.GetCustomAttr<IncludeParentAttribute>() != null)) {
                            var parentProperty = ty.GetCachedProperty(property.GetCustomAttr<IncludeParentAttribute>().Path, true);
                            foreach(var pProp in Context.GetRules(parentProperty.GetReference().PropertyType).GetWriteableProperties()) {
                                var pName = property.Name + "." + pProp.Name;
                                var src = Header.Profile.GetMappings().Where(x => pName.Equals(x.Property, StringComparison.InvariantCultureIgnoreCase)).Select(x => x.Expression).FirstOrDefault();
                                ml.Add(ImportMapping.Create(pName, DataTypes.GetValueType(pProp.PropertyType).FullName, src, AvailableColumns));
                            }
                        }
                    }
                    else {
                        // The table's HasCode and AllowTranslations flags decide which item
                        // columns are offered.
                        var lut = Asms2DbContext.GetThreadContext().Find<LookupTable>(eid);
                        foreach(var property in Context.GetPersistentType<LookupTableItem>().GetProperties()) {

                            // Label is always offered, Id and LookupTableId never, Code only if
                            // the table has codes, Translation_ columns only if translations are
                            // allowed, and any other property is left out.
                            var isOk = property.Name.Equals("Label", StringComparison.InvariantCultureIgnoreCase);
                            if(!isOk) {
                                if(property.Name.Equals("Id", StringComparison.InvariantCultureIgnoreCase))
                                    isOk = false;
                                else if(property.Name.Equals("LookupTableId", StringComparison.InvariantCultureIgnoreCase))
                                    isOk = false;
                                else if(property.Name.Equals("Code", StringComparison.InvariantCultureIgnoreCase) && lut.HasCode)
                                    isOk = true;
                                else if(property.Name.StartsWith("Translation_", StringComparison.InvariantCultureIgnoreCase) && lut.AllowTranslations)
                                    isOk = true;
                            }


                            if(isOk) {
                                var src = Header.Profile.GetMappings().Where(x => property.Name.Equals(x.Property, StringComparison.InvariantCultureIgnoreCase)).Select(x => x.Expression).FirstOrDefault();

                                // Unlike the entity branch, guessing here runs for any new
                                // profile, even one with saved mappings, but it only fills a blank
                                // source.
                                if(Header.Profile.IsNew) {
                                    // NOTE: This logic must match the header format logic
                                    if(string.IsNullOrWhiteSpace(src) && Header.HasDataSource) {
                                        var poscols = Header.SourceColumns.Where(x => property.Name.EndsWith(x.Name, StringComparison.InvariantCultureIgnoreCase)).ToList();
                                        if(poscols.Count == 1) {
                                            src = poscols.First().Name;
                                        }
                                    }
                                    else if(string.IsNullOrWhiteSpace(src) && Header.HasParameters) {

                                        // A parameter is tried only when there is no data source,
                                        // and there is no prototype fallback here.
                                        var posparam = Header.Parameters.Parameters.Where(x => property.Name.EndsWith(x.Name, StringComparison.InvariantCultureIgnoreCase)).ToList();
                                        if(posparam.Count == 1) {
                                            src = posparam.First().Name;
                                        }
                                    }
                                }

                                ml.Add(ImportMapping.Create(property.Name, DataTypes.GetValueType(property.PropertyType).FullName, src, AvailableColumns));
                            }
                        }
                    }

                }
                return m_Mappings;
            }
        }
    }
    /// <summary>
    /// One target property of an import with its source expression; the target name and type are
    /// read-only, and the source is edited as a text expression whose lookup comes from the
    /// parent's AvailableColumnsWithDataType.
    /// </summary>
    public class ImportMapping : BusinessEntity {
        [Display(Name = "resx:source")]
        [PropertyMetadata(Editor = PropertyEditor.TextExpression)]
        [Lookup("parent:AvailableColumnsWithDataType")]
        public virtual string SourceColumn { get; set; }

        [Display(Name = "resx:target")]
        [ReadOnly(true)]
        public virtual string TargetColumn { get; set; }


        [Display(Name = "resx:targetType")]
        [ReadOnly(true)]
        [Lookup(typeof(Metadata), nameof(Metadata.PrimitivesLookupItems))]
        public virtual string TargetType { get; set; }

        static ImportMapping() {
            Context.AddValidationRule<ImportMapping>(x => x.SourceColumn, x => x.ValidateSourceColumnExpression(),"Invalid Expression");
        }

        /// <summary>
        /// Every available name is bound to null, so only the expression's form and names are
        /// tested, not real values. Distinct is needed because AvailableColumns can repeat a name
        /// and ToDictionary throws on a duplicate key. The expression is valid unless the evaluator
        /// returns the InvalidExpression marker.
        /// </summary>
        bool ValidateSourceColumnExpression() {
            var parameters = Columns.Distinct().ToDictionary(x => x, x => (object)null);
            var value = Context.Evaluator(SourceColumn, parameters);
            return !Context.InvalidExpression.Equals(value);
        }
        /// <summary>
        /// Columns must be set here, since validation enumerates it.
        /// </summary>
        public static ImportMapping Create(string target,string type, string expression, IEnumerable<string> columns) {
            var ret = Context.Create<ImportMapping>();
            ret.TargetColumn = target;
            ret.TargetType = type;
            ret.SourceColumn = expression;
            ret.Columns = columns;
            return ret;
        }
        [Browsable(false)]
        public IEnumerable<string> Columns { get; set; }
    }
}
