using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;
using RFID.Utility.VM;

namespace RFID.Utility.ViewModel
{
    /// <summary>
    /// View model of MainWindow (its DataContext): one property per control the code reads or
    /// writes, the item lists of the combo boxes and the row lists of the list views.
    /// </summary>
    public class MainWindowViewModel : Notifier
    {
        /// <summary>
        /// Builds the combo lists and points every combo at its starting item.
        /// </summary>
        public MainWindowViewModel()
        {
            // The presets of the bank combos (MainWindow.B01ReadWriteLock, .B02UButton, .B04Gui: *MemBankDownClosed) fill in
            // address and length by index: 0 "0,4", 1 "2,6", 2 "0,4", 3 "0,1", 4 empty, 5 "0,2",
            // 6 "2,2". The contents follow the labels of MainWindow.B04Gui; each Tag is the bank number
            // ReaderService sends (RESERVED = 0, EPC = 1, TID = 2, USER = 3).
            this.MemBank = new ObservableCollection<BaudRate>
            {
                new BaudRate { Content = "EPC", Tag = "1" },
                new BaudRate { Content = "TID", Tag = "2" },
                new BaudRate { Content = "USER", Tag = "3" },
                new BaudRate { Content = "PC", Tag = "1" },
                new BaudRate { Content = "RESERVED", Tag = "0" },
                new BaudRate { Content = "USER[0]", Tag = "3" },
                new BaudRate { Content = "USER[2]", Tag = "3" }
            };

            // The GPIO replies index this list with the pin mask 0 ~ 7 (bit 2 = GPIO 10, bit 1 =
            // GPIO 11, bit 0 = GPIO 14), and the commands send "7" + Tag (mask 7, then the value).
            this.GPIOConfig = new ObservableCollection<BaudRate>();
            for (int value = 0; value < 8; value++)
                this.GPIOConfig.Add(new BaudRate { Content = Convert.ToString(value, 2).PadLeft(3, '0'), Tag = value.ToString("X") });

            // Command_U(q) / Command_UR(q, ...) take the slot Q as hex, 0 ~ 0xA.
            this.SlotQ = new ObservableCollection<BaudRate>();
            for (int q = 0; q <= 10; q++)
                this.SlotQ.Add(new BaudRate { Content = q.ToString(), Tag = q.ToString("X") });

            this._B01GroupPreSetSelectMemBank = this.MemBank[0];
            this._B01GroupRWComboBoxMemBank = this.MemBank[1];
            this._B01GroupGPIOComboBoxConfigur = this.GPIOConfig[0];
            this._B01GroupGPIOComboBoxPins = this.GPIOConfig[0];
            this._B02GroupPreSetSelectMemBank = this.MemBank[0];
            this._B02GroupPreSetReadMemBank = this.MemBank[1];
            this._B02GroupUSlotQComboBox = this.SlotQ[4];
            this._B04GroupUSlotQComboBox = this.SlotQ[4];
        }

        #region Combo box items

        /// <summary>
        /// Items of the memory bank combos (select, read / write and read-control banks).
        /// </summary>
        public ObservableCollection<BaudRate> MemBank { get; }

        /// <summary>
        /// Items of the GPIO configuration and GPIO pins combos, indexed by the pin mask 0 ~ 7.
        /// </summary>
        public ObservableCollection<BaudRate> GPIOConfig { get; }

        /// <summary>
        /// Items of the slot Q combos, Q 0 ~ 10 (Tag in hex, 0 ~ A).
        /// </summary>
        public ObservableCollection<BaudRate> SlotQ { get; }

        #endregion

        #region Border / status
        private string _BorderFirmwareVersion = string.Empty;
        /// <summary>
        /// Firmware version of the connected reader, shown in the status line.
        /// </summary>
        public string BorderFirmwareVersion
        {
            get => this._BorderFirmwareVersion;
            set => this.SetProperty(ref this._BorderFirmwareVersion, value);
        }

        private string _BorderTBReaderID = string.Empty;
        /// <summary>
        /// Reader ID of the connected reader, shown in the status line.
        /// </summary>
        public string BorderTBReaderID
        {
            get => this._BorderTBReaderID;
            set => this.SetProperty(ref this._BorderTBReaderID, value);
        }

        private string _BorderTextBlockStatus = string.Empty;
        /// <summary>
        /// Link status text (port, address or device) shown in the status line.
        /// </summary>
        public string BorderTextBlockStatus
        {
            get => this._BorderTextBlockStatus;
            set => this.SetProperty(ref this._BorderTextBlockStatus, value);
        }

        private string _BorderLabelMessage = string.Empty;
        /// <summary>
        /// Message line at the bottom of the window.
        /// </summary>
        public string BorderLabelMessage
        {
            get => this._BorderLabelMessage;
            set => this.SetProperty(ref this._BorderLabelMessage, value);
        }

        private Brush _BorderLabelMessageForeground = Brushes.Black;
        /// <summary>
        /// Colour of the message line: dark red for errors, black otherwise.
        /// </summary>
        public Brush BorderLabelMessageForeground
        {
            get => this._BorderLabelMessageForeground;
            set => this.SetProperty(ref this._BorderLabelMessageForeground, value);
        }

        #endregion

        #region B01
        private BaudRate _B01GroupPreSetSelectMemBank;
        /// <summary>
        /// Memory bank of the Select (T) pre-step.
        /// </summary>
        public BaudRate B01GroupPreSetSelectMemBank
        {
            get => this._B01GroupPreSetSelectMemBank;
            set => this.SetProperty(ref this._B01GroupPreSetSelectMemBank, value);
        }

        private string _B01GroupPreSetSelectBitAddress = string.Empty;
        /// <summary>
        /// Bit address (hex) of the Select (T) pre-step.
        /// </summary>
        public string B01GroupPreSetSelectBitAddress
        {
            get => this._B01GroupPreSetSelectBitAddress;
            set => this.SetProperty(ref this._B01GroupPreSetSelectBitAddress, value);
        }

        private string _B01GroupPreSetSelectBitLength = string.Empty;
        /// <summary>
        /// Bit length (hex) of the Select (T) pre-step.
        /// </summary>
        public string B01GroupPreSetSelectBitLength
        {
            get => this._B01GroupPreSetSelectBitLength;
            set => this.SetProperty(ref this._B01GroupPreSetSelectBitLength, value);
        }

        private string _B01GroupPreSetSelectBitData = string.Empty;
        /// <summary>
        /// Mask data (hex) of the Select (T) pre-step.
        /// </summary>
        public string B01GroupPreSetSelectBitData
        {
            get => this._B01GroupPreSetSelectBitData;
            set => this.SetProperty(ref this._B01GroupPreSetSelectBitData, value);
        }

        private bool _B01GroupPreSetSelectCheckBoxIsChecked;
        /// <summary>
        /// Whether the Select (T) pre-step runs before a B01 command.
        /// </summary>
        public bool B01GroupPreSetSelectCheckBoxIsChecked
        {
            get => this._B01GroupPreSetSelectCheckBoxIsChecked;
            set => this.SetProperty(ref this._B01GroupPreSetSelectCheckBoxIsChecked, value);
        }

        private bool _B01GroupPreSetAccessCheckBoxIsChecked;
        /// <summary>
        /// Whether the Access (P) pre-step runs before a B01 command.
        /// </summary>
        public bool B01GroupPreSetAccessCheckBoxIsChecked
        {
            get => this._B01GroupPreSetAccessCheckBoxIsChecked;
            set => this.SetProperty(ref this._B01GroupPreSetAccessCheckBoxIsChecked, value);
        }

        private string _B01GroupPreSetAccessPassword = string.Empty;
        /// <summary>
        /// Access password (hex, 8 digits) of the Access (P) pre-step.
        /// </summary>
        public string B01GroupPreSetAccessPassword
        {
            get => this._B01GroupPreSetAccessPassword;
            set => this.SetProperty(ref this._B01GroupPreSetAccessPassword, value);
        }

        private string _B01GroupEPCTextBoxEPC = string.Empty;
        /// <summary>
        /// EPC read by the Q command.
        /// </summary>
        public string B01GroupEPCTextBoxEPC
        {
            get => this._B01GroupEPCTextBoxEPC;
            set => this.SetProperty(ref this._B01GroupEPCTextBoxEPC, value);
        }

        private string _B01GroupEPCTextBoxTID = string.Empty;
        /// <summary>
        /// TID read by the R command.
        /// </summary>
        public string B01GroupEPCTextBoxTID
        {
            get => this._B01GroupEPCTextBoxTID;
            set => this.SetProperty(ref this._B01GroupEPCTextBoxTID, value);
        }

        private string _B01GroupEPCTextBoxTIDLength = string.Empty;
        /// <summary>
        /// Word length (hex) of the TID read.
        /// </summary>
        public string B01GroupEPCTextBoxTIDLength
        {
            get => this._B01GroupEPCTextBoxTIDLength;
            set => this.SetProperty(ref this._B01GroupEPCTextBoxTIDLength, value);
        }

        private BaudRate _B01GroupRWComboBoxMemBank;
        /// <summary>
        /// Memory bank of the read / write commands.
        /// </summary>
        public BaudRate B01GroupRWComboBoxMemBank
        {
            get => this._B01GroupRWComboBoxMemBank;
            set => this.SetProperty(ref this._B01GroupRWComboBoxMemBank, value);
        }

        private string _B01GroupRWTextBoxAddress = "2";
        /// <summary>
        /// Word address (hex) of the read / write commands; starts at the preset of MemBank[1].
        /// </summary>
        public string B01GroupRWTextBoxAddress
        {
            get => this._B01GroupRWTextBoxAddress;
            set => this.SetProperty(ref this._B01GroupRWTextBoxAddress, value);
        }

        private string _B01GroupRWTextBoxLength = "6";
        /// <summary>
        /// Word length (hex) of the read / write commands; starts at the preset of MemBank[1].
        /// </summary>
        public string B01GroupRWTextBoxLength
        {
            get => this._B01GroupRWTextBoxLength;
            set => this.SetProperty(ref this._B01GroupRWTextBoxLength, value);
        }

        private string _B01GroupRWTextBoxWrite = string.Empty;
        /// <summary>
        /// Data (hex) to write.
        /// </summary>
        public string B01GroupRWTextBoxWrite
        {
            get => this._B01GroupRWTextBoxWrite;
            set => this.SetProperty(ref this._B01GroupRWTextBoxWrite, value);
        }

        private string _B01GroupRWTextBoxRead = string.Empty;
        /// <summary>
        /// Data read back by the R command.
        /// </summary>
        public string B01GroupRWTextBoxRead
        {
            get => this._B01GroupRWTextBoxRead;
            set => this.SetProperty(ref this._B01GroupRWTextBoxRead, value);
        }

        private string _B01GroupLockTextBoxMask = string.Empty;
        /// <summary>
        /// Lock mask (hex).
        /// </summary>
        public string B01GroupLockTextBoxMask
        {
            get => this._B01GroupLockTextBoxMask;
            set => this.SetProperty(ref this._B01GroupLockTextBoxMask, value);
        }

        private string _B01GroupLockTextBoxAction = string.Empty;
        /// <summary>
        /// Lock action (hex).
        /// </summary>
        public string B01GroupLockTextBoxAction
        {
            get => this._B01GroupLockTextBoxAction;
            set => this.SetProperty(ref this._B01GroupLockTextBoxAction, value);
        }

        private string _B01TextBoxKillPassword = string.Empty;
        /// <summary>
        /// Kill password (hex).
        /// </summary>
        public string B01TextBoxKillPassword
        {
            get => this._B01TextBoxKillPassword;
            set => this.SetProperty(ref this._B01TextBoxKillPassword, value);
        }

        private bool _B01GroupGPIOCheckBoxConfigur10IsChecked;
        /// <summary>
        /// GPIO 10 configured as output.
        /// </summary>
        public bool B01GroupGPIOCheckBoxConfigur10IsChecked
        {
            get => this._B01GroupGPIOCheckBoxConfigur10IsChecked;
            set => this.SetProperty(ref this._B01GroupGPIOCheckBoxConfigur10IsChecked, value);
        }

        private bool _B01GroupGPIOCheckBoxConfigur11IsChecked;
        /// <summary>
        /// GPIO 11 configured as output.
        /// </summary>
        public bool B01GroupGPIOCheckBoxConfigur11IsChecked
        {
            get => this._B01GroupGPIOCheckBoxConfigur11IsChecked;
            set => this.SetProperty(ref this._B01GroupGPIOCheckBoxConfigur11IsChecked, value);
        }

        private bool _B01GroupGPIOCheckBoxConfigur14IsChecked;
        /// <summary>
        /// GPIO 14 configured as output.
        /// </summary>
        public bool B01GroupGPIOCheckBoxConfigur14IsChecked
        {
            get => this._B01GroupGPIOCheckBoxConfigur14IsChecked;
            set => this.SetProperty(ref this._B01GroupGPIOCheckBoxConfigur14IsChecked, value);
        }

        private bool _B01GroupGPIOCheckBoxPin10IsChecked;
        /// <summary>
        /// GPIO 10 output level high.
        /// </summary>
        public bool B01GroupGPIOCheckBoxPin10IsChecked
        {
            get => this._B01GroupGPIOCheckBoxPin10IsChecked;
            set => this.SetProperty(ref this._B01GroupGPIOCheckBoxPin10IsChecked, value);
        }

        private bool _B01GroupGPIOCheckBoxPin11IsChecked;
        /// <summary>
        /// GPIO 11 output level high.
        /// </summary>
        public bool B01GroupGPIOCheckBoxPin11IsChecked
        {
            get => this._B01GroupGPIOCheckBoxPin11IsChecked;
            set => this.SetProperty(ref this._B01GroupGPIOCheckBoxPin11IsChecked, value);
        }

        private bool _B01GroupGPIOCheckBoxPin14IsChecked;
        /// <summary>
        /// GPIO 14 output level high.
        /// </summary>
        public bool B01GroupGPIOCheckBoxPin14IsChecked
        {
            get => this._B01GroupGPIOCheckBoxPin14IsChecked;
            set => this.SetProperty(ref this._B01GroupGPIOCheckBoxPin14IsChecked, value);
        }

        private bool _B01GroupGPIOCheckBoxStatus10IsChecked;
        /// <summary>
        /// GPIO 10 level read back from the reader.
        /// </summary>
        public bool B01GroupGPIOCheckBoxStatus10IsChecked
        {
            get => this._B01GroupGPIOCheckBoxStatus10IsChecked;
            set => this.SetProperty(ref this._B01GroupGPIOCheckBoxStatus10IsChecked, value);
        }

        private bool _B01GroupGPIOCheckBoxStatus11IsChecked;
        /// <summary>
        /// GPIO 11 level read back from the reader.
        /// </summary>
        public bool B01GroupGPIOCheckBoxStatus11IsChecked
        {
            get => this._B01GroupGPIOCheckBoxStatus11IsChecked;
            set => this.SetProperty(ref this._B01GroupGPIOCheckBoxStatus11IsChecked, value);
        }

        private bool _B01GroupGPIOCheckBoxStatus14IsChecked;
        /// <summary>
        /// GPIO 14 level read back from the reader.
        /// </summary>
        public bool B01GroupGPIOCheckBoxStatus14IsChecked
        {
            get => this._B01GroupGPIOCheckBoxStatus14IsChecked;
            set => this.SetProperty(ref this._B01GroupGPIOCheckBoxStatus14IsChecked, value);
        }

        private BaudRate _B01GroupGPIOComboBoxConfigur;
        /// <summary>
        /// GPIO configuration of all three pins at once (an item of GPIOConfig).
        /// </summary>
        public BaudRate B01GroupGPIOComboBoxConfigur
        {
            get => this._B01GroupGPIOComboBoxConfigur;
            set => this.SetProperty(ref this._B01GroupGPIOComboBoxConfigur, value);
        }

        private BaudRate _B01GroupGPIOComboBoxPins;
        /// <summary>
        /// GPIO output levels of all three pins at once (an item of GPIOConfig).
        /// </summary>
        public BaudRate B01GroupGPIOComboBoxPins
        {
            get => this._B01GroupGPIOComboBoxPins;
            set => this.SetProperty(ref this._B01GroupGPIOComboBoxPins, value);
        }

        private string _B01GroupMsgTextBoxCustom = string.Empty;
        /// <summary>
        /// Custom command text.
        /// </summary>
        public string B01GroupMsgTextBoxCustom
        {
            get => this._B01GroupMsgTextBoxCustom;
            set => this.SetProperty(ref this._B01GroupMsgTextBoxCustom, value);
        }

        #endregion

        #region B02
        private BaudRate _B02GroupPreSetSelectMemBank;
        /// <summary>
        /// Memory bank of the B02 Select (T) pre-step.
        /// </summary>
        public BaudRate B02GroupPreSetSelectMemBank
        {
            get => this._B02GroupPreSetSelectMemBank;
            set => this.SetProperty(ref this._B02GroupPreSetSelectMemBank, value);
        }

        private string _B02GroupPreSetSelectBitAddress = string.Empty;
        /// <summary>
        /// Bit address (hex) of the B02 Select (T) pre-step.
        /// </summary>
        public string B02GroupPreSetSelectBitAddress
        {
            get => this._B02GroupPreSetSelectBitAddress;
            set => this.SetProperty(ref this._B02GroupPreSetSelectBitAddress, value);
        }

        private string _B02GroupPreSetSelectBitLength = string.Empty;
        /// <summary>
        /// Bit length (hex) of the B02 Select (T) pre-step.
        /// </summary>
        public string B02GroupPreSetSelectBitLength
        {
            get => this._B02GroupPreSetSelectBitLength;
            set => this.SetProperty(ref this._B02GroupPreSetSelectBitLength, value);
        }

        private string _B02GroupPreSetSelectBitData = string.Empty;
        /// <summary>
        /// Mask data (hex) of the B02 Select (T) pre-step.
        /// </summary>
        public string B02GroupPreSetSelectBitData
        {
            get => this._B02GroupPreSetSelectBitData;
            set => this.SetProperty(ref this._B02GroupPreSetSelectBitData, value);
        }

        private string _B02GroupPreSetAccessPassword = string.Empty;
        /// <summary>
        /// Access password (hex, 8 digits) of the B02 Access (P) pre-step.
        /// </summary>
        public string B02GroupPreSetAccessPassword
        {
            get => this._B02GroupPreSetAccessPassword;
            set => this.SetProperty(ref this._B02GroupPreSetAccessPassword, value);
        }

        private BaudRate _B02GroupPreSetReadMemBank;
        /// <summary>
        /// Memory bank read with each tag (UR / QR).
        /// </summary>
        public BaudRate B02GroupPreSetReadMemBank
        {
            get => this._B02GroupPreSetReadMemBank;
            set => this.SetProperty(ref this._B02GroupPreSetReadMemBank, value);
        }

        private string _B02GroupPreSetReadAddress = "2";
        /// <summary>
        /// Word address (hex) read with each tag; starts at the preset of MemBank[1].
        /// </summary>
        public string B02GroupPreSetReadAddress
        {
            get => this._B02GroupPreSetReadAddress;
            set => this.SetProperty(ref this._B02GroupPreSetReadAddress, value);
        }

        private string _B02GroupPreSetReadLength = "6";
        /// <summary>
        /// Word length (hex) read with each tag; starts at the preset of MemBank[1].
        /// </summary>
        public string B02GroupPreSetReadLength
        {
            get => this._B02GroupPreSetReadLength;
            set => this.SetProperty(ref this._B02GroupPreSetReadLength, value);
        }

        private bool _B02GroupReadCtrlCheckBoxIsChecked;
        /// <summary>
        /// Whether each inventoried tag is also read (UR / QR).
        /// </summary>
        public bool B02GroupReadCtrlCheckBoxIsChecked
        {
            get => this._B02GroupReadCtrlCheckBoxIsChecked;
            set => this.SetProperty(ref this._B02GroupReadCtrlCheckBoxIsChecked, value);
        }

        private bool _B02GroupUSlotQCheckBoxIsChecked;
        /// <summary>
        /// Whether the U command carries a slot Q.
        /// </summary>
        public bool B02GroupUSlotQCheckBoxIsChecked
        {
            get => this._B02GroupUSlotQCheckBoxIsChecked;
            set => this.SetProperty(ref this._B02GroupUSlotQCheckBoxIsChecked, value);
        }

        private BaudRate _B02GroupUSlotQComboBox;
        /// <summary>
        /// Slot Q of the U command (an item of SlotQ).
        /// </summary>
        public BaudRate B02GroupUSlotQComboBox
        {
            get => this._B02GroupUSlotQComboBox;
            set => this.SetProperty(ref this._B02GroupUSlotQComboBox, value);
        }

        private string _B02GroupUButton = string.Empty;
        /// <summary>
        /// Caption of the U button (Multi(U) / Stop).
        /// </summary>
        public string B02GroupUButton
        {
            get => this._B02GroupUButton;
            set => this.SetProperty(ref this._B02GroupUButton, value);
        }

        private string _B02GroupQButton = string.Empty;
        /// <summary>
        /// Caption of the Q button (EPC(Q) / Stop).
        /// </summary>
        public string B02GroupQButton
        {
            get => this._B02GroupQButton;
            set => this.SetProperty(ref this._B02GroupQButton, value);
        }

        private string _B02GroupRecordTextBlockCount = string.Empty;
        /// <summary>
        /// Number of distinct tags in the record list.
        /// </summary>
        public string B02GroupRecordTextBlockCount
        {
            get => this._B02GroupRecordTextBlockCount;
            set => this.SetProperty(ref this._B02GroupRecordTextBlockCount, value);
        }

        private string _B02GroupRecordTextBlockRunCount = string.Empty;
        /// <summary>
        /// Number of inventory runs.
        /// </summary>
        public string B02GroupRecordTextBlockRunCount
        {
            get => this._B02GroupRecordTextBlockRunCount;
            set => this.SetProperty(ref this._B02GroupRecordTextBlockRunCount, value);
        }

        private string _B02GroupRecordTextBlockTagCount = string.Empty;
        /// <summary>
        /// Number of tag replies.
        /// </summary>
        public string B02GroupRecordTextBlockTagCount
        {
            get => this._B02GroupRecordTextBlockTagCount;
            set => this.SetProperty(ref this._B02GroupRecordTextBlockTagCount, value);
        }

        private string _B02GroupRecordTextBlockTimeAvgCount = string.Empty;
        /// <summary>
        /// Average time of one run.
        /// </summary>
        public string B02GroupRecordTextBlockTimeAvgCount
        {
            get => this._B02GroupRecordTextBlockTimeAvgCount;
            set => this.SetProperty(ref this._B02GroupRecordTextBlockTimeAvgCount, value);
        }

        #endregion

        #region B03
        private string _B03GroupTagWindowTime = string.Empty;
        /// <summary>
        /// LED flash time (hex, 1 ~ 0xFF).
        /// </summary>
        public string B03GroupTagWindowTime
        {
            get => this._B03GroupTagWindowTime;
            set => this.SetProperty(ref this._B03GroupTagWindowTime, value);
        }

        private bool _B03GroupTagWindowButtonRunIsEnabled = true;
        /// <summary>
        /// Whether the LED flash button is enabled.
        /// </summary>
        public bool B03GroupTagWindowButtonRunIsEnabled
        {
            get => this._B03GroupTagWindowButtonRunIsEnabled;
            set => this.SetProperty(ref this._B03GroupTagWindowButtonRunIsEnabled, value);
        }

        private bool _B03GroupTagWindowButtonBattAlarmTempIsEnabled = true;
        /// <summary>
        /// Whether the battery alarm / temperature button is enabled.
        /// </summary>
        public bool B03GroupTagWindowButtonBattAlarmTempIsEnabled
        {
            get => this._B03GroupTagWindowButtonBattAlarmTempIsEnabled;
            set => this.SetProperty(ref this._B03GroupTagWindowButtonBattAlarmTempIsEnabled, value);
        }

        private bool _B03GroupTagWindowButtonBattVoltIsEnabled = true;
        /// <summary>
        /// Whether the battery voltage button is enabled.
        /// </summary>
        public bool B03GroupTagWindowButtonBattVoltIsEnabled
        {
            get => this._B03GroupTagWindowButtonBattVoltIsEnabled;
            set => this.SetProperty(ref this._B03GroupTagWindowButtonBattVoltIsEnabled, value);
        }

        #endregion

        #region B04
        private string _B04Antenna1RunTimes = string.Empty;
        /// <summary>
        /// Run times of antenna 1.
        /// </summary>
        public string B04Antenna1RunTimes
        {
            get => this._B04Antenna1RunTimes;
            set => this.SetProperty(ref this._B04Antenna1RunTimes, value);
        }

        private string _B04Antenna2RunTimes = string.Empty;
        /// <summary>
        /// Run times of antenna 2.
        /// </summary>
        public string B04Antenna2RunTimes
        {
            get => this._B04Antenna2RunTimes;
            set => this.SetProperty(ref this._B04Antenna2RunTimes, value);
        }

        private string _B04Antenna3RunTimes = string.Empty;
        /// <summary>
        /// Run times of antenna 3.
        /// </summary>
        public string B04Antenna3RunTimes
        {
            get => this._B04Antenna3RunTimes;
            set => this.SetProperty(ref this._B04Antenna3RunTimes, value);
        }

        private string _B04Antenna4RunTimes = string.Empty;
        /// <summary>
        /// Run times of antenna 4.
        /// </summary>
        public string B04Antenna4RunTimes
        {
            get => this._B04Antenna4RunTimes;
            set => this.SetProperty(ref this._B04Antenna4RunTimes, value);
        }

        private string _B04Antenna5RunTimes = string.Empty;
        /// <summary>
        /// Run times of antenna 5.
        /// </summary>
        public string B04Antenna5RunTimes
        {
            get => this._B04Antenna5RunTimes;
            set => this.SetProperty(ref this._B04Antenna5RunTimes, value);
        }

        private string _B04Antenna6RunTimes = string.Empty;
        /// <summary>
        /// Run times of antenna 6.
        /// </summary>
        public string B04Antenna6RunTimes
        {
            get => this._B04Antenna6RunTimes;
            set => this.SetProperty(ref this._B04Antenna6RunTimes, value);
        }

        private string _B04Antenna7RunTimes = string.Empty;
        /// <summary>
        /// Run times of antenna 7.
        /// </summary>
        public string B04Antenna7RunTimes
        {
            get => this._B04Antenna7RunTimes;
            set => this.SetProperty(ref this._B04Antenna7RunTimes, value);
        }

        private string _B04Antenna8RunTimes = string.Empty;
        /// <summary>
        /// Run times of antenna 8.
        /// </summary>
        public string B04Antenna8RunTimes
        {
            get => this._B04Antenna8RunTimes;
            set => this.SetProperty(ref this._B04Antenna8RunTimes, value);
        }

        private Visibility _B04Antenna6RunTimesVisibility = Visibility.Visible;
        /// <summary>
        /// Visibility of the antenna 6 run-times box (collapsed for the 5-antenna type).
        /// </summary>
        public Visibility B04Antenna6RunTimesVisibility
        {
            get => this._B04Antenna6RunTimesVisibility;
            set => this.SetProperty(ref this._B04Antenna6RunTimesVisibility, value);
        }

        private Visibility _B04Antenna7RunTimesVisibility = Visibility.Visible;
        /// <summary>
        /// Visibility of the antenna 7 run-times box (collapsed for the 5-antenna type).
        /// </summary>
        public Visibility B04Antenna7RunTimesVisibility
        {
            get => this._B04Antenna7RunTimesVisibility;
            set => this.SetProperty(ref this._B04Antenna7RunTimesVisibility, value);
        }

        private Visibility _B04Antenna8RunTimesVisibility = Visibility.Visible;
        /// <summary>
        /// Visibility of the antenna 8 run-times box (collapsed for the 5-antenna type).
        /// </summary>
        public Visibility B04Antenna8RunTimesVisibility
        {
            get => this._B04Antenna8RunTimesVisibility;
            set => this.SetProperty(ref this._B04Antenna8RunTimesVisibility, value);
        }

        private bool _B04CheckBoxASW6IsChecked;
        /// <summary>
        /// Whether antenna 6 is in the run.
        /// </summary>
        public bool B04CheckBoxASW6IsChecked
        {
            get => this._B04CheckBoxASW6IsChecked;
            set => this.SetProperty(ref this._B04CheckBoxASW6IsChecked, value);
        }

        private bool _B04CheckBoxASW7IsChecked;
        /// <summary>
        /// Whether antenna 7 is in the run.
        /// </summary>
        public bool B04CheckBoxASW7IsChecked
        {
            get => this._B04CheckBoxASW7IsChecked;
            set => this.SetProperty(ref this._B04CheckBoxASW7IsChecked, value);
        }

        private bool _B04CheckBoxASW8IsChecked;
        /// <summary>
        /// Whether antenna 8 is in the run.
        /// </summary>
        public bool B04CheckBoxASW8IsChecked
        {
            get => this._B04CheckBoxASW8IsChecked;
            set => this.SetProperty(ref this._B04CheckBoxASW8IsChecked, value);
        }

        private Visibility _B04CheckBoxASW6Visibility = Visibility.Visible;
        /// <summary>
        /// Visibility of the antenna 6 check box (hidden for the 5-antenna type).
        /// </summary>
        public Visibility B04CheckBoxASW6Visibility
        {
            get => this._B04CheckBoxASW6Visibility;
            set => this.SetProperty(ref this._B04CheckBoxASW6Visibility, value);
        }

        private Visibility _B04CheckBoxASW7Visibility = Visibility.Visible;
        /// <summary>
        /// Visibility of the antenna 7 check box (hidden for the 5-antenna type).
        /// </summary>
        public Visibility B04CheckBoxASW7Visibility
        {
            get => this._B04CheckBoxASW7Visibility;
            set => this.SetProperty(ref this._B04CheckBoxASW7Visibility, value);
        }

        private Visibility _B04CheckBoxASW8Visibility = Visibility.Visible;
        /// <summary>
        /// Visibility of the antenna 8 check box (hidden for the 5-antenna type).
        /// </summary>
        public Visibility B04CheckBoxASW8Visibility
        {
            get => this._B04CheckBoxASW8Visibility;
            set => this.SetProperty(ref this._B04CheckBoxASW8Visibility, value);
        }

        private Visibility _B04ListViewA6Visibility = Visibility.Visible;
        /// <summary>
        /// Visibility of the antenna 6 list columns (collapsed for the 5-antenna type).
        /// </summary>
        public Visibility B04ListViewA6Visibility
        {
            get => this._B04ListViewA6Visibility;
            set => this.SetProperty(ref this._B04ListViewA6Visibility, value);
        }

        private Visibility _B04ListViewA7Visibility = Visibility.Visible;
        /// <summary>
        /// Visibility of the antenna 7 list columns (collapsed for the 5-antenna type).
        /// </summary>
        public Visibility B04ListViewA7Visibility
        {
            get => this._B04ListViewA7Visibility;
            set => this.SetProperty(ref this._B04ListViewA7Visibility, value);
        }

        private Visibility _B04ListViewA8Visibility = Visibility.Visible;
        /// <summary>
        /// Visibility of the antenna 8 list columns (collapsed for the 5-antenna type).
        /// </summary>
        public Visibility B04ListViewA8Visibility
        {
            get => this._B04ListViewA8Visibility;
            set => this.SetProperty(ref this._B04ListViewA8Visibility, value);
        }

        private string _B04AntennaLoopTimes = string.Empty;
        /// <summary>
        /// Number of loops over the chosen antennas.
        /// </summary>
        public string B04AntennaLoopTimes
        {
            get => this._B04AntennaLoopTimes;
            set => this.SetProperty(ref this._B04AntennaLoopTimes, value);
        }

        private string _B04AntennaLoopDelayTime = string.Empty;
        /// <summary>
        /// Delay between repeated runs, in seconds.
        /// </summary>
        public string B04AntennaLoopDelayTime
        {
            get => this._B04AntennaLoopDelayTime;
            set => this.SetProperty(ref this._B04AntennaLoopDelayTime, value);
        }

        private bool _B04AntennaRunRepeatCheckBoxIsChecked;
        /// <summary>
        /// Whether the run repeats after the last loop.
        /// </summary>
        public bool B04AntennaRunRepeatCheckBoxIsChecked
        {
            get => this._B04AntennaRunRepeatCheckBoxIsChecked;
            set => this.SetProperty(ref this._B04AntennaRunRepeatCheckBoxIsChecked, value);
        }

        private bool _B04AntennaRawLogCheckBoxIsChecked;
        /// <summary>
        /// Whether the raw log is written.
        /// </summary>
        public bool B04AntennaRawLogCheckBoxIsChecked
        {
            get => this._B04AntennaRawLogCheckBoxIsChecked;
            set => this.SetProperty(ref this._B04AntennaRawLogCheckBoxIsChecked, value);
        }

        private bool _B04AntennaFragmentSummaryLogCheckBoxIsChecked;
        /// <summary>
        /// Whether the fragment summary log is written.
        /// </summary>
        public bool B04AntennaFragmentSummaryLogCheckBoxIsChecked
        {
            get => this._B04AntennaFragmentSummaryLogCheckBoxIsChecked;
            set => this.SetProperty(ref this._B04AntennaFragmentSummaryLogCheckBoxIsChecked, value);
        }

        private bool _B04GroupReadCtrlCheckBoxIsChecked;
        /// <summary>
        /// Whether each inventoried tag is also read (UR).
        /// </summary>
        public bool B04GroupReadCtrlCheckBoxIsChecked
        {
            get => this._B04GroupReadCtrlCheckBoxIsChecked;
            set => this.SetProperty(ref this._B04GroupReadCtrlCheckBoxIsChecked, value);
        }

        private bool _B04GroupUSlotQCheckBoxIsChecked;
        /// <summary>
        /// Whether the U command carries a slot Q.
        /// </summary>
        public bool B04GroupUSlotQCheckBoxIsChecked
        {
            get => this._B04GroupUSlotQCheckBoxIsChecked;
            set => this.SetProperty(ref this._B04GroupUSlotQCheckBoxIsChecked, value);
        }

        private BaudRate _B04GroupUSlotQComboBox;
        /// <summary>
        /// Slot Q of the U command (an item of SlotQ).
        /// </summary>
        public BaudRate B04GroupUSlotQComboBox
        {
            get => this._B04GroupUSlotQComboBox;
            set => this.SetProperty(ref this._B04GroupUSlotQComboBox, value);
        }

        private BaudRate _B04GroupPreSetReadMemBank;
        /// <summary>
        /// Memory bank read with each tag (InitializeB04 sets MemBank[1]).
        /// </summary>
        public BaudRate B04GroupPreSetReadMemBank
        {
            get => this._B04GroupPreSetReadMemBank;
            set => this.SetProperty(ref this._B04GroupPreSetReadMemBank, value);
        }

        private int _B04GroupPreSetReadMemBankIndex;
        /// <summary>
        /// Index of B04GroupPreSetReadMemBank in MemBank.
        /// </summary>
        public int B04GroupPreSetReadMemBankIndex
        {
            get => this._B04GroupPreSetReadMemBankIndex;
            set => this.SetProperty(ref this._B04GroupPreSetReadMemBankIndex, value);
        }

        private string _B04GroupPreSetReadAddress = "2";
        /// <summary>
        /// Word address (hex) read with each tag; starts at the preset of MemBank[1].
        /// </summary>
        public string B04GroupPreSetReadAddress
        {
            get => this._B04GroupPreSetReadAddress;
            set => this.SetProperty(ref this._B04GroupPreSetReadAddress, value);
        }

        private string _B04GroupPreSetReadLength = "6";
        /// <summary>
        /// Word length (hex) read with each tag; starts at the preset of MemBank[1].
        /// </summary>
        public string B04GroupPreSetReadLength
        {
            get => this._B04GroupPreSetReadLength;
            set => this.SetProperty(ref this._B04GroupPreSetReadLength, value);
        }

        private string _B04TagCount = string.Empty;
        /// <summary>
        /// Number of distinct tags of the run.
        /// </summary>
        public string B04TagCount
        {
            get => this._B04TagCount;
            set => this.SetProperty(ref this._B04TagCount, value);
        }

        private string _B04TagReadCount = string.Empty;
        /// <summary>
        /// Number of tag replies of the run.
        /// </summary>
        public string B04TagReadCount
        {
            get => this._B04TagReadCount;
            set => this.SetProperty(ref this._B04TagReadCount, value);
        }

        #endregion

        #region Lists

        /// <summary>
        /// Message log of page B01 (TX / RX lines). It is changed on the window's thread only.
        /// </summary>
        public ObservableCollection<B01ListboxItem> B01GroupMsgListBox { get; } = new ObservableCollection<B01ListboxItem>();

        /// <summary>
        /// Record list of page B02.
        /// </summary>
        public ObservableCollection<B02ListViewItem> B02ListViewItemsSource { get; } = new ObservableCollection<B02ListViewItem>();

        /// <summary>
        /// Tag list of page B03.
        /// </summary>
        public ObservableCollection<B03ListViewItem> B03ListViewItemsSource { get; } = new ObservableCollection<B03ListViewItem>();

        /// <summary>
        /// Tag list of page B04.
        /// </summary>
        public ObservableCollection<B04ListViewItem> B04ListViewItemsSource { get; } = new ObservableCollection<B04ListViewItem>();

        /// <summary>
        /// Adds a row to the B02 record list. Called from the links' receive threads, so the row
        /// is added on the window's dispatcher; the call returns once it is in the list.
        /// </summary>
        public void B02ListViewAddNewItem(B02ListViewItem item)
        {
            Application.Current.Dispatcher.Invoke(new Action(() => this.B02ListViewItemsSource.Add(item)));
        }

        /// <summary>
        /// Adds a row to the B03 tag list on the window's dispatcher (see B02ListViewAddNewItem).
        /// </summary>
        public void B03ListViewAddNewItem(B03ListViewItem item)
        {
            Application.Current.Dispatcher.Invoke(new Action(() => this.B03ListViewItemsSource.Add(item)));
        }

        /// <summary>
        /// Adds a row to the B04 tag list on the window's dispatcher (see B02ListViewAddNewItem).
        /// </summary>
        public void B04ListViewAddNewItem(B04ListViewItem item)
        {
            Application.Current.Dispatcher.Invoke(new Action(() => this.B04ListViewItemsSource.Add(item)));
        }

        #endregion
    }
}
