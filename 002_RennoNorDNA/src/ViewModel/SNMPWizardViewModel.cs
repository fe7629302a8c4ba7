/*
 * Sets up the SNMP wizard. Its three pages (settings, summary, results) are each built with
 * BasicConfig, and OnRequestSendParam hands that same BasicConfig to
 * LibManager.mSingle.SendSNMPConfig. The constructor creates a new SNMPInfo and opens on the first
 * page.
 */
using System.Collections.ObjectModel;
using RennoNor.DNA.Common;
using RennoNor.DNA.DNALib;

namespace RennoNor.DNA.ViewModel
{
    /// <summary>
    /// SNMP: the state to set, the summary and the results.
    /// </summary>
    public class SNMPWizardViewModel : WizardPageViewMode<SNMPInfo>
    {
        public SNMPWizardViewModel()
        {
            _commonConfig = new SNMPInfo();
            CurrentPage = Pages[0];
        }

        public override void CreatePages()
        {
            SNMPViewModel page1 = new SNMPViewModel(BasicConfig);
            page1.IsFirstConfigPage = true;
            SNMPSummaryViewModel page2 = new SNMPSummaryViewModel(BasicConfig);
            SNMPResultViewModel page3 = new SNMPResultViewModel(BasicConfig);
            // The array order is the page order, so the result page's index "3" matches its third
            // place.
            _pages = new ReadOnlyCollection<WizardPageViewModelBase<SNMPInfo>>(new WizardPageViewModelBase<SNMPInfo>[] { page1, page2, page3 });
        }

        public override void OnRequestSendParam()
        {
            LibManager.mSingle.SendSNMPConfig(BasicConfig);
        }
    }

    /// <summary>
    /// Each device's result.
    /// </summary>
    public class SNMPResultViewModel : ResultPageViewModel<SNMPInfo>
    {
        public SNMPResultViewModel(SNMPInfo param) : base(param, "SNMP_Result", "3") { }
    }
}
