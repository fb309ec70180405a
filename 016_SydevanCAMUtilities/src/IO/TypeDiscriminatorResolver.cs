using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;

namespace Sydevan.CAM.Utilities.IO
{
    /// <summary>
    /// Finds the concrete class of a family by the name written in its "Type" member, among the
    /// classes of the loaded assemblies that derive from the family's base.
    /// </summary>
    internal static class TypeDiscriminatorResolver
    {
        public const string PropertyName = nameof(ITypeDiscriminator.Type);

        private static readonly ConcurrentDictionary<(Type, string), Type> cache = new ConcurrentDictionary<(Type, string), Type>();

        public static Type Resolve(Type baseType, string name)
        {
            if (string.IsNullOrEmpty(name))
                throw new InvalidOperationException($"The JSON of a {baseType.Name} names no {PropertyName}");
            return cache.GetOrAdd((baseType, name), key =>
                AppDomain.CurrentDomain.GetAssemblies()
                    .SelectMany(assembly =>
                    {
                        try { return assembly.GetTypes(); }
                        catch (ReflectionTypeLoadException ex) { return ex.Types.Where(t => t != null).ToArray(); }
                    })
                    .FirstOrDefault(t => !t.IsAbstract && key.Item1.IsAssignableFrom(t) && t.Name == key.Item2)
                ?? throw new InvalidOperationException($"No {key.Item1.Name} named {key.Item2}"));
        }
    }
}
