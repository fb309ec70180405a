/*
 * Builds a Context from a sample object by turning the object's shape into script declarations
 * through one shared TypeScript converter, appending user script, and listing the object's
 * properties as insertable fields. GetContext(object) dispatches on ExpandoObject,
 * JavaScriptContextCAM or any other type. Each branch caches its converted text in static
 * dictionaries, then hands off to PopulateTemplate. PopulateTemplate prepends the engine's
 * predefined scripts and the constant declarations, then builds the Fields and Methods groups. The
 * caches and the converter are process-wide state shared by every call.
 */
using Sydevan.CAM.ASF.ExpressionContext;
using Sydevan.CAM.Expressions.Engines.Javascript;
using Sydevan.TypeScriptConverter;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Dynamic;
using System.Linq;
using System.Reflection;
using System.Text;
using Sydevan.XML;

namespace UI.Expressions
{
    static class ContextGenerator
    {

        /// <summary>
        /// Returns null for a null context. For objects that are neither expandos nor
        /// JavaScriptContextCAM, only the runtime type is converted, so property values play no
        /// part.
        /// </summary>
        internal static Context GetContext(object givenContext, string input, string userDefinedScript, IEnumerable<InfoObject> userDefinedScriptInfo, IEnumerable<Sydevan.CAM.Common.Entities.Custom.JavaScriptConstant> userDefinedConstants = null)
        {
            if (givenContext == null) return null;
            else if (givenContext is ExpandoObject) return GetContext(givenContext as ExpandoObject, input, userDefinedScript, userDefinedScriptInfo, userDefinedConstants);
            else if (givenContext is JavaScriptContextCAM) return GetContext(givenContext as JavaScriptContextCAM, input, userDefinedScript, userDefinedScriptInfo, userDefinedConstants);
            else return GetContext(givenContext?.GetType(), input, userDefinedScript, userDefinedScriptInfo, userDefinedConstants);
        }


        private static Context GetContext(ExpandoObject givenContext, string input, string userDefinedScript, IEnumerable<InfoObject> userDefinedScriptInfo, IEnumerable<Sydevan.CAM.Common.Entities.Custom.JavaScriptConstant> userDefinedConstants)
        {
            // The cache key is the key names joined by semicolons; for example, keys Width and
            // Height give "Width;Height". Expandos with the same names in the same order reuse one
            // converted script.
            var keys = string.Join(";", (givenContext as IDictionary<string, Object>).Keys);
            string context;
            if (!expandoCaching.TryGetValue(keys, out context))
            {
                // The instance itself, not its type, is converted here, because an expando's
                // members are not visible through its type.
                context = converter.Convert(givenContext);
                expandoCaching[keys] = context;
            }
            // The user script is appended after the cached declarations and is not stored in the
            // cache, so each call can supply its own.
            context = context + Environment.NewLine + userDefinedScript;
            var UiFields = getFields(givenContext)?.ToList();
            return PopulateTemplate(context, UiFields, input ?? string.Empty, userDefinedScriptInfo, userDefinedConstants);
        }

        internal static Context GetContext(JavaScriptContextCAM givenContext, string input = null, string userDefinedScript = null, IEnumerable<InfoObject> userDefinedScriptInfo = null, IEnumerable<Sydevan.CAM.Common.Entities.Custom.JavaScriptConstant> userDefinedConstants = null)
        {
            var sb = new StringBuilder();
            string context;
            // Keyed by the simple type name, in the same dictionary the plain-Type branch uses.
            if (!caching.TryGetValue(givenContext.GetType().Name, out context))
            {
                context = converter.Convert(givenContext.GetType());
                caching[givenContext.GetType().Name] = context;
            }
            //Change old javascript context to match the new one when there is only data
            sb.AppendLine(context.Replace("const input", "const data"));
            // Each public property other than input gets a top-level alias. The property list is
            // computed once per type and kept in redirectCaching.
            foreach (var redirect in redirectCaching.GetOrAdd(givenContext.GetType(), givenContext.GetType().GetProperties().Where(p => !"input".Equals(p.Name)).ToList()))
            {
                // Example: a property Tool of type DrillTool yields "const tool: DrillTool =
                // data.Tool;". Only the first letter is lowercased and the rest of the name is
                // unchanged.
                sb.AppendLine(getConstantDefinition(redirect.PropertyType.Name, $"{Char.ToLower(redirect.Name[0])}{redirect.Name.Substring(1, redirect.Name.Length - 1)}", $"data.{redirect.Name}"));
            }
            context = sb.ToString() + Environment.NewLine + userDefinedScript;

            // The Select changes each InfoObject in place, so its expression points under data
            // instead of input, matching the renamed root.
            var UiFields = getFields(givenContext.GetType())?.Select(f => { f.expression = "data." + f.text; return f; }).ToList();

            return PopulateTemplate(context, UiFields, input ?? string.Empty, userDefinedScriptInfo, userDefinedConstants);
        }

        /// <summary>
        /// Used for any other object type. A converted script is looked up by Type.Name, so the
        /// first conversion under a name is reused by later calls.
        /// </summary>
        internal static Context GetContext(Type givenContext, string input, string userDefinedScript, IEnumerable<InfoObject> userDefinedScriptInfo, IEnumerable<Sydevan.CAM.Common.Entities.Custom.JavaScriptConstant> userDefinedConstants)
        {
            string context;
            if (!caching.TryGetValue(givenContext.Name, out context))
            {
                context = converter.Convert(givenContext);
                caching[givenContext.Name] = context;
            }
            context = context + Environment.NewLine + userDefinedScript;
            var UiFields = getFields(givenContext)?.ToList();
            return PopulateTemplate(context, UiFields, input ?? string.Empty, userDefinedScriptInfo, userDefinedConstants);
        }

        /// <summary>
        /// Converted script per simple type name, filled lazily by both type-based branches.
        /// </summary>
        static Dictionary<string, string> caching = new Dictionary<string, string>();
        /// <summary>
        /// Per-type list of properties that receive top-level aliases in the JavaScriptContextCAM
        /// branch.
        /// </summary>
        static ConcurrentDictionary<Type, List<PropertyInfo>> redirectCaching = new ConcurrentDictionary<Type, List<PropertyInfo>>();

        /// <summary>
        /// Converted script per semicolon-joined expando key list.
        /// </summary>
        static Dictionary<string, string> expandoCaching = new Dictionary<string, string>();

        /// <summary>
        /// Converter shared by all branches. It names the root input and skips the listed geometry
        /// types and the System.Numerics namespace. It emits nullable int, double, decimal and
        /// RectangleD as their non-nullable forms, emits no methods and keeps C# member names.
        /// </summary>
        static TypeScriptConvertor converter = new TypeScriptConvertorBuilder()
                                                    .AddName("input")
                                                    .AddSkipType(typeof(LayoutStripTree))
                                                    .AddSkipType(typeof(System.Numerics.Matrix4x4))
                                                    .AddSkipType(typeof(System.Numerics.Vector3))
                                                    .AddSkipNameSpace(typeof(System.Numerics.Vector2).Namespace)
                                                    .AddRerouteType(typeof(int?), typeof(int))
                                                    .AddRerouteType(typeof(double?), typeof(double))
                                                    .AddRerouteType(typeof(decimal?), typeof(decimal))
                                                    .AddRerouteType(typeof(Sydevan.ASF.Manufacturing.RectangleD?), typeof(Sydevan.ASF.Manufacturing.RectangleD))
                                                    .AddMethods(false)
                                                    .FollowTypeScriptNamingConvention(false).build();


        /// <summary>
        /// Assembles the final Context. fields must be non-null because it is concatenated
        /// directly.
        /// </summary>
        static Context PopulateTemplate(string context, List<InfoObject> fields, string input, IEnumerable<InfoObject> UserDefinedScriptInfo, IEnumerable<Sydevan.CAM.Common.Entities.Custom.JavaScriptConstant> userDefinedConstants)
        {
            // The resulting script order is the engine's predefined scripts, then one line per
            // user constant, then the type declarations followed by the user script.
            context = JavascriptEngine.DefaultInstance.GetPredefinedScripts() + getConstantContexts(userDefinedConstants) + Environment.NewLine + context;

            var customMethods = JavascriptEngine.DefaultInstance.GetCustomMethods()?.Select((x) => new InfoObject(x));

            IEnumerable<InfoObject> constantsInfo = userDefinedConstants?.Select((cte) => new InfoObject(cte));
            if (constantsInfo == null) constantsInfo = new List<InfoObject>();

            // User method infos are appended to the built-in list only when both exist and the
            // user list is non-empty.
            if (customMethods != null && UserDefinedScriptInfo != null && UserDefinedScriptInfo.Any())
            {
                // Only reached when built-in methods exist.
                customMethods = customMethods.Concat(UserDefinedScriptInfo);
            }

            // With built-ins present, the result is the built-ins plus any user infos. With
            // built-ins null, the user infos are used alone; if those are also null, the Methods
            // content is null.
            UserDefinedScriptInfo = customMethods ?? UserDefinedScriptInfo;

            return new Context
            {
                Expression = new ExpressionContext
                {
                    Input = input,
                    Context = context
                },
                Ui = new List<InfoObject>
                {
                    new InfoObject
                    {
                        // The Fields group lists the object's properties followed by the user
                        // constants. The Methods group lists the merged method infos.
                        text = Properties.Resources.UI_ContextGenerator_Text_Fields,
                        content = fields.Concat(constantsInfo).ToList()
                    },
                    new InfoObject
                    {
                        text = Properties.Resources.UI_ContextGenerator_Text_Methods,
                        content = UserDefinedScriptInfo!=null? UserDefinedScriptInfo.ToList() : null
                    }
                }
            };
        }

        /// <summary>
        /// Expando properties are listed through their dictionary keys, each offered as an "input."
        /// expression.
        /// </summary>
        private static IEnumerable<InfoObject> getFields(ExpandoObject obj)
        {
            // Only top-level keys are listed; nested members are not expanded.
            foreach (var key in ((IDictionary<string, object>)obj).Keys)
            {
                yield return new InfoObject()
                {
                    text = key,
                    expression = "input." + key
                };
            }
        }

        /// <summary>
        /// Lists the type's public properties at the top level only, each with text set to the name
        /// and expression set to "input." plus the name; for example, Diameter gives
        /// input.Diameter. The returned sequence is lazy.
        /// </summary>
        private static IEnumerable<InfoObject> getFields(Type obj)
        {
            var props = obj.GetProperties();
            if (props == null) return null;
            else return props.Select((x) => new InfoObject()
            {
                text = x.Name,
                expression = "input." + x.Name
            });
        }

        /// <summary>
        /// Returns an empty string for null or empty input. Otherwise it returns a leading newline
        /// followed by each constant's GetIntellisense text on its own line.
        /// </summary>
        private static string getConstantContexts(IEnumerable<Sydevan.CAM.Common.Entities.Custom.JavaScriptConstant> userDefinedConstants)
        {
            if (userDefinedConstants == null || !userDefinedConstants.Any()) return string.Empty;

            return Environment.NewLine + string.Join(Environment.NewLine, userDefinedConstants.Select((x) => x.GetIntellisense()));
        }

        /// <summary>
        /// Builds a typed const declaration. A null or empty value falls back to constructing the
        /// type; for example, ("Part", "p") gives "const p: Part = new Part();".
        /// </summary>
        private static string getConstantDefinition(string type, string name, string value = null)
        {
            return $"const {name}: {type} = {(string.IsNullOrEmpty(value) ? $"new {type}()" : value)};";
        }
    }

}
