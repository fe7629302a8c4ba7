/*
 * Drives the wizard view models through their Next and Previous commands and checks which page
 * each reaches, when Next is refused, and how many times a job is sent. Every wizard reads the
 * process-wide DDPDeviceCaches.Single, so each test clears its device list and selects its own
 * devices with Select before building one. The counting subclasses replace OnRequestSendParam with
 * a counter, so reaching the sending step is checked without any network.
 */
using System.Linq;
using RennoNor.DNA.Common;
using RennoNor.DNA.ViewModel;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The rules DNA.exe's wizards rest on, without WPF: the view models run under Mono as long as
    /// no page's DisplayName (a resource) is read.
    /// </summary>
    public class ProgramTests
    {
        /// <summary>
        /// A device in the cache, selected, as discovery leaves it.
        /// </summary>
        private static DDPDeviceInfo Select(string mac, bool ddp, ProductTypeMode type, params OPCodeType[] functions)
        {
            bool isNew;
            // isNew is not used; every field the wizards read is set below whether the entry is
            // new or not.
            DDPDeviceInfo device = DDPDeviceCaches.Single.GetOrAddDevice(MacAddress.Parse(mac), out isNew);
            device.DeviceIP = MyIPAddress.Parse("10.99.0.50");
            device.ModelName = "M";
            device.IsDDPSupported = ddp;
            device.DDPVersion = 2;
            device.ProductType = type;
            // With no functions given the device supports no optional function, which the reboot
            // test uses to offer a device without Reboot.
            device.OptionFunction = new OptionFunction(functions);
            device.IsSelected = true;
            return device;
        }

        private static Execution_Status_Result Row(DDPDeviceInfo d)
        {
            Execution_Status_Result row = new Execution_Status_Result(d.DeviceMAC, d.DeviceIP, d.ModelName, d.SerialNumber, d.IsDDPSupported, d.DDPVersion, d.DDPSubVersion);
            // The row copies the device's functions so the wizard can tell which rows support the
            // job.
            row.CopyFunctions(d.OptionFunction);
            return row;
        }

        /// <summary>
        /// Counts the sends instead of sending.
        /// </summary>
        private class CountingRebootWizard : RebootWizardViewModel
        {
            public int Sent;

            public override void OnRequestSendParam()
            {
                // Counts instead of sending, so the test can check the send happens exactly once.
                Sent++;
            }
        }

        [Fact]
        public void RebootWizardRefusesNextUntilItsPageIsValidThenSendsOnceAndConfirms()
        {
            // Cleared because the cache is shared by every test in the process.
            DDPDeviceCaches.Single.DeviceList.Clear();
            CountingRebootWizard wizard = new CountingRebootWizard();
            int confirms = 0, closes = 0;
            wizard.RequestConfirm += (s, e) => confirms++;
            wizard.RequestClose += (s, e) => closes++;
            Assert.IsType<RebootAuthViewModel>(wizard.CurrentPage);

            // No device that supports reboot, then no user name: Next stays refused.
            wizard.BasicConfig.ExecuteList.Add(Row(Select("00:AA:00:00:00:01", true, ProductTypeMode.Switch)));
            wizard.BasicConfig.UserName = "admin";
            // Refused because the only row lacks Reboot; Execute while refused must leave the page
            // unchanged.
            Assert.False(wizard.MoveNextCommand.CanExecute(null));
            wizard.MoveNextCommand.Execute(null);
            Assert.IsType<RebootAuthViewModel>(wizard.CurrentPage);
            wizard.BasicConfig.ExecuteList.Add(Row(Select("00:AA:00:00:00:02", true, ProductTypeMode.Switch, OPCodeType.Reboot)));
            // Now a row supports Reboot, but an empty user name refuses Next again.
            wizard.BasicConfig.UserName = "";
            Assert.False(wizard.MoveNextCommand.CanExecute(null));

            wizard.BasicConfig.UserName = "admin";
            Assert.True(wizard.MoveNextCommand.CanExecute(null));
            // One Next from the auth page both sends and asks for confirmation once, landing on
            // the last page.
            wizard.MoveNextCommand.Execute(null);
            Assert.IsType<RebootWaitResultViewModel>(wizard.CurrentPage);
            Assert.True(wizard.IsOnLastPage);
            Assert.Equal(1, wizard.Sent);
            Assert.Equal(1, confirms);
            Assert.Equal(0, closes);

            // Next on the results page closes and sends nothing more.
            wizard.MoveNextCommand.Execute(null);
            Assert.Equal(1, wizard.Sent);
            Assert.Equal(1, closes);
        }

        [Fact]
        public void ASVWizardSkipsTheTemplatePageWithoutADeviceTemplate()
        {
            DDPDeviceCaches.Single.DeviceList.Clear();
            // With the mode set to Switch, only switches enter the wizard: of the three selected
            // devices the camera is left out, giving 2 rows.
            DDPDeviceCaches.Single.SelectedMode = ProductTypeMode.Switch;
            Select("00:AA:00:00:00:11", true, ProductTypeMode.Switch);
            Select("00:AA:00:00:00:12", true, ProductTypeMode.Switch);
            Select("00:AA:00:00:00:13", true, ProductTypeMode.NetworkCamera);
            ASVWizardModel wizard = new ASVWizardModel();
            // No device template by default, so the template page is skipped in both directions.
            Assert.False(wizard.BasicConfig.UseTemplateFromDevice);

            Assert.True(wizard.MoveNextCommand.CanExecute(null));
            Assert.Equal(2, wizard.BasicConfig.ExecuteList.Count);
            wizard.MoveNextCommand.Execute(null);
            Assert.IsType<ASVConfigViewModel>(wizard.CurrentPage);
            Assert.True(wizard.Pages[1].IsSelectedPage);

            // Previous skips it too, back to the switches.
            wizard.MovePreviousCommand.Execute(null);
            Assert.IsType<ASVSwitchViewModel>(wizard.CurrentPage);
        }

        [Fact]
        public void ASVWizardRefusesNextWithoutASelectedSwitch()
        {
            DDPDeviceCaches.Single.DeviceList.Clear();
            DDPDeviceCaches.Single.SelectedMode = ProductTypeMode.Switch;
            // Only a camera is selected while the mode is Switch, so the wizard starts with no
            // switch.
            Select("00:AA:00:00:00:21", true, ProductTypeMode.NetworkCamera);
            ASVWizardModel wizard = new ASVWizardModel();
            Assert.False(wizard.MoveNextCommand.CanExecute(null));
        }

        /// <summary>
        /// Counts the sends instead of sending.
        /// </summary>
        private class CountingBasicWizard : BasicWizardViewModel
        {
            public int Sent;

            public override void OnRequestSendParam()
            {
                Sent++;
            }
        }

        [Fact]
        public void BasicWizardRefusesNextWhileTheSettingsReportAnError()
        {
            DDPDeviceCaches.Single.DeviceList.Clear();
            DDPDeviceInfo d = Select("00:AA:00:00:00:35", true, ProductTypeMode.Switch);
            CountingBasicWizard wizard = new CountingBasicWizard();
            Assert.False(wizard.IsCDP);
            // With no rows Next is refused.
            Assert.False(wizard.MoveNextCommand.CanExecute(null));
            // One DDP row makes the first page valid.
            wizard.BasicConfig.ExecuteList.Add(new ASVExecution_StatusInfo(d.DeviceMAC, d.DeviceIP, d.ModelName, null, true, 2, "1.10"));

            // A static address without the address: the page is valid but the settings are not.
            Assert.True(wizard.MoveNextCommand.CanExecute(null));
            wizard.MoveNextCommand.Execute(null);
            Assert.IsType<BasicGeneralConfigViewModel>(wizard.CurrentPage);

            // Address and mask together clear the settings error; Next then moves on to the
            // summary, the last config page.
            wizard.BasicConfig.DeviceIPv4 = "10.99.0.60";
            wizard.BasicConfig.SubnetMask = "255.255.255.0";
            wizard.MoveNextCommand.Execute(null);
            Assert.IsType<BasicConfigSummaryViewModel>(wizard.CurrentPage);
            Assert.True(wizard.IsOnLastConfigPage);
            // Next from the summary sends once and shows the wait page.
            wizard.MoveNextCommand.Execute(null);
            Assert.IsType<BasicWaitResultViewModel>(wizard.CurrentPage);
            Assert.Equal(1, wizard.Sent);
        }

        [Fact]
        public void BasicWizardShowsTheCDPPagesForCDPDevicesAndChecksTheirSettings()
        {
            DDPDeviceCaches.Single.DeviceList.Clear();
            DDPDeviceInfo ddp = Select("00:AA:00:00:00:31", true, ProductTypeMode.Switch);
            // With a DDP device selected the wizard opens on the DDP settings page.
            Assert.IsType<BasicGeneralConfigViewModel>(new BasicWizardViewModel().CurrentPage);

            // Deselecting it leaves only the non-DDP device selected, which gives the wizard its
            // three CDP pages.
            ddp.IsSelected = false;
            DDPDeviceInfo cdp = Select("00:AA:00:00:00:32", false, ProductTypeMode.Switch);
            BasicWizardViewModel wizard = new BasicWizardViewModel();
            Assert.True(wizard.IsCDP);
            Assert.IsType<CDPBasicGeneralConfigViewModel>(wizard.Pages[0]);
            Assert.IsType<CDPBasicConfigSummaryViewModel>(wizard.Pages[1]);
            Assert.IsType<BasicWaitResultViewModel>(wizard.Pages[2]);

            wizard.BasicConfig.ExecuteList.Add(new ASVExecution_StatusInfo(cdp.DeviceMAC, cdp.DeviceIP, cdp.ModelName, null, false, 0, ""));
            CDPBasicConfigParam settings = wizard.BasicConfig.CDPConfig;
            settings.GroupInterval = "60";
            settings.WebPortNumber = "80";
            settings.DeviceIPv4 = "10.99.0.60";
            settings.SubnetMask = "255.255.255.0";
            // A two-part gateway is invalid, so Next is refused; turning DHCP on accepts the same
            // settings, so the static fields aren't checked under DHCP.
            settings.DefaultGateway = "10.99";
            Assert.False(wizard.MoveNextCommand.CanExecute(null));
            settings.DHCP = true;
            Assert.True(wizard.MoveNextCommand.CanExecute(null));
            settings.DHCP = false;
            settings.DefaultGateway = "10.99.0.1";
            // Back on a static address with a valid gateway, an empty web port alone refuses Next.
            settings.WebPortNumber = "";
            Assert.False(wizard.MoveNextCommand.CanExecute(null));
            settings.WebPortNumber = "80";
            Assert.True(wizard.MoveNextCommand.CanExecute(null));
        }

        [Fact]
        public void ChangeAuthNeedsBothUserNamesAndTheNewPasswordTwice()
        {
            DDPDeviceCaches.Single.DeviceList.Clear();
            ChangeAuthWizardModel wizard = new ChangeAuthWizardModel();
            wizard.BasicConfig.ExecuteList.Add(Row(Select("00:AA:00:00:00:41", true, ProductTypeMode.Switch)));
            wizard.BasicConfig.OldUserName = "admin";
            wizard.BasicConfig.NewUserName = "root";
            wizard.BasicConfig.NewPassword = "secret";
            // The confirmation differs from the new password by one letter.
            wizard.BasicConfig.ConfirmPassword = "secrets";
            Assert.False(wizard.MoveNextCommand.CanExecute(null));
            wizard.BasicConfig.ConfirmPassword = "secret";
            Assert.True(wizard.MoveNextCommand.CanExecute(null));
            // Clearing the old user name refuses Next even with matching passwords.
            wizard.BasicConfig.OldUserName = "";
            Assert.False(wizard.MoveNextCommand.CanExecute(null));
        }

        [Fact]
        public void FileJobsNeedTheServerAndTheirFiles()
        {
            DDPDeviceCaches.Single.DeviceList.Clear();
            DDPDeviceInfo d = Select("00:AA:00:00:00:51", true, ProductTypeMode.Switch);
            FirmwareWizardViewModel wizard = new FirmwareWizardViewModel();
            CommonConfigParam param = wizard.BasicConfig;
            param.ExecuteList.Add(new ReplyStatusInfo(d.DeviceMAC, d.DeviceIP, d.ModelName, null, true, 2, "1.10"));
            // GetTempFileName creates an empty file, so the path names a file that exists.
            string file = System.IO.Path.GetTempFileName();

            param.UseSameFirmware = true;
            param.FileNameOrURL = file;
            // Refused: the file is set but no server address is.
            Assert.False(wizard.MoveNextCommand.CanExecute(null));
            param.ServerIP = MyIPAddress.Parse("10.99.0.1");
            Assert.True(wizard.MoveNextCommand.CanExecute(null));

            // Without the shared firmware each row needs its own file name.
            param.UseSameFirmware = false;
            Assert.False(wizard.MoveNextCommand.CanExecute(null));
            param.ExecuteList.First().FileNameOrURL = file;
            Assert.True(wizard.MoveNextCommand.CanExecute(null));

            param.ConfigType = ConfigTypeMode.ConfigBackup;
            // A backup folder that doesn't exist is refused; the temp folder is accepted.
            param.BackupDirectory = file + ".none";
            Assert.False(wizard.MoveNextCommand.CanExecute(null));
            param.BackupDirectory = System.IO.Path.GetTempPath();
            Assert.True(wizard.MoveNextCommand.CanExecute(null));
            System.IO.File.Delete(file);
        }
    }
}
