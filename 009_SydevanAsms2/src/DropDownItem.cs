namespace Sydevan.Asms2
{
    /// <summary>
    /// A key and its display text for the drop-downs that Metadata fills; editors bind Id as the
    /// value and Name as the text.
    /// </summary>
    public class DropDownItem<TKey, TText>
    {
        public DropDownItem(TKey key, TText text)
        {
            Id = key;
            Name = text;
        }

        public TKey Id { get; set; }
        public TText Name { get; set; }

        public override string ToString() => Name?.ToString();
    }
}
