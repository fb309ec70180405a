// Stand-in for the XAML namespace mapping of the DevExpress WPF editors, which no registry serves:
// lets .xaml files that use xmlns:dxe="http://schemas.devexpress.com/winfx/2008/xaml/editors" compile unchanged.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/editors", "DevExpress.Xpf.Editors")]
