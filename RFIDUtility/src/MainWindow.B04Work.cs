/*
 * Runs the B04 antenna test on the main window and tallies the tags it reads. A start tick handler
 * turns a bit mask of selected antennas into a queue of antenna states and per-antenna run counts.
 * A process tick handler works through that queue: it switches the reader's antenna with a
 * GPIO-pin command, then sends inventory commands the requested number of times. Incoming tag
 * strings are counted per tag and per antenna by B04DisplayStatisticsMsg, which credits each read
 * to the antenna DoProcess names at that moment. The handlers share window flags:
 * IsReceiveDataWork is set before each send and polled until it turns false,
 * IsOnB04BtnAntennaClick keeps the test running, and IsB04ChangeAndRun separates the switch phase
 * from the read phase. After each pass the test starts another loop, waits through a delay timer,
 * or ends by restoring the controls.
 */
using System;
using System.Linq;
using System.Media;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using RFID.Service;
using RFID.Service.Module;
using RFID.Utility.Properties;
using RFID.Utility.VM;
using Microsoft.Win32;
using System.Windows.Controls.Primitives;

namespace RFID.Utility
{
    public partial class MainWindow
    {
        /// <summary>
        /// Tallies one received tag string. Only strings of at least 8 characters whose first comma
        /// field, read as hex bytes, gives a CRC16 of 0x1D0F are counted; anything else is ignored
        /// without changing any counter. Rows are matched on the whole string, not only the first
        /// field. So the same first field with different trailing fields gives separate rows, while
        /// B04TagCount, built from first fields only, counts it once.
        /// </summary>
        private void B04DisplayStatisticsMsg(string str) //Show 標籤訊息
        {
            bool isContain = false;
            int OriginalValue = 0;
            // The split happens before the length test; rRFID[0] is the first comma field, or the
            // whole string when it has no comma.
            string[] rRFID = str.Split(',');

            if (str.Length >= 8)
            {
                // Only the first comma field is checked; later fields are not validated.
                if (Format.CRC16(Format.HexStringToBytes(rRFID[0])) == 0x1D0F)
                {
                    B04ListViewItem temp = new B04ListViewItem()
                    {
                        TagValue = str
                    };

                    // The read counter is stored as a string, and an empty value counts as 0, so
                    // the first accepted string sets it to "1". Every accepted string raises it,
                    // whether or not the tag is new.
                    VM.B04TagReadCount = (Convert.ToInt32(VM.B04TagReadCount.Equals(string.Empty) ? "0" : VM.B04TagReadCount) + 1).ToString();

                    if (VM.B04ListViewItemsSource.Count > 0)
                    {
                        // Rows are scanned in order and the scan stops at the first match. Rows
                        // before the match have the current antenna's RR refreshed from its count,
                        // and rows after it are left as they were.
                        for (int num = 0; num < VM.B04ListViewItemsSource.Count; num++)
                        {
                            if (VM.B04ListViewItemsSource[num].TagValue == temp.TagValue)
                            {
                                // DoProcess names the antenna whose inventory command was sent
                                // last, so the read is credited to that antenna's column. Example:
                                // a row with A2Count "3" while DoProcess is B04_ANTENNA02 becomes
                                // A2Count "4" and A2RR "4"; an empty count becomes "1".
                                switch (DoProcess)
                                {
                                    case CommandStates.B04_ANTENNA01:
                                        OriginalValue = VM.B04ListViewItemsSource[num].A1Count == string.Empty ? 1 : Convert.ToInt32(VM.B04ListViewItemsSource[num].A1Count) + 1;
                                        VM.B04ListViewItemsSource[num].A1Count = OriginalValue.ToString();
                                        VM.B04ListViewItemsSource[num].A1RR = VM.B04ListViewItemsSource[num].A1Count;
                                        break;
                                    case CommandStates.B04_ANTENNA02:
                                        OriginalValue = VM.B04ListViewItemsSource[num].A2Count == string.Empty ? 1 : Convert.ToInt32(VM.B04ListViewItemsSource[num].A2Count) + 1;
                                        VM.B04ListViewItemsSource[num].A2Count = OriginalValue.ToString();
                                        VM.B04ListViewItemsSource[num].A2RR = VM.B04ListViewItemsSource[num].A2Count;
                                        break;
                                    case CommandStates.B04_ANTENNA03:
                                        OriginalValue = VM.B04ListViewItemsSource[num].A3Count == string.Empty ? 1 : Convert.ToInt32(VM.B04ListViewItemsSource[num].A3Count) + 1;
                                        VM.B04ListViewItemsSource[num].A3Count = OriginalValue.ToString();
                                        VM.B04ListViewItemsSource[num].A3RR = VM.B04ListViewItemsSource[num].A3Count;
                                        break;
                                    case CommandStates.B04_ANTENNA04:
                                        OriginalValue = VM.B04ListViewItemsSource[num].A4Count == string.Empty ? 1 : Convert.ToInt32(VM.B04ListViewItemsSource[num].A4Count) + 1;
                                        VM.B04ListViewItemsSource[num].A4Count = OriginalValue.ToString();
                                        VM.B04ListViewItemsSource[num].A4RR = VM.B04ListViewItemsSource[num].A4Count;
                                        break;
                                    case CommandStates.B04_ANTENNA05:
                                        OriginalValue = VM.B04ListViewItemsSource[num].A5Count == string.Empty ? 1 : Convert.ToInt32(VM.B04ListViewItemsSource[num].A5Count) + 1;
                                        VM.B04ListViewItemsSource[num].A5Count = OriginalValue.ToString();
                                        VM.B04ListViewItemsSource[num].A5RR = VM.B04ListViewItemsSource[num].A5Count;
                                        break;
                                    case CommandStates.B04_ANTENNA06:
                                        OriginalValue = VM.B04ListViewItemsSource[num].A6Count == string.Empty ? 1 : Convert.ToInt32(VM.B04ListViewItemsSource[num].A6Count) + 1;
                                        VM.B04ListViewItemsSource[num].A6Count = OriginalValue.ToString();
                                        VM.B04ListViewItemsSource[num].A6RR = VM.B04ListViewItemsSource[num].A6Count;
                                        break;
                                    case CommandStates.B04_ANTENNA07:
                                        OriginalValue = VM.B04ListViewItemsSource[num].A7Count == string.Empty ? 1 : Convert.ToInt32(VM.B04ListViewItemsSource[num].A7Count) + 1;
                                        VM.B04ListViewItemsSource[num].A7Count = OriginalValue.ToString();
                                        VM.B04ListViewItemsSource[num].A7RR = VM.B04ListViewItemsSource[num].A7Count;
                                        break;
                                    case CommandStates.B04_ANTENNA08:
                                        OriginalValue = VM.B04ListViewItemsSource[num].A8Count == string.Empty ? 1 : Convert.ToInt32(VM.B04ListViewItemsSource[num].A8Count) + 1;
                                        VM.B04ListViewItemsSource[num].A8Count = OriginalValue.ToString();
                                        VM.B04ListViewItemsSource[num].A8RR = VM.B04ListViewItemsSource[num].A8Count;
                                        break;
                                }

                                isContain = true;
                            }
                            else
                            {
                                // A row that doesn't match gets the current antenna's RR set to
                                // that antenna's count, with an empty count read as 0. A count of
                                // "5" gives RR "5", and an empty count gives RR "0".
                                switch (DoProcess)
                                {
                                    case CommandStates.B04_ANTENNA01:
                                        OriginalValue = VM.B04ListViewItemsSource[num].A1Count == string.Empty ? 0 : Convert.ToInt32(VM.B04ListViewItemsSource[num].A1Count);
                                        VM.B04ListViewItemsSource[num].A1RR = OriginalValue.ToString();
                                        break;
                                    case CommandStates.B04_ANTENNA02:
                                        OriginalValue = VM.B04ListViewItemsSource[num].A2Count == string.Empty ? 0 : Convert.ToInt32(VM.B04ListViewItemsSource[num].A2Count);
                                        VM.B04ListViewItemsSource[num].A2RR = OriginalValue.ToString();
                                        break;
                                    case CommandStates.B04_ANTENNA03:
                                        OriginalValue = VM.B04ListViewItemsSource[num].A3Count == string.Empty ? 0 : Convert.ToInt32(VM.B04ListViewItemsSource[num].A3Count);
                                        VM.B04ListViewItemsSource[num].A3RR = OriginalValue.ToString();
                                        break;
                                    case CommandStates.B04_ANTENNA04:
                                        OriginalValue = VM.B04ListViewItemsSource[num].A4Count == string.Empty ? 0 : Convert.ToInt32(VM.B04ListViewItemsSource[num].A4Count);
                                        VM.B04ListViewItemsSource[num].A4RR = OriginalValue.ToString();
                                        break;
                                    case CommandStates.B04_ANTENNA05:
                                        OriginalValue = VM.B04ListViewItemsSource[num].A5Count == string.Empty ? 0 : Convert.ToInt32(VM.B04ListViewItemsSource[num].A5Count);
                                        VM.B04ListViewItemsSource[num].A5RR = OriginalValue.ToString();
                                        break;
                                    case CommandStates.B04_ANTENNA06:
                                        OriginalValue = VM.B04ListViewItemsSource[num].A6Count == string.Empty ? 0 : Convert.ToInt32(VM.B04ListViewItemsSource[num].A6Count);
                                        VM.B04ListViewItemsSource[num].A6RR = OriginalValue.ToString();
                                        break;
                                    case CommandStates.B04_ANTENNA07:
                                        OriginalValue = VM.B04ListViewItemsSource[num].A7Count == string.Empty ? 0 : Convert.ToInt32(VM.B04ListViewItemsSource[num].A7Count);
                                        VM.B04ListViewItemsSource[num].A7RR = OriginalValue.ToString();
                                        break;
                                    case CommandStates.B04_ANTENNA08:
                                        OriginalValue = VM.B04ListViewItemsSource[num].A8Count == string.Empty ? 0 : Convert.ToInt32(VM.B04ListViewItemsSource[num].A8Count);
                                        VM.B04ListViewItemsSource[num].A8RR = OriginalValue.ToString();
                                        break;
                                }

                                // Reset after each non-matching row; only a match leaves it true
                                // and ends the loop.
                                isContain = false;
                            }
                            if (isContain)
                            {
                                break;
                            }
                        }
                    }
                    else
                    {
                        isContain = false;
                    }

                    // New tag: a fresh row is built with the antenna that ran just before
                    // (DoOldProcess) set to zero and the current antenna set to one. Other antenna
                    // columns keep whatever a new B04ListViewItem starts with.
                    if (!isContain)
                    {
                        switch (DoOldProcess)
                        {
                            case CommandStates.B04_ANTENNA01:
                                temp.A1Count = "0";
                                temp.A1RR = "0";
                                break;
                            case CommandStates.B04_ANTENNA02:
                                temp.A2Count = "0";
                                temp.A2RR = "0";
                                break;
                            case CommandStates.B04_ANTENNA03:
                                temp.A3Count = "0";
                                temp.A3RR = "0";
                                break;
                            case CommandStates.B04_ANTENNA04:
                                temp.A4Count = "0";
                                temp.A4RR = "0";
                                break;
                            case CommandStates.B04_ANTENNA05:
                                temp.A5Count = "0";
                                temp.A5RR = "0";
                                break;
                            case CommandStates.B04_ANTENNA06:
                                temp.A6Count = "0";
                                temp.A6RR = "0";
                                break;
                            case CommandStates.B04_ANTENNA07:
                                temp.A7Count = "0";
                                temp.A7RR = "0";
                                break;
                            case CommandStates.B04_ANTENNA08:
                                temp.A8Count = "0";
                                temp.A8RR = "0";
                                break;
                        }
                        // Written after the DoOldProcess columns, so when both name the same
                        // antenna this row shows 1 for it.
                        switch (DoProcess)
                        {
                            case CommandStates.B04_ANTENNA01:
                                temp.A1Count = "1";
                                temp.A1RR = "1";
                                break;
                            case CommandStates.B04_ANTENNA02:
                                temp.A2Count = "1";
                                temp.A2RR = "1";
                                break;
                            case CommandStates.B04_ANTENNA03:
                                temp.A3Count = "1";
                                temp.A3RR = "1";
                                break;
                            case CommandStates.B04_ANTENNA04:
                                temp.A4Count = "1";
                                temp.A4RR = "1";
                                break;
                            case CommandStates.B04_ANTENNA05:
                                temp.A5Count = "1";
                                temp.A5RR = "1";
                                break;
                            case CommandStates.B04_ANTENNA06:
                                temp.A6Count = "1";
                                temp.A6RR = "1";
                                break;
                            case CommandStates.B04_ANTENNA07:
                                temp.A7Count = "1";
                                temp.A7RR = "1";
                                break;
                            case CommandStates.B04_ANTENNA08:
                                temp.A8Count = "1";
                                temp.A8RR = "1";
                                break;
                        }
                        // The row goes into the view model's collection, and the bare first field
                        // goes separately into B04ListViewList for the distinct tag count.
                        VM.B04ListViewAddNewItem(temp);
                        B04ListViewList.Add(rRFID[0]);
                    }

                    // Recomputed on every accepted string from the distinct first fields. Example:
                    // "A,x" and "A,y" give two rows but a tag count of 1.
                    VM.B04TagCount = B04ListViewList.Distinct().Count().ToString();
                }
            }
        }

        /// <summary>
        /// Switches the reader to antenna idx and waits for the reply. It returns false at once
        /// when IsReceiveDataWork is already set. Otherwise it sets that flag, sends a GPIO-pin
        /// command, then polls every 10 ms, up to 100 times, for the flag to drop. It returns true
        /// only when the flag dropped in time and IsB04AntennaSetPinWork is set.
        /// </summary>
        private bool DoB04AntennaChangeWork(CommandStates idx) //天線設定命令
        {
            int TimeOut = 0;
            bool returnValue = false;
            string value = string.Empty;

            if (!IsReceiveDataWork)
            {
                IsReceiveDataWork = true;

                // While the pin command is pending, DoProcess names the GPIO state instead of an
                // antenna.
                DoProcess = CommandStates.B04_GPIO_PINS;

                try
                {
                    byte[] package;

                    // Antenna type 1 is the five-antenna layout, which the test header logs as 5,
                    // and it has its own pin codes. A1..A5 map to 0x04, 0x02, 0x01, 0x05 and 0x07,
                    // with pin strings "74", "72", "71", "75" and "77". Only A1..A5 have a case
                    // here.
                    if (B04AntennaType == 1)
                    {
                        switch (idx)
                        {
                            case CommandStates.B04_ANTENNA01: B04RAWLOG("天線A1"); B04AntennaTempData = 0x04; value = "74"; break;
                            case CommandStates.B04_ANTENNA02: B04RAWLOG("天線A2"); B04AntennaTempData = 0x02; value = "72"; break;
                            case CommandStates.B04_ANTENNA03: B04RAWLOG("天線A3"); B04AntennaTempData = 0x01; value = "71"; break;
                            case CommandStates.B04_ANTENNA04: B04RAWLOG("天線A4"); B04AntennaTempData = 0x05; value = "75"; break;
                            case CommandStates.B04_ANTENNA05: B04RAWLOG("天線A5"); B04AntennaTempData = 0x07; value = "77"; break;
                        }

                        package = ReaderService.SetGPIOPins(value);

                        B04RAWLOG("[TX]" + Format.ShowCRLF(Format.BytesToString(package)));

                        // With ConnectType NONE nothing is sent, so the wait below runs to its
                        // timeout unless IsReceiveDataWork is cleared in the meantime.
                        switch (_ConnectType)
                        {
                            case ReaderService.ConnectType.NONE:

                                break;
                            case ReaderService.ConnectType.COM:
                                _ICOM.Send(package);
                                break;
                            case ReaderService.ConnectType.USB:
                                _IUSB.Send(package);
                                break;
                            case ReaderService.ConnectType.NET:
                                _INet.Send(package);
                                break;
                        }
                    }
                    else
                    {
                        // The eight-antenna layout maps antenna An to B04AntennaTempData n-1 and
                        // to the pin string "7" followed by n-1. For example, A3 gives 0x02 and
                        // "72".
                        switch (idx)
                        {
                            case CommandStates.B04_ANTENNA01: B04RAWLOG("天線A1"); B04AntennaTempData = 0x00; value = "70"; break;
                            case CommandStates.B04_ANTENNA02: B04RAWLOG("天線A2"); B04AntennaTempData = 0x01; value = "71"; break;
                            case CommandStates.B04_ANTENNA03: B04RAWLOG("天線A3"); B04AntennaTempData = 0x02; value = "72"; break;
                            case CommandStates.B04_ANTENNA04: B04RAWLOG("天線A4"); B04AntennaTempData = 0x03; value = "73"; break;
                            case CommandStates.B04_ANTENNA05: B04RAWLOG("天線A5"); B04AntennaTempData = 0x04; value = "74"; break;
                            case CommandStates.B04_ANTENNA06: B04RAWLOG("天線A6"); B04AntennaTempData = 0x05; value = "75"; break;
                            case CommandStates.B04_ANTENNA07: B04RAWLOG("天線A7"); B04AntennaTempData = 0x06; value = "76"; break;
                            case CommandStates.B04_ANTENNA08: B04RAWLOG("天線A8"); B04AntennaTempData = 0x07; value = "77"; break;
                        }

                        package = ReaderService.SetGPIOPins(value);

                        B04RAWLOG("[TX]" + Format.ShowCRLF(Format.BytesToString(package)));

                        switch (_ConnectType)
                        {
                            case ReaderService.ConnectType.NONE:

                                break;
                            case ReaderService.ConnectType.COM:
                                _ICOM.Send(package);
                                break;
                            case ReaderService.ConnectType.USB:
                                _IUSB.Send(package);
                                break;
                            case ReaderService.ConnectType.NET:
                                _INet.Send(package);
                                break;
                        }
                    }
                }
                catch (Exception err)
                {
                    // A failure while building or sending is shown to the user, and the method
                    // returns false without waiting.
                    MessageShow(err.Message, true);
                    return false;
                }
                // Set before the wait; the timeout below turns it back to false.
                returnValue = true;

                // This wait blocks the calling thread; 100 polls of 10 ms give a timeout of about
                // one second.
                while (IsReceiveDataWork)
                {
                    Thread.Sleep(10);

                    TimeOut++; if (TimeOut >= 100)
                    {
                        returnValue = false;
                        break;
                    }
                }

                // A reply that arrives in time still counts as a failure unless
                // IsB04AntennaSetPinWork is set.
                if (IsB04AntennaSetPinWork && returnValue)
                    return true;
                else
                    return false;
            }
            else
                return false;
        }

        /// <summary>
        /// Writes to the raw log only while its check box is ticked; otherwise the line is dropped.
        /// </summary>
        private void B04RAWLOG(string s)
        {
            if (VM.B04AntennaRawLogCheckBoxIsChecked)
                RawLogger.Info(s);
        }

        /// <summary>
        /// Writes to the fragment summary log only while its check box is ticked; otherwise the
        /// line is dropped.
        /// </summary>
        private void FRAGMENTSUMMARYLOG(string s)
        {
            if (VM.B04AntennaFragmentSummaryLogCheckBoxIsChecked)
                FragmentSummaryLogger.Info(s);
        }

        /// <summary>
        /// Removes the lowest set bit from B04AntennaItemsTemp and returns it as a one-bit mask, or
        /// 0 once no bit remains. Example: starting from 0x16, calls return 0x02, then 0x04, then
        /// 0x10, then 0. Because each call consumes the bit it returns, repeated calls visit the
        /// selected antennas in ascending order.
        /// </summary>
        private byte TestItemCheck()
        {
            byte returnValue = 0;

            for (byte idx = 0; idx < 8; idx++)
            {
                if (((B04AntennaItemsTemp >> idx) & 1) == 1)
                {
                    returnValue = (byte)(1 << idx);
                    // 255 minus a one-bit mask is that bit's complement within a byte, so the AND
                    // clears exactly the returned bit.
                    B04AntennaItemsTemp &= (byte)(255 - returnValue);
                    break;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Tick handler that turns the selected-antenna mask into the work queue for one loop.
        /// B04ProcessItem and B04AntennaTargetRunTimes are rebuilt in step, one entry per set bit
        /// in ascending antenna order, and B04AntennaRunIndex rises once per entry.
        /// DoB04ProcessWork counts that index back down to 0 as entries finish. The while loop ends
        /// only through case 0.
        /// </summary>
        private void DoB04AntennaTestStartWork(object sender, EventArgs e)
        {
            string ItemRunning = string.Empty;
            string ItemCount = string.Empty;

            // Both lists must stay index-aligned, because the processor always reads and removes
            // entry 0 of each together.
            B04ProcessItem.Clear();
            B04AntennaTargetRunTimes.Clear();

            while (true)
            {
                // Each case value is a one-bit mask from TestItemCheck: bit 0 is A1, bit 1 is A2,
                // up to bit 7 for A8. Every possible return is handled, and each call clears a
                // bit, so the loop always reaches 0.
                switch (TestItemCheck())
                {
                    // No bits left: the start timer stops, and with an empty queue nothing else is
                    // started.
                    case 0:
                        B04AntennaTestStart.Stop();

                        if (B04ProcessItem.Count > 0)
                        {
                            // IsB04BtnAntennaRun marks the first loop after a start, so the full
                            // test header is written once and later loops only log their loop
                            // number.
                            if (IsB04BtnAntennaRun)
                            {
                                IsB04BtnAntennaRun = false;

                                B04RAWLOG("================= Test Infomation =============");
                                // The header reports 5 antennas for type 1 and 8 for any other
                                // type.
                                B04RAWLOG(string.Format("天線形式: {0}", B04AntennaType == 1 ? 5 : 8));
                                B04RAWLOG(string.Format("選擇天線: {0}", ItemRunning));
                                B04RAWLOG(string.Format("執行次數: {0}", ItemCount));
                                B04RAWLOG(string.Format("循環次數: {0}", VM.B04AntennaLoopTimes));
                                B04RAWLOG("");
                                B04RAWLOG("=================");
                                B04RAWLOG(string.Format("循環次數: {0}", B04AntennaLoopIndex + 1));
                                B04RAWLOG("=================");
                            }
                            else
                            {
                                B04RAWLOG("");
                                B04RAWLOG("=================");
                                B04RAWLOG(string.Format("循環次數: {0}", B04AntennaLoopIndex + 1));
                                B04RAWLOG("=================");
                            }

                            // The tag and read counts here are the view model's running totals,
                            // accumulated over all earlier loops.
                            FRAGMENTSUMMARYLOG("===============================================");
                            FRAGMENTSUMMARYLOG("欄位定義: Tag, Antenna1,..,Antenna5(Antenna8)");
                            FRAGMENTSUMMARYLOG(string.Format("標籤張數: {0}", VM.B04TagCount));
                            FRAGMENTSUMMARYLOG(string.Format("標籤讀取次數: {0}", VM.B04TagReadCount));

                            // B04Process now drives the queue; this handler runs again only when a
                            // later loop or the delay timer restarts its timer.
                            B04Process.Start();
                        }

                        return;
                    case 1:
                        B04ProcessItem.Add(CommandStates.B04_ANTENNA01);
                        // int.Parse throws on a run-times value that is not a whole number, and
                        // nothing in this handler catches it.
                        B04AntennaTargetRunTimes.Add(int.Parse(VM.B04Antenna1RunTimes));
                        B04AntennaRunIndex++;
                        // When A1 is selected it is always taken first, since its bit is lowest,
                        // so it never needs a leading comma.
                        ItemRunning += "A1";
                        ItemCount += VM.B04Antenna1RunTimes;
                        break;
                    case 2:
                        B04ProcessItem.Add(CommandStates.B04_ANTENNA02);
                        B04AntennaTargetRunTimes.Add(int.Parse(VM.B04Antenna2RunTimes));
                        B04AntennaRunIndex++;
                        // A comma is added only when the running index exceeds 1, meaning an
                        // earlier antenna was already queued in this pass. This assumes the index
                        // started at 0. Example: A2 and A5 selected give "A2,A5", with their run
                        // counts in the same order.
                        if (B04AntennaRunIndex > 1)
                        {
                            ItemRunning += ",A2";
                            ItemCount += "," + VM.B04Antenna2RunTimes;
                        }
                        else
                        {
                            ItemRunning += "A2";
                            ItemCount += VM.B04Antenna2RunTimes;
                        }
                        break;
                    case 4:
                        B04ProcessItem.Add(CommandStates.B04_ANTENNA03);
                        B04AntennaTargetRunTimes.Add(int.Parse(VM.B04Antenna3RunTimes));
                        B04AntennaRunIndex++;
                        if (B04AntennaRunIndex > 1)
                        {
                            ItemRunning += ",A3";
                            ItemCount += "," + VM.B04Antenna3RunTimes;
                        }
                        else
                        {
                            ItemRunning += "A3";
                            ItemCount += VM.B04Antenna3RunTimes;
                        }
                        break;
                    case 8:
                        B04ProcessItem.Add(CommandStates.B04_ANTENNA04);
                        B04AntennaTargetRunTimes.Add(int.Parse(VM.B04Antenna4RunTimes));
                        B04AntennaRunIndex++;
                        if (B04AntennaRunIndex > 1)
                        {
                            ItemRunning += ",A4";
                            ItemCount += "," + VM.B04Antenna4RunTimes;
                        }
                        else
                        {
                            ItemRunning += "A4";
                            ItemCount += VM.B04Antenna4RunTimes;
                        }
                        break;
                    case 16:
                        B04ProcessItem.Add(CommandStates.B04_ANTENNA05);
                        B04AntennaTargetRunTimes.Add(int.Parse(VM.B04Antenna5RunTimes));
                        B04AntennaRunIndex++;
                        if (B04AntennaRunIndex > 1)
                        {
                            ItemRunning += ",A5";
                            ItemCount += "," + VM.B04Antenna5RunTimes;
                        }
                        else
                        {
                            ItemRunning += "A5";
                            ItemCount += VM.B04Antenna5RunTimes;
                        }
                        break;
                    case 32:
                        B04ProcessItem.Add(CommandStates.B04_ANTENNA06);
                        B04AntennaTargetRunTimes.Add(int.Parse(VM.B04Antenna6RunTimes));
                        B04AntennaRunIndex++;
                        if (B04AntennaRunIndex > 1)
                        {
                            ItemRunning += ",A6";
                            ItemCount += "," + VM.B04Antenna6RunTimes;
                        }
                        else
                        {
                            ItemRunning += "A6";
                            ItemCount += VM.B04Antenna6RunTimes;
                        }
                        break;
                    case 64:
                        B04ProcessItem.Add(CommandStates.B04_ANTENNA07);
                        B04AntennaTargetRunTimes.Add(int.Parse(VM.B04Antenna7RunTimes));
                        B04AntennaRunIndex++;
                        if (B04AntennaRunIndex > 1)
                        {
                            ItemRunning += ",A7";
                            ItemCount += "," + VM.B04Antenna7RunTimes;
                        }
                        else
                        {
                            ItemRunning += "A7";
                            ItemCount += VM.B04Antenna7RunTimes;
                        }
                        break;
                    case 128:
                        B04ProcessItem.Add(CommandStates.B04_ANTENNA08);
                        B04AntennaTargetRunTimes.Add(int.Parse(VM.B04Antenna8RunTimes));
                        B04AntennaRunIndex++;
                        if (B04AntennaRunIndex > 1)
                        {
                            ItemRunning += ",A8";
                            ItemCount += "," + VM.B04Antenna8RunTimes;
                        }
                        else
                        {
                            ItemRunning += "A8";
                            ItemCount += VM.B04Antenna8RunTimes;
                        }
                        break;
                }

            }
        }

        /// <summary>
        /// Finishes a test on the UI thread. After a 500 ms sleep it logs the final tag and read
        /// totals and clears IsOnB04BtnAntennaClick. It then restores the run button text,
        /// re-enables the log and repeat controls, and applies the two control packets through
        /// UIControlStatus. The sleep runs inside Dispatcher.Invoke, so the UI thread is held for
        /// that time.
        /// </summary>
        private void B04AntennaTestEndWork()
        {
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                Thread.Sleep(500);

                B04RAWLOG("");
                B04RAWLOG(string.Format("標籤個數:{0}, 標籤讀取次數:{1}", VM.B04TagCount, VM.B04TagReadCount));
                B04RAWLOG("================= END =========================");

                IsOnB04BtnAntennaClick = false;

                B04AntennaRunButton.Content = Properties.Resources.B04AntennaRun;
                B04AntennaRunRepeatCheckBox.IsEnabled = true;
                B04AntennaRawLogCheckBox.IsEnabled = true;
                B04AntennaSingleSummaryLogCheckBox.IsEnabled = true;
                B04AntennaRunLogButton.IsEnabled = true;

                UIControlStatus(UITempControlPackets, false);
                UIControlStatus(UIControlPackets, true);

            }));
        }

        /// <summary>
        /// Tick handler that drives one queued antenna at a time, in two phases. While
        /// IsB04ChangeAndRun is false, it switches the reader to the head of the queue. Once that
        /// succeeds, later ticks each send one inventory command while no reply is pending, until
        /// the head's target count is met or the run is stopped. Then the head is dropped, and once
        /// the queue is empty the loop counter chooses between another loop, the repeat delay, or
        /// stopping.
        /// </summary>
        private void DoB04ProcessWork(object sender, EventArgs e)
        {
            // The run flag is checked on every tick, so clearing it stops the test at the next
            // tick and runs the end work.
            if (!IsOnB04BtnAntennaClick)
            {
                IsB04ChangeAndRun = false;
                B04Process.Stop();
                B04AntennaTestEndWork();
            }
            else
            {
                if (!IsB04ChangeAndRun)
                {
                    // This call blocks the tick for up to about one second while the switch reply
                    // is awaited.
                    if (!DoB04AntennaChangeWork(B04ProcessItem[0]))
                    {
                        MessageShow("Antenna change error", false);
                        B04Process.Stop();
                        B04AntennaTestEndWork();
                    }
                    else
                    {
                        // Enters the read phase with the run count back at zero for the new
                        // antenna.
                        B04AntennaRunCount = 0;
                        IsB04ChangeAndRun = true;
                        IsB04RepeatRunEnd = false;
                    }
                }
                else
                {
                    // While a reply is still pending, this tick sends nothing and only reaches the
                    // end-of-antenna check below.
                    if (!IsReceiveDataWork)
                    {
                        // Example: a target of 3 gives three sends, counted 1 to 3. The first tick
                        // after the third reply finds 3 not below 3 and ends this antenna.
                        if (B04AntennaRunCount < B04AntennaTargetRunTimes[0])
                        {
                            // A stop during an antenna only marks it finished; the next tick then
                            // sees the cleared run flag and ends the test.
                            if (!IsOnB04BtnAntennaClick)
                            {
                                IsB04RepeatRunEnd = true;
                            }
                            else
                            {
                                // Set before the send, so later ticks skip sending until the flag
                                // is cleared.
                                IsReceiveDataWork = true;

                                B04AntennaRunCount++;

                                // B04DisplayStatisticsMsg uses DoProcess to pick the antenna
                                // column for tags read from this command.
                                DoProcess = B04ProcessItem[0];

                                switch (B04ProcessItem[0])
                                {
                                    // The status line shows the 1-based loop number and this
                                    // antenna's send count, for example "Loop2, Antenna03...4".
                                    case CommandStates.B04_ANTENNA01: MessageShow(string.Format("Loop{0}, Antenna01...{1}", B04AntennaLoopIndex + 1, B04AntennaRunCount), false); break;
                                    case CommandStates.B04_ANTENNA02: MessageShow(string.Format("Loop{0}, Antenna02...{1}", B04AntennaLoopIndex + 1, B04AntennaRunCount), false); break;
                                    case CommandStates.B04_ANTENNA03: MessageShow(string.Format("Loop{0}, Antenna03...{1}", B04AntennaLoopIndex + 1, B04AntennaRunCount), false); break;
                                    case CommandStates.B04_ANTENNA04: MessageShow(string.Format("Loop{0}, Antenna04...{1}", B04AntennaLoopIndex + 1, B04AntennaRunCount), false); break;
                                    case CommandStates.B04_ANTENNA05: MessageShow(string.Format("Loop{0}, Antenna05...{1}", B04AntennaLoopIndex + 1, B04AntennaRunCount), false); break;
                                    case CommandStates.B04_ANTENNA06: MessageShow(string.Format("Loop{0}, Antenna06...{1}", B04AntennaLoopIndex + 1, B04AntennaRunCount), false); break;
                                    case CommandStates.B04_ANTENNA07: MessageShow(string.Format("Loop{0}, Antenna07...{1}", B04AntennaLoopIndex + 1, B04AntennaRunCount), false); break;
                                    case CommandStates.B04_ANTENNA08: MessageShow(string.Format("Loop{0}, Antenna08...{1}", B04AntennaLoopIndex + 1, B04AntennaRunCount), false); break;
                                }

                                try
                                {
                                    byte[] package;

                                    // With group read ticked, Command_UR is sent with the preset
                                    // memory bank, address and length; otherwise Command_U is
                                    // sent. In both forms the slot Q value is passed only when its
                                    // box is ticked; otherwise null or the no-argument overload is
                                    // used.
                                    if (VM.B04GroupReadCtrlCheckBoxIsChecked)
                                    {
                                        if (VM.B04GroupUSlotQCheckBoxIsChecked)
                                            package = ReaderService.Command_UR(VM.B04GroupUSlotQComboBox.Tag, VM.B04GroupPreSetReadMemBank.Tag, VM.B04GroupPreSetReadAddress, VM.B04GroupPreSetReadLength);
                                        else
                                            package = ReaderService.Command_UR(null, VM.B04GroupPreSetReadMemBank.Tag, VM.B04GroupPreSetReadAddress, VM.B04GroupPreSetReadLength);
                                    }
                                    else
                                    {
                                        if (VM.B04GroupUSlotQCheckBoxIsChecked)
                                            package = ReaderService.Command_U(VM.B04GroupUSlotQComboBox.Tag);
                                        else
                                            package = ReaderService.Command_U();
                                    }

                                    B04RAWLOG("[TX]" + Format.ShowCRLF(Format.BytesToString(package)));

                                    switch (_ConnectType)
                                    {
                                        case ReaderService.ConnectType.NONE:

                                            break;
                                        case ReaderService.ConnectType.COM:
                                            _ICOM.Send(package);
                                            break;
                                        case ReaderService.ConnectType.USB:
                                            _IUSB.Send(package);
                                            break;
                                        case ReaderService.ConnectType.NET:
                                            _INet.Send(package);
                                            break;
                                    }
                                }
                                catch (Exception err)
                                {
                                    // A failed send clears the pending flag and ends this antenna,
                                    // so the queue keeps moving.
                                    MessageShow(err.Message, true);
                                    IsReceiveDataWork = false;
                                    IsB04RepeatRunEnd = true;
                                }
                            }
                        }
                        else
                        {
                            IsB04RepeatRunEnd = true;
                        }
                    }

                    // End of the head antenna. DoOldProcess keeps it so the next new row in
                    // B04DisplayStatisticsMsg shows 0 for that antenna, and both lists drop their
                    // first entry together.
                    if (IsB04RepeatRunEnd)
                    {
                        IsB04ChangeAndRun = false;

                        DoOldProcess = B04ProcessItem[0];

                        B04ProcessItem.RemoveAt(0);
                        B04AntennaTargetRunTimes.RemoveAt(0);

                        // The run index reaching 0 means every queued antenna of this loop is
                        // done.
                        if (--B04AntennaRunIndex == 0)
                        {
                            MessageShow(string.Empty, false);

                            // The loop index is 0-based and compared after it is incremented.
                            // Example: with loop times 3, the run finishes when the index goes
                            // from 2 to 3. A loop-times value that is not a whole number makes
                            // int.Parse throw here.
                            if (++B04AntennaLoopIndex == int.Parse(VM.B04AntennaLoopTimes))
                            {
                                // Repeat mode resets the loop index and hands over to the delay
                                // timer instead of stopping.
                                if (VM.B04AntennaRunRepeatCheckBoxIsChecked)
                                {
                                    B04AntennaLoopIndex = 0;
                                    B04Process.Stop();

                                    B04RAWLOG("=========== DELAY ===================");
                                    B04RAWLOG(string.Format("Delay:{0}", VM.B04AntennaLoopDelayTime));
                                    B04RAWLOG("=====================================");

                                    B04AntennaDelayTimesIdx = 0;
                                    B04ProcessDelay.Start();
                                }
                                else
                                {
                                    // Without repeat, only the run flag is cleared here; the next
                                    // B04Process tick does the end work.
                                    IsOnB04BtnAntennaClick = false;
                                }
                            }
                            else
                            {
                                // More loops remain: the saved selection mask is copied back so
                                // TestItemCheck can consume it again, and the start timer rebuilds
                                // the queue.
                                B04Process.Stop();
                                B04AntennaItemsTemp = B04AntennaItems;
                                B04AntennaTestStart.Start();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Tick handler for the pause between repeated runs. It counts ticks and shows the count
        /// divided by 10 as seconds; for example, a count of 25 shows "Delay: 2.5s". A cleared run
        /// flag ends the test at once. Reaching B04AntennaDelayTimes restores the selection mask
        /// and starts the next round through the start timer, as a normal next loop does.
        /// </summary>
        private void DoB04ProcessDelayWork(object sender, EventArgs e)
        {
            B04AntennaDelayTimesIdx++;

            MessageShow(string.Format("Delay: {0:0.0}s", B04AntennaDelayTimesIdx / 10.0f), false);

            if (!IsOnB04BtnAntennaClick)
            {
                B04ProcessDelay.Stop();
                B04AntennaTestEndWork();
            }
            else if (B04AntennaDelayTimesIdx == B04AntennaDelayTimes)
            {
                // The counter rises by exactly one per tick from 0, so the equality test is
                // reached when B04AntennaDelayTimes is positive.
                B04ProcessDelay.Stop();
                B04AntennaItemsTemp = B04AntennaItems;
                B04AntennaTestStart.Start();
            }
        }

        /// <summary>
        /// Sets the antenna layout from the radio button's Tag, which must be an integer string or
        /// Convert.ToInt32 throws. Type 1 unticks A6..A8, hides their check boxes, and collapses
        /// their run-time boxes and list columns. Any other type shows all of these again.
        /// </summary>
        private void OnB04RadioButtonAntennaTypeChecked(object sender, RoutedEventArgs e)
        {
            RadioButton mRadioButton;

            if ((mRadioButton = sender as RadioButton) == null)
                return;

            B04AntennaType = Convert.ToInt32(mRadioButton.Tag.ToString());

            if (B04AntennaType == 1)
            {
                VM.B04CheckBoxASW6IsChecked = false;
                VM.B04CheckBoxASW7IsChecked = false;
                VM.B04CheckBoxASW8IsChecked = false;

                // Hidden keeps the check boxes' layout space, while the run-time boxes and list
                // columns below are Collapsed and give up theirs.
                VM.B04CheckBoxASW6Visibility = Visibility.Hidden;
                VM.B04CheckBoxASW7Visibility = Visibility.Hidden;
                VM.B04CheckBoxASW8Visibility = Visibility.Hidden;

                VM.B04Antenna6RunTimesVisibility = Visibility.Collapsed;
                VM.B04Antenna7RunTimesVisibility = Visibility.Collapsed;
                VM.B04Antenna8RunTimesVisibility = Visibility.Collapsed;

                VM.B04ListViewA6Visibility = Visibility.Collapsed;
                VM.B04ListViewA7Visibility = Visibility.Collapsed;
                VM.B04ListViewA8Visibility = Visibility.Collapsed;
            }
            else
            {
                // Showing A6..A8 again does not tick them; an earlier switch to type 1 leaves them
                // unticked.
                VM.B04CheckBoxASW6Visibility = Visibility.Visible;
                VM.B04CheckBoxASW7Visibility = Visibility.Visible;
                VM.B04CheckBoxASW8Visibility = Visibility.Visible;

                VM.B04Antenna6RunTimesVisibility = Visibility.Visible;
                VM.B04Antenna7RunTimesVisibility = Visibility.Visible;
                VM.B04Antenna8RunTimesVisibility = Visibility.Visible;

                VM.B04ListViewA6Visibility = Visibility.Visible;
                VM.B04ListViewA7Visibility = Visibility.Visible;
                VM.B04ListViewA8Visibility = Visibility.Visible;
            }
        }
    }
}
