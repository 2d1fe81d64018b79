using System.ComponentModel;

namespace RFID.Service.Module
{
	/// <summary>
	/// Serial baud rates; each <see cref="DescriptionAttribute"/> is the payload sent after "NA,".
	/// </summary>
	public enum BaudRate
	{
		[Description("00")]
		BR4800,
		[Description("01")]
		BR9600,
		[Description("02")]
		BR14400,
		[Description("03")]
		BR19200,
		[Description("04")]
		BR38400,
		[Description("05")]
		BR57600,
		[Description("06")]
		BR115200,
		[Description("07")]
		BR230400
	}
}
