using SAL.BlueConnect.API.Devices.Config;


namespace SAL.BlueConnect.API.Devices.Info
{
    /// <summary>
    /// Byte-sized customer values starting at 0.
    /// </summary>
    public enum CustomerID : byte
    {
        Torvitec_Belretix = 0,

        Midazo = 1,

        Cymero = 2,

        Cynetec = 3,

        Welmetra_Velrarel = 4,
    }

    /// <summary>
    /// The numbers are not contiguous: 0x00 to 0x03, then 0x0A, 0x14 and 0x1E.
    /// </summary>
    public enum Product
    {
        /// <summary>
        /// The TelnoTra Hermes Device
        /// </summary>
        WELTARIO_BLE = 0x00,

        /// <summary>
        /// This product type number have been used in production, therefore we run out of types.
        /// </summary>
        SUPRAMATIC_4 = 0x01,

        SUPRAMATIC_4_2 = 0x02,

        ROLLMATIC_2 = 0x03,

        ST_560 = 0x0A,

        ST_560_DOCK_LEVELLER = 0x14,

        ST_545 = 0x1E,

        /// <summary>
        /// Products the app's channel defaults know; the library reports none of them itself
        /// (a SilentDrive 2 it reports under ROLLMATIC_2, see DeviceClassConstants.SILENTDRIVE_2).
        /// </summary>
        SILENTDRIVE_2 = 0x04,

        Nienhoff_3_0 = 0x28,

        Nienhoff_4_0 = 0x29,

        Nienhoff_5_0 = 0x2A,

        HCE07635_0_0 = 0x2B,

        SKI_SKS_OPENER = 0x2C,
    }
}
