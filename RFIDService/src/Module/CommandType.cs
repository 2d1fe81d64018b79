namespace RFID.Service.Module
{
	/// <summary>
	/// How a link treats the reply to the command it sends.
	/// </summary>
	public enum CommandType
	{
		/// <summary>ASCII reply lines ended by "\r\n".</summary>
		Normal,
		/// <summary>Binary AA frame; the reply is kept as a hex string.</summary>
		AA,
		/// <summary>A command typed by the user, sent as it is; its reply is read as ASCII lines.</summary>
		ActualCommand
	}
}
