namespace Sydevan.Asms2.LookupTables
{
    /// <summary>
    /// One lookup table item as LookupTableView shows it: the item's id, code and label, and the
    /// label in the current language.
    /// </summary>
    public class LookupTableItemView
    {
        public int Id { get; set; }
        public string Code { get; set; }
        public string Label { get; set; }
        public string Translation { get; set; }
    }
}
