/*
 * Collects the string and integer constants shared across the platform actions: application and
 * resource-bundle names, user-preference keys each followed by its allowed values and default,
 * session and cookie keys, InfoObject kinds, interfaces and ProgIDs, entitlement and folder ids,
 * query templates, licensing property names and language codes. Most defaults are written as
 * references to one of the allowed values, so a default changes when that value changes. A few
 * static arrays group keys defined here: the profile keys, the deprecated preferences, the
 * supported placeholders and the ProgID-to-extension pairs.
 */
using System;

namespace BusinessObjects.AnalyticalReporting.PlatformActions.Shared_DataProvider
{
	/// <summary>
	/// Members marked const are copied into each calling assembly when that assembly compiles, so
	/// changing one needs its callers rebuilt. The static fields and arrays are read at run time
	/// instead.
	/// </summary>
	public class Constants
	{
		public const string APP_NAME                         = "webdesktop";
		public const string GENERIC_ICON                     = "/images/ce_generic_object.gif";
		/// <summary>
		/// The escaped literal holds single backslashes at run time, \META-INF\buttons, with a
		/// leading separator and no trailing one.
		/// </summary>
		public const string BUTTONS_META_INF_PATH			 = "\\META-INF\\buttons";
		public const string APP_PLUGIN_GLOBAL_OBJECT		 = "AppPlugin";

		public const string APP_USE_COOKIE_SESSION_VAR_NAME  = "usecookiename";

		// resource manager
		public const string RM_UTILS                         = "strings.util";
		public const string RM_OP                            = "strings.objectpackage";
		public const string RM_PROG                          = "strings.program";
		public const string RM_RPT                           = "strings.report";
		public const string RM_CONTROL                       = "strings.control";
		public const string RM_LINK                          = "strings.hyperlink";
		public const string RM_CONTENT                       = "strings.content";
		public const string RM_MYINFOVIEW                    = "strings.myinfoview";
		public const string RM_WEBI                          = "strings.webi";
		public const string RM_BUSOBJREPORT                  = "strings.busobjReport";
		public const string RM_PUBLICATION                   = "strings.publication";
		public const string RM_FULLCLIENT                    = "strings.FullClient";
		public const int    MAX_PARAM_DISPLAY_LENGTH         = 256;
		public const string PAGING_RANGE					 = "...";
		public const string TITLE_SEPARATOR					 = " - ";

		/// <summary>
		/// Preference key "view". The four values below are numeric codes kept as strings: zero for
		/// home and -1 to -3 for the other starting views.
		/// </summary>
		public const string UP_INITIAL_VIEW					 = "view";
        public const string UP_INITIAL_VIEW_HOME             = "0";
		public const string UP_INITIAL_VIEW_FAVORITES        = "-1";
		public const string UP_INITIAL_VIEW_MYINFOVIEW       = "-2";
		public const string UP_INITIAL_VIEW_INBOX            = "-3";
        /// <summary>
        /// An alias, so it evaluates to "0". To change the starting view default, point it at
        /// another UP_INITIAL_VIEW_ constant rather than editing the literal here.
        /// </summary>
        public const string UP_INITIAL_VIEW_DEFAULT          = UP_INITIAL_VIEW_HOME;
		public const string UP_TOP_LEVEL_FOLDERS			 = "cbr";
		public const string UP_MY_DASHBOARD					 = "mdb";
		public const string UP_MY_DASHBOARD_NORMAL_PLACE	 = "0";
		public const string UP_MY_DASHBOARD_DEFAULT			 = UP_MY_DASHBOARD_NORMAL_PLACE;
		/// <summary>
		/// Unlike the other _DEFAULT members, this holds a key, "dmdbid", not a default value for
		/// UP_MY_DASHBOARD.
		/// </summary>
		public const string UP_MY_DASHBOARD_DEFAULT_ID		 = "dmdbid";
		public const string UP_LIST_VIEW					 = "list";
		public const string UP_REPORTS_PER_PAGE				 = "rpp";
		/// <summary>
		/// The page size default is the text "10", so it must be parsed before any arithmetic use.
		/// </summary>
		public const string UP_REPORTS_PER_PAGE_DEFAULT		 = "10";
		/// <summary>
		/// The dv0 to dv5 keys default to "1", except dv3, the thumbnail key, which has no default
		/// member and is also listed among the deprecated preferences at the end of the class.
		/// </summary>
		public const string UP_DESCRIPTION					 = "dv0";
		public const string UP_DESCRIPTION_DEFAULT			 = "1";
		public const string UP_OWNER						 = "dv1";
		public const string UP_OWNER_DEFAULT				 = "1";
		public const string UP_DATE							 = "dv2";
		public const string UP_DATE_DEFAULT					 = "1";
		public const string UP_THUMBNAIL					 = "dv3";
		public const string UP_INSTANCES					 = "dv4";
		public const string UP_INSTANCES_DEFAULT			 = "1";
		public const string UP_ACTION_PANE_OPEN				 = "dv5";
		/// <summary>
		/// This repeats the literal "1" rather than aliasing UP_ACTION_PANE_OPEN_TRUE. It therefore
		/// equals the true value only while both literals stay the same.
		/// </summary>
		public const string UP_ACTION_PANE_OPEN_DEFAULT		 = "1";
		public const string UP_ACTION_PANE_OPEN_FALSE		 = "0";
		public const string UP_ACTION_PANE_OPEN_TRUE		 = "1";
		/// <summary>
		/// No allowed values or default are defined for the legacy time zone key.
		/// </summary>
		public const string UP_LEGACY_TIMEZONE               = "zone";

		public const string UP_REPORT_DPI					 = "dpi";
		public const string UP_REPORT_DPI_96				 = "96";
		public const string UP_REPORT_DPI_120				 = "120";
		/// <summary>
		/// Dots-per-inch values are text, "96" or "120", and the default aliases "96".
		/// </summary>
		public const string UP_REPORT_DPI_DEFAULT			 = UP_REPORT_DPI_96;

		public const string UP_REPORT_VIEWER				 = "vwr";
		public const string UP_VIEW_MODE					 = "vwm";
		public const string UP_VIEW_MODE_SINGLE				 = "0";
		public const string UP_VIEW_MODE_MULTIPLE			 = "1"; 
		public const string UP_VIEW_MODE_PORTAL				 = "2"; 
		/// <summary>
		/// The default aliases the portal value "2", not the single mode "0".
		/// </summary>
		public const string UP_VIEW_MODE_DEFAULT			 = UP_VIEW_MODE_PORTAL;
		public const string UP_REPORT_MEASURING_UNITS		 = "unit";
		public const string UP_REPORT_MEASURING_UNITS_INCH	 = "inch";
		public const string UP_REPORT_MEASURING_UNITS_MM	 = "mm";
		public const string UP_REPORT_MEASURING_UNITS_DEFAULT= UP_REPORT_MEASURING_UNITS_INCH;
		
		public const string UP_DHTML_VIEWER_PRINTING		 = "dvprint";
		public const string UP_DHTML_VIEWER_PRINTING_ACROBAT = "acro";
		public const string UP_DHTML_VIEWER_PRINTING_ACTX	 = "actx";
		public const string UP_DHTML_VIEWER_PRINTING_DEFAULT = UP_DHTML_VIEWER_PRINTING_ACTX;

		/// <summary>
		/// Web Intelligence preference keys carry the DOCUMENT_WI prefix. Their view mode values
		/// are one-letter codes, and the default aliases "H".
		/// </summary>
		public const string UP_WEBI_VIEWMODE				 = "DOCUMENT_WIViewTechno";
		public const string UP_WEBI_VIEWMODE_HTML			 = "H";
		public const string UP_WEBI_VIEWMODE_PDF			 = "P";
		public const string UP_WEBI_VIEWMODE_DEFAULT		 = UP_WEBI_VIEWMODE_HTML;
		public const string UP_WEBI_STARTNEWDRILL			 = "DOCUMENT_WIStartNewDrill";
		public const string UP_WEBI_STARTNEWDRILL_EXISTING	 = "existing";
		public const string UP_WEBI_STARTNEWDRILL_DUPLICATE	 = "duplicate";
		public const string UP_WEBI_STARTNEWDRILL_DEFAULT	 = UP_WEBI_STARTNEWDRILL_EXISTING;
		/// <summary>
		/// Two boolean encodings coexist. Prompt-drill, drill-sync, drill-bar and XLS-optimized use
		/// "Y"/"N", while UCL usage uses "true"/"false", so a stored value must be compared with
		/// the pair its key uses.
		/// </summary>
		public const string UP_WEBI_YES						 = "Y";
		public const string UP_WEBI_NO						 = "N";
		public const string UP_WEBI_TRUE					 = "true";
		public const string UP_WEBI_FALSE					 = "false";
		public const string UP_WEBI_PROMPTDRILL				 = "DOCUMENT_WIPromptDrillOutScope";
		public const string UP_WEBI_PROMPTDRILL_DEFAULT		 = UP_WEBI_NO;
		public const string UP_WEBI_DRILLSYNC				 = "DOCUMENT_WISyncDrillBlocks";
		public const string UP_WEBI_DRILLSYNC_DEFAULT		 = UP_WEBI_NO;
		public const string UP_WEBI_DRILLBAR				 = "DOCUMENT_WIDrillBar";
		public const string UP_WEBI_DRILLBAR_DEFAULT		 = UP_WEBI_YES;
		/// <summary>
		/// No default member exists for the user content locale key.
		/// </summary>
		public const string UP_WEBI_USER_CONTENT_LOCALE		 = "DOCUMENT_WIUserContentLocale";
		public const string UP_WEBI_USE_UCL					 = "DOCUMENT_WIUCLUsage";
		public const string UP_WEBI_USE_UCL_DEFAULT			 = UP_WEBI_TRUE;
		public const string UP_WEBI_SAVE_AS_XLS_OPTIMIZED	 = "DOCUMENT_WISaveAsXLSOptimized";
		public const string UP_WEBI_SAVE_AS_XLS_OPTIMIZED_DEFAULT = UP_WEBI_YES;
		
		public const string UP_BUSOBJREPORT_VIEWMODE			 = "DOCUMENT_BusObjReportViewTechno";
		/// <summary>
		/// These reuse the letters "H" and "P" of the Webi view mode and add "B". A stored code
		/// alone therefore does not show which of the three view mode keys it came from.
		/// </summary>
		public const string UP_BUSOBJREPORT_VIEWMODE_HTML		 = "H";
		public const string UP_BUSOBJREPORT_VIEWMODE_PDF		 = "P";
		public const string UP_BUSOBJREPORT_VIEWMODE_BUSOBJ		 = "B";
		public const string UP_BUSOBJREPORT_VIEWMODE_DEFAULT	 = UP_BUSOBJREPORT_VIEWMODE_HTML;

		public const string UP_FULLCLIENT_VIEWMODE			 = "DOCUMENT_FullClientViewTechno";
		public const string UP_FULLCLIENT_VIEWMODE_HTML		 = "H";
		public const string UP_FULLCLIENT_VIEWMODE_PDF		 = "P";
		public const string UP_FULLCLIENT_VIEWMODE_BUSOBJ	 = "B";
		public const string UP_FULLCLIENT_VIEWMODE_DEFAULT	 = UP_FULLCLIENT_VIEWMODE_HTML;
		
		public const string UP_DEFAULT_NAV					 = "defaultnav";
		public const string UP_DEFAULT_NAV_FOLDER			 = "folder";
		public const string UP_DEFAULT_NAV_CATEGORY			 = "cat";
		public const string UP_DEFAULT_NAV_DEFAULT			 = UP_DEFAULT_NAV_FOLDER;
		
		public const string UP_WEBI_DEFAULT_UNIVERSE		 = "defaultuniv";
		/// <summary>
		/// The default universe is the literal text "none" rather than an id.
		/// </summary>
		public const string UP_WEBI_DEFAULT_UNIVERSE_DEFAULT = "none";
		
		public const string UP_CLIENT_SESSION_END_MODE		 = "clientsessionendmode";

		/// <summary>
		/// Holds ten keys: the eight DOCUMENT_WI keys plus the busobjReport and FullClient view
		/// modes. Other preference keys, such as "view", "dpi" or "vwm", are not in it.
		/// </summary>
		public static readonly string[] UP_USER_PROFILE_STRINGS		 = { UP_WEBI_VIEWMODE, UP_WEBI_STARTNEWDRILL, UP_WEBI_PROMPTDRILL, UP_WEBI_DRILLSYNC,
			UP_WEBI_DRILLBAR, UP_WEBI_USER_CONTENT_LOCALE, UP_WEBI_USE_UCL, UP_WEBI_SAVE_AS_XLS_OPTIMIZED, UP_BUSOBJREPORT_VIEWMODE, UP_FULLCLIENT_VIEWMODE};

		public const string DESKTOP_SETTINGS				 = "desktopsettings";
		public const string SESSION_CONFIG                   = "ConfigInfo";
		public const string SESSION_WEBINTELLIGENCEOBJ		 = "WebIntelligenceObj";
		public const string SESSION_STYLESHEET               = "InfoViewStyleSheet";
		public const string DEFAULT_STYLESHEET               = "default.css";
		public const string COOKIE_PREFS					 = "ePortfolio_prefs";
		public const string COOKIE_OTHER_PREFS				 = "ePortfolio_otherPrefs";
		public const string COOKIE_DFLT_PATH				 = "/";
		public const string APP_ERROR_MSG                    = "appErrorMsg";
		public const string APP_STACK_TRACE					 = "appStackTrace";
		public const int    OBJ_THRESHOLD		                 = 100;
		public const string COOKIE_SMSESSION                 = "SMSESSION";
		public const string CRYSTALREPORTVIEWERSDIR			 = "/crystalreportviewers115";
		public const string SESSION_WCATOKEN                 = "SESSION_WCATOKEN";
        public const string SESSION_ES                       = "application_es";
        public const int TOKEN_VALID_MINUTES                 = 480; // 8 hrs * 60 mins
        /// <summary>
        /// This has the same text as SESSION_ENTERPRISESESSION_WEBI further down, so both names
        /// address one session entry.
        /// </summary>
        public const string CE_ENTERPRISESESSION             = "CE_ENTERPRISESESSION";
        public const string SESSION_CDZ_INFOSTORE            = "cdzInfoStore";
        public const string SESSION_CDZENGINE                = "ReportEngines";
		public const string COOKIE_SYSTEM_NAME               = "InfoViewSystemName";
		public const string COOKIE_USER_NAME                 = "InfoViewUserName";
		public const string COOKIE_AUTH                      = "InfoViewAuth";
		public const string CONFIG_CMSDEFAULT                = "cmsDefault";
		public const string CONFIG_SMAUTHTYPE                = "siteminderAuthentication";
		public const int MAX_TITLE_LENGTH					 = 255;
		public const int MAX_DESCRIPTION_LENGTH				 = 1024;
		public const int MAX_KEYWORDS_LENGTH				 = 255;
		public const string PARAM_MY_DASHBOARD				 = "myDashboard";

		// The name used be the CMS for a folder at the root level.
		public const string FOLDER_NAME						 = "/";
		/// <summary>
		/// The home folder id "0" has the same text as UP_INITIAL_VIEW_HOME, but it is a separate
		/// literal and will not follow changes to that constant.
		/// </summary>
		public const string HOME_FOLDER						 = "0";
		/// <summary>
		/// A composite format with four slots. For example, string.Format with 23, true, false,
		/// false yields
		/// listing.aspx?listingparentid=23&amp;showCheckboxes=True&amp;showNavBar=False&amp;showDefaultActionOnly=False,
		/// because bool formats as True/False. Arguments are inserted without URL encoding.
		/// </summary>
		public const string FOLDER_LISTING_URL				 = "listing.aspx?listingparentid={0}&showCheckboxes={1}&showNavBar={2}&showDefaultActionOnly={3}";

		// Infostore properties
		public const string C_SI_CAN_CREATE_NEWUSERS		 = "SI_CAN_CREATE_NEWUSERS";
		public const string C_SI_CAN_SCHEDULE_TO_DEST		 = "SI_CAN_SCHEDULE_TO_DEST";
		public const string C_SI_CAN_PRINT_REPORTS			 = "SI_CAN_PRINT_REPORTS";
		public const string C_SI_TEST_MODE					 = "SI_TEST_MODE";
		public const string C_SI_SHORTNAME					 = "SI_SHORTNAME";

		// InfoObject Kinds
		public const string KIND_BUSOBJREPORT				 = "busobjReport";
        public const string KIND_EVENT                       = "Event";
		public const string KIND_FULLCLIENT					 = "FullClient";
		public const string KIND_OBJPACKAGE                  = "ObjectPackage";
        public const string KIND_PROFILE                     = "Profile";
		public const string KIND_REPORT                      = "CrystalReport";
		public const string KIND_USER                        = "User";
		public const string KIND_USERGROUP                   = "UserGroup";
		public const string KIND_WEBI                        = "Webi";
		public const string KIND_FAVORITES                   = "FavoritesFolder";
		public const string KIND_INBOX                       = "Inbox";
		public const string KIND_PERSONAL_CAT                = "PersonalCategory";

		// InfoObject Interfaces
		public const String INTERFACE_WEBI                   = "ISWebi";
		public const String INTERFACE_BUSOBJREPORT           = "ISbusobjReport";
		public const String INTERFACE_FULLCLIENT             = "ISFullClient";

		// InfoObject ProgIDs for the Progid filter
		// If u add a new progid, please update EXT_MAP_STR also.
		public const string PROGID_REPORT                    = "CrystalEnterprise.Report";
		public const string PROGID_EXCEL                     = "CrystalEnterprise.Excel";
		public const string PROGID_PDF                       = "CrystalEnterprise.Pdf";
		public const string PROGID_WORD                      = "CrystalEnterprise.Word";
		public const string PROGID_TXT                       = "CrystalEnterprise.Txt";
		public const string PROGID_RTF                       = "CrystalEnterprise.Rtf";
		public const string PROGID_PPT                       = "CrystalEnterprise.Powerpoint";
		public const string PROGID_PROGRAM                   = "CrystalEnterprise.Program";
		public const string PROGID_WEBI                      = "CrystalEnterprise.Webi";
		public const string PROGID_FAVFOLDER                 = "CrystalEnterprise.FavoritesFolder";
		public const string PROGID_FOLDER                    = "CrystalEnterprise.Folder";
		public const string PROGID_INBOX                     = "CrystalEnterprise.Inbox";
		public const string PROGID_ANALYSIS                  = "CrystalEnterprise.Analysis";
		public const string PROGID_HYPERLINK                 = "CrystalEnterprise.Hyperlink";
		public const string PROGID_OBJPACKAGE                = "CrystalEnterprise.ObjectPackage";
		public const string PROGID_USER                      = "CrystalEnterprise.User";
		public const string PROGID_SHORTCUT                  = "CrystalEnterprise.Shortcut";
		public const string PROGID_MYINFOVIEW                = "CrystalEnterprise.MyInfoView";
		public const string PROGID_PERCATEGORY               = "CrystalEnterprise.PersonalCategory";
		public const string PROGID_CATEGORY                  = "CrystalEnterprise.Category";
		public const string PROGID_FTP_DEST                  = "CrystalEnterprise.Ftp";
		public const string PROGID_SMTP_DEST                 = "CrystalEnterprise.Smtp";
		public const string PROGID_MANAGED_DEST              = "CrystalEnterprise.Managed";
		public const string PROGID_DISKUNMANAGED_DEST        = "CrystalEnterprise.DiskUnmanaged";
		public const string PROGID_UNIVERSE                  = "CrystalEnterprise.Universe";
		public const string PROGID_SERVERGROUP               = "CrystalEnterprise.ServerGroup";
		
		/// <summary>
		/// This keeps the lower-case b of KIND_BUSOBJREPORT, so case-sensitive matching must use
		/// this exact spelling.
		/// </summary>
		public const string PROGID_BUSOBJREPORT              = "CrystalEnterprise.busobjReport";
		public const string PROGID_PUBLICATION               = "CrystalEnterprise.Publication";
		public const string PROGID_FULLCLIENT               = "CrystalEnterprise.FullClient";

        public const string PROGID_DESTINATION = "CrystalEnterprise.Destination";
        
		/// <summary>
		/// Six property names. SI_EMAIL_ADDRESS is a const declared later in the class, which C#
		/// permits because constant values do not depend on declaration order.
		/// </summary>
		public static string [] SUPPORTED_PLACEHOLDERS		 = {"SI_NAME", "SI_ID", "SI_OWNER", "SI_STARTTIME", SI_EMAIL_ADDRESS, "SI_USERFULLNAME" };

		//Entitlment Security Ids
		public const int SECID_COPY                        = 61;
		public const int SECID_DELETE_INSTANCE_RIGHT	   = 38;
		public const int SECID_EDIT                        = 6;
		public const int SECID_RESCHEDULE_RIGHT			   = 75;
		public const int SECID_SCHEDULE_RIGHT              = 21;
		/// <summary>
		/// Each owner right equals the matching plain right plus 536870912, which is bit 29 set. So
		/// 536870912 + 38 = 536870950 (delete instance), + 6 = 536870918 (edit) and + 75 =
		/// 536870987 (reschedule).
		/// </summary>
		public const int SECID_OWNER_DELETE_INSTANCE_RIGHT = 536870950;
		public const int SECID_OWNER_EDIT_RIGHT            = 536870918;
		public const int SECID_OWNER_RESCHEDULE_RIGHT	   = 536870987;

		//Folder IDs
		public const int ID_ROOT_FOLDER					   = 23;
		public const int ID_CORPORATE_CATEGORIES		   = 45;
		public const int ID_PERSONAL_CATEGORIES			   = 47;
		public const int ID_USER_FOLDERS				   = 18;
		public const int ID_INBOX_FOLDERS				   = 48;
		public const int ID_UNIVERSE_ROOT_FOLDER		   = 95;

		// Product IDs
		public const string SI_PRODUCT_ID				   = "SI_PRODUCT_ID";
		public const int PRODUCT_ID_CRSERVER			   = 48150;
		public const int PRODUCT_ID_CASSINI				   = 62434;

		// SQL Query constants
		public const string QUERY_TEMPLATE					= "SELECT {0} FROM CI_INFOOBJECTS WHERE {1}";
		public const string QUERY_SYS_TEMPLATE				= "SELECT {0} FROM CI_SYSTEMOBJECTS WHERE {1}";
		/// <summary>
		/// Twelve property names joined at compile time. Each piece ends with ", " except the last,
		/// so the result has one separator between names and none trailing.
		/// </summary>
		public const string QUERY_LISTING_PROP				= "SI_ID, SI_NAME, SI_PARENTID, SI_DESCRIPTION, " + 
			"SI_UPDATE_TS, SI_OWNER, SI_PROGID, SI_ALIAS_TARGETID, " + 
			"SI_LAST_SUCCESSFUL_INSTANCE_ID, SI_CHILDREN, SI_PROCESSINFO, SI_COMPONENT";
		public const string SI_EMAIL_ADDRESS               = "SI_EMAIL_ADDRESS";	
		/// <summary>
		/// Action codes 1, 2 and 3 for delete, pause and resume.
		/// </summary>
		public const int  ACTION_DELETE                    = 1;
		public const int  ACTION_PAUSE                     = 2;
		public const int  ACTION_RESUME                    = 3;

		//Licensing properties
		public const string LICENSING_PRO                  = "SI_PRO_KEYCODE_PRESENT";
		public const string LICENSING_INTERACTIVE_REPORT   = "SI_ENABLE_INTERACTIVE_REPORTING";
		public const string LICENSING_PORTAL               = "SI_ENABLE_PORTAL";
		public const string LICENSING_SCHEDULE             = "SI_ENABLE_SCHEDULE";
		public const string LICENSING_DASHBOARD_MANAGER    = "SI_ENABLE_DASHBOARD_MANAGER";
		public const string LICENSING_PUBLICATIONS         = "SI_ENABLE_BCAP";
		public const string LICENSING_MYINFOVIEW           = "SI_ENABLE_MYINFOVIEW_DASHBOARD";
		public const string APP_ACTION_VIEW                = "View";
		public const string APP_ACTION_VIEW_LAST_INSTANCE  = "ViewLastInstance";
		public const string APP_ACTION_SCHEDULE            = "Schedule";
		public const string APP_ACTION_HISTORY             = "History";
		public const string APP_ACTION_PROPERTIES          = "Properties";
		public const string APP_ACTION_MODIFY              = "Modify";

		/// <summary>
		/// A flat list of ten pairs, 20 entries, with a ProgID at each even index and its extension
		/// at the next odd one; for example, index 4 is the PDF ProgID and index 5 is "pdf".
		/// Program and Txt both map to "txt". Adding an entry without its partner shifts every
		/// later pair.
		/// </summary>
		public static string [] EXT_MAP_STR                = {PROGID_REPORT, "rpt", PROGID_EXCEL, "xls", PROGID_PDF, "pdf", PROGID_WORD, "doc", PROGID_TXT, "txt", PROGID_RTF, "rtf", PROGID_PPT, "ppt", PROGID_PROGRAM, "txt", PROGID_FULLCLIENT, "ref", PROGID_OBJPACKAGE, ""} ;
		/// <summary>
		/// These are static fields, not const, so callers read them at run time. The assembly name
		/// and the namespace hold the same text.
		/// </summary>
		public static string RM_GENERAL                    = "ReportResources";
		public static string RM_ASSEMBLYNAME               = "BusinessObjects.Enterprise.CrystalReports";
		public static string RM_NAMESPACE                  = "BusinessObjects.Enterprise.CrystalReports";

		// Language Constants		
		public const string CHINESE							= "zh";	// ISO 639
		public const string CHINESE_CHINA					= "zh-CN"; // ISO 639-ISO 3166-1
		public const string CHINESE_MACAU					= "zh-MO"; // ISO 639-ISO 3166-1
		public const string CHINESE_HONGKONG				= "zh-HK"; // ISO 639-ISO 3166-1
		public const string CHINESE_SIMPLIFIED				= "zh-CHS"; // ISO 639-ISO 15924 
		public const string CHINESE_TRADITIONAL				= "zh-CHT"; // ISO 639-ISO 15924
		/// <summary>
		/// Underscore forms and the short chs/cht codes are alternative spellings of the same
		/// languages as the hyphenated ISO forms above, so a lookup may need to accept more than
		/// one.
		/// </summary>
		public const string CHINESE_ZH_CN					= "zh_CN"; // Language_Country
		public const string CHINESE_ZH_TW					= "zh_TW"; // Language_Country
		public const string CHINESE_CHS						= "chs"; // SIMPLIFIED
		public const string CHINESE_CHT						= "cht"; // TRADITIONAL
		public const string ENGLISH							= "en";	// ISO 639
		public const string ENGLISH_US						= "en-US"; // ISO 639-ISO 3166-1
		public const string SPANISH_SPAIN					= "es-ES"; // ISO 639-ISO 3166-1
		/// <summary>
		/// Case varies: es-us and ru-md are all lower case while en-US and ru-RU capitalise the
		/// region. A case-sensitive comparison of "es-US" with SPANISH_US therefore fails.
		/// </summary>
		public const string SPANISH_US						= "es-us"; // ISO 639-ISO 3166-1
		public const string RUSSIAN_MOLDOVA					= "ru-md";	// ISO 639-ISO 3166-1
		public const string RUSSIAN_RUSSIA					= "ru-RU"; // ISO 639-ISO 3166-1

		// IVS constants
		public const string IVS_ENT_SESSION_VAR_PARAM			= "ivsEntSessionVar";
		public const string IVS_ENT_SESSION_VAR_COOKIE			= "ivsEntSessionVar";
		public const string IVS_LOGONTOKEN_PARAM				= "ivsLogonToken";
		public const string IVS_EXITPAGE_PARAM					= "ivsExitPage";
		public const string IVS_EXITPAGE_COOKIE					= "ivsExitPage";
		public const string IVS_ACTION							= "ivsAction";
		/// <summary>
		/// ivsAction takes one of three values: error, done or logon. ivsMsg is a separate key, not
		/// an action value.
		/// </summary>
		public const string IVS_ACTION_ERROR					= "error";
		public const string IVS_MSG								= "ivsMsg";
		public const string IVS_ACTION_DONE						= "done";
		public const string IVS_ACTION_LOGON					= "logon";


		/// <summary>
		/// Five keys: two literal ePortfolio names plus the constants "cbr", "list" and "dv3"
		/// defined above. Those three still exist as constants, so removing them from the class
		/// would break this array.
		/// </summary>
		public static readonly string[] UP_DEPRECATED_PREFS		= { "ePortfolio_expo", "ePortfolio_csn",
			UP_TOP_LEVEL_FOLDERS, UP_LIST_VIEW, UP_THUMBNAIL };
		/// <summary>
		/// The full-client session key is "SESSION", while the Webi one repeats
		/// CE_ENTERPRISESESSION.
		/// </summary>
		public const string SESSION_ENTERPRISESESSION_FC		= "SESSION";
		public const string SESSION_ENTERPRISESESSION_WEBI		= "CE_ENTERPRISESESSION";
		public const string USING_SERIALIZED_SESSION			= "USING_SERIALIZED_SESSION";

		public const string SAVE_FORM_PROPERTIES				= "saveformproperties";

		public const string ENCYCLOPEDIA_SESSION				= "SESSION_HANDLER_SESSION_ID";

		public const string DOC_IDs				                = "docIds";
		public const string SELECTED_ID                         = "selectedId";
	}
}
