using System.Windows;
using RennoNor.DNA.Common;

namespace RennoNor.DNA.ViewModel
{
    /// <summary>
    /// The devices' present and new ID and password (ChangeAuthView): both user names are needed,
    /// and the new password must be given twice alike.
    /// </summary>
    public class ChangeAuthViewModel : WizardPageViewModelBase<ChangeAuthentication>
    {
        public ChangeAuthViewModel(ChangeAuthentication param)
            : base(param)
        {
            IsFirstConfigPage = true;
        }

        public override string DisplayName
        {
            get { return Application.Current.FindResource("ChangeAuth_Title").ToString(); }
        }

        internal override bool IsValid()
        {
            return ConfigParam.ExecuteList.Count > 0
                && !string.IsNullOrEmpty(ConfigParam.OldUserName)
                && !string.IsNullOrEmpty(ConfigParam.NewUserName)
                && !string.IsNullOrEmpty(ConfigParam.NewPassword)
                && ConfigParam.NewPassword == ConfigParam.ConfirmPassword;
        }

        public override bool IsVisible { get { return true; } }

        public override bool IsShowHeader { get { return true; } }

        public override bool IsCompleted { get { return true; } }

        public override string CurrentPageIndex { get { return "1"; } }
    }

    /// <summary>
    /// Each device's result (ChangeAuthResultView).
    /// </summary>
    public class ChangeAuthResultViewModel : ResultPageViewModel<ChangeAuthentication>
    {
        public ChangeAuthResultViewModel(ChangeAuthentication param) : base(param, "ChangeAuth_Result", "2") { }
    }
}
