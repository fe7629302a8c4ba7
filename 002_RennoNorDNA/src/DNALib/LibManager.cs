using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using RennoNor.DNA.Common;
using TFTPClient;

namespace RennoNor.DNA.DNALib
{
    /// <summary>
    /// The engine's front: starts and stops the servers, sends the jobs' commands and raises their
    /// results. Events are raised on pool threads.
    /// </summary>
    public partial class LibManager
    {
        private static LibManager m_single;
        public static LibManager mSingle
        {
            get
            {
                if (m_single == null)
                    m_single = new LibManager();
                return m_single;
            }
        }

        public event ShowSettingResultHandler ShowSettingResultEvent;
        public event ShowCommonConfigResultHandler ShowCommonConfigResultEvent;
        public event ShowSNMPConfigurationEventHandler ShowSNMPConfigurationEvent;
        public event ShowSystemTimeResultEventHandler ShowSystemTimeResultEvent;
        public event ShowASVConfigurationEventHandler ShowASVConfigurationEvent;
        public event ShowUserDefinMACAddressEventHandler ShowUserDefinMACAddressEvent;

        /// <summary>
        /// Starts DDPServer, CDPServer and Discovery, which sends its first round at once.
        /// </summary>
        public void Start()
        {
            DDPServer.Single.Start();
            CDPServer.Single.Start();
            Discovery.Single.Start();
        }

        /// <summary>
        /// Stops discovery and the TFTP server, and stops and frees both servers' threads and
        /// sockets.
        /// </summary>
        public void Free()
        {
            Discovery.Single.Stop();
            Transfer.Single.Stop();
            DDPServer.Single.Free();
            CDPServer.Single.Free();
        }

        internal void RaiseSettingResult(Execution_Status_Result result)
        {
            ShowSettingResultHandler handler = ShowSettingResultEvent;
            if (handler != null)
                handler(result);
        }

        internal void RaiseCommonConfigResult(ReplyStatusInfo result)
        {
            ShowCommonConfigResultHandler handler = ShowCommonConfigResultEvent;
            if (handler != null)
                handler(result);
        }

        internal void RaiseSNMPConfiguration(string mac, SNMPViewInfo snmp)
        {
            ShowSNMPConfigurationEventHandler handler = ShowSNMPConfigurationEvent;
            if (handler != null)
                handler(mac, snmp);
        }

        internal void RaiseSystemTimeResult(SystemTimeResult result)
        {
            ShowSystemTimeResultEventHandler handler = ShowSystemTimeResultEvent;
            if (handler != null)
                handler(result);
        }

        internal void RaiseASVConfiguration(string mac, CurrentASVConfiguration asv)
        {
            ShowASVConfigurationEventHandler handler = ShowASVConfigurationEvent;
            if (handler != null)
                handler(mac, asv);
        }

        internal void RaiseUserDefinMACAddress(string mac, ObservableCollection<UserDefineMAC> list)
        {
            ShowUserDefinMACAddressEventHandler handler = ShowUserDefinMACAddressEvent;
            if (handler != null)
                handler(mac, list);
        }

        /// <summary>
        /// The rows of CDP devices that were asked to upgrade, by MAC, until they accept or refuse.
        /// </summary>
        private Dictionary<string, ReplyStatusInfo> cdpUpgrades = new Dictionary<string, ReplyStatusInfo>();

        /// <summary>
        /// A CDP device answered FW_UPDATE_REQUEST: on FW_UPDATE_ACCEPT with no error the image
        /// (staged under Utility.GetFirmwares()) is put to the device with the TFTP client;
        /// either way the row's outcome is raised.
        /// </summary>
        internal void PutCDPFirmware(CDPHeader header, IPAddress address)
        {
            ReplyStatusInfo row;
            lock (cdpUpgrades)
            {
                if (!cdpUpgrades.TryGetValue(header.DeviceMAC.ToString(), out row))
                    return;
                cdpUpgrades.Remove(header.DeviceMAC.ToString());
            }
            ReplyStatusInfo result = new ReplyStatusInfo(row.DeviceMAC, row.DeviceIP, row.ModelName, row.SerialNumber, false, 0, "");
            result.Command = OPCodeType.FirmwareUpgrade;
            result.IsExecuting = ExecutionStatusMode.IsCompleted;
            if (header.Status != CDPStatusType.NoError)
            {
                result.RectCode = (int)header.Status;
                result.ReplyStatus = ReplyStatusMode.Fail;
                RaiseCommonConfigResult(result);
                return;
            }
            string fileName = Path.GetFileName(row.FileNameOrURL);
            TFTPSession session = new TFTPSession(new TransferOptions()
            {
                Action = TransferType.Put,
                LocalFilename = Path.Combine(Utility.GetFirmwares(), fileName),
                RemoteFilename = fileName,
                Host = address.ToString()
            });
            if (session.Put())
            {
                result.ReplyStatus = ReplyStatusMode.Success;
            }
            else
            {
                result.RectCode = -4;
                result.ReplyStatus = ReplyStatusMode.Fail;
                result.FailReason = session.LastError;
            }
            RaiseCommonConfigResult(result);
        }
    }
}
