using System;
using System.Collections.Generic;
using System.Linq;

namespace RFID.Service.Interface.USB
{
	class USBDevices : IDisposable
	{
		private readonly System.IntPtr _hDevice = System.IntPtr.Zero;

		private static readonly System.IntPtr _machineHandle = System.IntPtr.Zero;
		private static readonly System.IntPtr _rootDeviceHandle = System.IntPtr.Zero;

		public class DeviceInfo
		{
			public string Path { get; set; }
			public string Description { get; set; }
			public string Manufacturer { get; set; }
			public string ProductName { get; set; }
			public System.Guid ClassGuid { get; set; }
		}

		#region Dispose
		public void Dispose()
		{
			System.GC.SuppressFinalize(this);
		}
		#endregion

		public static IEnumerable<IUSB> Enumerate(System.Guid guid)
		{
			// Only the path and guid come from enumeration; Description stays at its default here.
			// Entries whose detail call failed have no path and can't be opened, so they are left out.
			return EnumerateDevices(guid).Where(x => x.Path != null).Select(x => new IUSB(x.Path, x.ClassGuid, x.Description));
		}

		private static IEnumerable<DeviceInfo> EnumerateDevices(System.Guid guid)
		{
			var devices = new List<DeviceInfo>();
			// DIGCF_DEVICEINTERFACE | DIGCF_PRESENT
			System.IntPtr hDevInfo = NativeMethods.SetupDiGetClassDevs(ref guid, null, System.IntPtr.Zero, 18);
			NativeMethods.SP_DEVICE_INTERFACE_DATA spDid = new NativeMethods.SP_DEVICE_INTERFACE_DATA();
			spDid.cbSize = System.Runtime.InteropServices.Marshal.SizeOf(spDid);

			int memberIndex = 0;
			// Enumeration stops when the index passes the last interface, so memberIndex must grow by one
			// each pass.
			while (NativeMethods.SetupDiEnumDeviceInterfaces(hDevInfo, System.IntPtr.Zero, ref guid, memberIndex, ref spDid))
			{
				int nRequiredSize = 0;
				NativeMethods.SP_DEVICE_INTERFACE_DETAIL_DATA spDidd = new NativeMethods.SP_DEVICE_INTERFACE_DETAIL_DATA();
				// The fixed header size the API expects differs by process bitness: 4 plus one
				// character on 32-bit, 8 on 64-bit; the wrong value makes the detail call fail.
				spDidd.cbSize = System.IntPtr.Size == 4 ? (4 + System.Runtime.InteropServices.Marshal.SystemDefaultCharSize) : 8;

				// First call passes no buffer and only fills nRequiredSize; its failure is
				// expected.
				NativeMethods.SetupDiGetDeviceInterfaceDetailBuffer(hDevInfo, ref spDid, System.IntPtr.Zero, 0, ref nRequiredSize, System.IntPtr.Zero);

				// A failed detail call still adds an entry, with a null path (Enumerate skips it).
				string devicePath = NativeMethods.SetupDiGetDeviceInterfaceDetail(hDevInfo, ref spDid, ref spDidd, nRequiredSize, ref nRequiredSize, System.IntPtr.Zero) ? spDidd.DevicePath : null;

				devices.Add(new DeviceInfo { Path = devicePath, ClassGuid = spDid.InterfaceClassGuid });
				memberIndex++;
			}

			NativeMethods.SetupDiDestroyDeviceInfoList(hDevInfo);
			return devices;
		}

		private static string GetDeviceProperty(System.IntPtr deviceInfoSet, ref NativeMethods.SP_DEVINFO_DATA devinfoData, int property)
		{
			int propertyDataType = 0;
			int requiredSize = 0;
			// Property values longer than 256 bytes are cut off; the unused tail stays zero.
			byte[] propertyValueBuffer = new byte[256];
			NativeMethods.SetupDiGetDeviceRegistryProperty(deviceInfoSet, ref devinfoData, property, ref propertyDataType, propertyValueBuffer, propertyValueBuffer.Length, ref requiredSize);

			// Any byte above 127 is taken as Big5 text; otherwise the buffer is read as UTF-8.
			bool isBig5 = false;
			foreach (byte b in propertyValueBuffer)
			{
				if (b > 127)
				{
					isBig5 = true;
					break;
				}
			}
			string sValue;
			if (isBig5)
				sValue = propertyValueBuffer.ToBig5String();
			else
				sValue = propertyValueBuffer.ToUTF8String();

			return sValue;
		}
	}
}
