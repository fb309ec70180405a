/*
 * Pairs a language code with its label text. PropertySetTranslations.Save compares Label per
 * Language to add, change or delete translation rows.
 */
using Sydevan.Data.Business;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Sydevan.Asms2.DataModelling
{
    public class UILabel : BusinessEntity
    {
        [ReadOnly(true)]
        [Display(Name = "resx:language")]
        public String Language { get; set; }

        [Display(Name = "resx:translation")]
        public String Label { get; set; }
    }
}
