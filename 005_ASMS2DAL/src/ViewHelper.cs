using Microsoft.SqlServer.Management.Smo;
using ASMS2.Common;

namespace ASMS2.DAL
{
    /// <summary>
    /// Wraps one SMO view; a new view gets its CREATE header here, and Update decides between
    /// create and alter.
    /// </summary>
    public class ViewHelper
    {
        #region Variables

        private Database sqlDB;
        public bool IsNew { get; private set; }
        #endregion

        #region Properties
        public string SchemaName { get; set; }
        public string ViewName { get; set; }
        public View v { get; private set; }
        #endregion

        #region Constructors
        /// <summary>
        /// retrieves or creates an sql view and sets the create header
        /// </summary>
        /// <param name="sqlDB"></param>
        /// <param name="viewname"></param>
        /// <param name="schemaname"></param>
        public ViewHelper(Database sqlDB, string viewname, string schemaname)
        {
            SchemaName = schemaname;
            ViewName = viewname;
            this.sqlDB = sqlDB;
            // Define a View object variable by supplying the parent database and the name arguments in the constructor.
            if (sqlDB.Views.Contains(viewname, schemaname))
            {
                v = sqlDB.Views[viewname, schemaname];
                IsNew = false;
            }
            else
            {
                v = new View(sqlDB, viewname, schemaname);
                v.TextHeader = "CREATE VIEW " + SQLString.SQLTableField(schemaname, viewname) + " AS ";
                IsNew = true;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// creates or alters view with viewheader+viewbody
        /// </summary>
        /// <param name="viewbody"></param>
        /// <returns></returns>
        public bool Update(string viewbody)
        {
            v.TextBody = viewbody;
            if (IsNew)
            {
                // The statement is logged before it runs, so a failing definition is still
                // recorded.
                ASMS2DAL.DBLogInfo(v.TextHeader + v.TextBody);
                v.Create();
                IsNew = false;
            }
            else
            { 
                // The logged ALTER text is built here only for the log; v.Alter applies the new
                // body itself.
                ASMS2DAL.DBLogInfo("ALTER VIEW " + SQLString.SQLTableField(SchemaName, ViewName) + " AS " + v.TextBody);
                v.Alter();
            }

            return true;
        }
        #endregion
    }
}
