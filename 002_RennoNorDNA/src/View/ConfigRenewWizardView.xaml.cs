/*
 * Code-behind for the configuration renew wizard view; it only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace RennoNor.DNA.View
{
    /// <summary>
    /// Interaction logic for ConfigRenewWizardView.xaml
    /// </summary>
    public partial class ConfigRenewWizardView : UserControl
    {
        public ConfigRenewWizardView()
        {
            InitializeComponent();
        }
    }
}
