/*
 * A window that drives an SNMP configuration wizard for the devices currently selected in the
 * device cache. The constructor fills the view model's execute list with one result entry per
 * device and asks the library singleton for each device's SNMP settings. Replies and per-device
 * setting results arrive through library events and are marshalled onto the window's dispatcher
 * before they touch the view model. A confirm request starts a 30-second timer whose expiry resets
 * the configuration. Closing the window, unless the user cancels, detaches every handler and stops
 * the timer.
 */
using System;
using System.Windows;
using RennoNor.DNA.ViewModel;
using RennoNor.DNA.Common;
using System.Windows.Controls;
using RennoNor.DNA.DNALib;
using CheckUpdate;

namespace RennoNor.DNA
{
    /// <summary>
    /// SNMPConfig.xaml 的交互逻辑
    /// </summary>
    public partial class SNMPConfig : Window
    {
        /// <summary>
        /// Started by each confirm request; its Elapsed handler runs on a thread-pool thread, hence
        /// the dispatcher call in that handler.
        /// </summary>
        System.Timers.Timer OutTimeTimer = new System.Timers.Timer();
        private readonly SNMPWizardViewModel _snmpWizardViewModel;
        public SNMPConfig()
        {
            InitializeComponent();
            this.KeyDown+=new System.Windows.Input.KeyEventHandler(SNMPConfig_KeyUp);
            _snmpWizardViewModel = new SNMPWizardViewModel();
            var selectedInfo = DDPDeviceCaches.Single.GetSelectedDevice();
            // Subscribed before the per-device requests below, so a reply raised while
            // GetSNMPConfig is still running reaches this window.
            LibManager.mSingle.ShowSNMPConfigurationEvent += new ShowSNMPConfigurationEventHandler(mSingle_ShowSNMPConfigurationEvent);
            foreach (var item in selectedInfo)
            {
                LibManager.mSingle.GetSNMPConfig(item);
                // Each selected device gets one entry carrying its identity and DDP version plus a
                // copy of its option functions, so the list count equals the number of selected
                // devices.
                Execution_Status_Result info = new Execution_Status_Result(item.DeviceMAC, item.DeviceIP, item.ModelName, item.SerialNumber, item.IsDDPSupported, item.DDPVersion, item.DDPSubVersion);
                info.CopyFunctions(item.OptionFunction);
                _snmpWizardViewModel.BasicConfig.ExecuteList.Add(info);
            }

            _snmpWizardViewModel.RequestClose += _snmpWizardViewModel_RequestClose;
            _snmpWizardViewModel.RequestConfirm += _snmpWizardViewModel_RequestConfirm;
            DataContext = _snmpWizardViewModel;
            LibManager.mSingle.ShowSettingResultEvent += new ShowSettingResultHandler(mSingle_ShowSettingResultEvent);
        }

        void mSingle_ShowSNMPConfigurationEvent(string mac, SNMPViewInfo snmp)
        {
            Action<string, SNMPViewInfo> action = delegate(string _mac, SNMPViewInfo _snmp)
            {
                if (_snmpWizardViewModel.BasicConfig != null)
                {
                    // The reported state is applied only when exactly one device is selected; with
                    // two or more devices a reply leaves SNMPState unchanged.
                    if(_snmpWizardViewModel.BasicConfig.ExecuteList.Count  == 1)
                    {
                        _snmpWizardViewModel.BasicConfig.SNMPState = _snmp.SNMPState;
                    }
                }
            };
            this.Dispatcher.Invoke(action, mac, snmp);
        }

        #region Methods
        void _snmpWizardViewModel_RequestConfirm(object sender, EventArgs e)
        {
            OutTimeTimer.Interval = 30 * 1000; //毫秒
            // Detached first, so a second confirm leaves one handler attached.
            OutTimeTimer.Elapsed -= OutTimeTimer_Elapsed;
            OutTimeTimer.Elapsed += OutTimeTimer_Elapsed;
            OutTimeTimer.Enabled = true;
        }

        void OutTimeTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Invoked through the dispatcher so the reset runs on the window's thread rather than
            // the timer's pool thread.
            Action action = delegate()
            {
                // Detached and stopped first, so the reset runs once instead of again every
                // interval.
                OutTimeTimer.Elapsed -= OutTimeTimer_Elapsed;
                OutTimeTimer.Stop();
                _snmpWizardViewModel.BasicConfig.SimpleReset();
            };
            this.Dispatcher.Invoke(action);
        }

        void SNMPConfig_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Escape) this.Close();
        }

        void mSingle_ShowSettingResultEvent(Execution_Status_Result result)
        {
            Action<Execution_Status_Result> action = delegate(Execution_Status_Result info)
            {
                // Only results for the SNMP configuration command update the list; results for
                // other commands raised by the shared library are ignored.
                if (info.Command == OPCodeType.SNMPConfiguration)
                {
                    _snmpWizardViewModel.BasicConfig.ResetExecuteResult(info);
                }
            };
            this.Dispatcher.Invoke(action, result);
        }

        private void _snmpWizardViewModel_RequestClose(object sender, EventArgs e)
        {
            Action action = delegate()
            {
                Close();
            };
            Dispatcher.Invoke(action);
        }

        private void Border_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The confirmation prompt can only appear on the last wizard page; on earlier pages
            // the window closes without checking running devices.
            if (_snmpWizardViewModel.IsOnLastPage)
            {
                if (_snmpWizardViewModel.BasicConfig != null)
                {
                    if(_snmpWizardViewModel.BasicConfig.ExecuteList != null)
                    {
                        bool noneExecuting = true;
                        foreach (var item in _snmpWizardViewModel.BasicConfig.ExecuteList)
                        {
                            if (item.IsExecuting)
                            {
                                noneExecuting = false;
                            }
                        }

                        // Any single entry still executing triggers the prompt; answering anything
                        // but OK cancels the close and keeps every handler attached.
                        if (!noneExecuting)
                        {
                            MessageWindow mw = new MessageWindow(this);
                            mw.ShowWind(Application.Current.FindResource("Message_Inform").ToString(), Application.Current.FindResource("Message_InformTitle").ToString(), MessageBoxButton.OKCancel, MessageBoxImage.Question);
                            if (mw.result != MessageBoxResult.OK)
                            {
                                e.Cancel = true;
                                return;
                            }
                        }
                    }
                }
            }
            this.KeyDown -= SNMPConfig_KeyUp;
            _snmpWizardViewModel.RequestClose -= _snmpWizardViewModel_RequestClose;
            _snmpWizardViewModel.RequestConfirm -= _snmpWizardViewModel_RequestConfirm;
            // Removing with a new delegate works because delegates compare equal by target and
            // method; without these removals the library singleton would keep calling into, and
            // holding, the closed window.
            LibManager.mSingle.ShowSettingResultEvent -= new ShowSettingResultHandler(mSingle_ShowSettingResultEvent);
            LibManager.mSingle.ShowSNMPConfigurationEvent -= new ShowSNMPConfigurationEventHandler(mSingle_ShowSNMPConfigurationEvent);
            if (OutTimeTimer != null)
            {
                OutTimeTimer.Elapsed -= OutTimeTimer_Elapsed;
                OutTimeTimer.Stop();
            }
        }


        #endregion
    }
}
