using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace RFID.Utility.VM
{
    /// <summary>
    /// PropertyChanged for the view model and the list rows, whose fields change after they are bound.
    /// </summary>
    public abstract class Notifier : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Stores the value and raises PropertyChanged, only when the value actually changes.
        /// </summary>
        protected void SetProperty<T>(ref T field, T value, [CallerMemberName] string prop = null)
        {
            if (!EqualityComparer<T>.Default.Equals(field, value))
            {
                field = value;
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
            }
        }
    }
}
