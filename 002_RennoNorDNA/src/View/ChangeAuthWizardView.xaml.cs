/*
 * Code-behind that only loads the change-authentication wizard view's XAML.
 */
using System.Windows;
using System.Windows.Controls;
using RennoNor.DNA.Common;

namespace RennoNor.DNA.View
{
	public partial class ChangeAuthWizardView : UserControl
	{
		public ChangeAuthWizardView()
		{
			this.InitializeComponent();
		}
	}
}
