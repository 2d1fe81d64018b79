namespace RFID.Service.Interface.USB.HID
{
	/// <summary>
	/// Report lengths of a HID device, in bytes including the report ID.
	/// </summary>
	public class HidDeviceCapabilities
	{
		internal HidDeviceCapabilities(NativeMethods.HIDP_CAPS capabilities)
		{
			this.InputReportByteLength = capabilities.InputReportByteLength;
			this.OutputReportByteLength = capabilities.OutputReportByteLength;
		}

		public short InputReportByteLength { get; private set; }

		public short OutputReportByteLength { get; private set; }
	}
}
