namespace RFID.Service.Module
{
	/// <summary>
	/// Reader module models, as told by the module code in the version reply.
	/// </summary>
	public enum Version
	{
		M516,
		M372_1V1_1V2_Lite,
		M372_1V1_1V2_UF4,
		M372,
		M372_HS2,
		M372_MP,
		EM120,
		EM120_UI,
		EM120_UI_UF4,
		T860,
		UM520,
		UM520_SX2,
		UM520_Keystone,
		OA2_1SX2,
		OA2_MP32,
		SX2_E960,
		SX2_ESP32,
		M504_E710,
		M505_E710,
		M608_E710,
		A600_E710,
		A501_E710,
		/// <summary>An unknown module code.</summary>
		ALL
	}
}
