/*
 * Builds the main window's whole visual tree in code instead of markup: InitializeComponent makes
 * a custom title bar whose five radios switch TabControlPage, fills the four page Borders through
 * BuildPage01 to BuildPage04, and ends with a status bar. The page builders assign the internal
 * control fields that the event handlers later read, so building must finish before those handlers
 * are used. Values reach the window's DataContext through Bind, a two-way binding updated on every
 * change. Visible text goes through Caption, a binding on CulturesHelper.ResourceProvider, so a
 * culture change relabels every caption at once.
 */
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
        /// Each control field stays null until InitializeComponent, or the page builder it belongs
        /// to, assigns it. A handler that fires during building can still find later fields null,
        /// as the first title radio's Checked does with TabControlPage.
        /// </summary>
        internal Border BorderTitle;
        /// <summary>
        /// Its header is the literal "Bug Report", set directly rather than through Caption, so a
        /// culture change leaves it in English.
        /// </summary>
        internal MenuItem MenuBugReport;
        /// <summary>
        /// Building gives this item only its Click handler, OnMenuRecordModeClick, and no header.
        /// It sits second in the title text's context menu, after MenuBugReport.
        /// </summary>
        internal MenuItem MenuTagCount;
        internal Button BorderSettingButton;
        /// <summary>
        /// Building fills this combo with two CultureInfo items, en-US and zh-TW, then selects the
        /// one equal to the resource culture. That selection raises
        /// OnComboBoxCultureSelectionChanged once, and only if the setting names one of the two
        /// cultures.
        /// </summary>
        internal ComboBox BorderComboBoxCulture;
        /// <summary>
        /// The window uses WindowStyle None and has no system caption, so this "X" button and its
        /// OnButtonCloseClick handler take the place of the system close box.
        /// </summary>
        internal Button ButtonClose;
        /// <summary>
        /// Holds one header-less TabItem per page Border, in order, so index 0 is Border01 and
        /// index 3 is Border04. Pages change through the title radios rather than through tab
        /// headers.
        /// </summary>
        internal TabControl TabControlPage;
        /// <summary>
        /// The five title radios that switch pages (GroupStatus.BORDER_PAGES).
        /// </summary>
        internal StackPanel BorderTitlePages;

        /// <summary>
        /// Wraps the panel BuildPage01 returns and is the content of TabControlPage's first item.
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
        /// <summary>
        /// A Grid, not a Popup, around the custom-command text box and button, so that row always
        /// takes space under the message log.
        /// </summary>
        internal Grid B01GroupMsgPop;
        internal TextBox B01GroupMsgTextBoxCustom;
        internal Button B01GroupMsgButtonCustom;

        /// <summary>
        /// Wraps the panel BuildPage02 returns and is the content of TabControlPage's second item.
        /// </summary>
        internal Border Border02;
        internal GroupBox B02GroupRecord;
        /// <summary>
        /// The first four record columns are kept as fields; the Count and % columns exist only
        /// inside the GridView built in BuildPage02.
        /// </summary>
        internal GridViewColumn _B02PC;
        internal GridViewColumn _B02EPC;
        internal GridViewColumn _B02CRC16;
        internal GridViewColumn _B02Read;
        internal Button B02ButtonSave;
        /// <summary>
        /// Hover help for B02ButtonSave, opened and closed by that button's mouse-move and
        /// mouse-leave handlers. Like every HelpPopup, it starts closed.
        /// </summary>
        internal System.Windows.Controls.Primitives.Popup B02SavePop;
        internal Button B02ButtonClear;
        /// <summary>
        /// Holds B02Item01 and then B02Item02, so the one-based Tag of the item radios is one more
        /// than the tab index.
        /// </summary>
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
        /// <summary>
        /// A TextBlock holding an underlined "LED Flash" run whose hover opens and closes
        /// B03GroupLEDFlashPop.
        /// </summary>
        internal TextBlock B03GroupLEDFlash;
        internal System.Windows.Controls.Primitives.Popup B03GroupLEDFlashPop;
        internal TextBox B03GroupTagWindowTime;
        internal TextBlock B03GroupLowBattAlarmandTemp;
        internal System.Windows.Controls.Primitives.Popup B03GroupLowBattAlarmandTempPop;
        internal Button B03GroupTagWindowButtonRun;
        /// <summary>
        /// The page 3 message log; its Items raise CollectionChanged into
        /// B03ListBoxCollectionChanged, and its context menu holds the clear-all item.
        /// </summary>
        internal ListBox B03ListBox;

        internal Border Border04;
        internal GroupBox B04GroupAntennaCtrl;
        /// <summary>
        /// The two antenna-type radios have no GroupName. Because both sit in the same row panel,
        /// WPF still groups them, and checking one clears the other.
        /// </summary>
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
        /// <summary>
        /// Holds exactly the eight run-count boxes, A1 first. BuildPage04's loop relies on this
        /// when it casts every child to TextBox.
        /// </summary>
        internal StackPanel B04AntennaGroupRunTimes;
        internal TextBox B04Antenna1RunTimes;
        internal TextBox B04Antenna2RunTimes;
        internal TextBox B04Antenna3RunTimes;
        internal TextBox B04Antenna4RunTimes;
        internal TextBox B04Antenna5RunTimes;
        internal TextBox B04Antenna6RunTimes;
        internal TextBox B04Antenna7RunTimes;
        internal TextBox B04Antenna8RunTimes;
        /// <summary>
        /// Hover help for the run-count row; it is opened and closed by
        /// B04AntennaGroupRunTimesMouseMove and B04AntennaGroupRunTimesMouseLeave.
        /// </summary>
        internal System.Windows.Controls.Primitives.Popup B04AntennaGroupRunTimesPop;
        internal TextBox B04AntennaLoopTimes;
        internal System.Windows.Controls.Primitives.Popup B04AntennaLoopTimesPop;
        internal GroupBox B04GroupReadCtrl;
        internal TextBox B04GroupPreSetReadAddress;
        internal TextBox B04GroupPreSetReadLength;
        internal GroupBox B04GroupSlotQ;
        internal TextBox B04AntennaLoopDelayTime;
        /// <summary>
        /// Hover help for the loop-delay box, toggled by that box's own mouse-move and mouse-leave
        /// handlers.
        /// </summary>
        internal System.Windows.Controls.Primitives.Popup B04AntennaLoopDelayTimePop;
        internal CheckBox B04AntennaRunRepeatCheckBox;
        internal Button B04AntennaRunButton;
        internal CheckBox B04AntennaRawLogCheckBox;
        internal CheckBox B04AntennaSingleSummaryLogCheckBox;
        internal Button B04AntennaRunLogButton;

        /// <summary>
        /// Sits in the status bar. Its Content is bound two-way to the view model and shown through
        /// a resource format string, and its context menu carries Disconnect and then Connect.
        /// </summary>
        internal CheckBox BorderCheckBoxStatus;

        #endregion

        /// <summary>
        /// Builds the window layout and attaches its event handlers.
        /// </summary>
        private void InitializeComponent()
        {
            this.Loaded += this.Window_Loaded;
            // The window draws its own title bar: drag by the title, close by its button.
            this.Title = "RFID Utility";
            this.WindowStyle = WindowStyle.None;
            this.SizeToContent = SizeToContent.WidthAndHeight;
            // The resource culture is set before the first caption reads it, so every caption
            // starts in the setting's language and a later choice goes through
            // CulturesHelper.ChangeCulture.
            Properties.Resources.Culture = Properties.Settings.Default.DefaultCulture;

            // Title bar.
            var titleText = new TextBlock { Text = this.Title, Margin = new Thickness(4, 0, 8, 0) };
            titleText.MouseRightButtonDown += this.OnBorderMenuMouseRightButtonDown;
            this.MenuBugReport = new MenuItem { Header = "Bug Report" };
            this.MenuBugReport.Click += this.OnMenuBugReportClick;
            this.MenuTagCount = new MenuItem();
            this.MenuTagCount.Click += this.OnMenuRecordModeClick;
            titleText.ContextMenu = new ContextMenu();
            titleText.ContextMenu.Items.Add(this.MenuBugReport);
            titleText.ContextMenu.Items.Add(this.MenuTagCount);

            // The Tag is the one-based page number OnRadioButtonTitleChecked reads; the first page
            // is checked before TabControlPage exists, so the handler returns at once. GPIO
            // (Border04) has no page of its own: its Tag 5 is one the handler does not map, and
            // the multi-antenna radio (Border05) opens page 4.
            var titleRadios = new StackPanel { Orientation = Orientation.Horizontal };
            for (int i = 0; i < 5; i++)
            {
                var radio = Caption(new RadioButton { Tag = new[] { "1", "2", "3", "5", "4" }[i], Margin = new Thickness(4, 0, 4, 0) },
                    ContentControl.ContentProperty, "Border0" + (i + 1));
                radio.Checked += this.OnRadioButtonTitleChecked;
                titleRadios.Children.Add(radio);
            }
            ((RadioButton)titleRadios.Children[0]).IsChecked = true;
            this.BorderTitlePages = titleRadios;

            this.BorderSettingButton = Caption(new Button(), ContentControl.ContentProperty, "Group_Setting");
            this.BorderSettingButton.Click += this.OnSettingButtonClick;
            this.BorderComboBoxCulture = new ComboBox();
            this.BorderComboBoxCulture.SelectionChanged += this.OnComboBoxCultureSelectionChanged;
            this.ButtonClose = new Button { Content = "X", Margin = new Thickness(8, 0, 0, 0) };
            this.ButtonClose.Click += this.OnButtonCloseClick;

            this.BorderTitle = new Border();
            this.BorderTitle.MouseLeftButtonDown += this.OnBorderTitleMouseLeftDown;
            var titleBar = Stack(titleText, titleRadios, this.BorderSettingButton, this.BorderComboBoxCulture, this.ButtonClose);
            titleBar.Orientation = Orientation.Horizontal;
            this.BorderTitle.Child = titleBar;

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

            // Connection status: the link (its context menu connects and disconnects), the
            // firmware version, the reader ID and the message line.
            var closeConnectItem = Caption(new MenuItem(), HeaderedItemsControl.HeaderProperty, "Disconnect");
            closeConnectItem.Click += this.OnCloseConnectClick;
            var openConnectItem = Caption(new MenuItem(), HeaderedItemsControl.HeaderProperty, "Connect");
            openConnectItem.Click += this.OnOpenConnectClick;
            this.BorderCheckBoxStatus = new CheckBox { ContextMenu = new ContextMenu(), Margin = new Thickness(4, 0, 8, 0) };
            this.BorderCheckBoxStatus.ContextMenu.Items.Add(closeConnectItem);
            this.BorderCheckBoxStatus.ContextMenu.Items.Add(openConnectItem);
            Caption(Bind(this.BorderCheckBoxStatus, ContentControl.ContentProperty, "BorderTextBlockStatus"),
                ContentControl.ContentStringFormatProperty, "Group_Msg_Status");
            var firmwareVersion = Caption(Bind(new Label(), ContentControl.ContentProperty, "BorderFirmwareVersion"),
                ContentControl.ContentStringFormatProperty, "Group_Msg_Ver");
            var readerId = Bind(new TextBlock { Margin = new Thickness(4, 0, 8, 0), VerticalAlignment = VerticalAlignment.Center },
                TextBlock.TextProperty, "BorderTBReaderID");
            var message = Bind(Bind(new TextBlock { VerticalAlignment = VerticalAlignment.Center }, TextBlock.TextProperty, "BorderLabelMessage"),
                TextBlock.ForegroundProperty, "BorderLabelMessageForeground");
            var statusBar = Stack(this.BorderCheckBoxStatus, firmwareVersion, readerId, message);
            statusBar.Orientation = Orientation.Horizontal;

            this.Content = Stack(this.BorderTitle, this.TabControlPage, statusBar);

            // Languages. Selecting the setting's culture sets Culture through the handler; as the
            // resource culture already matches it, nothing else changes.
            this.BorderComboBoxCulture.Items.Add(new System.Globalization.CultureInfo("en-US"));
            this.BorderComboBoxCulture.Items.Add(new System.Globalization.CultureInfo("zh-TW"));
            foreach (System.Globalization.CultureInfo culture in this.BorderComboBoxCulture.Items)
            {
                if (culture.Equals(Properties.Resources.Culture))
                    this.BorderComboBoxCulture.SelectedItem = culture;
            }
        }

        /// <summary>
        /// Fills the page 1 fields, so it must run before any handler that reads them. The controls
        /// kept only in locals (preset bank, select / access check boxes, read result, GPIO check
        /// boxes and combos) are reached through the view-model members they are bound to.
        /// </summary>
        private UIElement BuildPage01()
        {
            // Local helpers keep the page code short. Label makes a captioned TextBlock with side
            // margins, and Row makes a horizontal Stack.
            TextBlock Label(string key) => Caption(new TextBlock { Margin = new Thickness(4, 0, 4, 0) }, TextBlock.TextProperty, key);
            StackPanel Row(params UIElement[] children)
            {
                // Stack always builds a vertical panel, so Row turns it horizontal after the
                // children are added.
                var row = Stack(children);
                row.Orientation = Orientation.Horizontal;
                return row;
            }
            // A combo whose items are the VM list named by items; its selection is the VM member
            // named by selected. ItemsSource is bound first, so the selection finds its item.
            ComboBox ItemsCombo(ComboBox combo, string items, string selected)
            {
                // DisplayMemberPath "Content" shows each list item's Content property, so every
                // item in the bound view-model list has to expose one.
                combo.DisplayMemberPath = "Content";
                // The items binding uses the default mode, so the combo only reads the list; only
                // the selection, bound through Bind just below, writes back.
                BindingOperations.SetBinding(combo, ItemsControl.ItemsSourceProperty, new Binding(items));
                return Bind(combo, ComboBox.SelectedItemProperty, selected);
            }
            // IsChecked is bound two-way through Bind, so ticking writes the view-model member at
            // once and a view-model change ticks the box. Content may be null when Caption fills
            // it afterwards.
            CheckBox BoundCheckBox(string content, string path) => Bind(new CheckBox { Content = content, Margin = new Thickness(4, 0, 4, 0) }, CheckBox.IsCheckedProperty, path);
            // maxLength holds a box to the hex digits its value may have (0 = no limit), so the
            // validation and the command builders never parse more than they take.
            TextBox BoundBox(TextBox box, string path, int maxLength = 0)
            {
                // Gives every bound box the same minimum width, so even an empty box stays wide
                // enough to click. A caller may lower it afterwards, as the TID length box does.
                box.MinWidth = 80;
                // The TextBox enforces MaxLength itself. For example, the select bit address
                // passes 4, so a fifth typed digit is never inserted.
                box.MaxLength = maxLength;
                // Binding comes last and the box is returned, so each call can create, limit, bind
                // and assign a field in one expression.
                return Bind(box, TextBox.TextProperty, path);
            }

            // Preset.
            var memBankCombo = ItemsCombo(new ComboBox(), "MemBank", "B01GroupPreSetSelectMemBank");
            // This bank combo takes two events. DropDownClosed follows a pick from the list, while
            // SelectionChanged follows any change, including one made from the view model through
            // the two-way selection binding.
            memBankCombo.DropDownClosed += this.OnB01ComboBoxMemBankSelectDownClosed;
            memBankCombo.SelectionChanged += this.OnB01ComboBoxMemBankSelectChanged;
            // HexTextBox names each box with nameof its field, so the Name the validation handlers
            // switch on always matches the field name.
            this.B01GroupPreSetSelectBitAddress = BoundBox(this.HexTextBox(nameof(this.B01GroupPreSetSelectBitAddress)), "B01GroupPreSetSelectBitAddress", 4);
            // Two hex digits, so a bit length of at most FF.
            this.B01GroupPreSetSelectBitLength = BoundBox(this.HexTextBox(nameof(this.B01GroupPreSetSelectBitLength)), "B01GroupPreSetSelectBitLength", 2);
            // Up to 0x60 bits = 24 hex digits.
            this.B01GroupPreSetSelectBitData = BoundBox(this.HexTextBox(nameof(this.B01GroupPreSetSelectBitData)), "B01GroupPreSetSelectBitData", 24);
            // Eight hex digits, which is 32 bits.
            this.B01GroupPreSetAccessPassword = BoundBox(this.HexTextBox(nameof(this.B01GroupPreSetAccessPassword)), "B01GroupPreSetAccessPassword", 8);
            // The two check boxes choose the Select (T) and Access (P) pre-steps of every page 1
            // command.
            var selectCheckBox = Caption(BoundCheckBox(null, "B01GroupPreSetSelectCheckBoxIsChecked"), ContentControl.ContentProperty, "Group_PreSet_Select");
            // Both pre-step check boxes get a null Content from BoundCheckBox, and Caption then
            // replaces it with the resource text.
            var accessCheckBox = Caption(BoundCheckBox(null, "B01GroupPreSetAccessCheckBoxIsChecked"), ContentControl.ContentProperty, "Group_PreSet_Access");
            // The group stacks the select check box, its bank, address, length and data rows, then
            // the access check box and password row. Its header comes from the "Group_PreSet"
            // resource.
            this.B01GroupPreSet = Caption(new GroupBox
            {
                Content = Stack(selectCheckBox,
                    Row(Label("Group_PreSet_Select_Bank"), memBankCombo),
                    Row(Label("Group_PreSet_Select_Address"), this.B01GroupPreSetSelectBitAddress),
                    Row(Label("Group_PreSet_Select_Length"), this.B01GroupPreSetSelectBitLength),
                    Row(Label("Group_PreSet_Select_Data"), this.B01GroupPreSetSelectBitData),
                    accessCheckBox,
                    Row(Label("Group_PreSet_AccessPassword"), this.B01GroupPreSetAccessPassword))
            }, HeaderedContentControl.HeaderProperty, "Group_PreSet");

            // EPC / TID.
            this.B01GroupEPCButtonReadEPC = Caption(new Button(), ContentControl.ContentProperty, "GroupEPCReadEPC");
            // The read-only EPC box beside this button has no MaxLength, since BoundBox's default
            // of 0 leaves it unlimited.
            this.B01GroupEPCButtonReadEPC.Click += this.OnB01GroupEPCButtonReadEPCClick;
            // EPC and TID show the replies (MainWindow.ReceiveAndValidation, EPC / TID cases).
            this.B01GroupEPCTextBoxEPC = BoundBox(new TextBox { IsReadOnly = true }, "B01GroupEPCTextBoxEPC");
            this.B01GroupEPCButtonTID = Caption(new Button(), ContentControl.ContentProperty, "GroupEPCReadTID");
            // TID reading has its own button and read-only result box. The hex length box beside
            // them sets how much to read.
            this.B01GroupEPCButtonTID.Click += this.OnB01GroupEPCButtonReadTIDClick;
            this.B01GroupEPCTextBoxTID = BoundBox(new TextBox { IsReadOnly = true }, "B01GroupEPCTextBoxTID");
            this.B01GroupEPCTextBoxTIDLength = BoundBox(this.HexTextBox(nameof(this.B01GroupEPCTextBoxTIDLength)), "B01GroupEPCTextBoxTIDLength", 2);
            // Set after BoundBox, so it replaces the 80 that BoundBox gave; a two-digit box needs
            // less room.
            this.B01GroupEPCTextBoxTIDLength.MinWidth = 40;
            this.B01GroupEPC = Caption(new GroupBox
            {
                Content = Stack(Row(this.B01GroupEPCButtonReadEPC, this.B01GroupEPCTextBoxEPC),
                    Row(this.B01GroupEPCButtonTID, this.B01GroupEPCTextBoxTID, Label("Group_ReadWrite_Length"), this.B01GroupEPCTextBoxTIDLength))
            }, HeaderedContentControl.HeaderProperty, "GroupEPC");

            // Read / write.
            this.B01GroupRWComboBoxMemBank = ItemsCombo(new ComboBox(), "MemBank", "B01GroupRWComboBoxMemBank");
            // Unlike the preset bank combo, this one handles only DropDownClosed, so a selection
            // set from the view model raises no handler here.
            this.B01GroupRWComboBoxMemBank.DropDownClosed += this.OnB01GroupRWMemBankDownClosed;
            this.B01GroupRWTextBoxAddress = BoundBox(this.HexTextBox(nameof(this.B01GroupRWTextBoxAddress)), "B01GroupRWTextBoxAddress", 4);
            this.B01GroupRWTextBoxLength = BoundBox(this.HexTextBox(nameof(this.B01GroupRWTextBoxLength)), "B01GroupRWTextBoxLength", 2);
            var writeButton = Caption(new Button(), ContentControl.ContentProperty, "Group_ReadWrite_Write");
            writeButton.Click += this.OnB01GroupRWButtonWriteClick;
            // 128 hex digits, so a single write carries at most 512 bits of data.
            this.B01GroupRWTextBoxWrite = BoundBox(this.HexTextBox(nameof(this.B01GroupRWTextBoxWrite)), "B01GroupRWTextBoxWrite", 128);
            var readButton = Caption(new Button(), ContentControl.ContentProperty, "Group_ReadWrite_Read");
            readButton.Click += this.OnB01GroupRWButtonReadClick;
            // The read result (MainWindow.ReceiveAndValidation, READ case).
            var readTextBox = BoundBox(new TextBox { IsReadOnly = true }, "B01GroupRWTextBoxRead");
            // Rows run bank, then address and length, then the write row, then the read row. Each
            // data row puts its button before its own box.
            this.B01GroupReadWrite = Caption(new GroupBox
            {
                Content = Stack(Row(Label("Group_ReadWrite_Bank"), this.B01GroupRWComboBoxMemBank),
                    Row(Label("Group_ReadWrite_Address"), this.B01GroupRWTextBoxAddress, Label("Group_ReadWrite_Length"), this.B01GroupRWTextBoxLength),
                    Row(writeButton, Label("Group_ReadWrite_Data"), this.B01GroupRWTextBoxWrite),
                    Row(readButton, Label("Group_ReadWrite_Data"), readTextBox))
            }, HeaderedContentControl.HeaderProperty, "Group_ReadWrite");

            // Lock.
            this.B01ComboBoxLockKillPwd = this.LockComboBox();
            // Each area gets its own combo from the factory, with its own items, because one
            // ComboBoxItem can belong to only one ItemsControl.
            this.B01ComboBoxLockAccessPwd = this.LockComboBox();
            this.B01ComboBoxLockEPC = this.LockComboBox();
            this.B01ComboBoxLockTID = this.LockComboBox();
            this.B01ComboBoxLockUser = this.LockComboBox();
            // One row per memory area: its name, then the action chosen for it.
            StackPanel LockRow(string key, ComboBox combo)
            {
                var label = Label(key);
                // The fixed 100 width lines up the five area names, so their combos start in one
                // column.
                label.Width = 100;
                return Row(label, combo);
            }
            var lockHeader = Label("Group_Lock_Field_");
            // The header row uses the same 100 width, so its second caption sits above the combo
            // column.
            lockHeader.Width = 100;
            this.B01GridLockMemoryBlock = new Grid();
            // The grid holds one vertical stack: the header row, then KillPwd, AccessPwd, EPC, TID
            // and USER, the same order as the five fields above.
            this.B01GridLockMemoryBlock.Children.Add(Stack(Row(lockHeader, Label("Group_Lock_Field")),
                LockRow("Group_Lock_Field_KillPwd", this.B01ComboBoxLockKillPwd), LockRow("Group_Lock_Field_AccessPwd", this.B01ComboBoxLockAccessPwd),
                LockRow("Group_Lock_Field_EPC", this.B01ComboBoxLockEPC), LockRow("Group_Lock_Field_TID", this.B01ComboBoxLockTID),
                LockRow("Group_Lock_Field_USER", this.B01ComboBoxLockUser)));
            var lockButton = Caption(new Button(), ContentControl.ContentProperty, "Group_Lock_Execute");
            lockButton.Click += this.OnB01GroupLockButtonClick;
            // Mask and action are each at most three hex digits, which is 12 bits. The user can
            // type them directly or derive them from the combos.
            this.B01GroupLockTextBoxMask = BoundBox(this.HexTextBox(nameof(this.B01GroupLockTextBoxMask)), "B01GroupLockTextBoxMask", 3);
            this.B01GroupLockTextBoxAction = BoundBox(this.HexTextBox(nameof(this.B01GroupLockTextBoxAction)), "B01GroupLockTextBoxAction", 3);
            this.B01GroupLock = Caption(new GroupBox
            {
                Content = Stack(this.B01GridLockMemoryBlock,
                    Row(Label("Group_Lock_Mask_Field"), this.B01GroupLockTextBoxMask, Label("Group_Lock_Action"), this.B01GroupLockTextBoxAction),
                    lockButton)
            }, HeaderedContentControl.HeaderProperty, "Group_Lock");

            // Kill.
            this.B01ButtonKill = Caption(new Button(), ContentControl.ContentProperty, "Group_Kill_Kill");
            this.B01ButtonKill.Click += this.OnB01ButtonKillClick;
            this.B01TextBoxKillPassword = BoundBox(this.HexTextBox(nameof(this.B01TextBoxKillPassword)), "B01TextBoxKillPassword", 8);
            // The kill row puts the password box before the button. The password is limited to
            // eight hex digits, like the access password.
            this.B01GroupKill = Caption(new GroupBox { Content = Row(Label("Group_Kill_KillPwd"), this.B01TextBoxKillPassword, this.B01ButtonKill) },
                HeaderedContentControl.HeaderProperty, "Group_Kill");

            // GPIO.
            // Each check box stands for one pin: GPIO 10, 11 and 14.
            var configur10 = BoundCheckBox("10", "B01GroupGPIOCheckBoxConfigur10IsChecked");
            // Checked and Unchecked fire whether the change comes from a click or from the two-way
            // binding, so a view-model change also reaches these handlers.
            configur10.Checked += this.OnB01GroupGPIOConfigur10Checked;
            configur10.Unchecked += this.OnB01GroupGPIOConfigur10UnChecked;
            var configur11 = BoundCheckBox("11", "B01GroupGPIOCheckBoxConfigur11IsChecked");
            configur11.Checked += this.OnB01GroupGPIOConfigur11Checked;
            configur11.Unchecked += this.OnB01GroupGPIOConfigur11UnChecked;
            var configur14 = BoundCheckBox("14", "B01GroupGPIOCheckBoxConfigur14IsChecked");
            configur14.Checked += this.OnB01GroupGPIOConfigur14Checked;
            configur14.Unchecked += this.OnB01GroupGPIOConfigur14UnChecked;
            // Configuration and pins each have a combo over the same "GPIOConfig" view-model list,
            // but each is bound to its own selection member.
            var configurCombo = ItemsCombo(new ComboBox(), "GPIOConfig", "B01GroupGPIOComboBoxConfigur");
            configurCombo.DropDownClosed += this.OnB01GroupGPIOComboBoxConfigurDownClosed;
            this.B01GroupGPIOButtonGetConfiguration = Caption(new Button(), ContentControl.ContentProperty, "Group_GPIO_Read");
            this.B01GroupGPIOButtonGetConfiguration.Click += this.OnB01GroupGPIOButtonGetConfigurationClick;
            // The pins row repeats the configuration row's layout for pins 10, 11 and 14, with its
            // own view-model members and handlers.
            var pins10 = BoundCheckBox("10", "B01GroupGPIOCheckBoxPin10IsChecked");
            pins10.Checked += this.OnB01GroupGPIOPins10Checked;
            pins10.Unchecked += this.OnB01GroupGPIOPins10UnChecked;
            var pins11 = BoundCheckBox("11", "B01GroupGPIOCheckBoxPin11IsChecked");
            pins11.Checked += this.OnB01GroupGPIOPins11Checked;
            pins11.Unchecked += this.OnB01GroupGPIOPins11UnChecked;
            var pins14 = BoundCheckBox("14", "B01GroupGPIOCheckBoxPin14IsChecked");
            pins14.Checked += this.OnB01GroupGPIOPins14Checked;
            pins14.Unchecked += this.OnB01GroupGPIOPins14UnChecked;
            var pinsCombo = ItemsCombo(new ComboBox(), "GPIOConfig", "B01GroupGPIOComboBoxPins");
            pinsCombo.DropDownClosed += this.OnB01GroupGPIOComboBoxPinsDownClosed;
            this.B01GroupGPIOButtonGetPort = Caption(new Button(), ContentControl.ContentProperty, "Group_GPIO_Read");
            this.B01GroupGPIOButtonGetPort.Click += this.OnB01GroupGPIOButtonGetPortClick;
            // The pin levels read back by the get-port button (MainWindow.ReceiveAndValidation, GPIO_GET_PINS); they
            // only show the reply, so they take no clicks.
            CheckBox StatusCheckBox(string content, string path)
            {
                var status = BoundCheckBox(content, path);
                // IsHitTestVisible false stops mouse clicks from reaching the box. Focusable false
                // keeps keyboard focus away, so Space cannot toggle it either, while the binding
                // can still change its tick.
                status.IsHitTestVisible = false;
                status.Focusable = false;
                return status;
            }
            var status10 = StatusCheckBox("10", "B01GroupGPIOCheckBoxStatus10IsChecked");
            var status11 = StatusCheckBox("11", "B01GroupGPIOCheckBoxStatus11IsChecked");
            var status14 = StatusCheckBox("14", "B01GroupGPIOCheckBoxStatus14IsChecked");
            // The row titles "Configuration", "Pins" and "Status" are literal text, not resources,
            // so they stay in English when the culture changes.
            this.B01GroupGPIO = Caption(new GroupBox
            {
                Content = Stack(Row(new TextBlock { Text = "Configuration", Width = 100 }, configur10, configur11, configur14, configurCombo,
                        this.B01GroupGPIOButtonGetConfiguration),
                    Row(new TextBlock { Text = "Pins", Width = 100 }, pins10, pins11, pins14, pinsCombo),
                    Row(new TextBlock { Text = "Status", Width = 100 }, status10, status11, status14, this.B01GroupGPIOButtonGetPort))
            }, HeaderedContentControl.HeaderProperty, "Group_GPIO");

            // Messages.
            // The log shows VM.B01GroupMsgListBox (B01DisplayInfoMsg): each line is its Handler
            // (time stamp and direction) and its Content, each in its own colour.
            FrameworkElementFactory LogText(string text, string colour)
            {
                // Each factory part binds Text and Foreground to the row item, so every log entry
                // must expose Handler, HandlerColor, Content and ContentColor, with the colours in
                // a form Foreground can take.
                var part = new FrameworkElementFactory(typeof(TextBlock));
                part.SetBinding(TextBlock.TextProperty, new Binding(text));
                part.SetBinding(TextBlock.ForegroundProperty, new Binding(colour));
                return part;
            }
            // The two parts sit side by side in a horizontal panel, Handler first and then
            // Content, so each entry reads as one line.
            var logLine = new FrameworkElementFactory(typeof(StackPanel));
            logLine.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            logLine.AppendChild(LogText("Handler", "HandlerColor"));
            logLine.AppendChild(LogText("Content", "ContentColor"));
            // The delete-range and copy items act on the selected lines, so several can be selected.
            var deleteAllItem = Caption(new MenuItem(), HeaderedItemsControl.HeaderProperty, "Group_Record_Clear");
            deleteAllItem.Click += this.OnB01GroupMsgListBoxMenuItemDeleteAllClick;
            // "Delete" and "Copy" are literal headers, and only the clear-all item follows the
            // culture.
            var deleteRangeItem = new MenuItem { Header = "Delete" };
            deleteRangeItem.Click += this.OnB01GroupMsgListBoxMenuItemDeleteRangeClick;
            var copyItem = new MenuItem { Header = "Copy" };
            copyItem.Click += this.OnB01GroupMsgListBoxMenuItemCopyClick;
            // The fixed height of 200 keeps a long log inside the group, where the ListBox
            // scrolls, instead of growing the window through SizeToContent.
            this.B01GroupMsgListBox = new ListBox
            {
                Height = 200,
                SelectionMode = SelectionMode.Extended,
                ItemTemplate = new DataTemplate { VisualTree = logLine },
                ContextMenu = new ContextMenu()
            };
            // Menu order is copy, delete range, then clear all.
            this.B01GroupMsgListBox.ContextMenu.Items.Add(copyItem);
            this.B01GroupMsgListBox.ContextMenu.Items.Add(deleteRangeItem);
            this.B01GroupMsgListBox.ContextMenu.Items.Add(deleteAllItem);
            // Uses a plain binding in the default mode rather than Bind, so the ListBox only shows
            // the view-model list and never writes it back.
            BindingOperations.SetBinding(this.B01GroupMsgListBox, ItemsControl.ItemsSourceProperty, new Binding("B01GroupMsgListBox"));
            // A plain TextBox, not a HexTextBox, so free text is accepted with no validation
            // handlers and no length limit.
            this.B01GroupMsgTextBoxCustom = BoundBox(new TextBox(), "B01GroupMsgTextBoxCustom");
            this.B01GroupMsgTextBoxCustom.MinWidth = 200;
            this.B01GroupMsgButtonCustom = Caption(new Button(), ContentControl.ContentProperty, "Group_Msg_ButtonCustom");
            this.B01GroupMsgButtonCustom.Click += this.OnB01GroupMsgButtonCustomClick;
            this.B01GroupMsgPop = new Grid();
            this.B01GroupMsgPop.Children.Add(Row(this.B01GroupMsgTextBoxCustom, this.B01GroupMsgButtonCustom));
            this.B01GroupMsg = Caption(new GroupBox { Content = Stack(this.B01GroupMsgListBox, this.B01GroupMsgPop) },
                HeaderedContentControl.HeaderProperty, "Group_Msg");

            // The page is one vertical stack of its seven groups, from preset at the top to
            // messages at the bottom.
            return Stack(this.B01GroupPreSet, this.B01GroupEPC, this.B01GroupReadWrite, this.B01GroupLock,
                this.B01GroupKill, this.B01GroupGPIO, this.B01GroupMsg);
        }

        /// <summary>
        /// Fills the page 2 fields. The record ListView, the item radios, the bank and slot-Q
        /// combos and the command-list buttons are kept only in locals; the code reaches their
        /// values through the view model.
        /// </summary>
        private UIElement BuildPage02()
        {
            // Record list. Each column shows one B02ListViewItem member; the header click sorts
            // by the member its column shows.
            this._B02PC = new GridViewColumn { Header = "PC", DisplayMemberBinding = new Binding("B02PC") };
            // The PC, EPC and CRC16 headers are literal, while the data, count and % columns show
            // resource or fixed text.
            this._B02EPC = new GridViewColumn { Header = "EPC", DisplayMemberBinding = new Binding("B02EPC") };
            this._B02CRC16 = new GridViewColumn { Header = "CRC16", DisplayMemberBinding = new Binding("B02CRC16") };
            this._B02Read = Caption(new GridViewColumn { DisplayMemberBinding = new Binding("B02Read") },
                GridViewColumn.HeaderProperty, "Group_ReadWrite_Data");
            var recordView = new GridView();
            recordView.Columns.Add(this._B02PC);
            recordView.Columns.Add(this._B02EPC);
            recordView.Columns.Add(this._B02CRC16);
            recordView.Columns.Add(this._B02Read);
            // The count column reuses the "B04AntennaCycleIndex" caption from page 4, so renaming
            // that resource changes both pages.
            recordView.Columns.Add(Caption(new GridViewColumn { DisplayMemberBinding = new Binding("B02Count") },
                GridViewColumn.HeaderProperty, "B04AntennaCycleIndex"));
            recordView.Columns.Add(new GridViewColumn { Header = "%", DisplayMemberBinding = new Binding("B02Percentage") });
            // The fixed height of 200 keeps a large tag set scrolling inside the list.
            var recordList = new ListView { View = recordView, Height = 200 };
            // ItemsSource is a read-only view-model list, so it is bound one way.
            BindingOperations.SetBinding(recordList, ItemsControl.ItemsSourceProperty, new Binding("B02ListViewItemsSource"));
            // Column headers in a GridView are ButtonBase controls, so this handler on the
            // ListView catches a header's bubbling Click. Any other button inside the list would
            // raise it too.
            recordList.AddHandler(System.Windows.Controls.Primitives.ButtonBase.ClickEvent, new RoutedEventHandler(this.OnB02ListViewQUHeaderClick));

            var recordCounts = Stack(B02RecordText("Group_Record_Count", "B02GroupRecordTextBlockCount"),
                B02RecordText("Group_Record_TagCount", "B02GroupRecordTextBlockTagCount"),
                B02RecordText("Group_Record_RunCount", "B02GroupRecordTextBlockRunCount"),
                B02RecordText("Group_Record_TimeAvgCount", "B02GroupRecordTextBlockTimeAvgCount"));

            this.B02ButtonSave = Caption(new Button(), ContentControl.ContentProperty, "B02GroupRecordLog");
            this.B02ButtonSave.Click += this.OnB02ButtonSaveClick;
            this.B02ButtonSave.MouseMove += this.OnB02ButtonSaveMouseMove;
            this.B02ButtonSave.MouseLeave += this.OnB02ButtonSaveMouseLeave;
            // The help text is a literal English string passed to HelpPopup.
            this.B02SavePop = HelpPopup(this.B02ButtonSave, "Saves the record list (PC, EPC, CRC16, data, count, %) to a file.");
            this.B02ButtonClear = Caption(new Button(), ContentControl.ContentProperty, "Group_Record_Clear");
            this.B02ButtonClear.Click += this.OnB02ButtonClearClick;
            // The popup is placed in the row only to give it a parent. Its PlacementTarget,
            // B02ButtonSave, decides where it shows.
            var recordButtons = Stack(this.B02ButtonSave, this.B02SavePop, this.B02ButtonClear);
            recordButtons.Orientation = Orientation.Horizontal;
            this.B02GroupRecord = Caption(new GroupBox
            {
                Content = Stack(recordList, recordCounts, recordButtons)
            }, HeaderedContentControl.HeaderProperty, "Group_Record");

            // Both item radios share OnRadioButtonB02ItemChecked, so that handler must use the
            // sender to tell which one was checked. Checked fires only on the change to true,
            // never when a radio is cleared. The Tag is the one-based inner tab number.
            var itemRadio01 = Caption(new RadioButton { GroupName = "B02Item", Tag = "1" }, ContentControl.ContentProperty, "B02Item01");
            // Both radios share the GroupName "B02Item", so checking one clears the other.
            itemRadio01.Checked += this.OnRadioButtonB02ItemChecked;
            var itemRadio02 = Caption(new RadioButton { GroupName = "B02Item", Tag = "2" }, ContentControl.ContentProperty, "B02Item02");
            itemRadio02.Checked += this.OnRadioButtonB02ItemChecked;
            var itemRadios = Stack(itemRadio01, itemRadio02);
            itemRadios.Orientation = Orientation.Horizontal;

            // Preset. The two check boxes are read directly by the U and Q handlers.
            this.B02GroupPreSetSelectCheckBox = Caption(new CheckBox(), ContentControl.ContentProperty, "Group_PreSet_Select");
            // Built like page 1's ItemsCombo, but without its drop-down or selection handlers.
            var selectMemBankCombo = new ComboBox { DisplayMemberPath = "Content" };
            BindingOperations.SetBinding(selectMemBankCombo, ItemsControl.ItemsSourceProperty, new Binding("MemBank"));
            // Selector.SelectedItemProperty is the same dependency property ComboBox exposes, so
            // this binding is the same as page 1's selection binding.
            Bind(selectMemBankCombo, System.Windows.Controls.Primitives.Selector.SelectedItemProperty, "B02GroupPreSetSelectMemBank");
            // Bound directly with Bind rather than BoundBox, so these boxes get no MinWidth and
            // their MaxLength is set separately below.
            this.B02GroupPreSetSelectBitAddress = Bind(this.HexTextBox(nameof(this.B02GroupPreSetSelectBitAddress)), TextBox.TextProperty, "B02GroupPreSetSelectBitAddress");
            this.B02GroupPreSetSelectBitLength = Bind(this.HexTextBox(nameof(this.B02GroupPreSetSelectBitLength)), TextBox.TextProperty, "B02GroupPreSetSelectBitLength");
            this.B02GroupPreSetSelectBitData = Bind(this.HexTextBox(nameof(this.B02GroupPreSetSelectBitData)), TextBox.TextProperty, "B02GroupPreSetSelectBitData");
            // Both page 2 pre-step check boxes use only Caption and have no IsChecked binding, so
            // their state lives in the controls themselves.
            this.B02GroupPreSetAccessCheckBox = Caption(new CheckBox(), ContentControl.ContentProperty, "Group_PreSet_Access");
            this.B02GroupPreSetAccessPassword = Bind(this.HexTextBox(nameof(this.B02GroupPreSetAccessPassword)), TextBox.TextProperty, "B02GroupPreSetAccessPassword");
            // As on page 1, each box holds no more hex digits than its value may have.
            this.B02GroupPreSetSelectBitAddress.MaxLength = 4;
            // Same limits as page 1: a two-digit bit length, 24 digits of select data, and an
            // eight-digit password.
            this.B02GroupPreSetSelectBitLength.MaxLength = 2;
            this.B02GroupPreSetSelectBitData.MaxLength = 24;
            this.B02GroupPreSetAccessPassword.MaxLength = 8;
            this.B02GroupPreSet = Caption(new GroupBox
            {
                Content = Stack(this.B02GroupPreSetSelectCheckBox,
                    B02Labeled("Group_PreSet_Select_Bank", selectMemBankCombo),
                    B02Labeled("Group_PreSet_Select_Address", this.B02GroupPreSetSelectBitAddress),
                    B02Labeled("Group_PreSet_Select_Length", this.B02GroupPreSetSelectBitLength),
                    B02Labeled("Group_PreSet_Select_Data", this.B02GroupPreSetSelectBitData),
                    this.B02GroupPreSetAccessCheckBox,
                    B02Labeled("Group_PreSet_AccessPassword", this.B02GroupPreSetAccessPassword))
            }, HeaderedContentControl.HeaderProperty, "Group_PreSet");

            // Read control. The read-control box turns U into UR and Q into QR; the slot-Q box
            // adds the slot Q to U and UR.
            var readCtrlCheckBox = Bind(Caption(new CheckBox(), ContentControl.ContentProperty, "Group_U"),
                System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, "B02GroupReadCtrlCheckBoxIsChecked");
            var readMemBankCombo = new ComboBox { DisplayMemberPath = "Content" };
            BindingOperations.SetBinding(readMemBankCombo, ItemsControl.ItemsSourceProperty, new Binding("MemBank"));
            Bind(readMemBankCombo, System.Windows.Controls.Primitives.Selector.SelectedItemProperty, "B02GroupPreSetReadMemBank");
            // The read bank combo handles DropDownClosed only, so a selection made through the
            // binding raises no handler.
            readMemBankCombo.DropDownClosed += this.OnB02GroupPreSetReadMemBankDownClosed;
            this.B02GroupPreSetReadAddress = Bind(this.HexTextBox(nameof(this.B02GroupPreSetReadAddress)), TextBox.TextProperty, "B02GroupPreSetReadAddress");
            this.B02GroupPreSetReadLength = Bind(this.HexTextBox(nameof(this.B02GroupPreSetReadLength)), TextBox.TextProperty, "B02GroupPreSetReadLength");
            this.B02GroupPreSetReadAddress.MaxLength = 4;
            this.B02GroupPreSetReadLength.MaxLength = 2;
            var slotQCheckBox = Bind(Caption(new CheckBox(), ContentControl.ContentProperty, "Group_U_SlotQ1"),
                System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, "B02GroupUSlotQCheckBoxIsChecked");
            var slotQCombo = new ComboBox { DisplayMemberPath = "Content" };
            // The slot-Q choices come from the view-model list "SlotQ", the same list page 4's
            // slot-Q combo uses.
            BindingOperations.SetBinding(slotQCombo, ItemsControl.ItemsSourceProperty, new Binding("SlotQ"));
            Bind(slotQCombo, System.Windows.Controls.Primitives.Selector.SelectedItemProperty, "B02GroupUSlotQComboBox");
            // Both repeat check boxes use the same "Group_EPC_RepeartRead" caption and no binding;
            // the U and Q handlers read their state from the controls.
            this.B02GroupPreSetURepeat = Caption(new CheckBox(), ContentControl.ContentProperty, "Group_EPC_RepeartRead");
            // The button's Content is bound to the view model rather than captioned, so the view
            // model sets its text, for example while a repeated read runs.
            this.B02GroupUButton = Bind(new Button(), ContentControl.ContentProperty, "B02GroupUButton");
            this.B02GroupUButton.Click += this.OnB02GroupUButtonClick;
            this.B02GroupPreSetQRepeat = Caption(new CheckBox(), ContentControl.ContentProperty, "Group_EPC_RepeartRead");
            this.B02GroupQButton = Bind(new Button(), ContentControl.ContentProperty, "B02GroupQButton");
            this.B02GroupQButton.Click += this.OnB02GroupQButtonClick;
            // The bank combos, the read-control box and the slot-Q controls have no group of their
            // own: they are enabled and disabled with the select bit address (GB02PRESET_SELECT)
            // and the read address (GB02READCTRL, always switched with GB02SlotQ).
            BindingOperations.SetBinding(selectMemBankCombo, UIElement.IsEnabledProperty, new Binding("IsEnabled") { Source = this.B02GroupPreSetSelectBitAddress });
            // A OneWay IsEnabled binding per control, with the box as Source. For example,
            // disabling B02GroupPreSetReadAddress greys the read-control box, read bank combo,
            // slot-Q box and Q combo together.
            foreach (var control in new UIElement[] { readCtrlCheckBox, readMemBankCombo, slotQCheckBox, slotQCombo })
                BindingOperations.SetBinding(control, UIElement.IsEnabledProperty, new Binding("IsEnabled") { Source = this.B02GroupPreSetReadAddress });
            var uRow = Stack(this.B02GroupPreSetURepeat, this.B02GroupUButton);
            uRow.Orientation = Orientation.Horizontal;
            var qRow = Stack(this.B02GroupPreSetQRepeat, this.B02GroupQButton);
            qRow.Orientation = Orientation.Horizontal;
            // The group stacks the read-control box, then the bank, address and length rows, then
            // the slot-Q box and its combo, and last the U and Q rows.
            this.B02GroupReadCtrl = Caption(new GroupBox
            {
                Content = Stack(readCtrlCheckBox,
                    B02Labeled("Group_ReadWrite_Bank", readMemBankCombo),
                    B02Labeled("Group_ReadWrite_Address", this.B02GroupPreSetReadAddress),
                    B02Labeled("Group_ReadWrite_Length", this.B02GroupPreSetReadLength),
                    slotQCheckBox, B02Labeled("Group_Q", slotQCombo),
                    uRow, qRow)
            }, HeaderedContentControl.HeaderProperty, "Group_ReadCtrl");

            this.B02Item01 = new TabItem { Content = Stack(this.B02GroupPreSet, this.B02GroupReadCtrl) };

            // Command list. Each row shows its command's text; a double click on the text opens
            // the command editor at the row the list's preview handler has just recorded.
            var commandText = new FrameworkElementFactory(typeof(TextBlock));
            // Each row's text comes from the item's DisplayText property, so every command in the
            // list has to expose one.
            commandText.SetBinding(TextBlock.TextProperty, new Binding("DisplayText"));
            // The minimum height of 16 keeps a row with empty text tall enough to press and
            // double-click.
            commandText.SetValue(FrameworkElement.MinHeightProperty, 16.0);
            commandText.AddHandler(UIElement.MouseLeftButtonDownEvent, new System.Windows.Input.MouseButtonEventHandler(this.OnB02Item02ListBoxTemplateMouseLeftButtonDown));
            var deleteRangeItem = Caption(new MenuItem(), HeaderedItemsControl.HeaderProperty, "Group_Record_Clear");
            deleteRangeItem.Click += this.OnB02Item02ListBoxMenuItemDeleteRangeClick;
            // AllowDrop must be true for WPF to raise Drop on the ListBox; without it
            // OnB02Item02ListBoxDrop would never run.
            this.B02Item02ListBox = new ListBox
            {
                Height = 250,
                AllowDrop = true,
                HorizontalContentAlignment = HorizontalAlignment.Stretch,
                ItemTemplate = new DataTemplate { VisualTree = commandText },
                ContextMenu = new ContextMenu()
            };
            this.B02Item02ListBox.ContextMenu.Items.Add(deleteRangeItem);
            // Two handlers on one element's event run in the order they are added, so
            // OnB02Item02ListBoxMouseLeftButtonDown records the pressed row before the drag
            // handler starts. Both run before the row text's bubbling MouseLeftButtonDown.
            this.B02Item02ListBox.PreviewMouseLeftButtonDown += this.OnB02Item02ListBoxMouseLeftButtonDown;
            // A press on a row starts dragging that command; the drop moves it to the row it is
            // dropped on.
            this.B02Item02ListBox.PreviewMouseLeftButtonDown += this.B02Item02ListBoxPreviewMouseLeftButtonDown;
            this.B02Item02ListBox.Drop += this.OnB02Item02ListBoxDrop;
            // "Open" and "Save" are literal headers, while the run button follows the culture.
            var openButton = new Button { Content = "Open" };
            openButton.Click += this.OnB02Item02BtnOpenClick;
            var saveButton = new Button { Content = "Save" };
            saveButton.Click += this.OnB02Item02BtnSaveClick;
            // While the list runs its ListBox is disabled, and open and save with it.
            BindingOperations.SetBinding(openButton, UIElement.IsEnabledProperty, new Binding("IsEnabled") { Source = this.B02Item02ListBox });
            // Default OneWay bindings with the ListBox as Source, so the buttons follow its
            // IsEnabled without the view model.
            BindingOperations.SetBinding(saveButton, UIElement.IsEnabledProperty, new Binding("IsEnabled") { Source = this.B02Item02ListBox });
            var runButton = Caption(new Button(), ContentControl.ContentProperty, "Group_Setting_Run");
            runButton.Click += this.OnB02Item02BtnClick;
            var commandButtons = Stack(openButton, saveButton, runButton);
            commandButtons.Orientation = Orientation.Horizontal;
            this.B02Item02 = new TabItem { Content = Stack(this.B02Item02ListBox, commandButtons) };

            this.B02TabControlItem = new TabControl();
            this.B02TabControlItem.SelectionChanged += this.B02TabControlItemSelectionChanged;
            this.B02TabControlItem.Items.Add(this.B02Item01);
            this.B02TabControlItem.Items.Add(this.B02Item02);
            // Checked here, only after B02TabControlItem holds both items, so the Checked handler
            // it raises runs against a complete inner tab control.
            itemRadio01.IsChecked = true;

            // Messages. B02DisplayInfoMsg adds its lines straight to Items; each addition
            // scrolls into view.
            this.B02ListBox = new ListBox { Height = 150 };
            ((System.Collections.Specialized.INotifyCollectionChanged)this.B02ListBox.Items).CollectionChanged += this.B02ListBoxCollectionChanged;
            // The message box is built after the inner tabs and placed last, under the item tabs.
            this.B02GroupMsg = Caption(new GroupBox { Content = this.B02ListBox }, HeaderedContentControl.HeaderProperty, "Group_Msg");

            // The page stacks the record group, the item radios, the inner tabs and the message
            // group.
            return Stack(this.B02GroupRecord, itemRadios, this.B02TabControlItem, this.B02GroupMsg);
        }

        /// <summary>
        /// Fills the page 3 fields. The get, battery and check-box controls are kept only in
        /// locals. The tag list shows VM.B03ListViewItemsSource; each row's buttons go to the row
        /// handlers, which take their row from the button's DataContext.
        /// </summary>
        private UIElement BuildPage03()
        {
            var getButton = Caption(new Button(), ContentControl.ContentProperty, "Group_TagWindow_Get");
            // The Get button opens the tag window group, first in the stack, above the LED and
            // battery rows and the tag list.
            getButton.Click += this.OnB03GroupTagWindowButtonGetClick;
            // Get clears the list the group workers walk by index, so it waits with the run
            // button while one of them runs (B03PollingButton).
            BindingOperations.SetBinding(getButton, UIElement.IsEnabledProperty, new Binding("B03GroupTagWindowButtonRunIsEnabled"));

            // The hover handlers sit on the underlined run, not the TextBlock, so only the
            // underlined text opens the help.
            var ledFlashLink = new Underline(new Run("LED Flash"));
            ledFlashLink.MouseMove += this.OnB03GroupLEDFlashMouseMove;
            ledFlashLink.MouseLeave += this.OnB03GroupLEDFlashMouseLeave;
            this.B03GroupLEDFlash = new TextBlock();
            this.B03GroupLEDFlash.Inlines.Add(ledFlashLink);
            this.B03GroupLEDFlashPop = HelpPopup(this.B03GroupLEDFlash,
                "Flash time in seconds, hex 1 ~ FF.\nRun flashes the LED of every ticked tag;\na row's Flash button flashes that tag only.");

            this.B03GroupTagWindowTime = Bind(this.HexTextBox(nameof(this.B03GroupTagWindowTime)), TextBox.TextProperty, "B03GroupTagWindowTime");
            // At 40, narrower than the page 1 boxes, since the value is at most two hex digits.
            this.B03GroupTagWindowTime.MinWidth = 40;
            // Two hex digits (1 ~ FF), upper case: the flash reply echoes the time as sent
            // (upper case), and the workers compare that echo with this text.
            this.B03GroupTagWindowTime.MaxLength = 2;
            // CharacterCasing Upper turns typed letters into capitals, so typing "a" stores "A".
            this.B03GroupTagWindowTime.CharacterCasing = CharacterCasing.Upper;

            var battAlarmLink = new Underline(new Run("Low Battery Alarm / Temperature"));
            battAlarmLink.MouseMove += this.OnB03GroupLowBattAlarmandTempMouseMove;
            battAlarmLink.MouseLeave += this.OnB03GroupLowBattAlarmandTempMouseLeave;
            this.B03GroupLowBattAlarmandTemp = new TextBlock();
            this.B03GroupLowBattAlarmandTemp.Inlines.Add(battAlarmLink);
            this.B03GroupLowBattAlarmandTempPop = HelpPopup(this.B03GroupLowBattAlarmandTemp,
                "Alarm / Temp: low-battery alarm (Low or OK) and temperature in °C (0.25 °C steps).\nVoltage: battery voltage.\nThe buttons here act on every ticked tag; a row's buttons on that tag only.");

            // The select-all box has no binding; its Checked and Unchecked handlers do the work of
            // ticking the rows.
            var tagWindowCheckBox = new CheckBox();
            tagWindowCheckBox.Checked += this.OnB03GroupTagWindowChecked;
            tagWindowCheckBox.Unchecked += this.OnB03GroupTagWindowUnchecked;

            // B03PollingButton switches these three through the view model while a group job runs.
            // The view model alone drives them (one way): a disabled page must not write its
            // coerced false back.
            this.B03GroupTagWindowButtonRun = Caption(new Button(), ContentControl.ContentProperty, "Group_TagWindow_Run");
            // A plain binding leaves IsEnabled in its default OneWay mode, so only the view model
            // changes it.
            BindingOperations.SetBinding(this.B03GroupTagWindowButtonRun, UIElement.IsEnabledProperty, new Binding("B03GroupTagWindowButtonRunIsEnabled"));
            // The Run button's click goes to OnB03GroupTagWindowButtonLEDFlashClick, which starts
            // the LED flash for the ticked tags.
            this.B03GroupTagWindowButtonRun.Click += this.OnB03GroupTagWindowButtonLEDFlashClick;
            var battAlarmTempButton = new Button { Content = "Alarm / Temp" };
            BindingOperations.SetBinding(battAlarmTempButton, UIElement.IsEnabledProperty, new Binding("B03GroupTagWindowButtonBattAlarmTempIsEnabled"));
            battAlarmTempButton.Click += this.OnB03GroupTagWindowButtonBattAlarmTempClick;
            var battVoltButton = new Button { Content = "Voltage" };
            BindingOperations.SetBinding(battVoltButton, UIElement.IsEnabledProperty, new Binding("B03GroupTagWindowButtonBattVoltIsEnabled"));
            battVoltButton.Click += this.OnB03GroupTagWindowButtonBattVoltClick;

            // Tag list. Every cell template's DataContext is its row, a B03ListViewItem, so the
            // row buttons hand that row to their handlers.
            FrameworkElementFactory RowText(string path)
            {
                // RowText makes a TextBlock factory whose Text reads the named member of the row
                // item.
                var text = new FrameworkElementFactory(typeof(TextBlock));
                text.SetBinding(TextBlock.TextProperty, new Binding(path));
                return text;
            }
            // The handler is attached to the factory, so every button created from the template
            // for each row gets it, and the button's DataContext is that row.
            FrameworkElementFactory RowButton(string content, RoutedEventHandler click)
            {
                var button = new FrameworkElementFactory(typeof(Button));
                button.SetValue(ContentControl.ContentProperty, content);
                button.AddHandler(System.Windows.Controls.Primitives.ButtonBase.ClickEvent, click);
                return button;
            }
            // Cell wraps one or more factories in a horizontal panel and returns a template, so
            // one column can hold a button and its result text side by side.
            DataTemplate Cell(params FrameworkElementFactory[] children)
            {
                var panel = new FrameworkElementFactory(typeof(StackPanel));
                panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
                foreach (var child in children)
                {
                    panel.AppendChild(child);
                }
                return new DataTemplate { VisualTree = panel };
            }

            var selectCheck = new FrameworkElementFactory(typeof(CheckBox));
            // Two-way and updated on every change, so a tick reaches the row's
            // B03ListViewTagWindowSelCheck as soon as it is made.
            selectCheck.SetBinding(CheckBox.IsCheckedProperty,
                new Binding("B03ListViewTagWindowSelCheck") { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });

            // The light turns green while the tag's LED flashes, next to the seconds left.
            var light = new FrameworkElementFactory(typeof(System.Windows.Shapes.Ellipse), "Light");
            // A 12 by 12 gray circle; gray is the look whenever B03ListViewTagWindowLights is not
            // true.
            light.SetValue(FrameworkElement.WidthProperty, 12.0);
            light.SetValue(FrameworkElement.HeightProperty, 12.0);
            light.SetValue(System.Windows.Shapes.Shape.FillProperty, System.Windows.Media.Brushes.Gray);
            var lightsTemplate = Cell(light, RowText("B03ListViewTagWindowLightsTimes"));
            // The setter targets the factory named "Light", so only the circle turns LimeGreen.
            // The trigger matches only true, so false or null leave it gray.
            lightsTemplate.Triggers.Add(new DataTrigger
            {
                Binding = new Binding("B03ListViewTagWindowLights"),
                Value = true,
                Setters = { new Setter(System.Windows.Shapes.Shape.FillProperty, System.Windows.Media.Brushes.LimeGreen, "Light") }
            });

            var tagView = new GridView();
            // The select-all box heads the select column.
            tagView.Columns.Add(new GridViewColumn { Header = tagWindowCheckBox, CellTemplate = Cell(selectCheck) });
            tagView.Columns.Add(Caption(new GridViewColumn { DisplayMemberBinding = new Binding("B03ListViewTagWindowData") },
                GridViewColumn.HeaderProperty, "Group_TagWindow"));
            tagView.Columns.Add(new GridViewColumn { Header = "Status", DisplayMemberBinding = new Binding("B03ListViewTagWindowStatus") });
            // Of the columns after the select column, only the tag data column has a resource
            // caption; "Status", "LED" and the battery headers are literal.
            tagView.Columns.Add(new GridViewColumn { Header = "LED", CellTemplate = lightsTemplate });
            tagView.Columns.Add(new GridViewColumn { Header = "LED Flash", CellTemplate = Cell(RowButton("Flash", this.OnB03ListViewItemLEDFlashClick)) });
            tagView.Columns.Add(new GridViewColumn
            {
                Header = "Battery Alarm / Temp",
                CellTemplate = Cell(RowButton("Get", this.OnB03ListViewItemBattAlarmTempClick), RowText("B03ListViewBattAlarmTemp"))
            });
            tagView.Columns.Add(new GridViewColumn
            {
                Header = "Battery Voltage",
                CellTemplate = Cell(RowButton("Get", this.OnB03ListViewItemBattVoltClick), RowText("B03ListViewBattVolt"))
            });
            // The fixed height of 200 keeps the tag list scrolling inside its group.
            var tagList = new ListView { View = tagView, Height = 200 };
            BindingOperations.SetBinding(tagList, ItemsControl.ItemsSourceProperty, new Binding("B03ListViewItemsSource"));

            var deleteAllItem = Caption(new MenuItem(), HeaderedItemsControl.HeaderProperty, "Group_Record_Clear");
            deleteAllItem.Click += this.OnB03ListBoxMenuItemDeleteAllClick;
            // A fixed height of 150 keeps the message log inside its group; its only menu item
            // clears the whole list.
            this.B03ListBox = new ListBox { ContextMenu = new ContextMenu(), Height = 150 };
            this.B03ListBox.ContextMenu.Items.Add(deleteAllItem);
            // B03DisplayInfoMsg adds its lines straight to Items; each addition scrolls into view.
            ((System.Collections.Specialized.INotifyCollectionChanged)this.B03ListBox.Items).CollectionChanged += this.B03ListBoxCollectionChanged;

            var ledFlashRow = Stack(this.B03GroupLEDFlash, this.B03GroupLEDFlashPop, this.B03GroupTagWindowTime,
                this.B03GroupTagWindowButtonRun);
            ledFlashRow.Orientation = Orientation.Horizontal;
            var battRow = Stack(this.B03GroupLowBattAlarmandTemp, this.B03GroupLowBattAlarmandTempPop, battAlarmTempButton, battVoltButton);
            battRow.Orientation = Orientation.Horizontal;

            // Page 3 is two groups: tag window controls and list, then messages.
            return Stack(
                Caption(new GroupBox { Content = Stack(getButton, ledFlashRow, battRow, tagList) }, HeaderedContentControl.HeaderProperty, "Group_TagWindow"),
                Caption(new GroupBox { Content = this.B03ListBox }, HeaderedContentControl.HeaderProperty, "Group_Msg"));
        }

        /// <summary>
        /// Fills the page 4 fields. The antenna count is picked by two radios that share one
        /// Checked handler. The run controls sit outside B04GroupSlotQ, because a run disables
        /// that group (GroupStatus.GB04SlotQ) while its Stop must stay clickable.
        /// </summary>
        private UIElement BuildPage04()
        {
            // Antenna control.
            // The handler reads the antenna type from the radio's Tag: "1" is five antennas and
            // any other value eight.
            this.B04AntennaType5 = new RadioButton { Content = "5", Tag = "1" };
            // Building never raises this handler, because IsChecked is not set on this radio.
            this.B04AntennaType5.Checked += this.OnB04RadioButtonAntennaTypeChecked;
            // Eight antennas is the starting type (B04AntennaType 0), so this radio starts
            // checked; it is set before the handler is attached, when there is no view model yet.
            this.B04AntennaType8 = new RadioButton { Content = "8", Tag = "8", IsChecked = true };
            // Attached after IsChecked = true in the initializer, so checking at build time raises
            // no handler. Later clicks raise it for either radio.
            this.B04AntennaType8.Checked += this.OnB04RadioButtonAntennaTypeChecked;

            // A1 to A5 have no binding; their Checked and Unchecked handlers alone track them.
            this.B04CheckBoxASW1 = new CheckBox { Content = "A1" };
            this.B04CheckBoxASW1.Checked += this.OnB04CheckBoxAntenna01Checked;
            this.B04CheckBoxASW1.Unchecked += this.OnB04CheckBoxAntenna01UnChecked;
            this.B04CheckBoxASW2 = new CheckBox { Content = "A2" };
            this.B04CheckBoxASW2.Checked += this.OnB04CheckBoxAntenna02Checked;
            this.B04CheckBoxASW2.Unchecked += this.OnB04CheckBoxAntenna02UnChecked;
            this.B04CheckBoxASW3 = new CheckBox { Content = "A3" };
            this.B04CheckBoxASW3.Checked += this.OnB04CheckBoxAntenna03Checked;
            this.B04CheckBoxASW3.Unchecked += this.OnB04CheckBoxAntenna03UnChecked;
            this.B04CheckBoxASW4 = new CheckBox { Content = "A4" };
            this.B04CheckBoxASW4.Checked += this.OnB04CheckBoxAntenna04Checked;
            this.B04CheckBoxASW4.Unchecked += this.OnB04CheckBoxAntenna04UnChecked;
            this.B04CheckBoxASW5 = new CheckBox { Content = "A5" };
            this.B04CheckBoxASW5.Checked += this.OnB04CheckBoxAntenna05Checked;
            this.B04CheckBoxASW5.Unchecked += this.OnB04CheckBoxAntenna05UnChecked;
            // A6 to A8 follow the view model, which unchecks and hides them in five-antenna mode;
            // unchecking through the binding raises Unchecked, which clears the antenna's bit.
            this.B04CheckBoxASW6 = new CheckBox { Content = "A6" };
            this.B04CheckBoxASW6.Checked += this.OnB04CheckBoxAntenna06Checked;
            this.B04CheckBoxASW6.Unchecked += this.OnB04CheckBoxAntenna06UnChecked;
            // Bound two-way to the view model, so both the view model and a click can change the
            // tick, and either way the Checked or Unchecked handler runs.
            Bind(this.B04CheckBoxASW6, CheckBox.IsCheckedProperty, "B04CheckBoxASW6IsChecked");
            Bind(this.B04CheckBoxASW6, UIElement.VisibilityProperty, "B04CheckBoxASW6Visibility");
            this.B04CheckBoxASW7 = new CheckBox { Content = "A7" };
            this.B04CheckBoxASW7.Checked += this.OnB04CheckBoxAntenna07Checked;
            this.B04CheckBoxASW7.Unchecked += this.OnB04CheckBoxAntenna07UnChecked;
            Bind(this.B04CheckBoxASW7, CheckBox.IsCheckedProperty, "B04CheckBoxASW7IsChecked");
            Bind(this.B04CheckBoxASW7, UIElement.VisibilityProperty, "B04CheckBoxASW7Visibility");
            this.B04CheckBoxASW8 = new CheckBox { Content = "A8" };
            this.B04CheckBoxASW8.Checked += this.OnB04CheckBoxAntenna08Checked;
            this.B04CheckBoxASW8.Unchecked += this.OnB04CheckBoxAntenna08UnChecked;
            Bind(this.B04CheckBoxASW8, CheckBox.IsCheckedProperty, "B04CheckBoxASW8IsChecked");
            Bind(this.B04CheckBoxASW8, UIElement.VisibilityProperty, "B04CheckBoxASW8Visibility");

            // Decimal boxes, named for the validation handlers, each bound two-way to its own
            // view-model member.
            this.B04Antenna1RunTimes = Bind(this.DecTextBox(nameof(this.B04Antenna1RunTimes)), TextBox.TextProperty, "B04Antenna1RunTimes");
            this.B04Antenna2RunTimes = Bind(this.DecTextBox(nameof(this.B04Antenna2RunTimes)), TextBox.TextProperty, "B04Antenna2RunTimes");
            this.B04Antenna3RunTimes = Bind(this.DecTextBox(nameof(this.B04Antenna3RunTimes)), TextBox.TextProperty, "B04Antenna3RunTimes");
            this.B04Antenna4RunTimes = Bind(this.DecTextBox(nameof(this.B04Antenna4RunTimes)), TextBox.TextProperty, "B04Antenna4RunTimes");
            this.B04Antenna5RunTimes = Bind(this.DecTextBox(nameof(this.B04Antenna5RunTimes)), TextBox.TextProperty, "B04Antenna5RunTimes");
            this.B04Antenna6RunTimes = Bind(this.DecTextBox(nameof(this.B04Antenna6RunTimes)), TextBox.TextProperty, "B04Antenna6RunTimes");
            this.B04Antenna7RunTimes = Bind(this.DecTextBox(nameof(this.B04Antenna7RunTimes)), TextBox.TextProperty, "B04Antenna7RunTimes");
            this.B04Antenna8RunTimes = Bind(this.DecTextBox(nameof(this.B04Antenna8RunTimes)), TextBox.TextProperty, "B04Antenna8RunTimes");
            // Only A6 to A8 get Visibility bindings, hiding their run-count boxes in five-antenna
            // mode along with their check boxes.
            Bind(this.B04Antenna6RunTimes, UIElement.VisibilityProperty, "B04Antenna6RunTimesVisibility");
            Bind(this.B04Antenna7RunTimes, UIElement.VisibilityProperty, "B04Antenna7RunTimesVisibility");
            Bind(this.B04Antenna8RunTimes, UIElement.VisibilityProperty, "B04Antenna8RunTimesVisibility");
            this.B04AntennaGroupRunTimes = Stack(this.B04Antenna1RunTimes, this.B04Antenna2RunTimes, this.B04Antenna3RunTimes,
                this.B04Antenna4RunTimes, this.B04Antenna5RunTimes, this.B04Antenna6RunTimes, this.B04Antenna7RunTimes,
                this.B04Antenna8RunTimes);
            // One horizontal row, so each run-count box sits under its antenna check box.
            this.B04AntennaGroupRunTimes.Orientation = Orientation.Horizontal;
            // A run-count box is enabled only while its antenna box is checked, as the antenna
            // handlers keep it; none is checked at start.
            foreach (TextBox runTimes in this.B04AntennaGroupRunTimes.Children)
            {
                // 40 wide is enough for four digits.
                runTimes.MinWidth = 40;
                // 1 ~ 1000, so the validation never parses more digits than an int holds.
                runTimes.MaxLength = 4;
                runTimes.IsEnabled = false;
            }
            // The hover handlers sit on the whole row panel, so a move over any of the eight boxes
            // opens the one help popup.
            this.B04AntennaGroupRunTimes.MouseMove += this.B04AntennaGroupRunTimesMouseMove;
            this.B04AntennaGroupRunTimes.MouseLeave += this.B04AntennaGroupRunTimesMouseLeave;
            this.B04AntennaGroupRunTimesPop = HelpPopup(this.B04AntennaGroupRunTimes,
                "Inventory commands sent on each checked antenna in one loop (decimal).");

            this.B04AntennaLoopTimes = Bind(this.DecTextBox(nameof(this.B04AntennaLoopTimes)), TextBox.TextProperty, "B04AntennaLoopTimes");
            this.B04AntennaLoopTimes.MinWidth = 40;
            // Four decimal digits, so at most 9999 loops can be typed.
            this.B04AntennaLoopTimes.MaxLength = 4;
            this.B04AntennaLoopTimes.MouseMove += this.B04AntennaLoopTimesMouseMove;
            this.B04AntennaLoopTimes.MouseLeave += this.B04AntennaLoopTimesMouseLeave;
            this.B04AntennaLoopTimesPop = HelpPopup(this.B04AntennaLoopTimes,
                "Loops over the checked antennas in one run (decimal).\nWith Repeat checked the run starts again after the delay.");

            // The type caption comes from a resource, while the radios show the literal counts "5"
            // and "8".
            var typeRow = Stack(Caption(new TextBlock(), TextBlock.TextProperty, "B04AntennaType"), this.B04AntennaType5, this.B04AntennaType8);
            typeRow.Orientation = Orientation.Horizontal;
            var antennaRow = Stack(this.B04CheckBoxASW1, this.B04CheckBoxASW2, this.B04CheckBoxASW3, this.B04CheckBoxASW4,
                this.B04CheckBoxASW5, this.B04CheckBoxASW6, this.B04CheckBoxASW7, this.B04CheckBoxASW8);
            antennaRow.Orientation = Orientation.Horizontal;
            var runTimesRow = Stack(Caption(new TextBlock(), TextBlock.TextProperty, "B04AntennaExecution"), this.B04AntennaGroupRunTimes,
                this.B04AntennaGroupRunTimesPop);
            runTimesRow.Orientation = Orientation.Horizontal;
            var loopTimesRow = Stack(Caption(new TextBlock(), TextBlock.TextProperty, "B04AntennaCycleIndex"), this.B04AntennaLoopTimes,
                this.B04AntennaLoopTimesPop);
            loopTimesRow.Orientation = Orientation.Horizontal;
            // The group stacks the type row, the antenna row, the run-count row and the loop-count
            // row.
            this.B04GroupAntennaCtrl = Caption(new GroupBox { Content = Stack(typeRow, antennaRow, runTimesRow, loopTimesRow) },
                HeaderedContentControl.HeaderProperty, "B04AntennaSelect");

            // Read control. The check box in the group header turns the read (UR) on.
            var readCtrlCheckBox = Caption(new CheckBox(), ContentControl.ContentProperty, "Group_ReadCtrl");
            // The check box sits in B04GroupReadCtrl's header instead of its content, so it stays
            // visible above the bank, address and length fields.
            Bind(readCtrlCheckBox, CheckBox.IsCheckedProperty, "B04GroupReadCtrlCheckBoxIsChecked");
            var readMemBankCombo = new ComboBox { DisplayMemberPath = "Content" };
            BindingOperations.SetBinding(readMemBankCombo, ItemsControl.ItemsSourceProperty, new Binding("MemBank"));
            // ComboBox.SelectedItemProperty with a two-way Bind, paired with the shared "MemBank"
            // list, as on the other pages.
            Bind(readMemBankCombo, ComboBox.SelectedItemProperty, "B04GroupPreSetReadMemBank");
            readMemBankCombo.DropDownClosed += this.OnB04GroupPreSetReadMemBankDownClosed;
            this.B04GroupPreSetReadAddress = Bind(this.HexTextBox(nameof(this.B04GroupPreSetReadAddress)), TextBox.TextProperty, "B04GroupPreSetReadAddress");
            this.B04GroupPreSetReadLength = Bind(this.HexTextBox(nameof(this.B04GroupPreSetReadLength)), TextBox.TextProperty, "B04GroupPreSetReadLength");
            // Hex digits the values may have (0 ~ 3FFF, 1 ~ 20), as on page 1.
            this.B04GroupPreSetReadAddress.MaxLength = 4;
            this.B04GroupPreSetReadLength.MaxLength = 2;
            // The fields stack vertically in this group, each caption above its control, unlike
            // the label-and-control rows on page 1.
            this.B04GroupReadCtrl = new GroupBox
            {
                Header = readCtrlCheckBox,
                Content = Stack(Caption(new TextBlock(), TextBlock.TextProperty, "Group_PreSet_Select_Bank"), readMemBankCombo,
                    Caption(new TextBlock(), TextBlock.TextProperty, "Group_ReadWrite_Address"), this.B04GroupPreSetReadAddress,
                    Caption(new TextBlock(), TextBlock.TextProperty, "Group_ReadWrite_Length"), this.B04GroupPreSetReadLength)
            };

            // Slot Q. The check box in the group header passes the chosen Q with the inventory.
            var slotQCheckBox = Caption(new CheckBox(), ContentControl.ContentProperty, "Group_U_SlotQ");
            Bind(slotQCheckBox, CheckBox.IsCheckedProperty, "B04GroupUSlotQCheckBoxIsChecked");
            var slotQCombo = new ComboBox { DisplayMemberPath = "Content" };
            BindingOperations.SetBinding(slotQCombo, ItemsControl.ItemsSourceProperty, new Binding("SlotQ"));
            Bind(slotQCombo, ComboBox.SelectedItemProperty, "B04GroupUSlotQComboBox");
            // The slot-Q check box heads the group and the combo is its whole content.
            this.B04GroupSlotQ = new GroupBox { Header = slotQCheckBox, Content = slotQCombo };

            // Run.
            // The validation handlers switch on the box's Name and key ValidationState by it.
            this.B04AntennaLoopDelayTime = Bind(new TextBox { Name = nameof(this.B04AntennaLoopDelayTime), MinWidth = 40 },
                TextBox.TextProperty, "B04AntennaLoopDelayTime");
            // The hover help for the delay box is toggled by the box's own mouse-move and
            // mouse-leave handlers.
            this.B04AntennaLoopDelayTime.MouseMove += this.B04AntennaLoopDelayTimeMouseMove;
            this.B04AntennaLoopDelayTime.MouseLeave += this.B04AntennaLoopDelayTimeMouseLeave;
            // This box is built by hand instead of with DecTextBox because its key handlers are
            // the DecDot variants. It still shares the common LostFocus handler, but its GotFocus
            // goes to TextBoxGotFocusDecDotValidation rather than the handler the hex and decimal boxes
            // use.
            this.B04AntennaLoopDelayTime.PreviewKeyDown += this.TextBoxPreviewKeyDownDecDotValidation;
            this.B04AntennaLoopDelayTime.KeyUp += this.TextBoxKeyUpDecDotValidation;
            this.B04AntennaLoopDelayTime.LostFocus += this.TextBoxLostFocusValidation;
            this.B04AntennaLoopDelayTime.GotFocus += this.TextBoxGotFocusDecDotValidation;
            this.B04AntennaLoopDelayTimePop = HelpPopup(this.B04AntennaLoopDelayTime,
                "Delay in seconds (0.1 s steps) before a repeated run starts its next loops.");
            this.B04AntennaRunRepeatCheckBox = Caption(new CheckBox(), ContentControl.ContentProperty, "B04AntennaRepeatRun");
            // Bound two-way, so the repeat choice lives in the view-model member.
            Bind(this.B04AntennaRunRepeatCheckBox, CheckBox.IsCheckedProperty, "B04AntennaRunRepeatCheckBoxIsChecked");
            // The run handler and the end of a run set this button's text to Stop and back.
            this.B04AntennaRunButton = Caption(new Button(), ContentControl.ContentProperty, "B04AntennaRun");
            this.B04AntennaRunButton.Click += this.OnB04AntennaRunClick;
            // "Raw Log" and "Summary Log" are literal. Each has a Checked handler but no Unchecked
            // handler, so only ticking them raises one.
            this.B04AntennaRawLogCheckBox = new CheckBox { Content = "Raw Log" };
            Bind(this.B04AntennaRawLogCheckBox, CheckBox.IsCheckedProperty, "B04AntennaRawLogCheckBoxIsChecked");
            this.B04AntennaRawLogCheckBox.Checked += this.OnB04CheckBoxRawLogChecked;
            this.B04AntennaSingleSummaryLogCheckBox = new CheckBox { Content = "Summary Log" };
            Bind(this.B04AntennaSingleSummaryLogCheckBox, CheckBox.IsCheckedProperty, "B04AntennaFragmentSummaryLogCheckBoxIsChecked");
            this.B04AntennaSingleSummaryLogCheckBox.Checked += this.OnB04CheckBoxFragmentSummaryLogChecked;
            // "Summary File" is a literal caption; its click goes to OnB04AntennaRunLogClick.
            this.B04AntennaRunLogButton = new Button { Content = "Summary File" };
            this.B04AntennaRunLogButton.Click += this.OnB04AntennaRunLogClick;
            // The delay row reads caption, delay box, its help popup, then the repeat check box.
            var delayRow = Stack(Caption(new TextBlock(), TextBlock.TextProperty, "B04AntennaRepeatExecutionInterval"),
                this.B04AntennaLoopDelayTime, this.B04AntennaLoopDelayTimePop, this.B04AntennaRunRepeatCheckBox);
            delayRow.Orientation = Orientation.Horizontal;
            // The loop delay, repeat, run and log controls stay outside B04GroupSlotQ, which a run
            // disables; the run handler locks the repeat and log controls itself.
            var runRow = Stack(this.B04AntennaRunButton, this.B04AntennaRawLogCheckBox, this.B04AntennaSingleSummaryLogCheckBox,
                this.B04AntennaRunLogButton);
            runRow.Orientation = Orientation.Horizontal;

            // Tag counters.
            var countRow = Stack(Caption(new TextBlock(), TextBlock.TextProperty, "B04TagCountTitle"), Bind(new TextBlock(), TextBlock.TextProperty, "B04TagCount"),
                Caption(new TextBlock(), TextBlock.TextProperty, "B04TagReadCountTitle"), Bind(new TextBlock(), TextBlock.TextProperty, "B04TagReadCount"));
            countRow.Orientation = Orientation.Horizontal;

            // Result list: the tag, then each antenna's Count and RR.
            var resultView = new GridView();
            // The first column shows the row's TagValue under the shared "Group_TagWindow"
            // caption.
            resultView.Columns.Add(Caption(new GridViewColumn { DisplayMemberBinding = new Binding("TagValue") },
                GridViewColumn.HeaderProperty, "Group_TagWindow"));
            // Two columns per antenna for all eight antennas, so the view has 17 columns in all,
            // counting the tag column.
            for (int antenna = 1; antenna <= 8; antenna++)
            {
                // For example, antenna 3 yields the headers "A3 Count" and "A3 RR", bound to the
                // row members A3Count and A3RR.
                var countColumn = new GridViewColumn { Header = "A" + antenna + " Count", DisplayMemberBinding = new Binding("A" + antenna + "Count") };
                var rrColumn = new GridViewColumn { Header = "A" + antenna + " RR", DisplayMemberBinding = new Binding("A" + antenna + "RR") };
                // Only antennas 6 to 8 get width bindings, because only they can be hidden in
                // five-antenna mode; A1 to A5 always show.
                if (antenna > 5)
                {
                    // A GridView column has no Visibility, so A6 to A8 follow
                    // VM.B04ListViewA6..8Visibility through their width.
                    var width = new Binding("DataContext.B04ListViewA" + antenna + "Visibility")
                    {
                        Source = this,
                        Mode = BindingMode.OneWay,
                        Converter = new VisibilityToWidthConverter()
                    };
                    // One Binding object serves both columns of an antenna; a Binding can back
                    // several targets, and each gets its own binding expression.
                    BindingOperations.SetBinding(countColumn, GridViewColumn.WidthProperty, width);
                    BindingOperations.SetBinding(rrColumn, GridViewColumn.WidthProperty, width);
                }
                resultView.Columns.Add(countColumn);
                resultView.Columns.Add(rrColumn);
            }
            // A fixed height of 250 keeps long results scrolling inside the list.
            var resultList = new ListView { View = resultView, Height = 250 };
            BindingOperations.SetBinding(resultList, ItemsControl.ItemsSourceProperty, new Binding("B04ListViewItemsSource"));

            // The two run rows share a header-less GroupBox placed under B04GroupSlotQ, and the
            // tag counters and result list follow.
            return Stack(this.B04GroupAntennaCtrl, this.B04GroupReadCtrl, this.B04GroupSlotQ, new GroupBox { Content = Stack(delayRow, runRow) },
                countRow, resultList);
        }

        /// <summary>
        /// Builds a hover-help popup that shows data through a HelpUserControl just below target.
        /// The hover handlers only open and close it.
        /// </summary>
        private static System.Windows.Controls.Primitives.Popup HelpPopup(UIElement target, string data)
        {
            // IsOpen is left at false, so every help popup starts closed and shows only when a
            // hover handler opens it.
            return new System.Windows.Controls.Primitives.Popup
            {
                Child = new HelpUserControl
                {
                    Data = data,
                    Padding = new Thickness(4),
                    BorderThickness = new Thickness(1),
                    BorderBrush = SystemColors.InfoTextBrush,
                    Background = SystemColors.InfoBrush,
                    Foreground = SystemColors.InfoTextBrush
                },
                PlacementTarget = target,
                Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom
            };
        }

        /// <summary>
        /// Gives a GridView column no width unless the bound Visibility is Visible; Visible sizes
        /// it to its content again.
        /// </summary>
        private sealed class VisibilityToWidthConverter : IValueConverter
        {
            /// <summary>
            /// Any Visibility other than Visible gives 0.0, and anything else, including null
            /// before the view model exists, gives NaN, which means auto width. For example,
            /// Collapsed gives 0 and Visible gives NaN.
            /// </summary>
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                return value is System.Windows.Visibility visibility && visibility != System.Windows.Visibility.Visible ? 0.0 : double.NaN;
            }

            /// <summary>
            /// The width bindings are OneWay, so WPF never calls back through this converter.
            /// </summary>
            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Creates a text box that accepts hexadecimal input.
        /// </summary>
        private TextBox HexTextBox(string name)
        {
            // The validation handlers switch on the box's Name and key ValidationState by it.
            var textBox = new TextBox { Name = name };
            // The four hex handlers catch keys before and after input, and run on focus loss and
            // focus gain.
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
            // The same four events as HexTextBox, but with the decimal key handlers; LostFocus and
            // GotFocus go to the same handlers the hex boxes use.
            textBox.PreviewKeyDown += this.TextBoxPreviewKeyDownDecValidation;
            textBox.KeyUp += this.TextBoxKeyUpDecValidation;
            textBox.LostFocus += this.TextBoxLostFocusValidation;
            textBox.GotFocus += this.TextBoxGotFocusValidation;
            return textBox;
        }

        /// <summary>
        /// Builds one lock-action combo. Page 1 calls it five times, once per memory area.
        /// </summary>
        private ComboBox LockComboBox()
        {
            var comboBox = new ComboBox();
            // The handler reads each item's Tag and GetLockPayloadFlags selects by index, so index == Tag:
            // 0 leaves the area unchanged, 1 ~ 4 are the actions 00, 01, 10 and 11 (Tag - 1).
            comboBox.Items.Add(new ComboBoxItem { Content = "-", Tag = "0" });
            // Resource keys for the four actions, in the order 00, 01, 10, 11.
            string[] actions = { "Lock_00Description", "Lock_01Description", "Lock_10Description", "Lock_11Description" };
            for (int i = 0; i < actions.Length; i++)
            {
                // Tag is i + 1 as text: i = 0 gives "1" for action 00, and i = 3 gives "4" for
                // action 11.
                var item = Caption(new ComboBoxItem { Tag = (i + 1).ToString() }, ContentControl.ContentProperty, actions[i]);
                // The tooltip key is the caption key with "_" appended, for example
                // "Lock_00Description_", and it too follows the culture.
                comboBox.Items.Add(Caption(item, FrameworkElement.ToolTipProperty, actions[i] + "_"));
            }
            // Starts at the "-" item, Tag "0", so a new combo leaves its area unchanged.
            comboBox.SelectedIndex = 0;
            // All five combos share one DropDownClosed handler, so that handler has to tell them
            // apart by the sender.
            comboBox.DropDownClosed += this.OnB01GroupLockComboBoxDownClosed;
            return comboBox;
        }

        /// <summary>
        /// Binds a property of the element to the view-model member named by path (the window's
        /// DataContext), two-way and updated on every change.
        /// </summary>
        private static T Bind<T>(T element, DependencyProperty property, string path) where T : DependencyObject
        {
            // Binds with no Source, so the path resolves against the element's inherited
            // DataContext, the window's view model. TwoWay with PropertyChanged writes each
            // keystroke or tick straight back.
            BindingOperations.SetBinding(element, property,
                new Binding(path) { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            return element;
        }

        /// <summary>
        /// Shows the resource string named by key, and follows CulturesHelper.ChangeCulture.
        /// </summary>
        internal static T Caption<T>(T element, DependencyProperty property, string key) where T : DependencyObject
        {
            // Source is set, so the DataContext is ignored and the path is the resource key on
            // CulturesHelper.ResourceProvider. The binding uses the property's default mode.
            BindingOperations.SetBinding(element, property, new Binding(key) { Source = CulturesHelper.ResourceProvider });
            return element;
        }

        /// <summary>
        /// Adds the children in order to a vertical StackPanel; callers that need a row set
        /// Orientation to Horizontal afterwards.
        /// </summary>
        private static StackPanel Stack(params UIElement[] children)
        {
            var panel = new StackPanel();
            foreach (var child in children)
            {
                panel.Children.Add(child);
            }
            return panel;
        }
    }
}
