using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Microsoft.Win32;
using RFID.Utility.VM;

namespace RFID.Utility
{
    /// <summary>
    /// Page 2 (B02): the Q button, the record list's save / clear / sort, the inner tabs and the
    /// command list ("Inventory4P") with its editor, drag, open / save and run.
    /// </summary>
    public partial class MainWindow
    {
        #region B02 command list run

        /// <summary>
        /// Index in B02Item02Commands of the command the list run is on.
        /// </summary>
        private int B02Item02RunIndex;

        /// <summary>
        /// True while the list run waits for the reply to the command it has sent.
        /// </summary>
        private bool IsB02Item02Sent;

        /// <summary>
        /// When the awaited reply last made progress: the send, or the last tag line of a U / UR.
        /// </summary>
        private DateTime B02Item02WaitStart;

        #endregion

        #region B02 layout helpers

        /// <summary>
        /// A captioned row: the resource text named by key, then the input.
        /// </summary>
        private static StackPanel B02Labeled(string key, UIElement input)
        {
            var row = Stack(Caption(new TextBlock { MinWidth = 80 }, TextBlock.TextProperty, key), input);
            row.Orientation = Orientation.Horizontal;
            return row;
        }

        /// <summary>
        /// A record counter: the resource text named by key (a format with {0}) filled with the
        /// view-model member named by path. Follows culture changes and the member's changes.
        /// </summary>
        private static TextBlock B02RecordText(string key, string path)
        {
            var text = new MultiBinding { Converter = new B02RecordTextConverter() };
            text.Bindings.Add(new Binding(key) { Source = CulturesHelper.ResourceProvider });
            text.Bindings.Add(new Binding(path));
            var block = new TextBlock();
            BindingOperations.SetBinding(block, TextBlock.TextProperty, text);
            return block;
        }

        /// <summary>
        /// Formats a record counter: values[0] is the format, values[1] the count text.
        /// </summary>
        private class B02RecordTextConverter : IMultiValueConverter
        {
            public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            {
                return values[0] is string format ? string.Format(format, values[1] as string ?? string.Empty) : string.Empty;
            }

            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }

        #endregion

        #region B02 Q button

        /// <summary>
        /// The Q button works like the U button: while a repeated Q / QR run goes it stops it;
        /// otherwise it starts a single or repeated run (B02GroupPreSetQRepeat), preceded by
        /// Select, Access(P), both or neither. Read control turns Q into QR.
        /// </summary>
        private void OnB02GroupQButtonClick(object sender, RoutedEventArgs e)
        {
            this.MessageShow(string.Empty, false);
            if (!this.B02ReadCtrlCheck()) return;

            if (this.IsB02Repeat)
            {
                // Stop gives the page back and lets the repeat worker finish its pass.
                this.IsB02Repeat = false;
                this.UIControlStatus(this.UITempControlPackets, false);
                this.UIControlStatus(this.UIControlPackets, true);
                this.VM.B02GroupQButton = (this.Culture.IetfLanguageTag == "en-US") ? "EPC(Q)" : "讀取(Q)";
                this.IsB02ThreadRunCtrl = false;
                return;
            }

            bool isSelect = this.B02GroupPreSetSelectCheckBox.IsChecked.Value;
            bool isAccess = this.B02GroupPreSetAccessCheckBox.IsChecked.Value;
            if (this.B02GroupPreSetQRepeat.IsChecked.Value)
            {
                if (!this.B02PreSetCheck(isSelect, isAccess)) return;
                this.IsB02Repeat = true;
                this.VM.B02GroupQButton = (this.Culture.IetfLanguageTag == "en-US") ? "Stop" : "停止讀取";
                // The same controls as for a repeated U run are locked, with the U button in
                // place of the Q button, which stays the Stop button.
                this.LockB02RepeatRun(GroupStatus.GB02BTN_U);
                this.DoScanProcess = this.VM.B02GroupReadCtrlCheckBoxIsChecked ? CommandStates.B02_QR : CommandStates.B02_Q;
                this.IsB02ThreadRunCtrl = true;
                ThreadStart work = isSelect
                    ? (isAccess ? new ThreadStart(this.DoB02PreSelectAccessQRWork) : this.DoB02PreSelectQRWork)
                    : (isAccess ? new ThreadStart(this.DoB02PreAccessQRWork) : this.DoB02QRWork);
                this.SettingThread = new Thread(work) { IsBackground = true };
                this.SettingThread.Start();
                // As for a repeated U run, the tag count and rate start again.
                this.VM.B02GroupRecordTextBlockTagCount = "0";
                this.VM.B02GroupRecordTextBlockTimeAvgCount = "0";
                this.B02Item02CommandRunTimesCount = 0.0;
                this.B02ListViewTagCount = 0;
                return;
            }

            // IsRunning stops a second single run while one is in progress; each single worker
            // clears it when it ends.
            if (!this.IsRunning)
            {
                if (!this.B02PreSetCheck(isSelect, isAccess)) return;
                this.IsRunning = true;
                this.DoScanProcess = this.VM.B02GroupReadCtrlCheckBoxIsChecked ? CommandStates.B02_QR : CommandStates.B02_Q;
                ThreadStart work = isSelect
                    ? (isAccess ? new ThreadStart(this.DoB02SinglePreSelectAccessQRWork) : this.DoB02SinglePreSelectQRWork)
                    : (isAccess ? new ThreadStart(this.DoB02SinglePreAccessQRWork) : this.DoB02SingleQRWork);
                this.SettingThread = new Thread(work) { IsBackground = true };
                this.SettingThread.Start();
            }
        }

        /// <summary>
        /// Checks the Select fields and the access password of the pre-steps that are on, as the
        /// U button does.
        /// </summary>
        private bool B02PreSetCheck(bool isSelect, bool isAccess)
        {
            if (isSelect && !this.DoB02SelectInfoCheck()) return false;
            if (isAccess && this.B02GroupPreSetAccessPassword.Text == string.Empty)
            {
                this.MessageShow((this.Culture.IetfLanguageTag == "en-US") ? "Access(P) command is pre-processed, the field is null" : "Access(P)指令已設為預處理指令，密碼欄位不得為空", true);
                this.IsFocus = true;
                this.B02GroupPreSetAccessPassword.Focus();
                return false;
            }
            return true;
        }

        #endregion

        #region B02 record list

        /// <summary>
        /// Writes the record list, in the order shown, to a file the user picks: one line per
        /// tag with PC, EPC, CRC16, read data, count and percentage, comma separated.
        /// </summary>
        private void OnB02ButtonSaveClick(object sender, RoutedEventArgs e)
        {
            var dialog = new SaveFileDialog
            {
                Filter = "CSV (*.csv)|*.csv|Text (*.txt)|*.txt",
                DefaultExt = ".csv",
                FileName = string.Format("B02Record_{0:yyyyMMdd_HHmmss}", DateTime.Now)
            };
            if (dialog.ShowDialog(this) != true) return;

            try
            {
                using (var writer = new StreamWriter(dialog.FileName, false, Encoding.UTF8))
                {
                    writer.WriteLine("PC,EPC,CRC16,Read,Count,Percentage");
                    foreach (B02ListViewItem item in CollectionViewSource.GetDefaultView(this.VM.B02ListViewItemsSource))
                        writer.WriteLine(string.Join(",", item.B02PC, item.B02EPC, item.B02CRC16, item.B02Read, item.B02Count, item.B02Percentage));
                }
                this.MessageShow(string.Format((this.Culture.IetfLanguageTag == "en-US") ? "Record saved: {0}" : "記錄已儲存: {0}", dialog.FileName), false);
            }
            catch (Exception ex)
            {
                this.MessageShow(ex.Message, true);
            }
        }

        /// <summary>
        /// Empties the record list, its counters and the page 2 message log.
        /// </summary>
        private void OnB02ButtonClearClick(object sender, RoutedEventArgs e)
        {
            this.VM.B02ListViewItemsSource.Clear();
            this.B02ListViewList.Clear();
            this.B02ListViewRunCount = 0;
            this.B02ListViewTagCount = 0;
            this.B02Item02CommandRunTimesCount = 0.0;
            this.VM.B02GroupRecordTextBlockCount = "0";
            this.VM.B02GroupRecordTextBlockTagCount = "0";
            this.VM.B02GroupRecordTextBlockRunCount = "0";
            this.VM.B02GroupRecordTextBlockTimeAvgCount = "0";
            this.B02ListBox.Items.Clear();
        }

        /// <summary>
        /// Sorts the record list by the member the clicked column shows; a second click on the
        /// same column reverses the order.
        /// </summary>
        private void OnB02ListViewQUHeaderClick(object sender, RoutedEventArgs e)
        {
            // Only column headers sort; the padding header to the right of the last column has no
            // column.
            if (!(e.OriginalSource is GridViewColumnHeader header) || header.Column == null) return;
            if (!(header.Column.DisplayMemberBinding is Binding binding)) return;

            string sortBy = binding.Path.Path;
            ICollectionView view = CollectionViewSource.GetDefaultView(this.VM.B02ListViewItemsSource);
            ListSortDirection direction = ListSortDirection.Ascending;
            if (view.SortDescriptions.Count > 0 && view.SortDescriptions[0].PropertyName == sortBy
                && view.SortDescriptions[0].Direction == ListSortDirection.Ascending)
                direction = ListSortDirection.Descending;
            this.Sort(sortBy, direction, this.VM.B02ListViewItemsSource);
        }

        #endregion

        #region B02 inner tabs

        /// <summary>
        /// The item radio's Tag is the one-based inner tab number (1 = Inventory, 2 = the command
        /// list).
        /// </summary>
        private void OnRadioButtonB02ItemChecked(object sender, RoutedEventArgs e)
        {
            RadioButton rb = sender as RadioButton;
            if (this.B02TabControlItem == null) return;
            switch (Convert.ToInt32(rb.Tag.ToString()))
            {
                case 1:
                    this.B02TabControlItem.SelectedIndex = 0;
                    break;
                case 2:
                    this.B02TabControlItem.SelectedIndex = 1;
                    break;
            }
        }

        /// <summary>
        /// A change of inner tab clears the message line, as a change of page does. Selection
        /// changes of the combos inside bubble through here too and are left alone; the first
        /// selection comes while the window is built, before the view model exists.
        /// </summary>
        private void B02TabControlItemSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.OriginalSource != this.B02TabControlItem || this.VM == null) return;
            this.MessageShow(string.Empty, false);
        }

        #endregion

        #region B02 command list

        /// <summary>
        /// Moves the dragged command to the row it is dropped on. The blank last entry stays
        /// last: it is not dragged, and a drop on it moves the command to just before it.
        /// </summary>
        private void OnB02Item02ListBoxDrop(object sender, DragEventArgs e)
        {
            var listBox = (ListBox)sender;
            if (listBox != this.DragSource) return;
            var source = e.Data.GetData(typeof(B02Item02Command)) as B02Item02Command;
            var target = GetDataFromListBox(listBox, e.GetPosition(listBox)) as B02Item02Command;
            if (source == null) return;

            int last = this.B02Item02Commands.Count - 1;
            int from = this.B02Item02Commands.IndexOf(source);
            int to = target == null ? last : this.B02Item02Commands.IndexOf(target);
            if (from < 0 || from == last || to < 0) return;
            if (to == last) to = last - 1;
            if (from != to) this.B02Item02Commands.Move(from, to);
        }

        /// <summary>
        /// Replaces the command list with the commands of a file written by the list's Save:
        /// one command per line, read back by B02Item02Command.FromLine. A line that cannot be
        /// read leaves the list as it was.
        /// </summary>
        private void OnB02Item02BtnOpenClick(object sender, RoutedEventArgs e)
        {
            var dialog = new OpenFileDialog { Filter = "Text (*.txt)|*.txt|All (*.*)|*.*", DefaultExt = ".txt" };
            if (dialog.ShowDialog(this) != true) return;

            var commands = new List<B02Item02Command>();
            int lineNumber = 0;
            try
            {
                foreach (string line in File.ReadAllLines(dialog.FileName))
                {
                    lineNumber++;
                    if (string.IsNullOrWhiteSpace(line)) continue;
                    commands.Add(B02Item02Command.FromLine(line));
                }
            }
            catch (Exception ex)
            {
                this.MessageShow(string.Format((this.Culture.IetfLanguageTag == "en-US") ? "{0} line {1}: {2}" : "{0} 第{1}行: {2}", dialog.FileName, lineNumber, ex.Message), true);
                return;
            }

            // The list shown is this same collection, so it is refilled in place.
            this.B02Item02Commands.Clear();
            foreach (var command in commands) this.B02Item02Commands.Add(command);
            this.B02Item02Commands.Add(new B02Item02Command());
            this.MessageShow(string.Format((this.Culture.IetfLanguageTag == "en-US") ? "{0} commands read: {1}" : "已讀取{0}個指令: {1}", commands.Count, dialog.FileName), false);
        }

        /// <summary>
        /// Writes the command list to a file, one command per line; blank entries are left out.
        /// </summary>
        private void OnB02Item02BtnSaveClick(object sender, RoutedEventArgs e)
        {
            var dialog = new SaveFileDialog { Filter = "Text (*.txt)|*.txt|All (*.*)|*.*", DefaultExt = ".txt", FileName = "Inventory4P" };
            if (dialog.ShowDialog(this) != true) return;

            try
            {
                File.WriteAllLines(dialog.FileName, this.B02Item02Commands.Where(c => !c.IsEmpty).Select(c => c.ToLine()));
                this.MessageShow(string.Format((this.Culture.IetfLanguageTag == "en-US") ? "Command list saved: {0}" : "指令清單已儲存: {0}", dialog.FileName), false);
            }
            catch (Exception ex)
            {
                this.MessageShow(ex.Message, true);
            }
        }

        /// <summary>
        /// Runs the command list once from the top, or stops a run in progress. The run is driven
        /// by the B02Item02Process timer (DoB02Item02ProcessWork).
        /// </summary>
        private void OnB02Item02BtnClick(object sender, RoutedEventArgs e)
        {
            if (this.B02Item02Process.IsEnabled)
            {
                this.B02Item02ProcessEnd((this.Culture.IetfLanguageTag == "en-US") ? "Process stop" : "執行停止", false);
                return;
            }

            this.MessageShow(string.Empty, false);
            if (!this.B02Item02Commands.Any(c => !c.IsEmpty))
            {
                this.MessageShow((this.Culture.IetfLanguageTag == "en-US") ? "The command list is empty." : "指令清單為空", true);
                return;
            }

            this.B02Item02RunIndex = 0;
            this.IsB02Item02Sent = false;
            // The page is locked while the list runs, except the run button, which stops it.
            this.UITempControlPackets.Clear();
            this.UITempControlPackets.Add(new UIControl(GroupStatus.BORDER_PAGES, false));
            this.UITempControlPackets.Add(new UIControl(GroupStatus.BORDER_CULTURE, false));
            this.UITempControlPackets.Add(new UIControl(GroupStatus.BORDER_LIGHT, false));
            this.UITempControlPackets.Add(new UIControl(GroupStatus.BORDER_SET, false));
            this.UITempControlPackets.Add(new UIControl(GroupStatus.GB02BTN_U, false));
            this.UITempControlPackets.Add(new UIControl(GroupStatus.GB02BTN_Q, false));
            this.UITempControlPackets.Add(new UIControl(GroupStatus.GB02BTN_CLR, false));
            this.UITempControlPackets.Add(new UIControl(GroupStatus.GB02BTN_SAVE, false));
            this.UIControlStatus(this.UITempControlPackets, true);
            this.B02Item02ListBox.IsEnabled = false;
            this.B02Item02Process.Start();
        }

        /// <summary>
        /// One tick of the list run (every 6 ms on the window's thread). While the command sent
        /// waits for its reply, it checks the time-out; once the reply has come (the reply
        /// handler clears IsReceiveDataWork), it sends the next non-blank command with
        /// DoB02SendWork in its B02ITEM02_* state. After the last command the run ends.
        /// </summary>
        private void DoB02Item02ProcessWork(object sender, EventArgs e)
        {
            if (this.IsB02Item02Sent)
            {
                var sent = this.B02Item02Commands[Math.Min(this.B02Item02RunIndex, this.B02Item02Commands.Count - 1)];
                bool isU = sent.Kind == B02Item02Command.CommandKind.U || sent.Kind == B02Item02Command.CommandKind.UR;
                if (this.IsReceiveDataWork)
                {
                    // As for the U button, a U / UR waits up to 3 s after its last tag line; any
                    // other command 2048 ms from the send.
                    if (isU && this.IsReceiveSubDataWork)
                    {
                        this.IsReceiveSubDataWork = false;
                        this.B02Item02WaitStart = DateTime.Now;
                    }
                    int limit = isU ? 3000 : 2048;
                    if ((DateTime.Now - this.B02Item02WaitStart).TotalMilliseconds >= limit)
                    {
                        this.IsReceiveDataWork = false;
                        this.B02Item02ProcessEnd(string.Format((this.Culture.IetfLanguageTag == "en-US") ? "{0} command timeout({1}ms) and break process." : "{0}指令超時({1}ms)，執行中斷。", sent.DisplayText, limit), true);
                    }
                    return;
                }
                this.IsB02Item02Sent = false;
                this.B02Item02RunIndex++;
            }

            // A command still in flight from elsewhere is waited for.
            if (this.IsReceiveDataWork) return;

            while (this.B02Item02RunIndex < this.B02Item02Commands.Count && this.B02Item02Commands[this.B02Item02RunIndex].IsEmpty)
                this.B02Item02RunIndex++;
            if (this.B02Item02RunIndex >= this.B02Item02Commands.Count)
            {
                this.B02Item02ProcessEnd((this.Culture.IetfLanguageTag == "en-US") ? "Process end" : "執行結束", false);
                return;
            }

            var command = this.B02Item02Commands[this.B02Item02RunIndex];
            byte[] frame;
            try
            {
                frame = command.GetCommand(this.ReaderService);
            }
            catch (Exception ex)
            {
                this.B02Item02ProcessEnd(string.Format("{0}: {1}", command.DisplayText, ex.Message), true);
                return;
            }

            this.B02Item02ListBox.SelectedIndex = this.B02Item02RunIndex;
            this.B02Item02WaitStart = DateTime.Now;
            this.IsReceiveSubDataWork = false;
            // DoB02SendWork counts the runs of the U button only; a U / UR of the list is a run
            // too, the divisor of the record list's percentages. Like DoB02SendWork, it is
            // counted before the send, so its reply already finds it.
            if (command.Kind == B02Item02Command.CommandKind.U || command.Kind == B02Item02Command.CommandKind.UR)
                this.B02ListViewRunCount++;
            // DoB02SendWork shows the reason when the send fails.
            if (!this.DoB02SendWork(frame, B02Item02State(command)))
            {
                this.B02Item02ProcessEnd(null, true);
                return;
            }
            this.IsB02Item02Sent = true;
        }

        /// <summary>
        /// The reply state of a list command.
        /// </summary>
        private static CommandStates B02Item02State(B02Item02Command command)
        {
            switch (command.Kind)
            {
                case B02Item02Command.CommandKind.T: return CommandStates.B02ITEM02_T;
                case B02Item02Command.CommandKind.P: return CommandStates.B02ITEM02_P;
                case B02Item02Command.CommandKind.R: return CommandStates.B02ITEM02_R;
                case B02Item02Command.CommandKind.W: return CommandStates.B02ITEM02_W;
                case B02Item02Command.CommandKind.L: return CommandStates.B02ITEM02_L;
                case B02Item02Command.CommandKind.U:
                    return command.SlotQ == string.Empty ? CommandStates.B02ITEM02_U : CommandStates.B02ITEM02_U_SLOTQ;
                case B02Item02Command.CommandKind.UR:
                    return command.SlotQ == string.Empty ? CommandStates.B02ITEM02_UR : CommandStates.B02ITEM02_UR_SLOTQ;
                case B02Item02Command.CommandKind.Q: return CommandStates.B02ITEM02_Q;
                case B02Item02Command.CommandKind.QR: return CommandStates.B02ITEM02_QR;
                default: return CommandStates.B02ITEM02_CUSTOMIZE;
            }
        }

        /// <summary>
        /// Ends the list run and gives the page back; message null keeps the message shown.
        /// </summary>
        private void B02Item02ProcessEnd(string message, bool err)
        {
            this.B02Item02Process.Stop();
            this.IsB02Item02Sent = false;
            this.UIControlStatus(this.UITempControlPackets, false);
            this.UIControlStatus(this.UIControlPackets, true);
            this.B02Item02ListBox.IsEnabled = true;
            if (message != null) this.MessageShow(message, err);
        }

        #endregion
    }
}
