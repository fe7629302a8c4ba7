using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using RennoNor.DNA.Common;
using RennoNor.DNA.DNALib;

namespace RennoNor.DNA.ViewModel
{
    /// <summary>
    /// Reboot or reset to factory settings: the devices and their user name and password,
    /// then the results.
    /// </summary>
    public class RebootWizardViewModel : WizardPageViewMode<RebootParam>
    {
        public RebootWizardViewModel()
        {
            _commonConfig = new RebootParam();
            CurrentPage = Pages[0];
        }

        public override void CreatePages()
        {
            RebootAuthViewModel page1 = new RebootAuthViewModel(BasicConfig);
            page1.IsFirstConfigPage = true;
            RebootWaitResultViewModel page2 = new RebootWaitResultViewModel(BasicConfig);
            _pages = new ReadOnlyCollection<WizardPageViewModelBase<RebootParam>>(new WizardPageViewModelBase<RebootParam>[] { page1, page2 });
        }

        /// <summary>
        /// Reboot, or reset to factory settings when ResetToFactory is set; the results come
        /// through ShowSettingResultEvent.
        /// </summary>
        public override void OnRequestSendParam()
        {
            LibManager.mSingle.SendReboot(BasicConfig);
        }
    }

    /// <summary>
    /// The devices, their user name and password and the factory-reset choice (RebootAuthView):
    /// a user name is needed, and a device that supports reboot.
    /// </summary>
    public class RebootAuthViewModel : WizardPageViewModelBase<RebootParam>
    {
        public RebootAuthViewModel(RebootParam param) : base(param) { }

        public override string DisplayName
        {
            get { return Application.Current.FindResource("Reboot_Title").ToString(); }
        }

        internal override bool IsValid()
        {
            return !string.IsNullOrEmpty(ConfigParam.UserName)
                && ConfigParam.ExecuteList.Any(o => o.OptionFunction.IsSupportReboot);
        }

        public override bool IsVisible { get { return true; } }

        public override bool IsShowHeader { get { return true; } }

        public override bool IsCompleted { get { return true; } }

        public override string CurrentPageIndex { get { return "1"; } }
    }

    /// <summary>
    /// Each device's result (RebootWaitResultView, bound to ConfigParam.ExecuteList).
    /// </summary>
    public class RebootWaitResultViewModel : ResultPageViewModel<RebootParam>
    {
        public RebootWaitResultViewModel(RebootParam param) : base(param, "Reboot_Result", "2") { }
    }
}
