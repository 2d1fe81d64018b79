using System.ComponentModel;

namespace RFID.Utility.VM
{
    /// <summary>
    /// One row of the B04 tag list: a tag and its read counts per antenna, which change after the
    /// row is added.
    /// </summary>
    public class B04ListViewItem : INotifyPropertyChanged
    {
        private string _TagValue = string.Empty;
        /// <summary>
        /// Tag reply line that identifies the tag.
        /// </summary>
        public string TagValue
        {
            get => this._TagValue;
            set
            {
                if (this._TagValue != value)
                {
                    this._TagValue = value;
                    this.RaisePropertyChanged("TagValue");
                }
            }
        }

        private string _A1Count = string.Empty;
        /// <summary>
        /// How many times antenna 1 saw the tag.
        /// </summary>
        public string A1Count
        {
            get => this._A1Count;
            set
            {
                if (this._A1Count != value)
                {
                    this._A1Count = value;
                    this.RaisePropertyChanged("A1Count");
                }
            }
        }

        private string _A2Count = string.Empty;
        /// <summary>
        /// How many times antenna 2 saw the tag.
        /// </summary>
        public string A2Count
        {
            get => this._A2Count;
            set
            {
                if (this._A2Count != value)
                {
                    this._A2Count = value;
                    this.RaisePropertyChanged("A2Count");
                }
            }
        }

        private string _A3Count = string.Empty;
        /// <summary>
        /// How many times antenna 3 saw the tag.
        /// </summary>
        public string A3Count
        {
            get => this._A3Count;
            set
            {
                if (this._A3Count != value)
                {
                    this._A3Count = value;
                    this.RaisePropertyChanged("A3Count");
                }
            }
        }

        private string _A4Count = string.Empty;
        /// <summary>
        /// How many times antenna 4 saw the tag.
        /// </summary>
        public string A4Count
        {
            get => this._A4Count;
            set
            {
                if (this._A4Count != value)
                {
                    this._A4Count = value;
                    this.RaisePropertyChanged("A4Count");
                }
            }
        }

        private string _A5Count = string.Empty;
        /// <summary>
        /// How many times antenna 5 saw the tag.
        /// </summary>
        public string A5Count
        {
            get => this._A5Count;
            set
            {
                if (this._A5Count != value)
                {
                    this._A5Count = value;
                    this.RaisePropertyChanged("A5Count");
                }
            }
        }

        private string _A6Count = string.Empty;
        /// <summary>
        /// How many times antenna 6 saw the tag.
        /// </summary>
        public string A6Count
        {
            get => this._A6Count;
            set
            {
                if (this._A6Count != value)
                {
                    this._A6Count = value;
                    this.RaisePropertyChanged("A6Count");
                }
            }
        }

        private string _A7Count = string.Empty;
        /// <summary>
        /// How many times antenna 7 saw the tag.
        /// </summary>
        public string A7Count
        {
            get => this._A7Count;
            set
            {
                if (this._A7Count != value)
                {
                    this._A7Count = value;
                    this.RaisePropertyChanged("A7Count");
                }
            }
        }

        private string _A8Count = string.Empty;
        /// <summary>
        /// How many times antenna 8 saw the tag.
        /// </summary>
        public string A8Count
        {
            get => this._A8Count;
            set
            {
                if (this._A8Count != value)
                {
                    this._A8Count = value;
                    this.RaisePropertyChanged("A8Count");
                }
            }
        }

        private string _A1RR = string.Empty;
        /// <summary>
        /// Read count of antenna 1 as written to the summary log.
        /// </summary>
        public string A1RR
        {
            get => this._A1RR;
            set
            {
                if (this._A1RR != value)
                {
                    this._A1RR = value;
                    this.RaisePropertyChanged("A1RR");
                }
            }
        }

        private string _A2RR = string.Empty;
        /// <summary>
        /// Read count of antenna 2 as written to the summary log.
        /// </summary>
        public string A2RR
        {
            get => this._A2RR;
            set
            {
                if (this._A2RR != value)
                {
                    this._A2RR = value;
                    this.RaisePropertyChanged("A2RR");
                }
            }
        }

        private string _A3RR = string.Empty;
        /// <summary>
        /// Read count of antenna 3 as written to the summary log.
        /// </summary>
        public string A3RR
        {
            get => this._A3RR;
            set
            {
                if (this._A3RR != value)
                {
                    this._A3RR = value;
                    this.RaisePropertyChanged("A3RR");
                }
            }
        }

        private string _A4RR = string.Empty;
        /// <summary>
        /// Read count of antenna 4 as written to the summary log.
        /// </summary>
        public string A4RR
        {
            get => this._A4RR;
            set
            {
                if (this._A4RR != value)
                {
                    this._A4RR = value;
                    this.RaisePropertyChanged("A4RR");
                }
            }
        }

        private string _A5RR = string.Empty;
        /// <summary>
        /// Read count of antenna 5 as written to the summary log.
        /// </summary>
        public string A5RR
        {
            get => this._A5RR;
            set
            {
                if (this._A5RR != value)
                {
                    this._A5RR = value;
                    this.RaisePropertyChanged("A5RR");
                }
            }
        }

        private string _A6RR = string.Empty;
        /// <summary>
        /// Read count of antenna 6 as written to the summary log.
        /// </summary>
        public string A6RR
        {
            get => this._A6RR;
            set
            {
                if (this._A6RR != value)
                {
                    this._A6RR = value;
                    this.RaisePropertyChanged("A6RR");
                }
            }
        }

        private string _A7RR = string.Empty;
        /// <summary>
        /// Read count of antenna 7 as written to the summary log.
        /// </summary>
        public string A7RR
        {
            get => this._A7RR;
            set
            {
                if (this._A7RR != value)
                {
                    this._A7RR = value;
                    this.RaisePropertyChanged("A7RR");
                }
            }
        }

        private string _A8RR = string.Empty;
        /// <summary>
        /// Read count of antenna 8 as written to the summary log.
        /// </summary>
        public string A8RR
        {
            get => this._A8RR;
            set
            {
                if (this._A8RR != value)
                {
                    this._A8RR = value;
                    this.RaisePropertyChanged("A8RR");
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
