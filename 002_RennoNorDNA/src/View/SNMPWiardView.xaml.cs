using System.Windows.Controls;

namespace RennoNor.DNA.View
{
    /// <summary>
    /// The SNMP wizard (SNMPWizardViewModel): state, summary, results.
    /// </summary>
    public partial class SNMPWiardView : UserControl
    {
        public SNMPWiardView()
        {
            InitializeComponent();
        }
    }
}
