/*
 * Constants that describe each product by a class byte and a per-class ID byte, plus lookup tables
 * built from them. IDs repeat across classes (0x01 is a WELTARIO, a Supramatic 4 and an ST560 ID),
 * so an ID identifies a product only together with its class. The keys of NameForDevice follow
 * class times 256 plus ID, which matches the values of the DeviceClass enum.
 */
using System.Collections.Generic;

namespace UTIL.Bluetooth
{
    public static class DeviceClassConstants
    {
		#region -- Class --
        public const byte WELTARIO_CLASS = 0x01;
        public const byte NORM_CLASS = 0x02;
        public const byte INDUSTRIE_CLASS = 0x03;
        /// <summary>
        /// Listed in the same order as NamesForProductClasses, so position 1 pairs NORM_CLASS with
        /// "Wohnungsbau".
        /// </summary>
        public static readonly List<byte> ValidProductClasses = new List<byte> {
            WELTARIO_CLASS,
            NORM_CLASS,
            INDUSTRIE_CLASS
        };
        public static readonly List<string> NamesForProductClasses = new List<string> {
            "WELTARIO",
            "Wohnungsbau",
            "Industrie"
        };
        #endregion

        #region -- ID --
        // WELTARIO
        public const byte WELTARIO_BLE = 0x01;
        public const byte WELTARIO_BLE_2 = 0x02;
        // Supramatic 4
        public const byte SUPRAMATIC_4 = 0x01;
        public const byte SUPRAMATIC_4_2 = 0x02;
        // SilentDrive 2 / Schachtsteuerungen
        //new, backwards comapatible
        public const byte ROLLMATIC_2 = 0x11;
        public const byte SILENTDRIVE_2 = 0x21;
        // ST560
        public const byte ST560 = 0x01;
        public const byte ST560_2 = 0x02;
        public const byte ST560_DOCK_LEVELLER = 0x11;//new, backwards comapatible
        // ST545
        public const byte ST545 = 0x21;
        #endregion

        #region -- Name --
        /// <summary>
        /// Keyed by class and ID combined: INDUSTRIE_CLASS 0x03 and ST560_DOCK_LEVELLER 0x11 give
        /// 0x311. Both ST560 IDs map to the same name, and the indexer throws KeyNotFoundException
        /// for a key that is not listed, such as 0x322.
        /// </summary>
        public static readonly Dictionary<ushort, string> NameForDevice = new Dictionary<ushort, string>
        {
            {0x101, "WELTARIO BLE"},
            {0x102, "WELTARIO BLE_2"},
            {0x201, "Supramatic 4"},
            {0x202, "Supramatic 4 v2"},
            {0x211, "Rollmatic 2"},
            {0x221, "SilentDrive 2"},
            {0x301, "ST560"},
            {0x302, "ST560"},
            {0x311, "Ladebrücke ST560"},
            {0x321, "ST545"},
        };
        #endregion

        #region product IDs
        public static readonly List<byte> Supramatic4ProductIDs = new List<byte>
        {
            SUPRAMATIC_4,
            SUPRAMATIC_4_2
        };
        public static readonly List<byte> ST560ProductIDs = new List<byte>
        {
            ST560,
            ST560_2
        };
        public static readonly List<byte> WELTARIOProductIDs = new List<byte> 
        {
            WELTARIO_BLE,
            WELTARIO_BLE_2
        };
        /// <summary>
        /// Holds every ID listed under NORM_CLASS, a superset of Supramatic4ProductIDs;
        /// IndustryProductIDs does the same for the INDUSTRIE_CLASS IDs.
        /// </summary>
        public static readonly List<byte> NormProductIDs = new List<byte>
        {
            SUPRAMATIC_4,
            SUPRAMATIC_4_2,
            ROLLMATIC_2,
            SILENTDRIVE_2
        };
        public static readonly List<byte> IndustryProductIDs = new List<byte>
        {
            ST560,
            ST560_2,
            ST545,
            ST560_DOCK_LEVELLER
        };
        #endregion
    }
}
