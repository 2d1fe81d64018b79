/*
 * Handles replies from an RFID reader and checks what the user types into hex and decimal text
 * boxes. Serial, Ethernet and USB receive events are adapted into one ReceiveDataWork call that
 * takes a status and the reply text. A status other than OK or OTHER closes the active transport,
 * resets the window and reopens the connect dialog. An OK reply is handled according to the
 * pending command stored in DoProcess. One-shot commands reset DoProcess to DEFAULT and clear
 * IsReceiveDataWork on their first reply, while inventory-style commands keep receiving until the
 * reply is exactly "\nU\r\n" or "\nX\r\n". Key handlers block disallowed keys before they reach a
 * text box, then check the whole text on key release, record OK or ERROR in ValidationState under
 * the control's name and switch between the normal and error styles.
 */
namespace RFID.Utility
{
    using log4net;
    using Microsoft.Win32;
    using RFID.Service;
    using RFID.Service.Interface.COM;
    using RFID.Service.Interface.NET;
    using RFID.Service.Interface.USB;
    using System;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO.Ports;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Threading;
    
    public partial class MainWindow : Window, IDisposable
    {
        #region privated methods
        /// <summary>
        /// Each of these three overloads unwraps one transport's event argument and passes only its
        /// Status and Data on, so serial, Ethernet and USB replies all take the same path; the
        /// sender is not used.
        /// </summary>
        private void DoReceiveDataWork(object sender, ICOM.CombineDataReceiveArgument e) => this.ReceiveDataWork(e.Status, e.Data);

        private void DoReceiveDataWork(object sender, INET.DataReceiveArgument e) => this.ReceiveDataWork(e.Status, e.Data);

        private void DoReceiveDataWork(object sender, IUSB.USBDataReceiveArgument e) => this.ReceiveDataWork(e.Status, e.Data);

        /// <summary>
        /// Raw serial data events are subscribed through this handler but nothing is done with them
        /// here.
        /// </summary>
        private void DoRawReceiveDataWork(object sender, ICOM.RawDataReceiveArgument e) 
        {
        }

        /// <summary>
        /// Handles one reply. On failure s_crlf is the text shown to the user; on success it is the
        /// reply with its line endings, as the literal "\nU\r\n" comparisons show. Clearing
        /// IsReceiveDataWork marks the exchange for the pending command as finished, and resetting
        /// DoProcess to DEFAULT makes later unsolicited replies fall to the DEFAULT case.
        /// </summary>
        private void ReceiveDataWork(ReadStatus status, string s_crlf)
        {
            // Scratch values for the GPIO and timing branches; each case that reads one assigns it
            // first.
            DateTime dtemp;
            byte[] temp_buffer;
            TimeSpan bTS;
            TimeSpan aTS;
            TimeSpan ts;

            // OTHER ends the exchange without closing the link, resetting DoProcess or touching
            // the UI.
            if (status == ReadStatus.OTHER) { IsReceiveDataWork = false; return; }

            // Every other non-OK status counts as a link failure. The transport chosen by
            // _ConnectType is closed first, and a connect type outside these three closes nothing.
            if (status != ReadStatus.OK)
            {
                switch (_ConnectType)
                {
                    case ReaderService.ConnectType.UART:
                        _ICOM.Close();
                        break;
                    case ReaderService.ConnectType.ETHERNET:
                        _INet.Close();
                        break;
                    case ReaderService.ConnectType.USB:
                        _IUSB.Close();
                        break;
                }
                IsB02ThreadRunCtrl = false; // 允許B01結束 C# 0105
                IsReceiveDataWork = false;
                // Dispatcher.Invoke blocks this thread until the UI reset has run on the
                // dispatcher, so the window is cleared before the dialog thread starts.
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                    () =>
                    {
                        MessageShow(s_crlf, false);
                        // GroupControl
                        GroupStatusControl(GroupStatus.ALL, false);
                        // Buttom
                        this.BorderCheckBoxStatus.Tag = "False";
                        this.VM.BorderTextBlockStatus = string.Empty;
                        this.VM.BorderFirmwareVersion = string.Empty;
                        this.VM.BorderTBReaderID = string.Empty;
                        // DoProcess goes back to DEFAULT so a later reply is not taken as the
                        // answer to the command that failed.
                        DoProcess = CommandStates.DEFAULT;
                    }
                ));
                // Dialog handling is queued from a separate background thread, which then invokes
                // onto the dispatcher; as a background thread it does not keep the process alive
                // when the application exits.
                Thread dialogThread = new Thread(new ThreadStart(() =>
                {
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                      () =>
                      {
                          // 關閉Dialogs
                          if (_RegulationDialog != null && _RegulationDialog.IsActive) _RegulationDialog.Close();
                          // Before the edit-command dialog closes, its sequences replace both
                          // B02Item02Commands and the list box source, so changes made in the
                          // dialog are kept.
                          if (_EditCommandDialog != null && _EditCommandDialog.IsActive)
                          {
                              B02Item02ListBox.ItemsSource = B02Item02Commands = _EditCommandDialog.GetSequences();
                              B02Item02ListBox.Items.Refresh(); // 更新
                              _EditCommandDialog.Close();
                          }
                          // Once any open dialogs are closed, the connect dialog is shown so a new
                          // connection can be made.
                          OpenConnectDialog();
                      }
                    ));
                }))
                { IsBackground = true };
                dialogThread.Start();
                // Failed replies never reach the command-state dispatch below.
                return;
            }
            // The command recorded in DoProcess before sending selects how this reply is parsed
            // and where it is shown.
            switch (DoProcess)
            {
                // Selection, password and custom replies are only written to the page 1 info view.
                case CommandStates.SELECT:
                case CommandStates.PASSWORD:
                case CommandStates.CUSTOM:
                    this.B01DisplayInfoMsg("RX", s_crlf);
                    DoProcess = CommandStates.DEFAULT;
                    IsReceiveDataWork = false; // 關閉啟掃描功能
                    return;
                case CommandStates.EPC:
                    // The EPC box receives the reply after Format.RemoveCRLFandTarget strips the
                    // line endings and the 'Q' marker.
                    this.VM.B01GroupEPCTextBoxEPC = Format.RemoveCRLFandTarget(s_crlf, 'Q');
                    this.B01DisplayInfoMsg("RX", s_crlf);
                    DoProcess = CommandStates.DEFAULT;
                    IsReceiveDataWork = false; // 關閉啟掃描功能
                    return;
                case CommandStates.TID:
                    this.VM.B01GroupEPCTextBoxTID = Format.RemoveCRLFandTarget(s_crlf, 'R');
                    this.B01DisplayInfoMsg("RX", s_crlf);
                    DoProcess = CommandStates.DEFAULT;
                    IsReceiveDataWork = false; // 關閉啟掃描功能
                    return;
                // The read box gets the reply with 'R' and line endings stripped. When the raw
                // reply has no 'R', that stripped text is handed to ErrorCodeCheck; when it has
                // one, an empty string is passed. Example: "\nR12AB\r\n" contains 'R', so
                // ErrorCodeCheck receives "".
                case CommandStates.READ:
                    this.VM.B01GroupRWTextBoxRead = Format.RemoveCRLFandTarget(s_crlf, 'R');
                    this.ErrorCodeCheck(CommandStates.READ, s_crlf.IndexOf('R') == -1 ? this.VM.B01GroupRWTextBoxRead : string.Empty);
                    this.B01DisplayInfoMsg("RX", s_crlf);
                    DoProcess = CommandStates.DEFAULT;
                    IsReceiveDataWork = false; // 關閉啟掃描功能
                    return;
                // Write, lock and kill replies are all checked with the KILL state, using the
                // reply with only its line endings removed.
                case CommandStates.WRITE:
                case CommandStates.LOCK:
                case CommandStates.KILL:
                    this.ErrorCodeCheck(CommandStates.KILL, Format.RemoveCRLF(s_crlf));
                    this.B01DisplayInfoMsg("RX", s_crlf);
                    DoProcess = CommandStates.DEFAULT;
                    IsReceiveDataWork = false; // 關閉啟掃描功能
                    return;
                // The reply is expected as 5 bytes. The text of the third byte is parsed as a
                // decimal mask in which bit 0x4 drives the 10 checkbox, 0x2 the 11 checkbox and
                // 0x1 the 14 checkbox.
                case CommandStates.GPIO_CONFIG: // 設定GPIO Configuration
                    this.B01DisplayInfoMsg("RX", s_crlf);
                    DoProcess = CommandStates.DEFAULT;
                    IsReceiveDataWork = false; // 關閉啟掃描功能
                    // Only a non-null 5-byte result is used; any other length shows the error
                    // message. int.Parse throws if the third byte's text is not a decimal number.
                    temp_buffer = Format.StringToBytes(s_crlf);
                    if (temp_buffer != null && temp_buffer.Length == 5)
                    {
                        int tmp = int.Parse(Format.ByteToString(temp_buffer[2]));
                        int last = GPIOConfigurMask;
                        // Only bits that differ from GPIOConfigurMask are applied. For each
                        // changed bit, the matching IsGetGPIOConfiguration flag is raised and the
                        // checkbox follows the new bit.
                        if (tmp != last)
                        {
                            // XOR isolates the changed bits. Example: last 5 (101) and new 3 (011)
                            // give 6, so 10 is unchecked and 11 is checked, while 14 stays as it
                            // was and its flag is not raised.
                            if (((tmp ^ last) & 0x4) == 0x4)
                            {
                                IsGetGPIOConfiguration10 = true;
                                if ((tmp & 4) > 0) this.VM.B01GroupGPIOCheckBoxConfigur10IsChecked = true; else this.VM.B01GroupGPIOCheckBoxConfigur10IsChecked = false;
                            }
                            if (((tmp ^ last) & 0x2) == 0x2)
                            {
                                IsGetGPIOConfiguration11 = true;
                                if ((tmp & 2) > 0) this.VM.B01GroupGPIOCheckBoxConfigur11IsChecked = true; else this.VM.B01GroupGPIOCheckBoxConfigur11IsChecked = false;
                            }
                            if (((tmp ^ last) & 0x1) == 0x1)
                            {
                                IsGetGPIOConfiguration14 = true;
                                if ((tmp & 1) > 0) this.VM.B01GroupGPIOCheckBoxConfigur14IsChecked = true; else this.VM.B01GroupGPIOCheckBoxConfigur14IsChecked = false;
                            }
                        }
                    }
                    else
                    {
                        // The error text is English only when the culture tag is exactly "en-US";
                        // every other culture gets the Chinese text.
                        this.MessageShow(Culture.IetfLanguageTag == "en-US" ? "Set GPIO configuration error." : "設定GPIO configuration失敗", false);
                    }
                    return;
                // Single-pin configuration replies use the parsed third byte as an index into
                // VM.GPIOConfig to pick the configuration combo box item. A value outside that
                // collection's range throws.
                case CommandStates.GPIO_CONFIG_10C:
                case CommandStates.GPIO_CONFIG_10UC:
                case CommandStates.GPIO_CONFIG_11C:
                case CommandStates.GPIO_CONFIG_11UC:
                case CommandStates.GPIO_CONFIG_14C:
                case CommandStates.GPIO_CONFIG_14UC:
                    this.B01DisplayInfoMsg("RX", s_crlf);
                    DoProcess = CommandStates.DEFAULT;
                    IsReceiveDataWork = false; // 關閉啟掃描功能
                    temp_buffer = Format.StringToBytes(s_crlf);
                    if (temp_buffer.Length == 5)
                    {
                        this.VM.B01GroupGPIOComboBoxConfigur = this.VM.GPIOConfig[int.Parse(Format.ByteToString(temp_buffer[2]))];
                    }
                    return;
                // Each bit of the parsed mask is compared with its pin checkbox, using the same
                // 0x4/0x2/0x1 mapping as the configuration reply. Only a pin whose bit differs
                // from its checkbox has its IsGetGPIOPin flag raised and its box updated;
                // unchanged pins leave their flag alone.
                case CommandStates.GPIO_PINS:
                    this.B01DisplayInfoMsg("RX", s_crlf);
                    DoProcess = CommandStates.DEFAULT;
                    IsReceiveDataWork = false; // 關閉啟掃描功能
                    temp_buffer = Format.StringToBytes(s_crlf);
                    if (temp_buffer != null && temp_buffer.Length == 5)
                    {
                        int tmp = int.Parse(Format.ByteToString(temp_buffer[2]));
                        // Example: mask 4 sets pin 10 High and pins 11 and 14 Low, and only the
                        // boxes that actually change state raise their flags.
                        if ((tmp & 0x4) > 0)
                        {
                            if (!this.VM.B01GroupGPIOCheckBoxPin10IsChecked)
                            {
                                IsGetGPIOPin10 = true;
                                this.VM.B01GroupGPIOCheckBoxPin10IsChecked = true; // set High
                            }
                        }
                        else
                        {
                            if (this.VM.B01GroupGPIOCheckBoxPin10IsChecked)
                            {
                                IsGetGPIOPin10 = true;
                                this.VM.B01GroupGPIOCheckBoxPin10IsChecked = false; // set Low
                            }
                        }
                        if ((tmp & 0x2) > 0)
                        {
                            if (!this.VM.B01GroupGPIOCheckBoxPin11IsChecked)
                            {
                                IsGetGPIOPin11 = true;
                                this.VM.B01GroupGPIOCheckBoxPin11IsChecked = true; // set High
                            }
                        }
                        else
                        {
                            if (this.VM.B01GroupGPIOCheckBoxPin11IsChecked)
                            {
                                IsGetGPIOPin11 = true;
                                this.VM.B01GroupGPIOCheckBoxPin11IsChecked = false; // set Low
                            }
                        }
                        if ((tmp & 0x1) > 0)
                        {
                            if (!this.VM.B01GroupGPIOCheckBoxPin14IsChecked)
                            {
                                IsGetGPIOPin14 = true;
                                this.VM.B01GroupGPIOCheckBoxPin14IsChecked = true; // set High
                            }
                        }
                        else
                        {
                            if (this.VM.B01GroupGPIOCheckBoxPin14IsChecked)
                            {
                                IsGetGPIOPin14 = true;
                                this.VM.B01GroupGPIOCheckBoxPin14IsChecked = false; // set Low
                            }
                        }
                    }
                    else
                        this.MessageShow(Culture.IetfLanguageTag == "en-US" ? "Set GPIO Pins error." : "設定GPIO Pins失敗", false);
                    return;
                // Status checkboxes copy the three bits directly, with no comparison and no IsGet
                // flags. Example: mask 6 checks 10 and 11 and unchecks 14.
                case CommandStates.GPIO_GET_PINS:
                    this.B01DisplayInfoMsg("RX", s_crlf);
                    DoProcess = CommandStates.DEFAULT;
                    IsReceiveDataWork = false; // 關閉啟掃描功能
                    temp_buffer = Format.StringToBytes(s_crlf);
                    if (temp_buffer.Length == 5)
                    {
                        int tmp = int.Parse(Format.ByteToString(temp_buffer[2]));
                        if ((tmp & 0x4) > 0)
                        {
                            this.VM.B01GroupGPIOCheckBoxStatus10IsChecked = true;
                        }
                        else
                        {
                            this.VM.B01GroupGPIOCheckBoxStatus10IsChecked = false;
                        }
                        if ((tmp & 0x2) > 0)
                        {
                            this.VM.B01GroupGPIOCheckBoxStatus11IsChecked = true;
                        }
                        else
                        {
                            this.VM.B01GroupGPIOCheckBoxStatus11IsChecked = false;
                        }
                        if ((tmp & 0x1) > 0)
                        {
                            this.VM.B01GroupGPIOCheckBoxStatus14IsChecked = true;
                        }
                        else
                        {
                            this.VM.B01GroupGPIOCheckBoxStatus14IsChecked = false;
                        }
                    }
                    return;
                // Single-pin set replies select the pins combo box item through the same
                // GPIOConfig index lookup.
                case CommandStates.GPIO_PIN_10C:
                case CommandStates.GPIO_PIN_10UC:
                case CommandStates.GPIO_PIN_11C:
                case CommandStates.GPIO_PIN_11UC:
                case CommandStates.GPIO_PIN_14C:
                case CommandStates.GPIO_PIN_14UC:
                    this.B01DisplayInfoMsg("RX", s_crlf);
                    DoProcess = CommandStates.DEFAULT;
                    IsReceiveDataWork = false; // 關閉啟掃描功能
                    temp_buffer = Format.StringToBytes(s_crlf);
                    if (temp_buffer.Length == 5)
                    {
                        this.VM.B01GroupGPIOComboBoxPins = this.VM.GPIOConfig[int.Parse(Format.ByteToString(temp_buffer[2]))];
                    }
                    return;
                // Page 2 one-shot commands log the reply with the current time and a false flag,
                // then end the exchange.
                case CommandStates.B02_T:
                case CommandStates.B02_P:
                case CommandStates.B02ITEM02_R:
                case CommandStates.B02ITEM02_W:
                case CommandStates.B02ITEM02_P:
                case CommandStates.B02ITEM02_T:
                case CommandStates.B02ITEM02_L:
                case CommandStates.B02ITEM02_CUSTOMIZE:
                    this.B02DisplayInfoMsg("RX", s_crlf, false, DateTime.Now);
                    DoProcess = CommandStates.DEFAULT;
                    IsReceiveDataWork = false; // 關閉啟掃描功能
                    return;
                // Inventory-style commands send many reply lines. Every line is logged with a true
                // flag and fed to the statistics with 'U' stripped. IsReceiveSubDataWork is set on
                // each line, and the command stays active until a terminal line arrives.
                case CommandStates.B02_UR_SLOTQ:
                case CommandStates.B02_UR:
                case CommandStates.B02_U_SLOTQ:
                case CommandStates.B02_U:
                case CommandStates.B02ITEM02_UR_SLOTQ:
                case CommandStates.B02ITEM02_UR:
                case CommandStates.B02ITEM02_U_SLOTQ:
                case CommandStates.B02ITEM02_U:
                    // Process End Get RunTime
                    dtemp = DateTime.Now;
                    this.B02DisplayInfoMsg("RX", s_crlf, true, dtemp);
                    this.B02DisplayStatisticsMsg(Format.RemoveCRLFandTarget(s_crlf, 'U'));
                    IsReceiveSubDataWork = true; // 開始應撞作用 2014/10/30
                    // Only a reply that is exactly "\nU\r\n" or "\nX\r\n" ends the run. Longer
                    // lines that contain U are data and keep the command running.
                    if (s_crlf.Equals("\nU\r\n") || s_crlf.Equals("\nX\r\n"))
                    {
                        // Duration() takes the absolute difference, so subtracting in either order
                        // gives the elapsed time since B02Item02CommandStartTime. That time is
                        // added to the running total, and the average shown is B02ListViewTagCount
                        // divided by total seconds, rounded to one decimal. Example: 50 tags over
                        // 20 s shows "2.5".
                        TimeSpan TS = new TimeSpan(dtemp.Ticks);
                        TimeSpan TS2 = new TimeSpan(B02Item02CommandStartTime.Ticks);
                        ts = TS2.Subtract(TS).Duration();
                        // 改變計時方式 2014/11/14
                        B02Item02CommandRunTimesCount += ts.TotalSeconds;
                        this.VM.B02GroupRecordTextBlockTimeAvgCount = (B02ListViewTagCount / B02Item02CommandRunTimesCount).ToString("0.0");

                        // An "\nX\r\n" ending is also passed to ErrorCodeCheck as "X" under the
                        // B02_UR_SLOTQ state.
                        if (s_crlf.Equals("\nX\r\n")) this.ErrorCodeCheck(CommandStates.B02_UR_SLOTQ, "X"); // 2014/12/10 +X 錯誤檢查, 補上40000
                        DoProcess = CommandStates.DEFAULT;
                        IsReceiveDataWork = false;
                    }
                    return;
                // Q-type commands finish on their first reply. The elapsed time is added to the
                // total and the average is updated in the same way, and then the command ends.
                case CommandStates.B02_QR:
                case CommandStates.B02_Q:
                case CommandStates.B02ITEM02_QR:
                case CommandStates.B02ITEM02_Q:
                    // Process End Get RunTime
                    dtemp = DateTime.Now;
                    this.B02DisplayInfoMsg("RX", s_crlf, false, dtemp);
                    this.B02DisplayStatisticsMsg(Format.RemoveCRLFandTarget(s_crlf, 'Q'));
                    aTS = new TimeSpan(dtemp.Ticks);
                    bTS = new TimeSpan(B02Item02CommandStartTime.Ticks);
                    ts = bTS.Subtract(aTS).Duration(); // 結束時間
                    // 改變計時方式 2014/11/14
                    B02Item02CommandRunTimesCount += ts.TotalSeconds;
                    this.VM.B02GroupRecordTextBlockTimeAvgCount = (B02ListViewTagCount / B02Item02CommandRunTimesCount).ToString("0.0");
                    DoProcess = CommandStates.DEFAULT;
                    IsReceiveDataWork = false; // 關閉啟掃描功能
                    return;
                // Page 3 replies are kept in EMTemp in a different form for each command: raw for
                // select, line endings removed for write, and 'R' stripped for read.
                case CommandStates.B03_SELECT:
                    this.B03DisplayInfoMsg("RX", s_crlf, false);
                    EMTemp = s_crlf;
                    DoProcess = CommandStates.DEFAULT;
                    IsReceiveDataWork = false; // 關閉啟掃描功能
                    return;
                case CommandStates.B03_WRITE:
                    this.B03DisplayInfoMsg("RX", s_crlf, false);
                    EMTemp = Format.RemoveCRLF(s_crlf);
                    DoProcess = CommandStates.DEFAULT;
                    IsReceiveDataWork = false; // 關閉啟掃描功能
                    return;
                case CommandStates.B03_READ:
                    this.B03DisplayInfoMsg("RX", s_crlf, false);
                    EMTemp = Format.RemoveCRLFandTarget(s_crlf, 'R');
                    DoProcess = CommandStates.DEFAULT;
                    IsReceiveDataWork = false; // 關閉啟掃描功能
                    return;
                // Page 3 inventory works like the page 2 inventory but has no timing. On the
                // terminal line it clears IsReceiveDataWork and shows the process-end message;
                // DoProcess is not reset in this branch.
                case CommandStates.B03_GET:
                    this.B03DisplayInfoMsg("RX", s_crlf, false);
                    this.B03DisplayStatisticsMsg(Format.RemoveCRLFandTarget(s_crlf, 'U'));
                    IsReceiveSubDataWork = true; // 開始應撞作用 2014/10/30
                    if (s_crlf.Equals("\nU\r\n") || s_crlf.Equals("\nX\r\n"))
                    {
                        if (s_crlf.Equals("\nX\r\n")) this.ErrorCodeCheck(CommandStates.B02_UR_SLOTQ, "X"); // 2014/12/10 +X 錯誤檢查, 補上40000
                        IsReceiveDataWork = false;
                        this.MessageShow(Culture.IetfLanguageTag == "en-US" ? "Process end" : "執行結束", false);
                    }
                    return;
                // EMTemp gets the reply with 'Y' stripped when it contains 'Y', and is emptied
                // otherwise.
                case CommandStates.CUSTOM_EM:
                    this.B03DisplayInfoMsg("RX", s_crlf, false);
                    if (s_crlf.IndexOf('Y') != -1)
                    {
                        EMTemp = Format.RemoveCRLFandTarget(s_crlf, 'Y');
                    }
                    else EMTemp = string.Empty;
                    DoProcess = CommandStates.DEFAULT;
                    IsReceiveDataWork = false; // 關閉啟掃描功能
                    return;
                // The raw reply, with its line endings made visible by Format.ShowCRLF, goes to
                // the page 4 log. IsB04AntennaSetPinWork becomes true only when the parsed third
                // byte equals B04AntennaTempData; a reply of the wrong length sets it false and
                // shows an error.
                case CommandStates.B04_GPIO_PINS:
                    this.B04RAWLOG(string.Format("[RX]{0}", Format.ShowCRLF(s_crlf)));
                    temp_buffer = Format.StringToBytes(s_crlf);
                    if (temp_buffer != null && temp_buffer.Length == 5)
                    {
                        int tmp = int.Parse(Format.ByteToString(temp_buffer[2]));
                        if (B04AntennaTempData.Equals((byte)tmp)) IsB04AntennaSetPinWork = true;
                        else IsB04AntennaSetPinWork = false;
                    }
                    else
                    {
                        IsB04AntennaSetPinWork = false;
                        this.MessageShow(Culture.IetfLanguageTag == "en-US" ? "Set GPIO Pins error." : "設定GPIO Pins失敗", false);
                    }
                    DoProcess = CommandStates.DEFAULT;
                    IsReceiveDataWork = false; // 關閉啟掃描功能
                    return;
                // Antenna inventory states follow the streaming pattern: each line is logged raw
                // and added to the page 4 statistics, and a terminal U or X line resets DoProcess
                // and ends the exchange. No timing is kept here.
                case CommandStates.B04_ANTENNA01:
                case CommandStates.B04_ANTENNA02:
                case CommandStates.B04_ANTENNA03:
                case CommandStates.B04_ANTENNA04:
                case CommandStates.B04_ANTENNA05:
                case CommandStates.B04_ANTENNA06:
                case CommandStates.B04_ANTENNA07:
                case CommandStates.B04_ANTENNA08:
                    this.B04RAWLOG(string.Format("[RX]{0}", Format.ShowCRLF(s_crlf)));
                    this.B04DisplayStatisticsMsg(Format.RemoveCRLFandTarget(s_crlf, 'U'));
                    IsReceiveSubDataWork = true; // 開始應撞作用 2014/10/30
                    if (s_crlf.Equals("\nU\r\n") || s_crlf.Equals("\nX\r\n"))
                    {
                        if (s_crlf.Equals("\nX\r\n")) this.ErrorCodeCheck(CommandStates.B02_UR_SLOTQ, "X"); // 2014/12/10 +X 錯誤檢查, 補上40000
                        DoProcess = CommandStates.DEFAULT;
                        IsReceiveDataWork = false;
                    }
                    return;
                // INFO only ends the exchange; the reply is not displayed and DoProcess is left as
                // it is.
                case CommandStates.INFO:
                    IsReceiveDataWork = false;
                    return;
                // REGULATION returns with DoProcess and IsReceiveDataWork both unchanged.
                case CommandStates.REGULATION:
                    return;
                // Replies that arrive with no pending command are routed by TabCtrlIndex. Page 1
                // logs them. Page 2 logs them, counts each exact "\nU\r\n" in B02ListViewRunCount,
                // and feeds any reply containing U or Q to the statistics, so a line with both
                // letters is fed twice. Other tabs ignore the reply.
                case CommandStates.DEFAULT:
                    // 不同分頁接收指令要處理內容不一樣
                    if (TabCtrlIndex == 0) // PAGE1
                    {
                        this.B01DisplayInfoMsg("RX", s_crlf);
                    }
                    else if (TabCtrlIndex == 1) // PAGE2
                    {
                        this.B02DisplayInfoMsg("RX", s_crlf, false, DateTime.Now);
                        if (s_crlf.IndexOf("U") != -1)
                        {
                            // 偵測B02清單執行
                            if (s_crlf.Equals("\nU\r\n")) B02ListViewRunCount++;
                            this.B02DisplayStatisticsMsg(Format.RemoveCRLFandTarget(s_crlf, 'U'));
                        }
                        if (s_crlf.IndexOf("Q") != -1)
                        {
                            // 偵測B02清單執行
                            this.B02DisplayStatisticsMsg(Format.RemoveCRLFandTarget(s_crlf, 'Q'));
                        }
                    }
                    return;
            }
            // This is reached only for a state with no case above. The reply is logged on page 1,
            // and DoProcess and IsReceiveDataWork are left unchanged.
            this.B01DisplayInfoMsg("RX", s_crlf);
        }

        /** 數字驗證
         **/
        private void TextBoxPreviewKeyDownValidation(object sender, KeyEventArgs e)
        {
            // Allows digits, A–F, Backspace and Left/Right, and marks every other key handled so
            // the text box never receives it. The range tests depend on D0–D9, NumPad0–NumPad9 and
            // A–F being consecutive values in the WPF Key enum.
            TextBox _this = (TextBox)sender;

            if (e.Key >= Key.D0 && e.Key <= Key.D9 || (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) || (e.Key >= Key.A && e.Key <= Key.F) || e.Key == Key.Back || e.Key == Key.Left || e.Key == Key.Right)
            {
                switch (_this.Name)
                {
                    // In the write-data and select-bit-data boxes, even an allowed key is blocked
                    // while the matching Length value in the view model is empty. Focus then moves
                    // to that Length box and a prompt asks for it to be filled in first.
                    case "B01GroupRWTextBoxWrite":
                    case "B01GroupPreSetSelectBitData":
                        if (_this.Name.Equals("B01GroupRWTextBoxWrite"))
                        {
                            if (this.VM.B01GroupRWTextBoxLength == string.Empty)
                            {
                                e.Handled = true;
                                this.B01GroupRWTextBoxLength.Focus();
                                MessageBox.Show("請先編輯[Length]。", "Information", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                            }
                        }
                        else // B01GroupPreSetSelectBitData
                        {
                            if (this.VM.B01GroupPreSetSelectBitLength == string.Empty)
                            {
                                e.Handled = true;
                                this.B01GroupPreSetSelectBitLength.Focus();
                                MessageBox.Show("請先編輯[Length]。", "Information", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                            }
                        }
                        break;

                }
            }
            else
            {
                e.Handled = true;
            }
        }

        /** 數字驗證 Dec
         **/
        private void TextBoxPreviewKeyDownDecValidation(object sender, KeyEventArgs e)
        {
            // Decimal fields accept only digits, Backspace, Left and Right; the empty branch lets
            // those keys through.
            if (e.Key >= Key.D0 && e.Key <= Key.D9 || (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) || e.Key == Key.Back || e.Key == Key.Left || e.Key == Key.Right)
            {
            }
            else
            {
                e.Handled = true;
            }
        }

        /** 數字驗證 Dec
         **/
        private void TextBoxPreviewKeyDownDecDotValidation(object sender, KeyEventArgs e)
        {
            // Same as the decimal filter, plus Key.Decimal, which is the keypad decimal point; the
            // main keyboard period is a different key and is rejected.
            if (e.Key >= Key.D0 && e.Key <= Key.D9 || (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) || e.Key == Key.Decimal || e.Key == Key.Back || e.Key == Key.Left || e.Key == Key.Right)
            {
            }
            else
            {
                e.Handled = true;
            }
        }

        /** KeyUp Validation
         **/
        private void TextBoxKeyUpValidation(object sender, KeyEventArgs e)
        {
            // Runs after each key release and checks the whole text, not just the key. A text that
            // passes the hex pattern is marked OK first, and the per-field checks below may then
            // change it to ERROR. A control name without a case keeps that OK.
            TextBox _this = (TextBox)sender;
            // The text must consist only of hex digits, and an empty text fails. Example: "1f"
            // matches, while "1G" and "" go to the error branch at the end.
            Regex r = new Regex(@"\A\b[0-9a-fA-F]+\b\Z"); // check char isHex or not
            if (r.IsMatch(_this.Text))
            {
                // default normalColor and validation OK
                if ((ValidationStates)this.ValidationState[_this.Name] != ValidationStates.OK)
                    _this.Style = (Style)FindResource("TextBoxNormalStyle");
                this.ValidationState[_this.Name] = ValidationStates.OK;

                switch (_this.Name)
                {
                    // 1~0x3FFF (2byte)
                    case "B01GroupPreSetSelectBitAddress": // Address
                    case "B02GroupPreSetSelectBitAddress":
                        // The regex already rules out empty text, so the accepted range is 0x0 to
                        // 0x3FFF. Example: "4000" is 0x4000 and is marked as an error.
                        if (_this.Text == string.Empty || Convert.ToInt32(_this.Text, 16) > 0x3FFF)
                        {
                            _this.Style = (Style)FindResource("TextBoxErrorStyle");
                            this.ValidationState[_this.Name] = ValidationStates.ERROR;
                        }
                        else
                        {
                            _this.Style = (Style)FindResource("TextBoxNormalStyle");
                            this.ValidationState[_this.Name] = ValidationStates.OK;
                        }
                        break;

                    // 1~0x60 (1byte)
                    case "B01GroupPreSetSelectBitLength": // Length
                    case "B02GroupPreSetSelectBitLength": // Length
                        // The select bit length must be from 0x01 to 0x60. Example: "0" and "61"
                        // fail, "60" passes.
                        if (!(_this.Text != string.Empty && Convert.ToInt32(_this.Text, 16) <= 0x60) || Convert.ToInt32(_this.Text, 16) < 0x01)
                        {
                            _this.Style = (Style)FindResource("TextBoxErrorStyle");
                            this.ValidationState[_this.Name] = ValidationStates.ERROR;
                        }
                        else
                        {
                            _this.Style = (Style)FindResource("TextBoxNormalStyle");
                            this.ValidationState[_this.Name] = ValidationStates.OK;
                        }
                        break;

                    // 依據Length 長度顯示
                    case "B01GroupPreSetSelectBitData": // Data
                    case "B02GroupPreSetSelectBitData": // Data
                        try
                        {
                            // Each hex digit carries 4 bits, so N digits fit a bit length from
                            // 4N-3 to 4N. Example: "A5" allows 0x05 to 0x08. An unparsable length
                            // field lands in the catch block, which marks the data as an error and
                            // shows the message.
                            int tmpLength = _this.Name == "B01GroupPreSetSelectBitData" ? Convert.ToInt32(this.VM.B01GroupPreSetSelectBitLength, 16) : Convert.ToInt32(this.VM.B02GroupPreSetSelectBitLength, 16);
                            int tmp_max = _this.Text.Length * 4;
                            int tmp_min = _this.Text.Length * 4 - 3;
                            if (!(_this.Text != string.Empty && tmpLength >= tmp_min) || tmpLength > tmp_max)
                            {
                                _this.Style = (Style)FindResource("TextBoxErrorStyle");
                                this.ValidationState[_this.Name] = ValidationStates.ERROR;
                                // The allowed range is shown in two-digit uppercase hex, formatted
                                // with en-US culture whatever the display language is.
                                if (Culture.IetfLanguageTag == "en-US")
                                    this.MessageShow(string.Format("Bit length and data field isn't match, data={0}, the length value range is: 0x{1} ~ 0x{2}", _this.Text, tmp_min.ToString("X2", new CultureInfo("en-us")), tmp_max.ToString("X2", new CultureInfo("en-us"))), true);
                                else
                                    this.MessageShow(string.Format("位元長度與資料不符合,資料={0},對應的長度值範圍應為: 0x{1} ~ 0x{2}", _this.Text, tmp_min.ToString("X2", new CultureInfo("en-us")), tmp_max.ToString("X2", new CultureInfo("en-us"))), true);
                            }
                            else
                            {
                                _this.Style = (Style)FindResource("TextBoxNormalStyle");
                                this.ValidationState[_this.Name] = ValidationStates.OK;
                                // A valid match clears any earlier mismatch message.
                                this.MessageShow(string.Empty, false);
                            }
                        }
                        catch (Exception ex)
                        {
                            _this.Style = (Style)FindResource("TextBoxErrorStyle");
                            this.ValidationState[_this.Name] = ValidationStates.ERROR;
                            this.MessageShow(ex.Message, false);
                        }
                        break;

                    // 1~0x3FFF (2byte)
                    case "B01GroupRWTextBoxAddress": // Address
                    case "B02GroupPreSetReadAddress":
                    case "B04GroupPreSetReadAddress":
                        // Read addresses use the same 0x0 to 0x3FFF range as the select address.
                        if (_this.Text == string.Empty || Convert.ToInt32(_this.Text, 16) > 0x3FFF)
                        {
                            _this.Style = (Style)FindResource("TextBoxErrorStyle");
                            this.ValidationState[_this.Name] = ValidationStates.ERROR;
                        }
                        else
                        {
                            _this.Style = (Style)FindResource("TextBoxNormalStyle");
                            this.ValidationState[_this.Name] = ValidationStates.OK;
                        }
                        break;

                    // 1~0x20 (1byte)
                    case "B01GroupRWTextBoxLength": // Length
                    case "B02GroupPreSetReadLength": // Length
                    case "B01GroupEPCTextBoxTIDLength": // Length
                    case "B04GroupPreSetReadLength":
                        // Read and TID lengths must be from 0x01 to 0x20. Example: "21" (33) and
                        // "0" fail.
                        if (!(_this.Text != string.Empty && Convert.ToInt32(_this.Text, 16) <= 0x20) || Convert.ToInt32(_this.Text, 16) < 0x01)
                        {
                            _this.Style = (Style)FindResource("TextBoxErrorStyle");
                            this.ValidationState[_this.Name] = ValidationStates.ERROR;
                        }
                        else
                        {
                            _this.Style = (Style)FindResource("TextBoxNormalStyle");
                            this.ValidationState[_this.Name] = ValidationStates.OK;
                        }
                        break;

                    // length*4
                    case "B01GroupRWTextBoxWrite":
                        // Write data must have exactly 4 hex digits for each length unit. Example:
                        // length 0x2 needs 8 digits.
                        // With the Length field empty the data has no length to match.
                        int baseLength = this.VM.B01GroupRWTextBoxLength == string.Empty ? 0 : Convert.ToInt32(this.VM.B01GroupRWTextBoxLength, 16);
                        if (baseLength == 0 || baseLength * 4 != _this.Text.Length)
                        {
                            _this.Style = (Style)FindResource("TextBoxErrorStyle");
                            this.ValidationState[_this.Name] = ValidationStates.ERROR;
                        }
                        else
                        {
                            _this.Style = (Style)FindResource("TextBoxNormalStyle");
                            this.ValidationState[_this.Name] = ValidationStates.OK;
                        }
                        break;

                    // 0~3 顯示符合
                    case "B01GroupLockTextBoxMask":
                    case "B01GroupLockTextBoxAction":
                        // Lock mask and action must be exactly 3 hex digits and no more than
                        // 0x3FF. Only when the input is valid does GetLockPayloadFlags run.
                        if (!(_this.Text != string.Empty && _this.Text.Length == 3) || Convert.ToInt32(_this.Text, 16) > 0x3FF)
                        {
                            _this.Style = (Style)FindResource("TextBoxErrorStyle");
                            this.ValidationState[_this.Name] = ValidationStates.ERROR;
                        }
                        else
                        {
                            _this.Style = (Style)FindResource("TextBoxNormalStyle");
                            this.ValidationState[_this.Name] = ValidationStates.OK;
                            GetLockPayloadFlags();
                        }
                        break;

                    // 8HEX
                    case "B01TextBoxKillPassword":
                    case "B01GroupPreSetAccessPassword":
                    case "B02GroupPreSetAccessPassword":
                        // Password fields accept any text that passed the hex pattern; their
                        // length is not checked here.
                        if (_this.Text == string.Empty)
                        {
                            _this.Style = (Style)FindResource("TextBoxErrorStyle");
                            this.ValidationState[_this.Name] = ValidationStates.ERROR;
                        }
                        else
                        {
                            _this.Style = (Style)FindResource("TextBoxNormalStyle");
                            this.ValidationState[_this.Name] = ValidationStates.OK;
                        }
                        break;

                    // 0~0xFF
                    case "B03GroupTagWindowTime":
                        // Tag window time must be from 0x01 to 0xFF. Example: "00" and "100" fail,
                        // "FF" passes.
                        if (!(_this.Text != string.Empty && Convert.ToInt32(_this.Text, 16) <= 0xFF) || Convert.ToInt32(_this.Text, 16) == 0)
                        {
                            _this.Style = (Style)FindResource("TextBoxErrorStyle");
                            this.ValidationState[_this.Name] = ValidationStates.ERROR;
                        }
                        else
                        {
                            _this.Style = (Style)FindResource("TextBoxNormalStyle");
                            this.ValidationState[_this.Name] = ValidationStates.OK;
                        }
                        break;
                }
            }
            else
            {
                // Text that is not hex, including empty text, is always marked as an error, and
                // the key event is marked handled.
                _this.Style = (Style)FindResource("TextBoxErrorStyle");
                this.ValidationState[_this.Name] = ValidationStates.ERROR;
                e.Handled = true;
            }
            //--強制更新
            _this.UpdateLayout();
        }
        #endregion
    }
}
