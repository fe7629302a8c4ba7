/*
 * Holds the settings for one transfer as a mutable value type: the TransferType direction, the
 * local and remote file names, and the host, remote and remote MAC strings. Each setting is a
 * plain get/set property over a private field.
 */
using System;
using System.Net.Sockets;
using System.Management;

namespace TFTPClient
{
    /// <summary>
    /// Because this is a struct, each assignment or argument pass copies every field, so setting a
    /// property on a copy leaves the original unchanged. A default instance has null strings.
    /// </summary>
    public struct TransferOptions
    {
        TransferType _action;
        string _localFilename;
        string _remoteFilename;
        string _host;
        string _remote;
        string _remoteMac;

        public TransferType Action
        {
            get { return _action; }
            set { _action = value; }
        }

        public string LocalFilename
        {
            get { return _localFilename; }
            set { _localFilename = value; }
        }

        public string RemoteFilename
        {
            get { return _remoteFilename; }
            set { _remoteFilename = value; }
        }
        
        public string Host
        {
            get { return _host; }
            set { _host = value; } 
        }

        public string Remote
        {
            get { return _remote; }
            set { _remote = value; }
        }   

        public string RemoteMac
        {
            get { return _remoteMac; }
            set { _remoteMac = value; }
        }
    }
}
