/*
 * Holds the editable settings that wizard pages bind to: a CDP device's basic settings, reboot
 * parameters, an SNMP state reading, and a device's clock settings with the MAC they were read
 * from. Most properties raise PropertyChanged from their setters so bound pages update.
 * SystemTimeInfo also converts its settings to and from a fixed 97-byte layout. ToBytes and Parse
 * walk the fields in the same order with a running offset, so a change to one must be matched in
 * the other and in Lenght.
 */
using System;
using System.ComponentModel;

namespace RennoNor.DNA.Common
{
    /// <summary>
    /// The basic settings of a CDP device (the CDP page of the basic network settings), sent as
    /// CDPSetBasicSettingData. Addresses and numbers are held as the text the page edits.
    /// </summary>
    public class CDPBasicConfigParam : INotifyPropertyChanged
    {
        private string deviceIPv4;
        private string subnetMask;
        private string defaultGateway;
        /// <summary>
        /// Here DHCP is a plain on/off flag, unlike the 0/1/2 mode of BasicConfigParam.DHCP.
        /// </summary>
        private bool dhcp;
        private string productName;
        private string systemName;
        private string location;
        private string password;
        /// <summary>
        /// This class does not validate it; the text is kept as the page enters it.
        /// </summary>
        private string groupInterval;
        private string webPortNumber;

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

        public bool DHCP
        {
            get { return dhcp; }
            set { dhcp = value; OnPropertyChanged("DHCP"); }
        }

        public string ProductName
        {
            get { return productName; }
            set { productName = value; OnPropertyChanged("ProductName"); }
        }

        public string SystemName
        {
            get { return systemName; }
            set { systemName = value; OnPropertyChanged("SystemName"); }
        }

        public string Location
        {
            get { return location; }
            set { location = value; OnPropertyChanged("Location"); }
        }

        public string Password
        {
            get { return password; }
            set { password = value; OnPropertyChanged("Password"); }
        }

        /// <summary>
        /// The device's group timer, in seconds.
        /// </summary>
        public string GroupInterval
        {
            get { return groupInterval; }
            set { groupInterval = value; OnPropertyChanged("GroupInterval"); }
        }

        public string WebPortNumber
        {
            get { return webPortNumber; }
            set { webPortNumber = value; OnPropertyChanged("WebPortNumber"); }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Does nothing when no handler is attached, for example before the object is bound.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Reboot, or reset to factory settings (the checkFactory box), for every device of
    /// ExecuteList: DelayTime is the seconds the device waits before it restarts.
    /// </summary>
    public class RebootParam : ExecuteParam<Execution_Status_Result>
    {
        private string userName;
        private string password;
        private bool resetToFactory;

        /// <summary>
        /// This is an auto-property, so it raises no PropertyChanged; bound views are not told when
        /// code changes it.
        /// </summary>
        public uint DelayTime { get; set; }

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

        public bool ResetToFactory
        {
            get { return resetToFactory; }
            set { resetToFactory = value; OnPropertyChanged("ResetToFactory"); }
        }
    }

    /// <summary>
    /// A device's SNMP state, as GetSNMPConfiguration reads it: 1 enabled, 0 disabled.
    /// </summary>
    public class SNMPViewInfo
    {
        /// <summary>
        /// This is an auto-property with no change notification; a view bound to it shows the value
        /// it had when it was bound.
        /// </summary>
        public byte SNMPState { get; set; }
    }

    /// <summary>
    /// A device's clock and its time settings. On the wire (GetSystemDatetime's reply,
    /// SetSystemDatetime's body after the authentication): date "yyyy/MM/dd" (10 bytes), time
    /// "HH:mm:ss" (8), time zone index (u16, 1 to 83), NTP enabled (u8), the NTP server's format
    /// (u8) and name (64), daylight saving (u8), its offset in minutes (u16), then its start and
    /// end as month, day, hour and minute (u8 each).
    /// </summary>
    public class SystemTimeInfo : INotifyPropertyChanged
    {
        /// <summary>
        /// 10 + 8 + 2 + 1 + 1 + 64 + 1 + 2 + 8 = 97, the size of the buffer ToBytes fills; changing
        /// any field width means changing this value.
        /// </summary>
        public const int Lenght = 97;

        /// <summary>
        /// These defaults stand until Copy or Parse fills in a device's values: 2000/01/01
        /// 00:00:00, zone 1, a 60-minute offset, and 1 January for both DST dates.
        /// </summary>
        private string dateStr = "2000/01/01";
        private string timeStr = "00:00:00";
        private int timeZone = 1;
        private bool ntpEnabled;
        private NTPServerFormatType ntpServerFormat;
        private string ntpServer = "";
        private DaylightSavingTime daylightSaving;
        private int dstOffset = 60;
        private int dstStartMonth = 1;
        private int dstStartDay = 1;
        /// <summary>
        /// DST hours and minutes are held as two-digit text. Parse writes them with "00", so 7
        /// becomes "07", and ToBytes turns them back into bytes with byte.Parse.
        /// </summary>
        private string dstStartHour = "00";
        private string dstStartMinute = "00";
        private int dstEndMonth = 1;
        private int dstEndDay = 1;
        private string dstEndHour = "00";
        private string dstEndMinute = "00";

        /// <summary>
        /// yyyy/MM/dd.
        /// </summary>
        public string DateStr
        {
            get { return dateStr; }
            set { dateStr = value; OnPropertyChanged("DateStr"); }
        }

        /// <summary>
        /// HH:mm:ss.
        /// </summary>
        public string TimeStr
        {
            get { return timeStr; }
            set { timeStr = value; OnPropertyChanged("TimeStr"); }
        }

        /// <summary>
        /// 1 to 83, the resource keys TimeZone_1 to TimeZone_83.
        /// </summary>
        public int TimeZone
        {
            get { return timeZone; }
            set { timeZone = value; OnPropertyChanged("TimeZone"); }
        }

        public bool NTPEnabled
        {
            get { return ntpEnabled; }
            set { ntpEnabled = value; OnPropertyChanged("NTPEnabled"); }
        }

        public NTPServerFormatType NTPServerFormat
        {
            get { return ntpServerFormat; }
            set { ntpServerFormat = value; OnPropertyChanged("NTPServerFormat"); }
        }

        public string NTPServer
        {
            get { return ntpServer; }
            set { ntpServer = value; OnPropertyChanged("NTPServer"); }
        }

        public DaylightSavingTime DaylightSaving
        {
            get { return daylightSaving; }
            set { daylightSaving = value; OnPropertyChanged("DaylightSaving"); }
        }

        /// <summary>
        /// Minutes: 30, 60, 90 or 120.
        /// </summary>
        public int DSTOffset
        {
            get { return dstOffset; }
            set { dstOffset = value; OnPropertyChanged("DSTOffset"); }
        }

        public int DSTStartMonth
        {
            get { return dstStartMonth; }
            set { dstStartMonth = value; OnPropertyChanged("DSTStartMonth"); }
        }

        public int DSTStartDay
        {
            get { return dstStartDay; }
            set { dstStartDay = value; OnPropertyChanged("DSTStartDay"); }
        }

        public string DSTStartHour
        {
            get { return dstStartHour; }
            set { dstStartHour = value; OnPropertyChanged("DSTStartHour"); }
        }

        public string DSTStartMinute
        {
            get { return dstStartMinute; }
            set { dstStartMinute = value; OnPropertyChanged("DSTStartMinute"); }
        }

        public int DSTEndMonth
        {
            get { return dstEndMonth; }
            set { dstEndMonth = value; OnPropertyChanged("DSTEndMonth"); }
        }

        public int DSTEndDay
        {
            get { return dstEndDay; }
            set { dstEndDay = value; OnPropertyChanged("DSTEndDay"); }
        }

        public string DSTEndHour
        {
            get { return dstEndHour; }
            set { dstEndHour = value; OnPropertyChanged("DSTEndHour"); }
        }

        public string DSTEndMinute
        {
            get { return dstEndMinute; }
            set { dstEndMinute = value; OnPropertyChanged("DSTEndMinute"); }
        }

        /// <summary>
        /// Takes every setting of info into this object, which the page shows.
        /// </summary>
        public void Copy(SystemTimeInfo info)
        {
            // Each assignment goes through a setter and raises PropertyChanged, so a page bound to
            // this instance refreshes without the object being replaced.
            this.DateStr = info.DateStr;
            this.TimeStr = info.TimeStr;
            this.TimeZone = info.TimeZone;
            this.NTPEnabled = info.NTPEnabled;
            this.NTPServerFormat = info.NTPServerFormat;
            this.NTPServer = info.NTPServer;
            this.DaylightSaving = info.DaylightSaving;
            this.DSTOffset = info.DSTOffset;
            this.DSTStartMonth = info.DSTStartMonth;
            this.DSTStartDay = info.DSTStartDay;
            this.DSTStartHour = info.DSTStartHour;
            this.DSTStartMinute = info.DSTStartMinute;
            this.DSTEndMonth = info.DSTEndMonth;
            this.DSTEndDay = info.DSTEndDay;
            this.DSTEndHour = info.DSTEndHour;
            this.DSTEndMinute = info.DSTEndMinute;
        }

        public byte[] ToBytes()
        {
            byte[] buffer = new byte[Lenght];
            int offset = 0;
            // Each call advances offset past the bytes it writes, so the order of these calls is
            // the order on the wire.
            Utility.AppendByte(DateStr, 10, ref buffer, ref offset);
            Utility.AppendByte(TimeStr, 8, ref buffer, ref offset);
            // The zone index, 1 to 83, is written as a two-byte ushort.
            Utility.AppendByte((ushort)TimeZone, ref buffer, ref offset);
            // The NTP flag is written as 1 or 0, followed by the numeric value of the format enum
            // as one byte.
            Utility.AppendByte(new byte[] { (byte)(NTPEnabled ? 1 : 0), (byte)NTPServerFormat }, ref buffer, ref offset);
            Utility.AppendByte(NTPServer, 64, ref buffer, ref offset);
            Utility.AppendByte(new byte[] { (byte)DaylightSaving }, ref buffer, ref offset);
            Utility.AppendByte((ushort)DSTOffset, ref buffer, ref offset);
            // byte.Parse throws on empty or non-numeric text and on values above 255, so the hour
            // and minute strings must hold numbers; for example "08" is written as 8.
            Utility.AppendByte(new byte[] { (byte)DSTStartMonth, (byte)DSTStartDay, byte.Parse(DSTStartHour), byte.Parse(DSTStartMinute),
                (byte)DSTEndMonth, (byte)DSTEndDay, byte.Parse(DSTEndHour), byte.Parse(DSTEndMinute) }, ref buffer, ref offset);
            // When every field is written, offset equals Lenght, 97.
            return buffer;
        }

        /// <summary>
        /// The fields are read in the order ToBytes writes them. Object initializers assign in
        /// source order, so the shared ref offset advances field by field, and reordering these
        /// lines would shift every later field. NTPEnabled is true only for a byte of exactly 1.
        /// </summary>
        public static SystemTimeInfo Parse(byte[] packet, int offset)
        {
            return new SystemTimeInfo()
            {
                DateStr = Utility.GetString(packet, ref offset, 10),
                TimeStr = Utility.GetString(packet, ref offset, 8),
                TimeZone = Utility.GetUshort(packet, ref offset),
                NTPEnabled = Utility.GetByte(packet, ref offset) == 1,
                NTPServerFormat = (NTPServerFormatType)Utility.GetByte(packet, ref offset),
                NTPServer = Utility.GetString(packet, ref offset, 64),
                DaylightSaving = (DaylightSavingTime)Utility.GetByte(packet, ref offset),
                DSTOffset = Utility.GetUshort(packet, ref offset),
                DSTStartMonth = Utility.GetByte(packet, ref offset),
                DSTStartDay = Utility.GetByte(packet, ref offset),
                DSTStartHour = Utility.GetByte(packet, ref offset).ToString("00"),
                DSTStartMinute = Utility.GetByte(packet, ref offset).ToString("00"),
                DSTEndMonth = Utility.GetByte(packet, ref offset),
                DSTEndDay = Utility.GetByte(packet, ref offset),
                DSTEndHour = Utility.GetByte(packet, ref offset).ToString("00"),
                DSTEndMinute = Utility.GetByte(packet, ref offset).ToString("00")
            };
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// What GetSystemTime read from one device.
    /// </summary>
    public class SystemTimeResult
    {
        /// <summary>
        /// Pairs a parsed clock setting with the device that returned it, so results can be matched
        /// to rows by MAC.
        /// </summary>
        public MacAddress DeviceMAC { get; set; }
        public SystemTimeInfo SystemTime_Info { get; set; }
    }
}
