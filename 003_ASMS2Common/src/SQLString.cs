/*
 * Builds T-SQL text and its SqlParameter list on the client, without touching a connection except
 * in SQLServerVersion. SQLString collects items in `fields`, putting `delim` between them: ", " by
 * default, and " AND " or " OR " in the filter subclasses. Values go in either as literal text
 * (SQLQuote, SQLNumber) or as "@name" placeholders whose parameters are kept in Params. Subclasses
 * override ToString to wrap the collected items in a full statement: SELECT/FROM/JOIN for a table,
 * INSERT with separate column and value lists, UPDATE ... SET, a combined insert-or-update with
 * its own WHERE builder, ORDER BY, and a function call. Items are added first; ToString or
 * ToSqlCommand is called last, and ToSqlCommand copies the collected parameters into the new
 * command. Static helpers bracket identifiers, format literals, and build IF EXISTS and DROP
 * scripts, while SQLAlias builds prefixed column aliases.
 */
using System;
using System.Collections;
using System.Data.SqlClient;
using System.Globalization;

namespace ASMS2.Common
{
    /// <summary>
    /// Samenstellen van een SqlCommand op de client
    /// met SQL-string en parameters
    /// </summary>
    public class SQLString
    {
        /// <summary>
        /// Written as unquoted value text when a null value is kept, so the column gets SQL NULL
        /// rather than the text 'NULL'.
        /// </summary>
        public const string NULLSTR = "NULL";
        /// <summary>
        /// The keyword constants carry their own spaces so they can be concatenated directly, e.g.
        /// SELECT + "a" + FROM + "t" gives "SELECT a FROM t".
        /// </summary>
        public const string SELECT = "SELECT ";
        public const string COUNT = "COUNT ";
        public const string DISTINCT = "DISTINCT ";
        public const string TOP = "TOP ";
        public const string FROM = " FROM ";
        public const string INSERTINTO = "INSERT INTO ";
        public const string VALUES = " VALUES ";
        public const string UPDATE = "UPDATE ";
        public const string DELETE = "DELETE ";
        public const string WHERE = " WHERE ";
        public const string GROUPBY = " GROUP BY ";
        public const string AND = " AND ";
        public const string OR = " OR ";
        /// <summary>
        /// The bracket constants also carry spaces, so Haakjes("x") gives " (x) ".
        /// </summary>
        public const string HAAKJEOPEN = " (";
        public const string HAAKJETOE = ") ";
        public const string COMMA = ", ";
        public const string SET = " SET ";

        public const string ORDER_BY = " ORDER BY ";
        public const string ORDER_DESC = " DESC";
        public const string ORDER_ASC = " ASC";

        public const string INNERJOIN = " INNER JOIN ";
        public const string LEFTJOIN = " LEFT JOIN ";
        public const string ON = " ON ";

        public const string IF = " IF ";
        public const string EXISTS = " EXISTS ";
        public const string NOT_EXISTS = " NOT EXISTS ";
        public const string ELSE = " ELSE ";

        public const string EXECUTE = "EXECUTE ";

        public const string AS = " AS ";
        public const string ISNULL = " ISNULL ";

        public const string CREATEVIEW = "CREATE VIEW ";

        public const string ALTERVIEW = "ALTER VIEW ";

        /// <summary>
        /// includeNullFields decides whether the Add*Field methods write a null or DBNull value as
        /// NULL or skip it. Subclass constructors then replace delim and CmdType.
        /// </summary>
        public SQLString(bool includeNullFields)
        {
            delim = COMMA;
            fields = String.Empty;
            this.includeNullFields = includeNullFields;
            this.CmdType = sql_type.select;
        }
        /// <summary>
        /// Same starting state, with null values kept as NULL.
        /// </summary>
        public SQLString()
        {
            delim = COMMA;
            fields = String.Empty;
            this.includeNullFields = true;
            this.CmdType = sql_type.select;
        }
        /// <summary>
        /// Returns only the joined items; subclasses override this to return a whole statement, and
        /// ToSqlCommand uses whichever override applies.
        /// </summary>
        public override string ToString()
        {
            return fields;
        }

        /// <summary>
        /// Virtual so SQLStringTable can return "*" when no columns were added.
        /// </summary>
        public virtual string FieldList
        {
            get { return fields; }
        }

        /// <summary>
        /// Goes through FieldList, so on a table builder with no columns this gives " (*) ".
        /// </summary>
        public string FieldsBetweenBrackets { get { return HAAKJEOPEN + this.FieldList + HAAKJETOE; } }

        public bool HasFields { get { return (!String.IsNullOrEmpty(fields)); } }
        /// <summary>
        /// Holds the accumulated text; only Add appends to it in this class, always with delim
        /// between items.
        /// </summary>
        public string fields { get; protected set; }
        public bool includeNullFields { get; protected set; }
        /// <summary>
        /// Created on first use through Params; ParamsToCmd reads the field directly, so a builder
        /// that never added a parameter never allocates a list.
        /// </summary>
        private ArrayList _Params;

        public ArrayList Params
        {
            get
            {
                if (_Params == null)
                {
                    _Params = new ArrayList();
                }
                return _Params;
            }
        }

        /// <summary>
        /// Both Where and GroupBy return an empty string when nothing was added, so callers can
        /// append them unconditionally; an AND builder holding [a]=1 and [b]=2 gives " WHERE [a]=1
        /// AND [b]=2".
        /// </summary>
        public string Where { get { return String.IsNullOrEmpty(fields) ? String.Empty : WHERE + fields; } }

        public string GroupBy { get { return String.IsNullOrEmpty(fields) ? String.Empty : GROUPBY + fields; } }

        public string delim { get; protected set; }

        /// <summary>
        /// Set by constructors only: select here, insert or update in the insert/update subclasses.
        /// </summary>
        public sql_type CmdType { get; protected set; }

        public bool IsSelect { get { return this.CmdType == Common.sql_type.select; } }
        
        public bool IsInsert { get { return Common.sql_type.insert == this.CmdType; } }
        
        public bool IsUpdate { get { return Common.sql_type.update == this.CmdType; } }

        public static string SQLVar(string n)
        {
            return "@" + n;
        }

        /// <summary>
        /// ExecuteScalar needs an open connection. Any exception, including one for a closed
        /// connection, is caught, and its message is returned in place of the version text.
        /// </summary>
        public static string SQLServerVersion(SqlConnection conn)
        {
            SqlCommand cmd = new SqlCommand("SELECT  @@VERSION", conn);
            try
            {
                return SF.NZ(cmd.ExecuteScalar());
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// An empty cmd drops the prefix as well, e.g. BEGIN_END(ELSE, "") is "", while
        /// BEGIN_END(ELSE, "x") is " ELSE \nBEGIN\nx\nEND".
        /// </summary>
        public static string BEGIN_END(string prefix, string cmd)
        {
            if (String.IsNullOrEmpty(cmd)) return String.Empty;
            return prefix + "\nBEGIN\n" + cmd + "\nEND";
        }

        public static string Exists(string subquery)
        {
            return EXISTS + HAAKJEOPEN + subquery + HAAKJETOE;
        }

        public static string NotExists(string subquery)
        {
            return NOT_EXISTS + HAAKJEOPEN + subquery + HAAKJETOE;
        }

        /// <summary>
        /// cond is a subquery placed inside EXISTS. With no truecmd, the test is inverted to IF NOT
        /// EXISTS and runs falsecmd. Otherwise IF EXISTS runs truecmd, and the ELSE block
        /// disappears when falsecmd is empty, because BEGIN_END returns "". An empty cond yields
        /// "".
        /// </summary>
        public static string IF_EXISTS(string cond, string truecmd, string falsecmd)
        {
            if (!String.IsNullOrEmpty(cond))
            {
                if (String.IsNullOrEmpty(truecmd))
                {
                    return BEGIN_END(IF + NOT_EXISTS + HAAKJEOPEN + cond + HAAKJETOE, falsecmd);
                }
                else
                {
                    return BEGIN_END(IF + EXISTS + HAAKJEOPEN + cond + HAAKJETOE, truecmd)
                        + BEGIN_END(ELSE, falsecmd);
                }
            }
            return String.Empty;
        }

        /// <summary>
        /// Bouw commando voor het verwijderen van een object uit de database
        /// </summary>
        /// <param name="sSchema">schema van het object</param>
        /// <param name="sName">naam van het object.</param>
        /// <returns>een SQL-tekst voor het verwijderen van het object</returns>
        public static string Build_Cmd_DropFunction(string sSchema, string sName)
        {
            // The type list limits the match to function kinds, so a table or procedure of the
            // same name is neither matched nor dropped; if nothing matches, the script does
            // nothing instead of failing.
            return string.Format(@"IF EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'[{0}].[{1}]') AND type in (N'FN', N'IF', N'TF', N'FS', N'FT')) DROP FUNCTION [{0}].[{1}]", sSchema, sName);
        }

        public static string Build_Cmd_DropProcedure(string sSchema, string sName)
        {
            // P and PC restrict the check to procedures.
            return string.Format(@"IF EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'[{0}].[{1}]') AND type in (N'P', N'PC')) DROP PROCEDURE [{0}].[{1}]", sSchema, sName);
        }

        public static string Build_Cmd_DropTable(string sSchema, string sName)
        {
            // U restricts the check to user tables.
            return string.Format(@"IF EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'[{0}].[{1}]') AND type in (N'U')) DROP TABLE [{0}].[{1}]", sSchema, sName);
        }

        public static string Build_Cmd_DropView(string sSchema, string sName)
        {
            // Checks sys.views, so only a view of that name is dropped.
            return string.Format(@"IF EXISTS (SELECT * FROM sys.views WHERE object_id = OBJECT_ID(N'[{0}].[{1}]')) DROP VIEW [{0}].[{1}]", sSchema, sName);
        }

        /// <summary>
        /// The name passes through SQLFieldName: "Name" becomes "[Name]", while "t.Name" is left as
        /// given.
        /// </summary>
        public void AddFieldName(string fieldname)
        {
            Add(SQLFieldName(fieldname));
        }

        /// <summary>
        /// The qualified table.field text from SQLTableField is combined with AS and the optional
        /// alias before it becomes one item.
        /// </summary>
        public void AddFieldName(string tablename, string fieldname, string alias = null)
        {
            Add(SF.Concat(SQLTableField(tablename, fieldname), AS, alias));
        }

        /// <summary>
        /// Bracketing the subquery lets it stand as a single column of the select list, named by
        /// alias.
        /// </summary>
        public void AddFKField(string alias, string subquery)
        {
            Add(SF.Concat(HAAKJEOPEN + subquery + HAAKJETOE, AS, alias));
        }

        /// <summary>
        /// subquery van leftjoin 
        /// </summary>
        /// <param name="tablename">tabel met het verwijzende veld</param>
        /// <param name="fieldname">het verwijzende veld</param>
        /// <param name="alias">naam van het resultaat</param>
        /// <param name="reftable">tabel waarnaar verwezen wordt</param>
        /// <param name="refcolname">kolom waarnaar verwezen wordt</param>
        /// <param name="refresultfield">kolom die geretourneerd wordt, standaard refcolname</param>
        public void AddFKField(string tablename, string fieldname, string alias, string reftable, string refcolname, string refresultfield=null)
        {
            // When refresultfield is omitted, the subquery returns the referenced key column
            // itself.
            if (refresultfield==null) refresultfield = refcolname;

            // A self-reference needs an alias, so the inner table can be told apart from the outer
            // one in the condition.
            bool alike = SF.EqualsNoCase(tablename, reftable);

            // "T" is the inner alias only for a self-reference; otherwise the reference table's
            // own name qualifies its columns.
            string tablealias = alike ? "T" : reftable;

            SQLStringTable sstable = new SQLStringTable(reftable);
            // suffix is appended after the table name in From, which is how the alias "T" reaches
            // the subquery's FROM clause.
            if (alike) sstable.suffix = tablealias;
            sstable.AddFieldName(tablealias, refresultfield);

            // The condition compares refcolname on the reference table (or "T") with fieldname on
            // the outer table, correlating the subquery to each outer row.
            SQLStringAnd w = new SQLStringAnd(true);
            w.AddField(SQLTableField(tablealias, refcolname), SQLName(tablename, fieldname));

            // SelectTop(1) keeps the subquery to at most one row, as required of a value in a
            // select list.
            AddFKField(alias, sstable.SelectTop(1) + w.Where);

        }

        /// <summary>
        /// delim goes only between items, never before the first: Add("a") then Add("b") gives "a,
        /// b". An empty s still adds a delim once items exist.
        /// </summary>
        public virtual void Add(string s)
        {
            if (fields.Length > 0)
            {
                fields += delim;
            }
            fields += s;
        }

        /// <summary>
        /// The command has no connection; the caller assigns one before executing it.
        /// </summary>
        public SqlCommand ToSqlCommand()
        {
            SqlCommand sql = new SqlCommand(this.ToString());
            ParamsToCmd(sql);
            return sql;
        }

        /// <summary>
        /// toevoegen naam veld in select veldname
        /// waarde in where of naar tabelveld wegschrijven
        /// </summary>
        /// <param name="field">tabelveld</param>
        /// <param name="v">waarde van het veld</param>
        public SqlParameter AddFieldByParam(string field, object v)
        {
            // A null or DBNull value becomes NULL text, or is skipped when includeNullFields is
            // false, and in both cases null is returned. Otherwise a parameter named after the
            // field is stored and "@field" is added through the virtual AddField, so insert
            // builders put it in their value list.
            if (!String.IsNullOrEmpty(field))
            {
                if (SF.IsNullOrDBNull(v))
                {
                    if (includeNullFields)
                    {
                        AddField(field, NULLSTR);
                    }
                }
                else
                {
                    string t = "@" + field;
                    SqlParameter pm = new SqlParameter(field, v);
                    Params.Add(pm);
                    AddField(field, t);
                    return pm;
                }
            }
            return null;
        }

        /// <summary>
        /// These condition helpers call Add, not AddField, and return false without adding anything
        /// when the field name is empty.
        /// </summary>
        public virtual bool AddIsNull(string field)
        {
            if (!String.IsNullOrEmpty(field))
            {
                Add(SQLFieldName(field) + " IS NULL ");
                return true;
            }
            return false;
        }
        public virtual bool AddIsNotNull(string field)
        {
            if (!String.IsNullOrEmpty(field))
            {
                Add(SQLFieldName(field) + " IS NOT NULL ");
                return true;
            }
            return false;
        }
        public virtual bool AddNullOr0(string field)
        {
            if (!String.IsNullOrEmpty(field))
            {
                // Matches both NULL and 0.
                Add(" ISNULL (" + SQLFieldName(field) + ", 0)=0 ");
                return true;
            }
            return false;
        }
        public virtual bool AddNullOrEmpty(string field)
        {
            if (!String.IsNullOrEmpty(field))
            {
                // Matches both NULL and the empty string.
                Add(" ISNULL (" + SQLFieldName(field) + ", '')='' ");
                return true;
            }
            return false;
        }
        public virtual bool AddNotNullOrEmpty(string field)
        {
            if (!String.IsNullOrEmpty(field))
            {
                // LEN ignores trailing spaces in SQL Server, so a value of only spaces counts as
                // empty here.
                Add("LEN ( ISNULL (" + SQLFieldName(field) + ", '')) > 0");
                return true;
            }
            return false;
        }

        public virtual bool AddField(string field, string sv)
        {
            if (!String.IsNullOrEmpty(field)
                && !String.IsNullOrEmpty(sv))
            {
                Add(SQLFieldName(field) + "=" + sv);
                return true;
            }
            return false;
        }

        /// <summary>
        /// The items, joined by delim, become the argument list: Add("1") and Add("'x'") give
        /// "EXECUTE sp 1, 'x'".
        /// </summary>
        public string Execute(string sp_name)
        {
            return EXECUTE + sp_name + " " + this.FieldList;
        }

        /// <summary>
        /// SQLNumber throws ArgumentException for text that isn't a finite number, so bad input
        /// fails here, before any SQL is sent.
        /// </summary>
        public bool AddNumberField(string field, Object v)
        {
            if (SF.IsNullOrDBNull(v))
            {
                if (!includeNullFields)
                {
                    return false;
                }
                return AddField(field, NULLSTR);
            }
            return AddField(field, SQLNumber(v));
        }
        /// <summary>
        /// A date always goes as a typed DateTime parameter rather than as literal text. When v is
        /// null and nulls are kept, the parameter carries DBNull.
        /// </summary>
        public bool AddDateTimeField(string field, Object v)
        {
            if (SF.IsNullOrDBNull(v))
            {
                if (!includeNullFields)
                {
                    return false;
                }

            }
            // The parameter name itself includes "@", matching the placeholder written into the
            // text.
            string t = "@" + field;
            SqlParameter p = new SqlParameter(t, System.Data.SqlDbType.DateTime);
            p.Value = v ?? DBNull.Value;
            AddSqlParam(p);
            return AddField(field, t);
        }

        /// <summary>
        /// The value is written as a literal through SQLQuote instead of as a parameter.
        /// </summary>
        public bool AddStringField(string field, Object v)
        {
            if (SF.IsNullOrDBNull(v))
            {
                if (!includeNullFields)
                {
                    return false;
                }
                return AddField(field, NULLSTR);
            }
            return AddField(field, SQLQuote(v));
        }

        public void AddSqlParam(SqlParameter p)
        {
            if (p != null)
                Params.Add(p);
        }

        /// <summary>
        /// When tmpvar is non-empty, the value is sent as an NVarChar parameter named tmpvar and
        /// the field is set to that name. Only an empty tmpvar falls back to the literal form.
        /// </summary>
        public bool AddStringField(string field, Object v, string tmpvar)
        {
            if (SF.IsNullOrDBNull(v))
            {
                if (!includeNullFields) return false;
            }
            if (AddStringParam(tmpvar, v, -1)) return AddField(field, tmpvar);
            return AddStringField(field, v);
        }

        /// <summary>
        /// Toevoegen van een parameter om een string (ntext) naar de server te sturen.
        /// </summary>
        /// <param name="paramname">naam van de parameter.</param>
        /// <param name="v">de waarde van de parameter (can be <see cref="DBNull.Value"/>).</param>
        /// <param name="length">lengte van de parameter - gebruikt bij furen en OUTPUT parameters. -1 bij niet gebruiken..</param>
        /// <returns>true als toegevoegd.</returns>
        public bool AddStringParam(string paramname, object v, int length)
        {
            // A size of -1 on an NVarChar parameter means nvarchar(max). A null v is sent as
            // DBNull.
            if (!string.IsNullOrEmpty(paramname))
            {
                SqlParameter p = new SqlParameter(paramname, System.Data.SqlDbType.NVarChar, length);
                p.Value = v ?? DBNull.Value;
                AddSqlParam(p);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Virtual so the insert-or-update builder can add its WHERE parameters as well. A
        /// SqlParameter can belong to only one command's collection, so the same builder's
        /// parameters can't be copied into a second command while the first still holds them.
        /// </summary>
        public virtual void ParamsToCmd(SqlCommand sql)
        {
            if (_Params != null)
            {
                sql.Parameters.AddRange(_Params.ToArray());
            }
        }

        /// <summary>
        /// naam tussen blokhaken, tenzij de naam al een spatie, punt, haakje, blokhaak of * bevat.
        /// een lege naam wordt een lege string.
        /// </summary>
        /// <param name="fieldname"></param>
        /// <returns></returns>
        public static string SQLFieldName(string fieldname)
        {
            // Examples: "Name" gives "[Name]", while "dbo.T", "COUNT(*)" and "[X]" are returned
            // unchanged.
            char[] special = new char[] { ' ', '.', '(', ')', '[', ']', '*' };
            if (!String.IsNullOrEmpty(fieldname))
            {
                if (fieldname.IndexOfAny(special) < 0)
                {
                    return "[" + fieldname + "]";
                }
                return fieldname;
            }
            return String.Empty;
        }

        /// <summary>
        /// Omsluit naam in blokhaken.
        /// </summary>
        /// <param name="unquotedIdentifier"></param>
        /// <returns>
        /// "]" in de tekst wordt gedupliceerd.
        /// een lege naam wordt [] .
        /// naam met een spatie heeft blokhaken nodig in een querie.
        /// </returns>
        public static string SQLQuotedIdentifier(string unquotedIdentifier)
        {
            // "a]b" becomes "[a]]b]". A null argument throws at Replace.
            return String.Format("[{0}]", unquotedIdentifier.Replace("]", "]]"));
        }

        /// <summary>
        /// geeft naam van veld in de tabel
        /// </summary>
        /// <param name="tablename"></param>
        public static string SQLTableField(string tablename, string fieldname)
        {
            // Same code as SQLName; both qualify the field with the table.
            return SF.Concat(SQLFieldName(tablename), ".", SQLFieldName(fieldname));
        }
        /// <summary>
        /// werkt net als SQLTableField
        /// </summary>
        /// <param name="n1"></param>
        /// <param name="n2"></param>
        /// <returns></returns>
        public static string SQLName(string n1, string n2)
        {
            return SF.Concat(SQLFieldName(n1), ".", SQLFieldName(n2));
        }

        /// <summary>
        /// gebruikt voor SQL updates
        /// </summary>
        /// <param name="s">getal als object om de nullcontrole te hergebruiken</param>
        /// <returns></returns>
        public static string SQLNumber(object s)
        {
            if (!SF.IsNullOrDBNull(s))
            {
                // A decimal comma is accepted: "3,5" becomes "3.5". The invariant-culture parse
                // only validates the text; the trimmed text itself is what gets returned.
                string t = s.ToString().Replace(',', '.');
                double d;
                // IsFinite also rejects text that parses to NaN or infinity, e.g. "NaN".
                if (!double.TryParse(t, NumberStyles.Float, CultureInfo.InvariantCulture, out d) || !double.IsFinite(d))
                {
                    throw new ArgumentException("Geen geldig getal: " + t, nameof(s));
                }
                return t.Trim();
            }
            return SQLString.NULLSTR;
        }

        /// <summary>
        /// Toevoegen SQL-literal voor string waarden aan where-expressie
        /// als s==null dan wordt NULLSTR geretourneerd
        /// </summary>
        /// <param name="s">de waarde van een literal als object om de nullcontrole te hergebruiken</param>
        /// <returns></returns>
        public static string SQLQuote(object s)
        {
            // Null and DBNull give unquoted NULL rather than a quoted string.
            if (!SF.IsNullOrDBNull(s))
            {
                return SF.Quote1(s.ToString());
            }
            return SQLString.NULLSTR;
        }

        // kan gebruikt worden voor bedragen, integers etc
        public static string SQLLiteral(object o)
        {
            // The invariant culture makes 1.5 print as "1.5" on any thread culture. Strings are
            // not quoted here.
            if (!SF.IsNullOrDBNull(o))
            {
                return Convert.ToString(o, CultureInfo.InvariantCulture);
            }
            return SQLString.NULLSTR;
        }

        /// <summary>
        /// SQLParams(1, 2.5, null) gives "1, 2.5, NULL"; SQLList wraps that as " (1, 2.5, NULL) ",
        /// and SQLValues prefixes " VALUES ".
        /// </summary>
        public static string SQLParams(params object[] os)
        {
            SQLString values = new SQLString(true);
            foreach (object o in os)
            {
                values.Add(SQLLiteral(o));
            }
            return values.ToString();
        }
        public static string SQLList(params object[] os)
        {
            return SQLString.HAAKJEOPEN + SQLParams(os) + SQLString.HAAKJETOE;
        }
        public static string SQLValues(params object[] os)
        {
            return SQLString.VALUES + SQLList(os);
        }

        /// <summary>
        /// omsluit met haakjes
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string Haakjes(string s)
        {
            return SQLString.HAAKJEOPEN + s + SQLString.HAAKJETOE;
        }

    }

    /// <summary>
    /// gebruik SQLStringAnd voor commando met WHERE
    /// gebruik SQLStringOr voor commando met WHERE en OR
    /// </summary>
    public class SQLStringAnd : SQLString
    {
        /// <summary>
        /// Items become conditions joined by AND, e.g. "[a]=1 AND [b]=2". Nulls are kept as "=NULL"
        /// unless false is passed.
        /// </summary>
        public SQLStringAnd(bool includeNullFields = true)
            : base(includeNullFields)
        {
            delim = SQLString.AND;
        }
    }
    public class SQLStringOr : SQLString
    {
        /// <summary>
        /// Wrap the result with Haakjes before combining it with AND conditions, since AND binds
        /// tighter than OR.
        /// </summary>
        public SQLStringOr(bool includeNullFields)
            : base(includeNullFields)
        {
            delim = SQLString.OR;
        }
    }

    /// <summary>
    /// Here the items are select columns. schemaname, tablename, alias and suffix make up the FROM
    /// part, and suffix also carries join text added by AddJoinTable. Most constructors keep nulls;
    /// the two-argument schema constructor skips them.
    /// </summary>
    public class SQLStringTable : SQLString
    {
        public SQLStringTable(string tablename, bool includeNullFields)
            : base(includeNullFields)
        {
            schemaname = null;
            this.tablename = tablename;
            this.suffix = null;
        }

        public SQLStringTable(string tablename) : base(true)
        {
            schemaname = null;
            this.tablename = tablename;
            this.suffix = null;
        }

        public SQLStringTable(string schemaname, string tablename)
            : base(false)
        {
            this.schemaname = schemaname;
            this.tablename = tablename;
            this.suffix = null;
        }
        public SQLStringTable(string schemaname, string tablename, bool includeNullFields)
            : base(includeNullFields)
        {
            this.schemaname = schemaname;
            this.tablename = tablename;
            this.suffix = null;
        }

        public string schemaname { get; set; }

        public string tablename { get; private set; }

        public string suffix { get; set; }

        public string alias { get; set; }

        /// <summary>
        /// The alias, when set, replaces the table name. SQLFieldName leaves qualified text
        /// containing '.' or brackets unchanged and brackets a plain name.
        /// </summary>
        public string TableName { get { return SQLFieldName(String.IsNullOrEmpty(this.alias) ? SQLName(this.schemaname, this.tablename) : this.alias); } }

        public string TableWithAliasName { get { return SF.Concat(SQLName(this.schemaname, this.tablename), " ", SQLFieldName(this.alias)); } }

        /// <summary>
        /// suffix follows the table and alias, so join clauses and the inner alias "T" from
        /// AddFKField end up in FROM.
        /// </summary>
        public string From { get { return SQLString.FROM + SF.Concat(this.TableWithAliasName, " ", this.suffix); } }

        public string Distinct { get { return this.SelectFrom(true); } }

        /// <summary>
        /// With no columns added, FieldList gives "*", so this reads "SELECT * FROM ...".
        /// </summary>
        public string Select { get { return SelectFrom(false); } }

        public string Delete { get { return SQLString.DELETE + this.From; } }

        /// <summary>
        /// Returns 1 or 0 rather than raising an error, so it can be read with a scalar call.
        /// </summary>
        public string TableExists { get { return string.Format(@"SELECT CASE WHEN EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'{0}') AND type in (N'U')) THEN 1 ELSE 0 END", SQLString.SQLFieldName(this.TableName)); } }

        public override string ToString()
        {
            return SelectFrom(false);
        }
        public string SelectFrom(bool bDistinct)
        {
            return SQLString.SELECT + (bDistinct ? SQLString.DISTINCT : string.Empty) + this.FieldList + this.From;
        }
        /// <summary>
        /// SelectTop(3) gives "SELECT TOP (3) " followed by the columns and FROM.
        /// </summary>
        public string SelectTop(int aantal)
        {
            return SQLString.SELECT + SQLString.TOP + @"(" + aantal.ToString() + SQLString.HAAKJETOE + FieldList + this.From;
        }

        /// <summary>
        /// Gets the command that counts.
        /// </summary>
        public string SelectCount { get { return SQLString.SELECT + SQLString.COUNT + @"(" + FieldList + SQLString.HAAKJETOE + this.From; } }

        /// <summary>
        /// "*" stands in for an empty column list in every statement this class builds.
        /// </summary>
        public override string FieldList { get { return (string.IsNullOrEmpty(fields) ? "*" : fields); } }

        /// <summary>
        /// Aggregates a per-row BINARY_CHECKSUM of the chosen columns (all columns when none were
        /// added) into one value for the table.
        /// </summary>
        public string CheckSum { get { return SQLString.SELECT + "CHECKSUM_AGG(BINARY_CHECKSUM" + this.FieldsBetweenBrackets + @")" + this.From; } }

        /// <summary>
        /// On a join table, the items act as the ON condition, not as columns. A non-empty suffix,
        /// in brackets, replaces the table and alias, so a derived table can be joined.
        /// </summary>
        public string Join(string jointype)
        {
            string condition = string.IsNullOrEmpty(this.fields) ? "" : SQLString.ON + this.fields;
            string tablePlusAlias = string.IsNullOrEmpty(this.suffix) ? this.TableWithAliasName : SQLString.HAAKJEOPEN + this.suffix + SQLString.HAAKJETOE;
            return jointype + tablePlusAlias + condition;
        }

        public string InnerJoin { get { return Join(SQLString.INNERJOIN); } }

        public string LeftJoin { get { return Join(SQLString.LEFTJOIN); } }

        /// <summary>
        /// Columns are qualified with TableName, so an alias that has been set is used.
        /// </summary>
        public void AddAlias(string fieldname, string alias)
        {
            AddFieldName(this.TableName, fieldname, alias);
        }


        /// <summary>
        /// Does nothing when tc has no columns. Otherwise tc's columns join this select list, and
        /// an ON condition links this table's fieldname to refcolname on tc.alias, so tc.alias must
        /// be set. The join text is appended to suffix, followed by tc's own suffix, so nested
        /// joins follow in the order added.
        /// </summary>
        public void AddJoinTable(string jointype, string fieldname, SQLStringTable tc, string refcolname)
        {
            if (tc != null && tc.HasFields)
            {
                Add(tc.FieldList);
                SQLStringTable joinTable = new SQLStringTable(tc.schemaname, tc.tablename);
                joinTable.alias = tc.alias;
                joinTable.AddField(SQLTableField(this.TableName, fieldname), SQLTableField(tc.alias, refcolname));
                this.suffix = this.suffix + joinTable.Join(jointype) + tc.suffix;
            }
        }

        /// <summary>
        /// Uses the table name, not the alias.
        /// </summary>
        public string TableFieldName(string fieldname)
        {
            return SQLTableField(this.tablename, fieldname);
        }

        /// <summary>
        /// Hides the base single-name version, so plain column names are qualified with TableName.
        /// </summary>
        public void AddFieldName(string fieldname)
        {
            AddAlias(fieldname, null);
        }

    }

    /// <summary>
    /// Column names go to fieldnames and values go to fields, so each AddField call keeps the two
    /// lists in step.
    /// </summary>
    public class SQLStringInsert : SQLStringTable
    {
        public SQLStringInsert(string tablename, bool includeNullFields)
            : base(tablename, includeNullFields)
        {
            this.CmdType = Common.sql_type.insert;
        }

        public SQLStringInsert(string schemaname, string tablename, bool includeNullFields)
            : base(schemaname, tablename, includeNullFields)
        {
            this.CmdType = Common.sql_type.insert;
        }

        protected SQLString fieldnames = new SQLString(false);
        public override string ToString()
        {
            // Column names without values give "INSERT INTO t (cols)", with the row source left
            // for the caller to append. With values, e.g. fieldnames "Name, Qty" and values "'x',
            // 3", the result is "INSERT INTO t (Name, Qty)  VALUES  ('x', 3) ".
            return String.IsNullOrEmpty(fields)
                    ? (String.IsNullOrEmpty(fieldnames.FieldList) ? String.Empty: SQLString.INSERTINTO + TableName + fieldnames.FieldsBetweenBrackets)
                        : SQLString.INSERTINTO + TableName
                            + fieldnames.FieldsBetweenBrackets
                            + SQLString.VALUES + FieldsBetweenBrackets;
        }

        // open veld, dwz waarde naar database wegschrijven
        public override bool AddField(string field, string sv)
        {
            // The column name is stored as given, without SQLFieldName. The call returns true
            // whenever the name is non-empty, even if no value was added.
            if (!string.IsNullOrEmpty(field))
            {
                fieldnames.Add(field);
                if (!string.IsNullOrEmpty(sv)) this.Add(sv);
                return true; 
            }
            return false;
        }
    }

    /// <summary>
    /// Items are SET assignments such as "[Qty]=3"; no WHERE is produced, so the caller appends
    /// one, e.g. from a SQLStringAnd's Where.
    /// </summary>
    public class SQLStringUpdate : SQLStringTable
    {
        public SQLStringUpdate(string tablename, bool includeNullFields)
            : base(tablename, includeNullFields)
        {
            this.CmdType = Common.sql_type.update;
        }
        public SQLStringUpdate(string schemaname, string tablename, bool includeNullFields)
            : base(schemaname, tablename, includeNullFields)
        {
            this.CmdType = Common.sql_type.update;
        }

        public override string ToString()
        {
                return String.IsNullOrEmpty(fields) ? string.Empty : SQLString.UPDATE + TableName + SQLString.SET + fields;
        }
    }

    public class SQLStringInsertOrUpdate : SQLStringTable
    {
        /// <summary>
        /// Holds the WHERE conditions of an update; it skips null filter values, so a null key adds
        /// no condition.
        /// </summary>
        public SQLStringAnd w { get; set; }

        protected SQLString fieldnames = new SQLString(false);

        /// <summary>
        /// Nulls are kept only for updates, so an update writes NULL while an insert leaves a null
        /// column out of the statement.
        /// </summary>
        public SQLStringInsertOrUpdate(string schemaname, string tablename, bool bInsert)
            : base(schemaname, tablename, !bInsert)
        {
            this.CmdType = (bInsert ? Common.sql_type.insert : Common.sql_type.update);
            w = new SQLStringAnd(false);
        }



        /// open veld, dwz waarde naar database wegschrijven
        public void SetFilter(string colname, Object v, bool bAddForInsert)
        {
            // In update mode the value becomes a "[col]=@col" condition in w. In insert mode it
            // becomes an inserted column only when bAddForInsert is true, through the overridden
            // AddField.
            if (this.IsUpdate)
            {
                w.AddFieldByParam(colname, v);
            }
            else if (bAddForInsert)
            {
                AddFieldByParam(colname, v);
            }
        }

        /// <summary>
        /// Link SqlParameters to SqlCommand.
        /// </summary>
        /// <param name="sql">query.</param>
        public override void ParamsToCmd(SqlCommand sql)
        {
            // w's parameters must be added too, because its placeholders appear in the WHERE text.
            base.ParamsToCmd(sql);
            w.ParamsToCmd(sql);
        }

        /// open veld, dwz waarde naar database wegschrijven
        public override bool AddField(string field, string sv)
        {
            // Both the name and the value must be non-empty. In insert mode they are split into
            // the bracketed column list and the value list; in update mode they form a
            // "[col]=value" SET item.
            if (!string.IsNullOrEmpty(field) && !string.IsNullOrEmpty(sv))
            {
                if (this.IsInsert)
                {
                    fieldnames.Add(SQLFieldName(field));
                    this.Add(sv);
                }
                else base.AddField(field, sv);
                return true;
            }
            return false;
        }

        public override string ToString()
        {
            // Without SET or VALUES items, or an update without a WHERE condition, nothing is
            // emitted, so such an update never runs against the table.
            if (string.IsNullOrEmpty(fields) || (this.IsUpdate && !w.HasFields))
            {
                return String.Empty;
            }
            // Columns and values are listed in the order they were added.
            if (this.IsInsert)
            {
                return SQLString.INSERTINTO + TableName
                    + fieldnames.FieldsBetweenBrackets
                    + SQLString.VALUES + FieldsBetweenBrackets;
            }
            // e.g. with value Qty and filter Id added by parameter: "UPDATE t SET [Qty]=@Qty WHERE
            // [Id]=@Id".
            return SQLString.UPDATE + TableName + SQLString.SET + fields + w.Where;
        }

    }

    /// <summary>
    /// Field text is used as given, without brackets: Desc("Date") then Asc("Name") gives " ORDER
    /// BY Date DESC, Name ASC", and nothing gives "".
    /// </summary>
    public class SQLStringOrderBy : SQLString
    {
        public SQLStringOrderBy() : base(false)
        {}

        public void Desc(string field)
        {
            if (!string.IsNullOrEmpty(field)) this.Add(field + SQLString.ORDER_DESC);
        }

        public void Asc(string field)
        {
            if (!string.IsNullOrEmpty(field)) this.Add(field + SQLString.ORDER_ASC);
        }

        public override string ToString()
        {
            return String.IsNullOrEmpty(fields)
                        ? String.Empty
                        : SQLString.ORDER_BY + fields;
        }

    }


    /// <summary>
    /// Maakt string met functie en parameters
    /// </summary>
    public class SQLStringFunction : SQLString

    {
        /// <summary>
        /// The schema constructor stores the qualified name from SQLName; the other stores the name
        /// as given.
        /// </summary>
        public string functionname { get; set; }
        public SQLStringFunction(string functionname)
            : base(true)
        {
            this.functionname = functionname;
        }
        public SQLStringFunction(string schemaname, string functionname)
            : base(true)
        {
            this.functionname = SQLString.SQLName(schemaname, functionname);
        }
        /// <summary>
        /// With items "1" and "'a'" and function name fn, this gives "SELECT fn (1, 'a') ". Scalar
        /// gives the same call without SELECT, for use inside another expression.
        /// </summary>
        public override string ToString()
        {
            return SQLString.SELECT + functionname + this.FieldsBetweenBrackets;
        }

        public string Scalar { get { return this.functionname + this.FieldsBetweenBrackets; } }

    }

    /// <summary>
    /// Builds column aliases by prefixing: with prefix "c_", this["Name"] is "c_Name" and this[5,
    /// "Name"] is "c_5_Name". The two-part constructor joins both prefixes with no separator.
    /// </summary>
    public class SQLAlias
    {
        public SQLAlias(string prefix)
        {
            this.prefix = prefix;
        }

        public SQLAlias(string prefix1, string prefix2)
        {
            this.prefix = prefix1 + prefix2;
        }

        public string this[string ColName]
        {
            get { return this.prefix + ColName; }
        }

        public string this[int PKId, string ColName]
        {
            get { return this.prefix + PKId + '_' + ColName; }
        }

        public string prefix { get; private set; }

    }

}//namespace ASMS2.Common
