/*
 * Carries the rows of one export together with its profile, file name and flat-file format, and
 * writes them on Save. With no connection string in the profile, the rows go to a UTF-8 file
 * through the format; otherwise they are bulk-inserted into the profile's table.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Sydevan.Data.Business;
using Sydevan.Data.Dynamic;
using Sydevan.Data.Migrations;
using Sydevan.Data.Formats;
using Sydevan.Data;
using Sydevan;
using Sydevan.Asms2.ImportExport;
using Sydevan.Asms2.Migrations;

namespace Sydevan.Asms2.Export
{
    public class ExportResult : BusinessEntity
    {
        [Browsable(false)]
        public virtual FlatFileParser Format { get; internal set; }

        [Browsable(false)]
        public IEnumerable<BusinessEntity> Items { get; set; }

        [ReadOnly(true)]
        [Display(Name = "resx:fileName")]
        public virtual string FileName { get; set; }

        [ReadOnly(true)]
        public virtual string ConnectionString
        {
            // Masks the password for display, so Server=a;Password=x becomes
            // Server=a;Password=**********. A null connection string shows as empty.
            get { return Regex.Replace(this.Profile.ConnectionString ?? "", "Password\\s*=.*?(;|$)", "Password=**********", RegexOptions.IgnoreCase); }
        }

        [ReadOnly(true)]
        [Display(Name = "resx:tableName")]
        public virtual string TableName
        {
            get { return Profile.TableName; }
        }

        [Display(Name = "resx:items")]
        public IEnumerable<BusinessEntity> ItemList
        {
            get
            {
                // A queryable source is converted with ToLocalList on every read; any other
                // sequence is returned unchanged.
                if (Items is IQueryable)
                    return (IEnumerable<BusinessEntity>)((IQueryable)Items).ToLocalList();
                return Items;
            }
        }

        /// <summary>
        /// Enumerates or queries Items on each read.
        /// </summary>
        public int Count { get { return Items.Count(); } }

        [Browsable(false)]
        public ImportExportProfile Profile { get; set; }

        public override int Save()
        {
            if (string.IsNullOrWhiteSpace((Profile.ConnectionString)))
            {
                // File.Create overwrites an existing file, and Encoding.UTF8 writes a byte-order
                // mark first. The result is the count Format.Save returns.
                using (var writer = new StreamWriter(File.Create(FileName), System.Text.Encoding.UTF8))
                {
                    return Format.Save(writer, this.Items);
                }
            }
            else
            {
                // Items is listed once, so the same rows feed the bulk insert and the returned
                // count.
                var list = this.Items.ToList();
                var db = SqlDatabase.Open(Profile.ConnectionString, null, null, null);
                db.BulkInsert(Profile.TableName, new ObjectDataReader(list));
                return list.Count;
            }
        }
    }
}
