using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;

namespace UI.windows
{
    /// <summary>
    /// The DisplayAttribute descriptions of an object's properties, down to the given level, by property name
    /// ("Tool" and "Tool.Diameter" alike), so that the expression editor can describe an expando copy of it.
    /// </summary>
    public class PropertyInfoMapper
    {
        private readonly Dictionary<string, string> _descriptions = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public static PropertyInfoMapper Create(object obj, int level, string prefix)
        {
            var mapper = new PropertyInfoMapper();
            if (obj != null)
                mapper.Map(obj.GetType(), level, prefix, new HashSet<Type>());
            return mapper;
        }

        /// <summary>The description for the name, with or without its prefix; null when none is known.</summary>
        public string GetDescription(string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            if (_descriptions.TryGetValue(name, out var description))
                return description;
            var shortName = name.Split('.').Last();
            return _descriptions.TryGetValue(shortName, out description) ? description : null;
        }

        private void Map(Type type, int level, string prefix, HashSet<Type> visited)
        {
            if (type == null || level < 1 || !visited.Add(type))
                return;
            foreach (var property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                var name = string.IsNullOrEmpty(prefix) ? property.Name : $"{prefix}.{property.Name}";
                var description = property.GetCustomAttribute<DisplayAttribute>()?.GetDescription();
                if (!string.IsNullOrEmpty(description))
                {
                    _descriptions[name] = description;
                    _descriptions.TryAdd(property.Name, description);
                }
                var propertyType = property.PropertyType;
                if (propertyType != typeof(string) && !propertyType.IsPrimitive && !propertyType.IsEnum)
                    Map(propertyType, level - 1, name, visited);
            }
            visited.Remove(type);
        }
    }
}
