using System.Windows.Controls;

namespace RennoNor.DNA.View
{
    /// <summary>
    /// The buttons under a wizard's page.
    /// </summary>
    public partial class WizardNavigationView : UserControl
    {
        public WizardNavigationView()
        {
            InitializeComponent();
        }
    }
}
