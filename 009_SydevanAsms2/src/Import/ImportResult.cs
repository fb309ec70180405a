/*
 * Wraps one entity produced by an import together with its outcome: an error message, a success
 * flag and display values read from the entity. ImportResults.Save reads ErrorMessage and Success
 * to decide whether a row is saved, skipped or already done.
 */
using Sydevan.Data.Business;
using System;
using System.ComponentModel.DataAnnotations;

namespace Sydevan.Asms2.Import
{
    public class ImportResult : BusinessEntity
    {
        static ImportResult()
        {
            // A row is valid only while ErrorMessage is empty or whitespace. Any message flags the
            // row, including one set by Create or by a failed save.
            Context.AddValidationRule<ImportResult>(x => x.ErrorMessage, x => String.IsNullOrWhiteSpace(x.ErrorMessage), "This row was not imported");
        }

        public static ImportResult Create(BusinessEntity entity, bool exists = false)
        {
            ImportResult result = Context.Create<ImportResult>();
            // The exists message makes ImportResults.Save skip this row instead of saving it.
            if (exists) result.ErrorMessage = "This row exists";
            result.Entity = entity;
            return result;
        }

        #region properties

        [Display(Name = "resx:errorMessage")]
        [System.ComponentModel.ReadOnly(true)]
        public virtual string ErrorMessage { get; set; }

        /// <summary>
        /// Id and EntityType dereference Entity, so they need it to be set.
        /// </summary>
        [Display(Name = "resx:id")]
        public object Id => Entity.GetPrimaryKey();

        [Display(Name = "resx:name")]
        public string Name
        {
            get
            {
                // Entities without IEntityWithName, and a null Entity, show "<no name>".
                if (Entity is IEntityWithName b) return b.Name;
                return "<no name>";
            }
        }

        [Display(Name = "resx:entityType")]
        public string EntityType => this.Entity.GetEntityTypeName();

        [System.ComponentModel.Browsable(false)]
        public BusinessEntity Entity { get; set; }

        [Display(Name = "resx:success")]
        [System.ComponentModel.ReadOnly(true)]
        public virtual bool Success { get; set; } = false;
        #endregion
    }
}
