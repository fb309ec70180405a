using System;
using System.Collections.Generic;
using System.Data.Common;
using ASMS2.Common;

namespace ASMS2.DAL
{
    public static class SqlCommandExt
    {

        //http://stackoverflow.com/questions/2156570/is-it-possible-to-assign-an-array-to-a-single-sqlparameter
        public static System.Data.SqlClient.SqlParameter[] AddArrayParameters<T>(
            this System.Data.SqlClient.SqlCommand cmd, IEnumerable<T> values, string paramNameRoot, int start = 1, string separator = ", ")
        {
            // Add an array of SqlParameters to a SqlCommand for use in a SQL "IN (...)" clause
            // http://stackoverflow.com/questions/337704/parameterizing-an-sql-in-clause
            // cmd = An SqlCommand with CommandText like "SELECT * FROM SomeTable WHERE SomeField IN ({countryCode}) AND SomeOtherField = @SomeOtherField"
            // values = The array of string or numbers to be added to the IN (...) clause of the CommandText
            // paramNameRoot = What each Sql parameter in the `IN (...)` clause should be named, without the "@" (e.g. "countryCode")
            // separator = Normally a comma but could be overriden if really needed
            // returns: An array of SqlParameters, which may be useful if the calling function wants to modify any parameter settings

            var sqlParams = new List<System.Data.SqlClient.SqlParameter>();
            var paramNameList = new List<string>();

            // Parameter numbering begins at start, so a second call on the same command with the
            // same root can use a higher start to avoid name clashes.
            var paramNbr = start;
            foreach (var value in values)
            {
                // For root "id" and start 1, three values give @id1, @id2, @id3.
                var paramName = string.Format("@{0}{1}", paramNameRoot, paramNbr++);
                paramNameList.Add(paramName);

                sqlParams.Add(cmd.Parameters.AddWithValue(paramName, value));
            }

            // Every "{root}" token in the text is replaced by the joined names, e.g. "IN ({id})"
            // becomes "IN (@id1, @id2, @id3)". An empty sequence leaves "IN ()", which SQL Server
            // rejects.
            cmd.CommandText = cmd.CommandText.Replace("{" + paramNameRoot + "}", string.Join(separator, paramNameList));

            return sqlParams.ToArray();
        }
    }
}
