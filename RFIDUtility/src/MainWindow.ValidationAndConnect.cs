/*
 * Checks the window's text boxes and manages the reader connection. Key-up, focus-gained and
 * focus-lost handlers check each box's text against a pattern and a range chosen by the box's
 * name, then record the result in ValidationState under that name and switch the box's style. The
 * connection handlers run the connect dialog and attach DoReceiveDataWork to the receive event of
 * the chosen serial, USB or TCP link. They also close that link. The settings handler detaches
 * that receive handler while RegulationDialog is open and attaches it again afterwards. After a
 * connect or a settings change, DoInfoWork starts on a background thread. Culture switching, the
 * title radio buttons that pick a tab, window dragging and size limits complete the window's
 * behaviour.
 */
using System;
using System.Threading;
using log4net.Config;
using System.Windows;
using System.Globalization;
using System.Windows.Input;
using log4net.Appender;
using System.Windows.Media;
using System.Windows.Controls;
using System.Text.RegularExpressions;
using RFID.Utility.ViewModel;
using RFID.Utility.Properties;
using Reader = RFID.Service.ReaderService;
using RFID.Service;
using RFID.Service.Interface.COM;
using RFID.Service.Interface.NET;
using RFID.Service.Interface.USB;

namespace RFID.Utility
{
    public partial class MainWindow : Window, IDisposable
    {

        /// <summary>
        /// Runs on each key-up for boxes that take plain decimal counts. The whole text must be
        /// decimal digits. Then, for the B04 run and loop counts, the value must also lie in range.
        /// The outcome is written to ValidationState under the box's name.
        /// </summary>
        private void TextBoxKeyUpDecValidation(object sender, KeyEventArgs e)
        {
            TextBox tb = (TextBox)sender;
            // The pattern needs at least one digit and nothing else. Empty text, "-5" and "1.5"
            // therefore take the error branch below.
            Regex regex = new Regex(@"^[0-9]+$");
            if (regex.IsMatch(tb.Text))
            {
                // A box that was in the error or focus state gets the normal style back as soon as
                // its text is all digits again.
                if ((ValidationStates)ValidationState[tb.Name] != ValidationStates.OK) { tb.Style = (Style)FindResource("TextBoxNormalStyle"); }
                ValidationState[tb.Name] = ValidationStates.OK;

                switch (tb.Name)
                {
                    case "B04Antenna1RunTimes":
                    case "B04Antenna2RunTimes":
                    case "B04Antenna3RunTimes":
                    case "B04Antenna4RunTimes":
                    case "B04Antenna5RunTimes":
                    case "B04Antenna6RunTimes":
                    case "B04Antenna7RunTimes":
                    case "B04Antenna8RunTimes":
                    case "B04AntennaLoopTimes":
                        // Allowed values run from 1 to 1000 inclusive, so "1000" is accepted and
                        // "0" and "1001" are marked as errors. A digit string too long for Int32,
                        // such as "99999999999", makes Convert.ToInt32 throw OverflowException out
                        // of this handler.
                        if (((tb.Text != string.Empty && Convert.ToInt32(tb.Text) <= 1000) && (Convert.ToInt32(tb.Text) > 0)))
                        {
                            tb.Style = (Style)FindResource("TextBoxNormalStyle");
                            ValidationState[tb.Name] = ValidationStates.OK;
                        }
                        else
                        {
                            tb.Style = (Style)FindResource("TextBoxErrorStyle");
                            ValidationState[tb.Name] = ValidationStates.ERROR;
                        }
                        break;
                }
            }
            else
            {
                tb.Style = (Style)FindResource("TextBoxErrorStyle");
                ValidationState[tb.Name] = ValidationStates.ERROR;
                // Marking the routed KeyUp event as handled stops ordinary KeyUp handlers further
                // up the tree from running for this key.
                e.Handled = true;
            }
            // Forces a layout pass so the new style shows at once, not on the next render cycle.
            tb.UpdateLayout();
        }

        /// <summary>
        /// Key-up check for decimal numbers that may hold a dot, used for the loop delay box. It
        /// follows the same flow as the plain decimal check, but with a looser pattern and a
        /// floating-point range test.
        /// </summary>
        private void TextBoxKeyUpDecDotValidation(object sender, KeyEventArgs e)
        {
            TextBox tb = (TextBox)sender;
            // Each \b needs a word character beside it at the start and at the end. The text must
            // therefore begin and end with a digit: "0.5" passes, while ".5" and "5." fail.
            Regex regex = new Regex(@"\A\b[.0-9]+\b\Z");
            if (regex.IsMatch(tb.Text))
            {

                if ((ValidationStates)ValidationState[tb.Name] != ValidationStates.OK) { tb.Style = (Style)FindResource("TextBoxNormalStyle"); }
                ValidationState[tb.Name] = ValidationStates.OK;

                switch (tb.Name)
                {
                    case "B04AntennaLoopDelayTime":

                        // The delay is parsed with the current culture and must lie between 0.1
                        // and 86400 seconds inclusive (one day); text such as "1..5", which the
                        // pattern admits, does not parse and is an error.
                        if ((tb.Text == string.Empty) || !double.TryParse(tb.Text, out double delay) || delay > 86400 || (delay < 0.1))
                        {
                            tb.Style = (Style)FindResource("TextBoxErrorStyle");
                            ValidationState[tb.Name] = ValidationStates.ERROR;
                        }
                        else
                        {
                            tb.Style = (Style)FindResource("TextBoxNormalStyle");
                            ValidationState[tb.Name] = ValidationStates.OK;
                        }
                        break;
                }
            }
            else
            {
                tb.Style = (Style)FindResource("TextBoxErrorStyle");
                ValidationState[tb.Name] = ValidationStates.ERROR;
                // As in the plain decimal check, a rejected key-up is marked handled.
                e.Handled = true;
            }
            tb.UpdateLayout();
        }

        /// <summary>
        /// Focus loss only changes styles. The B04 count and delay boxes get the "D" default style
        /// and every other box gets the plain default. ValidationState is left as it was, so an
        /// error recorded earlier stays recorded after the red style is gone.
        /// </summary>
        private void TextBoxLostFocusValidation(object sender, RoutedEventArgs e)
        {
            TextBox tb = (TextBox)sender;
            switch (tb.Name)
            {
                case "B04Antenna1RunTimes":
                case "B04Antenna2RunTimes":
                case "B04Antenna3RunTimes":
                case "B04Antenna4RunTimes":
                case "B04Antenna5RunTimes":
                case "B04Antenna6RunTimes":
                case "B04Antenna7RunTimes":
                case "B04Antenna8RunTimes":
                case "B04AntennaLoopTimes":
                case "B04AntennaLoopDelayTime":
                    tb.Style = (Style)FindResource("TextBoxDefaultDStyle");
                    break;
                default:
                    tb.Style = (Style)FindResource("TextBoxDefaultStyle");
                    break;
            }

        }

        /// <summary>
        /// Focus-gained check for hex fields. There are three outcomes, tried in order. Text that
        /// is not hex is an error. If the IsFocus flag is set, it is consumed and the box gets the
        /// focus style and the FOCUS state. Otherwise a per-name check of length or range decides
        /// between OK and ERROR.
        /// </summary>
        private void TextBoxGotFocusValidation(object sender, RoutedEventArgs e)
        {
            TextBox tb = (TextBox)sender;
            // Same start-and-end word-boundary form as the decimal pattern, with hex letters in
            // either case allowed. Empty text does not match.
            Regex regex = new Regex(@"\A\b[0-9a-fA-F]+\b\Z");
            if (regex.IsMatch(tb.Text) == false)
            {
                tb.Style = (Style)FindResource("TextBoxErrorStyle");
                ValidationState[tb.Name] = ValidationStates.ERROR;
                tb.UpdateLayout();
                // Stops the GotFocus routed event from going on to ordinary handlers higher in the
                // tree.
                e.Handled = true;
            }
            else if (IsFocus)
            {
                // Clearing the flag makes the focus style a one-time outcome: the next focus event
                // falls through to the range checks.
                IsFocus = false;
                tb.Style = (Style)FindResource("TextBoxFocusStyle");
                ValidationState[tb.Name] = ValidationStates.FOCUS;
            }
            else
            {
                switch (tb.Name)
                {
                    case "B01GroupPreSetSelectBitAddress":
                    case "B02GroupPreSetSelectBitAddress":
                        // The select address is hex and may be at most 0x3FFF (16383). "3FFF" is
                        // accepted and "4000" is an error.
                        if ((tb.Text == string.Empty) || Convert.ToInt32(tb.Text, 16) > 16383)
                        {
                            tb.Style = (Style)FindResource("TextBoxErrorStyle");
                            ValidationState[tb.Name] = ValidationStates.ERROR;
                        }
                        else
                        {
                            tb.Style = (Style)FindResource("TextBoxNormalStyle");
                            ValidationState[tb.Name] = ValidationStates.OK;
                        }
                        break;
                    case "B01GroupPreSetSelectBitLength":
                    case "B02GroupPreSetSelectBitLength":
                        // The select bit length is hex from 1 to 0x60 (96). "60" is accepted,
                        // while "61" and "0" are errors.
                        if ((tb.Text == string.Empty) || (Convert.ToInt32(tb.Text, 16) > 96) || Convert.ToInt32(tb.Text, 16) < 1)
                        {
                            tb.Style = (Style)FindResource("TextBoxErrorStyle");
                            ValidationState[tb.Name] = ValidationStates.ERROR;
                        }
                        else
                        {
                            tb.Style = (Style)FindResource("TextBoxNormalStyle");
                            ValidationState[tb.Name] = ValidationStates.OK;
                        }
                        break;
                    // Select data is a run of hex digits, four bits each. The bit length from the
                    // matching length box must fit those digits: it must be at least len*4-3 and
                    // at most len*4. For example, with a length of "0A" (10 bits), three digits
                    // give 9..12 and pass, while two digits give 5..8 and fail.
                    case "B01GroupPreSetSelectBitData":
                    case "B02GroupPreSetSelectBitData":
                        try
                        {
                            int len = tb.Text.Length;
                            // The length is read from the view model, not from the box. The B01
                            // data box uses the B01 length and the B02 data box uses the B02
                            // length.
                            int SBLength = len == 0 ? 0 : tb.Name == "B01GroupPreSetSelectBitData" ? Convert.ToInt32(VM.B01GroupPreSetSelectBitLength, 16) : Convert.ToInt32(VM.B02GroupPreSetSelectBitLength, 16);
                            int SDLengthMax = (len * 4);                                    //8=2*4
                            int SDLengthMin = (len * 4) - 3;
                            if ((tb.Text == string.Empty) || (SBLength < SDLengthMin || SBLength > SDLengthMax))
                            {
                                tb.Style = (Style)FindResource("TextBoxErrorStyle");
                                ValidationState[tb.Name] = ValidationStates.ERROR;
                            }
                            else
                            {
                                tb.Style = (Style)FindResource("TextBoxNormalStyle");
                                ValidationState[tb.Name] = ValidationStates.OK;
                            }
                        }
                        catch (Exception ex)
                        {
                            tb.Style = (Style)FindResource("TextBoxErrorStyle");
                            ValidationState[tb.Name] = ValidationStates.ERROR;
                            // A length that does not parse as hex throws here. The box is marked
                            // as an error, and the exception text is shown in the normal black
                            // colour, not in the error colour.
                            MessageShow(ex.Message, false);
                        }

                        break;
                    case "B01GroupRWTextBoxAddress":
                    case "B02GroupPreSetReadAddress":
                    case "B04GroupPreSetReadAddress":
                        // Read/write and preset read addresses share the 0x3FFF upper limit used
                        // for the select address.
                        if ((tb.Text == string.Empty) || Convert.ToInt32(tb.Text, 16) > 16383)
                        {
                            tb.Style = (Style)FindResource("TextBoxErrorStyle");
                            ValidationState[tb.Name] = ValidationStates.ERROR;
                        }
                        else
                        {
                            tb.Style = (Style)FindResource("TextBoxNormalStyle");
                            ValidationState[tb.Name] = ValidationStates.OK;
                        }
                        break;
                    case "B01GroupRWTextBoxLength":
                    case "B02GroupPreSetReadLength":
                    case "B01GroupEPCTextBoxTIDLength":
                    case "B04GroupPreSetReadLength":
                        // These lengths are hex from 1 to 0x20 (32). "20" is accepted, while "21"
                        // and "0" are errors.
                        if ((tb.Text == string.Empty) || (Convert.ToInt32(tb.Text, 16) > 32) || Convert.ToInt32(tb.Text, 16) < 1)
                        {
                            tb.Style = (Style)FindResource("TextBoxErrorStyle");
                            ValidationState[tb.Name] = ValidationStates.ERROR;
                        }
                        else
                        {
                            tb.Style = (Style)FindResource("TextBoxNormalStyle");
                            ValidationState[tb.Name] = ValidationStates.OK;
                        }
                        break;
                    // Data to write must have exactly four hex characters per unit of the length
                    // box. A length of "2" needs exactly 8 characters, so 7 or 9 are errors.
                    case "B01GroupRWTextBoxWrite":
                        int dataLength = tb.Text.Length;
                        // If no length has been entered, focus moves to the length box and this
                        // box's state is left unchanged. Moving focus raises that box's own focus
                        // handlers.
                        if (VM.B01GroupRWTextBoxLength == string.Empty)
                        {
                            this.B01GroupRWTextBoxLength.Focus();
                            return;
                        }
                        int length = Convert.ToInt32(VM.B01GroupRWTextBoxLength, 16);
                        if ((length * 4) == dataLength)                                 //16 * 4 = 64
                        {
                            tb.Style = (Style)FindResource("TextBoxNormalStyle");
                            ValidationState[tb.Name] = ValidationStates.OK;
                        }
                        else
                        {
                            tb.Style = (Style)FindResource("TextBoxErrorStyle");
                            ValidationState[tb.Name] = ValidationStates.ERROR;
                        }
                        break;
                    case "B01GroupLockTextBoxMask":
                    case "B01GroupLockTextBoxAction":
                        // Lock mask and action must be exactly three hex digits with a value no
                        // higher than 0x3FF. The first digit can therefore only be 0 to 3: "3FF"
                        // passes and "400" fails.
                        if ((tb.Text == string.Empty) || (tb.Text.Length != 3 || Convert.ToInt32(tb.Text, 16) > 0x3FF))
                        {
                            tb.Style = (Style)FindResource("TextBoxErrorStyle");
                            ValidationState[tb.Name] = ValidationStates.ERROR;
                        }
                        else
                        {
                            tb.Style = (Style)FindResource("TextBoxNormalStyle");
                            ValidationState[tb.Name] = ValidationStates.OK;
                        }
                        break;
                    case "B01TextBoxKillPassword":
                    case "B01GroupPreSetAccessPassword":
                    case "B02GroupPreSetAccessPassword":
                        // For passwords, the only check after the hex pattern is that the text is
                        // not empty. Any length of hex text is accepted.
                        if (tb.Text == string.Empty)
                        {
                            tb.Style = (Style)FindResource("TextBoxErrorStyle");
                            ValidationState[tb.Name] = ValidationStates.ERROR;
                        }
                        else
                        {
                            tb.Style = (Style)FindResource("TextBoxNormalStyle");
                            ValidationState[tb.Name] = ValidationStates.OK;
                        }
                        break;
                    case "B03GroupTagWindowTime":
                        // The tag window time is hex from 1 to 0xFF. "FF" is accepted, while "00"
                        // and "100" are errors.
                        if ((tb.Text == string.Empty) || (Convert.ToInt32(tb.Text, 16) > 255) || Convert.ToInt32(tb.Text, 16) == 0)
                        {
                            tb.Style = (Style)FindResource("TextBoxErrorStyle");
                            ValidationState[tb.Name] = ValidationStates.ERROR;
                        }
                        else
                        {
                            tb.Style = (Style)FindResource("TextBoxNormalStyle");
                            ValidationState[tb.Name] = ValidationStates.OK;
                        }
                        break;
                    case "B04Antenna1RunTimes":
                    case "B04Antenna2RunTimes":
                    case "B04Antenna3RunTimes":
                    case "B04Antenna4RunTimes":
                    case "B04Antenna5RunTimes":
                    case "B04Antenna6RunTimes":
                    case "B04Antenna7RunTimes":
                    case "B04Antenna8RunTimes":
                    case "B04AntennaLoopTimes":
                        // These counts are decimal, not hex, even though this handler's pattern
                        // admits hex letters; text such as "1A" passes the pattern and is then
                        // marked as an error, as it does not parse as a decimal.
                        if ((tb.Text == string.Empty) || !int.TryParse(tb.Text, out int count) || (count > 1000) || count < 1)
                        {
                            tb.Style = (Style)FindResource("TextBoxErrorStyle");
                            ValidationState[tb.Name] = ValidationStates.ERROR;
                        }
                        else
                        {
                            tb.Style = (Style)FindResource("TextBoxNormalStyle");
                            ValidationState[tb.Name] = ValidationStates.OK;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Focus-gained check for the loop delay box. It has the same three-way flow as the hex
        /// handler: a pattern failure, then the IsFocus flag, then a range test.
        /// </summary>
        private void TextBoxGotFocusDecDotValidation(object sender, RoutedEventArgs e)
        {
            TextBox tb = (TextBox)sender;
            // This pattern also admits hex letters. The range test below then decides.
            Regex regex = new Regex(@"\A\b[.0-9a-fA-F]+\b\Z");
            if (regex.IsMatch(tb.Text) == false)
            {
                tb.Style = (Style)FindResource("TextBoxErrorStyle");
                ValidationState[tb.Name] = ValidationStates.ERROR;
                tb.UpdateLayout();
                e.Handled = true;
            }
            else if (IsFocus)
            {
                IsFocus = false;
                tb.Style = (Style)FindResource("TextBoxFocusStyle");
                ValidationState[tb.Name] = ValidationStates.FOCUS;
            }
            else
            {
                switch (tb.Name)
                {

                    case "B04AntennaLoopDelayTime":

                        // The range is the same 0.1 to 86400 seconds as on key-up. double.TryParse
                        // with default styles accepts exponents, so "1E3" passes both the pattern
                        // and the parse as 1000 seconds. "1A" fails the parse and is marked as an
                        // error.
                        if ((tb.Text == string.Empty) || !double.TryParse(tb.Text, out double delay) || delay > 86400 || (delay < 0.1))
                        {
                            tb.Style = (Style)FindResource("TextBoxErrorStyle");
                            ValidationState[tb.Name] = ValidationStates.ERROR;
                        }
                        else
                        {
                            tb.Style = (Style)FindResource("TextBoxNormalStyle");
                            ValidationState[tb.Name] = ValidationStates.OK;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// The first laid-out size becomes the minimum width and height, and the height is also
        /// fixed as the maximum. The window can later grow only wider.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            MinWidth = ActualWidth;
            MinHeight = ActualHeight;
            MaxHeight = ActualHeight;
        }


        /// <summary>
        /// Lets the window be dragged by its title border. DragMove needs the left button held,
        /// which is the button this event reports.
        /// </summary>
        private void OnBorderTitleMouseLeftDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
        /// <summary>
        /// Sets the view model's status message and its colour: dark red when err is true, black
        /// otherwise.
        /// </summary>
        private void MessageShow(string s, bool err)
        {
            if (err) VM.BorderLabelMessageForeground = Brushes.DarkRed;
            else VM.BorderLabelMessageForeground = Brushes.Black;
            VM.BorderLabelMessage = s;

        }

        /// <summary>
        /// 設定按鈕事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSettingButtonClick(object sender, RoutedEventArgs e)
        {
            // Clears any earlier status message before the settings dialog opens.
            MessageShow(string.Empty, false);

            // Detaches the receive handler for the current link so DoReceiveDataWork does not see
            // traffic while RegulationDialog is open. With no link type set, nothing is detached.
            switch (_ConnectType)
            {
                case Reader.ConnectType.COM:
                    _ICOM.CombineDataReceiveEvent -= _CombineDataHandler;
                    break;
                case Reader.ConnectType.USB:
                    _IUSB.USBDataReceiveEvent -= _USBDataHandler;
                    break;
                case Reader.ConnectType.NET:
                    _INet.NetTCPDataReceiveEvent -= _NetTCPDataHandler;
                    break;
            }

            // DoProcess marks the window as busy with regulation until it is reset to DEFAULT
            // below, whether the dialog succeeds or throws.
            DoProcess = CommandStates.REGULATION;
            try
            {
                _RegulationDialog = new RegulationDialog(ReaderService, _ConnectType, _VersionFW, _BaudRate, BorderComboBoxCulture.SelectedItem as CultureInfo);
                // ShowDialog blocks until the dialog closes. Its result is not used; the baud rate
                // and service are read from the dialog afterwards.
                var result = _RegulationDialog.ShowDialog();
                switch (_ConnectType)
                {
                    case Reader.ConnectType.COM:
                        // A serial baud-rate change brings in the dialog's service. The serial
                        // port is then read again from _ICOM, and that same link object is handed
                        // back to the new service.
                        if (!_BaudRate.Equals(_RegulationDialog.GetBaudRate()))
                        {
                            _BaudRate = _RegulationDialog.GetBaudRate();
                            ReaderService = _RegulationDialog.GetService();
                            _SerialPort = _ICOM.GetSerialPort();
                            ReaderService.COM = _ICOM;
                        }
                        // The handler is stored in its field before it is attached, so that the
                        // next detach step above finds it under the same field.
                        _CombineDataHandler = DoReceiveDataWork;
                        _ICOM.CombineDataReceiveEvent += _CombineDataHandler;
                        break;
                    case Reader.ConnectType.USB:
                        // For USB, the baud rate is always taken from the dialog, changed or not.
                        _BaudRate = _RegulationDialog.GetBaudRate();
                        _USBDataHandler = DoReceiveDataWork;
                        _IUSB.USBDataReceiveEvent += _USBDataHandler;
                        break;
                    case Reader.ConnectType.NET:
                        _NetTCPDataHandler = DoReceiveDataWork;
                        _INet.NetTCPDataReceiveEvent += _NetTCPDataHandler;
                        break;
                }
            }
            catch (Exception ex)
            {
                // The handler detached above is attached again, so the window keeps receiving.
                if (_ConnectType == Reader.ConnectType.COM) _ICOM.CombineDataReceiveEvent += _CombineDataHandler;
                else if (_ConnectType == Reader.ConnectType.USB) _IUSB.USBDataReceiveEvent += _USBDataHandler;
                else if (_ConnectType == Reader.ConnectType.NET) _INet.NetTCPDataReceiveEvent += _NetTCPDataHandler;
                MessageBox.Show(ex.ToString());
            }

            // DoInfoWork is started again after every settings run, including one that threw.
            DoProcess = CommandStates.DEFAULT;
            // As a background thread it does not keep the process alive once the window has
            // closed.
            SettingThread = new Thread(new ThreadStart(DoInfoWork))
            {
                IsBackground = true
            };
            SettingThread.Start();
        }


        /// <summary>
        /// Acts only while the status tag reads "True". It closes the active link, marks the window
        /// as disconnected, disables every control group and clears the status, firmware and reader
        /// ID texts.
        /// </summary>
        private void OnCloseConnectClick(object sender, RoutedEventArgs e)
        {
            if (BorderCheckBoxStatus.Tag.ToString() == "True")
            {
                switch (_ConnectType)
                {
                    case Reader.ConnectType.COM:
                        _ICOM.Close();
                        break;
                    case Reader.ConnectType.NET:
                        _INet.Close();
                        break;
                    case Reader.ConnectType.USB:
                        _IUSB.Close();
                        break;
                }
                BorderCheckBoxStatus.Tag = "False";
                GroupStatusControl(GroupStatus.ALL, false);
                // Only the exact tag "en-US" gets the English text; every other culture gets the
                // Chinese one. The same test picks the texts in the connect path below.
                MessageShow(Culture.IetfLanguageTag == "en-US" ? "Disconnected" : "已中斷連線", false);
                VM.BorderTextBlockStatus = string.Empty;
                VM.BorderFirmwareVersion = string.Empty;
                VM.BorderTBReaderID = string.Empty;
            }
        }


        private void OnOpenConnectClick(object sender, RoutedEventArgs e)
        {

            OpenConnectDialog();
        }

        /// <summary>
        /// Runs only while disconnected. It stops repeat reads and the antenna test, resets the two
        /// read button captions, then shows a modal connect dialog seeded from the current link
        /// type. The serial dialog gets only the baud rate, the USB dialog gets the current USB
        /// link, and the TCP dialog gets the address and port saved from the last TCP connection.
        /// </summary>
        private void OpenConnectDialog()
        {
            if (BorderCheckBoxStatus.Tag.ToString() == "False")
            {
                IsReceiveDataWork = false;
                IsB02Repeat = false;
                VM.B02GroupUButton = Culture.IetfLanguageTag == "en-US" ? "Multi(U)" : "讀取(U)";
                VM.B02GroupQButton = Culture.IetfLanguageTag == "en-US" ? "EPC(Q)" : "讀取(Q)";
                B04AntennaTestEndWork();
                switch (_ConnectType)
                {
                    case Reader.ConnectType.COM:
                        _ConnectDialog = new ConnectDialog(_BaudRate);              //to show connect dialog
                        break;
                    case Reader.ConnectType.USB:
                        _ConnectDialog = new ConnectDialog(_BaudRate, _IUSB);
                        break;
                    case Reader.ConnectType.NET:
                        _ConnectDialog = new ConnectDialog(_BaudRate, _INetInfo);
                        break;
                }
                _ConnectDialog.ShowDialog();
                // A dialog result of false closes the main window. A result of true wires up the
                // new link. A null result changes nothing, and only the dialog is closed.
                if (_ConnectDialog.DialogResult.HasValue && !_ConnectDialog.DialogResult.Value)
                {
                    Close();
                }
                else if (_ConnectDialog.DialogResult.HasValue && _ConnectDialog.DialogResult.Value)
                {
                    BorderCheckBoxStatus.Tag = "True";
                    // The dialog decides the link type, so a connection may switch, for example,
                    // from serial to TCP here.
                    switch (_ConnectDialog.GetIType())
                    {
                        case Reader.ConnectType.COM:
                            _ConnectType = Reader.ConnectType.COM;
                            ReaderService = _ConnectDialog.GetService();
                            _ICOM = _ConnectDialog.GetICOM();
                            _SerialPort = _ICOM.GetSerialPort();
                            // The port's numeric rate is converted by ICOM.GetBaudRate into the
                            // form kept in _BaudRate, which later seeds the connect and settings
                            // dialogs.
                            _BaudRate = ICOM.GetBaudRate(_SerialPort.BaudRate);
                            _CombineDataHandler = DoReceiveDataWork;
                            _ICOM.CombineDataReceiveEvent += _CombineDataHandler;
                            ReaderService.COM = _ICOM;
                            VM.BorderTextBlockStatus = string.Format("{0} ({1},{2},{3},{4})",
                                _SerialPort.PortName,
                                _SerialPort.BaudRate,
                                _SerialPort.DataBits,
                                _SerialPort.Parity,
                                _SerialPort.StopBits);
                            break;
                        case Reader.ConnectType.NET:
                            _ConnectType = Reader.ConnectType.NET;
                            ReaderService = _ConnectDialog.GetService();
                            _INet = _ConnectDialog.GetINET();
                            _NetTCPDataHandler = DoReceiveDataWork;
                            _INet.NetTCPDataReceiveEvent += _NetTCPDataHandler;
                            ReaderService.NET = _INet;
                            VM.BorderTextBlockStatus = string.Format("{0}:{1}", _INet.IP(), _INet.Port());
                            // The address and port are kept in _INetInfo so the next TCP connect
                            // dialog opens with them filled in.
                            _INetInfo.IP = _INet.IP();
                            _INetInfo.Port = _INet.Port();

                            break;
                        case Reader.ConnectType.USB:
                            _ConnectType = Reader.ConnectType.USB;
                            ReaderService = _ConnectDialog.GetService();
                            _IUSB = _ConnectDialog.GetIUSB();
                            _USBDataHandler = DoReceiveDataWork;
                            _IUSB.USBDataReceiveEvent += _USBDataHandler;
                            ReaderService.USB = _IUSB;
                            VM.BorderTextBlockStatus = string.Format("{0}, VID:{1},PID:{2}" ,_IUSB.ProductName,_IUSB.VendorId, _IUSB.ProductID);
                            break;
                    }
                    // DoInfoWork starts only after the receive handler of the new link is
                    // attached, on a background thread as in the settings path.
                    SettingThread = new Thread(new ThreadStart(DoInfoWork))
                    {
                        IsBackground = true
                    };
                    SettingThread.Start();
                    GroupStatusControl(GroupStatus.ALL, true);
                    MessageShow(Culture.IetfLanguageTag == "en-US" ? "Reconnect" : "已重新連線", false);
                }
                // The dialog object is closed after every outcome, including after the main window
                // itself was asked to close.
                _ConnectDialog.Close();
            }
        }

        /// <summary>
        /// Stores the selected culture on the window. Shared resources are switched only when their
        /// culture is already set and differs. The run button's caption is then set again from the
        /// resources.
        /// </summary>
        private void OnComboBoxCultureSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CultureInfo culture = BorderComboBoxCulture.SelectedItem as CultureInfo;
            Culture = culture;
            // When Properties.Resources.Culture is null, ChangeCulture is not called, even though
            // Culture has been updated.
            if (Properties.Resources.Culture != null && !Properties.Resources.Culture.Equals(culture))
                CulturesHelper.ChangeCulture(culture);
            B04AntennaRunButton.Content = Properties.Resources.B04AntennaRun;
        }
        /// <summary>
        /// A title radio button's Tag of 1 to 4 selects tab index 0 to 3. Any other number leaves
        /// the tab as it is, and a Tag that is not a number makes Convert.ToInt32 throw. Switching
        /// tabs clears the status message and resets DoProcess.
        /// </summary>
        private void OnRadioButtonTitleChecked(object sender, RoutedEventArgs e)
        {
            RadioButton rb = sender as RadioButton;
            // Returns while TabControlPage is still null, such as when a radio button is checked
            // before the tab control exists.
            if (TabControlPage == null) return;
            switch (Convert.ToInt32(rb.Tag.ToString()))
            {
                case 1:
                    TabControlPage.SelectedIndex = 0;
                    break;
                case 2:
                    TabControlPage.SelectedIndex = 1;
                    break;
                case 3:
                    TabControlPage.SelectedIndex = 2;
                    break;
                case 4:
                    TabControlPage.SelectedIndex = 3;
                    break;
            }

            MessageShow(string.Empty, false);
            DoProcess = CommandStates.DEFAULT;
        }

        /// <summary>
        /// Closes the active link if it is open, then closes the window. USB and TCP are checked
        /// through their link objects, which must already exist for those link types.
        /// </summary>
        private void OnButtonCloseClick(object sender, RoutedEventArgs e)
        {

            switch (_ConnectType)
            {
                // With no connection type chosen yet, the serial link is the one checked and
                // closed, if one was ever opened.
                case Reader.ConnectType.NONE:
                case Reader.ConnectType.COM:
                    if (_ICOM != null && _ICOM.IsOpen())
                        _ICOM.Close();
                    break;
                case Reader.ConnectType.USB:
                    if (_IUSB.IsOpen)
                        _IUSB.Close();
                    break;
                case Reader.ConnectType.NET:
                    if (_INet.IsConnected())
                        _INet.Close();
                    break;
            }
            Close();
        }

        /// <summary>
        /// Keeps the selected tab's index in TabCtrlIndex. A sender that is not a TabControl is
        /// ignored.
        /// </summary>
        private void TabControlPageSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TabControl tc;
            if ((tc = sender as TabControl) != null)
            {
                TabCtrlIndex = tc.SelectedIndex;
            }
        }
    }
}
