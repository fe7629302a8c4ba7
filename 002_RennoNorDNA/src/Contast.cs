/// <summary>
/// Shared UDP ports and multicast addresses for the DDP and CDP code; ff02::1 is the IPv6 all-nodes
/// link-local group.
/// </summary>
public class Contast
{
    public const int DDPServerPort = 62992;
    public const int DDPClientPort = 62976;

    public const int CDPServerMultiCastPort = 64519;
    public const int CDPServerBroadCastPort = 64513;
    public const string CDPMultiCastAddress = "239.255.255.100";
    public const int CDPClientPort = 64515;

    public const string DDPIPV6MultiCastAddress = "ff02::1";

}
