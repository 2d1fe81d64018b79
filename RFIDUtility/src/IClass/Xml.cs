using System;

namespace RFID.Utility.IClass
{
    /// <summary>
    /// Profile document of the window (MainWindow.ProfileXml), released when the window is
    /// disposed.
    /// </summary>
    public class Xml : IDisposable
    {
        /// <summary>
        /// The profile keeps no file or stream open, so there is nothing to release.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
