namespace RFID.Service.Interface.USB.HID
{
	/// <summary>
	/// Sharing flags passed to CreateFile (FILE_SHARE_READ, FILE_SHARE_WRITE).
	/// </summary>
	[System.Flags]
	public enum ShareMode
	{
		Exclusive = 0,
		ShareRead = 1,
		ShareWrite = 2
	}
}
