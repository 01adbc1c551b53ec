namespace Torvitec.BleApp.Core;

[System.CodeDom.Compiler.GeneratedCode("t4 translations compiler", "1")]
public static class StringKeys
{
    public const string Id = "id";
    /// <summary>
    /// Culture: {culture}
    /// </summary>
    public const string Culture = "culture";
    /// <summary>
    /// Package name: {package_name}
    /// </summary>
    public const string PackageName = "package_name";

    public const string AppName = "app_name";

    public const string CommonAttention = "common_attention";
    public const string CommonConfirm = "common_confirm";
    public const string CommonCancel = "common_cancel";
    public const string CommonEmpty = "common_empty";
    public const string CommonYes = "common_yes";
    public const string CommonNo = "common_no";
    public const string CommonRetry = "common_retry";
    public const string CommonSearch = "common_search";
    public const string CommonLoading = "common_loading";
    public const string CommonNext = "common_next";
    public const string CommonPrevious = "common_previous";
    public const string CommonUpdate = "common_update";
    public const string ActionTeachNewDevice = "action_teach_new_device";
    
    public const string QrcodescannerGreeting = "qrcodescanner_greeting";
    public const string QrcodescannerScanningInstruction = "qrcodescanner_scanning_instruction";
    public const string QrcodescannerCameraNoaccess = "qrcodescanner_camera_noaccess";

    public const string ViewQrcodescanner = "view_qrcodescanner";
    public const string ViewTeaching = "view_teaching";
    public const string ViewAppliancelist = "view_appliancelist";
    public const string ViewAppliancedetail = "view_appliancedetail";
    public const string ViewAppliancedetailAccess = "view_appliancedetail_access";
    public const string ViewAppliancedetailKeys = "view_appliancedetail_keys";
    public const string ViewAppliancedetailKeysAdmin = "view_appliancedetail_keys_admin";
    public const string KeysharestateUnshared = "keysharestate_unshared";
    public const string KeysharestateShared = "keysharestate_shared";
    public const string KeysharestateActivated = "keysharestate_activated";
    public const string KeysharestateActivationtimeout = "keysharestate_activationtimeout";
    public const string ViewAppliancesettings = "view_appliancesettings";
    public const string ViewChannelsettings = "view_channelsettings";
    public const string ViewImprint = "view_imprint";
    public const string ViewAccount = "view_account";
    public const string ViewLogin = "view_login";
    public const string ViewRegistration = "view_registration";
    public const string ViewChangePassword = "view_change_password";
    public const string ViewResetPassword = "view_reset_password";
    public const string ViewLicenses = "view_licenses";
    public const string ViewLegal = "view_legal";
    public const string LegalVersionInfo = "legal_version_info";

    // Teaching page
    public const string TeachingHint = "teaching_hint";

    // TeachDetailPage
    public const string TeachingSuccessful = "teaching_successful";
    public const string TeachingFailedNotInRange = "teaching_failed_not_in_range";
    public const string TeachingFailedBluetoothDisabled = "teaching_failed_bluetooth_disabled";
    public const string TeachingDefaultWeltarioName = "teaching_default_weltario_name";
    public const string TeachingCancelConfirmQuestion = "teaching_cancel_confirm_question";

    public const string TeachingCancelConfirmQuestionWeltario = "teaching_cancel_confirm_question_weltario";

    public const string TeachingFailedWeltario = "teaching_failed_weltario";

    public const string TeachingAlreadyKnownWeltario = "teaching_already_known_weltario";

    public const string DeviceResetDescriptionWeltario = "device_reset_description_weltario";

    public const string DeviceResetDescriptionResidential = "device_reset_description_residential";
    public const string TeachingCancelConfirmQuestionResidential = "teaching_cancel_confirm_question_residential";

    public const string TeachingFailedResidential = "teaching_failed_residential";

    public const string TeachingAlreadyKnownResidential = "teaching_already_known_residential";

    public const string DeviceResetDescriptionSilentdrive2Torvitec = "device_reset_description_silentdrive2_torvitec";
    public const string TeachingCancelConfirmQuestionSilentdrive2Torvitec = "teaching_cancel_confirm_question_silentdrive2_torvitec";

    public const string TeachingFailedSilentdrive2Torvitec = "teaching_failed_silentdrive2_torvitec";

    public const string TeachingAlreadyKnownSilentdrive2Torvitec = "teaching_already_known_silentdrive2_torvitec";

    public const string DeviceResetDescriptionSupramaticTorvitec = "device_reset_description_supramatic_torvitec";
    public const string TeachingCancelConfirmQuestionSupramaticTorvitec = "teaching_cancel_confirm_question_supramatic_torvitec";

    public const string TeachingFailedSupramaticTorvitec = "teaching_failed_supramatic_torvitec";

    public const string TeachingAlreadyKnownSupramaticTorvitec = "teaching_already_known_supramatic_torvitec";

    public const string DeviceResetDescriptionSupramaticCynetec = "device_reset_description_supramatic_cynetec";
    public const string TeachingCancelConfirmQuestionSupramaticCynetec = "teaching_cancel_confirm_question_supramatic_cynetec";
    public const string TeachingFailedSupramaticCynetec = "teaching_failed_supramatic_cynetec";

    public const string TeachingAlreadyKnownSupramaticCynetec = "teaching_already_known_supramatic_cynetec";

    public const string DeviceResetDescriptionSupramaticMidazo = "device_reset_description_supramatic_midazo";
    public const string TeachingCancelConfirmQuestionSupramaticMidazo = "teaching_cancel_confirm_question_supramatic_midazo";

    public const string TeachingFailedSupramaticMidazo = "teaching_failed_supramatic_midazo";

    public const string TeachingAlreadyKnownSupramaticMidazo = "teaching_already_known_supramatic_midazo";

    public const string DeviceResetDescriptionSupramaticCymero = "device_reset_description_supramatic_cymero";

    public const string TeachingCancelConfirmQuestionSupramaticCymero = "teaching_cancel_confirm_question_supramatic_cymero";

    public const string TeachingFailedSupramaticCymero = "teaching_failed_supramatic_cymero";

    public const string TeachingAlreadyKnownSupramaticCymero = "teaching_already_known_supramatic_cymero";

    public const string DeviceResetDescriptionRollmaticTorvitec = "device_reset_description_rollmatic_torvitec";
    public const string TeachingCancelConfirmQuestionRollmaticTorvitec = "teaching_cancel_confirm_question_rollmatic_torvitec";

    public const string TeachingFailedRollmaticTorvitec = "teaching_failed_rollmatic_torvitec";

    public const string TeachingAlreadyKnownRollmaticTorvitec = "teaching_already_known_rollmatic_torvitec";

    public const string TeachingCancelConfirmYes = "teaching_cancel_confirm_yes";
    public const string TeachingCancelConfirmNo = "teaching_cancel_confirm_no";

    // Login/Register Page
    public const string CountryCodeSelection = "country_code_selection";
    public const string PermissionRequestTitle = "permission_request_title";
    public const string PermissionAlertdisabledTitle = "permission_alertdisabled_title";
    public const string PermissionAlertdisabledMessage = "permission_alertdisabled_message";
    public const string PermissionAlertdisabledOpensettings = "permission_alertdisabled_opensettings";
    public const string PermissionAlertrestrictedTitle = "permission_alertrestricted_title";
    public const string PermissionAlertrestrictedMessage = "permission_alertrestricted_message";
    public const string PermissionSetBluetoothscan = "permission_set_bluetoothscan";
    public const string PermissionSetTeachnewdevice = "permission_set_teachnewdevice";
    public const string PermissionSetAddressbook = "permission_set_addressbook";
    public const string ContactsAddressbookNoaccess = "contacts_addressbook_noaccess";

    public const string PermissionRationaleBluetoothscan = "permission_rationale_bluetoothscan";
    public const string PermissionRationaleLocationBluetoothscan = "permission_rationale_location_bluetoothscan";
    public const string PermissionRationaleLocationBluetoothscanLocation = "permission_rationale_location_bluetoothscan_location";
    public const string PermissionRationaleLocationGeofencing = "permission_rationale_location_geofencing";
    public const string PermissionRationaleAddressbook = "permission_rationale_addressbook";
    public const string PermissionRationaleBackgroundLocationRequest = "permission_rationale_background_location_request";
    public const string PermissionRationaleBackgroundLocation = "permission_rationale_background_location";

    public const string PermissionLocationTitle = "permission_location_title";
    public const string PermissionLocationDisclosure = "permission_location_disclosure";

    public const string PermissionDeviceNearbyTitle = "permission_device_nearby_title";
    public const string PermissionDeviceNearbyDisclosure = "permission_device_nearby_disclosure";

    public const string PermissionCameraTitle = "permission_camera_title";
    public const string PermissionCameraDisclosure = "permission_camera_disclosure";

    public const string PermissionBackgroundLocationTitle = "permission_background_location_title";
    public const string PermissionBackgroundLocationDisclosure = "permission_background_location_disclosure";

    public const string PermissionContactTitle = "permission_contact_title";
    public const string PermissionContactDisclosure = "permission_contact_disclosure";

    public const string PermissionSkip = "permission_skip";

    public const string PermissionGrant = "permission_grant";

    public const string PermissionPushNotificationTitle = "permission_push_notification_title";
    public const string PermissionPushNotificationDisclosure = "permission_push_notification_disclosure";

    // EditServiceName
    public const string DeviceNewnameHint = "device_newname_hint";
    public const string DeviceNewnameCommit = "device_newname_commit";
    public const string DeviceNameInvalid = "device_name_invalid";
    public const string DeviceNameValidityrules = "device_name_validityrules";
    public const string DeviceNameUnnamed = "device_name_unnamed";

    // List/Details Valid Until descriptions
    public const string KeyvalidityDateValidUntilPrefix = "keyvalidity_date_valid_until_prefix";
    public const string KeyvalidityDateSpan = "keyvalidity_date_span";
    public const string KeyvalidityDateInvalid = "keyvalidity_date_invalid";
    public const string KeyvalidityDateFutureSameday = "keyvalidity_date_future_sameday";
    public const string KeyvalidityDateFuture = "keyvalidity_date_future";
    public const string KeyvalidityDateValidUntil = "keyvalidity_date_valid_until";
    public const string KeyvalidityUnlimitedaccessUnlimitedvalidity = "keyvalidity_unlimitedaccess_unlimitedvalidity";
    public const string KeyvalidityOnetimeaccessUnlimitedvalidity = "keyvalidity_onetimeaccess_unlimitedvalidity";
    public const string KeyvalidityOnetimeaccessSincepastvalidity = "keyvalidity_onetimeaccess_sincepastvalidity";
    public const string KeyvalidityOnetimeaccessFromfuturevalidityOneday = "keyvalidity_onetimeaccess_fromfuturevalidity_oneday";
    public const string KeyvalidityOnetimeaccessFromfuturevalidityMultiday = "keyvalidity_onetimeaccess_fromfuturevalidity_multiday";
    public const string KeyvalidityUnlimitedaccessSincepastvalidity = "keyvalidity_unlimitedaccess_sincepastvalidity";
    public const string KeyvalidityUnlimitedaccessFromfuturevalidityOneday = "keyvalidity_unlimitedaccess_fromfuturevalidity_oneday";
    public const string KeyvalidityUnlimitedaccessFromfuturevalidityMultiday = "keyvalidity_unlimitedaccess_fromfuturevalidity_multiday";
    public const string KeyvalidityMultiplekeysAccesspermitted = "keyvalidity_multiplekeys_accesspermitted";
    public const string KeyvalidityMultiplekeysAccessdenied = "keyvalidity_multiplekeys_accessdenied";
    public const string KeyvalidityRootaccesskey = "keyvalidity_rootaccesskey";
    public const string KeyvalidityNokeys = "keyvalidity_nokeys";
    public const string KeyvalidityInaccessibleUsed = "keyvalidity_inaccessible_used";
    public const string KeyvalidityInaccessibleBlockedAdmin = "keyvalidity_inaccessible_blocked_admin";
    public const string KeyvalidityInaccessibleBlockedWeltario = "keyvalidity_inaccessible_blocked_weltario";
    public const string KeyvalidityInaccessibleExpired = "keyvalidity_inaccessible_expired";
    public const string KeyvalidityInaccessibleAccept = "keyvalidity_inaccessible_accept";
    public const string KeyvalidityInaccessibleReset = "keyvalidity_inaccessible_reset";
    public const string KeyvalidityShareTime = "keyvalidity_share_time";
    public const string KeyvalidityLastShareTime = "keyvalidity_last_share_time";

    // User right level texts
    public const string UserAccesslevelRoot = "user_accesslevel_root";
    public const string UserAccesslevelUser = "user_accesslevel_user";
    public const string UserAccesslevelNokeys = "user_accesslevel_nokeys";

    // Channel names
    public const string ChannelNameCHANNEL1 = "channel_name_CHANNEL_1";
    public const string ChannelNameCHANNEL2 = "channel_name_CHANNEL_2";
    public const string ChannelNameSupramaticCHANNEL1 = "channel_name_supramatic_CHANNEL_1";
    public const string ChannelNameSupramaticCHANNEL2 = "channel_name_supramatic_CHANNEL_2";
    public const string ChannelNameSupramaticCHANNEL3 = "channel_name_supramatic_CHANNEL_3";
    public const string ChannelNameSilentdriveCHANNEL3 = "channel_name_silentdrive_CHANNEL_3";
    public const string ChannelNameSupramaticCHANNEL4 = "channel_name_supramatic_CHANNEL_4";
    public const string ChannelNameSupramaticCHANNEL5 = "channel_name_supramatic_CHANNEL_5";
    public const string ChannelNameSupramaticCHANNEL6 = "channel_name_supramatic_CHANNEL_6";
    public const string ChannelNameSilentdriveCHANNEL6 = "channel_name_silentdrive_CHANNEL_6";

    public const string ActiondescriptionToggleRelay1 = "actiondescription_toggle_relay1";
    public const string ActiondescriptionToggleRelay2 = "actiondescription_toggle_relay2";

    // Appliance config (new page)/Channels (new page)
    public const string DeviceEditnameDescription = "device_editname_description";
    public const string DeviceEditnameTitle = "device_editname_title";
    public const string DeviceDeleteDescription = "device_delete_description";
    public const string DeviceResetTitle = "device_reset_title";
    public const string DeviceDeleteTitle = "device_delete_title";
    public const string DeviceDeleteFailed = "device_delete_failed";
    public const string DeviceSettingsDescription = "device_settings_description";
    public const string DeviceAddAdminKeyTitle = "device_add_admin_key_title";
    public const string DeviceAddAdminKeyDescription = "device_add_admin_key_description";
    public const string DeviceAddUserKeyTitle = "device_add_user_key_title";
    public const string DeviceAddOneTimeKeyTitle = "device_add_one_time_key_title";
    public const string DeviceAddUserKeyDescription = "device_add_user_key_description";
    public const string DeviceShareKeyMessage = "device_share_key_message";
    public const string DeviceNotInRange = "device_not_in_range";
    public const string ActionAddNewKey = "action_add_new_key";

    // Channel settings page
    public const string DevicesettingChannelSettingActivation = "devicesetting_channel_setting_activation";
    public const string DevicesettingChannelSettingName = "devicesetting_channel_setting_name";
    public const string DevicesettingChannelSettingCategory = "devicesetting_channel_setting_category";
    public const string DevicesettingChannelSettingTrigger = "devicesetting_channel_setting_trigger";
    public const string DevicesettingChannelSettingTimespan = "devicesetting_channel_setting_timespan";
    public const string DevicesettingChannelGroupTrigger = "devicesetting_channel_group_trigger";

    public const string DevicesettingHetsbtGroupGeneral = "devicesetting_hetsbt_group_general";
    public const string DevicesettingHetsbtGroupNotifications = "devicesetting_hetsbt_group_notifications";
    public const string DevicesettingHetsbtGroupActions = "devicesetting_hetsbt_group_actions";
    public const string DevicesettingGroupRepresentation = "devicesetting_group_representation";
    public const string DevicesettingGroupAppConfiguration = "devicesetting_group_app_configuration";
    public const string DevicesettingGroupDeviceConfiguration = "devicesetting_group_device_configuration";
    public const string DevicesettingSupramatic4SettingGatetype = "devicesetting_supramatic4_setting_gatetype";

    public const string DevicesettingSupramatic4SettingGatetypeSectional = "devicesetting_supramatic4_setting_gatetype_sectional";

    public const string DevicesettingSupramatic4SettingGatetypeSidesectional = "devicesetting_supramatic4_setting_gatetype_sidesectional";

    public const string DevicesettingSupramatic4SettingGatetypeWing = "devicesetting_supramatic4_setting_gatetype_wing";

    public const string DevicesettingSupramatic4SettingGatetypeOnepiece = "devicesetting_supramatic4_setting_gatetype_onepiece";

    public const string DevicesettingSilentdrive2SettingGatetypeOnepiece = "devicesetting_silentdrive2_setting_gatetype_onepiece";

    public const string DevicesettingSupramatic4SettingSilentdrive2gatetype = "devicesetting_supramatic4_setting_silentdrive2gatetype";

    public const string DevicesettingSupramatic4SettingSilentdrive2gatetypeSectional = "devicesetting_supramatic4_setting_silentdrive2gatetype_sectional";
    public const string DevicesettingSupramatic4SettingSilentdrive2gatetypeOnepiece = "devicesetting_supramatic4_setting_silentdrive2gatetype_onepiece";
    public const string DevicesettingRenameChannelTitle = "devicesetting_rename_channel_title";
    public const string DevicesettingRenameChannelDescription = "devicesetting_rename_channel_description";
    public const string ChannelNameInvalid = "channel_name_invalid";

    // Weltario Sbt/Supramatic Config

    public const string DevicesettingHetsbtSettingName = "devicesetting_hetsbt_setting_name";
    public const string DevicesettingHetsbtSettingNotificationBeta = "devicesetting_hetsbt_setting_notification_beta";
    public const string DevicesettingHetsbtSettingNotification = "devicesetting_hetsbt_setting_notification";
    public const string DevicesettingHetsbtSettingVibrationChangeExternally = "devicesetting_hetsbt_setting_vibration_change_externally";
    public const string DevicesettingHetsbtSettingVibration = "devicesetting_hetsbt_setting_vibration";
    public const string DevicesettingHetsbtSettingTime = "devicesetting_hetsbt_setting_time";
    public const string DevicesettingHetsbtSettingTimeUnavailable = "devicesetting_hetsbt_setting_time_unavailable";
    public const string DevicesettingHetsbtSettingActionOne = "devicesetting_hetsbt_setting_action_one";
    public const string DevicesettingHetsbtSettingActionTwo = "devicesetting_hetsbt_setting_action_two";

    // Advanced settings
    public const string DevicesettingHetsbtSetting = "devicesetting_hetsbt_setting";

    // WELTARIO antenna setting
    public const string DevicesettingHetsbtSettingAntenna = "devicesetting_hetsbt_setting_antenna";
    public const string DevicesettingHetsbtSettingAntennaInternal = "devicesetting_hetsbt_setting_antenna_internal";
    public const string DevicesettingHetsbtSettingAntennaExternal = "devicesetting_hetsbt_setting_antenna_external";
    public const string DevicesettingHetsbtSettingRelayfunction = "devicesetting_hetsbt_setting_relayfunction";
    public const string DevicesettingHetsbtSettingRelayfunctionTentative = "devicesetting_hetsbt_setting_relayfunction_tentative";
    public const string DevicesettingHetsbtSettingRelayfunctionSwitching = "devicesetting_hetsbt_setting_relayfunction_switching";
    public const string DevicesettingHetsbtSettingRelayholdingtime = "devicesetting_hetsbt_setting_relayholdingtime";
    public const string DevicesettingHetsbtSettingRelayholdingtimeFor1second = "devicesetting_hetsbt_setting_relayholdingtime_for1second";
    public const string DevicesettingHetsbtSettingRelayholdingtimeFor3seconds = "devicesetting_hetsbt_setting_relayholdingtime_for3seconds";
    public const string DevicesettingHetsbtSettingRelayholdingtimeFor5seconds = "devicesetting_hetsbt_setting_relayholdingtime_for5seconds";
    public const string DevicesettingHetsbtSettingRelayholdingtimeFor10seconds = "devicesetting_hetsbt_setting_relayholdingtime_for10seconds";
    public const string DevicesettingHetsbtSettingRelayholdingtimeFor20seconds = "devicesetting_hetsbt_setting_relayholdingtime_for20seconds";
    public const string DevicesettingHetsbtSettingRelayholdingtimeFor1minute = "devicesetting_hetsbt_setting_relayholdingtime_for1minute";
    public const string DevicesettingHetsbtSettingRelayholdingtimeFor2minutes = "devicesetting_hetsbt_setting_relayholdingtime_for2minutes";
    public const string DevicesettingHetsbtSettingChannelcategory = "devicesetting_hetsbt_setting_channelcategory";
    public const string DevicesettingHetsbtSettingChannelcategoryGate = "devicesetting_hetsbt_setting_channelcategory_gate";
    public const string DevicesettingHetsbtSettingChannelcategoryLight = "devicesetting_hetsbt_setting_channelcategory_light";
    public const string DevicesettingHetsbtSettingChannelcategoryDoor = "devicesetting_hetsbt_setting_channelcategory_door";
    public const string DevicesettingHetsbtSettingChannelcategoryOther = "devicesetting_hetsbt_setting_channelcategory_other";
    public const string DevicesettingHetsbtSettingChannelcategoryLock = "devicesetting_hetsbt_setting_channelcategory_lock";
    public const string DevicesettingHetsbtSettingChannelcategoryUnlock = "devicesetting_hetsbt_setting_channelcategory_unlock";

    // Supramatic antenna setting
    public const string DevicesettingSupramatic4SettingAntenna = "devicesetting_supramatic4_setting_antenna";
    public const string DevicesettingSupramatic4SettingAntennaInternal = "devicesetting_supramatic4_setting_antenna_internal";
    public const string DevicesettingSupramatic4SettingAntennaExternal = "devicesetting_supramatic4_setting_antenna_external";

    public const string DevicesettingSupramatic4GroupGeneral = "devicesetting_supramatic4_group_general";
    public const string DevicesettingSupramatic4GroupActions = "devicesetting_supramatic4_group_actions";
    public const string DevicesettingSupramatic4GroupNotifications = "devicesetting_supramatic4_group_notifications";
    public const string DevicesettingSupramatic4SettingName = "devicesetting_supramatic4_setting_name";
    public const string DevicesettingSupramatic4SettingNotification = "devicesetting_supramatic4_setting_notification";
    public const string DevicesettingSupramatic4SettingTime = "devicesetting_supramatic4_setting_time";
    public const string DevicesettingErrorNopropertiesaction = "devicesetting_error_nopropertiesaction";
    public const string DevicesettingErrorNotinrange = "devicesetting_error_notinrange";
    public const string DevicesettingErrorNoroot = "devicesetting_error_noroot";
    public const string DevicesettingErrorLibrary = "devicesetting_error_library";
    public const string DevicesettingErrorNointernalid = "devicesetting_error_nointernalid";
    public const string DevicesettingPersistingTomodel = "devicesetting_persisting_tomodel";
    public const string DevicesettingPersistingTodevice = "devicesetting_persisting_todevice";

    // structured settings
    public const string Devicesetting0221Menu20 = "devicesetting_02_21_menu_20";
    public const string Devicesetting0221Menu200 = "devicesetting_02_21_menu_20_0";
    public const string Devicesetting0221Menu201 = "devicesetting_02_21_menu_20_1";
    public const string Devicesetting0221Menu20Description = "devicesetting_02_21_menu_20_description";

    public const string Devicesetting0221Menu21 = "devicesetting_02_21_menu_21";
    public const string Devicesetting0221Menu210 = "devicesetting_02_21_menu_21_0";
    public const string Devicesetting0221Menu211 = "devicesetting_02_21_menu_21_1";
    public const string Devicesetting0221Menu21Description = "devicesetting_02_21_menu_21_description";

    public const string Devicesetting0221Menu36 = "devicesetting_02_21_menu_36";
    public const string Devicesetting0221Menu361 = "devicesetting_02_21_menu_36_1";
    public const string Devicesetting0221Menu362 = "devicesetting_02_21_menu_36_2";
    public const string Devicesetting0221Menu363 = "devicesetting_02_21_menu_36_3";
    public const string Devicesetting0221Menu364 = "devicesetting_02_21_menu_36_4";
    public const string Devicesetting0221Menu365 = "devicesetting_02_21_menu_36_5";
    public const string Devicesetting0221Menu366 = "devicesetting_02_21_menu_36_6";
    public const string Devicesetting0221Menu367 = "devicesetting_02_21_menu_36_7";
    public const string Devicesetting0221Menu368 = "devicesetting_02_21_menu_36_8";
    public const string Devicesetting0221Menu369 = "devicesetting_02_21_menu_36_9";
    public const string Devicesetting0221Menu3610 = "devicesetting_02_21_menu_36_10";
    public const string Devicesetting0221Menu36Description = "devicesetting_02_21_menu_36_description";

    public const string Devicesetting0221Menu37 = "devicesetting_02_21_menu_37";
    public const string Devicesetting0221Menu371 = "devicesetting_02_21_menu_37_1";
    public const string Devicesetting0221Menu372 = "devicesetting_02_21_menu_37_2";
    public const string Devicesetting0221Menu373 = "devicesetting_02_21_menu_37_3";
    public const string Devicesetting0221Menu374 = "devicesetting_02_21_menu_37_4";
    public const string Devicesetting0221Menu375 = "devicesetting_02_21_menu_37_5";
    public const string Devicesetting0221Menu376 = "devicesetting_02_21_menu_37_6";
    public const string Devicesetting0221Menu377 = "devicesetting_02_21_menu_37_7";
    public const string Devicesetting0221Menu378 = "devicesetting_02_21_menu_37_8";
    public const string Devicesetting0221Menu379 = "devicesetting_02_21_menu_37_9";
    public const string Devicesetting0221Menu3710 = "devicesetting_02_21_menu_37_10";
    public const string Devicesetting0221Menu37Description = "devicesetting_02_21_menu_37_description";

    public const string Devicesetting0221Menu41 = "devicesetting_02_21_menu_41";
    public const string Devicesetting0221Menu410 = "devicesetting_02_21_menu_41_0";
    public const string Devicesetting0221Menu411 = "devicesetting_02_21_menu_41_1";
    public const string Devicesetting0221Menu412 = "devicesetting_02_21_menu_41_2";
    public const string Devicesetting0221Menu413 = "devicesetting_02_21_menu_41_3";
    public const string Devicesetting0221Menu414 = "devicesetting_02_21_menu_41_4";
    public const string Devicesetting0221Menu415 = "devicesetting_02_21_menu_41_5";
    public const string Devicesetting0221Menu41Description = "devicesetting_02_21_menu_41_description";

    public const string Devicesetting0221Menu101 = "devicesetting_02_21_menu_101";
    public const string Devicesetting0221Menu1010 = "devicesetting_02_21_menu_101_0";
    public const string Devicesetting0221Menu1011 = "devicesetting_02_21_menu_101_1";
    public const string Devicesetting0221Menu101Description = "devicesetting_02_21_menu_101_description";


    public const string ResetBleSupramaticStep01Title = "reset_ble_supramatic_step_01_title";
    public const string ResetBleSupramaticStep01Description = "reset_ble_supramatic_step_01_description";
    public const string ResetBleSupramaticStep02Title = "reset_ble_supramatic_step_02_title";
    public const string ResetBleSupramaticStep02Description = "reset_ble_supramatic_step_02_description";

    public const string ResetBleSilentdriveStep02Description = "reset_ble_silentdrive_step_02_description";

    public const string ResetBleSupramaticStep03Title = "reset_ble_supramatic_step_03_title";
    public const string ResetBleSupramaticStep03Description = "reset_ble_supramatic_step_03_description";

    public const string ResetBleSilentdriveStep03Description = "reset_ble_silentdrive_step_03_description";

    public const string ResetBleSupramaticStep04Title = "reset_ble_supramatic_step_04_title";
    public const string ResetBleSupramaticStep04Description = "reset_ble_supramatic_step_04_description";
    public const string ResetBleSupramaticStep05Title = "reset_ble_supramatic_step_05_title";
    public const string ResetBleSupramaticStep05Description = "reset_ble_supramatic_step_05_description";
    public const string ResetBleSupramaticStep06Title = "reset_ble_supramatic_step_06_title";
    public const string ResetBleSupramaticStep06Description = "reset_ble_supramatic_step_06_description";
    public const string ResetBleSupramaticStep07Title = "reset_ble_supramatic_step_07_title";
    public const string ResetBleSupramaticStep07Description = "reset_ble_supramatic_step_07_description";
    public const string ResetBleSupramaticStep08Title = "reset_ble_supramatic_step_08_title";
    public const string ResetBleSupramaticStep08Description = "reset_ble_supramatic_step_08_description";
    public const string ResetBleSupramaticStep09Title = "reset_ble_supramatic_step_09_title";
    public const string ResetBleSupramaticStep09Description = "reset_ble_supramatic_step_09_description";

    // Diagnostics page
    public const string DiagnosticsTitle = "diagnostics_title";
    public const string DiagnosticsExtendedTitle = "diagnostics_extended_title";
    public const string DiagnosticsStatisticsTitle = "diagnostics_statistics_title";
    public const string DiagnosticsStatisticsCommissioning = "diagnostics_statistics_commissioning";
    public const string DiagnosticsStatisticsOperatingHours = "diagnostics_statistics_operating_hours";
    public const string DiagnosticsStatisticsDoorCycles = "diagnostics_statistics_door_cycles";
    public const string DiagnosticsStatisticsIncompleteCycles = "diagnostics_statistics_incomplete_cycles";
    public const string DiagnosticsStatisticsCompleteCycles = "diagnostics_statistics_complete_cycles";

    public const string DiagnosticsStatisticsLastFactoryReset = "diagnostics_statistics_last_factory_reset";
    public const string DiagnosticsStatisticsFactoryResetCounter = "diagnostics_statistics_factory_reset_counter";

    public const string DiagnosticsLastridesTitle = "diagnostics_lastrides_title";
    public const string DiagnosticsLasterrorTitle = "diagnostics_lasterror_title";
    public const string DiagnosticsLastLearningtripTitle = "diagnostics_last_learningtrip_title";
    public const string DiagnosticsLastLearningtripTrack = "diagnostics_last_learningtrip_track";
    public const string DiagnosticsLastLearningtripForce = "diagnostics_last_learningtrip_force";
    public const string DiagnosticsTime = "diagnostics_time";
    public const string DiagnosticsCycles = "diagnostics_cycles";

    public const string DiagnosticsHintTitle = "diagnostics_hint_title";

    public const string DiagnosticsError = "diagnostics_error";
    public const string DiagnosticsSuberror = "diagnostics_suberror";
    public const string DiagnosticsNoError = "diagnostics_no_error";

    public const string DiagnosticsMaintenanceDisabled = "diagnostics_maintenance_disabled";
    public const string DiagnosticsNextMaintenance = "diagnostics_next_maintenance";
    public const string DiagnosticsMaintenanceNecessary = "diagnostics_maintenance_necessary";
    public const string DiagnosticsNextMaintenanceCycle = "diagnostics_next_maintenance_cycle";
    public const string DiagnosticsNextMaintenanceHours = "diagnostics_next_maintenance_hours";
    public const string DiagnosticsErrorNotinrange = "diagnostics_error_notinrange";
    public const string DiagnosticsErrorNopropertiesaction = "diagnostics_error_nopropertiesaction";
    public const string DiagnosticsErrorLibrary = "diagnostics_error_library";
    public const string DiagnosticsIncompleteData = "diagnostics_incomplete_data";

    // Error codes & troubleshooting
    public const string DiagnosticsErrorMaingroup01 = "diagnostics_error_maingroup_01";
    public const string DiagnosticsErrorMaingroup02 = "diagnostics_error_maingroup_02";
    public const string DiagnosticsErrorMaingroup03 = "diagnostics_error_maingroup_03";
    public const string DiagnosticsErrorMaingroup04 = "diagnostics_error_maingroup_04";
    public const string DiagnosticsErrorMaingroup05 = "diagnostics_error_maingroup_05";
    public const string DiagnosticsErrorMaingroup06 = "diagnostics_error_maingroup_06";
    public const string DiagnosticsErrorMaingroup07 = "diagnostics_error_maingroup_07";
    public const string DiagnosticsErrorMaingroup08 = "diagnostics_error_maingroup_08";
    public const string DiagnosticsErrorMaingroup09 = "diagnostics_error_maingroup_09";
    public const string DiagnosticsErrorMaingroup10 = "diagnostics_error_maingroup_10";
    public const string DiagnosticsErrorMaingroup11 = "diagnostics_error_maingroup_11";

    // Contact picker
    public const string ContactsTitle = "contacts_title";

    // AppLink/Deeplink
    public const string ApplinkParsefailedTitle = "applink_parsefailed_title";
    public const string ApplinkParsefailedMessage = "applink_parsefailed_message";
    public const string ApplinkCreateEmptysharetoken = "applink_create_emptysharetoken";

    // Key import page
    public const string KeyimportTitle = "keyimport_title";
    public const string KeyimportFetch = "keyimport_fetch";
    public const string KeyimportFetchAction = "keyimport_fetch_action";
    public const string KeyimportImport = "keyimport_import";
    public const string KeyimportKey = "keyimport_key";
    public const string KeyimportFordevice = "keyimport_fordevice";
    public const string KeyimportFailedMultipleroots = "keyimport_failed_multipleroots";
    public const string KeyimportFailedLocked = "keyimport_failed_locked";
    public const string KeyimportFailedFetch = "keyimport_failed_fetch";
    public const string KeyimportFailedDeviceNotFound = "keyimport_failed_device_not_found";
    public const string KeyimportFailedNoKeyOnServer = "keyimport_failed_no_key_on_server";
    public const string KeyimportFailedInternalServerError = "keyimport_failed_internal_server_error";
    public const string KeyimportFailedPasswordAlreadySend = "keyimport_failed_password_already_send";
    public const string KeyimportFailedTimeNotSet = "keyimport_failed_time_not_set";
    public const string KeyimportKeySecuredHint = "keyimport_key_secured_hint";
    public const string KeyimportKeySecuredHintAlreadyFetched = "keyimport_key_secured_hint_already_fetched";
    public const string KeyimportSendPasswordAgainAction = "keyimport_send_password_again_action";

    // EditKeyName
    public const string KeyNewnameHint = "key_newname_hint";
    public const string KeyNameInvalid = "key_name_invalid";
    public const string KeyNameValidityrules = "key_name_validityrules";
    public const string KeyNameChangeErrorTitle = "key_name_change_error_title";
    public const string KeyNameChangeErrorGeneric = "key_name_change_error_generic";
    public const string KeyEditnameDescription = "key_editname_description";
    public const string KeyEditnameTitle = "key_editname_title";

    // Key create/edit page
    public const string KeytypeROOTKEY = "keytype_ROOT_KEY";
    public const string KeytypeUSERKEY = "keytype_USER_KEY";
    public const string KeytypeONETIMEKEY = "keytype_ONE_TIME_KEY";
    public const string KeytypeROOTACCESSKEY = "keytype_ROOT_ACCESS_KEY";

    public const string KeyDaterestrictionTitle = "key_daterestriction_title";
    public const string KeyDaterestrictionFrom = "key_daterestriction_from";
    public const string KeyDaterestrictionTo = "key_daterestriction_to";
    public const string KeyDaterestrictionToafterfrom = "key_daterestriction_toafterfrom";
    public const string KeyDaterestrictionInpast = "key_daterestriction_inpast";
    public const string KeyDaterestrictionOnetimeMustStartInAMonth = "key_daterestriction_onetime_must_start_in_a_month";
    public const string KeyDaterestrictionOnetimeToLong = "key_daterestriction_onetime_to_long";
    public const string KeyUsagerestrictionOnetimekey = "key_usagerestriction_onetimekey";
    public const string KeyUsagerestrictionOnetimekeyHint = "key_usagerestriction_onetimekey_hint";
    public const string KeyUserkeyCreateFailed = "key_userkey_create_failed";

    // Error description when Bluetooth is unavailable (BT adapter not present, BluetoothGlue not found, etc.)
    public const string BleUnavailable = "ble_unavailable";

    // Error description when Bluetooth is either disabled or not supported by the platform
    public const string BleDisabled = "ble_disabled";

    // Action label to request Bluetooth be enabled, from permissions-related alert dialog
    public const string BleActionEnable = "ble_action_enable";

    // Error description when Location Services are disabled
    public const string BleLocationservicesDisabled = "ble_locationservices_disabled";

    // Error description when Location Services are denied
    public const string BleLocationservicesDenied = "ble_locationservices_denied";

    // Error description when Nearby Device permission is denied
    public const string BleDevicenearbyDenied = "ble_devicenearby_denied";

    // Appliance list empty
    public const string NodevicesTitle = "nodevices_title";
    public const string NodevicesMessage = "nodevices_message";

    // Key actions
    public const string KeyActionRename = "key_action_rename";
    public const string KeyActionBlock = "key_action_block";
    public const string KeyActionShare = "key_action_share";
    public const string KeyActionShareNow = "key_action_share_now";
    public const string KeyActionShareLater = "key_action_share_later";

    public const string KeyActionBlockDescription = "key_action_block_description";

    public const string KeyActionBlockErrorNotinrange = "key_action_block_error_notinrange";
    public const string KeyActionBlockErrorCantblock = "key_action_block_error_cantblock";

    // Backup page
    public const string InfoVersion = "info_version";
    public const string InfoBuildVersion = "info_build_version";
    public const string InfoLoginStatus = "info_login_status";

    public const string BackupState = "backup_state";
    public const string BackupDevice = "backup_device";
    public const string BackupDateTime = "backup_date_time";
    public const string BackupExecute = "backup_execute";

    // Share logic
    public const string KeyShareFailedTitle = "key_share_failed_title";
    public const string KeyShareFailedCreatetoken = "key_share_failed_createtoken";
    public const string KeyShareFailedGeneric = "key_share_failed_generic";
    public const string KeyShareFailedNotShareable = "key_share_failed_not_shareable";
    public const string KeyCreatedMessage = "key_created_message";

    // Login/Register/ResetPassword page
    public const string LoginExplanationText = "login_explanation_text";
    public const string Login = "login";
    public const string PromptLogin = "prompt_login";
    public const string PromptPassword = "prompt_password";
    public const string HintOldPassword = "hint_old_password";
    public const string HintNewPassword = "hint_new_password";
    public const string HintNewPasswordRepeat = "hint_new_password_repeat";
    public const string HintMobileNumber = "hint_mobile_number";
    public const string HintNewEmail = "hint_new_email";
    public const string HintRepeatNewEmail = "hint_repeat_new_email";
    public const string ChangePassword = "change_password";
    public const string ChangePasswordInstructions = "change_password_instructions";
    public const string ChangePasswordSuccess = "change_password_success";
    public const string ChangeEmailSuccess = "change_email_success";
    public const string ErrorChangePassword = "error_change_password";
    public const string ErrorChangePasswordWrongPassword = "error_change_password_wrong_password";
    public const string ErrorShowMobileNumber = "error_show_mobile_number";
    public const string ErrorMobileNumberIncorrectFormat = "error_mobile_number_incorrect_format";
    public const string ErrorMobileNumberIsEmpty = "error_mobile_number_is_empty";
    public const string ErrorNotSet = "error_not_set";
    public const string ChangeMobileNumber = "change_mobile_number";
    public const string ChangeEmailAddress = "change_email_address";
    public const string ChangeEmailAddressOldNewIdentical = "change_email_address_old_new_identical";
    public const string EmailAlreadyInUse = "email_already_in_use";
    public const string Edit = "edit";
    public const string MobileNumber = "mobile_number";
    public const string NoAccountRegister = "no_account_register";
    public const string ResetPassword = "reset_password";
    public const string ResetPasswordButton = "reset_password_button";
    public const string ResetPasswordInstructions = "reset_password_instructions";
    public const string ChangeMobileNumberInstructions = "change_mobile_number_instructions";
    public const string ChangeEmailAddressInstructions = "change_email_address_instructions";
    public const string ResetPassswordChooseOption = "reset_passsword_choose_option";
    public const string ResetPasswordSuccess = "reset_password_success";
    public const string ResetPasswordSmsSuccess = "reset_password_sms_success";
    public const string ErrorResetPassword = "error_reset_password";
    public const string ErrorResetPasswordWrongEmail = "error_reset_password_wrong_email";

    // Key Contingent
    public const string KeycontingentTitle = "keycontingent_title";
    public const string KeycontingentRemaining = "keycontingent_remaining";
    public const string KeycontingentAvailable = "keycontingent_available";
    public const string KeycontingentEmpty = "keycontingent_empty";
    public const string KeycontingentLoadingproducts = "keycontingent_loadingproducts";
    public const string KeycontingentPurchasing = "keycontingent_purchasing";
    public const string KeycontingentNoproducts = "keycontingent_noproducts";
    public const string KeycontingentInsufficient = "keycontingent_insufficient";

    // Wait for purchased keys until valid on server
    public const string KeycontingentWaitForPurchasedKeys = "keycontingent_wait_for_purchased_keys";
    public const string KeycontingentVerificationState = "keycontingent_verification_state";
    public const string PurchasePurchase = "purchase_purchase";
    public const string PurchaseErrorAppstoreunavailable = "purchase_error_appstoreunavailable";
    public const string PurchaseErrorServiceunavailable = "purchase_error_serviceunavailable";
    public const string PurchaseErrorBillingunavailable = "purchase_error_billingunavailable";
    public const string PurchaseErrorDevelopererror = "purchase_error_developererror";
    public const string PurchaseErrorItemunavailable = "purchase_error_itemunavailable";
    public const string PurchaseErrorGeneralerror = "purchase_error_generalerror";
    public const string PurchaseErrorPaymentnotallowed = "purchase_error_paymentnotallowed";
    public const string PurchaseErrorPaymentinvalid = "purchase_error_paymentinvalid";
    public const string PurchaseErrorInvalidproduct = "purchase_error_invalidproduct";
    public const string PurchaseErrorProductrequestfailed = "purchase_error_productrequestfailed";
    public const string PurchaseErrorVerification = "purchase_error_verification";

    // Registration page
    public const string LabelData = "label_data";
    public const string LabelPassword = "label_password";
    public const string LabelBackup = "label_backup";
    public const string AgreePrivacy = "agree_privacy";
    public const string RegistrationExplanationText = "registration_explanation_text";
    public const string RegistrationSuccess = "registration_success";
    public const string HintEmail = "hint_email";
    public const string HintEmailRepeat = "hint_email_repeat";
    public const string LabelEmail = "label_email";
    public const string LabelSms = "label_sms";
    public const string HintRepeatPassword = "hint_repeat_password";
    public const string HintAllowedPhoneNumber = "hint_allowed_phone_number";
    public const string InvalidPhoneError = "invalid_phone_error";
    public const string InvalidEmailError = "invalid_email_error";
    public const string InvalidEmailAndPhoneError = "invalid_email_and_phone_error";
    public const string InvalidPasswordError = "invalid_password_error";
    public const string PasswordToShortHint = "password_to_short_hint";
    public const string PasswordsNotIdenticalError = "passwords_not_identical_error";
    public const string EmailNotIdenticalError = "email_not_identical_error";
    public const string PrivacyAgreementError = "privacy_agreement_error";
    public const string PrivacyAgreementText = "privacy_agreement_text";
    public const string PrivacyDataAgreementTitle = "privacy_data_agreement_title";
    public const string PrivacyDataAgreementActionText = "privacy_data_agreement_action_text";
    public const string Register = "register";
    public const string RegisterShowOnboarding = "register_show_onboarding";
    public const string Logout = "logout";
    public const string ErrorLogin = "error_login";
    public const string ErrorToManyAuthRequests = "error_to_many_auth_requests";
    public const string ErrorRegister = "error_register";
    public const string ErrorDeleteAccount = "error_delete_account";
    public const string ErrorUserExists = "error_user_exists";
    public const string ErrorWrongLogin = "error_wrong_login";

    // Communication problems
    public const string ErrorServerError = "error_server_error";

    // communication issues when server not found
    public const string ErrorServerCommunication = "error_server_communication";

    // communication issues name resolution failed
    public const string ErrorServerCommunicationHostname = "error_server_communication_hostname";

    // communication issues proxy name resolution failed
    public const string ErrorServerCommunicationProxyname = "error_server_communication_proxyname";

    // communication issues ssl problem
    public const string ErrorServerCommunicationSslCommon = "error_server_communication_ssl_common";

    // communication issues ssl timeout
    public const string ErrorServerCommunicationTimeout = "error_server_communication_timeout";

    // communication issues ssl certificate
    public const string ErrorServerCommunicationSslCertificate = "error_server_communication_ssl_certificate";

    // communication issues ssl premature closed
    public const string ErrorServerCommunicationPrematurelyClosed = "error_server_communication_prematurely_closed";

    // Backup Dialog
    public const string BackupActivating = "backup_activating";

    public const string BackupVerifying = "backup_verifying";

    public const string BackupInitMessage = "backup_init_message";

    public const string BackupInitTitle = "backup_init_title";

    public const string BackupStateUnknown = "backup_state_unknown";

    public const string BackupStateCurrent = "backup_state_current";

    public const string BackupStateArchaic = "backup_state_archaic";

    public const string BackupStateRemoteOnly = "backup_state_remote_only";

    public const string BackupStateDifferentDevice = "backup_state_different_device";

    public const string BackupStateAbsent = "backup_state_absent";

    public const string BackupUnknownstatePossibledataloseMessage = "backup_unknownstate_possibledatalose_message";
    public const string BackupUnknownstatePossibledataloseOverwriteMessage = "backup_unknownstate_possibledatalose_overwrite_message";
    public const string BackupUnknownstatePossibledataloseTitle = "backup_unknownstate_possibledatalose_title";

    public const string BackupRestoreProgress = "backup_restore_progress";
    public const string BackupRestoreExistingDifferentdeviceTitle = "backup_restore_existing_differentdevice_title";
    public const string BackupRestoreExistingDifferentdeviceMessage = "backup_restore_existing_differentdevice_message";
    public const string BackupRestoreExistingDifferentdeviceConfirm = "backup_restore_existing_differentdevice_confirm";
    public const string BackupRestoreSuccessful = "backup_restore_successful";
    public const string BackupRestoreFailedTitle = "backup_restore_failed_title";
    public const string BackupRestoreFailedMessage = "backup_restore_failed_message";
    public const string BackupRestoreFailedRecordversionmismatch = "backup_restore_failed_recordversionmismatch";
    public const string BackupRestoreAppliancenotificationsRequestSingular = "backup_restore_appliancenotifications_request_singular";
    public const string BackupRestoreAppliancenotificationsRequestPlural = "backup_restore_appliancenotifications_request_plural";
    public const string BackupRestoreAppliancenotificationsDisabledSingular = "backup_restore_appliancenotifications_disabled_singular";
    public const string BackupRestoreAppliancenotificationsDisabledPlural = "backup_restore_appliancenotifications_disabled_plural";

    public const string BackupPerformOverwriteDifferentdeviceTitle = "backup_perform_overwrite_differentdevice_title";
    public const string BackupPerformOverwriteDifferentdeviceMessage = "backup_perform_overwrite_differentdevice_message";
    public const string BackupPerformOverwriteDifferentdeviceKeepbackup = "backup_perform_overwrite_differentdevice_keepbackup";
    public const string BackupPerformOverwriteDifferentdeviceOverwritebackup = "backup_perform_overwrite_differentdevice_overwritebackup";
    public const string BackupPerformProgress = "backup_perform_progress";
    public const string BackupPerformSuccessful = "backup_perform_successful";
    public const string BackupPerformFailedTitle = "backup_perform_failed_title";
    public const string BackupPerformFailedMessage = "backup_perform_failed_message";

    public const string BackupMultiloginDetectedTitle = "backup_multilogin_detected_title";
    public const string BackupMultiloginDetectedMessage = "backup_multilogin_detected_message";
    public const string BackupMultiloginLogout = "backup_multilogin_logout";

    public const string BackupOperationresultUpdated = "backup_operationresult_updated";
    public const string BackupOperationresultSkippedcurrent = "backup_operationresult_skippedcurrent";
    public const string BackupOperationresultSkippeddifferentdevice = "backup_operationresult_skippeddifferentdevice";
    public const string BackupOperationresultUnavailable = "backup_operationresult_unavailable";

    public const string BackupFailedLogoutTitle = "backup_failed_logout_title";
    public const string BackupFailedLogoutMessage = "backup_failed_logout_message";
    public const string BackupFailedLogoutOk = "backup_failed_logout_ok";

    public const string DeleteAccount = "delete_account";
    public const string DeleteAccountMessage = "delete_account_message";
    public const string DeleteAccountWrongEmail = "delete_account_wrong_email";
    public const string DeleteAccountFailure = "delete_account_failure";

    // Relay access attempt error types
    public const string ErrorRelayNovalidkey = "error_relay_novalidkey";
    public const string ErrorRelayUnknownAction = "error_relay_unknown_action";
    public const string ErrorRelayMaxUser = "error_relay_max_user";
    public const string ErrorRelayInternalError = "error_relay_internal_error";
    public const string ErrorRelayFailed = "error_relay_failed";
    public const string ErrorRelayAdminInvalid = "error_relay_admin_invalid";
    public const string ErrorRelayUserOrOtkInvalid = "error_relay_user_or_otk_invalid";
    public const string ErrorRelaySecurityError = "error_relay_security_error";
    public const string ErrorRelayTimeExpired = "error_relay_time_expired";
    public const string ErrorRelayTimeInvalid = "error_relay_time_invalid";
    public const string ErrorRelayKeyBlocked = "error_relay_key_blocked";

    // Other errors without detail information
    public const string ErrorRelayTimeoutTitle = "error_relay_timeout_title";
    public const string ErrorRelayTimeout = "error_relay_timeout";
    public const string ErrorRelayUnknown = "error_relay_unknown";
    public const string ErrorRelayConnectionTitle = "error_relay_connection_title";
    public const string ErrorRelayConnection = "error_relay_connection";

    public const string ViewPrivacy = "view_privacy";
    public const string TwoFactorAuthExplanation = "two_factor_auth_explanation";
    public const string TwoFactorAuthHint = "two_factor_auth_hint";
    public const string TwoFactorAuthNoPassword = "two_factor_auth_no_password";

    public const string NotificationInfo = "notification_info";
    public const string NotificationInfoCollapsed = "notification_info_collapsed";
    public const string NotificationInfoSwipeGeneral = "notification_info_swipe_general";
    public const string NotificationChannel = "notification_channel";
    public const string NotificationAuthorizationdenied = "notification_authorizationdenied";
    public const string NotificationApplianceCloserange = "notification_appliance_closerange";

    // Foreground service notification
    public const string ForegroundNotificationChannel = "foreground_notification_channel";
    public const string ForegroundNotificationTitle = "foreground_notification_title";
    public const string ForegroundNotificationText = "foreground_notification_text";
    public const string ForegroundNotificationStop = "foreground_notification_stop";
    public const string ForegroundNotificationPause = "foreground_notification_pause";
    public const string ForegroundNotificationResume = "foreground_notification_resume";

    public const string ApiEndpoint = "api_endpoint";
    public const string ViewTermsOfUse = "view_terms_of_use";
    public const string DialogHideText = "dialog_hide_text";
    public const string Help = "help";

    // Key contingent screen popup
    public const string KeycontingentMissingLoginText = "keycontingent_missing_login_text";
    public const string KeycontingentMissingLoginTitle = "keycontingent_missing_login_title";

    public const string QrcodescannerScanningInvalidqrcode = "qrcodescanner_scanning_invalidqrcode";

    public const string PermissionRationaleCameraQrscan = "permission_rationale_camera_qrscan";

    public const string TeachingHintActivateBleOnSupramaticHintTitle = "teaching_hint_activate_ble_on_supramatic_hint_title";
    public const string TeachingHintActivateBleOnSupramaticHintMessage = "teaching_hint_activate_ble_on_supramatic_hint_message";
    public const string TeachingHintActivateBleResidentialConstructionBtnText = "teaching_hint_activate_ble_residential_construction_btn_text";
    public const string TeachingHintResetBleTitle = "teaching_hint_reset_ble_title";
    public const string TeachingHintResetBleResidentialConstructionBtnText = "teaching_hint_reset_ble_residential_construction_btn_text";

    public const string TeachingFailedNotInRangeSilentdrive2 = "teaching_failed_not_in_range_silentdrive2";
    public const string TeachingDefaultSilentdrive2Name = "teaching_default_silentdrive2_name";
    public const string DevicesettingSilentdrive2Setting = "devicesetting_silentdrive2_setting";

    public const string TeachingFailedNotInRangeSupramatic = "teaching_failed_not_in_range_supramatic";
    public const string TeachingDefaultSupramaticName = "teaching_default_supramatic_name";
    public const string DevicesettingSupramatic4Setting = "devicesetting_supramatic4_setting";

    public const string TeachingFailedNotInRangeRollmatic2 = "teaching_failed_not_in_range_rollmatic2";
    public const string TeachingDefaultRollmatic2Name = "teaching_default_rollmatic2_name";
    public const string DevicesettingRollmatic2Setting = "devicesetting_rollmatic2_setting";

    public const string TeachingFailedNotInRangeGaramatic = "teaching_failed_not_in_range_garamatic";
    public const string TeachingDefaultGaramaticName = "teaching_default_garamatic_name";
    public const string DevicesettingGaramaticSetting = "devicesetting_garamatic_setting";

    public const string TeachingFailedNotInRangeProcom = "teaching_failed_not_in_range_procom";
    public const string TeachingDefaultProcomName = "teaching_default_procom_name";
    public const string DevicesettingProcomSetting = "devicesetting_procom_setting";

    public const string TeachingFailedNotInRangeCynetec = "teaching_failed_not_in_range_cynetec";
    public const string TeachingDefaultCynetecName = "teaching_default_cynetec_name";
    public const string DevicesettingCynetecSetting = "devicesetting_cynetec_setting";

    public const string RatingMessage = "rating_message";
    public const string RatingOkAndroid = "rating_ok_android";
    public const string RatingCancel = "rating_cancel";
    public const string RatingTitle = "rating_Title";

    public const string OnboardingHelpdeskAccountInformationMainTitle = "onboarding_helpdesk_account_information_main_title";
    public const string OnboardingHelpdeskAccountInformationBackupTitle = "onboarding_helpdesk_account_information_backup_title";
    public const string OnboardingHelpdeskAccountInformationBackupContent = "onboarding_helpdesk_account_information_backup_content";
    public const string OnboardingHelpdeskAccountInformationKeychainTitle = "onboarding_helpdesk_account_information_keychain_title";
    public const string OnboardingHelpdeskAccountInformationKeychainContent = "onboarding_helpdesk_account_information_keychain_content";
    public const string OnboardingHelpdeskAccountInformationSmartphoneTitle = "onboarding_helpdesk_account_information_smartphone_title";
    public const string OnboardingHelpdeskAccountInformationSmartphoneContent = "onboarding_helpdesk_account_information_smartphone_content";

    public const string OnboardingKeyInfoTitle = "onboarding_key_info_title";
    public const string OnboardingKeyInfoMainpageTitle = "onboarding_key_info_mainpage_title";
    public const string OnboardingKeyExplanation = "onboarding_key_explanation";
    public const string OnboardingKeyExplanationTitle = "onboarding_key_explanation_title";
    public const string OnboardingKeyAdminExplanation = "onboarding_key_admin_explanation";
    public const string OnboardingKeyUserExplanation = "onboarding_key_user_explanation";
    public const string OnboardingKeyOtkExplanation = "onboarding_key_otk_explanation";

    // Versioninfo Dialog
    public const string VersioninfoTitle = "versioninfo_title";

    // QRCode validation error
    public const string KeyValidationTitle = "key_validation_title";
    public const string KeyValidationPlatformErrorTitle = "key_validation_platform_error_title";
    public const string KeyValidationPlatformErrorMessage = "key_validation_platform_error_message";

    // Widgets
    public const string WidgetTitle = "widget_title";
    public const string WidgetShortDescription = "widget_short_description";
    public const string WidgetChooseChannel = "widget_choose_channel";
    public const string WidgetChooseDevice = "widget_choose_device";
    public const string WidgetCreate = "widget_create";
    public const string WidgetShortConfigure = "widget_short_configure";

    // Device log
    public const string DeviceLogInfoTitle = "device_log_info_title";
    public const string DeviceLogActionInitiator = "device_log_action_initiator";
    public const string DeviceLogToggledChannel = "device_log_toggled_channel";
    public const string DeviceLogOldTime = "device_log_old_time";
    public const string DeviceLogNewTime = "device_log_new_time";
    public const string DeviceLogBlockedAdmin = "device_log_blocked_admin";
    public const string DeviceLogBlockedUser = "device_log_blocked_user";
    public const string DeviceLogBlockedOtk = "device_log_blocked_otk";
    public const string DeviceLogExecutedAction = "device_log_executed_action";
    public const string DeviceLogExecutedActionByUserOtk = "device_log_executed_action_by_user_otk";
    public const string DeviceLogNotificationType = "device_log_notification_type";

    // Watch app

    public const string WatchOpenAppForDataMessage ="watch_open_app_for_data_message";
    public const string WatchToMuchChannelsChoosen = "watch_to_much_channels_choosen";
    public const string WatchLessChannelsChoosen = "watch_less_channels_choosen";
    public const string WatchOverview = "watch_overview";
    public const string WatchDevices = "watch_devices";
    public const string WatchNoDevices ="watch_no_devices";
    public const string WatchNoDevicesChoosen = "watch_no_devices_choosen";
    public const string WatchSettings = "watch_settings";
    public const string WatchChooseDevice = "watch_choose_device";
    public const string WatchActualizeData = "watch_actualize_data";
    public const string WatchNewDataAvailable = "watch_new_data_available";
    public const string WatchDeviceNotInRange = "watch_device_not_in_range";
    public const string WatchSmartphoneNotInRange = "watch_smartphone_not_in_range";
    public const string WatchErrorSmartphoneGoInRange = "watch_error_smartphone_go_in_range";
    public const string WatchErrorSmartphoneCompanionAppNotInstalled = "watch_error_smartphone_companion_app_not_installed";
    public const string WatchErrorSmartphoneGeneralError = "watch_error_smartphone_general_error";
    public const string WatchComplicationExecuteChannel = "watch_complication_execute_channel";
    public const string WatchComplicationChannelNotActivated = "watch_complication_channel_not_activated";

    // Push messages
    public const string InappmessagesTitle = "inappmessages_title";
    public const string InappmessagesDateToday = "inappmessages_date_today";
    public const string InappmessagesDateYesterday = "inappmessages_date_yesterday";
    public const string InappmessagesInfo = "inappmessages_info";
    public const string InappmessagesWarning = "inappmessages_warning";
    public const string InappmessagesPushNotification = "inappmessages_push_notification";
    public const string SupportRequestTitle = "support_request_title";
    public const string SupportRequestEmailIntroduction = "support_request_email_introduction";
    public const string SupportRequestSendText = "support_request_send_text";
    public const string SupportRequestDescriptionTorvitec = "support_request_description_torvitec";
    public const string SupportRequestDescriptionCynetec = "support_request_description_cynetec";
    public const string SupportRequestDescriptionMidazo = "support_request_description_midazo";
    public const string SupportRequestDescriptionCymero = "support_request_description_cymero";
    public const string SupportRequestDescriptionVelretix = "support_request_description_velretix";
    public const string SupportRequestMailClientMissing = "support_request_mail_client_missing";
    public const string SupportRequestMailSubject = "support_request_mail_subject";
    public const string SupportRequestMailMessage = "support_request_mail_message";
    public const string Time = "time";
    public const string MenuDate = "menu_date";

    // Support request
    public const string SupportRequestGeneratedByApp = "support_request_generated_by_app";
    public const string SupportRequestEmailGreeting = "support_request_email_greeting";

    // Settings
    public const string TaboverviewSettingsTitle = "taboverview_settings_title";
    public const string TaboverviewSettingsKeyManagement = "taboverview_settings_key_management";

    public const string ViewPrivacyText = "view_privacy_text";
    public const string ViewTermsOfUseText = "view_terms_of_use_text";
    public const string ViewImprintText = "view_imprint_text";

    public const string ViewTermsOfUseTextCymero = "view_terms_of_use_text_cymero";
    public const string ViewTermsOfUseTextMidazo = "view_terms_of_use_text_midazo";
    public const string ViewTermsOfUseTextCynetec = "view_terms_of_use_text_cynetec";
    public const string ViewTermsOfUseTextVelretix = "view_terms_of_use_text_velretix";
}
