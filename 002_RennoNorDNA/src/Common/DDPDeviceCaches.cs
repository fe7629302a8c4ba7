/*
 * Keeps one record per discovered device, keyed by MAC, in a single shared DDPDeviceCaches whose
 * ObservableCollection a view binds to. Reply handlers call GetOrAddDevice under SyncRoot and then
 * fill in the returned DDPDeviceInfo. Most of its setters raise PropertyChanged, so the grid
 * redraws the row in place. OptionFunction holds the opcodes a device reported and answers
 * capability checks from them. The query methods take the same lock and return new lists, so
 * callers can walk them while replies keep adding devices.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net;

namespace RennoNor.DNA.Common
{
    /// <summary>
    /// The functions a device reported in its QuerySupportedFunction reply, by OPCode.
    /// </summary>
    public class OptionFunction
    {
        /// <summary>
        /// Never null. The constructor copies the given sequence into this list, so later changes
        /// to the caller's collection do not reach it.
        /// </summary>
        private List<OPCodeType> functions;

        /// <summary>
        /// Starts with no opcodes, so every IsSupport check is false until a device's reply
        /// supplies a real list.
        /// </summary>
        public OptionFunction()
            : this(new OPCodeType[0])
        {
        }

        public OptionFunction(IEnumerable<OPCodeType> functions)
        {
            this.functions = new List<OPCodeType>(functions);
        }

        public bool IsSupport(OPCodeType opcode)
        {
            // A linear search of the list. An opcode reported twice makes no difference.
            return functions.Contains(opcode);
        }

        public bool IsSupportTime
        {
            // Both opcodes must be present. A device that reports only the get or only the set
            // counts as not supporting time.
            get { return IsSupport(OPCodeType.GetSystemDatetime) && IsSupport(OPCodeType.SetSystemDatetime); }
        }

        public bool IsSupportReboot
        {
            get { return IsSupport(OPCodeType.Reboot); }
        }
    }

    /// <summary>
    /// One discovered device, as the main grid shows it. Replies arrive on pool threads and update
    /// it in place.
    /// </summary>
    public class DDPDeviceInfo : INotifyPropertyChanged
    {
        private bool isSelected;
        private bool isOnline;
        private string modelName;
        private string productName;
        private string productCategory;
        private MyIPAddress deviceIP;
        private IPAddress deviceIPV4;
        /// <summary>
        /// Starts as IPv6None rather than null, so a device without an IPv6 address still has a
        /// usable value here.
        /// </summary>
        private IPAddress deviceIPv6Address = IPAddress.IPv6None;
        /// <summary>
        /// DateTime and PortNumber start as empty strings. The other text fields stay null until a
        /// reply sets them.
        /// </summary>
        private string dateTime = "";
        private string portNumber = "";
        private string fwVersion;
        private string hardwareVersion;
        private string serialNumber;
        private int dhcp;
        private ushort webPortNumber;
        private string ddpSubVersion = "";
        /// <summary>
        /// An empty OptionFunction, so capability checks on a device that has not answered
        /// QuerySupportedFunction return false instead of throwing.
        /// </summary>
        private OptionFunction optionFunction = new OptionFunction();

        public DDPDeviceInfo(MacAddress mac)
        {
            this.DeviceMAC = mac;
        }

        public MacAddress DeviceMAC { get; private set; }

        public bool IsSelected
        {
            get { return isSelected; }
            set { isSelected = value; OnPropertyChanged("IsSelected"); }
        }

        public bool IsOnline
        {
            get { return isOnline; }
            set { isOnline = value; OnPropertyChanged("IsOnline"); }
        }

        public string ModelName
        {
            get { return modelName; }
            set { modelName = value; OnPropertyChanged("ModelName"); }
        }

        public string ProductName
        {
            get { return productName; }
            set { productName = value; OnPropertyChanged("ProductName"); }
        }

        public string ProductCategory
        {
            get { return productCategory; }
            set { productCategory = value; OnPropertyChanged("ProductCategory"); }
        }

        /// <summary>
        /// Unlike the properties around it, this one raises no PropertyChanged, so a bound view
        /// does not learn when it changes. The same holds for IsDDPSupported and DDPVersion.
        /// </summary>
        public ProductTypeMode ProductType { get; set; }

        /// <summary>
        /// The address the tool talks to the device on: its IPv4 address, else its IPv6 one.
        /// </summary>
        public MyIPAddress DeviceIP
        {
            get { return deviceIP; }
            set { deviceIP = value; OnPropertyChanged("DeviceIP"); }
        }

        public IPAddress DeviceIPV4
        {
            get { return deviceIPV4; }
            set { deviceIPV4 = value; OnPropertyChanged("DeviceIPV4"); }
        }

        public IPAddress DeviceIPv6Address
        {
            get { return deviceIPv6Address; }
            set { deviceIPv6Address = value; OnPropertyChanged("DeviceIPv6Address"); }
        }

        public string DateTime
        {
            get { return dateTime; }
            set { dateTime = value; OnPropertyChanged("DateTime"); }
        }

        public string PortNumber
        {
            get { return portNumber; }
            set { portNumber = value; OnPropertyChanged("PortNumber"); }
        }

        public string FWVersion
        {
            get { return fwVersion; }
            set { fwVersion = value; OnPropertyChanged("FWVersion"); }
        }

        public string HardwareVersion
        {
            get { return hardwareVersion; }
            set { hardwareVersion = value; OnPropertyChanged("HardwareVersion"); }
        }

        public string SerialNumber
        {
            get { return serialNumber; }
            set { serialNumber = value; OnPropertyChanged("SerialNumber"); }
        }

        /// <summary>
        /// 1 when the device takes its address by DHCP.
        /// </summary>
        public int DHCP
        {
            get { return dhcp; }
            set { dhcp = value; OnPropertyChanged("DHCP"); }
        }

        public ushort WebPortNumber
        {
            get { return webPortNumber; }
            set { webPortNumber = value; OnPropertyChanged("WebPortNumber"); }
        }

        /// <summary>
        /// True for a DDP device, false for a CDP one.
        /// </summary>
        public bool IsDDPSupported { get; set; }

        public ushort DDPVersion { get; set; }

        public string DDPSubVersion
        {
            get { return ddpSubVersion; }
            set { ddpSubVersion = value; OnPropertyChanged("DDPSubVersion"); }
        }

        public OptionFunction OptionFunction
        {
            get { return optionFunction; }
            set { optionFunction = value; OnPropertyChanged("OptionFunction"); }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Every device found, one per MAC. Replies add to DeviceList on pool threads, under
    /// SyncRoot; a view that shows the list enables collection synchronization on SyncRoot.
    /// </summary>
    public class DDPDeviceCaches
    {
        /// <summary>
        /// Created once when the type is initialized. Every caller of Single shares this instance
        /// and its device list.
        /// </summary>
        private static readonly DDPDeviceCaches m_single = new DDPDeviceCaches();
        public static DDPDeviceCaches Single
        {
            get { return m_single; }
        }

        /// <summary>
        /// Public so a view can register the same object for collection synchronization. Every
        /// lookup and add here locks on it.
        /// </summary>
        public readonly object SyncRoot = new object();

        private ObservableCollection<DDPDeviceInfo> deviceList = new ObservableCollection<DDPDeviceInfo>();
        public ObservableCollection<DDPDeviceInfo> DeviceList
        {
            get { return deviceList; }
        }

        /// <summary>
        /// The product type GetSelectedSwitchDevice keeps.
        /// </summary>
        public ProductTypeMode SelectedMode { get; set; }

        /// <summary>
        /// The device with this MAC, added when it is new; isNew tells which.
        /// </summary>
        public DDPDeviceInfo GetOrAddDevice(MacAddress mac, out bool isNew)
        {
            lock (SyncRoot)
            {
                // The search and the add sit inside one lock. Without that, two replies from the
                // same MAC arriving together could both miss and add two rows.
                DDPDeviceInfo device = deviceList.FirstOrDefault(o => o.DeviceMAC.Equals(mac));
                isNew = device == null;
                if (isNew)
                {
                    device = new DDPDeviceInfo(mac);
                    deviceList.Add(device);
                }
                return device;
            }
        }

        public DDPDeviceInfo GetOneDevice(string mac)
        {
            lock (SyncRoot)
            {
                // Matches on the string form of the MAC. The argument must be formatted exactly as
                // MacAddress.ToString produces it, or the result is null, as it is for an unknown
                // device.
                return deviceList.FirstOrDefault(o => o.DeviceMAC.ToString() == mac);
            }
        }

        public List<DDPDeviceInfo> GetSelectedDevice()
        {
            lock (SyncRoot)
            {
                // ToList copies the matches while the lock is held. Selections changed afterwards
                // are not reflected in the returned list.
                return deviceList.Where(o => o.IsSelected).ToList();
            }
        }

        public List<DDPDeviceInfo> GetSelectedSwitchDevice()
        {
            lock (SyncRoot)
            {
                // Reads SelectedMode at call time, so set it before calling. A selected device of
                // another product type is left out.
                return deviceList.Where(o => o.IsSelected && o.ProductType == SelectedMode).ToList();
            }
        }
    }
}
