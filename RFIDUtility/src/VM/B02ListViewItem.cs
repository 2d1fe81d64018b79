namespace RFID.Utility.VM
{
    /// <summary>
    /// One row of the B02 record list: a tag seen by the inventory and how often it was seen.
    /// Count and percentage change after the row is added.
    /// </summary>
    public class B02ListViewItem : Notifier
    {
        private string _B02PC;
        /// <summary>
        /// Protocol control word (hex).
        /// </summary>
        public string B02PC
        {
            get => this._B02PC;
            set => this.SetProperty(ref this._B02PC, value);
        }

        private string _B02EPC;
        /// <summary>
        /// EPC (hex).
        /// </summary>
        public string B02EPC
        {
            get => this._B02EPC;
            set => this.SetProperty(ref this._B02EPC, value);
        }

        private string _B02CRC16;
        /// <summary>
        /// CRC16 (hex), followed by " x" when it does not check.
        /// </summary>
        public string B02CRC16
        {
            get => this._B02CRC16;
            set => this.SetProperty(ref this._B02CRC16, value);
        }

        private string _B02Read;
        /// <summary>
        /// Data read with the tag (UR / QR).
        /// </summary>
        public string B02Read
        {
            get => this._B02Read;
            set => this.SetProperty(ref this._B02Read, value);
        }

        private string _B02Count;
        /// <summary>
        /// How many times the tag was seen.
        /// </summary>
        public string B02Count
        {
            get => this._B02Count;
            set => this.SetProperty(ref this._B02Count, value);
        }

        private string _B02Percentage;
        /// <summary>
        /// Count as a percentage of the runs.
        /// </summary>
        public string B02Percentage
        {
            get => this._B02Percentage;
            set => this.SetProperty(ref this._B02Percentage, value);
        }
    }
}
