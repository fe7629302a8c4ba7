using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows;
using RennoNor.DNA.Common;
using RennoNor.DNA.DNALib;

namespace RennoNor.DNA.ViewModel
{
    /// <summary>
    /// Basic network settings: settings, summary and results. When every selected device is
    /// a CDP one, the settings and summary pages are the CDP ones, which edit BasicConfig.CDPConfig.
    /// </summary>
    public class BasicWizardViewModel : WizardPageViewMode<BasicConfigParam>
    {
        public BasicWizardViewModel()
        {
            _commonConfig = new BasicConfigParam();
            CurrentPage = Pages[0];
        }

        /// <summary>
        /// True when the pages are the CDP ones.
        /// </summary>
        public bool IsCDP { get; private set; }

        public override void CreatePages()
        {
            List<DDPDeviceInfo> devices = DDPDeviceCaches.Single.GetSelectedDevice();
            IsCDP = devices.Count > 0 && devices.All(o => !o.IsDDPSupported);

            WizardPageViewModelBase<BasicConfigParam> general;
            WizardPageViewModelBase<BasicConfigParam> summary;
            if (IsCDP)
            {
                // The DDP address fields are not sent to CDP devices: with DHCP they may stay
                // empty, so BasicConfig reports no Error.
                BasicConfig.DHCP = 1;
                general = new CDPBasicGeneralConfigViewModel(BasicConfig);
                summary = new CDPBasicConfigSummaryViewModel(BasicConfig);
            }
            else
            {
                general = new BasicGeneralConfigViewModel(BasicConfig);
                summary = new BasicConfigSummaryViewModel(BasicConfig);
            }
            general.IsFirstConfigPage = true;
            BasicWaitResultViewModel result = new BasicWaitResultViewModel(BasicConfig);

            _pages = new ReadOnlyCollection<WizardPageViewModelBase<BasicConfigParam>>(new WizardPageViewModelBase<BasicConfigParam>[] { general, summary, result });
        }

        /// <summary>
        /// Sends the settings to every row of ExecuteList; the results come through
        /// ShowSettingResultEvent.
        /// </summary>
        public override void OnRequestSendParam()
        {
            LibManager.mSingle.SendBasicConfig(BasicConfig);
        }
    }

    /// <summary>
    /// The settings of DDP devices (BasicGeneralConfigView). Their errors are the settings' Error,
    /// which the wizard checks; the page needs at least one device.
    /// </summary>
    public class BasicGeneralConfigViewModel : WizardPageViewModelBase<BasicConfigParam>
    {
        public BasicGeneralConfigViewModel(BasicConfigParam param) : base(param) { }

        public override string DisplayName
        {
            get { return Application.Current.FindResource("BasicConfig_Title").ToString(); }
        }

        internal override bool IsValid()
        {
            return ConfigParam.ExecuteList.Count > 0;
        }

        public override bool IsVisible { get { return false; } }

        public override bool IsShowHeader { get { return true; } }

        public override bool IsCompleted { get { return false; } }

        public override string CurrentPageIndex { get { return "1"; } }
    }

    /// <summary>
    /// The summary of the DDP settings, with the devices' user name and password
    /// (BasicConfigSummaryView).
    /// </summary>
    public class BasicConfigSummaryViewModel : WizardPageViewModelBase<BasicConfigParam>
    {
        public BasicConfigSummaryViewModel(BasicConfigParam param) : base(param) { }

        public override string DisplayName
        {
            get { return Application.Current.FindResource("BasicConfig_Summary").ToString(); }
        }

        internal override bool IsValid()
        {
            return true;
        }

        public override bool IsVisible { get { return true; } }

        public override bool IsShowHeader { get { return true; } }

        public override bool IsCompleted { get { return true; } }

        public override string CurrentPageIndex { get { return "2"; } }
    }

    /// <summary>
    /// The settings of CDP devices (CDPBasicGeneralConfigView, bound to ConfigParam.CDPConfig):
    /// the group interval and web port must be numbers, and without DHCP the address, mask and
    /// gateway must be IPv4 addresses.
    /// </summary>
    public class CDPBasicGeneralConfigViewModel : WizardPageViewModelBase<BasicConfigParam>
    {
        public CDPBasicGeneralConfigViewModel(BasicConfigParam param) : base(param) { }

        public CDPBasicConfigParam CDPConfig
        {
            get { return ConfigParam.CDPConfig; }
        }

        public override string DisplayName
        {
            get { return Application.Current.FindResource("BasicConfig_Title").ToString(); }
        }

        internal override bool IsValid()
        {
            uint interval;
            ushort port;
            return ConfigParam.ExecuteList.Count > 0
                && uint.TryParse(CDPConfig.GroupInterval, out interval)
                && ushort.TryParse(CDPConfig.WebPortNumber, out port)
                && (CDPConfig.DHCP || (IsIPv4(CDPConfig.DeviceIPv4) && IsIPv4(CDPConfig.SubnetMask) && IsIPv4(CDPConfig.DefaultGateway)));
        }

        private static bool IsIPv4(string text)
        {
            IPAddress ip;
            return IPAddress.TryParse(text, out ip) && ip.AddressFamily == AddressFamily.InterNetwork && text.Split('.').Length == 4;
        }

        public override bool IsVisible { get { return false; } }

        public override bool IsShowHeader { get { return true; } }

        public override bool IsCompleted { get { return false; } }

        public override string CurrentPageIndex { get { return "1"; } }
    }

    /// <summary>
    /// The summary of the CDP settings, with the devices' password (CDPBasicConfigSummaryView,
    /// bound to ConfigParam.CDPConfig).
    /// </summary>
    public class CDPBasicConfigSummaryViewModel : WizardPageViewModelBase<BasicConfigParam>
    {
        public CDPBasicConfigSummaryViewModel(BasicConfigParam param) : base(param) { }

        public CDPBasicConfigParam CDPConfig
        {
            get { return ConfigParam.CDPConfig; }
        }

        public override string DisplayName
        {
            get { return Application.Current.FindResource("BasicConfig_Summary").ToString(); }
        }

        internal override bool IsValid()
        {
            return true;
        }

        public override bool IsVisible { get { return true; } }

        public override bool IsShowHeader { get { return true; } }

        public override bool IsCompleted { get { return true; } }

        public override string CurrentPageIndex { get { return "2"; } }
    }

    /// <summary>
    /// Each device's result (BasicWaitResultPageView).
    /// </summary>
    public class BasicWaitResultViewModel : ResultPageViewModel<BasicConfigParam>
    {
        public BasicWaitResultViewModel(BasicConfigParam param) : base(param, "BasicConfig_Result", "3") { }
    }
}
