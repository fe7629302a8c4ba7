/*
 * Reboots the selected devices or resets them to factory settings, with one
 * Execution_Status_Result row per device in the view model's ExecuteList. Results arrive through
 * LibManager.mSingle.ShowSettingResultEvent and apply only for the Reboot and
 * ResetToFactorySettings commands. A 30 s timer starts on RequestConfirm; results do not stop it,
 * so it runs until it fires or the window closes. When it fires, SimpleReset runs on the UI
 * thread. Window_Closing may ask before closing while a row is busy, and on a real close it
 * detaches all handlers and stops the timer.
 */
using System;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using CheckUpdate;
using RennoNor.DNA.Common;
using RennoNor.DNA.DNALib;
using RennoNor.DNA.ViewModel;

namespace RennoNor.DNA
{
    /// <summary>
    /// Reboots the selected devices, or resets them to factory settings.
    /// </summary>
    public partial class RebootWizardDialog : Window
    {
        private readonly RebootWizardViewModel _rebootWizardViewModel;
        /// <summary>
        /// Elapsed is raised on a pool thread, hence Dispatcher.Invoke in its handler.
        /// </summary>
        private Timer OutTimeTimer = new Timer();

        public RebootWizardDialog()
        {
            InitializeComponent();

            // Attached to KeyDown; Escape closes the window through the same Closing check.
            this.KeyDown += RebootWizardDialog_KeyUp;

            _rebootWizardViewModel = new RebootWizardViewModel();
            foreach (var d in DDPDeviceCaches.Single.GetSelectedDevice())
            {
                // A new row is built from each selected cache entry, and OptionFunction is copied
                // onto it.
                var info = new Execution_Status_Result(d.DeviceMAC, d.DeviceIP, d.ModelName, d.SerialNumber, d.IsDDPSupported, d.DDPVersion, d.DDPSubVersion);
                info.CopyFunctions(d.OptionFunction);
                _rebootWizardViewModel.BasicConfig.ExecuteList.Add(info);
            }

            _rebootWizardViewModel.RequestClose += _rebootWizardViewModel_RequestClose;
            _rebootWizardViewModel.RequestConfirm += _rebootWizardViewModel_RequestConfirm;
            // The event is shared with other settings jobs, so the handler filters by command.
            LibManager.mSingle.ShowSettingResultEvent += mSingle_ShowSettingResultEvent;

            DataContext = _rebootWizardViewModel;
        }

        /// <summary>
        /// After 30 s the rows still waiting time out.
        /// </summary>
        private void _rebootWizardViewModel_RequestConfirm(object sender, EventArgs e)
        {
            OutTimeTimer.Interval = 30 * 1000;
            // Removing before adding keeps a repeated RequestConfirm from doubling the handler.
            OutTimeTimer.Elapsed -= OutTimeTimer_Elapsed;
            OutTimeTimer.Elapsed += OutTimeTimer_Elapsed;
            OutTimeTimer.Enabled = true;
        }

        private void OutTimeTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            Action action = delegate
            {
                // Detached and stopped before resetting, so the reset runs once per
                // RequestConfirm.
                OutTimeTimer.Elapsed -= OutTimeTimer_Elapsed;
                OutTimeTimer.Stop();
                _rebootWizardViewModel.BasicConfig.SimpleReset();
            };
            this.Dispatcher.Invoke(action);
        }

        private void RebootWizardDialog_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                Close();
            }
        }

        private void mSingle_ShowSettingResultEvent(Execution_Status_Result result)
        {
            Action<Execution_Status_Result> action = delegate(Execution_Status_Result info)
            {
                // Both commands this dialog can send are accepted; other commands' results are
                // ignored.
                if (info.Command == OPCodeType.Reboot || info.Command == OPCodeType.ResetToFactorySettings)
                {
                    _rebootWizardViewModel.BasicConfig.ResetExecuteResult(info);
                }
            };
            // Invoke runs the row update on the UI thread and blocks the raising thread until it
            // is done.
            this.Dispatcher.Invoke(action, result);
        }

        private void _rebootWizardViewModel_RequestClose(object sender, EventArgs e)
        {
            Action action = delegate
            {
                Close();
            };
            this.Dispatcher.Invoke(action);
        }

        /// <summary>
        /// On the last page, while a device is still busy, closing asks first; the handlers are
        /// detached only when the window does close.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (_rebootWizardViewModel.IsOnLastPage && _rebootWizardViewModel.BasicConfig != null)
            {
                foreach (var o in _rebootWizardViewModel.BasicConfig.ExecuteList)
                {
                    // Here IsExecuting is a bool; the first busy row triggers the question.
                    if (o.IsExecuting)
                    {
                        MessageWindow win = new MessageWindow(this);
                        win.ShowWind(Application.Current.FindResource("Message_Inform").ToString(), Application.Current.FindResource("Message_InformTitle").ToString(), MessageBoxButton.OKCancel, MessageBoxImage.Question);
                        if (win.result != MessageBoxResult.OK)
                        {
                            e.Cancel = true;
                            return;
                        }
                        // After OK the loop ends, so the user is asked at most once however many
                        // rows are busy.
                        break;
                    }
                }
            }

            this.KeyDown -= RebootWizardDialog_KeyUp;
            _rebootWizardViewModel.RequestClose -= _rebootWizardViewModel_RequestClose;
            _rebootWizardViewModel.RequestConfirm -= _rebootWizardViewModel_RequestConfirm;
            LibManager.mSingle.ShowSettingResultEvent -= mSingle_ShowSettingResultEvent;
            // The timer is detached and stopped so no reset runs on a closed window.
            OutTimeTimer.Elapsed -= OutTimeTimer_Elapsed;
            OutTimeTimer.Stop();
        }
    }
}
