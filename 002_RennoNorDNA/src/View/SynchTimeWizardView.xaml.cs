/*
 * Code-behind for the time synchronization wizard view; it only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace RennoNor.DNA.View
{
    /// <summary>
    /// Interaction logic for SynchTimeWizardView.xaml
    /// </summary>
    public partial class SynchTimeWizardView : UserControl
    {
        public SynchTimeWizardView()
        {
            InitializeComponent();
        }
    }
}
