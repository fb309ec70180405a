// Stand-in for the DevExpress.Data custom summary event arguments, which no registry serves: the grid
// raises Start, then Calculate for each row's FieldValue, then Finalize, and shows TotalValue.
using System;

namespace DevExpress.Data
{
    public enum CustomSummaryProcess
    {
        Start,
        Calculate,
        Finalize
    }

    public class CustomSummaryEventArgs : EventArgs
    {
        public CustomSummaryProcess SummaryProcess { get; set; }
        public object FieldValue { get; set; }
        public object TotalValue { get; set; }
    }
}
