using System.Windows.Controls;

namespace RennoNor.DNA.View
{
    /// <summary>
    /// The reboot wizard (RebootWizardViewModel): devices and password, results.
    /// </summary>
    public partial class RebootWizardView : UserControl
    {
        public RebootWizardView()
        {
            InitializeComponent();
        }
    }
}
