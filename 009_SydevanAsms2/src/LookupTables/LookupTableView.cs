/*
 * Loads one lookup table's two flags and all of its items into a collection that can be observed,
 * using the per-thread database context for every query. The constructor reads the table once,
 * creates Items and fills it through RefreshItems, which can be called again later to reload the
 * items from the database.
 */
using System.Collections.ObjectModel;
using System.Linq;

namespace Sydevan.Asms2.LookupTables
{
    public class LookupTableView
    {
        public int LookupTableId { get; private set; }
        public bool HasCode { get; private set; }
        public bool HasTranslations { get; private set; }
        public ObservableCollection<LookupTableItemView> Items { get; private set; }
        
        public LookupTableView(int lookupTableId)
        {
            var context = Asms2DbContext.GetThreadContext();
            LookupTableId = lookupTableId;

            var lookupTable = context.Find<LookupTable>(lookupTableId);
            HasCode = lookupTable.HasCode;
            HasTranslations = lookupTable.AllowTranslations;

            Items = new ObservableCollection<LookupTableItemView>();
            RefreshItems();
        }

        public void RefreshItems()
        {
            var context = Asms2DbContext.GetThreadContext();

            var lookupTableItems = context.Set<LookupTableItem>().Where(x => x.LookupTableId == LookupTableId).ToList();
            var lookupTableViewItems = lookupTableItems.Select(x => x.ToLookupTableItemView()).ToList();

            // Items is cleared and refilled in place rather than replaced, so anyone holding or
            // observing the collection sees the reload through its change notifications. The query
            // is fully materialized before Clear, so a query that throws leaves the old items
            // untouched.
            Items.Clear();
            foreach (var item in lookupTableViewItems)
                Items.Add(item);
        }
    }
}
