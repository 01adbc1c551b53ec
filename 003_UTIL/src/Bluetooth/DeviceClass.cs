namespace UTIL.Bluetooth
{
	/// <summary>
	/// All known device classes of Telnotra products
	/// </summary>
	public enum DeviceClass : ushort
	{
        // WELTARIO
        WELTARIO_BLE = 0x101,
        /// <summary>
        /// The high byte is the product class and the low byte the ID from DeviceClassConstants:
        /// WELTARIO_BLE_2 0x102 is class 0x01, ID 0x02.
        /// </summary>
        WELTARIO_BLE_2 = 0x102,
        // Supramatic 4
        SUPRAMATIC_4 = 0x201,
        SUPRAMATIC_4_V2 = 0x202,
        // Schachtsteuerungen
        ROLLMATIC_2 = 0x211,
        SILENTDRIVE_2 = 0x221,
        // ST 560
        ST560 = 0x301,
        ST560_2 = 0x302,
        ST560_DOCK_LEVELLER = 0x311,
        // ST 545
        ST545 = 0x321,
        // unknown
        UNBEKANNT = 0x322
    }
}
