// Stand-in for the DevExpress WPF XAML namespaces for docking, bars, ribbon, property grid, accordion and expression editor, which no registry serves.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/docking", "DevExpress.Xpf.Docking")]
[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/bars", "DevExpress.Xpf.Bars")]
[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/ribbon", "DevExpress.Xpf.Ribbon")]
[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/propertygrid", "DevExpress.Xpf.PropertyGrid")]
[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/accordion", "DevExpress.Xpf.Accordion")]
[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/expressioneditor", "DevExpress.Xpf.Editors.ExpressionEditor")]
