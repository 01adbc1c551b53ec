using System;

namespace SAL.BlueConnect.API.Devices
{
    /// <summary>
    /// Each value carries a 16-bit engine code with the family in the high byte and the model in
    /// the low byte. The static profiles build a new instance on every access. Default yields code
    /// 0x0000, which is Engine.NONE. HETBLE yields 0x0001, which is Engine.DEFAULT. GTA4_E yields
    /// 0x0201 (SUPRAMATIC_E), STRG560 yields 0x0101 (WA500_FU) and ROLLMATIC2_E yields 0x0204
    /// (ROLLMATIC_2).
    /// </summary>
    public class EngineType
    {
        /// <summary>
        /// Engine class, stored in the higher byte of the engine code
        /// </summary>
        public enum EngineClass : int
        {
            /// <summary>
            /// WELTARIO devices
            /// </summary>
            WELTARIO = 0x00,
            /// <summary>
            /// Industry/Hall
            /// </summary>
            INDUSTRIE = 0x01,
            /// <summary>
            /// Residential Garages - used for Garage, could also be used for Hall and ground.
            /// This can Differ from Country to Country.
            /// </summary>
            WOHNUNGSBAU = 0x02,
            /// <summary>
            /// Condominium - for sectional garages garages
            /// </summary>
            SAMMELGARAGEN = 0x03
        }
        /// <summary>
        /// Engine code: engine class in the higher byte, engine type in the lower byte
        /// </summary>
        public enum Engine : ushort
        {
            /// <summary>
            /// no engine
            /// </summary>
            NONE = (int)EngineType.EngineClass.WELTARIO << 8,
            /// <summary>
            /// default engine
            /// </summary>
            DEFAULT = ((int)EngineType.EngineClass.WELTARIO << 8) | 0x01,
            /// <summary>
            /// Not used documenting standard industrie engine 1 
            /// </summary>
            NONE_INDUSTRIE = (int)EngineType.EngineClass.INDUSTRIE << 8,
            /// <summary>
            /// Wendeantrieb 500 mit FU
            /// </summary>
            WA500_FU = ((int)EngineType.EngineClass.INDUSTRIE << 8) | 0x01,
            /// <summary>
            /// ITO 500 mit FU
            /// </summary>
            ITO_500_FU = WA500_FU + 1,
            /// <summary>
            /// StA 500 mit FU
            /// </summary>
            STA_500_FU = WA500_FU + 2,
            /// <summary>
            /// WA500 alt
            /// </summary>
            WA_500 = WA500_FU + 3,
            /// <summary>
            /// Direct drive engine Type DD_ENGINE
            /// </summary>
            DD_ENGINE = WA500_FU + 4,
            /// <summary>
            /// Direct drive engine Type S6 XL
            /// </summary>
            DD_S6_ENGINE = WA500_FU + 5,

            /// <summary>
            /// Dock leveller type 560T oeffnen schliessen aus(inkl.maglock+balkenkante)
            /// </summary>
            DOCK_LEVELLER_560_T = ((int)EngineType.EngineClass.INDUSTRIE << 8) | 0x0A,
            /// <summary>
            /// Dock leveller type 560S oeffnen schliessen aus(inkl.maglock)
            /// </summary>
            DOCK_LEVELLER_560_S = DOCK_LEVELLER_560_T + 1,
            /// <summary>
            /// Dock leveller type 560HTLV (WELTARIO) oeffnen schliessen aus(inkl.maglock)
            /// </summary>
            DOCK_LEVELLER_560_HTLV = DOCK_LEVELLER_560_T + 2,
            /// <summary>
            /// Dock leveller type 560 Virtual Frame oeffnen schliessen aus(inkl.maglock)
            /// </summary>
            DOCK_LEVELLER_560_VF = DOCK_LEVELLER_560_T + 3,
            /// <summary>
            /// Dock leveller type 560T Virtual Frame oeffnen schliessen aus(inkl.maglock+balkenkante)
            /// </summary>
            DOCK_LEVELLER_560_VT = DOCK_LEVELLER_560_T + 4,

            /// <summary>
            /// Not used documenting standard wohnungsbau engine 1
            /// </summary>
            NONE_WOHNUNGSBAU = (int)EngineType.EngineClass.WOHNUNGSBAU << 8,
            /// <summary>
            /// Supramatic E drive (GTA4_E)
            /// </summary>
            SUPRAMATIC_E = ((int)EngineType.EngineClass.WOHNUNGSBAU << 8) | 0x01,
            /// <summary>
            /// Supramatic P drive (GTA4_P)
            /// </summary>
            SUPRAMATIC_P = SUPRAMATIC_E + 1,
            /// <summary>
            /// Supramatic HT drive (WELTARIO_BLE)
            /// </summary>
            SUPRAMATIC_HT = SUPRAMATIC_E + 2,
            /// <summary>
            /// Access control based on Supramatic S6 XL (ROLLMATIC_2_E)
            /// </summary>
            ROLLMATIC_2 = SUPRAMATIC_E + 3,
        }

        /// <summary>
        /// Default engine type
        /// </summary>
        public static EngineType Default => new EngineType(EngineType.EngineClass.WELTARIO, 0x0000);

        /// <summary>
        /// Supramatic front wheel drive
        /// </summary>
        public static EngineType GTA4_E => new EngineType(EngineType.EngineClass.WOHNUNGSBAU, 0x01);

        /// <summary>
        /// Supramatic High Torque (GTA4_HT)
        /// </summary>
        public static EngineType HETBLE => new EngineType(EngineType.EngineClass.WELTARIO, 0x01);

        /// <summary>
        /// This engine is used for overhead doors with or without an corner access door (Fire Escape Door)
        /// </summary>
        public static EngineType STRG560 => new EngineType(EngineType.EngineClass.INDUSTRIE, 0x01);

        /// <summary>
        /// Rollmatic 2 Type WOHNUNGSBAU or WELTARIO BGS
        /// </summary>
        public static EngineType ROLLMATIC2_E => new EngineType(EngineType.EngineClass.WOHNUNGSBAU, 0x04);        

        /// <summary>
        /// Device engine
        /// </summary>
        public EngineType.Engine DeviceEngine => (EngineType.Engine)_engineType;

        /// <summary>
        /// Any byte pair is accepted without a check against the Engine enum, so the resulting code
        /// may match no named member.
        /// </summary>
        internal EngineType(byte engineClass, byte engineType)
        {
            // Only the family byte is kept here, widened to ushort, so it stays in 0..255.
            _engineClass = engineClass;
            // The stored code already includes the family in its high byte. DeviceEngine casts
            // this full code, not just the model byte.
            _engineType = ConcatTwoBytes(engineClass, engineType);
        }

        /// <summary>
        /// The enum is int-based, so the cast keeps only its low byte. The defined families 0..3
        /// pass through unchanged.
        /// </summary>
        internal EngineType(EngineType.EngineClass engineClass, byte engineType) : this((byte)engineClass, engineType)
        { }

        /// <summary>
        /// Concat two byte values into an unsigned short
        /// </summary>
        /// <param name="a">The first or higher byte</param>
        /// <param name="b">The second byte or lower</param>
        /// <returns>a concatenated ushort</returns>
        public static ushort ConcatTwoBytes(byte a, byte b)
        {
            // The shift promotes to int, but a byte shifted by 8 is at most 0xFF00, so the ushort
            // cast loses nothing. For example, a=0x02 and b=0x04 give 0x0204.
            return (ushort)((a << 8) | b);
        }

        /// <summary>
        /// Returns the type of the sectional Garage Engine
        /// </summary>
        /// <returns>sectional garage engine type or Engine.NONE if unknown</returns>
        private EngineType.Engine GetEngineTypeForSammelgaragen()
        {
            // The switch has only a default branch, so every code yields Engine.NONE.
            switch (_engineType)
            {
                default: return Engine.NONE;
            }
        }

        private ushort _engineClass;
        /// <summary>
        /// The full combined code is stored here, not the model byte alone.
        /// </summary>
        private ushort _engineType;
    }
}
