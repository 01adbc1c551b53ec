namespace Torvitec.BlueControl.Core.Localization
{
    using global::System;
    using global::System.CodeDom.Compiler;
    using MvvmCross;
    using MvvmCross.Localization;
	using Torvitec.BlueControl.Core.Menus.Concept.Indexing;

using Torvitec.BlueControl.Core.Device;

    [GeneratedCode("t4 translations compiler", "1")]
    public static class Strings
    {
        public static string MockDeviceName(Control control, Engine engine, bool teached = false) {
            string fmt = teached ? MockDeviceTeached : MockDeviceUnteached;
            return global::System.String.Format(global::System.Globalization.CultureInfo.CurrentCulture, fmt, MenuConceptIndex.DeviceNameFor(control, engine, false, " "));
        }
    

        public static IMvxLanguageBinder LanguageBinder
        {
            get { return Mvx.IoCProvider.Resolve<IMvxLanguageBinder>(); }
        }
        
        public static string AppName
        {
            get { return LanguageBinder.GetText("app_name"); }
        }
        
        public static string Id
        {
            get { return LanguageBinder.GetText("id"); }
        }
        
        public static string Welcome
        {
            get { return LanguageBinder.GetText("welcome"); }
        }
        
        public static string CommonOk
        {
            get { return LanguageBinder.GetText("common_ok"); }
        }
        
        public static string CommonConfirm
        {
            get { return LanguageBinder.GetText("common_confirm"); }
        }
        
        public static string CommonConnecting
        {
            get { return LanguageBinder.GetText("common_connecting"); }
        }
        
        public static string CommonCancel
        {
            get { return LanguageBinder.GetText("common_cancel"); }
        }

		public static string CommonYes
		{
			get { return LanguageBinder.GetText("common_yes"); }
		}

		public static string CommonNo
		{
			get { return LanguageBinder.GetText("common_no"); }
		}
		
		public static string CommonLoading
        {
            get { return LanguageBinder.GetText("common_loading"); }
        }
        
        public static string CommonTransmitting
        {
            get { return LanguageBinder.GetText("common_transmitting"); }
        }
        
        public static string CommonDisconnect
        {
            get { return LanguageBinder.GetText("common_disconnect"); }
        }
        
        public static string CommonForceDisconnect
        {
            get { return LanguageBinder.GetText("common_force_disconnect"); }
        }
        
        public static string CommonDisconnectLong
        {
            get { return LanguageBinder.GetText("common_disconnect_long"); }
        }
        
        public static string CommonReset
        {
            get { return LanguageBinder.GetText("common_reset"); }
        }
        
        public static string CommonRetry
        {
            get { return LanguageBinder.GetText("common_retry"); }
        }
        public static string CommonCopy
        {
            get { return LanguageBinder.GetText("common_copy"); }
        }
        
        public static string CommonEmpty
        {
            get { return LanguageBinder.GetText("common_empty"); }
        }
        
        public static string CommonSave
        {
            get { return LanguageBinder.GetText("common_save"); }
        }
        
        public static string CommonTimestampFormatDatetime
        {
            get { return LanguageBinder.GetText("common_timestamp_format_datetime"); }
        }
        
        public static string CommonUnknownValue
        {
            get { return LanguageBinder.GetText("common_unknown_value"); }
        }
        
        public static string CommonValue
        {
            get { return LanguageBinder.GetText("common_value"); }
        }
        
        public static string CommonNovalue
        {
            get { return LanguageBinder.GetText("common_novalue"); }
        }
        
        public static string CommonTitle
        {
            get { return LanguageBinder.GetText("common_title"); }
        }
        
        public static string CommonOpen
        {
            get { return LanguageBinder.GetText("common_open"); }
        }
        
        public static string CommonSelect
        {
            get { return LanguageBinder.GetText("common_select"); }
        }
        
        public static string CommonShare
        {
            get { return LanguageBinder.GetText("common_share"); }
        }
        
        public static string CommonDelete
        {
            get { return LanguageBinder.GetText("common_delete"); }
        }
        
        public static string RoleOperator
        {
            get { return LanguageBinder.GetText("role_operator"); }
        }

        public static string RoleService
        {
            get { return LanguageBinder.GetText("role_service"); }
        }
        
        public static string Version
        {
            get { return LanguageBinder.GetText("version"); }
        }
        
        public static string Enrollment
        {
            get { return LanguageBinder.GetText("enrollment"); }
        }
        
        public static string EnrollmentCaption
        {
            get { return LanguageBinder.GetText("enrollment_caption"); }
        }
        
        public static string EnrollmentAsServiceCaption
        {
            get { return LanguageBinder.GetText("enrollment_as_service_caption"); }
        }
        
        public static string Password
        {
            get { return LanguageBinder.GetText("password"); }
        }
        
        public static string Login
        {
            get { return LanguageBinder.GetText("login"); }
        }
        
        public static string EnterPassword
        {
            get { return LanguageBinder.GetText("enter_password"); }
        }
        
        public static string ConfigurationsHeader
        {
            get { return LanguageBinder.GetText("configurations_header"); }
        }
        
        public static string ConfigurationsApplySetting
        {
            get { return LanguageBinder.GetText("configurations_apply_setting"); }
        }
        
        public static string ConfigurationsApplySettingText
        {
            get { return LanguageBinder.GetText("configurations_apply_setting_text"); }
        }
        
        public static string DatacodeScanListAllAvailableDevices
        {
            get { return LanguageBinder.GetText("datacode_scan_list_all_available_devices"); }
        }
        
        public static string DatacodeScanWhereIsTheQrCode
        {
            get { return LanguageBinder.GetText("datacode_scan_where_is_the_qr_code"); }
        }
        
        public static string DatacodeScanTeachingHeader
        {
            get { return LanguageBinder.GetText("datacode_scan_teaching_header"); }
        }
        
        public static string DatacodeScanTeachingSubheader
        {
            get { return LanguageBinder.GetText("datacode_scan_teaching_subheader"); }
        }
        
        public static string DatacodeScanTemplateDescription
        {
            get { return LanguageBinder.GetText("datacode_scan_template_description"); }
        }
        
        public static string DevicesInRangeTitle
        {
            get { return LanguageBinder.GetText("devices_in_range_title"); }
        }
        
        public static string DevicesInRangeSubheader
        {
            get { return LanguageBinder.GetText("devices_in_range_subheader"); }
        }
        
        public static string ManageTemplates
        {
            get { return LanguageBinder.GetText("manage_templates"); }
        }
        
        public static string DatacodeScanImportTitle
        {
            get { return LanguageBinder.GetText("datacode_scan_import_title"); }
        }
        
        public static string DatacodeScanImportHeader
        {
            get { return LanguageBinder.GetText("datacode_scan_import_header"); }
        }
        
        public static string DatacodeScanImportSubheader
        {
            get { return LanguageBinder.GetText("datacode_scan_import_subheader"); }
        }
        
        public static string DatacodeScanImportDescription
        {
            get { return LanguageBinder.GetText("datacode_scan_import_description"); }
        }
        
        public static string DatacodeScanImportError
        {
            get { return LanguageBinder.GetText("datacode_scan_import_error"); }
        }
        
        public static string DatacodeScanImportSuccess
        {
            get { return LanguageBinder.GetText("datacode_scan_import_success"); }
        }
        
        public static string DatacodeScanCameraNoaccess
        {
            get { return LanguageBinder.GetText("datacode_scan_camera_noaccess"); }
        }
        
        public static string DatacodeScanErrorNoControlCode
        {
            get { return LanguageBinder.GetText("datacode_scan_error_no_control_code"); }
        }
        
        public static string DatacodeScanErrorDeviceNotNearby
        {
            get { return LanguageBinder.GetText("datacode_scan_error_device_not_nearby"); }
        }
        
        public static string ConnectOperatorUnteached
        {
            get { return LanguageBinder.GetText("connect_operator_unteached"); }
        }
        
        public static string ConnectFailedTitle
        {
            get { return LanguageBinder.GetText("connect_failed_title"); }
        }
        
        public static string ConnectFailedDefault
        {
            get { return LanguageBinder.GetText("connect_failed_default"); }
        }
        
        public static string ConnectFailedWithErrorcode
        {
            get { return LanguageBinder.GetText("connect_failed_with_errorcode"); }
        }
        
        public static string ConnectFailedUnknownVersion
        {
            get { return LanguageBinder.GetText("connect_failed_unknown_version"); }
        }
        
        public static string MenuHeader
        {
            get { return LanguageBinder.GetText("menu_header"); }
        }
        
        public static string MenuPrefix
        {
            get { return LanguageBinder.GetText("menu_prefix"); }
        }
        
        public static string LicensesActionTitle
        {
            get { return LanguageBinder.GetText("licenses_action_title"); }
        }
        
        public static string LicensesViewTitle
        {
            get { return LanguageBinder.GetText("licenses_view_title"); }
        }
        
        public static string LicensesViewEmpty
        {
            get { return LanguageBinder.GetText("licenses_view_empty"); }
        }
        
        public static string ImprintActionTitle
        {
            get { return LanguageBinder.GetText("imprint_action_title"); }
        }
        
        public static string ImprintViewTitle
        {
            get { return LanguageBinder.GetText("imprint_view_title"); }
        }
        
        public static string ImprintInfoVersion
        {
            get { return LanguageBinder.GetText("imprint_info_version"); }
        }
        
        public static string ImprintInfoBuildVersion
        {
            get { return LanguageBinder.GetText("imprint_info_build_version"); }
        }
        
        public static string ImprintText
        {
            get { return LanguageBinder.GetText("imprint_text"); }
        }
        
        public static string ButtonSaveNext
        {
            get { return LanguageBinder.GetText("button_save_next"); }
        }
        
        public static string MenuNoValue
        {
            get { return LanguageBinder.GetText("menu_no_value"); }
        }
        
        public static string MenuConceptSelectionTitle
        {
            get { return LanguageBinder.GetText("menu_concept_selection_title"); }
        }
        
        public static string MenuConceptSelectionDescription
        {
            get { return LanguageBinder.GetText("menu_concept_selection_description"); }
        }
        
        public static string MenuConceptUnknownEngineTitle
        {
            get { return LanguageBinder.GetText("menu_concept_unknown_engine_title"); }
        }
        
        public static string MenuConceptUnknownEngineDescription
        {
            get { return LanguageBinder.GetText("menu_concept_unknown_engine_description"); }
        }
        
        public static string MenuSearchHint
        {
            get { return LanguageBinder.GetText("menu_search_hint"); }
        }
        
        public static string Template
        {
            get { return LanguageBinder.GetText("template"); }
        }
        
        public static string TemplateSave
        {
            get { return LanguageBinder.GetText("template_save"); }
        }
        
        public static string TemplateSaveMessage
        {
            get { return LanguageBinder.GetText("template_save_message"); }
        }
        
        public static string TemplateSaveEmptyNameMessage
        {
            get { return LanguageBinder.GetText("template_save_empty_name_message"); }
        }
        
        public static string TemplateSaveExistingNameMessage
        {
            get { return LanguageBinder.GetText("template_save_existing_name_message"); }
        }
        
        public static string TemplateSaveExistingIncompatibleMessage
        {
            get { return LanguageBinder.GetText("template_save_existing_incompatible_message"); }
        }
        
        public static string TemplateSaveSuccessCreate
        {
            get { return LanguageBinder.GetText("template_save_success_create"); }
        }
        
        public static string TemplateSaveSuccessOverwrite
        {
            get { return LanguageBinder.GetText("template_save_success_overwrite"); }
        }
        
        public static string TemplateLastChanged
        {
            get { return LanguageBinder.GetText("template_last_changed"); }
        }
        
        public static string TemplateCreated
        {
            get { return LanguageBinder.GetText("template_created"); }
        }
        
        public static string TemplateExportMultipleTemplatesFilename
        {
            get { return LanguageBinder.GetText("template_export_multiple_templates_filename"); }
        }
        
        public static string TemplateImport
        {
            get { return LanguageBinder.GetText("template_import"); }
        }
        
        public static string TemplateImportCancelled
        {
            get { return LanguageBinder.GetText("template_import_cancelled"); }
        }
        
        public static string TemplateImportSaved
        {
            get { return LanguageBinder.GetText("template_import_saved"); }
        }
        
        public static string TemplateImportLoginInfo
        {
            get { return LanguageBinder.GetText("template_import_login_info"); }
        }
        
        public static string TemplateImportCancelTitle
        {
            get { return LanguageBinder.GetText("template_import_cancel_title"); }
        }
        
        public static string TemplateImportLoading
        {
            get { return LanguageBinder.GetText("template_import_loading"); }
        }
        
        public static string TemplateImportFailedTitle
        {
            get { return LanguageBinder.GetText("template_import_failed_title"); }
        }
        
        public static string TemplateImportFailedNotReadable
        {
            get { return LanguageBinder.GetText("template_import_failed_not_readable"); }
        }
        
        public static string TemplateImportFailedVersionMismatch
        {
            get { return LanguageBinder.GetText("template_import_failed_version_mismatch"); }
        }
        
        public static string TemplateImportLoginResetTitle
        {
            get { return LanguageBinder.GetText("template_import_login_reset_title"); }
        }
        
        public static string TemplateImportLoginResetMessage
        {
            get { return LanguageBinder.GetText("template_import_login_reset_message"); }
        }
        
        public static string TemplateImportMultipleTitle
        {
            get { return LanguageBinder.GetText("template_import_multiple_title"); }
        }
        
        public static string TemplateImportMultipleCaption
        {
            get { return LanguageBinder.GetText("template_import_multiple_caption"); }
        }
        
        public static string TemplateImportMultipleButtonTitle
        {
            get { return LanguageBinder.GetText("template_import_multiple_button_title"); }
        }
        
        public static string TemplateImportMultipleCancelled
        {
            get { return LanguageBinder.GetText("template_import_multiple_cancelled"); }
        }
        
        public static string TemplateImportMultipleAbortDialogTitle
        {
            get { return LanguageBinder.GetText("template_import_multiple_abort_dialog_title"); }
        }
        
        public static string TemplateImportMultipleAbortDialogMessage
        {
            get { return LanguageBinder.GetText("template_import_multiple_abort_dialog_message"); }
        }
        
        public static string TemplateImportMultipleAbortDialogCancel
        {
            get { return LanguageBinder.GetText("template_import_multiple_abort_dialog_cancel"); }
        }
        
        public static string TemplateImportMultipleAbortDialogConfirm
        {
            get { return LanguageBinder.GetText("template_import_multiple_abort_dialog_confirm"); }
        }
        
        public static string TemplateImportMultipleFailedDialogTitle
        {
            get { return LanguageBinder.GetText("template_import_multiple_failed_dialog_title"); }
        }
        
        public static string TemplateImportMultipleFailedDialogMessage
        {
            get { return LanguageBinder.GetText("template_import_multiple_failed_dialog_message"); }
        }
        
        public static string TemplateImportMultipleEmptyDialogTitle
        {
            get { return LanguageBinder.GetText("template_import_multiple_empty_dialog_title"); }
        }
        
        public static string TemplateImportMultipleEmptyDialogMessage
        {
            get { return LanguageBinder.GetText("template_import_multiple_empty_dialog_message"); }
        }
        
        public static string TemplateImportMultipleSuccessMessage
        {
            get { return LanguageBinder.GetText("template_import_multiple_success_message"); }
        }
        
        public static string MenuNumericalUnitMm
        {
            get { return LanguageBinder.GetText("menu_numerical_unit_mm"); }
        }
        
        public static string PermissionRequestTitle
        {
            get { return LanguageBinder.GetText("permission_request_title"); }
        }
        
        public static string PermissionAlertdisabledTitle
        {
            get { return LanguageBinder.GetText("permission_alertdisabled_title"); }
        }
        
        public static string PermissionAlertdisabledMessage
        {
            get { return LanguageBinder.GetText("permission_alertdisabled_message"); }
        }
        
        public static string PermissionAlertdisabledOpensettings
        {
            get { return LanguageBinder.GetText("permission_alertdisabled_opensettings"); }
        }
        
        public static string PermissionAlertrestrictedTitle
        {
            get { return LanguageBinder.GetText("permission_alertrestricted_title"); }
        }
        
        public static string PermissionAlertrestrictedMessage
        {
            get { return LanguageBinder.GetText("permission_alertrestricted_message"); }
        }
        
        public static string PermissionSetBluetoothscan
        {
            get { return LanguageBinder.GetText("permission_set_bluetoothscan"); }
        }
        
        public static string PermissionSetTeachnewdevice
        {
            get { return LanguageBinder.GetText("permission_set_teachnewdevice"); }
        }
        
        public static string PermissionRationaleLocationBluetoothscan
        {
            get { return LanguageBinder.GetText("permission_rationale_location_bluetoothscan"); }
        }
        
        public static string PermissionRationaleCameraDatascan
        {
            get { return LanguageBinder.GetText("permission_rationale_camera_datascan"); }
        }
        
        public static string NoConnectionWithoutBluetooth
        {
            get { return LanguageBinder.GetText("no_connection_without_bluetooth"); }
        }
        
        public static string NoScanWithoutBluetooth
        {
            get { return LanguageBinder.GetText("no_scan_without_bluetooth"); }
        }
        
        public static string BluetoothUnavailable
        {
            get { return LanguageBinder.GetText("bluetooth_unavailable"); }
        }
        
        public static string BluetoothDeactivatedMessage
        {
            get { return LanguageBinder.GetText("bluetooth_deactivated_message"); }
        }
        
        public static string LocationServicesDisabled
        {
            get { return LanguageBinder.GetText("location_services_disabled"); }
        }
        
        public static string LocationPermissionDenied
        {
            get { return LanguageBinder.GetText("location_permission_denied"); }
        }
        
        public static string ActionTurnOnBluetooth
        {
            get { return LanguageBinder.GetText("action_turn_on_bluetooth"); }
        }
        
        public static string ActionTurnOnLocationServices
        {
            get { return LanguageBinder.GetText("action_turn_on_location_services"); }
        }

        public static string ActionGrantPermission
        {
            get { return LanguageBinder.GetText("action_grant_permission"); }
        }

        public static string TemplateConfigurationTitle
        {
            get { return LanguageBinder.GetText("template_configuration_title"); }
        }
        
        public static string TemplateConfigurationHeaderTitle
        {
            get { return LanguageBinder.GetText("template_configuration_header_title"); }
        }
        
        public static string TemplateConfigurationHeaderText
        {
            get { return LanguageBinder.GetText("template_configuration_header_text"); }
        }
        
        public static string TemplateConfigurationTemplateNameError
        {
            get { return LanguageBinder.GetText("template_configuration_template_name_error"); }
        }
        
        public static string TemplateConfigurationTemplateNameAlreadyUsedError
        {
            get { return LanguageBinder.GetText("template_configuration_template_name_already_used_error"); }
        }
        
        public static string TemplateConfigurationCreateTemplateButtonText
        {
            get { return LanguageBinder.GetText("template_configuration_create_template_button_text"); }
        }
        
        public static string TemplateConfigurationCancelTitle
        {
            get { return LanguageBinder.GetText("template_configuration_cancel_title"); }
        }
        
        public static string TemplateConfigurationCancelMessage
        {
            get { return LanguageBinder.GetText("template_configuration_cancel_message"); }
        }
        
        public static string TemplateExportTitle
        {
            get { return LanguageBinder.GetText("template_export_title"); }
        }
        
        public static string TemplateExportSummary
        {
            get { return LanguageBinder.GetText("template_export_summary"); }
        }
        
        public static string TemplateExportSummarySingle
        {
            get { return LanguageBinder.GetText("template_export_summary_single"); }
        }
        
        public static string TemplateDeleteMultipleTitle
        {
            get { return LanguageBinder.GetText("template_delete_multiple_title"); }
        }
        
        public static string TemplateDeleteMultipleAlertTitle
        {
            get { return LanguageBinder.GetText("template_delete_multiple_alert_title"); }
        }
        
        public static string TemplateDeleteMultipleAlertMessageMany
        {
            get { return LanguageBinder.GetText("template_delete_multiple_alert_message_many"); }
        }
        
        public static string TemplateDeleteMultipleAlertMessageOne
        {
            get { return LanguageBinder.GetText("template_delete_multiple_alert_message_one"); }
        }
        
        public static string TemplateDeleteMultipleToastMessageMany
        {
            get { return LanguageBinder.GetText("template_delete_multiple_toast_message_many"); }
        }
        
        public static string TemplateDeleteMultipleToastMessageOne
        {
            get { return LanguageBinder.GetText("template_delete_multiple_toast_message_one"); }
        }
        
        public static string TemplateDeleteTitle
        {
            get { return LanguageBinder.GetText("template_delete_title"); }
        }
        
        public static string TemplateDeleteAlertTitle
        {
            get { return LanguageBinder.GetText("template_delete_alert_title"); }
        }
        
        public static string TemplateDeleteAlertMessage
        {
            get { return LanguageBinder.GetText("template_delete_alert_message"); }
        }
        
        public static string TemplateDeleteAlertCancel
        {
            get { return LanguageBinder.GetText("template_delete_alert_cancel"); }
        }
        
        public static string TemplateDeleteAlertOk
        {
            get { return LanguageBinder.GetText("template_delete_alert_ok"); }
        }
        
        public static string TemplateDeleteSuccessMessage
        {
            get { return LanguageBinder.GetText("template_delete_success_message"); }
        }

        public static string TemplateMigrationProgress
        {
            get { return LanguageBinder.GetText("template_migration_progress"); }
        }
        
        public static string ActionScanGateInfo
        {
            get { return LanguageBinder.GetText("action_scan_gate_info"); }
        }
        
        public static string MenuConditionsDependentchangedSingular
        {
            get { return LanguageBinder.GetText("menu_conditions_dependentchanged_singular"); }
        }
        
        public static string MenuConditionsDependentchangedPlural
        {
            get { return LanguageBinder.GetText("menu_conditions_dependentchanged_plural"); }
        }

        public static string ActionManualCommissioning
        {
            get { return LanguageBinder.GetText("action_manual_commissioning"); }
        }
        
        public static string ActionCommissioningFromTemplate
        {
            get { return LanguageBinder.GetText("action_commissioning_from_template"); }
        }
        
        public static string SelectCommissioningTitle
        {
            get { return LanguageBinder.GetText("select_commissioning_title"); }
        }
        
        public static string SelectCommissioningCaption
        {
            get { return LanguageBinder.GetText("select_commissioning_caption"); }
        }
        
        public static string InitialMenuSettingsOverviewTitle
        {
            get { return LanguageBinder.GetText("initial_menu_settings_overview_title"); }
        }
        
        public static string InitialMenuSettingsOverviewCaption
        {
            get { return LanguageBinder.GetText("initial_menu_settings_overview_caption"); }
        }
        
        public static string InitialMenuSettingsOverviewCancelMessage
        {
            get { return LanguageBinder.GetText("initial_menu_settings_overview_cancel_message"); }
        }
        
        public static string InitialMenuSettingsTransmitSuccess
        {
            get { return LanguageBinder.GetText("initial_menu_settings_transmit_success"); }
        }
        
        public static string InitialMenuSettingsTransmitFailure
        {
            get { return LanguageBinder.GetText("initial_menu_settings_transmit_failure"); }
        }
        
        public static string InitialMenuSettingsCompletionTitle
        {
            get { return LanguageBinder.GetText("initial_menu_settings_completion_title"); }
        }
        
        public static string InitialMenuSettingsCompletionMessage
        {
            get { return LanguageBinder.GetText("initial_menu_settings_completion_message"); }
        }
        
        public static string InitialMenuSettingsCompletionDisconnect
        {
            get { return LanguageBinder.GetText("initial_menu_settings_completion_disconnect"); }
        }
        
        public static string InitialMenuSettingsCompletionSettings
        {
            get { return LanguageBinder.GetText("initial_menu_settings_completion_settings"); }
        }
        
        public static string InitialMenuSettingsDopIncompatibleControl
        {
            get { return LanguageBinder.GetText("initial_menu_settings_dop_incompatible_control"); }
        }
        
        public static string SelectTemplateSelectionTitle
        {
            get { return LanguageBinder.GetText("select_template_selection_title"); }
        }
        
        public static string SelectTemplateSelectionCaption
        {
            get { return LanguageBinder.GetText("select_template_selection_caption"); }
        }
        
        public static string SelectTemplateSelectionCount
        {
            get { return LanguageBinder.GetText("select_template_selection_count"); }
        }
        
        public static string SelectTemplateExportTemplatesTitle
        {
            get { return LanguageBinder.GetText("select_template_export_templates_title"); }
        }
        
        public static string SelectTemplateEditTitle
        {
            get { return LanguageBinder.GetText("select_template_edit_title"); }
        }
        
        public static string SelectTemplateTitle
        {
            get { return LanguageBinder.GetText("select_template_title"); }
        }
        
        public static string SelectTemplateCaption
        {
            get { return LanguageBinder.GetText("select_template_caption"); }
        }
        
        public static string SelectTemplateNew
        {
            get { return LanguageBinder.GetText("select_template_new"); }
        }
        
        public static string DisconnectFromDevice
        {
            get { return LanguageBinder.GetText("disconnect_from_device"); }
        }
        
        public static string DisconnectFromDeviceConfirm
        {
            get { return LanguageBinder.GetText("disconnect_from_device_confirm"); }
        }
        
        public static string DisconnectFromDeviceProgress
        {
            get { return LanguageBinder.GetText("disconnect_from_device_progress"); }
        }
        
        public static string DisconnectFromDeviceFailedTitle
        {
            get { return LanguageBinder.GetText("disconnect_from_device_failed_title"); }
        }
        
        public static string DisconnectFromDeviceFailedMessage
        {
            get { return LanguageBinder.GetText("disconnect_from_device_failed_message"); }
        }
        
        public static string DisconnectFromDeviceUncommittedModificationsMessage
        {
            get { return LanguageBinder.GetText("disconnect_from_device_uncommitted_modifications_message"); }
        }
        
        public static string DisconnectFromDeviceUncommittedModificationsConfirm
        {
            get { return LanguageBinder.GetText("disconnect_from_device_uncommitted_modifications_confirm"); }
        }
        
        public static string DisconnectLostTitle
        {
            get { return LanguageBinder.GetText("disconnect_lost_title"); }
        }
        
        public static string DisconnectLostMessage
        {
            get { return LanguageBinder.GetText("disconnect_lost_message"); }
        }
        
        public static string DisconnectLostDisconnect
        {
            get { return LanguageBinder.GetText("disconnect_lost_disconnect"); }
        }
        
        public static string ReconnectFailureTitle
        {
            get { return LanguageBinder.GetText("reconnect_failure_title"); }
        }
        
        public static string ReconnectFailureGenericMessage
        {
            get { return LanguageBinder.GetText("reconnect_failure_generic_message"); }
        }
        
        public static string RememberMe
        {
            get { return LanguageBinder.GetText("remember_me"); }
        }
        
        public static string WrongPassword
        {
            get { return LanguageBinder.GetText("wrong_password"); }
        }
        
        public static string TransmitToControl
        {
            get { return LanguageBinder.GetText("transmit_to_control"); }
        }
        
        public static string MenuDate
        {
            get { return LanguageBinder.GetText("menu_date"); }
        }
        
        public static string MenuUnknown
        {
            get { return LanguageBinder.GetText("menu_unknown"); }
        }
        
        public static string MenuManualControl
        {
            get { return LanguageBinder.GetText("menu_manual_control"); }
        }
        
        public static string MenuManualControlTransmitTemplate
        {
            get { return LanguageBinder.GetText("menu_manual_control_transmit_template"); }
        }
        
        public static string MenuManualControlInstruction
        {
            get { return LanguageBinder.GetText("menu_manual_control_instruction"); }
        }
        
        public static string MenuManualControlWaiting
        {
            get { return LanguageBinder.GetText("menu_manual_control_waiting"); }
        }
        
        public static string MenuManualControlFailed
        {
            get { return LanguageBinder.GetText("menu_manual_control_failed"); }
        }
        
        public static string MenuManualControlFailedTitle
        {
            get { return LanguageBinder.GetText("menu_manual_control_failed_title"); }
        }
        
        public static string MenuManualControlFailedMessage
        {
            get { return LanguageBinder.GetText("menu_manual_control_failed_message"); }
        }
        
        public static string MenuManualControlAcknowledgeErrorWaiting
        {
            get { return LanguageBinder.GetText("menu_manual_control_acknowledge_error_waiting"); }
        }
        
        public static string MenuManualControlUncancellableTitle
        {
            get { return LanguageBinder.GetText("menu_manual_control_uncancellable_title"); }
        }
        
        public static string MenuManualControlUncancellableMessage
        {
            get { return LanguageBinder.GetText("menu_manual_control_uncancellable_message"); }
        }
        
        public static string MenuManualControlCancel
        {
            get { return LanguageBinder.GetText("menu_manual_control_cancel"); }
        }
        
        public static string MenuManualControlMarkedForTransmission
        {
            get { return LanguageBinder.GetText("menu_manual_control_marked_for_transmission"); }
        }
        
        public static string MenuNumericRangePlaceholder
        {
            get { return LanguageBinder.GetText("menu_numeric_range_placeholder"); }
        }
        
        public static string MenuNumericRangeViolation
        {
            get { return LanguageBinder.GetText("menu_numeric_range_violation"); }
        }
        
        public static string Time
        {
            get { return LanguageBinder.GetText("time"); }
        }
        
        public static string ReviewAutoChangedMenusTitle
        {
            get { return LanguageBinder.GetText("review_auto_changed_menus_title"); }
        }
        
        public static string ReviewAutoChangedMenusCaption
        {
            get { return LanguageBinder.GetText("review_auto_changed_menus_caption"); }
        }
        
        public static string ReviewAutoChangedMenusCancelMessage
        {
            get { return LanguageBinder.GetText("review_auto_changed_menus_cancel_message"); }
        }
        
        public static string ReviewAutoChangedMenusCompleteMessage
        {
            get { return LanguageBinder.GetText("review_auto_changed_menus_complete_message"); }
        }
        
        public static string ReviewAutoChangedMenusInformMessage
        {
            get { return LanguageBinder.GetText("review_auto_changed_menus_inform_message"); }
        }
        
        public static string ReviewAutoChangedMenusInformTitle
        {
            get { return LanguageBinder.GetText("review_auto_changed_menus_inform_title"); }
        }
        
        public static string ServiceAndMaintenanceOverviewControlInformationTitle
        {
            get { return LanguageBinder.GetText("service_and_maintenance_overview_control_information_title"); }
        }
        
        public static string ServiceAndMaintenanceOverviewControlInformationMenu
        {
            get { return LanguageBinder.GetText("service_and_maintenance_overview_control_information_menu"); }
        }
        
        public static string ServiceAndMaintenanceOverviewControlInformationShow
        {
            get { return LanguageBinder.GetText("service_and_maintenance_overview_control_information_show"); }
        }
        
        public static string ServiceAndMaintenanceOverviewControlInformationLastMaintenance
        {
            get { return LanguageBinder.GetText("service_and_maintenance_overview_control_information_last_maintenance"); }
        }

        public static string ServiceAndMaintenanceOverviewControlInformationGeneralInfo
        {
            get { return LanguageBinder.GetText("service_and_maintenance_overview_control_information_general_info"); }
        }

        public static string ServiceAndMaintenanceOverviewDopNumberShow
        {
            get { return LanguageBinder.GetText("service_and_maintenance_overview_dop_number_show"); }
        }
        
        public static string ServiceAndMaintenanceOverviewDopNumberFetching
        {
            get { return LanguageBinder.GetText("service_and_maintenance_overview_dop_number_fetching"); }
        }
        
        public static string ServiceAndMaintenanceOverviewDopNumberInvalid
        {
            get { return LanguageBinder.GetText("service_and_maintenance_overview_dop_number_invalid"); }
        }
        
        public static string ServiceAndMaintenanceOverviewDopNumberError
        {
            get { return LanguageBinder.GetText("service_and_maintenance_overview_dop_number_error"); }
        }
        
        public static string ServiceAndMaintenanceOverviewDopNumberTitle
        {
            get { return LanguageBinder.GetText("service_and_maintenance_overview_dop_number_title"); }
        }
        
        public static string ServiceAndMaintenanceOverviewDopNumberSuccess
        {
            get { return LanguageBinder.GetText("service_and_maintenance_overview_dop_number_success"); }
        }
        
        public static string ServiceAndMaintenanceOverviewDopNumberDialogTitle
        {
            get { return LanguageBinder.GetText("service_and_maintenance_overview_dop_number_dialog_title"); }
        }
        
        public static string ServiceAndMaintenanceOverviewDopNumberDialogTitleNotSet
        {
            get { return LanguageBinder.GetText("service_and_maintenance_overview_dop_number_dialog_title_not_set"); }
        }
        
        public static string ServiceAndMaintenanceOverviewDopNumberDialogDetailText
        {
            get { return LanguageBinder.GetText("service_and_maintenance_overview_dop_number_dialog_detail_text"); }
        }
        
        public static string ServiceAndMaintenanceOverviewDopNumberDialogTextfieldTitle
        {
            get { return LanguageBinder.GetText("service_and_maintenance_overview_dop_number_dialog_textfield_title"); }
        }
        
        public static string ServiceAndMaintenanceOverviewDopNumberDialogSavingDopTitle
        {
            get { return LanguageBinder.GetText("service_and_maintenance_overview_dop_number_dialog_saving_dop_title"); }
        }
        
        public static string ServiceAndMaintenanceOverviewDopNumberDialogSavingDopSuccess
        {
            get { return LanguageBinder.GetText("service_and_maintenance_overview_dop_number_dialog_saving_dop_success"); }
        }
        
        public static string ServiceAndMaintenanceOverviewDopNumberDialogSavingDopFailure
        {
            get { return LanguageBinder.GetText("service_and_maintenance_overview_dop_number_dialog_saving_dop_failure"); }
        }
        
        public static string ServiceAndMaintenanceOverviewResetMaintenanceIntervalTitle
        {
            get { return LanguageBinder.GetText("service_and_maintenance_overview_reset_maintenance_interval_title"); }
        }
        
        public static string ServiceAndMaintenanceOverviewResetMaintenanceIntervalCaption
        {
            get { return LanguageBinder.GetText("service_and_maintenance_overview_reset_maintenance_interval_caption"); }
        }
        
        public static string ServiceAndMaintenanceOverviewResetMaintenanceIntervalSuccess
        {
            get { return LanguageBinder.GetText("service_and_maintenance_overview_reset_maintenance_interval_success"); }
        }
        
        public static string ServiceAndMaintenanceOverviewResetMaintenanceIntervalFailureTitle
        {
            get { return LanguageBinder.GetText("service_and_maintenance_overview_reset_maintenance_interval_failure_title"); }
        }
        
        public static string ServiceAndMaintenanceOverviewResetMaintenanceIntervalFailureMessage
        {
            get { return LanguageBinder.GetText("service_and_maintenance_overview_reset_maintenance_interval_failure_message"); }
        }
        
        public static string ServiceAndMaintenanceOverviewTitle
        {
            get { return LanguageBinder.GetText("service_and_maintenance_overview_title"); }
        }
        
        public static string ServiceAndMaintenanceEventfeedTitle
        {
            get { return LanguageBinder.GetText("service_and_maintenance_eventfeed_title"); }
        }
        
        public static string ServiceAndMaintenanceEventfeedDailyRidesUnknown
        {
            get { return LanguageBinder.GetText("service_and_maintenance_eventfeed_daily_rides_unknown"); }
        }
        
        public static string ServiceAndMaintenanceEventfeedDailyRidesStop
        {
            get { return LanguageBinder.GetText("service_and_maintenance_eventfeed_daily_rides_stop"); }
        }
        
        public static string ServiceAndMaintenanceEventfeedDailyRidesOpen
        {
            get { return LanguageBinder.GetText("service_and_maintenance_eventfeed_daily_rides_open"); }
        }
        
        public static string ServiceAndMaintenanceEventfeedDailyRidesClose
        {
            get { return LanguageBinder.GetText("service_and_maintenance_eventfeed_daily_rides_close"); }
        }
        
        public static string ServiceAndMaintenanceEventfeedDailyRidesPartial
        {
            get { return LanguageBinder.GetText("service_and_maintenance_eventfeed_daily_rides_partial"); }
        }
        
        public static string ServiceAndMaintenanceEventfeedDailyRidesRwa
        {
            get { return LanguageBinder.GetText("service_and_maintenance_eventfeed_daily_rides_rwa"); }
        }
        
        public static string ServiceAndMaintenanceEventfeedDailyRidesVentilation
        {
            get { return LanguageBinder.GetText("service_and_maintenance_eventfeed_daily_rides_ventilation"); }
        }
        
        public static string ServiceAndMaintenanceEventfeedMaintenancePerformed
        {
            get { return LanguageBinder.GetText("service_and_maintenance_eventfeed_maintenance_performed"); }
        }
        
        public static string ServiceAndMaintenanceEventfeedIncomplete
        {
            get { return LanguageBinder.GetText("service_and_maintenance_eventfeed_incomplete"); }
        }
        
        public static string ServiceAndMaintenanceSettingsContextMenu99Title
        {
            get { return LanguageBinder.GetText("service_and_maintenance_settings_context_menu99_title"); }
        }
        
        public static string ServiceAndMaintenanceSettingsTitle
        {
            get { return LanguageBinder.GetText("service_and_maintenance_settings_title"); }
        }
        
        public static string ServiceAndMaintenanceSettingsTransmitMenuChanges
        {
            get { return LanguageBinder.GetText("service_and_maintenance_settings_transmit_menu_changes"); }
        }
        
        public static string ServiceAndMaintenanceSettingsSaveAsTemplateTitle
        {
            get { return LanguageBinder.GetText("service_and_maintenance_settings_save_as_template_title"); }
        }
        
        public static string ServiceAndMaintenanceSettingsReloadingTitle
        {
            get { return LanguageBinder.GetText("service_and_maintenance_settings_reloading_title"); }
        }
        
        public static string ServiceAndMaintenanceWarningsLongtitle
        {
            get { return LanguageBinder.GetText("service_and_maintenance_warnings_longtitle"); }
        }
        
        public static string ServiceAndMaintenanceHeaderStatistics
        {
            get { return LanguageBinder.GetText("service_and_maintenance_header_statistics"); }
        }
        
        public static string ServiceAndMaintenanceHeaderControlInformation
        {
            get { return LanguageBinder.GetText("service_and_maintenance_header_control_information"); }
        }
        
        public static string ServiceAndMaintenanceHeaderEventpreview
        {
            get { return LanguageBinder.GetText("service_and_maintenance_header_eventpreview"); }
        }
        
        public static string ServiceAndMaintenanceHeaderErrors
        {
            get { return LanguageBinder.GetText("service_and_maintenance_header_errors"); }
        }
        
        public static string ServiceAndMaintenanceHeaderLatestchange
        {
            get { return LanguageBinder.GetText("service_and_maintenance_header_latestchange"); }
        }
        
        public static string ServiceAndMaintenanceHeaderRowInitialCommissioning
        {
            get { return LanguageBinder.GetText("service_and_maintenance_header_row_initial_commissioning"); }
        }
        
        public static string ServiceAndMaintenanceHeaderRowLastMaintenance
        {
            get { return LanguageBinder.GetText("service_and_maintenance_header_row_last_maintenance"); }
        }
        
        public static string ServiceAndMaintenanceHeaderRowRunningTime
        {
            get { return LanguageBinder.GetText("service_and_maintenance_header_row_running_time"); }
        }
        
        public static string ServiceAndMaintenanceHeaderRowOperatingHours
        {
            get { return LanguageBinder.GetText("service_and_maintenance_header_row_operating_hours"); }
        }
        
        public static string ServiceAndMaintenanceHeaderRowOperatingCycles
        {
            get { return LanguageBinder.GetText("service_and_maintenance_header_row_operating_cycles"); }
        }
        
        public static string ServiceAndMaintenanceHeaderColumnOverall
        {
            get { return LanguageBinder.GetText("service_and_maintenance_header_column_overall"); }
        }
        
        public static string ServiceAndMaintenanceHeaderColumnSinceLastMaintenance
        {
            get { return LanguageBinder.GetText("service_and_maintenance_header_column_since_last_maintenance"); }
        }
        
        public static string ServiceAndMaintenanceHeaderRowControlType
        {
            get { return LanguageBinder.GetText("service_and_maintenance_header_row_control_type"); }
        }
        
        public static string ServiceAndMaintenanceHeaderRowEngineType
        {
            get { return LanguageBinder.GetText("service_and_maintenance_header_row_engine_type"); }
        }
        
        public static string ServiceAndMaintenanceHeaderRowControlSoftwareVersion
        {
            get { return LanguageBinder.GetText("service_and_maintenance_header_row_control_software_version"); }
        }
        
        public static string ServiceAndMaintenanceHeaderRowDisplaySoftwareVersion
        {
            get { return LanguageBinder.GetText("service_and_maintenance_header_row_display_software_version"); }
        }
        
        public static string ServiceAndMaintenanceLoading
        {
            get { return LanguageBinder.GetText("service_and_maintenance_loading"); }
        }
        
        public static string ServiceAndMaintenanceLoadfailure
        {
            get { return LanguageBinder.GetText("service_and_maintenance_loadfailure"); }
        }
        
        public static string ServiceAndMaintenanceLoadingErrorFailure
        {
            get { return LanguageBinder.GetText("service_and_maintenance_loading_error_failure"); }
        }
        
        public static string ServiceAndMaintenanceLoadingRetryOrShowPartial
        {
            get { return LanguageBinder.GetText("service_and_maintenance_loading_retry_or_show_partial"); }
        }
        
        public static string ServiceAndMaintenanceRetry
        {
            get { return LanguageBinder.GetText("service_and_maintenance_retry"); }
        }
        
        public static string ServiceAndMaintenancePartialContentShow
        {
            get { return LanguageBinder.GetText("service_and_maintenance_partial_content_show"); }
        }
        
        public static string ServiceAndMaintenanceReloaded
        {
            get { return LanguageBinder.GetText("service_and_maintenance_reloaded"); }
        }
        
        public static string ServiceAndMaintenanceLoadingMenuconcept
        {
            get { return LanguageBinder.GetText("service_and_maintenance_loading_menuconcept"); }
        }
        
        public static string ServiceAndMaintenanceLoadingStartingmode
        {
            get { return LanguageBinder.GetText("service_and_maintenance_loading_startingmode"); }
        }
        
        public static string ServiceAndMaintenanceNeverMaintained
        {
            get { return LanguageBinder.GetText("service_and_maintenance_never_maintained"); }
        }
        
        public static string ServiceAndMaintenanceReportExport
        {
            get { return LanguageBinder.GetText("service_and_maintenance_report_export"); }
        }
        
        public static string ServiceAndMaintenanceReportOutlookNotFound
        {
            get { return LanguageBinder.GetText("service_and_maintenance_report_outlook_not_found"); }
        }
        
        public static string ServiceAndMaintenanceReportLoadingText
        {
            get { return LanguageBinder.GetText("service_and_maintenance_report_loading_text"); }
        }
        
        public static string ServiceAndMaintenanceReportLoadingFailedTitle
        {
            get { return LanguageBinder.GetText("service_and_maintenance_report_loading_failed_title"); }
        }
        
        public static string ServiceAndMaintenanceReportLoadingFailedMessage
        {
            get { return LanguageBinder.GetText("service_and_maintenance_report_loading_failed_message"); }
        }
        
        public static string ServiceAndMaintenanceReportMailClientMissing
        {
            get { return LanguageBinder.GetText("service_and_maintenance_report_mail_client_missing"); }
        }
        
        public static string ServiceAndMaintenanceLearningTripFailedUnteachedControl
        {
            get { return LanguageBinder.GetText("service_and_maintenance_learning_trip_failed_unteached_control"); }
        }
        
        public static string WarningfilterAvailableTitle
        {
            get { return LanguageBinder.GetText("warningfilter_available_title"); }
        }
        
        public static string WarningfilterUnavailableTitle
        {
            get { return LanguageBinder.GetText("warningfilter_unavailable_title"); }
        }

        public static string WarningfilterIncludeerrors
        {
            get { return LanguageBinder.GetText("warningfilter_includeerrors"); }
        }

        public static string WarningfilterIncludemessages
        {
            get { return LanguageBinder.GetText("warningfilter_includemessages"); }
        }
        
        public static string WarningUnknown
        {
            get { return LanguageBinder.GetText("warning_unknown"); }
        }
        
        public static string WarningSubUnknown
        {
            get { return LanguageBinder.GetText("warning_sub_unknown"); }
        }
        
        public static string DeviceconnectionConnecting
        {
            get { return LanguageBinder.GetText("deviceconnection_connecting"); }
        }
        
        public static string TransmitMenuChanges
        {
            get { return LanguageBinder.GetText("transmit_menu_changes"); }
        }
        
        public static string TransmitMenuChangesLong
        {
            get { return LanguageBinder.GetText("transmit_menu_changes_long"); }
        }
        
        public static string RevertMenuChanges
        {
            get { return LanguageBinder.GetText("revert_menu_changes"); }
        }
        
        public static string RevertMenuChangesLong
        {
            get { return LanguageBinder.GetText("revert_menu_changes_long"); }
        }
        
        public static string RevertMenuChangesFailed
        {
            get { return LanguageBinder.GetText("revert_menu_changes_failed"); }
        }
        
        public static string MenuChangesAccepted
        {
            get { return LanguageBinder.GetText("menu_changes_accepted"); }
        }
        
        public static string MenuChangesFailed
        {
            get { return LanguageBinder.GetText("menu_changes_failed"); }
        }
        
        public static string ResetDataCaption
        {
            get { return LanguageBinder.GetText("reset_data_caption"); }
        }
        
        public static string MenuFunctionalFollowingprocedureRequired
        {
            get { return LanguageBinder.GetText("menu_functional_followingprocedure_required"); }
        }
        
        public static string MenuFunctionalFollowingprocedureNotrequired
        {
            get { return LanguageBinder.GetText("menu_functional_followingprocedure_notrequired"); }
        }
        
        public static string MenuFunctionalTypeNoneDescription
        {
            get { return LanguageBinder.GetText("menu_functional_type_none_description"); }
        }
        
        public static string MenuFunctionalTypeConfirmSequenceDescription
        {
            get { return LanguageBinder.GetText("menu_functional_type_confirm_sequence_description"); }
        }
        
        public static string MenuFunctionalTypeLearningTripDescription
        {
            get { return LanguageBinder.GetText("menu_functional_type_learning_trip_description"); }
        }
        
        public static string EventfeedMenuhistoryPreviousvalue
        {
            get { return LanguageBinder.GetText("eventfeed_menuhistory_previousvalue"); }
        }
        
        public static string EventfeedEventtypeMessage
        {
            get { return LanguageBinder.GetText("eventfeed_eventtype_message"); }
        }
        
        public static string EventfeedEventtypeError
        {
            get { return LanguageBinder.GetText("eventfeed_eventtype_error"); }
        }
        
        public static string EventfeedEventtypeMaintenance
        {
            get { return LanguageBinder.GetText("eventfeed_eventtype_maintenance"); }
        }
        
        public static string EventfeedEventtypeDailyride
        {
            get { return LanguageBinder.GetText("eventfeed_eventtype_dailyride"); }
        }
        
        public static string EventfeedEventtypeMenuhistory
        {
            get { return LanguageBinder.GetText("eventfeed_eventtype_menuhistory"); }
        }
        
        public static string EventfeedAtLeastOneActiveFilter
        {
            get { return LanguageBinder.GetText("eventfeed_at_least_one_active_filter"); }
        }
        
        public static string EventfeedSectionUnknown
        {
            get { return LanguageBinder.GetText("eventfeed_section_unknown"); }
        }
        
        public static string ServiceAndMaintenanceOverviewSerialnumber
        {
            get { return LanguageBinder.GetText("service_and_maintenance_overview_serialnumber"); }
        }
        
        public static string ServiceAndMaintenanceOverviewStatisticsCompleteDoorCycles
        {
            get { return LanguageBinder.GetText("service_and_maintenance_overview_statistics_complete_door_cycles"); }
        }
        
        public static string ServiceAndMaintenanceOverviewStatisticsIncompleteDoorCycles
        {
            get { return LanguageBinder.GetText("service_and_maintenance_overview_statistics_incomplete_door_cycles"); }
        }
        
        public static string ServiceAndMaintenanceOverviewStatisticsOperatingHours
        {
            get { return LanguageBinder.GetText("service_and_maintenance_overview_statistics_operating_hours"); }
        }
        
        public static string ServiceAndMaintenanceOverviewStatisticsRunningTime
        {
            get { return LanguageBinder.GetText("service_and_maintenance_overview_statistics_running_time"); }
        }
        
        public static string ServiceAndMaintenanceOverviewStatisticsPowerOnCount
        {
            get { return LanguageBinder.GetText("service_and_maintenance_overview_statistics_power_on_count"); }
        }

        public static string ServiceAndMaintenanceOverviewStatisticsRelearningTripForce
        {
            get { return LanguageBinder.GetText("service_and_maintenance_overview_statistics_relearning_trip_force"); }
        }

        public static string ServiceAndMaintenanceOverviewStatisticsRelearningTripPosition
        {
            get { return LanguageBinder.GetText("service_and_maintenance_overview_statistics_relearning_trip_position"); }
        }

        public static string ServiceAndMaintenanceOverviewStatisticsCounterDrive
        {
            get { return LanguageBinder.GetText("service_and_maintenance_overview_statistics_counter_drive"); }
        }

        public static string ServiceAndMaintenanceOverviewStatisticsCounterReverseDrive
        {
            get { return LanguageBinder.GetText("service_and_maintenance_overview_statistics_counter_reverse_drive"); }
        }

        public static string ServiceAndMaintenanceOverviewUnitSeconds
        {
            get { return LanguageBinder.GetText("service_and_maintenance_overview_unit_seconds"); }
        }

        public static string ServiceAndMaintenanceOverviewUnitMinute
        {
            get { return LanguageBinder.GetText("service_and_maintenance_overview_unit_minute"); }
        }

        public static string ServiceAndMaintenanceOverviewUnitMinutes
        {
            get { return LanguageBinder.GetText("service_and_maintenance_overview_unit_minutes"); }
        }

        public static string ServiceAndMaintenanceOverviewUnitHours
        {
            get { return LanguageBinder.GetText("service_and_maintenance_overview_unit_hours"); }
        }
        
        public static string ServiceAndMaintenanceSynchronizeTimeFailed
        {
            get { return LanguageBinder.GetText("service_and_maintenance_synchronize_time_failed"); }
        }
        
        public static string GeneralInformation
        {
            get { return LanguageBinder.GetText("general_information"); }
        }
        
        public static string Statistics
        {
            get { return LanguageBinder.GetText("statistics"); }
        }
        
        public static string Control
        {
            get { return LanguageBinder.GetText("control"); }
        }
        
        public static string ControlInformation
        {
            get { return LanguageBinder.GetText("control_information"); }
        }
        
        public static string Settings
        {
            get { return LanguageBinder.GetText("settings"); }
        }
        
        public static string Parameter
        {
            get { return LanguageBinder.GetText("parameter"); }
        }
        
        public static string Menu
        {
            get { return LanguageBinder.GetText("menu"); }
        }
        
        public static string ReportGeneratedByApp
        {
            get { return LanguageBinder.GetText("report_generated_by_app"); }
        }
        
        public static string ReportForControl
        {
            get { return LanguageBinder.GetText("report_for_control"); }
        }
        
        public static string ReportForMenuconcept
        {
            get { return LanguageBinder.GetText("report_for_menuconcept"); }
        }
        
        public static string ReportUwpMailtoLengthHint
        {
            get { return LanguageBinder.GetText("report_uwp_mailto_length_hint"); }
        }
        
        public static string ReportEventfeedEventtype
        {
            get { return LanguageBinder.GetText("report_eventfeed_eventtype"); }
        }
        
        public static string ReportEventfeedDescription1
        {
            get { return LanguageBinder.GetText("report_eventfeed_description1"); }
        }
        
        public static string ReportEventfeedDescription2
        {
            get { return LanguageBinder.GetText("report_eventfeed_description2"); }
        }
        
        public static string AuthorizationLogout
        {
            get { return LanguageBinder.GetText("authorization_logout"); }
        }
        
        public static string AuthorizationLogoutTitle
        {
            get { return LanguageBinder.GetText("authorization_logout_title"); }
        }
        
        public static string AuthorizationLogoutMessage
        {
            get { return LanguageBinder.GetText("authorization_logout_message"); }
        }
        
        public static string AuthorizationLogoutConfirm
        {
            get { return LanguageBinder.GetText("authorization_logout_confirm"); }
        }
        
        public static string ControlResponseTitle
        {
            get { return LanguageBinder.GetText("control_response_title"); }
        }
        
        public static string ControlResponseUndefined
        {
            get { return LanguageBinder.GetText("control_response_undefined"); }
        }
        
        public static string ControlResponseLearnedPower
        {
            get { return LanguageBinder.GetText("control_response_learned_power"); }
        }
        
        public static string ControlResponseHcpCount
        {
            get { return LanguageBinder.GetText("control_response_hcp_count"); }
        }
        
        public static string ControlResponseRadioCodeSaved
        {
            get { return LanguageBinder.GetText("control_response_radio_code_saved"); }
        }

        public static string ControlResponseRadioCodeLearnable
        {
            get { return LanguageBinder.GetText("control_response_radio_code_learnable"); }
        }

        public static string ControlResponseRadioCodeDeleted
        {
            get { return LanguageBinder.GetText("control_response_radio_code_deleted"); }
        }

        public static string QrCodePositionTitle
        {
            get { return LanguageBinder.GetText("qr_code_position_title"); }
        }
        
        public static string QrCodePositionText
        {
            get { return LanguageBinder.GetText("qr_code_position_text"); }
        }
        
        public static string QrCodeGatePositionText
        {
            get { return LanguageBinder.GetText("qr_code_gate_position_text"); }
        }
        
        public static string SharingOutlook
        {
            get { return LanguageBinder.GetText("sharing_outlook"); }
        }
        
        public static string SharingOutlookOpening
        {
            get { return LanguageBinder.GetText("sharing_outlook_opening"); }
        }
        
        public static string SharingOther
        {
            get { return LanguageBinder.GetText("sharing_other"); }
        }

        public static string WarningsDetailedInformationTitle
        {
            get { return LanguageBinder.GetText("warnings_detailed_information_title"); }
        }

        public static string MenuInfoSingle
        {
            get { return LanguageBinder.GetText("menu_info_single"); }
        }
        
        public static string MenuInfoCombined
        {
            get { return LanguageBinder.GetText("menu_info_combined"); }
        }
        
        public static string MenuInfoLabel
        {
            get { return LanguageBinder.GetText("menu_info_label"); }
        }

        public static string InvalidFormat
        {
            get { return LanguageBinder.GetText("invalid_format"); }
        }

        public static string ServiceAndMaintenanceOverviewDopNumberDialogDetailTextNotSet
        {
            get { return LanguageBinder.GetText("service_and_maintenance_overview_dop_number_dialog_detail_text_not_set"); }
        }

        public static string ServiceAndMaintenanceOverviewDopNumberDialogErrorInvalidDop
        {
            get { return LanguageBinder.GetText("service_and_maintenance_overview_dop_number_dialog_error_invalid_dop"); }
        }
        
        public static string BluetoothUnavailableMessage
        {
            get { return LanguageBinder.GetText("bluetooth_unavailable_message"); }
        }

        public static string ServiceAndMaintenanceOverviewDopNumberTooShortTitle
        {
            get { return LanguageBinder.GetText("service_and_maintenance_overview_dop_number_too_short_title"); }
        }
        
        public static string ServiceAndMaintenanceOverviewDopNumberTooShortMessage
        {
            get { return LanguageBinder.GetText("service_and_maintenance_overview_dop_number_too_short_message"); }
        }
        
        public static string InitialMenuSettingsInvalidDopTitle
        {
            get { return LanguageBinder.GetText("initial_menu_settings_invalid_dop_title"); }
        }
        
        public static string InitialMenuSettingsInvalidDopMessage
        {
            get { return LanguageBinder.GetText("initial_menu_settings_invalid_dop_message"); }
        }
        
        public static string ServiceAndMaintenanceOverviewUnitHour
        {
            get { return LanguageBinder.GetText("service_and_maintenance_overview_unit_hour"); }
        }
        
        public static string MockDeviceUnteached
        {
            get { return LanguageBinder.GetText("mock_device_unteached"); }
        }
        
        public static string MockDeviceTeached
        {
            get { return LanguageBinder.GetText("mock_device_teached"); }
        }
        
        public static string MenuConceptControlSelectionDescription
        {
            get { return LanguageBinder.GetText("menu_concept_control_selection_description"); }
        }
        
        public static string GateControlPrefix
        {
            get { return LanguageBinder.GetText("gate_control_prefix"); }
        }
        
        public static string LoadingBridgePrefix
        {
            get { return LanguageBinder.GetText("loading_bridge_prefix"); }
        }
        
        public static string MenuConceptControlTypeSelectionDescription
        {
            get { return LanguageBinder.GetText("menu_concept_control_type_selection_description"); }
        }
        
        public static string ServiceAndMaintenanceHeaderRowDocklevellerOperatingCycles
        {
            get { return LanguageBinder.GetText("service_and_maintenance_header_row_dockleveller_operating_cycles"); }
        }
        
        public static string ServiceAndMaintenanceHeaderDocklevellerControlInformation
        {
            get { return LanguageBinder.GetText("service_and_maintenance_header_dockleveller_control_information"); }
        }
        
        public static string MockDevices
        {
            get { return LanguageBinder.GetText("mock_devices"); }
        }
        
        public static string MockDevicesShow
        {
            get { return LanguageBinder.GetText("mock_devices_show"); }
        }
        
        public static string MockDevicesHide
        {
            get { return LanguageBinder.GetText("mock_devices_hide"); }
        }
        
        public static string SupportedControls
        {
            get { return LanguageBinder.GetText("supported_controls"); }
        }
    }
}
