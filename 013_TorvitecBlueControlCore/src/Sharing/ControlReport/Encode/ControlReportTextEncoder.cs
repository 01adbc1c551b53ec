/*
 * Renders a control report payload as plain text. A header with control type, date and time, app
 * version and menu concept revision comes first. Then follow an overview of control, general and
 * statistics items, the event feed and the menu settings. Encode writes these sections in a fixed
 * order, and GetDataFrom turns each list into lines by checking each item's exact runtime type, so
 * items of any other type produce no output. Headings use localized Strings and are underlined
 * with '=' or '-' rules.
 */
namespace Torvitec.BlueControl.Core.Sharing.ControlReport.Encode
{
    using Torvitec.App.Core.ViewModels;
    using Torvitec.BlueControl.Core.Menus;
    using Torvitec.BlueControl.Core.Sharing.ControlReport.Encode;
    using Torvitec.BlueControl.Core.ServiceAndMaintenance;
    using Torvitec.BlueControl.Core.ServiceAndMaintenance.EventFeed.ViewModels;
    using Torvitec.BlueControl.Core.ServiceAndMaintenance.Overview.Loading;
    using Torvitec.BlueControl.Core.ServiceAndMaintenance.Support;
    using Torvitec.BlueControl.Core.ServiceAndMaintenance.Support.Loading;
    using Torvitec.BlueControl.Core.Localization;
    using Torvitec.Core;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using Xamarin.Essentials.Interfaces;

    public class ControlReportTextEncoder : IEncoder<ControlReportPayload, string>
    {
        /// <summary>
        /// The timestamp is taken here, so the report's date and time show when the encoder was
        /// built, not when Encode ran.
        /// </summary>
        public ControlReportTextEncoder(IMenuLifecycle lifecycle, IAppInfo appInfo)
        {
            Guard.NotNull(lifecycle, nameof(lifecycle));
            Guard.NotNull(appInfo, nameof(appInfo));

            _lifecycle = lifecycle;
            _appInfo = appInfo;
            _documentStringBuilder = new StringBuilder();
            _timestamp = DateTime.Now;
        }

        public string Encode(ControlReportPayload input)
        {
            // Finds the control type: among the control information items it keeps those whose
            // type is exactly ValueInfoViewModel and takes the first whose label equals the
            // localized control-type label; First throws InvalidOperationException when none
            // matches.
            ValueInfoViewModel controlInformation = (ValueInfoViewModel)input.GetResult(OverviewType.ControlInformation)
                .Where(item => item.GetType() == typeof(ValueInfoViewModel)).First(c => ((ValueInfoViewModel)c).Label == Strings.ServiceAndMaintenanceHeaderRowControlType);

            _documentStringBuilder.AppendLine(CreateReportHeader(controlInformation.Value));
            _documentStringBuilder.AppendLine(CreateOverview(input));
            _documentStringBuilder.AppendLine(Strings.ServiceAndMaintenanceEventfeedTitle);
            _documentStringBuilder.AppendLine(HeaderLine);
            _documentStringBuilder.AppendLine(GetDataFrom(input.Events));
            _documentStringBuilder.AppendLine(Strings.Settings);
            _documentStringBuilder.AppendLine(HeaderLine);
            _documentStringBuilder.AppendLine(GetDataFrom(input.Menus));

            return _documentStringBuilder.ToString();
        }

        /// <summary>
        /// Rules of 50 '=' and 25 '-' characters, built anew on each read.
        /// </summary>
        private static string HeaderLine => new string('=', 50);

        private static string SubheaderLine => new string('-', 25);

        private string CreateReportHeader(string controlType)
        {
            StringBuilder stringBuilder = new StringBuilder();

            // LanguageBinder fills the localized "report_for_control" text with the control type.
            stringBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0}", Strings.LanguageBinder.GetText("report_for_control", controlType));
            stringBuilder.AppendLine();
            stringBuilder.AppendLine(HeaderLine);
            // The invariant culture only governs the outer pattern; ToLongDateString and
            // ToShortTimeString still format with the current thread culture, which CultureSetup
            // sets.
            stringBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0}: {1}", Strings.MenuDate, _timestamp.ToLongDateString());
            stringBuilder.AppendLine();
            stringBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0}: {1}", Strings.Time, _timestamp.ToShortTimeString());
            stringBuilder.AppendLine();
            stringBuilder.Append(Strings.LanguageBinder.GetText("report_generated_by_app", "Garneria", Strings.AppName, _appInfo.Version));
            stringBuilder.AppendLine();
            // Revision and version come from the menu concept of the current menu lifecycle.
            stringBuilder.Append(Strings.LanguageBinder.GetText("report_for_menuconcept", _lifecycle.MenuConcept.Revision, _lifecycle.MenuConcept.Version));
            stringBuilder.AppendLine();
            return stringBuilder.ToString();
        }

        private string CreateOverview(ControlReportPayload payload)
        {
            IReadOnlyList<BaseItemViewModel> controlInformation = payload.GetResult(OverviewType.ControlInformation);
            IReadOnlyList<BaseItemViewModel> commonInformation = payload.GetResult(OverviewType.CommonInformation);
            IReadOnlyList<BaseItemViewModel> statistics = payload.GetResult(OverviewType.Statistics);

            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.AppendLine(Strings.ServiceAndMaintenanceOverviewTitle);
            stringBuilder.AppendLine(HeaderLine);

            stringBuilder.AppendLine(Strings.Control);
            stringBuilder.AppendLine(SubheaderLine);
            stringBuilder.AppendLine(GetDataFrom(controlInformation));

            stringBuilder.AppendLine(Strings.GeneralInformation);
            stringBuilder.AppendLine(SubheaderLine);
            stringBuilder.AppendLine(GetDataFrom(commonInformation));

            stringBuilder.AppendLine(Strings.Statistics);
            stringBuilder.AppendLine(SubheaderLine);
            stringBuilder.AppendLine(GetDataFrom(statistics));

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Takes a non-generic IEnumerable so the same routine serves overview item lists, events
        /// and menus. Each branch compares exact types, so a subclass of a listed view model
        /// matches no branch and is skipped.
        /// </summary>
        private string GetDataFrom(IEnumerable payload)
        {
            StringBuilder stringBuilder = new StringBuilder();

            foreach (object viewModel in payload)
            {
                if (viewModel.GetType() == typeof(ValueInfoViewModel))
                {
                    ValueInfoViewModel overviewSetting = (ValueInfoViewModel) viewModel;
                    // One line per item: label, colon, tab, value.
                    stringBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0}:\t{1}", overviewSetting.Label, overviewSetting.Value);
                    stringBuilder.AppendLine();
                }
                else if (viewModel.GetType() == typeof(ValueInfoMaintenanceViewModel))
                {
                    ValueInfoMaintenanceViewModel overviewSetting = (ValueInfoMaintenanceViewModel) viewModel;
                    stringBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0}:\t{1}", overviewSetting.Label, overviewSetting.Value);
                    stringBuilder.AppendLine();
                    // A second line puts the since-last-maintenance text before the value.
                    // Example: label "Cycles", text "since maintenance" and value 120 give "Cycles
                    // since maintenance:\t120".
                    stringBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0} {2}:\t{1}", overviewSetting.Label, overviewSetting.SinceLastMaintenanceValue, overviewSetting.SinceLastMaintenance);
                    stringBuilder.AppendLine();
                }
                else if (viewModel.GetType() == typeof(ControlReportMenuViewModel))
                {
                    ControlReportMenuViewModel overviewSetting = (ControlReportMenuViewModel) viewModel;
                    string format = string.Empty;
                    // With no readable value the pattern drops the ": value" part, and string
                    // formatting ignores the unused third argument. {0:D2} pads the menu id to two
                    // digits, so id 7, name "Speed" and value "Fast" give "[07] Speed: Fast".
                    if (overviewSetting.UserReadableValue != string.Empty)
                    {
                        format = "[{0:D2}] {1}: {2}";
                    }
                    else
                    {
                        format = "[{0:D2}] {1}";
                    }

                    stringBuilder.AppendFormat(CultureInfo.InvariantCulture, format, overviewSetting.MenuNumber.Id, overviewSetting.Name, overviewSetting.UserReadableValue);
                    stringBuilder.AppendLine();
                }
                else if (viewModel.GetType().BaseType == typeof(EventViewModel) || viewModel.GetType().BaseType == typeof(LabelledEventViewModel))
                {
                    string typeVm = Strings.CommonTitle;
                    if (viewModel.GetType() == typeof(WarningEventViewModel))
                    {
                        WarningEventViewModel warningEventViewModel = (WarningEventViewModel) viewModel;
                        typeVm = $"[{warningEventViewModel.MainGroup.Number}] {warningEventViewModel.MainGroup.Description}";

                        if (warningEventViewModel.HasSubWarning)
                        {
                            // A sub-warning appends its group after " : ", e.g. main 3 "Motor" and
                            // sub 2 "Overload" give "[3] Motor : [2] Overload".
                            typeVm = $"[{warningEventViewModel.MainGroup.Number}] {warningEventViewModel.MainGroup.Description} : " +
                                $"[{warningEventViewModel.SubGroup.Number}] {warningEventViewModel.SubGroup.Description}";
                        }
                    }

                    if (viewModel.GetType() == typeof(DailyRidesEventViewModel))
                    {
                        typeVm = ((DailyRidesEventViewModel) viewModel).Text;
                    }

                    if (viewModel.GetType() == typeof(MaintenanceEventViewModel))
                    {
                        typeVm = ((MaintenanceEventViewModel) viewModel).Text;
                    }

                    if (viewModel.GetType() == typeof(MenuHistoryEventViewModel))
                    {
                        MenuHistoryEventViewModel menuHistoryEventViewModel = (MenuHistoryEventViewModel) viewModel;
                        string oldValue = menuHistoryEventViewModel.OldValue.ValueRepresentation;
                        string newValue = menuHistoryEventViewModel.NewValue.ValueRepresentation;

                        // A change of menu 12 "Speed" from 3 to 5 reads "[12] Speed : 3 → 5"; when
                        // the old value shows "--" the change part is left out and only number and
                        // title remain.
                        typeVm = "[" + menuHistoryEventViewModel.MenuNumber + "] " + menuHistoryEventViewModel.Title + (oldValue == "--" ? string.Empty : " : " + oldValue + " → " + newValue);
                    }

                    EventViewModel eventViewModel = (EventViewModel) viewModel;
                    // Each event line puts the formatted date first, then the event type in
                    // brackets, then the label built above.
                    stringBuilder.AppendFormat(CultureInfo.InvariantCulture, "{2} [{0}] {1}", eventViewModel.EventType, typeVm, eventViewModel.FormattedDate);
                    stringBuilder.AppendLine();
                }
            }

            return stringBuilder.ToString();
        }

        private readonly IMenuLifecycle _lifecycle;
        private readonly IAppInfo _appInfo;
        /// <summary>
        /// Created once in the constructor and filled by Encode, which returns its contents.
        /// </summary>
        private readonly StringBuilder _documentStringBuilder;
        private readonly DateTime _timestamp;
    }
}
