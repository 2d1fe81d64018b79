using System.ComponentModel;

namespace RFID.Service.Module
{
	/// <summary>
	/// Frequency regulations; each <see cref="DescriptionAttribute"/> is the payload sent after "N5,".
	/// </summary>
	public enum Regulation
	{
		[Description("01")]
		US,
		[Description("02")]
		TW,
		[Description("03")]
		CN,
		[Description("04")]
		CN2,
		[Description("05")]
		EU,
		[Description("06")]
		JP,
		[Description("07")]
		KR,
		[Description("08")]
		VN
	}
}
