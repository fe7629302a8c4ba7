/*
 * First page of the time synchronization wizard, shown as page "1", with its title taken from an
 * application resource. It is valid unless NTP is turned on without a server name. It reports
 * itself hidden and not completed.
 */
using System;
using RennoNor.DNA.Common;

namespace RennoNor.DNA.ViewModel
{
    public class SynchTimeViewModel : WizardPageViewModelBase<SetSystemTimeInfo>
    {
        public SynchTimeViewModel(SetSystemTimeInfo param)
            : base(param)
        {
        }

        public override string DisplayName
        {
            get
            {
                return System.Windows.Application.Current.FindResource("SynchTime_SetTime_Title").ToString();
            }
        }

        internal override bool IsValid()
        {
            // Example: NTPEnabled true with NTPServer "  " returns false; with NTPEnabled false,
            // any server value passes.
            if (ConfigParam.SystemTime_Info.NTPEnabled)
            {
                if (String.IsNullOrWhiteSpace(ConfigParam.SystemTime_Info.NTPServer))
                {
                    return false;
                }
            }
            return true;
            
        }

        public override bool IsVisible
        {
            get { return false; }
        }

        public override bool IsShowHeader
        {
            get { return true; }
        }

        public override bool IsCompleted
        {
            get
            {
                return false;
            }
        }

        public override string CurrentPageIndex { get { return "1"; } }
        
    }
}
