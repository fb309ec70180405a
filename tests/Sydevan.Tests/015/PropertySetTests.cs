/*
 * Tests the property-set model in memory: the tree of derived types, merging of base properties,
 * the table each set type maps to, column names that carry property ids, value conversion, and
 * BindingRow's tracking of edits and validation. Set builds a set and points each of its
 * properties back to it, so properties report their parent. BindingRowTests pair rows keyed by
 * column names such as P3_Code with properties carrying validators, and check both the boolean and
 * the throwing result of Validate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ASMS2.BO;
using ASMS2.BO.Validation;
using Xunit;

namespace Sydevan.Tests._015
{
    public class PropertySetTests
    {
        /// <summary>
        /// Builds a set holding the given properties and sets each property's ParentPropertySet to
        /// it.
        /// </summary>
        static PropertySet Set(int id, string name, ps_type type, params Property[] props)
        {
            var ps = new PropertySet { Id = id, Name = name, Type = type, Properties = props.ToList() };
            foreach (var p in props)
                p.ParentPropertySet = ps;
            return ps;
        }

        [Fact]
        public void TypeTreeFindsDerivedTypesAndMergesBaseProperties()
        {
            var root = Set(1, "Product", ps_type.ProductType, new Property("Width", "int") { Id = 5 });
            var sheet = Set(2, "Sheet", ps_type.ProductType, new Property("Thick", "double") { Id = 6 });
            var mdf = Set(3, "MDF", ps_type.ProductType);
            root.DerivedTypes = new List<PropertySet> { sheet };
            sheet.DerivedTypes = new List<PropertySet> { mdf };
            // The same base is added twice, yet MergedWithBase lists Width once, so a repeated
            // base is not added again.
            sheet.AddBaseType(root);
            sheet.AddBaseType(root);

            // Levels start at the given number and grow by one per step down: Product 0, Sheet 1,
            // MDF 2.
            var tree = root.TreeDerivations(0);
            Assert.Same(mdf, tree.Children.Single().Children.Single().Value);
            Assert.Equal(2, tree.Children[0].Children[0].Level);
            Assert.Same(mdf, root.FindDerivedPropertySet(3));
            // The search goes only downward, so asking Sheet for its base Product gives null.
            Assert.Null(sheet.FindDerivedPropertySet(1));
            // Base properties come first, and merging leaves Sheet's own list with its single
            // property.
            Assert.Equal(new[] { "Width", "Thick" }, sheet.MergedWithBase.Properties.Select(x => x.Name));
            Assert.Single(sheet.Properties);
            // Sheet has derived types as root does but is not a base type; the difference is that
            // it has a base.
            Assert.True(root.IsBaseType && !sheet.IsBaseType);
        }

        [Fact]
        public void TablesFollowTheSetType()
        {
            // Product and location types map to their base table, while ItemLocation and plain
            // property sets use their own name.
            Assert.Equal("Product", Set(2, "Sheet", ps_type.ProductType).BaseName);
            Assert.Equal("Location", Set(4, "Rack", ps_type.LocationType).BaseName);
            Assert.Equal("ItemLocation", Set(7, "ItemLocation", ps_type.ItemLocation).BaseName);
            Assert.Equal("Colours", Set(8, "Colours", ps_type.PropertySet).BaseName);
            // The numeric type 2 converts to LocationType.
            Assert.Equal(ps_type.LocationType, PropertySet.ToType(2L));
        }

        [Theory]
        [InlineData("P17_Name", true, 17, "Name", 0)]
        [InlineData("P3x17_Name_2", true, 17, "Name_2", 3)]
        [InlineData("Price", false, -1, "x", -1)]
        public void ColumnNamesGiveIdsAndName(string column, bool ok, int id, string name, int inner)
        {
            int pid = -1, pinner = -1;
            string pname = "x";
            // P17_Name gives id 17 and inner 0; P3x17_Name_2 gives inner 3 from before the x and
            // keeps later underscores in the name; a name without the P form returns false and
            // leaves the refs untouched.
            Assert.Equal(ok, Property.ExtractIdAndName(column, ref pid, ref pname, ref pinner));
            Assert.Equal((id, name, inner), (pid, pname, pinner));
        }

        [Fact]
        public void ColumnNameOfANestedPropertyCarriesTheInnerId()
        {
            var p = new Property("Thick", "double") { Id = 9 };
            Assert.Equal("P9_Thick", p.DBColumnName);
            // The clone gets inner id 6, which puts 6x before the id, while the original's name
            // stays P9_Thick.
            var viaMat = p.Clone();
            viaMat.InnerProperty = new Property("Mat", "FK") { Id = 6 };
            Assert.Equal("P6x9_Thick", viaMat.DBColumnName);
            Assert.Equal("P9_Thick", p.DBColumnName);
        }

        [Fact]
        public void ValuesAreStoredAsTheColumnTypeAndBlankAsNull()
        {
            // Values are converted to the declared type, a string to double and a long to int; a
            // blank string gives null and non-numeric text throws FormatException.
            Assert.Equal(2.5, new Property("Thick", "double").CheckValue("2.5"));
            Assert.Equal(12, new Property("Qty", "int").CheckValue(12L));
            Assert.Null(new Property("Qty", "int").CheckValue(" "));
            Assert.Equal("a", new Property("Note", "string").CheckValue("a"));
            Assert.Throws<FormatException>(() => new Property("Qty", "int").CheckValue("abc"));
        }
    }

    public class BindingRowTests
    {
        [Fact]
        public void EditsAreTrackedAgainstTheInitialValues()
        {
            var row = new BindingRow(new Dictionary<string, object> { { "Id", 4 }, { "Name", "A" }, { "TypeId", "7" } });
            // Keys match without regard to case, so name edits the Name column and the edit is
            // listed under Name.
            row["name"] = "B";
            row["P5_Width"] = 10;
            // Setting TypeId to 7 where it held the text 7 is not counted as an edit, while a new
            // key such as P5_Width is.
            row["TypeId"] = 7;

            Assert.Equal(new[] { "Name", "P5_Width" }, row.EditedDictionary.Keys.OrderBy(x => x));
            // CloneAndReject restores Name to A and drops keys added since creation;
            // CloneAndAccept keeps the new values and clears the edit list.
            Assert.Equal("A", row.CloneAndReject()["Name"]);
            Assert.False(row.CloneAndReject().ContainsKey("P5_Width"));
            var accepted = row.CloneAndAccept();
            Assert.Empty(accepted.EditedDictionary);
            Assert.Equal("B", accepted["Name"]);
            // GetIntOrZero converts the text 7 and gives 0 for a missing key; GetInt gives the
            // default passed for a missing one.
            Assert.Equal(7, row.GetIntOrZero("TypeId"));
            Assert.Equal(0, row.GetIntOrZero("ParentId"));
            Assert.Equal(-1, row.GetInt("Missing", -1));
        }

        [Fact]
        public void ValidateChecksEachPropertysRules()
        {
            var len = new Property("Code", "string") { Id = 3 };
            // Code is required, 2 to 4 characters long and upper-case letters only; Qty must lie
            // from 1 to 99, with the bounds given as text.
            len.Validators = new List<BaseValidator> { new RequiredValidator(len), new LengthValidator(len) { Min = 2, Max = 4 }, new PatternValidator(len) { Pattern = "^[A-Z]+$" } };
            var qty = new Property("Qty", "int") { Id = 4 };
            qty.Validators = new List<BaseValidator> { new RangeValidator(qty) { From = "1", To = "99" } };
            var props = new List<Property> { len, qty };

            Assert.True(new BindingRow(new Dictionary<string, object> { { "P3_Code", "AB" }, { "P4_Qty", 5 } }) { Properties = props }.Validate(false));
            var bad = new BindingRow(new Dictionary<string, object> { { "P3_Code", "abcde" }, { "P4_Qty", 100 } }) { Properties = props };
            // With true Validate returns false; with false it throws one ArgumentException with a
            // line per failure: length and pattern on Code and range on Qty make three.
            Assert.False(bad.Validate(true));
            var ex = Assert.Throws<ArgumentException>(() => bad.Validate(false));
            Assert.Equal(3, ex.Message.Split(Environment.NewLine).Length);
            // A row with no values fails the Required rule, while a row with no Properties has
            // nothing to check and passes.
            Assert.Throws<ArgumentException>(() => new BindingRow { Properties = props }.Validate(false));
            Assert.True(new BindingRow().Validate(false));
        }
    }
}
