/*
 * Summary page of the time synchronization wizard, shown as page "2". It is always valid, visible
 * and completed, and always shows its header. Its title comes from an application resource.
 */
using RennoNor.DNA.Common;

namespace RennoNor.DNA.ViewModel
{
    class SynchSymmaryViewModel : WizardPageViewModelBase<SetSystemTimeInfo>
    {
        public SynchSymmaryViewModel(SetSystemTimeInfo param)
            : base(param)
        {
        }

        public override string DisplayName
        {
            get
            {
                // FindResource throws if the key is not present in the application's resources.
                return System.Windows.Application.Current.FindResource("SynchTime_SetTime_Summary").ToString();
            }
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
            get { return true; }
        }

        public override bool IsCompleted
        {
            get
            {
                return true;
            }
        }

        public override string CurrentPageIndex { get { return "2"; } }

    }
}
