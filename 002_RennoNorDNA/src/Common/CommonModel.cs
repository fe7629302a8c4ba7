/*
 * Holds the models behind per-device user-defined MAC lists shown in WPF views. AllASVTemplate is
 * one shared holder of ASVTemplateInfo entries, one per device, and CopyDetails replaces the
 * Details list of each entry whose MAC text matches. Each ASVTemplateInfo keeps its Details in a
 * sequenced ObservableCollection and raises change notifications so bindings refresh.
 * UserDefineMAC is one row of such a list: it tracks whether its address is filled through
 * IsChecked and reports validation problems through IDataErrorInfo as fixed code strings.
 * CurrentASVConfiguration is a plain holder of VLAN and tagged port-list settings.
 */
using System;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Collections.ObjectModel;
using RennoNor.DNA.Common;

namespace RennoNor.DNA.Common
{
    public class AllASVTemplate
    {
        /// <summary>
        /// Created the first time Single is read and then shared by every caller, so all code sees
        /// one AllTemplate collection.
        /// </summary>
        private static AllASVTemplate _single = null;
        public static AllASVTemplate Single
        {
            get
            {
                if (_single == null)
                    _single = new AllASVTemplate();
                return _single;
            }
        }

        /// <summary>
        /// Starts empty, so CopyDetails does nothing until entries are added.
        /// </summary>
        private ObservableCollection<ASVTemplateInfo> _allTemplate = new ObservableCollection<ASVTemplateInfo>();
        public ObservableCollection<ASVTemplateInfo> AllTemplate
        {
            get { return _allTemplate; }
            set { _allTemplate = value; }
        }

        /// <summary>
        /// Matches by exact, case-sensitive comparison with DeviceMAC.ToString(), so mac must be in
        /// the upper-case colon form such as "00:1A:2B:3C:4D:5E"; a hyphenated or lower-case string
        /// matches nothing. Every matching entry gets the same list, and since CopyDetail adds
        /// references rather than copies, those entries then share the same UserDefineMAC objects.
        /// </summary>
        public void CopyDetails(string mac, ObservableCollection<UserDefineMAC> details)
        {
            foreach (ASVTemplateInfo info in AllTemplate)
            {
                if (info.DeviceMAC.ToString() == mac)
                {
                    info.CopyDetail(details);
                }
            }

        }
    }

    public class ASVTemplateInfo : INotifyPropertyChanged
    {
        private bool _isselect;
        public bool IsSelect
        {
            get
            {
                return _isselect;
            }
            set
            {
                _isselect = value;
                OnPropertyChanged("IsSelect");
            }
        }

        /// <summary>
        /// Only DeviceIP can be changed later. The MAC, model name and serial number are fixed
        /// here, and DeviceMAC is the key CopyDetails matches on.
        /// </summary>
        public ASVTemplateInfo(MacAddress mac, MyIPAddress ip, String modelname, String serialNum)
        {
            _deviceMAC = mac;
            this.DeviceIP = ip;
            _modelName = modelname;
            _serialNum = serialNum;
            Details = new ObservableCollection<UserDefineMAC>();
            // The new empty list is passed through SequencingService.SetCollectionSequence, and
            // Details becomes whatever it returns, which also raises a Details change.
            Details = SequencingService.SetCollectionSequence<UserDefineMAC>(Details);
        }

        public void CopyDetail(ObservableCollection<UserDefineMAC> definelist)
        {
            // Dispatcher.Invoke runs the replacement synchronously on the application's UI thread,
            // where changes to ObservableCollections bound to views must happen, and the caller
            // waits until it is done.
            System.Windows.Application.Current.Dispatcher.Invoke((Action<ObservableCollection<UserDefineMAC>>)((_definelist) =>
            {
                try
                {
                    // Details is cleared before copying, so passing this entry's own Details
                    // empties it and copies nothing.
                    this.Details.Clear();
                    for (int j = 0; j < definelist.Count; j++)
                    {
                        this.Details.Add(definelist[j]);
                    }
                    // Re-sequencing after the copy replaces the collection through the setter,
                    // which raises a Details change. Any exception in the block is swallowed,
                    // which can leave Details partly filled.
                    this.Details = SequencingService.SetCollectionSequence<UserDefineMAC>(this.Details);
                }
                catch
                {
                }
            }), definelist);
        }

        private MyIPAddress _deviceIP;
        public MyIPAddress DeviceIP
        {
            get { return _deviceIP; }
            set { _deviceIP = value; }
        }


        /// <summary>
        /// Read-only after construction; CopyDetails finds entries by its colon text form.
        /// </summary>
        private MacAddress _deviceMAC;
        public MacAddress DeviceMAC
        {
            get { return _deviceMAC; }
        }

        private String _modelName;
        public string ModelName
        {
            get { return _modelName; }
        }

        private String _serialNum;
        public String SerialNumber
        {
            get { return _serialNum; }
        }

        private ObservableCollection<UserDefineMAC> _details;
        public ObservableCollection<UserDefineMAC> Details
        {
            get { return _details; }
            set
            {
                _details = value;
                this.OnPropertyChanged("Details");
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
    /// One row of a device's user-defined address list. IsChecked follows whether the address is
    /// filled, SequenceNumber serves ISequencedObject, and validation answers come back as fixed
    /// code strings such as InputError_ASVMAC.
    /// </summary>
    public class UserDefineMAC : INotifyPropertyChanged, ISequencedObject, IDataErrorInfo
    {
        private bool _isChecked = false;
        public bool IsChecked
        {
            get
            {
                return _isChecked;
            }
            set
            {
                _isChecked = value;
                this.OnPropertyChanged("IsChecked");
            }
        }

        /// <summary>
        /// Defaults to AddDefine and raises no change notification, unlike the other editable
        /// properties.
        /// </summary>
        private SubServiceTypeMode _subServiceType = SubServiceTypeMode.AddDefine;
        public SubServiceTypeMode SubServiceType
        {
            get
            {
                return _subServiceType;
            }
            set
            {
                _subServiceType = value;
            }
        }

        /// <summary>
        /// Copies four values through their setters, so each raises its notification and IsChecked
        /// is recomputed from the copied address. SubServiceType and SequenceNumber are left as
        /// they are.
        /// </summary>
        public void Copy(UserDefineMAC userdefine)
        {
            this.DescUserDefine = (userdefine.DescUserDefine);
            this.UserDefineAddressCategory = (userdefine.UserDefineAddressCategory);
            this.UserDefineMACAddress = (userdefine.UserDefineMACAddress);
            this.UserDefineMACAddressType = (userdefine.UserDefineMACAddressType);
        }

        private UserDefineMACAddressTypeMode _userDefineMACAddressType;
        public UserDefineMACAddressTypeMode UserDefineMACAddressType
        {
            get
            {
                return _userDefineMACAddressType;
            }
            // Also announces UserDefineMACAddress, because the address is checked by MAC rules or
            // by OUI rules depending on this type; a binding therefore re-queries its error when
            // the type changes.
            set
            {
                _userDefineMACAddressType = value;
                this.OnPropertyChanged("UserDefineMACAddressType");
                this.OnPropertyChanged("UserDefineMACAddress");
            }
        }

        private UserDefineAddressCategoryMode _userDefineAddressCategory;
        public UserDefineAddressCategoryMode UserDefineAddressCategory
        {
            get
            {
                return _userDefineAddressCategory;
            }
            set
            {
                _userDefineAddressCategory = value;
                this.OnPropertyChanged("UserDefineAddressCategory");
            }
        }
        private string _userDefineMACAddress;
        public string UserDefineMACAddress
        {
            get
            {
                return _userDefineMACAddress;
            }
            set
            {
                // IsChecked is derived here, before the value is stored: null or "" sets it to
                // false and any other text sets it to true, so setting "00:1A:2B:3C:4D:5E" checks
                // the row.
                if (string.IsNullOrEmpty(value))
                {
                    IsChecked = false;
                }
                else
                {
                    IsChecked = true;
                }
                _userDefineMACAddress = value;
                this.OnPropertyChanged("UserDefineMACAddress");
            }
        }
        private string _descUserDefine = "";
        public string DescUserDefine
        {
            get
            {
                return _descUserDefine;
            }
            set
            {
                _descUserDefine = value;
                this.OnPropertyChanged("DescUserDefine");
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #region ISequencedObject Members

        private int p_SequenceNumber;
        public int SequenceNumber
        {
            get
            {
                return p_SequenceNumber;
            }
            set
            {
                p_SequenceNumber = value;
                this.OnPropertyChanged("SequenceNumber");

            }
        }
        #endregion


        #region IDataErrorInfo Members

        /// <summary>
        /// Gathers every problem with the address, joined by ", ". An address flagged as both
        /// multicast and broadcast gives "InputError_ASVMAC_Multicast,
        /// InputError_ASVMAC_Broadcast"; an empty or valid address gives "". The description length
        /// is not checked here.
        /// </summary>
        public string Error
        {
            get
            {

                StringBuilder error = new StringBuilder();
                // The MAC type checks a full address; every other type checks the address as an
                // OUI with the parallel OUI tests.
                if (this.UserDefineMACAddressType == UserDefineMACAddressTypeMode.MAC)
                {

                    if (!string.IsNullOrEmpty(this.UserDefineMACAddress))
                    {
                        if (Utility.IsMACAddress(this.UserDefineMACAddress))
                        {
                            if (Utility.IsMultiCastAddress(this.UserDefineMACAddress))
                            {
                                error.Append((error.Length != 0 ? ", " : "") + "InputError_ASVMAC_Multicast");
                            }
                            if (Utility.IsBroadCastMACAddress(this.UserDefineMACAddress))
                            {
                                error.Append((error.Length != 0 ? ", " : "") + "InputError_ASVMAC_Broadcast");
                            }
                        }
                        else
                        {
                            error.Append((error.Length != 0 ? ", " : "") + "InputError_ASVMAC");
                        }
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(this.UserDefineMACAddress))
                    {
                        if (Utility.IsOUI(this.UserDefineMACAddress))
                        {
                            if (Utility.IsMultiOUI(this.UserDefineMACAddress))
                            {
                                error.Append((error.Length != 0 ? ", " : "") + "InputError_ASVMAC_Multicast");
                            }
                            if (Utility.IsBroadCastOUI(this.UserDefineMACAddress))
                            {
                                error.Append((error.Length != 0 ? ", " : "") + "InputError_ASVMAC_Broadcast");
                            }
                        }
                        else
                        {
                            error.Append((error.Length != 0 ? ", " : "") + "InputError_ASVMAC");
                        }
                    }
                }

                return error.ToString();
            }
        }

        /// <summary>
        /// Returns one code per column. For UserDefineMACAddress a later match overwrites an
        /// earlier one, so an address flagged as both multicast and broadcast reports only the
        /// broadcast code; any column not handled below returns "".
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                String retInfo = "";

                if (columnName == "UserDefineMACAddress")
                {
                    if (!string.IsNullOrEmpty(this.UserDefineMACAddress))
                    {
                        if (this.UserDefineMACAddressType == UserDefineMACAddressTypeMode.MAC)
                        {
                            if (Utility.IsMACAddress(this.UserDefineMACAddress))
                            {
                                if (Utility.IsMultiCastAddress(this.UserDefineMACAddress))
                                {
                                    retInfo = "InputError_ASVMAC_Multicast";
                                }
                                if (Utility.IsBroadCastMACAddress(this.UserDefineMACAddress))
                                {
                                    retInfo = "InputError_ASVMAC_Broadcast";
                                }
                            }
                            else
                            {
                                retInfo = "InputError_ASVMAC";
                            }
                        }
                        else
                        {
                            if (Utility.IsOUI(this.UserDefineMACAddress))
                            {
                                if (Utility.IsMultiOUI(this.UserDefineMACAddress))
                                {
                                    retInfo = "InputError_ASVMAC_Multicast";
                                }
                                if (Utility.IsBroadCastOUI(this.UserDefineMACAddress))
                                {
                                    retInfo = "InputError_ASVMAC_Broadcast";
                                }
                            }
                            else
                            {
                                retInfo = "InputError_ASVMAC";
                            }
                        }
                    }
                }

                if (columnName == "DescUserDefine")
                {
                    if (!string.IsNullOrEmpty(this.DescUserDefine))
                    {
                        // The limit counts bytes in code page 950 encoding, not characters. Text
                        // whose characters encode to two bytes each fails above ten characters,
                        // while single-byte text may use twenty.
                        if (System.Text.Encoding.GetEncoding(950).GetByteCount(this.DescUserDefine) > 20)
                            return "InputError_desc";
                    }
                }
                return retInfo;
            }
        }
        #endregion

    }

    /// <summary>
    /// Plain holder of one device's VLAN and tagged-port settings, with no change notification. The
    /// VLAN ID is kept as text defaulting to "4094", and the nullable state defaults to false.
    /// </summary>
    public class CurrentASVConfiguration
    {
        private string _mac;
        private String _surveilllanceVLANID = "4094";
        private PriorityMode _surveilllanceVLANPriority;
        private bool? _surveilllanceVLANState = false;

        private PortListTypeMode _tagPortlistType;
        private string _tagPortlist;

        public string DeviceMAC
        {
            get { return _mac; }
            set
            {
                _mac = value;
            }
        }


        public string SurveillanceVLANID
        {
            get { return _surveilllanceVLANID; }
            set
            {
                _surveilllanceVLANID = value;
            }
        }

        public PriorityMode SurveillanceVLANPriority
        {
            get { return _surveilllanceVLANPriority; }
            set
            {
                _surveilllanceVLANPriority = value;

            }
        }

        public bool? SurveillanceVLANState
        {
            get { return _surveilllanceVLANState; }
            set
            {
                _surveilllanceVLANState = value;

            }
        }

        public PortListTypeMode TagPortlistType
        {
            get
            {
                return _tagPortlistType;
            }
            set
            {
                _tagPortlistType = value;
            }
        }
        public string TagPortlist
        {
            get
            {
                return _tagPortlist;
            }
            set
            {
                _tagPortlist = value;
            }
        }
    }
}
