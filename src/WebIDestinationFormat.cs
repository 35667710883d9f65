/*
 * Holds the settings of a delivery form for one or more documents: disk, SMTP, FTP and inbox
 * options, flags, and per-document format and destination choices. Nested types model inboxes,
 * reports, documents, destinations and formats. Every array setter builds a new array and fills it
 * through the element type's copy constructor instead of keeping the caller's array. CurrentDoc,
 * SelectedFormats and SelectedFormatReportID scan Documents for the entry whose DocID equals
 * Current_docID, so Documents must be set before they are read. The whole object goes to and from
 * a string through SerializeDestinationObject and DeserializeDestinationObject, and the latter
 * admits only the types its binder lists.
 */
namespace BusinessObjects.AnalyticalReporting.PlatformActions.WebI_Destination {
	using System;
	using System.Collections;
	using System.IO;
	using System.Runtime.Serialization;
	using System.Runtime.Serialization.Formatters.Binary;
	using BusinessObjects.CELIB.Conversion;

	[System.Serializable]
    public class WebIDestinationFormat {
		[System.Serializable]
		public class InboxData {
			public InboxData(String Name, int ID)
			{
				name = Name;
				Id = ID;
				isSelected = false;
			}
			public int Id;
			public String name;
			public bool isSelected;
			public String Name{get{return name;} set{name=value;}}
			public int ID {get{return Id;} set{Id=value;}}
			public bool IsSelected {get{return isSelected;}set{isSelected=value;}}
		} //end InboxData
		
		
		[System.Serializable]
		public class ReportHolder
		{
			public ReportHolder(String ID, String name)
			{
				this.name=name;
				Id=ID;
			}
			public String Id;
			public String name;
			public String Name{get{return name;}}
			public String ID {get{return Id;}}
			private static long serialVersionUID=1L;
			
		}
		
		[System.Serializable]
		public class DocumentWrapper
		{
			/// <summary>
			/// Starts unmodified, with selected and default formats null until their setters run.
			/// Static destinations are not assigned and stay null. The reportHolders array is kept
			/// as passed, unlike the arrays given to the setters, which are copied.
			/// </summary>
			public DocumentWrapper(int docID,
						CrystalDecisions.Enterprise.InfoObject doc,
						String docName,
						ReportHolder[] reportHolders,
						bool isStatic)
			{
				m_docID = docID;
				m_doc = doc;
				m_isModified = false;
				m_docName = docName;
				m_selectedFormats = null;		
				m_reports = reportHolders;	
				m_isStatic = isStatic;
				m_defaultDestinationFormats = null;
			}
			private int m_docID;
			private bool m_isModified;
			private String m_docName;
			private CrystalDecisions.Enterprise.InfoObject m_doc;
			protected bool m_isStatic;
			protected FormatOption[] m_selectedFormats;
			protected DestOption[] m_staticDestinations;
			private ReportHolder[] m_reports;
			protected FormatOption[] m_defaultDestinationFormats;
			private static long serialVersionUID=1L;
			
						
			public String DocName {get {return m_docName;}}
			public CrystalDecisions.Enterprise.InfoObject Doc { get {return m_doc;}}
			public int DocID {get{return m_docID;}}
			/// <summary>
			/// The flag only goes one way. Nothing in this class sets it back to false.
			/// </summary>
			public void Modify() {m_isModified = true;}
			public bool IsModified {get{return m_isModified;} }
			public bool IsStatic {get {return m_isStatic;}}
			/// <summary>
			/// The getter returns the stored array itself, but the setter builds a fresh array of
			/// DestOption copies, so later edits to the caller's objects are not seen here. A null
			/// value throws NullReferenceException at value.Length.
			/// </summary>
			public DestOption[] StaticDestinations {
				get {return m_staticDestinations;} 
				set {
					m_staticDestinations = new DestOption[value.Length];
					for(int i=0;  i < value.Length; i++)
						m_staticDestinations[i] = new DestOption(value[i]);
				}
			}
			/// <summary>
			/// Each element is copied with the FormatOption copy constructor, which also clones
			/// that format's selected destinations. A null value throws at value.Length. The getter
			/// returns the internal array, so edits to its elements change this document.
			/// </summary>
			public FormatOption[] SelectedFormats {
				get { return m_selectedFormats;}
				set { 	
					m_selectedFormats = new FormatOption[value.Length];
					for(int i = 0; i < value.Length; i++)
						m_selectedFormats[i]= new FormatOption(value[i]);
						
				}
			}
			/// <summary>
			/// Copied element by element in the same way as SelectedFormats. A null value throws
			/// NullReferenceException.
			/// </summary>
			public FormatOption[] DefaultDestinationFormats
			{
			 get { return m_defaultDestinationFormats;}
			 set { m_defaultDestinationFormats = new FormatOption[value.Length];
			 	for(int i=0; i < value.Length; i++)
			 		m_defaultDestinationFormats[i] = new FormatOption(value[i]); }
			}
			
			public ReportHolder[] Reports{get { return m_reports; }}
			
		} //end DocumentWrapper
		
		[System.Serializable]
		public class DestOption
		{
			public DestOption(String destName, String displayName)
			{
				m_destName = destName;
				m_displayName = displayName;
			}
			
			/// <summary>
			/// Copies all four fields from another option. Passing null throws
			/// NullReferenceException.
			/// </summary>
			public DestOption(DestOption destOpt)
			{
				m_destName = destOpt.m_destName;
				m_displayName = destOpt.m_displayName;
				m_selected = destOpt.m_selected;
				m_available = destOpt.m_available;
			}
				
			
			protected bool m_selected;
			protected bool m_available;
			protected String m_destName, m_displayName;
			
			public String DestName {get {return m_destName;}}
			public String DisplayName {get{ return m_displayName;}}
			public bool IsSelected {get{return m_selected;} set {m_selected=value;}}
			public bool IsAvailable {get {return m_available;} set {m_available=value;}}
		}
		[System.Serializable]
		public class FormatOption
		{
			/// <summary>
			/// The selected report id starts null, and the selected destinations stay null. The
			/// four IsFormat flags are not set here, have no setters, and stay false unless copied
			/// from another FormatOption or set through the protected fields.
			/// </summary>
			public FormatOption(int format, String formatID, String displayName)
			{
				m_format = format;
				m_formatID = formatID;
				m_displayName = displayName;
				m_selectedReportID = null;
			}
			
			/// <summary>
			/// Copies every field. Destinations pass through the SelectedDestinations setter, so
			/// each DestOption is cloned instead of shared. The null check is needed because that
			/// setter reads value.Length; without it, copying a format with no destinations would
			/// throw, so such a copy keeps a null array instead.
			/// </summary>
			public FormatOption(FormatOption formatOpt)
			{
				m_format = formatOpt.m_format;
				m_formatID = formatOpt.m_formatID;
				m_displayName = formatOpt.m_displayName;
				m_selected = formatOpt.m_selected;
				m_selectedReportID = formatOpt.m_selectedReportID;
				if(formatOpt.m_selectedDestinations != null)
					SelectedDestinations = formatOpt.SelectedDestinations;
				m_isFormatWebi = formatOpt.m_isFormatWebi;
				m_isFormatExcel = formatOpt.m_isFormatExcel;
				m_isFormatPdf = formatOpt.m_isFormatPdf;			
				m_isFormatMHTML = formatOpt.m_isFormatMHTML;
				
				
			}
			
			private static long serialVersionUID=1L;
			protected bool m_selected;
			protected int m_format;
			protected String m_formatID, m_displayName;
			protected String m_selectedReportID;
			protected DestOption[] m_selectedDestinations;
			protected bool m_isFormatWebi, m_isFormatExcel, m_isFormatPdf, m_isFormatMHTML;
			
			public int Format {get {return m_format;}}
			public String FormatID { get{return m_formatID;} }
			public String DisplayName { get{ return m_displayName;}}
			public bool IsSelected {get{return m_selected;} set {m_selected=value;}}
			public bool IsFormatWebi {get { return m_isFormatWebi;}}
			public bool IsFormatExcel {get { return m_isFormatExcel;}}
			public bool IsFormatPdf {get { return m_isFormatPdf;}}
			public bool IsFormatMHTML {get {return m_isFormatMHTML;}}
			/// <summary>
			/// Stores clones of the given options. A null value throws, so callers holding no
			/// destinations must skip the call, as the copy constructor does.
			/// </summary>
			public DestOption[] SelectedDestinations {
				get {return m_selectedDestinations;} 
				set {
					m_selectedDestinations = new DestOption[value.Length];
					for(int i=0; i < value.Length; i++)
						m_selectedDestinations[i] = new DestOption(value[i]);
				}
			}
			public String SelectedReportID {get {return m_selectedReportID;} set{m_selectedReportID = value;}}
			
		}
        
        /// <summary>
        /// Sets the defaults for a fresh form. The FTP port is 21, the standard FTP control port.
        /// The file types are "default", unique file names are on, and extensions are off.
        /// Documents, plugins, Obj and every selection array start null, so CurrentDoc and the
        /// members built on it throw until Documents is set. The four zip flags are not assigned
        /// and stay false. Current_docID starts at 0.
        /// </summary>
        public WebIDestinationFormat() {
			m_obj = null;
			m_sendToChoice = "";		
			m_destinationName = "";
			m_nextDestinationName = "";
			m_showUnmanagedDestinations = true;
			m_diskDirectory = "";
			m_diskFileType = "default"; 
			m_diskFilename = ""; 
			m_diskUser = "";
			m_diskPassword = ""; 
			m_diskAddExtension = false;
			m_diskCreateUniqueFileName = true;
			m_smtpSender = ""; 
			m_smtpTo = ""; 
			m_smtpCc = "";
			m_smtpSubject = ""; 
			m_smtpMessage = ""; 
			m_smtpUseAttachment = false;
			m_smtpFileType = "default"; 
			m_smtpFilename = ""; 
			m_smtpAddExtension = false; 
			m_smtpCreateUniqueFileName = true;
			m_smtpAttachmentsDisabled = false;
			m_ftpHost = ""; 
			m_ftpPort = 21; 
			m_ftpUser = "";
			m_ftpPassword = ""; 
			m_ftpAccount = ""; 
			m_ftpDirectory = "";
			m_ftpFileType = "default"; 
			m_ftpFilename = ""; 
			m_ftpAddExtension = false; 
			m_ftpCreateUniqueFileName = true; 
			m_cleanup = false; 
			m_isDefaultOption = true; 
			m_isMultiDestination= false;
			// The 150 only sets the initial capacity: both lists start empty.
			m_inboxUsers = new ArrayList(150);
			m_inboxGroups =  new ArrayList(150);
			m_inboxUsersOverLimit = false;
			m_inboxGroupsOverLimit =  false;
			m_inboxSelectedInboxes = ""; 
			m_inboxSelectedGroups = ""; 
			m_inboxFileName = null;	
			m_inboxFileType = "default"; 
			m_inboxFilter = ""; 
			m_oldInboxFilter = ""; 
			m_doSearch = false;
			m_inboxShowUsersOrGroups = "users"; 
			m_inboxCurrentlyUsed = "users"; 
			m_inboxSendAsShortcut = true; 
			m_inboxGroupsInitDone = false; 
			m_inboxUsersInitDone = false; 
			m_inboxShowRecipients = true;
			m_setDestinationAllowed=false;
			m_isDeliverPerUser=true;
			m_selectedDeliverPerUser=null;
			m_showDeliverPerUser = false;
			m_showDirPlaceholders = false;
			m_documents = null;
			m_current_docID = 0;
			m_curFormat = "";
			m_destinationPlugins = null;
			m_selectedUseDefaults = null;
			m_selectedDestinations= null;
			m_isComponent = false;
        } //end constructor
        
        /// <summary>
        /// Copies field by field. Reference members such as the inbox lists, the documents list,
        /// the plugin table and the bool arrays are assigned, not cloned, so both objects refer to
        /// the same instances. Only the selected destinations are copied element by element. Obj
        /// and DestPluginObjects are not copied and stay null in the new object.
        /// </summary>
        public WebIDestinationFormat(WebIDestinationFormat destinationObject) {
			
			m_inboxUsers = destinationObject.m_inboxUsers;
			m_inboxGroups = destinationObject.m_inboxGroups;
			m_sendToChoice = destinationObject.m_sendToChoice;		
			m_destinationName = destinationObject.m_destinationName;
			m_nextDestinationName = destinationObject.m_nextDestinationName;
			m_showUnmanagedDestinations = destinationObject.m_showUnmanagedDestinations;
			m_diskDirectory = destinationObject.m_diskDirectory;
			m_diskFileType = destinationObject.m_diskFileType; 
			m_diskFilename = destinationObject.m_diskFilename; 
			m_diskUser = destinationObject.m_diskUser;
			m_diskPassword = destinationObject.m_diskPassword; 
			m_diskAddExtension = destinationObject.m_diskAddExtension;
			m_diskCreateUniqueFileName = destinationObject.m_diskCreateUniqueFileName;
			m_smtpSender = destinationObject.m_smtpSender; 
			m_smtpTo = destinationObject.m_smtpTo; 
			m_smtpCc = destinationObject.m_smtpCc;
			m_smtpSubject = destinationObject.m_smtpSubject; 
			m_smtpMessage = destinationObject.m_smtpMessage; 
			m_smtpUseAttachment = destinationObject.m_smtpUseAttachment;
			m_smtpFileType = destinationObject.m_smtpFileType; 
			m_smtpFilename = destinationObject.m_smtpFilename; 
			m_smtpAddExtension = destinationObject.m_smtpAddExtension; 
			m_smtpCreateUniqueFileName = destinationObject.m_smtpCreateUniqueFileName;
			m_smtpAttachmentsDisabled = destinationObject.m_smtpAttachmentsDisabled;
			m_ftpHost = destinationObject.m_ftpHost; 
			m_ftpPort = destinationObject.m_ftpPort; 
			m_ftpUser = destinationObject.m_ftpUser;
			m_ftpPassword = destinationObject.m_ftpPassword; 
			m_ftpAccount = destinationObject.m_ftpAccount; 
			m_ftpDirectory = destinationObject.m_ftpDirectory;
			m_ftpFileType = destinationObject.m_ftpFileType; 
			m_ftpFilename = destinationObject.m_ftpFilename; 
			m_ftpAddExtension = destinationObject.m_ftpAddExtension; 
			m_ftpCreateUniqueFileName = destinationObject.m_ftpCreateUniqueFileName; 
			m_cleanup = destinationObject.m_cleanup; 
			m_isDefaultOption = destinationObject.m_isDefaultOption; 
			m_isMultiDestination= destinationObject.m_isMultiDestination;			
			m_inboxUsersOverLimit = destinationObject.m_inboxUsersOverLimit;
			m_inboxGroupsOverLimit =  destinationObject.m_inboxGroupsOverLimit;
			m_inboxSelectedInboxes = destinationObject.m_inboxSelectedInboxes; 
			m_inboxSelectedGroups = destinationObject.m_inboxSelectedGroups; 
			m_inboxFileName = destinationObject.m_inboxFileName;	
			m_inboxFileType = destinationObject.m_inboxFileType; 
			m_inboxFilter = destinationObject.m_inboxFilter; 
			m_oldInboxFilter = destinationObject.m_oldInboxFilter; 
			m_doSearch = destinationObject.m_doSearch;
			m_inboxShowUsersOrGroups = destinationObject.m_inboxShowUsersOrGroups; 
			m_inboxCurrentlyUsed = destinationObject.m_inboxCurrentlyUsed; 
			m_inboxSendAsShortcut = destinationObject.m_inboxSendAsShortcut; 
			m_inboxGroupsInitDone = destinationObject.m_inboxGroupsInitDone; 
			m_inboxUsersInitDone = destinationObject.m_inboxUsersInitDone; 
			m_inboxShowRecipients = destinationObject.m_inboxShowRecipients;
			m_setDestinationAllowed=destinationObject.m_setDestinationAllowed;
			m_isDeliverPerUser=destinationObject.m_isDeliverPerUser;
			m_selectedDeliverPerUser=destinationObject.m_selectedDeliverPerUser;
			m_showDeliverPerUser = destinationObject.m_showDeliverPerUser;
			m_showDirPlaceholders = destinationObject.m_showDirPlaceholders;
			m_SMTPPackageAsZip = destinationObject.m_SMTPPackageAsZip;
			m_FTPPackageAsZip = destinationObject.m_FTPPackageAsZip;
			m_DIRPackageAsZip = destinationObject.m_DIRPackageAsZip;
			m_packageAsZip = destinationObject.m_packageAsZip;
			
			m_selectedUseDefaults = destinationObject.m_selectedUseDefaults;
			m_documents = destinationObject.m_documents;
			m_current_docID = destinationObject.m_current_docID;
			m_curFormat = destinationObject.m_curFormat;
			m_destinationPlugins = destinationObject.m_destinationPlugins;
			m_isComponent = destinationObject.m_isComponent;

			// SetSelectedDestinations reads Length, so a source with no selection would throw. The
			// check keeps the copy's array null instead.
			if(destinationObject.m_selectedDestinations != null)
				SetSelectedDestinations(destinationObject.m_selectedDestinations);
        } //end copy constructor

		//Document Wrapper functions
		protected IList m_documents;
		public IList Documents {
			get {return m_documents;}
			set {m_documents = value;}
		}
		/// <summary>
		/// Returns the first DocumentWrapper whose DocID matches, scanning in list order, so with
		/// duplicate ids the earliest entry wins. Returns null when nothing matches. A null
		/// Documents list throws NullReferenceException, and an element that is not a
		/// DocumentWrapper throws InvalidCastException.
		/// </summary>
		public DocumentWrapper GetDocFromID(int docID)
		{
			System.Collections.IEnumerator documents = m_documents.GetEnumerator();
			while(documents.MoveNext())
			{
				DocumentWrapper doc = (DocumentWrapper) documents.Current;
				if(doc.DocID == docID) return doc;
			}
			return null;
		}
		/// <summary>
		/// Uses the same linear scan as GetDocFromID, keyed on Current_docID. For example, with the
		/// default id 0 it returns a document whose DocID is 0, or null if there is none.
		/// </summary>
		public DocumentWrapper CurrentDoc {
			get {
				System.Collections.IEnumerator documents = m_documents.GetEnumerator();
				while(documents.MoveNext())
				{
					DocumentWrapper doc = (DocumentWrapper) documents.Current;
					if(doc.DocID == m_current_docID) return doc;
				}
				return null;
			}
		}
		
		/// <summary>
		/// Any exception, including a null Documents list or no matching document, makes this
		/// return false instead of throwing.
		/// </summary>
		public bool IsCurrentDocStatic {
			get {
				try {
					return CurrentDoc.IsStatic;
				} catch (Exception e) {
					return false;
				}
			}
		}
		/// <summary>
		/// Reads through CurrentDoc, so it throws NullReferenceException when no document matches
		/// Current_docID.
		/// </summary>
		public FormatOption[] SelectedFormats {
			get {return CurrentDoc.SelectedFormats;}
		}
		
		protected DestOption[] m_selectedDestinations;
		/// <summary>
		/// The setter stores clones in the same way as SetSelectedDestinations. A null value throws
		/// at value.Length.
		/// </summary>
		public DestOption[] SelectedDestinations {
			get {return m_selectedDestinations;} 
			set {
					m_selectedDestinations = new DestOption[value.Length];
					for(int i=0; i < value.Length; i++)
						m_selectedDestinations[i] = new DestOption(value[i]);
			}
		}
		
		//end Document Wrapper functions
		
		// begin genericized functions
		public String SelectedFormatReportID {
			// Walks the current document's selected formats and returns the SelectedReportID of
			// the first one whose FormatID equals CurrentFormat, using a case-sensitive ordinal
			// comparison. For example, with FormatIDs "x" and "y" and CurrentFormat "y", it
			// returns the second entry's report id. It returns null when none match, and throws if
			// there is no current document, if SelectedFormats is null, or if a FormatID is null.
			get {
				for(int i = 0; i < CurrentDoc.SelectedFormats.Length; i++)
					if(CurrentDoc.SelectedFormats[i].FormatID.Equals(CurrentFormat))
						return CurrentDoc.SelectedFormats[i].SelectedReportID;
				return null;
			}
		}
		
		/// <summary>
		/// Cleared by SerializeDestinationObject before serializing, so it does not survive a round
		/// trip.
		/// </summary>
		protected Hashtable m_destinationPlugins=null;
		public Hashtable DestinationPlugins {
			get {return m_destinationPlugins;}
			set {m_destinationPlugins = value;}
		}
		
		/// <summary>
		/// Stored by reference. The setter does not copy the array.
		/// </summary>
		protected bool[] m_selectedUseDefaults;
		public bool[] SelectedUseDefaults {
			get {return m_selectedUseDefaults;}
			set {m_selectedUseDefaults = value;}
		}
		
		protected String m_curFormat;
		public String CurrentFormat {
			get {return m_curFormat;}
			set {m_curFormat = value;}
		}
		
		/// <summary>
		/// Cleared by SerializeDestinationObject, and not carried over by the copy constructor.
		/// </summary>
		protected CrystalDecisions.Enterprise.InfoObjects m_obj;
    	public CrystalDecisions.Enterprise.InfoObjects Obj {
    		get { return m_obj; } 
    		set { m_obj = value; }
    	} //end getObj
	
		/// <summary>
		/// The id CurrentDoc looks for in Documents. Exposed as Current_docID.
		/// </summary>
		protected int m_current_docID;
		
		protected bool m_showDirPlaceholders;
		public bool ShowDirPlaceholders{
			get {return m_showDirPlaceholders;} 
			set {m_showDirPlaceholders = value;}
		}
		
		protected bool m_isComponent;
		
		protected bool m_isDeliverPerUser;
		protected bool[] m_selectedDeliverPerUser;
		protected bool m_showDeliverPerUser;

		/// <summary>
		/// Read-only alias of IsDeliverPerUser over the same field.
		/// </summary>
		public bool GetIsDeliverPerUser
		{
			get { return m_isDeliverPerUser;}
		}

		public bool IsDeliverPerUser
		{
			get { return m_isDeliverPerUser;}
			set { m_isDeliverPerUser = value;}
		}
		
		public bool ShowDeliverPerUser
		{
			get { return m_showDeliverPerUser;}
			set { m_showDeliverPerUser = value;}
		}
		
		public bool[] SelectedDeliverPerUser
		{
			get { return m_selectedDeliverPerUser;}
			set {m_selectedDeliverPerUser = value;}
		}

		/// <summary>
		/// Not copied by the copy constructor, and set to null before serialization.
		/// </summary>
		protected CrystalDecisions.Enterprise.InfoObjects m_destPlugins;

		public CrystalDecisions.Enterprise.InfoObjects DestPluginObjects
		{
			get { return m_destPlugins;}
			set { m_destPlugins = value;}			
		}
		
		protected bool m_cleanup;
		/// <summary>
		/// Cleanup has only a setter, so the value is read back through IsCleanup.
		/// </summary>
		public bool IsCleanup {get{return m_cleanup;}}
		public bool Cleanup {
			set {m_cleanup = value;}
		}
		
		// property DestinationName
		// {
		protected String m_destinationName;
		public String DestinationName {
			get {return m_destinationName; } 
			set {m_destinationName = value;}  
		}
		// }
		
		// property DISK_AddExtension
		// { 	
		protected bool m_diskAddExtension;
		/// <summary>
		/// Convert.ToString on a bool yields "True" or "False", and ToLower turns that into "true"
		/// or "false". For example, DiskAddExtension = true gives "true".
		/// </summary>
		public String IsDiskAddExtension { 
			get {return Convert.ToString(DiskAddExtension).ToLower();}  
		}
		public bool DiskAddExtension { 
			get {return m_diskAddExtension;}  
			set { m_diskAddExtension = value; }
		}
		// }
		
		// property DISK_CreateUniqueFileName
		// {
		protected bool m_diskCreateUniqueFileName;
		/// <summary>
		/// Yields "true" or "false" by the same conversion as IsDiskAddExtension. The default true
		/// gives "true".
		/// </summary>
		public String IsDiskCreateUniqueFileName
		{
			get {return Convert.ToString(DiskCreateUniqueFileName).ToLower();}
		}
		public bool DiskCreateUniqueFileName 
		{
			get {return m_diskCreateUniqueFileName;}
			set { m_diskCreateUniqueFileName = value; }
		}
		// }
		
		// property DISK_Directory
		// {
		protected String m_diskDirectory;
		public String DiskDirectory {
			get {return m_diskDirectory;} 
			set{m_diskDirectory = value;}
		}
		// }
		
		// property DISK_Filename
		// {
		protected String m_diskFilename;  
		public String DiskFilename {
			get {return m_diskFilename;} 
			set{m_diskFilename = value;}
		}
		// }
		
		// property DISK_FileType
		// {
		protected String m_diskFileType;  
		public String DiskFileType {
			get {return m_diskFileType;} 
			set{m_diskFileType = value;}
		}
		// }
		
		// property DISK_Password
		// {
		protected String m_diskPassword;  
		public String DiskPassword {
			get {return m_diskPassword;} 
			set{m_diskPassword = value;}
		}
		// }
		// property DISK_User
		// {
		protected String m_diskUser;		
		public String DiskUser {
			get {return m_diskUser;} 
			set{m_diskUser = value;}
		}
		// }
		
		// property doSearch
		// {
		protected bool m_doSearch;
		public bool DoSearch {
			get {return m_doSearch;} 
			set {m_doSearch = value;}
		}
		// }
		
		// property FTP_Account
		// {
		protected String m_ftpAccount;
		public String FtpAccount {
			get {return m_ftpAccount;} 
			set{m_ftpAccount = value;}
		}
		// }
		
		// property FTP_AddExtension
		// {
		protected bool m_ftpAddExtension;
		/// <summary>
		/// Yields "true" or "false" from FtpAddExtension. The default false gives "false".
		/// </summary>
		public String IsFtpAddExtension { 
			get { return Convert.ToString(FtpAddExtension).ToLower();}
		}
		public bool FtpAddExtension { 
			get {return m_ftpAddExtension;} 
			set {m_ftpAddExtension = value;}
		}
		// }
		
		// property FTP_CreateUniqueFileName
		// {
		protected bool m_ftpCreateUniqueFileName;
		/// <summary>
		/// Yields "true" or "false" from FtpCreateUniqueFileName. The default true gives "true".
		/// </summary>
		public String IsFtpCreateUniqueFileName { 
			get { return Convert.ToString(FtpCreateUniqueFileName).ToLower();}
		}
		public bool FtpCreateUniqueFileName { 
			get {return m_ftpCreateUniqueFileName;} 
			set {m_ftpCreateUniqueFileName = value;}
		}
		// } 
		
		// property FTP_Directory
		// {
		protected String m_ftpDirectory;
		public String FtpDirectory {
			get {return m_ftpDirectory;} 
			set{m_ftpDirectory = value;}
		}
		// }
		
		// property FTP_Filename
		// {
		protected String m_ftpFilename;
		public String FtpFilename {
			get {return m_ftpFilename;} 
			set{m_ftpFilename = value;}
		}
		// }
		
		// property FTP_FileType
		// {
		protected String m_ftpFileType;
		public String FtpFileType {
			get {return m_ftpFileType;} 
			set{m_ftpFileType = value;}
		}
		// }
		
		// property FTP_Host
		// {
		protected String m_ftpHost;
		public String FtpHost {
			get {return m_ftpHost;} 
			set{m_ftpHost = value;}
		}
		// }
		
		// property FTP_Password
		// {
		protected String m_ftpPassword;
		public String FtpPassword {
			get {return m_ftpPassword;} 
			set{m_ftpPassword = value;}
		}
		// }
		
		// property FTP_Port
		// {				
		protected int m_ftpPort;
		/// <summary>
		/// The value is stored with no range check, so any int is kept, including zero or negative
		/// values.
		/// </summary>
		public int FtpPort {
			get {return m_ftpPort;}
			set {m_ftpPort = value;}
		}
		// }
		
		// property FTP_User
		// {
		protected String m_ftpUser;				
		public String FtpUser {
			get {return m_ftpUser;} 
			set{m_ftpUser = value;}
		}
		// }
		
		// property inboxCurrentlyUsed
		// {
		protected String m_inboxCurrentlyUsed;
		public String InboxCurrentlyUsed { 
			get {return m_inboxCurrentlyUsed;} 
			set{m_inboxCurrentlyUsed = value;}
		}
		// }
		
		// property inboxFileName
		// {
		protected String m_inboxFileName;	
		public String InboxFileName { 
			get {return m_inboxFileName;} 
			set{ m_inboxFileName = value;}
		}
		// }
		
		// property inboxFileType
		// {
		protected String m_inboxFileType;	
		public String InboxFileType { 
			get {return m_inboxFileType;} 
			set{ m_inboxFileType = value;}
		}
		// }
		
		// property inboxFilter
		// {	
		protected String m_inboxFilter;	
		public String InboxFilter { 
			get {return m_inboxFilter;} 
			set{ m_inboxFilter = value;}
		}
		// }
		// property inboxGroups
		// {		
		protected IList m_inboxGroups;	
		public IList InboxGroups { 
			get {return m_inboxGroups;} 
			set{m_inboxGroups = value;}
		}
		// property inboxGroupsInitDone
		// {				
		protected bool m_inboxGroupsInitDone;
		/// <summary>
		/// Read-only alias of InboxGroupsInitDone over the same field.
		/// </summary>
		public bool IsInboxGroupsInitDone { 
			get {return m_inboxGroupsInitDone;}
		}
		
		public bool InboxGroupsInitDone { 
			get {return m_inboxGroupsInitDone;}
			set {m_inboxGroupsInitDone = value;}
		}
		
		// property inboxGroupsOverLimit
		// {
		protected bool m_inboxGroupsOverLimit;
		/// <summary>
		/// The over-limit flag is read here and written through the set-only InboxGroupsOverLimit.
		/// </summary>
		public bool IsInboxGroupsOverLimit { 
			get {return m_inboxGroupsOverLimit;} 
		}
		
		public bool InboxGroupsOverLimit { 
			set {m_inboxGroupsOverLimit = value;}
		}
		// }
		// property inboxSelectedGroups
		// {
		protected String m_inboxSelectedGroups;
		public String InboxSelectedGroups {
			get { return m_inboxSelectedGroups; } 
			set { m_inboxSelectedGroups = value; }
		}
		// }
		// property inboxSelectedInboxes
		// {
		protected String m_inboxSelectedInboxes;	
		public String InboxSelectedInboxes { 
			get {return m_inboxSelectedInboxes;} 
			set{m_inboxSelectedInboxes = value;}
		}
		// }
		// property inboxSendAsShortcut
		// {						
		protected bool m_inboxSendAsShortcut; 
		public bool InboxSendAsShortcut { 
			get {return m_inboxSendAsShortcut;}
			set {m_inboxSendAsShortcut = value;}
		}
		// }
		
		public bool IsInboxSendAsShortcut { 
			get {return m_inboxSendAsShortcut;}
		}
		protected bool m_inboxShowRecipients;
		/// <summary>
		/// Read side of the flag. InboxShowRecipients below is set-only and writes the same field.
		/// </summary>
		public bool IsInboxShowRecipients { 
			get {return m_inboxShowRecipients;}
		}
		public bool InboxShowRecipients { 
			set {m_inboxShowRecipients = value;}
		}
		// property inboxShowUsersOrGroups
		// {
		protected String m_inboxShowUsersOrGroups;
		public String InboxShowUsersOrGroups {
			get {return m_inboxShowUsersOrGroups;}
			set {m_inboxShowUsersOrGroups = value;}
		}
		// }
		// property inboxUsers
		// {
		protected IList m_inboxUsers;
		public IList InboxUsers {
			get {return m_inboxUsers;}
			set { m_inboxUsers = value;}
		} 
		/// <summary>
		/// Second name for the inbox users list: Inboxes and InboxUsers read and write the same
		/// field.
		/// </summary>
		public IList Inboxes {
			get {return m_inboxUsers;}
			set { m_inboxUsers = value;}
		} 
		// }
		// property inboxUsersInitDone
		// { 
		protected bool m_inboxUsersInitDone;
		public bool InboxUsersInitDone { 
			get {return m_inboxUsersInitDone;} 
			set {m_inboxUsersInitDone = value;}
		}
		
		/// <summary>
		/// Read-only alias of InboxUsersInitDone.
		/// </summary>
		public bool IsInboxUsersInitDone { 
			get {return m_inboxUsersInitDone;}
		}
		// }
		// property inboxUsersOverLimit
		// {
		protected bool m_inboxUsersOverLimit;
		/// <summary>
		/// The over-limit flag is read here and written through the set-only InboxUsersOverLimit.
		/// </summary>
		public bool IsInboxUsersOverLimit { 
			get {return m_inboxUsersOverLimit;} 
		} 
		
		public bool InboxUsersOverLimit { 
			set {m_inboxUsersOverLimit = value;}
		}
		// }
		
		// property isDefaultOption
		// {
		protected bool m_isDefaultOption;		
		public bool IsDefaultOption { 
			get {return m_isDefaultOption; } 
			set { m_isDefaultOption = value;} 
		}
		/// <summary>
		/// Read-only alias of IsDefaultOption over the same field.
		/// </summary>
		public bool IsIsDefaultOption { 
			get {return m_isDefaultOption; } 
		}
		// }
		
		// property isMultiDestination
		// {
		protected bool m_isMultiDestination;		
		public bool IsMultiDestination { 
			get {return m_isMultiDestination; } 
			set { m_isMultiDestination = value;} 
		}
		/// <summary>
		/// Read-only alias of IsMultiDestination over the same field.
		/// </summary>
		public bool IsIsMultiDestination { 
			get {return m_isMultiDestination; } 
		}
		// }
		// property nextDestinationName
		// {
		protected String m_nextDestinationName;
		public String NextDestinationName { 
			get { return m_nextDestinationName; }
			set { m_nextDestinationName = value;}
		}
		// }
		
		// property oldInboxFilter
		// {
		protected String m_oldInboxFilter;
		public String OldInboxFilter { 
			get {return m_oldInboxFilter; }
			set { m_oldInboxFilter = value; }
		}
		// }
		
		// property sendToChoice
		// {
		protected String m_sendToChoice;
		public String SendToChoice { 
			get {return m_sendToChoice; } 
			set {m_sendToChoice = value;}
		}
		// }
		
		// property SetDestinationAllowed
		// {
		protected bool m_setDestinationAllowed;
		public bool SetDestinationAllowed { 
			get {return m_setDestinationAllowed; } 
			set {m_setDestinationAllowed =value;}
		}
		// }
		
		// property ShowUnmanagedDestinations
		// {
		protected bool m_showUnmanagedDestinations;
		/// <summary>
		/// Read-only alias of ShowUnmanagedDestinations over the same field.
		/// </summary>
		public bool IsShowUnmanagedDestinations { 
			get {return m_showUnmanagedDestinations;} 
		}
		public bool ShowUnmanagedDestinations { 
			get {return m_showUnmanagedDestinations;} 
			set {m_showUnmanagedDestinations = value;}
		}
		// }
		
		// property SMTP_AddExtension
		// {
		protected bool m_smtpAddExtension;
		/// <summary>
		/// Yields "true" or "false" from SmtpAddExtension by the same conversion as the other Is…
		/// string properties.
		/// </summary>
		public String IsSmtpAddExtension { 
 			get {return Convert.ToString(SmtpAddExtension).ToLower();}
		}	
		public bool SmtpAddExtension { 
			get {return m_smtpAddExtension;} 
			set {m_smtpAddExtension = value;}
		}
		// }
		
		// property SMTP_AttachmentsDisabled
		// {
		protected bool m_smtpAttachmentsDisabled;
		public bool SmtpAttachmentsDisabled { 
			get {return m_smtpAttachmentsDisabled;}
			set {m_smtpAttachmentsDisabled = value;}
		}
		/// <summary>
		/// Yields "true" or "false" from SmtpAttachmentsDisabled.
		/// </summary>
		public String IsSmtpAttachmentsDisabled { 
			get {return Convert.ToString(SmtpAttachmentsDisabled).ToLower();}
		}	
		// }
		// property SMTP_Cc
		// {
		protected String m_smtpCc;
		public String SmtpCc { 
			get {return m_smtpCc;} 
			set{m_smtpCc = value;}
		}
		// }
		// property SMTP_CreateUniqueFileName
		// {
		protected bool m_smtpCreateUniqueFileName;
		/// <summary>
		/// Yields "true" or "false" from SmtpCreateUniqueFileName. The default true gives "true".
		/// </summary>
		public String IsSmtpCreateUniqueFileName { 
			get {return Convert.ToString(SmtpCreateUniqueFileName).ToLower();}
		}
		public bool SmtpCreateUniqueFileName { 
			get {return m_smtpCreateUniqueFileName;} 
			set { m_smtpCreateUniqueFileName = value;}
		}
		// }
		// property SMTP_Filename
		// {
		protected String m_smtpFilename;
		public String SmtpFilename { 
			get {return m_smtpFilename;} 
			set{ m_smtpFilename = value;}
		}
		// }
		// property SMTP_FileType
		// {
		protected String m_smtpFileType;
		public String SmtpFileType { 
			get {return m_smtpFileType;} 
			set{ m_smtpFileType = value;}
		}
		// }
		// property SMTP_Message
		// {
		protected String m_smtpMessage;
		public String SmtpMessage { 
			get {return m_smtpMessage;} 
			set{m_smtpMessage = value;}
		}
		// }
		// property SMTP_Sender
		// {
		protected String m_smtpSender;
		public String SmtpSender { 
			get {return m_smtpSender;} 
			set{ m_smtpSender = value;}
		}
		// }
		// property SMTP_Subject
		// {
		protected String m_smtpSubject;
		public String SmtpSubject { 
			get {return m_smtpSubject;} 
			set {m_smtpSubject = value;}
		}
		// }
		// property SMTP_To
		// {
		protected String m_smtpTo;
		public String SmtpTo { 
			get {return m_smtpTo;} 
			set { m_smtpTo = value;}
		}
		// }
		// property SMTP_UseAttachment
		// {
		protected bool m_smtpUseAttachment;
		/// <summary>
		/// The flag is read here and written through the set-only SmtpUseAttachment.
		/// </summary>
		public bool IsSmtpUseAttachment { 
			get {return m_smtpUseAttachment;} 
		}
		public bool SmtpUseAttachment { 
			set {m_smtpUseAttachment = value;}
		}
		// }
		// begin: zip option additions
		protected bool m_SMTPPackageAsZip;
		public bool SMTPPackageAsZip { 
			get {return m_SMTPPackageAsZip;} 
			set { m_SMTPPackageAsZip = value;}
		}
		protected bool m_FTPPackageAsZip;
		public bool FTPPackageAsZip { 
			get {return m_FTPPackageAsZip;} 
			set { m_FTPPackageAsZip = value;}
		}
		protected bool m_DIRPackageAsZip;
		public bool DIRPackageAsZip { 
			get {return m_DIRPackageAsZip;} 
			set { m_DIRPackageAsZip = value;}
		}
		protected bool m_packageAsZip;
		public bool PackageAsZip { 
			get {return m_packageAsZip;} 
			set { m_packageAsZip = value;}
		}
		// end: zip option additions
		public int Current_docID {
			get{return m_current_docID;}
			set {m_current_docID = value;}
		}
		
		/// <summary>
		/// Set-only. The value is read back through IsIsComponent.
		/// </summary>
		public bool IsComponent {set {m_isComponent = value;} }
		public bool IsIsComponent {
			get {return m_isComponent;}
		}

		
		//WebRpt Serialization functions
		public static String SerializeDestinationObject(WebIDestinationFormat bean)
		{
			// The three assignments below change the bean passed in, not a copy, so after this
			// call the caller's object has Obj, DestPluginObjects and DestinationPlugins set to
			// null.
			MemoryStream byteOut = new MemoryStream();
			bean.Obj = null;
			bean.DestPluginObjects = null;
			bean.DestinationPlugins = null;
			try
			{
				
				// BinaryFormatter writes the whole object graph. Every object reachable from the
				// bean must be of a [Serializable] type, or a SerializationException escapes,
				// because only IOException is caught here.
				BinaryFormatter objOut = new BinaryFormatter();
				objOut.Serialize(byteOut, bean);
				byteOut.Close();
			}catch(System.IO.IOException e){}	
			// MemoryStream.ToArray still returns the written bytes after Close. The bytes are
			// turned into a string by EncodeUtils.base64Encode, and DeserializeDestinationObject
			// reverses this with base64Decode.
			return EncodeUtils.base64Encode(byteOut.ToArray());
		}
		
		public static WebIDestinationFormat DeserializeDestinationObject(String val)
		{
			// Decoding runs before the try block, so any exception from base64Decode reaches the
			// caller rather than becoming null.
			byte [] utf8Data =  EncodeUtils.base64Decode(val);
			MemoryStream byteIn = new MemoryStream(utf8Data);
			WebIDestinationFormat result=null;
			try
			{						
				BinaryFormatter objIn = new BinaryFormatter();
				// The binder is checked for each type named in the stream before deserialization
				// proceeds, so a stream naming any type outside its list fails.
				objIn.Binder = new DestinationTypeBinder();
				// Any failure in this block, whether a rejected type, corrupt data or a root
				// object of another class (InvalidCastException), is caught, and the method
				// returns null.
				result = (WebIDestinationFormat)objIn.Deserialize(byteIn);
				byteIn.Close();
			}catch(Exception e){}
			
			return result;
		}
		
		// Accepts only the types a destination object is made of.
		private sealed class DestinationTypeBinder : SerializationBinder
		{
			/// <summary>
			/// Resolves the type from "typeName, assemblyName" without throwing when it is unknown.
			/// An array is judged by its element type. For example, DestOption[] resolves to
			/// DestOption, whose declaring type is WebIDestinationFormat, so it is allowed. Also
			/// allowed are this class itself, its nested types, primitives, String and ArrayList.
			/// An unresolved type, or a type such as Hashtable, ends in SerializationException.
			/// </summary>
			public override Type BindToType(String assemblyName, String typeName)
			{
				Type type = Type.GetType(typeName + ", " + assemblyName, false);
				Type element = type != null && type.IsArray ? type.GetElementType() : type;
				if (element != null && (element == typeof(WebIDestinationFormat) || element.DeclaringType == typeof(WebIDestinationFormat)
					|| element.IsPrimitive || element == typeof(String) || element == typeof(ArrayList)))
					return type;
				throw new SerializationException("Type not allowed: " + typeName);
			}
		}
		
		/// <summary>
		/// Replaces the selection with clones of the given options, the same as the
		/// SelectedDestinations setter. A null argument throws at destOptions.Length, which is why
		/// the copy constructor checks for null first.
		/// </summary>
		public void SetSelectedDestinations(DestOption[] destOptions) 
		{
			m_selectedDestinations = new DestOption[destOptions.Length];
			for(int i=0; i < destOptions.Length; i++)
				m_selectedDestinations[i] = new DestOption(destOptions[i]);
		}		
		
	
	}   // end class WebIDestinationFormat
} // end namespace 
