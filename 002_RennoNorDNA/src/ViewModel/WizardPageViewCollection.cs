/*
 * Runs a multi-page wizard over one shared settings object of type T. A WizardPageViewMode host
 * keeps the page list, which its subclass builds in CreatePages, tracks the current page and
 * offers next, previous and cancel commands. Each page derives from WizardPageViewModelBase, reads
 * the same settings through ConfigParam and tells the host through IsValid whether it may move on.
 * A forward move that lands on the last page first calls OnRequestSendParam and then raises
 * RequestConfirm, and next on the last page raises RequestClose. The firmware wizard supplies
 * three pages and, on reaching its last one, starts TFTP, stages the chosen files into the
 * firmware folder and hands the settings to the library for a firmware upgrade, config renewal or
 * config backup.
 */
using RennoNor.DNA.Common;
using System.IO;
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using RennoNor.DNA.DNALib;

namespace RennoNor.DNA.ViewModel
{

    #region Abstract

    /// <summary>
    /// One wizard page: holds the settings object shared with the host and the other pages, plus
    /// four flags set during page creation and navigation, each raising PropertyChanged only when
    /// its value changes.
    /// </summary>
    public abstract class WizardPageViewModelBase<T> : System.ComponentModel.INotifyPropertyChanged
    {
        #region Fields

        /// <summary>
        /// Given at construction and never reassigned here; when T is a reference type, every page
        /// built from the same object works on the same settings.
        /// </summary>
        private T _commonConfig;
        private bool _isCurrentPage;
        private bool _isFirstPage;
        /// <summary>
        /// Set to true by the host on the page being left when moving forward from the
        /// second-to-last page, and cleared by it on the page being left when moving back.
        /// </summary>
        private bool _isLastConfigPage;        
        /// <summary>
        /// True on pages the user has moved past: the host sets it on the page left when moving
        /// forward and clears it on the page returned to when moving back.
        /// </summary>
        private bool _isSelectedPage;    

        #endregion
        #region Constructor

        protected WizardPageViewModelBase(T param)
        {
            _commonConfig = param;
        }

        #endregion

        public T ConfigParam
        {
            get
            {
                return _commonConfig;
            }
        }

        /// <summary>
        /// Gets / sets whether this page is the current page of the parent PageViewModel.
        /// </summary>
        public bool IsCurrentPage
        {
            get
            {
                return _isCurrentPage;
            }
            set
            {
                // Returning early on an unchanged value keeps bindings from being notified for
                // nothing; the other three setters do the same.
                if (value == _isCurrentPage)
                    return;

                _isCurrentPage = value;

                OnPropertyChanged("IsCurrentPage");
            }
        }

        public bool IsFirstConfigPage
        {
            get
            {
                return _isFirstPage;
            }
            set
            {
                if (value == _isFirstPage)
                    return;

                _isFirstPage = value;

                OnPropertyChanged("IsFirstConfigPage");
            }
        }

        public bool IsSelectedPage
        {
            get
            {
                return _isSelectedPage;
            }
            set
            {
                if (value == _isSelectedPage)
                    return;

                _isSelectedPage = value;

                OnPropertyChanged("IsSelectedPage");
            }
        }

        public bool IsLastConfigPage
        {
            get
            {
                return _isLastConfigPage;
            }
            set
            {
                if (value == _isLastConfigPage)
                    return;

                _isLastConfigPage = value;

                OnPropertyChanged("IsLastConfigPage");
            }
        }

        /// <summary>
        /// Read by the host's CanMoveToNextPage; false makes the next command's can-execute check
        /// fail while this page is current.
        /// </summary>
        internal abstract bool IsValid();

        public abstract string DisplayName
        {
            get;
        }

        public abstract bool IsVisible
        {
            get;
        }

        public abstract bool IsShowHeader
        {
            get;
        }

        public abstract bool IsCompleted
        {
            get;
        }

        /// <summary>
        /// Position as display text, supplied by each page itself and separate from the host's
        /// integer CurrentPageIndex.
        /// </summary>
        public abstract string CurrentPageIndex
        {
            get;
        }


        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;


        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the handler to a local before the null check means a handler removed on
            // another thread between check and call cannot cause a null reference.
            System.ComponentModel.PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }


    }

    /// <summary>
    /// Wizard host: owns the page list and current page, moves between them through commands, and
    /// uses the shared settings both for error checks and, for AutoSurveillanceVLAN, to skip a
    /// page.
    /// </summary>
    public abstract class WizardPageViewMode<T> : System.ComponentModel.INotifyPropertyChanged
    {
        #region Fields

        private System.Windows.Input.ICommand _cancelCommand;
        /// <summary>
        /// Subclasses must set this before Pages is first read, since CreatePages hands it to each
        /// page; cancel resets it to default(T).
        /// </summary>
        protected T _commonConfig;
        private WizardPageViewModelBase<T> _currentPage;
        private System.Windows.Input.ICommand _moveNextCommand;
        private System.Windows.Input.ICommand _movePreviousCommand;
        /// <summary>
        /// Assigned by the subclass's CreatePages; the Pages getter calls that method again on
        /// every read while this is still null.
        /// </summary>
        protected System.Collections.ObjectModel.ReadOnlyCollection<WizardPageViewModelBase<T>> _pages;

        #endregion
        #region Constructor

        public WizardPageViewMode()
        {
        }

        #endregion

        #region CancelCommand

        /// <summary>
        /// 取消設定命令
        /// </summary>
        public System.Windows.Input.ICommand CancelCommand
        {
            get
            {
                // Created on first read and cached, so bindings always get the same instance; the
                // previous and next commands work the same way.
                if (_cancelCommand == null)
                    _cancelCommand = new RennoNor.DNA.Command.RelayCommand(() => this.CancelConfig());

                return _cancelCommand;
            }
        }

        private void CancelConfig()
        {
            // After this BasicConfig returns default(T), null for a reference type, while pages
            // still hold their own reference through ConfigParam; then the view is asked to close.
            _commonConfig = default(T);
            this.OnRequestClose();
        }

        #endregion

        #region MovePreviousCommand

        /// <summary>
        /// Returns the command that, when invoked, attempts
        /// to move to the previous page in the workflow.
        /// </summary>
        public System.Windows.Input.ICommand MovePreviousCommand
        {
            get
            {
                if (_movePreviousCommand == null)
                    _movePreviousCommand = new RennoNor.DNA.Command.RelayCommand(
                        () => this.MoveToPreviousPage(), () => this.CanMoveToPreviousPage);

                return _movePreviousCommand;
            }
        }

        /// <summary>
        /// Lets one forward move through while the settings still report an error; set by moving
        /// back with a non-empty Error or by next from page 1 of an AutoSurveillanceVLAN wizard,
        /// and cleared by each forward move through the error-checking path.
        /// </summary>
        bool CanGo = false;

        private bool CanMoveToPreviousPage
        {
            get
            {
                // False on the first page and also with no current page, since CurrentPageIndex is
                // then -1.
                return 0 < this.CurrentPageIndex;
            }
        }

        /// <summary>
        /// Steps back one page, or for an AutoSurveillanceVLAN wizard not using the device
        /// template, from index 2 straight to index 0, undoing the skip MoveToNextPage makes in
        /// that case.
        /// </summary>
        private void MoveToPreviousPage()
        {
            if (this.CanMoveToPreviousPage)
            {
                // When the settings report an error here, CanGo is set so the next forward move is
                // allowed once despite it; otherwise CanGo is cleared.
                System.ComponentModel.IDataErrorInfo basicParam = this._commonConfig as System.ComponentModel.IDataErrorInfo;
                if (basicParam != null && !string.IsNullOrEmpty(basicParam.Error))
                {
                    CanGo = true;
                }
                else
                {
                    CanGo = false;
                }

                if (this._commonConfig is AutoSurveillanceVLAN)
                {
                    AutoSurveillanceVLAN config = this._commonConfig as AutoSurveillanceVLAN;
                    if (this.CurrentPageIndex == 2) //[CurrentIndex]:2 -> Move to [TargetIndex:0]
                    {
                        if (!config.UseTemplateFromDevice)
                        {
                            // Page 1 was skipped on the way forward, so it and page 0 both lose
                            // IsSelectedPage and the move goes back two pages: from index 2 the
                            // target is Pages[0].
                            if (this._currentPage != null) this._currentPage.IsLastConfigPage = false;
                            this.Pages[this.CurrentPageIndex - 1].IsSelectedPage = false;
                            this.CurrentPage = this.Pages[this.CurrentPageIndex - 2];
                            this.CurrentPage.IsSelectedPage = false;
                            return;
                        }
                           
                    }
                }

                // The flag is cleared on the page being left, before the setter changes
                // CurrentPage and with it CurrentPageIndex.
                if (this._currentPage != null) this._currentPage.IsLastConfigPage = false;                
                // CurrentPageIndex is read before the setter runs, so from index 3 this picks
                // Pages[2], which then loses IsSelectedPage because it is no longer passed.
                this.CurrentPage = this.Pages[this.CurrentPageIndex - 1];
                this.CurrentPage.IsSelectedPage = false;
            }
        }

        #endregion

        #region MoveNextCommand

        /// <summary>
        /// Returns the command that, when invoked, attempts
        /// to move to the next page in the workflow.
        /// </summary>
        public System.Windows.Input.ICommand MoveNextCommand
        {
            get
            {
                if (_moveNextCommand == null)

                    _moveNextCommand = new RennoNor.DNA.Command.RelayCommand(
                        () => this.MoveToNextPage(), () => this.CanMoveToNextPage);

                return _moveNextCommand;
            }
        }

        private bool CanMoveToNextPage
        {
            get
            {
                // No current page, or a current page whose IsValid is false, disables the next
                // command.
                return this.CurrentPage != null && this.CurrentPage.IsValid();
            }
        }

        /// <summary>
        /// Must assign _pages; it runs lazily from the Pages getter.
        /// </summary>
        public abstract void CreatePages();

        /// <summary>
        /// Called on each forward move that lands on the last page, just before RequestConfirm is
        /// raised.
        /// </summary>
        public abstract void OnRequestSendParam();

        /// <summary>
        /// On the last page this only raises RequestClose; otherwise it picks the target page,
        /// marks the page left as passed and, on landing on the last page, sends and confirms. When
        /// the settings implement IDataErrorInfo and report an error, the move happens only if
        /// CanGo is set.
        /// </summary>
        private void MoveToNextPage()
        {


            if (this.CanMoveToNextPage)
            {
                if (this.CurrentPageIndex < this.Pages.Count - 1)
                {
                    if (this._commonConfig is AutoSurveillanceVLAN)
                    {
                        AutoSurveillanceVLAN config = this._commonConfig as AutoSurveillanceVLAN;
                        //[CurrentIndex]:0 -> Move to [TargetIndex:2]
                        if (this.CurrentPageIndex == 0)
                        {
                            // Without the device template page 1 is skipped: pages 0 and 1 are
                            // both marked passed and the move jumps from index 0 to index 2, with
                            // no error check and CanGo left as it was.
                            if (!config.UseTemplateFromDevice)
                            {                                
                                if (this.IsOnLastConfigPage)
                                {
                                    if (this._currentPage != null) this._currentPage.IsLastConfigPage = true;
                                }
                                Pages[CurrentPageIndex + 1].IsSelectedPage = true;
                                CurrentPage.IsSelectedPage = true;
                                this.CurrentPage = this.Pages[this.CurrentPageIndex + 2];

                                // With three pages index 2 is the last one, so the skip lands
                                // directly on the last page and triggers sending and confirmation.
                                if (this.CurrentPageIndex == this.Pages.Count - 1)
                                {
                                    this.OnRequestSendParam();
                                    this.OnRequestConfirm();
                                }

                                return;
                            }
                        }

                        //[CurrentIndex]:1 -> Go to confirm
                        if (this.CurrentPageIndex == 1)
                        {
                            // From page 1 a move is allowed even while the settings report an
                            // error, because CanGo is set before the common check below.
                            CanGo = true;
                        }               
                    }

                    // Settings without IDataErrorInfo always advance; with it, an empty Error
                    // advances and a non-empty one advances only while CanGo is set.
                    System.ComponentModel.IDataErrorInfo basicParam = this._commonConfig as System.ComponentModel.IDataErrorInfo;
                    if(basicParam == null)
                    {
                        if (this.IsOnLastConfigPage)
                        {
                            if (this._currentPage != null) this._currentPage.IsLastConfigPage = true;
                        }
                        CurrentPage.IsSelectedPage = true;
                        // CurrentPageIndex is read before the assignment, so from index 1 the
                        // target is Pages[2], and the check below then sees the new index.
                        this.CurrentPage = this.Pages[this.CurrentPageIndex + 1];

                        if (this.CurrentPageIndex == this.Pages.Count - 1)
                        {
                            this.OnRequestSendParam();
                            this.OnRequestConfirm();
                        }
                    }
                    else if (basicParam is System.ComponentModel.IDataErrorInfo)
                    {
                        if (string.IsNullOrEmpty(basicParam.Error))
                        {
                            if (this.IsOnLastConfigPage)
                            {
                                if (this._currentPage != null) this._currentPage.IsLastConfigPage = true;
                            }
                            CurrentPage.IsSelectedPage = true;
                            this.CurrentPage = this.Pages[this.CurrentPageIndex + 1];
                            CanGo = false;
                            if (this.CurrentPageIndex == this.Pages.Count - 1)
                            {
                                this.OnRequestSendParam();
                                this.OnRequestConfirm();
                            }
                        }
                        else
                        {
                            // Without CanGo an erroneous move does nothing, yet the command stays
                            // enabled because CanMoveToNextPage asks only the page's IsValid.
                            if (CanGo)
                            {
                                if (this.IsOnLastConfigPage)
                                {
                                    if (this._currentPage != null) this._currentPage.IsLastConfigPage = true;
                                }
                                CurrentPage.IsSelectedPage = true;
                                this.CurrentPage = this.Pages[this.CurrentPageIndex + 1];
                                CanGo = false;
                                if (this.CurrentPageIndex == this.Pages.Count - 1)
                                {
                                    this.OnRequestSendParam();
                                    this.OnRequestConfirm();
                                }
                            }
                        }
                    }                 
                }
                else
                {
                    // Next on a valid last page closes the wizard instead of moving.
                    this.OnRequestClose();
                }
                
            }
        }

        #endregion

        #region Properties
        /// <summary>
        /// Reads the same field, so it gives default(T) after cancel.
        /// </summary>
        public T BasicConfig
        {
            get { return _commonConfig; }
        }

        /// <summary>
        /// 當前頁面
        /// </summary>
        public WizardPageViewModelBase<T> CurrentPage
        {
            get
            {
                return this._currentPage;
            }
            // Only the host and subclasses may change the page; assigning the page already current
            // does nothing.
            protected set
            {
                if (value == _currentPage)
                    return;

                // Moves the IsCurrentPage flag from the old page to the new one, skipping either
                // side that is null.
                if (this._currentPage != null)
                    this._currentPage.IsCurrentPage = false;

                this._currentPage = value;

                if (this._currentPage != null)
                    this._currentPage.IsCurrentPage = true;

                // IsOnLastConfigPage and IsOnLastPage are computed from the current page, so they
                // are notified here too.
                this.OnPropertyChanged("CurrentPage");
                this.OnPropertyChanged("IsOnLastConfigPage");
                this.OnPropertyChanged("IsOnLastPage");
            }
        }

        public bool IsOnLastPage
        {
            get
            {
                // True at index Count - 1; with three pages, at index 2.
                return CurrentPageIndex == this.Pages.Count - 1;
            }
        }

        public bool IsOnLastConfigPage
        {
            get
            {
                // True at index Count - 2; with three pages, at index 1. With a single page Count
                // - 2 is -1, which equals the index reported when no page is current.
                return CurrentPageIndex == this.Pages.Count - 2;
            }
        }

        /// <summary>
        /// 頁面集合
        /// </summary>
        public System.Collections.ObjectModel.ReadOnlyCollection<WizardPageViewModelBase<T>> Pages
        {
            get
            {
                // The first read builds the list, which lets a subclass constructor read Pages[0]
                // right after setting _commonConfig.
                if (_pages == null)
                    CreatePages();

                return _pages;
            }
        }


        #endregion

        #region RequestClose [event]

        /// <summary>
        /// Raised when this workspace should be removed from the UI.
        /// </summary>
        public event System.EventHandler RequestClose;
        public event EventHandler RequestConfirm;
        #endregion // RequestClose [event]
        #region CurrentPageIndex

        /// <summary>
        /// -1 when no page is current; otherwise the position from IndexOf over Pages, which also
        /// builds the list on first use and returns -1 for a page not in it.
        /// </summary>
        int CurrentPageIndex
        {
            get
            {
                if (CurrentPage == null)
                {
                    return -1;
                }
                else
                return this.Pages.IndexOf(this.CurrentPage);
            }
        }

        #endregion

        /// <summary>
        /// Raised by cancel and by next on the last page.
        /// </summary>
        void OnRequestClose()
        {
            System.EventHandler handler = this.RequestClose;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raised right after OnRequestSendParam whenever a forward move lands on the last page.
        /// </summary>
        void OnRequestConfirm()
        {
            System.EventHandler handler = this.RequestConfirm;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
         }
        

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the PropertyChanged event with the given arguments.
        /// </summary>
        void OnPropertyChanged(string propertyName)
        {
            System.ComponentModel.PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

    }

    #endregion
    /// <summary>
    /// SNMP settings page that never blocks moving on, is hidden, shows a header and never reports
    /// itself complete.
    /// </summary>
    public class SNMPViewModel : WizardPageViewModelBase<SNMPInfo>
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of SNMPViewModel.
        /// </summary>
        /// <param name="info">SNMP settings.</param>
        public SNMPViewModel(SNMPInfo info)
            : base(info)
        {

        }
        #endregion
        public override string DisplayName
        {
            get
            {
                // The as cast yields null when the resource is not a string, and FindResource
                // throws when the key is missing.
                return System.Windows.Application.Current.FindResource("SNMP_Title") as string;
            }
        }
        /// <summary>
        /// Always true, so the next command is enabled whenever this page is current.
        /// </summary>
        internal override bool IsValid()
        {
            return true;
        }
        public override string CurrentPageIndex
        {
            get
            {
                return "1";
            }
        }
        public override bool IsVisible
        {
            get
            {
                return false;
            }
        }

        public override bool IsShowHeader
        {
            get
            {
                return true;
            }
        }

        public override bool IsCompleted
        {
            get
            {
                return false;
            }
        }



    }
    /// <summary>
    /// Firmware and config wizard over CommonConfigParam with an update page, a summary page and a
    /// waiting-result page; landing on the waiting page starts the transfer.
    /// </summary>
    public class FirmwareWizardViewModel : WizardPageViewMode<CommonConfigParam>
    {


        #region Constructor

        public FirmwareWizardViewModel()
        {
            // Must come before Pages is read, because reading it calls CreatePages, which passes
            // BasicConfig to each page.
            this._commonConfig = new CommonConfigParam();
            // First read of Pages builds the three pages; the update page becomes current and gets
            // IsCurrentPage.
            this.CurrentPage = this.Pages[0];
        }

        #endregion // Constructor

        #region CreatePages

        public override void CreatePages()
        {
            var child1 = new FirmwareUpdateViewModel(this.BasicConfig);
            child1.IsFirstConfigPage = true;
  
            var child2 = new FirmwareSummaryViewModel(this.BasicConfig);
   
            var child3 = new FirmwareWaitingResultViewModel(this.BasicConfig);

            //SAVE ALL VIEW TO Pages,binding to content in Page
            List<WizardPageViewModelBase<CommonConfigParam>> all = new List<WizardPageViewModelBase<CommonConfigParam>>();
   
            all.Add(child1);
   
            all.Add(child2);

            all.Add(child3);

            // List order is navigation order: index 0 update, 1 summary, 2 waiting result, so next
            // from the summary page lands on the last page and sends.
            this._pages = new System.Collections.ObjectModel.ReadOnlyCollection<WizardPageViewModelBase<CommonConfigParam>>(all);
        }

        #endregion // CreatePages

        #region Command Methods

        /// <summary>
        /// Runs when the wizard lands on its last page: starts TFTP, stages files into the firmware
        /// folder as the config type requires, and passes the settings to the library.
        /// </summary>
        public override void OnRequestSendParam()
        {
            System.Action<CommonConfigParam> executeMethod = (param) =>
            {
                // StartTFTP gets false for an IPv4 server address and true for any other address
                // family.
                if (param.ServerIP.AddressFamily == AddressFamily.InterNetwork)
                {
                    Transfer.Single.StartTFTP(false);
                }
                else
                {
                    Transfer.Single.StartTFTP(true);
                }
                string targetFile;
                // Only FirmwareUpdate, ConfigRenew and ConfigBackup are handled; for any other
                // type TFTP is still started but nothing is sent.
                if (param.ConfigType == ConfigTypeMode.FirmwareUpdate)
                {
                    Transfer.Single.ResetRootPath("");
                    if (param.UseSameFirmware)
                    {                        
                        // One file serves every device, so it is copied once under its own name
                        // into the firmware folder.
                        targetFile = Path.Combine(Utility.GetFirmwares(),Path.GetFileName(param.FileNameOrURL));
                        // The copy is skipped when the source already is the staged path;
                        // otherwise File.Copy with overwrite true replaces an older staged file of
                        // that name.
                        if (param.FileNameOrURL != targetFile)
                        {
                            File.Copy(param.FileNameOrURL, targetFile, true);
                        }                        
                        // Each row gets the source path as chosen, not the staged path.
                        foreach (ReplyStatusInfo info in param.ExecuteList)
                        {
                            info.FileNameOrURL = param.FileNameOrURL;
                        }                        
                    }
                    else
                    {                        
                        // Maps each staged file name to its source path, so that two different
                        // sources sharing a name get different staged names.
                        Dictionary<string, string> staged = new Dictionary<string, string>();
                        foreach (ReplyStatusInfo info in param.ExecuteList)
                        {
                            string name = StagedName(info, staged);
                            targetFile = Path.Combine(Utility.GetFirmwares(), name);
                            // A row whose path already is its staged path is not copied; rows
                            // sharing one source copy it again under the same name.
                            if (info.FileNameOrURL != targetFile)
                            {
                                File.Copy(info.FileNameOrURL, targetFile, true);
                            }
                            // The device is given the name its image is staged under.
                            if (name != Path.GetFileName(info.FileNameOrURL))
                                info.FileNameOrURL = targetFile;
                        }
                    }
                    // Called only after every copy above has completed, since File.Copy runs
                    // synchronously.
                    LibManager.mSingle.SendFirmwareUpgrade(param);
                }
                else if (param.ConfigType == ConfigTypeMode.ConfigRenew)
                {
                    Transfer.Single.ResetRootPath("");
                    // Same staging as per-device firmware, but each row ends up with the bare
                    // staged name rather than a path.
                    Dictionary<string, string> staged = new Dictionary<string, string>();
                    foreach (ReplyStatusInfo info in param.ExecuteList)
                    {
                        string name = StagedName(info, staged);
                        targetFile = Path.Combine(Utility.GetFirmwares(), name);
                        if (info.FileNameOrURL != targetFile)
                        {
                            File.Copy(info.FileNameOrURL, targetFile, true);
                        }
                        // After staging, only the staged name is kept, e.g. C:\cfg\sw1.cfg becomes
                        // sw1.cfg.
                        info.FileNameOrURL = name;
                    }
                    LibManager.mSingle.SendCommonConfig(param);
                }
                else if(param.ConfigType == ConfigTypeMode.ConfigBackup)
                {                    
                    // Backup copies nothing; only the root path is set to the chosen backup folder
                    // before sending.
                    Transfer.Single.ResetRootPath(param.BackupDirectory);                    
                    LibManager.mSingle.SendCommonConfig(param);
                }                
            };
            // The lambda runs at once, on the calling thread, with the current settings.
            executeMethod(this.BasicConfig);                                
        }

        /// <summary>
        /// The name a row's file is staged under: its own name, or, when a file of that name from
        /// another folder is staged already, that name after the device's MAC.
        /// </summary>
        private static string StagedName(ReplyStatusInfo info, Dictionary<string, string> staged)
        {
            // Starts from the bare file name, so C:\a\fw.bin and D:\b\fw.bin both give fw.bin.
            string name = Path.GetFileName(info.FileNameOrURL);
            string source;
            // A name already staged from the same source path is reused; only a different source
            // gets the prefix. For the two paths above, the first row keeps fw.bin and the second
            // gets the MAC's ToLineString text followed by _fw.bin.
            if (staged.TryGetValue(name, out source) && source != info.FileNameOrURL)
            {
                name = info.DeviceMAC.ToLineString() + "_" + name;
            }
            // Records the chosen name, prefixed or not, against this source for the rows that
            // follow in the same call.
            staged[name] = info.FileNameOrURL;
            return name;
        }

        #endregion


    }



}
