/*
 * Drives the B01 GPIO and custom-command panel and the B02 select, access and scan panel of the
 * main window. Handlers build reader commands through ReaderService and pass them to send helpers.
 * Multi-step sequences run on a background SettingThread, and each step polls IsReceiveDataWork
 * until the flag drops or a timeout clears it, so the next command is not sent while one is still
 * pending. Log lines are marshalled to the UI thread through the Dispatcher and wiped once a list
 * passes 2000 entries. B02 tag replies are split into PC, EPC and CRC columns, counted per tag,
 * and turned into per-run percentages.
 */
using System;
using System.Linq;
using System.Windows;
using System.Collections.Generic;
using System.IO.Ports;
using System.Windows.Controls;
using System.Threading;


using System.Windows.Media;
using System.Collections.ObjectModel;

using RFID;
using RFID.Service;
using RFID.Utility.VM;


using Culture = System.Globalization.CultureInfo;
using ICulture = System.IFormatProvider;

using log4net;

namespace RFID.Utility
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, IDisposable
    {
        #region B01

        private void OnB01GroupGPIOComboBoxConfigurDownClosed(object sender, EventArgs e)
        {
            // The configuration command is the combo's Tag with a fixed leading "7", sent when the
            // drop-down closes, so closing the drop-down without changing the selection still
            // sends the current choice.
            string cmdStr = "7" + this.VM.B01GroupGPIOComboBoxConfigur.Tag;

            // Clears the status message before each send, so an earlier error does not stay shown
            // next to the new request.
            MessageShow(string.Empty, false);
            DoB01SendWork(ReaderService.SetGPIOConfiguration(cmdStr), CommandStates.GPIO_CONFIG);
        }
        /// <summary>
        /// Asks the reader for its GPIO configuration. The same GPIO_CONFIG state is used as for
        /// setting it, so both replies are handled the same way.
        /// </summary>
        private void OnB01GroupGPIOButtonGetConfigurationClick(object sender, RoutedEventArgs e)
        {
            MessageShow(string.Empty, false);
            DoB01SendWork(ReaderService.GetGPIOConfiguration(), CommandStates.GPIO_CONFIG);
        }

        /// <summary>
        /// Each pin box has a checked and an unchecked handler that send different pin strings with
        /// their own CommandStates value. The values are passed through as they stand.
        /// </summary>
        private void OnB01GroupGPIOPins10Checked(object sender, RoutedEventArgs e)
        {
            MessageShow(string.Empty, false);
            // While IsGetGPIOPin10 is set, a check change sends nothing. The flag is cleared
            // afterwards in every case, so exactly one change is skipped each time it is set.
            if (!IsGetGPIOPin10)
            {
                DoB01SendWork(ReaderService.SetGPIOPins("44"), CommandStates.GPIO_PIN_10C);
            }
            // Cleared even when a command was sent, so the next user click on this box always goes
            // to the reader.
            IsGetGPIOPin10 = false;
        }

        private void OnB01GroupGPIOPins10UnChecked(object sender, RoutedEventArgs e)
        {
            MessageShow(string.Empty, false);
            // Same one-shot skip as the checked handler, using the same IsGetGPIOPin10 flag.
            if (!IsGetGPIOPin10)
            {
                DoB01SendWork(ReaderService.SetGPIOPins("40"), CommandStates.GPIO_PIN_10UC);
            }
            IsGetGPIOPin10 = false;
        }
        private void OnB01GroupGPIOPins11Checked(object sender, RoutedEventArgs e)
        {
            MessageShow(string.Empty, false);
            // Pin 11 follows the same pattern with its own IsGetGPIOPin11 flag and its own pair of
            // pin strings.
            if (!IsGetGPIOPin11)
            {
                DoB01SendWork(ReaderService.SetGPIOPins("22"), CommandStates.GPIO_PIN_11C);
            }
            IsGetGPIOPin11 = false;
        }
        private void OnB01GroupGPIOPins11UnChecked(object sender, RoutedEventArgs e)
        {
            MessageShow(string.Empty, false);
            if (!IsGetGPIOPin11)
            {
                DoB01SendWork(ReaderService.SetGPIOPins("20"), CommandStates.GPIO_PIN_11UC);
            }
            IsGetGPIOPin11 = false;
        }

        private void OnB01GroupGPIOPins14Checked(object sender, RoutedEventArgs e)
        {
            MessageShow(string.Empty, false);
            // Pin 14 follows the same pattern with IsGetGPIOPin14.
            if (!IsGetGPIOPin14)
            {
                DoB01SendWork(ReaderService.SetGPIOPins("11"), CommandStates.GPIO_PIN_14C);
            }
            IsGetGPIOPin14 = false;
        }
        private void OnB01GroupGPIOPins14UnChecked(object sender, RoutedEventArgs e)
        {
            MessageShow(string.Empty, false);
            if (!IsGetGPIOPin14)
            {
                DoB01SendWork(ReaderService.SetGPIOPins("10"), CommandStates.GPIO_PIN_14UC);
            }
            IsGetGPIOPin14 = false;
        }

        private void OnB01GroupGPIOComboBoxPinsDownClosed(object sender, EventArgs e)
        {
            // Builds the pin command the same way as the configuration combo: a leading "7"
            // followed by the selected Tag.
            string cmdStr = "7" + this.VM.B01GroupGPIOComboBoxPins.Tag;

            MessageShow(string.Empty, false);
            DoB01SendWork(ReaderService.SetGPIOPins(cmdStr), CommandStates.GPIO_PINS);
        } 
        private void OnB01GroupGPIOButtonGetPortClick(object sender, RoutedEventArgs e)
        {
            MessageShow(string.Empty, false);
            // Reads the pin states back under GPIO_GET_PINS, a state separate from the set
            // commands.
            DoB01SendWork(ReaderService.GetGPIOPins(), CommandStates.GPIO_GET_PINS);
        }
        #endregion        

        #region B01 Ctrl       
        /// <summary>
        /// Background worker for the case where both Select and Access are pre-set. It sends T,
        /// then P, then the custom text, in that order, because each later command relies on the
        /// tag chosen and unlocked by the earlier ones. It always ends by clearing IsRunning so the
        /// Custom button can start again.
        /// </summary>
        private void DoPreSelectAccessCustomWork()
        {
            // A false result from the Select step stops the whole sequence, and the else branch
            // reports it.
            if (DoB01SelectWork(CommandStates.SELECT))
            {
                int cnt = 0;
                bool isTimeout = false;

                // The password is passed through Format.MakesUpZero with width 8 and written back
                // to the view model, so the field shows exactly what is sent.
                this.VM.B01GroupPreSetAccessPassword = Format.MakesUpZero(this.VM.B01GroupPreSetAccessPassword, 8);
                // If the P send itself is refused, the wait loop is skipped and isTimeout stays
                // false, so the Custom command is still attempted.
                if (DoB01SendWork(ReaderService.Command_P(this.VM.B01GroupPreSetAccessPassword), CommandStates.PASSWORD))
                    while (IsReceiveDataWork)
                    {
                        Thread.Sleep(4);
                        cnt++;
                        // 512 passes of 4 ms give the 2048 ms in the message. Clearing
                        // IsReceiveDataWork here abandons the pending reply so the next send is
                        // not blocked.
                        if (cnt >= 512)
                        {
                            IsReceiveDataWork = false;
                            MessageShow(Culture.IetfLanguageTag == "en-US" ? "Access(P) command timeout(2048ms)." : "Access(P)指令超時(2048ms)", true);
                            isTimeout = true;
                            break;
                        }
                    }
                // Only a P timeout stops the custom step; a P reply that arrived in time lets it
                // go on.
                if (!isTimeout)
                {
                    // The counter is reset so the Custom step gets its own full 2048 ms.
                    cnt = 0;
                    if (DoB01SendWork(ReaderService.Custom(this.VM.B01GroupMsgTextBoxCustom), CommandStates.CUSTOM))
                    {
                        while (IsReceiveDataWork)
                        {
                            Thread.Sleep(4);
                            cnt++;
                            if (cnt >= 512)
                            {
                                IsReceiveDataWork = false;
                                MessageShow(Culture.IetfLanguageTag == "en-US" ? "Custom command timeout(2048ms)." : "Custom指令超時(2048ms)", true);
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                // The one message covers both a Select timeout and a failed send of the Select
                // command, because DoB01SelectWork reports both as false.
                MessageShow(Culture.IetfLanguageTag == "en-US" ? "Select(T) command timeout(2048ms) or parameter error." : "Select(T)指令超時(2048ms)或參數錯誤。", true);
            }
            // Reached on every path, so the click guard is released even after an error.
            IsRunning = false;
        }

        /// <summary>
        /// Select without Access: T and then the custom text, each waiting up to 2048 ms.
        /// </summary>
        private void DoPreSelectCustomWork()
        {
            if (DoB01SelectWork(CommandStates.SELECT))
            {
                int cnt = 0;

                if (DoB01SendWork(ReaderService.Custom(this.VM.B01GroupMsgTextBoxCustom), CommandStates.CUSTOM))
                {
                    while (IsReceiveDataWork)
                    {
                        Thread.Sleep(4);
                        cnt++;
                        if (cnt >= 512)
                        {
                            IsReceiveDataWork = false;
                            MessageShow(Culture.IetfLanguageTag == "en-US" ? "Custom command timeout(2048ms)." : "Custom指令超時(2048ms)", true);
                            break;
                        }
                    }
                }
            }
            else
            {
                MessageShow(Culture.IetfLanguageTag == "en-US" ? "Select(T) command timeout(2048ms) or parameter error." : "Select(T)指令超時(2048ms)或參數錯誤。", true);
            }
            IsRunning = false;
        }

        /// <summary>
        /// Access without Select: P and then the custom text. The P wait here runs 100 passes of 10
        /// ms, about 1000 ms, while the Custom wait keeps 512 × 4 ms.
        /// </summary>
        private void DoPreAccessCustomWork()
        {
            int cnt = 0;
            bool isTimeout = false;

            // Same 8-wide normalization of the password as in the Select-plus-Access sequence,
            // written back to the view model.
            this.VM.B01GroupPreSetAccessPassword = Format.MakesUpZero(this.VM.B01GroupPreSetAccessPassword, 8);
            if (DoB01SendWork(ReaderService.Command_P(this.VM.B01GroupPreSetAccessPassword), CommandStates.PASSWORD))
                while (IsReceiveDataWork)
                {
                    Thread.Sleep(10);
                    cnt++;
                    if (cnt >= 100)
                    {
                        IsReceiveDataWork = false;
                        MessageShow(Culture.IetfLanguageTag == "en-US" ? "Access(P) command timeout(2048ms)." : "Access(P)指令超時(2048ms)", true);
                        isTimeout = true;
                        break;
                    }
                }
            // As in the Select-plus-Access sequence, a P send that was refused does not set
            // isTimeout, so Custom still runs.
            if (!isTimeout)
            {
                cnt = 0;
                if (DoB01SendWork(ReaderService.Custom(this.VM.B01GroupMsgTextBoxCustom), CommandStates.CUSTOM))
                {
                    while (IsReceiveDataWork)
                    {
                        Thread.Sleep(4);
                        cnt++;
                        if (cnt >= 512)
                        {
                            IsReceiveDataWork = false;
                            MessageShow(Culture.IetfLanguageTag == "en-US" ? "Custom command timeout(2048ms)." : "Custom指令超時(2048ms)", true);
                            break;
                        }
                    }
                }
            }
            IsRunning = false;
        }

        /// <summary>
        /// Plain custom send with no pre-commands. It waits up to 2048 ms for the reply flag to
        /// drop.
        /// </summary>
        private void DoCustomWork()
        {
            int cnt = 0;
            
            if (DoB01SendWork(ReaderService.Custom(this.VM.B01GroupMsgTextBoxCustom), CommandStates.CUSTOM))
            {
                while (IsReceiveDataWork)
                {
                    Thread.Sleep(4);
                    cnt++;
                    if (cnt >= 512)
                    {
                        IsReceiveDataWork = false;
                        MessageShow(Culture.IetfLanguageTag == "en-US" ? "Custom command timeout(2048ms)." : "Custom指令超時(2048ms)", true);
                        break;
                    }
                }
            }
            // Always reached, whether the send was refused, answered or timed out.
            IsRunning = false;
        }

        /// <summary>
        /// Picks one of four workers from the two pre-set check boxes: Select plus Access, Select
        /// only, Access only, or neither. Each worker runs on a background thread so the UI thread
        /// stays free while it polls.
        /// </summary>
        private void OnB01GroupMsgButtonCustomClick(object sender, RoutedEventArgs e)
        {
            // IsRunning is set here and cleared either by the worker or by a validation failure,
            // so clicks made while a sequence runs are ignored.
            if (!IsRunning)
            {
                IsRunning = true;
                MessageShow(string.Empty, false);
                if (this.VM.B01GroupPreSetSelectCheckBoxIsChecked)
                {
                    // The Select fields must pass validation before any thread starts. On failure
                    // only IsRunning is reset here, in this method.
                    if (DoB01SelectInfoCheck())
                    {
                        if (this.VM.B01GroupPreSetAccessCheckBoxIsChecked)
                        {
                            // The password is checked through its ValidationState entry, not the
                            // text itself. Any state other than OK blocks the run and moves focus
                            // to the field.
                            if (!((ValidationStates)ValidationState["B01GroupPreSetAccessPassword"] == ValidationStates.OK))
                            {
                                MessageShow(Culture.IetfLanguageTag == "en-US" ? "Access(P) command is pre-processed, the field is null" : "Access(P)指令已設為預處理指令，密碼欄位不得為空", true);
                                // IsFocus is set before Focus() so that focus handling elsewhere
                                // in the window can tell this move came from code.
                                this.IsFocus = true;
                                IsRunning = false;
                                B01GroupPreSetAccessPassword.Focus();
                            }
                            else
                            {
                                // IsBackground lets the application exit without waiting for a
                                // sequence that is still polling.
                                SettingThread = new Thread(new ThreadStart(DoPreSelectAccessCustomWork)) { IsBackground = true };
                                SettingThread.Start();
                            }
                        }
                        else
                        {
                            SettingThread = new Thread(new ThreadStart(DoPreSelectCustomWork)) { IsBackground = true };
                            SettingThread.Start();
                        }
                    }
                    else IsRunning = false;
                }
                else
                {
                    // Without Select, only the password check applies before starting the
                    // Access-only or plain worker.
                    if (this.VM.B01GroupPreSetAccessCheckBoxIsChecked)
                    {
                        if (!((ValidationStates)ValidationState["B01GroupPreSetAccessPassword"] == ValidationStates.OK))
                        {
                            MessageShow(Culture.IetfLanguageTag == "en-US" ? "Access(P) command is pre-processed, the field is null" : "Access(P)指令已設為預處理指令，密碼欄位不得為空", true);
                            this.IsFocus = true;
                            IsRunning = false;
                            B01GroupPreSetAccessPassword.Focus();
                        }
                        else
                        {
                            SettingThread = new Thread(new ThreadStart(DoPreAccessCustomWork)) { IsBackground = true };
                            SettingThread.Start();
                        }
                    }
                    else
                    {
                        SettingThread = new Thread(new ThreadStart(DoCustomWork)) { IsBackground = true };
                        SettingThread.Start();
                    }
                }
            }
        }

        /// <summary>
        /// Clears the whole B01 log; the ListBox follows through its binding to the view model.
        /// </summary>
        private void OnB01GroupMsgListBoxMenuItemDeleteAllClick(object sender, RoutedEventArgs e)
        {
            this.VM.B01GroupMsgListBox.Clear();
        }

        private void OnB01GroupMsgListBoxMenuItemDeleteRangeClick(object sender, RoutedEventArgs e)
        {
            // The selection is copied into an array first, because removing items from the bound
            // collection changes SelectedItems while it is being enumerated.
            object[] itemsTake = new object[B01GroupMsgListBox.SelectedItems.Count];
            B01GroupMsgListBox.SelectedItems.CopyTo(itemsTake, 0);
            // Items that are not B01ListboxItem become null through the as cast and are passed to
            // Remove as null.
            foreach (object item in itemsTake)
                this.VM.B01GroupMsgListBox.Remove(item as B01ListboxItem);
        }
        private void OnB01GroupMsgListBoxMenuItemCopyClick(object sender, RoutedEventArgs e)
        {
            String strTemp = String.Empty;
            // Each selected line becomes its handler text followed by its content and a CRLF, so
            // the pasted text matches what is shown on screen.
            foreach (B01ListboxItem listItem in B01GroupMsgListBox.SelectedItems)
            {
                strTemp += listItem.Handler + listItem.Content + "\r\n";
            }
            if (B01GroupMsgListBox.SelectedItems != null)
            {
                // With nothing selected, strTemp stays empty and an empty string is put on the
                // clipboard.
                Clipboard.SetText(strTemp);
            }
        }

        /// <summary>
        /// Adds one B01 log line. Dispatcher.Invoke runs the body on the UI thread and blocks the
        /// caller until it finishes, so worker threads can log without touching UI objects
        /// directly.
        /// </summary>
        private void B01DisplayInfoMsg(string str, string data)
        {
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new Action(
            delegate()
            {
                // When the count exceeds 2000, the whole log is wiped before the add. For example,
                // at 2001 lines the list is cleared, and after the add it holds 1 line.
                if (this.VM.B01GroupMsgListBox.Count > 2000)
                    this.VM.B01GroupMsgListBox.Clear();

                B01ListboxItem item = new B01ListboxItem();
                // str picks both the colour and the format. Any other value falls to default and
                // still adds an empty line.
                switch (str)
                {
                    case "TX":
                        // A TX sets IsDateTimeStamp so that the first RX line that follows gets a
                        // full timestamp header.
                        IsDateTimeStamp = true;
                        item.HandlerColor = Brushes.SeaGreen;
                        item.ContentColor = Brushes.SeaGreen;
                        item.Handler = string.Format("{0} [{1}] - ", DateTime.Now.ToString("yy/MM/dd H:mm:ss.fff"), str);
                        item.Content = Format.ShowCRLF(data);
                        break;

                    case "RX":
                        item.HandlerColor = Brushes.DarkRed;
                        item.ContentColor = Brushes.DarkRed;
                        // The first RX after a TX shows date, time and tag. Later RX lines of the
                        // same reply have no header, which groups a multi-line reply under one
                        // stamp.
                        if (IsDateTimeStamp)
                        {
                            item.Handler = string.Format("{0} [{1}] - ", DateTime.Now.ToString("yy/MM/dd H:mm:ss.fff"), str);
                            item.Content = Format.ShowCRLF(data);
                        }
                        else
                        {
                            item.Handler = string.Empty;
                            // While the reply is still pending, continuation lines are shown bare.
                            // Once IsReceiveDataWork has dropped, the line gets a trailing time.
                            if (IsReceiveDataWork) item.Content = Format.ShowCRLF(data);
                            else
                                item.Content = string.Format("{0}  -- {1}", Format.ShowCRLF(data), DateTime.Now.ToString("H:mm:ss.fff"));
                        }

                        // Cleared after any RX, so only the first RX line after a TX gets the
                        // header.
                        IsDateTimeStamp = false;
                        break;

                    // Errors always get a full header and also end the current TX/RX grouping.
                    case "Error":
                        item.HandlerColor = Brushes.DarkRed;
                        item.ContentColor = Brushes.DarkRed;
                        item.Handler = string.Format("{0} [{1}] - ", DateTime.Now.ToString("yy/MM/dd H:mm:ss.fff"), str);
                        item.Content = Format.ShowCRLF(data);
                        IsDateTimeStamp = false;
                        break;

                    default:
                        break;
                }

                this.VM.B01GroupMsgListBox.Add(item);
                // Scrolls to the last item so the newest line stays in view.
                B01GroupMsgListBox.ScrollIntoView(this.VM.B01GroupMsgListBox[this.VM.B01GroupMsgListBox.Count - 1]);
            }
                )
            );
        }
        /// <summary>
        /// Same log as the two-argument overload, but every occurrence of oldV in the shown text is
        /// replaced with newV. string.Replace throws when oldV is null or empty.
        /// </summary>
        private void B01DisplayInfoMsg(string str, string buffer, string oldV, string newV)
        {
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new Action(
                delegate()
                
                {
                    if (this.VM.B01GroupMsgListBox.Count > 2000)
                        this.VM.B01GroupMsgListBox.Clear();

                    B01ListboxItem item = new B01ListboxItem();

                    // Only TX lines are green; RX and every other str value are shown dark red.
                    if (str == "TX")
                    {
                        IsDateTimeStamp = true;
                        item.HandlerColor = Brushes.SeaGreen;
                        item.ContentColor = Brushes.SeaGreen;
                    }
                    else
                    {
                        item.HandlerColor = Brushes.DarkRed;
                        item.ContentColor = Brushes.DarkRed;
                    }

                    string str_Handler = string.Empty;
                    string str_Data = string.Empty;
                    // Unlike the two-argument overload, this one has no trailing-time case: any
                    // line after the first RX has an empty handler.
                    if (IsDateTimeStamp)
                    {
                        // Only an RX clears the stamp flag, so a TX line and the RX line right
                        // after it both get headers.
                        if (str == "RX") IsDateTimeStamp = false;
                        str_Handler = string.Format("{0} [{1}] - ", DateTime.Now.ToString("yy/MM/dd H:mm:ss.fff"), str);
                        str_Data = Format.ShowCRLF(buffer);
                    }
                    else
                        str_Data = Format.ShowCRLF(buffer);

                    // The replacement runs after Format.ShowCRLF, so oldV must match the text as
                    // displayed, not the raw buffer.
                    str_Data = str_Data.Replace(oldV, newV);

                    item.Handler = str_Handler;
                    item.Content = str_Data;
                                      
                    this.VM.B01GroupMsgListBox.Add(item);
                    B01GroupMsgListBox.ScrollIntoView(this.VM.B01GroupMsgListBox[this.VM.B01GroupMsgListBox.Count - 1]);
                }
                )
            );
        }

        #endregion

        #region B02
        /// <summary>
        /// Sets up the B02 page state. The Select and password fields start as DEFAULF, so they
        /// must be validated before a pre-set sequence can run. The read address and length start
        /// as OK, so their initial values are accepted without an edit.
        /// </summary>
        private void InitializeB02()
        {
            ValidationState["B02GroupPreSetSelectBitAddress"] = ValidationStates.DEFAULF;
            ValidationState["B02GroupPreSetSelectBitLength"] = ValidationStates.DEFAULF;
            ValidationState["B02GroupPreSetSelectBitData"] = ValidationStates.DEFAULF;
            ValidationState["B02GroupPreSetAccessPassword"] = ValidationStates.DEFAULF;
            ValidationState["B02GroupPreSetReadAddress"] = ValidationStates.OK;
            ValidationState["B02GroupPreSetReadLength"] = ValidationStates.OK;

           

            // B02Item02Process gets DoB02Item02ProcessWork as its Tick handler and a 6 ms
            // interval. It is not started here.
            B02Item02Process.Tick += new EventHandler(DoB02Item02ProcessWork);
            B02Item02Process.Interval = TimeSpan.FromMilliseconds(6);

            // The list is bound to a fresh collection with one empty command, so the user has a
            // row to edit from the start.
            B02Item02ListBox.ItemsSource = B02Item02Commands = new ObservableCollection<B02Item02Command>();
            B02Item02Commands.Add(new B02Item02Command());

            // Sets the two scan button labels by culture. The same U label is restored whenever a
            // scan ends on an error.
            this.VM.B02GroupUButton = Culture.IetfLanguageTag == "en-US" ? "Multi(U)" : "讀取(U)";
            this.VM.B02GroupQButton = Culture.IetfLanguageTag == "en-US" ? "EPC(Q)" : "讀取(Q)";
        }

        /// <summary>
        /// Sends one B02 command only when none is pending. It returns false without sending if
        /// IsReceiveDataWork is already set, and true after a send that did not throw. When
        /// _ConnectType matches none of the cases, nothing is sent but the result is still true.
        /// </summary>
        private bool DoB02SendWork(byte[] command, CommandStates process)
        {
            if (!IsReceiveDataWork)
            {
                // The flag is raised before the send, so the reply cannot arrive before the
                // pending state exists.
                IsReceiveDataWork = true;

                switch (process)
                {
                    // Only the four U and UR scan variants count as runs. B02ListViewRunCount is
                    // the divisor for the per-tag percentages.
                    case CommandStates.B02_UR_SLOTQ:
                    case CommandStates.B02_UR:
                    case CommandStates.B02_U_SLOTQ:
                    case CommandStates.B02_U:
                         B02ListViewRunCount++;
                        break;
                    default:
                        break;
                }


                // DoProcess records which command the next reply belongs to.
                DoProcess = process;
                try
                {
                    // The send time is taken before the TX log line, so the log and any later
                    // timing use the same moment.
                    B02Item02CommandStartTime = DateTime.Now;
                    B02DisplayInfoMsg("TX", Format.BytesToString(command), false, B02Item02CommandStartTime);
                    switch (_ConnectType)
                    {
                        case ReaderService.ConnectType.COM:
                            _ICOM.Send(command, default(RFID.Service.Module.CommandType));
                            break;
                        case ReaderService.ConnectType.USB:
                            _IUSB.Send(command, default(RFID.Service.Module.CommandType));
                            break;
                        case ReaderService.ConnectType.NET:
                            _INet.Send(command, default(RFID.Service.Module.CommandType));
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // A send failure is shown to the user and frees the command slot, since no
                    // reply will come.
                    IsReceiveDataWork = false;
                    MessageShow(ex.Message, false);
                    return false;
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Adds one line to the B02 log through the Dispatcher. Unlike B01, it writes ListBoxItem
        /// objects straight into B02ListBox.Items, and all times come from dt rather than the
        /// current clock.
        /// </summary>
        private void B02DisplayInfoMsg(string str, string data, bool isTimeShown, DateTime dt)
        {
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                        new Action(
                        delegate()
                        {
                            ListBoxItem item = new ListBoxItem();

                            if (str == "TX")
                            {
                                // As in B01, a TX arms IsDateTimeStamp so that the next RX line
                                // gets a timed header.
                                IsDateTimeStamp = true;
                                item.Foreground = Brushes.SeaGreen;
                            }
                            else
                                item.Foreground = Brushes.DarkRed;

                            if (IsDateTimeStamp)
                            {
                                if (str == "RX") IsDateTimeStamp = false;
                               
                                // A null data gives a header with nothing after the dash.
                                if (data == null) item.Content = string.Format("{0} [{1}] - ", dt.ToString("H:mm:ss.fff"), str);
                                else
                                    item.Content = string.Format("{0} [{1}] - {2}", dt.ToString("H:mm:ss.fff"), str, Format.ShowCRLF(data));
                            }
                            else
                            {
                                // Without an armed stamp and with null data, only the bracketed
                                // tag is shown.
                                if (data == null) item.Content = string.Format("[{0}] - ", str);
                                else
                                {
                                    if (IsReceiveDataWork)
                                    {
                                            // While a reply is still in progress, isTimeShown adds a time
                                            // column to that continuation line. Otherwise the line
                                            // is shown without a time.
                                            if (isTimeShown)
                                                item.Content = string.Format("{0}      - {1}", dt.ToString("H:mm:ss.fff"), Format.ShowCRLF(data));
                                            else
                                                item.Content = Format.ShowCRLF(data);
                                       }
                                        else
                                            item.Content = string.Format("{0}  -- {1}", Format.ShowCRLF(data), dt.ToString("H:mm:ss.fff"));
                                    }
                                }

                            // The 2000-line wipe here runs just before the add. For example, at
                            // 2001 items the list is cleared and the new line becomes the only
                            // one.
                            if (B02ListBox.Items.Count > 2000) B02ListBox.Items.Clear();
                            B02ListBox.Items.Add(item);
                            item = null;
                        }
                    )
                );
         }
        /// <summary>
        /// Parses one reply line of the form hex,read into the tag table. The hex part is PC, EPC
        /// and CRC together, so more than 8 chars means a tag line. For example, with 32 chars: PC
        /// is chars 0–3, EPC is chars 4–27, and CRC is chars 28–31. A line of 8 chars or fewer is
        /// treated as the end of a run and only refreshes percentages.
        /// </summary>
        private void B02DisplayStatisticsMsg(string str)
        {
            bool isFound = false;
            bool isCrcOk = false;
            int cnt = 0;
            string[] epcString = str.Split(',');
            cnt = epcString[0].Length;                                  //The number of PC, EPC, CRC

            // A CRC16 computed over PC+EPC+CRC must equal the residue 0x1D0F when the received CRC
            // matches. Outside record mode, tag lines that fail this check are dropped. In record
            // mode they are kept and their CRC column gets a trailing " x". The run's end line
            // passes both checks on to the percentage refresh below.
            isCrcOk = Format.CRC16(Format.HexStringToBytes(epcString[0])) == 0x1D0F;
            // Only tag lines are filtered. End-of-run lines of 8 chars or fewer pass through
            // whether or not their CRC check holds.
            if (cnt > 8 && !IsMenuRecordMode && !isCrcOk) return;
            // When the read option is on and not in record mode, a tag line without a second field,
            // or whose second field is shorter than two chars, is ignored.
            if (cnt > 8 && !IsMenuRecordMode && this.VM.B02GroupReadCtrlCheckBoxIsChecked)
                if (epcString.Length < 2 || !(epcString[1].Length > 1)) return;

            if (cnt > 8)        //More than PC(4 hex chars)+CRC16(4 hex chars)
            {
                // In record mode a failed CRC is kept, but its CRC column gets " x". That text
                // takes part in the duplicate match below, so it is never merged with the clean
                // version of the same CRC.
                B02ListViewItem newItem = new B02ListViewItem
                {
                    B02PC = epcString[0].Substring(0, 4),
                    B02EPC = epcString[0].Substring(4, epcString[0].Length - 8),
                    B02CRC16 = isCrcOk ? epcString[0].Substring(epcString[0].Length - 4, 4) : epcString[0].Substring(epcString[0].Length - 4, 4) + " x",
                    B02Read = epcString.Length > 1 ? epcString[1] : string.Empty
                };
                if (this.VM.B02ListViewItemsSource.Count > 0)
                {
                    // Duplicates are matched on the CRC column and the read data, not on the EPC.
                    // A hit raises the stored string count by one and stops the search.
                    for (int i = 0; i < this.VM.B02ListViewItemsSource.Count; i++)
                    {
                        // B02Count is stored as text, so it is parsed, incremented and written
                        // back each time.
                        cnt = Convert.ToInt32(this.VM.B02ListViewItemsSource[i].B02Count);
                        if (this.VM.B02ListViewItemsSource[i].B02CRC16.Equals(newItem.B02CRC16) && this.VM.B02ListViewItemsSource[i].B02Read.Equals(newItem.B02Read))
                        {
                            cnt++;
                            this.VM.B02ListViewItemsSource[i].B02Count = cnt.ToString();
                            isFound = true;
                            break;
                        }
                        else isFound = false;
                    }
                }

                if (!isFound)
                {
                    newItem.B02Count = "1";
                    // B02ListViewList keeps the raw hex of each new row. The shown count is its
                    // distinct size, so rows that differ only in read data share one entry.
                    this.VM.B02ListViewAddNewItem(newItem);
                    B02ListViewList.Add(epcString[0]);
                    this.VM.B02GroupRecordTextBlockCount = B02ListViewList.Distinct().Count().ToString();
                }
                // The tag count goes up for every accepted tag line, duplicates included, while
                // the distinct count above only changes for new rows.
                B02ListViewTagCount++;
                this.VM.B02GroupRecordTextBlockTagCount = B02ListViewTagCount.ToString();
            }
            else
            {
                if (this.VM.B02ListViewItemsSource.Count > 0)
                {
                    for (int i = 0; i < this.VM.B02ListViewItemsSource.Count; i++)
                    {
                        cnt = Convert.ToInt32(this.VM.B02ListViewItemsSource[i].B02Count);
                        // Integer percentage of runs in which the tag was counted. For example, 7
                        // hits over 9 runs gives 700 / 9 = 77, shown as "77%". With no runs yet
                        // the percentage is left unchanged.
                        if (B02ListViewRunCount > 0)
                            this.VM.B02ListViewItemsSource[i].B02Percentage = string.Format("{0}%", cnt * 100 / B02ListViewRunCount);
                    }
                }

            }
            // The run count display is refreshed after every call, whether the line was a tag or
            // an end line.
            this.VM.B02GroupRecordTextBlockRunCount = B02ListViewRunCount.ToString();
        }

        /// <summary>
        /// Checks the B02 Select fields in order: address, then length, then data against length.
        /// The first failure shows its message, focuses that field, clears IsRunning and returns
        /// false. Only a full pass returns true.
        /// </summary>
        private bool DoB02SelectInfoCheck()
        {
            if (!((ValidationStates)ValidationState["B02GroupPreSetSelectBitAddress"] == ValidationStates.OK))
            {
                MessageShow(Culture.IetfLanguageTag == "en-US" ? "Bit address is null or over range: 0 ~ 0x3FFF." : "位元位址為空或超出規範值: 0 ~ 0x3FFF", true);
                this.IsFocus = true;
                IsRunning = false;
                B02GroupPreSetSelectBitAddress.Focus();
            }

            else if (!((ValidationStates)ValidationState["B02GroupPreSetSelectBitLength"] == ValidationStates.OK))
            {
                MessageShow(Culture.IetfLanguageTag == "en-US" ? "Bit length is null or over range: 0x01 ~ 0x60." : "位元長度為空或超出規範值: 0x01 ~ 0x60", true);
                this.IsFocus = true;
                IsRunning = false;
                B02GroupPreSetSelectBitLength.Focus();
            }

            else
            {
                // The length-versus-data check runs only when the data field has not already
                // passed validation, or when the length was changed after the data passed.
                if (!((ValidationStates)ValidationState["B02GroupPreSetSelectBitData"] == ValidationStates.OK)
                    || Convert.ToInt32(this.VM.B02GroupPreSetSelectBitLength, 16) > this.VM.B02GroupPreSetSelectBitData.Length * 4
                    || Convert.ToInt32(this.VM.B02GroupPreSetSelectBitLength, 16) < this.VM.B02GroupPreSetSelectBitData.Length * 4 - 3)
                {
                    int len = this.VM.B02GroupPreSetSelectBitData.Length;
                    // Empty data is reported on its own here, before the range maths would give
                    // the range -3 to 0.
                    if (len == 0)
                    {
                        MessageShow(Culture.IetfLanguageTag == "en-US" ? "Data is null." : "資料內容不得為空.", true);
                        this.IsFocus = true;
                        IsRunning = false;
                        B02GroupPreSetSelectBitData.Focus();
                        return false;
                    }

                    int length = Convert.ToInt32(this.VM.B02GroupPreSetSelectBitLength, 16);      //由16進制字串轉10進制值
                    int lengthMax = len * 4;
                    int lengthMin = ((len * 4) - 3);
                    if (length < lengthMin || length > lengthMax)
                    {
                        // The range bounds are printed as two-digit hex with a fixed en-us
                        // culture, so the message uses the same notation as the length field.
                        MessageShow(string.Format(Culture.IetfLanguageTag == "en-US" ? "Bit length and data field isn't match, data={0}, the length value range is: 0x{1} ~ 0x{2}" : "位元長度與資料不符合,資料={0},對應的長度值範圍應為: 0x{1} ~ 0x{2}", this.VM.B02GroupPreSetSelectBitData, lengthMin.ToString("X2", new Culture("en-us")), lengthMax.ToString("X2", new Culture("en-us"))), true);
                        this.IsFocus = true;
                        IsRunning = false;
                        B02GroupPreSetSelectBitLength.Focus();
                        return false;
                    }
                }
                
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Sends the Select (T) command built from the memory bank Tag, bit address, bit length and
        /// data, then waits up to 512 × 4 ms = 2048 ms. It returns true only when the send was
        /// accepted and the pending flag dropped before the limit.
        /// </summary>
        private bool DoB02SelectWork(CommandStates cs)
        {
            //Trigger 'Select' command
            int cnt = 0;
            // Stays false when DoB02SendWork refuses the send, so a busy link is reported the same
            // way as a timeout.
            bool isWait = false;

            if (DoB02SendWork(ReaderService.Command_T(this.VM.B02GroupPreSetSelectMemBank.Tag, this.VM.B02GroupPreSetSelectBitAddress, this.VM.B02GroupPreSetSelectBitLength, this.VM.B02GroupPreSetSelectBitData), cs))
            {
                isWait = true;
                while (IsReceiveDataWork)
                {
                    Thread.Sleep(4);
                    cnt++;
                    if (cnt >= 512)
                    {
                        // On timeout the pending command is given up; the caller's failure path
                        // decides what happens next.
                        IsReceiveDataWork = false;
                        isWait = false;
                        break;
                    }
                }
            }
            return isWait;
        }

        /// <summary>
        /// Background scan loop with Select and Access pre-set. Each pass sends T, then P, then the
        /// chosen U or UR command, and waits for the scan to go quiet. It repeats while
        /// IsB02ThreadRunCtrl stays true and checks that flag only between passes.
        /// </summary>
        private void DoB02PreSelectAccessURWork()
        {
            int cnt = 0;
            bool isSent = false;

            while (IsB02ThreadRunCtrl)
            {
                if (!DoB02SelectWork(CommandStates.B02_T))
                {
                    // Any failure ends the scan the same way: IsB02Repeat is cleared, the
                    // temporary controls are disabled, the normal controls are enabled again, and
                    // the U button label is restored.
                    IsB02Repeat = false;
                    UIControlStatus(UITempControlPackets, false);
                    UIControlStatus(UIControlPackets, true);
                    this.VM.B02GroupUButton = Culture.IetfLanguageTag == "en-US" ? "Multi(U)" : "讀取(U)";
                    MessageShow(Culture.IetfLanguageTag == "en-US" ? "Select(T) command timeout(2048ms) or parameter error." : "Select(T)指令超時(2048ms)或參數錯誤。", true);
                    return;
                }

                cnt = 0;
                // Padded to width 8 and written back on every pass, so a field edited during the
                // scan is used from the next pass.
                this.VM.B02GroupPreSetAccessPassword = Format.MakesUpZero(this.VM.B02GroupPreSetAccessPassword, 8);
                // If the P send is refused, there is no wait, and the pass goes on to the scan
                // command.
                if (DoB02SendWork(ReaderService.Command_P(this.VM.B02GroupPreSetAccessPassword), CommandStates.B02_P))
                    while (IsReceiveDataWork)
                    {
                        Thread.Sleep(4);
                        cnt++;
                        // P reply limit: 512 × 4 ms = 2048 ms. On timeout the page is given back
                        // as on the Select-failure path.
                        if (cnt >= 512)
                        {
                            IsReceiveDataWork = false;
                            IsB02Repeat = false;
                            UIControlStatus(UITempControlPackets, false);
                            UIControlStatus(UIControlPackets, true);
                            this.VM.B02GroupUButton = Culture.IetfLanguageTag == "en-US" ? "Multi(U)" : "讀取(U)";
                            MessageShow(Culture.IetfLanguageTag == "en-US" ? "Access(P) command timeout(2048ms)." : "Access(P)指令超時(2048ms)", true);
                            return;
                        }
                    }

                // The scan variant comes from DoScanProcess, which sets which U/UR command each
                // loop pass repeats. Any other value sends nothing, and the loop spins on to the
                // next Select.
                switch (DoScanProcess)
                {
                    case CommandStates.B02_UR_SLOTQ:
                        isSent = DoB02SendWork(ReaderService.Command_UR(this.VM.B02GroupUSlotQComboBox.Tag, this.VM.B02GroupPreSetReadMemBank.Tag, this.VM.B02GroupPreSetReadAddress, this.VM.B02GroupPreSetReadLength), CommandStates.B02_UR_SLOTQ);
                        break;
                    case CommandStates.B02_UR:
                        isSent = DoB02SendWork(ReaderService.Command_UR(null, this.VM.B02GroupPreSetReadMemBank.Tag, this.VM.B02GroupPreSetReadAddress, this.VM.B02GroupPreSetReadLength), CommandStates.B02_UR);
                        break;
                    case CommandStates.B02_U_SLOTQ:
                        isSent = DoB02SendWork(ReaderService.Command_U(this.VM.B02GroupUSlotQComboBox.Tag), CommandStates.B02_U_SLOTQ);
                        break;
                    case CommandStates.B02_U:
                        isSent = DoB02SendWork(ReaderService.Command_U(), CommandStates.B02_U);
                        break;
                    default:
                        isSent = false;
                        break;
                }

                // A refused or unsent scan command skips the wait, and the loop starts the next
                // pass.
                if (isSent)
                {
                    cnt = 0;
                    //Break when no data is received for 3 seconds
                    while (IsReceiveDataWork)
                    {
                        Thread.Sleep(10);
                        // IsReceiveSubDataWork marks data received since the last poll. Each time
                        // it is set, the idle counter restarts and the flag is consumed.
                        if (IsReceiveSubDataWork)
                        {
                            cnt = 0;
                            IsReceiveSubDataWork = false;
                        }
                        cnt++;
                        // 300 passes of 10 ms give a 3000 ms idle limit since the last data, not
                        // since the send. Unlike the other failures, this one also clears
                        // IsB02ThreadRunCtrl, so the outer loop stops after the break.
                        if (cnt >= 300)
                        {
                            IsB02ThreadRunCtrl = false;
                            IsReceiveDataWork = false;
                            IsB02Repeat = false;
                            UIControlStatus(UITempControlPackets, false);
                            UIControlStatus(UIControlPackets, true);
                            this.VM.B02GroupUButton = Culture.IetfLanguageTag == "en-US" ? "Multi(U)" : "讀取(U)";
                            MessageShow(Culture.IetfLanguageTag == "en-US" ? "Multi(U) command timeout(the last reception command interval is more than 3 seconds) and break process." : "U指令超時(最後接收的U指令起，間隔超過3秒)，執行中斷。", true);
                            break;
                        }
                    }
                }
            }
        }


        #endregion
    }
}
