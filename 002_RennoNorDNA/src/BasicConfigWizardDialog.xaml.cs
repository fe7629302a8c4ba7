/*
 * Runs the basic-settings wizard for the devices selected in DDPDeviceCaches and tracks each
 * device's result. The constructor copies each selected device into ExecuteList, then subscribes
 * to the view model's close and confirm requests and to LibManager's setting-result event. A
 * confirm starts a 30-second timer. A matching setting result stops the timer and records the
 * outcome; if the timer fires first, SimpleReset is called on the config. Timer and library events
 * arrive off the UI thread, so each handler runs its work through the Dispatcher, and closing
 * detaches every subscription.
 */
using System;
using System.Net.NetworkInformation;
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
    /// BasicConfigWizardDialog.xaml 的互動邏輯
    /// </summary>
    public partial class BasicConfigWizardDialog : Window
    {
        private readonly BasicWizardViewModel _basicWizardViewModel;
        private Timer OutTimeTimer = new Timer();

        /// <summary>
        /// 建構子
        /// </summary>
        public BasicConfigWizardDialog()
        {
            InitializeComponent();

            // The handler is attached to KeyDown despite its name, so Escape closes the window as
            // soon as the key goes down, passing through the Window_Closing check.
            this.KeyDown += new KeyEventHandler(BasicConfigWizardDialog_KeyUp);

            _basicWizardViewModel = new BasicWizardViewModel();

            var tmpDevice = DDPDeviceCaches.Single.GetSelectedDevice();
            ASVExecution_StatusInfo tmpInfo = null;
            foreach (var d in tmpDevice)
            {
                tmpInfo = new ASVExecution_StatusInfo(d.DeviceMAC, d.DeviceIP, d.ModelName,
                                                      d.SerialNumber, d.IsDDPSupported,d.DDPVersion,d.DDPSubVersion);
                _basicWizardViewModel.BasicConfig.ExecuteList.Add(tmpInfo);
            }

            _basicWizardViewModel.RequestClose += _basiWizardViewModel_RequestClose;
            _basicWizardViewModel.RequestConfirm += _basicWizardViewModel_RequestConfirm;

            // LibManager.mSingle outlives this window, so this subscription has to be undone in
            // Window_Closing or the dialog stays reachable and keeps getting results.
            LibManager.mSingle.ShowSettingResultEvent += mSingle_ShowSettingResultEvent;

            DataContext = _basicWizardViewModel;
        }

        #region Timer
        void _basicWizardViewModel_RequestConfirm(object sender, EventArgs e)
        {
            // Arms a 30-second (30 * 1000 ms) wait for the settings results; if none of the
            // handled commands reports first, OutTimeTimer_Elapsed resets the config.
            OutTimeTimer.Interval = 30 * 1000;
            // Detached first, so a second confirm leaves one handler attached.
            OutTimeTimer.Elapsed -= new ElapsedEventHandler(OutTimeTimer_Elapsed);
            OutTimeTimer.Elapsed += new ElapsedEventHandler(OutTimeTimer_Elapsed);
            OutTimeTimer.Enabled = true;

        }

        void OutTimeTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // System.Timers.Timer raises Elapsed on a thread-pool thread, so the stop and reset
            // run on the UI thread via Dispatcher.Invoke, which blocks the timer thread until they
            // finish.
            Action action = delegate
            {
                if (OutTimeTimer != null)
                {
                    // Removing a newly created delegate works because delegates compare equal by
                    // target and method; detaching and stopping makes the timeout act once per
                    // confirm.
                    OutTimeTimer.Elapsed -= new ElapsedEventHandler(OutTimeTimer_Elapsed);
                    OutTimeTimer.Stop();
                }
                _basicWizardViewModel.BasicConfig.SimpleReset();
            };
            this.Dispatcher.Invoke(action);

        }
        #endregion

        private void BasicConfigWizardDialog_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                Close();
            }
        }

        private void mSingle_ShowSettingResultEvent(Execution_Status_Result result)
        {
            Action<Execution_Status_Result> action = delegate (Execution_Status_Result info)
            {
                // Only results for these four settings commands count; any other command is
                // ignored and leaves the timer running.
                if (info.Command == OPCodeType.SetBasicInformation
                   || info.Command == OPCodeType.SetDeviceInformation
                   || info.Command == OPCodeType.SetIPV4Address
                   || info.Command == OPCodeType.SetIPV6Address )
                {
                    // Any matching result ends the wait, even if other devices in ExecuteList have
                    // not reported yet.
                    if (OutTimeTimer != null)
                    {
                        OutTimeTimer.Elapsed -= new ElapsedEventHandler(OutTimeTimer_Elapsed);
                        OutTimeTimer.Stop();
                    }

                    _basicWizardViewModel.BasicConfig.ResetExecuteResult(info);
                }
            };
            this.Dispatcher.Invoke(action, result);
        }

        #region ViewModel Event
        private void _basiWizardViewModel_RequestClose(Object sender, EventArgs e)
        {
            Action action = delegate
            {
                Close();
            };
            this.Dispatcher.Invoke(action);
        }
        #endregion

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Only on the last page is the close checked: if any device is still executing, the
            // user must answer OK, and any other answer cancels the close.
            if (_basicWizardViewModel.IsOnLastPage)
            {
                if (_basicWizardViewModel.BasicConfig != null && _basicWizardViewModel.BasicConfig.ExecuteList != null)
                {
                    Boolean result = true;
                    foreach (var v in _basicWizardViewModel.BasicConfig.ExecuteList)
                    {
                        if (v.IsExecuting)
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
                            // Returning here keeps every subscription and the timer in place,
                            // since the window stays open.
                            e.Cancel = true;
                            return;
                        }
                    }
                }
            }

            // The window is now really closing, so the handlers attached in the constructor and on
            // confirm are all removed.
            this.KeyDown -= new KeyEventHandler(BasicConfigWizardDialog_KeyUp);

            _basicWizardViewModel.RequestClose -= _basiWizardViewModel_RequestClose;
            _basicWizardViewModel.RequestConfirm -= _basicWizardViewModel_RequestConfirm;

            LibManager.mSingle.ShowSettingResultEvent -= mSingle_ShowSettingResultEvent;
            if (OutTimeTimer != null)
            {
                OutTimeTimer.Elapsed -= new ElapsedEventHandler(OutTimeTimer_Elapsed);
                OutTimeTimer.Stop();
            }
        }
    }
}
