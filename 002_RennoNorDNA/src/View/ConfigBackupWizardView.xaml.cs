using System.Windows.Controls;

namespace RennoNor.DNA.View
{
    /// <summary>
    /// The configuration backup wizard (FirmwareWizardViewModel, ConfigBackup): folder, summary, results.
    /// </summary>
    public partial class ConfigBackupWizardView : UserControl
    {
        public ConfigBackupWizardView()
        {
            InitializeComponent();
        }
    }
}
