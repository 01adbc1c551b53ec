namespace Torvitec.BlueControl.Core.Localization
{
    // clang-format off

    using System.CodeDom.Compiler;

    [GeneratedCode("t4 translations compiler", "1")]
    public static class StringKeys
    {
        public const string AppName = "app_name";
        public const string Id = "id";
        public const string Welcome = "welcome";
        public const string CommonOk = "common_ok";
        public const string CommonConfirm = "common_confirm";
        public const string CommonConnecting = "common_connecting";
        public const string CommonCancel = "common_cancel";
        public const string CommonYes = "common_yes";
        public const string CommonNo = "common_no";
        public const string CommonLoading = "common_loading";
        public const string CommonTransmitting = "common_transmitting";
        public const string CommonDisconnect = "common_disconnect";
        public const string CommonForceDisconnect = "common_force_disconnect";
        public const string CommonDisconnectLong = "common_disconnect_long";
        public const string CommonReset = "common_reset";
        public const string CommonRetry = "common_retry";
        public const string CommonCopy = "common_copy";
        public const string CommonEmpty = "common_empty";
        public const string CommonSave = "common_save";
        public const string CommonTimestampFormatDatetime = "common_timestamp_format_datetime";
        public const string CommonUnknownValue = "common_unknown_value";
        public const string CommonValue = "common_value";
        public const string CommonNovalue = "common_novalue";
        public const string CommonTitle = "common_title";
        public const string CommonOpen = "common_open";
        public const string CommonSelect = "common_select";
        public const string CommonShare = "common_share";
        public const string CommonDelete = "common_delete";
        public const string RoleOperator = "role_operator";
        public const string RoleService = "role_service";
        public const string Version = "version";
        public const string Enrollment = "enrollment";
        public const string EnrollmentCaption = "enrollment_caption";
        public const string EnrollmentAsServiceCaption = "enrollment_as_service_caption";
        public const string Password = "password";
        public const string Login = "login";
        public const string EnterPassword = "enter_password";
        public const string ConfigurationsHeader = "configurations_header";
        public const string ConfigurationsApplySetting = "configurations_apply_setting";
        public const string ConfigurationsApplySettingText = "configurations_apply_setting_text";
        public const string DatacodeScanListAllAvailableDevices = "datacode_scan_list_all_available_devices";
        public const string DatacodeScanWhereIsTheQrCode = "datacode_scan_where_is_the_qr_code";
        public const string DatacodeScanTeachingHeader = "datacode_scan_teaching_header";
        public const string DatacodeScanTeachingSubheader = "datacode_scan_teaching_subheader";
        public const string DatacodeScanTemplateDescription = "datacode_scan_template_description";
        public const string DevicesInRangeTitle = "devices_in_range_title";
        public const string DevicesInRangeSubheader = "devices_in_range_subheader";
        public const string ManageTemplates = "manage_templates";
        public const string DatacodeScanImportTitle = "datacode_scan_import_title";
        public const string DatacodeScanImportHeader = "datacode_scan_import_header";
        public const string DatacodeScanImportSubheader = "datacode_scan_import_subheader";
        public const string DatacodeScanImportDescription = "datacode_scan_import_description";
        public const string DatacodeScanImportError = "datacode_scan_import_error";
        public const string DatacodeScanImportSuccess = "datacode_scan_import_success";
        public const string DatacodeScanCameraNoaccess = "datacode_scan_camera_noaccess";
        public const string DatacodeScanErrorNoControlCode = "datacode_scan_error_no_control_code";
        public const string DatacodeScanErrorDeviceNotNearby = "datacode_scan_error_device_not_nearby";
        public const string ConnectOperatorUnteached = "connect_operator_unteached";
        public const string ConnectFailedTitle = "connect_failed_title";
        public const string ConnectFailedDefault = "connect_failed_default";
        public const string ConnectFailedWithErrorcode = "connect_failed_with_errorcode";
        public const string ConnectFailedUnknownVersion = "connect_failed_unknown_version";
        public const string MenuHeader = "menu_header";
        public const string MenuPrefix = "menu_prefix";
        public const string LicensesActionTitle = "licenses_action_title";
        public const string LicensesViewTitle = "licenses_view_title";
        public const string LicensesViewEmpty = "licenses_view_empty";
        public const string ImprintActionTitle = "imprint_action_title";
        public const string ImprintViewTitle = "imprint_view_title";
        public const string ImprintInfoVersion = "imprint_info_version";
        public const string ImprintInfoBuildVersion = "imprint_info_build_version";
        public const string ImprintText = "imprint_text";
        public const string ButtonSaveNext = "button_save_next";
        public const string MenuNoValue = "menu_no_value";
        public const string MenuConceptSelectionTitle = "menu_concept_selection_title";
        public const string MenuConceptSelectionDescription = "menu_concept_selection_description";
        public const string MenuConceptUnknownEngineTitle = "menu_concept_unknown_engine_title";
        public const string MenuConceptUnknownEngineDescription = "menu_concept_unknown_engine_description";
        public const string MenuSearchHint = "menu_search_hint";
        public const string Template = "template";
        public const string TemplateSave = "template_save";
        public const string TemplateSaveMessage = "template_save_message";
        public const string TemplateSaveEmptyNameMessage = "template_save_empty_name_message";
        public const string TemplateSaveExistingNameMessage = "template_save_existing_name_message";
        public const string TemplateSaveExistingIncompatibleMessage = "template_save_existing_incompatible_message";
        public const string TemplateSaveSuccessCreate = "template_save_success_create";
        public const string TemplateSaveSuccessOverwrite = "template_save_success_overwrite";
        public const string TemplateLastChanged = "template_last_changed";
        public const string TemplateCreated = "template_created";
        public const string TemplateExportMultipleTemplatesFilename = "template_export_multiple_templates_filename";
        public const string TemplateImport = "template_import";
        public const string TemplateImportCancelled = "template_import_cancelled";
        public const string TemplateImportSaved = "template_import_saved";
        public const string TemplateImportLoginInfo = "template_import_login_info";
        public const string TemplateImportCancelTitle = "template_import_cancel_title";
        public const string TemplateImportLoading = "template_import_loading";
        public const string TemplateImportFailedTitle = "template_import_failed_title";
        public const string TemplateImportFailedNotReadable = "template_import_failed_not_readable";
        public const string TemplateImportFailedVersionMismatch = "template_import_failed_version_mismatch";
        public const string TemplateImportLoginResetTitle = "template_import_login_reset_title";
        public const string TemplateImportLoginResetMessage = "template_import_login_reset_message";
        public const string TemplateImportMultipleTitle = "template_import_multiple_title";
        public const string TemplateImportMultipleCaption = "template_import_multiple_caption";
        public const string TemplateImportMultipleButtonTitle = "template_import_multiple_button_title";
        public const string TemplateImportMultipleCancelled = "template_import_multiple_cancelled";
        public const string TemplateImportMultipleAbortDialogTitle = "template_import_multiple_abort_dialog_title";
        public const string TemplateImportMultipleAbortDialogMessage = "template_import_multiple_abort_dialog_message";
        public const string TemplateImportMultipleAbortDialogCancel = "template_import_multiple_abort_dialog_cancel";
        public const string TemplateImportMultipleAbortDialogConfirm = "template_import_multiple_abort_dialog_confirm";
        public const string TemplateImportMultipleFailedDialogTitle = "template_import_multiple_failed_dialog_title";
        public const string TemplateImportMultipleFailedDialogMessage = "template_import_multiple_failed_dialog_message";
        public const string TemplateImportMultipleEmptyDialogTitle = "template_import_multiple_empty_dialog_title";
        public const string TemplateImportMultipleEmptyDialogMessage = "template_import_multiple_empty_dialog_message";
        public const string TemplateImportMultipleSuccessMessage = "template_import_multiple_success_message";
        public const string MenuNumericalUnitMm = "menu_numerical_unit_mm";
        public const string PermissionRequestTitle = "permission_request_title";
        public const string PermissionAlertdisabledTitle = "permission_alertdisabled_title";
        public const string PermissionAlertdisabledMessage = "permission_alertdisabled_message";
        public const string PermissionAlertdisabledOpensettings = "permission_alertdisabled_opensettings";
        public const string PermissionAlertrestrictedTitle = "permission_alertrestricted_title";
        public const string PermissionAlertrestrictedMessage = "permission_alertrestricted_message";
        public const string PermissionSetBluetoothscan = "permission_set_bluetoothscan";
        public const string PermissionSetTeachnewdevice = "permission_set_teachnewdevice";
        public const string PermissionRationaleLocationBluetoothscan = "permission_rationale_location_bluetoothscan";
        public const string PermissionRationaleCameraDatascan = "permission_rationale_camera_datascan";
        public const string NoConnectionWithoutBluetooth = "no_connection_without_bluetooth";
        public const string NoScanWithoutBluetooth = "no_scan_without_bluetooth";
        public const string BluetoothUnavailable = "bluetooth_unavailable";
        public const string BluetoothDeactivatedMessage = "bluetooth_deactivated_message";
        public const string LocationServicesDisabled = "location_services_disabled";
        public const string LocationPermissionDenied = "location_permission_denied";
        public const string ActionTurnOnBluetooth = "action_turn_on_bluetooth";
        public const string ActionTurnOnLocationServices = "action_turn_on_location_services";
        public const string ActionGrantPermission = "action_grant_permission";
        public const string TemplateConfigurationTitle = "template_configuration_title";
        public const string TemplateConfigurationHeaderTitle = "template_configuration_header_title";
        public const string TemplateConfigurationHeaderText = "template_configuration_header_text";
        public const string TemplateConfigurationTemplateNameError = "template_configuration_template_name_error";
        public const string TemplateConfigurationTemplateNameAlreadyUsedError = "template_configuration_template_name_already_used_error";
        public const string TemplateConfigurationCreateTemplateButtonText = "template_configuration_create_template_button_text";
        public const string TemplateConfigurationCancelTitle = "template_configuration_cancel_title";
        public const string TemplateConfigurationCancelMessage = "template_configuration_cancel_message";
        public const string TemplateExportTitle = "template_export_title";
        public const string TemplateExportSummary = "template_export_summary";
        public const string TemplateExportSummarySingle = "template_export_summary_single";
        public const string TemplateDeleteMultipleTitle = "template_delete_multiple_title";
        public const string TemplateDeleteMultipleAlertTitle = "template_delete_multiple_alert_title";
        public const string TemplateDeleteMultipleAlertMessageMany = "template_delete_multiple_alert_message_many";
        public const string TemplateDeleteMultipleAlertMessageOne = "template_delete_multiple_alert_message_one";
        public const string TemplateDeleteMultipleToastMessageMany = "template_delete_multiple_toast_message_many";
        public const string TemplateDeleteMultipleToastMessageOne = "template_delete_multiple_toast_message_one";
        public const string TemplateDeleteTitle = "template_delete_title";
        public const string TemplateDeleteAlertTitle = "template_delete_alert_title";
        public const string TemplateDeleteAlertMessage = "template_delete_alert_message";
        public const string TemplateDeleteAlertCancel = "template_delete_alert_cancel";
        public const string TemplateDeleteAlertOk = "template_delete_alert_ok";
        public const string TemplateDeleteSuccessMessage = "template_delete_success_message";
        public const string TemplateMigrationProgress = "template_migration_progress";
        public const string ActionScanGateInfo = "action_scan_gate_info";
        public const string MenuConditionsDependentchangedSingular = "menu_conditions_dependentchanged_singular";
        public const string MenuConditionsDependentchangedPlural = "menu_conditions_dependentchanged_plural";
        public const string ActionManualCommissioning = "action_manual_commissioning";
        public const string ActionCommissioningFromTemplate = "action_commissioning_from_template";
        public const string SelectCommissioningTitle = "select_commissioning_title";
        public const string SelectCommissioningCaption = "select_commissioning_caption";
        public const string InitialMenuSettingsOverviewTitle = "initial_menu_settings_overview_title";
        public const string InitialMenuSettingsOverviewCaption = "initial_menu_settings_overview_caption";
        public const string InitialMenuSettingsOverviewCancelMessage = "initial_menu_settings_overview_cancel_message";
        public const string InitialMenuSettingsTransmitSuccess = "initial_menu_settings_transmit_success";
        public const string InitialMenuSettingsTransmitFailure = "initial_menu_settings_transmit_failure";
        public const string InitialMenuSettingsCompletionTitle = "initial_menu_settings_completion_title";
        public const string InitialMenuSettingsCompletionMessage = "initial_menu_settings_completion_message";
        public const string InitialMenuSettingsCompletionDisconnect = "initial_menu_settings_completion_disconnect";
        public const string InitialMenuSettingsCompletionSettings = "initial_menu_settings_completion_settings";
        public const string InitialMenuSettingsDopIncompatibleControl = "initial_menu_settings_dop_incompatible_control";
        public const string SelectTemplateSelectionTitle = "select_template_selection_title";
        public const string SelectTemplateSelectionCaption = "select_template_selection_caption";
        public const string SelectTemplateSelectionCount = "select_template_selection_count";
        public const string SelectTemplateExportTemplatesTitle = "select_template_export_templates_title";
        public const string SelectTemplateEditTitle = "select_template_edit_title";
        public const string SelectTemplateTitle = "select_template_title";
        public const string SelectTemplateCaption = "select_template_caption";
        public const string SelectTemplateNew = "select_template_new";
        public const string DisconnectFromDevice = "disconnect_from_device";
        public const string DisconnectFromDeviceConfirm = "disconnect_from_device_confirm";
        public const string DisconnectFromDeviceProgress = "disconnect_from_device_progress";
        public const string DisconnectFromDeviceFailedTitle = "disconnect_from_device_failed_title";
        public const string DisconnectFromDeviceFailedMessage = "disconnect_from_device_failed_message";
        public const string DisconnectFromDeviceUncommittedModificationsMessage = "disconnect_from_device_uncommitted_modifications_message";
        public const string DisconnectFromDeviceUncommittedModificationsConfirm = "disconnect_from_device_uncommitted_modifications_confirm";
        public const string DisconnectLostTitle = "disconnect_lost_title";
        public const string DisconnectLostMessage = "disconnect_lost_message";
        public const string DisconnectLostDisconnect = "disconnect_lost_disconnect";
        public const string ReconnectFailureTitle = "reconnect_failure_title";
        public const string ReconnectFailureGenericMessage = "reconnect_failure_generic_message";
        public const string RememberMe = "remember_me";
        public const string WrongPassword = "wrong_password";
        public const string TransmitToControl = "transmit_to_control";
        public const string MenuDate = "menu_date";
        public const string MenuUnknown = "menu_unknown";
        public const string MenuManualControl = "menu_manual_control";
        public const string MenuManualControlTransmitTemplate = "menu_manual_control_transmit_template";
        public const string MenuManualControlInstruction = "menu_manual_control_instruction";
        public const string MenuManualControlWaiting = "menu_manual_control_waiting";
        public const string MenuManualControlFailed = "menu_manual_control_failed";
        public const string MenuManualControlFailedTitle = "menu_manual_control_failed_title";
        public const string MenuManualControlFailedMessage = "menu_manual_control_failed_message";
        public const string MenuManualControlAcknowledgeErrorWaiting = "menu_manual_control_acknowledge_error_waiting";
        public const string MenuManualControlUncancellableTitle = "menu_manual_control_uncancellable_title";
        public const string MenuManualControlUncancellableMessage = "menu_manual_control_uncancellable_message";
        public const string MenuManualControlCancel = "menu_manual_control_cancel";
        public const string MenuManualControlMarkedForTransmission = "menu_manual_control_marked_for_transmission";
        public const string MenuNumericRangePlaceholder = "menu_numeric_range_placeholder";
        public const string MenuNumericRangeViolation = "menu_numeric_range_violation";
        public const string Time = "time";
        public const string ReviewAutoChangedMenusTitle = "review_auto_changed_menus_title";
        public const string ReviewAutoChangedMenusCaption = "review_auto_changed_menus_caption";
        public const string ReviewAutoChangedMenusCancelMessage = "review_auto_changed_menus_cancel_message";
        public const string ReviewAutoChangedMenusCompleteMessage = "review_auto_changed_menus_complete_message";
        public const string ReviewAutoChangedMenusInformMessage = "review_auto_changed_menus_inform_message";
        public const string ReviewAutoChangedMenusInformTitle = "review_auto_changed_menus_inform_title";
        public const string ServiceAndMaintenanceOverviewControlInformationTitle = "service_and_maintenance_overview_control_information_title";
        public const string ServiceAndMaintenanceOverviewControlInformationMenu = "service_and_maintenance_overview_control_information_menu";
        public const string ServiceAndMaintenanceOverviewControlInformationShow = "service_and_maintenance_overview_control_information_show";
        public const string ServiceAndMaintenanceOverviewControlInformationLastMaintenance = "service_and_maintenance_overview_control_information_last_maintenance";
        public const string ServiceAndMaintenanceOverviewControlInformationGeneralInfo = "service_and_maintenance_overview_control_information_general_info";
        public const string ServiceAndMaintenanceOverviewDopNumberShow = "service_and_maintenance_overview_dop_number_show";
        public const string ServiceAndMaintenanceOverviewDopNumberFetching = "service_and_maintenance_overview_dop_number_fetching";
        public const string ServiceAndMaintenanceOverviewDopNumberInvalid = "service_and_maintenance_overview_dop_number_invalid";
        public const string ServiceAndMaintenanceOverviewDopNumberError = "service_and_maintenance_overview_dop_number_error";
        public const string ServiceAndMaintenanceOverviewDopNumberTitle = "service_and_maintenance_overview_dop_number_title";
        public const string ServiceAndMaintenanceOverviewDopNumberSuccess = "service_and_maintenance_overview_dop_number_success";
        public const string ServiceAndMaintenanceOverviewDopNumberDialogTitle = "service_and_maintenance_overview_dop_number_dialog_title";
        public const string ServiceAndMaintenanceOverviewDopNumberDialogTitleNotSet = "service_and_maintenance_overview_dop_number_dialog_title_not_set";
        public const string ServiceAndMaintenanceOverviewDopNumberDialogDetailText = "service_and_maintenance_overview_dop_number_dialog_detail_text";
        public const string ServiceAndMaintenanceOverviewDopNumberDialogTextfieldTitle = "service_and_maintenance_overview_dop_number_dialog_textfield_title";
        public const string ServiceAndMaintenanceOverviewDopNumberDialogSavingDopTitle = "service_and_maintenance_overview_dop_number_dialog_saving_dop_title";
        public const string ServiceAndMaintenanceOverviewDopNumberDialogSavingDopSuccess = "service_and_maintenance_overview_dop_number_dialog_saving_dop_success";
        public const string ServiceAndMaintenanceOverviewDopNumberDialogSavingDopFailure = "service_and_maintenance_overview_dop_number_dialog_saving_dop_failure";
        public const string ServiceAndMaintenanceOverviewResetMaintenanceIntervalTitle = "service_and_maintenance_overview_reset_maintenance_interval_title";
        public const string ServiceAndMaintenanceOverviewResetMaintenanceIntervalCaption = "service_and_maintenance_overview_reset_maintenance_interval_caption";
        public const string ServiceAndMaintenanceOverviewResetMaintenanceIntervalSuccess = "service_and_maintenance_overview_reset_maintenance_interval_success";
        public const string ServiceAndMaintenanceOverviewResetMaintenanceIntervalFailureTitle = "service_and_maintenance_overview_reset_maintenance_interval_failure_title";
        public const string ServiceAndMaintenanceOverviewResetMaintenanceIntervalFailureMessage = "service_and_maintenance_overview_reset_maintenance_interval_failure_message";
        public const string ServiceAndMaintenanceOverviewTitle = "service_and_maintenance_overview_title";
        public const string ServiceAndMaintenanceEventfeedTitle = "service_and_maintenance_eventfeed_title";
        public const string ServiceAndMaintenanceEventfeedDailyRidesUnknown = "service_and_maintenance_eventfeed_daily_rides_unknown";
        public const string ServiceAndMaintenanceEventfeedDailyRidesStop = "service_and_maintenance_eventfeed_daily_rides_stop";
        public const string ServiceAndMaintenanceEventfeedDailyRidesOpen = "service_and_maintenance_eventfeed_daily_rides_open";
        public const string ServiceAndMaintenanceEventfeedDailyRidesClose = "service_and_maintenance_eventfeed_daily_rides_close";
        public const string ServiceAndMaintenanceEventfeedDailyRidesPartial = "service_and_maintenance_eventfeed_daily_rides_partial";
        public const string ServiceAndMaintenanceEventfeedDailyRidesRwa = "service_and_maintenance_eventfeed_daily_rides_rwa";
        public const string ServiceAndMaintenanceEventfeedDailyRidesVentilation = "service_and_maintenance_eventfeed_daily_rides_ventilation";
        public const string ServiceAndMaintenanceEventfeedMaintenancePerformed = "service_and_maintenance_eventfeed_maintenance_performed";
        public const string ServiceAndMaintenanceEventfeedIncomplete = "service_and_maintenance_eventfeed_incomplete";
        public const string ServiceAndMaintenanceSettingsContextMenu99Title = "service_and_maintenance_settings_context_menu99_title";
        public const string ServiceAndMaintenanceSettingsTitle = "service_and_maintenance_settings_title";
        public const string ServiceAndMaintenanceSettingsTransmitMenuChanges = "service_and_maintenance_settings_transmit_menu_changes";
        public const string ServiceAndMaintenanceSettingsSaveAsTemplateTitle = "service_and_maintenance_settings_save_as_template_title";
        public const string ServiceAndMaintenanceSettingsReloadingTitle = "service_and_maintenance_settings_reloading_title";
        public const string ServiceAndMaintenanceWarningsLongtitle = "service_and_maintenance_warnings_longtitle";
        public const string ServiceAndMaintenanceHeaderStatistics = "service_and_maintenance_header_statistics";
        public const string ServiceAndMaintenanceHeaderControlInformation = "service_and_maintenance_header_control_information";
        public const string ServiceAndMaintenanceHeaderEventpreview = "service_and_maintenance_header_eventpreview";
        public const string ServiceAndMaintenanceHeaderErrors = "service_and_maintenance_header_errors";
        public const string ServiceAndMaintenanceHeaderLatestchange = "service_and_maintenance_header_latestchange";
        public const string ServiceAndMaintenanceHeaderRowInitialCommissioning = "service_and_maintenance_header_row_initial_commissioning";
        public const string ServiceAndMaintenanceHeaderRowLastMaintenance = "service_and_maintenance_header_row_last_maintenance";
        public const string ServiceAndMaintenanceHeaderRowRunningTime = "service_and_maintenance_header_row_running_time";
        public const string ServiceAndMaintenanceHeaderRowOperatingHours = "service_and_maintenance_header_row_operating_hours";
        public const string ServiceAndMaintenanceHeaderRowOperatingCycles = "service_and_maintenance_header_row_operating_cycles";
        public const string ServiceAndMaintenanceHeaderColumnOverall = "service_and_maintenance_header_column_overall";
        public const string ServiceAndMaintenanceHeaderColumnSinceLastMaintenance = "service_and_maintenance_header_column_since_last_maintenance";
        public const string ServiceAndMaintenanceHeaderRowControlType = "service_and_maintenance_header_row_control_type";
        public const string ServiceAndMaintenanceHeaderRowEngineType = "service_and_maintenance_header_row_engine_type";
        public const string ServiceAndMaintenanceHeaderRowControlSoftwareVersion = "service_and_maintenance_header_row_control_software_version";
        public const string ServiceAndMaintenanceHeaderRowDisplaySoftwareVersion = "service_and_maintenance_header_row_display_software_version";
        public const string ServiceAndMaintenanceLoading = "service_and_maintenance_loading";
        public const string ServiceAndMaintenanceLoadfailure = "service_and_maintenance_loadfailure";
        public const string ServiceAndMaintenanceLoadingErrorFailure = "service_and_maintenance_loading_error_failure";
        public const string ServiceAndMaintenanceLoadingRetryOrShowPartial = "service_and_maintenance_loading_retry_or_show_partial";
        public const string ServiceAndMaintenanceRetry = "service_and_maintenance_retry";
        public const string ServiceAndMaintenancePartialContentShow = "service_and_maintenance_partial_content_show";
        public const string ServiceAndMaintenanceReloaded = "service_and_maintenance_reloaded";
        public const string ServiceAndMaintenanceLoadingMenuconcept = "service_and_maintenance_loading_menuconcept";
        public const string ServiceAndMaintenanceLoadingStartingmode = "service_and_maintenance_loading_startingmode";
        public const string ServiceAndMaintenanceNeverMaintained = "service_and_maintenance_never_maintained";
        public const string ServiceAndMaintenanceReportExport = "service_and_maintenance_report_export";
        public const string ServiceAndMaintenanceReportOutlookNotFound = "service_and_maintenance_report_outlook_not_found";
        public const string ServiceAndMaintenanceReportLoadingText = "service_and_maintenance_report_loading_text";
        public const string ServiceAndMaintenanceReportLoadingFailedTitle = "service_and_maintenance_report_loading_failed_title";
        public const string ServiceAndMaintenanceReportLoadingFailedMessage = "service_and_maintenance_report_loading_failed_message";
        public const string ServiceAndMaintenanceReportMailClientMissing = "service_and_maintenance_report_mail_client_missing";
        public const string ServiceAndMaintenanceLearningTripFailedUnteachedControl = "service_and_maintenance_learning_trip_failed_unteached_control";
        public const string WarningfilterAvailableTitle = "warningfilter_available_title";
        public const string WarningfilterUnavailableTitle = "warningfilter_unavailable_title";
        public const string WarningfilterIncludeerrors = "warningfilter_includeerrors";
        public const string WarningfilterIncludemessages = "warningfilter_includemessages";
        public const string WarningUnknown = "warning_unknown";
        public const string WarningSubUnknown = "warning_sub_unknown";
        public const string DeviceconnectionConnecting = "deviceconnection_connecting";
        public const string TransmitMenuChanges = "transmit_menu_changes";
        public const string TransmitMenuChangesLong = "transmit_menu_changes_long";
        public const string RevertMenuChanges = "revert_menu_changes";
        public const string RevertMenuChangesLong = "revert_menu_changes_long";
        public const string RevertMenuChangesFailed = "revert_menu_changes_failed";
        public const string MenuChangesAccepted = "menu_changes_accepted";
        public const string MenuChangesFailed = "menu_changes_failed";
        public const string ResetDataCaption = "reset_data_caption";
        public const string MenuFunctionalFollowingprocedureRequired = "menu_functional_followingprocedure_required";
        public const string MenuFunctionalFollowingprocedureNotrequired = "menu_functional_followingprocedure_notrequired";
        public const string MenuFunctionalTypeNoneDescription = "menu_functional_type_none_description";
        public const string MenuFunctionalTypeConfirmSequenceDescription = "menu_functional_type_confirm_sequence_description";
        public const string MenuFunctionalTypeLearningTripDescription = "menu_functional_type_learning_trip_description";
        public const string EventfeedMenuhistoryPreviousvalue = "eventfeed_menuhistory_previousvalue";
        public const string EventfeedEventtypeMessage = "eventfeed_eventtype_message";
        public const string EventfeedEventtypeError = "eventfeed_eventtype_error";
        public const string EventfeedEventtypeMaintenance = "eventfeed_eventtype_maintenance";
        public const string EventfeedEventtypeDailyride = "eventfeed_eventtype_dailyride";
        public const string EventfeedEventtypeMenuhistory = "eventfeed_eventtype_menuhistory";
        public const string EventfeedAtLeastOneActiveFilter = "eventfeed_at_least_one_active_filter";
        public const string EventfeedSectionUnknown = "eventfeed_section_unknown";
        public const string ServiceAndMaintenanceOverviewSerialnumber = "service_and_maintenance_overview_serialnumber";
        public const string ServiceAndMaintenanceOverviewStatisticsCompleteDoorCycles = "service_and_maintenance_overview_statistics_complete_door_cycles";
        public const string ServiceAndMaintenanceOverviewStatisticsIncompleteDoorCycles = "service_and_maintenance_overview_statistics_incomplete_door_cycles";
        public const string ServiceAndMaintenanceOverviewStatisticsOperatingHours = "service_and_maintenance_overview_statistics_operating_hours";
        public const string ServiceAndMaintenanceOverviewStatisticsRunningTime = "service_and_maintenance_overview_statistics_running_time";
        public const string ServiceAndMaintenanceOverviewStatisticsPowerOnCount = "service_and_maintenance_overview_statistics_power_on_count";
        public const string ServiceAndMaintenanceOverviewStatisticsRelearningTripForce = "service_and_maintenance_overview_statistics_relearning_trip_force";
        public const string ServiceAndMaintenanceOverviewStatisticsRelearningTripPosition = "service_and_maintenance_overview_statistics_relearning_trip_position";
        public const string ServiceAndMaintenanceOverviewStatisticsCounterDrive = "service_and_maintenance_overview_statistics_counter_drive";
        public const string ServiceAndMaintenanceOverviewStatisticsCounterReverseDrive = "service_and_maintenance_overview_statistics_counter_reverse_drive";
        public const string ServiceAndMaintenanceOverviewUnitSeconds = "service_and_maintenance_overview_unit_seconds";
        public const string ServiceAndMaintenanceOverviewUnitMinute = "service_and_maintenance_overview_unit_minute";
        public const string ServiceAndMaintenanceOverviewUnitMinutes = "service_and_maintenance_overview_unit_minutes";
        public const string ServiceAndMaintenanceOverviewUnitHours = "service_and_maintenance_overview_unit_hours";
        public const string ServiceAndMaintenanceSynchronizeTimeFailed = "service_and_maintenance_synchronize_time_failed";
        public const string GeneralInformation = "general_information";
        public const string Statistics = "statistics";
        public const string Control = "control";
        public const string ControlInformation = "control_information";
        public const string Settings = "settings";
        public const string Parameter = "parameter";
        public const string Menu = "menu";
        public const string ReportGeneratedByApp = "report_generated_by_app";
        public const string ReportForControl = "report_for_control";
        public const string ReportForMenuconcept = "report_for_menuconcept";
        public const string ReportUwpMailtoLengthHint = "report_uwp_mailto_length_hint";
        public const string ReportEventfeedEventtype = "report_eventfeed_eventtype";
        public const string ReportEventfeedDescription1 = "report_eventfeed_description1";
        public const string ReportEventfeedDescription2 = "report_eventfeed_description2";
        public const string AuthorizationLogout = "authorization_logout";
        public const string AuthorizationLogoutTitle = "authorization_logout_title";
        public const string AuthorizationLogoutMessage = "authorization_logout_message";
        public const string AuthorizationLogoutConfirm = "authorization_logout_confirm";
        public const string ControlResponseTitle = "control_response_title";
        public const string ControlResponseUndefined = "control_response_undefined";
        public const string ControlResponseLearnedPower = "control_response_learned_power";
        public const string ControlResponseHcpCount = "control_response_hcp_count";
        public const string ControlResponseRadioCodeSaved = "control_response_radio_code_saved";
        public const string ControlResponseRadioCodeLearnable = "control_response_radio_code_learnable";
        public const string ControlResponseRadioCodeDeleted = "control_response_radio_code_deleted";
        public const string QrCodePositionTitle = "qr_code_position_title";
        public const string QrCodePositionText = "qr_code_position_text";
        public const string QrCodeGatePositionText = "qr_code_gate_position_text";
        public const string SharingOutlook = "sharing_outlook";
        public const string SharingOutlookOpening = "sharing_outlook_opening";
        public const string SharingOther = "sharing_other";
        public const string WarningsDetailedInformationTitle = "warnings_detailed_information_title";
        public const string MenuInfoSingle = "menu_info_single";
        public const string MenuInfoCombined = "menu_info_combined";
        public const string MenuInfoLabel = "menu_info_label";
        public const string InvalidFormat = "invalid_format";
        public const string ServiceAndMaintenanceOverviewDopNumberDialogDetailTextNotSet = "service_and_maintenance_overview_dop_number_dialog_detail_text_not_set";
        public const string ServiceAndMaintenanceOverviewDopNumberDialogErrorInvalidDop = "service_and_maintenance_overview_dop_number_dialog_error_invalid_dop";
        public const string BluetoothUnavailableMessage = "bluetooth_unavailable_message";
        public const string ServiceAndMaintenanceOverviewDopNumberTooShortTitle = "service_and_maintenance_overview_dop_number_too_short_title";
        public const string ServiceAndMaintenanceOverviewDopNumberTooShortMessage = "service_and_maintenance_overview_dop_number_too_short_message";
        public const string InitialMenuSettingsInvalidDopTitle = "initial_menu_settings_invalid_dop_title";
        public const string InitialMenuSettingsInvalidDopMessage = "initial_menu_settings_invalid_dop_message";
        public const string ServiceAndMaintenanceOverviewUnitHour = "service_and_maintenance_overview_unit_hour";
        public const string MockDeviceUnteached = "mock_device_unteached";
        public const string MockDeviceTeached = "mock_device_teached";
        public const string MenuConceptControlSelectionDescription = "menu_concept_control_selection_description";
        public const string GateControlPrefix = "gate_control_prefix";
        public const string LoadingBridgePrefix = "loading_bridge_prefix";
        public const string MenuConceptControlTypeSelectionDescription = "menu_concept_control_type_selection_description";
        public const string ServiceAndMaintenanceHeaderRowDocklevellerOperatingCycles = "service_and_maintenance_header_row_dockleveller_operating_cycles";
        public const string ServiceAndMaintenanceHeaderDocklevellerControlInformation = "service_and_maintenance_header_dockleveller_control_information";
        public const string MockDevices = "mock_devices";
        public const string MockDevicesShow = "mock_devices_show";
        public const string MockDevicesHide = "mock_devices_hide";
        public const string SupportedControls = "supported_controls";

        public static System.Collections.Generic.IEnumerable<string> All { get; } = new System.Collections.Generic.List<string>
        {
            "app_name",
            "id",
            "welcome",
            "common_ok",
            "common_confirm",
            "common_connecting",
            "common_cancel",
            "common_yes",
            "common_no",
            "common_loading",
            "common_transmitting",
            "common_disconnect",
            "common_force_disconnect",
            "common_disconnect_long",
            "common_reset",
            "common_retry",
            "common_copy",
            "common_empty",
            "common_save",
            "common_timestamp_format_datetime",
            "common_unknown_value",
            "common_value",
            "common_novalue",
            "common_title",
            "common_open",
            "common_select",
            "common_share",
            "common_delete",
            "role_operator",
            "role_service",
            "version",
            "enrollment",
            "enrollment_caption",
            "enrollment_as_service_caption",
            "password",
            "login",
            "enter_password",
            "configurations_header",
            "configurations_apply_setting",
            "configurations_apply_setting_text",
            "datacode_scan_list_all_available_devices",
            "datacode_scan_where_is_the_qr_code",
            "datacode_scan_teaching_header",
            "datacode_scan_teaching_subheader",
            "datacode_scan_template_description",
            "devices_in_range_title",
            "devices_in_range_subheader",
            "manage_templates",
            "datacode_scan_import_title",
            "datacode_scan_import_header",
            "datacode_scan_import_subheader",
            "datacode_scan_import_description",
            "datacode_scan_import_error",
            "datacode_scan_import_success",
            "datacode_scan_camera_noaccess",
            "datacode_scan_error_no_control_code",
            "datacode_scan_error_device_not_nearby",
            "connect_operator_unteached",
            "connect_failed_title",
            "connect_failed_default",
            "connect_failed_with_errorcode",
            "connect_failed_unknown_version",
            "menu_header",
            "menu_prefix",
            "licenses_action_title",
            "licenses_view_title",
            "licenses_view_empty",
            "imprint_action_title",
            "imprint_view_title",
            "imprint_info_version",
            "imprint_info_build_version",
            "imprint_text",
            "button_save_next",
            "menu_no_value",
            "menu_concept_selection_title",
            "menu_concept_selection_description",
            "menu_concept_unknown_engine_title",
            "menu_concept_unknown_engine_description",
            "menu_search_hint",
            "template",
            "template_save",
            "template_save_message",
            "template_save_empty_name_message",
            "template_save_existing_name_message",
            "template_save_existing_incompatible_message",
            "template_save_success_create",
            "template_save_success_overwrite",
            "template_last_changed",
            "template_created",
            "template_export_multiple_templates_filename",
            "template_import",
            "template_import_cancelled",
            "template_import_saved",
            "template_import_login_info",
            "template_import_cancel_title",
            "template_import_loading",
            "template_import_failed_title",
            "template_import_failed_not_readable",
            "template_import_failed_version_mismatch",
            "template_import_login_reset_title",
            "template_import_login_reset_message",
            "template_import_multiple_title",
            "template_import_multiple_caption",
            "template_import_multiple_button_title",
            "template_import_multiple_cancelled",
            "template_import_multiple_abort_dialog_title",
            "template_import_multiple_abort_dialog_message",
            "template_import_multiple_abort_dialog_cancel",
            "template_import_multiple_abort_dialog_confirm",
            "template_import_multiple_failed_dialog_title",
            "template_import_multiple_failed_dialog_message",
            "template_import_multiple_empty_dialog_title",
            "template_import_multiple_empty_dialog_message",
            "template_import_multiple_success_message",
            "menu_numerical_unit_mm",
            "permission_request_title",
            "permission_alertdisabled_title",
            "permission_alertdisabled_message",
            "permission_alertdisabled_opensettings",
            "permission_alertrestricted_title",
            "permission_alertrestricted_message",
            "permission_set_bluetoothscan",
            "permission_set_teachnewdevice",
            "permission_rationale_location_bluetoothscan",
            "permission_rationale_camera_datascan",
            "no_connection_without_bluetooth",
            "no_scan_without_bluetooth",
            "bluetooth_unavailable",
            "bluetooth_deactivated_message",
            "location_services_disabled",
            "location_permission_denied",
            "action_turn_on_bluetooth",
            "action_turn_on_location_services",
            "action_grant_permission",
            "template_configuration_title",
            "template_configuration_header_title",
            "template_configuration_header_text",
            "template_configuration_template_name_error",
            "template_configuration_template_name_already_used_error",
            "template_configuration_create_template_button_text",
            "template_configuration_cancel_title",
            "template_configuration_cancel_message",
            "template_export_title",
            "template_export_summary",
            "template_export_summary_single",
            "template_delete_multiple_title",
            "template_delete_multiple_alert_title",
            "template_delete_multiple_alert_message_many",
            "template_delete_multiple_alert_message_one",
            "template_delete_multiple_toast_message_many",
            "template_delete_multiple_toast_message_one",
            "template_delete_title",
            "template_delete_alert_title",
            "template_delete_alert_message",
            "template_delete_alert_cancel",
            "template_delete_alert_ok",
            "template_delete_success_message",
            "template_migration_progress",
            "action_scan_gate_info",
            "menu_conditions_dependentchanged_singular",
            "menu_conditions_dependentchanged_plural",
            "action_manual_commissioning",
            "action_commissioning_from_template",
            "select_commissioning_title",
            "select_commissioning_caption",
            "initial_menu_settings_overview_title",
            "initial_menu_settings_overview_caption",
            "initial_menu_settings_overview_cancel_message",
            "initial_menu_settings_transmit_success",
            "initial_menu_settings_transmit_failure",
            "initial_menu_settings_completion_title",
            "initial_menu_settings_completion_message",
            "initial_menu_settings_completion_disconnect",
            "initial_menu_settings_completion_settings",
            "initial_menu_settings_dop_incompatible_control",
            "select_template_selection_title",
            "select_template_selection_caption",
            "select_template_selection_count",
            "select_template_export_templates_title",
            "select_template_edit_title",
            "select_template_title",
            "select_template_caption",
            "select_template_new",
            "disconnect_from_device",
            "disconnect_from_device_confirm",
            "disconnect_from_device_progress",
            "disconnect_from_device_failed_title",
            "disconnect_from_device_failed_message",
            "disconnect_from_device_uncommitted_modifications_message",
            "disconnect_from_device_uncommitted_modifications_confirm",
            "disconnect_lost_title",
            "disconnect_lost_message",
            "disconnect_lost_disconnect",
            "reconnect_failure_title",
            "reconnect_failure_generic_message",
            "remember_me",
            "wrong_password",
            "transmit_to_control",
            "menu_date",
            "menu_unknown",
            "menu_manual_control",
            "menu_manual_control_transmit_template",
            "menu_manual_control_instruction",
            "menu_manual_control_waiting",
            "menu_manual_control_failed",
            "menu_manual_control_failed_title",
            "menu_manual_control_failed_message",
            "menu_manual_control_acknowledge_error_waiting",
            "menu_manual_control_uncancellable_title",
            "menu_manual_control_uncancellable_message",
            "menu_manual_control_cancel",
            "menu_manual_control_marked_for_transmission",
            "menu_numeric_range_placeholder",
            "menu_numeric_range_violation",
            "time",
            "review_auto_changed_menus_title",
            "review_auto_changed_menus_caption",
            "review_auto_changed_menus_cancel_message",
            "review_auto_changed_menus_complete_message",
            "review_auto_changed_menus_inform_message",
            "review_auto_changed_menus_inform_title",
            "service_and_maintenance_overview_control_information_title",
            "service_and_maintenance_overview_control_information_menu",
            "service_and_maintenance_overview_control_information_show",
            "service_and_maintenance_overview_control_information_last_maintenance",
            "service_and_maintenance_overview_control_information_general_info",
            "service_and_maintenance_overview_dop_number_show",
            "service_and_maintenance_overview_dop_number_fetching",
            "service_and_maintenance_overview_dop_number_invalid",
            "service_and_maintenance_overview_dop_number_error",
            "service_and_maintenance_overview_dop_number_title",
            "service_and_maintenance_overview_dop_number_success",
            "service_and_maintenance_overview_dop_number_dialog_title",
            "service_and_maintenance_overview_dop_number_dialog_title_not_set",
            "service_and_maintenance_overview_dop_number_dialog_detail_text",
            "service_and_maintenance_overview_dop_number_dialog_textfield_title",
            "service_and_maintenance_overview_dop_number_dialog_saving_dop_title",
            "service_and_maintenance_overview_dop_number_dialog_saving_dop_success",
            "service_and_maintenance_overview_dop_number_dialog_saving_dop_failure",
            "service_and_maintenance_overview_reset_maintenance_interval_title",
            "service_and_maintenance_overview_reset_maintenance_interval_caption",
            "service_and_maintenance_overview_reset_maintenance_interval_success",
            "service_and_maintenance_overview_reset_maintenance_interval_failure_title",
            "service_and_maintenance_overview_reset_maintenance_interval_failure_message",
            "service_and_maintenance_overview_title",
            "service_and_maintenance_eventfeed_title",
            "service_and_maintenance_eventfeed_daily_rides_unknown",
            "service_and_maintenance_eventfeed_daily_rides_stop",
            "service_and_maintenance_eventfeed_daily_rides_open",
            "service_and_maintenance_eventfeed_daily_rides_close",
            "service_and_maintenance_eventfeed_daily_rides_partial",
            "service_and_maintenance_eventfeed_daily_rides_rwa",
            "service_and_maintenance_eventfeed_daily_rides_ventilation",
            "service_and_maintenance_eventfeed_maintenance_performed",
            "service_and_maintenance_eventfeed_incomplete",
            "service_and_maintenance_settings_context_menu99_title",
            "service_and_maintenance_settings_title",
            "service_and_maintenance_settings_transmit_menu_changes",
            "service_and_maintenance_settings_save_as_template_title",
            "service_and_maintenance_settings_reloading_title",
            "service_and_maintenance_warnings_longtitle",
            "service_and_maintenance_header_statistics",
            "service_and_maintenance_header_control_information",
            "service_and_maintenance_header_eventpreview",
            "service_and_maintenance_header_errors",
            "service_and_maintenance_header_latestchange",
            "service_and_maintenance_header_row_initial_commissioning",
            "service_and_maintenance_header_row_last_maintenance",
            "service_and_maintenance_header_row_running_time",
            "service_and_maintenance_header_row_operating_hours",
            "service_and_maintenance_header_row_operating_cycles",
            "service_and_maintenance_header_column_overall",
            "service_and_maintenance_header_column_since_last_maintenance",
            "service_and_maintenance_header_row_control_type",
            "service_and_maintenance_header_row_engine_type",
            "service_and_maintenance_header_row_control_software_version",
            "service_and_maintenance_header_row_display_software_version",
            "service_and_maintenance_loading",
            "service_and_maintenance_loadfailure",
            "service_and_maintenance_loading_error_failure",
            "service_and_maintenance_loading_retry_or_show_partial",
            "service_and_maintenance_retry",
            "service_and_maintenance_partial_content_show",
            "service_and_maintenance_reloaded",
            "service_and_maintenance_loading_menuconcept",
            "service_and_maintenance_loading_startingmode",
            "service_and_maintenance_never_maintained",
            "service_and_maintenance_report_export",
            "service_and_maintenance_report_outlook_not_found",
            "service_and_maintenance_report_loading_text",
            "service_and_maintenance_report_loading_failed_title",
            "service_and_maintenance_report_loading_failed_message",
            "service_and_maintenance_report_mail_client_missing",
            "service_and_maintenance_learning_trip_failed_unteached_control",
            "warningfilter_available_title",
            "warningfilter_unavailable_title",
            "warningfilter_includeerrors",
            "warningfilter_includemessages",
            "warning_unknown",
            "warning_sub_unknown",
            "deviceconnection_connecting",
            "transmit_menu_changes",
            "transmit_menu_changes_long",
            "revert_menu_changes",
            "revert_menu_changes_long",
            "revert_menu_changes_failed",
            "menu_changes_accepted",
            "menu_changes_failed",
            "reset_data_caption",
            "menu_functional_followingprocedure_required",
            "menu_functional_followingprocedure_notrequired",
            "menu_functional_type_none_description",
            "menu_functional_type_confirm_sequence_description",
            "menu_functional_type_learning_trip_description",
            "eventfeed_menuhistory_previousvalue",
            "eventfeed_eventtype_message",
            "eventfeed_eventtype_error",
            "eventfeed_eventtype_maintenance",
            "eventfeed_eventtype_dailyride",
            "eventfeed_eventtype_menuhistory",
            "eventfeed_at_least_one_active_filter",
            "eventfeed_section_unknown",
            "service_and_maintenance_overview_serialnumber",
            "service_and_maintenance_overview_statistics_complete_door_cycles",
            "service_and_maintenance_overview_statistics_incomplete_door_cycles",
            "service_and_maintenance_overview_statistics_operating_hours",
            "service_and_maintenance_overview_statistics_running_time",
            "service_and_maintenance_overview_statistics_power_on_count",
            "service_and_maintenance_overview_statistics_relearning_trip_force",
            "service_and_maintenance_overview_statistics_relearning_trip_position",
            "service_and_maintenance_overview_statistics_counter_drive",
            "service_and_maintenance_overview_statistics_counter_reverse_drive",
            "service_and_maintenance_overview_unit_seconds",
            "service_and_maintenance_overview_unit_minute",
            "service_and_maintenance_overview_unit_minutes",
            "service_and_maintenance_overview_unit_hours",
            "service_and_maintenance_synchronize_time_failed",
            "general_information",
            "statistics",
            "control",
            "control_information",
            "settings",
            "parameter",
            "menu",
            "report_generated_by_app",
            "report_for_control",
            "report_for_menuconcept",
            "report_uwp_mailto_length_hint",
            "report_eventfeed_eventtype",
            "report_eventfeed_description1",
            "report_eventfeed_description2",
            "authorization_logout",
            "authorization_logout_title",
            "authorization_logout_message",
            "authorization_logout_confirm",
            "control_response_title",
            "control_response_undefined",
            "control_response_learned_power",
            "control_response_hcp_count",
            "control_response_radio_code_saved",
            "control_response_radio_code_learnable",
            "control_response_radio_code_deleted",
            "qr_code_position_title",
            "qr_code_position_text",
            "qr_code_gate_position_text",
            "sharing_outlook",
            "sharing_outlook_opening",
            "sharing_other",
            "warnings_detailed_information_title",
            "menu_info_single",
            "menu_info_combined",
            "menu_info_label",
            "invalid_format",
            "service_and_maintenance_overview_dop_number_dialog_detail_text_not_set",
            "service_and_maintenance_overview_dop_number_dialog_error_invalid_dop",
            "bluetooth_unavailable_message",
            "service_and_maintenance_overview_dop_number_too_short_title",
            "service_and_maintenance_overview_dop_number_too_short_message",
            "initial_menu_settings_invalid_dop_title",
            "initial_menu_settings_invalid_dop_message",
            "service_and_maintenance_overview_unit_hour",
            "mock_device_unteached",
            "mock_device_teached",
            "menu_concept_control_selection_description",
            "gate_control_prefix",
            "loading_bridge_prefix",
            "menu_concept_control_type_selection_description",
            "service_and_maintenance_header_row_dockleveller_operating_cycles",
            "service_and_maintenance_header_dockleveller_control_information",
            "mock_devices",
            "mock_devices_show",
            "mock_devices_hide",
            "supported_controls"
        };
    }
}
