// Stand-in for the DevExpress MVVM behaviours (DevExpress.Mvvm.UI.Interactivity), which no registry
// serves: an element's behaviours, attached when they are added.
using System.Collections.ObjectModel;
using System.Windows;

namespace DevExpress.Mvvm.UI.Interactivity
{
    public abstract class Behavior : DependencyObject
    {
        public DependencyObject AssociatedObject { get; private set; }

        public void Attach(DependencyObject element)
        {
            AssociatedObject = element;
            OnAttached();
        }

        protected virtual void OnAttached()
        {
        }
    }

    public class BehaviorCollection : Collection<Behavior>
    {
        readonly DependencyObject owner;

        public BehaviorCollection(DependencyObject owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Only insertion attaches here: a behaviour set through the indexer is never attached, and
        /// a removed one is never detached, unlike DevExpress, whose collection does both.
        /// </summary>
        protected override void InsertItem(int index, Behavior item)
        {
            base.InsertItem(index, item);
            item.Attach(owner);
        }
    }

    public static class Interaction
    {
        static readonly DependencyProperty BehaviorsProperty = DependencyProperty.RegisterAttached(
            "Behaviors", typeof(BehaviorCollection), typeof(Interaction));

        public static BehaviorCollection GetBehaviors(DependencyObject element)
        {
            var result = (BehaviorCollection)element.GetValue(BehaviorsProperty);
            if (result == null)
            {
                result = new BehaviorCollection(element);
                element.SetValue(BehaviorsProperty, result);
            }
            return result;
        }
    }
}
