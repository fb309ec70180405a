// Stand-in for DevExpress.Data.NotLoadedObject, which no registry serves: the placeholder row of a
// data source that is still loading.
namespace DevExpress.Data
{
    public sealed class NotLoadedObject
    {
    }
}
