/*
 * Base class for editable report definitions tied to a property set through PropertySetId.
 * ReportSource is picked from a combo fed by AvailableReportSources, which lists the properties of
 * the set's entity type that carry ReportSourceAttribute. Printer is picked from
 * AvailablePrinters, a list assigned from outside. AllowMissingValues lets Printer hold a value
 * that is absent from that list.
 */
using Sydevan.Data;
using Sydevan.Data.Business;
using Sydevan.Data.Dynamic;
using Sydevan.Data.Metadata;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using System.Xaml;
using System.Windows.Markup;
using System.Windows;
using Newtonsoft.Json;
using Sydevan.Data.Cache;

namespace Sydevan.Asms2.Reports
{
    public abstract class ReportEdit : BusinessEntity
    {
        private static readonly HashSet<string> nameIgnores = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase)
        {
            nameof(Name), nameof(Id)
        };

        [ReadOnly(true)]
        [Display(Name = "resx:id")]
        public virtual int Id { get; set; }

        [Browsable(false)]
        public int PropertySetId { get; set; }

        [Display(Name = "resx:name")]
        public virtual string Name { get; set; }

        [Display(Name = "resx:reportSource")]
        [Lookup("this:AvailableReportSources", Combo = true)]
        public virtual string ReportSource { get; set; }

        [Browsable(false)]
        public IEnumerable<string> AvailableReportSources
        {
            get
            {
                // Gets the entity type of the cached property set and lists the names of its
                // properties marked with ReportSourceAttribute, in name order.
                var list = CacheFactory.Get<PropertySetTable>(PropertySetId).GetEntityType()
                    .GetProperties()
                    .Where(x => x.GetCustomAttr<ReportSourceAttribute>() != null)
                    .OrderBy(x => x.Name)
                    .Select(x => x.Name).ToList();
                // An empty first entry lets the user choose no report source.
                list.Insert(0, "");
                return list;
            }
        }


        [Browsable(false)]
        public IEnumerable<string> AvailablePrinters
        {
            get
            {
                return availablePrinters;
            }
            set
            {
                availablePrinters = value;
            }
        }
        private IEnumerable<string> availablePrinters;

        [Display(Name = "resx:printer")]
        [Lookup("this:AvailablePrinters", AllowMissingValues = true)]
        public virtual string Printer { get; set; }
    }
}
