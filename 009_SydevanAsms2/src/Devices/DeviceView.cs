/*
 * Combines stored Device rows, read through DeviceView, and Scanner rows, read through
 * ScannerView, into one queryable sequence of DeviceUnionView. Each source is projected to the
 * same shape, and the numeric key becomes a string Id carrying the row's type as a prefix.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Dynamic;
using System.Linq;
using System.Linq.Expressions;
using Sydevan.Data;
using Sydevan.Data.Business;
using Sydevan.Data.Dynamic;
using Sydevan.Asms2.Devices;

namespace Sydevan.Asms2.Devices
{
    public class DeviceUnionView
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public virtual string Client { get; set; }
        public virtual string UserAccount { get; set; }
        public virtual string Type { get; set; }

        public static IQueryable<DeviceUnionView> Query()
        {
            // Scanners get the fixed type SCN: a scanner with Id 5 and ScannerId 12 becomes Id
            // SCN5 and Name Scanner_12.
            var scanners = Context.CreateQuery<Scanner, ScannerView>().Select(x => new DeviceUnionView()
            {
                Id = "SCN" + x.Id,
                Name = "Scanner_" + x.ScannerId,
                Client = x.ClientId,
                UserAccount = x.UserAccount,
                Type = "SCN"
            });

            // Device rows use their own Type as the prefix, so Type DOR with Id 7 gives DOR7.
            // Concat keeps every row from both halves and does not remove duplicates as Union
            // would.
            return Context.CreateQuery<Device, DeviceView>().Select(x => new DeviceUnionView()
            {
                Id = x.Type + x.Id,
                Name = x.Name,
                Client = x.Client,
                UserAccount = x.UserAccount,
                Type = x.Type
            }).Concat(scanners);
        }
    }

    public class DeviceView : EntityView<Device, DeviceView>
    {
        public virtual int Id { get; set; }
        public virtual string Name { get; set; }
        public virtual string Client { get; set; }
        public virtual string UserAccount { get; set; }
        public virtual string Type { get; set; }
    }
}
