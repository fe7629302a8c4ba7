using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using RennoNor.DNA.Common;
using RennoNor.DNA.DNALib;
using StandInSwitch;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The setting jobs through LibManager, as the dialogs call it, against the stand-in switch's
    /// sample devices (user admin, password admin).
    /// </summary>
    public class CommandTests
    {
        /// <summary>
        /// MACs of the three sample devices; DiscoveryTests shows them as a DDP v1 device, a DDP v2
        /// device and a CDP device.
        /// </summary>
        private const string V1 = "00:11:22:33:44:01";
        private const string V2 = "00:11:22:33:44:02";
        private const string Cdp = "00:11:22:33:44:03";

        [Fact]
        public void BasicSettingsReachDDPv1DDPv2AndCDPDevicesAndTheNextDiscoveryShowsThem()
        {
            using (EngineFixture engine = Start())
            {
                BasicConfigParam v1 = Basic(engine, V1, "10.99.0.14", "core-v1");
                BasicConfigParam v2 = Basic(engine, V2, "10.99.0.15", "core-v2");
                v2.IPv6Address = "fe80::15";
                v1.SpecifyCustomizedDNS = true;
                v2.IPv6Gateway = "fe80::1";
                // The CDP device gets an empty IP and name here, because its settings come from
                // CDPConfig (core-cdp, 60, 8080 are asserted below).
                BasicConfigParam cdp = Basic(engine, Cdp, "", "");
                cdp.CDPConfig = CdpConfig("admin");

                // Five results are awaited: three from the v2 job (see the command list asserted
                // below), and one each from the v1 and CDP jobs.
                List<Execution_Status_Result> results = Results(5, () =>
                {
                    LibManager.mSingle.SendBasicConfig(v1);
                    LibManager.mSingle.SendBasicConfig(v2);
                    LibManager.mSingle.SendBasicConfig(cdp);
                });
                foreach (BasicConfigParam param in new[] { v1, v2, cdp })
                {
                    // Every result is offered to every param, and the asserts then require each
                    // param's row to be finished with all its commands at RectCode 0.
                    results.ForEach(param.ResetExecuteResult);
                    Assert.False(param.ExecuteList[0].IsExecuting);
                    Assert.All(param.ExecuteList[0].ExecuteList, o => Assert.Equal(0, o.RectCode));
                }
                // On the DDP v2 device the job runs as three commands in this order, while the v1
                // and CDP jobs each run as a single SetBasicInformation.
                Assert.Equal(new[] { OPCodeType.SetDeviceInformation, OPCodeType.SetIPV4Address, OPCodeType.SetIPV6Address }, v2.ExecuteList[0].ExecuteList.Select(o => o.Command).ToArray());
                Assert.Equal(OPCodeType.SetBasicInformation, v1.ExecuteList[0].ExecuteList.Single().Command);
                Assert.Equal(OPCodeType.SetBasicInformation, cdp.ExecuteList[0].ExecuteList.Single().Command);

                Assert.Equal("core-v1", Held(engine, V1).SystemName);
                Assert.Equal("10.99.0.15", Held(engine, V2).IP.ToString());
                Assert.Equal("fe80::15", Held(engine, V2).IPv6.ToString());
                // SpecifyCustomizedDNS set to true is stored by the device as 1.
                Assert.Equal(1, Held(engine, V1).SpecifyCustomizedDNS);
                Assert.Equal("fe80::1", Held(engine, V2).IPv6Gateway.ToString());
                Assert.Equal("core-cdp", Held(engine, Cdp).SystemName);
                Assert.Equal(60u, Held(engine, Cdp).GroupTimer);
                Assert.Equal((ushort)8080, Held(engine, Cdp).WebPort);
                // A CDP device answers with its records, which update the list at once.
                Assert.Equal("10.99.0.16", engine.Device(Cdp).DeviceIP.ToString());

                // DDP devices show the new values only after a new discovery round; the SystemName
                // core-v2 sent to v2 is listed as its ProductName.
                Rediscover();
                Assert.True(EngineFixture.WaitFor(() => engine.Device(V1).DeviceIPV4.ToString() == "10.99.0.14"
                    && engine.Device(V2).DeviceIPV4.ToString() == "10.99.0.15" && engine.Device(V2).ProductName == "core-v2"
                    && engine.Device(V2).DeviceIPv6Address.ToString() == "fe80::15"));
            }
        }

        [Fact]
        public void ChangeAuthenticationGivesTheDeviceItsNewIDAndPassword()
        {
            using (EngineFixture engine = Start())
            {
                // The old credentials match the sample devices' admin/admin; otherwise the change
                // would fail authorization as in the next test.
                ChangeAuthentication param = new ChangeAuthentication { OldUserName = "admin", OldPassword = "admin", NewUserName = "root", NewPassword = "s3cret" };
                // ChangeAuthentication holds the row itself, so its command and code are read from
                // ExecuteList[0] directly, not from a nested list.
                param.ExecuteList.Add(Row<Execution_Status_Result>(engine, V2));

                // ChangeAuthWizardModel calls it on a pool thread.
                Execution_Status_Result result = Results(1, () => Task.Run(() => LibManager.mSingle.ChangeAuthentication(param))).Single();
                param.ResetExecuteResult(result);

                Assert.Equal(OPCodeType.ChangeIDAndPassword, param.ExecuteList[0].Command);
                Assert.Equal(0, param.ExecuteList[0].RectCode);
                Assert.False(param.ExecuteList[0].IsExecuting);
                // The device now answers to the new user and password.
                Assert.Equal("root", Held(engine, V2).User);
                Assert.Equal("s3cret", Held(engine, V2).Password);
            }
        }

        [Fact]
        public void AWrongPasswordFailsAuthorizationAndChangesNothing()
        {
            using (EngineFixture engine = Start())
            {
                // SNMP with a wrong password against V2.
                SNMPInfo snmp = new SNMPInfo { SNMPState = 1, UserName = "admin", Password = "wrong" };
                snmp.ExecuteList.Add(Row<Execution_Status_Result>(engine, V2));
                // No DDP credentials are set here; only the CDP row is used, with CDPConfig
                // carrying the wrong password.
                BasicConfigParam basic = new BasicConfigParam { CDPConfig = CdpConfig("wrong") };
                basic.ExecuteList.Add(Row<ASVExecution_StatusInfo>(engine, Cdp));
                // A mixed selection: the DDP pages fill no CDPConfig, so its CDP row gets nothing,
                // even when CDPConfig holds settings the device would take.
                BasicConfigParam mixed = Basic(engine, V1, "10.99.0.14", "core-v1");
                // The V1 row gets the wrong DDP password, while CDPConfig carries the correct one
                // for the added CDP row.
                mixed.Password = "wrong";
                mixed.CDPConfig = CdpConfig("admin");
                mixed.ExecuteList.Add(Row<ASVExecution_StatusInfo>(engine, Cdp));

                // Three results are awaited: SNMP on V2, the CDP row of basic, and the V1 row of
                // mixed; the CDP row of mixed raises none.
                List<Execution_Status_Result> results = Results(3, () =>
                {
                    LibManager.mSingle.SendSNMPConfig(snmp);
                    LibManager.mSingle.SendBasicConfig(basic);
                    LibManager.mSingle.SendBasicConfig(mixed);
                });

                // DDP: failed authorization; CDP: PasswordError, as -4 with the status in Extension.
                Assert.All(results.Where(o => o.IsDDPSupported), o => Assert.Equal(2, o.RectCode));
                // Exactly one result comes from a non-DDP device: basic's CDP row.
                Execution_Status_Result refused = results.Single(o => !o.IsDDPSupported);
                Assert.Equal(-4, refused.RectCode);
                Assert.Equal((ushort)CDPStatusType.PasswordError, refused.Extension);
                // The skipped row ends not executing and is marked CommandError without any result
                // having been raised for it.
                Execution_Status skipped = mixed.ExecuteList[1].ExecuteList.Single();
                Assert.False(skipped.IsExecuting);
                Assert.Equal((ushort)CDPStatusType.CommandError, skipped.Extension);
                // Nothing changed: SNMP stays at 0 and the CDP device keeps its sample name.
                Assert.Equal(0, Held(engine, V2).SNMPState);
                Assert.Equal("switch-cdp", Held(engine, Cdp).SystemName);
            }
        }

        [Fact]
        public void RebootAndResetToFactoryRestartTheDevices()
        {
            using (EngineFixture engine = Start())
            {
                // DelayTime 5 is expected to reach V2, which stores it as RebootDelay.
                RebootParam reboot = new RebootParam { UserName = "admin", Password = "admin", DelayTime = 5 };
                reboot.ExecuteList.Add(Row<Execution_Status_Result>(engine, V1));
                reboot.ExecuteList.Add(Row<Execution_Status_Result>(engine, V2));
                // One result per device, each fed back into the reboot rows.
                Results(2, () => LibManager.mSingle.SendReboot(reboot)).ForEach(reboot.ResetExecuteResult);

                Assert.All(reboot.ExecuteList, o => Assert.Equal(0, o.RectCode));
                Assert.Equal(1, Held(engine, V1).Reboots);
                Assert.Equal(5u, Held(engine, V2).RebootDelay);

                Held(engine, V2).Password = "s3cret";
                RebootParam reset = new RebootParam { UserName = "admin", Password = "s3cret", ResetToFactory = true };
                reset.ExecuteList.Add(Row<Execution_Status_Result>(engine, V2));
                Execution_Status_Result result = Results(1, () => LibManager.mSingle.SendReboot(reset)).Single();

                Assert.Equal(OPCodeType.ResetToFactorySettings, result.Command);
                Assert.Equal(0, result.RectCode);
                Assert.Equal("admin", Held(engine, V2).Password);
                Assert.Equal(2, Held(engine, V2).Reboots);
            }
        }

        [Fact]
        public void SystemTimeIsReadFromOneDeviceAndSetOnAll()
        {
            using (EngineFixture engine = Start())
            {
                Device held = Held(engine, V2);
                // The seeded values are read back through GetSystemTime below.
                held.DateTime = "2024/05/06 07:08";
                held.TimeZone = 33;
                held.NTPEnabled = 1;
                held.NTPServer = "pool.ntp.org";
                SystemTimeResult read = null;
                // The read answers through ShowSystemTimeResultEvent, not the setting-result event
                // that Results listens to. The handler is removed once the answer has arrived.
                ShowSystemTimeResultEventHandler handler = o => read = o;
                LibManager.mSingle.ShowSystemTimeResultEvent += handler;
                LibManager.mSingle.GetSystemTime(engine.Device(V2));
                Assert.True(EngineFixture.WaitFor(() => read != null));
                LibManager.mSingle.ShowSystemTimeResultEvent -= handler;

                Assert.Equal(V2, read.DeviceMAC.ToString());
                Assert.Equal("2024/05/06", read.SystemTime_Info.DateStr);
                // The device holds the time to the minute, so "07:08" comes back as "07:08:00".
                Assert.Equal("07:08:00", read.SystemTime_Info.TimeStr);
                Assert.Equal(33, read.SystemTime_Info.TimeZone);
                Assert.True(read.SystemTime_Info.NTPEnabled);
                Assert.Equal("pool.ntp.org", read.SystemTime_Info.NTPServer);

                SetSystemTimeInfo param = new SetSystemTimeInfo { UserName = "admin", Password = "admin" };
                // Copy carries over the TimeZone and NTP settings read from V2; only the date, the
                // time and the DST fields are changed after it.
                param.SystemTime_Info.Copy(read.SystemTime_Info);
                param.SystemTime_Info.DateStr = "2025/02/03";
                param.SystemTime_Info.TimeStr = "04:05:06";
                param.SystemTime_Info.DaylightSaving = DaylightSavingTime.Enable;
                param.SystemTime_Info.DSTStartMonth = 3;
                param.SystemTime_Info.DSTStartHour = "02";
                param.ExecuteList.Add(Row<Execution_Status_Result>(engine, V1));
                param.ExecuteList.Add(Row<Execution_Status_Result>(engine, V2));
                List<Execution_Status_Result> results = Results(2, () => LibManager.mSingle.SetSystemTime(param));

                Assert.All(results, o => Assert.Equal(OPCodeType.SetSystemDatetime, o.Command));
                Assert.All(results, o => Assert.Equal(0, o.RectCode));
                Device v1 = Held(engine, V1);
                // The seconds "06" are dropped by the device, and V2's time zone 33 and NTP server
                // now also reach V1.
                Assert.Equal("2025/02/03 04:05", v1.DateTime);
                Assert.Equal(33, v1.TimeZone);
                Assert.Equal("pool.ntp.org", v1.NTPServer);
                Assert.Equal(1, v1.DaylightSaving);
                // The month 3 and the hour "02" appear as bytes 0 and 2 of DSTPeriod; the test
                // pins bytes 1 and 3 as 1 and 0.
                Assert.Equal(new byte[] { 3, 1, 2, 0 }, v1.DSTPeriod.Take(4).ToArray());

                Rediscover();
                // After a new discovery round the listed V1 shows the time that was set.
                Assert.True(EngineFixture.WaitFor(() => engine.Device(V1).DateTime == "2025/02/03 04:05"));
            }
        }

        [Fact]
        public void SNMPStateIsReadAndSet()
        {
            using (EngineFixture engine = Start())
            {
                Held(engine, V1).SNMPState = 1;
                Held(engine, V2).SNMPState = 1;
                SNMPViewInfo read = null;
                // The event passes a MAC, and only V2's answer is kept; an answer for any other
                // device leaves read as it was.
                ShowSNMPConfigurationEventHandler handler = (mac, o) => read = mac == V2 ? o : read;
                LibManager.mSingle.ShowSNMPConfigurationEvent += handler;
                LibManager.mSingle.GetSNMPConfig(engine.Device(V2));
                Assert.True(EngineFixture.WaitFor(() => read != null));
                LibManager.mSingle.ShowSNMPConfigurationEvent -= handler;
                Assert.Equal(1, read.SNMPState);

                // SNMP is switched off on both devices, which were set to 1 above.
                SNMPInfo param = new SNMPInfo { SNMPState = 0, UserName = "admin", Password = "admin" };
                param.ExecuteList.Add(Row<Execution_Status_Result>(engine, V1));
                param.ExecuteList.Add(Row<Execution_Status_Result>(engine, V2));
                List<Execution_Status_Result> results = Results(2, () => LibManager.mSingle.SendSNMPConfig(param));

                Assert.All(results, o => Assert.Equal(OPCodeType.SNMPConfiguration, o.Command));
                Assert.All(results, o => Assert.Equal(0, o.RectCode));
                Assert.Equal(0, Held(engine, V1).SNMPState);
                Assert.Equal(0, Held(engine, V2).SNMPState);
            }
        }

        [Fact]
        public void AutoSurveillanceVLANIsReadThenItsMACsAreReplacedAndItIsSet()
        {
            using (EngineFixture engine = Start())
            {
                Device held = Held(engine, V2);
                held.ASVVlanID = 100;
                held.ASVPriority = 5;
                held.ASVState = 1;
                held.ASVPortList = "1-8";
                // A raw user-defined MAC record: two single bytes, the six address bytes, then
                // "cam" in a 20-byte field.
                held.UserDefinedMACs.Add(new PacketWriter().U8(0).U8(2).Bytes(Device.ParseMac("00:AA:BB:CC:DD:EE")).Str("cam", 20).ToArray());
                // The same row is used for reading, deleting and sending, and its ExecuteList
                // collects the send results.
                ASVExecution_StatusInfo row = Row<ASVExecution_StatusInfo>(engine, V2);

                CurrentASVConfiguration asv = null;
                ObservableCollection<UserDefineMAC> macs = null;
                ShowASVConfigurationEventHandler asvHandler = (mac, o) => asv = o;
                ShowUserDefinMACAddressEventHandler macHandler = (mac, o) => macs = o;
                LibManager.mSingle.ShowASVConfigurationEvent += asvHandler;
                LibManager.mSingle.ShowUserDefinMACAddressEvent += macHandler;
                // The two reads on one row answer through two different events, and the test waits
                // for both.
                LibManager.mSingle.GetASVConfig(row);
                LibManager.mSingle.GetUserDefineMAC(row);
                Assert.True(EngineFixture.WaitFor(() => asv != null && macs != null));
                LibManager.mSingle.ShowASVConfigurationEvent -= asvHandler;
                LibManager.mSingle.ShowUserDefinMACAddressEvent -= macHandler;

                // The device's 100, 5 and 1 arrive as the string "100", PriorityMode.p5 and true.
                Assert.Equal("100", asv.SurveillanceVLANID);
                Assert.Equal(PriorityMode.p5, asv.SurveillanceVLANPriority);
                Assert.True(asv.SurveillanceVLANState);
                Assert.Equal("1-8", asv.TagPortlist);
                Assert.Equal("00:AA:BB:CC:DD:EE", macs.Single().UserDefineMACAddress);
                Assert.Equal(UserDefineAddressCategoryMode.VideoEncoder, macs.Single().UserDefineAddressCategory);
                Assert.Equal("cam", macs.Single().DescUserDefine);

                // As the wizard does: the template's MACs are deleted, then the settings are sent.
                Execution_Status_Result deleted = Results(1, () => LibManager.mSingle.DelUserDefineMACList(row.DeviceMAC, row.DeviceIP, row.DDPVersion, row.DDPSubVersion, new DDPAuthentication("admin", "admin"), macs[0])).Single();
                Assert.Equal(OPCodeType.UserDefineMAC, deleted.Command);
                Assert.Empty(held.UserDefinedMACs);

                AutoSurveillanceVLAN param = new AutoSurveillanceVLAN { UserName = "admin", Password = "admin", SurveillanceVLANID = "200", SurveillanceVLANPriority = PriorityMode.p6, SurveillanceVLANState = true, TagPortlist = "1-4" };
                param.UserDefineMACList.Add(new UserDefineMAC { UserDefineMACAddressType = UserDefineMACAddressTypeMode.OUI, UserDefineMACAddress = "00:11:BB", DescUserDefine = "nvr" });
                param.ExecuteList.Add(row);
                // Two results are awaited, SetASVConfiguration and UserDefineMAC, in that order on
                // the row. The empty dictionary is passed as the current configurations.
                Results(2, () => LibManager.mSingle.SendASVConfig(param, new Dictionary<string, CurrentASVConfiguration>())).ForEach(param.ResetExecuteResult);

                Assert.False(row.IsExecuting);
                Assert.Equal(new[] { OPCodeType.SetASVConfiguration, OPCodeType.UserDefineMAC }, row.ExecuteList.Select(o => o.Command).ToArray());
                Assert.All(row.ExecuteList, o => Assert.Equal(0, o.RectCode));
                Assert.Equal(200, held.ASVVlanID);
                Assert.Equal(6, held.ASVPriority);
                Assert.Equal(1, held.ASVState);
                Assert.Equal("1-4", held.ASVPortList);
                // FormatMac from offset 2 reads the address after the two leading bytes, and the
                // OUI "00:11:BB" is stored zero-filled to a full MAC. Byte 0 is 1 for this OUI
                // entry.
                Assert.Equal("00:11:BB:00:00:00", Device.FormatMac(held.UserDefinedMACs.Single(), 2));
                Assert.Equal(1, held.UserDefinedMACs.Single()[0]);
            }
        }

        [Fact]
        public void RebootAndResetTakeTheFormTheDDPVersionAndSubVersionSelect()
        {
            // The 38-byte header, then no body, the authentication (128) or it and DelayTime (132).
            Assert.Equal(38, RebootPacket(false, 1, "1.30").Length);
            // DDP v1 gets no body (38). DDP v2 at sub-version 2.23 gets the 128-byte
            // authentication only, while 2.24 also gets DelayTime (132). A reset on v1 1.10, or on
            // v2 with an empty sub-version, takes 128.
            Assert.Equal(38 + 128, RebootPacket(false, 2, "2.23").Length);
            Assert.Equal(38 + 132, RebootPacket(false, 2, "2.24").Length);
            Assert.Equal(38 + 128, RebootPacket(true, 1, "1.10").Length);
            Assert.Equal(38 + 128, RebootPacket(true, 2, "").Length);
            byte[] reset = RebootPacket(true, 2, "2.30");
            Assert.Equal(38 + 132, reset.Length);
            // The DelayTime of 7 fills the last four bytes, with the most significant byte first.
            Assert.Equal(new byte[] { 0, 0, 0, 7 }, reset.Skip(38 + 128).ToArray());
        }

        [Fact]
        public void AUserDefinedMACIsCheckedAsAMACOrAsAnOUI()
        {
            // An empty Error means the address is accepted, and several errors are joined with ",
            // ", as FF:FF:FF:FF:FF:FF gives both multicast and broadcast. A MAC entry needs six
            // bytes and an OUI entry three.
            Assert.Equal("", MacError(UserDefineMACAddressTypeMode.MAC, "00:11:22:33:44:55"));
            Assert.Equal("InputError_ASVMAC_Multicast", MacError(UserDefineMACAddressTypeMode.MAC, "01:00:5E:00:00:01"));
            Assert.Equal("InputError_ASVMAC_Multicast, InputError_ASVMAC_Broadcast", MacError(UserDefineMACAddressTypeMode.MAC, "FF:FF:FF:FF:FF:FF"));
            Assert.Equal("InputError_ASVMAC", MacError(UserDefineMACAddressTypeMode.MAC, "00:11:22"));
            Assert.Equal("", MacError(UserDefineMACAddressTypeMode.OUI, "00:11:22"));
            Assert.Equal("InputError_ASVMAC_Multicast", MacError(UserDefineMACAddressTypeMode.OUI, "01:00:5E"));
            Assert.Equal("InputError_ASVMAC", MacError(UserDefineMACAddressTypeMode.OUI, "00:11:22:33:44:55"));
        }

        [Fact]
        public void SettingsWithAnInvalidFieldAreNotReadyToSend()
        {
            // With DHCP 0 the octet 300 gives InputError_IP. With DHCP 1 an empty IPv4 passes, but
            // an IPv4 literal in the IPv6 field does not.
            BasicConfigParam basic = new BasicConfigParam { DHCP = 0, DeviceIPv4 = "10.99.0.300", SubnetMask = "255.255.255.0" };
            Assert.Equal("InputError_IP", basic.Error);
            basic.DHCP = 1;
            basic.DeviceIPv4 = "";
            basic.IPv6Address = "10.99.0.1";
            Assert.Equal("InputError_IPv6", basic.Error);
            basic.IPv6Address = "fe80::1";
            Assert.Equal("", basic.Error);

            // VLAN ID 4095 is rejected and 1 accepted, and the ASV Error also includes the errors
            // of its MAC list entries.
            AutoSurveillanceVLAN asv = new AutoSurveillanceVLAN { SurveillanceVLANID = "4095" };
            asv.UserDefineMACList.Add(new UserDefineMAC { UserDefineMACAddress = "00:11" });
            Assert.Equal("InputError_VLANID, InputError_ASVMAC", asv.Error);
            asv.SurveillanceVLANID = "1";
            asv.UserDefineMACList[0].UserDefineMACAddress = "00:11:22:33:44:55";
            Assert.Equal("", asv.Error);
        }

        /// <summary>
        /// The engine with the sample devices, once the DDP ones have told their sub-version.
        /// </summary>
        private static EngineFixture Start()
        {
            EngineFixture engine = new EngineFixture();
            // WaitFor allows 10 s, and the assert fails the test if the devices never appear. A
            // non-empty DDPSubVersion is required because the packet form depends on it (see the
            // reboot packet test).
            Assert.True(EngineFixture.WaitFor(() => engine.Device(Cdp) != null
                && new[] { V1, V2 }.All(o => engine.Device(o) != null && engine.Device(o).DDPSubVersion != "")));
            return engine;
        }

        /// <summary>
        /// A result row for a listed device, as the dialogs make it.
        /// </summary>
        private static T Row<T>(EngineFixture engine, string mac) where T : Execution_Status_Result
        {
            DDPDeviceInfo d = engine.Device(mac);
            // The listed device's seven fields are passed in this order, so T needs a public
            // constructor with that signature; otherwise Activator throws at runtime.
            return (T)Activator.CreateInstance(typeof(T), d.DeviceMAC, d.DeviceIP, d.ModelName, d.SerialNumber, d.IsDDPSupported, d.DDPVersion, d.DDPSubVersion);
        }

        /// <summary>
        /// What the stand-in device holds.
        /// </summary>
        private static Device Held(EngineFixture engine, string mac)
        {
            return engine.Switch.Devices.Single(o => o.MAC == mac);
        }

        /// <summary>
        /// Runs send and returns the first count setting results it raises.
        /// </summary>
        private static List<Execution_Status_Result> Results(int count, Action send)
        {
            List<Execution_Status_Result> results = new List<Execution_Status_Result>();
            // Results arrive on engine threads, so the list is touched only under its lock.
            ShowSettingResultHandler handler = o => { lock (results) results.Add(o); };
            // The handler is subscribed before send runs, so a fast result is not lost. It is
            // removed in finally, so a failed wait leaves nothing attached to the singleton for
            // later tests.
            LibManager.mSingle.ShowSettingResultEvent += handler;
            try
            {
                send();
                // Waits for at least count results. The copy can hold more if extra results arrive
                // before it is taken, and the tests that use Single expect exactly one.
                Assert.True(EngineFixture.WaitFor(() => { lock (results) return results.Count >= count; }));
                lock (results)
                    return results.ToList();
            }
            finally
            {
                LibManager.mSingle.ShowSettingResultEvent -= handler;
            }
        }

        /// <summary>
        /// The next discovery round, at once.
        /// </summary>
        private static void Rediscover()
        {
            // Stop then Start on the Discovery singleton begins a new round without waiting for
            // the next scheduled one.
            Discovery.Single.Stop();
            Discovery.Single.Start();
        }

        private static BasicConfigParam Basic(EngineFixture engine, string mac, string ip, string name)
        {
            // Admin credentials and one ASVExecution_StatusInfo row for the given device; callers
            // add further settings or rows.
            BasicConfigParam param = new BasicConfigParam { UserName = "admin", Password = "admin", SystemName = name, DeviceIPv4 = ip, SubnetMask = "255.255.255.0", DefaultGateway = "10.99.0.1" };
            param.ExecuteList.Add(Row<ASVExecution_StatusInfo>(engine, mac));
            return param;
        }

        private static CDPBasicConfigParam CdpConfig(string password)
        {
            // These values are what the basic settings test checks on the CDP device: core-cdp,
            // GroupTimer 60, WebPort 8080, IP 10.99.0.16.
            return new CDPBasicConfigParam { DeviceIPv4 = "10.99.0.16", SubnetMask = "255.255.255.0", DefaultGateway = "10.99.0.1", ProductName = "StandIn Switch CDP",
                SystemName = "core-cdp", Location = "rack 9", Password = password, GroupInterval = "60", WebPortNumber = "8080" };
        }

        private static byte[] RebootPacket(bool reset, ushort ddpVersion, string subVersion)
        {
            ushort sequence;
            // Only the versions vary, and the MAC, IP and empty model and serial are fixed. No
            // engine is needed since LibManager.RebootPacket is static, and the sequence is
            // discarded.
            Execution_Status_Result row = new Execution_Status_Result(MacAddress.Parse(V2), MyIPAddress.Parse("10.99.0.12"), "", "", true, ddpVersion, subVersion);
            return LibManager.RebootPacket(new RebootParam { ResetToFactory = reset, DelayTime = 7 }, row, out sequence);
        }

        private static string MacError(UserDefineMACAddressTypeMode type, string address)
        {
            // The Error text of a single UserDefineMAC entry.
            return new UserDefineMAC { UserDefineMACAddressType = type, UserDefineMACAddress = address }.Error;
        }
    }
}
