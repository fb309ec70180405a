// Stand-in for the DevExpress WPF grid's option enums, which no registry serves.
using System;

namespace DevExpress.Xpf.Grid
{
    public enum AutoGenerateColumnsMode
    {
        None,
        AddNew,
        KeepOld,
        RemoveOld
    }

    public enum NewItemRowPosition
    {
        None,
        Top,
        Bottom
    }

    public enum MultiSelectMode
    {
        None,
        Row,
        Cell
    }

    [Flags]
    public enum NavigatorButtonType
    {
        None = 0,
        Append = 1,
        DeleteFocusedRow = 2
    }

    public enum IncrementalSearchMode
    {
        Default,
        Enabled,
        Disabled
    }

    public enum ScrollAnimationMode
    {
        Linear,
        EaseOut,
        EaseInOut
    }

    public enum RowAnimationKind
    {
        None,
        Opacity,
        Custom
    }

    public enum ShowSearchPanelMode
    {
        Default,
        Always,
        Never
    }
}
