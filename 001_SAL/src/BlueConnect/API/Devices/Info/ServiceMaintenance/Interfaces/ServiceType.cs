/*
 * Names the counter or timestamp that an IServiceData entry reports in its uint Value. Each member
 * carries a German display text in its Description attribute, and the enum is stored in one byte.
 */
using System.ComponentModel;

namespace SAL.BlueConnect.API.Devices.Info.ServiceMaintenance.Interfaces
{
    public enum ServiceType : byte
    {
        /// <summary>
        /// Members up to ELEMENTS_COUNTER take implicit values 0 to 19 in declaration order, so
        /// inserting or reordering a member changes the number of every later member.
        /// </summary>
        [Description("PowerOnZähler")] POWER_ON_COUNTER,
        [Description("Betriebsstunden")] OPERATING_HOURS,
        [Description("Betriebsstunden seit Wartung")] OPERATING_HOURS_SINCE_MAINTENANCE,
        [Description("Anzahl Wartungen")] MAINTENANCE_COUNTER,
        [Description("Vollständige Torzyklen seit Wartung")] COMPLETE_DOOR_CYCLES_SINCE_MAINTENANCE,
        [Description("Unvollständige Torzyklen seit Wartung")] INCOMPLETE_DOOR_CYCLES_SINCE_MAINTENANCE,
        [Description("Zeitpunkt Erstinbetriebnahme")] INITIAL_START_UP_TIMESTAMP,
        [Description("Torzyklen vollständig")] COMPLETE_DOOR_CYCLES,
        [Description("Torzyklen unvollständig")] INCOMPLETE_DOOR_CYCLES,
        [Description("Zeitpunkt Werksreset")] FACTORY_RESET_TIMESTAMP,
        [Description("Anzahl Werksreset")] FACTORY_RESET_COUNTER,
        [Description("Zeitpunkt Nachlernfahrt Kraft")] RE_LEARNING_TRIP_FORCE_TIMESTAMP,
        [Description("Zeitpunkt Nachlernfahrt Position")] RE_LEARNING_TRIP_POSITION_TIMESTAMP,
        [Description("Torzyklen Nachlernfahrt Kraft")] RE_LEARNING_TRIP_FORCE_DOOR_CYCLES,
        [Description("Torzyklen Nachlernfahrt Position")] RE_LEARNING_TRIP_POSITION_DOOR_CYCLES,
        [Description("Zähler Fahrbefehle")] COUNTER_DRIVE_INSTRUCTIONS,
        [Description("Zähler Reversierfahrten")] COUNTER_REVERSE_DRIVES,
        /// <summary>
        /// The Description attributes state that both engine runtime counters are in seconds.
        /// </summary>
        [Description("Antriebslaufzeit in Sekunden")] ENGINE_RUNTIME,
        [Description("Antriebslaufzeit in Sekunden seit letzter Wartung")] ENGINE_RUNTIME_MAINTENANCE,
        [Description("Anzahl Elemente")] ELEMENTS_COUNTER,
        /// <summary>
        /// UNKNOWN is fixed at 0xff, outside the implicit 0 to 19 range.
        /// </summary>
        [Description("Unbekannt")] UNKNOWN = 0xff
    }
}
