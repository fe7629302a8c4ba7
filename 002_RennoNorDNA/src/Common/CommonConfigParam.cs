using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net;

namespace RennoNor.DNA.Common
{
    /// <summary>
    /// How a configuration backup names each device's file in BackupDirectory. Each name is also
    /// the resource key of the rule's text.
    /// </summary>
    public enum BackupNameRuleMode
    {
        /// <summary>
        /// The MAC: 00-11-22-33-44-02.cfg.
        /// </summary>
        BackupName_MAC,
        /// <summary>
        /// The IP address: 10.99.0.12.cfg.
        /// </summary>
        BackupName_IP,
        /// <summary>
        /// The model and the serial number: SI-2028_SN-V2-0002.cfg.
        /// </summary>
        BackupName_ModelSerial
    }

    /// <summary>
    /// The settings of the file jobs: firmware upgrade, configuration backup and restore, with one
    /// row per device.
    /// </summary>
    public class CommonConfigParam : INotifyPropertyChanged
    {
        private ConfigTypeMode configType;
        private IPAddress serverIP;
        private bool useSameFirmware;
        private string fileNameOrURL;
        private string backupDirectory;
        private BackupNameRuleMode nameRule;
        private string userName;
        private string password;
        private ObservableCollection<ReplyStatusInfo> executeList = new ObservableCollection<ReplyStatusInfo>();

        public ConfigTypeMode ConfigType
        {
            get { return configType; }
            set { configType = value; OnPropertyChanged("ConfigType"); }
        }

        /// <summary>
        /// The local address of the tool's TFTP server that the devices are given.
        /// </summary>
        public IPAddress ServerIP
        {
            get { return serverIP; }
            set { serverIP = value; OnPropertyChanged("ServerIP"); }
        }

        /// <summary>
        /// One image (FileNameOrURL) for every device, or one per row.
        /// </summary>
        public bool UseSameFirmware
        {
            get { return useSameFirmware; }
            set { useSameFirmware = value; OnPropertyChanged("UseSameFirmware"); }
        }

        public string FileNameOrURL
        {
            get { return fileNameOrURL; }
            set { fileNameOrURL = value; OnPropertyChanged("FileNameOrURL"); }
        }

        /// <summary>
        /// Where the devices' configurations are written on a backup (the TFTP server's root).
        /// </summary>
        public string BackupDirectory
        {
            get { return backupDirectory; }
            set { backupDirectory = value; OnPropertyChanged("BackupDirectory"); }
        }

        public BackupNameRuleMode NameRule
        {
            get { return nameRule; }
            set { nameRule = value; OnPropertyChanged("NameRule"); }
        }

        public string UserName
        {
            get { return userName; }
            set { userName = value; OnPropertyChanged("UserName"); }
        }

        public string Password
        {
            get { return password; }
            set { password = value; OnPropertyChanged("Password"); }
        }

        public ObservableCollection<ReplyStatusInfo> ExecuteList
        {
            get { return executeList; }
        }

        /// <summary>
        /// Rows not completed when the dialog's time runs out: no reply in time.
        /// </summary>
        public void SimpleReset()
        {
            foreach (ReplyStatusInfo row in executeList.Where(o => o.IsExecuting != ExecutionStatusMode.IsCompleted))
            {
                row.RectCode = -1;
                row.IsExecuting = ExecutionStatusMode.IsCompleted;
            }
        }

        /// <summary>
        /// Puts a raised result into the row of the same device; results of other devices are
        /// left out.
        /// </summary>
        public void ResetExecuteResult(ReplyStatusInfo result)
        {
            ReplyStatusInfo row = executeList.FirstOrDefault(o => o.DeviceMAC.Equals(result.DeviceMAC));
            if (row != null)
                row.CopyStatus(result);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
