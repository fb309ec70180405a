/*
 * Chooses a label setting for a product or a location from the cached label settings with the same
 * type id. Settings that have a condition are tried in ascending Position, and the first whose
 * condition evaluates to true wins. Otherwise the first setting flagged as default is returned, or
 * null when there is none.
 */
using ASMS2;
using ASMS2.Common;
using ASMS2.BO;
using ASMS2.Licensing;
using ASMS2.BO.Generic;
using Sydevan.Asms2.Production;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.IO.Ports;
using System.Linq;
using System.Net.Sockets;
using System.Runtime;
using System.Diagnostics.CodeAnalysis;
using Sydevan.Data.Cache;

namespace Sydevan.Asms2.Reports
{
    public class DataReportsLogic
    {
        /// <summary>
        /// A condition that yields anything but true, including a non-bool, is skipped. Settings
        /// without a condition are considered only as defaults.
        /// </summary>
        public static LabelSettings FindLabel(Product p)
        {
            var data = CacheFactory.Get<LabelSettings>().Where(x => x.ProductTypeId == p.TypeId);

            foreach (var item in data.OrderBy(x => x.Position).Where(x => !string.IsNullOrWhiteSpace(x.Condition)))
            {
                var val = ExtendedDataSet.Evaluator(item.Condition, p.ToDictionary());
                if ((val is bool) && (bool)val)
                {
                    return item;
                }
            }
            return data.Where(x => x.IsDefaultAsBool).FirstOrDefault();
        }

        /// <summary>
        /// Same selection as for products, except that the location's TypeId is matched against
        /// ProductTypeId and the location's values are passed to each condition.
        /// </summary>
        public static LabelSettings FindLabel(Location l)
        {
            var data = CacheFactory.Get<LabelSettings>().Where(x=> x.ProductTypeId == l.TypeId);

            foreach(var item in data.OrderBy(x=>x.Position).Where(x=>!string.IsNullOrWhiteSpace(x.Condition)))
            {
                var val = ExtendedDataSet.Evaluator(item.Condition, l.ToDictionary());
                if((val is bool) && (bool)val )
                {
                    return item;
                }
            }
            return data.Where(x => x.IsDefaultAsBool).FirstOrDefault();
        }
    }

}
