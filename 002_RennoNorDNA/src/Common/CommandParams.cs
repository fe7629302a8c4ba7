using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace RennoNor.DNA.Common
{
    /// <summary>
    /// A wizard's settings and its result rows, one per device. A row executes from the sending of
    /// its command until its result is put in (ResetExecuteResult) or the dialog's time runs out
    /// (SimpleReset).
    /// </summary>
    public abstract class ExecuteParam<T> : INotifyPropertyChanged where T : Execution_Status_Result
    {
        private ObservableCollection<T> executeList = new ObservableCollection<T>();
        public ObservableCollection<T> ExecuteList
        {
            get { return executeList; }
        }

        /// <summary>
        /// Rows (and steps) still executing time out: RectCode -1.
        /// </summary>
        public void SimpleReset()
        {
            foreach (T row in executeList)
            {
                ASVExecution_StatusInfo steps = row as ASVExecution_StatusInfo;
                if (steps != null)
                    steps.TimeOutSteps();
                else
                    row.TimeOut();
            }
        }

        /// <summary>
        /// Puts a raised result into the row of its device; for a row with steps, into the step of
        /// its command.
        /// </summary>
        public void ResetExecuteResult(Execution_Status_Result result)
        {
            T row = executeList.FirstOrDefault(o => o.DeviceMAC.Equals(result.DeviceMAC));
            ASVExecution_StatusInfo steps = row as ASVExecution_StatusInfo;
            if (steps != null)
                steps.SetStepResult(result);
            else if (row != null)
                row.CopyStatus(result);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// The basic network settings: DDP v1 devices get SetBasicInformation, DDP v2 devices
    /// SetDeviceInformation, SetIPV4Address and, when the IPv6 tab sets anything (an address,
    /// DHCPv6, IPv6 turned off or IPv6 DNS servers), SetIPV6Address; CDP devices get CDPConfig.
    /// Addresses are held as the text the page edits.
    /// </summary>
    public class BasicConfigParam : ExecuteParam<ASVExecution_StatusInfo>, IDataErrorInfo
    {
        private string userName;
        private string password;
        private string systemName;
        private int dhcp;
        private string deviceIPv4;
        private string subnetMask;
        private string defaultGateway;
        private string primaryDNS;
        private string secondaryDNS;
        private string ipv6Address;
        private string ipv6Prefix = "64";
        private bool ipv4Enable = true;
        private bool specifyCustomizedDNS;
        private bool ipv6Enable = true;
        private bool dhcpv6;
        private string ipv6Gateway;
        private bool specifyCustomizedDNSv6;
        private string primaryDNSv6;
        private string secondaryDNSv6;
        private CDPBasicConfigParam cdpConfig = new CDPBasicConfigParam();

        public string UserName
        {
            get { return userName; }
            set { userName = value; OnPropertyChanged("UserName"); }
        }

        public string Password
        {
            get { return password; }
            set { password = value; OnPropertyChanged("Password"); }
        }

        public string SystemName
        {
            get { return systemName; }
            set { systemName = value; OnPropertyChanged("SystemName"); }
        }

        /// <summary>
        /// 0 static address, 1 DHCP, 2 BootP.
        /// </summary>
        public int DHCP
        {
            get { return dhcp; }
            set
            {
                dhcp = value;
                OnPropertyChanged("DHCP");
                // Whether the address and mask may be empty depends on it: the page checks them again.
                OnPropertyChanged("DeviceIPv4");
                OnPropertyChanged("SubnetMask");
            }
        }

        public string DeviceIPv4
        {
            get { return deviceIPv4; }
            set { deviceIPv4 = value; OnPropertyChanged("DeviceIPv4"); }
        }

        public string SubnetMask
        {
            get { return subnetMask; }
            set { subnetMask = value; OnPropertyChanged("SubnetMask"); }
        }

        public string DefaultGateway
        {
            get { return defaultGateway; }
            set { defaultGateway = value; OnPropertyChanged("DefaultGateway"); }
        }

        public string PrimaryDNS
        {
            get { return primaryDNS; }
            set { primaryDNS = value; OnPropertyChanged("PrimaryDNS"); }
        }

        public string SecondaryDNS
        {
            get { return secondaryDNS; }
            set { secondaryDNS = value; OnPropertyChanged("SecondaryDNS"); }
        }

        /// <summary>
        /// Empty: the IPv6 setting is not sent.
        /// </summary>
        public string IPv6Address
        {
            get { return ipv6Address; }
            set { ipv6Address = value; OnPropertyChanged("IPv6Address"); }
        }

        /// <summary>
        /// The prefix length, 0 to 128.
        /// </summary>
        public string IPv6Prefix
        {
            get { return ipv6Prefix; }
            set { ipv6Prefix = value; OnPropertyChanged("IPv6Prefix"); }
        }

        /// <summary>
        /// IPv4 on (v4enable).
        /// </summary>
        public bool IPv4Enable
        {
            get { return ipv4Enable; }
            set { ipv4Enable = value; OnPropertyChanged("IPv4Enable"); }
        }

        /// <summary>
        /// The device uses PrimaryDNS and SecondaryDNS (dnsv4enable), as a DDP v1 device's
        /// discovery reply tells.
        /// </summary>
        public bool SpecifyCustomizedDNS
        {
            get { return specifyCustomizedDNS; }
            set { specifyCustomizedDNS = value; OnPropertyChanged("SpecifyCustomizedDNS"); }
        }

        /// <summary>
        /// IPv6 on (v6enable).
        /// </summary>
        public bool IPv6Enable
        {
            get { return ipv6Enable; }
            set { ipv6Enable = value; OnPropertyChanged("IPv6Enable"); }
        }

        /// <summary>
        /// False: the static IPv6 address below; true: DHCPv6 (the ipv6Mode radios).
        /// </summary>
        public bool DHCPv6
        {
            get { return dhcpv6; }
            set { dhcpv6 = value; OnPropertyChanged("DHCPv6"); }
        }

        public string IPv6Gateway
        {
            get { return ipv6Gateway; }
            set { ipv6Gateway = value; OnPropertyChanged("IPv6Gateway"); }
        }

        /// <summary>
        /// The device uses PrimaryDNSv6 and SecondaryDNSv6 (dnsv6enable).
        /// </summary>
        public bool SpecifyCustomizedDNSv6
        {
            get { return specifyCustomizedDNSv6; }
            set { specifyCustomizedDNSv6 = value; OnPropertyChanged("SpecifyCustomizedDNSv6"); }
        }

        public string PrimaryDNSv6
        {
            get { return primaryDNSv6; }
            set { primaryDNSv6 = value; OnPropertyChanged("PrimaryDNSv6"); }
        }

        public string SecondaryDNSv6
        {
            get { return secondaryDNSv6; }
            set { secondaryDNSv6 = value; OnPropertyChanged("SecondaryDNSv6"); }
        }

        /// <summary>
        /// The settings of the CDP devices (their page of the wizard).
        /// </summary>
        public CDPBasicConfigParam CDPConfig
        {
            get { return cdpConfig; }
            set { cdpConfig = value; OnPropertyChanged("CDPConfig"); }
        }

        /// <summary>
        /// Every field's error, joined by ", "; empty when all are valid.
        /// </summary>
        public string Error
        {
            get
            {
                string[] columns = { "DeviceIPv4", "SubnetMask", "DefaultGateway", "PrimaryDNS", "SecondaryDNS", "IPv6Address", "IPv6Prefix", "IPv6Gateway", "PrimaryDNSv6", "SecondaryDNSv6" };
                return string.Join(", ", columns.Select(o => this[o]).Where(o => o != "").Distinct());
            }
        }

        /// <summary>
        /// A static address (DHCP 0) needs the IPv4 address and mask; the gateway, the DNS servers
        /// and the IPv6 addresses may be empty. Messages are resource keys.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                byte prefix;
                switch (columnName)
                {
                    case "DeviceIPv4":
                        return IsAddress(deviceIPv4, AddressFamily.InterNetwork, dhcp != 0) ? "" : "InputError_IP";
                    case "SubnetMask":
                        return IsAddress(subnetMask, AddressFamily.InterNetwork, dhcp != 0) ? "" : "InputError_IP";
                    case "DefaultGateway":
                        return IsAddress(defaultGateway, AddressFamily.InterNetwork, true) ? "" : "InputError_IP";
                    case "PrimaryDNS":
                        return IsAddress(primaryDNS, AddressFamily.InterNetwork, true) ? "" : "InputError_IP";
                    case "SecondaryDNS":
                        return IsAddress(secondaryDNS, AddressFamily.InterNetwork, true) ? "" : "InputError_IP";
                    case "IPv6Address":
                        return IsAddress(ipv6Address, AddressFamily.InterNetworkV6, true) ? "" : "InputError_IPv6";
                    case "IPv6Prefix":
                        return string.IsNullOrEmpty(ipv6Address) || (byte.TryParse(ipv6Prefix, out prefix) && prefix <= 128) ? "" : "InputError_IPv6";
                    case "IPv6Gateway":
                        return IsAddress(ipv6Gateway, AddressFamily.InterNetworkV6, true) ? "" : "InputError_IPv6";
                    case "PrimaryDNSv6":
                        return IsAddress(primaryDNSv6, AddressFamily.InterNetworkV6, true) ? "" : "InputError_IPv6";
                    case "SecondaryDNSv6":
                        return IsAddress(secondaryDNSv6, AddressFamily.InterNetworkV6, true) ? "" : "InputError_IPv6";
                }
                return "";
            }
        }

        /// <summary>
        /// An address of the family (IPv4 as four dotted numbers), or empty text where allowed.
        /// </summary>
        private static bool IsAddress(string text, AddressFamily family, bool mayBeEmpty)
        {
            IPAddress address;
            if (string.IsNullOrEmpty(text))
                return mayBeEmpty;
            return IPAddress.TryParse(text, out address) && address.AddressFamily == family
                && (family == AddressFamily.InterNetworkV6 || text.Split('.').Length == 4);
        }
    }

    /// <summary>
    /// Change ID and password: the current user and password, and the new ones.
    /// </summary>
    public class ChangeAuthentication : ExecuteParam<Execution_Status_Result>
    {
        private string oldUserName;
        private string oldPassword;
        private string newUserName;
        private string newPassword;
        private string confirmPassword;

        public string OldUserName
        {
            get { return oldUserName; }
            set { oldUserName = value; OnPropertyChanged("OldUserName"); }
        }

        public string OldPassword
        {
            get { return oldPassword; }
            set { oldPassword = value; OnPropertyChanged("OldPassword"); }
        }

        public string NewUserName
        {
            get { return newUserName; }
            set { newUserName = value; OnPropertyChanged("NewUserName"); }
        }

        public string NewPassword
        {
            get { return newPassword; }
            set { newPassword = value; OnPropertyChanged("NewPassword"); }
        }

        /// <summary>
        /// The new password typed again; only the page compares it.
        /// </summary>
        public string ConfirmPassword
        {
            get { return confirmPassword; }
            set { confirmPassword = value; OnPropertyChanged("ConfirmPassword"); }
        }
    }

    /// <summary>
    /// Time, NTP, time zone and daylight saving for every device of ExecuteList.
    /// </summary>
    public class SetSystemTimeInfo : ExecuteParam<Execution_Status_Result>
    {
        private SystemTimeInfo systemTimeInfo = new SystemTimeInfo();
        private string userName;
        private string password;

        public SystemTimeInfo SystemTime_Info
        {
            get { return systemTimeInfo; }
            set { systemTimeInfo = value; OnPropertyChanged("SystemTime_Info"); }
        }

        public string UserName
        {
            get { return userName; }
            set { userName = value; OnPropertyChanged("UserName"); }
        }

        public string Password
        {
            get { return password; }
            set { password = value; OnPropertyChanged("Password"); }
        }
    }

    /// <summary>
    /// The SNMP state for every device of ExecuteList.
    /// </summary>
    public class SNMPInfo : ExecuteParam<Execution_Status_Result>
    {
        private byte snmpState;
        private string userName;
        private string password;

        /// <summary>
        /// 1 enabled, 0 disabled.
        /// </summary>
        public byte SNMPState
        {
            get { return snmpState; }
            set { snmpState = value; OnPropertyChanged("SNMPState"); }
        }

        public string UserName
        {
            get { return userName; }
            set { userName = value; OnPropertyChanged("UserName"); }
        }

        public string Password
        {
            get { return password; }
            set { password = value; OnPropertyChanged("Password"); }
        }
    }

    /// <summary>
    /// The auto surveillance VLAN for the selected switches, and the user-defined MACs to add
    /// to them.
    /// </summary>
    public class AutoSurveillanceVLAN : ExecuteParam<ASVExecution_StatusInfo>, IDataErrorInfo
    {
        private string userName;
        private string password;
        private bool useTemplateFromDevice;
        private string surveillanceVLANID = "4094";
        private PriorityMode surveillanceVLANPriority;
        private bool? surveillanceVLANState = false;
        private string tagPortlist = "";
        private ObservableCollection<UserDefineMAC> userDefineMACList = new ObservableCollection<UserDefineMAC>();

        public string UserName
        {
            get { return userName; }
            set { userName = value; OnPropertyChanged("UserName"); }
        }

        public string Password
        {
            get { return password; }
            set { password = value; OnPropertyChanged("Password"); }
        }

        /// <summary>
        /// The template page is shown: the user-defined MACs come from a device's list.
        /// </summary>
        public bool UseTemplateFromDevice
        {
            get { return useTemplateFromDevice; }
            set { useTemplateFromDevice = value; OnPropertyChanged("UseTemplateFromDevice"); }
        }

        /// <summary>
        /// 1 to 4094.
        /// </summary>
        public string SurveillanceVLANID
        {
            get { return surveillanceVLANID; }
            set { surveillanceVLANID = value; OnPropertyChanged("SurveillanceVLANID"); }
        }

        public PriorityMode SurveillanceVLANPriority
        {
            get { return surveillanceVLANPriority; }
            set { surveillanceVLANPriority = value; OnPropertyChanged("SurveillanceVLANPriority"); }
        }

        public bool? SurveillanceVLANState
        {
            get { return surveillanceVLANState; }
            set { surveillanceVLANState = value; OnPropertyChanged("SurveillanceVLANState"); }
        }

        /// <summary>
        /// The tagged ports as text, e.g. "1-8" or "All".
        /// </summary>
        public string TagPortlist
        {
            get { return tagPortlist; }
            set { tagPortlist = value; OnPropertyChanged("TagPortlist"); }
        }

        /// <summary>
        /// Entries with an address (IsChecked) are added to each switch.
        /// </summary>
        public ObservableCollection<UserDefineMAC> UserDefineMACList
        {
            get { return userDefineMACList; }
        }

        /// <summary>
        /// The VLAN ID's error and those of the user-defined MACs, joined by ", ".
        /// </summary>
        public string Error
        {
            get
            {
                return string.Join(", ", new[] { this["SurveillanceVLANID"] }.Concat(userDefineMACList.Select(o => o.Error)).Where(o => o != ""));
            }
        }

        public string this[string columnName]
        {
            get
            {
                ushort id;
                if (columnName == "SurveillanceVLANID" && !(ushort.TryParse(surveillanceVLANID, out id) && id >= 1 && id <= 4094))
                    return "InputError_VLANID";
                return "";
            }
        }
    }
}
