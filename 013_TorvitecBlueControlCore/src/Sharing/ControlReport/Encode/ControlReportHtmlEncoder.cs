/*
 * Builds a self-contained HTML control report as an XDocument from a ControlReportPayload. Encode
 * puts together a head and a body. The head's style block holds CSS read from the assembly's
 * embedded resources. CreateBody fills the body with a header, date and signature lines, three tab
 * buttons and three tab panels. The panels come from CreateDeviceReport, CreateEventsReport and
 * CreateSettingsReport, which all render their rows through CreateTable, and an embedded script
 * added last switches between the panels. Each button's openTab argument is the same localized
 * string used as its panel's id, so the two must stay in step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Torvitec.App.Core.ViewModels;
using Torvitec.BlueControl.Core.Device.Api.Warnings;
using Torvitec.BlueControl.Core.Menus;
using Torvitec.BlueControl.Core.ServiceAndMaintenance;
using Torvitec.BlueControl.Core.ServiceAndMaintenance.EventFeed;
using Torvitec.BlueControl.Core.ServiceAndMaintenance.EventFeed.ViewModels;
using Torvitec.BlueControl.Core.ServiceAndMaintenance.Overview.Loading;
using Torvitec.BlueControl.Core.ServiceAndMaintenance.Support;
using Torvitec.BlueControl.Core.ServiceAndMaintenance.Support.Loading;
using Torvitec.Core;
using Xamarin.Essentials.Interfaces;
using XHtml = System.Xml.Linq.XElement;
using RStrings = Torvitec.BlueControl.Core.Localization.Strings;

namespace Torvitec.BlueControl.Core.Sharing.ControlReport.Encode
{
    /// <summary>
    /// An encoder to create a HTML file.
    /// </summary>
    public class ControlReportHtmlEncoder : IEncoder<ControlReportPayload, System.Xml.Linq.XDocument>
    {
        #region Private Fields

        /// <summary>
        /// Manifest resource name of the stylesheet that CreateHead inlines into the style element.
        /// </summary>
        private readonly string _filepathReportStyle;

        /// <summary>
        /// Manifest resource name of the script that CreateBody inlines at the end of the body.
        /// </summary>
        private readonly string _filepathReportTabSwitchScript;

        /// <summary>
        /// Supplies the menu concept revision and version written into the report signature.
        /// </summary>
        private readonly IMenuLifecycle _lifecycle;

        /// <summary>
        /// Supplies the app version written into the report signature.
        /// </summary>
        private readonly IAppInfo _appInfo;

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// Creates a new instance of <see cref="ControlReportHtmlEncoder"/>, which encodes
        /// a control report as HTML.
        /// </summary>
        /// <param name="lifecycle">
        /// The <see cref="IMenuLifecycle"/> to be used in creating the object.  It will be used
        /// in the signature of the report to indicate which menu concept was used to load the data.
        /// </param>
        /// <param name="appInfo">
        /// An instance of an <see cref="IAppInfo"/> to be used to generate the signature.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// Thrown, if <paramref name="lifecycle"/> or <paramref name="appInfo"/> is <c>null</c>.
        /// </exception>
        public ControlReportHtmlEncoder(IMenuLifecycle lifecycle, IAppInfo appInfo)
        {
            // Both dependencies are checked before anything is assigned, so a failed check leaves
            // no half-built encoder.
            Guard.NotNull(lifecycle, nameof(lifecycle));
            Guard.NotNull(appInfo, nameof(appInfo));
            _lifecycle = lifecycle;
            _appInfo = appInfo;
            _filepathReportStyle = "Torvitec.BlueControl.Core.Assets.ControlReport.style_control_report.css";
            _filepathReportTabSwitchScript = "Torvitec.BlueControl.Core.Assets.ControlReport.script_control_report.js";
        }

        #endregion Public Constructors

        #region Private Properties

        /// <summary>
        /// Builds a new element on every read, so each place that uses it gets its own node.
        /// </summary>
        private static XHtml HorizontalRule => new XHtml("hr");

        #endregion Private Properties

        #region Public Methods

        /// <inheritdoc />
        public System.Xml.Linq.XDocument Encode(ControlReportPayload input)
        {
            Guard.NotNull(input, nameof(input));
            var headElement = CreateHead();
            // The local time of the call is the report's timestamp, shown in the date line with
            // current-culture long date and short time formats.
            var bodyElement = CreateBody(input, DateTime.Now);
            var htmlElement = new XHtml("html", headElement, bodyElement);
            return new System.Xml.Linq.XDocument(htmlElement);
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Reads a whole embedded resource as text; the guard throws if no resource of that name
        /// exists, since the stream is then null.
        /// </summary>
        private string ReadResourceFile(string filename)
        {
            var assembly = Assembly.GetExecutingAssembly();
            using var stream = assembly.GetManifestResourceStream(filename);
            Guard.NotNull(stream, nameof(stream));
            using var reader = new StreamReader(stream);
            return reader.ReadToEnd();
        }

        private XHtml CreateHead()
        {
            var metaElement = new XHtml("meta");
            metaElement.SetAttributeValue("name", "viewport");
            metaElement.SetAttributeValue("content", "width=device-width, initial-scale=1");
            metaElement.SetAttributeValue("charset", "UTF-8");

            var css = ReadResourceFile(_filepathReportStyle);
            var styleElement = new XHtml("style", css);

            return new XHtml("head", metaElement, styleElement);
        }

        private XHtml CreateBody(ControlReportPayload payload, DateTime timestamp)
        {
            // The three overview lists are passed as they are, while each event list is sorted
            // newest first below; the sorts are deferred and run each time the sequence is
            // enumerated.
            var overview = payload.GetResult(OverviewType.ControlInformation);
            var common = payload.GetResult(OverviewType.CommonInformation);
            var statistics = payload.GetResult(OverviewType.Statistics);
            var errors = payload.GetResult(EventType.Error).OrderByDescending(vm => vm.Timestamp);
            var messages = payload.GetResult(EventType.Message).OrderByDescending(vm => vm.Timestamp);
            var maintenance = payload.GetResult(EventType.Maintenance).OrderByDescending(vm => vm.Timestamp);
            var dailyrides = payload.GetResult(EventType.DailyRide).OrderByDescending(vm => vm.Timestamp);
            var menuhistory = payload.GetResult(EventType.MenuHistory).OrderByDescending(vm => vm.Timestamp);

            // Picks the first item whose exact type is ValueInfoViewModel and whose label is the
            // control-type header, so derived types are not considered; First throws
            // InvalidOperationException when no such item exists, which aborts the whole encode.
            var controlInfo = ((ValueInfoViewModel)overview.Where(item => item.GetType() == typeof(ValueInfoViewModel)).First(c => ((ValueInfoViewModel)c).Label == RStrings.ServiceAndMaintenanceHeaderRowControlType));

            var header = new XHtml("h3", RStrings.LanguageBinder.GetText("report_for_control", controlInfo.Value));
            var dateLine = new XHtml("p", $"{RStrings.MenuDate}: {timestamp.ToLongDateString()}", new XHtml("br"),
                $"{RStrings.Time}: {timestamp.ToShortTimeString()}");

            var signatureApp = new XHtml("p", RStrings.LanguageBinder.GetText("report_generated_by_app", "Hörmann", RStrings.AppName, _appInfo.Version));
            var signatureMenuConcept = new XHtml("p", RStrings.LanguageBinder.GetText("report_for_menuconcept", _lifecycle.MenuConcept.Revision, _lifecycle.MenuConcept.Version));


            //TabLinks
            var tabLinksClasses = "tablinks";

            // The onclick argument equals the id set on the overview panel in CreateDeviceReport,
            // which is how the script finds the panel to show.
            var overviewTabButton = new XHtml("button", RStrings.ServiceAndMaintenanceOverviewTitle);
            overviewTabButton.SetAttributeValue("class", tabLinksClasses);
            overviewTabButton.SetAttributeValue("onclick", $"openTab(event, '{RStrings.ServiceAndMaintenanceOverviewTitle}')");
            overviewTabButton.SetAttributeValue("id", "defaultOpen");

            var eventfeedTabButton = new XHtml("button", RStrings.ServiceAndMaintenanceEventfeedTitle);
            eventfeedTabButton.SetAttributeValue("class", tabLinksClasses);
            // Matches the id given to the event panel in CreateEventsReport.
            eventfeedTabButton.SetAttributeValue("onclick", $"openTab(event, '{RStrings.ServiceAndMaintenanceEventfeedTitle}')");

            var settingsTabButton = new XHtml("button", RStrings.Settings);
            settingsTabButton.SetAttributeValue("class", tabLinksClasses);
            // Matches the id given to the settings panel in CreateSettingsReport.
            settingsTabButton.SetAttributeValue("onclick", $"openTab(event, '{RStrings.Settings}')");


            var tabLinksContainer = new XHtml("div", overviewTabButton, eventfeedTabButton, settingsTabButton);
            tabLinksContainer.SetAttributeValue("class", "tab");

            var deviceReport = CreateDeviceReport(overview, common, statistics);
            var eventReport = CreateEventsReport(errors, messages, maintenance, dailyrides, menuhistory);
            var settingsReport = CreateSettingsReport(payload.Menus);

            // The script text sits in a CDATA section so characters such as < and & are not
            // escaped. The leading "//" text and the trailing " //" turn the CDATA markers into
            // JavaScript line comments, so the browser's script parser ignores them.
            var tabSwitchScript = new XHtml("script", "//", new System.Xml.Linq.XCData($"\n{ReadResourceFile(_filepathReportTabSwitchScript)} //"));

            // Child order is the page order: heading, rule, date, the two signature lines, tab
            // bar, the three panels, and the script last.
            return new XHtml("body", header, HorizontalRule, dateLine, signatureApp, signatureMenuConcept, tabLinksContainer, deviceReport, eventReport, settingsReport, tabSwitchScript);
        }

        /// <summary>
        /// Takes a non-generic IEnumerable so one method can render overview items, events and
        /// menus. Each element gets only the first type check it matches, and elements matching
        /// none are skipped. Missing column titles fall back to CommonTitle, so CreateTable(items)
        /// yields two CommonTitle headers.
        /// </summary>
        private XHtml CreateTable(IEnumerable payload, params string[] columnTitleStrings)
        {
            var tableElement = new XHtml("table");
            var firstTableHeaderElement = new XHtml("th", columnTitleStrings.ElementAtOrDefault(0) ?? RStrings.CommonTitle);
            firstTableHeaderElement.SetAttributeValue("class", "tableFirstRowWidth");

            var tableHeaderRowElement = new XHtml("tr", firstTableHeaderElement, new XHtml("th", columnTitleStrings.ElementAtOrDefault(1) ?? RStrings.CommonTitle));
            tableElement.Add(tableHeaderRowElement);

            foreach (var element in payload)
            {
                // A maintenance item adds two rows: its total value, then its value since the last
                // maintenance, labelled with the label followed by the SinceLastMaintenance text.
                if (element is ValueInfoMaintenanceViewModel vim)
                {
                    tableElement.Add(new XHtml("tr", new XHtml("td", vim.Label), new XHtml("td", vim.Value)));
                    tableElement.Add(new XHtml("tr", new XHtml("td", vim.Label + " " + vim.SinceLastMaintenance), new XHtml("td", vim.SinceLastMaintenanceValue)));
                }
                else if (element is ValueInfoViewModel viewModel)
                {
                    tableElement.Add(new XHtml("tr", new XHtml("td", viewModel.Label), new XHtml("td", viewModel.Value)));
                }
                else if (element is ControlReportMenuViewModel controlReportMenuViewModel)
                {
                    // The menu id is padded to two digits with the invariant culture, e.g. id 3
                    // and name "Speed" give "[03] Speed".
                    tableElement.Add(new XHtml("tr", new XHtml("td", $"[{controlReportMenuViewModel.MenuNumber.Id.ToString("D2", CultureInfo.InvariantCulture)}] {controlReportMenuViewModel.Name}"),
                             new XHtml("td", controlReportMenuViewModel.UserReadableValue)));
                }
                else if (element is EventViewModel eventViewModel)
                {
                    // Event types without a case below keep CommonTitle as their left column; the
                    // right column is always the formatted date.
                    string leftColumn = RStrings.CommonTitle;

                    if (element is WarningEventViewModel warningElement)
                    {
                        leftColumn = $"[{warningElement.MainGroup.Number}] {warningElement.MainGroup.Description}";

                        // With a sub-warning the left column becomes "[main number] main
                        // description : [sub number] sub description"; otherwise only the main
                        // group is shown.
                        if (warningElement.HasSubWarning)
                        {
                            leftColumn = $"[{warningElement.MainGroup.Number}] {warningElement.MainGroup.Description} : " +
                                $"[{warningElement.SubGroup.Number}] {warningElement.SubGroup.Description}";
                        }
                    }
                    else if (element is DailyRidesEventViewModel dailyRidesEventViewModel)
                    {
                        leftColumn = dailyRidesEventViewModel.Text;
                    }
                    else if (element is MaintenanceEventViewModel maintenanceEventViewModel)
                    {
                        leftColumn = maintenanceEventViewModel.Text;
                    }
                    else if (element is MenuHistoryEventViewModel menuHistoryEventViewModel)
                    {
                        var oldValueString = menuHistoryEventViewModel.OldValue.ValueRepresentation;
                        var newValueString = menuHistoryEventViewModel.NewValue.ValueRepresentation;
                        // When the old value reads "--" only "[number] title" is shown; otherwise
                        // the change is added, e.g. number 5, title "Mode", old "1", new "2" gives
                        // "[5] Mode : 1 → 2".
                        leftColumn = $"[{menuHistoryEventViewModel.MenuNumber}] {menuHistoryEventViewModel.Title}" +
                            $"{(oldValueString == "--" ? string.Empty : $" : {oldValueString} → {newValueString}")}";
                    }

                    tableElement.Add(new XHtml("tr",
                            new XHtml("td", leftColumn),
                            new XHtml("td", eventViewModel.FormattedDate)));
                }
            }

            return tableElement;
        }

        /// <summary>
        /// Renders the overview panel as three bold-headed tables with title and value columns:
        /// control, general information and statistics.
        /// </summary>
        private XHtml CreateDeviceReport(System.Collections.IEnumerable control, System.Collections.IEnumerable common, System.Collections.IEnumerable statistics)
        {
            var controlTable = CreateTable(control, RStrings.CommonTitle, RStrings.CommonValue);
            var commonTable = CreateTable(common, RStrings.CommonTitle, RStrings.CommonValue);
            var statisticsTable = CreateTable(statistics, RStrings.CommonTitle, RStrings.CommonValue);

            var content = new XHtml("div",
                new XHtml("p", new XHtml("b", RStrings.Control)),
                controlTable,
                new XHtml("p", new XHtml("b", RStrings.GeneralInformation)),
                commonTable,
                new XHtml("p", new XHtml("b", RStrings.Statistics)),
                statisticsTable);

            content.SetAttributeValue("id", RStrings.ServiceAndMaintenanceOverviewTitle);
            content.SetAttributeValue("class", "tabcontent");

            return content;
        }

        /// <summary>
        /// Sections appear in the order errors, messages, menu history, maintenance, then daily
        /// rides, which differs from the parameter order.
        /// </summary>
        private XHtml CreateEventsReport(IEnumerable<EventBaseViewModel> errors, IEnumerable<EventBaseViewModel> messages,
                    IEnumerable<EventBaseViewModel> maintenance, IEnumerable<EventBaseViewModel> dailyrides, IEnumerable<EventBaseViewModel> menuhistory)
        {
            var errorTable = CreateTable(errors, RStrings.CommonValue, RStrings.Time);
            var messageTable = CreateTable(messages, RStrings.CommonValue, RStrings.Time);
            var menuhistoryTable = CreateTable(menuhistory, RStrings.CommonValue, RStrings.Time);
            var maintenanceTable = CreateTable(maintenance, RStrings.CommonValue, RStrings.Time);
            var dailyrideTable = CreateTable(dailyrides, RStrings.CommonValue, RStrings.Time);

            var container = new XHtml("div");
            container.SetAttributeValue("id", RStrings.ServiceAndMaintenanceEventfeedTitle);
            container.SetAttributeValue("class", "tabcontent");

            // Local helper that appends a bold heading and then its table to the shared container.
            void addParagraph(string header, XHtml table)
            {
                container.Add(new XHtml("p", new XHtml("b", header)));
                container.Add(table);
            }

            // These four sections are always added, even when empty, in which case the table shows
            // only its header row.
            addParagraph(RStrings.EventfeedEventtypeError, errorTable);
            addParagraph(RStrings.EventfeedEventtypeMessage, messageTable);
            addParagraph(RStrings.EventfeedEventtypeMenuhistory, menuhistoryTable);
            addParagraph(RStrings.EventfeedEventtypeMaintenance, maintenanceTable);
            // Daily rides are added only when at least one exists; Any re-runs the deferred sort
            // from CreateBody.
            if (dailyrides.Any())
            {
                addParagraph(RStrings.EventfeedEventtypeDailyride, dailyrideTable);
            }

            return container;
        }

        /// <summary>
        /// Renders the menu settings as a single table with menu and parameter columns inside the
        /// settings panel.
        /// </summary>
        private XHtml CreateSettingsReport(IEnumerable settings)
        {
            var content = CreateTable(settings, RStrings.Menu, RStrings.Parameter);
            var container = new XHtml("div", content);
            container.SetAttributeValue("id", RStrings.Settings);
            container.SetAttributeValue("class", "tabcontent");
            return container;
        }

        #endregion Private Methods
    }
}
