using System;
using System.IO.Ports;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using RFID.Service;
using RFID.Service.Interface.COM;
using RFID.Service.Interface.NET;
using RFID.Service.Interface.USB;
using BaudRate = RFID.Service.Module.BaudRate;

namespace RFID.Utility
{
    /// <summary>
    /// The connect dialog: the user picks the serial link (port and baud rate), the network link
    /// (IP and port) or a USB device, and the dialog opens it. When the link does not open the
    /// dialog says why and stays open; once it is open, DialogResult is true and the link and a
    /// ReaderService holding it are handed to the caller. Cancel gives DialogResult false.
    /// </summary>
    public class ConnectDialog : Window, IDisposable
    {
        #region Fields

        private readonly ReaderService _Service = new ReaderService();
        private ReaderService.ConnectType _IType;
        private ICOM _ICOM;
        private INET _INet;
        private IUSB _IUSB;

        private RadioButton COMRadioButton;
        private RadioButton NETRadioButton;
        private RadioButton USBRadioButton;
        private ComboBox PortComboBox;
        private ComboBox BaudRateComboBox;
        private TextBox IPTextBox;
        private TextBox NetPortTextBox;
        private ComboBox DeviceComboBox;
        private TextBlock MessageTextBlock;

        #endregion

        #region Constructors

        /// <summary>
        /// Offers the serial link first.
        /// </summary>
        /// <param name="baudRate">baud rate selected at first</param>
        public ConnectDialog(BaudRate baudRate)
        {
            this.InitializeComponent(baudRate, null, null);
            this.COMRadioButton.IsChecked = true;
        }

        /// <summary>
        /// Offers the USB link first, with the device used before selected.
        /// </summary>
        /// <param name="baudRate">baud rate selected at first</param>
        /// <param name="usb">device used before, or null</param>
        public ConnectDialog(BaudRate baudRate, IUSB usb)
        {
            this.InitializeComponent(baudRate, usb, null);
            this.USBRadioButton.IsChecked = true;
        }

        /// <summary>
        /// Offers the network link first, with the address used before.
        /// </summary>
        /// <param name="baudRate">baud rate selected at first</param>
        /// <param name="net">address used before, or null</param>
        public ConnectDialog(BaudRate baudRate, INETInfo net)
        {
            this.InitializeComponent(baudRate, null, net);
            this.NETRadioButton.IsChecked = true;
        }

        #endregion

        #region Results

        /// <summary>
        /// The type of the link opened.
        /// </summary>
        public ReaderService.ConnectType GetIType()
        {
            return this._IType;
        }

        /// <summary>
        /// A ReaderService whose COM, NET or USB is the link opened.
        /// </summary>
        public ReaderService GetService()
        {
            return this._Service;
        }

        /// <summary>
        /// The serial link opened, or null.
        /// </summary>
        public ICOM GetICOM()
        {
            return this._ICOM;
        }

        /// <summary>
        /// The network link opened, or null.
        /// </summary>
        public INET GetINET()
        {
            return this._INet;
        }

        /// <summary>
        /// The USB device opened, or null.
        /// </summary>
        public IUSB GetIUSB()
        {
            return this._IUSB;
        }

        #endregion

        #region Layout

        /// <summary>
        /// Builds the three link rows, the message line and the buttons.
        /// </summary>
        private void InitializeComponent(BaudRate baudRate, IUSB usb, INETInfo net)
        {
            MainWindow.Caption(this, TitleProperty, nameof(Properties.Resources.Connect));
            this.SizeToContent = SizeToContent.WidthAndHeight;
            this.ResizeMode = ResizeMode.NoResize;
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;

            // Serial: the ports of this PC and the baud rates, each shown in bits per second.
            this.COMRadioButton = MainWindow.Caption(new RadioButton { MinWidth = 60, GroupName = "Link" }, ContentControl.ContentProperty, nameof(Properties.Resources.ConnectCOM));
            this.PortComboBox = new ComboBox { MinWidth = 100, ItemsSource = SerialPort.GetPortNames() };
            this.PortComboBox.SelectedIndex = this.PortComboBox.Items.Count > 0 ? 0 : -1;
            this.BaudRateComboBox = new ComboBox { MinWidth = 100, DisplayMemberPath = "Content" };
            foreach (BaudRate rate in Enum.GetValues(typeof(BaudRate)))
            {
                var item = new VM.BaudRate { Content = ICOM.GetBaudRate(rate).ToString(), Tag = rate.ToString() };
                this.BaudRateComboBox.Items.Add(item);
                if (rate == baudRate)
                    this.BaudRateComboBox.SelectedItem = item;
            }

            // Network: the address used before.
            this.NETRadioButton = MainWindow.Caption(new RadioButton { MinWidth = 60, GroupName = "Link" }, ContentControl.ContentProperty, nameof(Properties.Resources.ConnectNet));
            this.IPTextBox = new TextBox { MinWidth = 100, Text = net?.IP ?? string.Empty };
            this.NetPortTextBox = new TextBox { MinWidth = 60, Text = net?.Port ?? string.Empty };

            // USB: the HID devices present; the one used before is selected again.
            this.USBRadioButton = MainWindow.Caption(new RadioButton { MinWidth = 60, GroupName = "Link" }, ContentControl.ContentProperty, nameof(Properties.Resources.ConnectUSB));
            this.DeviceComboBox = new ComboBox { MinWidth = 160, DisplayMemberPath = nameof(IUSB.ProductName) };
            this.MessageTextBlock = new TextBlock { Foreground = System.Windows.Media.Brushes.DarkRed, Margin = new Thickness(4), TextWrapping = TextWrapping.Wrap, MaxWidth = 400 };
            try
            {
                foreach (IUSB device in IUSB.Enumerate())
                {
                    this.DeviceComboBox.Items.Add(device);
                    if (usb != null && device.VendorId == usb.VendorId && device.ProductID == usb.ProductID && device.ProductName == usb.ProductName)
                        this.DeviceComboBox.SelectedItem = device;
                }
            }
            catch (Exception ex)
            {
                this.MessageTextBlock.Text = ex.Message;
            }
            if (this.DeviceComboBox.SelectedItem == null && this.DeviceComboBox.Items.Count > 0)
                this.DeviceComboBox.SelectedIndex = 0;

            var okButton = MainWindow.Caption(new Button { MinWidth = 80, Margin = new Thickness(4), IsDefault = true }, ContentControl.ContentProperty, nameof(Properties.Resources.Connect));
            okButton.Click += this.OnConnectClick;
            var cancelButton = MainWindow.Caption(new Button { MinWidth = 80, Margin = new Thickness(4), IsCancel = true }, ContentControl.ContentProperty, nameof(Properties.Resources.Disconnect));
            cancelButton.Click += this.OnCancelClick;

            var root = new StackPanel { Margin = new Thickness(8) };
            root.Children.Add(Row(this.COMRadioButton, this.PortComboBox, this.BaudRateComboBox));
            root.Children.Add(Row(this.NETRadioButton, this.IPTextBox, this.NetPortTextBox));
            root.Children.Add(Row(this.USBRadioButton, this.DeviceComboBox));
            root.Children.Add(this.MessageTextBlock);
            var buttons = Row(okButton, cancelButton);
            buttons.HorizontalAlignment = HorizontalAlignment.Right;
            root.Children.Add(buttons);
            this.Content = root;
        }

        private static StackPanel Row(params UIElement[] children)
        {
            var row = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 2, 0, 2) };
            foreach (var child in children)
            {
                row.Children.Add(child);
            }
            return row;
        }

        #endregion

        #region Events

        /// <summary>
        /// Opens the chosen link; closes the dialog with DialogResult true once it is open, else
        /// shows why and stays open.
        /// </summary>
        private void OnConnectClick(object sender, RoutedEventArgs e)
        {
            this.MessageTextBlock.Text = string.Empty;
            try
            {
                if (this.COMRadioButton.IsChecked == true)
                {
                    string port = this.PortComboBox.SelectedItem as string;
                    var rate = this.BaudRateComboBox.SelectedItem as VM.BaudRate;
                    if (port == null || rate == null)
                    {
                        this.MessageTextBlock.Text = "Choose a port and a baud rate.";
                        return;
                    }
                    this._ICOM = new ICOM(port, (BaudRate)Enum.Parse(typeof(BaudRate), rate.Tag));
                    this._Service.COM = this._ICOM;
                    this._IType = ReaderService.ConnectType.COM;
                }
                else if (this.NETRadioButton.IsChecked == true)
                {
                    this._INet = new INET(this.IPTextBox.Text.Trim(), this.NetPortTextBox.Text.Trim());
                    this._Service.NET = this._INet;
                    this._IType = ReaderService.ConnectType.NET;
                }
                else if (this.USBRadioButton.IsChecked == true)
                {
                    var device = this.DeviceComboBox.SelectedItem as IUSB;
                    if (device == null)
                    {
                        this.MessageTextBlock.Text = "Choose a USB device.";
                        return;
                    }
                    if (!device.Open() && !device.IsOpen)
                    {
                        this.MessageTextBlock.Text = $"{device.ProductName} could not be opened.";
                        return;
                    }
                    this._IUSB = device;
                    this._Service.USB = this._IUSB;
                    this._IType = ReaderService.ConnectType.USB;
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                this.MessageTextBlock.Text = ex.InnerException != null ? $"{ex.Message} {ex.InnerException.Message}" : ex.Message;
                return;
            }
            this.DialogResult = true;
        }

        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        #endregion

        #region IDisposable Support

        /// <summary>
        /// The link opened belongs to the caller and stays open; nothing else is held.
        /// </summary>
        public void Dispose()
        {
        }

        #endregion
    }
}
