/*
 * Checks that GetMetaDataFromData builds a property set from a BindingRow's columns in their
 * order, typing Id and LocationId as int, IsLocked and IgnoreOnExport as bool and the rest as
 * string whatever their values, and links each property back to the set it belongs to.
 */
using System.Collections.Generic;
using System.Linq;
using ASMS2.BO;
using ASMS2.ClientSVC;
using Xunit;

namespace Sydevan.Tests._014
{
    public class ClientServiceManagerTests
    {
        [Fact]
        public void KeyColumnsGetFixedTypesAndOthersAreText()
        {
            var row = new BindingRow(new Dictionary<string, object> { { "Id", 1 }, { "LocationId", 2 }, { "IsLocked", true }, { "IgnoreOnExport", false }, { "Remark", "r" } });

            var metadata = ClientServiceManager.GetMetaDataFromData(row);

            Assert.Equal(new[] { "Id:int", "LocationId:int", "IsLocked:bool", "IgnoreOnExport:bool", "Remark:string" },
                metadata.Properties.Select(x => x.DBColumnName + ":" + x.Type));
            Assert.All(metadata.Properties, x => Assert.Same(metadata, x.ParentPropertySet));
        }
    }
}
