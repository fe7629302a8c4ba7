/*
 * Wizard page model for the SNMP confirmation summary: its title comes from the
 * "SNMP_confirmSummary" resource, and it always reports itself valid, visible, completed and with
 * its header shown.
 */
using RennoNor.DNA.Common;
using System.Windows;
using RennoNor.DNA.DNALib;
using System.Windows.Controls;

namespace RennoNor.DNA.ViewModel
{
    public class SNMPSummaryViewModel : WizardPageViewModelBase<SNMPInfo>
    {
        public SNMPSummaryViewModel(SNMPInfo param) : base(param) { }

        public override string DisplayName
        {
            get
            {
                // FindResource throws when the key is missing from the application resources.
                return Application.Current.FindResource("SNMP_confirmSummary").ToString();
            }
        }

        internal override bool IsValid()
        {
            return true;
        }

        public override bool IsVisible
        {
            get
            {
                return true;
            }
        }

        public override bool IsShowHeader
        {
            get
            {
                return true;
            }
        }

        public override bool IsCompleted
        {
            get
            {
                return true;
            }
        }

        public override string CurrentPageIndex
        {
            get
            {
                // The page position is returned as the text "2", not as a number.
                return "2";
            }
        }
    }
}
