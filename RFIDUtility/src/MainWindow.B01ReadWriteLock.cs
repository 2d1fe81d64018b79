/*
 * Turns the read, write, lock, kill and GPIO settings of this panel into reader commands. Each
 * read, write and lock button handler checks its fields against ValidationState and the VM, sets
 * IsRunning, and starts one background worker on SettingThread. The Select and Access pre-process
 * checkboxes decide which worker starts. A worker sends its commands in the order Select, Access,
 * then the operation, and polls IsReceiveDataWork every 4 ms for up to 512 turns (2048 ms) per
 * command; it clears IsRunning on every exit. The lock handlers convert between five lock combo
 * boxes and the hex Mask and Action fields through the shared MaskField and ActionField, and the
 * GPIO handlers keep GPIOConfigurMask in step with the checkboxes.
 */
using log4net;
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO.Ports;
using System.Net.NetworkInformation;
using System.Runtime.Remoting.Messaging;
using System.Text.RegularExpressions;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace RFID.Utility
{
    /// <summary>
    /// MainWindow.xaml 的互動邏輯
    /// </summary>
    public partial class MainWindow : Window, IDisposable
    {
        // Pre-Process Select+Read
        private void DoPreSelectReadWork()
        {
            // Counts 4 ms sleeps while waiting for the read reply; 512 counts make the 2048 ms
            // limit named in the timeout messages. The Select step waits inside DoB01SelectWork,
            // not on this counter.
            var timeOut = 0;
            //----------------------------Select----------------------------
            if (!this.DoB01SelectWork(CommandStates.SELECT))
            {
                // A false result from DoB01SelectWork skips the read entirely. The one message
                // covers both a select timeout and a parameter error, since this code cannot tell
                // them apart.
                this.MessageShow(Culture.IetfLanguageTag == "en-US" ? "Select(T) command timeout(2048ms) or parameter error." : "Select(T)指令超時(2048ms)或參數錯誤。", true);
            }
            else
            {
                //----------------------------Read----------------------------
                //CR
                if (this.DoB01SendWork(ReaderService.Command_R(this.VM.B01GroupRWComboBoxMemBank.Tag, this.VM.B01GroupRWTextBoxAddress, this.VM.B01GroupRWTextBoxLength), CommandStates.READ))
                    while (this.IsReceiveDataWork)
                    {
                        // Polling runs only when DoB01SendWork returned true. It ends once
                        // IsReceiveDataWork turns false, which is set by code outside this loop,
                        // or when the counter reaches 512.
                        Thread.Sleep(4);
                        timeOut++;
                        // Example: after 511 sleeps timeOut is 511 and the wait goes on; the 512th
                        // sleep makes it 512, about 2048 ms in all, and the wait is abandoned.
                        if (timeOut >= 512)
                        {
                            // The flag is cleared by hand on timeout, because no reply arrived to
                            // clear it and the loop condition would otherwise stay true.
                            IsReceiveDataWork = false;
                            this.MessageShow(Culture.IetfLanguageTag == "en-US" ? "Read(R) command timeout(2048ms)." : "Read(R)指令超時(2048ms)", true);
                            break;
                        }
                    }
            }
            // Reached on every path: success, select failure, or read timeout. The click handler
            // set IsRunning before starting this thread, so the buttons accept a new command only
            // after this line.
            this.IsRunning = false;
        }
        // Pre-Process Access+Read
        private void DoPreAccessReadWork()
        {
            // One counter serves both the password wait and the read wait; it is zeroed before the
            // second so the read gets its own full 2048 ms.
            var timeOut = 0;
            //---------------------------Access---------------------------
            //CP
            this.VM.B01GroupPreSetAccessPassword = Service.Format.MakesUpZero(this.VM.B01GroupPreSetAccessPassword, 8);
            // The password has just been passed through MakesUpZero with width 8 and stored back
            // in the VM, so Command_P receives that form and the VM holds the value actually sent.
            if (this.DoB01SendWork(ReaderService.Command_P(this.VM.B01GroupPreSetAccessPassword), CommandStates.PASSWORD))
                while (this.IsReceiveDataWork)
                {
                    // Waits for the password reply in the same 4 ms steps as the other commands.
                    Thread.Sleep(4);
                    timeOut++;
                    // A password timeout ends the whole sequence, so the read is never sent.
                    if (timeOut >= 512)
                    {
                        IsReceiveDataWork = false;
                        this.MessageShow(Culture.IetfLanguageTag == "en-US" ? "Access(P) command timeout(2048ms)." : "Access(P)指令超時(2048ms)", true);
                        // IsRunning is cleared here because the return below skips the reset at
                        // the end of the method.
                        this.IsRunning = false;
                        return;
                    }
                }
            //----------------------------Read---------------------------
            //CR
            timeOut = 0;
            // Only a timeout returns early. The read is therefore sent after a password reply, and
            // also after a password send that returned false, because then the wait loop is
            // skipped.
            if (this.DoB01SendWork(ReaderService.Command_R(this.VM.B01GroupRWComboBoxMemBank.Tag, this.VM.B01GroupRWTextBoxAddress, this.VM.B01GroupRWTextBoxLength), CommandStates.READ))
                while (this.IsReceiveDataWork)
                {
                    // Same 512 × 4 ms wait, now for the read reply.
                    Thread.Sleep(4);
                    timeOut++;
                    if (timeOut >= 512)
                    {
                        IsReceiveDataWork = false;
                        this.MessageShow(Culture.IetfLanguageTag == "en-US" ? "Read(R) command timeout(2048ms)." : "Read(R)指令超時(2048ms)", true);
                        break;
                    }
                }
            // Clears the busy state after a read reply, a read timeout, or a read send that
            // returned false.
            this.IsRunning = false;
        }
        // Pre-Process Select+Access+Write
        private void DoPreSelectAccessWriteWork()
        {
            // A single counter is shared by the password and write waits and reset between them.
            // The select step keeps its own timing inside DoB01SelectWork.
            var timeOut = 0;
            //----------------------------Select----------------------------
            if (!this.DoB01SelectWork(CommandStates.SELECT))
            {
                // On select failure neither the password nor the write is sent; control falls
                // through to the IsRunning reset at the end.
                this.MessageShow(Culture.IetfLanguageTag == "en-US" ? "Select(T) command timeout(2048ms) or parameter error." : "Select(T)指令超時(2048ms)或參數錯誤。", true);
            }
            else
            {
                //----------------------------Access----------------------------
                //CP
                this.VM.B01GroupPreSetAccessPassword = Service.Format.MakesUpZero(this.VM.B01GroupPreSetAccessPassword, 8);
                // The password was normalised with MakesUpZero to width 8 and written back to the
                // VM just before this send.
                if (this.DoB01SendWork(ReaderService.Command_P(this.VM.B01GroupPreSetAccessPassword), CommandStates.PASSWORD))
                    while (this.IsReceiveDataWork)
                    {
                        // Polls for the password reply; a false send skips this loop and goes
                        // straight to the write.
                        Thread.Sleep(4);
                        timeOut++;
                        // 512 sleeps of 4 ms each give the 2048 ms in the message.
                        if (timeOut >= 512)
                        {
                            IsReceiveDataWork = false;
                            this.MessageShow(Culture.IetfLanguageTag == "en-US" ? "Access(P) command timeout(2048ms)." : "Access(P)指令超時(2048ms)", true);
                            // Needed because the early return bypasses the final IsRunning reset.
                            this.IsRunning = false;
                            return;
                        }
                    }
                //----------------------------Write---------------------------
                //CW
                timeOut = 0;
                // Command_W takes the bank tag, address, length and data text as they stand in the
                // VM. The click handler has already required the data to be exactly Length × 4 hex
                // characters.
                if (this.DoB01SendWork(ReaderService.Command_W(this.VM.B01GroupRWComboBoxMemBank.Tag, this.VM.B01GroupRWTextBoxAddress, this.VM.B01GroupRWTextBoxLength, this.VM.B01GroupRWTextBoxWrite), CommandStates.WRITE))
                    while (this.IsReceiveDataWork)
                    {
                        // Waits for the write reply under the same 2048 ms limit.
                        Thread.Sleep(4);
                        timeOut++;
                        if (timeOut >= 512)
                        {
                            IsReceiveDataWork = false;
                            this.MessageShow(Culture.IetfLanguageTag == "en-US" ? "Write(W) command timeout(2048ms)." : "Write(W)指令超時(2048ms)", true);
                            break;
                        }
                    }
            }
            // Runs after a select failure, a write reply, a write timeout, or a failed write send.
            // It is skipped only by the password timeout, which resets IsRunning itself.
            this.IsRunning = false;
        }
        // Pre-Process Select+Write
        private void DoPreSelectWriteWork()
        {
            // Counter for the single write wait that follows a successful select.
            var timeOut = 0;
            //----------------------------Select----------------------------
            if (!this.DoB01SelectWork(CommandStates.SELECT))
            {
                // A select failure means no write is attempted.
                this.MessageShow(Culture.IetfLanguageTag == "en-US" ? "Select(T) command timeout(2048ms) or parameter error." : "Select(T)指令超時(2048ms)或參數錯誤。", true);
            }
            else
            {
                //----------------------------Write---------------------------
                //CW
                if (this.DoB01SendWork(ReaderService.Command_W(this.VM.B01GroupRWComboBoxMemBank.Tag, this.VM.B01GroupRWTextBoxAddress, this.VM.B01GroupRWTextBoxLength, this.VM.B01GroupRWTextBoxWrite), CommandStates.WRITE))
                    while (this.IsReceiveDataWork)
                    {
                        // The write wait only starts if DoB01SendWork accepted the command.
                        Thread.Sleep(4);
                        timeOut++;
                        // Timeout at 512 polls, about 2048 ms.
                        if (timeOut >= 512)
                        {
                            IsReceiveDataWork = false;
                            this.MessageShow(Culture.IetfLanguageTag == "en-US" ? "Write(W) command timeout(2048ms)." : "Write(W)指令超時(2048ms)", true);
                            break;
                        }
                    }
            }
            // Always reached, so the busy state cannot stay set after this worker ends.
            this.IsRunning = false;
        }
        // Pre-Process Access+Write
        private void DoPreAccessWriteWork()
        {
            // Used first for the password wait, then reset for the write wait.
            var timeOut = 0;
            //---------------------------Access---------------------------
            //CP
            this.VM.B01GroupPreSetAccessPassword = Service.Format.MakesUpZero(this.VM.B01GroupPreSetAccessPassword, 8);
            // Command_P gets the VM password after it was rewritten by MakesUpZero to width 8.
            if (this.DoB01SendWork(ReaderService.Command_P(this.VM.B01GroupPreSetAccessPassword), CommandStates.PASSWORD))
                while (this.IsReceiveDataWork)
                {
                    // Polls the shared IsReceiveDataWork flag every 4 ms.
                    Thread.Sleep(4);
                    timeOut++;
                    // A password timeout aborts before the write, so no data is written without an
                    // answered password step.
                    if (timeOut >= 512)
                    {
                        this.IsReceiveDataWork = false;
                        this.MessageShow(Culture.IetfLanguageTag == "en-US" ? "Access(P) command timeout(2048ms)." : "Access(P)指令超時(2048ms)", true);
                        // Cleared here because the return skips the end of the method.
                        this.IsRunning = false;
                        return;
                    }
                }
            //----------------------------Write---------------------------
            //CW
            timeOut = 0;
            // Reached after the password reply, or at once if the password send returned false.
            if (this.DoB01SendWork(ReaderService.Command_W(this.VM.B01GroupRWComboBoxMemBank.Tag, this.VM.B01GroupRWTextBoxAddress, this.VM.B01GroupRWTextBoxLength, this.VM.B01GroupRWTextBoxWrite), CommandStates.WRITE))
                while (this.IsReceiveDataWork)
                {
                    // Same wait pattern for the write reply.
                    Thread.Sleep(4);
                    timeOut++;
                    if (timeOut >= 512)
                    {
                        this.IsReceiveDataWork = false;
                        this.MessageShow(Culture.IetfLanguageTag == "en-US" ? "Write(W) command timeout(2048ms)." : "Write(W)指令超時(2048ms)", true);
                        break;
                    }
                }
            // Final reset of the busy state for the write paths.
            this.IsRunning = false;
        }
        // Pre-Process Write
        private void DoWriteWork()
        {
            // The plain write worker has no pre-process steps: one command and one wait.
            var timeOut = 0;
            //----------------------------Write---------------------------
            //CW
            if (this.DoB01SendWork(ReaderService.Command_W(this.VM.B01GroupRWComboBoxMemBank.Tag, this.VM.B01GroupRWTextBoxAddress, this.VM.B01GroupRWTextBoxLength, this.VM.B01GroupRWTextBoxWrite), CommandStates.WRITE))
                while (this.IsReceiveDataWork)
                {
                    // Skipped when DoB01SendWork returns false, in which case the method ends at
                    // once.
                    Thread.Sleep(4);
                    timeOut++;
                    // 512 × 4 ms = 2048 ms, as in the message.
                    if (timeOut >= 512)
                    {
                        IsReceiveDataWork = false;
                        this.MessageShow(Culture.IetfLanguageTag == "en-US" ? "Write(W) command timeout(2048ms)." : "Write(W)指令超時(2048ms)", true);
                        break;
                    }
                }
            // Clears the flag set by OnB01GroupRWButtonWriteClick.
            this.IsRunning = false;
        }
        // Pre-Process Read
        private void DoReadWork()
        {
            // The plain read worker: one read command and one wait of up to 2048 ms.
            var timeOut = 0;
            //----------------------------Read----------------------------
            //CR
            if (this.DoB01SendWork(ReaderService.Command_R(this.VM.B01GroupRWComboBoxMemBank.Tag, this.VM.B01GroupRWTextBoxAddress, this.VM.B01GroupRWTextBoxLength), CommandStates.READ))
                while (this.IsReceiveDataWork)
                {
                    // Polls until IsReceiveDataWork is cleared elsewhere or the limit is hit.
                    Thread.Sleep(4);
                    timeOut++;
                    if (timeOut >= 512)
                    {
                        // Cleared on timeout because no reply will clear it.
                        this.IsReceiveDataWork = false;
                        this.MessageShow(Culture.IetfLanguageTag == "en-US" ? "Read(R) command timeout(2048ms)." : "Read(R)指令超時(2048ms)", true);
                        break;
                    }
                }
            // Releases the busy state for the next button press.
            this.IsRunning = false;
        }
        // Bank MemBank Change
        private void OnB01GroupRWMemBankDownClosed(object sender, EventArgs e)
        {
            // Fills the address and length boxes with a starting pair for the chosen bank index.
            // Indexes 1 and 6 start at address 2 and the others at 0. An index outside 0 to 6
            // leaves the text unchanged but still has its validation state set below.
            switch ((sender as ComboBox).SelectedIndex)
            {
                case 0:
                    // The values are hex text, because the write check parses Length with base 16.
                    // A length of 4 here requires 16 data characters for a write, and the length
                    // of 6 at index 1 requires 24.
                    B01GroupRWTextBoxAddress.Text = "0";
                    B01GroupRWTextBoxLength.Text = "4";
                    break;
                case 1:
                    B01GroupRWTextBoxAddress.Text = "2";
                    B01GroupRWTextBoxLength.Text = "6";
                    break;
                case 2:
                    B01GroupRWTextBoxAddress.Text = "0";
                    B01GroupRWTextBoxLength.Text = "4";
                    break;
                case 3:
                    B01GroupRWTextBoxAddress.Text = "0";
                    // Index 3 presets a length of 1, so a write at this index needs exactly 4 hex
                    // characters.
                    B01GroupRWTextBoxLength.Text = "1";
                    break;
                case 4:
                    B01GroupRWTextBoxAddress.Text = "";
                    B01GroupRWTextBoxLength.Text = "";
                    break;
                case 5:
                    B01GroupRWTextBoxAddress.Text = "0";
                    B01GroupRWTextBoxLength.Text = "2";
                    break;
                case 6:
                    B01GroupRWTextBoxAddress.Text = "2";
                    B01GroupRWTextBoxLength.Text = "2";
                    break;
            }
            // The presets are valid values; the cleared fields of index 4 must be entered before
            // a read or write is accepted (as OnB04GroupPreSetReadMemBankDownClosed does).
            if ((sender as ComboBox).SelectedIndex == 4)
                this.ValidationState["B01GroupRWTextBoxAddress"] = this.ValidationState["B01GroupRWTextBoxLength"] = ValidationStates.DEFAULF;
            else
                this.ValidationState["B01GroupRWTextBoxAddress"] = this.ValidationState["B01GroupRWTextBoxLength"] = ValidationStates.OK;
        }
        // OnClick Write
        private void OnB01GroupRWButtonWriteClick(object sender, RoutedEventArgs e)
        {
            // IsRunning is the only guard against a second worker. A click while a worker runs
            // does nothing and shows nothing.
            if (!this.IsRunning)
            {
                // Set before validation, so every failing check below must clear it again before
                // it returns.
                this.IsRunning = true;
                // Clears any earlier message so only the result of this attempt is shown.
                this.MessageShow(String.Empty, false);
                //BankMemBankComboBox沒有選擇
                if (this.VM.B01GroupRWComboBoxMemBank.Tag.Equals("X"))
                {
                    // Each failed check follows the same steps: show the message, set IsFocus,
                    // clear IsRunning, move focus to the field at fault, then return.
                    this.MessageShow(Culture.IetfLanguageTag == "en-US" ? "Bank choice error" : "Bank選擇錯誤", true);
                    this.IsFocus = true;
                    this.IsRunning = false;
                    this.B01GroupRWComboBoxMemBank.Focus();
                    return;
                }
                //start address檢核
                else if ((ValidationStates)this.ValidationState["B01GroupRWTextBoxAddress"] != ValidationStates.OK)
                {
                    // Address and length are not parsed here. Their ValidationState entries, set
                    // by the text box validation and by the bank preset handler, decide the
                    // outcome; the message gives the accepted range 0 to 0x3FFF.
                    this.MessageShow(Culture.IetfLanguageTag == "en-US" ? "Address is null or value over range: 0 ~ 0x3FFF." : "寫入位址為空或超出規範值: 0 ~ 0x3FFF", true);
                    this.IsFocus = true;
                    this.IsRunning = false;
                    this.B01GroupRWTextBoxAddress.Focus();
                    return;
                }
                //EPC位元組長度
                else if ((ValidationStates)this.ValidationState["B01GroupRWTextBoxLength"] != ValidationStates.OK)
                {
                    // The length range 1 to 0x20 given in the message is enforced by whatever set
                    // this state, not by this handler.
                    this.MessageShow(Culture.IetfLanguageTag == "en-US" ? "Length is null or value over range: 1 ~ 0x20" : "位元組長度為空或超出規範值:1 ~ 0x20", true);
                    this.IsFocus = true;
                    this.IsRunning = false;
                    this.B01GroupRWTextBoxLength.Focus();
                    return;
                }
                //寫入內容與位元組長度的檢核
                // The data state is set at its own key-up; a length changed afterwards (typed or
                // by the bank preset) is compared here too, as Command_W would throw on it.
                else if ((ValidationStates)this.ValidationState["B01GroupRWTextBoxWrite"] != ValidationStates.OK
                    || Convert.ToInt32(this.B01GroupRWTextBoxLength.Text, 16) * 4 != this.B01GroupRWTextBoxWrite.Text.Length)
                {
                    // Reached when the stored data state is not OK or the data length differs from
                    // Length × 4; the branches below work out which case applies.
                    var dataLength = this.B01GroupRWTextBoxWrite.Text.Length;
                    // Empty data is reported before any length comparison, so the user is told the
                    // field is empty rather than short.
                    if (dataLength == 0)
                    {
                        this.MessageShow(Culture.IetfLanguageTag == "en-US" ? "Data field is null" : "寫入資料不得為空", true);
                        this.IsFocus = true;
                        this.IsRunning = false;
                        this.B01GroupRWTextBoxWrite.Focus();
                        return;
                    }
                    else
                    {
                        // Each length unit takes four hex characters. Example: Length "6" needs 24
                        // characters, so 20 typed asks for 4 more and 28 typed asks for 4 to be
                        // removed.
                        if (Convert.ToInt32(this.B01GroupRWTextBoxLength.Text, 16) * 4 != dataLength)
                        {
                            // Chooses between the "fill" and "remove" wording by comparing the
                            // required count with the typed count; the difference shown is always
                            // positive.
                            if ((Convert.ToInt32(this.B01GroupRWTextBoxLength.Text, 16) * 4) > dataLength)
                                this.MessageShow(Culture.IetfLanguageTag == "en-US" ?
                                    $"Length and data field is not match, data field must be fill {(Convert.ToInt32(this.B01GroupRWTextBoxLength.Text, 16) * 4) - dataLength} char." :
                                    $"位元組長度值與資料內容不匹配，資料欄位應再填入{(Convert.ToInt32(this.B01GroupRWTextBoxLength.Text, 16) * 4) - dataLength}字元", true);
                            else this.MessageShow(Culture.IetfLanguageTag == "en-US" ?
                                $"Length and data field is not match, data field must be remove {dataLength - (Convert.ToInt32(this.B01GroupRWTextBoxLength.Text, 16) * 4)} char." :
                                $"位元組長度值與資料內容不匹配，資料欄位應再移除{dataLength - (Convert.ToInt32(this.B01GroupRWTextBoxLength.Text, 16) * 4)}字元", true);
                            // Focus goes back to the data box so the user can correct the count.
                            this.IsFocus = true;
                            this.IsRunning = false;
                            this.B01GroupRWTextBoxWrite.Focus();
                            return;
                        }
                        // The length matches, so the state failed on the data itself (a pasted
                        // non-hex character); a state left from an older length passes on.
                        else if (!Regex.IsMatch(this.B01GroupRWTextBoxWrite.Text, @"\A[0-9a-fA-F]+\Z"))
                        {
                            // The pattern requires at least one character, all hex digits, from
                            // start to end.
                            this.MessageShow(Culture.IetfLanguageTag == "en-US" ? "Data field must be hex" : "寫入資料須為16進位", true);
                            this.IsFocus = true;
                            this.IsRunning = false;
                            this.B01GroupRWTextBoxWrite.Focus();
                            return;
                        }
                    }
                }

                // Chooses the worker: Select checked picks a worker that selects first, Access
                // checked adds the password step, and the four combinations map to four workers.
                if (this.VM.B01GroupPreSetSelectCheckBoxIsChecked)
                {
                    // If DoB01SelectInfoCheck fails, IsRunning is cleared and no worker starts;
                    // this handler shows no message of its own for that case.
                    if (this.DoB01SelectInfoCheck())
                    {
                        if (this.VM.B01GroupPreSetAccessCheckBoxIsChecked)
                        {
                            //預檢查 沒有密碼
                            if ((ValidationStates)this.ValidationState["B01GroupPreSetAccessPassword"] != ValidationStates.OK)
                            {
                                // The password is required only when the Access pre-process is
                                // checked.
                                this.MessageShow(Culture.IetfLanguageTag == "en-US" ? "Access(P) command is pre-processed, the field is null" : "Access(P指令已設為預處理指令，密碼欄位不得為空", true);
                                this.IsFocus = true;
                                this.IsRunning = false;
                                this.B01GroupPreSetAccessPassword.Focus();
                                return;
                            }
                            // A background thread does not keep the process alive at exit.
                            // IsRunning stays true until the worker clears it.
                            this.SettingThread = new Thread(new ThreadStart(this.DoPreSelectAccessWriteWork))
                            {
                                IsBackground = true
                            };
                            this.SettingThread.Start();
                        }
                        else
                        {
                            // Select without Access: the select step is followed directly by the
                            // write.
                            this.SettingThread = new Thread(new ThreadStart(this.DoPreSelectWriteWork))
                            {
                                IsBackground = true
                            };
                            this.SettingThread.Start();
                        }
                    }
                    else this.IsRunning = false;
                }
                else
                {
                    // Without Select, only the Access checkbox decides between the
                    // password-then-write worker and the plain write.
                    if (this.VM.B01GroupPreSetAccessCheckBoxIsChecked)
                    {
                        // Same password requirement as on the select path.
                        if ((ValidationStates)this.ValidationState["B01GroupPreSetAccessPassword"] != ValidationStates.OK)
                        {
                            this.MessageShow(Culture.IetfLanguageTag == "en-US" ? "Access(P) command is pre-processed, the field is null" : "Access(P)指令已設為預處理指令，密碼欄位不得為空", true);
                            this.IsFocus = true;
                            this.IsRunning = false;
                            this.B01GroupPreSetAccessPassword.Focus();
                            return;
                        }
                        // Starts the password-then-write sequence on a background thread.
                        this.SettingThread = new Thread(new ThreadStart(this.DoPreAccessWriteWork))
                        {
                            IsBackground = true
                        };
                        this.SettingThread.Start();
                    }
                    else
                    {
                        // No pre-process checked: only the write command is sent.
                        this.SettingThread = new Thread(new ThreadStart(this.DoWriteWork))
                        {
                            IsBackground = true
                        };
                        this.SettingThread.Start();
                    }
                }
            }
        }
        // OnClick Read
        private void OnB01GroupRWButtonReadClick(object sender, RoutedEventArgs e)
        {
            // Same single-worker guard as the write handler.
            if (!this.IsRunning)
            {
                // Every early return below resets this flag.
                this.IsRunning = true;
                this.MessageShow(String.Empty, false);
                //BankMemBankComboBox沒有選擇
                if (this.VM.B01GroupRWComboBoxMemBank.Tag.Equals("X"))
                {
                    // An unselected bank stops the read before any command is built.
                    this.MessageShow(Culture.IetfLanguageTag == "en-US" ? "Bank choice error" : "Bank選擇錯誤", true);
                    this.IsFocus = true;
                    this.IsRunning = false;
                    this.B01GroupRWComboBoxMemBank.Focus();
                    return;
                }
                //start address
                else if ((ValidationStates)this.ValidationState["B01GroupRWTextBoxAddress"] != ValidationStates.OK)
                {
                    // Read uses the same address state and range as write.
                    this.MessageShow(Culture.IetfLanguageTag == "en-US" ? "Address is null or value over range: 0 ~ 0x3FFF." : "讀取位址為空或超出規範值: 0 ~ 0x3FFF", true);
                    this.IsFocus = true;
                    this.IsRunning = false;
                    this.B01GroupRWTextBoxAddress.Focus();
                    return;
                }
                //EPC位元組長度
                else if ((ValidationStates)this.ValidationState["B01GroupRWTextBoxLength"] != ValidationStates.OK)
                {
                    // The length state must be OK, but no data field is involved for a read.
                    this.MessageShow(Culture.IetfLanguageTag == "en-US" ? "Length is null or value over range: 1 ~ 0x20" : "位元組長度為空或超出規範值:1 ~ 0x20", true);
                    this.IsFocus = true;
                    this.IsRunning = false;
                    this.B01GroupRWTextBoxLength.Focus();
                    return;
                }
                // Apart from the missing data check, dispatch matches the write handler and starts
                // one of the four read workers.
                if (this.VM.B01GroupPreSetSelectCheckBoxIsChecked)
                {
                    // A failed select-info check ends the attempt with IsRunning cleared.
                    if (this.DoB01SelectInfoCheck())
                    {
                        if (this.VM.B01GroupPreSetAccessCheckBoxIsChecked)
                        {
                            //預檢查 沒有密碼
                            if ((ValidationStates)this.ValidationState["B01GroupPreSetAccessPassword"] != ValidationStates.OK)
                            {
                                // The Access pre-process needs a valid password before any thread
                                // starts.
                                this.MessageShow(Culture.IetfLanguageTag == "en-US" ? "Access(P) command is pre-processed, the field is null" : "Access(P)指令已設為預處理指令，密碼欄位不得為空", true);
                                this.IsFocus = true;
                                this.IsRunning = false;
                                this.B01GroupPreSetAccessPassword.Focus();
                                return;
                            }
                            // Select, password, then read.
                            this.SettingThread = new Thread(new ThreadStart(this.DoPreSelectAccessReadWork))
                            {
                                IsBackground = true
                            };
                            this.SettingThread.Start();
                        }
                        else
                        {
                            // Select, then read.
                            this.SettingThread = new Thread(new ThreadStart(this.DoPreSelectReadWork))
                            {
                                IsBackground = true
                            };
                            this.SettingThread.Start();
                        }
                    }
                    else this.IsRunning = false;
                }
                else
                {
                    // Without Select, only the Access checkbox selects the worker.
                    if (this.VM.B01GroupPreSetAccessCheckBoxIsChecked)//預檢查
                    {
                        // Password check for the Access-only path.
                        if ((ValidationStates)this.ValidationState["B01GroupPreSetAccessPassword"] != ValidationStates.OK)
                        {
                            this.MessageShow(Culture.IetfLanguageTag == "en-US" ? "Access(P) command is pre-processed, the field is null" : "Access(P)指令已設為預處理指令，密碼欄位不得為空", true);
                            this.IsFocus = true;
                            this.IsRunning = false;
                            this.B01GroupPreSetAccessPassword.Focus();
                            return;
                        }
                        // Password, then read.
                        this.SettingThread = new Thread(new ThreadStart(this.DoPreAccessReadWork))
                        {
                            IsBackground = true
                        };
                        this.SettingThread.Start();
                    }
                    else
                    {
                        // Read only.
                        this.SettingThread = new Thread(new ThreadStart(this.DoReadWork))
                        {
                            IsBackground = true
                        };
                        this.SettingThread.Start();
                    }
                }
            }
        }
        // Calculate Lock Payload
        private int LockPayloadMask(int mask, int index)
        {
            // A zero tag means the area is left unchanged: no mask bits are returned and
            // ActionField is not touched.
            if (mask == 0) return 0;
            else
            {
                // ORs tag − 1 into the shared ActionField at this index, so callers must zero
                // ActionField first. Tags 1 to 4 give action bits 00, 01, 10 and 11; a larger tag
                // would reach the next pair.
                ActionField = ActionField | (((mask - 1) << index));
                // The mask bits are 10 when tag − 1 is even (tags 1 and 3) and 11 when it is odd
                // (tags 2 and 4). The local mask parameter is reused to hold them.
                if (((mask - 1) & 1) == 0) { mask = 2; }
                else { mask = 1 | 2; }
                // Example: tag 2 at index 4 adds 0x010 to ActionField and returns 0x030.
                return mask << index;
            }
        }
        // Get Lock PayLoad Flags
        private void GetLockPayloadFlags()
        {
            // If either field is empty, the method returns without touching the combo boxes.
            if (this.VM.B01GroupLockTextBoxMask == String.Empty || this.VM.B01GroupLockTextBoxAction == String.Empty)
                return;
            // Both fields are parsed as hex by HexStringToInt.
            int hexMask = Service.Format.HexStringToInt(this.VM.B01GroupLockTextBoxMask);
            int hexAction = Service.Format.HexStringToInt(this.VM.B01GroupLockTextBoxAction);
            // Walks the five two-bit pairs at shifts 0, 2, 4, 6 and 8; bits above bit 9 are
            // ignored.
            for (int i = 0; i < 10; i += 2)
            {
                // Isolates one pair and shifts it down to 0..3. Example: mask 0x030 at i = 4 gives
                // 3.
                var maskbit = (hexMask & (0x3 << i)) >> i;
                var actionbit = (hexAction & (0x3 << i)) >> i;
                // A zero mask pair selects index 0; otherwise the index is 1 + (action & mask).
                // When each item's Tag equals its index, this reverses LockPayloadMask: mask and
                // action pairs 10/00, 11/01, 10/10 and 11/11 read back as 1, 2, 3 and 4.
                switch (i)
                {
                    case 0:
                        B01ComboBoxLockUser.SelectedIndex = (maskbit > 0) ? ((actionbit & maskbit) + 1) : 0;
                        break;
                    case 2:
                        B01ComboBoxLockTID.SelectedIndex = (maskbit > 0) ? ((actionbit & maskbit) + 1) : 0;
                        break;
                    case 4:
                        // Example: mask 0x030 and action 0x010 give maskbit 3 and actionbit 1 at i
                        // = 4, so the EPC box gets index 2.
                        B01ComboBoxLockEPC.SelectedIndex = (maskbit > 0) ? ((actionbit & maskbit) + 1) : 0;
                        break;
                    case 6:
                        B01ComboBoxLockAccessPwd.SelectedIndex = (maskbit > 0) ? ((actionbit & maskbit) + 1) : 0;
                        break;
                    case 8:
                        // The kill password pair sits in the top two bits, 8 and 9.
                        B01ComboBoxLockKillPwd.SelectedIndex = (maskbit > 0) ? ((actionbit & maskbit) + 1) : 0;
                        break;
                }
            }
        }
        // Lock ComboBox Select Changed
        private void OnB01GroupLockComboBoxDownClosed(object sender, EventArgs e)
        {
            // Both shared fields are zeroed first because LockPayloadMask only ORs into
            // ActionField; otherwise bits from the previous selection would remain.
            MaskField = 0;
            ActionField = 0;
            // Each box's item Tag is parsed as a decimal int and placed at its pair: kill password
            // at bit 8, access password 6, EPC 4, TID 2, user 0.
            MaskField = MaskField | this.LockPayloadMask(Convert.ToInt32((B01ComboBoxLockKillPwd.SelectedItem as ComboBoxItem).Tag.ToString()), 8);
            MaskField = MaskField | this.LockPayloadMask(Convert.ToInt32((B01ComboBoxLockAccessPwd.SelectedItem as ComboBoxItem).Tag.ToString()), 6);
            MaskField = MaskField | this.LockPayloadMask(Convert.ToInt32((B01ComboBoxLockEPC.SelectedItem as ComboBoxItem).Tag.ToString()), 4);
            MaskField = MaskField | this.LockPayloadMask(Convert.ToInt32((B01ComboBoxLockTID.SelectedItem as ComboBoxItem).Tag.ToString()), 2);
            MaskField = MaskField | this.LockPayloadMask(Convert.ToInt32((B01ComboBoxLockUser.SelectedItem as ComboBoxItem).Tag.ToString()), 0);
            // X3 gives three upper-case hex digits. The ten bits in use never exceed 0x3FF, so
            // 0x030 becomes "030".
            this.B01GroupLockTextBoxMask.Text = MaskField.ToString("X3");
            // Setting Text from code raises no key-up event, so the focus and key-up validation
            // routines are called directly with null event arguments.
            this.TextBoxGotFocusValidation(this.B01GroupLockTextBoxMask, null);
            this.TextBoxKeyUpValidation(this.B01GroupLockTextBoxMask, null);
            // The Action field gets the same three-digit hex form and the same direct validation
            // calls.
            this.B01GroupLockTextBoxAction.Text = ActionField.ToString("X3");
            this.TextBoxGotFocusValidation(this.B01GroupLockTextBoxAction, null);
            this.TextBoxKeyUpValidation(this.B01GroupLockTextBoxAction, null);
        }
        // Pre-Process Select+Access+Lock
        private void DoPreSelectAccessLockWork()
        {
            // One counter serves the password wait and, after a reset, the lock wait.
            var timeOut = 0;
            //----------------------------Select----------------------------
            if (!this.DoB01SelectWork(CommandStates.SELECT))
            {
                // A select failure skips both the password and the lock.
                this.MessageShow(Culture.IetfLanguageTag == "en-US" ? "Select(T) command timeout(2048ms) or parameter error." : "Select(T)指令超時(2048ms)或參數錯誤。", true);
            }
            else
            {
                //----------------------------Access----------------------------
                //CP
                this.VM.B01GroupPreSetAccessPassword = Service.Format.MakesUpZero(this.VM.B01GroupPreSetAccessPassword, 8);
                // Command_P receives the VM password after MakesUpZero rewrote it to width 8.
                if (this.DoB01SendWork(ReaderService.Command_P(this.VM.B01GroupPreSetAccessPassword), CommandStates.PASSWORD))
                    while (this.IsReceiveDataWork)
                    {
                        // Polls for the password reply; a false send skips straight to the lock.
                        Thread.Sleep(4);
                        timeOut++;
                        // Timeout after 512 × 4 ms.
                        if (timeOut >= 512)
                        {
                            IsReceiveDataWork = false;
                            this.MessageShow(Culture.IetfLanguageTag == "en-US" ? "Access(P) command timeout(2048ms)." : "Access(P)指令超時(2048ms)", true);
                            // The early return skips the final reset, so IsRunning is cleared
                            // here.
                            this.IsRunning = false;
                            return;
                        }
                    }
                //----------------------------- Lock ---------------------------
                //ML
                timeOut = 0;
                // Command_L takes the Mask and Action text from the VM exactly as the user or the
                // combo boxes left it.
                if (this.DoB01SendWork(ReaderService.Command_L(this.VM.B01GroupLockTextBoxMask, this.VM.B01GroupLockTextBoxAction), CommandStates.LOCK))
                    while (this.IsReceiveDataWork)
                    {
                        // Waits for the lock reply under the same 2048 ms limit.
                        Thread.Sleep(4);
                        timeOut++;
                        if (timeOut >= 512)
                        {
                            IsReceiveDataWork = false;
                            this.MessageShow(Culture.IetfLanguageTag == "en-US" ? "Lock(L) command timeout(2048ms)." : "Lock(L)指令超時(2048ms)", true);
                            break;
                        }
                    }
            }
            // Releases the busy state after every path except the password timeout, which does so
            // itself.
            this.IsRunning = false;
        }
        // Pre-Process Select+Lock
        private void DoPreSelectLockWork()
        {
            // Counter for the single lock wait after a successful select.
            var timeOut = 0;
            //----------------------------Select----------------------------
            if (!this.DoB01SelectWork(CommandStates.SELECT))
            {
                // A select failure means no lock command is sent.
                this.MessageShow(Culture.IetfLanguageTag == "en-US" ? "Select(T) command timeout(2048ms) or parameter error." : "Select(T)指令超時(2048ms或參數錯誤。", true);
            }
            else
            {
                //----------------------------- Lock ---------------------------
                //ML
                if (this.DoB01SendWork(ReaderService.Command_L(this.VM.B01GroupLockTextBoxMask, this.VM.B01GroupLockTextBoxAction), CommandStates.LOCK))
                    while (this.IsReceiveDataWork)
                    {
                        // The wait runs only if DoB01SendWork accepted the lock command.
                        Thread.Sleep(4);
                        timeOut++;
                        if (timeOut >= 512)
                        {
                            IsReceiveDataWork = false;
                            this.MessageShow(Culture.IetfLanguageTag == "en-US" ? "Lock(L) command timeout(2048ms)." : "Lock(L)指令超時(2048ms)", true);
                            break;
                        }
                    }
            }
            // Always reached in this worker.
            this.IsRunning = false;
        }
        // Pre-Process Access+Lock
        private void DoPreAccessLockWork()
        {
            // Reused for the password wait and, after a reset, the lock wait.
            var timeOut = 0;
            //---------------------------Access---------------------------
            //CP
            this.VM.B01GroupPreSetAccessPassword = Service.Format.MakesUpZero(this.VM.B01GroupPreSetAccessPassword, 8);
            // The password is normalised by MakesUpZero to width 8 and stored back before sending.
            if (this.DoB01SendWork(ReaderService.Command_P(this.VM.B01GroupPreSetAccessPassword), CommandStates.PASSWORD))
                while (this.IsReceiveDataWork)
                {
                    // Polls every 4 ms for the password reply.
                    Thread.Sleep(4);
                    timeOut++;
                    if (timeOut >= 512)
                    {
                        IsReceiveDataWork = false;
                        this.MessageShow(Culture.IetfLanguageTag == "en-US" ? "Access(P) command timeout(2048ms)." : "Access(P)指令超時(2048ms)", true);
                        // Cleared here because the return bypasses the end of the method.
                        this.IsRunning = false;
                        return;
                    }
                }
            //----------------------------- Lock ---------------------------
            //ML
            timeOut = 0;
            // Reached after the password reply, or at once if its send returned false.
            if (this.DoB01SendWork(ReaderService.Command_L(this.VM.B01GroupLockTextBoxMask, this.VM.B01GroupLockTextBoxAction), CommandStates.LOCK))
                while (this.IsReceiveDataWork)
                {
                    // Lock reply wait, up to 2048 ms.
                    Thread.Sleep(4);
                    timeOut++;
                    if (timeOut >= 512)
                    {
                        IsReceiveDataWork = false;
                        this.MessageShow(Culture.IetfLanguageTag == "en-US" ? "Lock(L) command timeout(2048ms)." : "Lock(L)指令超時(2048ms)", true);
                        break;
                    }
                }
            // Final busy-state reset.
            this.IsRunning = false;
        }
        // Pre-Process Lock
        private void DoLockWork()
        {
            // The plain lock worker: one command, one wait.
            var timeOut = 0;
            //----------------------------- Lock ---------------------------
            //ML
            if (this.DoB01SendWork(ReaderService.Command_L(this.VM.B01GroupLockTextBoxMask, this.VM.B01GroupLockTextBoxAction), CommandStates.LOCK))
                while (this.IsReceiveDataWork)
                {
                    // Skipped entirely if the send returned false.
                    Thread.Sleep(4);
                    timeOut++;
                    if (timeOut >= 512)
                    {
                        IsReceiveDataWork = false;
                        this.MessageShow(Culture.IetfLanguageTag == "en-US" ? "Lock(L) command timeout(2048ms)." : "Lock(L)指令超時(2048ms)", true);
                        break;
                    }
                }
            // Clears the flag set by OnB01GroupLockButtonClick.
            this.IsRunning = false;
        }
        // OnClick Lock
        private void OnB01GroupLockButtonClick(object sender, RoutedEventArgs e)
        {
            // Single-worker guard, as for read and write.
            if (!this.IsRunning)
            {
                this.IsRunning = true;
                this.MessageShow(String.Empty, false);

                //檢核是否鎖定
                var lockActionErr = false;
                // Both fields are checked before returning so each error is reported. The Mask
                // check runs second, so its message and focus come last.
                var lockMaskErr = false;
                if ((ValidationStates)this.ValidationState["B01GroupLockTextBoxAction"] != ValidationStates.OK)
                {
                    this.MessageShow(Culture.IetfLanguageTag == "en-US" ? "Lock Action is null or content error." : "Action設定不得為空或內容錯誤", true);
                    this.IsFocus = true;
                    this.IsRunning = false;
                    this.B01GroupLockTextBoxAction.Focus();
                    lockActionErr = true;
                }
                if ((ValidationStates)this.ValidationState["B01GroupLockTextBoxMask"] != ValidationStates.OK)
                {
                    this.MessageShow(Culture.IetfLanguageTag == "en-US" ? "Lock Mask is null or content error." : "Mask設定不得為空或內容錯誤", true);
                    this.IsFocus = true;
                    this.IsRunning = false;
                    this.B01GroupLockTextBoxMask.Focus();
                    lockMaskErr = true;
                }
                // One combined return point stops the attempt if either field failed; IsRunning
                // was already cleared in the failing branch.
                if (lockActionErr || lockMaskErr) return;

                // Dispatch uses the same checkboxes as read and write, giving four lock workers.
                if (this.VM.B01GroupPreSetSelectCheckBoxIsChecked)
                {
                    // A failed select-info check clears IsRunning and starts no worker.
                    if (this.DoB01SelectInfoCheck())
                    {
                        if (this.VM.B01GroupPreSetAccessCheckBoxIsChecked)
                        {
                            //預檢查 沒有密碼
                            if ((ValidationStates)this.ValidationState["B01GroupPreSetAccessPassword"] != ValidationStates.OK)
                            {
                                // Here a missing password falls into if/else rather than
                                // returning, but the outcome is the same: IsRunning cleared and no
                                // worker started.
                                this.MessageShow(Culture.IetfLanguageTag == "en-US" ? "Access(P) command is pre-processed, the field is null" : "Access(P)指令已設為預處理指令，密碼欄位不得為空", true);
                                this.IsFocus = true;
                                this.IsRunning = false;
                                this.B01GroupPreSetAccessPassword.Focus();
                            }
                            else
                            {
                                // Select, password, then lock.
                                this.SettingThread = new Thread(new ThreadStart(this.DoPreSelectAccessLockWork))
                                {
                                    IsBackground = true
                                };
                                this.SettingThread.Start();
                            }
                        }
                        else
                        {
                            // Select, then lock.
                            this.SettingThread = new Thread(new ThreadStart(this.DoPreSelectLockWork))
                            {
                                IsBackground = true
                            };
                            this.SettingThread.Start();
                        }
                    }
                    else this.IsRunning = false;
                }
                else
                {
                    // Without Select, the Access checkbox chooses the worker.
                    if (this.VM.B01GroupPreSetAccessCheckBoxIsChecked)//預檢查
                    {
                        if ((ValidationStates)this.ValidationState["B01GroupPreSetAccessPassword"] != ValidationStates.OK)
                        {
                            // Same password requirement as on the select path.
                            this.MessageShow(Culture.IetfLanguageTag == "en-US" ? "Access(P) command is pre-processed, the field is null" : "Access(P)指令已設為預處理指令，密碼欄位不得為空", true);
                            this.IsFocus = true;
                            this.IsRunning = false;
                            this.B01GroupPreSetAccessPassword.Focus();
                        }
                        else
                        {
                            // Password, then lock.
                            this.SettingThread = new Thread(new ThreadStart(this.DoPreAccessLockWork))
                            {
                                IsBackground = true
                            };
                            this.SettingThread.Start();
                        }
                    }
                    else
                    {
                        // Lock only.
                        this.SettingThread = new Thread(new ThreadStart(this.DoLockWork))
                        {
                            IsBackground = true
                        };
                        this.SettingThread.Start();
                    }
                }
            }
        }
        // OnClick Kill
        private void OnB01ButtonKillClick(object sender, RoutedEventArgs e)
        {
            // Unlike the other actions, there is no IsRunning check and no worker thread. The kill
            // command is sent from the calling thread and its reply is not polled here.
            this.MessageShow(String.Empty, false);
            if ((ValidationStates)this.ValidationState["B01TextBoxKillPassword"] != ValidationStates.OK)//檢查Kill密碼是否為空值
            {
                // Focus returns to the kill password box so the value can be entered.
                this.MessageShow(Culture.IetfLanguageTag == "en-US" ? "Kill password is null." : "寫入銷毀密碼不得為空", true);
                this.B01TextBoxKillPassword.Focus();
            }
            else
                this.DoB01SendWork(ReaderService.Command_K(this.VM.B01TextBoxKillPassword, "0"), CommandStates.KILL);
        }
        //GPIO 10 CheckBox Checked
        private void OnB01GroupGPIOConfigur10Checked(object sender, RoutedEventArgs e)
        {
            this.MessageShow(String.Empty, false);
            // When IsGetGPIOConfiguration10 is set, no command is sent and this handler only
            // updates GPIOConfigurMask.
            if (!this.IsGetGPIOConfiguration10)
            {
                //默認傳送"44"
                this.DoB01SendWork(ReaderService.SetGPIOConfiguration("44"), CommandStates.GPIO_CONFIG_10C);
            }
            // Cleared on every call, so the flag suppresses at most one Checked or Unchecked
            // event.
            this.IsGetGPIOConfiguration10 = false;
            // Bit 0x04 tracks GPIO 10, 0x02 tracks GPIO 11 and 0x01 tracks GPIO 14.
            GPIOConfigurMask = GPIOConfigurMask | 0x04;
        }
        //GPIO 10 CheckBox UnChecked
        private void OnB01GroupGPIOConfigur10UnChecked(object sender, RoutedEventArgs e)
        {
            this.MessageShow(String.Empty, false);
            // Same suppression rule as the Checked handler for this pin.
            if (!this.IsGetGPIOConfiguration10)
            {
                //默認傳送"40"
                this.DoB01SendWork(ReaderService.SetGPIOConfiguration("40"), CommandStates.GPIO_CONFIG_10UC);
            }
            this.IsGetGPIOConfiguration10 = false;
            // The & 0xFB clears only bit 0x04 within the low byte. Example: 0x07 becomes 0x03.
            GPIOConfigurMask = GPIOConfigurMask & 0xFB;
        }
        //GPIO 11 CheckBox Checked
        private void OnB01GroupGPIOConfigur11Checked(object sender, RoutedEventArgs e)
        {
            this.MessageShow(String.Empty, false);
            // A set IsGetGPIOConfiguration11 skips the send for this one event.
            if (!this.IsGetGPIOConfiguration11)
            {
                //默認傳送"22"
                this.DoB01SendWork(ReaderService.SetGPIOConfiguration("22"), CommandStates.GPIO_CONFIG_11C);
            }
            // Reset on every call, whether or not the send was skipped.
            this.IsGetGPIOConfiguration11 = false;
            GPIOConfigurMask = GPIOConfigurMask | 0x02;
        }
        //GPIO 11 CheckBox UnChecked
        private void OnB01GroupGPIOConfigur11UnChecked(object sender, RoutedEventArgs e)
        {
            this.MessageShow(String.Empty, false);
            // Suppression check for the unchecked state of GPIO 11.
            if (!this.IsGetGPIOConfiguration11)
            {
                //默認傳送"20"
                this.DoB01SendWork(ReaderService.SetGPIOConfiguration("20"), CommandStates.GPIO_CONFIG_11UC);
            }
            this.IsGetGPIOConfiguration11 = false;
            // Clears bit 0x02. Example: 0x07 becomes 0x05.
            GPIOConfigurMask = GPIOConfigurMask & 0xFD;
        }
        //GPIO 14 CheckBox Checked
        private void OnB01GroupGPIOConfigur14Checked(object sender, RoutedEventArgs e)
        {
            this.MessageShow(String.Empty, false);
            // A set IsGetGPIOConfiguration14 skips the send for this one event.
            if (!this.IsGetGPIOConfiguration14)
            {
                //默認傳送"11"
                this.DoB01SendWork(ReaderService.SetGPIOConfiguration("11"), CommandStates.GPIO_CONFIG_14C);
            }
            this.IsGetGPIOConfiguration14 = false;
            // Sets bit 0x01 for GPIO 14.
            GPIOConfigurMask = GPIOConfigurMask | 0x01;
        }
        //GPIO 14 CheckBox UnChecked
        private void OnB01GroupGPIOConfigur14UnChecked(object sender, RoutedEventArgs e)
        {
            this.MessageShow(String.Empty, false);
            // Suppression check for the unchecked state of GPIO 14.
            if (!this.IsGetGPIOConfiguration14)
            {
                //默認傳送"10"
                this.DoB01SendWork(ReaderService.SetGPIOConfiguration("10"), CommandStates.GPIO_CONFIG_14UC);
            }
            this.IsGetGPIOConfiguration14 = false;
            // Clears bit 0x01. Example: 0x07 becomes 0x06.
            GPIOConfigurMask = GPIOConfigurMask & 0xFE;
        }
    }
}
