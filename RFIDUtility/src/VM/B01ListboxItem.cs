using System.Windows.Media;

namespace RFID.Utility.VM
{
    /// <summary>
    /// One line of the B01 message log: a header (time stamp and TX / RX) and the data, each with
    /// its colour. A line is filled before it is added and not changed afterwards.
    /// </summary>
    public class B01ListboxItem
    {
        /// <summary>
        /// Time stamp and direction, e.g. "24/01/31 9:05:01.123 [TX] - "; empty for follow-up lines.
        /// </summary>
        public string Handler { get; set; }

        /// <summary>
        /// The data sent or received, with CR / LF shown as text.
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// Colour of Handler.
        /// </summary>
        public Brush HandlerColor { get; set; }

        /// <summary>
        /// Colour of Content.
        /// </summary>
        public Brush ContentColor { get; set; }
    }
}
