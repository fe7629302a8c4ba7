/*
 * The summary step of the auto-surveillance-VLAN wizard, titled from the "ASV_Step4" resource. It
 * is always valid, visible and completed, and it always shows its header, so it never blocks
 * moving on to the next step.
 */
using RennoNor.DNA.Common;
using System.Windows;

namespace RennoNor.DNA.ViewModel
{
    public class ASVSummaryViewModel : WizardPageViewModelBase<AutoSurveillanceVLAN>
    {
        public ASVSummaryViewModel(AutoSurveillanceVLAN param)
            : base(param)
        { }
        public override string DisplayName
        {
            get { return Application.Current.FindResource("ASV_Step4").ToString(); }
        }

        internal override bool IsValid()
        {
            return true;
        }

        public override bool IsVisible
        {
            get { return true; }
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
                // A fixed string that must match this page's fourth place in the wizard's page
                // list.
                return "4";
            }
        }
    }
}
