namespace RennoNor.DNA.Component
{
    /// <summary>
    /// One unit of a stack and its number of ports, from a GetDevicePortNumber reply.
    /// </summary>
    public class PortEntry
    {
        public byte UnitIdentifier;
        public byte PortNumber;
    }
}
