/*
 * Base class for view entities, with shared column-name helpers for derived views.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection.Emit;
using Sydevan.Data;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using System.Security;
using Sydevan.Data.Dynamic;

namespace Sydevan.Data.Business
{
  public class BusinessEntityView : BusinessEntity
  {
    public BusinessEntityView()
      : base()
    {
    }

    /// <summary>
    /// Matches names such as P12_Total, ignoring case, capturing id 12 and name Total.
    /// </summary>
    protected static readonly Regex CustomColumnMatch = new Regex("^P(?<id>\\d+)_(?<name>\\w+)$", RegexOptions.IgnoreCase);

    protected static HashSet<string> IncludeColumns = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "Name", "Label", "Code" };
  }
}
