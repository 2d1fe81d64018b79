namespace RFID.Service.Interface.USB.HID
{
	/// <summary>
	/// Vendor and product IDs of a HID device.
	/// </summary>
	public class HidDeviceAttributes
	{
		internal HidDeviceAttributes(NativeMethods.HIDD_ATTRIBUTES attributes)
		{
			this.VendorId = attributes.VendorID;
			this.ProductId = attributes.ProductID;
			this.VendorHexId = "0x" + attributes.VendorID.ToString("X4");
			this.ProductHexId = "0x" + attributes.ProductID.ToString("X4");
		}

		public int VendorId { get; private set; }

		public int ProductId { get; private set; }

		public string VendorHexId { get; private set; }

		public string ProductHexId { get; private set; }
	}
}
