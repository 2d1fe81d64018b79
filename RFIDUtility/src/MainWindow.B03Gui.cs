/*
 * Handles the B03 group of the window, where each listed tag is queried for battery alarm,
 * temperature and battery voltage or made to flash its LED, and sets up defaults and timers for
 * the B04 group. Click handlers check the list, the selection and the time field, then set a busy
 * flag (IsB03EMWork or IsB03EMVoltTempWork) on the UI thread and start a background thread. The
 * two row workers shown here send reader commands through DoB03SendReceiveWork and poll
 * IsReceiveDataWork until the receive side clears it. They then read the reply text from EMTemp
 * and write results into the B03ListViewItem, clearing IsB03EMVoltTempWork on each path out.
 * B03DisplayInfoMsg marshals log lines onto the UI thread and uses the shared IsDateTimeStamp
 * field to decide which lines get a full time stamp.
 */
using Microsoft.Win32;
using RFID.Service;
using RFID.Utility.VM;
using System;
using System.Collections.Specialized;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace RFID.Utility
{
    /// <summary>
    /// MainWindow.xaml 的互動邏輯
    /// </summary>
    public partial class MainWindow : Window
    {
        #region GroupB03

        /// <summary>
        /// Background worker for one row's battery alarm and temperature button, started with the
        /// row's B03ListViewItem as obj. The steps are select the tag, write "0000", require the
        /// reply "W&lt;OK&gt;", select the tag again, read one value, then decode it. Each step
        /// must finish before the next is sent, because the steps share IsReceiveDataWork and
        /// EMTemp with the receive side. Any failure sets the row status, shows a message in
        /// English or Chinese depending on Culture, clears IsB03EMVoltTempWork and returns.
        /// </summary>
        private void DoB03ListViewItemBattAlarmTempClickWork(object obj)
        {
            B03ListViewItem Item = obj as B03ListViewItem;
            int TimeOuts = 0;
            bool IsSuccess = false;
            string EMBattAlarmTempData = string.Empty;

            // Both result fields are blanked first, so a failure part way through leaves no value
            // from an earlier run in the row.
            Item.B03ListViewTagWindowStatus = string.Empty;
            Item.B03ListViewBattAlarmTemp = string.Empty;

            // IsSuccess becomes true only when the send succeeds, and false again if
            // IsReceiveDataWork stays set for 100 polls (about 100 × 4 ms = 400 ms here).
            if (DoB03SendReceiveWork(ReaderService.Command_T("2", "30", "30", Item.B03ListViewTagWindowData), CommandStates.B03_SELECT) == true)
            {
                IsSuccess = true;
                while (IsReceiveDataWork == true)
                {
                    Thread.Sleep(4);
                    if (++TimeOuts >= 100)
                    {
                        IsSuccess = false;
                        break;
                    }
                }
            }

            if (IsSuccess == false)
            {
                Item.B03ListViewTagWindowStatus = (Culture.IetfLanguageTag == "en-US") ? "Select command timeout or parameter error." : "Select指令超時或參數錯誤。";
                MessageShow((Culture.IetfLanguageTag == "en-US") ? string.Format("Select command timeout or parameter error. [{0}]", Item.B03ListViewTagWindowData) : string.Format("Select指令超時或參數錯誤。 [{0}]", Item.B03ListViewTagWindowData), true);
                IsB03EMVoltTempWork = false;
                return;
            }

            // TimeOuts and IsSuccess are reused by each step, so they are reset before every new
            // send.
            IsSuccess = false;
            TimeOuts = 0;

            if (DoB03SendReceiveWork(ReaderService.Command_W("3", "100", "1", "0000"), CommandStates.B03_WRITE) == true)
            {
                IsSuccess = true;
                // This wait sleeps 10 ms per poll, so the write step is given about 100 × 10 ms =
                // 1 s before it counts as a timeout.
                while (IsReceiveDataWork == true)
                {
                    Thread.Sleep(10);
                    if (++TimeOuts >= 100)
                    {
                        IsSuccess = false;
                        break;
                    }
                }
            }

            if (IsSuccess == false)
            {
                Item.B03ListViewTagWindowStatus = (Culture.IetfLanguageTag == "en-US") ? "Write command timeout." : "Write指令超時。";
                MessageShow((Culture.IetfLanguageTag == "en-US") ? string.Format("Write command timeout. [{0}]", Item.B03ListViewTagWindowData) : string.Format("Write指令超時。 [{0}]", Item.B03ListViewTagWindowData), true);
                IsB03EMVoltTempWork = false;
                return;
            }

            // EMTemp holds the text of the last reply taken by the receive side. The write counts
            // as done only if that text is exactly "W<OK>", and any other reply stops the sequence
            // here.
            if (EMTemp.Equals("W<OK>") == false)
            {
                Item.B03ListViewTagWindowStatus = (Culture.IetfLanguageTag == "en-US") ? "Write command no success." : "Write指令寫入失敗。";
                MessageShow((Culture.IetfLanguageTag == "en-US") ? string.Format("Write command no success. [{0}]", Item.B03ListViewTagWindowData) : string.Format("Write指令寫入失敗。 [{0}]", Item.B03ListViewTagWindowData), true);
                IsB03EMVoltTempWork = false;
                return;
            }
            else
            {
                IsSuccess = false;
                TimeOuts = 0;

                // The tag is selected again with the same Command_T arguments as the first step
                // before the read is sent. The read therefore follows a fresh select, not the
                // write.
                if (DoB03SendReceiveWork(ReaderService.Command_T("2", "30", "30", Item.B03ListViewTagWindowData), CommandStates.B03_SELECT) == true)
                {
                    IsSuccess = true;
                    while(IsReceiveDataWork == true)
                    {
                        Thread.Sleep(4);
                        if (++TimeOuts >= 100)
                        {
                            IsSuccess = false;
                            break;
                        }
                    }
                }

                if (IsSuccess == false)
                {
                    Item.B03ListViewTagWindowStatus = (Culture.IetfLanguageTag == "en-US") ? "Select command timeout or parameter error." : "Select指令超時或參數錯誤。";
                    MessageShow((Culture.IetfLanguageTag == "en-US") ? string.Format("Select command timeout or parameter error. [{0}]", Item.B03ListViewTagWindowData) : string.Format("Select指令超時或參數錯誤。 [{0}]", Item.B03ListViewTagWindowData), true);
                    IsB03EMVoltTempWork = false;
                    return;
                }

                IsSuccess = false;
                TimeOuts = 0;

                // If the read cannot even be sent, the else branch below shows "N/A" and does not
                // return early. It falls through to clear IsB03EMVoltTempWork at the end.
                if (DoB03SendReceiveWork(ReaderService.Command_R("3", "100", "1"), CommandStates.B03_READ) == true)
                {
                    IsSuccess = true;
                    while (IsReceiveDataWork == true)
                    {
                        Thread.Sleep(10);
                        if (++TimeOuts >= 100)
                        {
                            IsSuccess = false;
                            break;
                        }
                    }

                    if (IsSuccess == false)
                    {
                        Item.B03ListViewTagWindowStatus = (Culture.IetfLanguageTag == "en-US") ? "EM Battery Alarm and Temperature command timeout." : "EM Battery Alarm and Temperature指令超時。";
                        MessageShow((Culture.IetfLanguageTag == "en-US") ? string.Format("EM Battery Alarm and Temperature command timeout. [{0}]", Item.B03ListViewTagWindowData) : string.Format("EM Battery Alarm and Temperature指令超時。 [{0}]", Item.B03ListViewTagWindowData), true);
                        IsB03EMVoltTempWork = false;
                        return;
                    }

                    // The reply must be exactly four hex characters, which is two bytes. Bit 7 of
                    // the first byte picks "Low" or "OK". Bit 0 of the first byte acts as a sign
                    // bit over the second byte, and the result is scaled by 0.25. For example,
                    // "8032" gives 0x80 and 0x32, so the text is "Low / " and 50 × 0.25 = 12.5,
                    // which shows as "Low / 12.50".
                    if (EMTemp.Length == 4)
                    {
                        byte[] DataByte = Format.HexStringToBytes(EMTemp);
                        int TempInt = DataByte[1];

                        if ((DataByte[0] & 0x80) > 0)
                            EMBattAlarmTempData = "Low / ";
                        else
                            EMBattAlarmTempData = "OK / ";

                        // Worked example of the sign bit: for "0164" bit 0 is set, so 0x64 = 100
                        // becomes 100 − 256 = −156, and −156 × 0.25 shows as "OK / -39.00". The
                        // "##.00" format leaves out a leading zero, so 0.25 shows as ".25".
                        if ((DataByte[0] & 0x01) > 0)
                            TempInt = TempInt - 256;

                        EMBattAlarmTempData = EMBattAlarmTempData + (TempInt * (0.25)).ToString("##.00");
                        Item.B03ListViewBattAlarmTemp = EMBattAlarmTempData;
                    }
                    else
                    {
                        Item.B03ListViewTagWindowStatus = (Culture.IetfLanguageTag == "en-US") ? "EM Battery Alarm and Temperature command receive fail." : "EM Battery Alarm and Temperature接收失敗。";
                        MessageShow((Culture.IetfLanguageTag == "en-US") ? string.Format("EM Battery Alarm and Temperature command receive fail. [{0}]", Item.B03ListViewTagWindowData) : string.Format("EM Battery Alarm and Temperature接收失敗。 [{0}]", Item.B03ListViewTagWindowData), true);
                        IsB03EMVoltTempWork = false;
                        return;
                    }
                }
                else
                {
                    Item.B03ListViewBattAlarmTemp = "N/A";
                    Item.B03ListViewTagWindowStatus = (Culture.IetfLanguageTag == "en-US") ? "EM Battery Alarm and Temperature command send fail." : "EM Battery Alarm and Temperature傳送失敗。";
                    MessageShow((Culture.IetfLanguageTag == "en-US") ? string.Format("EM Battery Alarm and Temperature command send fail. [{0}]", Item.B03ListViewTagWindowData) : string.Format("EM Battery Alarm and Temperature傳送失敗。 [{0}]", Item.B03ListViewTagWindowData), true);
                }

                // This line is reached both after a decoded read and after a failed read send, so
                // the busy flag is cleared on those paths too.
                IsB03EMVoltTempWork = false;
            }
        }

        /// <summary>
        /// Background worker for one row's battery voltage button. It follows the same pattern as
        /// the alarm and temperature worker: select the tag with Command_T, then send
        /// EM_GetBattVolt under CommandStates.CUSTOM_EM and decode EMTemp. Each path out clears
        /// IsB03EMVoltTempWork. The select is given about 100 × 4 ms and the voltage query about
        /// 100 × 10 ms.
        /// </summary>
        private void DoB03ListViewItemBattVoltClickWork(object obj)
        {
            B03ListViewItem Item = obj as B03ListViewItem;
            int TimeOuts = 0;
            bool IsSuccess = false;
            string EMBattVoltData = string.Empty;

            Item.B03ListViewTagWindowStatus = string.Empty;
            Item.B03ListViewBattVolt = string.Empty;

            if (DoB03SendReceiveWork(ReaderService.Command_T("2", "30", "30", Item.B03ListViewTagWindowData), CommandStates.B03_SELECT) == true)
            {
                IsSuccess = true;
                while (IsReceiveDataWork == true)
                {
                    Thread.Sleep(4);
                    if (++TimeOuts >= 100)
                    {
                        IsSuccess = false;
                        break;
                    }
                }
            }

            if (IsSuccess == false)
            {
                Item.B03ListViewTagWindowStatus = (Culture.IetfLanguageTag == "en-US") ? "Select command timeout or parameter error." : "Select指令超時或參數錯誤。";
                MessageShow((Culture.IetfLanguageTag == "en-US") ? string.Format("Select command timeout or parameter error. [{0}]", Item.B03ListViewTagWindowData) : string.Format("Select指令超時或參數錯誤。 [{0}]", Item.B03ListViewTagWindowData), true);
                IsB03EMVoltTempWork = false;
                return;
            }

            IsSuccess = false;
            TimeOuts = 0;

            if (DoB03SendReceiveWork(ReaderService.EM_GetBattVolt(), CommandStates.CUSTOM_EM) == true)
            {
                IsSuccess = true;
                while (IsReceiveDataWork == true)
                {
                    Thread.Sleep(10);
                    if (++TimeOuts >= 100)
                    {
                        IsSuccess = false;
                        break;
                    }
                }

                if (IsSuccess == false)
                {
                    Item.B03ListViewTagWindowStatus = (Culture.IetfLanguageTag == "en-US") ? "EM Battery Voltage command timeout." : "EM Battery Voltage指令超時。";
                    MessageShow((Culture.IetfLanguageTag == "en-US") ? string.Format("EM Battery Voltage command timeout. [{0}]", Item.B03ListViewTagWindowData) : string.Format("EM Battery Voltage指令超時。 [{0}]", Item.B03ListViewTagWindowData), true);
                    IsB03EMVoltTempWork = false;
                    return;
                }

                // A valid reply is four hex characters. The value shown is 1048576 divided by the
                // reply's integer value, using integer division, so the fraction is dropped. For
                // example, "0200" = 512 gives 2048, and "0300" = 768 gives 1365. A reply of zero
                // is shown as "0" so the division is never done with a zero divisor.
                if (EMTemp.Length == 4)
                {
                    int VoltInt = Format.HexStringToInt(EMTemp);
                    if (VoltInt == 0)
                        EMBattVoltData = "0";
                    else
                        EMBattVoltData = (1048576 / VoltInt).ToString("0");
                    Item.B03ListViewBattVolt = EMBattVoltData;
                }
                else
                {
                    Item.B03ListViewTagWindowStatus = (Culture.IetfLanguageTag == "en-US") ? "EM Battery Voltage command receive fail." : "EM Battery Voltage接收失敗。";
                    MessageShow((Culture.IetfLanguageTag == "en-US") ? string.Format("EM Battery Voltage command receive fail. [{0}]", Item.B03ListViewTagWindowData) : string.Format("EM Battery Voltage接收失敗。 [{0}]", Item.B03ListViewTagWindowData), true);
                    IsB03EMVoltTempWork = false;
                    return;
                }
            }
            else
            {
                // A failed send marks the voltage "N/A" and then falls through to the flag reset
                // below instead of returning.
                Item.B03ListViewBattVolt = "N/A";
                Item.B03ListViewTagWindowStatus = (Culture.IetfLanguageTag == "en-US") ? "EM Battery Voltage command send fail." : "EM Battery Voltage傳送失敗。";
                MessageShow((Culture.IetfLanguageTag == "en-US") ? string.Format("EMBattery Voltage command send fail. [{0}]", Item.B03ListViewTagWindowData) : string.Format("EM Battery Voltage傳送失敗。 [{0}]", Item.B03ListViewTagWindowData), true);
            }

            IsB03EMVoltTempWork = false;
        }

        /// <summary>
        /// Clears the message area and the tag list, then starts DoB03TagGetWork on a background
        /// thread kept in B03Thread. This handler checks no busy flag before starting.
        /// </summary>
        private void OnB03GroupTagWindowButtonGetClick(object sender, RoutedEventArgs e)
        {
            MessageShow(string.Empty, false);
            VM.B03ListViewItemsSource.Clear();
            B03Thread = new Thread(DoB03TagGetWork)
            {
                IsBackground = true
            };
            B03Thread.Start();
        }

        /// <summary>
        /// Row LED flash button. The time field is read as hexadecimal and must lie from 1 to 0xFF.
        /// For example, "FF" = 255 is accepted, while "100" = 256 and "0" are rejected and focus
        /// moves to the field.
        /// </summary>
        private void OnB03ListViewItemLEDFlashClick(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            B03ListViewItem Item = button.DataContext as B03ListViewItem;

            MessageShow(string.Empty, false);

            if (VM.B03GroupTagWindowTime == string.Empty)
            {
                MessageShow((Culture.IetfLanguageTag == "en-US") ? "Time field is null" : "時間欄位不得為空", true);
                B03GroupTagWindowTime.Focus();
            }
            else if (Convert.ToInt32(VM.B03GroupTagWindowTime, 16) > 255 || (Convert.ToInt32(VM.B03GroupTagWindowTime, 16)) == 0)
            {
                MessageShow((Culture.IetfLanguageTag == "en-US") ? "Time field value over range: 1 ~ 0xFF" : "時間欄位值超出規範值: 1 ~ 0xFF", true);
                B03GroupTagWindowTime.Focus();
            }
            else
            {
                // IsB03EMWork is tested and set on the UI thread before the thread starts. A
                // second LED flash click, from a row or from the group button, therefore returns
                // at once until the flag is cleared.
                if (IsB03EMWork == true) return;
                IsB03EMWork = true;

                Thread thread = new Thread(DoB03ListViewItemLEDFlashClickWork)
                {
                    IsBackground = true
                };
                thread.Start(Item);

            }
        }

        /// <summary>
        /// Row battery alarm and temperature button. It shares IsB03EMVoltTempWork with the voltage
        /// buttons and with the group buttons, so only one of these jobs can be started at a time.
        /// The worker clears the flag when it ends.
        /// </summary>
        private void OnB03ListViewItemBattAlarmTempClick(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            B03ListViewItem Item = button.DataContext as B03ListViewItem;

            MessageShow(string.Empty, false);

            if (IsB03EMVoltTempWork == true) return;
            IsB03EMVoltTempWork = true;

            Thread thread = new Thread(DoB03ListViewItemBattAlarmTempClickWork)
            {
                IsBackground = true
            };
            thread.Start(Item);
        }

        /// <summary>
        /// Row battery voltage button, using the same flag guard as the alarm and temperature
        /// button so the two row jobs cannot overlap.
        /// </summary>
        private void OnB03ListViewItemBattVoltClick(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            B03ListViewItem Item = button.DataContext as B03ListViewItem;

            MessageShow(string.Empty, false);

            if (IsB03EMVoltTempWork == true) return;
            IsB03EMVoltTempWork = true;

            Thread thread = new Thread(DoB03ListViewItemBattVoltClickWork)
            {
                IsBackground = true
            };
            thread.Start(Item);
        }

        /// <summary>
        /// Group LED flash button. It requires a non-empty list, at least one checked row and a
        /// valid hex time from 1 to 0xFF. Then it disables polling through B03PollingButton(false),
        /// sets IsB03EMWork and starts DoB03TagLEDFlashWork.
        /// </summary>
        private void OnB03GroupTagWindowButtonLEDFlashClick(object sender, RoutedEventArgs e)
        {
            MessageShow(string.Empty, false);

            if (VM.B03ListViewItemsSource.Count == 0)
            {
                MessageShow((Culture.IetfLanguageTag == "en-US") ? "No Tag item" : "沒有任何標籤項目", true);
                return;
            }

            bool IsSelCheck = false;
            // The loop stops at the first checked row. Only that row's status is blanked here, and
            // the search only proves that at least one row is checked.
            for (int i = 0; i < VM.B03ListViewItemsSource.Count; i++)
            {
                if (VM.B03ListViewItemsSource[i].B03ListViewTagWindowSelCheck == true)
                {
                    VM.B03ListViewItemsSource[i].B03ListViewTagWindowStatus = string.Empty;
                    IsSelCheck = true;
                    break;
                }
            }

            if (IsSelCheck == false)
            {
                MessageShow((Culture.IetfLanguageTag == "en-US") ? "Add one item to test." : "選擇一個測試標籤", true);
            }
            else if (VM.B03GroupTagWindowTime == string.Empty)
            {
                MessageShow((Culture.IetfLanguageTag == "en-US") ? "Time field is null" : "時間欄位不得為空", true);
                B03GroupTagWindowTime.Focus();
            }
            else if (Convert.ToInt32(VM.B03GroupTagWindowTime, 16) > 255 || (Convert.ToInt32(VM.B03GroupTagWindowTime, 16)) == 0)
            {
                MessageShow((Culture.IetfLanguageTag == "en-US") ? "Time field value over range: 1 ~ 0xFF" : "時間欄位值超出規範值: 1 ~ 0xFF", true);
                B03GroupTagWindowTime.Focus();
            }
            else
            {
                if (IsB03EMWork == true) return;

                B03PollingButton(false);
                IsB03EMWork = true;

                B03Thread = new Thread(DoB03TagLEDFlashWork)
                {
                    IsBackground = true
                };
                B03Thread.Start();
            }
        }

        /// <summary>
        /// Group battery alarm and temperature button. It needs a non-empty list and a checked row
        /// but no time field. It starts DoB03TagBattAlarmTempWork under IsB03EMVoltTempWork.
        /// </summary>
        private void OnB03GroupTagWindowButtonBattAlarmTempClick(object sender, RoutedEventArgs e)
        {
            MessageShow(string.Empty, false);

            if (VM.B03ListViewItemsSource.Count == 0)
            {
                MessageShow((Culture.IetfLanguageTag == "en-US") ? "No Tag item" : "沒有任何標籤項目", true);
                return;
            }

            bool IsSelCheck = false;
            for (int i = 0; i < VM.B03ListViewItemsSource.Count; i++)
            {
                if (VM.B03ListViewItemsSource[i].B03ListViewTagWindowSelCheck == true)
                {
                    VM.B03ListViewItemsSource[i].B03ListViewTagWindowStatus = string.Empty;
                    IsSelCheck = true;
                    break;
                }
            }

            if (IsSelCheck == false)
            {
                MessageShow((Culture.IetfLanguageTag == "en-US") ? "Choice one item to run." : "未選擇測試標籤", true);
                return;
            }
            else
            {
                // When another voltage or temperature job is running, this returns silently, after
                // the first checked row's status has already been blanked.
                if (IsB03EMVoltTempWork == true) return;

                B03PollingButton(false);
                IsB03EMVoltTempWork = true;

                B03Thread = new Thread(DoB03TagBattAlarmTempWork)
                {
                    IsBackground = true
                };
                B03Thread.Start();
            }
        }

        /// <summary>
        /// Group battery voltage button, checked and guarded the same way as the group alarm and
        /// temperature button, and it starts DoB03TagBattVoltWork.
        /// </summary>
        private void OnB03GroupTagWindowButtonBattVoltClick(object sender, RoutedEventArgs e)
        {
            MessageShow(string.Empty, false);

            if (VM.B03ListViewItemsSource.Count == 0)
            {
                MessageShow((Culture.IetfLanguageTag == "en-US") ? "No Tag item" : "沒有任何標籤項目", true);
                return;
            }

            bool IsSelCheck = false;
            for (int i = 0; i < VM.B03ListViewItemsSource.Count; i++)
            {
                if (VM.B03ListViewItemsSource[i].B03ListViewTagWindowSelCheck == true)
                {
                    VM.B03ListViewItemsSource[i].B03ListViewTagWindowStatus = string.Empty;
                    IsSelCheck = true;
                    break;
                }
            }

            if (IsSelCheck == false)
            {
                MessageShow((Culture.IetfLanguageTag == "en-US") ? "Choice one item to run." : "未選擇測試標籤", true);
                return;
            }
            else
            {
                if (IsB03EMVoltTempWork == true) return;

                B03PollingButton(false);
                IsB03EMVoltTempWork = true;

                B03Thread = new Thread(DoB03TagBattVoltWork)
                {
                    IsBackground = true
                };
                B03Thread.Start();
            }
        }

        /// <summary>
        /// The header check box checks every row currently in the list. Rows added later keep their
        /// own state.
        /// </summary>
        private void OnB03GroupTagWindowChecked(object sender, RoutedEventArgs e)
        {
            for (int i = 0; i < VM.B03ListViewItemsSource.Count; i++)
            {
                VM.B03ListViewItemsSource[i].B03ListViewTagWindowSelCheck = true;
            }
        }

        /// <summary>
        /// Unchecks every row currently in the list.
        /// </summary>
        private void OnB03GroupTagWindowUnchecked(object sender, RoutedEventArgs e)
        {
            for (int i = 0; i < VM.B03ListViewItemsSource.Count; i++)
            {
                VM.B03ListViewItemsSource[i].B03ListViewTagWindowSelCheck = false;
            }
        }

        /// <summary>
        /// Adds one line to the B03 log list. It runs through Dispatcher.Invoke, so worker threads
        /// can call it, and the caller waits until the line is added. A "TX" line is green and any
        /// other label is dark red. A "TX" line sets IsDateTimeStamp, so that line and every
        /// following line up to and including the next "RX" line get a full "time [label] - data"
        /// prefix. The "RX" line clears the flag, and later lines take the shorter forms in the
        /// else branch.
        /// </summary>
        private void B03DisplayInfoMsg(string str, string data, bool isTimeShown)
        {
            Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate()
            {
                ListBoxItem MsgItem = new ListBoxItem();

                if (str == "TX")
                {
                    IsDateTimeStamp = true;
                    MsgItem.Foreground = Brushes.SeaGreen;
                }
                else
                    MsgItem.Foreground = Brushes.DarkRed;

                if (IsDateTimeStamp)
                {
                    if (str == "RX")
                        IsDateTimeStamp = false;

                    // A null data value still produces a prefix line with an empty data part.
                    if (data == null)
                        MsgItem.Content = string.Format("{0} [{1}] - ", DateTime.Now.ToString("H:mm:ss.fff"), str);
                    else
                        MsgItem.Content = string.Format("{0} [{1}] - {2}", DateTime.Now.ToString("H:mm:ss.fff"), str, Format.ShowCRLF(data));

                }
                else
                {
                    // Later lines that are not stamped show only the data. While a receive is in
                    // progress, isTimeShown adds a time at the front, and outside a receive the
                    // time is added at the end.
                    if (data == null)
                        MsgItem.Content = string.Format("[{0}] - ", str);
                    else if (IsReceiveDataWork == true)
                    {
                        if (isTimeShown)
                            MsgItem.Content = string.Format("{0}      - {1}", DateTime.Now.ToString("H:mm:ss.fff"), Format.ShowCRLF(data));
                        else
                            MsgItem.Content = Format.ShowCRLF(data);
                    }
                    else
                        MsgItem.Content = string.Format("{0}  -- {1}", Format.ShowCRLF(data), DateTime.Now.ToString("H:mm:ss.fff"));
                }

                // Once the list holds more than 1000 lines it is emptied completely before the new
                // line is added, so it never holds more than 1001 lines.
                if (B03ListBox.Items.Count > 1000)
                    B03ListBox.Items.Clear();

                B03ListBox.Items.Add(MsgItem);
                MsgItem = null;
            }));
        }

        private void OnB03ListBoxMenuItemDeleteAllClick(object sender, RoutedEventArgs e)
        {
            B03ListBox.Items.Clear();
        }

        /// <summary>
        /// On an Add, the first new item is scrolled into view so the newest log line stays
        /// visible. Clears and removals are ignored.
        /// </summary>
        private void B03ListBoxCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                B03ListBox.ScrollIntoView(e.NewItems[0]);
            }
        }

        /// <summary>
        /// MouseMove fires again and again while the pointer is over the group. Setting IsOpen to
        /// true again leaves the help popup open.
        /// </summary>
        private void OnB03GroupLEDFlashMouseMove(object sender, MouseEventArgs e)
        {
            B03GroupLEDFlashPop.IsOpen = true;
        }

        /// <summary>
        /// Closes the LED flash help popup when the pointer leaves the group.
        /// </summary>
        private void OnB03GroupLEDFlashMouseLeave(object sender, MouseEventArgs e)
        {
            B03GroupLEDFlashPop.IsOpen = false;
        }

        /// <summary>
        /// Opens the low battery alarm and temperature help popup while the pointer moves over that
        /// group.
        /// </summary>
        private void OnB03GroupLowBattAlarmandTempMouseMove(object sender, MouseEventArgs e)
        {
            B03GroupLowBattAlarmandTempPop.IsOpen = true;
        }

        /// <summary>
        /// Closes that popup when the pointer leaves.
        /// </summary>
        private void OnB03GroupLowBattAlarmandTempMouseLeave(object sender, MouseEventArgs e)
        {
            B03GroupLowBattAlarmandTempPop.IsOpen = false;
        }

        #endregion

        #region GroupB04

        /// <summary>
        /// Sets the B04 group defaults and hooks up its timers. Each call attaches the Tick
        /// handlers again, so every call adds one more handler to each timer.
        /// </summary>
        private void InitializeB04()
        {
            // The memory bank item and its index are set together so both point at entry 1 of
            // VM.MemBank.
            VM.B04GroupPreSetReadMemBank = VM.MemBank[1];
            VM.B04GroupPreSetReadMemBankIndex = 1;
            // The defaults written here are marked OK in ValidationState under each field's name,
            // so the fields start as valid without waiting for a later check.
            ValidationState["B04GroupPreSetReadAddress"] = ValidationStates.OK;
            ValidationState["B04GroupPreSetReadLength"] = ValidationStates.OK;

            // Each of the eight antenna run counts, the loop count and the loop delay start at
            // "10", stored as text as the view model holds them.
            VM.B04Antenna1RunTimes = "10";
            VM.B04Antenna2RunTimes = "10";
            VM.B04Antenna3RunTimes = "10";
            VM.B04Antenna4RunTimes = "10";
            VM.B04Antenna5RunTimes = "10";
            VM.B04Antenna6RunTimes = "10";
            VM.B04Antenna7RunTimes = "10";
            VM.B04Antenna8RunTimes = "10";
            VM.B04AntennaLoopTimes = "10";
            VM.B04AntennaLoopDelayTime = "10";

            ValidationState["B04Antenna1RunTimes"] = ValidationStates.OK;
            ValidationState["B04Antenna2RunTimes"] = ValidationStates.OK;
            ValidationState["B04Antenna3RunTimes"] = ValidationStates.OK;
            ValidationState["B04Antenna4RunTimes"] = ValidationStates.OK;
            ValidationState["B04Antenna5RunTimes"] = ValidationStates.OK;
            ValidationState["B04Antenna6RunTimes"] = ValidationStates.OK;
            ValidationState["B04Antenna7RunTimes"] = ValidationStates.OK;
            ValidationState["B04Antenna8RunTimes"] = ValidationStates.OK;
            ValidationState["B04AntennaLoopTimes"] = ValidationStates.OK;
            ValidationState["B04AntennaLoopDelayTime"] = ValidationStates.OK;

            // B04AntennaTestStart gets a handler here but no interval. B04Process ticks every 1 ms
            // and B04ProcessDelay every 100 ms.
            B04AntennaTestStart.Tick += new EventHandler(DoB04AntennaTestStartWork);
            B04Process.Tick += DoB04ProcessWork;
            B04Process.Interval = TimeSpan.FromMilliseconds(1);
            B04ProcessDelay.Tick += DoB04ProcessDelayWork;
            B04ProcessDelay.Interval = TimeSpan.FromMilliseconds(100);
        }

        #endregion
    }
}
