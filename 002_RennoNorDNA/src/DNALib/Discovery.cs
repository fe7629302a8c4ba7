/*
 * Sends discovery packets on a repeating timer: each tick builds DDP version 1 and version 2
 * headers sent over IPv4, a version 2 IPv6 header, and a CDP header, and hands each serialized
 * header to its server singleton. Start creates the timer only when none exists; Stop shuts it
 * down so Start can create a new one.
 */
using System;  
using System.Net.Sockets;
using System.Threading;
using System.Windows;

namespace RennoNor.DNA.DNALib
{
    public class Discovery
    {
        private static Discovery m_single = null;
        /// <summary>
        /// The instance is created on first access.
        /// </summary>
        public static Discovery Single
        {
            get
            {
                if (m_single == null)
                    m_single = new Discovery();

                return m_single;
            }
        }

        private Timer m_discoverTimer = null;
        private void DiscoverFrecuencyly(object state)
        {
            ///DDP Discover
            DDPHeader oHeader = OperateHeader.CreateDiscoveryV1Header();
            DDPServer.Single.SendDiscoverData(oHeader.ToBytes());

            DDPHeader oHeader_v2 = OperateHeader.CreateDiscoveryV2Header();
            DDPServer.Single.SendDiscoverData(oHeader_v2.ToBytes());

            DDPHeader oHeader_v2V6 = OperateHeader.CreateDiscoveryV2IPV6Header();
            DDPServer.Single.SendDiscoverDataV6(oHeader_v2V6.ToBytes());

            ///CDP Discover
            CDPHeader cdpHeader = CDPOPerateHeader.CreateDiscoveryHeader();
            byte[] cdpPackage = cdpHeader.ToBytes();
            CDPServer.Single.SendData(cdpPackage);
        }

        public void Start()
        {
            if (m_discoverTimer == null)
            {
                // A due time of 0 runs the first discovery at once, then every 60000 ms (one
                // minute).
                m_discoverTimer = new Timer(new TimerCallback(DiscoverFrecuencyly), null, 0 , 60000);
            }
        }

        public void Stop()
        {
            if (m_discoverTimer != null)
            {
                // Change(-1, -1) stops further callbacks before disposal; clearing the field lets
                // a later Start create a fresh timer.
                m_discoverTimer.Change(-1, -1);
                m_discoverTimer.Dispose();
                m_discoverTimer = null;
            }
        }
    }
}
