using System.ComponentModel;

namespace RFID.Utility.VM
{
    /// <summary>
    /// One row of the B02 record list: a tag seen by the inventory and how often it was seen.
    /// Count and percentage change after the row is added.
    /// </summary>
    public class B02ListViewItem : INotifyPropertyChanged
    {
        private string _B02PC;
        /// <summary>
        /// Protocol control word (hex).
        /// </summary>
        public string B02PC
        {
            get => this._B02PC;
            set
            {
                if (this._B02PC != value)
                {
                    this._B02PC = value;
                    this.RaisePropertyChanged("B02PC");
                }
            }
        }

        private string _B02EPC;
        /// <summary>
        /// EPC (hex).
        /// </summary>
        public string B02EPC
        {
            get => this._B02EPC;
            set
            {
                if (this._B02EPC != value)
                {
                    this._B02EPC = value;
                    this.RaisePropertyChanged("B02EPC");
                }
            }
        }

        private string _B02CRC16;
        /// <summary>
        /// CRC16 (hex), followed by " x" when it does not check.
        /// </summary>
        public string B02CRC16
        {
            get => this._B02CRC16;
            set
            {
                if (this._B02CRC16 != value)
                {
                    this._B02CRC16 = value;
                    this.RaisePropertyChanged("B02CRC16");
                }
            }
        }

        private string _B02Read;
        /// <summary>
        /// Data read with the tag (UR / QR).
        /// </summary>
        public string B02Read
        {
            get => this._B02Read;
            set
            {
                if (this._B02Read != value)
                {
                    this._B02Read = value;
                    this.RaisePropertyChanged("B02Read");
                }
            }
        }

        private string _B02Count;
        /// <summary>
        /// How many times the tag was seen.
        /// </summary>
        public string B02Count
        {
            get => this._B02Count;
            set
            {
                if (this._B02Count != value)
                {
                    this._B02Count = value;
                    this.RaisePropertyChanged("B02Count");
                }
            }
        }

        private string _B02Percentage;
        /// <summary>
        /// Count as a percentage of the runs.
        /// </summary>
        public string B02Percentage
        {
            get => this._B02Percentage;
            set
            {
                if (this._B02Percentage != value)
                {
                    this._B02Percentage = value;
                    this.RaisePropertyChanged("B02Percentage");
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
