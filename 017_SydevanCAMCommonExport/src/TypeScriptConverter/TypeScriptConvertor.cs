/*
 * Turns .NET types into TypeScript declarations. The builder sets up a single convertor and
 * returns that same instance. Convert walks outward from a root type: TypeName maps each type to a
 * TypeScript name and queues every class or enum it cannot map directly. Declare then writes each
 * queued type once and queues the types its members reach. The output ends with a constant of the
 * root type under the configured name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Sydevan.TypeScriptConverter
{
    /// <summary>
    /// Sets up a TypeScriptConvertor: the name the root is declared under, the types and namespaces left out,
    /// the types declared as others, and whether methods and TypeScript's camel case are used.
    /// </summary>
    public class TypeScriptConvertorBuilder
    {
        /// <summary>
        /// Every builder call changes this one instance, and build returns the instance itself. So
        /// calls made after build still change a convertor that is already in use, and a second
        /// build returns the same object.
        /// </summary>
        private readonly TypeScriptConvertor convertor = new TypeScriptConvertor();

        public TypeScriptConvertorBuilder AddName(string name)
        {
            convertor.Name = name;
            return this;
        }

        public TypeScriptConvertorBuilder AddSkipType(Type type)
        {
            convertor.SkipTypes.Add(type);
            return this;
        }

        public TypeScriptConvertorBuilder AddSkipNameSpace(string nameSpace)
        {
            convertor.SkipNameSpaces.Add(nameSpace);
            return this;
        }

        public TypeScriptConvertorBuilder AddRerouteType(Type from, Type to)
        {
            // An indexer assignment, so a second reroute for the same source type replaces the
            // first one instead of throwing.
            convertor.Reroutes[from] = to;
            return this;
        }

        public TypeScriptConvertorBuilder AddMethods(bool methods)
        {
            convertor.Methods = methods;
            return this;
        }

        public TypeScriptConvertorBuilder FollowTypeScriptNamingConvention(bool follow)
        {
            convertor.CamelCase = follow;
            return this;
        }

        public TypeScriptConvertor build() => convertor;
    }

    /// <summary>
    /// Writes TypeScript declarations of a .NET type and the types its public properties reach, and declares the
    /// root as a constant of that type, for the script editor to check scripts against.
    /// </summary>
    public class TypeScriptConvertor
    {
        internal string Name { get; set; } = "input";

        internal HashSet<Type> SkipTypes { get; } = new HashSet<Type>();

        internal HashSet<string> SkipNameSpaces { get; } = new HashSet<string>();

        internal Dictionary<Type, Type> Reroutes { get; } = new Dictionary<Type, Type>();

        internal bool Methods { get; set; } = true;

        internal bool CamelCase { get; set; } = true;

        /// <summary>
        /// The declarations of the type and of every class or enum it reaches, then "const &lt;name&gt;: &lt;type&gt; = new &lt;type&gt;();".
        /// </summary>
        public string Convert(Type type)
        {
            var declared = new HashSet<Type>();
            var pending = new Queue<Type>();
            var text = new StringBuilder();
            // The root is named before the loop, so its own class is the first type queued. A root
            // that maps directly, such as string, queues nothing, and only the const line is
            // written.
            string root = TypeName(type, pending);
            while (pending.Count > 0)
            {
                var next = pending.Dequeue();
                // HashSet.Add returns false for a type already declared. So a type reached through
                // several properties, or a class that refers to itself, is declared once, and the
                // loop ends.
                if (declared.Add(next))
                    text.Append(Declare(next, pending));
            }
            text.AppendLine($"const {Name}: {root} = new {root}();");
            return text.ToString();
        }

        /// <summary>
        /// An object with members made at run time (ExpandoObject) is declared from the values it holds;
        /// any other object from its type.
        /// </summary>
        public string Convert(object obj)
        {
            // Both tests must pass. A plain Dictionary<string, object> fails the second test and
            // is declared from its type. A null object is declared from object, so its root is
            // any.
            if (obj is not IDictionary<string, object> members || obj is not ExpandoObject)
                return Convert(obj?.GetType() ?? typeof(object));
            var pending = new Queue<Type>();
            var declared = new HashSet<Type>();
            var body = new StringBuilder();
            foreach (var member in members)
                body.AppendLine($"    {MemberName(member.Key)}: {TypeName(member.Value?.GetType() ?? typeof(object), pending)};");
            var text = new StringBuilder();
            while (pending.Count > 0)
            {
                var next = pending.Dequeue();
                if (declared.Add(next))
                    text.Append(Declare(next, pending));
            }
            string root = Name + "Type";
            text.AppendLine($"declare class {root} {{").Append(body).AppendLine("}");
            text.AppendLine($"const {Name}: {root} = new {root}();");
            return text.ToString();
        }

        private string Declare(Type type, Queue<Type> pending)
        {
            var text = new StringBuilder();
            if (type.IsEnum)
            {
                text.AppendLine($"declare enum {type.Name} {{");
                foreach (var name in Enum.GetNames(type))
                    text.AppendLine($"    {name} = {System.Convert.ToInt64(Enum.Parse(type, name))},");
                return text.AppendLine("}").ToString();
            }
            text.AppendLine($"declare class {type.Name} {{");
            // Indexers are left out, as are properties whose type is skipped.
            foreach (var property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(x => x.GetIndexParameters().Length == 0 && !Skipped(x.PropertyType)))
                text.AppendLine($"    {MemberName(property.Name)}: {TypeName(property.PropertyType, pending)};");
            if (Methods)
                foreach (var method in type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly).Where(x => !x.IsSpecialName && !x.IsGenericMethod && !Skipped(x.ReturnType)))
                    text.AppendLine($"    {MemberName(method.Name)}({string.Join(", ", method.GetParameters().Select(p => $"{p.Name}: {TypeName(p.ParameterType, pending)}"))}): {TypeName(method.ReturnType, pending)};");
            return text.AppendLine("}").ToString();
        }

        private bool Skipped(Type type) =>
            SkipTypes.Contains(type) || (type.Namespace != null && SkipNameSpaces.Contains(type.Namespace));

        /// <summary>
        /// Only the first character is lowered, so PathProjectFile becomes pathProjectFile and
        /// FUNCTNAME becomes fUNCTNAME.
        /// </summary>
        private string MemberName(string name) => CamelCase && name.Length > 0 ? char.ToLowerInvariant(name[0]) + name.Substring(1) : name;

        /// <summary>
        /// The TypeScript name of a type; classes and enums are queued to be declared.
        /// </summary>
        private string TypeName(Type type, Queue<Type> pending)
        {
            // Reroutes are looked up before the nullable unwrap. A reroute keyed on int? is
            // matched, but one keyed on int does not catch int? properties.
            if (Reroutes.TryGetValue(type, out var rerouted))
                type = rerouted;
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type == typeof(void))
                return "void";
            if (type == typeof(string) || type == typeof(char) || type == typeof(Guid))
                return "string";
            if (type == typeof(bool))
                return "boolean";
            if (type == typeof(DateTime))
                return "Date";
            if (type.IsPrimitive || type == typeof(decimal))
                return "number";
            // Skipped is checked only after the primitive cases, so here skipping a type such as
            // string has no effect.
            if (type == typeof(object) || Skipped(type))
                return "any";
            if (type.IsArray)
                return TypeName(type.GetElementType(), pending) + "[]";
            // Dictionaries are tested before IEnumerable because every IDictionary<K,V> is also an
            // IEnumerable of pairs. The key is always written as string, so Dictionary<int, bool>
            // becomes { [key: string]: boolean }.
            var dictionary = type.GetInterfaces().Append(type).FirstOrDefault(x => x.IsGenericType && x.GetGenericTypeDefinition() == typeof(IDictionary<,>));
            if (dictionary != null)
                return $"{{ [key: string]: {TypeName(dictionary.GetGenericArguments()[1], pending)} }}";
            var enumerable = type.GetInterfaces().Append(type).FirstOrDefault(x => x.IsGenericType && x.GetGenericTypeDefinition() == typeof(IEnumerable<>));
            if (enumerable != null)
                return TypeName(enumerable.GetGenericArguments()[0], pending) + "[]";
            if (typeof(IEnumerable).IsAssignableFrom(type))
                return "any[]";
            if (type.IsGenericType)
                return "any";
            pending.Enqueue(type);
            return type.Name;
        }
    }
}
