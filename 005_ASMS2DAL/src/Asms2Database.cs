/*
 * Entity Framework context for the ASMS2 database that also holds static helpers for raw SQL. A
 * single shared instance, Default, is built in the static constructor, and DAL_Audit adds and
 * saves audit entries through it; its SaveChanges override detaches audit entries once they are
 * saved. Each static helper creates its own short-lived context, opens the connection, runs one
 * command and disposes the context, so the helpers never touch Default's change tracker. The
 * lookup helpers share one shape: a single Int32 parameter, ExecuteScalar, and null when no row or
 * a NULL column comes back.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Data;

using System.Data.SqlClient;
using System.Collections.Generic;
using ASMS2.BO;
using ASMS2.Common;
using ASMS2.BO.EF;
using System.Data.Entity;
using ASMS2.BO.Generic;




namespace ASMS2.DAL
{
    public class Asms2Database : System.Data.Entity.DbContext
    {

        public Asms2Database() : base(ASMS2.Common.ConfigManager.ConnectionStringASMS2)
        {

        }

        static Asms2Database()
        {
            // Default is created once per AppDomain, when the type is first used, and lives as
            // long as the process. Anything added to it stays in its change tracker until it is
            // saved and detached, or detached explicitly.
            Default = new Asms2Database();

            // Referencing SqlProviderServices makes EntityFramework.SqlServer a compile-time
            // dependency, so it is copied with the build output and the SQL Server provider can be
            // loaded; the variable is never read.
            var ensureDLLIsCopied =
                  typeof(System.Data.Entity.SqlServer.SqlProviderServices);

            // With the null initializer, EF does not create, migrate or check the schema, so the
            // database must already match the mapped entities. EF initializes on first use of a
            // context, not at construction, so registering it after Default is created still
            // covers Default.
            Database.SetInitializer<Asms2Database>(new NullDatabaseInitializer<Asms2Database>());

        }

        public static readonly Asms2Database Default;

        public override int SaveChanges()
        {
            var result = base.SaveChanges();
            // Audit rows are detached only on the shared context, so saved AuditEntry objects do
            // not accumulate in a tracker that lives for the whole process. DAL_Audit.Relate
            // attaches a child again when it needs to update it.
            if (ReferenceEquals(this, Default))
            {
                // ToList takes a snapshot, because setting State changes the tracker's entries
                // while they are being enumerated.
                foreach (var entry in ChangeTracker.Entries<ASMS2.BO.EF.AuditEntry>().ToList())
                {
                    entry.State = System.Data.Entity.EntityState.Detached;
                }
            }
            return result;
        }



        public DbSet<Sydevan.Asms2.LookupTable> LookupTables { get; set; }
        public DbSet<ASMS2.BO.EF.Scanner> Scanners { get; set; }

        public DbSet<ASMS2.BO.EF.AuditEntry> AuditEntries { get; set; }
        public DbSet<ASMS2.BO.EF.EntityProductType> ProductTypes { get; set; }
        public DbSet<ASMS2.BO.EF.EntityLocation> Locations { get; set; }

        /// <summary>
        /// Runs sqlStatement exactly as given, with no parameters, so the caller supplies the
        /// complete text; SqlDataAdapter fills the rows into an ExtendedDataTable.
        /// </summary>
        public static ASMS2.BO.Generic.ExtendedDataTable GetTable(string sqlStatement)
        {

            using (var db = new Asms2Database())
            {
                // The connection is opened here and released when db is disposed; Fill finds it
                // already open and leaves it open.
                db.Database.Connection.Open();

                using (var cmd = db.Database.Connection.CreateCommand())
                {
                    cmd.CommandText = sqlStatement;

                    ExtendedDataTable dt = new ExtendedDataTable();

                    using (var da = new System.Data.SqlClient.SqlDataAdapter())
                    {

                        // The cast only succeeds while the context's provider is SqlClient; any
                        // other connection type would make the cast throw InvalidCastException.
                        da.SelectCommand = (System.Data.SqlClient.SqlCommand)cmd;

                        da.Fill(dt);
                    }

                    return dt;
                }

            }
        }

        public static int ExecuteNonQuery(
                          string sql
                        , Dictionary<string, object> parameters
                        )
        {

            using (var db = new Asms2Database())
            {
                db.Database.Connection.Open();
                var cmd = db.Database.Connection.CreateCommand();
                cmd.CommandText = sql;
                // A null or empty dictionary runs the statement without parameters. Keys become
                // parameter names verbatim, so they must match the placeholders in sql, for
                // example key "@id" for "where Id=@id".
                if (parameters != null && parameters.Count > 0)
                {
                    foreach (var param in parameters.Keys)
                    {
                        var dbParm = cmd.CreateParameter();
                        dbParm.ParameterName = param;

                        dbParm.Value = parameters[param];
                        cmd.Parameters.Add(dbParm);
                    }
                }

                // Returns the ADO.NET affected-row count, which is -1 for statements that report
                // none.
                return cmd.ExecuteNonQuery();

            }
        }

        public static int? GetProductTypeIdByProductId(int ProductId)
        {
            using (var db = new Asms2Database())
            {
                db.Database.Connection.Open();
                var cmd = db.Database.Connection.CreateCommand();
                cmd.CommandText =
                      "select TypeId from view_product where Id=@ProductId";


                var dbParm = cmd.CreateParameter();
                dbParm.ParameterName = "@ProductId";
                dbParm.Value = ProductId;
                dbParm.DbType = DbType.Int32;
                cmd.Parameters.Add(dbParm);

                var oRet = cmd.ExecuteScalar();

                // ExecuteScalar reads only the first column of the first row. It gives null when
                // no row matches and DBNull.Value when the value is NULL, so both checks are
                // needed to map either case to null.
                if (oRet == null || oRet == DBNull.Value)
                {
                    return null;
                }
                else
                {

                    // Convert.ToInt32 accepts any numeric type the column comes back as, such as a
                    // boxed Int16 from a smallint, where a direct (int) cast of the object would
                    // throw.
                    return Convert.ToInt32(oRet);
                }

            }

        }
        public static int? GetProductIdByItemId(int ItemId)
        {
            using (var db = new Asms2Database())
            {
                db.Database.Connection.Open();
                var cmd = db.Database.Connection.CreateCommand();
                cmd.CommandText =
                      "select ProductId from View_Item where Id=@ItemId";


                var dbParm = cmd.CreateParameter();
                dbParm.ParameterName = "@ItemId";
                dbParm.Value = ItemId;
                dbParm.DbType = DbType.Int32;
                cmd.Parameters.Add(dbParm);

                var oRet = cmd.ExecuteScalar();

                if (oRet == null || oRet == DBNull.Value)
                {
                    return null;
                }
                else
                {

                    return Convert.ToInt32(oRet);
                }

            }

        }
        /// <summary>
        /// The argument is matched against view_product.Id, and the Name column is returned as
        /// text.
        /// </summary>
        public static string GetProductNameByItemId(int ProductId)
        {
            using (var db = new Asms2Database())
            {
                db.Database.Connection.Open();
                var cmd = db.Database.Connection.CreateCommand();
                cmd.CommandText =
                      "select Name from view_product where Id=@ProductId";


                var dbParm = cmd.CreateParameter();
                dbParm.ParameterName = "@ProductId";
                dbParm.Value = ProductId;
                dbParm.DbType = DbType.Int32;
                cmd.Parameters.Add(dbParm);

                var oRet = cmd.ExecuteScalar();

                if (oRet == null || oRet == DBNull.Value)
                {
                    return null;
                }
                else
                {
                    return oRet.ToString();
                }

            }

        }
        public static string GetLocationNameByLocationId(int LocationId)
        {
            using (var db = new Asms2Database())
            {
                db.Database.Connection.Open();
                var cmd = db.Database.Connection.CreateCommand();
                cmd.CommandText =
                      "select Name from view_location where Id=@LocationId";


                var dbParm = cmd.CreateParameter();
                dbParm.ParameterName = "@LocationId";
                dbParm.Value = LocationId;
                dbParm.DbType = DbType.Int32;
                cmd.Parameters.Add(dbParm);

                var oRet = cmd.ExecuteScalar();

                if (oRet == null || oRet == DBNull.Value)
                {
                    return null;
                }
                else
                {
                    return oRet.ToString();
                }

            }

        }

        /// <summary>
        /// Reads Name from the Project table rather than from a view.
        /// </summary>
        public static string GetOrderNameByOrderId(int OrderId)
        {
            using (var db = new Asms2Database())
            {
                db.Database.Connection.Open();
                var cmd = db.Database.Connection.CreateCommand();
                cmd.CommandText =
                      "select Name from Project where Id=@OrderId";


                var dbParm = cmd.CreateParameter();
                dbParm.ParameterName = "@OrderId";
                dbParm.Value = OrderId;
                dbParm.DbType = DbType.Int32;
                cmd.Parameters.Add(dbParm);

                var oRet = cmd.ExecuteScalar();

                if (oRet == null || oRet == DBNull.Value)
                {
                    return null;
                }
                else
                {
                    return oRet.ToString();
                }

            }

        }

    }

}
