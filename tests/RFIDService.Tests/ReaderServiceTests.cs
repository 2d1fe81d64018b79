/*
 * Checks the frames the reader service builds by turning each byte array into text and comparing
 * it with the expected "\n...\r" string, and checks that out-of-range or non-hex arguments throw.
 * Several builds run on one service within a test, so a frame that carried over earlier content
 * would fail the next comparison. It also covers the enum setting payloads and the binary AA frame
 * with its CRC8 byte.
 */
using System;
using System.Linq;
using RFID.Service.Module;
using Xunit;

namespace RFID.Service.Tests
{
	/// <summary>
	/// Frames the reader service builds ("\n" + ASCII body + "\r") and its range checks.
	/// </summary>
	public class ReaderServiceTests
	{
		/// <summary>
		/// xUnit creates a new test class instance for each test, so no test sees another test's
		/// service.
		/// </summary>
		private readonly ReaderService Service = new ReaderService();

		private static string Text(byte[] frame) => Format.BytesToString(frame);

		[Fact]
		public void BuildersFrameTheirBodyInLfAndCr()
		{
			// TID takes no arguments and always reads bank 2, address 0, length 4.
			Assert.Equal("\nR2,0,4\r", Text(Service.TID()));
			Assert.Equal("\nW1,2,2,ABCD0123\r", Text(Service.Command_W("1", "2", "2", "ABCD0123")));
			// The second value is padded to three digits, so "1" is sent as "001".
			Assert.Equal("\nL3FF,001\r", Text(Service.Command_L("3FF", "1")));
			Assert.Equal("\nT1,20,9,ABC\r", Text(Service.Command_T("1", "20", "9", "ABC")));
			Assert.Equal("\nU\r", Text(Service.Command_U()));
			// A null suffix gives the same frame as the overload with no argument.
			Assert.Equal("\nU\r", Text(Service.Command_U(null)));
			Assert.Equal("\nUA\r", Text(Service.Command_U("A")));
			// A null first argument leaves the field before the comma empty.
			Assert.Equal("\nU,R2,0,6\r", Text(Service.Command_UR(null, "2", "0", "6")));
			Assert.Equal("\nU5,R2,0,6\r", Text(Service.Command_UR("5", "2", "0", "6")));
			Assert.Equal("\nQ,R1,2,6\r", Text(Service.Command_QR("1", "2", "6")));
			// The shared builder starts empty again after each frame.
			Assert.Equal("\nV\r", Text(Service.Command_V()));
		}

		/// <summary>
		/// Each row breaks one limit while the other values stay valid, so the throw comes from
		/// that limit in all three builders.
		/// </summary>
		[Theory]
		[InlineData("4", "0", "1")]      // bank above 3
		[InlineData("1", "4000", "1")]   // address above 0x3FFF
		[InlineData("1", "0", "0")]      // length below 1
		[InlineData("1", "0", "21")]     // length above 0x20
		public void ReadRejectsValuesOutOfRange(string bank, string address, string length)
		{
			Assert.Throws<IndexOutOfRangeException>(() => Service.Command_R(bank, address, length));
			Assert.Throws<IndexOutOfRangeException>(() => Service.Command_QR(bank, address, length));
			Assert.Throws<IndexOutOfRangeException>(() => Service.Command_UR(null, bank, address, length));
		}

		[Fact]
		public void OtherRangeChecksThrow()
		{
			// Write: 4 data digits per word.
			var e = Assert.Throws<IndexOutOfRangeException>(() => Service.Command_W("1", "2", "2", "ABCD"));
			// Two words need 8 digits, so "ABCD" is 4 short.
			Assert.Contains("fill 4 char", e.Message);
			// One word needs 4 digits, so "ABCD0" has 1 too many.
			e = Assert.Throws<IndexOutOfRangeException>(() => Service.Command_W("1", "2", "1", "ABCD0"));
			Assert.Contains("remove 1 char", e.Message);
			// 0x3FF passes but 0x400 fails, for either argument.
			Assert.Throws<IndexOutOfRangeException>(() => Service.Command_L("400", "0"));
			Assert.Throws<IndexOutOfRangeException>(() => Service.Command_L("0", "400"));
			Assert.Throws<IndexOutOfRangeException>(() => Service.Command_U("B"));
			// Bit length must fit the data digits: 3 digits allow 9..12 bits.
			Assert.Throws<IndexOutOfRangeException>(() => Service.Command_T("1", "20", "D", "ABC"));
			// An empty second value is refused.
			Assert.Throws<IndexOutOfRangeException>(() => Service.Command_T("1", "", "9", "ABC"));
			Assert.Throws<IndexOutOfRangeException>(() => Service.Command_T("1", "20", "61", "ABC"));
			// Values that are not hex fail in the conversion before any range check.
			Assert.Throws<FormatException>(() => Service.Command_R("G", "0", "1"));
		}

		[Fact]
		public void TagSettingAndEmFramesCarryTheirValues()
		{
			Assert.Equal("\nK12345678,1\r", Text(Service.Command_K("12345678", "1")));
			Assert.Equal("\nP12345678\r", Text(Service.Command_P("12345678")));
			Assert.Equal("\nhello\r", Text(Service.Custom("hello")));
			// The hex value is padded to two upper-case digits, so "a" becomes "0A".
			Assert.Equal("\nN1,0A\r", Text(Service.SetPower("a")));
			Assert.Equal("\nI6008903\r", Text(Service.SetFrequency("3")));
			Assert.Equal("\nN7,77\r", Text(Service.SetGPIOConfiguration("77")));
			Assert.Equal("\nN9,05\r", Text(Service.SetGPIOPins("5")));
			Assert.Equal("\nY1,1,E00A\r", Text(Service.EM_Flash("a")));
			Assert.Equal("\nR3,100,1\r", Text(Service.EM_GetLowBattAlarmandTemp()));
			// Passwords above 32 bits and recommissioning above 7 are refused.
			Assert.Throws<IndexOutOfRangeException>(() => Service.Command_P("100000000"));
			Assert.Throws<IndexOutOfRangeException>(() => Service.Command_K("0", "8"));
		}

		[Fact]
		public void SettingsSendTheDescriptionPayload()
		{
			// Each setting frame carries its member's payload: TW sends "02" and 115200 baud sends
			// "06".
			Assert.Equal("\nN5,02\r", Text(Service.SetRegulation(Regulation.TW)));
			Assert.Equal("\nNA,06\r", Text(Service.SetBaudRate(BaudRate.BR115200)));
			// Every member carries a payload.
			Assert.All(Enum.GetValues(typeof(Regulation)).Cast<Regulation>(), r => Assert.NotNull(Service.SetRegulation(r)));
			Assert.All(Enum.GetValues(typeof(BaudRate)).Cast<BaudRate>(), b => Assert.NotNull(Service.SetBaudRate(b)));
			// A cast number that names no member gives null.
			Assert.Null(Service.SetRegulation((Regulation)99));
			Assert.Null(Service.SetBaudRate((BaudRate)99));
		}

		[Fact]
		public void AAFrameCarriesLengthAndCrc8()
		{
			byte[] frame = Service.Command_AA("1", "2", "3", "4");
			// 0xAA, then 0x06 for the six bytes that follow, then the four values, with the third
			// taking two bytes (0x00, 0x03).
			Assert.Equal(new byte[] { 0xAA, 0x06, 0x01, 0x02, 0x00, 0x03, 0x04 }, frame.Take(7).ToArray());
			// The CRC covers the length byte and the five data bytes, but not the leading 0xAA.
			Assert.Equal(Format.CRC8(frame.Skip(1).Take(6).ToArray()), frame[7]);
			Assert.Equal(8, frame.Length);
		}
	}
}
