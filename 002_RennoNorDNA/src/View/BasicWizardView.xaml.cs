/*
 * Code-behind for the basic wizard view; it only loads the XAML layout.
 */
using System.Windows;
using System.Windows.Controls;
using RennoNor.DNA.Common;
namespace RennoNor.DNA.View
{
	/// <summary>
	/// BasicWizardView.xaml 的交互逻辑
	/// </summary>
	public partial class BasicWizardView : UserControl
	{
		public BasicWizardView()
		{
			this.InitializeComponent();
		}
	}
}
