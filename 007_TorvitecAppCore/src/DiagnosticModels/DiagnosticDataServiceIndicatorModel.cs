/*
 * Models a maintenance indicator for the diagnostics view. A condition object carries the service
 * limits, and the model compares them with the current door-cycle count and operating hours. The
 * constructor turns the limits into a remaining-cycle count, a due date, both or neither,
 * depending on the indicator type. The text properties and ServiceNecessary then read those stored
 * results. Localized strings come from the MvvmCross language binder, which the constructor
 * resolves from the IoC container, so the container must be ready before an instance is built,
 * including during JSON deserialization through the constructor.
 */
using System;
using System.Text.Json.Serialization;
using Torvitec.App.Core.Models.DiagnosticModels;
using MvvmCross;
using MvvmCross.Localization;

#nullable enable
namespace Torvitec.App.Core.DiagnosticModels
{
    /// <summary>
    /// Holds the limits for one indicator: a door-cycle count, a day count and the type that says
    /// which of them apply.
    /// </summary>
    public class DiagnosticDataServiceIndicatorCondition
    {
        public long ServiceAtDoorCyles { get; set; }

        public long ServiceAtDays { get; set; }

        public DiagnosticsDataServiceIndicatorType DiagnosticsDataServiceIndicatorType { get; set; }
    }

    [JsonDerivedType(typeof(DiagnosticsDataServiceIndicatorModel), "DiagnosticsDataServiceIndicatorModel")]
    public class DiagnosticsDataServiceIndicatorModel : BaseDiagnosticsDataItemModel
    {
        /// <summary>
        /// MinValue marks a limit the chosen type does not use. ServiceNecessary ignores such a
        /// limit.
        /// </summary>
        private readonly long _doorcyclesUntilMaintenance = long.MinValue;
        /// <summary>
        /// DateTime.MinValue plays the same role for the due time.
        /// </summary>
        private readonly DateTime _nextMaintenanceTimeStamp = DateTime.MinValue;
        private readonly IMvxLanguageBinder _languageBinder;
        private DiagnosticsDataRepresentationType _diagnosticsDataRepresentationType;
        private string? _discriptionText;

        public DiagnosticDataServiceIndicatorCondition ServiceIndicatorCondition { get; set; }

        public long CurrentDoorCyclesValue { get; set; }

        public long CurrentOperatingHours { get; set; }

        /// <summary>
        /// A disabled indicator always shows the disabled text. Any other type shows the necessary
        /// text or the next-maintenance text, depending on ServiceNecessary.
        /// </summary>
        public override string MainText {
            get {
                if (this.DiagnosticsServiceIndicatorType == DiagnosticsDataServiceIndicatorType.ServiceDisabled) {
                    return this._languageBinder.GetText("diagnostics_maintenance_disabled");
                }

                return this.ServiceNecessary
                    ? this._languageBinder.GetText("diagnostics_maintenance_necessary")
                    : this._languageBinder.GetText("diagnostics_next_maintenance");
            }
        }

        /// <summary>
        /// Joins a localized label with the remaining cycles, with the due date in the current
        /// culture's short date format, or with both separated by a slash. The combined type uses
        /// the cycle label for both values.
        /// </summary>
        public override string DiscriptionText {
            get {
                switch (this.DiagnosticsServiceIndicatorType) {
                    case DiagnosticsDataServiceIndicatorType.ServiceDisabled:
                        return string.Empty;
                    case DiagnosticsDataServiceIndicatorType.ServiceAtDoorCycles:
                        return this._languageBinder.GetText("diagnostics_next_maintenance_cycle") + " " +
                               this.DoorcyclesUntilMaintenance;
                    case DiagnosticsDataServiceIndicatorType.ServiceAtTimeStamp:
                        return this._languageBinder.GetText("diagnostics_next_maintenance_hours") + " " +
                               this.NextMaintenanceTimeStamp.ToShortDateString();
                    case DiagnosticsDataServiceIndicatorType.ServiceAtTimeStampOrDoorCylcles:
                        return this._languageBinder.GetText("diagnostics_next_maintenance_cycle") + " " +
                               this.DoorcyclesUntilMaintenance + " / " + this.NextMaintenanceTimeStamp.ToShortDateString();
                    default:
                        return string.Empty;
                }
            }
        }

        public override DiagnosticsDataRepresentationType DiagnosticsDataRepresentationType => this._diagnosticsDataRepresentationType;

        /// <summary>
        /// Excluded from JSON together with the due time because the constructor recomputes both
        /// from the serialized inputs.
        /// </summary>
        [JsonIgnore]
        public long DoorcyclesUntilMaintenance => this._doorcyclesUntilMaintenance;

        [JsonIgnore]
        public DateTime NextMaintenanceTimeStamp => this._nextMaintenanceTimeStamp;

        [JsonIgnore]
        public bool ServiceNecessary {
            // True when either used limit is reached: the due time is now or past, or no door cycles
            // remain.
            get => (this.NextMaintenanceTimeStamp != DateTime.MinValue && this.NextMaintenanceTimeStamp - DateTime.Now <= TimeSpan.Zero)
                || (this.DoorcyclesUntilMaintenance != long.MinValue && this.DoorcyclesUntilMaintenance <= 0);
        }

        public DiagnosticsDataServiceIndicatorType DiagnosticsServiceIndicatorType { get; private set; }

        [JsonConstructor]
        public DiagnosticsDataServiceIndicatorModel(
            long currentDoorCyclesValue,
            long currentOperatingHours,
            DiagnosticDataServiceIndicatorCondition serviceIndicatorCondition)
            : base(DiagnosticsDataType.MaintenanceIndicator)
        {
            this.ServiceIndicatorCondition = serviceIndicatorCondition;
            this.CurrentDoorCyclesValue = currentDoorCyclesValue;
            this.CurrentOperatingHours = currentOperatingHours;
            // serviceIndicatorCondition must not be null, since it is dereferenced here. Example
            // for the cycle type: a limit of 10000 cycles with 9500 counted gives 500 remaining,
            // and 10200 counted gives -200, which makes ServiceNecessary true.
            switch (serviceIndicatorCondition.DiagnosticsDataServiceIndicatorType)
            {
                case DiagnosticsDataServiceIndicatorType.ServiceDisabled:
                    this.DiagnosticsServiceIndicatorType = DiagnosticsDataServiceIndicatorType.ServiceDisabled;
                    break;
                case DiagnosticsDataServiceIndicatorType.ServiceAtDoorCycles:
                    this._doorcyclesUntilMaintenance = this.ServiceIndicatorCondition.ServiceAtDoorCyles - this.CurrentDoorCyclesValue;
                    break;
                case DiagnosticsDataServiceIndicatorType.ServiceAtTimeStamp:
                    // Converts the day limit to hours, subtracts the operating hours already run
                    // and adds the rest to the current time. Example: 365 days is 8760 hours; with
                    // 8000 hours run the due time is 760 hours from now, and with 9000 run it lies
                    // 240 hours in the past. Because DateTime.Now is read here, a deserialized
                    // copy gets a due time measured from the moment it is rebuilt.
                    this._nextMaintenanceTimeStamp = DateTime.Now.AddHours((double)(this.ServiceIndicatorCondition.ServiceAtDays * 24L - this.CurrentOperatingHours));
                    break;
                case DiagnosticsDataServiceIndicatorType.ServiceAtTimeStampOrDoorCylcles:
                    this._doorcyclesUntilMaintenance = this.ServiceIndicatorCondition.ServiceAtDoorCyles - this.CurrentDoorCyclesValue;
                    this._nextMaintenanceTimeStamp = DateTime.Now.AddHours((double)(this.ServiceIndicatorCondition.ServiceAtDays * 24L - this.CurrentOperatingHours));
                    break;
                default:
                    this.DiagnosticsServiceIndicatorType = DiagnosticsDataServiceIndicatorType.ServiceDisabled;
                    break;
            }
            this.DiagnosticsServiceIndicatorType = this.ServiceIndicatorCondition.DiagnosticsDataServiceIndicatorType;
            // The representation type is always Maintenance for this model.
            this._diagnosticsDataRepresentationType = DiagnosticsDataRepresentationType.Maintenance;
            // Resolved last because MainText and DiscriptionText need the binder and nothing
            // earlier in the constructor does.
            this._languageBinder = Mvx.IoCProvider.Resolve<IMvxLanguageBinder>();
        }
    }
}
