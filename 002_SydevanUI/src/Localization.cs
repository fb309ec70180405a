/*
 * Holds display strings for UI bindings. A shared Default instance supplies the null text, the
 * yes/no texts and a list of localized yes/no pairs, which BooleanLookup exposes through the
 * static GetBooleans. Reset makes bound controls re-read every public property.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using Sydevan.Asms2.Localization;
using Sydevan.Data;
using Sydevan.Data.Metadata;

namespace Sydevan.UI
{
    public class Localization : INotifyPropertyChanged
    {
        public static readonly Localization Default = new Localization();

        /// <summary>
        /// Names GetBooleans as the lookup source. That method always returns Default's list, so
        /// Booleans set on any other instance is not used here.
        /// </summary>
        public static readonly LookupAttribute BooleanLookup =new LookupAttribute(typeof(Localization), nameof(GetBooleans)); 
        
        public string NullText { get; set; }

        public string True { get; set; }

        public string False { get; set; }

        public Localization()
        {
            NullText = "(none)";
            True = "Yes";
            False = "No";
            // Each item pairs a bool under the member key with a localized text under Value. The
            // texts are fetched once here, and Reset does not fetch them again.
            Booleans = new [] { new {key = true, Value = Languages.GetLocalizedString("yesButton", "UI") }, 
                               new {key = false, Value = Languages.GetLocalizedString("noButton", "UI") }}; 
        }
        public static System.Collections.IEnumerable GetBooleans()
        { return Default.Booleans; }

        public System.Collections.IEnumerable Booleans { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        public void Reset()
        {
            // Invoke runs synchronously on the UI thread, so bound controls are notified there.
            // Copying the handler to a local keeps a concurrent unsubscribe from nulling it after
            // the check.
            Application.Current.Dispatcher.Invoke(() =>
                {
                    var h = PropertyChanged;
                    if (h != null)
                    {
                        // Raises one notification per public instance property, including
                        // Booleans, so bindings refresh every value.
                        foreach (var pi in GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
                        {
                            h(this, new PropertyChangedEventArgs(pi.Name));
                        }                            
                    }
                });
        }
    }
}
