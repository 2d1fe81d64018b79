using System.ComponentModel;

namespace RFID.Utility.VM
{
    /// <summary>
    /// One row of the B03 tag list (EM tags). Its fields are changed from worker threads after the
    /// row is added.
    /// </summary>
    public class B03ListViewItem : INotifyPropertyChanged
    {
        private string _B03ListViewTagWindowData = string.Empty;
        /// <summary>
        /// Tag data (hex) that identifies the tag.
        /// </summary>
        public string B03ListViewTagWindowData
        {
            get => this._B03ListViewTagWindowData;
            set
            {
                if (this._B03ListViewTagWindowData != value)
                {
                    this._B03ListViewTagWindowData = value;
                    this.RaisePropertyChanged("B03ListViewTagWindowData");
                }
            }
        }

        private bool _B03ListViewTagWindowSelCheck;
        /// <summary>
        /// Whether the tag is chosen for the next command.
        /// </summary>
        public bool B03ListViewTagWindowSelCheck
        {
            get => this._B03ListViewTagWindowSelCheck;
            set
            {
                if (this._B03ListViewTagWindowSelCheck != value)
                {
                    this._B03ListViewTagWindowSelCheck = value;
                    this.RaisePropertyChanged("B03ListViewTagWindowSelCheck");
                }
            }
        }

        private bool _B03ListViewTagWindowLights;
        /// <summary>
        /// Whether the tag's LED is flashing.
        /// </summary>
        public bool B03ListViewTagWindowLights
        {
            get => this._B03ListViewTagWindowLights;
            set
            {
                if (this._B03ListViewTagWindowLights != value)
                {
                    this._B03ListViewTagWindowLights = value;
                    this.RaisePropertyChanged("B03ListViewTagWindowLights");
                }
            }
        }

        private string _B03ListViewTagWindowLightsTimes = string.Empty;
        /// <summary>
        /// Seconds left of the LED flash.
        /// </summary>
        public string B03ListViewTagWindowLightsTimes
        {
            get => this._B03ListViewTagWindowLightsTimes;
            set
            {
                if (this._B03ListViewTagWindowLightsTimes != value)
                {
                    this._B03ListViewTagWindowLightsTimes = value;
                    this.RaisePropertyChanged("B03ListViewTagWindowLightsTimes");
                }
            }
        }

        private string _B03ListViewTagWindowStatus = string.Empty;
        /// <summary>
        /// Result of the last command on the tag.
        /// </summary>
        public string B03ListViewTagWindowStatus
        {
            get => this._B03ListViewTagWindowStatus;
            set
            {
                if (this._B03ListViewTagWindowStatus != value)
                {
                    this._B03ListViewTagWindowStatus = value;
                    this.RaisePropertyChanged("B03ListViewTagWindowStatus");
                }
            }
        }

        private string _B03ListViewBattAlarmTemp = string.Empty;
        /// <summary>
        /// Battery alarm and temperature read from the tag.
        /// </summary>
        public string B03ListViewBattAlarmTemp
        {
            get => this._B03ListViewBattAlarmTemp;
            set
            {
                if (this._B03ListViewBattAlarmTemp != value)
                {
                    this._B03ListViewBattAlarmTemp = value;
                    this.RaisePropertyChanged("B03ListViewBattAlarmTemp");
                }
            }
        }

        private string _B03ListViewBattVolt = string.Empty;
        /// <summary>
        /// Battery voltage read from the tag.
        /// </summary>
        public string B03ListViewBattVolt
        {
            get => this._B03ListViewBattVolt;
            set
            {
                if (this._B03ListViewBattVolt != value)
                {
                    this._B03ListViewBattVolt = value;
                    this.RaisePropertyChanged("B03ListViewBattVolt");
                }
            }
        }

        private int _Times;
        /// <summary>
        /// Seconds left of the LED flash, counted down once a second.
        /// </summary>
        public int Times
        {
            get => this._Times;
            set
            {
                if (this._Times != value)
                {
                    this._Times = value;
                    this.RaisePropertyChanged("Times");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The null-conditional invoke makes raising with no subscribers a no-op.
        /// </summary>
        private void RaisePropertyChanged(string prop)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
        }
    }
}
