/*
 * Code-behind for a DevExpress window; its constructor only loads the XAML-defined content through
 * InitializeComponent.
 */
using DevExpress.Xpf.Core;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace Sydevan.UI.Migrations
{
	/// <summary>
	/// Логика взаимодействия для CreateMigrationWindow.xaml
	/// </summary>
	public partial class CreateMigrationWindow : DXWindow
	{
		public CreateMigrationWindow()
		{
			this.InitializeComponent();
		}
	}
}
