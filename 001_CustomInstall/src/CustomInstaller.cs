/*
 * Registers an installer component that, during setup, adds inbound UDP port rules to the Windows
 * Firewall before the base install step runs. Install calls OpenPort, which picks a netsh syntax
 * from the operating system's major version and hands off to one of two methods that open the same
 * six ports. Each of those methods reuses one Process object, starting cmd.exe once per netsh
 * command and waiting for it to finish, so the rules are added strictly one after another. The
 * components container is created by the constructor and released in Dispose.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.Security.Permissions;
using System.Diagnostics;

namespace CustomInstall
{
    /// <summary>
    /// RunInstaller(true) lets installer tools such as InstallUtil find this class and call its
    /// Install override when the assembly is installed.
    /// </summary>
    [RunInstaller(true)]
    public class CustomInstaller : Installer
    {
        /// <summary>
        /// Filled by InitializeComponent; nothing is added to the container here, but Dispose still
        /// releases it.
        /// </summary>
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            // Managed resources are released only on an explicit dispose, and the null check
            // covers an instance whose container was never created.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        public CustomInstaller()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The firewall rules are added before base.Install runs, and no netsh exit code is read,
        /// so a failing netsh command does not stop the rest of the installation.
        /// </summary>
        public override void Install(System.Collections.IDictionary stateSaver)
        {
            OpenPort();

            base.Install(stateSaver);
        }

        private void OpenPort() 
        {
            // Major version 5 covers Windows 2000, XP and Server 2003; Vista and later report 6 or
            // more, so Windows 7, which reports 6.1, takes the else branch.
            int mVersion = Environment.OSVersion.Version.Major;

            if (mVersion <= 5)
            {
                OpenWinXP();
            }
            else
            {
                OpenWin7();
            }

        }
        private void OpenWinXP()
        {
            // One Process instance is reused: Arguments is replaced and Start called again for
            // each command, which works because WaitForExit has returned for the previous run.
            System.Diagnostics.Process mProcess = new System.Diagnostics.Process();

            mProcess.StartInfo.FileName = "cmd.exe";
            // UseShellExecute must be false for the stream redirection and CreateNoWindow settings
            // to take effect.
            mProcess.StartInfo.UseShellExecute = false;
            mProcess.StartInfo.RedirectStandardInput = true;
            mProcess.StartInfo.RedirectStandardOutput = true;
            mProcess.StartInfo.RedirectStandardError = true;
            mProcess.StartInfo.CreateNoWindow = true;
            // Uses the legacy netsh firewall context; each command opens one UDP port under the
            // name DNA.
            String Operation = "netsh.exe  firewall add portopening udp 62976 DNA";
            // cmd /c runs the single command and then exits, so WaitForExit returns once netsh has
            // finished.
            mProcess.StartInfo.Arguments = "/c" + Operation;
            mProcess.Start();
            mProcess.WaitForExit();
            Operation = "netsh.exe  firewall add portopening udp 62992 DNA";
            mProcess.StartInfo.Arguments = "/c" + Operation;
            mProcess.Start();
            mProcess.WaitForExit();
            Operation = "netsh.exe  firewall add portopening udp 64519 DNA";
            mProcess.StartInfo.Arguments = "/c" + Operation;
            mProcess.Start();
            mProcess.WaitForExit();
            Operation = "netsh.exe  firewall add portopening udp 64513 DNA";
            mProcess.StartInfo.Arguments = "/c" + Operation;
            mProcess.Start();
            mProcess.WaitForExit();
            Operation = "netsh.exe  firewall add portopening udp 64515 DNA";
            mProcess.StartInfo.Arguments = "/c" + Operation;
            mProcess.Start();
            mProcess.WaitForExit();
            Operation = "netsh.exe  firewall add portopening udp 69 DNA";
            mProcess.StartInfo.Arguments = "/c" + Operation;
            mProcess.Start();
            mProcess.WaitForExit();
            try
            {
                mProcess.StandardInput.Write("exit");
            }
            catch (System.IO.IOException)
            {
                // cmd.exe /c has already exited and closed its input.
            }
            // Releases the handle and redirected streams left from the last started command.
            mProcess.Dispose();
            return;
        }

        private void OpenWin7()
        {
            System.Diagnostics.Process mProcess = new System.Diagnostics.Process();

            mProcess.StartInfo.FileName = "cmd.exe";
            mProcess.StartInfo.UseShellExecute = false;
            mProcess.StartInfo.RedirectStandardInput = true;
            mProcess.StartInfo.RedirectStandardOutput = true;
            mProcess.StartInfo.RedirectStandardError = true;
            mProcess.StartInfo.CreateNoWindow = true;
            // Uses the advfirewall context available from Vista on; each rule allows inbound
            // traffic on one local UDP port under its own rule name.
            string Operation = "netsh.exe advfirewall firewall add rule name=\"Allow DNA port for DDP Server\" dir=in protocol=udp localport=62976 action=allow";
            mProcess.StartInfo.Arguments = "/c" + Operation;
            mProcess.Start();
            mProcess.WaitForExit();
            Operation = "netsh.exe advfirewall firewall add rule name=\"Allow DNA port for DDP Client\" dir=in protocol=udp localport=62992 action=allow";
            mProcess.StartInfo.Arguments = "/c" + Operation;
            mProcess.Start();
            mProcess.WaitForExit();
            Operation = "netsh.exe advfirewall firewall add rule name=\"Allow DNA port for CDP Server\" dir=in protocol=udp localport=64519 action=allow";
            mProcess.StartInfo.Arguments = "/c" + Operation;
            mProcess.Start();
            mProcess.WaitForExit();
            Operation = "netsh.exe advfirewall firewall add rule name=\"Allow DNA port for CDP Server\" dir=in protocol=udp localport=64513 action=allow";
            mProcess.StartInfo.Arguments = "/c" + Operation;
            mProcess.Start();
            mProcess.WaitForExit();
            Operation = "netsh.exe advfirewall firewall add rule name=\"Allow DNA port for CDP Client\" dir=in protocol=udp localport=64515 action=allow";
            mProcess.StartInfo.Arguments = "/c" + Operation;
            mProcess.Start();
            mProcess.WaitForExit();
            Operation = "netsh.exe advfirewall firewall add rule name=\"Allow DNA port for TFTP Server\" dir=in protocol=udp localport=69 action=allow";
            mProcess.StartInfo.Arguments = "/c" + Operation;
            mProcess.Start();
            mProcess.WaitForExit();
            try
            {
                mProcess.StandardInput.Write("exit");
            }
            catch (System.IO.IOException)
            {
                // cmd.exe /c has already exited and closed its input.
            }
            mProcess.Dispose();
            return;
        }
    }
}
