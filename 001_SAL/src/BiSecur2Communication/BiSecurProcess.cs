/*
 * Declares the enums shared by the BiSecur2 serial layer: the outcome of a response, the format of
 * a parameter, the catalogue of actions and the adapter's role. Factory builds most JSON commands
 * by calling ToString on a BiSecur2Action member, so the member name itself becomes the Action
 * text sent to the device. Each Description attribute holds a German label for the member.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SAL.BiSecur2Communication.JSON;
using SAL.BlueConnect.API.Devices.BluetoothDevice;
using SAL.BlueConnect.API.Devices.BluetoothDevice.Interfaces;
using SAL.BlueConnect.API.Devices.Info.ServiceMaintenance.Interfaces;
using System.ComponentModel;
using UTIL.StateReportHandling;

namespace SAL.BiSecur2Communication
{
    /// <summary>
    /// Every value is set explicitly, so the stored numbers stay the same even if members are
    /// reordered.
    /// </summary>
    public enum ResponseType
    {
        [Description("Erfolgreich")]
        Success = 0,

        [Description("Fehler")]
        Error = 1
    }

    /// <summary>
    /// Read through IBiSecurParameterAttribute.ParameterType; Default is 0, so a field of this type
    /// that was never set reads as Default.
    /// </summary>
    public enum ParameterType
    {
        Default = 0,
        HEX = 1
    }

    /// <summary>
    /// Renaming a member changes the JSON that Factory emits, because the name is sent rather than
    /// the number: CHANGE_MODE produces the Action string "CHANGE_MODE".
    /// </summary>
    public enum BiSecur2Action
    {
        [Description("Tor auf")]
        OPEN_DOOR = 0,

        [Description("Tor zu")]
        CLOSE_DOOR = 1,

        [Description("Verriegeln")]
        LOCK_LATCH = 2,

        [Description("Entriegeln")]
        UNLOCK_LATCH = 3,

        [Description("Lüftungsposition aktiv/inaktiv")]
        SWITCH_VENTILATION_POSITION = 4,

        [Description("Licht an/aus")]
        SWITCH_LIGHT = 5,

        [Description("Teilöffnung aktiv/inaktiv")]
        SWITCH_PARTIAL_OPENING = 6,

        [Description("Vacation aktiv/inaktiv")]
        SWITCH_VACATION = 7,

        [Description("Menue schreiben")]
        WRITE_MENUE = 8,

        [Description("Mehrfache BS2 Impulse")]
        MULTIPLE_IMPULSES_BS2 = 9,

        [Description("Moduswechsel")]
        CHANGE_MODE = 10,

        [Description("Modusanfrage")]
        GET_MODE = 11,

        [Description("Impuls")]
        IMPULSE = 12,

        [Description("Statusabfrage")]
        REQUEST_STATE = 13,

        [Description("Vererbung aktivieren")]
        ACTIVATE_INHERITANCE = 14,

        [Description("Vererbung deaktivieren")]
        DEACTIVATE_INHERITANCE = 15,

        [Description("Einlernen aktivieren")]
        ACTIVATE_TEACHING = 16,

        [Description("Einlernen deaktivieren")]
        DEACTIVATE_TEACHING = 17,

        [Description("Alle Sender löschen")]
        DELETE_ALL_SENDER = 18,

        [Description("Alle Sender gelöscht")]
        ALL_SENDER_DELETED = 19,

        [Description("Einlernen BS1 erfolgreich")]
        TEACHING_SUCCEEDED = 20,

        [Description("Werksreset initial")]
        FACTORY_RESET_INITIAL = 21,

        [Description("Werksreset normal")]
        FACTORY_RESET_NORMAL = 22,

        [Description("BS2 Befehl senden")]
        INSTRUCTION = 23,

        [Description("BS2 Daten senden")]
        SEND_DATA = 24,

        [Description("BS2 Daten abgefragt")]
        GOT_DATA = 25,

        [Description("BS2 Sendefehler")]
        SEND_ERROR = 26,

        [Description("BS2 Daten abfragen")]
        GET_DATA = 27,

        [Description("BS2 Daten gesendet")]
        DATA_SENT = 28,

        [Description("BS2 Befehl gesendet")]
        INSTRUCTION_SENT = 29,

        [Description("BS2 Event empfangen")]
        GET_EVENT_BS2 = 30,

        [Description("BS2 Einlernen erfolgreich")]
        TEACHING_SUCCEEDED_BS2 = 31,

        [Description("BS2 Impuls")]
        IMPULSE_BS2 = 32
    }

    /// <summary>
    /// Returned by IBiSecur2Device.Mode and passed to the ChangeMode success callback; ReceiverMode
    /// is 0, so an uninitialised value holds it.
    /// </summary>
    public enum BiSecur2Mode
    {
        ReceiverMode = 0,
        SenderMode = 1
    }
}
