/*
 * Builds a service-and-maintenance report for the connected device and hands it to a mail client
 * for sharing. Execution first runs a loading pipeline to fill a ControlReportPayload; the
 * pipeline is resolved through a child IoC container that carries the device and lifecycle. A
 * failing stage leads to a retry prompt that restarts the whole command. The filled payload is
 * then encoded as plain text for the mail body, and as HTML and Excel files that are attached. The
 * file name and subject come from the overview's control and engine rows, and the body may be cut
 * short to fit a mailto URI.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Torvitec.App.Core.BlueConnect.Api.Devices;
using Torvitec.App.Core.Commands;
using Torvitec.BlueControl.Core.Authorization;
using Torvitec.BlueControl.Core.Contexts;
using Torvitec.BlueControl.Core.Extensions.MvvmCross.IoC;
using Torvitec.BlueControl.Core.Localization;
using Torvitec.BlueControl.Core.Menus;
using Torvitec.BlueControl.Core.Pipelining;
using Torvitec.BlueControl.Core.Pipelining.Exceptions;
using Torvitec.BlueControl.Core.IO;
using Torvitec.BlueControl.Core.ServiceAndMaintenance;
using Torvitec.BlueControl.Core.ServiceAndMaintenance.Overview.Loading;
using Torvitec.BlueControl.Core.ServiceAndMaintenance.Support.Loading;
using Torvitec.BlueControl.Core.Sharing.ControlReport.Encode;
using Torvitec.BlueControl.Core.Sharing.Exceptions;
using Torvitec.Core;
using MvvmCross.IoC;
using Xamarin.Essentials.Interfaces;

namespace Torvitec.BlueControl.Core.Sharing.ControlReport
{
    public class ShareControlReportCommand : AsyncCommand
    {
        /// <summary>
        /// This holds a child of the injected container, not the container itself, so the
        /// registrations made in the constructor stay local to this command.
        /// </summary>
        private readonly IMvxIoCProvider _ioCProvider;
        private readonly IUserDialogs _userDialogs;
        private readonly IAuthorizationService _authorizationService;
        private readonly IConnectionAwareContext _context;
        private readonly ISharingService _sharingService;
        private readonly IFileSystemService _fileSystem;
        private readonly IAppInfo _appInfo;

        public ShareControlReportCommand(
            IMvxIoCProvider ioCProvider,
            IUserDialogs userDialogs,
            IAuthorizationService authorizationService,
            IConnectionAwareContext context,
            ISharingService sharingService,
            IFileSystemService fileSystem,
            IAppInfo appInfo)
        {
            Guard.NotNull(ioCProvider, nameof(ioCProvider));
            Guard.NotNull(userDialogs, nameof(userDialogs));
            Guard.NotNull(authorizationService, nameof(authorizationService));
            Guard.NotNull(context, nameof(context));
            Guard.NotNull(sharingService, nameof(sharingService));
            Guard.NotNull(fileSystem, nameof(fileSystem));
            Guard.NotNull(appInfo, nameof(appInfo));

            // context.Device and context.Lifecycle are read once, here, so pipeline jobs resolved
            // later get the instances that existed when the command was built.
            _ioCProvider = ioCProvider.CreateChildContainer(_ =>
            {
                _.RegisterSingleton(context.Device);
                _.RegisterSingleton(context.Lifecycle);
            });

            _userDialogs = userDialogs;
            _authorizationService = authorizationService;
            _context = context;
            _sharingService = sharingService;
            _fileSystem = fileSystem;
            _appInfo = appInfo;
        }

        protected override bool CanExecuteImpl(object parameter)
        {
            // The command is always executable; whether the report can load is only found out when
            // it runs.
            return true;
        }

        protected override async Task ExecuteAsyncImpl(object parameter)
        {
            // A SharingApp parameter picks the mail client, and any other parameter, including
            // null, falls back to SharingApp.User.
            var mailClient = SharingApp.User;
            if (parameter is SharingApp app)
                mailClient = app;

            var payload = new ControlReportPayload();

            try
            {
                // The loading indicator is disposed as the exception leaves the using block, so it
                // is gone before the retry dialog appears.
                using (_userDialogs.Loading(Strings.ServiceAndMaintenanceReportLoadingText))
                {
                    await LoadContentAsync(payload).ConfigureAwait(false);
                }
            }
            catch (StageFailedException)
            {
                var retry = await ShowRetryDialogAsync().ConfigureAwait(false);
                if (!retry)
                    return;

                // A retry re-enters this method with the same parameter and a fresh payload, so
                // each attempt reloads every stage; retries repeat as long as the user keeps
                // choosing Retry.
                await ExecuteAsyncImpl(parameter).ConfigureAwait(false);
                return;
            }

            // Local time with the invariant culture gives a sortable stamp in the yyyyMMdd-HHmmss
            // form, with ASCII digits whatever the device locale.
            var now = DateTime.Now.ToString("yyyyMMdd-HHmmss", CultureInfo.InvariantCulture);
            // First throws if no overview row carries the control-type label; the engine row is
            // optional and selects between the two naming branches below.
            var control = payload.Overview.OfType<ValueInfoViewModel>().First(c => c.Label ==
                Strings.ServiceAndMaintenanceHeaderRowControlType);
            var engine = payload.Overview.OfType<ValueInfoViewModel>().FirstOrDefault(c => c.Label ==
                Strings.ServiceAndMaintenanceHeaderRowEngineType);
            string fileName;
            string subject;
            if (engine == null)
            {
                // Spaces become dashes, so a control value of "A B" gives a name ending in "_A-B".
                fileName = "Report_" + now + "_" + control.Value.Replace(" ", "-");
                subject = Strings.Control + " " + control.Value + " " +
                    Strings.ServiceAndMaintenanceHeaderRowEngineType;
            }
            else
            {
                fileName = "Report_" + now + "_" + engine.Value.Replace(" ", "-") +
                           "_" + control.Value.Replace(" ", "-");
                subject = Strings.Control + " " + control.Value + " " +
                    Strings.ServiceAndMaintenanceHeaderRowEngineType + " " + engine.Value;
            }

            // The same text is used as the mail body and, on the truncating path, as the content
            // of the .txt attachment.
            var body = new ControlReportTextEncoder(_context.Lifecycle, _appInfo).Encode(payload);
            var reportHtmlAttachment = BuildHtmlAttachment(payload, fileName);
            var reportExcelAttachment = BuildExcelAttachment(payload, fileName);

            var email = new EmailConfiguration
            {
                Subject = subject,
                Body = body,
                Attachments =
                {
                    reportHtmlAttachment, 
                    reportExcelAttachment
                }
            };

            // The DoP prefix is only added for users granted the Service role, and only when the
            // payload has a non-blank DoP number. It is added before the length limit is computed,
            // so its characters count against the body.
            if (IsService && !string.IsNullOrWhiteSpace(payload.DopNumber))
            {
                email.Subject = "[DoP " + payload.DopNumber + "] " + email.Subject;
            }

            // The mailto URI is length-limited, so outside of a custom mail client on platforms other than
            // Unix and macOS the full report is attached as a text file and the body is truncated with a hint.
            if (mailClient != SharingApp.Custom && 
                Environment.OSVersion.Platform != PlatformID.Unix && 
                Environment.OSVersion.Platform != PlatformID.MacOSX)
            {
                // The .txt path is added to Attachments before the limit is summed, so its length
                // reduces the room left for the body.
                var reportFilePath = _fileSystem.Path.Combine(_fileSystem.CacheDirectory, fileName + ".txt");
                _fileSystem.File.WriteAllText(reportFilePath, body);
                email.Attachments.Add(reportFilePath);

                const int maxMailUriLength = 1800;
                var mailToBaseLength = "mailto:?subject=&body=&to".Length + 112;
                var appendix = "\n" + Strings.ReportUwpMailtoLengthHint;
                // With an empty To list, a 60-character subject, 300 characters of attachment
                // paths and a 50-character appendix, the limit is 1800 - 137 - 60 - 0 - 300 - 50 =
                // 1253.
                var limit = maxMailUriLength - mailToBaseLength - email.Subject.Length -
                            email.To.Sum(x => x.Length) - email.Attachments.Sum(x => x.Length) - appendix.Length;

                // A negative result is clamped to 0, which leaves a body that holds only the hint.
                limit = Math.Max(0, limit);
                // A body longer than the limit keeps its first limit characters and then ends with the hint.
                if (body.Length > limit)
                    email.Body = body.Substring(0, limit).Insert(limit, appendix);
            }

            try
            {
                await _sharingService.SendEmailAsync(email, mailClient).ConfigureAwait(false);
            }
            catch (MailClientNotFoundException)
            {
                // A missing mail client is reported to the user instead of failing the command;
                // other exceptions from SendEmailAsync propagate.
                await _userDialogs.AlertAsync(Strings.ServiceAndMaintenanceReportMailClientMissing).ConfigureAwait(false);
            }
        }

        private Task LoadContentAsync(ControlReportPayload payload)
        {
            // ControlSpecifics supplies the section builders and event-feed jobs that depend on
            // the connected control.
            var specifics = new ControlSpecifics(_context);
            // Jobs are added in a fixed order: DoP number, menus, common information, control
            // information, statistics, then the event-feed jobs appended by specifics.
            var builder = new PipelineBuilder(_ioCProvider,
                _ioCProvider.Resolve<IStageConstructionService>())
                .Add<DopNumberLoadingJob>()
                .Add<MenusLoadingJob>(_context.Lifecycle)
                .Add<CommonInformationLoadJob>()
                .Add<ControlInformationLoadJob>(specifics.CreateControlInformationSectionBuilder())
                .Add<StatisticsLoadJob>(specifics.CreateStatisticsSectionBuilder());

            specifics.AddEventFeedLoadJobs(builder);

            var pipeline = builder
                .ThrowOnFailure()
                .Build();

            // A default token means the run cannot be cancelled. ExecuteAsyncImpl catches
            // StageFailedException from this run to offer a retry.
            return pipeline.RunAsync(payload, default(System.Threading.CancellationToken));
        }

        private string BuildHtmlAttachment(ControlReportPayload payload, string fileName)
        {
            var encoder = new ControlReportHtmlEncoder(_context.Lifecycle, _appInfo);
            var htmlDocument = encoder.Encode(payload);
            var filename = fileName + ".html";
            // The file goes into the cache directory under the shared base name, so the HTML,
            // Excel and text attachments differ only by extension.
            var filePath = _fileSystem.Path.Combine(_fileSystem.CacheDirectory, filename);
            var contents = htmlDocument.ToString();
            _fileSystem.File.WriteAllText(filePath, contents);

            return filePath;
        }

        private string BuildExcelAttachment(ControlReportPayload payload, string fileName)
        {
            var encoder = new ControlReportExcelEncoder(_fileSystem);
            var input = new ControlReportExcelEncoderInput(payload, fileName + ".xlsx");
            // The Excel encoder writes the file itself through the file system service, and only
            // its absolute path is returned for attaching.
            var file = encoder.Encode(input);

            return file.AbsolutePath;
        }

        private Task<bool> ShowRetryDialogAsync()
        {
            var alertConfig = new ConfirmConfig
            {
                Title = Strings.ServiceAndMaintenanceReportLoadingFailedTitle,
                Message = Strings.ServiceAndMaintenanceReportLoadingFailedMessage,
                CancelText = Strings.CommonCancel,
                OkText = Strings.CommonRetry
            };

            // The task yields true when the user picks Retry (the OK button) and false on Cancel.
            return _userDialogs.ConfirmAsync(alertConfig);
        }

        /// <summary>
        /// The permission is checked against the current authorization context on each access, so
        /// it reflects the role at send time.
        /// </summary>
        private bool IsService =>
            _authorizationService.CurrentContext.IsGranted(Role.Service);
    }
}
