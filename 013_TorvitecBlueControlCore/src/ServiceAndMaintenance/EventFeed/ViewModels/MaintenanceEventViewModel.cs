/*
 * Feed entry for a performed maintenance, with the door cycle count filled into a localized text;
 * its EventType is always Maintenance. Text is set in the constructor, so the inherited equality
 * and hashing use it.
 */
using System;
using Torvitec.BlueControl.Core.Localization;

namespace Torvitec.BlueControl.Core.ServiceAndMaintenance.EventFeed.ViewModels {

    public class MaintenanceEventViewModel : LabelledEventViewModel {
        public MaintenanceEventViewModel(uint doorCycles, DateTimeOffset timestamp)
            : base(timestamp) {
            Text = Strings.LanguageBinder.GetText("service_and_maintenance_eventfeed_maintenance_performed", doorCycles);
        }

        public override string Text { get; }

        public override EventType EventType => EventType.Maintenance;
    }
}
