/*
 * Declares an empty public class whose constructor does nothing.
 */
using RFID.Service.Interface.USB;

namespace RFID.Service.Interface.USB.HID
{
	public class HidDevices
	{
		public HidDevices()
		{
		}
	}
}
