/*
 * Runs string criteria through the dynamic query extensions over the sample Part rows and compares
 * the Ids that match. The tests cover the criteria language's operators and functions, blank and
 * invalid criteria, typed expression binding, dictionary filters, and the Rewrite step that
 * projections and orderings run after. The collection attribute keeps these tests from running in
 * parallel with others in the same collection.
 */
using Sydevan.Data.Dynamic;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Xunit;

namespace Sydevan.Tests.SydevanData
{
    [Collection("Sydevan.Data serial")]
    public class CriteriaQueryTests
    {
        /// <summary>
        /// Filters a fresh sample with the criteria text and returns the matching Ids in sample
        /// order.
        /// </summary>
        static int[] Ids(string criteria) => Part.Sample().AsQueryable().Where(criteria).Select(x => x.Id).ToArray();

        /// <summary>
        /// Bracketed names, doubled quotes inside strings, dates between # marks, Between with a
        /// bracketed pair and dotted member paths are all accepted by the parser.
        /// </summary>
        [Theory]
        [InlineData("Id=2", new[] { 2 })]
        [InlineData("[Name] = 'b''c'", new[] { 2 })]
        [InlineData("Qty > 5 And Not Active", new[] { 2, 4 })]
        [InlineData("Qty <= 1 Or Name Is Null", new[] { 1, 3 })]
        [InlineData("Id In (1, 3) Or Id Not In (1, 2, 3)", new[] { 1, 3, 4 })]
        [InlineData("Price Is Not Null And Price >= 2.5", new[] { 1, 4 })]
        [InlineData("Contains([Name], 'y') Or StartsWith(Name, 'al') Or EndsWith(Name, 'c')", new[] { 1, 2, 4 })]
        [InlineData("Made >= #2024-01-01# And Active = True", new[] { 3 })]
        [InlineData("Kind = 'Edge' And Qty Between (5, 8)", new[] { 2 })]
        [InlineData("Parent.Name = 'alpha' And IsNull(Price, 0) = 0", new[] { 2 })]
        [InlineData("Name > 'b' Or Name Like '%ph%'", new[] { 1, 2, 4 })]
        [InlineData("Qty * 2 - 1 = 11", new[] { 2 })]
        [InlineData("Upper(Name) = 'XYZ' Or Len(Name) > 4 Or Lower(Name) Is Null", new[] { 1, 3, 4 })]
        public void WhereAppliesCriteria(string criteria, int[] expected)
        {
            Assert.Equal(expected, Ids(criteria));
        }

        [Fact]
        public void WhereLeavesBlankAndRejectsWrongCriteria()
        {
            // Whitespace-only criteria filter nothing, so all four sample rows come back.
            Assert.Equal(4, Ids(" ").Length);
            // Each kind of failure has its own exception: an unknown member gives
            // ArgumentException, an unclosed bracket gives FormatException, and text compared with
            // a date member gives InvalidOperationException.
            Assert.Throws<ArgumentException>(() => Ids("Weight = 1"));
            Assert.Throws<FormatException>(() => Ids("Qty = (1"));
            Assert.Throws<InvalidOperationException>(() => Ids("Made = 'soon'"));
        }

        [Fact]
        public void ExpressionsBindAndCheckTheirType()
        {
            typeof(Part).ValidateExpression("Qty * 2", typeof(int));
            // Assert.Throws needs the exact type, so a type mismatch is reported as a plain
            // Exception and not as a subclass.
            Assert.Throws<Exception>(() => typeof(Part).ValidateExpression("Name", typeof(int)));

            var p = Expression.Parameter(typeof(Part));
            // The expression is bound to the parameter, and Concat joins text and a number into
            // one string.
            var label = Expression.Lambda<Func<Part, string>>(p.Select("Concat(Name, '-', Qty)"), p).Compile();
            var qty = Expression.Lambda<Func<Part, int?>>(p.Select("Qty"), p).Compile();
            Assert.Equal("xyz-9", label(Part.Sample()[3]));
            Assert.Equal(6, qty(Part.Sample()[1]));
        }

        [Fact]
        public void FilterMatchesValueListsAndCollections()
        {
            // Filter values are string arrays. "[4, 9]" is read as a list of values for Qty, and
            // "7" is matched as a member of the Tags collection.
            var filter = new Dictionary<string, object> { { "Qty", new[] { "[4, 9]" } }, { "Tags", new[] { "7" } } };
            var result = ((IQueryable<Part>)Part.Sample().AsQueryable().Filter(filter)).Select(x => x.Id);
            Assert.Equal(new[] { 3 }, result);
            // Filter replaces the dictionary entry with the parsed list of ints.
            Assert.Equal(new List<int> { 4, 9 }, filter["Qty"]);

            var any = new Dictionary<string, object> { { "Tags", new[] { "[8, 9]" } } };
            // A list given for a collection member matches rows whose collection holds any of the
            // values.
            Assert.Equal(new[] { 2, 3 }, ((IQueryable<Part>)Part.Sample().AsQueryable().Filter(any)).Select(x => x.Id));
            Assert.ThrowsAny<Exception>(() => Part.Sample().AsQueryable().Filter(new Dictionary<string, object> { { "Weight", new[] { "1" } } }));
        }

        [Fact]
        public void ProjectionFollowsPathsAfterRewrite()
        {
            // Rewrite runs before CreateProjection, which fills PartView's Name, Qty and
            // ParentName from the row and its Parent path.
            var query = Part.Sample().AsQueryable().Where("Parent.Name Is Not Null").Rewrite();
            var views = query.CreateProjection<PartView>().ToList();
            Assert.Equal(new[] { "b'c", null }, views.Select(x => x.Name));
            Assert.Equal(new int?[] { 6, 4 }, views.Select(x => x.Qty));
            Assert.All(views, x => Assert.Equal("alpha", x.ParentName));
        }

        [Fact]
        public void RewriteKeepsInListsAndThenBy()
        {
            // "In" becomes Enumerable.Contains over an array of the values.
            Assert.Equal(new[] { 1, 3 }, Part.Sample().AsQueryable().Where("Id In (1, 3)").Rewrite().Select(x => x.Id));
            // The secondary descending order must survive Rewrite: rows are grouped by Kind and
            // then sorted by Qty from high to low within each Kind.
            var sorted = Part.Sample().AsQueryable().OrderBy(x => x.Kind).ThenByDescending(x => x.Qty).Rewrite();
            Assert.Equal(new[] { 3, 1, 4, 2 }, sorted.Select(x => x.Id));
        }
    }
}
