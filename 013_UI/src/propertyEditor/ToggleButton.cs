/*
 * A two-state toggle switch for property cells, centered in its cell, with resource strings shown
 * on both sides for the checked and unchecked states.
 */
using System.Windows;
using DevExpress.Xpf.Editors;
using UI.Properties;

namespace UI.propertyEditor
{
    public class ToggleButton : ToggleSwitchEdit
    {
        public ToggleButton()
        {
            ContentPlacement = ToggleSwitchContentPlacement.Both;
            IsThreeState = false;
            HorizontalAlignment = HorizontalAlignment.Center;
            VerticalAlignment = VerticalAlignment.Center;
            CheckedStateContent = Properties.Resources.UI_ToggleButton_Checked_V2;
            UncheckedStateContent = Properties.Resources.UI_ToggleButton_Unchecked_V1;
        }

    }
}
