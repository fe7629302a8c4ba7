/*
 * Runs a wizard window that syncs the system time on the devices selected in the device cache.
 * When it opens, it adds every selected device to the view model, asks the first time-capable
 * device for its current time and subscribes to the shared LibManager events. Those results arrive
 * off the UI thread, so they go through the Dispatcher before they touch the view model.
 * Confirming starts a 30-second timer that resets the execution state when it fires. Closing can
 * be vetoed while a device is still executing; otherwise every subscription is removed and the
 * timer is stopped.
 */
using RennoNor.DNA.Common;
using RennoNor.DNA.DNALib;
using RennoNor.DNA.View;
using RennoNor.DNA.ViewModel;
using System;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using TimerTimer = System.Timers.Timer;
using CheckUpdate;
namespace RennoNor.DNA {
    /// <summary>
    /// Interaction logic for SynchTimeWizardDialog.xaml
    /// </summary>
    public partial class SynchTimeWizardDialog : Window {
        private SynchSysTimeWizardViewModel _synchWizardViewModel;
        /// <summary>
        /// Timeout for a confirmed sync; its Elapsed handler runs on a thread-pool thread, not on
        /// the UI thread.
        /// </summary>
        private TimerTimer OutTimeTimer = new TimerTimer();
        public SynchTimeWizardDialog() {
            InitializeComponent();

            this.KeyDown += SynchTimeWizardDialog_KeyUp;

            _synchWizardViewModel = new SynchSysTimeWizardViewModel();

            // The handler is attached before GetSystemTime is called, so a reply raised during or
            // after that call finds it.
            LibManager.mSingle.ShowSystemTimeResultEvent += mSingle_ShowSystemTimeResultEvent;
            var selectedDevices = DDPDeviceCaches.Single.GetSelectedDevice();
            int timeReads = 0;
            foreach (var device in selectedDevices) {
                // timeReads limits the time read to one device, the first in the list that
                // supports it; every device, capable or not, still gets an entry below.
                if (device.OptionFunction.IsSupportTime && timeReads == 0) {
                    LibManager.mSingle.GetSystemTime(device);
                    timeReads++;
                }
                var execute = new Execution_Status_Result(device.DeviceMAC, device.DeviceIP, device.ModelName, device.SerialNumber, device.IsDDPSupported, device.DDPVersion, device.DDPSubVersion);
                execute.CopyFunctions(device.OptionFunction);
                _synchWizardViewModel.BasicConfig.ExecuteList.Add(execute);
            }
            _synchWizardViewModel.BasicConfig.SystemTime_Info = new SystemTimeInfo();
            _synchWizardViewModel.RequestClose += _synchWizardViewModel_RequestClose;

            _synchWizardViewModel.RequestConfirm += _synchWizardViewModel_RequestConfirm;

            LibManager.mSingle.ShowSettingResultEvent += mSingle_ShowSettingResultEvent;
            this.DataContext = _synchWizardViewModel;
        }

        private void _synchWizardViewModel_RequestConfirm(object sender, System.EventArgs e) {
            OutTimeTimer.Interval = 30000;//30 sec.

            // Detached first, so a second confirm leaves one handler attached.
            OutTimeTimer.Elapsed -= new ElapsedEventHandler(OutTimeTimer_Elapsed);
            OutTimeTimer.Elapsed += new ElapsedEventHandler(OutTimeTimer_Elapsed);
            OutTimeTimer.Enabled = true;
        }
        private void OutTimeTimer_Elapsed(object sender, ElapsedEventArgs e) {
            // Detaching and stopping inside the dispatched action keeps the reset on the UI thread
            // and stops the timer from firing again.
            Action uiAction = delegate() {
                OutTimeTimer.Elapsed -= new ElapsedEventHandler(OutTimeTimer_Elapsed);
                OutTimeTimer.Stop();
                _synchWizardViewModel.BasicConfig.SimpleReset();
            };
            this.Dispatcher.Invoke(uiAction, null);
        }
        private void SynchTimeWizardDialog_KeyUp(object sender, KeyEventArgs e) {
            if (e.Key == Key.Escape) {
                Close();
            }
        }
        void mSingle_ShowSettingResultEvent(RennoNor.DNA.Common.Execution_Status_Result result) {

            Action<Execution_Status_Result> action = delegate(Execution_Status_Result _result) {
                // Results for other commands are ignored; only SetSystemDatetime updates the
                // matching entry.
                if (_result.Command == OPCodeType.SetSystemDatetime) {
                    if (_synchWizardViewModel.BasicConfig != null) {
                        _synchWizardViewModel.BasicConfig.ResetExecuteResult(_result);
                    }
                }
            };

            this.Dispatcher.Invoke(action, result);

        }

        void mSingle_ShowSystemTimeResultEvent(RennoNor.DNA.Common.SystemTimeResult result) {

            Action<SystemTimeResult> action = delegate(SystemTimeResult _result) {

                if (_synchWizardViewModel.BasicConfig != null) {
                    // MACs are compared as strings; a reply for a device not in this dialog's list
                    // is dropped and the shown time is left unchanged.
                    if (_synchWizardViewModel.BasicConfig.ExecuteList.FirstOrDefault(o => o.DeviceMAC.ToString() == _result.DeviceMAC.ToString()) != null) {
                        _synchWizardViewModel.BasicConfig.SystemTime_Info.Copy(_result.SystemTime_Info);
                    }
                }
            };

            this.Dispatcher.Invoke(action, result);
        }

        void _synchWizardViewModel_RequestClose(object sender, System.EventArgs e) {
            Action doAction = delegate() {
                Close();
            };
            this.Dispatcher.Invoke(doAction, null);
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
            if (_synchWizardViewModel.IsOnLastPage) {
                //if not all the execute completed, ask user
                if (_synchWizardViewModel.BasicConfig != null && _synchWizardViewModel.BasicConfig.ExecuteList != null) {
                    // The prompt appears for the first executing entry found, and the loop then
                    // breaks, so the user is asked at most once.
                    foreach (var o in _synchWizardViewModel.BasicConfig.ExecuteList) {
                        if (o.IsExecuting) {
                            MessageWindow MessageWindow = new MessageWindow(this);
                            MessageWindow.ShowWind(Application.Current.FindResource("Message_Inform").ToString(), Application.Current.FindResource("Message_InformTitle").ToString(),
                                MessageBoxButton.OKCancel, MessageBoxImage.Question);

                            if (MessageWindow.result != MessageBoxResult.OK) {
                                // Returning here skips the removals below, so the dialog keeps
                                // receiving events while it stays open.
                                e.Cancel = true;
                                return;
                            }
                            break;
                        }
                    }
                }
            }

            // LibManager.mSingle is shared and outlives this window, so without these removals its
            // events would keep calling handlers on a closed dialog.
            this.KeyDown -= SynchTimeWizardDialog_KeyUp;
            LibManager.mSingle.ShowSystemTimeResultEvent -= mSingle_ShowSystemTimeResultEvent;
            LibManager.mSingle.ShowSettingResultEvent -= mSingle_ShowSettingResultEvent;

            _synchWizardViewModel.RequestClose -= _synchWizardViewModel_RequestClose;

            _synchWizardViewModel.RequestConfirm -= _synchWizardViewModel_RequestConfirm;
            OutTimeTimer.Elapsed -= OutTimeTimer_Elapsed;
            OutTimeTimer.Stop();
        }
    }
}
