using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO.Ports;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using log4net;
using RFID.Service;
using RFID.Service.Interface.COM;
using RFID.Service.Interface.NET;
using RFID.Service.Interface.USB;
using RFID.Utility.Properties;
using RFID.Utility.ViewModel;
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
        ///     B02 inventory variant a run repeats (U / UR / Q / QR, with or without slot Q)
        /// </summary>
        private CommandStates DoScanProcess;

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
        private static ILog RawLogger;

        /// <summary>
        ///     [Single Fragment Summary Log]
        /// </summary>
        private static ILog FragmentSummaryLogger;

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

        #region Link and Dialogs

        /// <summary>
        ///     View model behind every binding of the window (its DataContext).
        /// </summary>
        private MainWindowViewModel VM;

        /// <summary>
        ///     Builds the reader commands; holds the open link (COM, NET or USB).
        /// </summary>
        private ReaderService ReaderService;

        /// <summary>
        ///     Link type in use, or to offer first in the connect dialog.
        /// </summary>
        private ReaderService.ConnectType _ConnectType;

        /// <summary>
        ///     Baud rate of the serial link.
        /// </summary>
        private RFID.Service.Module.BaudRate _BaudRate;

        /// <summary>
        ///     Connect dialog (link type, port, address or device).
        /// </summary>
        private ConnectDialog _ConnectDialog;

        /// <summary>
        ///     Settings dialog (regulation, power, frequency, baud rate).
        /// </summary>
        private RegulationDialog _RegulationDialog;

        /// <summary>
        ///     Editor of one command of the B02 command list.
        /// </summary>
        private EditCommandDialog _EditCommandDialog;

        /// <summary>
        ///     Validation state of each input box, keyed by the box's Name.
        /// </summary>
        private Hashtable ValidationState;

        /// <summary>
        ///     Groups the connected module cannot use (see DoInfoWork).
        /// </summary>
        private List<UIControl> UIControlPackets;

        /// <summary>
        ///     Groups locked while a run goes on; unlocked again when it ends.
        /// </summary>
        private List<UIControl> UITempControlPackets;

        /// <summary>
        ///     Page shown (index of TabControlPage).
        /// </summary>
        private int TabCtrlIndex;

        /// <summary>
        ///     Set once Dispose has run.
        /// </summary>
        private bool disposedValue;

        #endregion Link and Dialogs

        #region Flags

        /// <summary>
        ///     A command was sent and its reply is awaited; cleared by the reply (link thread).
        /// </summary>
        private volatile bool IsReceiveDataWork;

        /// <summary>
        ///     A reply line of a U inventory came in.
        /// </summary>
        private volatile bool IsReceiveSubDataWork;

        /// <summary>
        ///     A page 1 command runs.
        /// </summary>
        private volatile bool IsRunning;

        /// <summary>
        ///     The next focus of a box shows the focus style.
        /// </summary>
        private bool IsFocus;

        /// <summary>
        ///     The B02 worker loop goes on while set.
        /// </summary>
        private volatile bool IsB02ThreadRunCtrl;

        /// <summary>
        ///     B02 U or Q repeats.
        /// </summary>
        private volatile bool IsB02Repeat;

        /// <summary>
        ///     B03 LED flash job runs.
        /// </summary>
        private volatile bool IsB03EMWork;

        /// <summary>
        ///     B03 battery alarm / temperature or voltage job runs.
        /// </summary>
        private volatile bool IsB03EMVoltTempWork;

        /// <summary>
        ///     The next message line carries a time stamp.
        /// </summary>
        private volatile bool IsDateTimeStamp;

        /// <summary>
        ///     Tag record debug mode (keeps CRC-failed tags).
        /// </summary>
        private bool IsMenuRecordMode;

        /// <summary>
        ///     GPIO pin check boxes set from a reply rather than by the user.
        /// </summary>
        private volatile bool IsGetGPIOPin10, IsGetGPIOPin11, IsGetGPIOPin14;

        /// <summary>
        ///     GPIO configuration check boxes set from a reply rather than by the user.
        /// </summary>
        private volatile bool IsGetGPIOConfiguration10, IsGetGPIOConfiguration11, IsGetGPIOConfiguration14;

        /// <summary>
        ///     B04 run started by its button.
        /// </summary>
        private bool IsOnB04BtnAntennaClick;

        /// <summary>
        ///     B04 antenna step runs.
        /// </summary>
        private bool IsB04BtnAntennaRun;

        /// <summary>
        ///     B04 repeated run has ended.
        /// </summary>
        private bool IsB04RepeatRunEnd;

        /// <summary>
        ///     B04 switches antenna, then runs.
        /// </summary>
        private bool IsB04ChangeAndRun;

        /// <summary>
        ///     The reader echoed the antenna pins asked for.
        /// </summary>
        private volatile bool IsB04AntennaSetPinWork;

        #endregion Flags

        #region Counters and Lists

        /// <summary>
        ///     Last GPIO configuration mask read from the reader.
        /// </summary>
        private int GPIOConfigurMask;

        /// <summary>
        ///     B02 runs of the command list.
        /// </summary>
        private int B02ListViewRunCount;

        /// <summary>
        ///     B02 tags read.
        /// </summary>
        private int B02ListViewTagCount;

        /// <summary>
        ///     B02 run time in seconds, summed over the runs.
        /// </summary>
        private double B02Item02CommandRunTimesCount;

        /// <summary>
        ///     B02 tags read, one entry per read.
        /// </summary>
        private List<string> B02ListViewList;

        /// <summary>
        ///     B02 command list: index of the command edited.
        /// </summary>
        private int B02Item02SelectIdx;

        /// <summary>
        ///     B02 command list: runs its commands one by one.
        /// </summary>
        private DispatcherTimer B02Item02Process;

        /// <summary>
        ///     B02 command list: list a drag started from.
        /// </summary>
        private ListBox DragSource;

        /// <summary>
        ///     B03 LED flash time in seconds.
        /// </summary>
        private int EMFlashTime;

        /// <summary>
        ///     B04 antennas chosen, one bit each (A1 = bit 0).
        /// </summary>
        private byte B04AntennaItems;

        /// <summary>
        ///     B04 antennas not yet run in this loop.
        /// </summary>
        private byte B04AntennaItemsTemp;

        /// <summary>
        ///     B04 antenna pins asked of the reader.
        /// </summary>
        private byte B04AntennaTempData;

        /// <summary>
        ///     B04 antenna type: 1 = five antennas, else eight.
        /// </summary>
        private int B04AntennaType;

        /// <summary>
        ///     B04 index of the antenna step running.
        /// </summary>
        private int B04AntennaRunIndex;

        /// <summary>
        ///     B04 loop number.
        /// </summary>
        private int B04AntennaLoopIndex;

        /// <summary>
        ///     B04 runs done on the antenna.
        /// </summary>
        private int B04AntennaRunCount;

        /// <summary>
        ///     B04 delay between loops, in ticks of B04ProcessDelay.
        /// </summary>
        private int B04AntennaDelayTimes;

        /// <summary>
        ///     B04 ticks of the delay gone.
        /// </summary>
        private int B04AntennaDelayTimesIdx;

        /// <summary>
        ///     B04 antenna steps of one loop.
        /// </summary>
        private List<CommandStates> B04ProcessItem;

        /// <summary>
        ///     B04 runs of each antenna step.
        /// </summary>
        private List<int> B04AntennaTargetRunTimes;

        /// <summary>
        ///     B04 tags read, one entry per read.
        /// </summary>
        private List<string> B04ListViewList;

        /// <summary>
        ///     B04 runs the antenna steps.
        /// </summary>
        private DispatcherTimer B04Process;

        /// <summary>
        ///     B04 waits between loops.
        /// </summary>
        private DispatcherTimer B04ProcessDelay;

        /// <summary>
        ///     B04 starts a run.
        /// </summary>
        private DispatcherTimer B04AntennaTestStart;

        #endregion Counters and Lists

        #region Constructor

        /// <summary>
        ///     Builds the window and its state; once the window is loaded the connect dialog opens.
        /// </summary>
        public MainWindow()
        {
            this.InitializeComponent();

            this.VM = new MainWindowViewModel();
            this.DataContext = this.VM;
            this.ValidationState = new Hashtable();
            this.Culture = Settings.Default.DefaultCulture;

            this.UIControlPackets = new List<UIControl>();
            this.UITempControlPackets = new List<UIControl>();
            this.B02ListViewList = new List<string>();
            this.B04ListViewList = new List<string>();
            this.B04ProcessItem = new List<CommandStates>();
            this.B04AntennaTargetRunTimes = new List<int>();
            this.B02Item02Process = new DispatcherTimer();
            this.B04AntennaTestStart = new DispatcherTimer();
            this.B04Process = new DispatcherTimer();
            this.B04ProcessDelay = new DispatcherTimer();

            this.InitializeB01();
            this.InitializeB02();
            this.InitializeB04();
            // Page 3 has no InitializeB03; its one box starts unchecked like the other empty boxes.
            this.ValidationState["B03GroupTagWindowTime"] = ValidationStates.DEFAULF;

            // No link yet: the window stays disabled until the connect dialog opens one.
            this.BorderCheckBoxStatus.Tag = "False";
            this._ConnectType = ReaderService.ConnectType.COM;
            this._BaudRate = RFID.Service.Module.BaudRate.BR38400;
            this._INetInfo = new INETInfo();
            this.ReaderService = new ReaderService();
            this.GroupStatusControl(GroupStatus.ALL, false);

            // Window_Loaded (attached first) fixes the size; the dialog opens after the first layout.
            this.Loaded += (sender, e) => this.Dispatcher.BeginInvoke(new Action(this.OpenConnectDialog));
            this.Closed += (sender, e) => this.Dispose();
        }

        #endregion Constructor

        #region Group Status

        /// <summary>
        ///     Applies a list of groups: with status true each group takes its Status (false =
        ///     disabled), with status false the opposite, which undoes an earlier call with true.
        ///     Runs on the window's thread; callable from any thread.
        /// </summary>
        /// <param name="groups">groups and their state</param>
        /// <param name="status">true to apply, false to undo</param>
        private void UIControlStatus(List<UIControl> groups, bool status)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                foreach (UIControl control in groups)
                {
                    this.SetGroupEnabled(control.Group, control.Status == status);
                }
            }));
        }

        /// <summary>
        ///     Fills UITempControlPackets with the groups a repeated U or Q run locks: page 2's
        ///     settings, its clear and save buttons and the other run button (the running one
        ///     stays its Stop button); then disables them. The stop branch passes the same list
        ///     back to UIControlStatus with false.
        /// </summary>
        /// <param name="otherButton">GB02BTN_Q for a U run, GB02BTN_U for a Q run</param>
        private void LockB02RepeatRun(GroupStatus otherButton)
        {
            this.UITempControlPackets.Clear();
            foreach (GroupStatus group in new[] { GroupStatus.BORDER_PAGES, GroupStatus.BORDER_CULTURE, GroupStatus.BORDER_LIGHT,
                GroupStatus.BORDER_SET, GroupStatus.GB02PRESET_SELECT, GroupStatus.GB02PRESET_ACCESS, GroupStatus.GB02READCTRL,
                GroupStatus.GB02PRESET_CONTINUE_U, GroupStatus.GB02PRESET_CONTINUE_Q, otherButton, GroupStatus.GB02BTN_CLR,
                GroupStatus.GB02BTN_SAVE, GroupStatus.GB02SlotQ, GroupStatus.GB02TABCONTROLITEM })
                this.UITempControlPackets.Add(new UIControl(group, false));
            this.UIControlStatus(this.UITempControlPackets, true);
        }

        /// <summary>
        ///     Enables or disables one group (ALL: the four pages, the settings button and every
        ///     group within them). Runs on the window's thread; callable from any thread.
        /// </summary>
        /// <param name="group">group</param>
        /// <param name="status">true to enable</param>
        private void GroupStatusControl(GroupStatus group, bool status)
        {
            this.Dispatcher.Invoke(new Action(() => this.SetGroupEnabled(group, status)));
        }

        private void SetGroupEnabled(GroupStatus group, bool isEnabled)
        {
            foreach (UIElement element in this.GroupElements(group))
            {
                element.IsEnabled = isEnabled;
            }
        }

        /// <summary>
        ///     The controls of a group. ALL leaves out the page radios, the culture and the link
        ///     status, so that a window without a link can still switch page and language and open
        ///     the connect menu.
        /// </summary>
        private List<UIElement> GroupElements(GroupStatus group)
        {
            switch (group)
            {
                case GroupStatus.ALL:
                    var all = new List<UIElement> { this.Border01, this.Border02, this.Border03, this.Border04 };
                    foreach (GroupStatus each in Enum.GetValues(typeof(GroupStatus)))
                    {
                        if (each != GroupStatus.ALL && each != GroupStatus.BORDER_PAGES && each != GroupStatus.BORDER_CULTURE && each != GroupStatus.BORDER_LIGHT)
                            all.AddRange(this.GroupElements(each));
                    }
                    return all;
                case GroupStatus.BORDER_PAGES:
                    return new List<UIElement> { this.BorderTitlePages };
                case GroupStatus.BORDER_CULTURE:
                    return new List<UIElement> { this.BorderComboBoxCulture };
                case GroupStatus.BORDER_LIGHT:
                    return new List<UIElement> { this.BorderCheckBoxStatus };
                case GroupStatus.BORDER_SET:
                    return new List<UIElement> { this.BorderSettingButton };
                case GroupStatus.GB01PRESET_SELECT:
                    return new List<UIElement> { this.B01GroupPreSet };
                case GroupStatus.GB01GPIO:
                    return new List<UIElement> { this.B01GroupGPIO };
                case GroupStatus.GB01MSG:
                    return new List<UIElement> { this.B01GroupMsg };
                case GroupStatus.GB01CUSTOM:
                    return new List<UIElement> { this.B01GroupMsgPop };
                case GroupStatus.GB02PRESET_SELECT:
                    return new List<UIElement> { this.B02GroupPreSetSelectCheckBox, this.B02GroupPreSetSelectBitAddress, this.B02GroupPreSetSelectBitLength, this.B02GroupPreSetSelectBitData };
                case GroupStatus.GB02PRESET_ACCESS:
                    return new List<UIElement> { this.B02GroupPreSetAccessCheckBox, this.B02GroupPreSetAccessPassword };
                case GroupStatus.GB02READCTRL:
                    // Not B02GroupReadCtrl as a whole: it also holds the U / Q buttons, which stop a run.
                    return new List<UIElement> { this.B02GroupPreSetReadAddress, this.B02GroupPreSetReadLength };
                case GroupStatus.GB02BTN_U:
                    return new List<UIElement> { this.B02GroupUButton };
                case GroupStatus.GB02BTN_Q:
                    return new List<UIElement> { this.B02GroupQButton };
                case GroupStatus.GB02BTN_CLR:
                    return new List<UIElement> { this.B02ButtonClear };
                case GroupStatus.GB02BTN_SAVE:
                    return new List<UIElement> { this.B02ButtonSave };
                case GroupStatus.GB02PRESET_CONTINUE_U:
                    return new List<UIElement> { this.B02GroupPreSetURepeat };
                case GroupStatus.GB02PRESET_CONTINUE_Q:
                    return new List<UIElement> { this.B02GroupPreSetQRepeat };
                case GroupStatus.GB02TABCONTROLITEM:
                    // The command-list tab: a run on the first tab keeps the user on it.
                    return new List<UIElement> { this.B02Item02 };
                case GroupStatus.GB03:
                    return new List<UIElement> { this.Border03 };
                case GroupStatus.GB04:
                    return new List<UIElement> { this.Border04 };
                case GroupStatus.GB04AntennaCtrl:
                    return new List<UIElement> { this.B04GroupAntennaCtrl };
                case GroupStatus.GB04ReadCtrl:
                    return new List<UIElement> { this.B04GroupReadCtrl };
                case GroupStatus.GB04SlotQ:
                    return new List<UIElement> { this.B04GroupSlotQ };
                default:
                    // GB02SlotQ, GB02TABBTN: no control of their own.
                    return new List<UIElement>();
            }
        }

        #endregion Group Status

        #region Error Code

        /// <summary>
        ///     Shows on the message line what went wrong when a tag command failed. READ passes the
        ///     read reply that carries no data (empty when data came back); KILL the reply to a
        ///     write, lock or kill ("W&lt;OK&gt;" when it worked); B02_UR_SLOTQ the "X" that ends a
        ///     failed inventory.
        /// </summary>
        /// <param name="state">command</param>
        /// <param name="code">reply without line ends</param>
        private void ErrorCodeCheck(CommandStates state, string code)
        {
            if (string.IsNullOrEmpty(code) || code.EndsWith("<OK>"))
                return;
            bool en = this.Culture.IetfLanguageTag == "en-US";
            switch (state)
            {
                case CommandStates.READ:
                    this.MessageShow(en ? $"Read error: {code}" : $"讀取失敗: {code}", true);
                    break;
                case CommandStates.KILL:
                    this.MessageShow(en ? $"Write / Lock / Kill error: {code}" : $"寫入 / 鎖定 / 銷毀失敗: {code}", true);
                    break;
                case CommandStates.B02_UR_SLOTQ:
                    this.MessageShow(en ? $"The inventory ended with an error ({code})." : $"盤點結束於錯誤 ({code})", true);
                    break;
                default:
                    this.MessageShow(en ? $"Error: {code}" : $"錯誤: {code}", true);
                    break;
            }
        }

        #endregion Error Code
    }
}
