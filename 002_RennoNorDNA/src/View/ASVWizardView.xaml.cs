using System.Windows.Controls;

namespace RennoNor.DNA.View
{
    /// <summary>
    /// The auto surveillance VLAN wizard (ASVWizardModel): switches, template, settings, summary, results. Its pages have no views of their own.
    /// </summary>
    public partial class ASVWizardView : UserControl
    {
        public ASVWizardView()
        {
            InitializeComponent();
        }
    }
}
