/*
 * Supplies translated strings from the UI.languages.res resources through dynamic member access.
 * Each lookup records the key it served. When the culture changes, a PropertyChanged event is
 * raised for each recorded key, so bindings re-read them in the new language.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Resources;
using Serilog;

using System.Text;
using System.Dynamic;
using System.ComponentModel;

namespace UI
{
    public class Localization : DynamicObject, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private ResourceManager res_man = new ResourceManager("UI.languages.res", Assembly.GetExecutingAssembly());
        private CultureInfo m_CurrentCulture = CultureInfo.InvariantCulture;

        /// <summary>
        /// Keys looked up so far; only these are announced when the culture changes.
        /// </summary>
        public HashSet<string> Touched { get; } = new HashSet<string>();

        public CultureInfo CurrentCulture
        {
            get
            {
                return m_CurrentCulture;
            }
            // Notifications go only to keys already read. A key first read after the change is
            // resolved directly in the new culture.
            set
            {
                m_CurrentCulture = value;
                PropertyChangedEventHandler handler = PropertyChanged;
                if (handler != null)
                {
                    foreach (string touched in Touched)
                    {
                        handler(this, new PropertyChangedEventArgs(touched));
                    }
                }
            }
        }

        /// <summary>
        /// A successful lookup returns the translation. A false result makes the dynamic member
        /// access fail to bind.
        /// </summary>
        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            if (TryGetString(binder?.Name, out string res))
            {
                result = res;
                return true;
            }
            else
            {
                result = binder.Name;
                return false;
            }
        }

        public bool TryGetString(string name, out string result)
        {
            try
            {
                // A missing key still counts as found: "Save" with no entry under de-DE gives
                // "Save:de-DE" and returns true.
                result = res_man.GetString(name, CurrentCulture) ?? (name + ":" + CurrentCulture.Name);
                Touched.Add(name);
                return true;
            }
            catch (System.Exception ex)
            {
                Log.Error(ex, "Error when searching for translation " + name);
                result = name;
                return false;
            }
        }
    }
}
