using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO.Ports;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using log4net;
using RFID.Service.Interface.COM;
using RFID.Service.Interface.NET;
using RFID.Service.Interface.USB;
using RFID.Utility.IClass;
using RFID.Utility.VM;
using Version = RFID.Service.Module.Version;

namespace RFID.Utility
{
    /// <summary>
    ///     Main Windows
    /// </summary>
    // ReSharper disable once UnusedType.Global
    public partial class MainWindow : Window, IDisposable
    {
        #region Private Member

        /// <summary>
        ///     Command state
        /// </summary>
        private CommandStates DoProcess;

        /// <summary>
        ///     B01 / B02 / B03
        /// </summary>
        private CommandStates DoFakeProcess;

        /// <summary>
        ///     B02 LOOP
        /// </summary>
        private CommandStates DoOldProcess;

        /// <summary>
        ///     RFID RS232 Interface-Object
        /// </summary>
        private ICOM _ICOM;

        /// <summary>
        ///     RFID NET Interface-Object
        /// </summary>
        private INET _INet;

        /// <summary>
        ///     RFID NET-Info ViewModel
        /// </summary>
        private INETInfo _INetInfo;

        /// <summary>
        ///     RFID USB Interface-Object
        /// </summary>
        private IUSB _IUSB;

        /// <summary>
        ///     Collection of response according to [COM] settings.
        /// </summary>
        private ICOM.CombineDataHandler _CombineDataHandler;

        /// <summary>
        ///     Collection of response according to [NET] settings.
        /// </summary>
        private INET.NetTCPDataHandler _NetTCPDataHandler;

        /// <summary>
        ///     Collection of response according to [USB] settings.
        /// </summary>
        private IUSB.USBDataHandler _USBDataHandler;

        /// <summary>
        ///     FW version read from Reader.
        /// </summary>
        private Version _VersionFW;

        /// <summary>
        ///     RS232 COM port interface.
        /// </summary>
        private SerialPort _SerialPort;

        /// <summary>
        ///     Main Window / Culture
        /// </summary>
        private CultureInfo Culture;

        #endregion

        #region B01

        /// <summary>
        ///     Used by send command and wait for response Thread
        /// </summary>
        private Thread SettingThread;

        /// <summary>
        ///     Used by [Write] [Lock] command, Mask bit value.
        /// </summary>
        private int MaskField;

        /// <summary>
        ///     Used by [Lock] command, Action bit value.
        /// </summary>
        private int ActionField;

        #endregion

        #region B02

        /// <summary>
        ///     History commands
        /// </summary>
        public ObservableCollection<B02Item02Command> B02Item02Commands { get; set; }

        /// <summary>
        ///     Command start time.
        /// </summary>
        private DateTime B02Item02CommandStartTime;

        #endregion

        #region B03

        /// <summary>
        ///     Used by EMTemp
        /// </summary>
        private string EMTemp;

        #endregion

        #region B03 Thread

        /// <summary>
        ///     Used by send command and wait for response Thread
        /// </summary>
        private Thread B03Thread;

        #endregion

        #region Log

        /// <summary>
        ///     [Raw Log]
        /// </summary>
        private static readonly ILog RawLogger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        ///     [Single Fragment Summary Log]
        /// </summary>
        private static readonly ILog FragmentSummaryLogger = LogManager.GetLogger(@"FragmentSummaryLogger");

        #endregion Log

        #region XML Access

        /// <summary>
        ///     XML
        /// </summary>
        private IClass.Xml ProfileXml;

        /// <summary>
        ///     XML
        /// </summary>
        private string ProfileXmlName;

        #endregion XML Access

        #region Layout

        /// <summary>
        /// Title-bar and page-level controls. These fields are null until something assigns them,
        /// so any code that runs before the window is built must not touch them.
        /// </summary>
        internal Border BorderTitle;
        internal MenuItem MenuBugReport;
        internal MenuItem MenuTagCount;
        internal Button BorderSettingButton;
        internal ComboBox BorderComboBoxCulture;
        internal Button ButtonClose;
        internal TabControl TabControlPage;

        /// <summary>
        /// Controls for the B01 page. The tag-select, access-password, memory-bank and lock fields
        /// here feed the single-command operations that use MaskField, ActionField and
        /// SettingThread.
        /// </summary>
        internal Border Border01;
        internal GroupBox B01GroupPreSet;
        internal TextBox B01GroupPreSetSelectBitAddress;
        internal TextBox B01GroupPreSetSelectBitLength;
        internal TextBox B01GroupPreSetSelectBitData;
        internal TextBox B01GroupPreSetAccessPassword;
        internal GroupBox B01GroupEPC;
        internal Button B01GroupEPCButtonReadEPC;
        internal TextBox B01GroupEPCTextBoxEPC;
        internal Button B01GroupEPCButtonTID;
        internal TextBox B01GroupEPCTextBoxTID;
        internal TextBox B01GroupEPCTextBoxTIDLength;
        internal GroupBox B01GroupReadWrite;
        internal ComboBox B01GroupRWComboBoxMemBank;
        internal TextBox B01GroupRWTextBoxAddress;
        internal TextBox B01GroupRWTextBoxLength;
        internal TextBox B01GroupRWTextBoxWrite;
        internal GroupBox B01GroupLock;
        /// <summary>
        /// The five lock combo boxes below cover the kill password, access password, EPC, TID and
        /// user banks. The mask and action boxes after them show the bit values held in MaskField
        /// and ActionField.
        /// </summary>
        internal Grid B01GridLockMemoryBlock;
        internal ComboBox B01ComboBoxLockKillPwd;
        internal ComboBox B01ComboBoxLockAccessPwd;
        internal ComboBox B01ComboBoxLockEPC;
        internal ComboBox B01ComboBoxLockTID;
        internal ComboBox B01ComboBoxLockUser;
        internal TextBox B01GroupLockTextBoxMask;
        internal TextBox B01GroupLockTextBoxAction;
        internal GroupBox B01GroupKill;
        internal Button B01ButtonKill;
        internal TextBox B01TextBoxKillPassword;
        internal GroupBox B01GroupGPIO;
        internal Button B01GroupGPIOButtonGetConfiguration;
        internal Button B01GroupGPIOButtonGetPort;
        internal GroupBox B01GroupMsg;
        internal ListBox B01GroupMsgListBox;
        internal Grid B01GroupMsgPop;
        internal TextBox B01GroupMsgTextBoxCustom;
        internal Button B01GroupMsgButtonCustom;

        /// <summary>
        /// Controls for the B02 page. The four grid columns show PC, EPC, CRC16 and read data for
        /// each tag record.
        /// </summary>
        internal Border Border02;
        internal GroupBox B02GroupRecord;
        internal GridViewColumn _B02PC;
        internal GridViewColumn _B02EPC;
        internal GridViewColumn _B02CRC16;
        internal GridViewColumn _B02Read;
        internal Button B02ButtonSave;
        internal Popup B02SavePop;
        internal Button B02ButtonClear;
        internal TabControl B02TabControlItem;
        internal TabItem B02Item01;
        internal GroupBox B02GroupPreSet;
        /// <summary>
        /// The select and access check boxes sit beside the inputs they go with, so the address,
        /// length, data and password boxes belong to those options.
        /// </summary>
        internal CheckBox B02GroupPreSetSelectCheckBox;
        internal TextBox B02GroupPreSetSelectBitAddress;
        internal TextBox B02GroupPreSetSelectBitLength;
        internal TextBox B02GroupPreSetSelectBitData;
        internal CheckBox B02GroupPreSetAccessCheckBox;
        internal TextBox B02GroupPreSetAccessPassword;
        internal GroupBox B02GroupReadCtrl;
        internal TextBox B02GroupPreSetReadAddress;
        internal TextBox B02GroupPreSetReadLength;
        internal CheckBox B02GroupPreSetURepeat;
        internal Button B02GroupUButton;
        internal CheckBox B02GroupPreSetQRepeat;
        internal Button B02GroupQButton;
        /// <summary>
        /// B02Item02ListBox is the second B02 tab and lists B02Item02Commands.
        /// </summary>
        internal TabItem B02Item02;
        internal ListBox B02Item02ListBox;
        internal GroupBox B02GroupMsg;
        internal ListBox B02ListBox;

        /// <summary>
        /// Controls for the B03 page, which runs on B03Thread.
        /// </summary>
        internal Border Border03;
        internal TextBlock B03GroupLEDFlash;
        internal Popup B03GroupB03GroupLEDFlashPop;
        internal TextBox B03GroupTagWindowTime;
        internal TextBlock B03GroupLowBattAlarmandTemp;
        internal Popup B03GroupLowBattAlarmandTempPop;
        internal Button B03GroupTagWindowButtonRun;
        internal ListBox B03ListBox;

        /// <summary>
        /// Controls for the B04 antenna inventory page.
        /// </summary>
        internal Border Border04;
        internal GroupBox B04GroupAntennaCtrl;
        /// <summary>
        /// The two radio buttons pick the antenna type, labelled 5 and 8.
        /// </summary>
        internal RadioButton B04AntennaType5;
        internal RadioButton B04AntennaType8;
        /// <summary>
        /// Each ASW check box pairs by number with the run-times box of the same number below, so
        /// ASW3 goes with B04Antenna3RunTimes. Keep the two sets the same length and order.
        /// </summary>
        internal CheckBox B04CheckBoxASW1;
        internal CheckBox B04CheckBoxASW2;
        internal CheckBox B04CheckBoxASW3;
        internal CheckBox B04CheckBoxASW4;
        internal CheckBox B04CheckBoxASW5;
        internal CheckBox B04CheckBoxASW6;
        internal CheckBox B04CheckBoxASW7;
        internal CheckBox B04CheckBoxASW8;
        internal StackPanel B04AntennaGroupRunTimes;
        internal TextBox B04Antenna1RunTimes;
        internal TextBox B04Antenna2RunTimes;
        internal TextBox B04Antenna3RunTimes;
        internal TextBox B04Antenna4RunTimes;
        internal TextBox B04Antenna5RunTimes;
        internal TextBox B04Antenna6RunTimes;
        internal TextBox B04Antenna7RunTimes;
        internal TextBox B04Antenna8RunTimes;
        internal Popup B04AntennaGroupRunTimesPop;
        /// <summary>
        /// Each popup here sits next to the box it is named after.
        /// </summary>
        internal TextBox B04AntennaLoopTimes;
        internal Popup B04AntennaLoopTimesPop;
        internal GroupBox B04GroupReadCtrl;
        internal TextBox B04GroupPreSetReadAddress;
        internal TextBox B04GroupPreSetReadLength;
        internal GroupBox B04GroupSlotQ;
        internal TextBox B04AntennaLoopDelayTime;
        internal Popup B04AntennaLoopDelayTimePop;
        internal CheckBox B04AntennaRunRepeatCheckBox;
        internal Button B04AntennaRunButton;
        /// <summary>
        /// The two log check boxes match the two loggers. The raw log goes to RawLogger and the
        /// single summary log goes to FragmentSummaryLogger.
        /// </summary>
        internal CheckBox B04AntennaRawLogCheckBox;
        internal CheckBox B04AntennaSingleSummaryLogCheckBox;
        internal Button B04AntennaRunLogButton;

        internal CheckBox BorderCheckBoxStatus;

        #endregion Layout
    }
}
