/*
 * Decides whether dotted feature keys are enabled by the license. Patterns and license conditions
 * come from the embedded Features.json and are evaluated once, when the class is first used.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

using System.Text.RegularExpressions;
using ASMS2.Licensing;


namespace Sydevan.Asms2
{
  /// <summary>
  /// Manage features enabled through licensing
  /// </summary>
  public static class FeatureManager
  {
    private static readonly Dictionary<Regex, Tuple<string, bool>> m_features = ReadFeatures();

    private static Dictionary<Regex, Tuple<string, bool>> ReadFeatures()
    {
      return
        (from x in JsonConvert.DeserializeObject<Dictionary<string, string>>(new StreamReader(typeof(FeatureManager).Assembly.GetManifestResourceStream("Sydevan.Asms2.DefaultSchema.Features.json")).ReadToEnd())
         let regex = new Regex("^" + x.Key.Replace(".", "\\.").Replace("*", "[^\\.]*") + "$", RegexOptions.IgnoreCase)
         let function = Tuple.Create(x.Value, EvalLicenseCondition(x.Value))
         select new KeyValuePair<Regex, Tuple<string, bool>>(regex, function)
        ).ToDictionary(x => x.Key, x => x.Value);
    }
    private static bool EvalLicenseCondition(string condition)
    {
      if ("False".Equals((condition ?? "").Trim(), StringComparison.OrdinalIgnoreCase))
        return false;
      if ("True".Equals((condition ?? "").Trim(), StringComparison.OrdinalIgnoreCase))
        return true;

      // Any other condition lists module names joined by & or &&, and all must be licensed, e.g. A
      // && B needs both.
      return
      condition.Replace("&&", "&").Split('&').Select(x => x.Trim()).All
        (x => ALX_Validator.HasModuleInALX(x));
    }
    /// <summary>
    /// For A.B.C the prefixes A, A.B and A.B.C are checked; a disabled match at any of them returns
    /// false, and keys with no match count as enabled.
    /// </summary>
    public static bool HasFeature(string key)
    {
      string currentKey = "";
      foreach (var s in key.Split('.'))
      {
        currentKey += (currentKey.Length > 0 ? "." : "") + s;
        var x = m_features.FirstOrDefault(x => x.Key.IsMatch(currentKey));
        if (x.Key != null)
        {
          if (!x.Value.Item2) return false;
        }
      }
      return true;
    }
    /// <summary>
    /// Returns the condition of the deepest matched prefix, stopping at the first disabled one, or
    /// True when nothing matches.
    /// </summary>
    public static string GetFeatureCondition(string key)
    {
      string currentKey = "";
      string cond = "True";
      foreach (var s in key.Split('.'))
      {
        currentKey += (currentKey.Length > 0 ? "." : "") + s;
        var x = m_features.FirstOrDefault(x => x.Key.IsMatch(currentKey));
        if (x.Key != null)
        {
          cond = x.Value.Item1;
          if (!x.Value.Item2) break;
        }
      }
      return cond;
    }
  }
}
