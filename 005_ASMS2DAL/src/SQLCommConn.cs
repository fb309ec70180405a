/*
 * Wraps one SqlCommand and the reader it produces, both for single statements and for reading rows
 * into business objects. Every execute method calls Open first. Open supplies a connection from
 * ASMS2DAL.SqlConn only when the command has none and records that in bLocalOpen. Read runs the
 * command on its first call and afterwards only advances; the To* mappers and CurrentDataRow read
 * the current row of sdr. Failures are logged through ASMS2DAL.DBLogError and returned as sentinel
 * values instead of exceptions.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using ASMS2.BO;
using ASMS2.Common;

namespace ASMS2.DAL
{
    public class SQLCommConn:IDisposable
    {
        /// <summary>
        /// Makes a second Dispose call do nothing.
        /// </summary>
        bool disposed;

        /// <summary>
        /// Maps the current row, so Read must have returned true first; the string indexer throws
        /// IndexOutOfRangeException when a named column is absent.
        /// </summary>
        public BarcodeScan ToBarcodeScan()
        {
            return new BarcodeScan
            {
                Id = sdr["PKIndex"].Int(),
                Text = sdr["Barcode"].NullableString(),
                ClientID = sdr["ClientID"].NullableString(),
                ReaderID = sdr["ReaderID"].NullableString(),
                Property = sdr["Property"].NullableString(),
                Value = sdr["Value"].NullableString(),
                Extra = sdr["Extra"].NullableString(),
                ScanDate = (DateTime)sdr["Scandate"].Default(DateTime.MinValue)
            };
        }


        public SqlCommand sqlComm { get; set; }
        /// <summary>
        /// Set only when Open assigned the connection itself; Dispose closes the connection only in
        /// that case, so a connection that came with the caller's command stays open.
        /// </summary>
        public bool bLocalOpen { get; private set; }

        public IDataReader sdr { get; set; }
        public int LastExecCode { get; private set; }
        /// <summary>
        /// -1 is a normal ADO.NET result for statements without a row count, so only values below
        /// -1, such as the -3 Exec stores, count as errors.
        /// </summary>
        public bool HasError => LastExecCode < -1;

        /// <summary>
        /// This and CommandText go straight to sqlComm, which the reader-only constructor leaves
        /// null.
        /// </summary>
        public SqlParameterCollection Params => sqlComm.Parameters;

        public string CommandText
        {
            get => sqlComm.CommandText;
            set => sqlComm.CommandText = value;
        }


        /// <summary>
        /// Dispose closes sdr only when sqlComm is set, so a reader passed in here remains the
        /// caller's to close.
        /// </summary>
        public SQLCommConn(IDataReader reader)
        {
            this.sdr = reader;
        }

        public SQLCommConn(SqlCommand sqlComm)
        {
            this.sqlComm = sqlComm;
            bLocalOpen = false;
            sdr = null;
            LastExecCode = 0;
        }

        public SQLCommConn(string sqltext)
        {
            sqlComm = new SqlCommand(sqltext);
            bLocalOpen = false;
            sdr = null;
            LastExecCode = 0;
        }

        public SQLCommConn()
        {
            sqlComm = new SqlCommand();
            bLocalOpen = false;
            sdr = null;
            LastExecCode = 0;
        }

        public void AddParams(SQLString sql)
        {
            sql.ParamsToCmd(sqlComm);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The reader is closed before the owned connection; with disposing false nothing is
        /// closed, only the flag is set.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed) return;
            if (disposing)
            {

                if (sqlComm != null)
                {
                    if (sdr != null)
                    {
                        sdr.Close();
                    }
                    if (bLocalOpen)
                    {
                        if (sqlComm.Connection != null)
                        {
                            sqlComm.Connection.Close();
                        }
                    }
                }
            }
            disposed = true;
        }

        /// <summary>
        /// An existing connection is left as it is and counts as success; a failure to obtain one
        /// is logged and returns false.
        /// </summary>
        public bool Open()
        {
            try
            {

                if (sqlComm.Connection == null)
                {
                    sqlComm.Connection = ASMS2DAL.SqlConn(true);
                    bLocalOpen = true;
                }
                return true;
            }
            catch (Exception e)
            {

                ASMS2DAL.DBLogError(e);
            }

            return false;

        }

        public int Exec()
        {

            if (Open())
                try
                {
                    LastExecCode = sqlComm.ExecuteNonQuery();
                    return LastExecCode;
                }
                catch (Exception e)
                {

                    // Execution falls through to return -2 while LastExecCode holds -3; when Open
                    // fails, -2 is returned and LastExecCode keeps its previous value.
                    LastExecCode = -3;
                    ASMS2DAL.DBLogError(e);
                }

            return -2;

        }

        public bool Read()
        {
            // Once sdr exists, the command is not run again. A failed execution leaves sdr null
            // and returns false, the same result as an empty query.
            if (sdr == null)
            {
                if (Open())
                    try
                    {
                        Console.WriteLine(sqlComm.CommandText,"Sql");
                        sdr = sqlComm.ExecuteReader();
                        return sdr.Read();
                    }
                    catch (Exception e)
                    {

                        ASMS2DAL.DBLogError(e);
                    }
                return false;
            }

            return sdr.Read();
        }

        public Dictionary<string, object> CurrentDataRow
        {
            get
            {
                if (sdr != null && sdr.FieldCount > 0)
                {
                    // Keys are column names and values pass through ReplaceDBNull; two columns
                    // with the same name, such as two Id columns from a join, make ToDictionary
                    // throw ArgumentException.
                    return Enumerable.Range(0, sdr.FieldCount).ToDictionary(sdr.GetName, (i) => sdr.GetValue(i).ReplaceDBNull());
                }

                return null;
            }
        }

        public int Insert()
        {

            if (Open())
            {
                try
                {
                    // The identity query runs only when at least one row was affected, on the same
                    // command and connection; 0 means nothing was inserted or something failed.
                    // CommandText is left as the identity query afterwards.
                    if (sqlComm.ExecuteNonQuery() > 0)
                    {
                        sqlComm.CommandText = @"SELECT @@IDENTITY";
                        return sqlComm.ExecuteScalar().Int();

                    }

                }
                catch (Exception e)
                {

                    ASMS2DAL.DBLogError(e);
                }
            }

            return 0;
        }

        public object ExecuteScalar()
        {
            if (Open())
                try
                {
                    // Null comes back both for a query with no rows and for a failure, so callers
                    // cannot tell them apart.
                    return sqlComm.ExecuteScalar();
                }
                catch (Exception e)
                {

                    ASMS2DAL.DBLogError(e);
                }

            return null;
        }

        public int ExecuteInt() =>
              ExecuteScalar().Int();

        /// <summary>
        /// UserName is filled from the UserId column.
        /// </summary>
        public ConfigurationSetting ToConfigurationSetting()
        {
            return
                   new ConfigurationSetting
                   {
                       ConfigurationSettingID = sdr["Id"].Int(),
                       UserName = sdr["UserId"].NZ(),
                       SettingType = sdr["SettingType"].NZ(),
                       SettingName = sdr["SettingName"].NZ(),
                       SettingFormat = sdr["SettingFormat"].NZ(),
                       Settings = sdr["Settings"].NZ()
                   };
    }



        // Helpers for Property Set

        public PropertySet ToPropertySet()
        {
            //set properties of PropertySet object  
            return new PropertySet
            {
                Id = sdr["Id"].Int(),
                Type = PropertySet.ToType(sdr["Type"]),
                Name = sdr["Name"].NullableString(),
                ViewName = sdr["ViewName"].NZ(),
                IsCustom = sdr["IsCustom"].Bool(),
                AllowCustomValues = sdr["AllowCustomValues"].Bool(),
                AllowUsersToEditValues = sdr["AllowUsersToEditValues"].Bool(),
                AllowUsersToDeleteValues = sdr["AllowUsersToDeleteValues"].Bool(),
                HasName = sdr["HasName"].Bool(),
                RowValidationCondition = sdr["RowValidationCondition"].NullableString(),
                NameFormula = sdr["NameFormula"].NullableString()
            };
        }




        public Property ToProperty(out int ParentPropertySetId, out int ReferencedPropertySetId)
        {


            Property property = new Property();
            //set values in property object            
            property.Id = sdr["Id"].Int();
            property.Type = sdr["Type"].NullableString();
            property.Name = sdr["Name"].NullableString();
            property.SeqNb = sdr["SeqNb"].Int();
            property.UniqueGroups = sdr["UniqueGroups"].NullableString();
            property.Decimals = sdr["Decimals"].Int();          

            ParentPropertySetId = sdr["PropertySetId"].Int();
            ReferencedPropertySetId = sdr["ReferencedPropertySetId"].Int();

            // LookupTableId is assigned only for a non-NULL value; GetOrdinal throws if the column
            // is missing from the result.
            if (!sdr.IsDBNull(sdr.GetOrdinal("LookupTableId")))
            {
                property.LookupTableId = sdr["LookupTableId"].Int();
            }



            return property;
        }
    }
}
