/*
 * A WPF window hosts the ASV wizard, with an ASVWizardModel as its DataContext. The constructor
 * sets the shared product mode to Switch and subscribes to two events on the library singleton and
 * to the view model's close and confirm requests. Event handlers use Dispatcher.Invoke, so they
 * update BasicConfig on the window's UI thread. A confirm arms a 30-second timer whose expiry
 * calls SimpleReset on BasicConfig. Closing may ask the user first, then detaches every handler
 * the constructor attached, clears the shared template list and stops the timer.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Diagnostics;
using RennoNor.DNA.ViewModel;
using RennoNor.DNA.Common;
using System.Collections.ObjectModel;
using System.Timers;
using CheckUpdate;

namespace RennoNor.DNA
{
    /// <summary>
    /// Interaction logic for ASVWizardDialog.xaml
    /// </summary>
    public partial class ASVWizardDialog : Window
    {
        readonly ASVWizardModel _asvWizardViewModel;
        private System.Timers.Timer OutTimeTimer = new System.Timers.Timer();
        int maccount = 0;
        int count = 0;
     
        public ASVWizardDialog()
        {
            
            InitializeComponent();
            // The handler is attached to KeyDown, so Escape closes the window when the key is
            // pressed, not when it is released.
            this.KeyDown += new KeyEventHandler(ASVWizardDialog_KeyUp);
            // The mode is written to the shared device cache before the view model is built.
            RennoNor.DNA.Common.DDPDeviceCaches.Single.SelectedMode = RennoNor.DNA.Common.ProductTypeMode.Switch;

            // LibManager.mSingle is a static singleton, so this subscription keeps the window
            // reachable until Window_Closing removes it.
            RennoNor.DNA.DNALib.LibManager.mSingle.ShowASVConfigurationEvent += new RennoNor.DNA.DNALib.ShowASVConfigurationEventHandler
                (mSingle_ShowASVConfigurationEvent);
            _asvWizardViewModel = new ASVWizardModel();
            _asvWizardViewModel.RequestClose += new EventHandler(_asvWizardViewModel_RequestClose);
            _asvWizardViewModel.RequestConfirm += new EventHandler(_asvWizardViewModel_RequestConfirm);
            RennoNor.DNA.DNALib.LibManager.mSingle.ShowSettingResultEvent += new RennoNor.DNA.DNALib.ShowSettingResultHandler(mSingle_ShowSettingResultEvent);
            // The view model is fully wired before it becomes the DataContext.
            this.DataContext = _asvWizardViewModel;
        }


        /// <summary>
        /// A report counts only when BasicConfig runs against exactly one device whose DeviceMAC,
        /// as a string, equals mac. The first report for that MAC replaces the dictionary contents
        /// and copies the VLAN ID, priority, state and tagged ports into BasicConfig. Later reports
        /// for the same MAC are ignored, so edits the user has made are not overwritten.
        /// </summary>
        private void mSingle_ShowASVConfigurationEvent(string mac, RennoNor.DNA.Common.CurrentASVConfiguration asv)
        {
            this.Dispatcher.Invoke(new Action<CurrentASVConfiguration>(delegate(CurrentASVConfiguration _result)
            {
                if (this._asvWizardViewModel.BasicConfig != null && this._asvWizardViewModel.BasicConfig.ExecuteList.Count == 1)
                {
                    if (this._asvWizardViewModel.BasicConfig.ExecuteList.FirstOrDefault(o => o.DeviceMAC.ToString() == mac) != null)
                    {
                        if (!this._asvWizardViewModel.CurrentConfigDic.ContainsKey(mac))
                        {
                            // Clearing first leaves the dictionary with a single entry, the
                            // current device.
                            this._asvWizardViewModel.CurrentConfigDic.Clear();
                            this._asvWizardViewModel.CurrentConfigDic.Add(mac, asv);
                            this._asvWizardViewModel.BasicConfig.SurveillanceVLANID = asv.SurveillanceVLANID;
                            this._asvWizardViewModel.BasicConfig.SurveillanceVLANPriority = asv.SurveillanceVLANPriority;
                            this._asvWizardViewModel.BasicConfig.SurveillanceVLANState = asv.SurveillanceVLANState;
                            this._asvWizardViewModel.BasicConfig.TagPortlist = asv.TagPortlist;
                        }
                    }
                }
            }), asv);
        }

        /// <summary>
        /// maccount is not reset here, so it keeps adding across repeated confirms.
        /// </summary>
        void _asvWizardViewModel_RequestConfirm(object sender, EventArgs e)
        {
            foreach (UserDefineMAC item in this._asvWizardViewModel.BasicConfig.UserDefineMACList)
            {
                if (!string.IsNullOrEmpty(item.UserDefineMACAddress))
                {
                    maccount++;
                }
            }
            // Arms a 30-second timeout once settings are sent. Elapsed is attached once, and
            // detached when it fires or the window closes.
            this.OutTimeTimer.Interval = 30000;
            // Removing before adding keeps a single subscription however often the user confirms.
            // The -= works with a fresh delegate because delegates compare equal by target and
            // method.
            this.OutTimeTimer.Elapsed -= new ElapsedEventHandler(OutTimeTimer_Elapsed);
            this.OutTimeTimer.Elapsed += new ElapsedEventHandler(OutTimeTimer_Elapsed);
            this.OutTimeTimer.Enabled = true;


        }

        /// <summary>
        /// A System.Timers.Timer raises Elapsed on a thread-pool thread, so the work is marshalled
        /// to the UI thread. Detaching and stopping first means each confirm yields at most one
        /// reset.
        /// </summary>
        private void OutTimeTimer_Elapsed(object sender, ElapsedEventArgs e)
        {

            this.Dispatcher.Invoke(new Action(() =>
            {
                this.OutTimeTimer.Elapsed -= new ElapsedEventHandler(this.OutTimeTimer_Elapsed);
                this.OutTimeTimer.Stop();
                _asvWizardViewModel.BasicConfig.SimpleReset();
               
            }));
        }

       
        void ASVWizardDialog_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }
        /// <summary>
        /// Results for SetASVConfiguration and for UserDefineMAC both go to ResetExecuteResult.
        /// Results for any other command are ignored, as are all results while BasicConfig is null.
        /// </summary>
        void mSingle_ShowSettingResultEvent(Execution_Status_Result result)
        {
            this.Dispatcher.Invoke(new Action<Execution_Status_Result>(delegate(Execution_Status_Result info)
            {
                if (info.Command == OPCodeType.SetASVConfiguration)
                {
                    if (_asvWizardViewModel.BasicConfig != null)
                    {
                         _asvWizardViewModel.BasicConfig.ResetExecuteResult(info);
                    }
                }
                if (info.Command == OPCodeType.UserDefineMAC)
                {
                    if (_asvWizardViewModel.BasicConfig != null)
                    {
                        _asvWizardViewModel.BasicConfig.ResetExecuteResult(info);
                    }
                }
               
            }), result);
        }

        /// <summary>
        /// Entries are copied by index into the existing UserDefineMACList items, so those
        /// instances are kept. maclist must hold at least as many entries as that list.
        /// </summary>
        void mSingle_ShowUserDefinMACAddressEvent(string mac, System.Collections.ObjectModel.ObservableCollection<UserDefineMAC> list)
        {
            this.Dispatcher.Invoke(new Action<ObservableCollection<UserDefineMAC>>(delegate(ObservableCollection<UserDefineMAC> maclist)
            {
                if (_asvWizardViewModel.BasicConfig != null
                    && _asvWizardViewModel.BasicConfig.UserDefineMACList != null)
                {
                    for (int i = 0; i < this._asvWizardViewModel.BasicConfig.UserDefineMACList.Count; i++)
                    {
                        this._asvWizardViewModel.BasicConfig.UserDefineMACList[i].Copy(maclist[i]);
                    }
                }
            }), list);
        }

        /// <summary>
        /// Close must run on the UI thread, so the request is marshalled there.
        /// </summary>
        void _asvWizardViewModel_RequestClose(object sender, EventArgs e)
        {
             this.Dispatcher.Invoke(new System.Action(()=>
             {
                 this.Close();
             }));
        }


        /// <summary>
        /// The close is checked only on the wizard's last page, where settings may still be
        /// running. If any sub-item of any device reports IsExecuting, the user must answer OK for
        /// the close to go ahead. Any other answer cancels it and returns before the cleanup, so
        /// the handlers stay attached to the window that is still open.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {


            if (_asvWizardViewModel.IsOnLastPage)
            {
                if (_asvWizardViewModel.BasicConfig != null &&
                _asvWizardViewModel.BasicConfig.ExecuteList != null)
                {
                    bool noneExecuting = true;
                    // The scan covers every sub-item of every device. A single executing one is
                    // enough to ask.
                    foreach (ASVExecution_StatusInfo item in _asvWizardViewModel.BasicConfig.ExecuteList)
                    {
                        foreach (Execution_Status subitem in item.ExecuteList)
                        {
                            if (subitem.IsExecuting)
                            {
                                noneExecuting = false;
                            }
                        }
                    }
                    if (!noneExecuting)
                    {
                        MessageWindow win = new MessageWindow(this);
                        win.ShowWind(Application.Current.FindResource("Message_Inform").ToString(), Application.Current.FindResource("Message_InformTitle").ToString(), MessageBoxButton.OKCancel, MessageBoxImage.Question);

                        if (win.result != MessageBoxResult.OK)
                        {
                            e.Cancel = true;
                            return;
                        }
                    }
                }
            }
            // Each -= mirrors a += in the constructor or in RequestConfirm. The singleton events
            // matter most, because they would otherwise keep calling into a closed window.
            this.KeyDown -= new KeyEventHandler(ASVWizardDialog_KeyUp);
            _asvWizardViewModel.RequestClose -= new EventHandler(_asvWizardViewModel_RequestClose);
            _asvWizardViewModel.RequestConfirm -= new EventHandler(_asvWizardViewModel_RequestConfirm);
            RennoNor.DNA.DNALib.LibManager.mSingle.ShowSettingResultEvent -= new RennoNor.DNA.DNALib.ShowSettingResultHandler(mSingle_ShowSettingResultEvent);
            RennoNor.DNA.DNALib.LibManager.mSingle.ShowASVConfigurationEvent -= new RennoNor.DNA.DNALib.ShowASVConfigurationEventHandler
                (mSingle_ShowASVConfigurationEvent);
            // The template list is shared, so it is emptied for the next wizard session.
            RennoNor.DNA.Common.AllASVTemplate.Single.AllTemplate.Clear();
            if (this.OutTimeTimer != null)
            {
                this.OutTimeTimer.Elapsed -= new ElapsedEventHandler(OutTimeTimer_Elapsed);
                this.OutTimeTimer.Stop();
            }
        }

    }
}
