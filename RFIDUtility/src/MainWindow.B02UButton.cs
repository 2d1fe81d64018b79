/*
 * Handles the B02 group of the main window: the read-address presets, the check on the read
 * fields, the U button that starts or stops reads, and the single-shot Q/QR workers. A U click
 * picks a CommandStates value from the read-control and slot-Q boxes and stores it in
 * DoScanProcess. It then starts a background worker in SettingThread that matches the
 * Select/Access pre-command boxes. Repeat runs are tracked by IsB02Repeat and IsB02ThreadRunCtrl,
 * single runs by IsRunning. The workers shown send a command and then poll IsReceiveDataWork until
 * it goes false or a 2048 ms budget runs out.
 */
using System;
using System.Collections.Specialized;
using System.Resources;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using RFID.Service;
using RFID.Utility.Properties;
using RFID.Utility.VM;

namespace RFID.Utility
{
	public partial class MainWindow : Window
	{
		/// <summary>
		/// Keeps the newest entry visible by scrolling to the first added item on each Add. Other
		/// collection actions (remove, reset, move) leave the scroll position alone.
		/// </summary>
		private void B02ListBoxCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (e.Action == NotifyCollectionChangedAction.Add)
			{
				this.B02ListBox.ScrollIntoView(e.NewItems[0]);
			}
		}

		private void OnB02CheckBoxAccessPreCommandChecked(object sender, RoutedEventArgs e)
		{
		}

		/// <summary>
		/// Fills the read address and length from a fixed table keyed by the dropdown index. For
		/// example, index 1 gives address "2" and length "6", and both become OK. Index 4 clears
		/// both, which puts them in DEFAULF so B02ReadCtrlCheck rejects them until the user types
		/// values. Indexes outside 0 to 6 leave the values as they were but still recompute their
		/// validation state.
		/// </summary>
		private void OnB02GroupPreSetReadMemBankDownClosed(object sender, EventArgs e)
		{
			switch ((sender as ComboBox).SelectedIndex)
			{
			case 0:
				this.VM.B02GroupPreSetReadAddress = "0";
				this.VM.B02GroupPreSetReadLength = "4";
				break;
			case 1:
				this.VM.B02GroupPreSetReadAddress = "2";
				this.VM.B02GroupPreSetReadLength = "6";
				break;
			case 2:
				this.VM.B02GroupPreSetReadAddress = "0";
				this.VM.B02GroupPreSetReadLength = "4";
				break;
			case 3:
				this.VM.B02GroupPreSetReadAddress = "0";
				this.VM.B02GroupPreSetReadLength = "1";
				break;
			case 4:
				this.VM.B02GroupPreSetReadAddress = "";
				this.VM.B02GroupPreSetReadLength = "";
				break;
			case 5:
				this.VM.B02GroupPreSetReadAddress = "0";
				this.VM.B02GroupPreSetReadLength = "2";
				break;
			case 6:
				this.VM.B02GroupPreSetReadAddress = "2";
				this.VM.B02GroupPreSetReadLength = "2";
				break;
			}
			// The range checks read the validation state, so it follows the preset values.
			this.ValidationState["B02GroupPreSetReadAddress"] = this.VM.B02GroupPreSetReadAddress == string.Empty ? ValidationStates.DEFAULF : ValidationStates.OK;
			this.ValidationState["B02GroupPreSetReadLength"] = this.VM.B02GroupPreSetReadLength == string.Empty ? ValidationStates.DEFAULF : ValidationStates.OK;
		}

		/// <summary>
		/// With read control on, the read address and length must be valid; false (with a message
		/// and the focus on the field) when they are not. The U and Q buttons check this first.
		/// </summary>
		private bool B02ReadCtrlCheck()
		{
			// With read control off, the address and length are not checked at all, so even empty
			// fields pass.
			if (this.VM.B02GroupReadCtrlCheckBoxIsChecked)
			{
				if ((ValidationStates)this.ValidationState["B02GroupPreSetReadAddress"] != ValidationStates.OK)
				{
					this.MessageShow((this.Culture.IetfLanguageTag == "en-US") ? "Address is null or over range: 0 ~ 0x3FFF" : "讀取位址為空或超出規範值: 0 ~ 0x3FFF", true);
					this.B02GroupPreSetReadAddress.Focus();
					return false;
				}
				// Only reached when the address is OK, so only the first bad field is reported and
				// focused.
				if ((ValidationStates)this.ValidationState["B02GroupPreSetReadLength"] != ValidationStates.OK)
				{
					this.MessageShow((this.Culture.IetfLanguageTag == "en-US") ? "Length is null or over range: 1 ~ 0x20" : "讀取長度為空或超出規範值:1 ~ 0x20", true);
					this.B02GroupPreSetReadLength.Focus();
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Acts as a toggle: a click while a repeat run is active stops it; otherwise it starts a
		/// repeat run or a single run. The read-control check runs before either path, and the
		/// message area is cleared first.
		/// </summary>
		private void OnB02GroupUButtonClick(object sender, RoutedEventArgs e)
		{
			this.MessageShow(string.Empty, false);
			if (!this.B02ReadCtrlCheck()) return;
			// IsB02Repeat is the toggle state; it is set true only after every check passes, so a
			// rejected start leaves the button in its start role.
			if (!this.IsB02Repeat)
			{
				// Repeat mode: the worker loops until the next click clears IsB02Repeat and
				// IsB02ThreadRunCtrl.
				if (this.B02GroupPreSetURepeat.IsChecked.Value)
				{
					if (this.B02GroupPreSetSelectCheckBox.IsChecked.Value)
					{
						// If the select info check fails, no worker starts, but control still
						// falls through to the counter reset below.
						if (this.DoB02SelectInfoCheck())
						{
							if (this.B02GroupPreSetAccessCheckBox.IsChecked.Value)
							{
								// An enabled Access pre-command needs a password; returning here
								// happens before any run state is changed.
								if (this.B02GroupPreSetAccessPassword.Text == string.Empty)
								{
									this.MessageShow((this.Culture.IetfLanguageTag == "en-US") ? "Access(P) command is pre-processed, the field is null" : "Access(P)指令已設為預處理指令，密碼欄位不得為空", true);
									this.IsFocus = true;
									this.B02GroupPreSetAccessPassword.Focus();
									return;
								}
								// The button is relabelled to Stop and LockB02RepeatRun is called
								// with GB02BTN_Q before the worker starts.
								this.IsB02Repeat = true;
								this.VM.B02GroupUButton = ((this.Culture.IetfLanguageTag == "en-US") ? "Stop" : "停止讀取");
								this.LockB02RepeatRun(GroupStatus.GB02BTN_Q);
								// Same four-way choice used in every branch: read control plus
								// slot Q gives B02_UR_SLOTQ, read control alone gives B02_UR, slot
								// Q alone gives B02_U_SLOTQ, and neither gives B02_U.
								if (this.VM.B02GroupReadCtrlCheckBoxIsChecked)
								{
									if (this.VM.B02GroupUSlotQCheckBoxIsChecked)
									{
										this.DoScanProcess = CommandStates.B02_UR_SLOTQ;
									}
									else
									{
										this.DoScanProcess = CommandStates.B02_UR;
									}
								}
								else if (this.VM.B02GroupUSlotQCheckBoxIsChecked)
								{
									this.DoScanProcess = CommandStates.B02_U_SLOTQ;
								}
								else
								{
									this.DoScanProcess = CommandStates.B02_U;
								}
								// Set before the thread starts, so the worker sees true from its
								// first pass; the stop branch sets it back to false.
								this.IsB02ThreadRunCtrl = true;
								// A background thread does not keep the process alive if the
								// window closes during a run.
								this.SettingThread = new Thread(new ThreadStart(this.DoB02PreSelectAccessURWork))
								{
									IsBackground = true
								};
								this.SettingThread.Start();
							}
							else
							{
								// Select without Access: same setup, but the worker is
								// DoB02PreSelectURWork.
								this.IsB02Repeat = true;
								this.VM.B02GroupUButton = ((this.Culture.IetfLanguageTag == "en-US") ? "Stop" : "停止讀取");
								this.LockB02RepeatRun(GroupStatus.GB02BTN_Q);
								if (this.VM.B02GroupReadCtrlCheckBoxIsChecked)
								{
									if (this.VM.B02GroupUSlotQCheckBoxIsChecked)
									{
										this.DoScanProcess = CommandStates.B02_UR_SLOTQ;
									}
									else
									{
										this.DoScanProcess = CommandStates.B02_UR;
									}
								}
								else if (this.VM.B02GroupUSlotQCheckBoxIsChecked)
								{
									this.DoScanProcess = CommandStates.B02_U_SLOTQ;
								}
								else
								{
									this.DoScanProcess = CommandStates.B02_U;
								}
								this.IsB02ThreadRunCtrl = true;
								this.SettingThread = new Thread(new ThreadStart(this.DoB02PreSelectURWork))
								{
									IsBackground = true
								};
								this.SettingThread.Start();
							}
						}
					}
					else if (this.B02GroupPreSetAccessCheckBox.IsChecked.Value)
					{
						if (this.B02GroupPreSetAccessPassword.Text == string.Empty)
						{
							this.MessageShow((this.Culture.IetfLanguageTag == "en-US") ? "Access(P) command is pre-processed, the field is null" : "Access(P)指令已設為預處理指令，密碼欄位不得為空", true);
							this.IsFocus = true;
							this.B02GroupPreSetAccessPassword.Focus();
							return;
						}
						this.IsB02Repeat = true;
						this.VM.B02GroupUButton = ((this.Culture.IetfLanguageTag == "en-US") ? "Stop" : "停止讀取");
						this.LockB02RepeatRun(GroupStatus.GB02BTN_Q);
						if (this.VM.B02GroupReadCtrlCheckBoxIsChecked)
						{
							if (this.VM.B02GroupUSlotQCheckBoxIsChecked)
							{
								this.DoScanProcess = CommandStates.B02_UR_SLOTQ;
							}
							else
							{
								this.DoScanProcess = CommandStates.B02_UR;
							}
						}
						else if (this.VM.B02GroupUSlotQCheckBoxIsChecked)
						{
							this.DoScanProcess = CommandStates.B02_U_SLOTQ;
						}
						else
						{
							this.DoScanProcess = CommandStates.B02_U;
						}
						this.IsB02ThreadRunCtrl = true;
						this.SettingThread = new Thread(new ThreadStart(this.DoB02PreAccessURWork))
						{
							IsBackground = true
						};
						this.SettingThread.Start();
					}
					else
					{
						// No pre-commands: the worker is DoB02URWork.
						this.IsB02Repeat = true;
						this.VM.B02GroupUButton = ((this.Culture.IetfLanguageTag == "en-US") ? "Stop" : "停止讀取");
						this.LockB02RepeatRun(GroupStatus.GB02BTN_Q);
						if (this.VM.B02GroupReadCtrlCheckBoxIsChecked)
						{
							if (this.VM.B02GroupUSlotQCheckBoxIsChecked)
							{
								this.DoScanProcess = CommandStates.B02_UR_SLOTQ;
							}
							else
							{
								this.DoScanProcess = CommandStates.B02_UR;
							}
						}
						else if (this.VM.B02GroupUSlotQCheckBoxIsChecked)
						{
							this.DoScanProcess = CommandStates.B02_U_SLOTQ;
						}
						else
						{
							this.DoScanProcess = CommandStates.B02_U;
						}
						this.IsB02ThreadRunCtrl = true;
						this.SettingThread = new Thread(new ThreadStart(this.DoB02URWork))
						{
							IsBackground = true
						};
						this.SettingThread.Start();
					}
					// The tag count, average time and run counters are reset to zero after the
					// worker is started.
					this.VM.B02GroupRecordTextBlockTagCount = "0";
					this.VM.B02GroupRecordTextBlockTimeAvgCount = "0";
					this.B02Item02CommandRunTimesCount = 0.0;
					this.B02ListViewTagCount = 0;
					return;
				}
				// Single mode: while IsRunning is true, further clicks do nothing, so only one
				// single-shot worker is in flight at a time.
				if (!this.IsRunning)
				{
					// IsRunning is claimed before validation, so every rejecting path below sets
					// it back to false. The Q workers in this file clear it when they finish.
					this.IsRunning = true;
					if (this.B02GroupPreSetSelectCheckBox.IsChecked.Value)
					{
						if (this.DoB02SelectInfoCheck())
						{
							if (this.B02GroupPreSetAccessCheckBox.IsChecked.Value)
							{
								if (this.B02GroupPreSetAccessPassword.Text == string.Empty)
								{
									this.MessageShow((this.Culture.IetfLanguageTag == "en-US") ? "Access(P) command is pre-processed, the field is null" : "Access(P)指令已設為預處理指令，密碼欄位不得為空", true);
									this.IsFocus = true;
									this.IsRunning = false;
									this.B02GroupPreSetAccessPassword.Focus();
									return;
								}
								if (this.VM.B02GroupReadCtrlCheckBoxIsChecked)
								{
									if (this.VM.B02GroupUSlotQCheckBoxIsChecked)
									{
										this.DoScanProcess = CommandStates.B02_UR_SLOTQ;
									}
									else
									{
										this.DoScanProcess = CommandStates.B02_UR;
									}
								}
								else if (this.VM.B02GroupUSlotQCheckBoxIsChecked)
								{
									this.DoScanProcess = CommandStates.B02_U_SLOTQ;
								}
								else
								{
									this.DoScanProcess = CommandStates.B02_U;
								}
								// Single runs do not set IsB02Repeat or IsB02ThreadRunCtrl and do
								// not reset the counters.
								this.SettingThread = new Thread(new ThreadStart(this.DoB02SinglePreSelectAccessURWork))
								{
									IsBackground = true
								};
								this.SettingThread.Start();
								return;
							}
							if (this.VM.B02GroupReadCtrlCheckBoxIsChecked)
							{
								if (this.VM.B02GroupUSlotQCheckBoxIsChecked)
								{
									this.DoScanProcess = CommandStates.B02_UR_SLOTQ;
								}
								else
								{
									this.DoScanProcess = CommandStates.B02_UR;
								}
							}
							else if (this.VM.B02GroupUSlotQCheckBoxIsChecked)
							{
								this.DoScanProcess = CommandStates.B02_U_SLOTQ;
							}
							else
							{
								this.DoScanProcess = CommandStates.B02_U;
							}
							this.SettingThread = new Thread(new ThreadStart(this.DoB02SinglePreSelectURWork))
							{
								IsBackground = true
							};
							this.SettingThread.Start();
							return;
						}
						else this.IsRunning = false;
					}
					else if (this.B02GroupPreSetAccessCheckBox.IsChecked.Value)
					{
						if (this.B02GroupPreSetAccessPassword.Text == string.Empty)
						{
							this.MessageShow((this.Culture.IetfLanguageTag == "en-US") ? "Access(P) command is pre-processed, the field is null" : "Access(P)指令已設為預處理指令，密碼欄位不得為空", true);
							this.IsFocus = true;
							this.IsRunning = false;
							this.B02GroupPreSetAccessPassword.Focus();
							return;
						}
						if (this.VM.B02GroupReadCtrlCheckBoxIsChecked)
						{
							if (this.VM.B02GroupUSlotQCheckBoxIsChecked)
							{
								this.DoScanProcess = CommandStates.B02_UR_SLOTQ;
							}
							else
							{
								this.DoScanProcess = CommandStates.B02_UR;
							}
						}
						else if (this.VM.B02GroupUSlotQCheckBoxIsChecked)
						{
							this.DoScanProcess = CommandStates.B02_U_SLOTQ;
						}
						else
						{
							this.DoScanProcess = CommandStates.B02_U;
						}
						this.SettingThread = new Thread(new ThreadStart(this.DoB02SinglePreAccessURWork))
						{
							IsBackground = true
						};
						this.SettingThread.Start();
						return;
					}
					else
					{
						if (this.VM.B02GroupReadCtrlCheckBoxIsChecked)
						{
							if (this.VM.B02GroupUSlotQCheckBoxIsChecked)
							{
								this.DoScanProcess = CommandStates.B02_UR_SLOTQ;
							}
							else
							{
								this.DoScanProcess = CommandStates.B02_UR;
							}
						}
						else if (this.VM.B02GroupUSlotQCheckBoxIsChecked)
						{
							this.DoScanProcess = CommandStates.B02_U_SLOTQ;
						}
						else
						{
							this.DoScanProcess = CommandStates.B02_U;
						}
						this.SettingThread = new Thread(new ThreadStart(this.DoB02SingleURWork))
						{
							IsBackground = true
						};
						this.SettingThread.Start();
					}
				}
			}
			else
			{
				// Stop path: clears the repeat flag, calls UIControlStatus with false for
				// UITempControlPackets and true for UIControlPackets, and restores the Multi(U)
				// label.
				this.IsB02Repeat = false;
				this.UIControlStatus(this.UITempControlPackets, false);
				this.UIControlStatus(this.UIControlPackets, true);
				this.VM.B02GroupUButton = ((this.Culture.IetfLanguageTag == "en-US") ? "Multi(U)" : "讀取(U)");
				this.IsB02ThreadRunCtrl = false;
			}
		}

		/// <summary>
		/// Sends one QR or Q command, chosen by DoScanProcess. Any other state sends nothing and
		/// skips the wait.
		/// </summary>
		private void DoB02SingleQRWork()
		{
			int delay = 0;
			bool isSent = false;
			switch (this.DoScanProcess)
			{
			case CommandStates.B02_QR:
				isSent = this.DoB02SendWork(this.ReaderService.Command_QR(this.VM.B02GroupPreSetReadMemBank.Tag, this.VM.B02GroupPreSetReadAddress, this.VM.B02GroupPreSetReadLength), CommandStates.B02_QR);
				break;
			case CommandStates.B02_Q:
				isSent = this.DoB02SendWork(this.ReaderService.Command_Q(), CommandStates.B02_Q);
				break;
			default:
				isSent = false;
				break;
			}
			if (isSent)
			{
				delay = 0;
				// Polls every 4 ms; 512 polls give the 2048 ms quoted in the timeout message. On
				// timeout the flag is cleared here so later waits do not inherit it.
				while (this.IsReceiveDataWork)
				{
					Thread.Sleep(4);
					delay++;
					if (delay >= 512)
					{
						this.IsReceiveDataWork = false;
						this.MessageShow((this.Culture.IetfLanguageTag == "en-US") ? "EPC(Q) command timeout(2048ms)." : "EPC(Q)指令超時(2048ms)", true);
						break;
					}
				}
			}
			// Reached on success, on timeout and when nothing was sent, so the next single click
			// is always accepted afterwards.
			this.IsRunning = false;
		}

		/// <summary>
		/// Runs the Access (P) pre-command first, then the same QR/Q step as DoB02SingleQRWork.
		/// </summary>
		private void DoB02SinglePreAccessQRWork()
		{
			int delay = 0;
			bool isSent = false;
			// The password goes through Format.MakesUpZero with 8 and is written back to the view
			// model before it is sent.
			this.VM.B02GroupPreSetAccessPassword = Format.MakesUpZero(this.VM.B02GroupPreSetAccessPassword, 8);
			// If the P send returns false, no wait happens and the QR/Q step still runs.
			if (this.DoB02SendWork(this.ReaderService.Command_P(this.VM.B02GroupPreSetAccessPassword), CommandStates.B02_P))
			{
				while (this.IsReceiveDataWork)
				{
					Thread.Sleep(4);
					delay++;
					// A P timeout ends the whole run: IsRunning is released and no QR/Q command is
					// sent.
					if (delay >= 512)
					{
						this.IsReceiveDataWork = false;
						this.MessageShow((this.Culture.IetfLanguageTag == "en-US") ? "Access(P) command timeout(2048ms)." : "Access(P)指令超時(2048ms)", true);
						this.IsRunning = false;
						return;
					}
				}
			}
			switch (this.DoScanProcess)
			{
			case CommandStates.B02_QR:
				isSent = this.DoB02SendWork(this.ReaderService.Command_QR(this.VM.B02GroupPreSetReadMemBank.Tag, this.VM.B02GroupPreSetReadAddress, this.VM.B02GroupPreSetReadLength), CommandStates.B02_QR);
				break;
			case CommandStates.B02_Q:
				isSent = this.DoB02SendWork(this.ReaderService.Command_Q(), CommandStates.B02_Q);
				break;
			default:
				isSent = false;
				break;
			}
			if (isSent)
			{
				// The counter is reset so the QR/Q reply gets its own 2048 ms budget, separate
				// from the time spent waiting on P.
				delay = 0;
				while (this.IsReceiveDataWork)
				{
					Thread.Sleep(4);
					delay++;
					if (delay >= 512)
					{
						this.IsReceiveDataWork = false;
						this.MessageShow((this.Culture.IetfLanguageTag == "en-US") ? "EPC(Q) command timeout(2048ms)." : "EPC(Q)指令超時(2048ms)", true);
						break;
					}
				}
			}
			// Released on every path that reaches the end, whether the QR/Q step succeeded, timed
			// out or sent nothing.
			this.IsRunning = false;
		}
	}
}
