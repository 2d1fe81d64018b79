/*
 * Holds two strings, Content and Tag, and raises PropertyChanged for a property only when its new
 * value differs from the stored one.
 */
using System;
using System.ComponentModel;

namespace RFID.Utility.VM
{
    public class BaudRate : INotifyPropertyChanged
    {
        private String _Content;
        public String Content
        {
            get => _Content;
            set
            {
                // Strings compare by value, so setting identical text again raises no event.
                if (_Content != value)
                {
                    _Content = value;
                    RaisePropertyChanged("Content");
                }
            }
        }

        private String _Tag;
        public String Tag
        {
            get => _Tag;
            set
            {
                if (_Tag != value)
                {
                    _Tag = value;
                    RaisePropertyChanged("Tag");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Callers pass property names as literals, so renaming a property means updating its
        /// string too.
        /// </summary>
        private void RaisePropertyChanged(String prop)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
        }
    }
}
