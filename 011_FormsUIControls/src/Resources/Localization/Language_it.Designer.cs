#pragma warning disable 1591

namespace Forms.UI.Controls.Resources.Localization {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Language_it {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Language_it() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Forms.UI.Controls.Resources.Localization.Language.it", typeof(Language_it).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string action_add_new_key {
            get {
                return ResourceManager.GetString("action_add_new_key", resourceCulture);
            }
        }
        
        internal static string action_teach_new_device {
            get {
                return ResourceManager.GetString("action_teach_new_device", resourceCulture);
            }
        }
        
        internal static string actiondescription_toggle_relay1 {
            get {
                return ResourceManager.GetString("actiondescription_toggle_relay1", resourceCulture);
            }
        }
        
        internal static string actiondescription_toggle_relay2 {
            get {
                return ResourceManager.GetString("actiondescription_toggle_relay2", resourceCulture);
            }
        }
        
        internal static string agree_privacy {
            get {
                return ResourceManager.GetString("agree_privacy", resourceCulture);
            }
        }
        
        internal static string api_endpoint {
            get {
                return ResourceManager.GetString("api_endpoint", resourceCulture);
            }
        }
        
        internal static string app_name {
            get {
                return ResourceManager.GetString("app_name", resourceCulture);
            }
        }
        
        internal static string applink_create_emptysharetoken {
            get {
                return ResourceManager.GetString("applink_create_emptysharetoken", resourceCulture);
            }
        }
        
        internal static string applink_parsefailed_message {
            get {
                return ResourceManager.GetString("applink_parsefailed_message", resourceCulture);
            }
        }
        
        internal static string applink_parsefailed_title {
            get {
                return ResourceManager.GetString("applink_parsefailed_title", resourceCulture);
            }
        }
        
        internal static string backup_activating {
            get {
                return ResourceManager.GetString("backup_activating", resourceCulture);
            }
        }
        
        internal static string backup_date_time {
            get {
                return ResourceManager.GetString("backup_date_time", resourceCulture);
            }
        }
        
        internal static string backup_device {
            get {
                return ResourceManager.GetString("backup_device", resourceCulture);
            }
        }
        
        internal static string backup_execute {
            get {
                return ResourceManager.GetString("backup_execute", resourceCulture);
            }
        }
        
        internal static string backup_failed_logout_message {
            get {
                return ResourceManager.GetString("backup_failed_logout_message", resourceCulture);
            }
        }
        
        internal static string backup_failed_logout_ok {
            get {
                return ResourceManager.GetString("backup_failed_logout_ok", resourceCulture);
            }
        }
        
        internal static string backup_failed_logout_title {
            get {
                return ResourceManager.GetString("backup_failed_logout_title", resourceCulture);
            }
        }
        
        internal static string backup_init_message {
            get {
                return ResourceManager.GetString("backup_init_message", resourceCulture);
            }
        }
        
        internal static string backup_init_title {
            get {
                return ResourceManager.GetString("backup_init_title", resourceCulture);
            }
        }
        
        internal static string backup_multilogin_detected_message {
            get {
                return ResourceManager.GetString("backup_multilogin_detected_message", resourceCulture);
            }
        }
        
        internal static string backup_multilogin_detected_title {
            get {
                return ResourceManager.GetString("backup_multilogin_detected_title", resourceCulture);
            }
        }
        
        internal static string backup_multilogin_logout {
            get {
                return ResourceManager.GetString("backup_multilogin_logout", resourceCulture);
            }
        }
        
        internal static string backup_operationresult_skippedcurrent {
            get {
                return ResourceManager.GetString("backup_operationresult_skippedcurrent", resourceCulture);
            }
        }
        
        internal static string backup_operationresult_skippeddifferentdevice {
            get {
                return ResourceManager.GetString("backup_operationresult_skippeddifferentdevice", resourceCulture);
            }
        }
        
        internal static string backup_operationresult_unavailable {
            get {
                return ResourceManager.GetString("backup_operationresult_unavailable", resourceCulture);
            }
        }
        
        internal static string backup_operationresult_updated {
            get {
                return ResourceManager.GetString("backup_operationresult_updated", resourceCulture);
            }
        }
        
        internal static string backup_perform_failed_message {
            get {
                return ResourceManager.GetString("backup_perform_failed_message", resourceCulture);
            }
        }
        
        internal static string backup_perform_failed_title {
            get {
                return ResourceManager.GetString("backup_perform_failed_title", resourceCulture);
            }
        }
        
        internal static string backup_perform_overwrite_differentdevice_keepbackup {
            get {
                return ResourceManager.GetString("backup_perform_overwrite_differentdevice_keepbackup", resourceCulture);
            }
        }
        
        internal static string backup_perform_overwrite_differentdevice_message {
            get {
                return ResourceManager.GetString("backup_perform_overwrite_differentdevice_message", resourceCulture);
            }
        }
        
        internal static string backup_perform_overwrite_differentdevice_overwritebackup {
            get {
                return ResourceManager.GetString("backup_perform_overwrite_differentdevice_overwritebackup", resourceCulture);
            }
        }
        
        internal static string backup_perform_overwrite_differentdevice_title {
            get {
                return ResourceManager.GetString("backup_perform_overwrite_differentdevice_title", resourceCulture);
            }
        }
        
        internal static string backup_perform_progress {
            get {
                return ResourceManager.GetString("backup_perform_progress", resourceCulture);
            }
        }
        
        internal static string backup_perform_successful {
            get {
                return ResourceManager.GetString("backup_perform_successful", resourceCulture);
            }
        }
        
        internal static string backup_restore_appliancenotifications_disabled_plural {
            get {
                return ResourceManager.GetString("backup_restore_appliancenotifications_disabled_plural", resourceCulture);
            }
        }
        
        internal static string backup_restore_appliancenotifications_disabled_singular {
            get {
                return ResourceManager.GetString("backup_restore_appliancenotifications_disabled_singular", resourceCulture);
            }
        }
        
        internal static string backup_restore_appliancenotifications_request_plural {
            get {
                return ResourceManager.GetString("backup_restore_appliancenotifications_request_plural", resourceCulture);
            }
        }
        
        internal static string backup_restore_appliancenotifications_request_singular {
            get {
                return ResourceManager.GetString("backup_restore_appliancenotifications_request_singular", resourceCulture);
            }
        }
        
        internal static string backup_restore_existing_differentdevice_confirm {
            get {
                return ResourceManager.GetString("backup_restore_existing_differentdevice_confirm", resourceCulture);
            }
        }
        
        internal static string backup_restore_existing_differentdevice_message {
            get {
                return ResourceManager.GetString("backup_restore_existing_differentdevice_message", resourceCulture);
            }
        }
        
        internal static string backup_restore_existing_differentdevice_title {
            get {
                return ResourceManager.GetString("backup_restore_existing_differentdevice_title", resourceCulture);
            }
        }
        
        internal static string backup_restore_failed_message {
            get {
                return ResourceManager.GetString("backup_restore_failed_message", resourceCulture);
            }
        }
        
        internal static string backup_restore_failed_recordversionmismatch {
            get {
                return ResourceManager.GetString("backup_restore_failed_recordversionmismatch", resourceCulture);
            }
        }
        
        internal static string backup_restore_failed_title {
            get {
                return ResourceManager.GetString("backup_restore_failed_title", resourceCulture);
            }
        }
        
        internal static string backup_restore_progress {
            get {
                return ResourceManager.GetString("backup_restore_progress", resourceCulture);
            }
        }
        
        internal static string backup_restore_successful {
            get {
                return ResourceManager.GetString("backup_restore_successful", resourceCulture);
            }
        }
        
        internal static string backup_state {
            get {
                return ResourceManager.GetString("backup_state", resourceCulture);
            }
        }
        
        internal static string backup_state_absent {
            get {
                return ResourceManager.GetString("backup_state_absent", resourceCulture);
            }
        }
        
        internal static string backup_state_archaic {
            get {
                return ResourceManager.GetString("backup_state_archaic", resourceCulture);
            }
        }
        
        internal static string backup_state_current {
            get {
                return ResourceManager.GetString("backup_state_current", resourceCulture);
            }
        }
        
        internal static string backup_state_different_device {
            get {
                return ResourceManager.GetString("backup_state_different_device", resourceCulture);
            }
        }
        
        internal static string backup_state_remote_only {
            get {
                return ResourceManager.GetString("backup_state_remote_only", resourceCulture);
            }
        }
        
        internal static string backup_state_unknown {
            get {
                return ResourceManager.GetString("backup_state_unknown", resourceCulture);
            }
        }
        
        internal static string backup_unknownstate_possibledatalose_message {
            get {
                return ResourceManager.GetString("backup_unknownstate_possibledatalose_message", resourceCulture);
            }
        }
        
        internal static string backup_unknownstate_possibledatalose_overwrite_message {
            get {
                return ResourceManager.GetString("backup_unknownstate_possibledatalose_overwrite_message", resourceCulture);
            }
        }
        
        internal static string backup_unknownstate_possibledatalose_title {
            get {
                return ResourceManager.GetString("backup_unknownstate_possibledatalose_title", resourceCulture);
            }
        }
        
        internal static string backup_verifying {
            get {
                return ResourceManager.GetString("backup_verifying", resourceCulture);
            }
        }
        
        internal static string ble_action_enable {
            get {
                return ResourceManager.GetString("ble_action_enable", resourceCulture);
            }
        }
        
        internal static string ble_disabled {
            get {
                return ResourceManager.GetString("ble_disabled", resourceCulture);
            }
        }
        
        internal static string ble_locationservices_denied {
            get {
                return ResourceManager.GetString("ble_locationservices_denied", resourceCulture);
            }
        }
        
        internal static string ble_locationservices_disabled {
            get {
                return ResourceManager.GetString("ble_locationservices_disabled", resourceCulture);
            }
        }
        
        internal static string ble_unavailable {
            get {
                return ResourceManager.GetString("ble_unavailable", resourceCulture);
            }
        }
        
        internal static string change_password {
            get {
                return ResourceManager.GetString("change_password", resourceCulture);
            }
        }
        
        internal static string change_password_instructions {
            get {
                return ResourceManager.GetString("change_password_instructions", resourceCulture);
            }
        }
        
        internal static string change_password_success {
            get {
                return ResourceManager.GetString("change_password_success", resourceCulture);
            }
        }
        
        internal static string channel_name_CHANNEL_1 {
            get {
                return ResourceManager.GetString("channel_name_CHANNEL_1", resourceCulture);
            }
        }
        
        internal static string channel_name_CHANNEL_2 {
            get {
                return ResourceManager.GetString("channel_name_CHANNEL_2", resourceCulture);
            }
        }
        
        internal static string channel_name_invalid {
            get {
                return ResourceManager.GetString("channel_name_invalid", resourceCulture);
            }
        }
        
        internal static string channel_name_supramatic_CHANNEL_1 {
            get {
                return ResourceManager.GetString("channel_name_supramatic_CHANNEL_1", resourceCulture);
            }
        }

        internal static string channel_name_supramatic_CHANNEL_2 {
            get {
                return ResourceManager.GetString("channel_name_supramatic_CHANNEL_2", resourceCulture);
            }
        }
        
        internal static string channel_name_supramatic_CHANNEL_3 {
            get {
                return ResourceManager.GetString("channel_name_supramatic_CHANNEL_3", resourceCulture);
            }
        }
        
        internal static string channel_name_supramatic_CHANNEL_4 {
            get {
                return ResourceManager.GetString("channel_name_supramatic_CHANNEL_4", resourceCulture);
            }
        }
        
        internal static string channel_name_supramatic_CHANNEL_5 {
            get {
                return ResourceManager.GetString("channel_name_supramatic_CHANNEL_5", resourceCulture);
            }
        }
        
        internal static string channel_name_supramatic_CHANNEL_6 {
            get {
                return ResourceManager.GetString("channel_name_supramatic_CHANNEL_6", resourceCulture);
            }
        }
        
        internal static string common_cancel {
            get {
                return ResourceManager.GetString("common_cancel", resourceCulture);
            }
        }
        
        internal static string common_confirm {
            get {
                return ResourceManager.GetString("common_confirm", resourceCulture);
            }
        }
        
        internal static string common_empty {
            get {
                return ResourceManager.GetString("common_empty", resourceCulture);
            }
        }
        
        internal static string common_loading {
            get {
                return ResourceManager.GetString("common_loading", resourceCulture);
            }
        }
        
        internal static string common_next {
            get {
                return ResourceManager.GetString("common_next", resourceCulture);
            }
        }
        
        internal static string common_no {
            get {
                return ResourceManager.GetString("common_no", resourceCulture);
            }
        }
        
        internal static string common_previous {
            get {
                return ResourceManager.GetString("common_previous", resourceCulture);
            }
        }
        
        internal static string common_retry {
            get {
                return ResourceManager.GetString("common_retry", resourceCulture);
            }
        }
        
        internal static string common_search {
            get {
                return ResourceManager.GetString("common_search", resourceCulture);
            }
        }
        
        internal static string common_yes {
            get {
                return ResourceManager.GetString("common_yes", resourceCulture);
            }
        }
        
        internal static string contacts_addressbook_noaccess {
            get {
                return ResourceManager.GetString("contacts_addressbook_noaccess", resourceCulture);
            }
        }
        
        internal static string contacts_title {
            get {
                return ResourceManager.GetString("contacts_title", resourceCulture);
            }
        }

        internal static string culture {
            get {
                return ResourceManager.GetString("culture", resourceCulture);
            }
        }
        
        internal static string device_add_admin_key_description {
            get {
                return ResourceManager.GetString("device_add_admin_key_description", resourceCulture);
            }
        }
        
        internal static string device_add_admin_key_title {
            get {
                return ResourceManager.GetString("device_add_admin_key_title", resourceCulture);
            }
        }
        
        internal static string device_add_one_time_key_title {
            get {
                return ResourceManager.GetString("device_add_one_time_key_title", resourceCulture);
            }
        }
        
        internal static string device_add_user_key_description {
            get {
                return ResourceManager.GetString("device_add_user_key_description", resourceCulture);
            }
        }
        
        internal static string device_add_user_key_title {
            get {
                return ResourceManager.GetString("device_add_user_key_title", resourceCulture);
            }
        }
        
        internal static string device_delete_description {
            get {
                return ResourceManager.GetString("device_delete_description", resourceCulture);
            }
        }
        
        internal static string device_delete_failed {
            get {
                return ResourceManager.GetString("device_delete_failed", resourceCulture);
            }
        }
        
        internal static string device_delete_title {
            get {
                return ResourceManager.GetString("device_delete_title", resourceCulture);
            }
        }
        
        internal static string device_editname_description {
            get {
                return ResourceManager.GetString("device_editname_description", resourceCulture);
            }
        }
        
        internal static string device_editname_title {
            get {
                return ResourceManager.GetString("device_editname_title", resourceCulture);
            }
        }
        
        internal static string device_name_invalid {
            get {
                return ResourceManager.GetString("device_name_invalid", resourceCulture);
            }
        }
        
        internal static string device_name_unnamed {
            get {
                return ResourceManager.GetString("device_name_unnamed", resourceCulture);
            }
        }
        
        internal static string device_name_validityrules {
            get {
                return ResourceManager.GetString("device_name_validityrules", resourceCulture);
            }
        }
        
        internal static string device_newname_commit {
            get {
                return ResourceManager.GetString("device_newname_commit", resourceCulture);
            }
        }
        
        internal static string device_newname_hint {
            get {
                return ResourceManager.GetString("device_newname_hint", resourceCulture);
            }
        }
        
        internal static string device_not_in_range {
            get {
                return ResourceManager.GetString("device_not_in_range", resourceCulture);
            }
        }
        
        internal static string device_reset_description {
            get {
                return ResourceManager.GetString("device_reset_description", resourceCulture);
            }
        }
        
        internal static string device_reset_title {
            get {
                return ResourceManager.GetString("device_reset_title", resourceCulture);
            }
        }
        
        internal static string device_settings_description {
            get {
                return ResourceManager.GetString("device_settings_description", resourceCulture);
            }
        }
        
        internal static string device_share_key_message {
            get {
                return ResourceManager.GetString("device_share_key_message", resourceCulture);
            }
        }
        
        internal static string devicesetting_channel_group_trigger {
            get {
                return ResourceManager.GetString("devicesetting_channel_group_trigger", resourceCulture);
            }
        }
        
        internal static string devicesetting_channel_setting_activation {
            get {
                return ResourceManager.GetString("devicesetting_channel_setting_activation", resourceCulture);
            }
        }
        
        internal static string devicesetting_channel_setting_category {
            get {
                return ResourceManager.GetString("devicesetting_channel_setting_category", resourceCulture);
            }
        }
        
        internal static string devicesetting_channel_setting_name {
            get {
                return ResourceManager.GetString("devicesetting_channel_setting_name", resourceCulture);
            }
        }
        
        internal static string devicesetting_channel_setting_timespan {
            get {
                return ResourceManager.GetString("devicesetting_channel_setting_timespan", resourceCulture);
            }
        }
        
        internal static string devicesetting_channel_setting_trigger {
            get {
                return ResourceManager.GetString("devicesetting_channel_setting_trigger", resourceCulture);
            }
        }
        
        internal static string devicesetting_error_library {
            get {
                return ResourceManager.GetString("devicesetting_error_library", resourceCulture);
            }
        }
        
        internal static string devicesetting_error_nointernalid {
            get {
                return ResourceManager.GetString("devicesetting_error_nointernalid", resourceCulture);
            }
        }
        
        internal static string devicesetting_error_nopropertiesaction {
            get {
                return ResourceManager.GetString("devicesetting_error_nopropertiesaction", resourceCulture);
            }
        }
        
        internal static string devicesetting_error_noroot {
            get {
                return ResourceManager.GetString("devicesetting_error_noroot", resourceCulture);
            }
        }
        
        internal static string devicesetting_error_notinrange {
            get {
                return ResourceManager.GetString("devicesetting_error_notinrange", resourceCulture);
            }
        }
        
        internal static string devicesetting_garamatic_setting {
            get {
                return ResourceManager.GetString("devicesetting_garamatic_setting", resourceCulture);
            }
        }
        
        internal static string devicesetting_hetsbt_group_actions {
            get {
                return ResourceManager.GetString("devicesetting_hetsbt_group_actions", resourceCulture);
            }
        }
        
        internal static string devicesetting_hetsbt_group_general {
            get {
                return ResourceManager.GetString("devicesetting_hetsbt_group_general", resourceCulture);
            }
        }
        
        internal static string devicesetting_hetsbt_group_notifications {
            get {
                return ResourceManager.GetString("devicesetting_hetsbt_group_notifications", resourceCulture);
            }
        }
        
        internal static string devicesetting_hetsbt_setting {
            get {
                return ResourceManager.GetString("devicesetting_hetsbt_setting", resourceCulture);
            }
        }
        
        internal static string devicesetting_hetsbt_setting_action_one {
            get {
                return ResourceManager.GetString("devicesetting_hetsbt_setting_action_one", resourceCulture);
            }
        }
        
        internal static string devicesetting_hetsbt_setting_action_two {
            get {
                return ResourceManager.GetString("devicesetting_hetsbt_setting_action_two", resourceCulture);
            }
        }
        
        internal static string devicesetting_hetsbt_setting_antenna {
            get {
                return ResourceManager.GetString("devicesetting_hetsbt_setting_antenna", resourceCulture);
            }
        }
        
        internal static string devicesetting_hetsbt_setting_antenna_external {
            get {
                return ResourceManager.GetString("devicesetting_hetsbt_setting_antenna_external", resourceCulture);
            }
        }
        
        internal static string devicesetting_hetsbt_setting_antenna_internal {
            get {
                return ResourceManager.GetString("devicesetting_hetsbt_setting_antenna_internal", resourceCulture);
            }
        }
        
        internal static string devicesetting_hetsbt_setting_channelcategory {
            get {
                return ResourceManager.GetString("devicesetting_hetsbt_setting_channelcategory", resourceCulture);
            }
        }
        
        internal static string devicesetting_hetsbt_setting_channelcategory_door {
            get {
                return ResourceManager.GetString("devicesetting_hetsbt_setting_channelcategory_door", resourceCulture);
            }
        }
        
        internal static string devicesetting_hetsbt_setting_channelcategory_gate {
            get {
                return ResourceManager.GetString("devicesetting_hetsbt_setting_channelcategory_gate", resourceCulture);
            }
        }
        
        internal static string devicesetting_hetsbt_setting_channelcategory_light {
            get {
                return ResourceManager.GetString("devicesetting_hetsbt_setting_channelcategory_light", resourceCulture);
            }
        }
        
        internal static string devicesetting_hetsbt_setting_channelcategory_other {
            get {
                return ResourceManager.GetString("devicesetting_hetsbt_setting_channelcategory_other", resourceCulture);
            }
        }
        
        internal static string devicesetting_hetsbt_setting_name {
            get {
                return ResourceManager.GetString("devicesetting_hetsbt_setting_name", resourceCulture);
            }
        }
        
        internal static string devicesetting_hetsbt_setting_notification {
            get {
                return ResourceManager.GetString("devicesetting_hetsbt_setting_notification", resourceCulture);
            }
        }

        internal static string devicesetting_hetsbt_setting_notification_beta {
            get {
                return ResourceManager.GetString("devicesetting_hetsbt_setting_notification_beta", resourceCulture);
            }
        }
        
        internal static string devicesetting_hetsbt_setting_relayfunction {
            get {
                return ResourceManager.GetString("devicesetting_hetsbt_setting_relayfunction", resourceCulture);
            }
        }
        
        internal static string devicesetting_hetsbt_setting_relayfunction_switching {
            get {
                return ResourceManager.GetString("devicesetting_hetsbt_setting_relayfunction_switching", resourceCulture);
            }
        }
        
        internal static string devicesetting_hetsbt_setting_relayfunction_tentative {
            get {
                return ResourceManager.GetString("devicesetting_hetsbt_setting_relayfunction_tentative", resourceCulture);
            }
        }
        
        internal static string devicesetting_hetsbt_setting_relayholdingtime {
            get {
                return ResourceManager.GetString("devicesetting_hetsbt_setting_relayholdingtime", resourceCulture);
            }
        }
        
        internal static string devicesetting_hetsbt_setting_relayholdingtime_for10seconds {
            get {
                return ResourceManager.GetString("devicesetting_hetsbt_setting_relayholdingtime_for10seconds", resourceCulture);
            }
        }
        
        internal static string devicesetting_hetsbt_setting_relayholdingtime_for1minute {
            get {
                return ResourceManager.GetString("devicesetting_hetsbt_setting_relayholdingtime_for1minute", resourceCulture);
            }
        }
        
        internal static string devicesetting_hetsbt_setting_relayholdingtime_for1second {
            get {
                return ResourceManager.GetString("devicesetting_hetsbt_setting_relayholdingtime_for1second", resourceCulture);
            }
        }
        
        internal static string devicesetting_hetsbt_setting_relayholdingtime_for20seconds {
            get {
                return ResourceManager.GetString("devicesetting_hetsbt_setting_relayholdingtime_for20seconds", resourceCulture);
            }
        }
        
        internal static string devicesetting_hetsbt_setting_relayholdingtime_for2minutes {
            get {
                return ResourceManager.GetString("devicesetting_hetsbt_setting_relayholdingtime_for2minutes", resourceCulture);
            }
        }
        
        internal static string devicesetting_hetsbt_setting_relayholdingtime_for3seconds {
            get {
                return ResourceManager.GetString("devicesetting_hetsbt_setting_relayholdingtime_for3seconds", resourceCulture);
            }
        }
        
        internal static string devicesetting_hetsbt_setting_relayholdingtime_for5seconds {
            get {
                return ResourceManager.GetString("devicesetting_hetsbt_setting_relayholdingtime_for5seconds", resourceCulture);
            }
        }
        
        internal static string devicesetting_hetsbt_setting_time {
            get {
                return ResourceManager.GetString("devicesetting_hetsbt_setting_time", resourceCulture);
            }
        }
        
        internal static string devicesetting_hetsbt_setting_time_unavailable {
            get {
                return ResourceManager.GetString("devicesetting_hetsbt_setting_time_unavailable", resourceCulture);
            }
        }
        
        internal static string devicesetting_hetsbt_setting_vibration {
            get {
                return ResourceManager.GetString("devicesetting_hetsbt_setting_vibration", resourceCulture);
            }
        }
        
        internal static string devicesetting_hetsbt_setting_vibration_change_externally {
            get {
                return ResourceManager.GetString("devicesetting_hetsbt_setting_vibration_change_externally", resourceCulture);
            }
        }
        
        internal static string devicesetting_persisting_todevice {
            get {
                return ResourceManager.GetString("devicesetting_persisting_todevice", resourceCulture);
            }
        }
        
        internal static string devicesetting_persisting_tomodel {
            get {
                return ResourceManager.GetString("devicesetting_persisting_tomodel", resourceCulture);
            }
        }
        
        internal static string devicesetting_procom_setting {
            get {
                return ResourceManager.GetString("devicesetting_procom_setting", resourceCulture);
            }
        }
        
        internal static string devicesetting_rename_channel_description {
            get {
                return ResourceManager.GetString("devicesetting_rename_channel_description", resourceCulture);
            }
        }
        
        internal static string devicesetting_rename_channel_title {
            get {
                return ResourceManager.GetString("devicesetting_rename_channel_title", resourceCulture);
            }
        }
        
        internal static string devicesetting_rollmatic2_setting {
            get {
                return ResourceManager.GetString("devicesetting_rollmatic2_setting", resourceCulture);
            }
        }
        
        internal static string devicesetting_cynetec_setting {
            get {
                return ResourceManager.GetString("devicesetting_cynetec_setting", resourceCulture);
            }
        }

        internal static string devicesetting_supramatic4_group_actions {
            get {
                return ResourceManager.GetString("devicesetting_supramatic4_group_actions", resourceCulture);
            }
        }
        
        internal static string devicesetting_supramatic4_group_general {
            get {
                return ResourceManager.GetString("devicesetting_supramatic4_group_general", resourceCulture);
            }
        }
        
        internal static string devicesetting_supramatic4_group_notifications {
            get {
                return ResourceManager.GetString("devicesetting_supramatic4_group_notifications", resourceCulture);
            }
        }
        
        internal static string devicesetting_supramatic4_setting {
            get {
                return ResourceManager.GetString("devicesetting_supramatic4_setting", resourceCulture);
            }
        }
        
        internal static string devicesetting_supramatic4_setting_antenna {
            get {
                return ResourceManager.GetString("devicesetting_supramatic4_setting_antenna", resourceCulture);
            }
        }

        internal static string devicesetting_supramatic4_setting_antenna_external {
            get {
                return ResourceManager.GetString("devicesetting_supramatic4_setting_antenna_external", resourceCulture);
            }
        }
        
        internal static string devicesetting_supramatic4_setting_antenna_internal {
            get {
                return ResourceManager.GetString("devicesetting_supramatic4_setting_antenna_internal", resourceCulture);
            }
        }
        
        internal static string devicesetting_supramatic4_setting_name {
            get {
                return ResourceManager.GetString("devicesetting_supramatic4_setting_name", resourceCulture);
            }
        }
        
        internal static string devicesetting_supramatic4_setting_notification {
            get {
                return ResourceManager.GetString("devicesetting_supramatic4_setting_notification", resourceCulture);
            }
        }
        
        internal static string devicesetting_supramatic4_setting_time {
            get {
                return ResourceManager.GetString("devicesetting_supramatic4_setting_time", resourceCulture);
            }
        }
        
        internal static string diagnostics_cycles {
            get {
                return ResourceManager.GetString("diagnostics_cycles", resourceCulture);
            }
        }
        
        internal static string diagnostics_error {
            get {
                return ResourceManager.GetString("diagnostics_error", resourceCulture);
            }
        }
        
        internal static string diagnostics_error_library {
            get {
                return ResourceManager.GetString("diagnostics_error_library", resourceCulture);
            }
        }
        
        internal static string diagnostics_error_maingroup_01 {
            get {
                return ResourceManager.GetString("diagnostics_error_maingroup_01", resourceCulture);
            }
        }
        
        internal static string diagnostics_error_maingroup_02 {
            get {
                return ResourceManager.GetString("diagnostics_error_maingroup_02", resourceCulture);
            }
        }
        
        internal static string diagnostics_error_maingroup_03 {
            get {
                return ResourceManager.GetString("diagnostics_error_maingroup_03", resourceCulture);
            }
        }
        
        internal static string diagnostics_error_maingroup_04 {
            get {
                return ResourceManager.GetString("diagnostics_error_maingroup_04", resourceCulture);
            }
        }
        
        internal static string diagnostics_error_maingroup_05 {
            get {
                return ResourceManager.GetString("diagnostics_error_maingroup_05", resourceCulture);
            }
        }
        
        internal static string diagnostics_error_maingroup_06 {
            get {
                return ResourceManager.GetString("diagnostics_error_maingroup_06", resourceCulture);
            }
        }
        
        internal static string diagnostics_error_maingroup_07 {
            get {
                return ResourceManager.GetString("diagnostics_error_maingroup_07", resourceCulture);
            }
        }
        
        internal static string diagnostics_error_maingroup_08 {
            get {
                return ResourceManager.GetString("diagnostics_error_maingroup_08", resourceCulture);
            }
        }
        
        internal static string diagnostics_error_maingroup_09 {
            get {
                return ResourceManager.GetString("diagnostics_error_maingroup_09", resourceCulture);
            }
        }
        
        internal static string diagnostics_error_maingroup_10 {
            get {
                return ResourceManager.GetString("diagnostics_error_maingroup_10", resourceCulture);
            }
        }
        
        internal static string diagnostics_error_maingroup_11 {
            get {
                return ResourceManager.GetString("diagnostics_error_maingroup_11", resourceCulture);
            }
        }
        
        internal static string diagnostics_error_nopropertiesaction {
            get {
                return ResourceManager.GetString("diagnostics_error_nopropertiesaction", resourceCulture);
            }
        }
        
        internal static string diagnostics_error_notinrange {
            get {
                return ResourceManager.GetString("diagnostics_error_notinrange", resourceCulture);
            }
        }
        
        internal static string diagnostics_extended_title {
            get {
                return ResourceManager.GetString("diagnostics_extended_title", resourceCulture);
            }
        }
        
        internal static string diagnostics_hint_title {
            get {
                return ResourceManager.GetString("diagnostics_hint_title", resourceCulture);
            }
        }
        
        internal static string diagnostics_incomplete_data {
            get {
                return ResourceManager.GetString("diagnostics_incomplete_data", resourceCulture);
            }
        }
        
        internal static string diagnostics_last_learningtrip_force {
            get {
                return ResourceManager.GetString("diagnostics_last_learningtrip_force", resourceCulture);
            }
        }
        
        internal static string diagnostics_last_learningtrip_title {
            get {
                return ResourceManager.GetString("diagnostics_last_learningtrip_title", resourceCulture);
            }
        }
        
        internal static string diagnostics_last_learningtrip_track {
            get {
                return ResourceManager.GetString("diagnostics_last_learningtrip_track", resourceCulture);
            }
        }
        
        internal static string diagnostics_lasterror_title {
            get {
                return ResourceManager.GetString("diagnostics_lasterror_title", resourceCulture);
            }
        }
        
        internal static string diagnostics_lastrides_title {
            get {
                return ResourceManager.GetString("diagnostics_lastrides_title", resourceCulture);
            }
        }
        
        internal static string diagnostics_maintenance_disabled {
            get {
                return ResourceManager.GetString("diagnostics_maintenance_disabled", resourceCulture);
            }
        }
        
        internal static string diagnostics_next_maintenance {
            get {
                return ResourceManager.GetString("diagnostics_next_maintenance", resourceCulture);
            }
        }
        
        internal static string diagnostics_next_maintenance_cycle {
            get {
                return ResourceManager.GetString("diagnostics_next_maintenance_cycle", resourceCulture);
            }
        }
        
        internal static string diagnostics_next_maintenance_hours {
            get {
                return ResourceManager.GetString("diagnostics_next_maintenance_hours", resourceCulture);
            }
        }
        
        internal static string diagnostics_no_error {
            get {
                return ResourceManager.GetString("diagnostics_no_error", resourceCulture);
            }
        }
        
        internal static string diagnostics_statistics_commissioning {
            get {
                return ResourceManager.GetString("diagnostics_statistics_commissioning", resourceCulture);
            }
        }
        
        internal static string diagnostics_statistics_complete_cycles {
            get {
                return ResourceManager.GetString("diagnostics_statistics_complete_cycles", resourceCulture);
            }
        }
        
        internal static string diagnostics_statistics_door_cycles {
            get {
                return ResourceManager.GetString("diagnostics_statistics_door_cycles", resourceCulture);
            }
        }
        
        internal static string diagnostics_statistics_factory_reset_counter {
            get {
                return ResourceManager.GetString("diagnostics_statistics_factory_reset_counter", resourceCulture);
            }
        }
        
        internal static string diagnostics_statistics_incomplete_cycles {
            get {
                return ResourceManager.GetString("diagnostics_statistics_incomplete_cycles", resourceCulture);
            }
        }
        
        internal static string diagnostics_statistics_last_factory_reset {
            get {
                return ResourceManager.GetString("diagnostics_statistics_last_factory_reset", resourceCulture);
            }
        }
        
        internal static string diagnostics_statistics_operating_hours {
            get {
                return ResourceManager.GetString("diagnostics_statistics_operating_hours", resourceCulture);
            }
        }
        
        internal static string diagnostics_statistics_title {
            get {
                return ResourceManager.GetString("diagnostics_statistics_title", resourceCulture);
            }
        }
        
        internal static string diagnostics_suberror {
            get {
                return ResourceManager.GetString("diagnostics_suberror", resourceCulture);
            }
        }
        
        internal static string diagnostics_time {
            get {
                return ResourceManager.GetString("diagnostics_time", resourceCulture);
            }
        }
        
        internal static string diagnostics_title {
            get {
                return ResourceManager.GetString("diagnostics_title", resourceCulture);
            }
        }
        
        internal static string dialog_hide_text {
            get {
                return ResourceManager.GetString("dialog_hide_text", resourceCulture);
            }
        }
        
        internal static string email_not_identical_error {
            get {
                return ResourceManager.GetString("email_not_identical_error", resourceCulture);
            }
        }
        
        internal static string error_change_password {
            get {
                return ResourceManager.GetString("error_change_password", resourceCulture);
            }
        }
        
        internal static string error_change_password_wrong_password {
            get {
                return ResourceManager.GetString("error_change_password_wrong_password", resourceCulture);
            }
        }
        
        internal static string error_login {
            get {
                return ResourceManager.GetString("error_login", resourceCulture);
            }
        }
        
        internal static string error_register {
            get {
                return ResourceManager.GetString("error_register", resourceCulture);
            }
        }
        
        internal static string error_relay_admin_invalid {
            get {
                return ResourceManager.GetString("error_relay_admin_invalid", resourceCulture);
            }
        }
        
        internal static string error_relay_connection {
            get {
                return ResourceManager.GetString("error_relay_connection", resourceCulture);
            }
        }
        
        internal static string error_relay_connection_title {
            get {
                return ResourceManager.GetString("error_relay_connection_title", resourceCulture);
            }
        }
        
        internal static string error_relay_failed {
            get {
                return ResourceManager.GetString("error_relay_failed", resourceCulture);
            }
        }
        
        internal static string error_relay_internal_error {
            get {
                return ResourceManager.GetString("error_relay_internal_error", resourceCulture);
            }
        }
        
        internal static string error_relay_key_blocked {
            get {
                return ResourceManager.GetString("error_relay_key_blocked", resourceCulture);
            }
        }
        
        internal static string error_relay_max_user {
            get {
                return ResourceManager.GetString("error_relay_max_user", resourceCulture);
            }
        }
        
        internal static string error_relay_novalidkey {
            get {
                return ResourceManager.GetString("error_relay_novalidkey", resourceCulture);
            }
        }
        
        internal static string error_relay_security_error {
            get {
                return ResourceManager.GetString("error_relay_security_error", resourceCulture);
            }
        }
        
        internal static string error_relay_time_expired {
            get {
                return ResourceManager.GetString("error_relay_time_expired", resourceCulture);
            }
        }
        
        internal static string error_relay_time_invalid {
            get {
                return ResourceManager.GetString("error_relay_time_invalid", resourceCulture);
            }
        }
        
        internal static string error_relay_timeout {
            get {
                return ResourceManager.GetString("error_relay_timeout", resourceCulture);
            }
        }
        
        internal static string error_relay_timeout_title {
            get {
                return ResourceManager.GetString("error_relay_timeout_title", resourceCulture);
            }
        }
        
        internal static string error_relay_unknown {
            get {
                return ResourceManager.GetString("error_relay_unknown", resourceCulture);
            }
        }
        
        internal static string error_relay_unknown_action {
            get {
                return ResourceManager.GetString("error_relay_unknown_action", resourceCulture);
            }
        }
        
        internal static string error_relay_user_or_otk_invalid {
            get {
                return ResourceManager.GetString("error_relay_user_or_otk_invalid", resourceCulture);
            }
        }
        
        internal static string error_reset_password {
            get {
                return ResourceManager.GetString("error_reset_password", resourceCulture);
            }
        }
        
        internal static string error_reset_password_wrong_email {
            get {
                return ResourceManager.GetString("error_reset_password_wrong_email", resourceCulture);
            }
        }
        
        internal static string error_server_communication {
            get {
                return ResourceManager.GetString("error_server_communication", resourceCulture);
            }
        }
        
        internal static string error_server_communication_hostname {
            get {
                return ResourceManager.GetString("error_server_communication_hostname", resourceCulture);
            }
        }
        
        internal static string error_server_communication_prematurely_closed {
            get {
                return ResourceManager.GetString("error_server_communication_prematurely_closed", resourceCulture);
            }
        }
        
        internal static string error_server_communication_proxyname {
            get {
                return ResourceManager.GetString("error_server_communication_proxyname", resourceCulture);
            }
        }
        
        internal static string error_server_communication_ssl_certificate {
            get {
                return ResourceManager.GetString("error_server_communication_ssl_certificate", resourceCulture);
            }
        }
        
        internal static string error_server_communication_ssl_common {
            get {
                return ResourceManager.GetString("error_server_communication_ssl_common", resourceCulture);
            }
        }
        
        internal static string error_server_communication_timeout {
            get {
                return ResourceManager.GetString("error_server_communication_timeout", resourceCulture);
            }
        }
        
        internal static string error_server_error {
            get {
                return ResourceManager.GetString("error_server_error", resourceCulture);
            }
        }
        
        internal static string error_to_many_auth_requests {
            get {
                return ResourceManager.GetString("error_to_many_auth_requests", resourceCulture);
            }
        }
        
        internal static string error_user_exists {
            get {
                return ResourceManager.GetString("error_user_exists", resourceCulture);
            }
        }
        
        internal static string error_wrong_login {
            get {
                return ResourceManager.GetString("error_wrong_login", resourceCulture);
            }
        }
        
        internal static string foreground_notification_channel {
            get {
                return ResourceManager.GetString("foreground_notification_channel", resourceCulture);
            }
        }
        
        internal static string foreground_notification_pause {
            get {
                return ResourceManager.GetString("foreground_notification_pause", resourceCulture);
            }
        }
        
        internal static string foreground_notification_resume {
            get {
                return ResourceManager.GetString("foreground_notification_resume", resourceCulture);
            }
        }
        
        internal static string foreground_notification_stop {
            get {
                return ResourceManager.GetString("foreground_notification_stop", resourceCulture);
            }
        }
        
        internal static string foreground_notification_text {
            get {
                return ResourceManager.GetString("foreground_notification_text", resourceCulture);
            }
        }
        
        internal static string foreground_notification_title {
            get {
                return ResourceManager.GetString("foreground_notification_title", resourceCulture);
            }
        }
        
        internal static string help {
            get {
                return ResourceManager.GetString("help", resourceCulture);
            }
        }
        
        internal static string hint_allowed_phone_number {
            get {
                return ResourceManager.GetString("hint_allowed_phone_number", resourceCulture);
            }
        }
        
        internal static string hint_email {
            get {
                return ResourceManager.GetString("hint_email", resourceCulture);
            }
        }
        
        internal static string hint_email_repeat {
            get {
                return ResourceManager.GetString("hint_email_repeat", resourceCulture);
            }
        }
        
        internal static string hint_new_password {
            get {
                return ResourceManager.GetString("hint_new_password", resourceCulture);
            }
        }
        
        internal static string hint_new_password_repeat {
            get {
                return ResourceManager.GetString("hint_new_password_repeat", resourceCulture);
            }
        }
        
        internal static string hint_old_password {
            get {
                return ResourceManager.GetString("hint_old_password", resourceCulture);
            }
        }
        
        internal static string hint_repeat_password {
            get {
                return ResourceManager.GetString("hint_repeat_password", resourceCulture);
            }
        }
        
        internal static string id {
            get {
                return ResourceManager.GetString("id", resourceCulture);
            }
        }
        
        internal static string info_build_version {
            get {
                return ResourceManager.GetString("info_build_version", resourceCulture);
            }
        }
        
        internal static string info_login_status {
            get {
                return ResourceManager.GetString("info_login_status", resourceCulture);
            }
        }
        
        internal static string info_version {
            get {
                return ResourceManager.GetString("info_version", resourceCulture);
            }
        }
        
        internal static string invalid_email_and_phone_error {
            get {
                return ResourceManager.GetString("invalid_email_and_phone_error", resourceCulture);
            }
        }
        
        internal static string invalid_email_error {
            get {
                return ResourceManager.GetString("invalid_email_error", resourceCulture);
            }
        }
        
        internal static string invalid_password_error {
            get {
                return ResourceManager.GetString("invalid_password_error", resourceCulture);
            }
        }
        
        internal static string invalid_phone_error {
            get {
                return ResourceManager.GetString("invalid_phone_error", resourceCulture);
            }
        }
        
        internal static string key_action_block {
            get {
                return ResourceManager.GetString("key_action_block", resourceCulture);
            }
        }
        
        internal static string key_action_block_description {
            get {
                return ResourceManager.GetString("key_action_block_description", resourceCulture);
            }
        }
        
        internal static string key_action_block_error_cantblock {
            get {
                return ResourceManager.GetString("key_action_block_error_cantblock", resourceCulture);
            }
        }
        
        internal static string key_action_block_error_notinrange {
            get {
                return ResourceManager.GetString("key_action_block_error_notinrange", resourceCulture);
            }
        }
        
        internal static string key_action_rename {
            get {
                return ResourceManager.GetString("key_action_rename", resourceCulture);
            }
        }
        
        internal static string key_action_share {
            get {
                return ResourceManager.GetString("key_action_share", resourceCulture);
            }
        }
        
        internal static string key_action_share_later {
            get {
                return ResourceManager.GetString("key_action_share_later", resourceCulture);
            }
        }
        
        internal static string key_action_share_now {
            get {
                return ResourceManager.GetString("key_action_share_now", resourceCulture);
            }
        }
        
        internal static string key_created_message {
            get {
                return ResourceManager.GetString("key_created_message", resourceCulture);
            }
        }
        
        internal static string key_daterestriction_from {
            get {
                return ResourceManager.GetString("key_daterestriction_from", resourceCulture);
            }
        }
        
        internal static string key_daterestriction_inpast {
            get {
                return ResourceManager.GetString("key_daterestriction_inpast", resourceCulture);
            }
        }
        
        internal static string key_daterestriction_onetime_must_start_in_a_month {
            get {
                return ResourceManager.GetString("key_daterestriction_onetime_must_start_in_a_month", resourceCulture);
            }
        }
        
        internal static string key_daterestriction_onetime_to_long {
            get {
                return ResourceManager.GetString("key_daterestriction_onetime_to_long", resourceCulture);
            }
        }
        
        internal static string key_daterestriction_title {
            get {
                return ResourceManager.GetString("key_daterestriction_title", resourceCulture);
            }
        }
        
        internal static string key_daterestriction_to {
            get {
                return ResourceManager.GetString("key_daterestriction_to", resourceCulture);
            }
        }
        
        internal static string key_daterestriction_toafterfrom {
            get {
                return ResourceManager.GetString("key_daterestriction_toafterfrom", resourceCulture);
            }
        }
        
        internal static string key_editname_description {
            get {
                return ResourceManager.GetString("key_editname_description", resourceCulture);
            }
        }
        
        internal static string key_editname_title {
            get {
                return ResourceManager.GetString("key_editname_title", resourceCulture);
            }
        }
        
        internal static string key_name_change_error_generic {
            get {
                return ResourceManager.GetString("key_name_change_error_generic", resourceCulture);
            }
        }
        
        internal static string key_name_change_error_title {
            get {
                return ResourceManager.GetString("key_name_change_error_title", resourceCulture);
            }
        }
        
        internal static string key_name_invalid {
            get {
                return ResourceManager.GetString("key_name_invalid", resourceCulture);
            }
        }
        
        internal static string key_name_validityrules {
            get {
                return ResourceManager.GetString("key_name_validityrules", resourceCulture);
            }
        }
        
        internal static string key_newname_hint {
            get {
                return ResourceManager.GetString("key_newname_hint", resourceCulture);
            }
        }
        
        internal static string key_share_failed_createtoken {
            get {
                return ResourceManager.GetString("key_share_failed_createtoken", resourceCulture);
            }
        }
        
        internal static string key_share_failed_generic {
            get {
                return ResourceManager.GetString("key_share_failed_generic", resourceCulture);
            }
        }
        
        internal static string key_share_failed_not_shareable {
            get {
                return ResourceManager.GetString("key_share_failed_not_shareable", resourceCulture);
            }
        }
        
        internal static string key_share_failed_title {
            get {
                return ResourceManager.GetString("key_share_failed_title", resourceCulture);
            }
        }
        
        internal static string key_usagerestriction_onetimekey {
            get {
                return ResourceManager.GetString("key_usagerestriction_onetimekey", resourceCulture);
            }
        }
        
        internal static string key_usagerestriction_onetimekey_hint {
            get {
                return ResourceManager.GetString("key_usagerestriction_onetimekey_hint", resourceCulture);
            }
        }
        
        internal static string key_userkey_create_failed {
            get {
                return ResourceManager.GetString("key_userkey_create_failed", resourceCulture);
            }
        }
        
        internal static string key_validation_platform_error_message {
            get {
                return ResourceManager.GetString("key_validation_platform_error_message", resourceCulture);
            }
        }
        
        internal static string key_validation_platform_error_title {
            get {
                return ResourceManager.GetString("key_validation_platform_error_title", resourceCulture);
            }
        }
        
        internal static string key_validation_title {
            get {
                return ResourceManager.GetString("key_validation_title", resourceCulture);
            }
        }
        
        internal static string keycontingent_available {
            get {
                return ResourceManager.GetString("keycontingent_available", resourceCulture);
            }
        }
        
        internal static string keycontingent_empty {
            get {
                return ResourceManager.GetString("keycontingent_empty", resourceCulture);
            }
        }
        
        internal static string keycontingent_insufficient {
            get {
                return ResourceManager.GetString("keycontingent_insufficient", resourceCulture);
            }
        }
        
        internal static string keycontingent_loadingproducts {
            get {
                return ResourceManager.GetString("keycontingent_loadingproducts", resourceCulture);
            }
        }
        
        internal static string keycontingent_missing_login_text {
            get {
                return ResourceManager.GetString("keycontingent_missing_login_text", resourceCulture);
            }
        }
        
        internal static string keycontingent_missing_login_title {
            get {
                return ResourceManager.GetString("keycontingent_missing_login_title", resourceCulture);
            }
        }
        
        internal static string keycontingent_noproducts {
            get {
                return ResourceManager.GetString("keycontingent_noproducts", resourceCulture);
            }
        }
        
        internal static string keycontingent_purchasing {
            get {
                return ResourceManager.GetString("keycontingent_purchasing", resourceCulture);
            }
        }
        
        internal static string keycontingent_title {
            get {
                return ResourceManager.GetString("keycontingent_title", resourceCulture);
            }
        }
        
        internal static string keycontingent_verification_state {
            get {
                return ResourceManager.GetString("keycontingent_verification_state", resourceCulture);
            }
        }
        
        internal static string keycontingent_wait_for_purchased_keys {
            get {
                return ResourceManager.GetString("keycontingent_wait_for_purchased_keys", resourceCulture);
            }
        }
        
        internal static string keyimport_failed_device_not_found {
            get {
                return ResourceManager.GetString("keyimport_failed_device_not_found", resourceCulture);
            }
        }
        
        internal static string keyimport_failed_fetch {
            get {
                return ResourceManager.GetString("keyimport_failed_fetch", resourceCulture);
            }
        }
        
        internal static string keyimport_failed_internal_server_error {
            get {
                return ResourceManager.GetString("keyimport_failed_internal_server_error", resourceCulture);
            }
        }
        
        internal static string keyimport_failed_locked {
            get {
                return ResourceManager.GetString("keyimport_failed_locked", resourceCulture);
            }
        }
        
        internal static string keyimport_failed_multipleroots {
            get {
                return ResourceManager.GetString("keyimport_failed_multipleroots", resourceCulture);
            }
        }
        
        internal static string keyimport_failed_no_key_on_server {
            get {
                return ResourceManager.GetString("keyimport_failed_no_key_on_server", resourceCulture);
            }
        }
        
        internal static string keyimport_failed_password_already_send {
            get {
                return ResourceManager.GetString("keyimport_failed_password_already_send", resourceCulture);
            }
        }
        
        internal static string keyimport_failed_time_not_set {
            get {
                return ResourceManager.GetString("keyimport_failed_time_not_set", resourceCulture);
            }
        }
        
        internal static string keyimport_fetch {
            get {
                return ResourceManager.GetString("keyimport_fetch", resourceCulture);
            }
        }
        
        internal static string keyimport_fetch_action {
            get {
                return ResourceManager.GetString("keyimport_fetch_action", resourceCulture);
            }
        }
        
        internal static string keyimport_fordevice {
            get {
                return ResourceManager.GetString("keyimport_fordevice", resourceCulture);
            }
        }
        
        internal static string keyimport_import {
            get {
                return ResourceManager.GetString("keyimport_import", resourceCulture);
            }
        }
        
        internal static string keyimport_key {
            get {
                return ResourceManager.GetString("keyimport_key", resourceCulture);
            }
        }
        
        internal static string keyimport_key_secured_hint {
            get {
                return ResourceManager.GetString("keyimport_key_secured_hint", resourceCulture);
            }
        }
        
        internal static string keyimport_key_secured_hint_already_fetched {
            get {
                return ResourceManager.GetString("keyimport_key_secured_hint_already_fetched", resourceCulture);
            }
        }
        
        internal static string keyimport_send_password_again_action {
            get {
                return ResourceManager.GetString("keyimport_send_password_again_action", resourceCulture);
            }
        }
        
        internal static string keyimport_title {
            get {
                return ResourceManager.GetString("keyimport_title", resourceCulture);
            }
        }
        
        internal static string keysharestate_activated {
            get {
                return ResourceManager.GetString("keysharestate_activated", resourceCulture);
            }
        }
        
        internal static string keysharestate_activationtimeout {
            get {
                return ResourceManager.GetString("keysharestate_activationtimeout", resourceCulture);
            }
        }
        
        internal static string keysharestate_shared {
            get {
                return ResourceManager.GetString("keysharestate_shared", resourceCulture);
            }
        }
        
        internal static string keysharestate_unshared {
            get {
                return ResourceManager.GetString("keysharestate_unshared", resourceCulture);
            }
        }
        
        internal static string keytype_ONE_TIME_KEY {
            get {
                return ResourceManager.GetString("keytype_ONE_TIME_KEY", resourceCulture);
            }
        }
        
        internal static string keytype_ROOT_ACCESS_KEY {
            get {
                return ResourceManager.GetString("keytype_ROOT_ACCESS_KEY", resourceCulture);
            }
        }
        
        internal static string keytype_ROOT_KEY {
            get {
                return ResourceManager.GetString("keytype_ROOT_KEY", resourceCulture);
            }
        }
        
        internal static string keytype_USER_KEY {
            get {
                return ResourceManager.GetString("keytype_USER_KEY", resourceCulture);
            }
        }
        
        internal static string keyvalidity_date_future {
            get {
                return ResourceManager.GetString("keyvalidity_date_future", resourceCulture);
            }
        }
        
        internal static string keyvalidity_date_future_sameday {
            get {
                return ResourceManager.GetString("keyvalidity_date_future_sameday", resourceCulture);
            }
        }
        
        internal static string keyvalidity_date_invalid {
            get {
                return ResourceManager.GetString("keyvalidity_date_invalid", resourceCulture);
            }
        }
        
        internal static string keyvalidity_date_span {
            get {
                return ResourceManager.GetString("keyvalidity_date_span", resourceCulture);
            }
        }
        
        internal static string keyvalidity_date_valid_until {
            get {
                return ResourceManager.GetString("keyvalidity_date_valid_until", resourceCulture);
            }
        }
        
        internal static string keyvalidity_date_valid_until_prefix {
            get {
                return ResourceManager.GetString("keyvalidity_date_valid_until_prefix", resourceCulture);
            }
        }
        
        internal static string keyvalidity_inaccessible_accept {
            get {
                return ResourceManager.GetString("keyvalidity_inaccessible_accept", resourceCulture);
            }
        }
        
        internal static string keyvalidity_inaccessible_blocked_admin {
            get {
                return ResourceManager.GetString("keyvalidity_inaccessible_blocked_admin", resourceCulture);
            }
        }
        
        internal static string keyvalidity_inaccessible_blocked_weltario {
            get {
                return ResourceManager.GetString("keyvalidity_inaccessible_blocked_weltario", resourceCulture);
            }
        }
        
        internal static string keyvalidity_inaccessible_expired {
            get {
                return ResourceManager.GetString("keyvalidity_inaccessible_expired", resourceCulture);
            }
        }
        
        internal static string keyvalidity_inaccessible_reset {
            get {
                return ResourceManager.GetString("keyvalidity_inaccessible_reset", resourceCulture);
            }
        }
        
        internal static string keyvalidity_inaccessible_used {
            get {
                return ResourceManager.GetString("keyvalidity_inaccessible_used", resourceCulture);
            }
        }
        
        internal static string keyvalidity_multiplekeys_accessdenied {
            get {
                return ResourceManager.GetString("keyvalidity_multiplekeys_accessdenied", resourceCulture);
            }
        }
        
        internal static string keyvalidity_multiplekeys_accesspermitted {
            get {
                return ResourceManager.GetString("keyvalidity_multiplekeys_accesspermitted", resourceCulture);
            }
        }
        
        internal static string keyvalidity_nokeys {
            get {
                return ResourceManager.GetString("keyvalidity_nokeys", resourceCulture);
            }
        }
        
        internal static string keyvalidity_onetimeaccess_fromfuturevalidity_multiday {
            get {
                return ResourceManager.GetString("keyvalidity_onetimeaccess_fromfuturevalidity_multiday", resourceCulture);
            }
        }
        
        internal static string keyvalidity_onetimeaccess_fromfuturevalidity_oneday {
            get {
                return ResourceManager.GetString("keyvalidity_onetimeaccess_fromfuturevalidity_oneday", resourceCulture);
            }
        }
        
        internal static string keyvalidity_onetimeaccess_sincepastvalidity {
            get {
                return ResourceManager.GetString("keyvalidity_onetimeaccess_sincepastvalidity", resourceCulture);
            }
        }
        
        internal static string keyvalidity_onetimeaccess_unlimitedvalidity {
            get {
                return ResourceManager.GetString("keyvalidity_onetimeaccess_unlimitedvalidity", resourceCulture);
            }
        }
        
        internal static string keyvalidity_rootaccesskey {
            get {
                return ResourceManager.GetString("keyvalidity_rootaccesskey", resourceCulture);
            }
        }
        
        internal static string keyvalidity_unlimitedaccess_fromfuturevalidity_multiday {
            get {
                return ResourceManager.GetString("keyvalidity_unlimitedaccess_fromfuturevalidity_multiday", resourceCulture);
            }
        }
        
        internal static string keyvalidity_unlimitedaccess_fromfuturevalidity_oneday {
            get {
                return ResourceManager.GetString("keyvalidity_unlimitedaccess_fromfuturevalidity_oneday", resourceCulture);
            }
        }
        
        internal static string keyvalidity_unlimitedaccess_sincepastvalidity {
            get {
                return ResourceManager.GetString("keyvalidity_unlimitedaccess_sincepastvalidity", resourceCulture);
            }
        }
        
        internal static string keyvalidity_unlimitedaccess_unlimitedvalidity {
            get {
                return ResourceManager.GetString("keyvalidity_unlimitedaccess_unlimitedvalidity", resourceCulture);
            }
        }
        
        internal static string label_backup {
            get {
                return ResourceManager.GetString("label_backup", resourceCulture);
            }
        }
        
        internal static string label_data {
            get {
                return ResourceManager.GetString("label_data", resourceCulture);
            }
        }
        
        internal static string label_email {
            get {
                return ResourceManager.GetString("label_email", resourceCulture);
            }
        }
        
        internal static string label_password {
            get {
                return ResourceManager.GetString("label_password", resourceCulture);
            }
        }
        
        internal static string legal_version_info {
            get {
                return ResourceManager.GetString("legal_version_info", resourceCulture);
            }
        }
        
        internal static string login {
            get {
                return ResourceManager.GetString("login", resourceCulture);
            }
        }
        
        internal static string login_explanation_text {
            get {
                return ResourceManager.GetString("login_explanation_text", resourceCulture);
            }
        }
        
        internal static string logout {
            get {
                return ResourceManager.GetString("logout", resourceCulture);
            }
        }
        
        internal static string menu_date {
            get {
                return ResourceManager.GetString("menu_date", resourceCulture);
            }
        }
        
        internal static string no_account_register {
            get {
                return ResourceManager.GetString("no_account_register", resourceCulture);
            }
        }
        
        internal static string nodevices_message {
            get {
                return ResourceManager.GetString("nodevices_message", resourceCulture);
            }
        }
        
        internal static string nodevices_title {
            get {
                return ResourceManager.GetString("nodevices_title", resourceCulture);
            }
        }
        
        internal static string notification_appliance_closerange {
            get {
                return ResourceManager.GetString("notification_appliance_closerange", resourceCulture);
            }
        }
        
        internal static string notification_authorizationdenied {
            get {
                return ResourceManager.GetString("notification_authorizationdenied", resourceCulture);
            }
        }
        
        internal static string notification_channel {
            get {
                return ResourceManager.GetString("notification_channel", resourceCulture);
            }
        }
        
        internal static string notification_info {
            get {
                return ResourceManager.GetString("notification_info", resourceCulture);
            }
        }
        
        internal static string notification_info_collapsed {
            get {
                return ResourceManager.GetString("notification_info_collapsed", resourceCulture);
            }
        }
        
        internal static string notification_info_swipe_general {
            get {
                return ResourceManager.GetString("notification_info_swipe_general", resourceCulture);
            }
        }
        
        internal static string onboarding_helpdesk_account_information_backup_content {
            get {
                return ResourceManager.GetString("onboarding_helpdesk_account_information_backup_content", resourceCulture);
            }
        }
        
        internal static string onboarding_helpdesk_account_information_backup_title {
            get {
                return ResourceManager.GetString("onboarding_helpdesk_account_information_backup_title", resourceCulture);
            }
        }
        
        internal static string onboarding_helpdesk_account_information_keychain_content {
            get {
                return ResourceManager.GetString("onboarding_helpdesk_account_information_keychain_content", resourceCulture);
            }
        }
        
        internal static string onboarding_helpdesk_account_information_keychain_title {
            get {
                return ResourceManager.GetString("onboarding_helpdesk_account_information_keychain_title", resourceCulture);
            }
        }
        
        internal static string onboarding_helpdesk_account_information_main_title {
            get {
                return ResourceManager.GetString("onboarding_helpdesk_account_information_main_title", resourceCulture);
            }
        }
        
        internal static string onboarding_helpdesk_account_information_smartphone_content {
            get {
                return ResourceManager.GetString("onboarding_helpdesk_account_information_smartphone_content", resourceCulture);
            }
        }
        
        internal static string onboarding_helpdesk_account_information_smartphone_title {
            get {
                return ResourceManager.GetString("onboarding_helpdesk_account_information_smartphone_title", resourceCulture);
            }
        }
        
        internal static string onboarding_key_admin_explanation {
            get {
                return ResourceManager.GetString("onboarding_key_admin_explanation", resourceCulture);
            }
        }
        
        internal static string onboarding_key_explanation {
            get {
                return ResourceManager.GetString("onboarding_key_explanation", resourceCulture);
            }
        }
        
        internal static string onboarding_key_explanation_title {
            get {
                return ResourceManager.GetString("onboarding_key_explanation_title", resourceCulture);
            }
        }
        
        internal static string onboarding_key_info_mainpage_title {
            get {
                return ResourceManager.GetString("onboarding_key_info_mainpage_title", resourceCulture);
            }
        }
        
        internal static string onboarding_key_info_title {
            get {
                return ResourceManager.GetString("onboarding_key_info_title", resourceCulture);
            }
        }
        
        internal static string onboarding_key_otk_explanation {
            get {
                return ResourceManager.GetString("onboarding_key_otk_explanation", resourceCulture);
            }
        }
        
        internal static string onboarding_key_user_explanation {
            get {
                return ResourceManager.GetString("onboarding_key_user_explanation", resourceCulture);
            }
        }
        
        internal static string package_name {
            get {
                return ResourceManager.GetString("package_name", resourceCulture);
            }
        }
        
        internal static string password_to_short_hint {
            get {
                return ResourceManager.GetString("password_to_short_hint", resourceCulture);
            }
        }
        
        internal static string passwords_not_identical_error {
            get {
                return ResourceManager.GetString("passwords_not_identical_error", resourceCulture);
            }
        }
        
        internal static string permission_alertdisabled_message {
            get {
                return ResourceManager.GetString("permission_alertdisabled_message", resourceCulture);
            }
        }
        
        internal static string permission_alertdisabled_opensettings {
            get {
                return ResourceManager.GetString("permission_alertdisabled_opensettings", resourceCulture);
            }
        }
        
        internal static string permission_alertdisabled_title {
            get {
                return ResourceManager.GetString("permission_alertdisabled_title", resourceCulture);
            }
        }
        
        internal static string permission_alertrestricted_message {
            get {
                return ResourceManager.GetString("permission_alertrestricted_message", resourceCulture);
            }
        }
        
        internal static string permission_alertrestricted_title {
            get {
                return ResourceManager.GetString("permission_alertrestricted_title", resourceCulture);
            }
        }
        
        internal static string permission_rationale_addressbook {
            get {
                return ResourceManager.GetString("permission_rationale_addressbook", resourceCulture);
            }
        }
        
        internal static string permission_rationale_background_location {
            get {
                return ResourceManager.GetString("permission_rationale_background_location", resourceCulture);
            }
        }
        
        internal static string permission_rationale_background_location_request {
            get {
                return ResourceManager.GetString("permission_rationale_background_location_request", resourceCulture);
            }
        }
        
        internal static string permission_rationale_camera_qrscan {
            get {
                return ResourceManager.GetString("permission_rationale_camera_qrscan", resourceCulture);
            }
        }
        
        internal static string permission_rationale_location_bluetoothscan {
            get {
                return ResourceManager.GetString("permission_rationale_location_bluetoothscan", resourceCulture);
            }
        }
        
        internal static string permission_rationale_location_geofencing {
            get {
                return ResourceManager.GetString("permission_rationale_location_geofencing", resourceCulture);
            }
        }
        
        internal static string permission_request_title {
            get {
                return ResourceManager.GetString("permission_request_title", resourceCulture);
            }
        }
        
        internal static string permission_set_addressbook {
            get {
                return ResourceManager.GetString("permission_set_addressbook", resourceCulture);
            }
        }
        
        internal static string permission_set_bluetoothscan {
            get {
                return ResourceManager.GetString("permission_set_bluetoothscan", resourceCulture);
            }
        }

        internal static string permission_set_teachnewdevice {
            get {
                return ResourceManager.GetString("permission_set_teachnewdevice", resourceCulture);
            }
        }
        
        internal static string privacy_agreement_error {
            get {
                return ResourceManager.GetString("privacy_agreement_error", resourceCulture);
            }
        }
        
        internal static string privacy_agreement_text {
            get {
                return ResourceManager.GetString("privacy_agreement_text", resourceCulture);
            }
        }
        
        internal static string prompt_login {
            get {
                return ResourceManager.GetString("prompt_login", resourceCulture);
            }
        }
        
        internal static string prompt_password {
            get {
                return ResourceManager.GetString("prompt_password", resourceCulture);
            }
        }
        
        internal static string purchase_error_appstoreunavailable {
            get {
                return ResourceManager.GetString("purchase_error_appstoreunavailable", resourceCulture);
            }
        }
        
        internal static string purchase_error_billingunavailable {
            get {
                return ResourceManager.GetString("purchase_error_billingunavailable", resourceCulture);
            }
        }
        
        internal static string purchase_error_developererror {
            get {
                return ResourceManager.GetString("purchase_error_developererror", resourceCulture);
            }
        }
        
        internal static string purchase_error_generalerror {
            get {
                return ResourceManager.GetString("purchase_error_generalerror", resourceCulture);
            }
        }
        
        internal static string purchase_error_invalidproduct {
            get {
                return ResourceManager.GetString("purchase_error_invalidproduct", resourceCulture);
            }
        }
        
        internal static string purchase_error_itemunavailable {
            get {
                return ResourceManager.GetString("purchase_error_itemunavailable", resourceCulture);
            }
        }
        
        internal static string purchase_error_paymentinvalid {
            get {
                return ResourceManager.GetString("purchase_error_paymentinvalid", resourceCulture);
            }
        }
        
        internal static string purchase_error_paymentnotallowed {
            get {
                return ResourceManager.GetString("purchase_error_paymentnotallowed", resourceCulture);
            }
        }
        
        internal static string purchase_error_productrequestfailed {
            get {
                return ResourceManager.GetString("purchase_error_productrequestfailed", resourceCulture);
            }
        }
        
        internal static string purchase_error_serviceunavailable {
            get {
                return ResourceManager.GetString("purchase_error_serviceunavailable", resourceCulture);
            }
        }
        
        internal static string purchase_error_verification {
            get {
                return ResourceManager.GetString("purchase_error_verification", resourceCulture);
            }
        }
        
        internal static string purchase_purchase {
            get {
                return ResourceManager.GetString("purchase_purchase", resourceCulture);
            }
        }
        
        internal static string qrcodescanner_camera_noaccess {
            get {
                return ResourceManager.GetString("qrcodescanner_camera_noaccess", resourceCulture);
            }
        }
        
        internal static string qrcodescanner_greeting {
            get {
                return ResourceManager.GetString("qrcodescanner_greeting", resourceCulture);
            }
        }
        
        internal static string qrcodescanner_scanning_instruction {
            get {
                return ResourceManager.GetString("qrcodescanner_scanning_instruction", resourceCulture);
            }
        }
        
        internal static string qrcodescanner_scanning_invalidqrcode {
            get {
                return ResourceManager.GetString("qrcodescanner_scanning_invalidqrcode", resourceCulture);
            }
        }
        
        internal static string rating_cancel {
            get {
                return ResourceManager.GetString("rating_cancel", resourceCulture);
            }
        }
        
        internal static string rating_message {
            get {
                return ResourceManager.GetString("rating_message", resourceCulture);
            }
        }
        
        internal static string rating_ok_android {
            get {
                return ResourceManager.GetString("rating_ok_android", resourceCulture);
            }
        }
        
        internal static string rating_Title {
            get {
                return ResourceManager.GetString("rating_Title", resourceCulture);
            }
        }
        
        internal static string register {
            get {
                return ResourceManager.GetString("register", resourceCulture);
            }
        }
        
        internal static string register_show_onboarding {
            get {
                return ResourceManager.GetString("register_show_onboarding", resourceCulture);
            }
        }
        
        internal static string registration_explanation_text {
            get {
                return ResourceManager.GetString("registration_explanation_text", resourceCulture);
            }
        }
        
        internal static string registration_success {
            get {
                return ResourceManager.GetString("registration_success", resourceCulture);
            }
        }
        
        internal static string reset_password {
            get {
                return ResourceManager.GetString("reset_password", resourceCulture);
            }
        }
        
        internal static string reset_password_button {
            get {
                return ResourceManager.GetString("reset_password_button", resourceCulture);
            }
        }
        
        internal static string reset_password_instructions {
            get {
                return ResourceManager.GetString("reset_password_instructions", resourceCulture);
            }
        }
        
        internal static string reset_password_success {
            get {
                return ResourceManager.GetString("reset_password_success", resourceCulture);
            }
        }
        
        internal static string support_request_description_velretix {
            get {
                return ResourceManager.GetString("support_request_description_velretix", resourceCulture);
            }
        }
        
        internal static string support_request_description_midazo {
            get {
                return ResourceManager.GetString("support_request_description_midazo", resourceCulture);
            }
        }
        
        internal static string support_request_description_torvitec {
            get {
                return ResourceManager.GetString("support_request_description_torvitec", resourceCulture);
            }
        }
        
        internal static string support_request_description_cynetec {
            get {
                return ResourceManager.GetString("support_request_description_cynetec", resourceCulture);
            }
        }
        
        internal static string support_request_description_cymero {
            get {
                return ResourceManager.GetString("support_request_description_cymero", resourceCulture);
            }
        }
        
        internal static string support_request_email_greeting {
            get {
                return ResourceManager.GetString("support_request_email_greeting", resourceCulture);
            }
        }
        
        internal static string support_request_email_introduction {
            get {
                return ResourceManager.GetString("support_request_email_introduction", resourceCulture);
            }
        }
        
        internal static string support_request_generated_by_app {
            get {
                return ResourceManager.GetString("support_request_generated_by_app", resourceCulture);
            }
        }
        
        internal static string support_request_mail_client_missing {
            get {
                return ResourceManager.GetString("support_request_mail_client_missing", resourceCulture);
            }
        }
        
        internal static string support_request_mail_message {
            get {
                return ResourceManager.GetString("support_request_mail_message", resourceCulture);
            }
        }
        
        internal static string support_request_mail_subject {
            get {
                return ResourceManager.GetString("support_request_mail_subject", resourceCulture);
            }
        }
        
        internal static string support_request_send_text {
            get {
                return ResourceManager.GetString("support_request_send_text", resourceCulture);
            }
        }
        
        internal static string support_request_title {
            get {
                return ResourceManager.GetString("support_request_title", resourceCulture);
            }
        }
        
        internal static string teaching_already_known {
            get {
                return ResourceManager.GetString("teaching_already_known", resourceCulture);
            }
        }
        
        internal static string teaching_cancel_confirm_no {
            get {
                return ResourceManager.GetString("teaching_cancel_confirm_no", resourceCulture);
            }
        }
        
        internal static string teaching_cancel_confirm_question {
            get {
                return ResourceManager.GetString("teaching_cancel_confirm_question", resourceCulture);
            }
        }
        
        internal static string teaching_cancel_confirm_yes {
            get {
                return ResourceManager.GetString("teaching_cancel_confirm_yes", resourceCulture);
            }
        }
        
        internal static string teaching_default_garamatic_name {
            get {
                return ResourceManager.GetString("teaching_default_garamatic_name", resourceCulture);
            }
        }
        
        internal static string teaching_default_weltario_name {
            get {
                return ResourceManager.GetString("teaching_default_weltario_name", resourceCulture);
            }
        }
        
        internal static string teaching_default_procom_name {
            get {
                return ResourceManager.GetString("teaching_default_procom_name", resourceCulture);
            }
        }
        
        internal static string teaching_default_rollmatic2_name {
            get {
                return ResourceManager.GetString("teaching_default_rollmatic2_name", resourceCulture);
            }
        }
        
        internal static string teaching_default_cynetec_name {
            get {
                return ResourceManager.GetString("teaching_default_cynetec_name", resourceCulture);
            }
        }
        
        internal static string teaching_default_supramatic_name {
            get {
                return ResourceManager.GetString("teaching_default_supramatic_name", resourceCulture);
            }
        }
        
        internal static string teaching_failed {
            get {
                return ResourceManager.GetString("teaching_failed", resourceCulture);
            }
        }
        
        internal static string teaching_failed_bluetooth_disabled {
            get {
                return ResourceManager.GetString("teaching_failed_bluetooth_disabled", resourceCulture);
            }
        }
        
        internal static string teaching_failed_not_in_range {
            get {
                return ResourceManager.GetString("teaching_failed_not_in_range", resourceCulture);
            }
        }
        
        internal static string teaching_failed_not_in_range_garamatic {
            get {
                return ResourceManager.GetString("teaching_failed_not_in_range_garamatic", resourceCulture);
            }
        }
        
        internal static string teaching_failed_not_in_range_procom {
            get {
                return ResourceManager.GetString("teaching_failed_not_in_range_procom", resourceCulture);
            }
        }
        
        internal static string teaching_failed_not_in_range_rollmatic2 {
            get {
                return ResourceManager.GetString("teaching_failed_not_in_range_rollmatic2", resourceCulture);
            }
        }
        
        internal static string teaching_failed_not_in_range_cynetec {
            get {
                return ResourceManager.GetString("teaching_failed_not_in_range_cynetec", resourceCulture);
            }
        }
        
        internal static string teaching_failed_not_in_range_supramatic {
            get {
                return ResourceManager.GetString("teaching_failed_not_in_range_supramatic", resourceCulture);
            }
        }
        
        internal static string teaching_hint {
            get {
                return ResourceManager.GetString("teaching_hint", resourceCulture);
            }
        }
        
        internal static string teaching_hint_activate_ble_on_supramatic_hint_message {
            get {
                return ResourceManager.GetString("teaching_hint_activate_ble_on_supramatic_hint_message", resourceCulture);
            }
        }
        
        internal static string teaching_hint_activate_ble_on_supramatic_hint_title {
            get {
                return ResourceManager.GetString("teaching_hint_activate_ble_on_supramatic_hint_title", resourceCulture);
            }
        }
        
        internal static string teaching_hint_activate_ble_residential_construction_btn_text {
            get {
                return ResourceManager.GetString("teaching_hint_activate_ble_residential_construction_btn_text", resourceCulture);
            }
        }
        
        internal static string teaching_successful {
            get {
                return ResourceManager.GetString("teaching_successful", resourceCulture);
            }
        }
        
        internal static string time {
            get {
                return ResourceManager.GetString("time", resourceCulture);
            }
        }
        
        internal static string two_factor_auth_explanation {
            get {
                return ResourceManager.GetString("two_factor_auth_explanation", resourceCulture);
            }
        }
        
        internal static string two_factor_auth_hint {
            get {
                return ResourceManager.GetString("two_factor_auth_hint", resourceCulture);
            }
        }
        
        internal static string two_factor_auth_no_password {
            get {
                return ResourceManager.GetString("two_factor_auth_no_password", resourceCulture);
            }
        }
        
        internal static string user_accesslevel_nokeys {
            get {
                return ResourceManager.GetString("user_accesslevel_nokeys", resourceCulture);
            }
        }
        
        internal static string user_accesslevel_root {
            get {
                return ResourceManager.GetString("user_accesslevel_root", resourceCulture);
            }
        }
        
        internal static string user_accesslevel_user {
            get {
                return ResourceManager.GetString("user_accesslevel_user", resourceCulture);
            }
        }
        
        internal static string versioninfo_title {
            get {
                return ResourceManager.GetString("versioninfo_title", resourceCulture);
            }
        }
        
        internal static string view_account {
            get {
                return ResourceManager.GetString("view_account", resourceCulture);
            }
        }
        
        internal static string view_appliancedetail {
            get {
                return ResourceManager.GetString("view_appliancedetail", resourceCulture);
            }
        }
        
        internal static string view_appliancedetail_access {
            get {
                return ResourceManager.GetString("view_appliancedetail_access", resourceCulture);
            }
        }
        
        internal static string view_appliancedetail_keys {
            get {
                return ResourceManager.GetString("view_appliancedetail_keys", resourceCulture);
            }
        }
        
        internal static string view_appliancedetail_keys_admin {
            get {
                return ResourceManager.GetString("view_appliancedetail_keys_admin", resourceCulture);
            }
        }
        
        internal static string view_appliancelist {
            get {
                return ResourceManager.GetString("view_appliancelist", resourceCulture);
            }
        }
        
        internal static string view_appliancesettings {
            get {
                return ResourceManager.GetString("view_appliancesettings", resourceCulture);
            }
        }
        
        internal static string view_change_password {
            get {
                return ResourceManager.GetString("view_change_password", resourceCulture);
            }
        }
        
        internal static string view_channelsettings {
            get {
                return ResourceManager.GetString("view_channelsettings", resourceCulture);
            }
        }
        
        internal static string view_imprint {
            get {
                return ResourceManager.GetString("view_imprint", resourceCulture);
            }
        }
        
        internal static string view_imprint_text {
            get {
                return ResourceManager.GetString("view_imprint_text", resourceCulture);
            }
        }
        
        internal static string view_legal {
            get {
                return ResourceManager.GetString("view_legal", resourceCulture);
            }
        }
        
        internal static string view_licenses {
            get {
                return ResourceManager.GetString("view_licenses", resourceCulture);
            }
        }
        
        internal static string view_login {
            get {
                return ResourceManager.GetString("view_login", resourceCulture);
            }
        }
        
        internal static string view_privacy {
            get {
                return ResourceManager.GetString("view_privacy", resourceCulture);
            }
        }
        
        internal static string view_privacy_text {
            get {
                return ResourceManager.GetString("view_privacy_text", resourceCulture);
            }
        }
        
        internal static string view_qrcodescanner {
            get {
                return ResourceManager.GetString("view_qrcodescanner", resourceCulture);
            }
        }
        
        internal static string view_registration {
            get {
                return ResourceManager.GetString("view_registration", resourceCulture);
            }
        }
        
        internal static string view_reset_password {
            get {
                return ResourceManager.GetString("view_reset_password", resourceCulture);
            }
        }
        
        internal static string view_teaching {
            get {
                return ResourceManager.GetString("view_teaching", resourceCulture);
            }
        }
        
        internal static string view_terms_of_use {
            get {
                return ResourceManager.GetString("view_terms_of_use", resourceCulture);
            }
        }
        
        internal static string view_terms_of_use_text {
            get {
                return ResourceManager.GetString("view_terms_of_use_text", resourceCulture);
            }
        }
        
        internal static string view_terms_of_use_text_velretix {
            get {
                return ResourceManager.GetString("view_terms_of_use_text_velretix", resourceCulture);
            }
        }
        
        internal static string view_terms_of_use_text_midazo {
            get {
                return ResourceManager.GetString("view_terms_of_use_text_midazo", resourceCulture);
            }
        }
        
        internal static string view_terms_of_use_text_cynetec {
            get {
                return ResourceManager.GetString("view_terms_of_use_text_cynetec", resourceCulture);
            }
        }
        
        internal static string view_terms_of_use_text_cymero {
            get {
                return ResourceManager.GetString("view_terms_of_use_text_cymero", resourceCulture);
            }
        }
        
        internal static string widget_choose_channel {
            get {
                return ResourceManager.GetString("widget_choose_channel", resourceCulture);
            }
        }
        
        internal static string widget_choose_device {
            get {
                return ResourceManager.GetString("widget_choose_device", resourceCulture);
            }
        }
        
        internal static string widget_create {
            get {
                return ResourceManager.GetString("widget_create", resourceCulture);
            }
        }
        
        internal static string widget_short_configure {
            get {
                return ResourceManager.GetString("widget_short_configure", resourceCulture);
            }
        }
        
        internal static string widget_short_description {
            get {
                return ResourceManager.GetString("widget_short_description", resourceCulture);
            }
        }
        
        internal static string widget_title {
            get {
                return ResourceManager.GetString("widget_title", resourceCulture);
            }
        }
    }
}
#pragma warning restore 1591
