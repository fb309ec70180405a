/*
 * Checks the SQL text builders against exact expected strings. It covers table selects with joins
 * and foreign-key subqueries, AND/OR where clauses, ORDER BY, INSERT, UPDATE and insert-or-update
 * commands, quoting of literals and identifiers, and the EXISTS and drop scripts. Each test adds
 * fields or conditions in a fixed order and compares the whole text, so the spacing in the
 * expectations, double spaces included, is part of what is checked. Where a builder also yields a
 * command, the test checks which values became parameters and which were written into the text.
 */
using System;
using System.Data;
using ASMS2.Common;
using Xunit;

namespace Sydevan.Tests._003
{
	public class SQLStringTests
	{
		[Fact]
		public void Select_with_where_conditions_and_parameters()
		{
			var t = new SQLStringTable("dbo", "Item");
			t.AddFieldName("Name");
			var w = new SQLStringAnd(false);
			w.AddFieldByParam("Qty", 5);
			// A null value passed by parameter adds no condition at all: the expected WHERE has no
			// Color term, and the command holds only the Qty parameter.
			w.AddFieldByParam("Color", null);
			// String fields are written into the text, not as parameters, with the embedded single
			// quote doubled ('O''B').
			w.AddStringField("Code", "O'B");
			w.AddNullOrEmpty("Note");
			Assert.Equal("SELECT [dbo].[Item].[Name] FROM [dbo].[Item] WHERE [Qty]=@Qty AND [Code]='O''B' AND  ISNULL ([Note], '')='' ", t.Select + w.Where);
			var cmd = w.ToSqlCommand();
			Assert.Equal(5, cmd.Parameters["Qty"].Value);
			// Only Qty became a parameter; Code and Note appear as text in the WHERE clause.
			Assert.Single(cmd.Parameters);
		}

		[Fact]
		public void Select_forms_top_count_distinct_and_or()
		{
			var t = new SQLStringTable("Item");
			// With no fields added, the count select is built from the table alone.
			Assert.Equal("SELECT COUNT (*)  FROM [Item]", t.SelectCount);
			t.AddFieldName("Id");
			Assert.Equal("SELECT TOP (1) [Item].[Id] FROM [Item]", t.SelectTop(1));
			Assert.Equal("SELECT DISTINCT [Item].[Id] FROM [Item]", t.Distinct);
			var or = new SQLStringOr(true);
			or.AddIsNull("A");
			or.AddNullOr0("B");
			Assert.Equal(" WHERE [A] IS NULL  OR  ISNULL ([B], 0)=0 ", or.Where);
			// Columns appear in the order of the Desc and Asc calls, each with its direction.
			Assert.Equal(" ORDER BY a DESC, b ASC", Order("a", "b"));
			// With no columns the order clause is the empty string, not a bare ORDER BY.
			Assert.Equal("", new SQLStringOrderBy().ToString());
		}

		static string Order(string desc, string asc)
		{
			var o = new SQLStringOrderBy();
			o.Desc(desc);
			o.Asc(asc);
			return o.ToString();
		}

		[Fact]
		public void Foreign_key_subquery_gets_alias_T_on_its_own_table()
		{
			var s = new SQLString();
			s.AddFKField("Order", "ItemId", "ItemName", "Item", "Id", "Name");
			// Here the referenced table Item is also the referring table, so the subquery aliases
			// it T, and [Item].[ParentId] still names the outer row. Leaving out the last argument
			// selects the key column Id itself.
			s.AddFKField("Item", "ParentId", "Parent", "Item", "Id");
			Assert.Equal(" (SELECT TOP (1) [Item].[Name] FROM [Item] WHERE [Item].[Id]=[Order].[ItemId])  AS ItemName, "
				+ " (SELECT TOP (1) [T].[Id] FROM [Item] T WHERE [T].[Id]=[Item].[ParentId])  AS Parent", s.ToString());
		}

		[Fact]
		public void Join_table_adds_its_fields_and_join_clause()
		{
			var t = new SQLStringTable("Order");
			t.AddFieldName("Id");
			var item = new SQLStringTable("Item") { alias = "I" };
			item.AddFieldName("Name");
			// The joined table's fields follow the outer table's own fields in the select list,
			// and both the fields and the ON clause use its alias I.
			t.AddJoinTable(SQLString.LEFTJOIN, "ItemId", item, "Id");
			Assert.Equal("SELECT [Order].[Id], [I].[Name] FROM [Order]  LEFT JOIN [Item] [I] ON [Order].[ItemId]=[I].[Id]", t.Select);
		}

		[Fact]
		public void Insert_update_and_insert_or_update_commands()
		{
			var i = new SQLStringInsert("dbo", "Item", false);
			i.AddNumberField("Qty", 2.5m);
			i.AddStringField("Name", null);
			i.AddDateTimeField("Made", null);
			// Only Qty is written: the null string and the null date add no column. The decimal
			// 2.5 is written with a dot.
			Assert.Equal("INSERT INTO [dbo].[Item] (Qty)  VALUES  (2.5) ", i.ToString());

			var u = new SQLStringUpdate("Item", true);
			// An update with no fields yields empty text rather than a bare UPDATE.
			Assert.Equal("", u.ToString());
			u.AddFieldByParam("Color", null);
			u.AddDateTimeField("Made", null);
			Assert.Equal("UPDATE [Item] SET [Color]=NULL, [Made]=@Made", u.ToString());
			// With true passed to the constructor, a null given by parameter is written as NULL,
			// while a null date becomes a parameter whose value is DBNull.
			Assert.Equal(DBNull.Value, u.ToSqlCommand().Parameters["@Made"].Value);

			var iu = new SQLStringInsertOrUpdate("dbo", "Item", false);
			iu.SetFilter("Id", 7, true);
			Assert.Equal("", iu.ToString());
			iu.AddFieldByParam("Qty", 3);
			var cmd = iu.ToSqlCommand();
			// With false passed to the constructor, the filter becomes the WHERE clause of an
			// UPDATE. The command carries two parameters, Qty and Id.
			Assert.Equal("UPDATE [dbo].[Item] SET [Qty]=@Qty WHERE [Id]=@Id", cmd.CommandText);
			Assert.Equal(2, cmd.Parameters.Count);
			iu = new SQLStringInsertOrUpdate("dbo", "Item", true);
			iu.SetFilter("Id", 7, true);
			iu.AddStringField("Note", "long text", "@note");
			cmd = iu.ToSqlCommand();
			// With true passed to the constructor, the filter column leads the INSERT column list,
			// and the explicit name @note replaces the default parameter name.
			Assert.Equal("INSERT INTO [dbo].[Item] ([Id], [Note])  VALUES  (@Id, @note) ", cmd.CommandText);
			// A size of -1 makes the parameter a max-length string parameter.
			Assert.Equal(-1, cmd.Parameters["@note"].Size);
		}

		[Fact]
		public void Update_without_a_key_condition_gives_no_command()
		{
			// A null key adds no WHERE condition; the update must not reach every row of the table.
			var iu = new SQLStringInsertOrUpdate("dbo", "Item", false);
			iu.SetFilter("Id", null, false);
			iu.AddFieldByParam("Qty", 3);
			Assert.Equal("", iu.ToString());
		}

		[Fact]
		public void Literals_names_and_numbers()
		{
			// A closing bracket inside a name is doubled so that the name stays inside one
			// bracketed identifier.
			Assert.Equal("[a]]b]", SQLString.SQLQuotedIdentifier("a]b"));
			Assert.Equal("dbo.Item", SQLString.SQLFieldName("dbo.Item"));
			// A dotted name is returned unbracketed, and null gives the empty string.
			Assert.Equal("", SQLString.SQLFieldName(null));
			Assert.Equal("[dbo].[Item]", SQLString.SQLName("dbo", "Item"));
			// A comma decimal separator is written as a dot.
			Assert.Equal("2.75", SQLString.SQLNumber("2,75"));
			Assert.Equal("NULL", SQLString.SQLNumber(DBNull.Value));
			Assert.Throws<ArgumentException>(() => SQLString.SQLNumber("abc"));
			Assert.Throws<ArgumentException>(() => SQLString.SQLNumber(double.NaN));
			// Values are written as given, with null as NULL and strings left unquoted.
			Assert.Equal(" VALUES  (1, NULL, x) ", SQLString.SQLValues(1, null, "x"));
			Assert.Equal("EXECUTE sp_x 1, 'a'", Exec());
			var f = new SQLStringFunction("dbo", "fn");
			f.Add("1");
			Assert.Equal("SELECT [dbo].[fn] (1) ", f.ToString());
			// With a number, the alias is prefix, number, underscore and name (A, 5, Name gives
			// A5_Name). With two prefixes, they are joined to the name without a separator.
			Assert.Equal("A5_Name", new SQLAlias("A")[5, "Name"]);
			Assert.Equal("ABName", new SQLAlias("A", "B")["Name"]);
		}

		static string Exec()
		{
			var s = new SQLString();
			s.Add("1");
			s.Add(SQLString.SQLQuote("a"));
			// The procedure name is followed by the added arguments, separated by commas.
			return s.Execute("sp_x");
		}

		[Fact]
		public void Conditional_and_drop_if_exists_scripts()
		{
			// An empty condition gives an empty script whatever the branches hold.
			Assert.Equal("", SQLString.IF_EXISTS("", "a", "b"));
			// With an empty first branch, the test is negated and the second branch becomes the
			// only body.
			Assert.Equal(" IF  NOT EXISTS  (c) \nBEGIN\nb\nEND", SQLString.IF_EXISTS("c", "", "b"));
			Assert.Equal(" IF  EXISTS  (c) \nBEGIN\na\nEND ELSE \nBEGIN\nb\nEND", SQLString.IF_EXISTS("c", "a", "b"));
			// A null second branch leaves out the ELSE part.
			Assert.Equal(" IF  EXISTS  (c) \nBEGIN\na\nEND", SQLString.IF_EXISTS("c", "a", null));
			Assert.Equal("IF EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'[dbo].[T]') AND type in (N'U')) DROP TABLE [dbo].[T]", SQLString.Build_Cmd_DropTable("dbo", "T"));
			Assert.Equal("IF EXISTS (SELECT * FROM sys.views WHERE object_id = OBJECT_ID(N'[dbo].[V]')) DROP VIEW [dbo].[V]", SQLString.Build_Cmd_DropView("dbo", "V"));
			Assert.Contains("N'P', N'PC')) DROP PROCEDURE [dbo].[P]", SQLString.Build_Cmd_DropProcedure("dbo", "P"));
			Assert.Contains("N'FT')) DROP FUNCTION [dbo].[F]", SQLString.Build_Cmd_DropFunction("dbo", "F"));
			// The existence check yields 1 or 0 from a CASE over the same sys.objects lookup that
			// the drop script uses.
			Assert.Equal("SELECT CASE WHEN EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'[dbo].[T]') AND type in (N'U')) THEN 1 ELSE 0 END", new SQLStringTable("dbo", "T").TableExists);
		}
	}
}
