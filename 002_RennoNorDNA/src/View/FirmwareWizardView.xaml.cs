using System.Windows.Controls;

namespace RennoNor.DNA.View
{
    /// <summary>
    /// The firmware upgrade wizard (FirmwareWizardViewModel): image, summary, results.
    /// </summary>
    public partial class FirmwareWizardView : UserControl
    {
        public FirmwareWizardView()
        {
            InitializeComponent();
        }
    }
}
