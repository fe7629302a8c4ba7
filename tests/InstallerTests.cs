/*
 * Runs the installer's Install step with the stubs folder first on PATH and checks it launched
 * netsh six times, once per expected UDP port, in a fixed order.
 */
using System;
using System.Collections;
using System.IO;
using CustomInstall;
using Xunit;

namespace Tests
{
    public class InstallerTests
    {
        [Fact]
        public void InstallOpensTheSixUdpPortsThroughNetsh()
        {
            string stubs = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs"));
            string log = Path.GetTempFileName();
            string path = Environment.GetEnvironmentVariable("PATH");
            Environment.SetEnvironmentVariable("PATH", stubs + Path.PathSeparator + path);
            Environment.SetEnvironmentVariable("CMD_LOG", log);
            try
            {
                // An empty Hashtable serves as the saved state.
                new CustomInstaller().Install(new Hashtable());
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
                Environment.SetEnvironmentVariable("CMD_LOG", null);
            }

            // Read after PATH is restored; each line is one command the installer launched.
            string[] lines = File.ReadAllLines(log);
            File.Delete(log);
            Assert.Equal(6, lines.Length);
            int[] ports = { 62976, 62992, 64519, 64513, 64515, 69 };
            for (int i = 0; i < ports.Length; i++)
            {
                Assert.Contains("netsh.exe", lines[i]);
                // The port must follow either "localport=" or " udp " and be followed by a space
                // or the line end, so 69 can't match inside a longer number such as 6900.
                Assert.Matches("(localport=| udp )" + ports[i] + "( |$)", lines[i]);
            }
        }
    }
}
