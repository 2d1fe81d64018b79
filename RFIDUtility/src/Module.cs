using Version = RFID.Service.Module.Version;

namespace RFID.Utility
{
    /// <summary>
    /// Tells the reader module from the version reply (MainWindow.DoInfoWork).
    /// </summary>
    public static class Module
    {
        /// <summary>
        /// Maps the module code (the four hex digits after "V" in the version reply) to the module.
        /// The code is read as the model number written in hex digits, e.g. "0516" is the M516;
        /// variants that share a model number get the base model. An unknown code gives ALL.
        /// </summary>
        public static Version Check(int moduleCode)
        {
            switch (moduleCode)
            {
                case 0x0516:
                    return Version.M516;
                case 0x0372:
                    return Version.M372;
                case 0x0120:
                    return Version.EM120;
                case 0x0860:
                    return Version.T860;
                case 0x0520:
                    return Version.UM520;
                case 0x0504:
                    return Version.M504_E710;
                case 0x0505:
                    return Version.M505_E710;
                case 0x0608:
                    return Version.M608_E710;
                case 0x0600:
                    return Version.A600_E710;
                case 0x0501:
                    return Version.A501_E710;
                default:
                    return Version.ALL;
            }
        }
    }
}
