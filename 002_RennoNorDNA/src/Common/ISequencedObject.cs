namespace RennoNor.DNA.Common
{
    /// <summary>
    /// Object carrying a sequence number
    /// </summary>
    public interface ISequencedObject
    {
        /// <summary>
        /// Both get and set are required, so an implementer's number can be assigned after the
        /// object is built.
        /// </summary>
        int SequenceNumber { get; set; }
    }
}
