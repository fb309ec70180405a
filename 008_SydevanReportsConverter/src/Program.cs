/*
 * Reads one base64 line of UTF-8 C# report-serialization source from standard input, rewrites it
 * into a C# script, runs it with the DevExpress.XtraReports and Sydevan.Reports assemblies
 * referenced, and writes the resulting report layout XML to standard output as base64. The
 * resource string is pulled from the leading /// XML header before all comment lines are stripped.
 * On any exception, only its message is written, encoded the same way.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp.Scripting;
using Microsoft.CodeAnalysis.Scripting;

namespace Sydevan.Reports.Converter
{
  public static class Program
  {
    public static void Main(string[] args)
    {
      try
      {
        // Touching this type loads its assembly, so the assembly filter below can find it and the
        // script can reference it.
        typeof(Sydevan.Reports.DataSource.ReportDataSet).ToString();
        string source = Encoding.UTF8.GetString(Convert.FromBase64String(Console.ReadLine()));
        List<System.Reflection.Assembly> assemblies = AppDomain.CurrentDomain.GetAssemblies()
                                                               .Where(a => Regex.IsMatch(a.FullName ?? "", @"^(DevExpress\.XtraReports|Sydevan\.Reports)",
                                                                                         RegexOptions.CultureInvariant))
                                                               .ToList();
        ScriptOptions scriptOptions = ScriptOptions.Default.WithReferences(assemblies);
        // Takes the leading /// lines up to the one holding </XRTypeInfo>, drops the three
        // slashes, and appends the closing tag so the XML parses. It then uses the first Resource
        // value with line breaks and spaces removed, or null if there is none.
        string resourceValue = XDocument.Parse(string.Join('\n', source.Split("\n", StringSplitOptions.None)
                                                                        .TakeWhile(x => x.Trim()
                                                                                         .StartsWith("///")
                                                                                     && !x.Contains("</XRTypeInfo>"))
                                                                        .Select(x =>
                                                                                {
                                                                                  string comment = x.Trim();
                                                                                  return comment[3..comment.Length];
                                                                                })) + "</XRTypeInfo>")
                                        .Descendants("Resource").Select(x => x.Value.Replace("\r", "").Replace("\n", "").Replace(" ", ""))
                                        .FirstOrDefault();
        // This drops every line that starts with //, including the header already read above.
        source = string.Join('\n', source.Split("\n", StringSplitOptions.None).Where(x => !x.Trim().StartsWith("//")));
        string script = source.Replace(@"namespace XtraReportSerialization {", "").TrimEnd();
        // The last character is the brace that closed the namespace whose opening was removed.
        script = script[..^1] + "Report = new Label();";
        // Replaces the field reference with the resource value as a string literal.
        script = script.Replace("(this._resourceString)", $"(\"{resourceValue}\")");
        SerializedReport serializedReport = new SerializedReport();
        // Top-level names in the script, such as Report, bind to this globals object's members.
        CSharpScript.RunAsync(script, scriptOptions, serializedReport).GetAwaiter().GetResult();
        using var outputStream = new MemoryStream();
        serializedReport.Report.SaveLayoutToXml(outputStream);
        Console.WriteLine(Convert.ToBase64String(outputStream.ToArray()));
      }
      catch (Exception ex)
      {
        Console.WriteLine(Convert.ToBase64String(Encoding.UTF8.GetBytes(ex.Message)));
      }
    }

    public class SerializedReport
    {
      public DevExpress.XtraReports.UI.XtraReport Report { get; set; }
    }
  }
}
