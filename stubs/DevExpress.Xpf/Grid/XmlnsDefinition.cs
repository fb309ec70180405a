// Stand-in for the XAML namespace mappings of the DevExpress WPF grid and layout control, which no registry
// serves: lets .xaml files that use xmlns:dxg="http://schemas.devexpress.com/winfx/2008/xaml/grid" and
// xmlns:dxlc="http://schemas.devexpress.com/winfx/2008/xaml/layoutcontrol" compile unchanged.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/grid", "DevExpress.Xpf.Grid")]
[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/grid", "DevExpress.Xpf.Grid.LookUp")]
[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/layoutcontrol", "DevExpress.Xpf.LayoutControl")]
