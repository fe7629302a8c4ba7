/*
 * Runs a firmware upgrade or a configuration restore on the devices selected in DDPDeviceCaches,
 * with one ReplyStatusInfo row per device in the view model's ExecuteList. Three sources update
 * those rows: TFTP progress from Transfer.Single, command results from LibManager.mSingle, and a
 * 30 s timer started when the view model raises RequestConfirm. The transfer, timer, result and
 * close handlers all hand their work to the window's dispatcher before touching the rows. The
 * first transfer or result for a row stops the timer. Window_Closing detaches every handler the
 * constructor attached, but it can cancel the close while devices are unfinished.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using CheckUpdate;
using RennoNor.DNA.Common;
using RennoNor.DNA.DNALib;
using RennoNor.DNA.View;
using RennoNor.DNA.ViewModel;

namespace RennoNor.DNA
{
    /// <summary>
    /// Firmware upgrade (FirmwareWizardView) or configuration restore (ConfigRenewWizardView)
    /// of the selected devices; backup is ConfigBackupDialog.
    /// </summary>
    public partial class FirmwareWizardDialog : Window
    {
        private readonly FirmwareWizardViewModel _fwWizardViewModel;
        /// <summary>
        /// System.Timers.Timer raises Elapsed on a pool thread, so the handler must marshal to the
        /// dispatcher before it resets rows.
        /// </summary>
        private Timer OutTimeTimer = new Timer();

        /// <param name="configType">FirmwareUpdate or ConfigRenew.</param>
        public FirmwareWizardDialog(ConfigTypeMode configType)
        {
            InitializeComponent();

            this.KeyDown += FirmwareWizardDialog_KeyDown;

            _fwWizardViewModel = new FirmwareWizardViewModel();
            // Set before anything else: the result handler compares incoming commands against this
            // mode, and the title resource key is built from it.
            _fwWizardViewModel.BasicConfig.ConfigType = configType;
            if (configType == ConfigTypeMode.ConfigRenew)
            {
                // The restore pages choose no server: the first local IPv4 address (else the first
                // address) serves the files, since devices reached over IPv4 cannot fetch from IPv6.
                List<IPAddress> local = MyIPAddress.GetAllLocalAddresses().Where(o => !IPAddress.IsLoopback(o)).ToList();
                _fwWizardViewModel.BasicConfig.ServerIP = local.FirstOrDefault(o => o.AddressFamily == AddressFamily.InterNetwork) ?? local.FirstOrDefault();
                this.Content = new ConfigRenewWizardView();
            }
            else
            {
                this.Content = new FirmwareWizardView();
            }
            // The key is the enum name plus "_Title", for example "ConfigRenew_Title";
            // FindResource throws when no such resource exists.
            this.Title = Application.Current.FindResource(configType + "_Title").ToString();

            // Attached before the rows are filled, but progress is only applied on the dispatcher,
            // after the constructor has finished.
            Transfer.Single.OnTransfer += MyTransfer_OnTransfer;
            foreach (var d in DDPDeviceCaches.Single.GetSelectedDevice())
            {
                // Each selected device gets a new row object built from the cache entry's values,
                // so row status lives in ExecuteList and not in DeviceList.
                var info = new ReplyStatusInfo(d.DeviceMAC, d.DeviceIP, d.ModelName, d.SerialNumber, d.IsDDPSupported, d.DDPVersion, d.DDPSubVersion);
                info.CopyFunctions(d.OptionFunction);
                info.IsTFTPError = false;
                _fwWizardViewModel.BasicConfig.ExecuteList.Add(info);
            }

            _fwWizardViewModel.RequestClose += _fwWizardViewModel_RequestClose;
            _fwWizardViewModel.RequestConfirm += _fwWizardViewModel_RequestConfirm;
            LibManager.mSingle.ShowCommonConfigResultEvent += mSingle_ShowCommonConfigResultEvent;

            DataContext = _fwWizardViewModel;
        }

        /// <summary>
        /// A transfer's progress shows in its device's row, as in ConfigBackupDialog.
        /// </summary>
        private void MyTransfer_OnTransfer(object sender, CodePlex.JPMikkers.TFTP.TFTPTransferingEventArgs e)
        {
            Action<CodePlex.JPMikkers.TFTP.TFTPTransferingEventArgs> action = delegate(CodePlex.JPMikkers.TFTP.TFTPTransferingEventArgs transfer)
            {
                // Rows are matched by the text form of the device IP against the transfer's remote
                // endpoint, and a transfer for a device outside this job is ignored.
                var item = _fwWizardViewModel.BasicConfig.ExecuteList.FirstOrDefault(o => o.DeviceIP.ToString() == transfer.Remoting.ToString());
                if (item == null)
                    return;
                StopTimer();
                if (item.ReplyStatus != ReplyStatusMode.UnderProcessing)
                    item.ReplyStatus = ReplyStatusMode.UnderProcessing;
                // The guard prevents division by zero. For example, 300 of 1200 bytes gives 30000
                // / 1200 = 25, shown as "25%" in the FailReason column.
                if (transfer.TotalTransferBytes > 0)
                {
                    item.FailReason = string.Format("{0}%", (transfer.TransfersBytes * 100) / transfer.TotalTransferBytes);
                    item.IsExecuting = item.IsExecuting;
                }
                // This is also true when both counts are 0.
                if (transfer.TotalTransferBytes == transfer.TransfersBytes)
                {
                    item.IsTFTPError = false;
                }
            };
            // BeginInvoke does not block the transfer thread while the row updates.
            this.Dispatcher.BeginInvoke(action, e);
        }

        /// <summary>
        /// After 30 s without an answer the rows still waiting time out; the first answer or
        /// transfer stops the timer, since transfers take longer.
        /// </summary>
        private void _fwWizardViewModel_RequestConfirm(object sender, EventArgs e)
        {
            OutTimeTimer.Interval = 30 * 1000;
            // Removing before adding keeps a repeated RequestConfirm from attaching the handler
            // twice, which would run SimpleReset twice per tick.
            OutTimeTimer.Elapsed -= OutTimeTimer_Elapsed;
            OutTimeTimer.Elapsed += OutTimeTimer_Elapsed;
            OutTimeTimer.Enabled = true;
        }

        private void OutTimeTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            Action action = delegate
            {
                StopTimer();
                _fwWizardViewModel.BasicConfig.SimpleReset();
            };
            // Invoke blocks the timer thread until SimpleReset has run on the UI thread.
            this.Dispatcher.Invoke(action);
        }

        private void StopTimer()
        {
            // The handler is detached as well as the timer stopped, so only a new RequestConfirm
            // can make the reset fire again.
            OutTimeTimer.Elapsed -= OutTimeTimer_Elapsed;
            OutTimeTimer.Stop();
        }

        private void FirmwareWizardDialog_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                Close();
            }
        }

        /// <summary>
        /// Only the results of this job count; an UnderProcessing result leaves its row as the
        /// transfer shows it.
        /// </summary>
        private void mSingle_ShowCommonConfigResultEvent(ReplyStatusInfo result)
        {
            Action<ReplyStatusInfo> action = delegate(ReplyStatusInfo info)
            {
                // A restore reports ConfigurationUpgrade and an upgrade reports FirmwareUpgrade;
                // results for other commands leave the timer and rows untouched.
                OPCodeType command = _fwWizardViewModel.BasicConfig.ConfigType == ConfigTypeMode.ConfigRenew ? OPCodeType.ConfigurationUpgrade : OPCodeType.FirmwareUpgrade;
                if (info.Command != command)
                    return;
                StopTimer();
                if (info.ReplyStatus != ReplyStatusMode.UnderProcessing)
                {
                    _fwWizardViewModel.BasicConfig.ResetExecuteResult(info);
                }
            };
            this.Dispatcher.Invoke(action, result);
        }

        private void _fwWizardViewModel_RequestClose(object sender, EventArgs e)
        {
            Action action = delegate
            {
                Close();
            };
            this.Dispatcher.Invoke(action);
        }

        /// <summary>
        /// On the last page, while a device is not done, closing asks first; the handlers are
        /// detached only when the window does close.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Here IsExecuting is an ExecutionStatusMode, so any row not in IsCompleted counts as
            // unfinished.
            if (_fwWizardViewModel.IsOnLastPage && _fwWizardViewModel.BasicConfig != null
                && _fwWizardViewModel.BasicConfig.ExecuteList.Any(o => o.IsExecuting != ExecutionStatusMode.IsCompleted))
            {
                MessageWindow win = new MessageWindow(this);
                win.ShowWind(Application.Current.FindResource("Message_Inform").ToString(), Application.Current.FindResource("Message_InformTitle").ToString(), MessageBoxButton.OKCancel, MessageBoxImage.Question);
                // The answer is read after ShowWind returns; anything but OK keeps the window open
                // with its handlers still attached.
                if (win.result != MessageBoxResult.OK)
                {
                    e.Cancel = true;
                    return;
                }
            }

            // The singletons outlive this window, so handlers left attached would keep it
            // reachable and still receive events.
            this.KeyDown -= FirmwareWizardDialog_KeyDown;
            Transfer.Single.OnTransfer -= MyTransfer_OnTransfer;
            _fwWizardViewModel.RequestClose -= _fwWizardViewModel_RequestClose;
            _fwWizardViewModel.RequestConfirm -= _fwWizardViewModel_RequestConfirm;
            LibManager.mSingle.ShowCommonConfigResultEvent -= mSingle_ShowCommonConfigResultEvent;
            StopTimer();
        }
    }
}
