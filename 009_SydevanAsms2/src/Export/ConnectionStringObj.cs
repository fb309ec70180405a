/*
 * Holds a SQL Server connection as separate server, database and credential fields that can be
 * edited and validated, and converts between those fields and a connection string. Parse fills a
 * new instance from a string using SqlConnectionStringBuilder. ToString rebuilds a string from the
 * fields, passing each value through Quote.
 */
using Sydevan.Data.Business;
using System;
using System.Data.SqlClient;

namespace Sydevan.Asms2.Export
{
    public class ConnectionStringObj : BusinessEntity
    {
        static ConnectionStringObj()
        {
            Context.AddValidationRule<ConnectionStringObj>(x => x.Server, x => !string.IsNullOrWhiteSpace(x.Server), "Required field");
            Context.AddValidationRule<ConnectionStringObj>(x => x.Database, x => !string.IsNullOrWhiteSpace(x.Database), "Required field");
            // User name and password are required only when integrated security is off; the
            // visibility rules below hide both fields while it is on.
            Context.AddValidationRule<ConnectionStringObj>(x => x.UserName, x => x.IntegratedSecurity || !string.IsNullOrWhiteSpace(x.UserName), "Required field");
            Context.AddValidationRule<ConnectionStringObj>(x => x.Password, x => x.IntegratedSecurity || !string.IsNullOrWhiteSpace(x.Password), "Required field");

            Context.AddVisibilityRule<ConnectionStringObj>(x => x.UserName, x => !x.IntegratedSecurity);
            Context.AddVisibilityRule<ConnectionStringObj>(x => x.Password, x => !x.IntegratedSecurity);
        }

        public virtual string Server { get; set; }
        public virtual string Database { get; set; }
        public virtual bool IntegratedSecurity { get; set; }
        public virtual string UserName { get; set; }
        public virtual string Password { get; set; }

        public static ConnectionStringObj Parse(string connectionString)
        {
            // When the string is null, blank or cannot be parsed, the fields stay unset and this
            // empty instance is returned, because any exception from the builder is swallowed.
            ConnectionStringObj result = Context.Create<ConnectionStringObj>();
            try
            {
                if (!string.IsNullOrWhiteSpace(connectionString))
                {
                    var ob = new SqlConnectionStringBuilder(connectionString);
                    result.Server = ob.DataSource;
                    result.Database = ob.InitialCatalog;
                    result.IntegratedSecurity = ob.IntegratedSecurity;
                    result.UserName = ob.UserID;
                    result.Password = ob.Password;
                }
            }
            catch (Exception) { }

            return result;
        }

        public override string ToString()
        {
            // Without a server there is nothing to connect to, so null is returned instead of a
            // partial string.
            if (string.IsNullOrWhiteSpace(this.Server))
                return null;

            // Example: server "srv", database "db" and integrated security on give
            // "Server=srv;Database=db;Integrated Security=True".
            var s = $"Server={Quote(this.Server)};Database={Quote(this.Database)};";
            if (this.IntegratedSecurity)
                s += "Integrated Security=True";
            else
                s += $"User Id={Quote(this.UserName)};Password={Quote(this.Password)}";

            return s;
        }

        private static string Quote(string value)
        {
            // A value is returned as is when it is empty, or when it has no ';', '=' or quote
            // character and no leading or trailing whitespace. Any other value is wrapped in
            // double quotes, with inner double quotes doubled, so a;b becomes "a;b".
            if (string.IsNullOrEmpty(value) || (value.IndexOfAny(new[] { ';', '=', '"', '\'' }) < 0 && value.Trim() == value))
                return value;
            return "\"" + value.Replace("\"", "\"\"") + "\"";
        }
    }
}
