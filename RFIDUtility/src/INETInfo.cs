namespace RFID.Utility
{
    /// <summary>
    /// Address of the network link: what the connect dialog starts with, and what it keeps after
    /// a network link is opened, so the next dialog shows it again.
    /// </summary>
    public class INETInfo
    {
        /// <summary>
        /// IP address of the reader, as the user typed it.
        /// </summary>
        public string IP { get; set; } = string.Empty;

        /// <summary>
        /// TCP port of the reader, as the user typed it.
        /// </summary>
        public string Port { get; set; } = string.Empty;
    }
}
