/*
 * Handles the command list's drag start, double-click editing and deletion, and runs tag
 * operations on the reader: selecting a tag, flashing its LED, and reading battery alarm,
 * temperature and voltage. Every reader exchange goes through DoB03SendReceiveWork, which sets the
 * shared IsReceiveDataWork flag and sends on the current connection. The work methods then poll
 * that flag with short Thread.Sleep calls, blocking the calling thread, and treat a flag still set
 * after 100 polls as a timeout, clearing it themselves. Once the flag drops, the reply is read
 * from the shared EMTemp field, and results are written into the B03ListViewItem rows of the view
 * model. The LED countdowns run on their own thread or timer and lower each row's Times once a
 * second.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using RFID.Service;
using RFID.Utility.VM;
using Timer = System.Timers.Timer;

namespace RFID.Utility
{
    public partial class MainWindow
    {
        /// <summary>
        /// Starts a drag of the list item under the mouse. The list box is kept in DragSource, and
        /// DragDrop.DoDragDrop does not return until the drop ends. A press on empty space or on
        /// the list box's own chrome finds no item, so no drag begins.
        /// </summary>
        private void B02Item02ListBoxPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var listBox = (ListBox)sender;
            DragSource = listBox;
            var data = GetDataFromListBox(DragSource, e.GetPosition(listBox));
            if (data != null)
            {
                DragDrop.DoDragDrop(listBox, data, DragDropEffects.Move);
            }
        }

        /// <summary>
        /// Finds the item under a point by hit-testing, then walking up the visual tree one parent
        /// at a time until ItemContainerGenerator.ItemFromContainer recognizes a container. For any
        /// element that is not a container it returns DependencyProperty.UnsetValue. For example, a
        /// press on a TextBlock inside a ListBoxItem climbs through the template's elements to the
        /// ListBoxItem and returns its bound command. A hit test that finds nothing returns null.
        /// </summary>
        private static object GetDataFromListBox(ListBox source, Point point)
        {
            if (source.InputHitTest(point) is UIElement element)
            {
                var data = DependencyProperty.UnsetValue;
                while (data == DependencyProperty.UnsetValue)
                {
                    data = source.ItemContainerGenerator.ItemFromContainer(element);
                    if (data == DependencyProperty.UnsetValue)
                        element = VisualTreeHelper.GetParent(element) as UIElement;
                    // Checked after each step up, so the walk stops at the list box itself and
                    // returns null instead of climbing into the window.
                    if (element == source)
                        return null;
                }

                if (data != DependencyProperty.UnsetValue)
                    return data;
            }

            return null;
        }

        /// <summary>
        /// Called by the edit dialog while it is still open: it writes the changed command into
        /// slot e.Index, and Items.Refresh redraws the list so the new value shows at once.
        /// </summary>
        private void EditCommandDialogReceiveValues(object sender, EditCommandDialog.PassValuesEventArgs e)
        {
            B02Item02Commands[e.Index] = e.Command;
            B02Item02ListBox.Items.Refresh();
        }

        /// <summary>
        /// Opens the edit dialog on a double-click of an item template, giving it the command list
        /// and B02Item02SelectIdx, which the list box's double-click handler records. The dialog is
        /// modal and owned by this window, so ShowDialog blocks until it closes. Edits passed back
        /// through EditCommandPassValuesEvent are applied while it is open. Only when it ends with
        /// DialogResult true does the full sequence from GetSequences replace both
        /// B02Item02Commands and the list's ItemsSource.
        /// </summary>
        private void OnB02Item02ListBoxTemplateMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                _EditCommandDialog = new EditCommandDialog(B02Item02Commands, B02Item02SelectIdx);
                _EditCommandDialog.EditCommandPassValuesEvent += EditCommandDialogReceiveValues;
                _EditCommandDialog.Owner = this;
                _EditCommandDialog.ShowInTaskbar = false;
                _EditCommandDialog.ShowDialog();
                if (_EditCommandDialog.DialogResult == true) B02Item02ListBox.ItemsSource = B02Item02Commands = _EditCommandDialog.GetSequences();
                // Runs whether or not the dialog was accepted, so edits already applied through
                // the event are shown either way.
                B02Item02ListBox.Items.Refresh();
                _EditCommandDialog.Close();
            }
        }

        /// <summary>
        /// Only a double-click records the index; single clicks leave B02Item02SelectIdx unchanged.
        /// </summary>
        private void OnB02Item02ListBoxMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                var listBox = (ListBox)sender;
                B02Item02SelectIdx = listBox.SelectedIndex;
            }
        }

        /// <summary>
        /// Removes the selected command unless it is the last entry in the list. For example, with
        /// five commands, index 4 is never removed this way. The item is removed by value after a
        /// cast to B02Item02Command.
        /// </summary>
        private void OnB02Item02ListBoxMenuItemDeleteRangeClick(object sender, RoutedEventArgs e)
        {
            if (B02Item02ListBox.SelectedIndex != B02Item02Commands.Count - 1)
                B02Item02Commands.Remove(B02Item02ListBox.SelectedItem as B02Item02Command);
        }

        /// <summary>
        /// The save hint popup opens while the pointer moves over the button and closes in the
        /// MouseLeave handler below.
        /// </summary>
        private void OnB02ButtonSaveMouseMove(object sender, MouseEventArgs e)
        {
            B02SavePop.IsOpen = true;
        }

        private void OnB02ButtonSaveMouseLeave(object sender, MouseEventArgs e)
        {
            B02SavePop.IsOpen = false;
        }

        /// <summary>
        /// Enables or disables the three group buttons together. The batch LED, alarm/temperature
        /// and voltage methods call it with true as their last step.
        /// </summary>
        private void B03PollingButton(bool isEnabled)
        {
            VM.B03GroupTagWindowButtonRunIsEnabled = isEnabled;
            VM.B03GroupTagWindowButtonBattAlarmTempIsEnabled = isEnabled;
            VM.B03GroupTagWindowButtonBattVoltIsEnabled = isEnabled;
        }

        /// <summary>
        /// Turns one received line into a new tag row. The line is split on commas and must be at
        /// least eight characters long. The CRC16 of the first field's bytes must equal 0x1D0F,
        /// otherwise the line is dropped. A kept row starts unchecked, with its light off and an
        /// empty countdown, and is added through VM.B03ListViewAddNewItem.
        /// </summary>
        private void B03DisplayStatisticsMsg(string str)
        {
            var arrayStr = str.Split(',');
            if (str.Length < 8) return;
            if (Format.CRC16(Format.HexStringToBytes(arrayStr[0])) != 0x1D0F) return;
            // The second field must exist and have more than one character. Any "R" characters
            // are removed before it is shown as tag data.
            if (arrayStr.Length < 2 || arrayStr[1].Length <= 1) return;

            var item = new B03ListViewItem
            {
                B03ListViewTagWindowLightsTimes = string.Empty,
                B03ListViewTagWindowLights = false,
                B03ListViewTagWindowData = arrayStr.Length > 1 ? arrayStr[1].Replace("R", string.Empty) : string.Empty,
                B03ListViewTagWindowSelCheck = false
            };

            VM.B03ListViewAddNewItem(item);
        }

        /// <summary>
        /// Runs one request/reply exchange at a time. It returns false without sending while
        /// IsReceiveDataWork is still set from an earlier exchange. Callers then poll that flag
        /// until another thread clears it, and clear it themselves when they stop waiting.
        /// </summary>
        private bool DoB03SendReceiveWork(byte[] command, CommandStates process)
        {
            // The flag is set, and DoProcess assigned, before anything is sent, so both are in
            // place by the time a reply can arrive. The TX line is logged before the send, so a
            // send that throws still appears in the log.
            if (!IsReceiveDataWork)
            {
                IsReceiveDataWork = true;
                DoProcess = process;
                try
                {
                    B03DisplayInfoMsg("TX", Format.BytesToString(command), false);
                    // Only the transport that matches _ConnectType is used. With IDLE nothing goes
                    // out, but the method still returns true with the flag set, so a waiting
                    // caller ends at its timeout.
                    switch (_ConnectType)
                    {
                        case ReaderService.ConnectType.COM:
                            _ICOM.Send(command);
                            break;
                        case ReaderService.ConnectType.USB:
                            _IUSB.Send(command);
                            break;
                        case ReaderService.ConnectType.NET:
                            _INet.Send(command);
                            break;
                        case ReaderService.ConnectType.IDLE:
                            break;
                    }
                }
                catch (Exception e)
                {
                    // A failed send is reported to the user and returns false, so callers record
                    // it as a send failure rather than a timeout; no reply is pending after it.
                    IsReceiveDataWork = false;
                    MessageShow(e.Message, false);
                    return false;
                }

                return true;
            }

            // Reached while an earlier exchange is still pending: nothing is logged or sent, and
            // the caller skips its wait and reports this step as failed.
            return false;
        }

        /// <summary>
        /// Elapsed handler for the per-row countdown timer used by the single-row LED flash.
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so the row changes are made
        /// off the UI thread. Each tick lowers Times and shows it. At zero it turns the light off
        /// and disposes the timer that raised the event, which ends the countdown. A re-flash of a
        /// lit row only resets Times, so this same timer keeps counting from the new value.
        /// </summary>
        private void DoB03TagRunLightWork(object sender, EventArgs e, B03ListViewItem item)
        {
            item.Times--;
            item.B03ListViewTagWindowLightsTimes = item.Times.ToString();
            if (item.Times == 0)
            {
                item.B03ListViewTagWindowLights = false;
                (sender as Timer).Dispose();
            }
        }

        /// <summary>
        /// Thread body for the countdown started by the batch LED flash: it sleeps one second,
        /// lowers Times and shows it, and exits after turning the light off when Times reaches
        /// zero. For example, with Times set to 3 the row shows 2, 1 and 0 about a second apart,
        /// then goes dark. Times is read from the row on each pass, so a re-flash that resets it
        /// extends this thread's countdown rather than starting another thread.
        /// </summary>
        private void DoB03TagPollingRunLightWork(object obj)
        {
            var item = obj as B03ListViewItem;
            while (true)
            {
                Thread.Sleep(1000);
                item.Times--;
                item.B03ListViewTagWindowLightsTimes = item.Times.ToString();
                if (item.Times == 0)
                {
                    item.B03ListViewTagWindowLights = false;
                    break;
                }
            }
        }

        /// <summary>
        /// Sends a select with fixed parameters. If the reader answers within about one second (100
        /// polls of 10 ms), it then sends the UR command. The UR send is not waited on here, so
        /// IsReceiveDataWork stays set until it is cleared elsewhere, and any DoB03SendReceiveWork
        /// call before then returns false.
        /// </summary>
        private void DoB03TagGetWork()
        {
            var sendTimeout = 0;
            var IsSuccess = false;

            // Message text is chosen by the current culture: en-US shows English and any other tag
            // shows the Chinese text. The same test chooses every message below.
            MessageShow(Culture.IetfLanguageTag == "en-US" ? "Pre-Select EM Tag: TID E280B04" : "Pre-Select EM標籤: TID E280B04", false);
            if (DoB03SendReceiveWork(ReaderService.Command_T("2", "0", "1A", "E280B04"), CommandStates.B03_SELECT))
            {
                IsSuccess = true;
                // IsSuccess becomes true only after a send is accepted, and goes back to false if
                // the flag is still set after the last poll. A refused send and a timeout
                // therefore lead to the same message.
                while (IsReceiveDataWork)
                {
                    Thread.Sleep(10);
                    sendTimeout++;
                    if (sendTimeout >= 100)
                    {
                        IsReceiveDataWork = false;
                        IsSuccess = false;
                        break;
                    }
                }
            }

            if (!IsSuccess)
            {
                MessageShow(Culture.IetfLanguageTag == "en-US" ? "Select command timeout or parameter error." : "Select指令超時或參數錯誤。", true);
            }
            else
            {
                MessageShow(Culture.IetfLanguageTag == "en-US" ? "Send UR command" : "執行UR指令", false);
                DoB03SendReceiveWork(ReaderService.Command_UR(null, "2", "3", "3"), CommandStates.B03_GET);
            }
        }

        /// <summary>
        /// Flashes the LED of each checked row, one row at a time. For each row it selects the tag
        /// by its data, then sends the EM flash command with the window's time; when the reply
        /// matches, it starts or resets the row's countdown. Any failing step sets the row's
        /// status, shows a message and moves on to the next row. IsB03EMWork is cleared and the
        /// group buttons are re-enabled only after every row is handled.
        /// </summary>
        private void DoB03TagLEDFlashWork()
        {
            string tempStr;
            var sendTimeout = 0;
            var IsSuccess = false;
            for (var i = 0; i < VM.B03ListViewItemsSource.Count; i++)
            {
                if (VM.B03ListViewItemsSource[i].B03ListViewTagWindowSelCheck)
                {
                    // Status is cleared per row just before its exchanges, so each row shows only
                    // the outcome of this run.
                    VM.B03ListViewItemsSource[i].B03ListViewTagWindowStatus = string.Empty;
                    // Both the success flag and the poll count are reset for each row, so one
                    // row's timeout does not carry over into the next.
                    IsSuccess = false;
                    sendTimeout = 0;
                    if (DoB03SendReceiveWork(ReaderService.Command_T("2", "30", "30", VM.B03ListViewItemsSource[i].B03ListViewTagWindowData), CommandStates.B03_SELECT))
                    {
                        IsSuccess = true;
                        // 100 polls of 4 ms give a select reply about 400 ms or more, since Sleep
                        // can overshoot. A timeout gives the pending reply up, so the flag is
                        // cleared.
                        while (IsReceiveDataWork)
                        {
                            Thread.Sleep(4);
                            sendTimeout++;
                            if (sendTimeout >= 100)
                            {
                                IsReceiveDataWork = false;
                                IsSuccess = false;
                                break;
                            }
                        }
                    }

                    if (!IsSuccess)
                    {
                        VM.B03ListViewItemsSource[i].B03ListViewTagWindowStatus = Culture.IetfLanguageTag == "en-US" ? "Select command timeout or parameter error." : "Select指令超時或參數錯誤。";
                        MessageShow(Culture.IetfLanguageTag == "en-US" ? $"Select command timeout or parameter error. [{VM.B03ListViewItemsSource[i].B03ListViewTagWindowData}]" : $"Select指令超時或參數錯誤。 [{VM.B03ListViewItemsSource[i].B03ListViewTagWindowData}]", true);
                    }
                    else
                    {
                        // The same two-character string is sent, parsed into EMFlashTime for the
                        // countdown, and compared with the reply below, so all three uses must
                        // stay in step.
                        tempStr = Format.MakesUpZero(VM.B03GroupTagWindowTime, 2);
                        EMFlashTime = Format.HexStringToInt(tempStr);
                        IsSuccess = false;
                        sendTimeout = 0;
                        if (DoB03SendReceiveWork(ReaderService.EM_Flash(tempStr), CommandStates.CUSTOM_EM))

                        {
                            IsSuccess = true;
                            while (IsReceiveDataWork)
                            {
                                // The flash reply gets 100 polls of 10 ms, about one second, which
                                // is longer than the select's wait.
                                Thread.Sleep(10);
                                sendTimeout++;
                                if (sendTimeout >= 100)
                                {
                                    IsReceiveDataWork = false;
                                    IsSuccess = false;
                                    break;
                                }
                            }

                            if (!IsSuccess)
                            {
                                VM.B03ListViewItemsSource[i].B03ListViewTagWindowStatus = Culture.IetfLanguageTag == "en-US" ? "EM flash command timeout." : "EM LED flash指令超時。";
                                MessageShow(Culture.IetfLanguageTag == "en-US" ? $"EM flash command timeout. [{VM.B03ListViewItemsSource[i].B03ListViewTagWindowData}]" : $"EM LED flash指令超時。 [{VM.B03ListViewItemsSource[i].B03ListViewTagWindowData}]", true);
                            }
                            else
                            {
                                // The reply in EMTemp must equal the time string that was sent.
                                // Anything else is reported as a mismatch, and the row's light and
                                // count are left as they were.
                                if (tempStr.Equals(EMTemp))
                                {
                                    // A row that is not lit gets its light, its count and a new
                                    // countdown thread. A row that is already lit only has Times
                                    // and its text reset, which the running thread picks up on its
                                    // next pass.
                                    if (!VM.B03ListViewItemsSource[i].B03ListViewTagWindowLights)
                                    {
                                        VM.B03ListViewItemsSource[i].B03ListViewTagWindowLights = true;
                                        VM.B03ListViewItemsSource[i].Times = EMFlashTime;
                                        VM.B03ListViewItemsSource[i].B03ListViewTagWindowLightsTimes = EMFlashTime.ToString();
                                        // A background thread does not keep the process alive, so
                                        // an unfinished countdown does not block the application
                                        // from exiting.
                                        var tempThread = new Thread(DoB03TagPollingRunLightWork)
                                        {
                                            IsBackground = true
                                        };
                                        tempThread.Start(VM.B03ListViewItemsSource[i]);
                                    }
                                    else
                                    {
                                        VM.B03ListViewItemsSource[i].Times = EMFlashTime;
                                        VM.B03ListViewItemsSource[i].B03ListViewTagWindowLightsTimes = EMFlashTime.ToString();
                                    }
                                }
                                else
                                {
                                    VM.B03ListViewItemsSource[i].B03ListViewTagWindowStatus = Culture.IetfLanguageTag == "en-US" ? "The received telegrams is not same as transmission." : "接收的flash second與傳送的不同。";
                                    MessageShow(Culture.IetfLanguageTag == "en-US" ? $"The received telegrams is not same as transmission. [{VM.B03ListViewItemsSource[i].B03ListViewTagWindowData}]" : $"接收的flash second與傳送的不同 [{VM.B03ListViewItemsSource[i].B03ListViewTagWindowData}]", true);
                                }
                            }
                        }
                        else
                        {
                            VM.B03ListViewItemsSource[i].B03ListViewTagWindowStatus = Culture.IetfLanguageTag == "en-US" ? "EM LED flash command send fail." : "EM LED flash傳送失敗。";
                            MessageShow(Culture.IetfLanguageTag == "en-US" ? $"EM LED flash command send fail. [{VM.B03ListViewItemsSource[i].B03ListViewTagWindowData}]" : $"EM LED flash傳送失敗。 [{VM.B03ListViewItemsSource[i].B03ListViewTagWindowData}]", true);
                        }
                    }
                }
            }

            IsB03EMWork = false;
            B03PollingButton(true);
        }

        /// <summary>
        /// Reads the battery alarm and temperature of each checked row. Each row goes through four
        /// exchanges in order: select the tag; write 0000 with fixed parameters and require the
        /// reply W&lt;OK&gt;; select the tag again; then read one value back. The first failing
        /// step writes the row's status and a message and skips the rest for that row.
        /// IsB03EMVoltTempWork is cleared and the buttons are re-enabled at the end.
        /// </summary>
        private void DoB03TagBattAlarmTempWork()
        {
            var IsSuccess = false;
            var sendTimeout = 0;
            var msg = string.Empty;

            // All checked rows are cleared before any exchange, so rows the loop has not yet
            // reached show blanks rather than results from an earlier run.
            for (var i = 0; i < VM.B03ListViewItemsSource.Count; i++)
            {
                if (!VM.B03ListViewItemsSource[i].B03ListViewTagWindowSelCheck) continue;
                VM.B03ListViewItemsSource[i].B03ListViewTagWindowStatus = string.Empty;
                VM.B03ListViewItemsSource[i].B03ListViewBattAlarmTemp = string.Empty;
            }

            for (var i = 0; i < VM.B03ListViewItemsSource.Count; i++)
            {
                if (VM.B03ListViewItemsSource[i].B03ListViewTagWindowSelCheck)
                {
                    IsSuccess = false;
                    sendTimeout = 0;
                    if (DoB03SendReceiveWork(ReaderService.Command_T("2", "30", "30", VM.B03ListViewItemsSource[i].B03ListViewTagWindowData), CommandStates.B03_SELECT))
                    {
                        IsSuccess = true;
                        // Select replies get 100 polls of 4 ms, roughly 400 ms.
                        while (IsReceiveDataWork)
                        {
                            Thread.Sleep(4);
                            sendTimeout++;
                            if (sendTimeout >= 100)
                            {
                                IsReceiveDataWork = false;
                                IsSuccess = false;
                                break;
                            }
                        }
                    }

                    if (!IsSuccess)
                    {
                        VM.B03ListViewItemsSource[i].B03ListViewTagWindowStatus = Culture.IetfLanguageTag == "en-US" ? "Select command timeout or parameter error." : "Select指令超時或參數錯誤。";
                        MessageShow(Culture.IetfLanguageTag == "en-US" ? $"Select command timeout or parameter error. [{VM.B03ListViewItemsSource[i].B03ListViewTagWindowData}]" : $"Select指令超時或參數錯誤。 [{VM.B03ListViewItemsSource[i].B03ListViewTagWindowData}]", true);
                    }
                    else
                    {
                        IsSuccess = false;
                        sendTimeout = 0;
                        if (DoB03SendReceiveWork(ReaderService.Command_W("3", "100", "1", "0000"), CommandStates.B03_WRITE))
                        {
                            IsSuccess = true;
                            // The write reply, like the later read, gets 100 polls of 10 ms, about
                            // one second.
                            while (IsReceiveDataWork)
                            {
                                Thread.Sleep(10);
                                sendTimeout++;
                                if (sendTimeout >= 100)
                                {
                                    IsReceiveDataWork = false;
                                    IsSuccess = false;
                                    break;
                                }
                            }
                        }

                        if (!IsSuccess)
                        {
                            VM.B03ListViewItemsSource[i].B03ListViewTagWindowStatus = Culture.IetfLanguageTag == "en-US" ? "Write command timeout." : "Write指令寫入失敗。";
                            MessageShow(Culture.IetfLanguageTag == "en-US" ? $"Write command timeout . [{VM.B03ListViewItemsSource[i].B03ListViewTagWindowData}]" : $"Write指令寫入失敗。 [{VM.B03ListViewItemsSource[i].B03ListViewTagWindowData}]", true);
                        }
                        else
                        {
                            // After a write, EMTemp must be exactly W<OK>; any other reply stops
                            // this row before the second select and the read.
                            if (!EMTemp.Equals("W<OK>"))
                            {
                                VM.B03ListViewItemsSource[i].B03ListViewTagWindowStatus = Culture.IetfLanguageTag == "en-US" ? "Write command no success." : "Write指令寫入失敗。";
                                MessageShow(Culture.IetfLanguageTag == "en-US" ? $"Write command no success. [{VM.B03ListViewItemsSource[i].B03ListViewTagWindowData}]" : $"Write指令寫入失敗。 [{VM.B03ListViewItemsSource[i].B03ListViewTagWindowData}]", true);
                            }
                            else
                            {
                                IsSuccess = false;
                                sendTimeout = 0;
                                // The tag is selected again before the read, with the same
                                // parameters as the first select.
                                if (DoB03SendReceiveWork(ReaderService.Command_T("2", "30", "30", VM.B03ListViewItemsSource[i].B03ListViewTagWindowData), CommandStates.B03_SELECT))
                                {
                                    IsSuccess = true;
                                    while (IsReceiveDataWork)
                                    {
                                        Thread.Sleep(4);
                                        sendTimeout++;
                                        if (sendTimeout >= 100)
                                        {
                                            IsReceiveDataWork = false;
                                            IsSuccess = false;
                                            break;
                                        }
                                    }
                                }

                                if (!IsSuccess)
                                {
                                    VM.B03ListViewItemsSource[i].B03ListViewTagWindowStatus = Culture.IetfLanguageTag == "en-US" ? "Select command timeout or parameter error." : "Select指令超時或參數錯誤。";
                                    MessageShow(Culture.IetfLanguageTag == "en-US" ? $"Select command timeout or parameter error. [{VM.B03ListViewItemsSource[i].B03ListViewTagWindowData}]" : $"Select指令超時或參數錯誤。 [{VM.B03ListViewItemsSource[i].B03ListViewTagWindowData}]", true);
                                }
                                else
                                {
                                    IsSuccess = false;
                                    sendTimeout = 0;
                                    if (DoB03SendReceiveWork(ReaderService.Command_R("3", "100", "1"), CommandStates.B03_READ))
                                    {
                                        IsSuccess = true;
                                        while (IsReceiveDataWork)
                                        {
                                            Thread.Sleep(10);
                                            sendTimeout++;
                                            if (sendTimeout >= 100)
                                            {
                                                IsReceiveDataWork = false;
                                                IsSuccess = false;
                                                break;
                                            }
                                        }

                                        if (!IsSuccess)
                                        {
                                            VM.B03ListViewItemsSource[i].B03ListViewTagWindowStatus = Culture.IetfLanguageTag == "en-US" ? "EM Battery Alarm and Temperature command timeout." : "EM Battery Alarm and Temperature指令超時。";
                                            MessageShow(Culture.IetfLanguageTag == "en-US" ? $"EM Battery Alarm and Temperature command timeout. [{VM.B03ListViewItemsSource[i].B03ListViewTagWindowData}]" : $"EM Battery Alarm and Temperature指令超時。 [{VM.B03ListViewItemsSource[i].B03ListViewTagWindowData}]", true);
                                        }
                                        else
                                        {
                                            // Only a four-character reply is decoded. Bit 7 of the
                                            // first byte chooses Low or OK. Bit 0 of the first
                                            // byte makes the second byte negative by subtracting
                                            // 256. The result is then scaled by 0.25.
                                            if (EMTemp.Length == 4)
                                            {
                                                var dataBytes = Format.HexStringToBytes(EMTemp);
                                                int temper = dataBytes[1];
                                                if ((dataBytes[0] & 0x80) > 0) msg = "Low / ";
                                                else msg = "OK / ";

                                                // For example, bytes 81 and 64 give Low and 100 -
                                                // 256 = -156, shown as Low / -39.00; bytes 00 and 64
                                                // give OK / 25.00.
                                                if ((dataBytes[0] & 1) > 0) temper -= 256;

                                                // The ##.00 format drops a zero integer part, so a
                                                // raw value of 2 shows as .50.
                                                msg += (temper * 0.25).ToString("##.00");
                                                VM.B03ListViewItemsSource[i].B03ListViewBattAlarmTemp = msg;
                                            }
                                            else
                                            {
                                                VM.B03ListViewItemsSource[i].B03ListViewTagWindowStatus = Culture.IetfLanguageTag == "en-US" ? "EM Battery Alarm and Temperature command receive fail." : "EM Battery Alarm and Temperature接收失敗。";
                                                MessageShow(Culture.IetfLanguageTag == "en-US" ? $"EM Battery Alarm and Temperature command receive fail. [{VM.B03ListViewItemsSource[i].B03ListViewTagWindowData}]" : $"EM Battery Alarm and Temperature接收失敗。 [{VM.B03ListViewItemsSource[i].B03ListViewTagWindowData}]", true);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // N/A appears only when the read cannot be sent. A timeout
                                        // or a reply of the wrong length leaves the column blank
                                        // from the clearing pass.
                                        VM.B03ListViewItemsSource[i].B03ListViewBattAlarmTemp = "N/A";
                                        VM.B03ListViewItemsSource[i].B03ListViewTagWindowStatus = Culture.IetfLanguageTag == "en-US" ? "EM Battery Alarm and Temperature command send fail." : "EM Battery Alarm and Temperature傳送失敗。";
                                        MessageShow(Culture.IetfLanguageTag == "en-US" ? $"EM Battery Alarm and Temperature command send fail. [{VM.B03ListViewItemsSource[i].B03ListViewTagWindowData}]" : $"EM Battery Alarm and Temperature傳送失敗。 [{VM.B03ListViewItemsSource[i].B03ListViewTagWindowData}]", true);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            IsB03EMVoltTempWork = false;
            B03PollingButton(true);
        }

        /// <summary>
        /// Reads the battery voltage of each checked row: select the tag, then send the EM voltage
        /// command and decode a four-character reply. It follows the same clear-first pass, per-row
        /// chain of steps and closing steps as the alarm and temperature read, and clears the same
        /// IsB03EMVoltTempWork flag.
        /// </summary>
        private void DoB03TagBattVoltWork()
        {
            var IsSuccess = false;
            var sendTimeout = 0;
            var msg = string.Empty;

            for (var i = 0; i < VM.B03ListViewItemsSource.Count; i++)
            {
                if (!VM.B03ListViewItemsSource[i].B03ListViewTagWindowSelCheck) continue;
                VM.B03ListViewItemsSource[i].B03ListViewTagWindowStatus = string.Empty;
                VM.B03ListViewItemsSource[i].B03ListViewBattVolt = string.Empty;
            }

            for (var i = 0; i < VM.B03ListViewItemsSource.Count; i++)
            {
                if (VM.B03ListViewItemsSource[i].B03ListViewTagWindowSelCheck)
                {
                    IsSuccess = false;
                    sendTimeout = 0;
                    if (DoB03SendReceiveWork(ReaderService.Command_T("2", "30", "30", VM.B03ListViewItemsSource[i].B03ListViewTagWindowData), CommandStates.B03_SELECT))
                    {
                        IsSuccess = true;
                        while (IsReceiveDataWork)
                        {
                            Thread.Sleep(4);
                            sendTimeout++;
                            if (sendTimeout >= 100)
                            {
                                IsReceiveDataWork = false;
                                IsSuccess = false;
                                break;
                            }
                        }
                    }

                    if (!IsSuccess)
                    {
                        VM.B03ListViewItemsSource[i].B03ListViewTagWindowStatus = Culture.IetfLanguageTag == "en-US" ? "Select command timeout or parameter error." : "Select指令超時或參數錯誤。";
                        MessageShow(Culture.IetfLanguageTag == "en-US" ? $"Select command timeout or parameter error. [{VM.B03ListViewItemsSource[i].B03ListViewTagWindowData}]" : $"Select指令超時或參數錯誤。 [{VM.B03ListViewItemsSource[i].B03ListViewTagWindowData}]", true);
                    }
                    else
                    {
                        IsSuccess = false;
                        sendTimeout = 0;
                        // The voltage command is sent under CUSTOM_EM, the same process state as
                        // the LED flash command.
                        if (DoB03SendReceiveWork(ReaderService.EM_GetBattVolt(), CommandStates.CUSTOM_EM))
                        {
                            IsSuccess = true;
                            while (IsReceiveDataWork)
                            {
                                Thread.Sleep(10);
                                sendTimeout++;
                                if (sendTimeout >= 100)
                                {
                                    IsReceiveDataWork = false;
                                    IsSuccess = false;
                                    break;
                                }
                            }

                            if (!IsSuccess)
                            {
                                VM.B03ListViewItemsSource[i].B03ListViewTagWindowStatus = Culture.IetfLanguageTag == "en-US" ? "EM Battery Voltage command timeout." : "EM Battery Voltage指令超時。";
                                MessageShow(Culture.IetfLanguageTag == "en-US" ? $"EM Battery Voltage command timeout. [{VM.B03ListViewItemsSource[i].B03ListViewTagWindowData}]" : $"EM Battery Voltage指令超時。 [{VM.B03ListViewItemsSource[i].B03ListViewTagWindowData}]", true);
                            }
                            else
                            {
                                // The reply's value v, as parsed by Format.HexStringToInt, is
                                // shown as 1048576 / v. For example, a value of 512 shows 2048 and
                                // a value of 4096 shows 256. A value of zero is shown as 0 and is
                                // not divided.
                                if (EMTemp.Length == 4)
                                {
                                    var voltInt = Format.HexStringToInt(EMTemp);
                                    if (voltInt == 0)
                                        msg = "0";
                                    else
                                        msg = (1048576 / voltInt).ToString("0");

                                    VM.B03ListViewItemsSource[i].B03ListViewBattVolt = msg;
                                }
                                else
                                {
                                    VM.B03ListViewItemsSource[i].B03ListViewTagWindowStatus = Culture.IetfLanguageTag == "en-US" ? "EM Battery Voltage command receive fail." : "EM Battery Voltage接收失敗。";
                                    MessageShow(Culture.IetfLanguageTag == "en-US" ? $"EM Battery Voltage command receive fail. [{VM.B03ListViewItemsSource[i].B03ListViewTagWindowData}]" : $"EM Battery Voltage接收失敗。 [{VM.B03ListViewItemsSource[i].B03ListViewTagWindowData}]", true);
                                }
                            }
                        }
                        else
                        {
                            // N/A appears only when the voltage command cannot be sent. A timeout
                            // or a wrong-length reply leaves the column blank from the clearing
                            // pass.
                            VM.B03ListViewItemsSource[i].B03ListViewBattVolt = "N/A";
                            VM.B03ListViewItemsSource[i].B03ListViewTagWindowStatus = Culture.IetfLanguageTag == "en-US" ? "EM Battery Voltage command send fail." : "EM Battery Voltage傳送失敗。";
                            MessageShow(Culture.IetfLanguageTag == "en-US" ? $"EMBattery Voltage command send fail. [{VM.B03ListViewItemsSource[i].B03ListViewTagWindowData}]" : $"EM Battery Voltage傳送失敗。 [{VM.B03ListViewItemsSource[i].B03ListViewTagWindowData}]", true);
                        }
                    }
                }
            }

            IsB03EMVoltTempWork = false;
            B03PollingButton(true);
        }

        /// <summary>
        /// Flashes the LED of one row, passed in as the thread argument, with the same select,
        /// flash and reply check as the batch version. A newly lit row gets a System.Timers.Timer
        /// that fires every second instead of a dedicated thread. IsB03EMWork is cleared on the
        /// select-failure path and at the end of the flash path. The group buttons are not touched
        /// here.
        /// </summary>
        private void DoB03ListViewItemLEDFlashClickWork(object obj)
        {
            var item = obj as B03ListViewItem;
            var sendTimeout = 0;
            var IsSuccess = false;
            item.B03ListViewTagWindowStatus = string.Empty;
            if (DoB03SendReceiveWork(ReaderService.Command_T("2", "30", "30", item.B03ListViewTagWindowData), CommandStates.B03_SELECT))
            {
                IsSuccess = true;
                while (IsReceiveDataWork)
                {
                    Thread.Sleep(4);
                    sendTimeout++;
                    if (sendTimeout >= 100)
                    {
                        IsReceiveDataWork = false;
                        IsSuccess = false;
                        break;
                    }
                }
            }

            if (!IsSuccess)
            {
                item.B03ListViewTagWindowStatus = Culture.IetfLanguageTag == "en-US" ? "Select command timeout or parameter error." : "Select指令超時或參數錯誤。";
                MessageShow(Culture.IetfLanguageTag == "en-US" ? $"Select command timeout or parameter error. [{item.B03ListViewTagWindowData}]" : $"Select指令超時或參數錯誤。 [{item.B03ListViewTagWindowData}]", true);
                IsB03EMWork = false;
            }
            else
            {
                var tempStr = Format.MakesUpZero(VM.B03GroupTagWindowTime, 2);
                // EMFlashTime is a shared field: it is written here and read just below to set
                // this row's count.
                EMFlashTime = Format.HexStringToInt(tempStr);
                IsSuccess = false;
                sendTimeout = 0;
                if (DoB03SendReceiveWork(ReaderService.EM_Flash(tempStr), CommandStates.CUSTOM_EM))

                {
                    IsSuccess = true;
                    while (IsReceiveDataWork)
                    {
                        Thread.Sleep(10);
                        sendTimeout++;
                        if (sendTimeout >= 100)
                        {
                            IsReceiveDataWork = false;
                            IsSuccess = false;
                            break;
                        }
                    }

                    if (!IsSuccess)
                    {
                        item.B03ListViewTagWindowStatus = Culture.IetfLanguageTag == "en-US" ? "EM LED flash command timeout." : "EM LED flash指令超時。";
                        MessageShow(Culture.IetfLanguageTag == "en-US" ? $"EM LED flash command timeout. [{item.B03ListViewTagWindowData}]" : $"EM LED flash指令超時。 [{item.B03ListViewTagWindowData}]", true);
                    }
                    else
                    {
                        if (tempStr.Equals(EMTemp))
                        {
                            if (!item.B03ListViewTagWindowLights)
                            {
                                item.B03ListViewTagWindowLights = true;
                                item.Times = EMFlashTime;
                                item.B03ListViewTagWindowLightsTimes = EMFlashTime.ToString();

                                // The timer is started by setting Enabled and is not kept in any
                                // field. The lambda captures item so every tick works on this row,
                                // and DoB03TagRunLightWork disposes the timer when the count
                                // reaches zero.
                                var tempTimer = new Timer();
                                tempTimer.Elapsed += (sender, e) => { DoB03TagRunLightWork(sender, e, item); };
                                tempTimer.Interval = 1000;
                                tempTimer.Enabled = true;
                            }
                            else
                            {
                                // An already lit row keeps its running timer; resetting Times
                                // makes that timer count down from the new value.
                                item.Times = EMFlashTime;
                                item.B03ListViewTagWindowLightsTimes = EMFlashTime.ToString();
                            }
                        }
                        else
                        {
                            item.B03ListViewTagWindowStatus = Culture.IetfLanguageTag == "en-US" ? "The received telegrams is not same as transmission." : "接收的flash second與傳送的不同。";
                            MessageShow(Culture.IetfLanguageTag == "en-US" ? $"The received telegrams is not same as transmission. [{item.B03ListViewTagWindowData}]" : $"接收的flash second與傳送的不同 [{item.B03ListViewTagWindowData}]", true);
                        }
                    }
                }
                else
                {
                    item.B03ListViewTagWindowStatus = Culture.IetfLanguageTag == "en-US" ? "EM LED flash command send fail." : "EM LED flash傳送失敗。";
                    MessageShow(Culture.IetfLanguageTag == "en-US" ? $"EM LED flash command send fail. [{item.B03ListViewTagWindowData}]" : $"EM LED flash傳送失敗。 [{item.B03ListViewTagWindowData}]", true);
                }

                IsB03EMWork = false;
            }
        }
    }
}
