namespace RFID.Service
{
	/// <summary>
	/// Status a link reports with each received line or error.
	/// </summary>
	public enum ReadStatus
	{
		/// <summary>A complete line was received.</summary>
		Success,
		/// <summary>Sending or receiving failed; the link is lost.</summary>
		WaitFail,
		/// <summary>Writing to the device failed.</summary>
		WriteError,
		/// <summary>The device is no longer connected.</summary>
		NotConnected,
		/// <summary>A reply the link does not deliver (an AA frame over USB); only the wait ends.</summary>
		Deprecated,
		/// <summary>The name the program tests for a good line: the same value as <see cref="Success"/>.</summary>
		OK = Success,
		/// <summary>The name the program tests for "end the wait only": the same value as <see cref="Deprecated"/>.</summary>
		OTHER = Deprecated
	}
}
