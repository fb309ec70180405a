// Stand-in for the DevExpress WPF popup editors (PopupBaseEdit, the calculator, colour and date editors,
// the popup that hosts their content), which no registry serves: a button editor that opens a WPF popup
// built from PopupContentTemplate and raises PopupOpened and PopupClosed.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using DevExpress.Xpf.Editors.Popups;

namespace DevExpress.Xpf.Editors
{
    public enum PopupCloseMode
    {
        Normal,
        Cancel
    }

    public interface IPopupContentOwner
    {
        FrameworkElement Child { get; }
    }

    /// <summary>The popup of an editor; PopupContent is what its template built.</summary>
    public class EditorPopupBase : Popup, IPopupContentOwner
    {
        public object PopupContent { get; set; }

        FrameworkElement IPopupContentOwner.Child
        {
            get { return Child as FrameworkElement; }
        }
    }

    public class PopupBaseEdit : ButtonEdit, IPopupContentOwner
    {
        readonly EditorPopupBase popup = new EditorPopupBase();

        public ControlTemplate PopupContentTemplate { get; set; }
        public bool AllowRecreatePopupContent { get; set; } = true;
        public bool ImmediatePopup { get; set; }
        public double PopupMaxWidth { get; set; } = double.PositiveInfinity;
        public bool IsPopupOpen { get; private set; }

        /// <summary>How the popup was last closed.</summary>
        public PopupCloseMode PopupCloseMode { get; private set; }

        public EditorPopupBase Popup
        {
            get { return popup; }
        }

        FrameworkElement IPopupContentOwner.Child
        {
            get { return popup.Child as FrameworkElement; }
        }

        public event RoutedEventHandler PopupOpened;
        public event RoutedEventHandler PopupClosed;

        public void ShowPopup()
        {
            if (IsPopupOpen)
            {
                return;
            }
            if (popup.Child == null || AllowRecreatePopupContent)
            {
                var content = new PopupContentControl { Template = PopupContentTemplate };
                content.ApplyTemplate();
                popup.Child = content;
                popup.PopupContent = content;
            }
            popup.PlacementTarget = this;
            popup.MaxWidth = PopupMaxWidth;
            popup.IsOpen = true;
            IsPopupOpen = true;
            OnPopupOpened();
            PopupOpened?.Invoke(this, new RoutedEventArgs());
        }

        /// <summary>Closes the popup; Normal takes its value, Cancel drops it.</summary>
        public void ClosePopup(PopupCloseMode mode = PopupCloseMode.Normal)
        {
            if (!IsPopupOpen)
            {
                return;
            }
            PopupCloseMode = mode;
            if (mode == PopupCloseMode.Normal)
            {
                AcceptPopupValue();
            }
            popup.IsOpen = false;
            IsPopupOpen = false;
            OnPopupClosed();
            PopupClosed?.Invoke(this, new RoutedEventArgs());
        }

        protected virtual void AcceptPopupValue()
        {
        }

        protected virtual void OnPopupOpened()
        {
        }

        protected virtual void OnPopupClosed()
        {
        }
    }

    public class PopupCalcEdit : PopupBaseEdit
    {
        public Type EditValueType { get; set; }
    }

    public class PopupColorEdit : PopupBaseEdit
    {
    }

    public class DateEdit : PopupBaseEdit
    {
    }

    /// <summary>The calculator in a PopupCalcEdit's popup.</summary>
    public class PopupCalcEditCalculator : Control
    {
        public PopupCalcEdit OwnerEdit { get; set; }
    }

    /// <summary>The calculator's button kinds, read from each button through ButtonTypeProperty.</summary>
    public static class CalculatorStandardView
    {
        public enum ButtonType
        {
            None,
            Digit,
            ArithmeticPercent
        }

        public static readonly DependencyProperty ButtonTypeProperty = DependencyProperty.RegisterAttached(
            "ButtonType", typeof(ButtonType), typeof(CalculatorStandardView), new PropertyMetadata(ButtonType.None));
    }

    /// <summary>An editor that a grid cell shows while it is not edited.</summary>
    public class InplaceBaseEdit : Control, IBaseEdit
    {
        public object EditValue { get; set; }
    }

    /// <summary>The control that hosts an editor in a grid cell.</summary>
    public class EditorControl : ContentControl
    {
    }
}
