// Stand-in for the XAML namespace mapping of the DevExpress WPF core controls, which no registry serves:
// lets .xaml files that use xmlns:dx="http://schemas.devexpress.com/winfx/2008/xaml/core" compile unchanged.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/core", "DevExpress.Xpf.Core")]
