using System;
using System.Linq;
using Microsoft.SqlServer.Management.Smo;
using ASMS2.Common;
using Index = Microsoft.SqlServer.Management.Smo.Index;

namespace ASMS2.DAL
{
    /// <summary>
    /// Wraps one SMO table of the given schema and name; IsNew stays true until the first column is
    /// added, because SQL Server cannot create a table with no columns.
    /// </summary>
    public class TableHelper
    {
        #region Variables

        private Database sqlDB;
        public bool IsNew { get; private set; }
        public const string prefix_fk = "FK_";
        public const string prefix_pk = "PK_";
        public const string prefix_idx = "IDX_";
        public const string def_now = "DefaultNow";
        #endregion

        #region Properties
        public string SchemaName { get; set; }
        public string TableName { get; set; }
        public Table t { get; private set; }
        #endregion

        #region Constructors

        public TableHelper(Database sqlDB, string tablename, string schemaname)
        {
            SchemaName = schemaname;
            TableName = tablename;
            this.sqlDB = sqlDB;
            // Define a Table object variable by supplying the parent database and the name arguments in the constructor.
            if (sqlDB.Tables.Contains(tablename, schemaname))
            {
                // An existing table is reused as is, so every Add method below has to cope with
                // objects that are already there.
                t = sqlDB.Tables[tablename, schemaname];
                IsNew = false;
            }
            else
            {
                IsNew = true;
                t = new Table(sqlDB, tablename, schemaname);
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Adds an identity column "Id" (seed 1, step 1, not null) and, when bPK is set, makes it
        /// the clustered primary key.
        /// </summary>
        public Column AddColumnID(bool bPK = true)
        {
            var c = new Column(t, "Id", DataType.Int);
            c.Identity = true;
            c.IdentitySeed = 1;
            c.IdentityIncrement = 1;
            c.Nullable = false;
            var n = AddColumn(c);
            if (bPK && n != null)
            {
                AddPK("Id");
            }
            return n;
        }
        /// <summary>
        /// The foreign key is built only when the column could be added or found; with no refcol it
        /// references "Id" of reftablename in this helper's own schema.
        /// </summary>
        public Column AddFKId(string name, string reftablename, string refcol = null)
        {
            var c = AddColumn(name, DataType.Int);
            if (c != null)
            {
                AddFK(name, reftablename, SchemaName, string.IsNullOrEmpty(refcol) ? "Id" : refcol);
            }
            return c;
        }
        public Column AddEditID(bool bFK = true)
        {
            if (bFK)
                return AddFKId("EditId", "DBEdit", null);
            return AddColumn("EditId", DataType.Int);
        }
        public Column AddColumnName(bool bNullable)
        {
            return AddColumn("Name", DataType.SysName, bNullable);
        }

        /// <summary>
        /// Aligns an existing column with nc; it returns false when the change could not be
        /// applied, otherwise true.
        /// </summary>
        public bool AlterColumn(Column c, Column nc)
        {
            var changed = false;
            try
            {
                if (c.DataType != nc.DataType)
                {
                    // Types with the same name can still differ in size; only a decimal scale or a
                    // char length difference counts as a change here.
                    if (c.DataType.ToString() == nc.DataType.ToString())
                    {
                        // check if the scale (number of decimals) are equal
                        if (c.DataType.SqlDataType == SqlDataType.Decimal && c.DataType.NumericScale != nc.DataType.NumericScale)
                        {
                            changed = true;
                        }
                        // check if the length is equal
                        if (c.DataType.ToString().IndexOf("char") >= 0 && c.DataType.MaximumLength != nc.DataType.MaximumLength)
                        {
                            changed = true;
                        }
                    }
                    else
                    {
                        changed = true;
                    }
                }
                try
                {
                    if (c.Nullable != nc.Nullable)
                    {
                        // The nullability change is only staged on the SMO object; it reaches the
                        // server only through the Alter call below.
                        c.Nullable = nc.Nullable;
                        changed = true;
                    }
                }
                catch (Exception) { }
                if (changed)
                {
                    // Type and nullability are written together in one Alter, so a column that
                    // changed in both needs a single round trip.
                    c.DataType = nc.DataType;
                    c.Alter();
                }
            }
            catch (Exception) { return false; }
            return true;
        }

        /// <summary>
        /// adds the column c (if not already existing), and returns the added column or the existing column
        /// </summary>
        /// <param name="c">the columns to add</param>
        /// <returns>the added column or if exists already, the existing column</returns>
        public Column AddColumn(Column c)
        {
            // The first column of a new table creates the whole table, and later columns go
            // through the existing-table branch.
            if (IsNew)
            {
                t.Columns.Add(c);
                t.Create();
                IsNew = false;
            }
            else
            {
                if (t.Columns.Contains(c.Name))
                {
                    // already exists, align its definition
                    var oc = t.Columns[c.Name];
                    if (!AlterColumn(oc, c))
                        return null;
                    return oc;
                }
                else if (c.Parent == null)
                {
                    t.Columns.Add(c);
                    t.Alter();
                }
                else
                {
                    c.Create();
                }
            }

            return c;
        }

        public Column AddColumn(string name, DataType dt, bool bNullable = true)
        {
            var c = new Column(t, name, dt);
            c.Nullable = bNullable;
            return AddColumn(c);
        }

        /// <summary>
        /// retrieves a foreign key that matches by column and table ad schema, otherwise returns null
        /// </summary>
        public ForeignKey GetFK(ForeignKey fk)
        {
            // Matching goes by ordered column names and referenced table and schema, ignoring
            // case, not by key name, so a key created under another name is still found.
            return t.ForeignKeys.Cast<ForeignKey>().FirstOrDefault(
                x => (x.Parent == t &&
                x.Columns.Cast<ForeignKeyColumn>().Select(k => k.Name).SequenceEqual(fk.Columns.Cast<ForeignKeyColumn>().Select(k => k.Name))
                && x.ReferencedTable.EqualsNoCase(fk.ReferencedTable) && x.ReferencedTableSchema.EqualsNoCase(fk.ReferencedTableSchema)));
        }

        public ForeignKey AddFK(ForeignKey fk)
        {
            var f = GetFK(fk);
            if (f != null)
            {
                // An equal key found under another name is renamed rather than duplicated.
                if (f.Name != fk.Name)
                    f.Rename(fk.Name);
                return f;
            }
            if (fk.Parent == null)
                fk.Parent = t;
            fk.Create();
            return fk;
        }

        /// <summary>
        /// adds a foreign key, if bCascade then delete and update are cascade
        /// </summary>
        public ForeignKey AddFK(string colname, string reftable, string refschema, string refcol, bool bChecked = true, bool bCascade = false)
        {
            // Define a ForeignKey object variable by supplying the parent table and name arguments in the constructor.
            var fname = prefix_fk + SchemaName + "_" + TableName + "_" + colname;
            var fk = new ForeignKey(t, fname);

            // Add the referencing column and the referenced column to the foreign key.
            var fkc = new ForeignKeyColumn(fk, colname, refcol);
            fk.Columns.Add(fkc);

            // Specify the referenced (primary key) table for the foreign key.
            fk.ReferencedTable = reftable;
            fk.ReferencedTableSchema = refschema;
            fk.IsChecked = bChecked;

            if (bCascade)
            {
                fk.UpdateAction = ForeignKeyAction.Cascade;
                fk.DeleteAction = ForeignKeyAction.Cascade;
            }

            return AddFK(fk);
        }

        /// <summary>
        /// adds a primary key on column name colname1
        /// </summary>
        /// <param name="colname1"></param>
        /// <returns></returns>
        public Index AddPK(string colname1)
        {
            return AddIndex(colname1, false, null, false, true, true);
        }

        public bool IsPrimaryIndex(Index idx)
        {
            return idx.IndexKeyType == IndexKeyType.DriPrimaryKey;
        }

        public Index PrimaryIndex
        {
            get
            {
                foreach (Index idx in t.Indexes)
                {
                    if (IsPrimaryIndex(idx))
                        return idx;
                }
                return null;
            }
        }
        /// <summary>
        /// An index of the same name, or any primary key when idx is primary, is returned instead
        /// of being created, because a table can hold only one primary key.
        /// </summary>
        public Index AddIndex(Index idx)
        {
            if (t.Indexes.Contains(idx.Name))
            {
                return t.Indexes[idx.Name];
            }
            if (idx.Parent == null)
                idx.Parent = t;
            if (IsPrimaryIndex(idx))
            {
                var idxP = PrimaryIndex;
                if (idxP != null)
                {
                    return idxP;
                }
            }
            idx.Create();
            return idx;
        }

        /// <summary>
        /// adds an index, if idx already exists, returns it
        /// </summary>
        public Index AddIndex(string colname1, bool bDescending1, string colname2, bool bDescending2, bool bClustered, bool bIsPrimary)
        {
            // The name depends only on schema and table, so a second non-primary index on the same
            // table gets the name of the first and the first is returned.
            var idxname = (bIsPrimary ? prefix_pk : prefix_idx) + SchemaName + "." + TableName;
            var idx = new Index(t, idxname);
            idx.IsClustered = bClustered;
            // Every index made here is unique, including secondary ones.
            idx.IsUnique = true;
            if (!string.IsNullOrEmpty(colname1))
                idx.IndexedColumns.Add(new IndexedColumn(idx, colname1, bDescending1));
            if (!string.IsNullOrEmpty(colname2))
                idx.IndexedColumns.Add(new IndexedColumn(idx, colname2, bDescending2));
            if (bIsPrimary)
                idx.IndexKeyType = IndexKeyType.DriPrimaryKey;
            return AddIndex(idx);
        }

        #endregion

    }
}
