using System.IO;
using System.Linq;
using System.Windows;
using RennoNor.DNA.Common;

namespace RennoNor.DNA.ViewModel
{
    /// <summary>
    /// The first page of a file job: FirmwareUpdateView (firmware), ConfigBackupView (backup) or
    /// DevicesView (restore). It needs the TFTP server's address and, by ConfigType, the backup
    /// folder, the one image for all or a file for each device.
    /// </summary>
    public class FirmwareUpdateViewModel : WizardPageViewModelBase<CommonConfigParam>
    {
        public FirmwareUpdateViewModel(CommonConfigParam param) : base(param) { }

        public override string DisplayName
        {
            get { return Application.Current.FindResource(ConfigParam.ConfigType + "_Title").ToString(); }
        }

        internal override bool IsValid()
        {
            if (ConfigParam.ServerIP == null || ConfigParam.ExecuteList.Count == 0)
                return false;
            if (ConfigParam.ConfigType == ConfigTypeMode.ConfigBackup)
                return Directory.Exists(ConfigParam.BackupDirectory);
            if (ConfigParam.ConfigType == ConfigTypeMode.FirmwareUpdate && ConfigParam.UseSameFirmware)
                return File.Exists(ConfigParam.FileNameOrURL);
            return ConfigParam.ExecuteList.All(o => File.Exists(o.FileNameOrURL));
        }

        public override bool IsVisible { get { return false; } }

        public override bool IsShowHeader { get { return true; } }

        public override bool IsCompleted { get { return false; } }

        public override string CurrentPageIndex { get { return "1"; } }
    }

    /// <summary>
    /// The summary of a file job, with the devices' user name and password.
    /// </summary>
    public class FirmwareSummaryViewModel : WizardPageViewModelBase<CommonConfigParam>
    {
        public FirmwareSummaryViewModel(CommonConfigParam param) : base(param) { }

        public override string DisplayName
        {
            get { return Application.Current.FindResource(ConfigParam.ConfigType + "_Summary").ToString(); }
        }

        internal override bool IsValid()
        {
            return true;
        }

        public override bool IsVisible { get { return true; } }

        public override bool IsShowHeader { get { return true; } }

        public override bool IsCompleted { get { return true; } }

        public override string CurrentPageIndex { get { return "2"; } }
    }

    /// <summary>
    /// Each device's result and the transfer's progress (FirmwareWaitResultView).
    /// </summary>
    public class FirmwareWaitingResultViewModel : ResultPageViewModel<CommonConfigParam>
    {
        public FirmwareWaitingResultViewModel(CommonConfigParam param) : base(param, null, "3") { }

        public override string DisplayName
        {
            get { return Application.Current.FindResource(ConfigParam.ConfigType + "_Result").ToString(); }
        }
    }
}
