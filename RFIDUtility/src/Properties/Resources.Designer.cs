namespace RFID.Utility.Properties {
    using System;
    
    
    /// <summary>
    ///   一個強型別的資源類別，用於查詢當地語系化的字串等等。
    /// </summary>
    // 這個類別是自動利用 StronglyTypedResourceBuilder
    // 類別透過 ResGen 或 Visual Studio 這類的工具自動產生。
    // 若要加入或移除成員，請編輯您的 .ResX 檔，然後重新執行 ResGen
    // (利用 /str 選項)，或重建您的 VS 專案。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   傳回這個類別使用的快取的 ResourceManager 執行個體。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.Equals(null, resourceMan)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("RFID.Utility.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   覆寫這個類別之目前執行緒的 CurrentUICulture 屬性，
        ///   對所有資源查閱都強制使用此類別。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   清除 (C#)
        ///&lt;br /&gt;
        ///(VB.NET)
        ///&lt;br /&gt;
        ///&lt;br /&gt;
        ///(C++) 的類似當地語系化字串。
        /// </summary>
        public static string B02GroupQButton {
            get {
                return ResourceManager.GetString("B02GroupQButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   紀錄/清除 的類似當地語系化字串。
        /// </summary>
        public static string B02GroupRecordLog {
            get {
                return ResourceManager.GetString("B02GroupRecordLog", resourceCulture);
            }
        }
        
        /// <summary>
        ///   清除 (C#)&lt;br /&gt;(VB.NET)&lt;br /&gt;&lt;br /&gt;(C++) 的類似當地語系化字串。
        /// </summary>
        public static string B02GroupUButton {
            get {
                return ResourceManager.GetString("B02GroupUButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Inventory 的類似當地語系化字串。
        /// </summary>
        public static string B02Item01 {
            get {
                return ResourceManager.GetString("B02Item01", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Inventory4P 的類似當地語系化字串。
        /// </summary>
        public static string B02Item02 {
            get {
                return ResourceManager.GetString("B02Item02", resourceCulture);
            }
        }
        
        /// <summary>
        ///   次数 的類似當地語系化字串。
        /// </summary>
        public static string B04AntennaCycleIndex {
            get {
                return ResourceManager.GetString("B04AntennaCycleIndex", resourceCulture);
            }
        }
        
        /// <summary>
        ///   天线周期 的類似當地語系化字串。
        /// </summary>
        public static string B04AntennaExecution {
            get {
                return ResourceManager.GetString("B04AntennaExecution", resourceCulture);
            }
        }
        
        /// <summary>
        ///   间隔 的類似當地語系化字串。
        /// </summary>
        public static string B04AntennaRepeatExecutionInterval {
            get {
                return ResourceManager.GetString("B04AntennaRepeatExecutionInterval", resourceCulture);
            }
        }
        
        /// <summary>
        ///   启用 的類似當地語系化字串。
        /// </summary>
        public static string B04AntennaRepeatRun {
            get {
                return ResourceManager.GetString("B04AntennaRepeatRun", resourceCulture);
            }
        }
        
        /// <summary>
        ///   开始 的類似當地語系化字串。
        /// </summary>
        public static string B04AntennaRun {
            get {
                return ResourceManager.GetString("B04AntennaRun", resourceCulture);
            }
        }
        
        /// <summary>
        ///   天线 (AntennaStatus) 的類似當地語系化字串。
        /// </summary>
        public static string B04AntennaSelect {
            get {
                return ResourceManager.GetString("B04AntennaSelect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   停止 的類似當地語系化字串。
        /// </summary>
        public static string B04AntennaStop {
            get {
                return ResourceManager.GetString("B04AntennaStop", resourceCulture);
            }
        }
        
        /// <summary>
        ///   循环 的類似當地語系化字串。
        /// </summary>
        public static string B04AntennaType {
            get {
                return ResourceManager.GetString("B04AntennaType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   标签数 的類似當地語系化字串。
        /// </summary>
        public static string B04TagCountTitle {
            get {
                return ResourceManager.GetString("B04TagCountTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Gate IN / OUT 的類似當地語系化字串。
        /// </summary>
        public static string B04TagReadCountTitle {
            get {
                return ResourceManager.GetString("B04TagReadCountTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   基礎 的類似當地語系化字串。
        /// </summary>
        public static string Border01 {
            get {
                return ResourceManager.GetString("Border01", resourceCulture);
            }
        }
        
        /// <summary>
        ///   盤點 的類似當地語系化字串。
        /// </summary>
        public static string Border02 {
            get {
                return ResourceManager.GetString("Border02", resourceCulture);
            }
        }
        
        /// <summary>
        ///   搜尋標籤 的類似當地語系化字串。
        /// </summary>
        public static string Border03 {
            get {
                return ResourceManager.GetString("Border03", resourceCulture);
            }
        }
        
        /// <summary>
        ///   GPIO 的類似當地語系化字串。
        /// </summary>
        public static string Border04 {
            get {
                return ResourceManager.GetString("Border04", resourceCulture);
            }
        }
        
        /// <summary>
        ///   多天线 的類似當地語系化字串。
        /// </summary>
        public static string Border05 {
            get {
                return ResourceManager.GetString("Border05", resourceCulture);
            }
        }
        
        /// <summary>
        ///   链接 的類似當地語系化字串。
        /// </summary>
        public static string Connect {
            get {
                return ResourceManager.GetString("Connect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   C O M 的類似當地語系化字串。
        /// </summary>
        public static string ConnectCOM {
            get {
                return ResourceManager.GetString("ConnectCOM", resourceCulture);
            }
        }
        
        /// <summary>
        ///   N E T 的類似當地語系化字串。
        /// </summary>
        public static string ConnectNet {
            get {
                return ResourceManager.GetString("ConnectNet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   U S B 的類似當地語系化字串。
        /// </summary>
        public static string ConnectUSB {
            get {
                return ResourceManager.GetString("ConnectUSB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   结束 的類似當地語系化字串。
        /// </summary>
        public static string Disconnect {
            get {
                return ResourceManager.GetString("Disconnect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   L 的類似當地語系化字串。
        /// </summary>
        public static string EditCommandL {
            get {
                return ResourceManager.GetString("EditCommandL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   P 的類似當地語系化字串。
        /// </summary>
        public static string EditCommandP {
            get {
                return ResourceManager.GetString("EditCommandP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   R 的類似當地語系化字串。
        /// </summary>
        public static string EditCommandR {
            get {
                return ResourceManager.GetString("EditCommandR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   T 的類似當地語系化字串。
        /// </summary>
        public static string EditCommandT {
            get {
                return ResourceManager.GetString("EditCommandT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   UQR 的類似當地語系化字串。
        /// </summary>
        public static string EditCommandUQR {
            get {
                return ResourceManager.GetString("EditCommandUQR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   W 的類似當地語系化字串。
        /// </summary>
        public static string EditCommandW {
            get {
                return ResourceManager.GetString("EditCommandW", resourceCulture);
            }
        }
        
        /// <summary>
        ///   MultiRead 的類似當地語系化字串。
        /// </summary>
        public static string Group_EPC_MultiRead {
            get {
                return ResourceManager.GetString("Group_EPC_MultiRead", resourceCulture);
            }
        }
        
        /// <summary>
        ///   UR/U 的類似當地語系化字串。
        /// </summary>
        public static string Group_EPC_Read_U {
            get {
                return ResourceManager.GetString("Group_EPC_Read_U", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ReadEPC/U 的類似當地語系化字串。
        /// </summary>
        public static string Group_EPC_ReadEPC_U {
            get {
                return ResourceManager.GetString("Group_EPC_ReadEPC_U", resourceCulture);
            }
        }
        
        /// <summary>
        ///   RepeatRead 的類似當地語系化字串。
        /// </summary>
        public static string Group_EPC_RepeartRead {
            get {
                return ResourceManager.GetString("Group_EPC_RepeartRead", resourceCulture);
            }
        }
        
        /// <summary>
        ///   間隔時間 的類似當地語系化字串。
        /// </summary>
        public static string Group_EPC_RepeatInterval {
            get {
                return ResourceManager.GetString("Group_EPC_RepeatInterval", resourceCulture);
            }
        }
        
        /// <summary>
        ///   GPIO 的類似當地語系化字串。
        /// </summary>
        public static string Group_GPIO {
            get {
                return ResourceManager.GetString("Group_GPIO", resourceCulture);
            }
        }
        
        /// <summary>
        ///   讀取 的類似當地語系化字串。
        /// </summary>
        public static string Group_GPIO_Read {
            get {
                return ResourceManager.GetString("Group_GPIO_Read", resourceCulture);
            }
        }
        
        /// <summary>
        ///   銷毀 的類似當地語系化字串。
        /// </summary>
        public static string Group_Kill {
            get {
                return ResourceManager.GetString("Group_Kill", resourceCulture);
            }
        }
        
        /// <summary>
        ///   執行 的類似當地語系化字串。
        /// </summary>
        public static string Group_Kill_Kill {
            get {
                return ResourceManager.GetString("Group_Kill_Kill", resourceCulture);
            }
        }
        
        /// <summary>
        ///   密碼 的類似當地語系化字串。
        /// </summary>
        public static string Group_Kill_KillPwd {
            get {
                return ResourceManager.GetString("Group_Kill_KillPwd", resourceCulture);
            }
        }
        
        /// <summary>
        ///   鎖定 的類似當地語系化字串。
        /// </summary>
        public static string Group_Lock {
            get {
                return ResourceManager.GetString("Group_Lock", resourceCulture);
            }
        }
        
        /// <summary>
        ///   執行 的類似當地語系化字串。
        /// </summary>
        public static string Group_Lock_Action {
            get {
                return ResourceManager.GetString("Group_Lock_Action", resourceCulture);
            }
        }
        
        /// <summary>
        ///   域 的類似當地語系化字串。
        /// </summary>
        public static string Group_Lock_Action_Field {
            get {
                return ResourceManager.GetString("Group_Lock_Action_Field", resourceCulture);
            }
        }
        
        /// <summary>
        ///   鎖定 的類似當地語系化字串。
        /// </summary>
        public static string Group_Lock_Action_Lock {
            get {
                return ResourceManager.GetString("Group_Lock_Action_Lock", resourceCulture);
            }
        }
        
        /// <summary>
        ///   永久鎖定 的類似當地語系化字串。
        /// </summary>
        public static string Group_Lock_Action_PermaLock {
            get {
                return ResourceManager.GetString("Group_Lock_Action_PermaLock", resourceCulture);
            }
        }
        
        /// <summary>
        ///   無鎖定 的類似當地語系化字串。
        /// </summary>
        public static string Group_Lock_Action_unLock {
            get {
                return ResourceManager.GetString("Group_Lock_Action_unLock", resourceCulture);
            }
        }
        
        /// <summary>
        ///   無永久鎖定 的類似當地語系化字串。
        /// </summary>
        public static string Group_Lock_Action_unPermaLock {
            get {
                return ResourceManager.GetString("Group_Lock_Action_unPermaLock", resourceCulture);
            }
        }
        
        /// <summary>
        ///   執行 的類似當地語系化字串。
        /// </summary>
        public static string Group_Lock_Execute {
            get {
                return ResourceManager.GetString("Group_Lock_Execute", resourceCulture);
            }
        }
        
        /// <summary>
        ///   動作 的類似當地語系化字串。
        /// </summary>
        public static string Group_Lock_Field {
            get {
                return ResourceManager.GetString("Group_Lock_Field", resourceCulture);
            }
        }
        
        /// <summary>
        ///   域 的類似當地語系化字串。
        /// </summary>
        public static string Group_Lock_Field_ {
            get {
                return ResourceManager.GetString("Group_Lock_Field_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   存取密碼 的類似當地語系化字串。
        /// </summary>
        public static string Group_Lock_Field_AccessPwd {
            get {
                return ResourceManager.GetString("Group_Lock_Field_AccessPwd", resourceCulture);
            }
        }
        
        /// <summary>
        ///   EPC 的類似當地語系化字串。
        /// </summary>
        public static string Group_Lock_Field_EPC {
            get {
                return ResourceManager.GetString("Group_Lock_Field_EPC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   銷毀密碼 的類似當地語系化字串。
        /// </summary>
        public static string Group_Lock_Field_KillPwd {
            get {
                return ResourceManager.GetString("Group_Lock_Field_KillPwd", resourceCulture);
            }
        }
        
        /// <summary>
        ///   TID 的類似當地語系化字串。
        /// </summary>
        public static string Group_Lock_Field_TID {
            get {
                return ResourceManager.GetString("Group_Lock_Field_TID", resourceCulture);
            }
        }
        
        /// <summary>
        ///   USER 的類似當地語系化字串。
        /// </summary>
        public static string Group_Lock_Field_USER {
            get {
                return ResourceManager.GetString("Group_Lock_Field_USER", resourceCulture);
            }
        }
        
        /// <summary>
        ///   遮罩 的類似當地語系化字串。
        /// </summary>
        public static string Group_Lock_Mask_Field {
            get {
                return ResourceManager.GetString("Group_Lock_Mask_Field", resourceCulture);
            }
        }
        
        /// <summary>
        ///   訊息 的類似當地語系化字串。
        /// </summary>
        public static string Group_Msg {
            get {
                return ResourceManager.GetString("Group_Msg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   執行訊息 的類似當地語系化字串。
        /// </summary>
        public static string Group_Msg_ButtonCustom {
            get {
                return ResourceManager.GetString("Group_Msg_ButtonCustom", resourceCulture);
            }
        }
        
        /// <summary>
        ///   組態 {1} 的類似當地語系化字串。
        /// </summary>
        public static string Group_Msg_ID {
            get {
                return ResourceManager.GetString("Group_Msg_ID", resourceCulture);
            }
        }
        
        /// <summary>
        ///   狀態 {0} 的類似當地語系化字串。
        /// </summary>
        public static string Group_Msg_Status {
            get {
                return ResourceManager.GetString("Group_Msg_Status", resourceCulture);
            }
        }
        
        /// <summary>
        ///   版本 {0} 的類似當地語系化字串。
        /// </summary>
        public static string Group_Msg_Ver {
            get {
                return ResourceManager.GetString("Group_Msg_Ver", resourceCulture);
            }
        }
        
        /// <summary>
        ///   預設 的類似當地語系化字串。
        /// </summary>
        public static string Group_PreSet {
            get {
                return ResourceManager.GetString("Group_PreSet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   預設 的類似當地語系化字串。
        /// </summary>
        public static string Group_PreSet_Access {
            get {
                return ResourceManager.GetString("Group_PreSet_Access", resourceCulture);
            }
        }
        
        /// <summary>
        ///   存取密碼 的類似當地語系化字串。
        /// </summary>
        public static string Group_PreSet_AccessPassword {
            get {
                return ResourceManager.GetString("Group_PreSet_AccessPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   搜尋 的類似當地語系化字串。
        /// </summary>
        public static string Group_PreSet_Select {
            get {
                return ResourceManager.GetString("Group_PreSet_Select", resourceCulture);
            }
        }
        
        /// <summary>
        ///   偏移 的類似當地語系化字串。
        /// </summary>
        public static string Group_PreSet_Select_Address {
            get {
                return ResourceManager.GetString("Group_PreSet_Select_Address", resourceCulture);
            }
        }
        
        /// <summary>
        ///   記憶區 的類似當地語系化字串。
        /// </summary>
        public static string Group_PreSet_Select_Bank {
            get {
                return ResourceManager.GetString("Group_PreSet_Select_Bank", resourceCulture);
            }
        }
        
        /// <summary>
        ///   數據 的類似當地語系化字串。
        /// </summary>
        public static string Group_PreSet_Select_Data {
            get {
                return ResourceManager.GetString("Group_PreSet_Select_Data", resourceCulture);
            }
        }
        
        /// <summary>
        ///   長度 的類似當地語系化字串。
        /// </summary>
        public static string Group_PreSet_Select_Length {
            get {
                return ResourceManager.GetString("Group_PreSet_Select_Length", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Q值 的類似當地語系化字串。
        /// </summary>
        public static string Group_Q {
            get {
                return ResourceManager.GetString("Group_Q", resourceCulture);
            }
        }
        
        /// <summary>
        ///   控制 的類似當地語系化字串。
        /// </summary>
        public static string Group_ReadCtrl {
            get {
                return ResourceManager.GetString("Group_ReadCtrl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   讀寫 的類似當地語系化字串。
        /// </summary>
        public static string Group_ReadWrite {
            get {
                return ResourceManager.GetString("Group_ReadWrite", resourceCulture);
            }
        }
        
        /// <summary>
        ///   偏移 的類似當地語系化字串。
        /// </summary>
        public static string Group_ReadWrite_Address {
            get {
                return ResourceManager.GetString("Group_ReadWrite_Address", resourceCulture);
            }
        }
        
        /// <summary>
        ///   記憶區 的類似當地語系化字串。
        /// </summary>
        public static string Group_ReadWrite_Bank {
            get {
                return ResourceManager.GetString("Group_ReadWrite_Bank", resourceCulture);
            }
        }
        
        /// <summary>
        ///   數據 的類似當地語系化字串。
        /// </summary>
        public static string Group_ReadWrite_Data {
            get {
                return ResourceManager.GetString("Group_ReadWrite_Data", resourceCulture);
            }
        }
        
        /// <summary>
        ///   長度 的類似當地語系化字串。
        /// </summary>
        public static string Group_ReadWrite_Length {
            get {
                return ResourceManager.GetString("Group_ReadWrite_Length", resourceCulture);
            }
        }
        
        /// <summary>
        ///   開始讀取 的類似當地語系化字串。
        /// </summary>
        public static string Group_ReadWrite_Read {
            get {
                return ResourceManager.GetString("Group_ReadWrite_Read", resourceCulture);
            }
        }
        
        /// <summary>
        ///   開始寫入 的類似當地語系化字串。
        /// </summary>
        public static string Group_ReadWrite_Write {
            get {
                return ResourceManager.GetString("Group_ReadWrite_Write", resourceCulture);
            }
        }
        
        /// <summary>
        ///   記錄 的類似當地語系化字串。
        /// </summary>
        public static string Group_Record {
            get {
                return ResourceManager.GetString("Group_Record", resourceCulture);
            }
        }
        
        /// <summary>
        ///   清除 的類似當地語系化字串。
        /// </summary>
        public static string Group_Record_Clear {
            get {
                return ResourceManager.GetString("Group_Record_Clear", resourceCulture);
            }
        }
        
        /// <summary>
        ///   紀錄/統計(天線){0} 的類似當地語系化字串。
        /// </summary>
        public static string Group_Record_Count {
            get {
                return ResourceManager.GetString("Group_Record_Count", resourceCulture);
            }
        }
        
        /// <summary>
        ///   讀頭資訊 的類似當地語系化字串。
        /// </summary>
        public static string Group_Record_Info {
            get {
                return ResourceManager.GetString("Group_Record_Info", resourceCulture);
            }
        }
        
        /// <summary>
        ///   運行 {0} 次 的類似當地語系化字串。
        /// </summary>
        public static string Group_Record_RunCount {
            get {
                return ResourceManager.GetString("Group_Record_RunCount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   標籤數 {0} 的類似當地語系化字串。
        /// </summary>
        public static string Group_Record_TagCount {
            get {
                return ResourceManager.GetString("Group_Record_TagCount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   經過時間 {0:0,0} ms 的類似當地語系化字串。
        /// </summary>
        public static string Group_Record_TimeAvgCount {
            get {
                return ResourceManager.GetString("Group_Record_TimeAvgCount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   設定 的類似當地語系化字串。
        /// </summary>
        public static string Group_Setting {
            get {
                return ResourceManager.GetString("Group_Setting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   調整 的類似當地語系化字串。
        /// </summary>
        public static string Group_Setting_Adjust {
            get {
                return ResourceManager.GetString("Group_Setting_Adjust", resourceCulture);
            }
        }
        
        /// <summary>
        ///   頻率 的類似當地語系化字串。
        /// </summary>
        public static string Group_Setting_Adjust_Frequency {
            get {
                return ResourceManager.GetString("Group_Setting_Adjust_Frequency", resourceCulture);
            }
        }
        
        /// <summary>
        ///   區域 的類似當地語系化字串。
        /// </summary>
        public static string Group_Setting_Area {
            get {
                return ResourceManager.GetString("Group_Setting_Area", resourceCulture);
            }
        }
        
        /// <summary>
        ///   基頻 的類似當地語系化字串。
        /// </summary>
        public static string Group_Setting_Baseband {
            get {
                return ResourceManager.GetString("Group_Setting_Baseband", resourceCulture);
            }
        }
        
        /// <summary>
        ///   方式 的類似當地語系化字串。
        /// </summary>
        public static string Group_Setting_Baseband_Mode {
            get {
                return ResourceManager.GetString("Group_Setting_Baseband_Mode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   連續 的類似當地語系化字串。
        /// </summary>
        public static string Group_Setting_Baseband_Mode_Carry {
            get {
                return ResourceManager.GetString("Group_Setting_Baseband_Mode_Carry", resourceCulture);
            }
        }
        
        /// <summary>
        ///   接收 的類似當地語系化字串。
        /// </summary>
        public static string Group_Setting_Baseband_Mode_RX {
            get {
                return ResourceManager.GetString("Group_Setting_Baseband_Mode_RX", resourceCulture);
            }
        }
        
        /// <summary>
        ///   鮑率 的類似當地語系化字串。
        /// </summary>
        public static string Group_Setting_BaudRate {
            get {
                return ResourceManager.GetString("Group_Setting_BaudRate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   測量 的類似當地語系化字串。
        /// </summary>
        public static string Group_Setting_Measure {
            get {
                return ResourceManager.GetString("Group_Setting_Measure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   頻率 的類似當地語系化字串。
        /// </summary>
        public static string Group_Setting_Measure_Frequency {
            get {
                return ResourceManager.GetString("Group_Setting_Measure_Frequency", resourceCulture);
            }
        }
        
        /// <summary>
        ///   輸出 的類似當地語系化字串。
        /// </summary>
        public static string Group_Setting_Measure_Input {
            get {
                return ResourceManager.GetString("Group_Setting_Measure_Input", resourceCulture);
            }
        }
        
        /// <summary>
        ///   功率 的類似當地語系化字串。
        /// </summary>
        public static string Group_Setting_Power {
            get {
                return ResourceManager.GetString("Group_Setting_Power", resourceCulture);
            }
        }
        
        /// <summary>
        ///   法規 的類似當地語系化字串。
        /// </summary>
        public static string Group_Setting_Regulation {
            get {
                return ResourceManager.GetString("Group_Setting_Regulation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   重置 的類似當地語系化字串。
        /// </summary>
        public static string Group_Setting_Reset {
            get {
                return ResourceManager.GetString("Group_Setting_Reset", resourceCulture);
            }
        }
        
        /// <summary>
        ///   執行 的類似當地語系化字串。
        /// </summary>
        public static string Group_Setting_Run {
            get {
                return ResourceManager.GetString("Group_Setting_Run", resourceCulture);
            }
        }
        
        /// <summary>
        ///   設定 的類似當地語系化字串。
        /// </summary>
        public static string Group_Setting_Set {
            get {
                return ResourceManager.GetString("Group_Setting_Set", resourceCulture);
            }
        }
        
        /// <summary>
        ///   設定 的類似當地語系化字串。
        /// </summary>
        public static string Group_Setting_TagTest {
            get {
                return ResourceManager.GetString("Group_Setting_TagTest", resourceCulture);
            }
        }
        
        /// <summary>
        ///   狀態 的類似當地語系化字串。
        /// </summary>
        public static string Group_Status {
            get {
                return ResourceManager.GetString("Group_Status", resourceCulture);
            }
        }
        
        /// <summary>
        ///   區域 的類似當地語系化字串。
        /// </summary>
        public static string Group_Status_Area {
            get {
                return ResourceManager.GetString("Group_Status_Area", resourceCulture);
            }
        }
        
        /// <summary>
        ///   頻率 的類似當地語系化字串。
        /// </summary>
        public static string Group_Status_Frequency {
            get {
                return ResourceManager.GetString("Group_Status_Frequency", resourceCulture);
            }
        }
        
        /// <summary>
        ///   偏移 的類似當地語系化字串。
        /// </summary>
        public static string Group_Status_Offset {
            get {
                return ResourceManager.GetString("Group_Status_Offset", resourceCulture);
            }
        }
        
        /// <summary>
        ///   功率 的類似當地語系化字串。
        /// </summary>
        public static string Group_Status_Power {
            get {
                return ResourceManager.GetString("Group_Status_Power", resourceCulture);
            }
        }
        
        /// <summary>
        ///   更新 的類似當地語系化字串。
        /// </summary>
        public static string Group_Status_Update {
            get {
                return ResourceManager.GetString("Group_Status_Update", resourceCulture);
            }
        }
        
        /// <summary>
        ///   標籤 的類似當地語系化字串。
        /// </summary>
        public static string Group_TagWindow {
            get {
                return ResourceManager.GetString("Group_TagWindow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   清除 的類似當地語系化字串。
        /// </summary>
        public static string Group_TagWindow_Get {
            get {
                return ResourceManager.GetString("Group_TagWindow_Get", resourceCulture);
            }
        }
        
        /// <summary>
        ///   執行 的類似當地語系化字串。
        /// </summary>
        public static string Group_TagWindow_Run {
            get {
                return ResourceManager.GetString("Group_TagWindow_Run", resourceCulture);
            }
        }
        
        /// <summary>
        ///   UR/U控制 的類似當地語系化字串。
        /// </summary>
        public static string Group_U {
            get {
                return ResourceManager.GetString("Group_U", resourceCulture);
            }
        }
        
        /// <summary>
        ///   UR/U與SlotQ控制 的類似當地語系化字串。
        /// </summary>
        public static string Group_U_SlotQ {
            get {
                return ResourceManager.GetString("Group_U_SlotQ", resourceCulture);
            }
        }
        
        /// <summary>
        ///   UR/U與SlotQ 的類似當地語系化字串。
        /// </summary>
        public static string Group_U_SlotQ1 {
            get {
                return ResourceManager.GetString("Group_U_SlotQ1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   EPC貼紙 的類似當地語系化字串。
        /// </summary>
        public static string GroupEPC {
            get {
                return ResourceManager.GetString("GroupEPC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   EPC貼紙 的類似當地語系化字串。
        /// </summary>
        public static string GroupEPCReadEPC {
            get {
                return ResourceManager.GetString("GroupEPCReadEPC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   TID貼紙 的類似當地語系化字串。
        /// </summary>
        public static string GroupEPCReadTID {
            get {
                return ResourceManager.GetString("GroupEPCReadTID", resourceCulture);
            }
        }
        
        /// <summary>
        ///   開啟 的類似當地語系化字串。
        /// </summary>
        public static string Lock_00Description {
            get {
                return ResourceManager.GetString("Lock_00Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Open 的類似當地語系化字串。
        /// </summary>
        public static string Lock_00Description_ {
            get {
                return ResourceManager.GetString("Lock_00Description_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   解鎖 的類似當地語系化字串。
        /// </summary>
        public static string Lock_01Description {
            get {
                return ResourceManager.GetString("Lock_01Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Unlock 的類似當地語系化字串。
        /// </summary>
        public static string Lock_01Description_ {
            get {
                return ResourceManager.GetString("Lock_01Description_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   鎖定 的類似當地語系化字串。
        /// </summary>
        public static string Lock_10Description {
            get {
                return ResourceManager.GetString("Lock_10Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Lock 的類似當地語系化字串。
        /// </summary>
        public static string Lock_10Description_ {
            get {
                return ResourceManager.GetString("Lock_10Description_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   永久鎖定 的類似當地語系化字串。
        /// </summary>
        public static string Lock_11Description {
            get {
                return ResourceManager.GetString("Lock_11Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Permanent Lock 的類似當地語系化字串。
        /// </summary>
        public static string Lock_11Description_ {
            get {
                return ResourceManager.GetString("Lock_11Description_", resourceCulture);
            }
        }
    }
}
