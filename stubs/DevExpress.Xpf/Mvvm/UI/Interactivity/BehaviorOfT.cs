// Stand-in for the DevExpress MVVM behaviours (see Interaction.cs): a behaviour for one type of element, whose
// AssociatedObject is typed.
using System.Windows;

namespace DevExpress.Mvvm.UI.Interactivity
{
    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        public new T AssociatedObject => (T)base.AssociatedObject;

        /// <summary>Called when the behaviour is taken off its element.</summary>
        protected virtual void OnDetaching()
        {
        }
    }
}
