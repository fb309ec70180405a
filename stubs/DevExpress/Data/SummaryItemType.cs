// Stand-in for the DevExpress.Data summary kinds, which no registry serves.
namespace DevExpress.Data
{
    public enum SummaryItemType
    {
        Sum,
        Custom
    }
}
