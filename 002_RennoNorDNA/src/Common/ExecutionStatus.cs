using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace RennoNor.DNA.Common
{
    /// <summary>
    /// The state of one command on one device. RectCode: 0 success, -1 no reply in time, -2 a
    /// network error, -4 a CDP status (in Extension), 2 failed authorization, 3 not supported,
    /// anything else failed (ErrorSetting and FailReason tell why).
    /// </summary>
    public class Execution_Status : INotifyPropertyChanged
    {
        private bool isExecuting;
        private int rectCode;
        private ushort extension;
        private string failReason;
        private ErrorSettingMode errorSetting;
        private OperationStatusMode operationStatus;
        private int waitTime;

        public OPCodeType Command { get; set; }

        public bool IsExecuting
        {
            get { return isExecuting; }
            set { isExecuting = value; OnPropertyChanged("IsExecuting"); }
        }

        public int RectCode
        {
            get { return rectCode; }
            set { rectCode = value; OnPropertyChanged("RectCode"); }
        }

        public ushort Extension
        {
            get { return extension; }
            set { extension = value; OnPropertyChanged("Extension"); }
        }

        public string FailReason
        {
            get { return failReason; }
            set { failReason = value; OnPropertyChanged("FailReason"); }
        }

        public ErrorSettingMode ErrorSetting
        {
            get { return errorSetting; }
            set { errorSetting = value; OnPropertyChanged("ErrorSetting"); }
        }

        public OperationStatusMode OperationStatus
        {
            get { return operationStatus; }
            set { operationStatus = value; OnPropertyChanged("OperationStatus"); }
        }

        /// <summary>
        /// Seconds the device asks to wait, with OperationStatus Wait.
        /// </summary>
        public int WaitTime
        {
            get { return waitTime; }
            set { waitTime = value; OnPropertyChanged("WaitTime"); }
        }

        /// <summary>
        /// Takes the outcome of a reply (or of a time-out) into this row.
        /// </summary>
        public void CopyStatus(Execution_Status status)
        {
            this.Command = status.Command;
            this.RectCode = status.RectCode;
            this.Extension = status.Extension;
            this.FailReason = status.FailReason;
            this.ErrorSetting = status.ErrorSetting;
            this.OperationStatus = status.OperationStatus;
            this.WaitTime = status.WaitTime;
            this.IsExecuting = status.IsExecuting;
        }

        /// <summary>
        /// A row still waiting when the dialog's time runs out: no reply in time.
        /// </summary>
        public void TimeOut()
        {
            if (this.IsExecuting)
            {
                this.RectCode = -1;
                this.IsExecuting = false;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// One device's row in a wizard's result list, and the result the engine raises for it.
    /// </summary>
    public class Execution_Status_Result : Execution_Status
    {
        public Execution_Status_Result(MacAddress mac, MyIPAddress ip, string model, string serial, bool isDDPSupported, ushort ddpVersion, string ddpSubVersion)
        {
            this.DeviceMAC = mac;
            this.DeviceIP = ip;
            this.ModelName = model;
            this.SerialNumber = serial;
            this.IsDDPSupported = isDDPSupported;
            this.DDPVersion = ddpVersion;
            this.DDPSubVersion = ddpSubVersion;
            this.OptionFunction = new OptionFunction();
        }

        public MacAddress DeviceMAC { get; private set; }
        public MyIPAddress DeviceIP { get; private set; }
        public string ModelName { get; private set; }
        public string SerialNumber { get; private set; }
        public bool IsDDPSupported { get; private set; }
        public ushort DDPVersion { get; private set; }
        public string DDPSubVersion { get; private set; }
        public OptionFunction OptionFunction { get; set; }

        public void CopyFunctions(OptionFunction function)
        {
            this.OptionFunction = function;
        }
    }

    /// <summary>
    /// A device's row whose command runs in several steps, one Execution_Status each; the row is
    /// executing while any step is.
    /// </summary>
    public class ASVExecution_StatusInfo : Execution_Status_Result
    {
        public ASVExecution_StatusInfo(MacAddress mac, MyIPAddress ip, string model, string serial, bool isDDPSupported, ushort ddpVersion, string ddpSubVersion)
            : base(mac, ip, model, serial, isDDPSupported, ddpVersion, ddpSubVersion)
        {
        }

        private ObservableCollection<Execution_Status> executeList = new ObservableCollection<Execution_Status>();
        public ObservableCollection<Execution_Status> ExecuteList
        {
            get { return executeList; }
        }

        /// <summary>
        /// Puts a result into the step of the same command, adding the step when it is new.
        /// </summary>
        public void SetStepResult(Execution_Status result)
        {
            Execution_Status step = executeList.FirstOrDefault(o => o.Command == result.Command);
            if (step == null)
            {
                step = new Execution_Status();
                executeList.Add(step);
            }
            step.CopyStatus(result);
            this.IsExecuting = executeList.Any(o => o.IsExecuting);
        }

        /// <summary>
        /// Starts the row over with one executing step per command to be sent.
        /// </summary>
        public void StartSteps(params OPCodeType[] commands)
        {
            executeList.Clear();
            foreach (OPCodeType command in commands)
            {
                executeList.Add(new Execution_Status() { Command = command, IsExecuting = true });
            }
            this.IsExecuting = commands.Length > 0;
        }

        public void TimeOutSteps()
        {
            foreach (Execution_Status step in executeList)
            {
                step.TimeOut();
            }
            this.TimeOut();
        }
    }

    /// <summary>
    /// The values of ReplyStatusInfo.IsExecuting: waiting to be sent, being carried out, and
    /// completed.
    /// </summary>
    public static class ExecutionStatusMode
    {
        public const int NotExecuting = 0;
        public const int Executing = 1;
        public const int IsCompleted = 2;
    }

    /// <summary>
    /// One device's row of a file job (firmware upgrade, configuration backup or restore).
    /// </summary>
    public class ReplyStatusInfo : INotifyPropertyChanged
    {
        private int isExecuting = ExecutionStatusMode.NotExecuting;
        private ReplyStatusMode replyStatus;
        private int rectCode;
        private string failReason;
        private bool isTFTPError;
        private string fileNameOrURL;

        public ReplyStatusInfo(MacAddress mac, MyIPAddress ip, string model, string serial, bool isDDPSupported, ushort ddpVersion, string ddpSubVersion)
        {
            this.DeviceMAC = mac;
            this.DeviceIP = ip;
            this.ModelName = model;
            this.SerialNumber = serial;
            this.IsDDPSupported = isDDPSupported;
            this.DDPVersion = ddpVersion;
            this.DDPSubVersion = ddpSubVersion;
            this.OptionFunction = new OptionFunction();
        }

        public MacAddress DeviceMAC { get; private set; }
        public MyIPAddress DeviceIP { get; private set; }
        public string ModelName { get; private set; }
        public string SerialNumber { get; private set; }
        public bool IsDDPSupported { get; private set; }
        public ushort DDPVersion { get; private set; }
        public string DDPSubVersion { get; private set; }
        public OptionFunction OptionFunction { get; private set; }
        public OPCodeType Command { get; set; }

        public void CopyFunctions(OptionFunction function)
        {
            this.OptionFunction = function;
        }

        /// <summary>
        /// An ExecutionStatusMode value. Setting it raises PropertyChanged even when it is
        /// unchanged, which refreshes the row.
        /// </summary>
        public int IsExecuting
        {
            get { return isExecuting; }
            set { isExecuting = value; OnPropertyChanged("IsExecuting"); }
        }

        public ReplyStatusMode ReplyStatus
        {
            get { return replyStatus; }
            set { replyStatus = value; OnPropertyChanged("ReplyStatus"); }
        }

        public int RectCode
        {
            get { return rectCode; }
            set { rectCode = value; OnPropertyChanged("RectCode"); }
        }

        public string FailReason
        {
            get { return failReason; }
            set { failReason = value; OnPropertyChanged("FailReason"); }
        }

        public bool IsTFTPError
        {
            get { return isTFTPError; }
            set { isTFTPError = value; OnPropertyChanged("IsTFTPError"); }
        }

        public string FileNameOrURL
        {
            get { return fileNameOrURL; }
            set { fileNameOrURL = value; OnPropertyChanged("FileNameOrURL"); }
        }

        /// <summary>
        /// Takes the outcome of a reply into this row.
        /// </summary>
        public void CopyStatus(ReplyStatusInfo status)
        {
            this.Command = status.Command;
            this.ReplyStatus = status.ReplyStatus;
            this.RectCode = status.RectCode;
            this.FailReason = status.FailReason;
            this.IsExecuting = status.IsExecuting;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
