#define CODE_ANALYSIS

#region using

using System;
using System.Collections.Generic;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Interop;
using System.Windows.Documents;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Media.TextFormatting;
using System.Windows.Markup;
using System.Resources;
using Microsoft.Win32;
using System.Windows.Media.Media3D;

using log4net;

using log4net.Core;

#endregion

namespace RFID.Utility
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window, IDisposable
    {
        #region Layout elements

        /// <summary>
        /// Every field in this region is assigned only by InitializeComponent and the BuildPage
        /// methods. Each stays null until those have run, so nothing may read them before
        /// construction finishes.
        /// </summary>
        internal Border BorderTitle;
        internal MenuItem MenuBugReport;
        internal MenuItem MenuTagCount;
        internal Button BorderSettingButton;
        internal ComboBox BorderComboBoxCulture;
        internal Button ButtonClose;
        internal TabControl TabControlPage;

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

        internal Border Border02;
        internal GroupBox B02GroupRecord;
        /// <summary>
        /// These four columns are added to the GridView in this order, and that order is the
        /// on-screen column order.
        /// </summary>
        internal GridViewColumn _B02PC;
        internal GridViewColumn _B02EPC;
        internal GridViewColumn _B02CRC16;
        internal GridViewColumn _B02Read;
        internal Button B02ButtonSave;
        /// <summary>
        /// The Popup type is written out in full because System.Windows.Controls.Primitives is not
        /// imported.
        /// </summary>
        internal System.Windows.Controls.Primitives.Popup B02SavePop;
        internal Button B02ButtonClear;
        internal TabControl B02TabControlItem;
        internal TabItem B02Item01;
        internal GroupBox B02GroupPreSet;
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
        internal TabItem B02Item02;
        internal ListBox B02Item02ListBox;
        internal GroupBox B02GroupMsg;
        internal ListBox B02ListBox;

        internal Border Border03;
        internal TextBlock B03GroupLEDFlash;
        internal System.Windows.Controls.Primitives.Popup B03GroupB03GroupLEDFlashPop;
        internal TextBox B03GroupTagWindowTime;
        internal TextBlock B03GroupLowBattAlarmandTemp;
        internal System.Windows.Controls.Primitives.Popup B03GroupLowBattAlarmandTempPop;
        internal Button B03GroupTagWindowButtonRun;
        internal ListBox B03ListBox;

        internal Border Border04;
        internal GroupBox B04GroupAntennaCtrl;
        internal RadioButton B04AntennaType5;
        internal RadioButton B04AntennaType8;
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
        internal System.Windows.Controls.Primitives.Popup B04AntennaGroupRunTimesPop;
        internal TextBox B04AntennaLoopTimes;
        internal System.Windows.Controls.Primitives.Popup B04AntennaLoopTimesPop;
        internal GroupBox B04GroupReadCtrl;
        internal TextBox B04GroupPreSetReadAddress;
        internal TextBox B04GroupPreSetReadLength;
        internal GroupBox B04GroupSlotQ;
        internal TextBox B04AntennaLoopDelayTime;
        internal System.Windows.Controls.Primitives.Popup B04AntennaLoopDelayTimePop;
        internal CheckBox B04AntennaRunRepeatCheckBox;
        internal Button B04AntennaRunButton;
        internal CheckBox B04AntennaRawLogCheckBox;
        internal CheckBox B04AntennaSingleSummaryLogCheckBox;
        internal Button B04AntennaRunLogButton;

        internal CheckBox BorderCheckBoxStatus;

        #endregion

        /// <summary>
        /// Builds the window layout and attaches its event handlers.
        /// </summary>
        private void InitializeComponent()
        {
            this.Loaded += this.Window_Loaded;

            // Title bar.
            var titleText = new TextBlock();
            titleText.MouseRightButtonDown += this.OnBorderMenuMouseRightButtonDown;
            this.MenuBugReport = new MenuItem();
            this.MenuBugReport.Click += this.OnMenuBugRepoetClick;
            this.MenuTagCount = new MenuItem();
            this.MenuTagCount.Click += this.OnMenuRecordModeClick;
            titleText.ContextMenu = new ContextMenu();
            titleText.ContextMenu.Items.Add(this.MenuBugReport);
            titleText.ContextMenu.Items.Add(this.MenuTagCount);

            var titleRadios = new StackPanel();
            for (int i = 0; i < 5; i++)
            {
                var radio = new RadioButton();
                radio.Checked += this.OnRadioButtonTitleChecked;
                titleRadios.Children.Add(radio);
            }

            this.BorderSettingButton = new Button();
            this.BorderSettingButton.Click += this.OnSettingButtonClick;
            this.BorderComboBoxCulture = new ComboBox();
            this.BorderComboBoxCulture.SelectionChanged += this.OnComboBoxCultureSelectionChanged;
            this.ButtonClose = new Button();
            this.ButtonClose.Click += this.OnButtonCloseClick;

            this.BorderTitle = new Border();
            this.BorderTitle.MouseLeftButtonDown += this.OnBorderTitleMouseLeftDown;
            this.BorderTitle.Child = Stack(titleText, titleRadios, this.BorderSettingButton, this.BorderComboBoxCulture, this.ButtonClose);

            // Pages.
            this.Border01 = new Border { Child = this.BuildPage01() };
            this.Border02 = new Border { Child = this.BuildPage02() };
            this.Border03 = new Border { Child = this.BuildPage03() };
            this.Border04 = new Border { Child = this.BuildPage04() };

            this.TabControlPage = new TabControl();
            this.TabControlPage.SelectionChanged += this.TabControlPageSelectionChanged;
            this.TabControlPage.Items.Add(new TabItem { Content = this.Border01 });
            this.TabControlPage.Items.Add(new TabItem { Content = this.Border02 });
            this.TabControlPage.Items.Add(new TabItem { Content = this.Border03 });
            this.TabControlPage.Items.Add(new TabItem { Content = this.Border04 });

            // Connection status.
            var closeConnectItem = new MenuItem();
            closeConnectItem.Click += this.OnCloseConnectClick;
            var openConnectItem = new MenuItem();
            openConnectItem.Click += this.OnOpenConnectClick;
            this.BorderCheckBoxStatus = new CheckBox { ContextMenu = new ContextMenu() };
            this.BorderCheckBoxStatus.ContextMenu.Items.Add(closeConnectItem);
            this.BorderCheckBoxStatus.ContextMenu.Items.Add(openConnectItem);

            this.Content = Stack(this.BorderTitle, this.TabControlPage, this.BorderCheckBoxStatus);
        }

        /// <summary>
        /// Fills the page 1 fields, so it must run before any handler that reads them. The preset
        /// memory-bank combo is kept only in a local, so code can reach it afterwards only through
        /// the visual tree or the event sender.
        /// </summary>
        private UIElement BuildPage01()
        {
            // Preset.
            var memBankCombo = new ComboBox();
            memBankCombo.DropDownClosed += this.OnB01ComboBoxMemBankSelectDownClosed;
            // This combo handles both events. SelectionChanged fires whenever the selected item
            // changes, including from code. DropDownClosed fires each time the list closes, even
            // when the selection is left unchanged. Its SelectionChanged also bubbles up to the
            // page tab control's SelectionChanged handler.
            memBankCombo.SelectionChanged += this.OnB01ComboBoxMemBankSelectChanged;
            this.B01GroupPreSetSelectBitAddress = this.HexTextBox(nameof(this.B01GroupPreSetSelectBitAddress));
            this.B01GroupPreSetSelectBitLength = this.HexTextBox(nameof(this.B01GroupPreSetSelectBitLength));
            this.B01GroupPreSetSelectBitData = this.HexTextBox(nameof(this.B01GroupPreSetSelectBitData));
            this.B01GroupPreSetAccessPassword = this.HexTextBox(nameof(this.B01GroupPreSetAccessPassword));
            this.B01GroupPreSet = new GroupBox
            {
                Content = Stack(memBankCombo, this.B01GroupPreSetSelectBitAddress, this.B01GroupPreSetSelectBitLength,
                    this.B01GroupPreSetSelectBitData, this.B01GroupPreSetAccessPassword)
            };

            // EPC / TID.
            this.B01GroupEPCButtonReadEPC = new Button();
            this.B01GroupEPCButtonReadEPC.Click += this.OnB01GroupEPCButtonReadEPCClick;
            this.B01GroupEPCTextBoxEPC = new TextBox();
            this.B01GroupEPCButtonTID = new Button();
            this.B01GroupEPCButtonTID.Click += this.OnB01GroupEPCButtonReadTIDClick;
            this.B01GroupEPCTextBoxTID = new TextBox();
            this.B01GroupEPCTextBoxTIDLength = this.HexTextBox(nameof(this.B01GroupEPCTextBoxTIDLength));
            this.B01GroupEPC = new GroupBox
            {
                Content = Stack(this.B01GroupEPCButtonReadEPC, this.B01GroupEPCTextBoxEPC, this.B01GroupEPCButtonTID,
                    this.B01GroupEPCTextBoxTID, this.B01GroupEPCTextBoxTIDLength)
            };

            // Read / write.
            this.B01GroupRWComboBoxMemBank = new ComboBox();
            this.B01GroupRWComboBoxMemBank.DropDownClosed += this.OnB01GroupRWMemBankDownClosed;
            this.B01GroupRWTextBoxAddress = this.HexTextBox(nameof(this.B01GroupRWTextBoxAddress));
            this.B01GroupRWTextBoxLength = this.HexTextBox(nameof(this.B01GroupRWTextBoxLength));
            var writeButton = new Button();
            writeButton.Click += this.OnB01GroupRWButtonWriteClick;
            this.B01GroupRWTextBoxWrite = this.HexTextBox(nameof(this.B01GroupRWTextBoxWrite));
            var readButton = new Button();
            readButton.Click += this.OnB01GroupRWButtonReadClick;
            this.B01GroupReadWrite = new GroupBox
            {
                Content = Stack(this.B01GroupRWComboBoxMemBank, this.B01GroupRWTextBoxAddress, this.B01GroupRWTextBoxLength,
                    writeButton, this.B01GroupRWTextBoxWrite, readButton)
            };

            // Lock.
            this.B01ComboBoxLockKillPwd = this.LockComboBox();
            this.B01ComboBoxLockAccessPwd = this.LockComboBox();
            this.B01ComboBoxLockEPC = this.LockComboBox();
            this.B01ComboBoxLockTID = this.LockComboBox();
            this.B01ComboBoxLockUser = this.LockComboBox();
            this.B01GridLockMemoryBlock = new Grid();
            this.B01GridLockMemoryBlock.Children.Add(Stack(this.B01ComboBoxLockKillPwd, this.B01ComboBoxLockAccessPwd,
                this.B01ComboBoxLockEPC, this.B01ComboBoxLockTID, this.B01ComboBoxLockUser));
            var lockButton = new Button();
            lockButton.Click += this.OnB01GroupLockButtonClick;
            this.B01GroupLockTextBoxMask = this.HexTextBox(nameof(this.B01GroupLockTextBoxMask));
            this.B01GroupLockTextBoxAction = this.HexTextBox(nameof(this.B01GroupLockTextBoxAction));
            this.B01GroupLock = new GroupBox
            {
                Content = Stack(this.B01GridLockMemoryBlock, lockButton, this.B01GroupLockTextBoxMask, this.B01GroupLockTextBoxAction)
            };

            // Kill.
            this.B01ButtonKill = new Button();
            this.B01ButtonKill.Click += this.OnB01ButtonKillClick;
            this.B01TextBoxKillPassword = this.HexTextBox(nameof(this.B01TextBoxKillPassword));
            this.B01GroupKill = new GroupBox { Content = Stack(this.B01ButtonKill, this.B01TextBoxKillPassword) };

            // GPIO.
            var configur10 = new CheckBox();
            // Setting IsChecked from code raises these events too, not just user clicks.
            configur10.Checked += this.OnB01GroupGPIOConfigur10Checked;
            configur10.Unchecked += this.OnB01GroupGPIOConfigur10UnChecked;
            var configur11 = new CheckBox();
            configur11.Checked += this.OnB01GroupGPIOConfigur11Checked;
            configur11.Unchecked += this.OnB01GroupGPIOConfigur11UnChecked;
            var configur14 = new CheckBox();
            configur14.Checked += this.OnB01GroupGPIOConfigur14Checked;
            configur14.Unchecked += this.OnB01GroupGPIOConfigur14UnChecked;
            // The configuration and pin combos react only to DropDownClosed, so a selection
            // changed from code does not reach their handlers.
            var configurCombo = new ComboBox();
            configurCombo.DropDownClosed += this.OnB01GroupGPIOComboBoxConfigurDownClosed;
            this.B01GroupGPIOButtonGetConfiguration = new Button();
            this.B01GroupGPIOButtonGetConfiguration.Click += this.OnB01GroupGPIOButtonGetConfigurationClick;
            var pins10 = new CheckBox();
            pins10.Checked += this.OnB01GroupGPIOPins10Checked;
            pins10.Unchecked += this.OnB01GroupGPIOPins10UnChecked;
            var pins11 = new CheckBox();
            pins11.Checked += this.OnB01GroupGPIOPins11Checked;
            pins11.Unchecked += this.OnB01GroupGPIOPins11UnChecked;
            var pins14 = new CheckBox();
            pins14.Checked += this.OnB01GroupGPIOPins14Checked;
            pins14.Unchecked += this.OnB01GroupGPIOPins14UnChecked;
            var pinsCombo = new ComboBox();
            pinsCombo.DropDownClosed += this.OnB01GroupGPIOComboBoxPinsDownClosed;
            this.B01GroupGPIOButtonGetPort = new Button();
            this.B01GroupGPIOButtonGetPort.Click += this.OnB01GroupGPIOButtonGetPortClick;
            this.B01GroupGPIO = new GroupBox
            {
                Content = Stack(configur10, configur11, configur14, configurCombo, this.B01GroupGPIOButtonGetConfiguration,
                    pins10, pins11, pins14, pinsCombo, this.B01GroupGPIOButtonGetPort)
            };

            // Messages.
            this.B01GroupMsgListBox = new ListBox();
            this.B01GroupMsgTextBoxCustom = new TextBox();
            this.B01GroupMsgButtonCustom = new Button();
            this.B01GroupMsgButtonCustom.Click += this.OnB01GroupMsgButtonCustomClick;
            // The custom-message text box and its button share one grid so they can be handled as
            // one block.
            this.B01GroupMsgPop = new Grid();
            this.B01GroupMsgPop.Children.Add(Stack(this.B01GroupMsgTextBoxCustom, this.B01GroupMsgButtonCustom));
            this.B01GroupMsg = new GroupBox { Content = Stack(this.B01GroupMsgListBox, this.B01GroupMsgPop) };

            return Stack(this.B01GroupPreSet, this.B01GroupEPC, this.B01GroupReadWrite, this.B01GroupLock,
                this.B01GroupKill, this.B01GroupGPIO, this.B01GroupMsg);
        }

        /// <summary>
        /// Fills the page 2 fields. The record ListView and the item radios are kept only in
        /// locals.
        /// </summary>
        private UIElement BuildPage02()
        {
            // Record list.
            this._B02PC = new GridViewColumn();
            this._B02EPC = new GridViewColumn();
            this._B02CRC16 = new GridViewColumn();
            this._B02Read = new GridViewColumn();
            var recordView = new GridView();
            recordView.Columns.Add(this._B02PC);
            recordView.Columns.Add(this._B02EPC);
            recordView.Columns.Add(this._B02CRC16);
            recordView.Columns.Add(this._B02Read);
            var recordList = new ListView { View = recordView };
            // GridViewColumn has no Click event of its own. Column headers are
            // GridViewColumnHeader, which derives from ButtonBase, so their clicks bubble up as
            // ButtonBase.ClickEvent and are caught here on the ListView. Any other button placed
            // inside the list raises the same routed event, so the handler has to check what the
            // original source was before treating a click as a header click.
            recordList.AddHandler(System.Windows.Controls.Primitives.ButtonBase.ClickEvent, new RoutedEventHandler(this.OnB02ListViewQUHeaderClick));

            this.B02ButtonSave = new Button();
            this.B02ButtonSave.Click += this.OnB02ButtonSaveClick;
            // MouseMove repeats while the pointer moves over the button, and MouseLeave ends the
            // hover. Together they drive B02SavePop.
            this.B02ButtonSave.MouseMove += this.OnB02ButtonSaveMouseMove;
            this.B02ButtonSave.MouseLeave += this.OnB02ButtonSaveMouseLeave;
            this.B02SavePop = new System.Windows.Controls.Primitives.Popup();
            this.B02ButtonClear = new Button();
            this.B02ButtonClear.Click += this.OnB02ButtonClearClick;
            this.B02GroupRecord = new GroupBox
            {
                Content = Stack(recordList, this.B02ButtonSave, this.B02SavePop, this.B02ButtonClear)
            };

            // Both item radios share OnRadioButtonB02ItemChecked, so that handler must use the
            // sender to tell which one was checked. Checked fires only on the change to true,
            // never when a radio is cleared.
            var itemRadio01 = new RadioButton();
            itemRadio01.Checked += this.OnRadioButtonB02ItemChecked;
            var itemRadio02 = new RadioButton();
            itemRadio02.Checked += this.OnRadioButtonB02ItemChecked;

            // Preset.
            this.B02GroupPreSetSelectCheckBox = new CheckBox();
            this.B02GroupPreSetSelectBitAddress = this.HexTextBox(nameof(this.B02GroupPreSetSelectBitAddress));
            this.B02GroupPreSetSelectBitLength = this.HexTextBox(nameof(this.B02GroupPreSetSelectBitLength));
            this.B02GroupPreSetSelectBitData = this.HexTextBox(nameof(this.B02GroupPreSetSelectBitData));
            this.B02GroupPreSetAccessCheckBox = new CheckBox();
            this.B02GroupPreSetAccessPassword = this.HexTextBox(nameof(this.B02GroupPreSetAccessPassword));
            this.B02GroupPreSet = new GroupBox
            {
                Content = Stack(this.B02GroupPreSetSelectCheckBox, this.B02GroupPreSetSelectBitAddress, this.B02GroupPreSetSelectBitLength,
                    this.B02GroupPreSetSelectBitData, this.B02GroupPreSetAccessCheckBox, this.B02GroupPreSetAccessPassword)
            };

            // Read control.
            var readMemBankCombo = new ComboBox();
            // Like the other read-control combos, this one responds only when its drop-down
            // closes.
            readMemBankCombo.DropDownClosed += this.OnB02GroupPreSetReadMemBankDownClosed;
            this.B02GroupPreSetReadAddress = this.HexTextBox(nameof(this.B02GroupPreSetReadAddress));
            this.B02GroupPreSetReadLength = this.HexTextBox(nameof(this.B02GroupPreSetReadLength));
            this.B02GroupPreSetURepeat = new CheckBox();
            this.B02GroupUButton = new Button();
            this.B02GroupUButton.Click += this.OnB02GroupUButtonClick;
            this.B02GroupPreSetQRepeat = new CheckBox();
            this.B02GroupQButton = new Button();
            this.B02GroupQButton.Click += this.OnB02GroupQButtonClick;
            this.B02GroupReadCtrl = new GroupBox
            {
                Content = Stack(readMemBankCombo, this.B02GroupPreSetReadAddress, this.B02GroupPreSetReadLength,
                    this.B02GroupPreSetURepeat, this.B02GroupUButton, this.B02GroupPreSetQRepeat, this.B02GroupQButton)
            };

            // Preset and read control share the first inner tab, and the command list forms the
            // second.
            this.B02Item01 = new TabItem { Content = Stack(this.B02GroupPreSet, this.B02GroupReadCtrl) };

            // Command list.
            this.B02Item02ListBox = new ListBox();
            // The Preview event tunnels, so this handler sees a left click before the ListBox
            // changes its selection.
            this.B02Item02ListBox.PreviewMouseLeftButtonDown += this.OnB02Item02ListBoxMouseLeftButtonDown;
            var openButton = new Button();
            openButton.Click += this.OnB02Item02BtnOpenClick;
            var saveButton = new Button();
            saveButton.Click += this.OnB02Item02BtnSaveClick;
            var runButton = new Button();
            runButton.Click += this.OnB02Item02BtnClick;
            this.B02Item02 = new TabItem { Content = Stack(this.B02Item02ListBox, openButton, saveButton, runButton) };

            this.B02TabControlItem = new TabControl();
            // Selector.SelectionChanged is a bubbling routed event. This inner tab control sits
            // inside page 2 of TabControlPage, so its selection changes also reach
            // TabControlPageSelectionChanged. The handler is attached before the items are added,
            // so any selection the items cause on being added is also reported here.
            this.B02TabControlItem.SelectionChanged += this.B02TabControlItemSelectionChanged;
            // The order items are added here sets their tab index, so B02Item01 is index 0 and
            // B02Item02 is index 1.
            this.B02TabControlItem.Items.Add(this.B02Item01);
            this.B02TabControlItem.Items.Add(this.B02Item02);

            // Messages.
            this.B02ListBox = new ListBox();
            this.B02GroupMsg = new GroupBox { Content = this.B02ListBox };

            return Stack(this.B02GroupRecord, itemRadio01, itemRadio02, this.B02TabControlItem, this.B02GroupMsg);
        }

        /// <summary>
        /// Fills the page 3 fields. The get, battery and check-box controls are kept only in
        /// locals.
        /// </summary>
        private UIElement BuildPage03()
        {
            var getButton = new Button();
            getButton.Click += this.OnB03GroupTagWindowButtonGetClick;

            // The hover handlers sit on the Underline inline rather than on the TextBlock. The
            // popup therefore reacts only while the pointer is over the underlined run.
            var ledFlashLink = new Underline();
            ledFlashLink.MouseMove += this.OnB03GroupLEDFlashMouseMove;
            ledFlashLink.MouseLeave += this.OnB03GroupLEDFlashMouseLeave;
            this.B03GroupLEDFlash = new TextBlock();
            this.B03GroupLEDFlash.Inlines.Add(ledFlashLink);
            this.B03GroupB03GroupLEDFlashPop = new System.Windows.Controls.Primitives.Popup();

            this.B03GroupTagWindowTime = this.HexTextBox(nameof(this.B03GroupTagWindowTime));

            var battAlarmLink = new Underline();
            battAlarmLink.MouseMove += this.OnB03GroupLowBattAlarmandTempMouseMove;
            battAlarmLink.MouseLeave += this.OnB03GroupLowBattAlarmandTempMouseLeave;
            this.B03GroupLowBattAlarmandTemp = new TextBlock();
            this.B03GroupLowBattAlarmandTemp.Inlines.Add(battAlarmLink);
            this.B03GroupLowBattAlarmandTempPop = new System.Windows.Controls.Primitives.Popup();

            var tagWindowCheckBox = new CheckBox();
            // Checked and Unchecked are separate events, so both are needed to follow the box in
            // either direction.
            tagWindowCheckBox.Checked += this.OnB03GroupTagWindowChecked;
            tagWindowCheckBox.Unchecked += this.OnB03GroupTagWindowUnchecked;

            this.B03GroupTagWindowButtonRun = new Button();
            // The run button's click goes to the LED flash handler.
            this.B03GroupTagWindowButtonRun.Click += this.OnB03GroupTagWindowButtonLEDFlashClick;
            var battAlarmTempButton = new Button();
            battAlarmTempButton.Click += this.OnB03GroupTagWindowButtonBattAlarmTempClick;
            var battVoltButton = new Button();
            battVoltButton.Click += this.OnB03GroupTagWindowButtonBattVoltClick;

            var deleteAllItem = new MenuItem();
            deleteAllItem.Click += this.OnB03ListBoxMenuItemDeleteAllClick;
            // The delete-all menu is attached to this ListBox only and acts from its context menu.
            this.B03ListBox = new ListBox { ContextMenu = new ContextMenu() };
            this.B03ListBox.ContextMenu.Items.Add(deleteAllItem);

            return Stack(getButton, this.B03GroupLEDFlash, this.B03GroupB03GroupLEDFlashPop, this.B03GroupTagWindowTime,
                this.B03GroupLowBattAlarmandTemp, this.B03GroupLowBattAlarmandTempPop, tagWindowCheckBox,
                this.B03GroupTagWindowButtonRun, battAlarmTempButton, battVoltButton, this.B03ListBox);
        }

        /// <summary>
        /// Fills the page 4 fields. The antenna count is picked by two radios that share one
        /// Checked handler.
        /// </summary>
        private UIElement BuildPage04()
        {
            // Antenna control.
            this.B04AntennaType5 = new RadioButton();
            // Both antenna-type radios share this handler, so it must read the sender or the
            // checked state to tell 5 from 8.
            this.B04AntennaType5.Checked += this.OnB04RadioButtonAntennaTypeChecked;
            this.B04AntennaType8 = new RadioButton();
            this.B04AntennaType8.Checked += this.OnB04RadioButtonAntennaTypeChecked;

            // Each of the eight antenna boxes has its own Checked and Unchecked pair, so adding an
            // antenna means adding both handlers.
            this.B04CheckBoxASW1 = new CheckBox();
            this.B04CheckBoxASW1.Checked += this.OnB04CheckBoxAntenna01Checked;
            this.B04CheckBoxASW1.Unchecked += this.OnB04CheckBoxAntenna01UnChecked;
            this.B04CheckBoxASW2 = new CheckBox();
            this.B04CheckBoxASW2.Checked += this.OnB04CheckBoxAntenna02Checked;
            this.B04CheckBoxASW2.Unchecked += this.OnB04CheckBoxAntenna02UnChecked;
            this.B04CheckBoxASW3 = new CheckBox();
            this.B04CheckBoxASW3.Checked += this.OnB04CheckBoxAntenna03Checked;
            this.B04CheckBoxASW3.Unchecked += this.OnB04CheckBoxAntenna03UnChecked;
            this.B04CheckBoxASW4 = new CheckBox();
            this.B04CheckBoxASW4.Checked += this.OnB04CheckBoxAntenna04Checked;
            this.B04CheckBoxASW4.Unchecked += this.OnB04CheckBoxAntenna04UnChecked;
            this.B04CheckBoxASW5 = new CheckBox();
            this.B04CheckBoxASW5.Checked += this.OnB04CheckBoxAntenna05Checked;
            this.B04CheckBoxASW5.Unchecked += this.OnB04CheckBoxAntenna05UnChecked;
            this.B04CheckBoxASW6 = new CheckBox();
            this.B04CheckBoxASW6.Checked += this.OnB04CheckBoxAntenna06Checked;
            this.B04CheckBoxASW6.Unchecked += this.OnB04CheckBoxAntenna06UnChecked;
            this.B04CheckBoxASW7 = new CheckBox();
            this.B04CheckBoxASW7.Checked += this.OnB04CheckBoxAntenna07Checked;
            this.B04CheckBoxASW7.Unchecked += this.OnB04CheckBoxAntenna07UnChecked;
            this.B04CheckBoxASW8 = new CheckBox();
            this.B04CheckBoxASW8.Checked += this.OnB04CheckBoxAntenna08Checked;
            this.B04CheckBoxASW8.Unchecked += this.OnB04CheckBoxAntenna08UnChecked;

            // Run counts use decimal boxes, while read address and length use hex boxes.
            this.B04Antenna1RunTimes = this.DecTextBox(nameof(this.B04Antenna1RunTimes));
            this.B04Antenna2RunTimes = this.DecTextBox(nameof(this.B04Antenna2RunTimes));
            this.B04Antenna3RunTimes = this.DecTextBox(nameof(this.B04Antenna3RunTimes));
            this.B04Antenna4RunTimes = this.DecTextBox(nameof(this.B04Antenna4RunTimes));
            this.B04Antenna5RunTimes = this.DecTextBox(nameof(this.B04Antenna5RunTimes));
            this.B04Antenna6RunTimes = this.DecTextBox(nameof(this.B04Antenna6RunTimes));
            this.B04Antenna7RunTimes = this.DecTextBox(nameof(this.B04Antenna7RunTimes));
            this.B04Antenna8RunTimes = this.DecTextBox(nameof(this.B04Antenna8RunTimes));
            // Stack returns a StackPanel, so the panel can be kept in the field directly.
            // MouseMove on the panel fires while the pointer is over any of the eight run-count
            // boxes. That lets one pair of handlers drive the single shared popup for the whole
            // group.
            this.B04AntennaGroupRunTimes = Stack(this.B04Antenna1RunTimes, this.B04Antenna2RunTimes, this.B04Antenna3RunTimes,
                this.B04Antenna4RunTimes, this.B04Antenna5RunTimes, this.B04Antenna6RunTimes, this.B04Antenna7RunTimes,
                this.B04Antenna8RunTimes);
            this.B04AntennaGroupRunTimes.MouseMove += this.B04AntennaGroupRunTimesMouseMove;
            this.B04AntennaGroupRunTimes.MouseLeave += this.B04AntennaGroupRunTimesMouseLeave;
            this.B04AntennaGroupRunTimesPop = new System.Windows.Controls.Primitives.Popup();

            this.B04AntennaLoopTimes = this.DecTextBox(nameof(this.B04AntennaLoopTimes));
            this.B04AntennaLoopTimes.MouseMove += this.B04AntennaLoopTimesMouseMove;
            this.B04AntennaLoopTimes.MouseLeave += this.B04AntennaLoopTimesMouseLeave;
            this.B04AntennaLoopTimesPop = new System.Windows.Controls.Primitives.Popup();

            this.B04GroupAntennaCtrl = new GroupBox
            {
                Content = Stack(this.B04AntennaType5, this.B04AntennaType8,
                    this.B04CheckBoxASW1, this.B04CheckBoxASW2, this.B04CheckBoxASW3, this.B04CheckBoxASW4,
                    this.B04CheckBoxASW5, this.B04CheckBoxASW6, this.B04CheckBoxASW7, this.B04CheckBoxASW8,
                    this.B04AntennaGroupRunTimes, this.B04AntennaGroupRunTimesPop, this.B04AntennaLoopTimes, this.B04AntennaLoopTimesPop)
            };

            // Read control.
            var readMemBankCombo = new ComboBox();
            // The page 4 read combo responds only to DropDownClosed, like the page 2 one.
            readMemBankCombo.DropDownClosed += this.OnB04GroupPreSetReadMemBankDownClosed;
            this.B04GroupPreSetReadAddress = this.HexTextBox(nameof(this.B04GroupPreSetReadAddress));
            this.B04GroupPreSetReadLength = this.HexTextBox(nameof(this.B04GroupPreSetReadLength));
            this.B04GroupReadCtrl = new GroupBox
            {
                Content = Stack(readMemBankCombo, this.B04GroupPreSetReadAddress, this.B04GroupPreSetReadLength)
            };

            // Run.
            this.B04AntennaLoopDelayTime = new TextBox();
            this.B04AntennaLoopDelayTime.MouseMove += this.B04AntennaLoopDelayTimeMouseMove;
            this.B04AntennaLoopDelayTime.MouseLeave += this.B04AntennaLoopDelayTimeMouseLeave;
            // This box is built by hand instead of with DecTextBox because its key handlers are
            // the DecDot variants. It still shares the common LostFocus handler, but its GotFocus
            // goes to TextBoxGotFocusValidation1 rather than the handler the hex and decimal boxes
            // use.
            this.B04AntennaLoopDelayTime.PreviewKeyDown += this.TextBoxPreviewKeyDownDecDotValidation;
            this.B04AntennaLoopDelayTime.KeyUp += this.TextBoxKeyUpDecDotValidation;
            this.B04AntennaLoopDelayTime.LostFocus += this.TextBoxLostFocusValidation;
            this.B04AntennaLoopDelayTime.GotFocus += this.TextBoxGotFocusValidation1;
            this.B04AntennaLoopDelayTimePop = new System.Windows.Controls.Primitives.Popup();
            this.B04AntennaRunRepeatCheckBox = new CheckBox();
            this.B04AntennaRunButton = new Button();
            this.B04AntennaRunButton.Click += this.OnB04AntennaRunClick;
            this.B04AntennaRawLogCheckBox = new CheckBox();
            // Only Checked is handled for both log boxes, so clearing either box raises no handler
            // here.
            this.B04AntennaRawLogCheckBox.Checked += this.OnB04CheckBoxRawLogChecked;
            this.B04AntennaSingleSummaryLogCheckBox = new CheckBox();
            this.B04AntennaSingleSummaryLogCheckBox.Checked += this.OnB04CheckBoxFragmentSummaryLogChecked;
            this.B04AntennaRunLogButton = new Button();
            this.B04AntennaRunLogButton.Click += this.OnB04AntennaRunLogClick;
            // Despite the GroupBox name, this group holds the loop delay, repeat, run and log
            // controls.
            this.B04GroupSlotQ = new GroupBox
            {
                Content = Stack(this.B04AntennaLoopDelayTime, this.B04AntennaLoopDelayTimePop, this.B04AntennaRunRepeatCheckBox,
                    this.B04AntennaRunButton, this.B04AntennaRawLogCheckBox, this.B04AntennaSingleSummaryLogCheckBox,
                    this.B04AntennaRunLogButton)
            };

            return Stack(this.B04GroupAntennaCtrl, this.B04GroupReadCtrl, this.B04GroupSlotQ);
        }

        /// <summary>
        /// Creates a text box that accepts hexadecimal input.
        /// </summary>
        private TextBox HexTextBox(string name)
        {
            // The validation handlers switch on the box's Name and key ValidationState by it.
            var textBox = new TextBox { Name = name };
            // PreviewKeyDown runs before the key changes the text, so this is the point where a
            // keystroke can be rejected. KeyUp runs after the text has changed, so it only sees
            // the result.
            textBox.PreviewKeyDown += this.TextBoxPreviewKeyDownValidation;
            textBox.KeyUp += this.TextBoxKeyUpValidation;
            textBox.LostFocus += this.TextBoxLostFocusValidation;
            textBox.GotFocus += this.TextBoxGotFocusValidation;
            return textBox;
        }

        /// <summary>
        /// Creates a text box that accepts decimal input.
        /// </summary>
        private TextBox DecTextBox(string name)
        {
            // The validation handlers switch on the box's Name and key ValidationState by it.
            var textBox = new TextBox { Name = name };
            // Same event wiring as HexTextBox, but with the Dec key handlers. LostFocus and
            // GotFocus are shared with the hex boxes.
            textBox.PreviewKeyDown += this.TextBoxPreviewKeyDownDecValidation;
            textBox.KeyUp += this.TextBoxKeyUpDecValidation;
            textBox.LostFocus += this.TextBoxLostFocusValidation;
            textBox.GotFocus += this.TextBoxGotFocusValidation;
            return textBox;
        }

        /// <summary>
        /// All five lock combos share one DropDownClosed handler. The handler must tell them apart
        /// by sender, so this helper's result has to be stored in the right lock field.
        /// </summary>
        private ComboBox LockComboBox()
        {
            // Each call returns a new combo with the shared lock handler already attached.
            var comboBox = new ComboBox();
            comboBox.DropDownClosed += this.OnB01GroupLockComboBoxDownClosed;
            return comboBox;
        }

        /// <summary>
        /// Binds a property of the element to the view-model member named by path (the window's
        /// DataContext), two-way and updated on every change.
        /// </summary>
        private static T Bind<T>(T element, DependencyProperty property, string path) where T : DependencyObject
        {
            BindingOperations.SetBinding(element, property,
                new Binding(path) { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            return element;
        }

        /// <summary>
        /// Shows the resource string named by key, and follows CulturesHelper.ChangeCulture.
        /// </summary>
        private static T Caption<T>(T element, DependencyProperty property, string key) where T : DependencyObject
        {
            BindingOperations.SetBinding(element, property, new Binding(key) { Source = CulturesHelper.ResourceProvider });
            return element;
        }

        /// <summary>
        /// Children are added in argument order, and that order is the visual stacking order. A
        /// UIElement can have only one logical parent. Passing the same element twice, or an
        /// element that already sits in another panel, throws InvalidOperationException. A null
        /// child throws ArgumentNullException.
        /// </summary>
        private static StackPanel Stack(params UIElement[] children)
        {
            // The panel is built fresh on each call, so two calls never share children.
            var panel = new StackPanel();
            foreach (var child in children)
            {
                panel.Children.Add(child);
            }
            return panel;
        }
    }
}
