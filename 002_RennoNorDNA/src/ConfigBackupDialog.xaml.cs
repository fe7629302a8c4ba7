/*
 * Runs the configuration-backup wizard over the devices selected in DDPDeviceCaches, tracking TFTP
 * progress and per-device results. The constructor marks the config as ConfigBackup, copies each
 * device with its option functions into ExecuteList, and subscribes to TFTP progress, the view
 * model's close and confirm requests and LibManager's common-config results. Progress updates the
 * matching device's status and percentage. Each backup or upgrade result is recorded, and a
 * completed one calls ExecuteNext, which sends the config again while devices remain unstarted or
 * clears the ARP table otherwise. A confirm arms a 30-second timeout, and closing detaches
 * everything.
 */
using System;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using RennoNor.DNA.Common;
using RennoNor.DNA.DNALib;
using RennoNor.DNA.ViewModel;
using CheckUpdate;

namespace RennoNor.DNA
{
    /// <summary>
    /// ConfigBackupDialog.xaml 的互動邏輯
    /// </summary>
    public partial class ConfigBackupDialog : Window
    {
        private readonly FirmwareWizardViewModel _fwWizardViewModel;
        private Timer OutTimeTimer = new Timer();

        /// <summary>
        /// 建構子
        /// </summary>
        public ConfigBackupDialog()
        {
            InitializeComponent();

            this.KeyDown += new KeyEventHandler(ConfigBackupDialog_KeyDown);

            _fwWizardViewModel = new FirmwareWizardViewModel();
            _fwWizardViewModel.BasicConfig.ConfigType = ConfigTypeMode.ConfigBackup;
            
            // Transfer.Single is a shared singleton, so this handler is removed again in
            // Window_Closing.
            Transfer.Single.OnTransfer += new EventHandler<CodePlex.JPMikkers.TFTP.TFTPTransferingEventArgs>(MyTransfer_OnTransfer);
            var tmpDevice = DDPDeviceCaches.Single.GetSelectedDevice();
            ReplyStatusInfo tmpInfo;
            foreach (var d in tmpDevice)
            {
                tmpInfo = new ReplyStatusInfo(d.DeviceMAC, d.DeviceIP, d.ModelName,
                                                      d.SerialNumber, d.IsDDPSupported, d.DDPVersion, d.DDPSubVersion);
                tmpInfo.CopyFunctions(d.OptionFunction);
                tmpInfo.IsTFTPError = false;
                _fwWizardViewModel.BasicConfig.ExecuteList.Add(tmpInfo);
            }

            _fwWizardViewModel.RequestClose += _fwWizardViewModel_RequestClose;
            _fwWizardViewModel.RequestConfirm += _fwWizardViewModel_RequestConfirm;

            LibManager.mSingle.ShowCommonConfigResultEvent += mSingle_ShowCommonConfigResultEvent;

            DataContext = _fwWizardViewModel;
        }

        /// <summary>
        /// Delegate type used to hand a progress event to UpdateTransferProcess on the UI thread.
        /// </summary>
        private delegate void UpdateProcessHandler(CodePlex.JPMikkers.TFTP.TFTPTransferingEventArgs e);

        private void UpdateTransferProcess(CodePlex.JPMikkers.TFTP.TFTPTransferingEventArgs transfer)
        {
            // The transfer is matched to a device by comparing the string forms of the device IP
            // and the transfer's remote value; progress for an address not in ExecuteList is
            // dropped.
            var item = _fwWizardViewModel.BasicConfig.ExecuteList.FirstOrDefault(o => o.DeviceIP.ToString() == transfer.Remoting.ToString());

            if (item != null)
            {
                if (item.ReplyStatus != ReplyStatusMode.UnderProcessing)
                    item.ReplyStatus = ReplyStatusMode.UnderProcessing;

                if (transfer.TotalTransferBytes > 0)
                {
                    // Integer percentage stored in FailReason; for example 512 of 2048 bytes gives
                    // 51200 / 2048 = "25%". The check above keeps a zero total from being divided
                    // by.
                    item.FailReason = string.Format("{0}%", (transfer.TransfersBytes * 100) / transfer.TotalTransferBytes);

                    item.IsExecuting = item.IsExecuting;
                }

                // A finished transfer, including the 0-of-0 case, clears the TFTP error flag.
                if (transfer.TotalTransferBytes == transfer.TransfersBytes)
                {
                    item.IsTFTPError = false;
                }
            }
        }

        private void MyTransfer_OnTransfer(object sender, CodePlex.JPMikkers.TFTP.TFTPTransferingEventArgs e)
        {
            UpdateProcessHandler handler = new UpdateProcessHandler(UpdateTransferProcess);
            // BeginInvoke queues the update and returns at once, so the TFTP thread is not held
            // while the UI applies it, unlike the Invoke calls elsewhere in this class.
            this.Dispatcher.BeginInvoke(handler, e);
        }

        private void _fwWizardViewModel_RequestConfirm(Object sender, EventArgs e)
        {
            // Arms a 30-second (30 * 1000 ms) timeout; detaching before attaching keeps repeated
            // confirms from stacking handlers.
            OutTimeTimer.Interval = 30 * 1000;
            OutTimeTimer.Elapsed -= new ElapsedEventHandler(OutTimeTimer_Elapsed);
            OutTimeTimer.Elapsed += new ElapsedEventHandler(OutTimeTimer_Elapsed);
            OutTimeTimer.Enabled = true;
        }

        private void OutTimeTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Runs on the UI thread because Elapsed comes from a thread-pool thread; the timeout
            // acts once, then resets the config through SimpleReset.
            Action action = delegate
            {
                OutTimeTimer.Elapsed -= new ElapsedEventHandler(OutTimeTimer_Elapsed);
                OutTimeTimer.Stop();
                _fwWizardViewModel.BasicConfig.SimpleReset();
            };
            this.Dispatcher.Invoke(action);
        }

        private void ConfigBackupDialog_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                Close();
            }
        }

        private void mSingle_ShowCommonConfigResultEvent(ReplyStatusInfo result)
        {
            Action<ReplyStatusInfo> action = delegate(ReplyStatusInfo info)
            {
                 // Only backup and upgrade results are handled: an in-progress reply does not
                 // overwrite the stored result, and only a completed one moves on.
                 if (info.Command == OPCodeType.ConfigurationBackup || info.Command == OPCodeType.ConfigurationUpgrade)
                 {
                     if (info.ReplyStatus != ReplyStatusMode.UnderProcessing)
                     {
                         _fwWizardViewModel.BasicConfig.ResetExecuteResult(info);
                     }
                     if (info.IsExecuting == ExecutionStatusMode.IsCompleted)
                     {
                         ExecuteNext();
                     }
                 }
            };
            this.Dispatcher.Invoke(action, result);
        }

        /// <summary>
        /// 執行下一台
        /// </summary>
        private void ExecuteNext()
        {
            // Stays true when no device is NotExecuting, which also holds for an empty
            // ExecuteList, so an empty list goes straight to ClearARPTable.
            var allStarted = true;
            foreach (var o in _fwWizardViewModel.BasicConfig.ExecuteList)
            {
                if (o.IsExecuting == ExecutionStatusMode.NotExecuting)
                {
                    allStarted = false;
                }
            }

            if (!allStarted)
            {
                // At least one device has not started, so the whole config is handed to LibManager
                // again.
                LibManager.mSingle.SendCommonConfig(_fwWizardViewModel.BasicConfig);
            }
            else
            {
                //當全部裝置都執行完畢後，需執行ClearARPTable
                LibManager.mSingle.ClearARPTable();
            }
        }

        #region ViewModel Event
        private void _fwWizardViewModel_RequestClose(Object sender, EventArgs e)
        {
            Action action = delegate
            {
                Close();
            };
            this.Dispatcher.Invoke(action);
        }
        #endregion

        private void Window_Closing(Object sender, System.ComponentModel.CancelEventArgs e)
        {
            // On the last page, closing while any device is not IsCompleted, including devices
            // never started, needs an OK; any other answer cancels the close and keeps all
            // subscriptions.
            if (_fwWizardViewModel.IsOnLastPage)
            {
                if (_fwWizardViewModel.BasicConfig != null && _fwWizardViewModel.BasicConfig.ExecuteList != null)
                {
                    Boolean result = true;
                    foreach (var d in _fwWizardViewModel.BasicConfig.ExecuteList)
                    {
                        if (d.IsExecuting != ExecutionStatusMode.IsCompleted)
                        {
                            result = false;
                        }
                    }
                    if (!result)
                    {
                        MessageWindow NewMessageWindow = new MessageWindow(this);
                        NewMessageWindow.ShowWind(Application.Current.FindResource("Message_Inform").ToString(), Application.Current.FindResource("Message_InformTitle").ToString(), MessageBoxButton.OKCancel, MessageBoxImage.Question);
                        if (NewMessageWindow.result != MessageBoxResult.OK)
                        {
                            e.Cancel = true;
                            return;
                        }
                    }
                }
            }

            // The window is really closing, so every handler from the constructor and confirm is
            // removed, including those on the Transfer and LibManager singletons that would
            // otherwise keep this dialog reachable.
            this.KeyDown -= new KeyEventHandler(ConfigBackupDialog_KeyDown);

            Transfer.Single.OnTransfer -= new EventHandler<CodePlex.JPMikkers.TFTP.TFTPTransferingEventArgs>(MyTransfer_OnTransfer);

            _fwWizardViewModel.RequestClose -= _fwWizardViewModel_RequestClose;
            _fwWizardViewModel.RequestConfirm -= _fwWizardViewModel_RequestConfirm;

            LibManager.mSingle.ShowCommonConfigResultEvent -= mSingle_ShowCommonConfigResultEvent;

            if (OutTimeTimer != null)
            {
                OutTimeTimer.Elapsed -= new ElapsedEventHandler(OutTimeTimer_Elapsed);
                OutTimeTimer.Stop();
            }
        }
    }
}
