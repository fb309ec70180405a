/*
 * Builds a two-table schema in memory, generates an assembly from it, and checks the context and
 * entity types it yields through reflection. BaseContextType is static, so the test sets it to
 * TestDbContext only around generation and restores it in finally. The class runs in the
 * collection that has parallelization switched off.
 */
using Sydevan.Data.Business;
using Sydevan.Data.Dynamic;
using Sydevan.Data.Metadata;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Linq;
using System.Reflection;
using Xunit;

namespace Sydevan.Tests.SydevanData
{
    /// <summary>The program's own context subclass plays this part (a parameterless constructor with its connection string).</summary>
    public class TestDbContext : DynamicDbContext
    {
        /// <summary>
        /// The connection string only goes to the base class; the test checks that the generated
        /// context derives from this class.
        /// </summary>
        public TestDbContext() : base("Server=localhost;Database=Stock;Integrated Security=true") { }

        /// <summary>Sets the base context type for a while and gives back the one before.</summary>
        public static Type Use(Type type)
        {
            // Returning the previous type lets the caller put it back in a finally block.
            var before = BaseContextType;
            BaseContextType = type;
            return before;
        }
    }

    [Collection("Sydevan.Data serial")]
    public class DynamicAssemblyTests
    {
        [Fact]
        public void SchemaBecomesContextAndEntityTypes()
        {
            // Rows as the schema query returns them (type, key, identity, null, order, reference).
            var schema = new DbSchema();
            var kinds = schema.GetOrAdd("Kinds");
            var parts = schema.GetOrAdd("Part Items");
            kinds.GetOrAdd("Id").SetType("int primary key identity not null order(1)");
            kinds.GetOrAdd("Name").SetType("nvarchar(50) null order(2)");
            parts.GetOrAdd("Id").SetType("int primary key identity not null order(1)");
            parts.GetOrAdd("Qty").SetType("decimal(18, 2) null order(2)");
            // reference(Kinds) produces a RefKind property on Part_Items and a Part_ItemsByRefKind
            // property on Kinds, as checked below.
            parts.GetOrAdd("KindId").SetType("int null order(3) reference(Kinds)");
            // An unsupported column type is refused as soon as SetType is called; it is tried on a
            // separate schema so the main one stays valid.
            Assert.Throws<NotSupportedException>(() => new DbSchema().GetOrAdd("Shapes").GetOrAdd("Shape").SetType("geography null order(1)"));
            foreach (var table in schema.Tables)
            {
                // Each generated entity derives from BusinessEntity, which is why the cast further
                // down works.
                table.SetBaseType(typeof(BusinessEntity));
            }

            var before = TestDbContext.Use(typeof(TestDbContext));
            Type context;
            try
            {
                context = DynamicAssembly.GenerateAssembly(schema);
            }
            finally
            {
                TestDbContext.Use(before);
            }
            Assert.Equal("DynamicDb", context.Name);
            Assert.Equal(typeof(TestDbContext), context.BaseType);
            // The space in "Part Items" becomes an underscore in the type and DbSet names, while
            // the Table attribute keeps the real name.
            var part = context.Assembly.GetType("Part_Items");
            Assert.Equal("Part Items", part.GetCustomAttribute<TableAttribute>().Name);
            Assert.NotNull(part.GetProperty("Id").GetCustomAttribute<KeyAttribute>());
            // A column marked null becomes a nullable decimal.
            Assert.Equal(typeof(decimal?), part.GetProperty("Qty").PropertyType);
            Assert.Equal(context.Assembly.GetType("Kinds"), part.GetProperty("RefKind").PropertyType);
            Assert.Equal(typeof(DbSet<>).MakeGenericType(part), context.GetProperty("Part_Items").PropertyType);
            Assert.NotNull(context.Assembly.GetType("Kinds").GetProperty("Part_ItemsByRefKind"));

            var entity = (BusinessEntity)Activator.CreateInstance(part);
            // SetValue converts the text "2.5" to the property's decimal type.
            entity.SetValue("Qty", "2.5");
            Assert.Equal(2.5m, entity.GetValue<decimal?>("Qty"));
        }
    }
}
