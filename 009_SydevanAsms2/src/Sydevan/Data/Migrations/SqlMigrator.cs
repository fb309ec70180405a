#define DATAMIG
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Dynamic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Concurrent;
using System.Text.Json;

namespace Sydevan.Data.Migrations
{
  public class SqlMigrator
  {
    public List<SqlTable> Tables { get; set; }
    #region Disposable
    HashSet<string> m_TouchedIndexes;
    HashSet<string> m_TouchedForeignKeys;

    Stopwatch Stopwatch;
    StringBuilder script;

#if DATAMIG
    SqlDatabase Database;
#endif
    SqlMigrator( string cs )
    {
      this.script = new StringBuilder();
      this.Stopwatch = Stopwatch.StartNew();
#if DATAMIG
      this.Database = SqlDatabase.Open( cs );
      this.Tables = this.Database.GetSchema();
#endif
    }
    #endregion

    #region Static
    public static bool Contains( string cs, List<SqlTable> tables )
    {
      var mig = new SqlMigrator( cs );
      foreach ( var table in tables )
      {
        var match = mig.Tables.SingleOrDefault( x => x.IsMatch( table ) );
        if ( match == null )
          return false;
        foreach ( var column in table.Columns )
          if ( match.Columns.SingleOrDefault( x => x.IsMatch( column ) && !x.HasChanges( column, false ) ) == null )
            return false;
        if ( table.Indexes != null )
          foreach ( var index in table.Indexes )
          {
            if ( match.Indexes == null )
              return false;
            if ( match.Indexes.SingleOrDefault( x => x.IsMatch( index ) ) == null )
              return false;
          }
        if ( table.Relations != null )
          foreach ( var relation in table.Relations )
          {
            if ( match.Relations == null )
              return false;
            if ( match.Relations.SingleOrDefault( x => x.IsMatch( relation ) ) == null )
              return false;
          }
      }
      return true;
    }
    #endregion

    #region ApplyCustomSchema
    void ApplyCustomSchema()
    {
      var custom_tables = Database.GetCustomSchema();
      foreach ( var ctable in custom_tables )
      {
        var table = Tables.SingleOrDefault( x => x.IsMatch( ctable ) );
        if ( table != null )
          foreach ( var ccolumn in ctable.Columns.Where( x => x.IsCustom ) )
          {
            var column = table.FindCustomColumn( ccolumn.Name );
            if ( column != null && !column.IsMatch( ccolumn ) )
              RenameColumn( table, column, ccolumn.Name );
          }
      }
      ApplySchema( custom_tables, null );
    }

    void RenameColumn( SqlTable oldtable, SqlColumn oldcolumn, string newname )
    {
      this.script.Append( "EXEC sp_rename '[" + oldtable.Schema + "].[" + oldtable.Name + "].[" + oldcolumn.Name + "]', '" + newname + "', 'COLUMN'\r\nGO\r\n" );
      // the owning table goes last, as the others match their references against the old name
      foreach ( var table in Tables.OrderBy( x => object.ReferenceEquals( x, oldtable ) ) )
        table.RenameColumn( oldtable, oldcolumn, newname );
    }

    public static void ApplyCustomSchema( string cs )
    {
      var mig = new SqlMigrator( cs );
      mig.ApplyCustomSchema();
    }
    #endregion

    #region ApplySchema
    public static void ApplySchema( string cs, List<SqlTable> tables, Dictionary<string, List<Dictionary<string, object>>> data )
    {
      var mig = new SqlMigrator( cs );
      mig.ApplySchema( tables, data );
    }

    public static void ApplySchema( string targetcs, string sourcecs )
    {
      var target_mig = new SqlMigrator( targetcs );
      var source_db = SqlDatabase.Open( sourcecs );
      var source_tables = source_db.GetSchema();
      target_mig.ApplySchema( source_tables, null );
    }

    void ApplySchema( List<SqlTable> tables, Dictionary<string, List<Dictionary<string, object>>> data )
    {
      foreach ( var schema in tables.Select( x => x.Schema ).Distinct( StringComparer.OrdinalIgnoreCase ) )
        if ( !this.Database.SchemaExists( schema ) )
          this.script.Append( "create schema [" + schema + "]\r\nGO\r\n" );
      this.m_TouchedForeignKeys = new HashSet<string>( StringComparer.OrdinalIgnoreCase );
      var alter_tables = tables.Where( x => this.Tables.Any( y => y.IsMatch( x ) ) ).ToList();
      var create_tables = tables.Except( alter_tables );
      var create_fka = create_tables.Where( x => x.Relations != null ).SelectMany( x => x.Relations.Select( y => new { Table = x, Relation = y } ) ).ToList();
      foreach ( var table in create_tables )
        this.CreateTable( table );
      foreach ( var table in alter_tables )
        this.AlterTable( table );
      foreach ( var fk in create_fka )
        this.CreateForeignKey( fk.Table, fk.Relation );
      if ( this.m_TouchedForeignKeys.Any() )
        foreach ( var table in this.Tables.Where( x => x.Relations != null ) )
          foreach ( var relation in table.Relations.Where( x => this.m_TouchedForeignKeys.Contains( x.Name ) ) )
            this.CreateForeignKey( table, relation );
      foreach ( var old_table in alter_tables.Where( x => x.Relations != null ) )
      {
        var db_table = Tables.Where( x => x.IsMatch( old_table ) ).Single();
        foreach ( var fk in old_table.Relations )
          if ( db_table.Relations == null || !db_table.Relations.Any( x => x.IsMatch( fk ) ) )
            this.CreateForeignKey( old_table, fk );
      }
      foreach ( var old_table in alter_tables.Where( x => x.Indexes != null ) )
      {
        var db_table = Tables.Where( x => x.IsMatch( old_table ) ).Single();
        foreach ( var index in old_table.Indexes )
          if ( db_table.Indexes == null || !db_table.Indexes.Any( x => x.IsMatch( index ) ) )
            CreateIndex( old_table, index );
      }
      var sql = this.script.ToString();

#if DATAMIG
      if ( data != null && data.Any() )
      {
        using ( var cnn = new SqlConnection( Database.ConnectionString ) )
        {
          cnn.Open();
          using ( var transaction = cnn.BeginTransaction() )
          using ( var cmd = cnn.CreateCommand() )
          {
            cmd.Transaction = transaction;
            foreach ( var command in Regex.Split( sql, @"(^|\s)go(\s|$)", RegexOptions.Singleline | RegexOptions.IgnoreCase ).Where( x => x.Trim().Length > 0 ) )
            {
              cmd.CommandText = command;
              cmd.ExecuteNonQuery();
            }
            var delayed = new HashSet<string>();
            while ( data.Any() )
              try
              {
                Insert( cmd, data.First().Key, data, tables, delayed );
              }
              catch ( Exception ex )
              {
                throw ex;
              }
            transaction.Commit();
          }
        }
        return;
      }
#endif
#if DATAMIG
      Database.Execute( sql );
#endif
    }

    void Insert( SqlCommand cmd, string name, Dictionary<string, List<Dictionary<string, object>>> data, List<SqlTable> tables, HashSet<string> delayed )
    {
      if ( data.ContainsKey( name ) )
      {
        var table = tables.FirstOrDefault( x => x.Name.Equals( name, StringComparison.OrdinalIgnoreCase ) );
        if ( table != null )
        {
          if ( !delayed.Contains( table.Name ) )
          {
            delayed.Add( table.Name );
            foreach ( var fk in table.Relations ?? Enumerable.Empty<SqlRelation>() )
              if ( !fk.TableName.Equals( name, StringComparison.OrdinalIgnoreCase ) )
                Insert( cmd, fk.TableName, data, tables, delayed );
          }
          if ( !data.ContainsKey( name ) )
            return;
          cmd.Parameters.Clear();
          if ( table.Columns.Any( x => x.IsIdentity ) )
          {
            cmd.CommandText = "SET IDENTITY_INSERT [" + table.Schema + "].[" + table.Name + "] ON";
            cmd.ExecuteNonQuery();
          }
          foreach ( var values in data[name] )
          {
            cmd.CommandText = "INSERT INTO [" + table.Schema + "].[" + table.Name + "](" + string.Join( ", ", values.Select( x => "[" + x.Key + "]" ) ) + ") VALUES (" + string.Join( ", ", values.Select( x => "@" + x.Key ) ) + ")";
            cmd.Parameters.Clear();
            foreach ( var name1 in values.Keys )
            {
              var sqlParameter = new SqlParameter();
              sqlParameter.ParameterName = "@" + name1;
              cmd.Parameters.Add( sqlParameter );
            }
            foreach ( SqlParameter prm in cmd.Parameters )
              if ( values.ContainsKey( prm.ParameterName.Substring( 1 ) ) )
                prm.Value = values[prm.ParameterName.Substring( 1 )] ?? DBNull.Value;
              else
                prm.Value = DBNull.Value;
            cmd.ExecuteNonQuery();
          }
          if ( table.Columns.Any( x => x.IsIdentity ) )
          {
            cmd.Parameters.Clear();
            cmd.CommandText = "SET IDENTITY_INSERT [" + table.Schema + "].[" + table.Name + "] OFF";
            cmd.ExecuteNonQuery();
          }
        }
        data.Remove( name );
      }
    }

    void AlterTable( SqlTable table )
    {
      var old_table = this.Tables.Single( x => x.IsMatch( table ) );
      this.m_TouchedIndexes = new HashSet<string>( StringComparer.OrdinalIgnoreCase );
      foreach ( var column in table.Columns )
      {
        var old_column = old_table.Columns.SingleOrDefault( x => x.IsMatch( column ) );
        if ( old_column == null )
          this.CreateColumn( table, column );
        else if ( old_column.HasChanges( column, false ) )
          this.AlterColumn( table, column, old_table, old_column );
      }
      if ( old_table.Indexes != null )
        foreach ( var index in old_table.Indexes.Where( x => this.m_TouchedIndexes.Contains( x.Name ) ) )
          CreateIndex( old_table, index );
    }

    void AlterColumn( SqlTable table, SqlColumn column, SqlTable oldtable, SqlColumn oldcolumn )
    {
      if ( oldcolumn.HasChanges( column, true ) )
      {
        // drop PK, constraints and references to this column

        var touched_fk = this.Tables.Where( x => x.Relations != null ).SelectMany( x => x.Relations.Select( y => new { Referer = x, Relation = y } ) ).Where( x => !this.m_TouchedForeignKeys.Contains( x.Relation.Name ) )
          .Where( x => x.Referer.IsMatch( table ) && x.Relation.Columns.Any( c => c.Referer.Equals( column.Name, StringComparison.OrdinalIgnoreCase ) ) || x.Relation.Refers( table ) && x.Relation.Columns.Any( c => c.Referee.Equals( column.Name, StringComparison.OrdinalIgnoreCase ) ) ).Distinct();
        foreach ( var fk in touched_fk )
        {
          this.m_TouchedForeignKeys.Add( fk.Relation.Name );
          DropConstraint( fk.Referer.Schema, fk.Referer.Name, fk.Relation.Name );
        }
        if ( oldtable.Indexes != null )
          foreach ( var index in oldtable.Indexes.Where( x => !this.m_TouchedIndexes.Contains( x.Name ) && x.Columns.Any( y => oldcolumn.IsMatch( y.Expression ) ) ) )
          {
            this.m_TouchedIndexes.Add( index.Name );
            DropIndex( oldtable, index );
          }
        if ( oldcolumn.Default != null )
          DropConstraint( table.Schema, table.Name, oldcolumn.Default.Name );
        // change column
        if ( column.IsIdentity != oldcolumn.IsIdentity )
          if ( column.IsIdentity )
          {
            this.script.Append( "ALTER TABLE [" + table.Schema + "].[" + table.Name + "] DROP COLUMN [" + column.Name + "]\r\nGO\r\n" );
            this.CreateColumn( table, column );
            return;
          }
          else
            throw new NotImplementedException( "Could not alter column [" + column.Name + "] in table [" + table.Schema + "].[" + table.Name + "]" );
        else
        {
          this.script.Append( "ALTER TABLE [" + table.Schema + "].[" + table.Name + "] ALTER COLUMN [" + column.Name + "] " + column.GetSqlType() );
          if ( !column.IsNullable )
            this.script.Append( " NOT" );
          this.script.Append( " NULL" );
          this.script.Append( "\r\nGO\r\n" );
        }
      }
      else if ( oldcolumn.Default != null )
        this.DropConstraint( table.Schema, table.Name, oldcolumn.Default.Name );
      CreateDefault( table, column.Default != null ? column : oldcolumn );
    }

    void DropIndex( SqlTable table, SqlIndex index )
    {
      if ( index.IsPrimaryKey )
        this.DropConstraint( table.Schema, table.Name, index.Name );
      else
        this.script.Append( "DROP INDEX [" + index.Name + "] ON [" + table.Schema + "].[" + table.Name + "]\r\nGO\r\n" );
    }

    void DropConstraint( string schema, string table, string constraint )
    {
      this.script.Append( "ALTER TABLE [" + schema + "].[" + table + "] DROP CONSTRAINT [" + constraint + "]\r\nGO\r\n" );
    }

    void CreateColumn( SqlTable table, SqlColumn column )
    {
      this.script.Append( "ALTER TABLE [" + table.Schema + "].[" + table.Name + "] ADD [" + column.Name + "] " + column.GetSqlType() );
      if ( column.IsNullable || (column.Default != null && !string.IsNullOrEmpty( column.Default.Expression )) || column.IsIdentity )
      {
        if ( !column.IsNullable )
          this.script.Append( " NOT" );
        this.script.Append( " NULL" );
        if ( column.IsIdentity )
          this.script.Append( " IDENTITY" );
        if ( column.Default != null && !string.IsNullOrWhiteSpace( column.Default.Expression ) )
          this.script.Append( " CONSTRAINT [" + column.Default.Name + "] DEFAULT " + column.Default.Expression );
        this.script.Append( "\r\nGO\r\n" );
      }
      else
      {
        this.script.Append( " NOT NULL CONSTRAINT [fake_default] DEFAULT " + column.GetTypeDefault() );
        this.script.Append( "\r\nGO\r\n" );
        DropConstraint( table.Schema, table.Name, "fake_default" );
      }
    }

    void CreateForeignKey( SqlTable table, SqlRelation relation )
    {
      if ( !string.IsNullOrWhiteSpace( relation.Script ) )
      {
        this.script.Append( relation.Script );
        this.script.Append( "\r\nGO\r\n" );
      }
      this.script.Append( "ALTER TABLE [" + table.Schema + "].[" + table.Name + "] WITH CHECK ADD CONSTRAINT [" + relation.Name + "] FOREIGN KEY (" );
      var i = 0;
      foreach ( var lr1 in relation.Columns )
      {
        if ( i++ > 0 )
          this.script.Append( ", " );
        this.script.Append( "[" + lr1.Referer + "]" );
      }
      this.script.Append( ") REFERENCES [" + relation.TableSchema + "].[" + relation.TableName + "] (" );
      i = 0;
      foreach ( var lr1 in relation.Columns )
      {
        if ( i++ > 0 )
          this.script.Append( ", " );
        this.script.Append( "[" + lr1.Referee + "]" );
      }
      this.script.Append( ")\r\nGO\r\n" );
    }

    void CreateTable( SqlTable table )
    {
      if ( table == null )
        return;
      this.script.Append( "CREATE TABLE [" + table.Schema + "].[" + table.Name + "]\r\n(\r\n" );
      var i = 0;
      foreach ( var column in table.Columns )
      {
        if ( i++ > 0 )
          this.script.Append( ",\r\n" );
        this.script.Append( "\t[" + column.Name + "] " + column.GetSqlType() );
        if ( !column.IsNullable )
          this.script.Append( " NOT" );
        this.script.Append( " NULL" );
        if ( column.IsIdentity )
          this.script.Append( " IDENTITY" );
      }
      this.script.Append( "\r\n)\r\nGO\r\n" );
      foreach ( var column in table.Columns )
        CreateDefault( table, column );
      if ( table.Indexes != null )
        foreach ( var index in table.Indexes )
          CreateIndex( table, index );
    }

    void CreateIndex( SqlTable table, SqlIndex index )
    {
      if ( index.IsPrimaryKey )
      {
        this.script.Append( "ALTER TABLE [" + table.Schema + "].[" + table.Name + "] ADD CONSTRAINT [" + index.Name + "] PRIMARY KEY" );
        if ( (index.IsClustered) )
          this.script.Append( " CLUSTERED" );
        this.script.Append( " (" );
      }
      else
      {
        this.script.Append( "CREATE " );
        if ( (index.IsUnique) )
          this.script.Append( "UNIQUE " );
        if ( !(index.IsClustered) )
          this.script.Append( "NON" );
        this.script.Append( "CLUSTERED INDEX [" + index.Name + "] ON [" + table.Schema + "].[" + table.Name + "] (" );
      }
      var i = 0;
      foreach ( var column in index.Columns )
      {
        if ( i++ > 0 )
          this.script.Append( ", " );
        this.script.Append( "[" + column.Expression + "] " + column.GetSort() );
      }
      this.script.Append( ")\r\nGO\r\n" );
    }

    void CreateDefault( SqlTable table, SqlColumn column )
    {
      if ( column.Default == null )
        return;
      if ( string.IsNullOrEmpty( column.Default.Expression ) )
        return;
      this.script.Append( "ALTER TABLE [" + table.Schema + "].[" + table.Name + "] ADD CONSTRAINT [" + column.Default.Name + "] DEFAULT " + column.Default.Expression + " FOR [" + column.Name + "]\r\nGO\r\n" );
    }
    #endregion
  }

  public class SqlRelation
  {
    [JsonIgnore]
    public SqlTable Owner { get; set; }
    public string Name { get; set; }
    public HashSet<string> OldNames { get; set; }
    public string TableSchema { get; set; }
    public string TableName { get; set; }
    public List<SqlMapping> Columns { get; set; }
    public string Script { get; set; }

    public bool IsMatch( SqlRelation other )
    {
      if ( !string.Equals( this.TableSchema, other.TableSchema, StringComparison.OrdinalIgnoreCase ) )
        return false;
      if ( !string.Equals( this.TableName, other.TableName, StringComparison.OrdinalIgnoreCase ) )
        return false;
      if ( this.Columns.Count != other.Columns.Count )
        return false;
      if ( Enumerable.Range( 0, this.Columns.Count ).Any( x => !this.Columns[x].IsMatch( other.Columns[x] ) ) )
        return false;
      return true;
    }

    public bool Refers( SqlTable table )
    {
      if ( !this.TableSchema.Equals( table.Schema, StringComparison.OrdinalIgnoreCase ) )
        return false;
      if ( !this.TableName.Equals( table.Name, StringComparison.OrdinalIgnoreCase ) )
        return false;
      return true;
    }

    public bool IsCustom => Columns.Any( x => Regex.IsMatch( x.Referer, @"^P\d+_", RegexOptions.IgnoreCase ) );
  }
}
