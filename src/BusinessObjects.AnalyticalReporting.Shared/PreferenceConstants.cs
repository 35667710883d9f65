/*
 * Defines preference key names for the user profile, each followed by the string values it may
 * take and a _DEFAULT field that aliases one of those values. Callers read the key, compare the
 * stored string with the value fields, and fall back to the default when nothing is stored.
 * USER_PROFILE_STRINGS gathers the keys into one array. All fields are plain static, not const or
 * readonly, so they can be reassigned at run time.
 */
using System;
namespace BusinessObjects.AnalyticalReporting.Shared
{
    /// <summary>
    /// Summary description for PreferenceConstants.
    /// </summary>
    public class PreferenceConstants
    {
        public static String WEBI_VIEWMODE = "DOCUMENT_WIViewTechno";
        public static String WEBI_VIEWMODE_HTML = "H";
        public static String WEBI_VIEWMODE_INTERACTIVE = "I";
        public static String WEBI_VIEWMODE_PDF = "P";
        public static String WEBI_VIEWMODE_RICHCLIENT = "R";
        /// <summary>
        /// Static initializers run top to bottom, so this line must stay below WEBI_VIEWMODE_HTML
        /// or it would copy null; it copies the value once, so later reassigning the HTML field
        /// leaves this default unchanged.
        /// </summary>
        public static String WEBI_VIEWMODE_DEFAULT = WEBI_VIEWMODE_HTML;

        public static String WEBI_REPORTPANEL = "DOCUMENT_WICreateTechno";
        /// <summary>
        /// The letter "I" means query HTML here but interactive under WEBI_VIEWMODE, so a stored
        /// value only has meaning together with its key.
        /// </summary>
        public static String WEBI_REPORTPANEL_QUERYHTML = "I";
        public static String WEBI_REPORTPANEL_JAVA = "J";
        public static String WEBI_REPORTPANEL_HTML = "H";
        public static String WEBI_REPORTPANEL_RICHCLIENT = "R";
        public static String WEBI_REPORTPANEL_DEFAULT = WEBI_REPORTPANEL_JAVA;

        public static String WEBI_STARTNEWDRILL = "DOCUMENT_WIStartNewDrill";
        public static String WEBI_STARTNEWDRILL_EXISTING = "existing";
        public static String WEBI_STARTNEWDRILL_DUPLICATE = "duplicate";
        public static String WEBI_STARTNEWDRILL_DEFAULT = WEBI_STARTNEWDRILL_EXISTING;

        /// <summary>
        /// Prompt drill, drill sync, drill bar and XLS saving use the Y/N pair, while UCL usage
        /// uses the true/false pair.
        /// </summary>
        public static String WEBI_YES = "Y";
        public static String WEBI_NO = "N";
        public static String WEBI_TRUE = "true";
        public static String WEBI_FALSE = "false";

        public static String WEBI_PROMPTDRILL = "DOCUMENT_WIPromptDrillOutScope";
        public static String WEBI_PROMPTDRILL_DEFAULT = WEBI_NO;

        public static String WEBI_DRILLSYNC = "DOCUMENT_WISyncDrillBlocks";
        public static String WEBI_DRILLSYNC_DEFAULT = WEBI_NO;

        public static String WEBI_DRILLBAR = "DOCUMENT_WIDrillBar";
        public static String WEBI_DRILLBAR_DEFAULT = WEBI_YES;

        public static String WEBI_USER_CONTENT_LOCALE = "DOCUMENT_WIUserContentLocale";
        public static String WEBI_USER_CONTENT_LOCALE_DEFAULT = "1024";

        public static String WEBI_USE_UCL = "DOCUMENT_WIUCLUsage";
        public static String WEBI_USE_UCL_DEFAULT = WEBI_TRUE;
        
        public static String WEBI_SAVE_AS_XLS_OPTIMIZED = "DOCUMENT_WISaveAsXLSOptimized";
        public static String WEBI_SAVE_AS_XLS_OPTIMIZED_DEFAULT = WEBI_YES;
        
		public static String WEBI_DEFAULT_UNIVERSE = "defaultuniv";
		public static String WEBI_DEFAULT_UNIVERSE_DEFAULT = "none";

		public static String DI_VIEWMODE = "DOCUMENT_DIViewTechno";
		public static String DI_VIEWMODE_HTML = "H";
		public static String DI_VIEWMODE_PDF = "P";
		public static String DI_VIEWMODE_BUSOBJ = "B";
		public static String DI_VIEWMODE_DEFAULT = DI_VIEWMODE_HTML;

        /// <summary>
        /// Built once at type initialization from the key fields above, so reassigning a key field
        /// later does not change the array; WEBI_DEFAULT_UNIVERSE is not among its ten entries.
        /// </summary>
        public static String[] USER_PROFILE_STRINGS
            = new String[]{WEBI_VIEWMODE,
                           WEBI_REPORTPANEL,
                           WEBI_STARTNEWDRILL,
                           WEBI_PROMPTDRILL,
                           WEBI_DRILLSYNC,
                           WEBI_DRILLBAR,
                           WEBI_USER_CONTENT_LOCALE,
                           WEBI_USE_UCL,
                           WEBI_SAVE_AS_XLS_OPTIMIZED,
						   DI_VIEWMODE};
    }
}
