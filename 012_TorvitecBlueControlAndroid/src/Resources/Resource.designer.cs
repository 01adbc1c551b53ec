// Stands in for Resource.designer.cs, which the Android build generates from the app's resources.
// Holds the ids the code names. Where the code also writes an id as a number, the name keeps that
// number (the tab fragments' view pager and tabs, the info, imprint and licence menu items, the info
// menu); the other named ids are numbered past the numbers the code writes.
namespace Torvitec.BlueControl.Android
{
    public partial class Resource
    {
        public partial class Color
        {
            public const int background_transparent = 0x7f050100;
            public const int Middlegray40 = 0x7f050101;
        }
        public partial class Dimension
        {
            public const int padding_2x = 0x7f060100;
        }
        public partial class Drawable
        {
            public const int chip_background_not_selected = 0x7f070100;
            public const int chip_background_selected = 0x7f070101;
            public const int container_idancient_red_background = 0x7f070102;
            public const int container_idred_background = 0x7f070103;
            public const int divider_primary_light = 0x7f070104;
            public const int ic_cross = 0x7f070105;
            public const int ic_error = 0x7f070106;
            public const int ic_error_sm_active = 0x7f070107;
            public const int ic_error_sm_inactive = 0x7f070108;
            public const int ic_flag_active = 0x7f070109;
            public const int ic_flag_inactive = 0x7f07010a;
            public const int ic_letter_active = 0x7f07010b;
            public const int ic_letter_inactive = 0x7f07010c;
            public const int ic_phone = 0x7f07010d;
            public const int ic_phone_inactive = 0x7f07010e;
            public const int ic_qrcode_left = 0x7f07010f;
            public const int ic_qrcode_right = 0x7f070110;
            public const int ic_warranty_active = 0x7f070111;
            public const int ic_warranty_inactive = 0x7f070112;
            public const int icon_close = 0x7f070113;
            public const int md_navigation_search = 0x7f070114;
            public const int orange_rectangle = 0x7f070115;
            public const int red_rectangle = 0x7f070116;
            public const int rounded_border_gray = 0x7f070117;
            public const int rounded_border_red = 0x7f070118;
        }
        public partial class Id
        {
            public const int action_export = 0x7f090300;
            public const int action_imprint = 2131296527;
            public const int action_info = 2131296530;
            public const int action_license_infos = 2131296548;
            public const int action_reset = 0x7f090304;
            public const int action_save_template = 0x7f090305;
            public const int action_supported_controls = 0x7f090306;
            public const int action_timer_delete_timer = 0x7f090307;
            public const int action_timer_edit_timer = 0x7f090308;
            public const int activity_alert_message_text_view = 0x7f090309;
            public const int activity_alert_ok_button = 0x7f09030a;
            public const int activity_alert_title_text_view = 0x7f09030b;
            public const int activity_listofmenu_container = 0x7f09030c;
            public const int activity_select_kind_of_commissioning_manual_button = 0x7f09030d;
            public const int activity_select_kind_of_commissioning_scan_door_data_code_button = 0x7f09030e;
            public const int activity_select_kind_of_commissioning_templates_button = 0x7f09030f;
            public const int add_fab = 0x7f090310;
            public const int appBuildVersionTextView = 0x7f090311;
            public const int appVersionTextView = 0x7f090312;
            public const int BluetoothError = 0x7f090313;
            public const int BluetoothErrorButton = 0x7f090314;
            public const int BluetoothErrorContainer = 0x7f090315;
            public const int BluetoothErrorDescription = 0x7f090316;
            public const int bottom_bluetooth_warning = 0x7f090317;
            public const int bottom_bluetooth_warning_description = 0x7f090318;
            public const int bottom_bluetooth_warning_resolve = 0x7f090319;
            public const int bottom_bluetooth_warning_resolve_description = 0x7f09031a;
            public const int BottomConnector = 0x7f09031b;
            public const int Btn_Login = 0x7f09031c;
            public const int buttonReset = 0x7f09031d;
            public const int cancelButton = 0x7f09031e;
            public const int Caption = 0x7f09031f;
            public const int cell = 0x7f090320;
            public const int checkBox = 0x7f090321;
            public const int chip_icon_active = 0x7f090322;
            public const int chip_icon_not_active = 0x7f090323;
            public const int chip_title_text = 0x7f090324;
            public const int container = 0x7f090325;
            public const int continueButton = 0x7f090326;
            public const int ControlInformationRecyclerView = 0x7f090327;
            public const int copyDopButton = 0x7f090328;
            public const int dateInput = 0x7f090329;
            public const int dateLabel = 0x7f09032a;
            public const int detailTextView = 0x7f09032b;
            public const int device_view_subtitle_view = 0x7f09032c;
            public const int device_view_title_view = 0x7f09032d;
            public const int DialogTitle = 0x7f09032e;
            public const int disclosureIndicator = 0x7f09032f;
            public const int display_left = 0x7f090330;
            public const int display_right = 0x7f090331;
            public const int displayLeft = 0x7f090332;
            public const int displayRight = 0x7f090333;
            public const int displayValueLabel = 0x7f090334;
            public const int displayValueTextView = 0x7f090335;
            public const int dopEditText = 0x7f090336;
            public const int dopEditTextLayout = 0x7f090337;
            public const int EditSymbol = 0x7f090338;
            public const int empty_view = 0x7f090339;
            public const int EmptyView = 0x7f09033a;
            public const int emptyView = 0x7f09033b;
            public const int error_text = 0x7f09033c;
            public const int errorTextView = 0x7f09033d;
            public const int failure_view = 0x7f09033e;
            public const int failureLabel = 0x7f09033f;
            public const int FailureView = 0x7f090340;
            public const int header_caption = 0x7f090341;
            public const int header_caption_textview = 0x7f090342;
            public const int header_input_value = 0x7f090343;
            public const int header_text = 0x7f090344;
            public const int header_title_textview = 0x7f090345;
            public const int headerText = 0x7f090346;
            public const int HeaderTitle = 0x7f090347;
            public const int Icon = 0x7f090348;
            public const int icon_view = 0x7f090349;
            public const int id_text_view = 0x7f09034a;
            public const int Il_Password = 0x7f09034b;
            public const int imprintText = 0x7f09034c;
            public const int incContinue = 0x7f09034d;
            public const int incDateEditText = 0x7f09034e;
            public const int Info = 0x7f09034f;
            public const int info = 0x7f090350;
            public const int Information = 0x7f090351;
            public const int instruction_text = 0x7f090352;
            public const int instruction_view = 0x7f090353;
            public const int IsFactorySetting = 0x7f090354;
            public const int Label = 0x7f090355;
            public const int label_view = 0x7f090356;
            public const int LastMaintenanceLabel = 0x7f090357;
            public const int LastMaintenanceValue = 0x7f090358;
            public const int leftPart = 0x7f090359;
            public const int list = 0x7f09035a;
            public const int list_all_devices_in_range_trigger = 0x7f09035b;
            public const int list_base_activity_recycler_view = 0x7f09035c;
            public const int Loading = 0x7f09035d;
            public const int loading_view = 0x7f09035e;
            public const int LoadingView = 0x7f09035f;
            public const int menu_concept_selection_progress_bar = 0x7f090360;
            public const int menu_concept_selection_recycler_view = 0x7f090361;
            public const int MenuItemCell = 0x7f090362;
            public const int MenuName = 0x7f090363;
            public const int menuName = 0x7f090364;
            public const int MenuNo = 0x7f090365;
            public const int menuNo = 0x7f090366;
            public const int MenuParameter = 0x7f090367;
            public const int menuRecyclerView = 0x7f090368;
            public const int menusSearch = 0x7f090369;
            public const int OkButton = 0x7f09036a;
            public const int ParameterNo = 0x7f09036b;
            public const int Password = 0x7f09036c;
            public const int primary_title_textview = 0x7f09036d;
            public const int primaryButton = 0x7f09036e;
            public const int progress_indicator = 0x7f09036f;
            public const int qr_code_position_hint_trigger = 0x7f090370;
            public const int qrCodePosition_Button_okButton = 0x7f090371;
            public const int qrCodePosition_ImageView_illustration = 0x7f090372;
            public const int qrCodePosition_TextView_description = 0x7f090373;
            public const int RecyclerView = 0x7f090374;
            public const int recyclerView = 0x7f090375;
            public const int RetryButton = 0x7f090376;
            public const int retryButton = 0x7f090377;
            public const int revertChangesButton = 0x7f090378;
            public const int rightPart = 0x7f090379;
            public const int saveButton = 0x7f09037a;
            public const int scan_container = 0x7f09037b;
            public const int scan_header_label = 0x7f09037c;
            public const int scan_subheader_label = 0x7f09037d;
            public const int sendSettingsButton = 0x7f09037e;
            public const int settingsAppBarLayout = 0x7f09037f;
            public const int settingsHeaderView = 0x7f090380;
            public const int show_info = 0x7f090381;
            public const int StoreLoginData = 0x7f090382;
            public const int subtitleLabel = 0x7f090383;
            public const int SupportedControls_Text_SupportedControls = 0x7f090384;
            public const int tabs = 2131296757;
            public const int templatecalibration_header_based_on_textview = 0x7f090386;
            public const int templatecalibration_header_template_name_edittext = 0x7f090387;
            public const int templatecalibration_header_template_name_layout = 0x7f090388;
            public const int templateNameLabel = 0x7f090389;
            public const int templateSelection_Button_import = 0x7f09038a;
            public const int templateSelection_RecyclerView = 0x7f09038b;
            public const int TestOption = 0x7f09038c;
            public const int textViewDescription = 0x7f09038d;
            public const int textViewId = 0x7f09038e;
            public const int textViewLastValue = 0x7f09038f;
            public const int textViewSubtitle = 0x7f090390;
            public const int textViewTitle = 0x7f090391;
            public const int textViewValue = 0x7f090392;
            public const int TimeStamp = 0x7f090393;
            public const int Title = 0x7f090394;
            public const int title = 0x7f090395;
            public const int titleTextView = 0x7f090396;
            public const int toolbar = 0x7f090397;
            public const int ToolbarActivityIndicator = 0x7f090398;
            public const int TopConnector = 0x7f090399;
            public const int Value = 0x7f09039a;
            public const int value_text_view = 0x7f09039b;
            public const int valueTextView = 0x7f09039c;
            public const int view_event_history_event__bottom_connector = 0x7f09039d;
            public const int view_event_history_event__icon_image_view = 0x7f09039e;
            public const int view_event_history_event__main_group_description_label = 0x7f09039f;
            public const int view_event_history_event__main_group_number_label = 0x7f0903a0;
            public const int view_event_history_event__previous_value_description_label = 0x7f0903a1;
            public const int view_event_history_event__previous_value_number_label = 0x7f0903a2;
            public const int view_event_history_event__separator = 0x7f0903a3;
            public const int view_event_history_event__sub_group_description_label = 0x7f0903a4;
            public const int view_event_history_event__sub_group_number_label = 0x7f0903a5;
            public const int view_event_history_event__timestamp_label = 0x7f0903a6;
            public const int view_event_history_event__top_connector = 0x7f0903a7;
            public const int view_holder_button = 0x7f0903a8;
            public const int viewPager = 2131296824;
            public const int waiting_now_text = 0x7f0903aa;
            public const int Warning = 0x7f0903ab;
        }
        public partial class Layout
        {
            public const int activity_alert = 0x7f0c0100;
            public const int activity_combined_date_menu = 0x7f0c0101;
            public const int activity_control_information = 0x7f0c0102;
            public const int activity_discover_devices_in_range = 0x7f0c0103;
            public const int activity_dop = 0x7f0c0104;
            public const int activity_imprint = 0x7f0c0105;
            public const int activity_manual_control_menu = 0x7f0c0106;
            public const int activity_package_info = 0x7f0c0107;
            public const int activity_package_info_list = 0x7f0c0108;
            public const int activity_passwordentry = 0x7f0c0109;
            public const int activity_review_menu_configurations = 0x7f0c010a;
            public const int activity_select_kind_of_commissioning = 0x7f0c010b;
            public const int activity_service_and_maintenance = 0x7f0c010c;
            public const int activity_templateselection = 0x7f0c010d;
            public const int ActivityClock = 0x7f0c010e;
            public const int cell_list_item = 0x7f0c010f;
            public const int cell_primarytitle = 0x7f0c0110;
            public const int cell_simple_header = 0x7f0c0111;
            public const int cell_valueinfo = 0x7f0c0112;
            public const int cell_valueinfowithmaintenance = 0x7f0c0113;
            public const int component_filter_chip = 0x7f0c0114;
            public const int dialog_detailedinformation = 0x7f0c0115;
            public const int Fragment_ServiceAndMaintenance_Settings = 0x7f0c0116;
            public const int functionalmenuitem = 0x7f0c0117;
            public const int header_in_range = 0x7f0c0118;
            public const int HeaderView = 0x7f0c0119;
            public const int holder_device_in_range_item = 0x7f0c011a;
            public const int holder_label_item_centered = 0x7f0c011b;
            public const int ListItem_FunctionalMenu = 0x7f0c011c;
            public const int ListItem_Menu = 0x7f0c011d;
            public const int ListItem_SingleButton = 0x7f0c011e;
            public const int menu_concept_item_view = 0x7f0c011f;
            public const int menu_concept_selection_view = 0x7f0c0120;
            public const int menu_header_flex_layout = 0x7f0c0121;
            public const int MenuItem = 0x7f0c0122;
            public const int QrCodePositionView = 0x7f0c0123;
            public const int SupportedControlsView = 0x7f0c0124;
            public const int TemplateImportLoadingView = 0x7f0c0125;
            public const int TemplateImportSelectionView = 0x7f0c0126;
            public const int templateselectionlayout = 0x7f0c0127;
            public const int view_connection_lost = 0x7f0c0128;
            public const int view_functional_list_menu = 0x7f0c0129;
            public const int view_headerview = 0x7f0c012a;
            public const int view_holder_button = 0x7f0c012b;
            public const int view_holder_header = 0x7f0c012c;
            public const int view_holder_header_tempatecalibration = 0x7f0c012d;
            public const int view_scan_code = 0x7f0c012e;
            public const int view_ble_unavailable = 0x7f0c012f;
        }
        public partial class Menu
        {
            public const int discover_devices_in_range_menu = 0x7f0d0010;
            public const int maintenance_settings_menu = 0x7f0d0011;
            public const int menu_info_button = 2131558400;
            public const int menu_legal_infos = 0x7f0d0013;
            public const int menu_list_menu = 0x7f0d0014;
            public const int menu_more = 0x7f0d0015;
            public const int menu_templateselection = 0x7f0d0016;
            public const int menu_timer = 0x7f0d0017;
            public const int service_malfunction_settings_menu = 0x7f0d0018;
        }
    }
}
