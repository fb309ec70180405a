using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Sydevan.CAM.CommonExport.Entities.Saws
{
    /// <summary>
    /// Overrides one property of the saw's objects with the value of an expression, where the condition holds.
    /// The expressions are written against the context object.
    /// </summary>
    public abstract class PropertyConfigurationBase
    {
        public string PropertyName { get; set; }

        public string Condition { get; set; }

        public string Expression { get; set; }

        /// <summary>
        /// An object of the kind the expressions are written against.
        /// </summary>
        public abstract object GetContext();

        /// <summary>
        /// The properties of the overridden object that can be chosen.
        /// </summary>
        public abstract IEnumerable<string> GetPropertyNames();
    }

    /// <summary>
    /// Which layouts and parts a saw post takes.
    /// </summary>
    public class FilterSettings
    {
        public ObservableCollection<string> LayoutConditions { get; set; } = new ObservableCollection<string>();

        public ObservableCollection<string> PartConditions { get; set; } = new ObservableCollection<string>();
    }
}

namespace Sydevan.CAM.CommonExport.Entities.EntitySettings
{
    /// <summary>
    /// What every saw template shows about itself.
    /// </summary>
    public class MutualSawSettings
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public string ImageBase64 { get; set; }
    }
}
