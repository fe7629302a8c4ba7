using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using RennoNor.DNA.Common;
using RennoNor.DNA.DNALib;
using StandInSwitch;
using Xunit;
using StandIn = StandInSwitch.Switch;

// The engine is made of singletons: the tests that start it run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// The engine as DNA.exe starts it, and the stand-in switch, inside the test namespace.
    /// </summary>
    public class EngineFixture : IDisposable
    {
        public StandIn Switch;

        public EngineFixture(params Device[] devices)
        {
            // Cleared so that devices listed by an earlier test cannot satisfy this test's waits.
            DDPDeviceCaches.Single.DeviceList.Clear();
            Switch = new StandIn();
            // With no devices given, the sample devices are used.
            Switch.Devices.AddRange(devices.Length > 0 ? devices : Program.SampleDevices());
            // The switch starts before the engine, so it is listening when the engine begins
            // discovery.
            Switch.Start();
            LibManager.mSingle.Start();
        }

        /// <summary>
        /// Waits up to timeoutMs for condition; false when it never held.
        /// </summary>
        public static bool WaitFor(Func<bool> condition, int timeoutMs = 10000)
        {
            Stopwatch watch = Stopwatch.StartNew();
            // The condition is checked before any sleep, so a condition that already holds returns
            // true at once. Otherwise it is polled every 100 ms, e.g. about 20 checks for a 2000
            // ms timeout, and the result can come up to one sleep late.
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > timeoutMs)
                    return false;
                Thread.Sleep(100);
            }
            return true;
        }

        public DDPDeviceInfo Device(string mac)
        {
            // Tests treat null as not yet listed.
            return DDPDeviceCaches.Single.GetOneDevice(mac);
        }

        public void Dispose()
        {
            // The engine is freed before the switch is disposed.
            LibManager.mSingle.Free();
            Switch.Dispose();
        }
    }

    public class DiscoveryTests
    {
        [Fact]
        public void DiscoveryFindsDDPv1DDPv2AndCDPDevicesAndCompletesThem()
        {
            using (EngineFixture engine = new EngineFixture())
            {
                // PortNumber is part of the wait, not only a non-null entry, so the asserts below
                // see the completed DDP records.
                Assert.True(EngineFixture.WaitFor(() =>
                    engine.Device("00:11:22:33:44:01") != null && engine.Device("00:11:22:33:44:01").IsOnline && engine.Device("00:11:22:33:44:01").PortNumber != ""
                    && engine.Device("00:11:22:33:44:02") != null && engine.Device("00:11:22:33:44:02").IsOnline && engine.Device("00:11:22:33:44:02").PortNumber != ""
                    && engine.Device("00:11:22:33:44:03") != null));

                DDPDeviceInfo v1 = engine.Device("00:11:22:33:44:01");
                Assert.True(v1.IsDDPSupported);
                Assert.Equal(1, v1.DDPVersion);
                Assert.Equal("SI-1008", v1.ModelName);
                Assert.Equal("10.99.0.11", v1.DeviceIP.ToString());
                Assert.Equal("1.00.01", v1.FWVersion);
                Assert.Equal("8", v1.PortNumber);
                Assert.Equal("1.10", v1.DDPSubVersion);
                Assert.True(v1.OptionFunction.IsSupport(OPCodeType.GetDevicePortNumber));
                Assert.True(v1.OptionFunction.IsSupportReboot);

                DDPDeviceInfo v2 = engine.Device("00:11:22:33:44:02");
                Assert.Equal(2, v2.DDPVersion);
                Assert.Equal("StandIn Switch V2", v2.ModelName);
                Assert.Equal("Switch", v2.ProductCategory);
                Assert.Equal("SN-V2-0002", v2.SerialNumber);
                Assert.Equal("B2", v2.HardwareVersion);
                Assert.Equal("10.99.0.12", v2.DeviceIPV4.ToString());
                Assert.Equal("fe80::211:22ff:fe33:4402", v2.DeviceIPv6Address.ToString());
                Assert.Equal("28", v2.PortNumber);
                Assert.Equal("2.30", v2.DDPSubVersion);

                DDPDeviceInfo cdp = engine.Device("00:11:22:33:44:03");
                Assert.False(cdp.IsDDPSupported);
                Assert.True(cdp.IsOnline);
                Assert.Equal("StandIn Switch CDP", cdp.ModelName);
                Assert.Equal("switch-cdp", cdp.ProductName);
                Assert.Equal("10.99.0.13", cdp.DeviceIP.ToString());
                Assert.Equal("3.01.00", cdp.FWVersion);

                // Each request kind reached the switch: DDP v1, DDP v2 over IPv4 and IPv6, CDP.
                Assert.Contains(engine.Switch.Received, r => r.Protocol == "DDP" && r.OPCode == 0xA1 && r.Version == 1);
                Assert.Contains(engine.Switch.Received, r => r.Protocol == "DDP" && r.OPCode == 0xA1 && r.Version == 2 && r.Identifier == 0xFDFD);
                Assert.Contains(engine.Switch.Received, r => r.Protocol == "DDP" && r.OPCode == 0xA1 && r.Identifier == 0x0DFD);
                Assert.Contains(engine.Switch.Received, r => r.Protocol == "CDP" && r.OPCode == 0x01);
            }
        }

        [Fact]
        public void APacketThatIsNotDDPHasNoHeader()
        {
            int offset = 0;
            // A 37-byte buffer is shorter than the 38-byte header.
            Assert.Null(DDPHeader.GetDDPHeader(new byte[37], ref offset));
            byte[] packet = OperateHeader.CreateDiscoveryV2Header().ToBytes();
            // A changed first byte makes an otherwise valid discovery header unreadable.
            packet[0] = 0x12;
            Assert.Null(DDPHeader.GetDDPHeader(packet, ref offset));
            // A rejected packet leaves the offset where it was.
            Assert.Equal(0, offset);
        }

        [Fact]
        public void AnAddressOrPortThatCannotBeBoundIsLeftOutAndTheRestWork()
        {
            Device device = Program.SampleDevices()[1];
            using (Bind(IPAddress.Parse("10.99.0.2"), Contast.DDPServerPort))
            using (Bind(IPAddress.Any, Contast.CDPServerMultiCastPort))
            using (EngineFixture engine = new EngineFixture(device))
            {
                Assert.True(EngineFixture.WaitFor(() => engine.Device(device.MAC) != null));
                // No socket is kept on an address the engine does not use (fd99::1, a global
                // IPv6 address), nor on the CDP broadcast port when the multicast port is taken.
                Bind(IPAddress.Parse("fd99::1"), Contast.DDPServerPort).Close();
                Bind(IPAddress.Any, Contast.CDPServerBroadCastPort).Close();
            }
        }

        /// <summary>
        /// A UDP socket that shares its port with no other (Mono lets sockets share by default).
        /// </summary>
        private static Socket Bind(IPAddress address, int port)
        {
            Socket socket = new Socket(address.AddressFamily, SocketType.Dgram, ProtocolType.Udp);
            // ReuseAddress false makes a second bind on the same address and port fail.
            socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, false);
            socket.Bind(new IPEndPoint(address, port));
            return socket;
        }

        [Fact]
        public void CdpRecordsAreReadWithinTheirDeclaredLength()
        {
            List<byte> packet = new List<byte>();
            // The unknown id 99 is skipped, and the zero-length IPAddress record leaves IPAddress
            // null.
            Utility.AppendBytes("abc", 99, ref packet);
            Utility.AppendBytes("sw-1", (ushort)ParameterIdType.ProductName, ref packet);
            Utility.AppendBytes(new byte[0], (ushort)ParameterIdType.IPAddress, ref packet);
            CDPDataInformation info = CDPDataInformation.Parse(packet.ToArray(), 0);
            Assert.Equal("sw-1", info.ProductName);
            Assert.Null(info.IPAddress);

            packet.Clear();
            // A GroupTimer record only two bytes long parses as 0, since the value is not read
            // past the record's declared length.
            Utility.AppendBytes((ushort)60, (ushort)ParameterIdType.GroupTimer, ref packet);
            Assert.Equal(0u, CDPDataInformation.Parse(packet.ToArray(), 0).GroupTimer);
        }

        [Fact]
        public void AReplyWhoseSequenceWasNeverSentIsIgnored()
        {
            Device device = Program.SampleDevices()[1];
            using (EngineFixture engine = new EngineFixture(device))
            {
                Assert.True(EngineFixture.WaitFor(() => engine.Device(device.MAC) != null && engine.Device(device.MAC).DDPSubVersion == "2.30"));
                DDPDeviceInfo info = engine.Device(device.MAC);
                // The header is built here and not by a request the engine sent, so its sequence
                // matches none the engine has sent; the body is "9.99" in 16 bytes after the
                // header.
                DDPHeader reply = OperateHeader.CreateCommonHeader(info.DeviceMAC, info.DeviceIP, 2, OPCodeType.GetDDPInformation, 16);
                reply.Identifier = IdentifierType.IPv4Reply;
                reply.RetCode = RetCodeType.ReplySuccessful;
                byte[] packet = new byte[reply.Lenght + 16];
                reply.ToBytes().CopyTo(packet, 0);
                System.Text.Encoding.ASCII.GetBytes("9.99").CopyTo(packet, reply.Lenght);
                using (UdpClient client = new UdpClient(new IPEndPoint(IPAddress.Parse("10.99.0.2"), 0)))
                {
                    client.Send(packet, packet.Length, new IPEndPoint(IPAddress.Parse("10.99.0.1"), Contast.DDPServerPort));
                }
                Thread.Sleep(1500);
                Assert.Equal("2.30", info.DDPSubVersion);
            }
        }

        [Fact]
        public void ACommandWithNoReplyIsResentTwiceThenGivenUp()
        {
            // A single CDP device means no DDP device answers, and the MAC below belongs to no
            // device.
            using (EngineFixture engine = new EngineFixture(new Device[] { new Device() { Kind = DeviceKind.CDP, MAC = "00:11:22:33:44:09" } }))
            {
                MacAddress nobody = MacAddress.Parse("00:11:22:33:44:99");
                DDPHeader query = OperateHeader.CreateCommonHeader(nobody, MyIPAddress.Parse("10.99.0.16"), 2, OPCodeType.GetDDPInformation, 0);
                // SendData keeps the query in SendRecord under its sequence until the engine gives
                // it up.
                DDPServer.Single.SendData(query.ToBytes(), query.Sequence, MyIPAddress.Parse("10.99.0.16"));
                // Counted from one of the tool's two addresses: it sends from each.
                Func<int> sent = () => engine.Switch.Received.Count(r => r.Protocol == "DDP" && r.Sequence == query.Sequence && r.From.Address.ToString() == "10.99.0.1");

                Assert.True(EngineFixture.WaitFor(() => sent() >= 1, 2000));
                Thread.Sleep(5000);
                Assert.Equal(1, sent());
                Assert.True(EngineFixture.WaitFor(() => sent() == 3, 20000));
                Assert.Contains(DDPServer.Single.SendRecord, r => r.Sequence == query.Sequence);
                Assert.True(EngineFixture.WaitFor(() => sent() == 4, 12000));
                Thread.Sleep(200);
                Assert.DoesNotContain(DDPServer.Single.SendRecord, r => r.Sequence == query.Sequence);
            }
        }
    }
}
