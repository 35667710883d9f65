using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Specialized;
using System.Configuration;
using System.Globalization;
using System.Resources;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.SessionState;
using BusinessObjects.Enterprise.WebUtil;
using BusinessObjects.Enterprise.WebUtil.clientaction;
using BusinessObjects.ReportEngine;
using BusinessObjects.Components.Explorer.Model.Sdk;
using CrystalDecisions.Enterprise;
using CrystalDecisions.Enterprise.Desktop;
using BusinessObjects.Enterprise.Sdk.Plugin.Desktop.Infoview;
using CeKind = CrystalDecisions.Enterprise.InfoStore.CeKind;


namespace BusinessObjects.AnalyticalReporting.Shared
{
    /// <summary>
    /// Constains the implementation of helper methods.
    /// </summary>
	public class Utility
	{
		protected internal const string CHS = "zh-chs";
		protected internal const string CHT = "zh-cht";
		protected internal const string EN = "en";
		protected internal const string ZH = "zh";
		protected internal const string ZH_CN = "zh_CN";
		protected internal const string ZH_HK = "zh_HK";
		protected internal const string ZH_MO = "zh_MO";
		protected internal const string ZH_MY = "zh_MY";
		protected internal const string ZH_TW = "zh_TW";
		/// <summary>
		/// Values for getSupportedLanguage's languageFormat. Any other value is treated like
		/// LANGUAGES_DEFAULT_FORMAT.
		/// </summary>
		public const int LANGUAGES_DEFAULT_FORMAT = 0;
		public const int LANGUAGES_DHTMLLIB_FORMAT = 1;
		public const int LANGUAGES_HELP_FORMAT = 2;

		/// <summary>
		/// This constant represents the value provided to the info store query.
		/// </summary>
		public static string TEMPOBJ_PROPS;

		/// <summary>
		/// Infostore query for webi properties
		/// </summary>
		public static string WEBI_PROPS;
        
		/// <summary>
		/// Infostore query for desktop-intelligence properties
		/// </summary>
		public static string DESKI_PROPS;

		/// <summary>
		/// Infostore query for user properties
		/// </summary>
		public static string USER_PROPS; 

		/// <summary>
		/// Session variable to hold the Enterprise/CMS session
		/// </summary>
		public static string SESSION_ENTERPRISESESSION;		

		/// <summary>
		/// Session variable to hold the url from which the Infoviewapp application has been navigated
		/// </summary> 
		public static string SESSION_VIEWURL;
		/// <summary> The HttpSession object that stores the translation artifacts </summary>
		public static string IV_ENTRY_STORE;
		/// <summary>
		/// Request attribute to retrieve report engines
		/// </summary>
		public static string REPORT_ENGINES;
		
		public static string SESSION_PREFIX;

		/// <summary>
		/// sortOrder
		/// </summary>
		public static string sortOrder;

		/// <summary>
		/// sortProp
		/// </summary>
		public static string sortProp;

		/// <summary>
		/// List of universes
		/// </summary>
		public static UniverseItem[] unvlist;

		/// <summary>
		/// An array of supported locale platen can run in.
		/// </summary>		
		protected internal static readonly string[] SUPPORTED_LANGUAGES = 
		{
			EN,
			"de",
			"es",
			"fr",
			"it",
			"ja",
			"ko",
			"nl",
			ZH,
			ZH_CN,
			ZH_HK,
			ZH_MO,
			ZH_MY,
			ZH_TW,
			"sv",
			"pt",
			"is",
			"ru",
			"pl",
			"th",
			"nb",
			"da",
			"cs", 
			"fi"
		};

		/// <summary>
		/// id for the java applet to  be embedded.
		/// </summary>
		public static string APPLET_PARAMS;
		
		/// <summary> The servlet context name for the token store </summary>
		public static string S_TOKEN_STORE;
		
		public static string PLUGIN_PATH;

		public static string APPLET_VER; 

		public static string JRE_PLUGIN_PATH;

		public static string JRE_PLUGIN_VERSION;

		public static string JRE_PLUGIN_MIMETYPE;

		/// <summary>
		/// The ResourceManager instance for the action resources
		/// </summary>
		private static ResourceManager resourceManager;

		public static string AR_RESOURCE_FILENAME = "res.ARResources";

		/// <summary>
		/// Names of the repository properties that the destination actions read and write
		/// </summary>
		public const string SI_DEFAULT_DESTINATION_PLUGIN_FORMATS = "SI_DEFAULT_DESTINATION_PLUGIN_FORMATS";

		public const string SI_LOC_NAMES = "SI_LOC_NAMES";

		public const string SI_LOC_ORIGINAL_LOCALE = "SI_LOC_ORIGINAL_LOCALE";

		public const string SI_COMPONENT = "SI_COMPONENT";

		public const string SI_UPDATE_TS = "SI_UPDATE_TS";

		public const string SI_FORMAT_INFO = "SI_FORMAT_INFO";

		public const string SI_FORMAT = "SI_FORMAT";

		public const string SI_DESTINATIONS = "SI_DESTINATIONS";

		public const string SI_DEST_SCHEDULEOPTIONS = "SI_DEST_SCHEDULEOPTIONS";

		public const string SI_OUTPUT_FILES = "SI_OUTPUT_FILES";

		/// <summary>
		/// Static field initializers, AR_RESOURCE_FILENAME included, run before this body, so the
		/// file name is already set when the ResourceManager below is built. Resources are looked
		/// up in this assembly, not in the calling web application.
		/// </summary>
		static Utility()
		{
			TEMPOBJ_PROPS = " SI_NAME, SI_CUID, SI_ID, SI_ACTION_SEQUENCE_PARAMETERS, SI_CUID2DELTA_MAP, SI_WEB_REQUEST_PARAMETERS, SI_DELTA_METAINFO ";

			WEBI_PROPS = "SI_ID, SI_CUID, SI_NAME, SI_AUTOSAVE_ORIGINAL_DOCID, SI_SCHEDULEINFO, SI_PROCESSINFO, SI_COMPONENT, SI_PARENTID, SI_INSTANCE, SI_LAST_SUCCESSFUL_INSTANCE_ID, SI_SCHEDULE_STATUS, SI_OWNERID, SI_PROGID, SI_KIND, SI_UPDATE_TS, SI_DELTA_METAINFO,  SI_LOC_NAMES, SI_LOC_ORIGINAL_LOCALE";

			DESKI_PROPS = "SI_ID, SI_CUID, SI_NAME, SI_SCHEDULEINFO, SI_PROCESSINFO, SI_COMPONENT, SI_PARENTID, SI_INSTANCE, SI_LAST_SUCCESSFUL_INSTANCE_ID, SI_SCHEDULE_STATUS, SI_OWNERID, SI_PROGID, SI_KIND, SI_UPDATE_TS, SI_FILES, SI_LOC_NAMES, SI_LOC_ORIGINAL_LOCALE";

			USER_PROPS = " STATIC ";

			SESSION_ENTERPRISESESSION = "CE_ENTERPRISESESSION";
			SESSION_VIEWURL = "viewUrl";
			IV_ENTRY_STORE = "widtoken";	

			REPORT_ENGINES = "ReportEngines";	

			SESSION_PREFIX = "CDZ";   

			JRE_PLUGIN_PATH = "webi.javaPluginPath";
			JRE_PLUGIN_VERSION = "webi.javaPluginVersion";
			JRE_PLUGIN_MIMETYPE = "webi.javaPluginMimeType";

			//-------------------
			//Start initializing 
			//-------------------
			APPLET_PARAMS = "appletparams";			
			S_TOKEN_STORE	= "sentry";
			PLUGIN_PATH = "viewrpt.javaPluginPath";
			APPLET_VER = "applet.version";  // the version name in the config file

			// Get resource manager; pass in assembly information for shared DLL
			resourceManager = new ResourceManager(AR_RESOURCE_FILENAME, Assembly.GetExecutingAssembly());
		}
		#region Common utility methods.

		/// <summary>
		/// Based on the user's locale, returns the most appropriate locale the IV platen supports for the
		/// calling service. The format of the return locale varies into 3 different format:
		/// 1) Format 0 (LANGUAGES_DEFAULT_FORMAT) is the language ISO code followed by the country ISO code.
		/// 2) Format 1 (LANGUAGES_DHTMLLIB_FORMAT) is only for dhtmllib javascript resources which does not
		///    not accept zh_MO, zh_HK nad zh_TW and maps to zh_TW only and zh_CN in other cases.
		/// 3) Format 2 (LANGUAGES_HELP_FORMAT) is only for docs help files which does not
		///    not accept zh_MO, zh_HK nad zh_TW and maps them to zh-cht and zh_CN to zh-chs.
		/// </summary>
		public static String getSupportedLanguage( CultureInfo locale, int languageFormat )
		{           
			//get the two letter iso codes for the language
			String localeString = locale.TwoLetterISOLanguageName;

			//assign a default locale for supported  languages
			String supportedLocaleString = EN;

			//compare and assign supported locale string to the matching supported locale
			if ( ZH.Equals(localeString) )
			{
				// Chinese needs the region to pick a script, so a zh-TW culture gives "zh_TW".
				// RegionInfo throws for a neutral culture, so a specific culture has to be passed
				// here.
				localeString = localeString + "_" + ( new RegionInfo( locale.LCID ) ).TwoLetterISORegionName;
				// Set before the lookup so that a Chinese region missing from the list, such as
				// zh_SG, still ends up as "zh" rather than "en".
				supportedLocaleString = ZH;
			}

			//search for compatible locale in the supported languages array
			for ( int i = 0; i < SUPPORTED_LANGUAGES.Length; i++ ) 
			{
				// The match ignores case, and a hit returns the caller's own spelling, e.g.
				// "zh_TW" or "fr". Anything unmatched keeps the fallback.
				if( SUPPORTED_LANGUAGES[ i ].ToUpper().Equals( localeString.ToUpper() ) )
				{
					supportedLocaleString = localeString;
				}
			}

			switch( languageFormat )
			{
				case LANGUAGES_DHTMLLIB_FORMAT:
					// Bare "zh", "zh_CN", "zh_MY" and any other zh value become zh_CN here. Only
					// HK, MO and TW map to zh_TW.
					if( supportedLocaleString.StartsWith( ZH ) )
					{
						//DhtmlLib js files do not recognized zh_MO, zh_HK and zh_TW so make it zh_TW
						if( ZH_HK.ToUpper().Equals( supportedLocaleString.ToUpper() ) || 
							ZH_MO.ToUpper().Equals( supportedLocaleString.ToUpper() ) ||
							ZH_TW.ToUpper().Equals( supportedLocaleString.ToUpper() ) )
						{
							supportedLocaleString = ZH_TW;
						}
						else
						{
							supportedLocaleString = ZH_CN;
						}
					}
					break;
				case LANGUAGES_HELP_FORMAT:
					// Same split as above, but into zh-cht for HK, MO and TW and zh-chs for
					// everything else starting with zh.
					if( supportedLocaleString.StartsWith( ZH ) )
					{
						//Help files do not recognize zh_MO, zh_HK and zh_TW so make it zh-cht
						if( ZH_HK.ToUpper().Equals( supportedLocaleString.ToUpper() ) || 
							ZH_MO.ToUpper().Equals( supportedLocaleString.ToUpper() ) ||
							ZH_TW.ToUpper().Equals( supportedLocaleString.ToUpper() ) )
						{
							supportedLocaleString = CHT;
						}
						else
						{
							supportedLocaleString = CHS;
						}
					}
					break;
				case LANGUAGES_DEFAULT_FORMAT:
				default:
					//do nothing, proceed with the normal language processing
					break;
			}
			return supportedLocaleString;
		}

		/// <summary>
		/// Parse C# style escape sequences into unescaped strings.
		/// This is the opposite function of System.Web.HttpUtility.JavaScriptStringEncode()
		/// </summary>
		public static String StringFromCSharpLiteral(String source)
		{
			// Null and empty input are returned unchanged. An unknown escape, or a backslash at
			// the very end, throws ArgumentException.
			if (source != null && source != String.Empty)
			{
				StringBuilder sb = new StringBuilder(source.Length);

				for (int i = 0; i < source.Length; i++)
				{
					char c = source[i];
					if (c == '\\')
					{
						i++;
						if (i >= source.Length)
							throw new ArgumentException("Missing escape sequence");
						switch (source[i])
						{
							// single quote '\''
							case '\'':
								c = '\'';
								break;
							// double quote '\"'
							case '"':
								c = '"';
								break;
							// Backslash '\\'
							case '\\':
								c = '\\';
								break;
							// Null '\0'
							case '0':
								c = '\0';
								break;
							// Alert '\a'
							case 'a':
								c = (char)7;
								break;
							// Backspace '\b'
							case 'b':
								c = (char)8;
								break;
							// Space ' ' - NOTE: non-standard.  I added as a convenience when encoding xml attribute values
							case ' ':
								c = ' ';
								break;
							// Form feed '\f'
							case 'f':
								c = (char)12;
								break;
							// New line '\n'
							case 'n':
								c = (char)10;
								break;
							// Carriage return '\r'
							case 'r':
								c = (char)13;
								break;
							// Tab '\t'
							case 't':
								c = (char)9;
								break;
							// Vertical tab '\v'
							case 'v':
								c = (char)11;
								break;
							// Hex value xXX - variable length up to 4 digits
							case 'x':
								// \x takes one to four hex digits and stops at the first non-hex
								// character. "\x41" gives 'A', and "\x41Bz" gives U+041B followed
								// by 'z'. With no hex digit after \x, int.Parse gets an empty
								// string and throws FormatException, not ArgumentException.
								StringBuilder hex = new StringBuilder(10);
								i++;
								if (i >= source.Length)
									throw new ArgumentException("Missing escape sequence");
								c = source[i];
								if (Char.IsDigit(c) || (c >= 'a' && c <= 'f') || (c >= 'A' && c <= 'F'))
								{
									hex.Append(c);
									i++;
									if (i < source.Length)
									{
										c = source[i];
										if (Char.IsDigit(c) || (c >= 'a' && c <= 'f') || (c >= 'A' && c <= 'F'))
										{
											hex.Append(c);
											i++;
											if (i < source.Length)
											{
												c = source[i];
												if (Char.IsDigit(c) || (c >= 'a' && c <= 'f') || (c >= 'A' && c <= 'F'))
												{
													hex.Append(c);
													i++;
													if (i < source.Length)
													{
														c = source[i];
														if (Char.IsDigit(c) || (c >= 'a' && c <= 'f') || (c >= 'A' && c <= 'F'))
														{
															hex.Append(c);
															i++;
														}
													}
												}
											}
										}
									}
								}
								// i now points at the first character after the digits. The
								// decrement below lets the outer loop's increment land on it.
								c = (char)int.Parse(hex.ToString(), NumberStyles.HexNumber);
								// decrement inner loop since it'll get incremented again in the main/outer loop
								i--;
								break;
							// Unicode escape sequence
							case 'u':
								i++;
								if ((i + 3) >= source.Length)
									throw new ArgumentException("Unrecognized escape sequence");
								unchecked
								{
									try
									{
										// Parse failures are turned into ArgumentException by the
										// catch. Four hex digits cannot exceed U+FFFF, so the cast
										// to char loses nothing.
										uint unicode = uint.Parse(source.Substring(i, 4), NumberStyles.HexNumber);
										c = (char)unicode;
										// Leaves i on the last digit; the outer loop steps past
										// it.
										i = i + 3;
									}
									catch (SystemException)
									{
										throw new ArgumentException("Unrecognized escape sequence");
									}
								}
								break;
							// Long unicode escape sequence \UXXXXXXXX
							case 'U':
								i++;
								if ((i + 7) >= source.Length)
									throw new ArgumentException("Unrecognized escape sequence");
								unchecked
								{
									try
									{
										uint unicode = uint.Parse(source.Substring(i, 8), NumberStyles.HexNumber);
										// A char holds values only up to U+FFFF, so larger \U code
										// points are refused rather than truncated by the cast.
										// This ArgumentException is a SystemException and is
										// rethrown by the catch with the same message.
										if (unicode > 65535)
											throw new ArgumentException("Unrecognized escape sequence");
										c = (char)unicode;
										i = i + 7;
									}
									catch (SystemException)
									{
										throw new ArgumentException("Unrecognized escape sequence");
									}
								}
								break;
							default:
								throw (new ArgumentException("Unrecognized escape sequence"));
						}
					}
					sb.Append(c);
				}
				return sb.ToString();
			}
			return source;
		}


        /// <summary>
        ///  Creates  the bag to store a Report viewer's preferences on a user object
        /// </summary>
        /// <param name="user">The user object.</param>
        /// <param name="infoStore">The infoStore for creating the property collection.</param>
        public static void createClientPropertyBag( User user, InfoStore infoStore )
		{
            // A User is an InfoObject, so its property bags are read through the base type.
            InfoObject iObj = user;

            Property prop = null;

            // Any failure ends the method quietly. Defaults added before the failure stay on the
            // object.
            try
            {
                // A missing SI_DATA throws, and the catch then creates it as an empty bag
                // property.
                try
                {
                    prop = iObj.Properties[ "SI_DATA" ];
                }
                catch( Exception )
                {
                    Properties tempSIDATACollection = infoStore.NewPropertyCollection();
                    prop = iObj.Properties.Add( "SI_DATA",
                                                tempSIDATACollection,
                                                CePropFlags.cePropFlagBag );
                }
                Properties properties = prop.Properties;
                #region Viewer Preferences for Desktop Intelligence / Crystal Reports
                // Each preference is added only when absent, so values the user already has are
                // never overwritten. Changes stay on this object in memory; no save is made here.
                if ( properties[ PreferenceConstants.DI_VIEWMODE ] == null )
                {
                    // In this case,  the property has not be set.  Set a default value
                    properties.Add( PreferenceConstants.DI_VIEWMODE,
                                    PreferenceConstants.DI_VIEWMODE_DEFAULT,
                                    CePropFlags.cePropFlagNone );

                } // if
                #endregion
                #region Viewer Preferences for Webintelligence
                if ( properties[ PreferenceConstants.WEBI_VIEWMODE ] == null )
                {
                    // In this case,  the property has not be set.  Set a default value
                    properties.Add( PreferenceConstants.WEBI_VIEWMODE,
                                    PreferenceConstants.WEBI_VIEWMODE_DEFAULT,
                                    CePropFlags.cePropFlagNone );

                } // if

                if ( properties[ PreferenceConstants.WEBI_REPORTPANEL ] == null )
                {
                    // In this case,  the property has not be set.  Set a default value
                    properties.Add( PreferenceConstants.WEBI_REPORTPANEL,
                                    PreferenceConstants.WEBI_REPORTPANEL_DEFAULT,
                                    CePropFlags.cePropFlagNone );

                } // if

                if ( properties[ PreferenceConstants.WEBI_STARTNEWDRILL ] == null )
                {
                    // In this case,  the property has not be set.  Set a default value
                    properties.Add( PreferenceConstants.WEBI_STARTNEWDRILL,
                                    PreferenceConstants.WEBI_STARTNEWDRILL_DEFAULT,
                                    CePropFlags.cePropFlagNone );

                } // if

                if ( properties[ PreferenceConstants.WEBI_PROMPTDRILL ] == null )
                {
                    // In this case,  the property has not be set.  Set a default value
                    properties.Add( PreferenceConstants.WEBI_PROMPTDRILL,
                                    PreferenceConstants.WEBI_PROMPTDRILL_DEFAULT,
                                    CePropFlags.cePropFlagNone );

                } // if

                if ( properties[ PreferenceConstants.WEBI_DRILLSYNC ] == null )
                {
                    // In this case,  the property has not be set.  Set a default value
                    properties.Add( PreferenceConstants.WEBI_DRILLSYNC,
                                    PreferenceConstants.WEBI_DRILLSYNC_DEFAULT,
                                    CePropFlags.cePropFlagNone );

                } // if

                if ( properties[ PreferenceConstants.WEBI_DRILLBAR ] == null )
                {
                    // In this case,  the property has not be set.  Set a default value
                    properties.Add( PreferenceConstants.WEBI_DRILLBAR,
                                    PreferenceConstants.WEBI_DRILLBAR_DEFAULT,
                                    CePropFlags.cePropFlagNone );

                } // if

                if ( properties[ PreferenceConstants.WEBI_USER_CONTENT_LOCALE ] == null )
                {
                    // In this case,  the property has not be set.  Set a default value
                    properties.Add( PreferenceConstants.WEBI_USER_CONTENT_LOCALE,
                                    "",
                                    CePropFlags.cePropFlagNone );

                } // if

                if ( properties[ PreferenceConstants.WEBI_USE_UCL ] == null )
                {
                    // In this case,  the property has not be set.  Set a default value
                    properties.Add( PreferenceConstants.WEBI_USE_UCL,
                                    PreferenceConstants.WEBI_USE_UCL_DEFAULT,
                                    CePropFlags.cePropFlagNone );

                } // if

                if ( properties[ PreferenceConstants.WEBI_SAVE_AS_XLS_OPTIMIZED ] == null )
                {
                    // In this case,  the property has not be set.  Set a default value
                    properties.Add( PreferenceConstants.WEBI_SAVE_AS_XLS_OPTIMIZED,
                                    PreferenceConstants.WEBI_SAVE_AS_XLS_OPTIMIZED_DEFAULT,
                                    CePropFlags.cePropFlagNone );

                } // if
                #endregion
                if ( properties[ "desktopsettings" ] == null )
                {
                    // In this case,  the property has not be set.  Set a default value
                    properties.Add( "desktopsettings",
                                    "defaultuniv=none",
                                    CePropFlags.cePropFlagNone );

                } // if
            }
            catch( Exception )
            {
                // Eat it for now...
            } // try/catch
		}

        /// <summary>
        /// Gets the content from the report file and writes to the response object.
        /// </summary>
        /// <param name="request">The servlet request.</param>
        /// <param name="response">The servlet response.</param>
        /// <param name="infoObj">infoObj</param>
        public static void displayContent( HttpRequest request,
                                           HttpResponse response,
                                           InfoObject infoObj )
        {
            // Discards buffered output so that only the headers set below and the file content are
            // sent.
            response.Clear();
            String mimeType = string.Empty;
            String action = "view";
            // The download name is action plus extension, e.g. "view.pdf".
            String extStr = "";

            String progId = infoObj.ProgID;

            // Only these six ProgIDs set a MIME type and extension, and WriteToResponse handles
            // the same six, so a new format must be added in both places. Any other object is sent
            // with an empty content type, the file name "view" and no body.
            if ( "CrystalEnterprise.Pdf".Equals( progId ) )
            {
                CrystalDecisions.Enterprise.Desktop.Pdf pdf = (CrystalDecisions.Enterprise.Desktop.Pdf)infoObj;
                mimeType = pdf.MimeType;
                extStr = ".pdf";
            }
            else if ("CrystalEnterprise.Word".Equals(progId))
            {
                CrystalDecisions.Enterprise.Desktop.Word word = (CrystalDecisions.Enterprise.Desktop.Word)infoObj;
                mimeType = word.MimeType;
                extStr = ".doc";
            }
            else if ("CrystalEnterprise.Rtf".Equals(progId))
            {
                CrystalDecisions.Enterprise.Desktop.Rtf rtf = (CrystalDecisions.Enterprise.Desktop.Rtf)infoObj;
                mimeType = rtf.MimeType;
                extStr = ".rtf";
            }
            else if ("CrystalEnterprise.Excel".Equals(progId))
            {
                CrystalDecisions.Enterprise.Desktop.Excel excel = (CrystalDecisions.Enterprise.Desktop.Excel)infoObj;
                mimeType = excel.MimeType;
                extStr = ".xls";
            }
            else if ("CrystalEnterprise.Txt".Equals(progId))
            {
                CrystalDecisions.Enterprise.Desktop.Txt txt = (CrystalDecisions.Enterprise.Desktop.Txt)infoObj;
                mimeType = txt.MimeType;
                extStr = ".txt";
            }
            else if ("CrystalEnterprise.Powerpoint".Equals(progId))
            {
                CrystalDecisions.Enterprise.Desktop.Powerpoint ppt = (CrystalDecisions.Enterprise.Desktop.Powerpoint)infoObj;
                mimeType = ppt.MimeType;
                extStr = ".ppt";
            }

            // A charset is appended only for plain text: Shift_JIS when the user's locale is
            // Japanese, ISO-8859-1 otherwise.
            if ( mimeType.Equals("text/plain") )
            {
                // if user locale is japanese, force the content to be encoded in shift-jis to
                // prevent IE thinking it's utf-8
                CultureInfo locale = ActionHelper.GetLocale( request,
                                                             ActionHelper.GetEnterpriseSession( request ) );
                
                // Compares the culture name with the text form of CeLocale.JAPANESE, so only that
                // exact name switches the charset.
                if(locale.Name.Equals(CeLocale.JAPANESE.ToString()))
                    mimeType += "; charset=shift_jis";
                else
                    mimeType += "; charset=iso-8859-1";
 
            }
            // Set profile for the response object.
            response.AddHeader( "content-disposition" , "inline; filename=\"" + action + extStr + "\"" );
			
            // for HTTPS to work with IE
            response.AddHeader( "Pragma", "public" );
            response.AddHeader( "Cache-Control", "max-age=0" );

            // Set Content Type.
            response.ContentType = mimeType;

            // Get report content from the report file.
            WriteToResponse( infoObj, progId, response );
			
            // Flush the response.
            response.Flush();
        } // displayContent
		/// <summary>
		/// Writes to the response object.
		/// </summary>
		/// <param name="obj">obj</param>
		/// <param name="progId">The progID that identifies the type of report.</param>
		/// <param name="response">The servlet response.</param>
		private static void WriteToResponse( InfoObject obj, 
			String progId,
			HttpResponse response )
		{
			// Unknown ProgIDs fall through and nothing is written.
			switch( progId )
			{
				case "CrystalEnterprise.Excel":
				{
					CrystalDecisions.Enterprise.Desktop.Excel objExcel = (CrystalDecisions.Enterprise.Desktop.Excel)obj;
					objExcel.WriteContent( response.OutputStream );
					break;
				}
				case "CrystalEnterprise.Pdf":
				{
					CrystalDecisions.Enterprise.Desktop.Pdf objPdf = (CrystalDecisions.Enterprise.Desktop.Pdf)obj;
					objPdf.WriteContent( response.OutputStream );
					break;
				}
				case "CrystalEnterprise.Rtf":
				{
					CrystalDecisions.Enterprise.Desktop.Rtf objRtf = (CrystalDecisions.Enterprise.Desktop.Rtf)obj;
					objRtf.WriteContent( response.OutputStream );
					break;
				}
				case "CrystalEnterprise.Txt":
				{
					CrystalDecisions.Enterprise.Desktop.Txt objTxt = (CrystalDecisions.Enterprise.Desktop.Txt)obj;
					objTxt.WriteContent( response.OutputStream );
					break;
				}
				case "CrystalEnterprise.Word":
				{
					CrystalDecisions.Enterprise.Desktop.Word objWord = (CrystalDecisions.Enterprise.Desktop.Word)obj;
					objWord.WriteContent( response.OutputStream );
					break;
				}
				case "CrystalEnterprise.Powerpoint":
				{
					CrystalDecisions.Enterprise.Desktop.Powerpoint objPpt = (CrystalDecisions.Enterprise.Desktop.Powerpoint)obj;
					objPpt.WriteContent( response.OutputStream );
					break;
				}
			}
		}

        /// <summary>
        /// Creates a hash map from a string.
        /// </summary>
        /// <param name="prefs">prefs.</param>
        /// <returns>Hashtable</returns>
        public static Hashtable parsePreferencesString( string prefs )
        {
            Hashtable map = new Hashtable();
            // null gives an empty map, never null.
            if ( prefs == null )
            {
                return map;
            }

            // "a=1&b=2" gives {a: "1", b: "2"}.
            Tokenizer st = new Tokenizer( prefs, "&" );
            while ( st.HasMoreTokens() )
            {
                String prefix = st.NextToken();
                Tokenizer keyValue = new Tokenizer( prefix, "=" );
                // An entry that does not split into exactly two tokens around '=' is skipped, and
                // a repeated name keeps its last value.
                if ( keyValue.CountTokens() == 2 )
                {
                    String name = keyValue.NextToken();
                    String value = keyValue.NextToken();
                    map[ name ] = value;
                }
            }
            return map;
        }

        /// <summary>
		/// Gets report engines.
		/// </summary>
		/// <param name="request">The servlet request.</param>
		/// <param name="entSession">entSession.</param>
		/// <returns>ReportEngines</returns>
		public static ReportEngines getReportEngines( HttpRequest request,
			EnterpriseSession entSession )
		{
			/* 
			 * There should always be an active EnterpriseSession
			 * when calling this method.
			 */
			ReportEngines reportEngines = null;

			// ReportEngines is cached in the ASP.NET session under REPORT_ENGINES. Once cached,
			// later calls reuse it whatever entSession they pass. A null entSession returns null
			// and leaves the cache alone.
			HttpSessionState ss = HttpContext.Current.Session;
			// Logic adapted from old AR2.0.0:CommonServlet.java:getReportEngines
			if ( entSession != null )
			{
				reportEngines = (ReportEngines)ss[ REPORT_ENGINES ];
				if ( reportEngines == null )
				{
					// Re-reading the slot inside the lock on the session's SyncRoot lets only one
					// of several concurrent requests of the same session create and store the
					// service.
					lock (ss.SyncRoot) 
					{
						reportEngines = (ReportEngines)ss[ REPORT_ENGINES ];
						if ( reportEngines == null )
						{
							/*
							 * Double-Check locking issue:
							 * http://www.javaworld.com/javaworld/jw-02-2001/jw-0209-double.html
							 */
							// Get ReportEngines service from the Enterprise Session.
							reportEngines = (ReportEngines)entSession.GetService( REPORT_ENGINES ).Interface;
							ss.Add( REPORT_ENGINES, reportEngines );
						} // if
					} // lock
				} // if
			} // if
			return reportEngines;
		}

		/// <summary>
		/// Gets a report engine with locale from ReportEngines.
		/// </summary>
		/// <param name="request">The servlet request.</param>
		/// <param name="reportEngines">reportEngines</param>
		/// <param name="progId">The progId that identifies the report type.</param>
		/// <returns>IReportEngine</returns>
		public static IReportEngine getReportEngine( HttpRequest request,
			ReportEngines reportEngines,
			String progId )
		{
			// Only the WEBI ProgID selects Web Intelligence. Every other ProgID, unknown ones
			// included, gets the Desktop Intelligence engine.
			IReportEngine reportEngine = null;
			// Get report engine for specified type.
			if ( progId.Equals( CeProgID.WEBI ) )
			{
				reportEngine = reportEngines.getService( ReportEngineType.WebIntelligence );
			}
			else
			{
				reportEngine = reportEngines.getService( ReportEngineType.DesktopIntelligence );
			}
			CultureInfo locale = ActionHelper.GetLocale( request,
				ActionHelper.GetEnterpriseSession( request ) );
			String strLocale = locale.ToString();
			// The locale is set from the request on every call, so the engine follows the current
			// user's locale.
			reportEngine.Locale = strLocale;
			return reportEngine;
		}

        /// <summary>
        /// Quotes the string.
        /// </summary>
        /// <param name="s">The string.</param>
        /// <returns></returns>
        private static string quote( string s )
        {
            // The value is escaped by QuoteObjectProp and then wrapped in single quotes for use as
            // a query literal.
            return "'" + LogicUtils.QuoteObjectProp( s )
                + "'";
        }

        /// <summary>
        /// Creates a universe item.
        /// </summary>
        /// <param name="universe">universe.</param>
        /// <param name="domain">domain path.</param>
        /// <returns>UniverseItem</returns>
        protected static UniverseItem CreateUniverseItem( InfoObject universe, String domain )
        {
            // universe must be a Universe object; the cast below throws for anything else.
            UniverseItem item = new UniverseItem();
            // Build connection string from universe ids
            String connection = null;
            ( ( BusinessObjects.Enterprise.Desktop.Universe )
                universe ).BuildUniverseIdString( ref connection );
            item.Connection = connection;
            item.Description = universe.Description;
            item.ID = universe.ID;
            item.Name = universe.Title;
            item.Owner = universe.Properties[ "SI_OWNER" ].ToString();
            item.Domain = domain;
            return item;
        }

        /// <summary>
        /// Creates a list of universes.
        /// </summary>
        /// <param name="request">request.</param>
        /// <param name="iStore">iStore.</param>
        /// <param name="entSession">EnterpriseSession.</param>
        public static void listUniverses( HttpRequest request,InfoStore iStore,EnterpriseSession entSession )
        {
            String sortprop = request[ "sortby" ];
            // Both values come from the request and are pasted into query text and string.Format
            // below. For that reason sortby is limited to a bare identifier and sortOrder to
            // "DESC" or "".
            String sortby = ( sortprop != null &&
                sortprop.Length > 0 ) ? sortprop : "SI_NAME";
            // Only a plain property name may be used to sort the query
            if ( !Regex.IsMatch( sortby, "^[A-Za-z_][A-Za-z0-9_]*$" ) )
                sortby = "SI_NAME";
            String sortOrder = request[ "sortOrder" ];
            if ( sortOrder == null || !sortOrder.Equals( "DESC" ) )
                sortOrder = "";

            ITraversalLogic logic = TraversalLogic.GetInstance();
            BusinessObjects.Enterprise.WebUtil.clientaction.Query query = null;
            InfoObjects universes = null;
            System.Collections.ArrayList parentFolders =
                new System.Collections.ArrayList();
            System.Collections.ArrayList unvList =
                new System.Collections.ArrayList();
            System.Collections.ArrayList unvFldList =
                new System.Collections.ArrayList();
            string where = "";
            // Get the user
            int userId = entSession.UserInfo.UserId;
            // Get the Universe Plugin info
            PluginManager mgr = iStore.PluginManager;
            PluginInfo pluginInfo = mgr.GetPluginInfo( CeProgID.UNIVERSE );
            short pluginType = pluginInfo.Type;
            // For a restricted plugin type, the right ID passed to IsAllowed is derived from this
            // base. Otherwise the base is used as is.
            int pluginBaseId = 8;
            int pluginId = pluginBaseId;
            // If is restricted plugin, get the derived id'
            if ( pluginType > 0 )
            {
                pluginId = SecurityIDs.getAuthenticRightID(
                    pluginBaseId, pluginType );
            }
            // Retrive all Universes the user can see and get their parent ids
            // All matched objects might be large so we need to page 
            // The query is processed in chuncks
            // self-adjusting the amount based on the hitcounts returned by the server.
            // For each chunck it's possible that multiple universes may
            // have the same field in the sortby specified order
            // We want to retrieve all objects of this type so the where clause is changed.
            // To further complicate the issue, the child object also won't appear in a unique location
            // So we need to make sure the child objects also appear in the proper order
            // This is slightly complicated.
            int total = 0;
            // progressively process from the first to the last
            // but within the chunck, we have to take whatever is returned

            where = "AND IsAllowed(" + userId + "," + pluginId + ")";
            do
            {
                // SI_ID is the secondary sort key so that rows sharing a sortby value still have a
                // fixed order for the resume condition.
                query = 
                    new BusinessObjects.Enterprise.WebUtil.clientaction.Query(
                        "SI_ID, SI_NAME, SI_CUID, SI_OWNER, SI_PARENTID, SI_PROGID, SI_SHORTNAME, SI_DESCRIPTION",
                        "CI_APPOBJECTS",
                        "SI_KIND='Universe' " + where,
                        sortby + " " + sortOrder +
                                ",SI_ID " + sortOrder );
                universes = logic.GetInfoObjects( iStore, query );
                // An empty chunk ends paging; total then holds the number of universes collected.
                if ( universes.Count == 0 )
                    break;
                // *****ASSUMPTION**** InFoview required server 2.9
                // In this version, we know that universes is fetch in batches of 25 (hard coded in server)
                // This means universes.HitCount will always equal num of objects in universes
                // chunks of universes are returned.

                // NOTE: k is 1 based. 
                for( int k = 1; k <= universes.Count; k++ )
                {
                    InfoObject universe = universes[ k ];
                    // Parent IDs may repeat across universes, and repeats are harmless in the IN
                    // list built below.
                    parentFolders.Add( universe.ParentID.ToString() );
                }
                // At the end of each loop, we reset the next id to be HitRoot.
                // This can ensures that all universes are retrieved because
                // We can't cache all possible universes found by the query
                unvList.Add( universes );
                // get where clause for next chunk.
                InfoObject lastUniverse = universes[ universes.Count ];
                Properties property = lastUniverse.Properties;
                // get value of orderb by field and query where the value is "above"
                // (or "below" in descending order) the value in the last item in this iteration
                Property sortProperty = property[ sortby ];
                String value = quote( sortProperty == null ? "" :
                    Convert.ToString( sortProperty.Value ) ); 
                // The next chunk starts strictly after the last universe. For ascending SI_NAME
                // ending at 'Sales' with ID 512 the condition reads (SI_NAME>'Sales' OR
                // (SI_NAME='Sales' AND SI_ID>512)); DESC swaps > for <. The value is always
                // compared as a quoted string.
                String comparison = sortOrder.Equals( "DESC" ) ? "<" : ">";
                where = 
                    string.Format( "AND IsAllowed({3},{4}) AND ({0}{5}{1} OR ({0}={1} AND SI_ID{5}{2}))" , sortby , value , lastUniverse.ID.ToString() , userId , pluginId , comparison );
                // Keep track of how many universes are retrieved
                total += universes.Count;
                // If the loop ends on its own because nothing is returned, it could be a bug in the query.
                // Check to see if the below result count is the same as the last one
                // OR fewere objects are returned than requested
            } while ( ( universes != null ) && ( universes.Count < universes.ResultCount ) );
            // Now get all folders identified by parent id
            // We want to also impenate the path folders.
            // Note that we might not a have a very large number of universes
            // but we will not make iterations if there are not any.
            if ( parentFolders.Count > 0 )
            {
                String parentIds = null;
                IEnumerator parentIter = parentFolders.GetEnumerator();
                while ( parentIter.MoveNext() )
                {
                    String key = ( String )
                        parentIter.Current;
                    // Comma-joined, e.g. "12,40,12".
                    parentIds = ( parentIds == null ) ? key :
                        parentIds + "," + key;
                }
                where = "";
                InfoObjects folders = null;
                InfoObject lastFolder = null;
                do
                {
                    // Get id, name, path and description
                    // All fields that are needed -- since id && name are not denormialized
                    query =
                        new BusinessObjects.Enterprise.WebUtil.clientaction.Query(
                            "SI_ID, SI_NAME, SI_PATH",
                            "CI_APPOBJECTS",
                            "SI_KIND='Folder' AND SI_ID IN(" + parentIds + ") "
                             + where,
                            "SI_ID" );
                    folders = logic.GetInfoObjects( iStore, query );
                    if ( folders.Count == 0 )
                    {
                        break;
                    }
                    unvFldList.Add( folders );
                    // Folder chunks resume by ID alone because they are ordered only by SI_ID.
                    lastFolder = folders[ folders.Count ];
                    where = "AND SI_ID > " + lastFolder.ID.ToString();
                    // Ensure we get all objects in the loop.
                } while ( folders.Count < folders.ResultCount );
            }
            // Sized from the running total of all chunks, so the loop below fills every slot.
            UniverseItem[] unvs = new UniverseItem[ total ];
            // unvlist is static, so each call replaces it for the whole process, while the session
            // keeps its own copy under "unvlist".
            unvlist = new UniverseItem[ total ];
            int unvCount = 0;
            // iterate i over chunck lists
            for ( int j = 0; j < unvList.Count; j++ )
            {
                // Get chunck list
                InfoObjects cUnvs = ( InfoObjects )
                    unvList[ j ];
                // iterate k over items in the chunck list
                for ( int k = 1; k <= cUnvs.Count; k++ )
                {
                    InfoObject unv = cUnvs[ k ];
                    InfoObject fldObj = null;
                    IList[] pathInfo = null;
                    bool found = false;
                    // If a parent folder exists
                    // find which parent folder this folder is in by
                    // iterating the folder chunks.
                    for ( int m = 0; m < unvFldList.Count; m++ )
                    {
                        // Folders are searched chunk by chunk, and the search stops at the first
                        // folder whose ID equals the universe's ParentID.
                        InfoObjects unvFlds = ( InfoObjects ) unvFldList[ m ];
                        for ( int n = 1; n <= unvFlds.Count; n++ )
                        {
                            fldObj = unvFlds[ n ];
                            // A universe whose parent is not among the fetched folders keeps
                            // pathInfo null and gets an empty domain.
                            if( fldObj.ID == unv.ParentID )
                            {
                                // current processing folder. retrieve its path.
                                pathInfo = logic.GetFolderPath( iStore, fldObj );
                                found = true;
                                break;
                            }
                        }
                        if( found ) 
                        {
                            // processing folder found, done.
                            break;
                        }
                    }
                    // path starts empty, not null, so every name gets a '/' in front: names b and
                    // c give "/b/c".
                    String path = "";
                    if ( pathInfo != null )
                    {
                        ArrayList names = ( ArrayList )
                            pathInfo[ 0 ];
                        ArrayList ids = ( ArrayList )
                            pathInfo[ 1 ];
                        // GetFolderPath leaves the folder itself out, so it is appended here to
                        // make the lists end at the universe's parent.
                        names.Add( fldObj.Title );
                        ids.Add( fldObj.ID );
                        // Names from two entries past the universe root folder onward form the
                        // domain. For ids [root, a, b, c], s is 2 and the names of b and c are
                        // used. If the root ID is absent, IndexOf returns -1 and the domain starts
                        // at the second entry.
                        int index = ids.IndexOf( BusinessObjects.AnalyticalReporting.PlatformActions.Shared_DataProvider.Constants.ID_UNIVERSE_ROOT_FOLDER );
                        int s = index + 2;
                        int count = ids.Count;
                        if ( s < count )
                        {
                            for ( int i = s; i < count; i++ )
                            {
                                if ( path == null )
                                    path = names[ i ].ToString();
                                else
                                    path = path + "/" + names[ i ].ToString();
                            } // for
                        } // if
                    } // id path exist
                    // Items keep chunk order, which is the requested sort order.
                    unvs[ unvCount ] = CreateUniverseItem( unv, path );
                    unvlist[ unvCount ] = unvs[ unvCount ];
                    unvCount++;
                } // for k = chunk
            } // for j = chunk list
            // Set global HttpSession attribute
            HttpContext.Current.Session.Add( "sortOrder", sortOrder );
            // The cleaned sortOrder and sortby are stored, not the raw request values.
            HttpContext.Current.Session.Add( "sortby", sortby );
            HttpContext.Current.Session.Add( "unvlist", unvs );
        }
        /// <summary>
        /// Generates javascript code to callback the parent window to perform a submit for the current page.
        /// Required when a page wants to redirect itself to another url to do something before it continues 
        /// the submit.   For example, create_report_blank page does a redirect to a visual data provider fram
        /// created page, which in turn calls this method to perform a page submit.
        /// </summary>		
        /// <param name="response">The current HttpResponse Object</param>
        public static void callParentSubmitNext( HttpResponse response )
        {
            response.Clear();
            response.Write( "<html><head>" );
            response.Write( "<script type='text/javascript'>" );
            // The call is guarded so that a parent window without submitNext raises no script
            // error.
            response.Write( "if (parent.submitNext) { parent.submitNext(); }" );
            response.Write( "</script></head>" );
            response.Write( "<body></body>" );
            response.Write( "</html>" );
            response.Flush();
        }

        /// <summary>
        /// Redirects the current url to another url.
        /// </summary>
        /// <param name="response">response.</param>
        /// <param name="url">url.</param>
        public static void redirectToUrl( HttpResponse response, String url )
        {
            TextWriter pw = response.Output;
            pw.WriteLine( "<html>\n" );
            pw.WriteLine( "<head>\n" );
            pw.WriteLine( "<script type=\"text/javascript\">\n" );
            // EncodeJS escapes the URL for the double-quoted script literal. The redirect happens
            // in the browser, and the HTTP status is not changed here.
            pw.WriteLine( "window.location = \"" + BusinessObjects.Enterprise.WebUtil.Encoder.EncodeJS( url ) + "\";\n" );
            pw.WriteLine( "</script>\n" );
            pw.WriteLine( "</head>\n" );
            response.Flush();
        } // redirectToUrl()

        /// <summary>
        /// Splits an indexstring into an array using the deliminator
        /// </summary>
        /// <param name="indexstring">The String to be split</param>
        /// <param name="delim">The delimiter</param>
        /// <returns>An array representing the original indexstring</returns>
        public static ArrayList split( string indexstring, string delim )
        {
            ArrayList split = new ArrayList();
            // null input gives an empty list, and a null delimiter gives a one-element list
            // holding the whole string.
            if ( indexstring == null )
            {
                return split;
            } // if
            else
            {
                if ( delim == null )
                {
                    split.Add( indexstring );
                    return split;
                } // if
                else
                {
                    int start = 0;
                    int length = delim.Length;
                    int end = indexstring.IndexOf( delim, start );
                    // Empty pieces are kept: split("a,,b,", ",") gives "a", "", "b", "". An empty
                    // delim is found at start every time and start never moves, so delim must be
                    // non-empty.
                    while ( end != -1 )
                    {
                        split.Add( indexstring.Substring( start, end - start ) );
                        start = end + length;
                        end = indexstring.IndexOf( delim, start );
                    } // while
                    //Need to add the last entry
                    split.Add( indexstring.Substring( start ) );
                    return split;
                } // else
            } // else
        } // split()

        /// <summary>
        /// Loops through the parameters found in the report, see if they are prompts
        /// i.e non-tables parameters. if so, add the names to a list.  Do the same with
        /// parameters in the form to catch the inconsistency of post values
        /// </summary>
        /// <param name="QueryUser">QueryUser</param>
        /// <param name="FormUser">FormUser</param>
        /// <returns> an array list containing the parameters </returns>
        public static System.Collections.IEnumerator GetParameterNames( System.Collections.IEnumerator QueryUser,
            System.Collections.IEnumerator FormUser )
        {
            // Non-null items from the query enumerator come first, then those from the form.
            // Duplicates are kept, and both enumerators are left at their end.
            ArrayList list = new ArrayList();

            while ( QueryUser.MoveNext() )
            {
                if ( QueryUser.Current != null )
                    list.Add( QueryUser.Current );
            } // while

            while ( FormUser.MoveNext() )
            {
                //if it's a prompt, add it to the list
                if ( FormUser.Current != null )
                    list.Add( FormUser.Current );
            } // while

            return list.GetEnumerator();
        } // GetParameterNames()

        /// <summary>
        /// Gets the Processing Info of the InfoObject
        /// </summary>
        /// <param name="Obj">the InfoObject in question</param>
        /// <returns>the string of the Format option of the InfoObject if it has one
        /// set, default to Full Client otherwise</returns>
        public static String GetFormatOptionScheduling( InfoObject Obj )
        {
            // ProcessingInfo may be null. In that case no format is read and the FullClient kind
            // is returned.
            Properties processInfo = null;

            // if the InfoObject has ProcessInfo, get it
            if ( Obj.ProcessingInfo != null )
                processInfo = Obj.ProcessingInfo.Properties;

            Property SIFormatInfo = null;

            try
            {
                // try to find the SIFormatInfo from ProcessInfo, set it to null
                // if it fails
                if ( processInfo != null )
                    SIFormatInfo = processInfo[ WebutilConstants.SI_FORMAT_INFO ];
            } // try
            catch ( Exception )
            {
                SIFormatInfo = null;
                // Eat it for now.	
            } // catch

            // Any failure reading SI_FORMAT_INFO or SI_FORMAT is swallowed and also ends in
            // CeKind.FullClient.
            String DataRef = null;

            // if the above property is found, get the property called SI_FORMAT
            // it contains the scheduling format option
            if ( SIFormatInfo != null )
            {
                // two sanity checks to get the actual value from the SIFormatInfo
                // and set the DataRef accordingly s
                try
                {
                    if ( SIFormatInfo.Properties.Count > 0 )
                        // get the value using the proper ProgIDs
                        DataRef = ( String )GetPropertyValue( SIFormatInfo.Properties,
                            "SI_FORMAT" );
                } // try
                catch ( Exception )
                {
                    DataRef = null;
                    // Eat it for now.	
                } // catch
            } // if
            // set the scheduling format option to FULLCLIENT if nothing is found
            if ( DataRef == null )
                DataRef = CeKind.FullClient;

            return DataRef;
        } // GetFormatOptionScheduling()

        /// <summary>
        /// Gets the locale version of History Left for a specific InfoObject and the user's locale
        /// </summary>
        /// <param name="Obj">the InfoObject in question</param>
        /// <param name = "locale"> the user's locale </param>
        /// <returns>Localized version of History Left</returns>
        public static String GetFormatStr( InfoObject Obj, CultureInfo locale )
        {
            String format = GetFormatOptionScheduling( Obj );

            // checking to see if the format is HTML
            if ( ( format != null ) &&
                ( "HTML".Equals( format ) ) )
            {
                // HTML is returned as the literal "HTML", without a resource lookup.
                return "HTML";
            }
            else
            {
                // try to get the SI_PROGID of from the InfoObject and plug it into
                // the plugin constants helper method to get the localized version of History Left
                String progId = ( String )GetPropertyValue( Obj.Properties,
                    WebutilConstants.SI_PROGID );
                // Other formats use the resource key "history.format." plus the object's
                // SI_PROGID.
                return GetString( "history.format." + progId,
                                  locale );
            } // if
        } // GetFormatStr()

        /// <summary>
        /// A helper method that return the property value given a properties list and a key
        /// </summary>
        /// <param name="properties">the properties list</param>
        /// <param name="key">the key used to get the property</param>
        /// <returns> the object in the properties list designated by the key </returns>
        public static Object GetPropertyValue( Properties properties, Object key )
        {
            // null when the key has no property, so a missing property and a null value look the
            // same to callers.
            Object value = null;
            Property prop = properties[ key ];

            // sanity check that the property exists
            if ( prop != null )
                value = prop.Value;

            return value;
        } // GetPropertyValue()

        /// <summary>
        /// A helper function that returns the flag for the presence of SI_PROMPTS property
        /// </summary>
        /// <param name = "iObj"> the InfoObject in question </param>
        /// <returns> if SI_PROMPTS exists? </returns>
        private static bool has_SI_PROMPTS( InfoObject iObj )
        {
            try
            {
                // Full client objects keep prompts under SI_FULLCLIENT_PROMPTS and all others
                // under SI_WEBI_PROMPTS. Any exception counts as no prompts.
                Property prop = iObj.ProcessingInfo.Properties[ CeKind.FullClient.Equals( iObj.Kind ) ?
                     "SI_FULLCLIENT_PROMPTS" : "SI_WEBI_PROMPTS" ];
                return ( prop != null );
            } // try
            catch ( System.Exception )
            {
                return false;
            } // catch
        } // has_SI_PROMPTS()

        /// <summary>
        /// A function to get the string for the prompts within an object 
        /// </summary>
        /// <param name = "Obj"> the InfoObject in question </param>
        /// <param name = "locale"> the user's locale </param>
        /// <returns> a string that represents the prompts in a given object </returns>
        public static String GetParametersStr( InfoObject Obj, CultureInfo locale )
        {
            String defv = "";

            // Any exception returns whatever text was built before it, possibly "".
            try
            {
                // if the InfoObject is not of type Full Client
                if ( !Obj.Kind.Equals( CeKind.FullClient ) )
                {
                    // get the Processing Info and check for the presence of SI_PROMPTS
                    // in the PI properties.  Return null if it does not exist.
                    BusinessObjects.Enterprise.Desktop.Webi webi = GetWebiProcInfo( Obj );

                    if ( !( has_SI_PROMPTS( Obj ) ||
                        webi.HasPrompts ) )
                    {
                        return defv;
                    } // if

                    // get the prompts - need to problaby catch some exceptions
                    BusinessObjects.Enterprise.Desktop.WebiPrompts prompts = webi.Prompts;

                    IEnumerator promptIter = prompts.GetEnumerator();

                    // for each prompt...
                    while ( promptIter.MoveNext() )
                    {
                        BusinessObjects.Enterprise.Desktop.WebiPrompt currPrompt
                            = ( BusinessObjects.Enterprise.Desktop.WebiPrompt )promptIter.Current;

                        // get the values.  This is an array of object.
                        BusinessObjects.Enterprise.Desktop.PromptValues values =
                            currPrompt.Values;

                        // Values within one prompt are joined by ';', e.g. "A;B". count starts
                        // again at 0 for each prompt.
                        int count = 0;

                        // for each value, append to the string, with a semi colon delimitted between each value
                        for ( IEnumerator valueIter = values.GetEnumerator(); valueIter.MoveNext(); count++ )
                        {
                            if ( count != 0 )
                                defv = defv + ";";
                            defv = defv + valueIter.Current.ToString();
                        } // for
                    } // while
                } // if
                else
                // do the same thing except now the InfoObject is Desktop Intelligence.
                {
                    BusinessObjects.Enterprise.Desktop.FullClient fullClient = GetFullClientProcInfo( Obj );
                    BusinessObjects.Enterprise.Desktop.FullClientPrompts prompts = fullClient.FullClientPrompts;

                    IEnumerator promptIter = prompts.GetEnumerator();
                    while ( promptIter.MoveNext() )
                    {
                        BusinessObjects.Enterprise.Desktop.FullClientPrompt currPrompt
                            = ( BusinessObjects.Enterprise.Desktop.FullClientPrompt )promptIter.Current;
                        BusinessObjects.Enterprise.Desktop.FullClientPromptValues values =
                            currPrompt.Values;

                        int count = 0;

                        for ( IEnumerator valueIter = values.GetEnumerator(); valueIter.MoveNext(); count++ )
                        {
                            if ( count != 0 )
                                defv = defv + ";";
                            defv = defv + valueIter.Current.ToString();
                        } // for
                    } // while
                } // else
            } // try
            catch ( Exception )
            {
                // Eat it for now.	
            } // catch

            // return the resulting string.
            return defv;
        } // GetParametersStr()

        /// <summary>
        /// A check to see if a certain string exists in an enumerator.
        /// </summary>
        /// <param name = "temp"> the enumerator to loop through  </param>
        /// <param name = "check"> the string to check for </param>
        /// <returns> if the string exists in the enumerator </returns>
        public static bool ifPropExists( IEnumerator temp, String check )
        {
            // Each item must be a Property or the cast throws. The name match is case-sensitive,
            // and the enumerator is consumed up to the match.
            while ( temp.MoveNext() )
            {
                String propStringV = ( ( Property )temp.Current ).Name;
                if ( propStringV.Equals( check ) )
                    return true;
            } // while
            return false;
        } // ifPropExists()

        /// <summary>
        /// A helper function that used to be the expression "InfoStore.CeKind.WEBI.equals(obj.getKind())", but it is now changed to fix 
        /// bug fix # 2530.  The Do_Prompt page for some reason no longer return the mime type as WEBI.
        /// </summary>
        /// <param name="obj"> the InfoObject in question </param>
        /// <returns> a WebiContent that contains the Processing Info of the InfoObject </returns>
        public static BusinessObjects.Enterprise.Desktop.Webi GetWebiProcInfo( InfoObject obj )
        {
            BusinessObjects.Enterprise.Desktop.Webi webi;
            // check for the Kind of the passed in object
            if ( !( ( InfoStore.CeKind.WEBI ).Equals( obj.Kind ) ) )
            {
                // get the IContent of the InfoObject - a bit of black magic for retriving
                // IContent from an InfoObject
                BusinessObjects.Enterprise.Infostore.IContent content = ( BusinessObjects.Enterprise.Infostore.IContent )obj;
                // Objects not of the WEBI kind are asked through IContent for their Web
                // Intelligence processing interface. The cast throws if obj does not implement
                // IContent.
                webi = ( BusinessObjects.Enterprise.Desktop.Webi )content.getPluginProcessingInterface( InfoStore.CeKind.WEBI );
            } // if
            else
            {
                webi = ( BusinessObjects.Enterprise.Desktop.Webi )obj;
            } // else

            return webi;
        } // GetWebiProcInfo()

        /// <summary>
        /// A helper function that used to do a check to see if the given InfoObject is of Kind Desktop Intelligence. 
        /// If not, it will then move on to check for prompts.
        /// Else it does nothing.
        /// 
        /// It is now changed to fix bug fix # 2530.  The Do_Prompt page for some reason no 
        /// longer return the mime type as DESKTOP.
        /// </summary>
        /// <param name="obj"> the InfoObject in question </param>
        /// <returns> a FullClient object that contains the Processing Info of the InfoObject </returns>
        public static BusinessObjects.Enterprise.Desktop.FullClient GetFullClientProcInfo( InfoObject obj )
        {
            BusinessObjects.Enterprise.Desktop.FullClient fullClient;
            // checks the kind of the given infoobject...
            if ( !CeKind.FullClient.Equals( obj.Kind ) )
            {
                // get the content from the given infoobject
                BusinessObjects.Enterprise.Infostore.IContent content = ( BusinessObjects.Enterprise.Infostore.IContent )obj;
                // Objects not of the FullClient kind are asked through IContent for their full
                // client processing interface, and the cast throws likewise.
                fullClient = ( BusinessObjects.Enterprise.Desktop.FullClient )content.getPluginProcessingInterface( CeKind.FullClient.ToString() );
            } // if
            else
            {
                fullClient = ( BusinessObjects.Enterprise.Desktop.FullClient )obj;
            } // else

            return fullClient;
        } // GetFullClientProcInfo()

        /// <summary>
        /// A helper function used to strip out the encoded java script characters in the passed in string.
        /// It is then used to trim the string in the request parameter.  
        /// 
        /// Limitation: only grabs the string on the right most of the string.  
        /// </summary>
        /// <param name="str">the string to be trimmed</param>
        /// <returns>the trimmed string</returns>
        public static string TrimRequestParameter( string str )
        {
            //sanity checking
            if ( str == null || str.Length == 0 )
            {
                // Returns the text after the last comma: "s1,s2,s3" gives "s3", text without a
                // comma comes back whole, and a trailing comma gives "". Null or empty input gives
                // "".
                return "";
            } // if
            else
            {
                //encoded character that separates the session ids, in hex: 2c
                string[] words;
                // perform the trim
                words = str.Split( ',' );
                // sanity check
                if ( words == null || words.Length == 0 )
                {
                    return "";
                } // if
                else
                {
                    //sanity check
                    if ( words[ words.Length - 1 ] == null )
                    {
                        return "";
                    } // if
                    else
                    {
                        //return the stripped string
                        return words[ words.Length - 1 ];
                    } // else
                } // else
            } // else
        } // TrimRequestParameter()

        #region Start Initializing - Moved from com.crystaldecisions.apps.admin.ConfigFile
        /// <summary>
        /// A helper method that retrieves settings from a NameValueCollection object located 
        /// in the Web.config
        /// </summary>
        /// <param name = "config"> the name/value pair to represent a setting </param>
        /// <param name = "key"> the name part of the name/value pair </param>
        /// <returns> a string representation of the value of the name/value pair </returns>
        public static string GetConfigSetting( string config, string key )
        {
            // The named section must exist, because GetConfig returns null for a missing section
            // and the indexer below then fails. A missing key gives null, and found values are
            // trimmed.
            NameValueCollection nameValCol
                = ( NameValueCollection )System.Configuration.ConfigurationSettings.GetConfig( config );
            string val = nameValCol[ key ];
            if ( val == null )
                return null;
            return val.Trim();
        } // GetConfigSetting()

        /// <summary>
        /// A helper function to get the value in a name/value pair from the web.config.
        /// 
        /// Example calling sequence: 
        /// string xmlFile = Utility.getInitParamer(Utility.XML_METADATA_FILE_NAME_INIT_PARAM);
        /// </summary>
        /// <param name = "key">The key, in the name/value pair in web.config, that is used to retrieve the value from the Web.config</param>
        /// <returns> a string representation of the value of the name/value pair 
        /// associated with the passed in key </returns>
        public static string GetInitParameter( string key )
        {
            // All init parameters come from the ARActionSettings section.
            return GetConfigSetting( "ARActionSettings",
                                     key );
        } // GetInitParameter()

        /// <summary>
        /// A helper function used to find paths for a given parameter.  
        /// Retrieves the 'path appended' value from a name value
        /// pair in the Webintelligence.web.config
        /// 
        /// Ex: FindForward("viewReport") returns 
        /// "ViewReport.aspx?parameter=viewReport".
        /// 
        /// This method allows the page to display different things.
        /// It can also redirect to a URL.   See ReportField.java
        /// </summary>
        /// <param name = "pramName"> name value pair in web.config that tells 
        /// the path to a page.</param>
        /// <returns>the path to a page.</returns>
        public static string FindForward( string pramName )
        {
            // assume that you want to append the parameter value at the end of
            // path alwayd.
            return FindForward( pramName, true );
        } // FindForward()


        /// <summary>
        /// A helper function used to find paths for a given parameter.  
        /// Retrieves the 'path appended' value from a name value
        /// pair in the Webintelligence.web.config
        /// 
        /// Ex: FindForward("viewReport") returns 
        /// "ViewReport.aspx?parameter=viewReport".
        /// 
        /// This method allows the page to display different things.
        /// It can also redirect to a URL.   See ReportField.java
        /// </summary>
        /// <param name = "pramName"> name value pair in web.config that telss the 
        /// path to a page.</param>
        /// <param name = "appendParameter"> does not append parameter if false.
        /// </param>
        /// <returns>the path to a page.</returns>
        public static string FindForward( string pramName,
            bool appendParameter )
        {
            string rturStr = GetConfigSetting( "ARActionMapping",
                                               pramName );

            // append the parameter if appendParameter == true (parameter is 
            // defaulted to true normally)
            if ( appendParameter )
            {
                // A key missing from ARActionMapping leaves rturStr null, and the concatenation
                // then yields just "?parameter=" plus the name. Otherwise "viewReport" gives its
                // configured path followed by "?parameter=viewReport".
                rturStr = rturStr + "?parameter=" + pramName;
            } // if

            return rturStr;
        } // FindForward()

        /// <summary>
        /// Method to find the parameter
        /// </summary>
        /// <returns> The parameter is forwarded to.</returns>
        public static string GetParameter()
        {
            string contextpath = GetContextPath();
            NameValueCollection prop = ( NameValueCollection )System.Configuration.ConfigurationSettings.GetConfig(
                "InfoViewAppActionMapping" );
            // Reverse lookup: the enumerator yields the keys, and the first key whose configured
            // value equals the current context path wins. The match is exact and case-sensitive,
            // and null means none matched.
            IEnumerator e = prop.GetEnumerator();
            while ( e.MoveNext() )
            {
                string param = e.Current.ToString();
                if ( contextpath.Equals( prop[ param ] ) )
                {
                    return param;
                }
            }
            return null;
        } // GetParameter()

        /// <summary>
        /// A helper function used to retrieve the current path.
        /// NOTE:  This function subtracts the application path off the request path,
        /// it does not return ONLY the path.
        /// </summary>
        /// <returns>A string representing the current path without the application path </returns>
        public static string GetContextPath()
        {
            HttpRequest httpRequest = HttpContext.Current.Request;
            string reqPath = httpRequest.Path;
            string appPath = httpRequest.ApplicationPath;
            // "/app/pages/x.aspx" under "/app" gives "/pages/x.aspx". At the site root
            // ApplicationPath is "/", so the result loses its leading slash: "pages/x.aspx".
            string contextPath = reqPath.Substring( appPath.Length );

            return contextPath;
        } // GetContextPath()

        /// <summary>
        /// A helper function that retrieves the language dependent string resource
        /// </summary>
        /// <param name = "key">a string that represents the resource in ResourceSet of a particular culture in the dictionary</param>
        /// <param name = "locale">the CultureInfo of the user's locale
        /// </param>
        /// <returns> a string that represents the resource string </returns>
        public static string GetString( string key,
                                        CultureInfo locale )

        {
            ActionResourceSet bundle = GetResourceSet( locale );

            return bundle.GetString( key );
        } // GetString()

        /// <summary>
        /// Gets the locale appropriate resource set
        /// </summary>
        /// <param name = "locale">The locale in which to search for a resource set.  
        /// This should be in the form of language_country</param>
        /// <returns>Combined resource set using the specified locale.</returns>
        public static ActionResourceSet GetResourceSet( CultureInfo locale )
        {
            // Missing culture sets are created on demand and parent cultures are tried, so a key
            // absent for fr-CA can still come from fr or the neutral resources.
            ResourceSet resourceSet = resourceManager.GetResourceSet(
                locale,
                true,
                true );

            return new ActionResourceSet( resourceSet );
        }

        /// <summary>
        /// A helper function that retrieves the language dependent string resource
        /// and substitutes the argument into the string
        /// </summary>
        /// <param name = "key">a string that represents the resource in ResourceSet of a particular culture in the dictionary</param>
        /// <param name = "locale">the CultureInfo of the user's locale</param>
        /// <param name = "param">the String value to substitute into the message</param>
        /// <returns> a string that represents the resource string </returns>
        public static string GetString( string key,
                                        CultureInfo locale,
                                        string param )
        {
            // The resource text is a string.Format pattern with the argument as {0}, so literal
            // braces in it must be doubled.
            return string.Format( GetString( key, locale ), param );
        } // GetString()

        public static Boolean ScriptTagsDetected(String query)
		{
			// Ordinal, case-insensitive search for an opening or closing script tag anywhere in
			// the text. null returns false.
			if(query != null && ((query.IndexOf("</script", StringComparison.OrdinalIgnoreCase) >= 0) || (query.IndexOf("<script", StringComparison.OrdinalIgnoreCase) >= 0)))
				return true;

			return false;
        }

        public static Boolean IsMozilla(HttpRequest request)
        {
            String userAgent = request.Headers["User-Agent"];
            if (userAgent == null)
                userAgent = "";

            userAgent = userAgent.ToLower();

            // WebKit user agents also contain "gecko", so they are excluded. A missing header
            // counts as not Mozilla.
            return(userAgent.IndexOf("gecko") != -1 && userAgent.IndexOf("applewebkit") == -1);
        }
#endregion
    }
    #endregion
}
