namespace SAL.BlueConnect.API.Devices.BlueControlEvent
{


    /// <summary>
    /// Interface for device errors
    /// </summary>
    public interface IBlueControlDeviceError
    {
        /// <summary>
        /// An error is identified by a main group and a sub group byte.
        /// </summary>
        byte MainGroup { get; }

        byte SubGroup { get; }
    }

    public interface IBlueControlSystemInfo
    {
        /// <summary>
        /// Value is read together with SystemInfo, which says what kind of reading it is.
        /// </summary>
        short Value { get; }

        SystemInfo SystemInfo { get; }
    }

    /// <summary>
    /// the interface defines an drive direction
    /// </summary>
    public interface IBlueControlDriveDirection
    {
        DriveType DriveType { get; }
    }

    /// <summary>
    /// defines systeminfo value
    /// </summary>
    public enum SystemInfo : byte
    {
        /// <summary>
        /// undefined systeminfo
        /// </summary>
        UNDEFINED = 0x00,

        /// <summary>
        /// learned powerdrive from regulating device
        /// </summary>
        LEARNED_POWER = 0x01,

        /// <summary>
        /// count of hcp members
        /// </summary>
        COUNT_HCP_MEMBER = 0x02,

        /// <summary>
        /// signs that a radiocode is saved
        /// </summary>
        RADIO_CODE_SAVED = 0x03,

        /// <summary>
        /// signs that a radiocode is learnable
        /// </summary>
        RADIO_CODE_LEARNABLE = 0x04,

        /// <summary>
        /// All radio codes have been deleted.
        /// </summary>
        RADIO_CODES_DELETED = 0x05
    }

    /// <summary>
    /// The value is a single byte from 0 to 38; 0 means undefined.
    /// </summary>
    public enum DriveType : byte 
    {        
        Undefiniert = 0,
        PositionsLernfahrtAufOhneFahrprofil = 1,
        PositionsLernfahrtZuOhneFahrprofil = 2,        
        PositionsLernfahrtAufMitFahrprofil = 3,
        PositionsLernfahrtZuMitFahrprofil = 4,        
        KraftLernfahrtAuf = 5,
        KraftLernfahrtZu = 6,
        ReferenzfahrtAufOhneProfil = 7,
        PositionsLernfahrtTastendAuf = 8,
        PositionsLernfahrtTastendZu = 9,
        HartStopp = 10,
        SoftStopp = 11,
        SelbsthaltungAuf = 12,
        SelbsthaltungZu = 13,
        TotmanAuf = 14,
        TotmanZumanAuf = 15,
        Teiloeffnung = 16,
        Lueftung = 17,
        RWA = 18,
        ReferenzfahrtAuf = 19,        
        ReversierfahrtKurzAuf = 20,
        ReversierfahrtKurzZu = 21,
        ReversierfahrtLangAuf = 22,
        ReversierfahrtLangZu = 23,
        ReversierfahrtStopp = 24,
        EntlastenAuf = 25,
        EntlastenZu = 26,
        GurtEntlastenAuf = 27,
        GurtEntlastenZu = 28,
        ZwiPoLernfahrtTastendAuf = 29,
        ZwiPoLernfahrtTastendZu = 30,
        LernfahrtSelbsthaltungAuf = 31,
        LernfahrtSelbsthaltungZu = 32,
        LernfahrtReversiergrenzeZu = 33,
        LernfahrtZargenlichtschrankeAuf = 34,
        LernfahrtZargenlichtschrankeZu = 35,
        LetzterKraftfehler = 36,
        TotmanOhneSEAuf = 37,        
        TotmanOhneSEZu = 38
    }
}
