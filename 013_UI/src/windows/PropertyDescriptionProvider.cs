/*
 * GetDescription checks the cache under the lock, reads the resource outside it, and then stores
 * the result, fallback text included. A later call for the same name therefore returns the cached
 * entry until ClearCache empties it.
 */
using System.Collections.Generic;
using System.Resources;
using Serilog;

namespace UI.windows
{
    /// <summary>
    /// Descriptions of the expression editor's fields from the language resource, looked up by field name and
    /// cached until ClearCache. A name without a text gets the "no description" text.
    /// </summary>
    public class PropertyDescriptionProvider
    {
        private readonly ResourceManager _resourceManager;
        private readonly Dictionary<string, string> _cache = new Dictionary<string, string>();
        private readonly object _lock = new object();

        public PropertyDescriptionProvider(ResourceManager resourceManager)
        {
            _resourceManager = resourceManager;
        }

        public string GetDescription(string name)
        {
            // A null or empty name returns the fallback at once and is never cached or looked up.
            if (string.IsNullOrEmpty(name))
                return Properties.Resources.UI_PropertyDescriptionProvider_NoDescription;
            lock (_lock)
            {
                if (_cache.TryGetValue(name, out var cached))
                    return cached;
            }
            string description = null;
            try
            {
                // With no resource manager, description stays null and falls back just like a
                // missing entry.
                description = _resourceManager?.GetString(name);
            }
            catch (MissingManifestResourceException ex)
            {
                Log.Debug(ex, "No description resource for {Name}", name);
            }
            description = string.IsNullOrEmpty(description) ? Properties.Resources.UI_PropertyDescriptionProvider_NoDescription : description;
            // Two threads missing the same name may both read the resource; the later write
            // replaces the earlier entry.
            lock (_lock)
            {
                _cache[name] = description;
            }
            return description;
        }

        public void ClearCache()
        {
            lock (_lock)
            {
                _cache.Clear();
            }
        }
    }
}
