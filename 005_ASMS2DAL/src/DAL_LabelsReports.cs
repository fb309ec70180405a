/*
 * Reads and edits label definitions for a product or location type, where each label is a
 * LabelSettings row joined by LabelId to a Reports row that holds its Name and Printer. Every
 * method opens its own SqlConnection from ConfigManager.ConnectionStringASMS2 and runs
 * parameterized ADO.NET commands. LabelSettings.Position orders the labels within one
 * ProductTypeId: InsertNewLabel appends at count plus one, and MoveLabelSettings renumbers the
 * whole group from 1. GetLabelSettings walks up parent types until it finds settings, and
 * UpdateLabelSetting invalidates the cached LabelSettings table after it writes.
 */
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Linq;
using ASMS2.BO;
using ASMS2.Common;
using System;

namespace ASMS2.DAL
{
    public class DAL_LabelsReports
    {
        /// <summary>
        /// Returns the settings of PropSetId ordered by Position, or null when that id has none and
        /// no ancestor supplies any.
        /// </summary>
        public static List<LabelSetting> GetLabelSettings(int PropSetId, bool IncludeInherited)
        {
            string strConn = ConfigManager.ConnectionStringASMS2;
            // Stays null rather than empty when no row is read, so callers must test for null.
            List<LabelSetting> lss = null;
            using (var conn = new SqlConnection(strConn))
            {
                SqlCommand cmd = new SqlCommand("select a.Id, a.LabelId, b.Name, a.Condition, a.Position, a.IsDefault, b.FilePath, a.ProductTypeId as TypeId, b.Printer \r\n" +
                    "from LabelSettings a inner join Reports b on a.LabelId=b.Id \r\n" +
                    "where ProductTypeId=@PropSetId order by a.Position", conn);
                cmd.Parameters.AddWithValue("@PropSetId", PropSetId);
                conn.Open();
                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        if (lss == null)
                            lss = new List<LabelSetting>();
                        // Maps each column name to its value, with DBNull passed through
                        // ASMS2DAL.ReplaceDBNull. ToDictionary needs distinct names, which is why
                        // ProductTypeId is aliased as TypeId.
                        var item = Enumerable.Range(0, reader.FieldCount).ToDictionary(reader.GetName, i => ASMS2DAL.ReplaceDBNull(reader.GetValue(i)));
                        lss.Add(new LabelSetting(item));
                    }
                }
                conn.Close();
            }
            if (lss == null || lss.Count == 0)
            {
                // With inheritance on, the id is first looked up as a product type. Only if no
                // product type row exists is it tried as a location type. Example: type 12 with no
                // settings and parent 5 returns GetLabelSettings(5, true). A parent id of 0 or
                // less ends the walk and returns null.
                if (IncludeInherited)
                {
                    var row = ASMS2DAL.GetProductType(PropSetId);
                    if (row != null)
                    {
                        ProductType pt = new ProductType(new BindingRow(row));
                        if (pt.ProductTypeParentId > 0)
                            return GetLabelSettings(pt.ProductTypeParentId, true);
                    }
                    else
                    {
                        var locationTypeRow = ASMS2DAL.GetLocationType(PropSetId);
                        if (locationTypeRow != null)
                        {
                            LocationType lt = new LocationType(new BindingRow(locationTypeRow));
                            if (lt.LocationTypeParentId > 0)
                                return GetLabelSettings(lt.LocationTypeParentId, true);
                        }
                    }
                }

            }
            return lss;
        }

        /// <summary>
        /// Toggles inheritance by whether PropSetId owns LabelSettings rows. It returns true
        /// whenever the connection work completes, because bRes does not depend on which branch
        /// ran.
        /// </summary>
        public static bool ResetLabelSettingsInheritance(int PropSetId)
        {
            Logger.Debug($"PropSetId={PropSetId}");
            string strConn = ConfigManager.ConnectionStringASMS2;
            bool bRes = false;
            using (var conn = new SqlConnection(strConn))
            {
                SqlCommand cmd = new SqlCommand("select count(*) from LabelSettings where ProductTypeId=@PropSetId", conn);
                cmd.Parameters.AddWithValue("@PropSetId", PropSetId);
                conn.Open();
                // When the type has its own rows, deleting them leaves GetLabelSettings to fall
                // back to the parent.
                if ((int)cmd.ExecuteScalar() > 0)
                {
                    SqlCommand ucmd = new SqlCommand("delete from LabelSettings where ProductTypeId=@PropSetId", conn);
                    ucmd.Parameters.AddWithValue("@PropSetId", PropSetId);
                    ucmd.ExecuteNonQuery();
                }
                else
                {
                    SqlCommand icmd = new SqlCommand("insert into Reports (IsLabel, Name, PropSetId, Layout, Printer)\r\n" +
                    "                    select 1, b.Name, @PropSetId, Layout, Printer\r\n" +
                    "                    from labelsettings a \r\n" +
                    "                    inner join reports b on a.LabelId=b.id\r\n" +
                    "                    where b.PropSetId = (select id from PropertySetSets where childid =  @PropSetId) and a.isdefault = 1", conn);
                    icmd.Parameters.AddWithValue("@PropSetId", PropSetId);
                }
                conn.Close();
                bRes = true;
            }

            return bRes;
        }

        /// <summary>
        /// Swaps a label with its neighbour in Position order and rewrites Position for every label
        /// of the same ProductTypeId.
        /// </summary>
        public static bool MoveLabelSettings(int LabelSettingsId, bool Up)
        {
            Logger.Debug($"LabelSettingsId={LabelSettingsId}, Up={Up}");
            string strConn = ConfigManager.ConnectionStringASMS2;
            bool bRes = false;
            using (var conn = new SqlConnection(strConn))
            {
                // The subquery limits the list to the group that owns LabelSettingsId. An unknown
                // id yields an empty list, so no swap happens and the method returns false.
                SqlCommand cmds = new SqlCommand("select a.Id from LabelSettings a inner join Reports b on a.LabelId=b.Id\r\n" +
                    "                    where a.ProductTypeId in (select ProductTypeId from LabelSettings where id=@LabelSettingsId) order by a.Position", conn);
                cmds.Parameters.AddWithValue("@LabelSettingsId", LabelSettingsId);
                conn.Open();
                var reader = cmds.ExecuteReader();
                List<int> LsIds = new List<int>();
                // Stays 0 if the id is not found in the list, and both swap conditions below treat
                // that index safely.
                int idxMoved = 0;
                while (reader.Read())
                {
                    var id = reader.GetInt32(0);
                    if (id == LabelSettingsId)
                    {
                        idxMoved = LsIds.Count;
                    }
                    LsIds.Add(id);
                }
                reader.Close();
                bool swapped = false;
                // Example: ids [7, 9, 4] with 9 moved up gives idxMoved 1, and the list becomes
                // [9, 7, 4]. Moving the first item up or the last item down swaps nothing.
                if (Up && idxMoved > 0)
                {
                    var id = LsIds[idxMoved];
                    LsIds[idxMoved] = LsIds[idxMoved - 1];
                    LsIds[idxMoved - 1] = id;
                    swapped = true;
                }
                if (!Up && idxMoved < LsIds.Count - 1)
                {
                    var id = LsIds[idxMoved + 1];
                    LsIds[idxMoved + 1] = LsIds[idxMoved];
                    LsIds[idxMoved] = id;
                    swapped = true;
                }
                if (swapped)
                {
                    // Positions are rewritten as 1..n, which also closes any gaps or duplicates
                    // left in the stored values.
                    for (int i = 0; i < LsIds.Count; i++)
                    {
                        SqlCommand ucmd = new SqlCommand("update LabelSettings set Position=@Position where Id=@LabelSettingsId", conn);
                        ucmd.Parameters.AddWithValue("@LabelSettingsId", LsIds[i]);
                        ucmd.Parameters.AddWithValue("@Position", i + 1);
                        ucmd.ExecuteNonQuery();
                    }

                    bRes = true;
                }
                conn.Close();
            }

            return bRes;
        }

        /// <summary>
        /// Renames the report behind a label, sets its printer and sets the label's condition. It
        /// returns true only if both UPDATEs touched a row.
        /// </summary>
        public static bool UpdateLabelSetting(int LabelSettingsId, string Name, string Printer, string Condition)
        {
            Logger.Debug($"LabelSettingsId={LabelSettingsId}, Name={Name}, Printer={Printer}, Condition={Condition}");
            // A blank name is rejected before any database work. The trimmed name is the one both
            // checked and stored.
            if (string.IsNullOrWhiteSpace(Name))
            {
                throw new ArgumentNullException("Name");
            }
            Name = Name.Trim();
            string strConn = ConfigManager.ConnectionStringASMS2;
            bool bRes = false;
            using (var conn = new SqlConnection(strConn))
            {
                conn.Open();
                // Uniqueness is checked against every other label setting, not only those of the
                // same type. A clash throws ArgumentException before anything is written.
                SqlCommand cmd = new SqlCommand("select count(*) from LabelSettings a inner join Reports b on a.LabelId=b.Id \r\n" +
                "                    where a.Id<>@LabelSettingsId and b.Name=@Name", conn);
                cmd.Parameters.AddWithValue("@LabelSettingsId", LabelSettingsId);
                cmd.Parameters.AddWithValue("@Name", Name);
                if ((int)cmd.ExecuteScalar() > 0)
                {
                    throw new ArgumentException("A different report with the same name exists");
                }
                cmd = new SqlCommand("select LabelId from LabelSettings where Id=@LabelSettingsId", conn);
                cmd.Parameters.AddWithValue("@LabelSettingsId", LabelSettingsId);
                // Unboxing to int requires an existing row. A LabelSettingsId with no row makes
                // this cast throw.
                var LabelId = (int)cmd.ExecuteScalar();
                cmd = new SqlCommand("update Reports set Name=@Name, Printer=@Printer where Id=@ReportId", conn);
                cmd.Parameters.AddWithValue("@ReportId", LabelId);
                cmd.Parameters.AddWithValue("@Name", Name);
                // A blank printer is stored as NULL instead of an empty string. The condition
                // below follows the same rule.
                if (string.IsNullOrWhiteSpace(Printer))
                    cmd.Parameters.AddWithValue("@Printer", System.DBNull.Value);
                else
                    cmd.Parameters.AddWithValue("@Printer", Printer);
                int NameRes = cmd.ExecuteNonQuery();
                cmd = new SqlCommand("update LabelSettings set Condition=@Condition where Id=@LabelSettingsId", conn);
                cmd.Parameters.AddWithValue("@LabelSettingsId", LabelSettingsId);
                if (string.IsNullOrWhiteSpace(Condition))
                    cmd.Parameters.AddWithValue("@Condition", System.DBNull.Value);
                else
                    cmd.Parameters.AddWithValue("@Condition", Condition);
                int CondRes = cmd.ExecuteNonQuery();
                if (NameRes > 0 && CondRes > 0)
                {
                    bRes = true;
                }
                conn.Close();
                // Runs only after both updates succeed without an exception, so cached
                // LabelSettings data is dropped once the new values are stored.
                ASMS2DAL.InvalidateCachedTable("LabelSettings");
            }

            return bRes;
        }

        /// <summary>
        /// Counts Reports rows with this PropSetId and trimmed name. Names under other property
        /// sets are not considered.
        /// </summary>
        public static bool ReportExists(int PropertySetId, string ReportName)
        {
            Logger.Debug($"PropertySetId={PropertySetId}, ReportName={ReportName}");
            if (string.IsNullOrWhiteSpace(ReportName))
            {
                throw new ArgumentNullException("ReportName");
            }
            ReportName = ReportName.Trim();
            string strConn = ConfigManager.ConnectionStringASMS2;
            bool bRes = false;
            using (var conn = new SqlConnection(strConn))
            {
                SqlCommand cmd = new SqlCommand("select count(*) from Reports where PropSetId=@PropSetId and Name=@Name", conn);
                cmd.Parameters.AddWithValue("@PropSetId", PropertySetId);
                cmd.Parameters.AddWithValue("@Name", ReportName);
                conn.Open();
                if ((int)cmd.ExecuteScalar() > 0)
                {
                    bRes = true;
                }
                conn.Close();
            }

            return bRes;
        }

        /// <summary>
        /// Creates a Reports row marked IsLabel, then a LabelSettings row placed after the existing
        /// labels of the type.
        /// </summary>
        public static bool InsertNewLabel(int PropertySetId, string Name)
        {
            Logger.Debug($"PropertySetId={PropertySetId}, Name={Name}");
            {
                // A blank Name makes ReportExists throw ArgumentNullException, and a duplicate
                // name throws ArgumentException here.
                if (ReportExists(PropertySetId, Name))
                {
                    throw new ArgumentException("A report or label with this name already exists");
                }
            }
            string strConn = ConfigManager.ConnectionStringASMS2;
            bool bRes = false;
            using (var conn = new SqlConnection(strConn))
            {
                conn.Open();
                SqlCommand cmd = new SqlCommand("select count(*) from LabelSettings where ProductTypeId=@PropSetId", conn);
                cmd.Parameters.AddWithValue("@PropSetId", PropertySetId);
                var cnt = (int)cmd.ExecuteScalar();
                // The next free position. Example: two existing labels give position 3 and
                // IsDefault 0, while the first label of a type gets position 1 and IsDefault 1.
                cnt++;
                cmd = new SqlCommand("insert into Reports (IsLabel, PropSetId, Name) values (1, @PropertySetId, @Name)", conn);
                cmd.Parameters.AddWithValue("@PropertySetId", PropertySetId);
                cmd.Parameters.AddWithValue("@Name", Name);
                if (cmd.ExecuteNonQuery() > 0)
                {
                    // The new report's Id is read back by PropSetId and Name, relying on the
                    // duplicate check above to make that pair unique.
                    cmd = new SqlCommand("select top 1 Id from Reports where PropSetId=@PropertySetId and Name=@Name", conn);
                    cmd.Parameters.AddWithValue("@PropertySetId", PropertySetId);
                    cmd.Parameters.AddWithValue("@Name", Name);
                    var ReportId = (int)cmd.ExecuteScalar();
                    // The LabelSettings row is written only if a positive report Id was found.
                    // Otherwise the method returns false even though the Reports row was inserted.
                    if (ReportId > 0)
                    {
                        cmd = new SqlCommand("insert into LabelSettings (ProductTypeId, LabelId, Position, IsDefault) values (@PropertySetId, @ReportId, @Position, @Def)", conn);
                        cmd.Parameters.AddWithValue("@PropertySetId", PropertySetId);
                        cmd.Parameters.AddWithValue("@ReportId", ReportId);
                        cmd.Parameters.AddWithValue("@Position", cnt);
                        if (cnt == 1)
                            cmd.Parameters.AddWithValue("@Def", 1);
                        else
                            cmd.Parameters.AddWithValue("@Def", 0);
                        cmd.ExecuteNonQuery();
                        bRes = true;
                    }
                }
                conn.Close();
            }

            return bRes;
        }

    }

}
