/*
 * Toggles the collapsed state of the LayoutGroup that holds a DevExpress GroupBox when the mouse
 * is pressed on certain parts of the box. It listens to PreviewMouseDown from OnAttached until
 * OnDetaching.
 */
#nullable enable
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.LayoutControl;
using System.CodeDom;
using DevExpress.Xpf.Core.Native;

namespace UI.customControls
{
    public class GroupBoxBehavior : Behavior<DevExpress.Xpf.LayoutControl.GroupBox>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.PreviewMouseDown += AssociatedObject_PreviewMouseDown;
        }
        private void AssociatedObject_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Finds the first visual child whose type is exactly LayoutGroup, not a subclass. It
            // acts only if the pressed element is among that group's visual children and is not a
            // HelpButton or ButtonChrome, so help and button presses keep their own behavior.
            if (DevExpress.Mvvm.UI.LayoutTreeHelper.GetVisualChildren((LayoutGroup)DevExpress.Mvvm.UI.LayoutTreeHelper.GetVisualChildren(AssociatedObject)
                .Where(x => x.GetType() == typeof(LayoutGroup))
                .FirstOrDefault()!).Contains(e.OriginalSource)
                && !(e.OriginalSource is HelpButton)
                && !(e.OriginalSource is ButtonChrome))
               
            {
                LayoutGroup? layoutGroup = AssociatedObject.Parent as LayoutGroup;
                if (layoutGroup != null)
                {
                    layoutGroup.IsCollapsed = !layoutGroup.IsCollapsed;
                    // Marking the preview handled stops the press from reaching the later
                    // MouseDown handlers of the clicked element.
                    e.Handled = true;
                }
            }
        }

        protected override void OnDetaching()
        {
            AssociatedObject.PreviewMouseDown -= AssociatedObject_PreviewMouseDown;
            base.OnDetaching();
        }
    }
}
