using System;
using System.ComponentModel;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using RFID.Service;
using RFID.Service.Interface.USB;
using BaudRate = RFID.Service.Module.BaudRate;
using Regulation = RFID.Service.Module.Regulation;
using Version = RFID.Service.Module.Version;

namespace RFID.Utility
{
    /// <summary>
    /// The settings dialog. On opening it reads the reader's power, regulation, channel and
    /// frequency offset; it sets power, regulation, frequency, the EM3080 fine adjustment and the
    /// baud rate. Each command goes out on the link the ReaderService holds and its reply is read
    /// with that link's Receive(), one command at a time.
    /// </summary>
    public class RegulationDialog : Window, IDisposable
    {
        #region Fields

        private readonly ReaderService _Service;
        private readonly ReaderService.ConnectType _ConnectType;
        private readonly Version _VersionFW;
        private readonly CultureInfo _Culture;
        /// <summary>
        /// The rate the reader's serial link runs at; changed only after the reader has answered
        /// the baud-rate command.
        /// </summary>
        private BaudRate _BaudRate;
        private bool IsUSBHandlerAttached;

        private StackPanel Root;
        private TextBlock StatusPower;
        private TextBlock StatusArea;
        private TextBlock StatusFrequency;
        private TextBlock StatusOffset;
        private TextBox PowerTextBox;
        private ComboBox RegulationComboBox;
        private TextBox FrequencyTextBox;
        private TextBox OffsetHTextBox;
        private TextBox OffsetLTextBox;
        private TextBox AdjustParamTextBox;
        private TextBox AdjustTextBox;
        private ComboBox BaudRateComboBox;
        private ListBox MessageListBox;

        #endregion

        /// <summary>
        /// Builds the dialog for the connected reader.
        /// </summary>
        /// <param name="service">the reader service holding the open link</param>
        /// <param name="type">which link is open</param>
        /// <param name="version">module version; decides which setting groups are offered</param>
        /// <param name="baudRate">the serial link's current baud rate</param>
        /// <param name="culture">language of the captions and messages</param>
        public RegulationDialog(ReaderService service, ReaderService.ConnectType type, Version version, BaudRate baudRate, CultureInfo culture)
        {
            this._Service = service;
            this._ConnectType = type;
            this._VersionFW = version;
            this._BaudRate = baudRate;
            this._Culture = culture ?? CultureInfo.CurrentUICulture;

            this.InitializeComponent();

            // IUSB fills what Receive() returns only while a USBDataReceiveEvent handler is
            // attached; the main window detached its own, so the dialog holds one while open.
            if (this._ConnectType == ReaderService.ConnectType.USB && this._Service?.USB != null)
            {
                this._Service.USB.USBDataReceiveEvent += this.OnUSBDataReceive;
                this.IsUSBHandlerAttached = true;
            }
            this.Loaded += async (s, e) => await this.UpdateStatusAsync();
            this.Closed += (s, e) => this.DetachUSBHandler();
        }

        #region Members the window uses

        /// <summary>
        /// The baud rate the reader runs at when the dialog closes.
        /// </summary>
        public BaudRate GetBaudRate()
        {
            return this._BaudRate;
        }

        /// <summary>
        /// The reader service the dialog worked on.
        /// </summary>
        public ReaderService GetService()
        {
            return this._Service;
        }

        public void Dispose()
        {
            this.DetachUSBHandler();
        }

        #endregion

        #region Layout

        /// <summary>
        /// Builds the status group, the setting rows this module offers and the message list.
        /// </summary>
        private void InitializeComponent()
        {
            this.Title = this.Text(nameof(Properties.Resources.Group_Setting));
            this.SizeToContent = SizeToContent.WidthAndHeight;
            this.ResizeMode = ResizeMode.NoResize;
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;

            // Status.
            this.StatusPower = new TextBlock();
            this.StatusArea = new TextBlock();
            this.StatusFrequency = new TextBlock();
            this.StatusOffset = new TextBlock();
            var status = this.Group(nameof(Properties.Resources.Group_Status),
                this.Row(nameof(Properties.Resources.Group_Status_Power), this.StatusPower),
                this.Row(nameof(Properties.Resources.Group_Status_Area), this.StatusArea),
                this.Row(nameof(Properties.Resources.Group_Status_Frequency), this.StatusFrequency),
                this.Row(nameof(Properties.Resources.Group_Status_Offset), this.StatusOffset),
                this.CaptionButton(nameof(Properties.Resources.Group_Status_Update), async (s, e) => await this.UpdateStatusAsync()));

            // Settings.
            this.PowerTextBox = new TextBox { Width = 40 };
            this.RegulationComboBox = new ComboBox { Width = 80, ItemsSource = Enum.GetValues(typeof(Regulation)) };
            this.FrequencyTextBox = new TextBox { Width = 40 };
            this.OffsetHTextBox = new TextBox { Width = 40 };
            this.OffsetLTextBox = new TextBox { Width = 40 };
            this.AdjustParamTextBox = new TextBox { Width = 40 };
            this.AdjustTextBox = new TextBox { Width = 40 };
            this.BaudRateComboBox = new ComboBox { Width = 80, ItemsSource = Enum.GetValues(typeof(BaudRate)), SelectedItem = this._BaudRate };
            var settings = new StackPanel();
            switch (this._VersionFW)
            {
                // DoInfoWork keeps the settings button off for these modules; if the dialog is
                // opened anyway it only shows the status.
                case Version.M516:
                case Version.ALL:
                    break;
                // The modules without the EM page (GB03 off in DoInfoWork) get no EM3080 fine
                // adjustment; every other module gets every row.
                default:
                    settings.Children.Add(this.Row(nameof(Properties.Resources.Group_Setting_Power), this.PowerTextBox,
                        this.CaptionButton(nameof(Properties.Resources.Group_Setting_Set), this.OnPowerSetClick)));
                    settings.Children.Add(this.Row(nameof(Properties.Resources.Group_Setting_Regulation), this.RegulationComboBox,
                        this.CaptionButton(nameof(Properties.Resources.Group_Setting_Set), this.OnRegulationSetClick)));
                    settings.Children.Add(this.Row(nameof(Properties.Resources.Group_Status_Frequency), this.FrequencyTextBox,
                        this.CaptionButton(nameof(Properties.Resources.Group_Setting_Set), this.OnFrequencySetClick)));
                    settings.Children.Add(this.Row(nameof(Properties.Resources.Group_Status_Offset), this.OffsetHTextBox, this.OffsetLTextBox,
                        this.CaptionButton(nameof(Properties.Resources.Group_Setting_Set), this.OnOffsetSetClick)));
                    if (this._VersionFW != Version.M372_1V1_1V2_Lite && this._VersionFW != Version.M372_1V1_1V2_UF4 &&
                        this._VersionFW != Version.M372 && this._VersionFW != Version.M372_HS2 && this._VersionFW != Version.M372_MP)
                        settings.Children.Add(this.Row(nameof(Properties.Resources.Group_Setting_Adjust_Frequency), this.AdjustParamTextBox, this.AdjustTextBox,
                            this.CaptionButton(nameof(Properties.Resources.Group_Setting_Set), this.OnAdjustSetClick)));
                    // Only the serial and USB links run on the reader's UART rate, and only for
                    // them does the window take the new rate back.
                    if (this._ConnectType != ReaderService.ConnectType.NET)
                        settings.Children.Add(this.Row(nameof(Properties.Resources.Group_Setting_BaudRate), this.BaudRateComboBox,
                            this.CaptionButton(nameof(Properties.Resources.Group_Setting_Set), this.OnBaudRateSetClick)));
                    break;
            }

            this.MessageListBox = new ListBox { Height = 120, Width = 360 };
            this.Root = new StackPanel();
            this.Root.Children.Add(status);
            if (settings.Children.Count > 0)
                this.Root.Children.Add(this.Group(nameof(Properties.Resources.Group_Setting), settings));
            this.Root.Children.Add(this.MessageListBox);
            this.Content = this.Root;
        }

        /// <summary>
        /// The resource text named by key, in the dialog's culture.
        /// </summary>
        private string Text(string key)
        {
            return Properties.Resources.ResourceManager.GetString(key, this._Culture);
        }

        private GroupBox Group(string key, params UIElement[] children)
        {
            var panel = new StackPanel();
            foreach (var child in children)
                panel.Children.Add(child);
            return new GroupBox { Header = this.Text(key), Content = panel, Margin = new Thickness(4) };
        }

        /// <summary>
        /// A captioned line: the resource text named by key, then the elements side by side.
        /// </summary>
        private StackPanel Row(string key, params UIElement[] elements)
        {
            var row = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(2) };
            row.Children.Add(new TextBlock { Text = this.Text(key), Width = 80 });
            foreach (var element in elements)
                row.Children.Add(element);
            return row;
        }

        private Button CaptionButton(string key, RoutedEventHandler click)
        {
            var button = new Button { Content = this.Text(key), Margin = new Thickness(4, 0, 0, 0), Padding = new Thickness(6, 0, 6, 0) };
            button.Click += click;
            return button;
        }

        #endregion

        #region Status

        /// <summary>
        /// Reads power (N0), regulation (N4) and registers 0x89-0x8B (I4 0089), whose first byte is
        /// the frequency and the next two the offset, and shows them; the regulation is shown by its
        /// Regulation name when its code is one of them.
        /// </summary>
        private async Task UpdateStatusAsync()
        {
            string power = null, area = null, frequency = null, offset = null;
            if (!await this.RunAsync(() =>
            {
                power = Value(this.Exchange(this._Service.ReadPower()));
                area = Value(this.Exchange(this._Service.ReadRegulation()));
                // Registers 0x89-0x8B: the frequency SetFrequency writes, then the offset bytes
                // SetFrequencyAddrH/L write.
                string registers = Value(this.Exchange(this._Service.ReadFrequencyOffset()));
                if (registers != null && registers.Length >= 6)
                {
                    frequency = registers.Substring(0, 2);
                    offset = registers.Substring(2, 4);
                }
            })) return;

            this.StatusPower.Text = power ?? "N/A";
            this.StatusFrequency.Text = frequency ?? "N/A";
            this.StatusOffset.Text = offset ?? "N/A";
            this.StatusArea.Text = area ?? "N/A";
            foreach (Regulation regulation in Enum.GetValues(typeof(Regulation)))
            {
                if (Description(regulation) == area)
                {
                    this.StatusArea.Text = regulation.ToString();
                    this.RegulationComboBox.SelectedItem = regulation;
                }
            }
            if (power != null) this.PowerTextBox.Text = power;
        }

        #endregion

        #region Settings

        private async void OnPowerSetClick(object sender, RoutedEventArgs e)
        {
            string value = this.PowerTextBox.Text;
            await this.SetAsync(() => this.Exchange(this._Service.SetPower(value)));
        }

        private async void OnRegulationSetClick(object sender, RoutedEventArgs e)
        {
            // Nothing selected becomes an undefined value, which SetRegulation refuses with null.
            var value = this.RegulationComboBox.SelectedItem is Regulation r ? r : (Regulation)(-1);
            await this.SetAsync(() => this.Exchange(this._Service.SetRegulation(value)));
        }

        private async void OnFrequencySetClick(object sender, RoutedEventArgs e)
        {
            string value = this.FrequencyTextBox.Text;
            await this.SetAsync(() => this.Exchange(this._Service.SetFrequency(value)));
        }

        private async void OnOffsetSetClick(object sender, RoutedEventArgs e)
        {
            string high = this.OffsetHTextBox.Text;
            string low = this.OffsetLTextBox.Text;
            await this.SetAsync(() =>
            {
                // Both frames are built before either is sent, so a refused value sends nothing.
                byte[] commandH = this._Service.SetFrequencyAddrH(high);
                byte[] commandL = this._Service.SetFrequencyAddrL(low);
                this.Exchange(commandH);
                this.Exchange(commandL);
            });
        }

        private async void OnAdjustSetClick(object sender, RoutedEventArgs e)
        {
            string param = this.AdjustParamTextBox.Text;
            string value = this.AdjustTextBox.Text;
            await this.SetAsync(() => this.Exchange(this._Service.Command_J(param, value)));
        }

        /// <summary>
        /// Sends the new rate at the old one; once the reader has answered, a serial link reopens
        /// at the new rate and GetBaudRate reports it.
        /// </summary>
        private async void OnBaudRateSetClick(object sender, RoutedEventArgs e)
        {
            var value = this.BaudRateComboBox.SelectedItem is BaudRate b ? b : (BaudRate)(-1);
            await this.SetAsync(() =>
            {
                if (this.Exchange(this._Service.SetBaudRate(value)) == null) return;
                if (this._ConnectType == ReaderService.ConnectType.COM)
                    this._Service.COM.Open(value);
                this._BaudRate = value;
            });
        }

        /// <summary>
        /// Runs a setting, then reads the status back so the new value is shown.
        /// </summary>
        private async Task SetAsync(Action work)
        {
            if (await this.RunAsync(work))
                await this.UpdateStatusAsync();
        }

        #endregion

        #region Link

        /// <summary>
        /// Runs the work off the UI thread with the controls disabled. A value the library
        /// refuses (its range checks throw) or a failing link is shown in the message list
        /// instead of leaving the dialog; the result tells whether the work ran through.
        /// </summary>
        private async Task<bool> RunAsync(Action work)
        {
            this.Root.IsEnabled = false;
            try
            {
                await Task.Run(work);
                return true;
            }
            catch (Exception ex)
            {
                this.Log("[Error]" + ex.Message);
                return false;
            }
            finally
            {
                this.Root.IsEnabled = true;
            }
        }

        /// <summary>
        /// Sends one frame on the open link and returns its reply, or null when the frame was
        /// refused (null from the builder) or the reader did not answer within Receive's second.
        /// </summary>
        private string Exchange(byte[] command)
        {
            bool en = this._Culture.IetfLanguageTag == "en-US";
            if (command == null)
            {
                this.Log("[Error]" + (en ? "The value is out of range." : "數值超出範圍"));
                return null;
            }

            this.Log("[TX]" + Format.ShowCRLF(Format.BytesToString(command)));
            byte[] receive;
            switch (this._ConnectType)
            {
                case ReaderService.ConnectType.USB:
                    this._Service.USB.Send(command);
                    receive = this._Service.USB.Receive();
                    break;
                case ReaderService.ConnectType.NET:
                    this._Service.NET.Send(command);
                    receive = this._Service.NET.Receive();
                    break;
                default:
                    this._Service.COM.Send(command);
                    receive = this._Service.COM.Receive();
                    break;
            }

            if (receive == null)
            {
                this.Log("[RX]" + (en ? "The Reader not response." : "Reader沒有回應"));
                return null;
            }
            string reply = Format.BytesToString(receive);
            this.Log("[RX]" + Format.ShowCRLF(reply));
            return reply;
        }

        /// <summary>
        /// The value in a reply line: the line without CR/LF and without its leading command
        /// letter ("N1B" or "N0,1B" give "1B"; "I0105" gives "0105"); null stays null.
        /// </summary>
        private static string Value(string reply)
        {
            if (reply == null) return null;
            string line = Format.RemoveCRLF(reply);
            int comma = line.LastIndexOf(',');
            if (comma >= 0) return line.Substring(comma + 1);
            return line.Length > 0 ? line.Substring(1) : line;
        }

        /// <summary>
        /// The [Description] of an enum value: the payload its set command sends.
        /// </summary>
        private static string Description(Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            var attrs = field?.GetCustomAttributes(typeof(DescriptionAttribute), true);
            return attrs != null && attrs.Length != 0 ? ((DescriptionAttribute)attrs[0]).Description : null;
        }

        private void Log(string message)
        {
            this.Dispatcher.Invoke(() =>
            {
                this.MessageListBox.Items.Add(message);
                this.MessageListBox.ScrollIntoView(message);
            });
        }

        /// <summary>
        /// Does nothing: it is attached only so IUSB assembles the replies that Exchange reads with
        /// Receive().
        /// </summary>
        private void OnUSBDataReceive(object sender, IUSB.USBDataReceiveArgument e)
        {
        }

        private void DetachUSBHandler()
        {
            if (this.IsUSBHandlerAttached)
            {
                this._Service.USB.USBDataReceiveEvent -= this.OnUSBDataReceive;
                this.IsUSBHandlerAttached = false;
            }
        }

        #endregion
    }
}
