/*
 * Builds text commands for an RFID reader module as byte arrays, and drives a USB HID device that
 * can carry them. ReaderService methods check their hex text fields, then chain private appenders
 * that add hex text to one shared StringBuilder. Commit or Command_AA then turns that text into
 * bytes and empties the builder, so each public command method has to finish before the next one
 * starts. IUSB opens a HID device as an overlapped stream and splits outgoing bytes into output
 * reports. A background thread reads input reports, joins lines that end in CR LF and raises
 * USBDataReceiveEvent. Receive polls the last line that this thread stored, so the expected order
 * is a Send followed by a Receive.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

using RFID.Service.Interface.COM;
using RFID.Service.Interface.NET;
using RFID.Service.Interface.USB;

using SafeHandles = Microsoft.Win32.SafeHandles;
using RFID.Service.Interface.USB.HID;

using System.Threading;
using System.Threading.Tasks;

namespace RFID.Service
{
    /// <summary>
    /// Only builds frames: every command method returns bytes and sends nothing itself, leaving
    /// transport to the caller through the COM, NET or USB objects it stores.
    /// </summary>
    public class ReaderService
    {
        /// <summary>
        /// These are public, writable text terminators for callers. Commit frames every command
        /// with its own leading '\n' byte and trailing '\r' byte and never reads them.
        /// </summary>
        public static string COMMAND_END = "\r\n";
        public static string COMMANDU_END = "\nU\r\n";
        
        /// <summary>
        /// Holds the hex text of the frame being built, two hex digits per byte. It has to be empty
        /// when a public command method starts, or leftover text becomes the front of the new
        /// frame. Commit, Command_AA and Clear are what empty it.
        /// </summary>
        private readonly StringBuilder DataBuilder;
        
        /// <summary>
        /// These are stored for callers only; no method of this class sends or receives through
        /// them.
        /// </summary>
        private ICOM _ICOM;
        private INET _Net;
        private IUSB _USB;

        /// <summary>
        /// Creates the one builder that all command methods of this instance share and reuse.
        /// </summary>
        public ReaderService()
        {
            if (DataBuilder == null)
                DataBuilder = new StringBuilder();
        }

        /// <summary>
        /// 取得或設定連線COM介面實體
        /// </summary>
        public ICOM COM
        {
            get
            {
                return _ICOM;
            }
            set
            {
                _ICOM = value;
            }
        }

        /// <summary>
        /// 取得或設定連線Net介面實體
        /// </summary>
        public INET NET
        {
            get
            {
                return _Net;
            }
            set
            {
                _Net = value;
            }
        }

        /// <summary>
        /// 取得或設定連線USB介面實體
        /// </summary>
        public IUSB USB
        {
            get
            {
                return _USB;
            }
            set
            {
                _USB = value;
            }
        }

        /// <summary>
        /// 讀取模組韌體版本
        /// </summary>
        /// <returns></returns>
        public byte[] Command_V()
        {
            // The payload is just the letter, so the returned frame carries 'V' between the '\n'
            // and '\r' bytes added by Commit.
            return Command_((byte)'V')
                .Commit();
        }

        /// <summary>
        /// 設定模組至休眠模式
        /// </summary>
        /// <returns></returns>
        public byte[] Command_S()
        {
            return Command_((byte)'S')
                .Commit();
        }

        /// <summary>
        /// 設定模組至Continuous Inventory模式
        /// </summary>
        /// <returns></returns>
        public byte[] Command_Q()
        {
            return Command_((byte)'Q')
                .Commit();
        }

        /// <summary>
        /// 回傳模組讀取TID資訊指令
        /// </summary>
        /// <returns></returns>
        public byte[] TID()
        {
            // Asks for bank 2, address 0, length 4, all given as hex text, so the payload reads
            // "R2,0,4".
            return Command_R("2", "0", "4");
        }

        /// <summary>
        /// 回傳模組讀取EPC資訊指令
        /// </summary>
        /// <param name="paramBank">設定讀取位置，指定為<c>1</c>(讀取EPC資訊)</param>
        /// <param name="paramAddress">設定讀取位置的Address</param>
        /// <param name="paramLength">設定讀取位置的Length</param>
        /// <returns></returns>
        public byte[] Command_R(string paramBank, string paramAddress, string paramLength)
        {
            // Every field is parsed as hex only to check its range. Bank must be 0 to 3, address 0
            // to 0x3FFF and length 1 to 0x20. Example: address "FFFF" parses to 65535 and is
            // refused. A non-hex string throws from Convert before any text is appended.
            if (Convert.ToInt32(paramBank, 16) < 0 || Convert.ToInt32(paramBank, 16) > 3)
                throw new IndexOutOfRangeException("Memory bank value over range: 0 ~ 0x03");

            if (Convert.ToInt32(paramAddress, 16) < 0 || Convert.ToInt32(paramAddress, 16) > 16383)
                throw new IndexOutOfRangeException("Address value over range: 0 ~ 0x3FFF");

            if (Convert.ToInt32(paramLength, 16) < 1 || Convert.ToInt32(paramLength, 16) > 32)
                throw new IndexOutOfRangeException("Length value over range: 1 ~ 0x20");

            // The caller's text is sent as typed, without padding or case change. "2" and "02"
            // both pass the checks, but they put different ASCII characters in the frame.
            return Command_((byte)'R')
                .Bank_(paramBank)
                .Comma_()
                .Address_(paramAddress)
                .Comma_()
                .Length_(paramLength)
                .Commit();
        }

        /// <summary>
        /// 回傳模組寫入EPC資訊指令
        /// </summary>
        /// <param name="paramBank">設定寫入位置，指定為<c>1</c>(寫入EPC資訊)</param>
        /// <param name="paramAddress">設定寫入位置的Address</param>
        /// <param name="paramLength">設定寫入位置的Length</param>
        /// <param name="paramData">設定寫入的Data</param>
        /// <returns></returns>
        public byte[] Command_W(string paramBank, string paramAddress, string paramLength, string paramData)
        {
            if (Convert.ToInt32(paramBank, 16) < 0 || Convert.ToInt32(paramBank, 16) > 3)
                throw new IndexOutOfRangeException("Memory bank value over range: 0 ~ 0x03");

            if (Convert.ToInt32(paramAddress, 16) < 0 || Convert.ToInt32(paramAddress, 16) > 16383)
                throw new IndexOutOfRangeException("Address value over range: 0 ~ 0x3FFF");

            if (Convert.ToInt32(paramLength, 16) < 1 || Convert.ToInt32(paramLength, 16) > 32)
                throw new IndexOutOfRangeException("Length value over range: 1 ~ 0x20");

            // Length counts words and data is hex text, so each word needs exactly four
            // characters.
            var dataLength = paramData.Length;
            var wordLength = Convert.ToInt32(paramLength, 16);

            // Example: length "2" needs 8 data characters. Data "1234" has 4, so the message asks
            // for 4 more. Data "1234567890" has 10, so it asks to remove 2.
            if (wordLength * 4 != dataLength)
            {
                if (wordLength * 4 > dataLength)
                    throw new IndexOutOfRangeException(string.Format(
                        "Length and data field is not match, data field must be fill {0} char.",
                        (wordLength * 4 - dataLength)));
                else
                    throw new IndexOutOfRangeException(string.Format(
                        "Length and data field is not match, data field must be remove {0} char.",
                        (dataLength - wordLength * 4)));
            }
            return Command_((byte)'W')
                .Bank_(paramBank)
                .Comma_()
                .Address_(paramAddress)
                .Comma_()
                .Length_(paramLength)
                .Comma_()
                .Data_(paramData)
                .Commit();
        }

        /// <summary>
        /// 回傳模組KILL TAG指令
        /// </summary>
        /// <param name="password">指定Kill password</param>
        /// <param name="recom">Kill後模組的狀態</param>
        /// <returns></returns>
        public byte[] Command_K(string password, string recom)
        {
            // Parsed as Int64 because 0xFFFFFFFF does not fit a positive Int32. A 16-digit value
            // with the top bit set parses negative and is refused by the first test.
            if (Convert.ToInt64(password, 16) < 0 || Convert.ToInt64(password, 16) > 4294967295)
                throw new IndexOutOfRangeException("Kill password value over range: 0 ~ 0xFFFFFFFF");

            if (Convert.ToInt32(recom, 16) < 0 || Convert.ToInt32(recom, 16) > 7)
                throw new IndexOutOfRangeException("Recommissioning value over range: 0 ~ 0x07");

            // Password_ pads the password to 8 characters and upper-cases it. Recom_ passes the
            // recommissioning value through a width of 1. Both then append it as ASCII hex.
            return Command_((byte)'K')
                .Password_(password)
                .Comma_()
                .Recom_(recom)
                .Commit();
        }

        /// <summary>
        /// 回傳模組Lock指令
        /// </summary>
        /// <param name="mask">指定為<c>3FF</c>，EPC memory bank的Kill, Access, EPC的bits</param>
        /// <param name="action">將設定設為<c>0 & 1</c> locked(accessible) & perma-locked，數值介於 <c>0 ~ 0x3FF</c></param>
        /// <returns></returns>
        public byte[] Command_L(string mask, string action)
        {
            // Mask and action share the range 0 to 0x3FF. Example: "400" parses to 1024 and is
            // refused. Both are padded to 3 characters later, by Mask_ and Action_.
            if (Convert.ToInt32(mask, 16) < 0 || Convert.ToInt32(mask, 16) > 1023)
                throw new IndexOutOfRangeException("Lock mask value over range: 0 ~ 0x3FF");

            if (Convert.ToInt32(action, 16) < 0 || Convert.ToInt32(action, 16) > 1023)
                throw new IndexOutOfRangeException("Lock action value over range: 0 ~ 0x3FF");

            return Command_((byte)'L')
                .Mask_(mask)
                .Comma_()
                .Action_(action)
                .Commit();
        }

        /// <summary>
        /// 回傳模組設置Access password指令
        /// </summary>
        /// <param name="password">設定Access password</param>
        /// <returns></returns>
        public byte[] Command_P(string password)
        {
            if (Convert.ToInt64(password, 16) < 0 || Convert.ToInt64(password, 16) > 4294967295)
                throw new IndexOutOfRangeException("Access password value over range: 0 ~ 0xFFFFFFFF");

            // Uses the same 8-character padding as the Kill command, so "1A" is sent as
            // "0000001A".
            return Command_((byte)'P')
                .Password_(password)
                .Commit();
        }

        /// <summary>
        /// 回傳模組啟動Fast/Synchronous Read模式指令
        /// </summary>
        /// <returns></returns>
        public byte[] Command_U()
        {
            // Same bytes as Command_U(null).
            return Command_((byte)'U').Commit();
        }

        /// <summary>
        /// 回傳模組啟動Fast/Synchronous Read模式指令
        /// </summary>
        /// <param name="q">Fast/Synchronous Read啟動 Slot Q 數值 0 ~ 10，null 則為不設定</param>
        /// <returns></returns>
        public byte[] Command_U(string q)
        {
            // A null q skips both the range check and the Q field. Any non-null value is checked
            // as hex 0 to 0xA and appended as the caller typed it.
            if (q != null)
            {
                if (Convert.ToInt32(q, 16) < 0 || Convert.ToInt32(q, 16) > 10)
                    throw new IndexOutOfRangeException("Slot Q value over range: 0 ~ 0xA");

                return Command_((byte)'U')
                    .Command_(q)
                    .Commit();
            }
            else
                return Command_((byte)'U')
                    .Commit();
        }

        /// <summary>
        /// 回傳模組啟動Fast Read模式指令，並指定讀取模式
        /// </summary>
        /// <param name="q">Fast/Synchronous Read啟動 Slot Q 數值 0 ~ 10，null 則為不設定</param>
        /// <param name="bank">Read: 選擇讀取那個記憶區 TID = 2；EPC = 1；RESERVED= 0；USER = 3，預設值為<c>1</c></param>
        /// <param name="address">Read: 讀取位置的起始點</param>
        /// <param name="length">Read: 讀取的資料長度</param>
        /// <returns></returns>
        public byte[] Command_UR(string q, string bank, string address, string length)
        {
            // The bank, address and length checks here match Command_R. q is appended as given,
            // without a range check.
            if (Convert.ToInt32(bank, 16) < 0 || Convert.ToInt32(bank, 16) > 3)
                throw new IndexOutOfRangeException("Memory bank value over range: 0 ~ 0x03");

            if (Convert.ToInt32(address, 16) < 0 || Convert.ToInt32(address, 16) > 16383)
                throw new IndexOutOfRangeException("Address value over range: 0 ~ 0x3FFF");

            if (Convert.ToInt32(length, 16) < 1 || Convert.ToInt32(length, 16) > 32)
                throw new IndexOutOfRangeException("Length value over range: 1 ~ 0x20");

            // Payload "U" + q + "," + "R" + bank + "," + address + "," + length. The null branch
            // keeps the comma straight after "U", so the read part always begins with ",R".
            if (q != null)
                return Command_((byte)'U')
                    .Command_(q)
                    .Comma_()
                    .Command_((byte)'R')
                    .Bank_(bank)
                    .Comma_()
                    .Address_(address)
                    .Comma_()
                    .Length_(length)
                    .Commit();
            else
                return Command_((byte)'U')
                    .Comma_()
                    .Command_((byte)'R')
                    .Bank_(bank)
                    .Comma_()
                    .Address_(address)
                    .Comma_()
                    .Length_(length)
                    .Commit();
        }

        /// <summary>
        /// 回傳模組啟動Continuous Inventory模式指令，並指定讀取模式
        /// </summary>
        /// <param name="bank">Read: 選擇讀取那個記憶區 TID = 2；EPC = 1；RESERVED= 0；USER = 3，預設值為<c>1</c></param>
        /// <param name="address">Read: 讀取位置的起始點</param>
        /// <param name="length">Read: 讀取的資料長度</param>
        /// <returns></returns>
        public byte[] Command_QR(string bank, string address, string length)
        {
            // The read fields are checked the same way as in Command_R. The payload is "Q,R"
            // followed by bank, address and length separated by commas.
            if (Convert.ToInt32(bank, 16) < 0 || Convert.ToInt32(bank, 16) > 3)
                throw new IndexOutOfRangeException("Memory bank value over range: 0 ~ 0x03");

            if (Convert.ToInt32(address, 16) < 0 || Convert.ToInt32(address, 16) > 16383)
                throw new IndexOutOfRangeException("Address value over range: 0 ~ 0x3FFF");

            if (Convert.ToInt32(length, 16) < 1 || Convert.ToInt32(length, 16) > 32)
                throw new IndexOutOfRangeException("Length value over range: 1 ~ 0x20");

            return Command_((byte)'Q')
                .Comma_()
                .Command_((byte)'R')
                .Bank_(bank)
                .Comma_()
                .Address_(address)
                .Comma_()
                .Length_(length)
                .Commit();
        }

        /// <summary>
        /// Builds a 'T' frame whose length counts bits rather than words, so data may end part way
        /// through a hex digit. Bank is 0 to 3, address must be non-empty and at most 0x3FFF,
        /// length must be non-empty and 1 to 0x60. The bit length must also agree with how many hex
        /// characters data holds.
        /// </summary>
        public byte[] Command_T(string bank, string address, string length, string data)
        {
            if (Convert.ToInt32(bank, 16) < 0 || Convert.ToInt32(bank, 16) > 3)
                throw new IndexOutOfRangeException("Memory bank value over range: 0 ~ 0x03");

            // The empty test comes first, and because || stops there, an empty field reports this
            // message without reaching the hex parse.
            if (address == string.Empty ||
                (Convert.ToInt32(address, 16) < 0 || Convert.ToInt32(address, 16) > 16383))
                throw new IndexOutOfRangeException("Address value over range: 0 ~ 0x3FFF or empty");

            if (length == string.Empty ||
                (Convert.ToInt32(length, 16) < 1 || Convert.ToInt32(length, 16) > 96))
                throw new IndexOutOfRangeException("Length value over range: 1 ~ 0x60 or empty");

            // Each hex character holds 4 bits, so n characters cover from 4n-3 up to 4n bits.
            // Example: data "ABC" allows 9 to 12 bits. Length "C" (12) passes, while "8" is
            // refused with the range 0x09 ~ 0x0C.
            var dataLength = data.Length;
            var bitLength = Convert.ToInt32(length, 16);
            var maxBitLength = dataLength * 4;
            var minBitLength = dataLength * 4 - 3;

            if (bitLength < minBitLength || bitLength > maxBitLength)
            {
                throw new IndexOutOfRangeException(
                    string.Format("Bit length and data field isn't match, data={0}, the length value range is: 0x{1} ~ 0x{2}",
                    data, minBitLength.ToString("X2"), maxBitLength.ToString("X2")));
            }

            return Command_((byte)'T')
                .Bank_(bank)
                .Comma_()
                .Address_(address)
                .Comma_()
                .Length_(length)
                .Comma_()
                .Data_(data)
                .Commit();
        }

        /// <summary>
        /// 自行透過字串指令回傳模組資訊字串
        /// </summary>
        /// <param name="str">設定字串指令</param>
        /// <returns></returns>
        public byte[] Custom(string str)
        {
            // The string is sent as its ASCII characters between the framing bytes, with no checks
            // at all.
            return Data_(str)
                .Commit();
        }

        /// <summary>
        /// 回傳模組發射功率數值
        /// </summary>
        /// <returns></returns>
        public byte[] ReadPower()
        {
            // Fixed text. Command_(string) turns "N0,00" into the hex text "4E302C3030" before
            // Commit frames it.
            return Command_("N0,00")
                .Commit();
        }

        /// <summary>
        /// 設定模組發射功率數值
        /// </summary>
        /// <param name="value">設定發射功率數值 <c>1B</c>: 26dbm、27dbm，<c>1D</c>: 28dbm，<c>1F</c>: 29dbm</param>
        /// <returns></returns>
        public byte[] SetPower(string value)
        {
            // The value is upper-cased and passed to Format.MakesUpZero with width 2. Example:
            // "1b" becomes "1B", so the payload reads "N1,1B".
            return Command_("N1,")
                .Data_(Format.MakesUpZero(value.ToUpper(), 2))
                .Commit();
        }

        /// <summary>
        /// 回傳模組法規數值
        /// </summary>
        /// <returns></returns>
        public byte[] ReadRegulation()
        {
            return Command_("N4,00")
                .Commit();
        }

        /// <summary>
        /// 設定模組法規數值
        /// </summary>
        /// <param name="value">指定法規型態</param>
        /// <returns></returns>
        public byte[] SetRegulation(Module.Regulation value)
        {
            // The command text comes from the DescriptionAttribute on the enum member, looked up
            // by its name through reflection.
            var type = value.GetType();
            var field = type.GetField(value.ToString());

            // A value that is no named member of the enum, such as a cast integer, has no field.
            // The method then returns null instead of a frame.
            if (field == null) return null;

            var attributes = field.GetCustomAttributes(
                typeof(System.ComponentModel.DescriptionAttribute), true);

            // A member without a Description also gives null, so callers have to check the result
            // before sending it.
            if (attributes != null && attributes.Length != 0)
            {
                return Command_("N5,").Data_(
                    ((System.ComponentModel.DescriptionAttribute)attributes[0]).Description)
                        .Commit();
            }
            return null;
        }

        /// <summary>
        /// 回傳模組頻道編號
        /// </summary>
        /// <returns></returns>
        public byte[] ReadModeandChannel()
        {
            // Fixed text with no fields. The channel read and the offset read differ only in these
            // characters.
            return Command_("I4008702")
                .Commit();
        }

        /// <summary>
        /// 回傳模組頻道Frequency Offset編號
        /// </summary>
        /// <returns></returns>
        public byte[] ReadFrequencyOffset()
        {
            return Command_("I4008903")
                .Commit();
        }

        /// <summary>
        /// 設定模組跳頻頻率Address H
        /// </summary>
        /// <param name="value">頻率數值</param>
        /// <returns></returns>
        public byte[] SetFrequencyAddrH(string value)
        {
            // Only the trailing value changes, upper-cased and given width 2. Address L and the
            // channel setter below use the same pattern with their own prefixes.
            return Command_("I5008A")
                .Data_(Format.MakesUpZero(value.ToUpper(), 2))
                .Commit();
        }

        /// <summary>
        /// 設定模組跳頻頻率Address L
        /// </summary>
        /// <param name="value">頻率數值</param>
        /// <returns></returns>
        public byte[] SetFrequencyAddrL(string value)
        {
            return Command_("I5008B")
                .Data_(Format.MakesUpZero(value.ToUpper(), 2))
                .Commit();
        }

        /// <summary>
        /// 設定模組頻道數值
        /// </summary>
        /// <param name="value">頻道數值</param>
        /// <returns></returns>
        public byte[] SetFrequency(string value)
        {
            return Command_("I60089")
                .Data_(Format.MakesUpZero(value.ToUpper(), 2))
                .Commit();
        }

        /// <summary>
        /// 精準調整EM3080頻率
        /// </summary>
        /// <param name="param">指定指令</param>
        /// <param name="data">指定數值</param>
        /// <returns></returns>
        public byte[] Command_J(string param, string data)
        {
            // param is appended unchanged right after 'J', with no comma, and data follows
            // upper-cased at width 2. Example: param "A" and data "f" give "JA0F", if MakesUpZero
            // pads with leading zeros.
            return Command_((byte)'J')
                .Command_(param)
                .Data_(Format.MakesUpZero(data.ToUpper(), 2))
                .Commit();
        }

        /// <summary>
        /// EM3080閃燈指令
        /// </summary>
        /// <param name="time">秒數</param>
        /// <returns></returns>
        public byte[] EM_Flash(string time)
        {
            // The time value is appended straight after "E0" with width 2, so it becomes the last
            // two characters of the payload.
            return Command_("Y1,1,E0")
                .Data_(Format.MakesUpZero(time.ToUpper(), 2))
                .Commit();
        }

        /// <summary>
        /// EM3080讀取電池電壓
        /// </summary>
        /// <returns></returns>
        public byte[] EM_GetBattVolt()
        {
            return Command_("Y1,2,E10000")
                .Commit();
        }

        /// <summary>
        /// EM3080讀取Status
        /// </summary>
        /// <returns></returns>
        public byte[] EM_GetLowBattAlarmandTemp()
        {
            return Command_("R3,100,1")
                .Commit();
        }

        /// <summary>
        /// 回傳模組讀取編譯指令
        /// </summary>
        /// <returns></returns>
        public byte[] Command_AA(string type, string command, string address, string data)
        {
            // Unlike the text commands, these fields are raw hex digits rather than ASCII, padded
            // to 2, 2, 4 and 2 characters. The body is therefore 10 hex characters, or 5 bytes. No
            // '\n' or '\r' framing is added.
            DataBuilder.Append(Format.MakesUpZero(type, 2))
                .Append(Format.MakesUpZero(command, 2))
                .Append(Format.MakesUpZero(address, 4))
                .Append(Format.MakesUpZero(data, 2));

            // The length byte counts the body bytes plus itself. Example: 10 hex characters give
            // (10 + 2) / 2 = 6. Convert.ToByte throws OverflowException once the result passes
            // 255.
            var length = Convert.ToByte((DataBuilder.Length + 2) / 2);  // (2 Header + 1 Length + datalength) / 2
            DataBuilder.Insert(0, Format.MakesUpZero(Format.ByteToHexString(length), 2));
            // The checksum covers the length byte and the body, and it is computed before the "AA"
            // header is put in front.
            var checksum = Format.CRC8(Format.HexStringToBytes(DataBuilder.ToString()));
            DataBuilder.Append(Format.MakesUpZero(Format.ByteToHexString(checksum), 2));
            // Final layout: AA, length, body, CRC. For the 5-byte body above that makes 8 bytes.
            DataBuilder.Insert(0, "AA");

            string Res = DataBuilder.ToString();
            // Res already holds the text, so emptying the shared builder here readies it for the
            // next command.
            Clear();

            return Format.HexStringToBytes(Res);
        }

        public byte[] Command_AA(string data)
        {
            // Same framing as the four-field overload, but data must already be hex text.
            // Odd-length text loses its last digit in the length division.
            DataBuilder.Append(data);

            var length = Convert.ToByte((DataBuilder.Length + 2) / 2);  // (2 Header + 1 Length + datalength) / 2
            DataBuilder.Insert(0, Format.MakesUpZero(Format.ByteToHexString(length), 2));
            length = Format.CRC8(Format.HexStringToBytes(DataBuilder.ToString()));
            DataBuilder.Append(Format.MakesUpZero(Format.ByteToHexString(length), 2));
            DataBuilder.Insert(0, "AA");

            string Res = DataBuilder.ToString();
            Clear();

            return Format.HexStringToBytes(Res);
        }

        /// <summary>
        /// 設定模組通訊速率
        /// </summary>
        /// <param name="br">指定通訊速率型態</param>
        /// <returns></returns>
        public byte[] SetBaudRate(Module.BaudRate br)
        {
            // Reads the DescriptionAttribute the same way as SetRegulation and returns null for an
            // undefined member or one without a description.
            var type = br.GetType();
            var field = type.GetField(br.ToString());

            if (field == null) return null;

            var attributes = field.GetCustomAttributes(
                typeof(System.ComponentModel.DescriptionAttribute), true);

            if (attributes != null && attributes.Length != 0)
            {
                return Command_("NA,").Data_(
                    ((System.ComponentModel.DescriptionAttribute)attributes[0]).Description)
                        .Commit();
            }
            return null;
        }

        /// <summary>
        /// 回傳模組GPIO Control組態
        /// </summary>
        /// <returns></returns>
        public byte[] GetGPIOConfiguration()
        {
            // The GPIO reads send fixed text, and the setters append an upper-cased value at width
            // 2 after "N7," or "N9,".
            return Command_("N6,00")
                .Commit();
        }

        /// <summary>
        /// 設定模組GPIO Control組態
        /// </summary>
        /// <param name="str">GPIO組態</param>
        /// <returns></returns>
        public byte[] SetGPIOConfiguration(string str)
        {
            return Command_("N7,")
                .Data_(Format.MakesUpZero(str.ToUpper(), 2))
                .Commit();
        }

        /// <summary>
        /// 回傳模組GPIO Configured Pins編號
        /// </summary>
        /// <returns></returns>
        public byte[] GetGPIOPins()
        {
            return Command_("N8,00")
                .Commit();
        }

        /// <summary>
        /// 設定模組GPIO Configured Pins
        /// </summary>
        /// <param name="str">GPIO Pins代碼</param>
        /// <returns></returns>
        public byte[] SetGPIOPins(string str)
        {
            return Command_("N9,")
                .Data_(Format.MakesUpZero(str.ToUpper(), 2))
                .Commit();
        }

        /// <summary>
        /// 將指令加入DataBuilder StringBuilder object
        /// </summary>
        /// <param name="paramCommand">指定指令</param>
        /// <returns></returns>
        private ReaderService Command_(byte paramCommand)
        {
            // Each appender locks the builder around its own append; a whole chained command is
            // not covered by one lock.
            lock (DataBuilder)
            {
                // Adds the command byte as two hex digits, which Commit later turns back into that
                // single byte.
                DataBuilder.Append(
                    Format.MakesUpZero(Format.ByteToHexString(paramCommand), 2)
                    );
            }
            return this;
        }

        /// <summary>
        /// 將指令加入DataBuilder StringBuilder object
        /// </summary>
        /// <param name="paramCommand">指定指令</param>
        /// <returns></returns>
        private ReaderService Command_(byte[] paramCommand)
        {
            lock (DataBuilder)
            {
                // Appends the whole array as hex text, for callers that already hold raw command
                // bytes.
                DataBuilder.Append(Format.BytesToHexString(paramCommand));
            }
            return this;
        }

        private ReaderService Command_(string cmd)
        {
            lock (DataBuilder)
            {
                // BitConverter joins bytes with hyphens, so they are stripped to leave plain digit
                // pairs. ASCII characters map to one byte each; example: "N4,00" becomes
                // "4E342C3030".
                DataBuilder.Append(
                    BitConverter.ToString(
                        Encoding.Default.GetBytes(cmd)).Replace("-", string.Empty)
                    );
            }
            return this;
        }

        /// <summary>
        /// 將Memory Bank指令加入DataBuilder StringBuilder object
        /// </summary>
        /// <param name="bank">指定Memory Bank</param>
        /// <returns></returns>
        private ReaderService Bank_(string bank)
        {
            lock (DataBuilder)
            {
                // Bank_, Address_ and Length_ all append the caller's text as ASCII hex,
                // unchanged. Formatting is left to the caller, and the range checks were done by
                // the public method.
                DataBuilder.Append(
                    BitConverter.ToString(
                        Encoding.Default.GetBytes(bank)).Replace("-", string.Empty)
                    );
            }
            return this;
        }

        /// <summary>
        /// 將Address指令加入DataBuilder StringBuilder object
        /// </summary>
        /// <param name="address">指定Address</param>
        /// <returns></returns>
        private ReaderService Address_(string address)
        {
            lock (DataBuilder)
            {
                DataBuilder.Append(
                    BitConverter.ToString(
                        Encoding.Default.GetBytes(address)).Replace("-", string.Empty)
                    );
            }
            return this;
        }

        /// <summary>
        /// 將Length指令加入DataBuilder StringBuilder object
        /// </summary>
        /// <param name="length">指定Length</param>
        /// <returns></returns>
        private ReaderService Length_(string length)
        {
            lock (DataBuilder)
            {
                DataBuilder.Append(
                    BitConverter.ToString(
                        Encoding.Default.GetBytes(length)).Replace("-", string.Empty)
                    );
            }
            return this;
        }

        /// <summary>
        /// 將Data指令加入DataBuilder StringBuilder object
        /// </summary>
        /// <param name="paramData">指定Data</param>
        /// <returns></returns>
        private ReaderService Data_(byte paramData)
        {
            lock (DataBuilder)
            {
                // Appends the byte as raw hex, without the ASCII conversion that the string
                // overload uses.
                DataBuilder.Append(
                    Format.ByteToHexString(paramData)
                    );
            }
            return this;
        }

        private ReaderService Data_(string data)
        {
            lock (DataBuilder)
            {
                // Used for every free-form field: custom strings, padded values and attribute
                // descriptions all go into the frame as their characters.
                DataBuilder.Append(
                    BitConverter.ToString(
                        Encoding.Default.GetBytes(data)).Replace("-", string.Empty)
                    );
            }
            return this;
        }

        /// <summary>
        /// 將Password指令加入DataBuilder StringBuilder object
        /// </summary>
        /// <param name="pwd">指定Password</param>
        /// <returns></returns>
        private ReaderService Password_(string pwd)
        {
            lock (DataBuilder)
            {
                // Padding happens before encoding, so the frame always gets exactly 8 ASCII
                // characters as long as the input is at most 8 long. Upper-casing keeps "ab" and
                // "AB" identical on the wire.
                DataBuilder.Append(
                    BitConverter.ToString(
                        Encoding.Default.GetBytes(Format.MakesUpZero(pwd, 8).ToUpper()))
                        .Replace("-", string.Empty)
                    );
            }
            return this;
        }

        /// <summary>
        /// 將Recom指令加入DataBuilder StringBuilder object
        /// </summary>
        /// <param name="recom">指定Recom</param>
        /// <returns></returns>
        private ReaderService Recom_(string recom)
        {
            lock (DataBuilder)
            {
                // Width 1 fits the single hex digit 0 to 7 that Command_K allows.
                DataBuilder.Append(
                    BitConverter.ToString(
                        Encoding.Default.GetBytes(Format.MakesUpZero(recom, 1).ToUpper()))
                        .Replace("-", string.Empty)
                    );
            }
            return this;
        }

        /// <summary>
        /// 將Mask指令加入DataBuilder StringBuilder object
        /// </summary>
        /// <param name="mask">指定Mask</param>
        /// <returns></returns>
        private ReaderService Mask_(string mask)
        {
            lock (DataBuilder)
            {
                // Width 3 fits the three hex digits of the 0x3FF maximum. Example: mask "F" is
                // sent as "00F".
                DataBuilder.Append(
                    BitConverter.ToString(
                        Encoding.Default.GetBytes(Format.MakesUpZero(mask, 3).ToUpper()))
                        .Replace("-", string.Empty)
                    );
            }
            return this;
        }

        /// <summary>
        /// 將Action指令加入DataBuilder StringBuilder object
        /// </summary>
        /// <param name="action">指定Action</param>
        /// <returns></returns>
        private ReaderService Action_(string action)
        {
            lock (DataBuilder)
            {
                DataBuilder.Append(
                    BitConverter.ToString(
                        Encoding.Default.GetBytes(Format.MakesUpZero(action, 3).ToUpper()))
                        .Replace("-", string.Empty)
                    );
            }
            return this;
        }

        /// <summary>
        /// 插入逗號符號指令加入DataBuilder StringBuilder object
        /// </summary>
        /// <returns></returns>
        private ReaderService Comma_()
        {
            lock (DataBuilder)
            {
                // A single byte has no separator, so BitConverter already yields "2C" and no
                // hyphen removal is needed.
                DataBuilder.Append(
                    BitConverter.ToString(
                        Encoding.Default.GetBytes(","))
                    );
            }
            return this;
        }

        /// <summary>
        /// 呼叫並回傳模組指令
        /// </summary>
        /// <returns></returns>
        private byte[] Commit()
        {
            // The field is set in the constructor, so this only guards against misuse through
            // reflection or subclass tricks.
            if (DataBuilder == null)
                throw new ArgumentException("DataBuilder argument is null", "DataBuilder");

            var len = Convert.ToByte((DataBuilder.Length + 2) / 2);
            // The '\n' byte goes in front and the '\r' byte at the end of the payload. Example:
            // ReadPower's payload becomes '\n', "N0,00", '\r', which is seven bytes.
            DataBuilder.Insert(0, Format.MakesUpZero(Format.ByteToHexString((byte)'\n'), 2))
                .Append(Format.MakesUpZero(Format.ByteToHexString((byte)'\r'), 2));
            string Res = DataBuilder.ToString();

            // The builder is emptied before conversion, so the next command starts from nothing
            // whatever the conversion does.
            Clear();
            return Format.HexStringToBytes(Res);
        }

        /// <summary>
        /// 清除DataBuilder
        /// </summary>
        private void Clear()
        {
            // Keeps the builder's allocated capacity, which the next command reuses.
            if (DataBuilder != null)
                DataBuilder.Clear();
        }

        /// <summary>
        /// Identifies which connection interface is in use; the program also names each one by an
        /// alias (none: NONE/IDLE, serial: RS232/UART/_COM, network: LAN/ETHERNET).
        /// </summary>
        public enum ConnectType { DEFAULT, COM, USB, NET, NONE = DEFAULT, IDLE = DEFAULT, RS232 = COM, UART = COM, _COM = COM, LAN = NET, ETHERNET = NET }
    }
}

namespace RFID.Service.Interface.USB
{
    public static class Extensions
    {
        /// <summary>
        /// Decodes as UTF-8 and cuts at the first NUL, since fixed-size device buffers are
        /// zero-padded. Example: bytes "AB\0\0" give "AB".
        /// </summary>
        public static string ToUTF8String(this byte[] buffer)
        {
            var result = Encoding.UTF8.GetString(buffer);
            var index = result.IndexOf('\0');
            return index < 0 ? result : result.Remove(index);
        }

        public static string ToUTF16String(this byte[] buffer)
        {
            // Reads two bytes per character, so a NUL character only appears where two zero bytes
            // line up. This matches the wide strings returned by the HidD string calls in IUSB.
            var result = Encoding.Unicode.GetString(buffer);
            var index = result.IndexOf('\0');
            return index < 0 ? result : result.Remove(index);
        }

        public static string ToBig5String(this byte[] buffer)
        {
            // Same cut at the first NUL, but decoded with the BIG5 code page. It throws if that
            // encoding is not available on the platform.
            var result = Encoding.GetEncoding("BIG5").GetString(buffer);
            var index = result.IndexOf('\0');
            return index < 0 ? result : result.Remove(index);
        }
    }

    /// <summary>
    /// Wraps one HID device path. The constructor reads only metadata, through a short-lived
    /// handle. Open creates the overlapped stream and the receive thread, Send writes reports, and
    /// Receive or USBDataReceiveEvent deliver the replies. Close and Dispose release the stream.
    /// </summary>
    public class IUSB : IDisposable
    {
        /// <summary>
        /// The description and the paths below are fixed at construction. The open handle, stream
        /// and thread exist only between Open and Close.
        /// </summary>
        private readonly string IDevicePath;
        private readonly Guid IDeviceGuid;
        private readonly string IDeviceDescription;
        private readonly string IManufacturer = string.Empty;
        private readonly string IProductName;

        private readonly HidDeviceAttributes DeviceAttributes;
        private HidDeviceCapabilities DeviceCapabilities;
        /// <summary>
        /// Prefixed to every output report. It is taken from the first input value capability, or
        /// stays 0 when the device reports none.
        /// </summary>
        private readonly byte ReportId;

        private HidReport HidSendReport;
        /// <summary>
        /// The read buffer shared with the receive thread. It is sized in Open to the input report
        /// length plus one.
        /// </summary>
        private volatile byte[] HidReceiveReport;
        private FileStream HidStream;
        /// <summary>
        /// Keeps the receive loop running. It is cleared by Close, by a failed write and by a
        /// failed read; Send sets it again.
        /// </summary>
        private bool IsReceiveThreadEnable = false;
        private Thread USBReceiveThread = null;
        /// <summary>
        /// Chooses how the receive thread treats incoming reports and how Receive decodes the
        /// stored line. Send sets it for each message, and Receive resets it to Normal.
        /// </summary>
        private Module.CommandType CommandType = Module.CommandType.Normal;
        /// <summary>
        /// The last complete line assembled by the receive thread. Send clears it, and Receive
        /// polls it and clears it again.
        /// </summary>
        private string ReceiveData = string.Empty;

        // Define a cancellation token source.
        private CancellationTokenSource Cts;

        /// <summary>
        /// Queries the device once through a temporary handle. Any failure is wrapped in an
        /// exception that names the path, so an unreadable device never yields an instance.
        /// </summary>
        internal IUSB(string devicePath, Guid guid, string description = null)
        {
            this.IDevicePath = devicePath;
            this.IDeviceGuid = guid;
            this.IDeviceDescription = description;
            try
            {
                // Access 0 asks for neither read nor write, which is enough for the HidD metadata
                // calls below.
                var handle = OpenDeviceIO(IDevicePath, 0);
                // Each string call writes into this 64-byte buffer. The buffer is cleared between
                // the two calls so the product name cannot carry over the tail of the manufacturer
                // string.
                byte[] buffer = new byte[64];

                if (NativeMethods.HidD_GetManufacturerString(handle, buffer, buffer.Length))
                    IManufacturer = buffer.ToUTF16String();

                Array.Clear(buffer, 0, buffer.Length);
                if (NativeMethods.HidD_GetProductString(handle, buffer, buffer.Length))
                    IProductName = buffer.ToUTF16String();

                this.DeviceAttributes = GetDeviceAttributes(handle);
                // A readonly field can be passed by ref only inside the constructor, which is why
                // the report ID is filled in here.
                this.DeviceCapabilities = GetDeviceCapabilities(handle, ref this.ReportId);

                CloseDeviceIO(handle);
            }
            catch (Exception ex)
            {
                throw new Exception("Error querying HID device '" + devicePath + "'.", ex);
            }
        }

        /// <summary>
        /// 用於檢查USB裝置是否開啟連線
        /// </summary>
        public bool IsOpen { get; private set;  } = false;

        /// <summary>
        /// Set by Open. Close disposes it through HidStream rather than directly.
        /// </summary>
        public SafeHandles.SafeFileHandle Handle { get; private set; } = null;

        public HidDeviceCapabilities Capabilities { get { return this.DeviceCapabilities; } }

        /// <summary>
        /// USB裝置的供應商
        /// </summary>
        public string Manufacturer { get { return IManufacturer; } }

        /// <summary>
        /// USB裝置的產品名稱
        /// </summary>
        public string ProductName { get { return IProductName; } }

        /// <summary>
        /// USB裝置的描述說明
        /// </summary>
        public string Description { get { return IDeviceDescription; } }

        /// <summary>
        /// USB裝置的VID
        /// </summary>
        public string VendorId { get { return DeviceAttributes?.VendorHexId; } }

        /// <summary>
        /// USB裝置的PID
        /// </summary>
        public string ProductID { get { return DeviceAttributes?.ProductHexId; } }

        /// <summary>
        /// 列舉本機上的所有USB裝置
        /// </summary>
        /// <returns></returns>
        public static System.Collections.Generic.IEnumerable<IUSB> Enumerate()
        {
            // HidD_GetHidGuid fills in the interface class GUID that all HID devices share.
            // USBDevices.Enumerate uses it to list device paths.
            System.Guid guid = System.Guid.Empty;
            NativeMethods.HidD_GetHidGuid(ref guid);
            return USBDevices.Enumerate(guid);
        }

        /// <summary>
        /// 開啟USB裝置連線
        /// </summary>
        /// <returns></returns>
        public bool Open()
        {
            // A second Open on an open device returns false and changes nothing. That false is the
            // same result as a failed open, so callers cannot tell the two apart by it.
            if (IsOpen) return false;

            try
            {
                // Overlapped mode is needed because the stream below is created as asynchronous,
                // and the receive thread uses ReadAsync on it.
                Handle = OpenDeviceIO(IDevicePath, DeviceMode.Overlapped,
                    0x80000000u | 0x40000000u, // GENERIC_READ | GENERIC_WRITE
                    ShareMode.ShareRead | ShareMode.ShareWrite);

                // CreateFile reports failure as an invalid handle rather than an exception. In
                // that case Open returns false without creating the stream or the thread.
                this.IsOpen = !Handle.IsInvalid;
                if (this.IsOpen)
                {
                    this.HidSendReport = new HidReport(this.DeviceCapabilities.OutputReportByteLength);
                    // The buffer is one byte longer than an input report. The receive thread scans
                    // only the report's bytes after its leading report-ID byte.
                    this.HidReceiveReport = HidReport.CreateBuffer(this.DeviceCapabilities.InputReportByteLength + 1);

                    // Drops a stream left from an earlier Open before the new handle gets its own
                    // stream.
                    if (HidStream != null)
                    {
                        HidStream.Dispose();
                        HidStream = null;
                    }

                    if (HidStream == null)
                    {
                        // The buffer size is set to the input report length, and isAsync is true
                        // to match the overlapped handle opened above.
                        HidStream = new FileStream(Handle, FileAccess.ReadWrite,
                            DeviceCapabilities.InputReportByteLength, true);
                        if (HidStream == null)
                        {
                            IsOpen = false;
                        }
                    }
                    // The flag is set before the thread starts, so the thread's first loop test
                    // passes.
                    IsReceiveThreadEnable = true;
                    USBReceiveThread = new Thread(new ThreadStart(DoUSBReceiveWork)) { IsBackground = true };
                    USBReceiveThread.Start();
                }
            }
            catch (Exception ex)
            {
                // Any failure leaves the object closed and rethrows with the original exception as
                // the inner one.
                IsOpen = false;
                throw new Exception("Error opening HID device.", ex);
            }
            return IsOpen;
        }

        /// <summary>
        /// 關閉USB裝置連線
        /// </summary>
        public void Close()
        {
            // The receive loop exits at its next check. A read that is still pending is cancelled
            // below.
            IsReceiveThreadEnable = false;

            // Request cancellation.
            if (Cts != null && !Cts.Token.IsCancellationRequested)
            {
                Cts.Token.ThrowIfCancellationRequested();
                // Cancels the token passed to the pending ReadAsync, so the receive thread wakes
                // instead of waiting for a report.
                Cts.Cancel();
            }

            // The condition never becomes true, so this waits the full 100 ms. That gives the
            // receive thread time to leave before the stream it reads from is disposed.
            System.Threading.SpinWait.SpinUntil(() => false, 100);
            // Disposing the stream closes the handle it wraps, once, so a later Open does not
            // close a reused handle value when it drops this stream.
            HidStream?.Dispose();
            // Close does not wait for the thread to end or reset the line buffers. A later Open
            // starts a new thread with fresh state.
            IsOpen = false;
        }

        /// <summary>
        /// USB裝置傳送資料
        /// </summary>
        /// <param name="data">byte array資料</param>
        /// <param name="t"></param>
        public void Send(byte[] data, Module.CommandType t = Module.CommandType.Normal)
        {
            // Restarts the receive thread if a write or read error stopped it; without this,
            // replies to this send would never be collected. A thread still waiting on its read
            // goes on once the flag is set again, so no second one is started beside it.
            if (!IsReceiveThreadEnable)
            {
                IsReceiveThreadEnable = true;
                if (USBReceiveThread == null || !USBReceiveThread.IsAlive)
                {
                    USBReceiveThread = new Thread(new ThreadStart(DoUSBReceiveWork)) { IsBackground = true };
                    USBReceiveThread.Start();
                }
            }

            int start = 0;
            do
            {
                // Requires a successful Open, which created HidSendReport and HidStream.
                HidSendReport.ReportId = ReportId;
                // Set per send so the receive thread decides whether to assemble text lines
                // (Normal, ActualCommand) or report AA frames as deprecated.
                CommandType = t;
                // Clears the reply slot, so Receive waits for a line that comes after this send
                // and not an older one.
                ReceiveData = string.Empty;
                // An empty data array still runs the loop once and sends one zero-filled report
                // with the report ID.
                byte[] tmpdata = HidReport.CreateBuffer(this.DeviceCapabilities.OutputReportByteLength - 1);
                Array.Copy(data, start, tmpdata, 0, Math.Min(data.Length - start, tmpdata.Length));
                HidSendReport.Data = tmpdata;
                WriteData(HidSendReport.GetBytes());
                // Advances by the chunk size, the output report length minus its report-ID byte
                // (63 for a 64-byte report). Example: a 100-byte command goes out as two such
                // reports carrying bytes 0..62 and 63..99, the second zero-padded.
                start += tmpdata.Length;
            } while (start < data.Length);
        }

        /// <summary>
        /// USB裝置接收資料
        /// </summary>
        /// <returns></returns>
        public byte[] Receive()
        {
            // Polls about every 4 ms. The counter reaches zero on the 250th pass, so a missing
            // reply gives up after 249 checks, roughly one second.
            int timeout = 250;
            bool timeoutdone = false;
            byte[] result = null;
            do
            {
                timeout--;
                if (timeout == 0)
                {
                    timeoutdone = true;
                    break;
                }

                // The stored line still ends in "\r\n", because the receive thread keeps the
                // terminator.
                if (ReceiveData.Length > 0)
                {
                    // AA replies are treated as hex text. Everything else is converted from the
                    // plain characters of the line.
                    if (CommandType == Module.CommandType.AA)
                        result = Format.HexStringToBytes(ReceiveData);
                    else
                        result = Format.StringToBytes(ReceiveData);

                    // Ends the loop after this pass but keeps timeoutdone false, so the decoded
                    // result is returned.
                    timeout = 0;
                    timeoutdone = false;
                }
                Thread.Sleep(4);
            } while (timeout > 0);

            // Resets both slots whatever the outcome, so the next exchange starts as Normal with
            // no leftover line.
            ReceiveData = string.Empty;
            CommandType = Module.CommandType.Normal;

            if (!timeoutdone)
                return result;
            else
                return null;
        }

        public event USBDataHandler USBDataReceiveEvent;

        /// <summary>
        /// Raised on the receive thread for incoming lines and read failures, and on the sending
        /// thread for write errors. Handlers must allow for both threads.
        /// </summary>
        private void USBDataReceive(ReadStatus status, string data)
        {
            if (USBDataReceiveEvent != null)
            {
                USBDataReceiveArgument e = new USBDataReceiveArgument(status, data);
                USBDataReceiveEvent(this, e);
            }
        }

        public delegate void USBDataHandler(object sender, USBDataReceiveArgument e);

        /// <summary>
        /// Carries one event's status and text. Length is just the text length.
        /// </summary>
        public class USBDataReceiveArgument : EventArgs
        {
            private readonly ReadStatus _status;
            private readonly string _data;
            public USBDataReceiveArgument(ReadStatus status, string data)
            {
                this._status = status;
                this._data = data;
            }

            public int Length
            {
                get
                {
                    return _data.Length;
                }
            }

            public ReadStatus Status
            {
                get
                {
                    return _status;
                }
            }

            public string Data
            {
                get
                {
                    return _data;
                }
            }
        }

        /// <summary>
        /// This method opens an HID-class device interface with the specified access, sharing, and attribute flags
        /// </summary>
        /// <param name="devicePath">Device path</param>
        /// <param name="deviceAccess">Device Access READ/WRITE</param>
        /// <returns>Returns a safe handle for the device</returns>
        private static SafeHandles.SafeFileHandle OpenDeviceIO(string devicePath, uint deviceAccess)
        {
            // Non-overlapped, shared read and write. The constructor uses this for its synchronous
            // metadata queries.
            return OpenDeviceIO(devicePath,
                DeviceMode.NonOverlapped, deviceAccess,
                ShareMode.ShareRead | ShareMode.ShareWrite);
        }

        /// <summary>
        /// This method opens an HID-class device interface with the specified access, sharing, and attribute flags
        /// </summary>
        /// <param name="devicePath">Device path</param>
        /// <param name="deviceMode">Device mode as Overlapped or Not Overlapped</param>
        /// <param name="deviceAccess">Device Access READ/WRITE</param>
        /// <param name="shareMode">The type of share mode as READ/WRITE</param>
        /// <returns>Returns a safe handle for the device</returns>
        private static SafeHandles.SafeFileHandle OpenDeviceIO(string devicePath,
            DeviceMode deviceMode, uint deviceAccess, ShareMode shareMode)
        {
            // Without FILE_FLAG_OVERLAPPED the handle could not serve the asynchronous FileStream
            // that Open creates.
            uint flagsandattributes = 0;
            if (deviceMode == DeviceMode.Overlapped)
                flagsandattributes = 0x40000000u; // FILE_FLAG_OVERLAPPED

            // OPEN_EXISTING only opens a device that is already present and never creates one.
            return NativeMethods.CreateFile(devicePath, deviceAccess, (uint)shareMode,
                IntPtr.Zero, 3u /* OPEN_EXISTING */, flagsandattributes, IntPtr.Zero);
        }

        /// <summary>
        /// Gets HID device attributes such as vendor Id, product id, and version number
        /// </summary>
        /// <param name="hidHandle">The handle for the device</param>
        /// <returns>Returns HID device attributes</returns>
        private static HidDeviceAttributes GetDeviceAttributes(SafeHandles.SafeFileHandle hidHandle)
        {
            NativeMethods.HIDD_ATTRIBUTES attributes;
            attributes = new NativeMethods.HIDD_ATTRIBUTES();
            // HidD_GetAttributes expects the structure's Size field to be filled in by the caller.
            attributes.Size = Marshal.SizeOf(attributes);
            NativeMethods.HidD_GetAttributes(hidHandle, out attributes);

            return new HidDeviceAttributes(attributes);
        }

        /// <summary>
        /// Gets HID device capabilities such as the input and output report byte length and usage id
        /// </summary>
        /// <param name="hidHandle">Handle for the device</param>
        /// <param name="reportId">Unique id of the device to be filled </param>
        /// <returns>Returns HID device capabilities</returns>
        private static HidDeviceCapabilities GetDeviceCapabilities(SafeHandles.SafeFileHandle hidHandle, ref byte reportId)
        {
            NativeMethods.HIDP_CAPS capabilities = new NativeMethods.HIDP_CAPS();
            IntPtr preparsedData = new IntPtr();
            int valueCapsLength = 0;
            // If the preparsed data cannot be read, the capabilities stay zeroed and reportId
            // stays as it was.
            if (NativeMethods.HidD_GetPreparsedData(hidHandle, ref preparsedData))
            {
                NativeMethods.HidP_GetCaps(preparsedData, ref capabilities);
                // The array is sized by how many input value capabilities the device declares. The
                // first one, when present, gives the report ID.
                valueCapsLength = capabilities.NumberInputValueCaps;
                NativeMethods.HIDP_VALUE_CAPS[] valueCaps = new NativeMethods.HIDP_VALUE_CAPS[valueCapsLength];
                NativeMethods.HidP_GetValueCaps(NativeMethods.HIDP_REPORT_TYPE.HIDP_INPUT, valueCaps, ref valueCapsLength, preparsedData);
                if (valueCaps.Length > 0)
                    reportId = valueCaps[0].ReportID;
                // Preparsed data is allocated by HidD_GetPreparsedData and has to be released with
                // this call after use.
                NativeMethods.HidD_FreePreparsedData(preparsedData);
            }
            return new HidDeviceCapabilities(capabilities);
        }

        /// <summary>
        /// Close an existing device by closing the handle
        /// </summary>
        /// <param name="handle">Safe handle for HID device</param>
        private static void CloseDeviceIO(SafeHandles.SafeFileHandle handle)
        {
            // Marking the handle invalid after closing it keeps the SafeHandle from releasing it a
            // second time.
            handle.Close();
            handle.SetHandleAsInvalid();
            handle = null;
        }

        /// <summary>
        /// 透過USB HID介面，傳送資料
        /// </summary>
        /// <param name="data">傳送資料集</param>
        private void WriteData(byte[] data)
        {
            // Pads or cuts the data to exactly one output report, since the stream expects whole
            // reports. Example: a 65-byte input for a 64-byte report loses its last byte.
            byte[] tempdata = HidReport.CreateBuffer(this.DeviceCapabilities.OutputReportByteLength);
            Array.Copy(data, 0, tempdata, 0,
                Math.Min(data.Length, tempdata.Length));

            try
            {
                // The 1 ms pause spaces out the chunks that Send writes back to back.
                HidStream.Write(tempdata, 0, DeviceCapabilities.OutputReportByteLength);
                Thread.Sleep(1);
            }
            catch (Exception)
            {
                // A failed write is not thrown to Send's caller. It stops the receive loop and
                // raises WriteError instead, and the next Send restarts the loop.
                IsReceiveThreadEnable = false;
                if (USBDataReceiveEvent != null)
                    USBDataReceive(ReadStatus.WriteError, "NativeMethods.WriteError");
            }
        }

        /// <summary>
        /// 接收USB裝置資料Threading
        /// </summary>
        private void DoUSBReceiveWork()
        {
            // The buffer is captured once. A later Open creates a new buffer for the thread that
            // Open starts.
            byte[] buffer = HidReceiveReport;

            // Define a cancellation token source.
            Cts = new CancellationTokenSource();

            while (IsReceiveThreadEnable)
            {
                try
                {
                    // serialized and must be sequential!!!
                    Task<int> t = HidStream.ReadAsync(buffer, 0, buffer.Length, Cts.Token);
                    // Polls the read every 5 ms instead of blocking. Close's cancellation or a
                    // device error ends the wait.
                    while (t.IsCompleted == false)
                    {
                        System.Threading.SpinWait.SpinUntil(() => false, 5);
                    }

                    // Result rethrows a faulted or cancelled read as an AggregateException, which
                    // the catch below handles. A zero-byte read just loops again.
                    if (t.Result != 0)
                    {
                        // A typed command (ActualCommand) is answered with text lines, as Normal.
                        if (CommandType == Module.CommandType.Normal || CommandType == Module.CommandType.ActualCommand)
                        {
                            // Lines are only assembled while USBDataReceiveEvent has a handler.
                            // Without one, ReceiveData stays empty and Receive times out.
                            if (USBDataReceiveEvent != null)
                                DoCombine(buffer, 1, buffer.Length - 1);
                        }
                        else if (CommandType == Module.CommandType.AA)
                        {
                            // AA replies are not decoded here. Subscribers get a Deprecated notice
                            // for each report instead.
                            if (USBDataReceiveEvent != null)
                                USBDataReceive(ReadStatus.Deprecated, "NativeMethods.Deprecated");
                        }
                    }
                    // The task has already finished, so this does not block.
                    t.Wait();
                }
                catch (AggregateException ae)
                {
                    // Only writes diagnostics to the console. What happens next depends on whether
                    // Close has already cleared the flag.
                    Console.WriteLine("\nAggregateException thrown with the following inner exceptions:");
                    // Display information about each exception. 
                    foreach (var v in ae.InnerExceptions)
                    {
                        if (v is TaskCanceledException)
                            Console.WriteLine("   TaskCanceledException: Task {0}",
                                ((TaskCanceledException)v).Task.Id);
                        else
                            Console.WriteLine("   Exception: {0}", v.GetType().Name);
                    }
                    Console.WriteLine();
                    // A faulted read (device unplugged) is a lost device, as below; a read
                    // cancelled by Close finds the flag already cleared.
                    if (IsReceiveThreadEnable)
                    {
                        IsReceiveThreadEnable = false;
                        if (USBDataReceiveEvent != null)
                            USBDataReceive(ReadStatus.NotConnected, "NativeMethods.NotConnected");
                    }
                }
                catch (OperationCanceledException)
                {
                    // The loop continues. If Close cleared the flag, the while test then ends the
                    // thread.
                    Console.WriteLine("\nOperationCanceledException...");
                }
                catch (Exception)
                {
                    // Any other failure, such as the stream being disposed, ends the loop and
                    // reports NotConnected.
                    IsReceiveThreadEnable = false;
                    if (USBDataReceiveEvent != null)
                        USBDataReceive(ReadStatus.NotConnected, "NativeMethods.NotConnected");
                }
            }
            // Lets Close and Dispose see that no read is pending on this token any more.
            Cts = null;
        }

        /// <summary>
        /// The partial line and the previous byte persist across reports, so a line split over two
        /// reports is joined.
        /// </summary>
        private readonly StringBuilder _SubRaw = new StringBuilder(256);
        /// <summary>
        /// Zero bytes never update this, so padding between '\r' and '\n' does not break a
        /// terminator. Example: "OK\r" ending one report and "\n" opening the next still emit
        /// "OK\r\n".
        /// </summary>
        private byte _PreviousByte = 0;

        /// <summary>
        /// len is an end index, not a count. Called with 1 and buffer.Length - 1, it scans indices
        /// 1 to Length - 2. For a 64-byte input report in a 65-byte buffer that is indices 1 to 63,
        /// the data after the report-ID byte.
        /// </summary>
        private void DoCombine(byte[] data, int idx, int len)
        {
            string line;
            for (int i = idx; i < len; i++)
            {
                // Zero bytes are report padding and are skipped entirely.
                if (data[i] != 0)
                {
                    // Each byte becomes one char directly, with no text decoding.
                    _SubRaw.Append((char)data[i]);

                    if (data[i] == ('\n'))
                    {
                        // Only a "\r\n" pair closes a line. A lone '\n' stays in the buffer as
                        // part of the current line.
                        if (_PreviousByte == ('\r'))
                        {
                            line = _SubRaw.ToString();
                            USBDataReceive(ReadStatus.Success, line);
                            // Only the most recent line is kept, so if several arrive before
                            // Receive polls, the earlier ones are seen only by event handlers.
                            ReceiveData = line;
                            _SubRaw.Clear();
                        }
                    }
                    _PreviousByte = data[i];
                }
            }
        }

        // This code added to correctly implement the disposable pattern.

        #region IDisposable Support

        private bool disposedValue = false; // 偵測多餘的呼叫

        protected virtual void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls do nothing.
            if (!disposedValue)
            {
                if (disposing)
                {
                    if (Cts != null)
                        Cts.Dispose();

                    // Disposing the stream also closes its handle. The receive thread is not
                    // signalled here, so a running loop meets the disposed stream and reports
                    // NotConnected.
                    if (HidStream != null)
                        HidStream.Dispose();
                }

                disposedValue = true;
            }
        }

        // 加入此程式碼的目的在正確實作可處置的模式。
        public void Dispose()
        {
            // 請勿變更此代碼。請將清除程式碼放入以上 Dispose(bool disposing) 中。
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }

    /// <summary>
    /// HID device data
    /// </summary>
    public class USBDeviceData
    {
        /// <summary>
        /// This constructor creates a new instance of the HID data with an empty data buffer
        /// </summary>
        /// <param name="status">Status of the device</param>
        public USBDeviceData(ReadStatus status)
        {
            // Status-only results get an empty array, so Data is never null from this constructor.
            this.Data = new byte[0];
            this.Status = status;
        }

        /// <summary>
        /// This constructor creates a new instance of the HID data
        /// </summary>
        /// <param name="data">Sequence of bytes received from the device</param>
        /// <param name="status">Status of the device</param>
        public USBDeviceData(byte[] data, ReadStatus status)
        {
            // Stores the given array as it is, without copying it.
            this.Data = data;
            this.Status = status;
        }

        /// <summary>
        /// Sequence of bytes received from the HID device
        /// </summary>
        public byte[] Data { get; private set; }

        /// <summary>
        /// Status corresponding to the last read operation on the HID device
        /// </summary>
        public ReadStatus Status { get; private set; }
    }
}
