namespace RFID.Utility
{
    /// <summary>
    /// Interaction logic for HelpUserControl.xaml
    /// </summary>
    public partial class HelpUserControl : System.Windows.Controls.UserControl
    {
        public HelpUserControl()
        {
            // Creates the XAML elements ToolTipXY and TextBlockBitDataHelp, so the properties
            // below only work after this call.
            InitializeComponent();
        }

        /// <summary>
        /// Stores nothing itself; it reads and writes ToolTipXY.X, so the value lives in that XAML
        /// element.
        /// </summary>
        public double X
        {
            get
            {
                return ToolTipXY.X;
            }
            set
            {
                ToolTipXY.X = value;
            }
        }

        /// <summary>
        /// Forwards to ToolTipXY.Y in the same way as X.
        /// </summary>
        public double Y
        {
            get
            {
                return ToolTipXY.Y;
            }
            set
            {
                ToolTipXY.Y = value;
            }
        }

        /// <summary>
        /// Forwards straight to the help text block's Text.
        /// </summary>
        public string Data
        {
            get
            {
                return TextBlockBitDataHelp.Text;
            }
            set
            {
                TextBlockBitDataHelp.Text = value;
            }
        }
    }
}
