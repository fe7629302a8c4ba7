// Stand-in for three real switches on a network, run alone: "mono StandInSwitch.exe" inside a
// private network namespace starts a DDP v1, a DDP v2 and a CDP device and prints each request.
using System;
using System.Net;
using System.Threading;

namespace StandInSwitch
{
    public static class Program
    {
        /// <summary>
        /// Runs until Enter, Ctrl+C or a signal; with no console input, until a signal.
        /// </summary>
        public static int Main(string[] args)
        {
            using (Switch sw = new Switch())
            {
                sw.Log = Console.Out;
                sw.Devices.AddRange(SampleDevices());
                sw.Start();
                Console.WriteLine("Stand-in switch: DDP on UDP {0} (IPv6 {1}), CDP on UDP {2}.",
                    Switch.DdpPort, sw.IPv6Listening ? "too" : "not available", Switch.CdpPort);
                foreach (Device device in sw.Devices)
                {
                    Console.WriteLine("  " + device);
                }
                Console.WriteLine("Press Enter to stop.");

                ManualResetEvent done = new ManualResetEvent(false);
                Console.CancelKeyPress += (sender, e) =>
                {
                    e.Cancel = true;
                    done.Set();
                };
                Thread input = new Thread(() =>
                {
                    if (Console.ReadLine() != null)
                    {
                        done.Set();
                    }
                });
                input.IsBackground = true;
                input.Start();
                done.WaitOne();
            }
            return 0;
        }

        /// <summary>
        /// One DDP v1, one DDP v2 and one CDP device at 10.99.0.11 to 10.99.0.13, user admin,
        /// password admin.
        /// </summary>
        public static Device[] SampleDevices()
        {
            Device v1 = new Device
            {
                Kind = DeviceKind.DDPv1,
                MAC = "00:11:22:33:44:01",
                IP = IPAddress.Parse("10.99.0.11"),
                Gateway = IPAddress.Parse("10.99.0.1"),
                BrandName = "StandIn",
                ProductName = "StandIn Switch V1",
                ModelName = "SI-1008",
                SystemName = "switch-v1",
                SerialNumber = "SN-V1-0001",
                FirmwareVersion = "1.00.01",
                HardwareVersion = "A1",
                DDPSubVersion = "1.10"
            };
            v1.PortEntries.Add(new PortEntry(1, 8));

            Device v2 = new Device
            {
                Kind = DeviceKind.DDPv2,
                MAC = "00:11:22:33:44:02",
                IP = IPAddress.Parse("10.99.0.12"),
                Gateway = IPAddress.Parse("10.99.0.1"),
                IPv6 = IPAddress.Parse("fe80::211:22ff:fe33:4402"),
                ProductName = "StandIn Switch V2",
                ProductCategory = "Switch",
                ModelName = "SI-2028",
                SystemName = "switch-v2",
                Location = "rack 2",
                SerialNumber = "SN-V2-0002",
                FirmwareVersion = "2.30.05",
                HardwareVersion = "B2",
                DDPSubVersion = "2.30"
            };
            v2.PortEntries.Add(new PortEntry(1, 24));
            v2.PortEntries.Add(new PortEntry(2, 4));

            Device cdp = new Device
            {
                Kind = DeviceKind.CDP,
                MAC = "00:11:22:33:44:03",
                IP = IPAddress.Parse("10.99.0.13"),
                Gateway = IPAddress.Parse("10.99.0.1"),
                ProductName = "StandIn Switch CDP",
                ModelName = "SI-3010",
                SystemName = "switch-cdp",
                Location = "rack 3",
                SerialNumber = "SN-C-0003",
                FirmwareVersion = "3.01.00",
                HardwareVersion = "C1",
                GroupTimer = 30
            };
            cdp.PortEntries.Add(new PortEntry(1, 10));

            return new[] { v1, v2, cdp };
        }
    }
}
