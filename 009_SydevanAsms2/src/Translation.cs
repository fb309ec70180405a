/*
 * Declares an abstract entity, stored in the Translations table, that holds a title, label and
 * description for one language code and type string, plus optional foreign-key and value ids;
 * every property's display name is a resource key.
 */
using Sydevan.Asms2.Workflows;
using Sydevan.Data;
using Sydevan.Data.Business;
using Sydevan.Data.Metadata;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Dynamic;
using System.Linq.Expressions;

namespace Sydevan.Asms2
{
    [Table("Translations")]
    [Serializable]
    public abstract class Translation : BusinessEntity
    {
        [Display(Name = "resx:id")]
        public virtual int Id { get; set; }

        [Display(Name = "resx:type")]
        public virtual string Type { get; set; }

        [Display(Name = "resx:languageCode")]
        public virtual string LanguageCd { get; set; }

        [Display(Name = "resx:title")]
        public virtual string Title { get; set; }

        [Display(Name = "resx:label")]
        public virtual string Label { get; set; }

        [Display(Name = "resx:description")]
        public virtual string Description { get; set; }

        /// <summary>
        /// FKId and ValueId are nullable, so a translation need not point at a specific row or
        /// value.
        /// </summary>
        [Display(Name = "resx:fkId")]
        public virtual int? FKId { get; set; }

        [Display(Name = "resx:valueId")]
        public virtual int? ValueId { get; set; }
    }
}
