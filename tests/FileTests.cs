/*
 * Runs the engine's firmware upgrade, configuration backup and configuration restore jobs end to
 * end against the sample devices. It checks both the bytes that reach each device or the backup
 * folder and the result rows the engine reports. The constructor fills the DDP devices'
 * configurations and subscribes to two process-wide events, which Dispose removes before stopping
 * the engine; xUnit builds a fresh instance for each test. Each test calls Start first, sends a
 * job through LibManager, then polls with EngineFixture.WaitFor until the expected results are in.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using CodePlex.JPMikkers.TFTP;
using RennoNor.DNA.Common;
using RennoNor.DNA.DNALib;
using RennoNor.DNA.ViewModel;
using StandInSwitch;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The file jobs (firmware upgrade, configuration backup and restore) between the engine, its
    /// TFTP server and the stand-in devices (DDP v1 10.99.0.11, DDP v2 10.99.0.12, CDP 10.99.0.13).
    /// </summary>
    public class FileTests : IDisposable
    {
        /// <summary>
        /// The tests address the devices by index: 0 is the DDP v1 device, 1 the DDP v2 device and
        /// 2 the CDP device.
        /// </summary>
        private readonly Device[] devices = Program.SampleDevices();
        /// <summary>
        /// Every result the engine reports, in arrival order; added under a lock by OnResult and
        /// looked up per device by Result.
        /// </summary>
        private readonly List<ReplyStatusInfo> results = new List<ReplyStatusInfo>();
        /// <summary>
        /// Every transfer event from the TFTP server, kept so a test can check which address
        /// fetched how many bytes.
        /// </summary>
        private readonly List<TFTPTransferingEventArgs> transfers = new List<TFTPTransferingEventArgs>();
        private EngineFixture engine;
        /// <summary>
        /// What the test does with each result after it is kept (the dialog's part).
        /// </summary>
        private Action<ReplyStatusInfo> then = r => { };

        public FileTests()
        {
            // Only DDP devices get a configuration: the line "hostname <system name>" repeated 60
            // times, so backups can be compared byte for byte.
            foreach (Device device in devices.Where(d => d.Kind != DeviceKind.CDP))
            {
                device.Configuration = Encoding.ASCII.GetBytes(string.Concat(Enumerable.Repeat("hostname " + device.SystemName + "\n", 60)));
            }
            // Both events live on shared singletons, so these handlers must come off in Dispose or
            // a later test's events would also land in this instance's lists.
            LibManager.mSingle.ShowCommonConfigResultEvent += OnResult;
            Transfer.Single.OnTransfer += OnTransfer;
        }

        public void Dispose()
        {
            LibManager.mSingle.ShowCommonConfigResultEvent -= OnResult;
            Transfer.Single.OnTransfer -= OnTransfer;
            // The engine is created in Start, so every test has to call Start before it ends.
            engine.Dispose();
        }

        private void OnResult(ReplyStatusInfo result)
        {
            // The lock covers only the add; then runs after it is released, so a handler that
            // sends the next request never holds the list.
            lock (results)
                results.Add(result);
            then(result);
        }

        private void OnTransfer(object sender, TFTPTransferingEventArgs e)
        {
            lock (transfers)
                transfers.Add(e);
        }

        /// <summary>
        /// Starts the engine and its TFTP server at root, waits for the devices and gives their rows.
        /// </summary>
        private CommonConfigParam Start(ConfigTypeMode type, string root, params Device[] rows)
        {
            // The engine and its devices start here; the constructor only prepared the device
            // data.
            engine = new EngineFixture(devices);
            Transfer.Single.StartTFTP(false);
            Transfer.Single.ResetRootPath(root);
            // Waits until every requested device is known to the engine and online, since a device
            // not yet discovered would give a null row below.
            Assert.True(EngineFixture.WaitFor(() => rows.All(d => engine.Device(d.MAC) != null && engine.Device(d.MAC).IsOnline)));
            CommonConfigParam param = new CommonConfigParam() { ConfigType = type, ServerIP = IPAddress.Parse("10.99.0.1"), UserName = "admin", Password = "admin" };
            // Rows keep the order of the devices passed in, which the backup test relies on when
            // it reads results by index.
            foreach (DDPDeviceInfo d in rows.Select(o => engine.Device(o.MAC)))
            {
                param.ExecuteList.Add(new ReplyStatusInfo(d.DeviceMAC, d.DeviceIP, d.ModelName, d.SerialNumber, d.IsDDPSupported, d.DDPVersion, d.DDPSubVersion));
            }
            return param;
        }

        private ReplyStatusInfo Result(Device device)
        {
            // Single throws unless exactly one result has this MAC, so a missing or duplicated
            // result fails the test here.
            lock (results)
                return results.Single(r => r.DeviceMAC.ToString() == device.MAC);
        }

        private static string Staged(string name, byte[] content)
        {
            // Files are staged in the folder Utility.GetFirmwares gives; null content deletes any
            // file there instead, so the returned path then names a file that doesn't exist.
            string path = Path.Combine(Utility.GetFirmwares(), name);
            if (content == null)
                File.Delete(path);
            else
                File.WriteAllBytes(path, content);
            return path;
        }

        [Fact]
        public void FirmwareUpgradeDDPDeviceFetchesTheImageAndCDPDeviceIsPutIt()
        {
            // Byte values run 0 to 255 and wrap, giving a 1300-byte image; at TFTP's default
            // 512-byte block that is two full blocks and a 276-byte last one.
            byte[] image = Enumerable.Range(0, 1300).Select(i => (byte)i).ToArray();
            CommonConfigParam param = Start(ConfigTypeMode.FirmwareUpdate, "", devices[1], devices[2]);
            param.UseSameFirmware = true;
            param.FileNameOrURL = Staged("fw.bin", image);
            // Each row carries its own file name besides the param's; with UseSameFirmware both
            // point at the same staged path.
            foreach (ReplyStatusInfo row in param.ExecuteList)
                row.FileNameOrURL = param.FileNameOrURL;

            LibManager.mSingle.SendFirmwareUpgrade(param);

            // Two results alone are not enough: the wait also requires the CDP device to hold an
            // image before the bytes are compared.
            Assert.True(EngineFixture.WaitFor(() => results.Count == 2 && devices[2].Firmware != null));
            Assert.Equal(image, devices[1].Firmware);
            Assert.Equal(image, devices[2].Firmware);
            foreach (Device device in new[] { devices[1], devices[2] })
            {
                ReplyStatusInfo result = Result(device);
                Assert.Equal(OPCodeType.FirmwareUpgrade, result.Command);
                Assert.Equal(0, result.RectCode);
                Assert.Equal(ReplyStatusMode.Success, result.ReplyStatus);
                Assert.Equal(ExecutionStatusMode.IsCompleted, result.IsExecuting);
            }
            // The DDP device's fetch is what the TFTP server reports, with the device's address.
            lock (transfers)
                Assert.Contains(transfers, t => t.Remoting.ToString() == "10.99.0.12" && t.TransfersBytes == 1300 && t.TotalTransferBytes == 1300);
        }

        [Fact]
        public void ConfigBackupAsksOneDeviceAfterAnotherThenClearsTheARPTable()
        {
            // A new random folder per run, since the test later requires it to hold exactly the
            // two backup files.
            string directory = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(directory);
            string stubs = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs"));
            string log = Path.GetTempFileName();
            string path = Environment.GetEnvironmentVariable("PATH");
            // Prepending the stubs folder makes programs started by name resolve there first;
            // CMD_LOG names the file the assertions read the command line from. Both settings are
            // process-wide, hence the restore in finally.
            Environment.SetEnvironmentVariable("PATH", stubs + Path.PathSeparator + path);
            Environment.SetEnvironmentVariable("CMD_LOG", log);
            try
            {
                CommonConfigParam param = Start(ConfigTypeMode.ConfigBackup, directory, devices[0], devices[2], devices[1]);
                param.BackupDirectory = directory;
                // With BackupName_MAC each file is named after the device's MAC with dashes plus
                // .cfg, as the checks below expect.
                param.NameRule = BackupNameRuleMode.BackupName_MAC;
                int sentAtFirstResult = -1;
                // As ConfigBackupDialog does: the result into its row, then the next device.
                then = r =>
                {
                    // Counted once, at the first result: the distinct sequence numbers sent with
                    // that opcode so far. It must be 1, showing the next device is asked only
                    // after a reply.
                    if (sentAtFirstResult < 0)
                        sentAtFirstResult = engine.Switch.Received.Where(q => q.OPCode == 0x101).Select(q => q.Sequence).Distinct().Count();
                    param.ResetExecuteResult(r);
                    // While any row is still NotExecuting the next request goes out; after the
                    // last one the job ends by clearing the ARP table.
                    if (param.ExecuteList.Any(o => o.IsExecuting == ExecutionStatusMode.NotExecuting))
                        LibManager.mSingle.SendCommonConfig(param);
                    else
                        LibManager.mSingle.ClearARPTable();
                };

                // Only the first request is sent here; the handler above sends each following one.
                LibManager.mSingle.SendCommonConfig(param);

                // A filled log means the ARP clear ran, the handler's final step.
                Assert.True(EngineFixture.WaitFor(() => File.Exists(log) && File.ReadAllText(log) != ""));
                Assert.Equal("/c arp -d *", File.ReadAllText(log).Trim());
                Assert.Equal(1, sentAtFirstResult);
                // Each DDP device's configuration must reach its file unchanged.
                Assert.Equal(devices[0].Configuration, File.ReadAllBytes(Path.Combine(directory, "00-11-22-33-44-01.cfg")));
                Assert.Equal(devices[1].Configuration, File.ReadAllBytes(Path.Combine(directory, "00-11-22-33-44-02.cfg")));
                // Exactly two files: the CDP row produced none.
                Assert.Equal(2, Directory.GetFiles(directory).Length);
                Assert.All(param.ExecuteList, o => Assert.Equal(ExecutionStatusMode.IsCompleted, o.IsExecuting));
                // Rows were given as devices 0, 2, 1, so ExecuteList[1] is the CDP device and
                // ExecuteList[2] is devices[1].
                Assert.Equal(ReplyStatusMode.Success, param.ExecuteList[0].ReplyStatus);
                Assert.Equal(ReplyStatusMode.Success, param.ExecuteList[2].ReplyStatus);
                Assert.Equal(OPCodeType.ConfigurationBackup, Result(devices[1]).Command);
                // The CDP device has no configuration backup.
                Assert.Equal(3, param.ExecuteList[1].RectCode);
                Assert.Equal(ReplyStatusMode.Fail, param.ExecuteList[1].ReplyStatus);
            }
            finally
            {
                // Restored even when an assertion fails, so PATH and CMD_LOG don't leak into later
                // tests in the same process.
                Environment.SetEnvironmentVariable("PATH", path);
                Environment.SetEnvironmentVariable("CMD_LOG", null);
                File.Delete(log);
                Directory.Delete(directory, true);
            }
        }

        [Fact]
        public void ConfigRenewEachDeviceFetchesItsOwnFile()
        {
            byte[] v1 = Encoding.ASCII.GetBytes("hostname restored-v1\n");
            byte[] v2 = Encoding.ASCII.GetBytes(string.Concat(Enumerable.Repeat("hostname restored-v2\n", 50)));
            // Two files of one name from two folders, staged by the wizard as DNA.exe does.
            FirmwareWizardViewModel wizard = new FirmwareWizardViewModel();
            // The wizard's BasicConfig is given the same job settings as the rows Start built, so
            // it sends what the rows describe.
            CommonConfigParam param = Start(ConfigTypeMode.ConfigRenew, "", devices[0], devices[1]);
            wizard.BasicConfig.ConfigType = param.ConfigType;
            wizard.BasicConfig.ServerIP = param.ServerIP;
            wizard.BasicConfig.UserName = param.UserName;
            wizard.BasicConfig.Password = param.Password;
            byte[][] contents = { v1, v2 };
            for (int i = 0; i < 2; i++)
            {
                string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
                // Both rows name a file called sw.cfg, each in its own new folder; a device
                // receiving the other's file would fail the checks below.
                param.ExecuteList[i].FileNameOrURL = Path.Combine(folder, "sw.cfg");
                File.WriteAllBytes(param.ExecuteList[i].FileNameOrURL, contents[i]);
                wizard.BasicConfig.ExecuteList.Add(param.ExecuteList[i]);
            }

            // Sends the job as the wizard's last step does.
            wizard.OnRequestSendParam();

            Assert.True(EngineFixture.WaitFor(() => results.Count == 2));
            Assert.Equal(v1, devices[0].Configuration);
            Assert.Equal(v2, devices[1].Configuration);
            foreach (Device device in new[] { devices[0], devices[1] })
            {
                Assert.Equal(OPCodeType.ConfigurationUpgrade, Result(device).Command);
                Assert.Equal(ReplyStatusMode.Success, Result(device).ReplyStatus);
            }
        }

        [Fact]
        public void AMissingImageAndARefusedCDPUpgradeFailTheirRows()
        {
            // The CDP device's password no longer matches the admin password Start sends, so its
            // upgrade is refused.
            devices[2].Password = "other";
            CommonConfigParam param = Start(ConfigTypeMode.FirmwareUpdate, "", devices[1], devices[2]);
            param.UseSameFirmware = true;
            // Null deletes any staged file, so the DDP device is pointed at a path that doesn't
            // exist.
            param.FileNameOrURL = Staged("missing.bin", null);
            foreach (ReplyStatusInfo row in param.ExecuteList)
                row.FileNameOrURL = param.FileNameOrURL;

            LibManager.mSingle.SendFirmwareUpgrade(param);

            Assert.True(EngineFixture.WaitFor(() => results.Count == 2));
            ReplyStatusInfo ddp = Result(devices[1]);
            // The DDP failure comes back as RectCode 1 with its reason text, while the CDP failure
            // carries the CDP status code for a password error.
            Assert.Equal(1, ddp.RectCode);
            Assert.Equal(ReplyStatusMode.Fail, ddp.ReplyStatus);
            Assert.Equal("File not found", ddp.FailReason);
            ReplyStatusInfo cdp = Result(devices[2]);
            Assert.Equal((int)CDPStatusType.PasswordError, cdp.RectCode);
            Assert.Equal(ReplyStatusMode.Fail, cdp.ReplyStatus);
            // Neither device received any firmware.
            Assert.Null(devices[1].Firmware);
            Assert.Null(devices[2].Firmware);
        }
    }
}
