/*
 * Compiles C# source text into a DLL in the user's application-data folder. The file is named by
 * an MD5 hash of the source, so identical code is loaded from disk instead of being compiled
 * again. Before each compile or load, other dynamic assembly DLLs in that folder are deleted,
 * which leaves only the file for the current source. References come from the assemblies of the
 * given types. Errors are logged, printed and thrown as InvalidOperationException, while warnings
 * and other output are only printed.
 */
using Microsoft.CSharp;
using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
#pragma warning disable 618

namespace Sydevan.Data.Dynamic
{
    public static class Compiler
    {
        public static readonly string DynamicAssemblyPrefix = "STOCK.DynamicAssembly.";
        /// <summary>
        /// Ends in a backslash so that plain concatenation or Path.Combine yields a file directly
        /// inside the folder.
        /// </summary>
        public static readonly string CodeBase = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\";

        public static void CleanupFiles(string except)
        {
            int removed = 0;

            try
            {
                // Replacing STOCK with a wildcard gives "*.DynamicAssembly.*.dll", so files
                // written under any prefix are also removed.
                foreach (var assemblyFileName in Directory.EnumerateFiles(CodeBase, DynamicAssemblyPrefix.Replace("STOCK","*")+ "*.dll", SearchOption.TopDirectoryOnly))
                {

                    try
                    {
                        // The enumerated path is built from CodeBase just as CompileLibrary builds
                        // the kept file name, so a case-insensitive full-path match spares exactly
                        // that file.
                        if (assemblyFileName.Equals(except, StringComparison.OrdinalIgnoreCase)) continue;
                        File.Delete(assemblyFileName);
                        removed++;
                    }
                    catch (Exception x)
                    {
                        Console.WriteLine("Could not clean dynamic assembly: {0}. Message: {1}", assemblyFileName, x.Message);
                    }
                }
            }
            catch (Exception x)
            {
                Console.WriteLine("Could not clean dynamic assemblies in folder {0}. Message: {1}", CodeBase, x.Message);
            }

            if (removed > 0) Console.WriteLine("Removed {0} dynamic assemblies", removed);
        }

        public static Assembly CompileLibrary(string code, params Type[] referencedTypes)
        {
            return CompileLibrary(code, referencedTypes.AsEnumerable());
        }

        public static Assembly CompileLibrary(string code, IEnumerable<Type> referencedTypes)
        {
            // Null types are dropped and types that share an assembly give one reference.
            return CompileLibrary(code, referencedTypes.Where(x => x != null).Select(x => x.Assembly).Distinct());
        }

        public static string GetMd5Hash(this string code)
        {
            using (var provider = MD5.Create())
            {
                // The hash covers the UTF-16 bytes of the text and is written as 32 lowercase hex
                // characters.
                return string.Join("", provider.ComputeHash(Encoding.Unicode.GetBytes(code)).Select(x => x.ToString("x2")));
            }
        }

        public static Assembly CompileLibrary(string code, IEnumerable<Assembly> references)
        {
            var s = Stopwatch.StartNew();

            var assemblyName = DynamicAssemblyPrefix + code.GetMd5Hash();
            var assemblyFileName = Path.Combine(CodeBase, assemblyName) + ".dll";

            // Cleanup runs before the existence check and spares this file name, so an earlier
            // build of the same source survives and is reused.
            CleanupFiles(assemblyFileName);

            if (!File.Exists(assemblyFileName))
            {
                var cSharp = new CSharpCodeProvider();

                var passedParameters = new CompilerParameters();
                var executingAssemblyDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

                foreach (Assembly a in references)
                {
                    // An assembly whose path contains "GAC" is referenced from a copy with the
                    // same file name beside the executing assembly when such a copy exists.
                    // Otherwise its own location is used.
                    if (a.Location.Contains("GAC"))
                    {
                        var cachedPath = Path.Combine(executingAssemblyDirectory, Path.GetFileName(a.Location));
                        if (File.Exists(cachedPath))
                        {
                            passedParameters.ReferencedAssemblies.Add(cachedPath);
                            continue;
                        }
                    }

                    passedParameters.ReferencedAssemblies.Add(a.Location);
                }

                passedParameters.IncludeDebugInformation = false;
                // The assembly is written to OutputAssembly on disk, and that file is what later
                // calls find and load.
                passedParameters.GenerateInMemory = false;
                passedParameters.GenerateExecutable = false;
                passedParameters.OutputAssembly = assemblyFileName;

                var compilerResults = cSharp.CompileAssemblyFromSource(passedParameters, code);

                // Only errors fail the compile, though warnings are listed in the message; only
                // non-warnings are logged as errors.
                if (compilerResults.Errors.HasErrors)
                {
                    var ErrStr = String.Empty;
                    foreach (var ce in compilerResults.Errors.Cast<CompilerError>())
                    {
                        ErrStr += ce.ErrorText + Environment.NewLine;
                        if (ce.IsWarning == false)
                        {
                            ASMS2.Common.Logger.Error("Compile Error: " + ce.ErrorText);
                        }
                    }
                    Console.WriteLine(ErrStr);
                    throw new InvalidOperationException(ErrStr);
                }
                else
                {
                    if (compilerResults.Output.Count > 0)
                        foreach (var item in compilerResults.Output.Cast<string>())
                            Console.WriteLine(item);

                    Console.WriteLine("Compiled {0} in {1}", assemblyName, s.Elapsed);

                    return compilerResults.CompiledAssembly;
                }
            }
            else
            {
                Console.WriteLine("Found {0} in {1}", assemblyName, s.Elapsed);
                // A hash match is trusted, so the existing DLL is loaded as is without comparing
                // its source.
                return Assembly.LoadFrom(assemblyFileName);
            }
        }
    }
}
