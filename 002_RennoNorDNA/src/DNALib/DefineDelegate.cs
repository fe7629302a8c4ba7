/*
 * Declares delegate signatures for handing received datagrams to workers and for reporting device
 * configuration, bind failures and command results to listeners, most of them keyed by a MAC
 * string.
 */
using System.Collections.Generic;
using System.Net;
using RennoNor.DNA.Common;
using System.Collections.ObjectModel;

namespace RennoNor.DNA.DNALib
{
    /// <summary>
    /// Define thread task
    /// </summary>
    public delegate void ThreadTask(KeyValuePair<IPEndPoint, byte[]> info);

    public delegate void ShowSNMPConfigurationEventHandler(string mac, SNMPViewInfo snmp);

    public delegate void ShowASVConfigurationEventHandler(string mac, CurrentASVConfiguration asv);

    /// <summary>
    /// Show user define address
    /// </summary>
    /// <param name="mac">Mac address</param>
    /// <param name="obj">User defined MAC object</param>
    public delegate void ShowUserDefinMACAddressEventHandler(string mac, ObservableCollection<UserDefineMAC> obj);


    /// <summary>
    /// Has the same shape as ThreadTask: the sender's endpoint paired with the raw received bytes.
    /// </summary>
    public delegate void ReceiveDataEventHandler(KeyValuePair<IPEndPoint, byte[]> info);
    /// <summary>
    /// Bind failures are reported here as port strings, whereas PortBindErrorEventHandler takes
    /// integers.
    /// </summary>
    public delegate void ShowUDPBindErrorEventHnadler(List<string> portList);
    public delegate void PortBindErrorEventHandler(List<int> portlist);

    public delegate void ShowSystemTimeResultEventHandler(SystemTimeResult reult);

    public delegate void ShowSettingResultHandler(Execution_Status_Result result);

    public delegate void ShowCommonConfigResultHandler(ReplyStatusInfo result);
}
