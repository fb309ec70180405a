/*
 * Entity holding a SQL Server instance and database name, labelled for display in an editor form.
 */
using Sydevan.Data;
using Sydevan.Data.Business;
using Sydevan.Data.Metadata;
using System.ComponentModel.DataAnnotations;

namespace Sydevan.Asms2.Install
{
    public class DbInfo : BusinessEntity
    {
        [Display(Name = "Sql Server Instance")]
        public string ServerInstance { get; set; }

        [Display(Name = "Database")]
        public string DatabaseName { get; set; }
    }
}
