/*
 * Event handlers for the B04 multi-antenna test page of the main window. The antenna check boxes
 * keep B04AntennaItems as a bit mask with one bit per antenna from 1 to 8, and they switch each
 * antenna's RunTimes field on or off. The Run button works as a toggle. On the first click it
 * checks the fields, sets the GPIO configuration over the connected transport, resets the run
 * state, locks the page groups and starts B04AntennaTestStart. On the next click it restores the
 * controls. Other handlers write the result list to a dated summary log, preset read address and
 * length per memory bank, sort a bound collection and release owned resources in Dispose.
 */
#define CODE_ANALYSIS

#region Namespace
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Eventing;
using System.IO;
using System.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Reflection;
using System.Windows.Threading;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Markup;

using RFID.Service;
using RFID.Service.Module;
using RFID.Utility.VM;

using log4net;
using CommandType = RFID.Service.Module.CommandType;
using CheckBox = System.Windows.Controls.CheckBox;
using TextBox = System.Windows.Controls.TextBox;
using ComboBox = System.Windows.Controls.ComboBox;
using Button = System.Windows.Controls.Button;
using Application = System.Windows.Application;
using UserControl = System.Windows.Controls.UserControl;
using ToolTip = System.Windows.Controls.ToolTip;
#endregion

namespace RFID.Utility
{
    /// <summary>
    /// MainWindow.xaml 的互動邏輯
    /// </summary>
    public partial class MainWindow : Window, IDisposable
    {
        #region B04Checkbox: Antenna Action
        #region Antenna Checked
        /// <summary>
        /// Antenna n sets bit n-1 of the mask, so the values run 1, 2, 4 … 128. For example,
        /// checking antennas 1 and 3 from an empty mask gives 0|1 = 1, then 1|4 = 5.
        /// </summary>
        private void OnB04CheckBoxAntenna01Checked(object sender, RoutedEventArgs e)
        {
            B04AntennaItems = (byte)(B04AntennaItems | 1);
            B04Antenna1RunTimes.IsEnabled =  true;
        }
        private void OnB04CheckBoxAntenna02Checked(object sender, RoutedEventArgs e)
        {
            B04AntennaItems = (byte)(B04AntennaItems | 2);
            B04Antenna2RunTimes.IsEnabled = true;
        }
        private void OnB04CheckBoxAntenna03Checked(object sender, RoutedEventArgs e)
        {
            B04AntennaItems = (byte)(B04AntennaItems | 4);
            B04Antenna3RunTimes.IsEnabled = true;
        }
        private void OnB04CheckBoxAntenna04Checked(object sender, RoutedEventArgs e)
        {
            B04AntennaItems = (byte)(B04AntennaItems | 8);
            B04Antenna4RunTimes.IsEnabled = true;
        }
        private void OnB04CheckBoxAntenna05Checked(object sender, RoutedEventArgs e)
        {
            B04AntennaItems = (byte)(B04AntennaItems | 16);
            B04Antenna5RunTimes.IsEnabled = true;
        }
        private void OnB04CheckBoxAntenna06Checked(object sender, RoutedEventArgs e)
        {
            B04AntennaItems = (byte)(B04AntennaItems | 32);
            B04Antenna6RunTimes.IsEnabled = true;
        }
        private void OnB04CheckBoxAntenna07Checked(object sender, RoutedEventArgs e)
        {
            B04AntennaItems = (byte)(B04AntennaItems | 64);
            B04Antenna7RunTimes.IsEnabled = true;
        }
        private void OnB04CheckBoxAntenna08Checked(object sender, RoutedEventArgs e)
        {
            B04AntennaItems = (byte)(B04AntennaItems | 128);
            B04Antenna8RunTimes.IsEnabled = true;
        }
        #endregion
        #region Antenna UnChecked
        /// <summary>
        /// Each mask is 255 minus that antenna's bit, so only its own bit is cleared. For example,
        /// unchecking antenna 3 from 5 gives 5 &amp; 251 = 1. A mask of 0 means no antenna is
        /// chosen, and the Run click then refuses to start.
        /// </summary>
        private void OnB04CheckBoxAntenna01UnChecked(object sender, RoutedEventArgs e)
        {
            B04AntennaItems = (byte)(B04AntennaItems & 254);
            B04Antenna1RunTimes.IsEnabled = false;
        }
        private void OnB04CheckBoxAntenna02UnChecked(object sender, RoutedEventArgs e)
        {
            B04AntennaItems = (byte)(B04AntennaItems & 253);
            B04Antenna2RunTimes.IsEnabled = false;
        }
        private void OnB04CheckBoxAntenna03UnChecked(object sender, RoutedEventArgs e)
        {
            B04AntennaItems = (byte)(B04AntennaItems & 251);
            B04Antenna3RunTimes.IsEnabled = false;
        }
        private void OnB04CheckBoxAntenna04UnChecked(object sender, RoutedEventArgs e)
        {
            B04AntennaItems = (byte)(B04AntennaItems & 247);
            B04Antenna4RunTimes.IsEnabled = false;
        }
        private void OnB04CheckBoxAntenna05UnChecked(object sender, RoutedEventArgs e)
        {
            B04AntennaItems = (byte)(B04AntennaItems & 239);
            B04Antenna5RunTimes.IsEnabled = false;
        }
        private void OnB04CheckBoxAntenna06UnChecked(object sender, RoutedEventArgs e)
        {
            B04AntennaItems = (byte)(B04AntennaItems & 223);
            B04Antenna6RunTimes.IsEnabled = false;
        }
        private void OnB04CheckBoxAntenna07UnChecked(object sender, RoutedEventArgs e)
        {
            B04AntennaItems = (byte)(B04AntennaItems & 191);
            B04Antenna7RunTimes.IsEnabled = false;
        }
        private void OnB04CheckBoxAntenna08UnChecked(object sender, RoutedEventArgs e)
        {
            B04AntennaItems = (byte)(B04AntennaItems & 127);
            B04Antenna8RunTimes.IsEnabled = false;
        }
        #endregion
        #region Antenna Popup
        /// <summary>
        /// These popups work in pairs. Moving over a field opens its help popup and leaving the
        /// field closes it.
        /// </summary>
        private void B04AntennaGroupRunTimesMouseMove(object sender, MouseEventArgs e)
        {
            B04AntennaGroupRunTimesPop.IsOpen = true;
        }
        private void B04AntennaGroupRunTimesMouseLeave(object sender, MouseEventArgs e)
        {
            B04AntennaGroupRunTimesPop.IsOpen = false;
        }
        private void B04AntennaLoopTimesMouseMove(object sender, MouseEventArgs e)
        {
            B04AntennaLoopTimesPop.IsOpen = true;
        }
        private void B04AntennaLoopTimesMouseLeave(object sender, MouseEventArgs e)
        {
            B04AntennaLoopTimesPop.IsOpen = false;
        }
        private void B04AntennaLoopDelayTimeMouseMove(object sender, MouseEventArgs e)
        {
            B04AntennaLoopDelayTimePop.IsOpen = true;
        }
        private void B04AntennaLoopDelayTimeMouseLeave(object sender, MouseEventArgs e)
        {
            B04AntennaLoopDelayTimePop.IsOpen = false;
        }
        #endregion
        #region B04CheckBoxLog Action
        // B04CheckBoxLog: RawLog and FragmentSummaryLog

        private void OnB04CheckBoxRawLogChecked(object sender, RoutedEventArgs e)
        {
            // Configure once per log kind. The raw logger is named by the MainWindow type and the
            // summary logger "FragmentSummaryLogger"; each config file sets up only its own
            // logger, and the second file merges into the first, so each log keeps its own file.
            if (RawLogger == null)
            {
                RawLogger = LogManager.GetLogger(typeof(MainWindow));
                log4net.Config.XmlConfigurator.Configure(new FileInfo("./log4netRaw.config"));
            }
        }
        private void OnB04CheckBoxFragmentSummaryLogChecked(object sender, RoutedEventArgs e)
        {
            if(FragmentSummaryLogger == null)
            {
                FragmentSummaryLogger = LogManager.GetLogger("FragmentSummaryLogger");
                log4net.Config.XmlConfigurator.Configure(new FileInfo("./log4netFragmentSummary.config"));
            }
        }
        #endregion
        #region Antenna Test Action
        /// <summary>
        /// One button both starts and stops. IsOnB04BtnAntennaClick picks the branch: false runs
        /// the checks and start-up below, and true falls through to the stop steps at the end.
        /// </summary>
        private void OnB04AntennaRunClick(object sender, RoutedEventArgs e)
        {
            byte[] RecvArray = null;
            byte[] Cmd;

            // The message area is cleared first so that a message from an earlier click does not
            // stay next to the new one.
            MessageShow(string.Empty, true);

            #region 單步偵錯
            if (!IsOnB04BtnAntennaClick) 
            {
                #region 防呆
                if (B04AntennaItems == 0)
                {
                    MessageShow(
                        Culture.IetfLanguageTag == "en-US" ?
                        "Please select an antenna item" : "至少選擇一個天線項目",
                        true);
                    return;
                }
                // The RunTimes check covers all eight fields, including those of unchecked
                // antennas, so a bad value in a disabled field still blocks the run.
                if (!B04CheckRunTimes()) // RunTimes 都必需是 OK
                {
                    MessageShow(
                       Culture.IetfLanguageTag == "en-US" ?
                       "Error parameter in the RunTimes field" : "執行次數欄位參數錯誤",
                       true);
                    return;
                }
                if ((ValidationStates)ValidationState["B04AntennaLoopTimes"] != ValidationStates.OK)
                {
                    MessageShow(
                       Culture.IetfLanguageTag == "en-US" ?
                       "Error parameter in the LoopTimes field" : "循環次數欄位參數錯誤",
                       true);
                    return;
                }
                if ((ValidationStates)ValidationState["B04AntennaLoopDelayTime"] != ValidationStates.OK)
                {
                    MessageShow(
                       Culture.IetfLanguageTag == "en-US" ?
                       "Error parameter in the delay field" : "延遲時間欄位參數錯誤",
                       true);
                    return;
                }
                #endregion
                #region 設定GPIO為 Output mode
                // The command is built once and sent over whichever transport _ConnectType
                // selects. If the type matches none of the three cases, nothing is sent and
                // RecvArray stays null, so the check below reports no response.
                Cmd = ReaderService.SetGPIOConfiguration("77");
                B04RAWLOG("================= Set GPIO to OUT mode ========");
                switch (_ConnectType) //RS-232, USB or NET connected
                {
                    case ReaderService.ConnectType.RS232:
                        _ICOM.Send(Cmd, CommandType.ActualCommand);
                        B04RAWLOG("[TX]" + Format.ShowCRLF(Format.BytesToString(Cmd)));
                        RecvArray = _ICOM.Receive();
                        B04RAWLOG(string.Format("[RX]{0}", Format.ShowCRLF(Format.BytesToString(RecvArray))));
                        break;
                    case ReaderService.ConnectType.USB:
                        _IUSB.Send(Cmd, CommandType.ActualCommand);
                        B04RAWLOG("[TX]" + Format.ShowCRLF(Format.BytesToString(Cmd)));
                        RecvArray = _IUSB.Receive();
                        B04RAWLOG(string.Format("[RX]{0}", Format.ShowCRLF(Format.BytesToString(RecvArray))));
                        break;
                    case ReaderService.ConnectType.NET:
                        _INet.Send(Cmd, CommandType.ActualCommand);
                        B04RAWLOG("[TX]" + Format.ShowCRLF(Format.BytesToString(Cmd)));
                        RecvArray = _INet.Receive();
                        B04RAWLOG(string.Format("[RX]{0}", Format.ShowCRLF(Format.BytesToString(RecvArray))));
                        break;
                }
                B04RAWLOG("");
                // 驗證回覆
                if (RecvArray == null || RecvArray.Length != 5)
                {
                    MessageShow(
                        Culture.IetfLanguageTag == "en-US" ? 
                        "Set GPIO configuration no response" : "設定GPIO configuration沒回覆",
                        true);
                    return;
                }
                // The third reply byte is turned into text by Format.ByteToString and parsed as an
                // int. Any value other than 7 is treated as a failed configuration.
                int CmdStatus = int.Parse(Format.ByteToString(RecvArray[2]));
                if (!CmdStatus.Equals(7))
                {
                    MessageShow(
                        Culture.IetfLanguageTag == "en-US" ?
                        "Set GPIO configuration error" : "設定GPIO configuration錯誤",
                        true);
                    return;
                }
                #endregion
                #region 單步偵錯只需驗證一次即可
                // The read address and length are checked only when group read is ticked, and only
                // here at start. They are not checked again during the run.
                if (VM.B04GroupReadCtrlCheckBoxIsChecked)
                {
                    if ((ValidationStates)ValidationState["B04GroupPreSetReadAddress"] != ValidationStates.OK ||
                        (ValidationStates)ValidationState["B04GroupPreSetReadLength"] != ValidationStates.OK)
                    {
                        MessageShow(
                            Culture.IetfLanguageTag == "en-US" ?
                            "Read command parameter error." : "Read指令參數錯誤",
                            true);
                        return;
                    }
                }
                #endregion


                // These fields are set to their starting values on every start: the mask copy, the
                // run and loop indexes, DoOldProcess and the two run flags. Setting
                // IsOnB04BtnAntennaClick makes the next click take the stop path.
                B04AntennaItemsTemp = B04AntennaItems; //暫存
                B04AntennaRunIndex = 0;
                DoOldProcess = CommandStates.DEFAULT;
                IsOnB04BtnAntennaClick = true;
                IsB04BtnAntennaRun = true;
                B04AntennaLoopIndex = 0;
                // The delay field is taken as a decimal and scaled by ten, so "1.5" becomes 15 and
                // "0.3" becomes 3. The delay field was checked with the other fields above.
                B04AntennaDelayTimes = (int)(double.Parse(VM.B04AntennaLoopDelayTime) * 10);
                #region Button string
                // The button label switches to the stop text. The stop path puts back the run
                // text.
                B04AntennaRunButton.Content = Properties.Resources.B04AntennaStop;
                #endregion
                #region 前置動作
                // Results and counts from the previous run are cleared so the list and totals show
                // only the new run.
                VM.B04ListViewItemsSource.Clear();
                B04ListViewList.Clear();
                VM.B04TagCount = string.Empty;
                VM.B04TagReadCount = string.Empty;
                // These four controls are disabled for the run, and the stop path enables exactly
                // these four again.
                B04AntennaRunRepeatCheckBox.IsEnabled = false;
                B04AntennaRawLogCheckBox.IsEnabled = false;
                B04AntennaSingleSummaryLogCheckBox.IsEnabled = false;
                B04AntennaRunLogButton.IsEnabled = false;
                // The list is rebuilt on each start so it holds only these seven groups. The stop
                // path passes the same list to UIControlStatus with false and then applies
                // UIControlPackets with true.
                UITempControlPackets.Clear();
                UITempControlPackets.Add(new UIControl(GroupStatus.BORDER_PAGES, false));
                UITempControlPackets.Add(new UIControl(GroupStatus.BORDER_CULTURE, false));
                UITempControlPackets.Add(new UIControl(GroupStatus.BORDER_LIGHT, false));
                UITempControlPackets.Add(new UIControl(GroupStatus.BORDER_SET, false));
                UITempControlPackets.Add(new UIControl(GroupStatus.GB04AntennaCtrl, false));
                UITempControlPackets.Add(new UIControl(GroupStatus.GB04ReadCtrl, false));
                UITempControlPackets.Add(new UIControl(GroupStatus.GB04SlotQ, false));
                UIControlStatus(UITempControlPackets, true);
                // The test start is triggered last, after every field and control above has been
                // set.
                B04AntennaTestStart.Start();
                #endregion
                return;

            }
            #endregion

            // The stop path needs no checks. It clears the toggle flag, restores the label and the
            // four controls, reapplies the group states and empties the message area.
            IsOnB04BtnAntennaClick = false;
            B04AntennaRunButton.Content = Properties.Resources.B04AntennaRun;
            B04AntennaRunRepeatCheckBox.IsEnabled = true;
            B04AntennaRawLogCheckBox.IsEnabled = true;
            B04AntennaSingleSummaryLogCheckBox.IsEnabled = true;
            B04AntennaRunLogButton.IsEnabled = true;
            UIControlStatus(UITempControlPackets, false);
            UIControlStatus(UIControlPackets, true);
            MessageShow("", false);
        }

        /// <summary>
        /// The keys B04Antenna1RunTimes to B04Antenna8RunTimes are built in a loop. The loop stops
        /// at the first one that is not OK, so the method returns true only when all eight are OK.
        /// </summary>
        private bool B04CheckRunTimes()
        {
            bool match = true;
            for (int index = 1; index < 9; index++)
            {
                if ((ValidationStates)ValidationState["B04Antenna" + index + "RunTimes"] != ValidationStates.OK)
                {
                    match = false;
                    break;
                }
            }
            return match;
        }
        #endregion
        #region Antenna Log Action
        private void OnB04AntennaRunLogClick(object sender, RoutedEventArgs e)
        {
            // The log goes in a "log\" folder under the application base. The file name holds the
            // current date, so every click on the same day appends to one file.
            string folder = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "log\\";
            string fileName = "MultiAntennaSummary_" + DateTime.Now.ToString("yyyy-MM-dd") + ".log";
            string fullName = folder + fileName;
            StreamWriter FileWriter;
            String Line = string.Empty;

            // An existing file is opened for appending. Otherwise a new file is created. If the
            // folder does not exist, it is created and the create is tried once more.
            if (File.Exists(fullName))
                FileWriter = new StreamWriter(fullName, true);
            else
                try
                {
                    FileWriter = File.CreateText(fullName);
                }
                catch (DirectoryNotFoundException)
                {
                    Directory.CreateDirectory(folder);
                    FileWriter = File.CreateText(fullName);
                }
            // Each click writes one block. A ruled header shows the tag count and the read count,
            // then comes one line per list item.
            FileWriter.WriteLine("===============================================");
            FileWriter.WriteLine("欄位定義: Tag, Antenna1,..,Antenna5(Antenna8)");
            FileWriter.WriteLine($"標籤張數: {VM.B04TagCount}");
            FileWriter.WriteLine($"標籤讀取次數: {VM.B04TagReadCount}");
            FileWriter.WriteLine("===============================================");
            for (int i = 0; i < VM.B04ListViewItemsSource.Count; i++)
            {
                // Each line holds the tag value and then the eight per-antenna values A1RR to
                // A8RR, separated by a comma and a tab. An empty list still writes the header and
                // the blank closing line.
                Line = VM.B04ListViewItemsSource[i].TagValue + ",\t" +
                    VM.B04ListViewItemsSource[i].A1RR + ",\t" +
                    VM.B04ListViewItemsSource[i].A2RR + ",\t" +
                    VM.B04ListViewItemsSource[i].A3RR + ",\t" +
                    VM.B04ListViewItemsSource[i].A4RR + ",\t" +
                    VM.B04ListViewItemsSource[i].A5RR + ",\t" +
                    VM.B04ListViewItemsSource[i].A6RR + ",\t" +
                    VM.B04ListViewItemsSource[i].A7RR + ",\t" +
                    VM.B04ListViewItemsSource[i].A8RR;
                FileWriter.WriteLine(Line);
                Line = string.Empty;
            }
            FileWriter.WriteLine("");
            // The writer is flushed and closed before Notepad is started, so the opened file
            // already contains the new block.
            FileWriter.Flush();
            FileWriter.Close();

            System.Diagnostics.Process.Start("notepad.exe", fullName);
            return;
        }
        #endregion
        #region Memory Bank Changed Action
        /// <summary>
        /// Closing the memory bank drop-down presets the read address and length for the chosen
        /// index. For example, index 1 gives address "2" and length "6".
        /// </summary>
        private void OnB04GroupPreSetReadMemBankDownClosed(object sender, EventArgs e)
        {
            int index = (sender as ComboBox).SelectedIndex;
            switch (index)
            {
                case 0: //EPCTagID
                    VM.B04GroupPreSetReadAddress = "0";
                    VM.B04GroupPreSetReadLength = "4";
                    break;
                case 1: //TID
                    VM.B04GroupPreSetReadAddress = "2";
                    VM.B04GroupPreSetReadLength = "6";
                    break;
                case 2: //User
                    VM.B04GroupPreSetReadAddress = "0";
                    VM.B04GroupPreSetReadLength = "4";
                    break;
                case 3: //PC
                    VM.B04GroupPreSetReadAddress = "0";
                    VM.B04GroupPreSetReadLength = "1";
                    break;
                case 4: //RESERVED HW Only
                    VM.B04GroupPreSetReadAddress = "";
                    VM.B04GroupPreSetReadLength = "";
                    break;
                case 5://User[0]
                    VM.B04GroupPreSetReadAddress = "0";
                    VM.B04GroupPreSetReadLength = "2";
                    break;
                case 6://User[2]
                    VM.B04GroupPreSetReadAddress = "2";
                    VM.B04GroupPreSetReadLength = "2";
                    break;
            }
            // Index 4 blanks both fields and sets their state to ValidationStates.DEFAULF, so a
            // group-read start is then refused. Every other index, including ones that match no
            // case and leave the fields unchanged, marks both as OK.
            if (index == 4) // RESERVED HW for Validation
                ValidationState["B04GroupPreSetReadAddress"] = ValidationState["B04GroupPreSetReadLength"] = ValidationStates.DEFAULF; 
            else
                ValidationState["B04GroupPreSetReadAddress"] = ValidationState["B04GroupPreSetReadLength"] = ValidationStates.OK;
        }
        #endregion
        /// <summary>
        /// Any existing sort is replaced by a single sort on the property named by sortBy. The
        /// change is made on the collection's default view, so every control bound to that
        /// collection through the default view sees the new order.
        /// </summary>
        private void Sort(string sortBy, ListSortDirection direction, IEnumerable lv)
        {
            ICollectionView dataView = System.Windows.Data.CollectionViewSource.GetDefaultView(lv);
            dataView.SortDescriptions.Clear();
            dataView.SortDescriptions.Add(new SortDescription(sortBy, direction));
            dataView.Refresh();
        }
        #endregion

        #region IDisposable Support
        /// <summary>
        /// The disposedValue guard makes repeated calls do nothing. The dialogs and ProfileXml are
        /// released only when disposing is true, and each one is skipped when it is null.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    if (_ConnectDialog != null)
                        _ConnectDialog.Dispose();
                    if (_RegulationDialog != null)
                        _RegulationDialog.Dispose();

                    if (ProfileXml != null)
                        ProfileXml.Dispose();
                }

                disposedValue = true;
            }
        }

        // 加入這個程式碼的目的在正確實作可處置的模式。
        public void Dispose()
        {
            // 請勿變更這個程式碼。請將清除程式碼放入上方的 Dispose(bool disposing) 中。
            Dispose(true);
            // Finalization is suppressed because the owned resources have already been released by
            // Dispose(true).
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
