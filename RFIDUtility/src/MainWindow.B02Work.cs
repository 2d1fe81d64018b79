/*
 * Runs the reader command sequences for the B02 tab. Each method can send a Select (T) through
 * DoB02SelectWork and an Access (P) password, then sends the read chosen by DoScanProcess: U or
 * UR, with or without slot Q, or Q or QR. It then polls IsReceiveDataWork until that flag turns
 * false or a tick budget runs out. The repeating methods loop while IsB02ThreadRunCtrl is true,
 * and the Single methods make one pass and clear IsRunning on every return. U waits restart their
 * budget whenever IsReceiveSubDataWork is raised and give up after about 3 seconds of silence,
 * while P and Q waits allow a fixed 2048 ms counted from the send.
 */
using log4net;
using Microsoft.Win32;
using RFID.Service;
using RFID.Utility.VM;
using System.Diagnostics.CodeAnalysis;
using System.IO.Ports;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace RFID.Utility
{
    /// <summary>
    /// MainWindow.xaml 的互動邏輯
    /// </summary>
    public partial class MainWindow : Window
    {
        #region 進程
        /// <summary>
        /// Repeats Select and then U or UR while IsB02ThreadRunCtrl holds, re-sending T at the
        /// start of every pass so the selection goes out again before each read. A Select failure
        /// returns with the U controls and caption restored. A U timeout clears IsB02ThreadRunCtrl,
        /// so the outer while ends after the inner break.
        /// </summary>
        private void DoB02PreSelectURWork()
        {
            // delay counts poll ticks for the current wait. OperationState records whether the
            // read command was sent, and it is also false for a DoScanProcess value that matches
            // no case.
            int delay = 0;
            bool OperationState = false;
            while (IsB02ThreadRunCtrl)
            {
                // On false the method returns at once. IsB02Repeat is cleared and the two control
                // groups and the U caption are reset, but IsB02ThreadRunCtrl is not changed on
                // this path.
                if (!DoB02SelectWork(CommandStates.B02_T))
                {
                    IsB02Repeat = false;
                    UIControlStatus(UITempControlPackets, false);
                    UIControlStatus(UIControlPackets, true);
                    // Captions and messages use the English text only when Culture.IetfLanguageTag
                    // is exactly "en-US", and the Chinese text for any other tag.
                    this.VM.B02GroupUButton = Culture.IetfLanguageTag == "en-US" ? "Multi(U)" : "讀取(U)";
                    MessageShow(Culture.IetfLanguageTag == "en-US" ? "Select(T) command timeout(2048ms) or parameter error." : "Select(T)指令超時(2048ms)或參數錯誤。", true);
                    return;
                }

                // DoScanProcess picks the read variant. The SLOTQ cases pass the slot Q combo
                // value. The plain cases pass null to Command_UR or call Command_U with no
                // argument.
                switch (DoScanProcess)
                {
                    case CommandStates.B02_UR_SLOTQ:
                        OperationState = DoB02SendWork(ReaderService.Command_UR(this.VM.B02GroupUSlotQComboBox.Tag, this.VM.B02GroupPreSetReadMemBank.Tag, this.VM.B02GroupPreSetReadAddress, this.VM.B02GroupPreSetReadLength), CommandStates.B02_UR_SLOTQ);
                        break;

                    case CommandStates.B02_UR:
                        OperationState = DoB02SendWork(ReaderService.Command_UR(null, this.VM.B02GroupPreSetReadMemBank.Tag, this.VM.B02GroupPreSetReadAddress, this.VM.B02GroupPreSetReadLength), CommandStates.B02_UR);
                        break;

                    case CommandStates.B02_U_SLOTQ:
                        OperationState = DoB02SendWork(ReaderService.Command_U(this.VM.B02GroupUSlotQComboBox.Tag), CommandStates.B02_U_SLOTQ);
                        break;

                    case CommandStates.B02_U:
                        OperationState = DoB02SendWork(ReaderService.Command_U(), CommandStates.B02_U);
                        break;

                    // Any other state sends nothing. With OperationState false the wait below is
                    // skipped and the while starts its next pass at once, sending T again.
                    default:
                        OperationState = false;
                        break;
                }

                // A wait happens only when DoB02SendWork reported that the read command went out.
                if (OperationState)
                {
                    delay = 0;
                    // Polls every 10 ms while IsReceiveDataWork stays true. Each raised
                    // IsReceiveSubDataWork is consumed and resets the counter, so the limit
                    // measures silence since the last reception rather than total time: 300 ticks
                    // x 10 ms = about 3 s.
                    while (IsReceiveDataWork)
                    {
                        Thread.Sleep(10);
                        if (IsReceiveSubDataWork)
                        {
                            delay = 0;
                            IsReceiveSubDataWork = false;
                        }
                        delay++;
                        // Example: receptions at ticks 120 and 250 each reset the count to 0, so
                        // the timeout fires 300 ticks after the last one instead of at tick 300 of
                        // the wait.
                        if (delay >= 300)
                        {
                            // Clearing IsB02ThreadRunCtrl makes this the last pass of the outer
                            // loop. Clearing IsReceiveDataWork ends the state this wait was
                            // polling, and the UI reset matches the Select failure path above.
                            IsB02ThreadRunCtrl = false;
                            IsReceiveDataWork = false;
                            IsB02Repeat = false;
                            UIControlStatus(UITempControlPackets, false);
                            UIControlStatus(UIControlPackets, true);
                            this.VM.B02GroupUButton = Culture.IetfLanguageTag == "en-US" ? "Multi(U)" : "讀取(U)";
                            MessageShow(Culture.IetfLanguageTag == "en-US" ? "Multi(U) command timeout(the last reception command interval is more than 3 seconds) and break process." : "Multi(U)超時(最後接收的U指令起，間隔超過3秒)，執行中斷。", true);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Repeats Access (P) and then U or UR while IsB02ThreadRunCtrl holds, so the password is
        /// sent again on every pass. Only a U timeout stops this loop.
        /// </summary>
        private void DoB02PreAccessURWork()
        {
            int delay = 0;
            bool OperationState = false;
            while (IsB02ThreadRunCtrl)
            {
                // Zeroed before the P wait so it gets the full 512 ticks. Without this, a previous
                // U wait that ended at tick 120 would leave only 392 ticks for P.
                delay = 0;
                // The result of Format.MakesUpZero with width 8 is written back into
                // B02GroupPreSetAccessPassword before Command_P builds the command, so the field
                // holds exactly the value that was sent.
                this.VM.B02GroupPreSetAccessPassword = Format.MakesUpZero(this.VM.B02GroupPreSetAccessPassword, 8);
                if (DoB02SendWork(ReaderService.Command_P(this.VM.B02GroupPreSetAccessPassword), CommandStates.B02_P))
                {
                    // The P wait does not look at IsReceiveSubDataWork. That makes 512 ticks x 4
                    // ms = 2048 ms counted from the send, which matches the timeout text.
                    while (IsReceiveDataWork)
                    {
                        Thread.Sleep(4);
                        delay++;
                        if (delay >= 512)
                        {
                            // A P timeout here only drops the pending wait and reports it. The
                            // loop flags and controls stay as they are, and the pass goes on to
                            // the read.
                            IsReceiveDataWork = false;
                            MessageShow(Culture.IetfLanguageTag == "en-US" ? "Access(P) command timeout(2048ms)." : "Access(P)指令超時(2048ms)", true);
                            break;
                        }
                    }
                }

                // The read goes out whether P succeeded, timed out, or could not be sent, because
                // none of those cases leaves this pass early.
                switch (DoScanProcess)
                {
                    case CommandStates.B02_UR_SLOTQ:
                        OperationState = DoB02SendWork(ReaderService.Command_UR(this.VM.B02GroupUSlotQComboBox.Tag, this.VM.B02GroupPreSetReadMemBank.Tag, this.VM.B02GroupPreSetReadAddress, this.VM.B02GroupPreSetReadLength), CommandStates.B02_UR_SLOTQ);
                        break;

                    case CommandStates.B02_UR:
                        OperationState = DoB02SendWork(ReaderService.Command_UR(null, this.VM.B02GroupPreSetReadMemBank.Tag, this.VM.B02GroupPreSetReadAddress, this.VM.B02GroupPreSetReadLength), CommandStates.B02_UR);
                        break;

                    case CommandStates.B02_U_SLOTQ:
                        OperationState = DoB02SendWork(ReaderService.Command_U(this.VM.B02GroupUSlotQComboBox.Tag), CommandStates.B02_U_SLOTQ);
                        break;

                    case CommandStates.B02_U:
                        OperationState = DoB02SendWork(ReaderService.Command_U(), CommandStates.B02_U);
                        break;

                    default:
                        OperationState = false;
                        break;
                }

                if (OperationState)
                {
                    delay = 0;
                    while (IsReceiveDataWork)
                    {
                        // Same 10 ms x 300 silence rule as the Select loop: any reception restarts
                        // the 3 s window.
                        Thread.Sleep(10);
                        if (IsReceiveSubDataWork)
                        {
                            delay = 0;
                            IsReceiveSubDataWork = false;
                        }
                        delay++;
                        if (delay >= 300)
                        {
                            IsB02ThreadRunCtrl = false;
                            IsReceiveDataWork = false;
                            IsB02Repeat = false;
                            UIControlStatus(UITempControlPackets, false);
                            UIControlStatus(UIControlPackets, true);
                            this.VM.B02GroupUButton = Culture.IetfLanguageTag == "en-US" ? "Multi(U)" : "讀取(U)";
                            MessageShow(Culture.IetfLanguageTag == "en-US" ? "Multi(U) command timeout(the last reception command interval is more than 3 seconds) and break process." : "Multi(U)超時(最後接收的U指令起，間隔超過3秒)，執行中斷。", true);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Repeats the read alone, with no Select or Access step. Its wait polls every 4 ms against
        /// a limit of 750 ticks, which gives the same 3000 ms of silence as the 10 ms x 300 loops
        /// but checks the flag more often.
        /// </summary>
        private void DoB02URWork()
        {
            int delay = 0;
            bool OperationState = false;
            while (IsB02ThreadRunCtrl)
            {
                switch (DoScanProcess)
                {
                    case CommandStates.B02_UR_SLOTQ:
                        OperationState = DoB02SendWork(ReaderService.Command_UR(this.VM.B02GroupUSlotQComboBox.Tag, this.VM.B02GroupPreSetReadMemBank.Tag, this.VM.B02GroupPreSetReadAddress, this.VM.B02GroupPreSetReadLength), CommandStates.B02_UR_SLOTQ);
                        break;

                    case CommandStates.B02_UR:
                        OperationState = DoB02SendWork(ReaderService.Command_UR(null, this.VM.B02GroupPreSetReadMemBank.Tag, this.VM.B02GroupPreSetReadAddress, this.VM.B02GroupPreSetReadLength), CommandStates.B02_UR);
                        break;

                    case CommandStates.B02_U_SLOTQ:
                        OperationState = DoB02SendWork(ReaderService.Command_U(this.VM.B02GroupUSlotQComboBox.Tag), CommandStates.B02_U_SLOTQ);
                        break;

                    case CommandStates.B02_U:
                        OperationState = DoB02SendWork(ReaderService.Command_U(), CommandStates.B02_U);
                        break;

                    default:
                        OperationState = false;
                        break;
                }

                if (OperationState)
                {
                    delay = 0;
                    while (IsReceiveDataWork)
                    {
                        Thread.Sleep(4);
                        if (IsReceiveSubDataWork)
                        {
                            delay = 0;
                            IsReceiveSubDataWork = false;
                        }
                        delay++;
                        // 750 x 4 ms = 3000 ms since the last IsReceiveSubDataWork. For example, a
                        // reception at tick 700 restarts the count at 0, and the timeout then
                        // needs another 750 quiet ticks.
                        if (delay >= 750)
                        {
                            IsB02ThreadRunCtrl = false;
                            IsReceiveDataWork = false;
                            IsB02Repeat = false;
                            UIControlStatus(UITempControlPackets, false);
                            UIControlStatus(UIControlPackets, true);
                            this.VM.B02GroupUButton = Culture.IetfLanguageTag == "en-US" ? "Multi(U)" : "讀取(U)";
                            MessageShow(Culture.IetfLanguageTag == "en-US" ? "Multi(U) command timeout(the last reception command interval is more than 3 seconds) and break process." : "Multi(U)超時(最後接收的U指令起，間隔超過3秒)，執行中斷。", true);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Makes one pass of T, then P, then U or UR, and sets IsRunning false on every return.
        /// Unlike the repeating access loop, a P timeout here ends the method instead of moving on
        /// to the read.
        /// </summary>
        private void DoB02SinglePreSelectAccessURWork()
        {
            int delay = 0;
            bool OperationState = false;

            // A Select failure only shows the message and releases IsRunning. The controls,
            // captions and repeat flags are left untouched on this path.
            if (!DoB02SelectWork(CommandStates.B02_T))
            {
                MessageShow(Culture.IetfLanguageTag == "en-US" ? "Select(T) command timeout(2048ms) or parameter error." : "Select(T)指令超時(2048ms)或參數錯誤。", true);
                IsRunning = false;
                return;
            }

            delay = 0;
            this.VM.B02GroupPreSetAccessPassword = Format.MakesUpZero(this.VM.B02GroupPreSetAccessPassword, 8);
            // If Command_P cannot be sent, the P wait is skipped and the read is still sent below.
            if (DoB02SendWork(ReaderService.Command_P(this.VM.B02GroupPreSetAccessPassword), CommandStates.B02_P))
            {
                while (IsReceiveDataWork)
                {
                    Thread.Sleep(4);
                    delay++;
                    if (delay >= 512)
                    {
                        IsReceiveDataWork = false;
                        MessageShow(Culture.IetfLanguageTag == "en-US" ? "Access(P) command timeout(2048ms)." : "Access(P)指令超時(2048ms)", true);
                        IsRunning = false;
                        return;
                    }
                }
            }

            switch (DoScanProcess)
            {
                case CommandStates.B02_UR_SLOTQ:
                    OperationState = DoB02SendWork(ReaderService.Command_UR(this.VM.B02GroupUSlotQComboBox.Tag, this.VM.B02GroupPreSetReadMemBank.Tag, this.VM.B02GroupPreSetReadAddress, this.VM.B02GroupPreSetReadLength), CommandStates.B02_UR_SLOTQ);
                    break;

                case CommandStates.B02_UR:
                    OperationState = DoB02SendWork(ReaderService.Command_UR(null, this.VM.B02GroupPreSetReadMemBank.Tag, this.VM.B02GroupPreSetReadAddress, this.VM.B02GroupPreSetReadLength), CommandStates.B02_UR);
                    break;

                case CommandStates.B02_U_SLOTQ:
                    OperationState = DoB02SendWork(ReaderService.Command_U(this.VM.B02GroupUSlotQComboBox.Tag), CommandStates.B02_U_SLOTQ);
                    break;

                case CommandStates.B02_U:
                    OperationState = DoB02SendWork(ReaderService.Command_U(), CommandStates.B02_U);
                    break;

                default:
                    OperationState = false;
                    break;
            }

            if (OperationState)
            {
                delay = 0;
                while (IsReceiveDataWork)
                {
                    Thread.Sleep(10);
                    if (IsReceiveSubDataWork)
                    {
                        delay = 0;
                        IsReceiveSubDataWork = false;
                    }
                    delay++;
                    // Even in this single pass, a U timeout clears IsB02ThreadRunCtrl and
                    // IsB02Repeat and restores both control groups and the U caption before
                    // IsRunning is cleared below.
                    if (delay >= 300)
                    {
                        IsB02ThreadRunCtrl = false;
                        IsReceiveDataWork = false;
                        IsB02Repeat = false;
                        UIControlStatus(UITempControlPackets, false);
                        UIControlStatus(UIControlPackets, true);
                        this.VM.B02GroupUButton = Culture.IetfLanguageTag == "en-US" ? "Multi(U)" : "讀取(U)";
                        MessageShow(Culture.IetfLanguageTag == "en-US" ? "Multi(U) command timeout(the last reception command interval is more than 3 seconds) and break process." : "Multi(U)超時(最後接收的U指令起，間隔超過3秒)，執行中斷。", true);
                        break;
                    }
                }
            }

            // Reached after a successful read, after a send that failed or matched no state, and
            // after a U timeout, so IsRunning is released on all of these paths.
            IsRunning = false;
        }

        /// <summary>
        /// Makes one pass of T followed by U or UR, with no Access step. A Select failure returns
        /// with IsRunning cleared, and the read uses the same 3 s silence timeout as the other U
        /// waits.
        /// </summary>
        private void DoB02SinglePreSelectURWork()
        {
            int delay = 0;
            bool OperationState = false;

            if (!DoB02SelectWork(CommandStates.B02_T))
            {
                MessageShow(Culture.IetfLanguageTag == "en-US" ? "Select(T) command timeout(2048ms) or parameter error." : "Select(T)指令超時(2048ms)或參數錯誤。", true);
                IsRunning = false;
                return;
            }

            switch (DoScanProcess)
            {
                case CommandStates.B02_UR_SLOTQ:
                    OperationState = DoB02SendWork(ReaderService.Command_UR(this.VM.B02GroupUSlotQComboBox.Tag, this.VM.B02GroupPreSetReadMemBank.Tag, this.VM.B02GroupPreSetReadAddress, this.VM.B02GroupPreSetReadLength), CommandStates.B02_UR_SLOTQ);
                    break;

                case CommandStates.B02_UR:
                    OperationState = DoB02SendWork(ReaderService.Command_UR(null, this.VM.B02GroupPreSetReadMemBank.Tag, this.VM.B02GroupPreSetReadAddress, this.VM.B02GroupPreSetReadLength), CommandStates.B02_UR);
                    break;

                case CommandStates.B02_U_SLOTQ:
                    OperationState = DoB02SendWork(ReaderService.Command_U(this.VM.B02GroupUSlotQComboBox.Tag), CommandStates.B02_U_SLOTQ);
                    break;

                case CommandStates.B02_U:
                    OperationState = DoB02SendWork(ReaderService.Command_U(), CommandStates.B02_U);
                    break;

                default:
                    OperationState = false;
                    break;
            }

            if (OperationState)
            {
                delay = 0;
                while (IsReceiveDataWork)
                {
                    Thread.Sleep(10);
                    if (IsReceiveSubDataWork)
                    {
                        delay = 0;
                        IsReceiveSubDataWork = false;
                    }
                    delay++;
                    if (delay >= 300)
                    {
                        IsB02ThreadRunCtrl = false;
                        IsReceiveDataWork = false;
                        IsB02Repeat = false;
                        UIControlStatus(UITempControlPackets, false);
                        UIControlStatus(UIControlPackets, true);
                        this.VM.B02GroupUButton = Culture.IetfLanguageTag == "en-US" ? "Multi(U)" : "讀取(U)";
                        MessageShow(Culture.IetfLanguageTag == "en-US" ? "Multi(U) command timeout(the last reception command interval is more than 3 seconds) and break process." : "Multi(U)超時(最後接收的U指令起，間隔超過3秒)，執行中斷。", true);
                        break;
                    }
                }
            }

            IsRunning = false;
        }

        /// <summary>
        /// Makes one pass of P and then U or UR, with no Select. A P timeout returns with IsRunning
        /// cleared, as its "stop process" text says. A failed P send skips the P wait but still
        /// sends the read.
        /// </summary>
        private void DoB02SinglePreAccessURWork()
        {
            int delay = 0;
            bool OperationState = false;

            delay = 0;
            this.VM.B02GroupPreSetAccessPassword = Format.MakesUpZero(this.VM.B02GroupPreSetAccessPassword, 8);
            if (DoB02SendWork(ReaderService.Command_P(this.VM.B02GroupPreSetAccessPassword), CommandStates.B02_P))
            {
                while (IsReceiveDataWork)
                {
                    Thread.Sleep(4);
                    delay++;
                    if (delay >= 512)
                    {
                        IsReceiveDataWork = false;
                        MessageShow(Culture.IetfLanguageTag == "en-US" ? "Access(P) command timeout(2048ms) and stop process." : "Access(P)指令超時(2048ms)，執行結束。", true);
                        IsRunning = false;
                        return;
                    }
                }
            }

            switch (DoScanProcess)
            {
                case CommandStates.B02_UR_SLOTQ:
                    OperationState = DoB02SendWork(ReaderService.Command_UR(this.VM.B02GroupUSlotQComboBox.Tag, this.VM.B02GroupPreSetReadMemBank.Tag, this.VM.B02GroupPreSetReadAddress, this.VM.B02GroupPreSetReadLength), CommandStates.B02_UR_SLOTQ);
                    break;

                case CommandStates.B02_UR:
                    OperationState = DoB02SendWork(ReaderService.Command_UR(null, this.VM.B02GroupPreSetReadMemBank.Tag, this.VM.B02GroupPreSetReadAddress, this.VM.B02GroupPreSetReadLength), CommandStates.B02_UR);
                    break;

                case CommandStates.B02_U_SLOTQ:
                    OperationState = DoB02SendWork(ReaderService.Command_U(this.VM.B02GroupUSlotQComboBox.Tag), CommandStates.B02_U_SLOTQ);
                    break;

                case CommandStates.B02_U:
                    OperationState = DoB02SendWork(ReaderService.Command_U(), CommandStates.B02_U);
                    break;

                default:
                    OperationState = false;
                    break;
            }

            if (OperationState)
            {
                delay = 0;
                while (IsReceiveDataWork)
                {
                    Thread.Sleep(10);
                    if (IsReceiveSubDataWork)
                    {
                        delay = 0;
                        IsReceiveSubDataWork = false;
                    }
                    delay++;
                    if (delay >= 300)
                    {
                        IsB02ThreadRunCtrl = false;
                        IsReceiveDataWork = false;
                        IsB02Repeat = false;
                        UIControlStatus(UITempControlPackets, false);
                        UIControlStatus(UIControlPackets, true);
                        this.VM.B02GroupUButton = Culture.IetfLanguageTag == "en-US" ? "Multi(U)" : "讀取(U)";
                        MessageShow(Culture.IetfLanguageTag == "en-US" ? "Multi(U) command timeout(the last reception command interval is more than 3 seconds) and break process." : "Multi(U)超時(最後接收的U指令起，間隔超過3秒)，執行中斷。", true);
                        break;
                    }
                }
            }

            IsRunning = false;
        }

        /// <summary>
        /// Sends the chosen U or UR read once, with no T or P, waits under the 3 s silence rule,
        /// and then clears IsRunning.
        /// </summary>
        private void DoB02SingleURWork()
        {
            int delay = 0;
            bool OperationState = false;

            switch (DoScanProcess)
            {
                case CommandStates.B02_UR_SLOTQ:
                    OperationState = DoB02SendWork(ReaderService.Command_UR(this.VM.B02GroupUSlotQComboBox.Tag, this.VM.B02GroupPreSetReadMemBank.Tag, this.VM.B02GroupPreSetReadAddress, this.VM.B02GroupPreSetReadLength), CommandStates.B02_UR_SLOTQ);
                    break;

                case CommandStates.B02_UR:
                    OperationState = DoB02SendWork(ReaderService.Command_UR(null, this.VM.B02GroupPreSetReadMemBank.Tag, this.VM.B02GroupPreSetReadAddress, this.VM.B02GroupPreSetReadLength), CommandStates.B02_UR);
                    break;

                case CommandStates.B02_U_SLOTQ:
                    OperationState = DoB02SendWork(ReaderService.Command_U(this.VM.B02GroupUSlotQComboBox.Tag), CommandStates.B02_U_SLOTQ);
                    break;

                case CommandStates.B02_U:
                    OperationState = DoB02SendWork(ReaderService.Command_U(), CommandStates.B02_U);
                    break;

                default:
                    OperationState = false;
                    break;
            }

            if (OperationState)
            {
                delay = 0;
                while (IsReceiveDataWork)
                {
                    Thread.Sleep(10);
                    if (IsReceiveSubDataWork)
                    {
                        delay = 0;
                        IsReceiveSubDataWork = false;
                    }
                    delay++;
                    if (delay >= 300)
                    {
                        IsB02ThreadRunCtrl = false;
                        IsB02Repeat = false;
                        IsReceiveDataWork = false;
                        UIControlStatus(UITempControlPackets, false);
                        UIControlStatus(UIControlPackets, true);
                        this.VM.B02GroupUButton = Culture.IetfLanguageTag == "en-US" ? "Multi(U)" : "讀取(U)";
                        MessageShow(Culture.IetfLanguageTag == "en-US" ? "Multi(U) command timeout(the last reception command interval is more than 3 seconds) and break process." : "Multi(U)超時(最後接收的U指令起，間隔超過3秒)，執行中斷。", true);
                        break;
                    }
                }
            }

            IsRunning = false;
        }

        /// <summary>
        /// Repeats T, then P, then Q or QR while IsB02ThreadRunCtrl holds. Unlike the U access
        /// loop, a P timeout here ends the whole run: it clears IsB02Repeat, restores the controls
        /// and the Q caption, and returns without changing IsB02ThreadRunCtrl.
        /// </summary>
        private void DoB02PreSelectAccessQRWork()
        {
            int delay = 0;
            bool OperationState = false;
            while (IsB02ThreadRunCtrl)
            {
                if (!DoB02SelectWork(CommandStates.B02_T))
                {
                    IsB02Repeat = false;
                    UIControlStatus(UITempControlPackets, false);
                    UIControlStatus(UIControlPackets, true);
                    // Q flows restore B02GroupQButton, not the U caption.
                    this.VM.B02GroupQButton = Culture.IetfLanguageTag == "en-US" ? "EPC(Q)" : "讀取(Q)";
                    MessageShow(Culture.IetfLanguageTag == "en-US" ? "Select(T) command timeout(2048ms) or parameter error." : "Select(T)指令超時(2048ms)或參數錯誤。", true);
                    return;
                }

                // Reset so the P wait gets its full 512 ticks, whatever count the previous Q wait
                // reached.
                delay = 0;
                this.VM.B02GroupPreSetAccessPassword = Format.MakesUpZero(this.VM.B02GroupPreSetAccessPassword, 8);
                if (DoB02SendWork(ReaderService.Command_P(this.VM.B02GroupPreSetAccessPassword), CommandStates.B02_P))
                {
                    while (IsReceiveDataWork)
                    {
                        Thread.Sleep(4);
                        delay++;
                        if (delay >= 512)
                        {
                            IsReceiveDataWork = false;
                            MessageShow(Culture.IetfLanguageTag == "en-US" ? "Access(P) command timeout(2048ms)." : "Access(P)指令超時(2048ms)", true);
                            IsB02Repeat = false;
                            UIControlStatus(UITempControlPackets, false);
                            UIControlStatus(UIControlPackets, true);
                            this.VM.B02GroupQButton = Culture.IetfLanguageTag == "en-US" ? "EPC(Q)" : "讀取(Q)";
                            return;
                        }
                    }
                }

                // Only B02_QR and B02_Q send anything here. Any U state falls into default, so no
                // read is sent and the pass repeats straight away.
                switch (DoScanProcess)
                {
                    case CommandStates.B02_QR:
                        // QR takes the preset memory bank tag, address and length, and Q takes no
                        // arguments.
                        OperationState = DoB02SendWork(ReaderService.Command_QR(this.VM.B02GroupPreSetReadMemBank.Tag, this.VM.B02GroupPreSetReadAddress, this.VM.B02GroupPreSetReadLength), CommandStates.B02_QR);
                        break;

                    case CommandStates.B02_Q:
                        OperationState = DoB02SendWork(ReaderService.Command_Q(), CommandStates.B02_Q);
                        break;

                    default:
                        OperationState = false;
                        break;
                }

                if (OperationState)
                {
                    delay = 0;
                    // The Q wait ignores IsReceiveSubDataWork, so its 512 ticks x 4 ms = 2048 ms
                    // run from the send. Responses that keep arriving past that point still trip
                    // the timeout.
                    while (IsReceiveDataWork)
                    {
                        Thread.Sleep(4);
                        delay++;
                        if (delay >= 512)
                        {
                            // A Q timeout stops the repeating run the same way a U timeout does,
                            // but it resets the Q caption and uses the EPC(Q) message.
                            IsB02ThreadRunCtrl = false;
                            IsReceiveDataWork = false;
                            IsB02Repeat = false;
                            UIControlStatus(UITempControlPackets, false);
                            UIControlStatus(UIControlPackets, true);
                            this.VM.B02GroupQButton = Culture.IetfLanguageTag == "en-US" ? "EPC(Q)" : "讀取(Q)";
                            MessageShow(Culture.IetfLanguageTag == "en-US" ? "EPC(Q) command timeout(2048ms)." : "EPC(Q)指令超時(2048ms)", true);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Repeats T and then Q or QR, with no Access step. A Select failure returns with the Q
        /// controls reset, and a Q timeout ends the loop after the fixed 2048 ms wait.
        /// </summary>
        private void DoB02PreSelectQRWork()
        {
            int delay = 0;
            bool OperationState = false;
            while (IsB02ThreadRunCtrl)
            {
                if (!DoB02SelectWork(CommandStates.B02_T))
                {
                    IsB02Repeat = false;
                    UIControlStatus(UITempControlPackets, false);
                    UIControlStatus(UIControlPackets, true);
                    this.VM.B02GroupQButton = Culture.IetfLanguageTag == "en-US" ? "EPC(Q)" : "讀取(Q)";
                    MessageShow(Culture.IetfLanguageTag == "en-US" ? "Select(T) command timeout(2048ms) or parameter error." : "Select(T)指令超時(2048ms)或參數錯誤。", true);
                    return;
                }

                switch (DoScanProcess)
                {
                    case CommandStates.B02_QR:
                        OperationState = DoB02SendWork(ReaderService.Command_QR(this.VM.B02GroupPreSetReadMemBank.Tag, this.VM.B02GroupPreSetReadAddress, this.VM.B02GroupPreSetReadLength), CommandStates.B02_QR);
                        break;

                    case CommandStates.B02_Q:
                        OperationState = DoB02SendWork(ReaderService.Command_Q(), CommandStates.B02_Q);
                        break;

                    default:
                        OperationState = false;
                        break;
                }

                if (OperationState)
                {
                    delay = 0;
                    while (IsReceiveDataWork)
                    {
                        Thread.Sleep(4);
                        delay++;
                        if (delay >= 512)
                        {
                            IsB02ThreadRunCtrl = false;
                            IsReceiveDataWork = false;
                            IsB02Repeat = false;
                            UIControlStatus(UITempControlPackets, false);
                            UIControlStatus(UIControlPackets, true);
                            this.VM.B02GroupQButton = Culture.IetfLanguageTag == "en-US" ? "EPC(Q)" : "讀取(Q)";
                            MessageShow(Culture.IetfLanguageTag == "en-US" ? "EPC(Q) command timeout(2048ms)." : "EPC(Q)指令超時(2048ms)", true);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Repeats P and then Q or QR. A P timeout returns with IsB02Repeat cleared and the Q
        /// controls restored. A failed P send skips the wait and the pass still sends the read.
        /// </summary>
        private void DoB02PreAccessQRWork()
        {
            int delay = 0;
            bool OperationState = false;
            while (IsB02ThreadRunCtrl)
            {
                delay = 0;
                this.VM.B02GroupPreSetAccessPassword = Format.MakesUpZero(this.VM.B02GroupPreSetAccessPassword, 8);
                if (DoB02SendWork(ReaderService.Command_P(this.VM.B02GroupPreSetAccessPassword), CommandStates.B02_P))
                {
                    while (IsReceiveDataWork)
                    {
                        Thread.Sleep(4);
                        delay++;
                        if (delay >= 512)
                        {
                            IsReceiveDataWork = false;
                            MessageShow(Culture.IetfLanguageTag == "en-US" ? "Access(P) command timeout(2048ms)." : "Access(P)指令超時(2048ms)", true);
                            IsB02Repeat = false;
                            UIControlStatus(UITempControlPackets, false);
                            UIControlStatus(UIControlPackets, true);
                            this.VM.B02GroupQButton = Culture.IetfLanguageTag == "en-US" ? "EPC(Q)" : "讀取(Q)";
                            return;
                        }
                    }
                }

                switch (DoScanProcess)
                {
                    case CommandStates.B02_QR:
                        OperationState = DoB02SendWork(ReaderService.Command_QR(this.VM.B02GroupPreSetReadMemBank.Tag, this.VM.B02GroupPreSetReadAddress, this.VM.B02GroupPreSetReadLength), CommandStates.B02_QR);
                        break;

                    case CommandStates.B02_Q:
                        OperationState = DoB02SendWork(ReaderService.Command_Q(), CommandStates.B02_Q);
                        break;

                    default:
                        OperationState = false;
                        break;
                }

                if (OperationState)
                {
                    delay = 0;
                    while (IsReceiveDataWork)
                    {
                        Thread.Sleep(4);
                        delay++;
                        if (delay >= 512)
                        {
                            IsB02ThreadRunCtrl = false;
                            IsReceiveDataWork = false;
                            IsB02Repeat = false;
                            UIControlStatus(UITempControlPackets, false);
                            UIControlStatus(UIControlPackets, true);
                            this.VM.B02GroupQButton = Culture.IetfLanguageTag == "en-US" ? "EPC(Q)" : "讀取(Q)";
                            MessageShow(Culture.IetfLanguageTag == "en-US" ? "EPC(Q) command timeout(2048ms)." : "EPC(Q)指令超時(2048ms)", true);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Repeats Q or QR alone. Each pass waits up to 2048 ms from its send, and the first
        /// timeout ends the loop.
        /// </summary>
        private void DoB02QRWork()
        {
            int delay = 0;
            bool OperationState = false;
            while (IsB02ThreadRunCtrl)
            {
                switch (DoScanProcess)
                {
                    case CommandStates.B02_QR:
                        OperationState = DoB02SendWork(ReaderService.Command_QR(this.VM.B02GroupPreSetReadMemBank.Tag, this.VM.B02GroupPreSetReadAddress, this.VM.B02GroupPreSetReadLength), CommandStates.B02_QR);
                        break;

                    case CommandStates.B02_Q:
                        OperationState = DoB02SendWork(ReaderService.Command_Q(), CommandStates.B02_Q);
                        break;

                    default:
                        OperationState = false;
                        break;
                }

                if (OperationState)
                {
                    delay = 0;
                    while (IsReceiveDataWork)
                    {
                        Thread.Sleep(4);
                        delay++;
                        if (delay >= 512)
                        {
                            IsB02ThreadRunCtrl = false;
                            IsReceiveDataWork = false;
                            IsB02Repeat = false;
                            UIControlStatus(UITempControlPackets, false);
                            UIControlStatus(UIControlPackets, true);
                            this.VM.B02GroupQButton = Culture.IetfLanguageTag == "en-US" ? "EPC(Q)" : "讀取(Q)";
                            MessageShow(Culture.IetfLanguageTag == "en-US" ? "EPC(Q) command timeout(2048ms)." : "EPC(Q)指令超時(2048ms)", true);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Makes one pass of T, then P, then Q or QR, and sets IsRunning false on each return. None
        /// of its failure paths change the controls, the captions, IsB02Repeat or
        /// IsB02ThreadRunCtrl.
        /// </summary>
        private void DoB02SinglePreSelectAccessQRWork()
        {
            int delay = 0;
            bool OperationState = false;

            if (!DoB02SelectWork(CommandStates.B02_T))
            {
                MessageShow(Culture.IetfLanguageTag == "en-US" ? "Select(T) command timeout(2048ms) or parameter error." : "Select(T)指令超時(2048ms)或參數錯誤。", true);
                IsRunning = false;
                return;
            }

            delay = 0;
            this.VM.B02GroupPreSetAccessPassword = Format.MakesUpZero(this.VM.B02GroupPreSetAccessPassword, 8);
            if (DoB02SendWork(ReaderService.Command_P(this.VM.B02GroupPreSetAccessPassword), CommandStates.B02_P))
            {
                while (IsReceiveDataWork)
                {
                    Thread.Sleep(4);
                    delay++;
                    if (delay >= 512)
                    {
                        IsReceiveDataWork = false;
                        MessageShow(Culture.IetfLanguageTag == "en-US" ? "Access(P) command timeout(2048ms)." : "Access(P)指令超時(2048ms)", true);
                        IsRunning = false;
                        return;
                    }
                }
            }

            switch (DoScanProcess)
            {
                case CommandStates.B02_QR:
                    OperationState = DoB02SendWork(ReaderService.Command_QR(this.VM.B02GroupPreSetReadMemBank.Tag, this.VM.B02GroupPreSetReadAddress, this.VM.B02GroupPreSetReadLength), CommandStates.B02_QR);
                    break;

                case CommandStates.B02_Q:
                    OperationState = DoB02SendWork(ReaderService.Command_Q(), CommandStates.B02_Q);
                    break;

                default:
                    OperationState = false;
                    break;
            }

            if (OperationState)
            {
                delay = 0;
                while (IsReceiveDataWork)
                {
                    Thread.Sleep(4);
                    delay++;
                    // In single mode a Q timeout frees the pending command and shows the message.
                    // Controls, button text and repeat flags are left as they are, and the method
                    // goes on to clear IsRunning.
                    if (delay >= 512)
                    {
                        IsReceiveDataWork = false;
                        MessageShow(Culture.IetfLanguageTag == "en-US" ? "EPC(Q) command timeout(2048ms)." : "EPC(Q)指令超時(2048ms)", true);
                        break;
                    }
                }
            }

            IsRunning = false;
        }

        /// <summary>
        /// Makes one pass of T followed by Q or QR. As in the access form, a Q timeout here only
        /// clears IsReceiveDataWork and reports it, and IsRunning is cleared at the end in every
        /// case.
        /// </summary>
        private void DoB02SinglePreSelectQRWork()
        {
            int delay = 0;
            bool OperationState = false;

            if (!DoB02SelectWork(CommandStates.B02_T))
            {
                MessageShow(Culture.IetfLanguageTag == "en-US" ? "Select(T) command timeout(2048ms) or parameter error." : "Select(T)指令超時(2048ms)或參數錯誤。", true);
                IsRunning = false;
                return;
            }

            switch (DoScanProcess)
            {
                case CommandStates.B02_QR:
                    OperationState = DoB02SendWork(ReaderService.Command_QR(this.VM.B02GroupPreSetReadMemBank.Tag, this.VM.B02GroupPreSetReadAddress, this.VM.B02GroupPreSetReadLength), CommandStates.B02_QR);
                    break;

                case CommandStates.B02_Q:
                    OperationState = DoB02SendWork(ReaderService.Command_Q(), CommandStates.B02_Q);
                    break;

                default:
                    OperationState = false;
                    break;
            }

            if (OperationState)
            {
                delay = 0;
                while (IsReceiveDataWork)
                {
                    Thread.Sleep(4);
                    delay++;
                    if (delay >= 512)
                    {
                        IsReceiveDataWork = false;
                        MessageShow(Culture.IetfLanguageTag == "en-US" ? "EPC(Q) command timeout(2048ms)." : "EPC(Q)指令超時(2048ms)", true);
                        break;
                    }
                }
            }

            IsRunning = false;
        }
        #endregion
    }
}
