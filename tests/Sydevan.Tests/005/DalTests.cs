/*
 * Checks data-layer pieces that need no live database: view column lists and column names for
 * nested property sets, the expansion of an IN list into parameters, grid settings read as JSON or
 * plain text, and the mapping of reader rows to PropertySet, Property and barcode scan objects.
 * Rows come from in-memory DataTables read through CreateDataReader and wrapped in SQLCommConn, so
 * the mapping code reads them the way it reads query results.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using ASMS2.BO;
using ASMS2.Common;
using ASMS2.DAL;
using Xunit;

namespace Sydevan.Tests._005
{
    public class DalTests
    {
        [Fact]
        public void ViewFieldsNameNestedSetColumnsThroughTheirOwner()
        {
            var material = new PropertySet { Id = 20, Name = "Material", Type = ps_type.PropertySet, HasName = true };
            material.AddProperty(new Property("Thick", "double") { Id = 9, ParentPropertySet = material });
            var product = new PropertySet { Id = 1, Name = "Product", Type = ps_type.ProductType, HasName = true };
            product.AddProperty(new Property("Width", "int") { Id = 5, ParentPropertySet = product });
            product.AddProperty(new Property("Mat", "FK") { Id = 6, ParentPropertySet = product, ReferencedPropertySet = material });
            // A property named Id, which produces no column of its own in the view list checked
            // below.
            product.AddProperty(new Property("Id", "int") { Id = 7, ParentPropertySet = product });

            var fields = new SQLString();
            new ASMS2DAL().GetViewFieldNames(fields, product, "vp");

            // The four fixed columns get aliases prefixed with the set's name. Each property
            // becomes P{id}_{name}, as in Width becoming P5_Width. A property of the set behind an
            // FK becomes P{fk id}x{id}_{name}, as in Thick becoming P6x9_Thick.
            Assert.Equal("[vp].[Id] AS ProductId, [vp].[Name] AS ProductName, [vp].[TypeId] AS ProductTypeId, [vp].[TypeName] AS ProductTypeName, [vp].[P5_Width], [vp].[P6_Mat], [vp].[P6x9_Thick]", fields.ToString());
        }

        [Fact]
        public void IdListsBecomeOneParameterPerValue()
        {
            // As GetDataByIds builds its IN list: the values go in parameters, not in the text.
            var cmd = new SqlCommand("select * from View_Product where Id in ({IDs}) or ParentId in ({IDs})");
            // Each {IDs} is replaced by @IDs1, @IDs2 (numbered from 1 and joined with ", "); both
            // occurrences share the same two parameters, so only two values are added.
            cmd.AddArrayParameters(new[] { 4, 9 }, "IDs", 1, ", ");
            Assert.Equal("select * from View_Product where Id in (@IDs1, @IDs2) or ParentId in (@IDs1, @IDs2)", cmd.CommandText);
            Assert.Equal(new object[] { 4, 9 }, cmd.Parameters.Cast<SqlParameter>().Select(x => x.Value));
        }

        [Fact]
        public void GridSettingsReadJsonAndOlderPlainLayouts()
        {
            var json = GridLayout.Stringify("<L/>", true, false, true, new List<GridLayout.UnboundColumn> { new GridLayout.UnboundColumn { Name = "T", Expression = "[A]*2" } });
            // A leading space still lets the JSON form be recognized.
            var g = GridLayout.Parse(" " + json);
            Assert.Equal(("<L/>", true, false, true, "[A]*2"), (g.Layout, g.ShowSearch, g.ShowFilter, g.ShowSummaries, g.UnboundColumns.Single().Expression));
            // Text that is not JSON is taken as the whole layout, with the flags false and no
            // unbound columns; blank text gives null.
            g = GridLayout.Parse("<L/>");
            Assert.Equal(("<L/>", false, null), (g.Layout, g.ShowSearch, g.UnboundColumns));
            Assert.Null(GridLayout.Parse(" "));
        }

        [Fact]
        public void ColumnInViewIsTheInnerFormOnlyForItsOwnInnerProperty()
        {
            var inner = new Property("Mat", "FK") { Id = 6 };
            var thick = new Property("Thick", "double") { Id = 9 };
            // Seen through FK 6 the column is P6x9_Thick; on its own the name is P9_Thick.
            Assert.Equal("P6x9_Thick", ASMS2DAL.ColumnNameInView(thick, inner));
            Assert.Equal("P9_Thick", ASMS2DAL.ColumnName(thick));
            var seen = thick.Clone();
            seen.InnerProperty = inner;
            seen.DBColumnName = "P6_Thick";
            // When the property's own InnerProperty is the given one, its DBColumnName is used as
            // it is; any other inner property (id 8) throws.
            Assert.Equal("P6_Thick", ASMS2DAL.ColumnNameInView(seen, inner));
            Assert.Throws<InvalidOperationException>(() => ASMS2DAL.ColumnNameInView(seen, new Property("Other", "FK") { Id = 8 }));
        }

        [Fact]
        public void RowsMapToPropertySetsPropertiesAndScans()
        {
            var t = new DataTable();
            foreach (var c in new[] { "Id", "Type", "Name", "ViewName", "IsCustom", "AllowCustomValues", "AllowUsersToEditValues", "AllowUsersToDeleteValues", "HasName", "RowValidationCondition", "NameFormula", "SeqNb", "UniqueGroups", "Decimals", "PropertySetId", "ReferencedPropertySetId", "LookupTableId" })
                t.Columns.Add(c);
            // Type "2" maps to LocationType, a null ViewName comes back as "", and "1", "0" and
            // "true" are read as booleans.
            t.Rows.Add("4", "2", "Rack", null, "1", "0", "true", "false", "true", null, "Name+1", "3", null, "2", "4", null, null);
            // "LK" marks a lookup property; PropertySetId 4 and ReferencedPropertySetId "0" come
            // back through the out parameters as 4 and 0.
            t.Rows.Add("5", "LK", "Colour", null, null, null, null, null, null, null, null, "1", "g1", null, "4", "0", "12");

            using var conn = new SQLCommConn(t.CreateDataReader());
            // Each To... call reads the current row, so Read must come before it.
            Assert.True(conn.sdr.Read());
            var ps = conn.ToPropertySet();
            Assert.Equal((4, ps_type.LocationType, "Rack", "", true, false, true), (ps.Id, ps.Type, ps.Name, ps.ViewName, ps.HasName, ps.AllowCustomValues, ps.AllowUsersToEditValues));
            var p = conn.ToProperty(out var parent, out var referenced);
            // The first row has no LookupTableId, so it maps to null.
            Assert.Null(p.LookupTableId);
            Assert.True(conn.sdr.Read());
            p = conn.ToProperty(out parent, out referenced);
            Assert.Equal((5, "Colour", 12, 4, 0, true), (p.Id, p.Name, p.LookupTableId.Value, parent, referenced, p.IsLookup));

            var s = new DataTable();
            foreach (var c in new[] { "PKIndex", "Barcode", "ClientID", "ReaderID", "Property", "Value", "Extra", "Scandate" })
                s.Columns.Add(c, c == "Scandate" ? typeof(DateTime) : typeof(string));
            s.Rows.Add("8", "LOC12", "PC1", "7", "Location", "12", null, DBNull.Value);
            s.Rows.Add("9", "ART5", "PC1", "7", "Article", "EXEC", "5", DBNull.Value);
            using var scans = new SQLCommConn(s.CreateDataReader());
            scans.sdr.Read();
            var bc = scans.ToBarcodeScan();
            // Id comes from PKIndex and Text from Barcode, and a null Extra stays null; this
            // Location row is not executing.
            Assert.Equal((8, "LOC12", "7", null, DateTime.MinValue, false), (bc.Id, bc.Text, bc.ReaderID, bc.Extra, bc.ScanDate, bc.IsExecuting));
            // An article row that BarcodeState.Executing marked reads back as executing.
            scans.sdr.Read();
            Assert.True(scans.ToBarcodeScan().IsExecuting);
        }
    }
}
