/*
 * Defines the result step of the auto surveillance VLAN wizard. It always passes validation, is
 * hidden and shows no header, and takes its title from the ASV_Step4 resource.
 */
using RennoNor.DNA.Common;

namespace RennoNor.DNA.ViewModel
{
    public class ASVResultViewModel : WizardPageViewModelBase<AutoSurveillanceVLAN>
    {
        public ASVResultViewModel(AutoSurveillanceVLAN param) : base(param) { }

        /// <summary>
        /// Passes an execution result on to the shared wizard parameter, which resets its stored
        /// result from it.
        /// </summary>
        private void mSingle_ShowSettingResultEvent(Execution_Status_Result result)
        {
            ConfigParam.ResetExecuteResult(result);
        }
        public override string DisplayName
        {
            get { return System.Windows.Application.Current.FindResource("ASV_Step4").ToString(); }
        }

        internal override bool IsValid()
        {
            return true;
        }

        public override bool IsVisible { get { return false; } }

        public override bool IsShowHeader { get { return false; } }

        public override bool IsCompleted { get { return false; } }

        public override string CurrentPageIndex { get { return "1"; } }
    }
}
