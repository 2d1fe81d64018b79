using System.Globalization;
using System.Windows.Data;

namespace RFID.Utility
{
    /// <summary>
    /// Source of every caption binding (MainWindow.Caption): the bindings read the strings of
    /// Properties.Resources through ResourceProvider, and ChangeCulture makes them read again.
    /// </summary>
    public static class CulturesHelper
    {
        /// <summary>
        /// Provider whose Data is a Properties.Resources instance; a binding path is a resource key.
        /// </summary>
        public static ObjectDataProvider ResourceProvider { get; } = new ObjectDataProvider { ObjectInstance = new Properties.Resources() };

        /// <summary>
        /// Switches the resource strings to the culture and refreshes every caption bound to them.
        /// </summary>
        public static void ChangeCulture(CultureInfo culture)
        {
            Properties.Resources.Culture = culture;
            ResourceProvider.Refresh();
        }
    }
}
