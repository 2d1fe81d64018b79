namespace RFID.Service.Interface.USB.HID
{
	/// <summary>
	/// Whether a device handle is opened for overlapped (asynchronous) I/O.
	/// </summary>
	public enum DeviceMode
	{
		NonOverlapped = 0,
		Overlapped = 1
	}
}
