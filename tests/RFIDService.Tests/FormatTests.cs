using System;
using System.Linq;
using System.Text;
using Xunit;

namespace RFID.Service.Tests
{
	public class FormatTests
	{
		[Fact]
		public void HexRoundTrips()
		{
			byte[] bytes = { 0x00, 0x0A, 0x7F, 0xFF };
			Assert.Equal("000A7FFF", Format.BytesToHexString(bytes));
			Assert.Equal(bytes, Format.HexStringToBytes("000a7fff"));
			Assert.Equal("0A", Format.ByteToHexString(10));
			Assert.Equal(0x3000, Format.HexStringToInt("3000"));
			Assert.Throws<FormatException>(() => Format.HexStringToBytes("ZZ"));
		}

		[Fact]
		public void TextConversionsKeepOneCharPerByte()
		{
			byte[] bytes = Format.StringToBytes("\nN7\r\n");
			Assert.Equal(new byte[] { 0x0A, 0x4E, 0x37, 0x0D, 0x0A }, bytes);
			Assert.Equal("\nN7\r\n", Format.BytesToString(bytes));
			Assert.Equal(7, int.Parse(Format.ByteToString(bytes[2])));
			// A missing reply (Receive timed out) still logs.
			Assert.Equal(string.Empty, Format.BytesToString(null));
			Assert.Null(Format.StringToBytes(null));
		}

		[Fact]
		public void MakesUpZeroPadsOnTheLeftOnly()
		{
			Assert.Equal("000F", Format.MakesUpZero("F", 4));
			Assert.Equal("12345", Format.MakesUpZero("12345", 4));
		}

		[Fact]
		public void LineBreaksAreShownOrRemoved()
		{
			Assert.Equal("<LF>Q3000<CR><LF>", Format.ShowCRLF("\nQ3000\r\n"));
			Assert.Equal("Q3000", Format.RemoveCRLF("\nQ3000\r\n"));
			Assert.Equal("3000AB", Format.RemoveCRLFandTarget("\nQ3000AB\r\n", 'Q'));
			Assert.Equal("", Format.RemoveCRLFandTarget("\nU\r\n", 'U'));
		}

		[Fact]
		public void Crc16OfAGoodEpcReplyLeavesTheGen2Residue()
		{
			// CRC-16/CCITT register: check value of "123456789".
			Assert.Equal(0x29B1, Format.CRC16(Encoding.ASCII.GetBytes("123456789")));

			byte[] pcEpc = Format.HexStringToBytes("3000E2003412B802011512345678");
			ushort sent = (ushort)~Format.CRC16(pcEpc);
			string reply = Format.BytesToHexString(pcEpc) + sent.ToString("X4");
			Assert.Equal(0x1D0F, Format.CRC16(Format.HexStringToBytes(reply)));

			// One changed bit fails the check.
			byte[] bad = Format.HexStringToBytes(reply);
			bad[3] ^= 0x01;
			Assert.NotEqual(0x1D0F, Format.CRC16(bad));
		}

		[Fact]
		public void Crc8IsTheZeroSeededPolynomial07()
		{
			Assert.Equal(0xF4, Format.CRC8(Encoding.ASCII.GetBytes("123456789")));
			Assert.Equal(0x00, Format.CRC8(new byte[0]));
		}
	}
}
