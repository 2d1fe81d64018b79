/*
 * Queries the connected RFID reader for its firmware version and reader ID, then drives the B01
 * group's Select, Access-password, EPC, TID and Read operations. Every exchange goes over
 * whichever transport _ConnectType names (serial, USB or LAN). DoInfoWork reads its replies
 * synchronously with Receive and uses the version to enable or disable UI groups per module. The
 * B01 operations send through DoB01SendWork, which sets IsReceiveDataWork, and then poll that flag
 * in 4 ms steps until it is cleared or 512 steps pass. IsRunning lets only one B01 operation start
 * at a time: a button handler sets it and validates on the UI thread, then a background worker
 * chains the commands and clears IsRunning at its end.
 */
using log4net;
using Microsoft.Win32;
using RFID.Service;
using System;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Diagnostics;
using System.Globalization;
using System.Linq.Expressions;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using static RFID.Service.ReaderService;
using Version = RFID.Service.Module.Version;

namespace RFID.Utility
{
    /// <summary>
    /// MainWindow.xaml 的互動邏輯
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Connection
        /// <summary>
        /// Sends the V command and reads the reply to learn the module version, reshapes the UI for
        /// that module, and then sends the S command for the reader ID. Both replies are read with
        /// a blocking Receive rather than by polling IsReceiveDataWork, so this method needs no
        /// flag handshake.
        /// </summary>
        private void DoInfoWork()
        {
            try
            {
                // DoProcess marks the query as pending for its whole run and is put back to
                // DEFAULT only after both the V and S queries finish.
                DoProcess = CommandStates.INFO;

                byte[] receive;
                // Only USB and LAN have their own cases. _COM and any other value fall through to
                // the serial interface.
                switch (_ConnectType)
                {
                    case ConnectType.USB:
                        _IUSB.Send(ReaderService.Command_V());
                        receive = _IUSB.Receive();
                        break;

                    case ConnectType.LAN:
                        _INet.Send(ReaderService.Command_V());
                        receive = _INet.Receive();
                        break;

                    case ConnectType._COM:
                    default:
                        _ICOM.Send(ReaderService.Command_V());
                        receive = _ICOM.Receive();
                        break;
                }

                // A null reply leaves the firmware field as N/A. The version switch below is
                // skipped, so the UI groups stay as the previous connection left them.
                if (receive == null)
                {
                    MessageShow((Culture.IetfLanguageTag == "en-US") ? "The Reader not response." : "Reader沒有回應", true);
                    VM.BorderFirmwareVersion = "N/A";
                }
                else
                {
                    // The reply is shown as text without CR/LF. Characters 1 to 4 are read as hex,
                    // e.g. "x1A2B..." gives "1A2B" = 6699, which Module.Check maps to a Version. A
                    // reply shorter than five characters makes Substring throw, and the catch then
                    // shows that message.
                    string str = Format.RemoveCRLF(Format.BytesToString(receive));
                    VM.BorderFirmwareVersion = str;
                    _VersionFW = Module.Check(Format.HexStringToInt(str.Substring(1, 4)));

                    // Each module case rebuilds UIControlPackets from empty and applies only the
                    // groups that module cannot use. The list therefore never carries settings
                    // over from a previously connected reader.
                    switch (_VersionFW)
                    {
                        case Version.M516:
                            UIControlPackets.Clear();
                            UIControlPackets.Add(new UIControl(GroupStatus.GB01PRESET_SELECT, false));
                            UIControlPackets.Add(new UIControl(GroupStatus.GB01GPIO, false));
                            UIControlPackets.Add(new UIControl(GroupStatus.BORDER_SET, false));
                            UIControlPackets.Add(new UIControl(GroupStatus.GB02PRESET_SELECT, false));
                            UIControlPackets.Add(new UIControl(GroupStatus.GB02SlotQ, false));
                            // The B02 check boxes are unchecked together with disabling their
                            // groups, so a disabled group never stays checked.
                            VM.B02GroupUSlotQCheckBoxIsChecked = false;
                            UIControlPackets.Add(new UIControl(GroupStatus.GB02READCTRL, false));
                            VM.B02GroupReadCtrlCheckBoxIsChecked = false;
                            UIControlPackets.Add(new UIControl(GroupStatus.GB03, false));
                            UIControlPackets.Add(new UIControl(GroupStatus.GB04, false));
                            UIControlPackets.Add(new UIControl(GroupStatus.GB04ReadCtrl, false));
                            UIControlPackets.Add(new UIControl(GroupStatus.GB04SlotQ, false));
                            UIControlStatus(UIControlPackets, true);

                            MessageShow((Culture.IetfLanguageTag == "en-US") ? "the Reader version isn't support Select, compound multi command" : "此版本Reader不支援Select, 複合multi指令操作", false);
                            break;
                        case Version.M372_1V1_1V2_Lite:
                            UIControlPackets.Clear();
                            UIControlPackets.Add(new UIControl(GroupStatus.GB01GPIO, false));
                            UIControlPackets.Add(new UIControl(GroupStatus.GB02SlotQ, false));
                            VM.B02GroupUSlotQCheckBoxIsChecked = false;
                            UIControlPackets.Add(new UIControl(GroupStatus.GB02READCTRL, false));
                            VM.B02GroupReadCtrlCheckBoxIsChecked = false;
                            UIControlPackets.Add(new UIControl(GroupStatus.GB03, false));
                            UIControlPackets.Add(new UIControl(GroupStatus.GB04, false));
                            UIControlPackets.Add(new UIControl(GroupStatus.GB04ReadCtrl, false));
                            UIControlPackets.Add(new UIControl(GroupStatus.GB04SlotQ, false));
                            UIControlStatus(UIControlPackets, true);

                            MessageShow((Culture.IetfLanguageTag == "en-US") ? "the Reader version isn't support compound multi command" : "此版本Reader不支援複合multi指令操作", false);
                            break;
                        // These M372 variants lose only GPIO, GB03 and GB04 and show no message,
                        // as they keep Select and the multi commands.
                        case Version.M372_1V1_1V2_UF4:
                        case Version.M372:
                        case Version.M372_HS2:
                        case Version.M372_MP:
                            UIControlPackets.Clear();
                            UIControlPackets.Add(new UIControl(GroupStatus.GB01GPIO, false));
                            UIControlPackets.Add(new UIControl(GroupStatus.GB03, false));
                            UIControlPackets.Add(new UIControl(GroupStatus.GB04, false));
                            UIControlStatus(UIControlPackets, true);
                            break;
                        case Version.EM120:
                        case Version.EM120_UI:
                        case Version.EM120_UI_UF4:
                        case Version.T860:
                        case Version.UM520:
                        case Version.UM520_SX2:
                        case Version.UM520_Keystone:
                        case Version.OA2_1SX2:
                        case Version.OA2_MP32:
                        case Version.SX2_E960:
                        case Version.SX2_ESP32:
                        case Version.M504_E710:
                        case Version.M505_E710:
                        case Version.M608_E710:
                        case Version.A600_E710:
                        case Version.A501_E710:
                            // Modules with full support clear the list and enable every group at
                            // once through GroupStatusControl.
                            UIControlPackets.Clear();
                            GroupStatusControl(GroupStatus.ALL, true);
                            break;
                        // For Version.ALL every group is first set with false, and then only
                        // GB01CUSTOM is applied from the list. The four hex digits are echoed in
                        // the message so the unknown code can be seen. A Version with no case here
                        // leaves the groups unchanged.
                        case Version.ALL:
                            GroupStatusControl(GroupStatus.ALL, false);

                            UIControlPackets.Clear();
                            UIControlPackets.Add(new UIControl(GroupStatus.GB01CUSTOM, false));
                            UIControlStatus(UIControlPackets, true);

                            MessageShow((Culture.IetfLanguageTag == "en-US") ? $"Unknown the Reader module version: {str.Substring(1, 4)}" : $"未知的Reader版本: {str.Substring(1, 4)}", false);
                            break;

                    }
                }

                // The S query reuses the INFO state, and its reply is again read directly from
                // Receive.
                DoProcess = CommandStates.INFO;

                // Same transport mapping as the V query, with the serial case listed first. Only
                // the serial branch writes the port settings to the status bar, e.g. "COM3
                // (115200,8,None,One)".
                switch (_ConnectType)
                {
                    case ConnectType._COM:
                    default:
                        _ICOM.Send(ReaderService.Command_S());
                        receive = _ICOM.Receive();
                        VM.BorderTextBlockStatus = $"{_SerialPort.PortName} ({_SerialPort.BaudRate},{_SerialPort.DataBits},{_SerialPort.Parity},{_SerialPort.StopBits})";
                        break;

                    case ConnectType.USB:
                        _IUSB.Send(ReaderService.Command_S());
                        receive = _IUSB.Receive();
                        break;

                    case ConnectType.LAN:
                        _INet.Send(ReaderService.Command_S());
                        receive = _INet.Receive();
                        break;
                }

                // A missing ID reply does not undo the version result above. It only sets the ID
                // field to N/A.
                if (receive == null)
                {
                    MessageShow((Culture.IetfLanguageTag == "en-US") ? "The Reader not response." : "Reader沒有回應", false);
                    VM.BorderTBReaderID = "N/A";
                }
                else
                {
                    VM.BorderTBReaderID = Format.RemoveCRLF(Format.BytesToString(receive));
                }

                // Clearing to DEFAULT here happens only when both queries ran without throwing.
                // The catch below covers the other path.
                DoProcess = CommandStates.DEFAULT;
            }
            catch (Exception ex)
            {
                // A failed query ends the INFO state too, so later replies are not taken for it.
                DoProcess = CommandStates.DEFAULT;
                MessageShow(ex.Message, false);
            }
        }

        #endregion Connect

        #region Right Button of ComboBox

        /// <summary>
        /// Sets the menu header to the mode a click would switch to. While IsMenuRecordMode is true
        /// it offers Normal mode, otherwise Debug mode, in English or Chinese by culture.
        /// </summary>
        private void OnBorderMenuMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            MenuTagCount.Header = (Culture.IetfLanguageTag == "en-US") ? (IsMenuRecordMode ? "Normal Mode for Tag Record" : "Debug mode for Tag Record(Show Error)") : (IsMenuRecordMode ? "切換至正常模式" : "切換至除錯模式");
        }
        #endregion Right Button of ComboBox

        #region Menu        
        /// <summary>
        /// Only reports that the item is not implemented. Nothing is sent to the reader.
        /// </summary>
        private void OnMenuBugReportClick(object sender, RoutedEventArgs e)
        {
            MessageShow((Culture.IetfLanguageTag == "en-US") ? "Not Implemented" : "未實作", false);
        }

        /// <summary>
        /// 無效讀取
        /// </summary>        
        private void OnMenuRecordModeClick(object sender, RoutedEventArgs e)
        {
            // Flips IsMenuRecordMode, and the next right-click on the border menu relabels
            // MenuTagCount to match.
            if (IsMenuRecordMode)
            {
                IsMenuRecordMode = false;
            }
            else
            {
                IsMenuRecordMode = true;
            }
        }
        #endregion Menu

        #region Group PreSet / Select

        /* 
         * Reference: ISO 18000-6C
         * B01: Group PreSet / Select
         * 相關的控制項包含
         * 1. B01GroupPreSetSelectBitAddress: Bit address
         * 2. B01GroupPreSetSelectBitLength: Bit length = (4 * Data.Length) - 3 and Bit Length <= (4 * Data.Length)
         * 3. B01GroupPreSetSelectBitData: data 
         * 3. B01GroupPreSetAccessPassword: Access password
         * 4. B01GroupEPCTextBoxTIDLengthGroup: TID Length
         * 5. B01GroupRWTextBoxAddressGroup: Read Address
         * 6. B01GroupRWTextBoxLengthGroup: Read Data length
         * 7. B01GroupRWTextBoxWriteGroup: Write Data
         * 8. B01GroupLockTextBoxMaskGroup: Mask
         * 9. B01GroupLockTextBoxActionGroup: Action
         * 10. B01TextBoxKillPassword
         */

        private void InitializeB01()
        {
            // Seeds ValidationState for every B01 field. Read address and read length start as OK,
            // so a read can run without editing them. All the other fields start as DEFAULF and
            // must pass their validator before the click handlers accept them.
            ValidationState["B01GroupPreSetSelectBitAddress"] = ValidationStates.DEFAULF;
            ValidationState["B01GroupPreSetSelectBitLength"] = ValidationStates.DEFAULF;
            ValidationState["B01GroupPreSetSelectBitData"] = ValidationStates.DEFAULF;

            ValidationState["B01GroupPreSetAccessPassword"] = ValidationStates.DEFAULF;

            ValidationState["B01GroupEPCTextBoxTIDLength"] = ValidationStates.DEFAULF;

            ValidationState["B01GroupRWTextBoxAddress"] = ValidationStates.OK;
            ValidationState["B01GroupRWTextBoxLength"] = ValidationStates.OK;
            ValidationState["B01GroupRWTextBoxWrite"] = ValidationStates.DEFAULF;

            ValidationState["B01GroupLockTextBoxMask"] = ValidationStates.DEFAULF;
            ValidationState["B01GroupLockTextBoxAction"] = ValidationStates.DEFAULF;

            ValidationState["B01TextBoxKillPassword"] = ValidationStates.DEFAULF;
        }

        /// <summary>
        /// Sends one B01 command and logs it as TX. It refuses, returning false and leaving
        /// DoProcess unchanged, while IsReceiveDataWork is set, so only one command waits for a
        /// reply at a time. CUSTOM commands set DoProcess but not the flag, so no caller polls for
        /// them. On a send exception the flag is cleared again so later commands are not blocked.
        /// </summary>
        private bool DoB01SendWork(byte[] command, CommandStates process)
        {
            if (!IsReceiveDataWork)
            {
                if (process != CommandStates.CUSTOM) IsReceiveDataWork = true;
                DoProcess = process;

                try
                {
                    B01DisplayInfoMsg("TX", Format.BytesToString(command));

                    switch (_ConnectType)
                    {
                        case ConnectType._COM:
                            _ICOM.Send(command);
                            break;

                        case ConnectType.USB:
                            _IUSB.Send(command);
                            break;

                        case ConnectType.LAN:
                            _INet.Send(command);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsReceiveDataWork = false;
                    MessageShow(ex.Message, true);
                    return false;
                }

                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Checks the Select fields in order (address, then length, then data) and stops at the
        /// first failure. That failure shows a message, sets IsFocus and moves focus to the failing
        /// field through the Dispatcher, so the method can run on a worker thread. It returns true
        /// only when every check passes.
        /// </summary>
        private bool DoB01SelectInfoCheck()
        {
            if ((ValidationStates)ValidationState["B01GroupPreSetSelectBitAddress"] != ValidationStates.OK)
            {
                MessageShow((Culture.IetfLanguageTag == "en-US") ? "Bit address is null or value over range: 0 ~ 0x3FFF" : "位元位址為空或超出規範值: 0 ~ 0x3FFF", true);
                IsFocus = true;
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                {
                    B01GroupPreSetSelectBitAddress.Focus();
                }
                ));
            }
            else if ((ValidationStates)ValidationState["B01GroupPreSetSelectBitLength"] != ValidationStates.OK)
            {
                MessageShow((Culture.IetfLanguageTag == "en-US") ? "Bit length is null or  value over range: 0x01 ~ 0x60." : "位元長度為空或超出規範值: 0x01 ~ 0x60", true);
                IsFocus = true;
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                {
                    B01GroupPreSetSelectBitLength.Focus();
                }
                ));
            }
            else
            {
                // When data has not passed validation, it is still accepted if its hex digit count
                // fits the bit length. This is why the length is cross-checked here instead of
                // simply rejecting. A data state set before the length was changed is compared
                // again, as Command_T would throw on it.
                if ((ValidationStates)ValidationState["B01GroupPreSetSelectBitData"] != ValidationStates.OK
                    || Convert.ToInt32(this.VM.B01GroupPreSetSelectBitLength, 16) > this.VM.B01GroupPreSetSelectBitData.Length * 4
                    || Convert.ToInt32(this.VM.B01GroupPreSetSelectBitLength, 16) < this.VM.B01GroupPreSetSelectBitData.Length * 4 - 3)
                {
                    // dataLength counts hex characters, and each character carries 4 bits. An
                    // empty field is rejected before any length arithmetic.
                    int dataLength = this.VM.B01GroupPreSetSelectBitData.Length;
                    if (dataLength == 0)
                    {
                        MessageShow((Culture.IetfLanguageTag == "en-US") ? "Data is null." : "資料內容為空.", true);
                        IsFocus = true;
                        this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                        {
                            B01GroupPreSetSelectBitData.Focus();
                        }
                        ));
                        goto End_Transmit;
                    }

                    // The bit length field holds hex text, so "0A" is read as 10.
                    int CurrentBitLength = Convert.ToInt32(this.VM.B01GroupPreSetSelectBitLength, 16);

                    // For data "A5F" (3 digits), the maximum is 12 bits and the minimum 9, since
                    // the last digit may use only 1 to 4 of its bits. A length of 0x08 is then
                    // reported with the range 0x09 ~ 0x0C.
                    int DataLengthMax = dataLength * 4;
                    int DataLengthMin = (dataLength * 4) - 3;

                    if ((CurrentBitLength < (DataLengthMin) || (CurrentBitLength > DataLengthMax)))
                    {
                        MessageShow((Culture.IetfLanguageTag == "en-US") ? $"Bit length and data field isn't match, data={this.VM.B01GroupPreSetSelectBitData}, the length value range is: 0x{DataLengthMin.ToString("X2", new CultureInfo("en-us"))} ~ 0x{DataLengthMax.ToString("X2", new CultureInfo("en-us"))}" : $"位元長度與資料不符合,資料={this.VM.B01GroupPreSetSelectBitData},對應的長度值範圍應為: 0x{DataLengthMin.ToString("X2", new CultureInfo("en-us"))} ~ 0x{DataLengthMax.ToString("X2", new CultureInfo("en-us"))}", true);
                        IsFocus = true;
                        this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                        {
                            B01GroupPreSetSelectBitLength.Focus();
                        }
                        ));
                        goto End_Transmit;
                    }
                }

                // Reached when all three states are OK and the length fits, or when the data state
                // is not OK but the length still fits the data.
                return true;
            }

        // Shared exit for the data failures, which jump here with goto. The address and length
        // failures reach it by falling out of their branches.
        End_Transmit: return false;
        }

        /// <summary>
        /// This sends Select (T) and polls for up to 512 × 4 ms, which is about 2048 ms, until the
        /// receive handler clears IsReceiveDataWork. A timeout clears the flag and returns false.
        /// </summary>
        private bool DoB01SelectWork(CommandStates cs)
        {
            int Retry = 0;
            bool success = false;

            // Command_T is built from the memory bank combo's Tag and the raw address, length and
            // data strings of the VM. If DoB01SendWork refuses or the send throws, the method
            // returns false without waiting.
            if (DoB01SendWork(ReaderService.Command_T(this.VM.B01GroupPreSetSelectMemBank.Tag, this.VM.B01GroupPreSetSelectBitAddress, this.VM.B01GroupPreSetSelectBitLength, this.VM.B01GroupPreSetSelectBitData), cs))
            {
                success = true;
                // success is set before the wait and is turned back to false only on timeout. A
                // cleared flag within the limit counts as success, whatever the reply contained.
                while (IsReceiveDataWork)
                {
                    Thread.Sleep(4);
                    Retry++;

                    // 512 steps of 4 ms give the nominal 2048 ms. Thread.Sleep can oversleep, so
                    // the real wait may be longer.
                    if (Retry >= 512)
                    {
                        IsReceiveDataWork = false;
                        success = false;
                        break;
                    }
                }
            }

            return success;
        }

        /// <summary>
        /// Validation runs before Select, so Command_T is sent only with fields that passed
        /// DoB01SelectInfoCheck. The result is true only if both steps succeed.
        /// </summary>
        private bool DoB01SelectCheckWork()
        {
            if (DoB01SelectInfoCheck())
            {
                if (DoB01SelectWork(CommandStates.SELECT))
                    return true;
                else return false;
            }
            else return false;
        }

        private void OnB01ComboBoxMemBankSelectDownClosed(object sender, EventArgs e)
        {
        }

        private void OnB01ComboBoxMemBankSelectChanged(object sender, SelectionChangedEventArgs e)
        {
        }
        #endregion Group PreSet / Select

        #region Group EPC
        # region SinglePreSelectAccessEPC
        /// <summary>
        /// Worker thread for Select, then Access password (P), then Q. Each step waits for
        /// IsReceiveDataWork to clear before the next is sent, because DoB01SendWork refuses while
        /// the flag is set. The fields were already validated by the click handler, so only Select
        /// is sent here.
        /// </summary>
        private void DoSinglePreSelectAccessEPCWork()
        {
            if (!DoB01SelectWork(CommandStates.SELECT))
            {
                // Clears the flag so a Select that failed or timed out cannot block the next
                // command.
                IsReceiveDataWork = false;
                MessageShow((Culture.IetfLanguageTag == "en-US") ? "Select(T) command timeout(2048ms) or parameter error." : "Select(T)指令超時(2048ms)或參數錯誤。", true);
                goto End_Transmit;
            }

            int Retry = 0;
            // The password is passed through Format.MakesUpZero with width 8 and written back to
            // the VM, so the field shows the value that Command_P receives.
            this.VM.B01GroupPreSetAccessPassword = Format.MakesUpZero(this.VM.B01GroupPreSetAccessPassword, 8);
            // If the P send is refused, the wait is skipped and the flow continues to Q.
            if (DoB01SendWork(ReaderService.Command_P(this.VM.B01GroupPreSetAccessPassword), CommandStates.PASSWORD))
            {
                while (IsReceiveDataWork)
                {
                    Thread.Sleep(4);
                    Retry++;

                    if (Retry >= 512)
                    {
                        IsReceiveDataWork = false;
                        MessageShow((Culture.IetfLanguageTag == "en-US") ? "Access(P) command timeout(2048ms)." : "Access(P)指令超時(2048ms)", true);
                        // A P timeout skips Q entirely and jumps straight to the exit.
                        goto End_Transmit;
                    }
                }
            }

            Retry = 0;
            // Q is sent under the EPC state and waited for in the same way. On timeout the loop
            // only breaks, because the exit follows anyway.
            if (DoB01SendWork(ReaderService.Command_Q(), CommandStates.EPC))
            {
                while (IsReceiveDataWork)
                {
                    Thread.Sleep(4);
                    Retry++;

                    if (Retry >= 512)
                    {
                        IsReceiveDataWork = false;
                        MessageShow((Culture.IetfLanguageTag == "en-US") ? "Q command timeout(2048ms)." : "Q指令超時(2048ms)", true);
                        break;
                    }
                }
            }

        // Every path, success or failure, ends here and clears IsRunning so the read buttons work
        // again.
        End_Transmit: IsRunning = false;
            return;
        }
        # endregion SinglePreSelectAccessEPC

        # region SinglePreSelectEPC
        /// <summary>
        /// Worker for Select followed by Q, with no password step.
        /// </summary>
        private void DoSinglePreSelectEPCWork()
        {
            int Retry = 0;

            // DoB01SelectWork already clears IsReceiveDataWork on timeout, so only a message is
            // needed before leaving.
            if (!DoB01SelectWork(CommandStates.SELECT))
            {
                MessageShow((Culture.IetfLanguageTag == "en-US") ? "Select(T) command timeout(2048ms) or parameter error." : "Select(T)指令超時(2048ms)或參數錯誤。", true);
                goto End_Transmit;
            }

            if (DoB01SendWork(ReaderService.Command_Q(), CommandStates.EPC))
            {
                while (IsReceiveDataWork)
                {
                    Thread.Sleep(4);
                    Retry++;

                    if (Retry >= 512)
                    {
                        IsReceiveDataWork = false;
                        MessageShow((Culture.IetfLanguageTag == "en-US") ? "Q command timeout(2048ms)." : "Q指令超時(2048ms)", true);
                        break;
                    }
                }
            }

        End_Transmit: IsRunning = false;
            return;
        }
        # endregion SinglePreSelectEPC

        # region SinglePreAccessEPC
        /// <summary>
        /// Worker for Access password followed by Q, with no Select.
        /// </summary>
        private void DoSinglePreAccessEPCWork()
        {
            int Retry = 0;
            this.VM.B01GroupPreSetAccessPassword = Format.MakesUpZero(this.VM.B01GroupPreSetAccessPassword, 8);
            // The send result is not checked. If the send fails, the flag is already false, the
            // loop below ends at once, and Q is still sent.
            DoB01SendWork(ReaderService.Command_P(this.VM.B01GroupPreSetAccessPassword), CommandStates.PASSWORD);

            while (IsReceiveDataWork)
            {
                Thread.Sleep(4);
                Retry++;

                if (Retry >= 512)
                {
                    IsReceiveDataWork = false;
                    MessageShow((Culture.IetfLanguageTag == "en-US") ? "Access(P) command timeout." : "Access(P)指令超時(2048ms)", true);
                    goto End_Transmit;
                }
            }

            // Retry is reset so Q gets its own full 512-step budget.
            Retry = 0;
            if (DoB01SendWork(ReaderService.Command_Q(), CommandStates.EPC))
            {
                while (IsReceiveDataWork)
                {
                    Thread.Sleep(4);
                    Retry++;

                    if (Retry >= 512)
                    {
                        IsReceiveDataWork = false;
                        MessageShow((Culture.IetfLanguageTag == "en-US") ? "Q command timeout(2048ms)." : "Q指令超時(2048ms)", true);
                        break;
                    }
                }
            }

        End_Transmit: IsRunning = false;
            return;
        }
        # endregion SinglePreAccessEPC

        # region SingleEPC
        /// <summary>
        /// Worker for a bare Q with no pre-processing. If the send is refused, it only clears
        /// IsRunning.
        /// </summary>
        private void DoSingleEPCWork()
        {
            int Retry = 0;

            if (DoB01SendWork(ReaderService.Command_Q(), CommandStates.EPC))
            {
                while (IsReceiveDataWork)
                {
                    Thread.Sleep(4);
                    Retry++;

                    if (Retry >= 512)
                    {
                        IsReceiveDataWork = false;
                        MessageShow((Culture.IetfLanguageTag == "en-US") ? "Q command timeout(2048ms)." : "Q指令超時(2048ms)", true);
                        break;
                    }
                }
            }

            IsRunning = false;
            return;
        }
        # endregion SingleEPC

        # region SinglePreSelectAccessTID

        /// <summary>
        /// Worker for Select, Access password, then a TID read. The R command reads memory bank "2"
        /// (TID in ISO 18000-6C) from address "0" for the length in the TID field.
        /// </summary>
        private void DoSinglePreSelectAccessTIDWork()
        {
            if (!DoB01SelectWork(CommandStates.SELECT))
            {
                MessageShow((Culture.IetfLanguageTag == "en-US") ? "Select(T) command timeout(2048ms) or parameter error." : "Select(T)指令超時(2048ms)或參數錯誤。", true);
                goto End_Transmit;
            }

            int Retry = 0;
            this.VM.B01GroupPreSetAccessPassword = Format.MakesUpZero(this.VM.B01GroupPreSetAccessPassword, 8);

            // As in the other password flows, a failed P send does not stop the flow. The loop
            // then exits at once and the TID read follows.
            DoB01SendWork(ReaderService.Command_P(this.VM.B01GroupPreSetAccessPassword), CommandStates.PASSWORD);
            while (IsReceiveDataWork)
            {
                Thread.Sleep(4);
                Retry++;

                if (Retry >= 512)
                {
                    IsReceiveDataWork = false;
                    MessageShow((Culture.IetfLanguageTag == "en-US") ? "Access(P) command timeout(2048ms)." : "Access(P)指令超時(2048ms)", true);
                    goto End_Transmit;
                }
            }

            if (DoB01SendWork(ReaderService.Command_R("2", "0", this.VM.B01GroupEPCTextBoxTIDLength), CommandStates.TID))
            {
                // Retry is reset only inside the branch, since the password loop used it.
                Retry = 0;
                while (IsReceiveDataWork)
                {
                    Thread.Sleep(4);
                    Retry++;

                    if (Retry >= 512)
                    {
                        IsReceiveDataWork = false;
                        MessageShow((Culture.IetfLanguageTag == "en-US") ? "TID command timeout(2048ms)." : "TID指令超時(2048ms)", true);
                        break;
                    }
                }
            }

        End_Transmit: IsRunning = false;
            return;
        }
        # endregion SinglePreSelectAccessTID

        # region SingleSelectTID
        private void DoSinglePreSelectTIDWork()
        {
            int Retry = 0;

            // The TID flow with only Select runs no password step.
            if (!DoB01SelectWork(CommandStates.SELECT))
            {
                MessageShow((Culture.IetfLanguageTag == "en-US") ? "Select(T) command timeout(2048ms) or parameter error." : "Select(T)指令超時(2048ms)或參數錯誤。", true);
                goto End_Transmit;
            }

            // Same TID read, bank "2" from address "0", sent straight after a successful Select.
            if (DoB01SendWork(ReaderService.Command_R("2", "0", this.VM.B01GroupEPCTextBoxTIDLength), CommandStates.TID))
            {
                while (IsReceiveDataWork)
                {
                    Thread.Sleep(4);
                    Retry++;

                    if (Retry >= 512)
                    {
                        IsReceiveDataWork = false;
                        MessageShow((Culture.IetfLanguageTag == "en-US") ? "TID command timeout(2048ms)." : "TID指令超時(2048ms)", true);
                        break;
                    }
                }
            }

        End_Transmit: IsRunning = false;
            return;
        }
        # endregion SinglePreSelectTID

        # region SinglePreAccessTID
        /// <summary>
        /// Worker for Access password followed by a TID read, with no Select.
        /// </summary>
        private void DoSinglePreAccessTIDWork()
        {
            int Retry = 0;
            this.VM.B01GroupPreSetAccessPassword = Format.MakesUpZero(this.VM.B01GroupPreSetAccessPassword, 8);

            DoB01SendWork(ReaderService.Command_P(this.VM.B01GroupPreSetAccessPassword), CommandStates.PASSWORD);
            while (IsReceiveDataWork)
            {
                Thread.Sleep(4);
                Retry++;

                if (Retry >= 512)
                {
                    IsReceiveDataWork = false;
                    MessageShow((Culture.IetfLanguageTag == "en-US") ? "Access(P) command timeout." : "Access(P)指令超時(2048ms)", true);
                    goto End_Transmit;
                }
            }

            if (DoB01SendWork(ReaderService.Command_R("2", "0", this.VM.B01GroupEPCTextBoxTIDLength), CommandStates.TID))
            {
                Retry = 0;
                while (IsReceiveDataWork)
                {
                    Thread.Sleep(4);
                    Retry++;

                    if (Retry >= 512)
                    {
                        IsReceiveDataWork = false;
                        MessageShow((Culture.IetfLanguageTag == "en-US") ? "TID command timeout(2048ms)." : "TID指令超時(2048ms)", true);
                        break;
                    }
                }
            }

        End_Transmit: IsRunning = false;
            return;
        }

        /// <summary>
        /// Worker for the TID read alone. The TID length was validated by the click handler before
        /// this thread started.
        /// </summary>
        private void DoSingleTIDWork()
        {
            int Retry = 0;

            if (DoB01SendWork(ReaderService.Command_R("2", "0", this.VM.B01GroupEPCTextBoxTIDLength), CommandStates.TID))
            {
                while (IsReceiveDataWork)
                {
                    Thread.Sleep(4);
                    Retry++;

                    if (Retry >= 512)
                    {
                        IsReceiveDataWork = false;
                        MessageShow((Culture.IetfLanguageTag == "en-US") ? "TID command timeout(2048ms)." : "TID指令超時(2048ms)", true);
                        break;
                    }
                }
            }

            IsRunning = false;
            return;
        }
        # endregion SinglePreAccessTID

        private void OnB01CheckBoxRepeatChecked(object sender, RoutedEventArgs e)
        {
        }

        private void OnB01CheckBoxRepeatTIDChecked(object sender, RoutedEventArgs e)
        {
            
        }

        /// <summary>
        /// Picks one of four EPC workers from the Select and Access check boxes: both, Select only,
        /// Access only, or neither. Validation runs here on the UI thread before the thread starts,
        /// and every failed check clears IsRunning itself since no worker will run. A click while
        /// IsRunning is set is ignored.
        /// </summary>
        private void OnB01GroupEPCButtonReadEPCClick(object sender, RoutedEventArgs e)
        {
            if (!IsRunning)
            {
                IsRunning = true;
                MessageShow(string.Empty, false);
                
                if (this.VM.B01GroupPreSetSelectCheckBoxIsChecked)
                {
                    // The Select fields are checked here, so the worker can send Command_T without
                    // checking them again.
                    if (DoB01SelectInfoCheck())
                    {
                        if (this.VM.B01GroupPreSetAccessCheckBoxIsChecked)
                        {
                            // The password state matters only when Access is checked. Otherwise
                            // the field is never read.
                            if ((ValidationStates)ValidationState["B01GroupPreSetAccessPassword"] != ValidationStates.OK)
                            {
                                MessageShow((Culture.IetfLanguageTag == "en-US") ? "Access(P) command is pre-processed, the field is null" : "Access(P)指令已設為預處理指令，密碼欄位不得為空", true);
                                IsFocus = true;
                                // This runs on the UI thread, so Focus is called directly rather
                                // than through the Dispatcher.
                                B01GroupPreSetAccessPassword.Focus();
                                IsRunning = false;
                            }
                            else
                            {
                                // Worker threads are marked as background, so an unfinished read
                                // does not keep the process alive when the window closes.
                                SettingThread = new Thread(new ThreadStart(this.DoSinglePreSelectAccessEPCWork)) { IsBackground = true };
                                SettingThread.Start();
                            }
                        }
                        else
                        {
                            SettingThread = new Thread(new ThreadStart(this.DoSinglePreSelectEPCWork)) { IsBackground = true };
                            SettingThread.Start();
                        }
                    }
                    else IsRunning = false;
                }
                else
                {
                    if (this.VM.B01GroupPreSetAccessCheckBoxIsChecked)
                    {
                        if ((ValidationStates)ValidationState["B01GroupPreSetAccessPassword"] != ValidationStates.OK)
                        {
                            MessageShow((Culture.IetfLanguageTag == "en-US") ? "Access(P) command is pre-processed, the field is null" : "Access(P)指令已設為預處理指令，密碼欄位不得為空", true);
                            IsFocus = true;
                            B01GroupPreSetAccessPassword.Focus();
                            IsRunning = false;
                        }
                        else
                        {
                            SettingThread = new Thread(new ThreadStart(this.DoSinglePreAccessEPCWork)) { IsBackground = true };
                            SettingThread.Start();
                        }
                    }
                    else
                    {
                        SettingThread = new Thread(new ThreadStart(this.DoSingleEPCWork)) { IsBackground = true };
                        SettingThread.Start();
                        
                    }
                }
            }
        }

        /// <summary>
        /// Same four-way choice as the EPC button, but the TID length is validated first whatever
        /// boxes are checked, since every TID worker sends it in Command_R.
        /// </summary>
        private void OnB01GroupEPCButtonReadTIDClick(object sender, RoutedEventArgs e)
        {
            if (!IsRunning)
            {
                IsRunning = true;
                MessageShow(string.Empty, false);
                
                // A failed length check clears IsRunning and focuses the field. No Select or
                // password checks run.
                if ((ValidationStates)ValidationState["B01GroupEPCTextBoxTIDLength"] != ValidationStates.OK)
                {
                    MessageShow((Culture.IetfLanguageTag == "en-US") ? "Length is null" : "讀取長度不得為空", true);
                    IsFocus = true;
                    IsRunning = false;
                    B01GroupEPCTextBoxTIDLength.Focus();
                }
                else if (this.VM.B01GroupPreSetSelectCheckBoxIsChecked)
                {
                    if (DoB01SelectInfoCheck())
                    {
                        if (this.VM.B01GroupPreSetAccessCheckBoxIsChecked)
                        {
                            if ((ValidationStates)ValidationState["B01GroupPreSetAccessPassword"] != ValidationStates.OK)
                            {
                                MessageShow((Culture.IetfLanguageTag == "en-US") ? "Access(P) command is pre-processed, the field is null" : "Access(P)指令已設為預處理指令，密碼欄位不得為空", true);
                                IsFocus = true;
                                IsRunning = false;
                                B01GroupPreSetAccessPassword.Focus();
                            }
                            else
                            {
                                SettingThread = new Thread(new ThreadStart(this.DoSinglePreSelectAccessTIDWork)) { IsBackground = true };
                                SettingThread.Start();
                                
                            }
                        }
                        else
                        {
                            SettingThread = new Thread(new ThreadStart(this.DoSinglePreSelectTIDWork)) { IsBackground = true };
                            SettingThread.Start();
                            
                        }
                    }
                    else IsRunning = false;
                }
                else
                {
                    if (this.VM.B01GroupPreSetAccessCheckBoxIsChecked)
                    {
                        if ((ValidationStates)ValidationState["B01GroupPreSetAccessPassword"] != ValidationStates.OK)
                        {
                            MessageShow((Culture.IetfLanguageTag == "en-US") ? "Access(P) command is pre-processed, the field is null" : "Access(P)指令已設為預處理指令，密碼欄位不得為空", true);
                            IsFocus = true;
                            IsRunning = false;
                            B01GroupPreSetAccessPassword.Focus();
                        }
                        else
                        {
                            SettingThread = new Thread(new ThreadStart(this.DoSinglePreAccessTIDWork)) { IsBackground = true };
                            SettingThread.Start();
                            
                        }
                    }
                    else
                    {
                        SettingThread = new Thread(new ThreadStart(this.DoSingleTIDWork)) { IsBackground = true };
                        SettingThread.Start();
                        
                    }
                }
            }
        }

        #endregion Group EPC

        #region Group Read/Write
        #region PreSelectAccessRead
        /// <summary>
        /// Worker for Select, Access password, then a memory read. It uses the Read/Write group's
        /// bank, address and length rather than the fixed TID values. Those fields are passed as
        /// their raw strings, and the address and length start as OK in InitializeB01.
        /// </summary>
        private void DoPreSelectAccessReadWork()
        {
            if (!DoB01SelectWork(CommandStates.SELECT))
            {
                MessageShow((Culture.IetfLanguageTag == "en-US") ? "Select(T) command timeout(2048ms) or parameter error." : "Select(T)指令超時(2048ms)或參數錯誤。", true);
                goto End_Transmit;
            }

            int Retry = 0;
            this.VM.B01GroupPreSetAccessPassword = Format.MakesUpZero(this.VM.B01GroupPreSetAccessPassword, 8);
            if (DoB01SendWork(ReaderService.Command_P(this.VM.B01GroupPreSetAccessPassword), CommandStates.PASSWORD))
            {
                while (IsReceiveDataWork)
                {
                    Thread.Sleep(4);
                    Retry++;

                    if (Retry >= 512)
                    {
                        IsReceiveDataWork = false;
                        MessageShow((Culture.IetfLanguageTag == "en-US") ? "Access(P) command timeout(2048ms)." : "Access(P)指令超時(2048ms)", true);
                        goto End_Transmit;
                    }
                }
            }

            Retry = 0;
            // The read runs under the READ state. A refused send skips the wait, and the method
            // still ends by clearing IsRunning.
            if (DoB01SendWork(ReaderService.Command_R(this.VM.B01GroupRWComboBoxMemBank.Tag, this.VM.B01GroupRWTextBoxAddress, this.VM.B01GroupRWTextBoxLength), CommandStates.READ))
            {
                while (IsReceiveDataWork)
                {
                    Thread.Sleep(4);
                    Retry++;

                    if (Retry >= 512)
                    {
                        IsReceiveDataWork = false;
                        MessageShow((Culture.IetfLanguageTag == "en-US") ? "Read(R) command timeout(2048ms)." : "Read(R)指令超時(2048ms)", true);
                        break;
                    }
                }
            }

        // All exits, including the Select and password failures, meet here to release IsRunning.
        End_Transmit: IsRunning = false;
            return;
        }
        #endregion PreSelectAccessRead
        #endregion Group Read/Write
    }
}
