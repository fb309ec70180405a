// Stand-in for the DevExpress WPF docking layout (DockLayoutManager, layout and document groups, document
// panels), which no registry serves: a control over a tree of groups whose document group shows one of its
// panels at a time. Layouts are saved as the panels' captions in order.
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Xml.Linq;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Docking.Base;

namespace DevExpress.Xpf.Docking
{
    public class BaseLayoutItem : ContentControl
    {
        public object Caption { get; set; }

        /// <summary>The caption as shown.</summary>
        public string ActualCaption
        {
            get { return Caption?.ToString(); }
        }

        public bool IsActive { get; set; }
        public bool AllowActivate { get; set; } = true;
        public bool AllowClose { get; set; } = true;
        public bool AllowFloat { get; set; } = true;
        public bool AllowDock { get; set; } = true;
        public bool AllowMove { get; set; } = true;
    }

    public class DocumentPanel : BaseLayoutItem
    {
    }

    public partial class LayoutGroup : BaseLayoutItem
    {
        public ObservableCollection<BaseLayoutItem> Items { get; } = new ObservableCollection<BaseLayoutItem>();
        public Orientation Orientation { get; set; }
        public bool AllowSplitters { get; set; } = true;
    }

    public class DocumentGroup : LayoutGroup
    {
        BaseLayoutItem selectedItem;

        public DocumentGroup()
        {
            Items.CollectionChanged += (s, e) =>
            {
                if (selectedItem == null || !Items.Contains(selectedItem))
                {
                    SelectedItem = Items.FirstOrDefault();
                }
            };
        }

        public bool ShowTabForSinglePage { get; set; } = true;

        public BaseLayoutItem SelectedItem
        {
            get { return selectedItem; }
            set
            {
                if (selectedItem != value)
                {
                    var old = selectedItem;
                    selectedItem = value;
                    SelectedItemChanged?.Invoke(this, new SelectedItemChangedEventArgs(value, old));
                }
            }
        }

        public int SelectedTabIndex
        {
            get { return selectedItem == null ? -1 : Items.IndexOf(selectedItem); }
            set { SelectedItem = value >= 0 && value < Items.Count ? Items[value] : null; }
        }

        public event SelectedItemChangedEventHandler SelectedItemChanged;

        public bool Remove(BaseLayoutItem item)
        {
            return Items.Remove(item);
        }
    }

    public partial class DockLayoutManager : Control
    {
        public LayoutGroup LayoutRoot { get; set; }
        public ObservableCollection<BarItem> ContextMenuCustomizations { get; } = new ObservableCollection<BarItem>();

        /// <summary>Writes the captions of the document panels, in their order, as XML.</summary>
        public void SaveLayoutToStream(Stream stream)
        {
            // This stub writes only the panels' captions, unlike DevExpress, which saves the whole
            // layout with sizes, dock positions and groups.
            new XElement("Layout", Panels().Select(x => new XElement("Panel", x.Caption?.ToString() ?? string.Empty))).Save(stream);
        }

        /// <summary>Puts the panels that a saved layout names back in its order.</summary>
        public void RestoreLayoutFromStream(Stream stream)
        {
            var order = XElement.Load(stream).Elements("Panel").Select(x => x.Value).ToList();
            foreach (var group in Groups(LayoutRoot).OfType<DocumentGroup>())
            {
                // This stub restores only the order of panels inside each document group. Panels
                // the saved list does not name sort last and, since OrderBy is stable, keep their
                // relative order.
                var sorted = group.Items.OrderBy(x => order.IndexOf(x.Caption?.ToString() ?? string.Empty) is int i && i >= 0 ? i : int.MaxValue).ToList();
                for (int i = 0; i < sorted.Count; i++)
                {
                    group.Items.Move(group.Items.IndexOf(sorted[i]), i);
                }
            }
        }

        System.Collections.Generic.IEnumerable<DocumentPanel> Panels()
        {
            return Groups(LayoutRoot).SelectMany(x => x.Items.OfType<DocumentPanel>());
        }

        static System.Collections.Generic.IEnumerable<LayoutGroup> Groups(LayoutGroup root)
        {
            if (root == null)
            {
                yield break;
            }
            yield return root;
            foreach (var child in root.Items.OfType<LayoutGroup>().SelectMany(Groups))
            {
                yield return child;
            }
        }
    }
}
