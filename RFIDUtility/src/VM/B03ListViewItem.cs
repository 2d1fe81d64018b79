namespace RFID.Utility.VM
{
    /// <summary>
    /// One row of the B03 tag list (EM tags). Its fields are changed from worker threads after the
    /// row is added.
    /// </summary>
    public class B03ListViewItem : Notifier
    {
        private string _B03ListViewTagWindowData = string.Empty;
        /// <summary>
        /// Tag data (hex) that identifies the tag.
        /// </summary>
        public string B03ListViewTagWindowData
        {
            get => this._B03ListViewTagWindowData;
            set => this.SetProperty(ref this._B03ListViewTagWindowData, value);
        }

        private bool _B03ListViewTagWindowSelCheck;
        /// <summary>
        /// Whether the tag is chosen for the next command.
        /// </summary>
        public bool B03ListViewTagWindowSelCheck
        {
            get => this._B03ListViewTagWindowSelCheck;
            set => this.SetProperty(ref this._B03ListViewTagWindowSelCheck, value);
        }

        private bool _B03ListViewTagWindowLights;
        /// <summary>
        /// Whether the tag's LED is flashing.
        /// </summary>
        public bool B03ListViewTagWindowLights
        {
            get => this._B03ListViewTagWindowLights;
            set => this.SetProperty(ref this._B03ListViewTagWindowLights, value);
        }

        private string _B03ListViewTagWindowLightsTimes = string.Empty;
        /// <summary>
        /// Seconds left of the LED flash.
        /// </summary>
        public string B03ListViewTagWindowLightsTimes
        {
            get => this._B03ListViewTagWindowLightsTimes;
            set => this.SetProperty(ref this._B03ListViewTagWindowLightsTimes, value);
        }

        private string _B03ListViewTagWindowStatus = string.Empty;
        /// <summary>
        /// Result of the last command on the tag.
        /// </summary>
        public string B03ListViewTagWindowStatus
        {
            get => this._B03ListViewTagWindowStatus;
            set => this.SetProperty(ref this._B03ListViewTagWindowStatus, value);
        }

        private string _B03ListViewBattAlarmTemp = string.Empty;
        /// <summary>
        /// Battery alarm and temperature read from the tag.
        /// </summary>
        public string B03ListViewBattAlarmTemp
        {
            get => this._B03ListViewBattAlarmTemp;
            set => this.SetProperty(ref this._B03ListViewBattAlarmTemp, value);
        }

        private string _B03ListViewBattVolt = string.Empty;
        /// <summary>
        /// Battery voltage read from the tag.
        /// </summary>
        public string B03ListViewBattVolt
        {
            get => this._B03ListViewBattVolt;
            set => this.SetProperty(ref this._B03ListViewBattVolt, value);
        }

        private int _Times;
        /// <summary>
        /// Seconds left of the LED flash, counted down once a second.
        /// </summary>
        public int Times
        {
            get => this._Times;
            set => this.SetProperty(ref this._Times, value);
        }
    }
}
