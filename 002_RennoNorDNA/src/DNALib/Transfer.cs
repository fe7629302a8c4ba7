using System;
using System.Net;
using System.Net.Sockets;
using CodePlex.JPMikkers.TFTP;

namespace RennoNor.DNA.DNALib
{
    /// <summary>
    /// The TFTP server on UDP port 69: devices read firmware and configuration files from the
    /// root path and write configuration backups into it.
    /// </summary>
    public class Transfer
    {
        private static Transfer m_single = null;
        /// <summary>
        /// The lazy creation has no lock, so only one thread should touch it first.
        /// </summary>
        public static Transfer Single
        {
            get
            {
                if (m_single == null)
                    m_single = new Transfer();

                return m_single;
            }
        }

        private readonly object m_lock = new object();
        private TFTPServer m_server = null;
        private string m_rootPath = null;

        /// <summary>
        /// Raised on the transfer's own thread, after each block.
        /// </summary>
        public event EventHandler<TFTPTransferingEventArgs> OnTransfer;

        private Transfer()
        {
        }

        /// <summary>
        /// Starts the server on IPv6Any or IPAddress.Any. A server already running for that family
        /// is kept; one for the other family is stopped first. If port 69 cannot be bound the
        /// server stays stopped.
        /// </summary>
        public void StartTFTP(bool ipv6)
        {
            lock (m_lock)
            {
                AddressFamily family = ipv6 ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork;
                if (m_server != null && m_server.IsRunning && m_server.EndPoint.AddressFamily == family)
                    return;

                StopServer();
                if (m_rootPath == null)
                    m_rootPath = RennoNor.DNA.Common.Utility.GetFirmwares();

                TFTPServer server = new TFTPServer(new IPEndPoint(ipv6 ? IPAddress.IPv6Any : IPAddress.Any, 69));
                server.RootPath = m_rootPath;
                server.OnTransfer += server_OnTransfer;
                try
                {
                    server.Start();
                    m_server = server;
                }
                catch (SocketException)
                {
                    server.OnTransfer -= server_OnTransfer;
                }
            }
        }

        /// <summary>
        /// Sets the folder files are served from and stored in; "" or null means
        /// Utility.GetFirmwares(). Applies to the next request.
        /// </summary>
        public void ResetRootPath(string path)
        {
            lock (m_lock)
            {
                m_rootPath = string.IsNullOrEmpty(path) ? RennoNor.DNA.Common.Utility.GetFirmwares() : path;
                if (m_server != null)
                    m_server.RootPath = m_rootPath;
            }
        }

        /// <summary>
        /// Stops the server and its transfers; StartTFTP starts it again.
        /// </summary>
        public void Stop()
        {
            lock (m_lock)
            {
                StopServer();
            }
        }

        private void StopServer()
        {
            if (m_server == null)
                return;
            m_server.OnTransfer -= server_OnTransfer;
            m_server.Stop();
            m_server = null;
        }

        private void server_OnTransfer(object sender, TFTPTransferingEventArgs e)
        {
            EventHandler<TFTPTransferingEventArgs> handler = OnTransfer;
            if (handler != null)
                handler(this, e);
        }
    }
}
