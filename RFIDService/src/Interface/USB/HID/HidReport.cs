using System;

namespace RFID.Service.Interface.USB.HID
{
	/// <summary>
	/// One output report: the report ID followed by its data, padded to the report size.
	/// </summary>
	public class HidReport
	{
		private readonly int ReportSize;

		public HidReport(int reportSize)
		{
			this.ReportSize = reportSize;
		}

		/// <summary>
		/// ID written in the report's first byte.
		/// </summary>
		public byte ReportId { get; set; }

		/// <summary>
		/// Data written after the report ID.
		/// </summary>
		public byte[] Data { get; set; }

		/// <summary>
		/// A zero-filled buffer of the given size.
		/// </summary>
		public static byte[] CreateBuffer(int size)
		{
			return new byte[size];
		}

		/// <summary>
		/// The report as sent: ID, then data, cut or zero-padded to the report size.
		/// </summary>
		public byte[] GetBytes()
		{
			byte[] bytes = CreateBuffer(this.ReportSize);
			bytes[0] = this.ReportId;
			if (this.Data != null)
				Array.Copy(this.Data, 0, bytes, 1, Math.Min(this.Data.Length, bytes.Length - 1));
			return bytes;
		}
	}
}
