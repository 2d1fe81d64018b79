namespace RFID.Utility.VM
{
    /// <summary>
    /// One row of the B04 tag list: a tag and its read counts per antenna, which change after the
    /// row is added.
    /// </summary>
    public class B04ListViewItem : Notifier
    {
        private string _TagValue = string.Empty;
        /// <summary>
        /// Tag reply line that identifies the tag.
        /// </summary>
        public string TagValue
        {
            get => this._TagValue;
            set => this.SetProperty(ref this._TagValue, value);
        }

        private string _A1Count = string.Empty;
        /// <summary>
        /// How many times antenna 1 saw the tag.
        /// </summary>
        public string A1Count
        {
            get => this._A1Count;
            set => this.SetProperty(ref this._A1Count, value);
        }

        private string _A2Count = string.Empty;
        /// <summary>
        /// How many times antenna 2 saw the tag.
        /// </summary>
        public string A2Count
        {
            get => this._A2Count;
            set => this.SetProperty(ref this._A2Count, value);
        }

        private string _A3Count = string.Empty;
        /// <summary>
        /// How many times antenna 3 saw the tag.
        /// </summary>
        public string A3Count
        {
            get => this._A3Count;
            set => this.SetProperty(ref this._A3Count, value);
        }

        private string _A4Count = string.Empty;
        /// <summary>
        /// How many times antenna 4 saw the tag.
        /// </summary>
        public string A4Count
        {
            get => this._A4Count;
            set => this.SetProperty(ref this._A4Count, value);
        }

        private string _A5Count = string.Empty;
        /// <summary>
        /// How many times antenna 5 saw the tag.
        /// </summary>
        public string A5Count
        {
            get => this._A5Count;
            set => this.SetProperty(ref this._A5Count, value);
        }

        private string _A6Count = string.Empty;
        /// <summary>
        /// How many times antenna 6 saw the tag.
        /// </summary>
        public string A6Count
        {
            get => this._A6Count;
            set => this.SetProperty(ref this._A6Count, value);
        }

        private string _A7Count = string.Empty;
        /// <summary>
        /// How many times antenna 7 saw the tag.
        /// </summary>
        public string A7Count
        {
            get => this._A7Count;
            set => this.SetProperty(ref this._A7Count, value);
        }

        private string _A8Count = string.Empty;
        /// <summary>
        /// How many times antenna 8 saw the tag.
        /// </summary>
        public string A8Count
        {
            get => this._A8Count;
            set => this.SetProperty(ref this._A8Count, value);
        }

        private string _A1RR = string.Empty;
        /// <summary>
        /// Read count of antenna 1 as written to the summary log.
        /// </summary>
        public string A1RR
        {
            get => this._A1RR;
            set => this.SetProperty(ref this._A1RR, value);
        }

        private string _A2RR = string.Empty;
        /// <summary>
        /// Read count of antenna 2 as written to the summary log.
        /// </summary>
        public string A2RR
        {
            get => this._A2RR;
            set => this.SetProperty(ref this._A2RR, value);
        }

        private string _A3RR = string.Empty;
        /// <summary>
        /// Read count of antenna 3 as written to the summary log.
        /// </summary>
        public string A3RR
        {
            get => this._A3RR;
            set => this.SetProperty(ref this._A3RR, value);
        }

        private string _A4RR = string.Empty;
        /// <summary>
        /// Read count of antenna 4 as written to the summary log.
        /// </summary>
        public string A4RR
        {
            get => this._A4RR;
            set => this.SetProperty(ref this._A4RR, value);
        }

        private string _A5RR = string.Empty;
        /// <summary>
        /// Read count of antenna 5 as written to the summary log.
        /// </summary>
        public string A5RR
        {
            get => this._A5RR;
            set => this.SetProperty(ref this._A5RR, value);
        }

        private string _A6RR = string.Empty;
        /// <summary>
        /// Read count of antenna 6 as written to the summary log.
        /// </summary>
        public string A6RR
        {
            get => this._A6RR;
            set => this.SetProperty(ref this._A6RR, value);
        }

        private string _A7RR = string.Empty;
        /// <summary>
        /// Read count of antenna 7 as written to the summary log.
        /// </summary>
        public string A7RR
        {
            get => this._A7RR;
            set => this.SetProperty(ref this._A7RR, value);
        }

        private string _A8RR = string.Empty;
        /// <summary>
        /// Read count of antenna 8 as written to the summary log.
        /// </summary>
        public string A8RR
        {
            get => this._A8RR;
            set => this.SetProperty(ref this._A8RR, value);
        }
    }
}
