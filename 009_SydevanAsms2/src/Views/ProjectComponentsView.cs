/*
 * Builds the SQL for a view with one row per component, joined to its project. It adds every
 * project column and every non-key component column. Each foreign key whose name matches
 * CustomColumnMatch is followed one level into the referenced table, pulling in that table's
 * matching columns. When such a column points at LookupTableItems, the view also adds its Label
 * and Code. A single alias counter (t1, t2, ...) runs across both the project pass and the
 * component pass, so every joined table gets a unique alias.
 */
using System.ComponentModel.DataAnnotations;
using System.Text;
using System.Text.RegularExpressions;
using Sydevan.Data.Business;
using Sydevan.Data.Metadata;

namespace Sydevan.Asms2.Views;

[View("view_ProjectComponents")]
public abstract class ProjectComponentsView : BusinessEntityView
{
    /// <summary>
    /// Returns a SELECT list joined with "\r\n, " followed by the FROM/JOIN text gathered in
    /// subQuerySql. The schema lookups pass true as their second argument.
    /// </summary>
    public static string GetSql(DbSchema schema)
    {
        var subQuerySql = new StringBuilder();
        var columnDefinitions = new List<string>();

        var componentTable = schema.Get("Components", true);
        var projectTable = schema.Get("Projects", true);
        // Counts every LEFT JOIN added so far. It is shared by both loops, and its current value
        // is the alias number of the newest join.
        var subQueryCount = 0;

        // Component columns
        columnDefinitions.Add($"b.Id as Id");

        // Project columns
        subQuerySql.Append($" FROM Projects a INNER JOIN Components b ON a.Id = b.IdProject");
        // Every project column is exposed as Project_<name>, including Id, which becomes the
        // Project_Id property below.
        foreach (var column in projectTable.Columns)
        {
            columnDefinitions.Add($"a.{column.Id} AS Project_{column.Id}");
            if (column.IsForeignKey)
            {
                // Only foreign keys whose names match the pattern are joined. Other foreign keys
                // appear only as their raw id column.
                var projectRef = CustomColumnMatch.Match(column.Id);
                if (projectRef.Success)
                {
                    subQueryCount++;
                    // Joins the referenced table on its single primary-key column. Single() throws
                    // if that table's key has more than one column or none.
                    subQuerySql.AppendLine()
                        .Append("LEFT JOIN ").Append(column.Referee.Id).Append(" AS ").Append('t').Append(subQueryCount)
                        .Append(" ON ").Append("a.").Append(column.Id)
                        .Append(" = ").Append('t').Append(subQueryCount).Append('.')
                        .Append(column.Referee.PrimaryKey.Single().Id);

                    // Keeps this join's alias, because a lookup join inside the inner loop may
                    // move subQueryCount on.
                    var baseAlias = subQueryCount;
                    foreach (var p in column.Referee.Columns.Where(x => !x.IsPrimaryKey))
                    {
                        if (IncludeColumns.Contains(p.Id))
                        {
                            // Only columns listed in IncludeColumns are copied under their plain
                            // names as Project_<fk>_<column>.
                            columnDefinitions.Add($"t{baseAlias}.{p.Id} AS Project_{column.Id}_{p.Id}");
                        }

                        var projectProperty = CustomColumnMatch.Match(p.Id);
                        if (projectProperty.Success)
                        {
                            // The name combines the "id" group of the outer match with the "id"
                            // and "name" groups of the inner match. For example, outer id 5 with
                            // inner id 3 and name Color gives P5x3_Color.
                            var columnName = "P" + projectRef.Groups["id"].Value + "x" +
                                             projectProperty.Groups["id"].Value + "_" +
                                             projectProperty.Groups["name"].Value;
                            columnDefinitions.Add($"t{baseAlias}.{p.Id} AS {columnName}");

                            if (p.IsForeignKey && p.Referee.Id.Equals("LookupTableItems", StringComparison.OrdinalIgnoreCase))
                            {
                                // A lookup join hangs off the referenced table's alias
                                // (baseAlias), not off the project table.
                                subQueryCount++;
                                subQuerySql.AppendLine()
                                    .Append("LEFT JOIN ").Append(p.Referee.Id).Append(" AS ").Append('t')
                                    .Append(subQueryCount)
                                    .Append(" ON ").Append('t').Append(baseAlias).Append('.')
                                    .Append(p.Id)
                                    .Append(" = ").Append('t').Append(subQueryCount).Append('.')
                                    .Append(p.Referee.PrimaryKey.Single().Id);

                                // Label and Code of the lookup item are exposed as
                                // <columnName>_Label and <columnName>_Code.
                                columnDefinitions.Add($"t{subQueryCount}.Label AS {columnName}_Label");
                                columnDefinitions.Add($"t{subQueryCount}.Code AS {columnName}_Code");
                            }
                        }
                    }
                }
            }
        }

        // Loop references from component table
        foreach (var column in componentTable.Columns)
        {
            // The component key is already selected as b.Id AS Id, so it is skipped here.
            if (column.IsPrimaryKey)
                continue;
            // Component columns are prefixed Component_, so they cannot clash with the Project_
            // names from the first loop.
            columnDefinitions.Add($"b.{column.Id} AS Component_{column.Id}");

            if (column.IsForeignKey)
            {
                var match = CustomColumnMatch.Match(column.Id);
                if (match.Success)
                {
                    // Same join logic as the project pass, but anchored on the component alias b.
                    subQueryCount++;
                    subQuerySql.AppendLine()
                        .Append("LEFT JOIN ").Append(column.Referee.Id).Append(" AS ").Append('t').Append(subQueryCount)
                        .Append(" ON ").Append("b.").Append(column.Id)
                        .Append(" = ").Append('t').Append(subQueryCount).Append('.')
                        .Append(column.Referee.PrimaryKey.Single().Id);

                    var baseAlias = subQueryCount;
                    foreach (var p in column.Referee.Columns.Where(x => !x.IsPrimaryKey))
                    {
                        if (IncludeColumns.Contains(p.Id))
                        {
                            columnDefinitions.Add($"t{baseAlias}.{p.Id} AS Component_{column.Id}_{p.Id}");
                        }

                        var projectProperty = CustomColumnMatch.Match(p.Id);
                        if (projectProperty.Success)
                        {
                            var columnName = "P" + match.Groups["id"].Value + "x" +
                                             projectProperty.Groups["id"].Value + "_" +
                                             projectProperty.Groups["name"].Value;
                            // Custom columns reached through a component get the Component_
                            // prefix, so they stay apart from the unprefixed P..x.. names built in
                            // the project pass.
                            columnDefinitions.Add($"t{baseAlias}.{p.Id} AS Component_{columnName}");

                            if (p.IsForeignKey && p.Referee.Id.Equals("LookupTableItems", StringComparison.OrdinalIgnoreCase))
                            {
                                subQueryCount++;
                                subQuerySql.AppendLine()
                                    .Append("LEFT JOIN ").Append(p.Referee.Id).Append(" AS ").Append('t')
                                    .Append(subQueryCount)
                                    .Append(" ON ").Append('t').Append(baseAlias).Append('.')
                                    .Append(p.Id)
                                    .Append(" = ").Append('t').Append(subQueryCount).Append('.')
                                    .Append(p.Referee.PrimaryKey.Single().Id);

                                // The lookup Label and Code also carry the Component_ prefix here.
                                columnDefinitions.Add($"t{subQueryCount}.Label AS Component_{columnName}_Label");
                                columnDefinitions.Add($"t{subQueryCount}.Code AS Component_{columnName}_Code");
                            }
                        }
                    }
                }
            }
        }

        // subQuerySql starts with " FROM", so plain concatenation is enough to join the column
        // list and the FROM clause.
        return "SELECT " + string.Join("\r\n, ", columnDefinitions) + subQuerySql;
    }

    /// <summary>
    /// Each component appears once in the view, so its Id serves as the key.
    /// </summary>
    [Key]
    public abstract int Id { get; set; }
    public abstract int Project_Id { get; set; }
}
