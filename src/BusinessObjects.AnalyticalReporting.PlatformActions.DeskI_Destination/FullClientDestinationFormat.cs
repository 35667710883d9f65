/*
 * Holds the full set of choices for sending documents to disk, SMTP, FTP and inbox destinations,
 * along with the list of documents, their selected formats and the selected destinations, all in
 * one object. Callers fill the object through its properties. SerializeDestinationObject then
 * strips the enterprise objects and the plugin table, writes the rest with BinaryFormatter and
 * encodes the bytes as a string. DeserializeDestinationObject reverses this and admits only the
 * types that RestrictedTypeBinder allows. CurrentDoc, SelectedFormats and
 * SelectedFormatReportID/Name scan Documents for Current_docID on every read, so Documents and
 * Current_docID must be set before they are used. The nested DocumentWrapper, FormatOption and
 * DestOption classes copy their arrays element by element, while the outer copy constructor shares
 * most reference members with its source.
 */
namespace BusinessObjects.AnalyticalReporting.PlatformActions.DeskI_Destination
{
    using System;
    using System.IO;
    using System.Collections;
    using System.Reflection;
    using System.Runtime.Serialization;
    using BusinessObjects.CELIB.Conversion;
    using CrystalDecisions.Enterprise;
    using System.Runtime.Serialization.Formatters.Binary;

    [Serializable]
    public class FullClientDestinationFormat
    {
        /// <summary>
        /// Sets every option to its starting value. Strings are mostly empty and file types are
        /// "default". Disk, SMTP and FTP start with unique file names on and extensions off, and
        /// the inbox view starts on "users". Document, format and destination state is null or
        /// empty, so nothing is selected until a caller sets it. The four PackageAsZip flags and
        /// m_destPlugins are not assigned here, so they keep the defaults false and null.
        /// </summary>
        public FullClientDestinationFormat()
        {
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
            // Port 21 is the standard FTP control port and stays in use until a caller sets
            // FtpPort.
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
            m_isMultiDestination = false;

            // 150 is only the initial capacity of each ArrayList; both lists start empty and can
            // grow past it.
            m_inboxUsers = new ArrayList(150);
            m_inboxGroups = new ArrayList(150);
            m_inboxUsersOverLimit = false;
            m_inboxGroupsOverLimit = false;
            m_inboxSelectedInboxes = "";
            m_inboxSelectedGroups = "";
            // Unlike the other inbox strings, the inbox file name starts as null rather than
            // empty.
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
            m_setDestinationAllowed = false;
            m_isDeliverPerUser = true;
            m_selectedDeliverPerUser = null;
            m_showDeliverPerUser = false;
            m_showDirPlaceholders = false;
            m_documents = null;
            // Zero is the starting current document ID. CurrentDoc finds nothing until Documents
            // holds a wrapper with that ID, and while m_documents is null its foreach throws
            // NullReferenceException.
            m_current_docID = 0;
            m_curFormat = "";
            m_destinationPlugins = null;
            m_selectedUseDefaults = null;
            m_selectedDestinations = null;
            m_isComponent = false;
        }

        /// <summary>
        /// Copies every option from destinationObject. m_obj and m_destPlugins are not copied and
        /// stay null. A null destinationObject throws NullReferenceException on the first field
        /// read.
        /// </summary>
        public FullClientDestinationFormat(FullClientDestinationFormat destinationObject)
        {
            
            // The lists are assigned by reference, not cloned, so adding a user to the copy's
            // InboxUsers also adds it to the source's. The same sharing applies to m_documents,
            // m_selectedUseDefaults, m_selectedDeliverPerUser and m_destinationPlugins below.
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
            m_isMultiDestination = destinationObject.m_isMultiDestination;
            m_inboxUsersOverLimit = destinationObject.m_inboxUsersOverLimit;
            m_inboxGroupsOverLimit = destinationObject.m_inboxGroupsOverLimit;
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
            m_setDestinationAllowed = destinationObject.m_setDestinationAllowed;
            m_isDeliverPerUser = destinationObject.m_isDeliverPerUser;
            m_selectedDeliverPerUser = destinationObject.m_selectedDeliverPerUser;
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

            // Only the selected destinations are copied element by element, through
            // SetSelectedDestinations. Changing IsSelected on the copy's DestOption objects
            // therefore leaves the source unchanged. A null source array leaves the field null
            // instead of throwing inside the copy loop.
            if (destinationObject.m_selectedDestinations != null)
                SetSelectedDestinations(destinationObject.m_selectedDestinations);
        }

        /// <summary>
        /// Each element must be a DocumentWrapper, because the foreach loops in GetDocFromID and
        /// CurrentDoc cast every entry and throw InvalidCastException on anything else.
        /// </summary>
        public IList Documents
        {
            get { return this.m_documents; }
            set { this.m_documents = value; }
        }

        /// return the document corresponding to docID
        public DocumentWrapper GetDocFromID(int docID)
        {
            // Linear scan that returns the first wrapper with a matching DocID, so later
            // duplicates are never reached. An unmatched ID yields null, and a null Documents list
            // throws NullReferenceException.
            foreach (DocumentWrapper doc in this.m_documents)
            {
                if (doc.DocID == docID) return doc;
            }

            return null;
        }

        /// return the current document
        public DocumentWrapper CurrentDoc
        {
            // Same scan as GetDocFromID, keyed by m_current_docID and repeated on every read. For
            // example, with wrappers whose IDs are 3 and 7 and Current_docID 7, the second wrapper
            // is returned; with Current_docID 5 the result is null.
            get
            {
                foreach (DocumentWrapper doc in this.m_documents)
                {
                    if (doc.DocID == this.m_current_docID) return doc;
                }

                return null;
            }
        }

        /// get whether the current document is static
        public bool IsCurrentDocStatic
        {
            get
            {
                // Any exception is reported as "not static" instead of propagating. That includes
                // a null Documents list and no wrapper matching Current_docID, where CurrentDoc
                // returns null and reading IsStatic throws.
                try
                {
                    return this.CurrentDoc.IsStatic;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        /// list of currently selected formats for the current document
        public FormatOption[] SelectedFormats
        {
            get 
            {
                // There is no null check, so this throws NullReferenceException when there is no
                // current document. It returns the wrapper's own array, so changes to its elements
                // change the document's formats.
                return this.CurrentDoc.SelectedFormats;
            }
        }

        /// return list of selected destinations
        public DestOption[] SelectedDestinations
        {
            get { return m_selectedDestinations; }
            // The setter stores fresh DestOption copies, so later changes to the caller's elements
            // do not reach this object. A null value throws at value.Length. The getter hands out
            // the internal array itself.
            set
            {
                m_selectedDestinations = new DestOption[value.Length];
                for (int k = 0; k < value.Length; k++)
                    m_selectedDestinations[k] = new DestOption(value[k]);
            }
        }

        public string SelectedFormatReportID
        {
            get
            {
                // Returns the report ID of the first selected format whose FormatID equals
                // CurrentFormat. For example, with formats "A" and "B" and CurrentFormat "B", the
                // second entry's SelectedReportID is returned; with no match the result is null.
                // CurrentDoc is rescanned on each access inside the loop. A missing current
                // document, a null SelectedFormats array or a null FormatID throws.
                for (int k = 0; k < this.CurrentDoc.SelectedFormats.Length; k++)
                    if (this.CurrentDoc.SelectedFormats[k].FormatID.Equals(this.CurrentFormat)) return this.CurrentDoc.SelectedFormats[k].SelectedReportID;
                return null;
            }
        }

        public string SelectedFormatReportName
        {
            get
            {
                // Same lookup as SelectedFormatReportID, but returns the report name of the format
                // that matches CurrentFormat, or null when none matches.
                for (int k = 0; k < this.CurrentDoc.SelectedFormats.Length; k++)
                    if (this.CurrentDoc.SelectedFormats[k].FormatID.Equals(this.CurrentFormat)) return this.CurrentDoc.SelectedFormats[k].SelectedReportName;
                return null;
            }
        }

        /// <summary>
        /// SerializeDestinationObject sets this table to null before writing, so it never survives
        /// a serialize and deserialize round trip.
        /// </summary>
        public Hashtable DestinationPlugins
        {
            get { return m_destinationPlugins; }
            set { m_destinationPlugins = value; }
        }

        /// <summary>
        /// The setter stores the caller's array without copying it, and the copy constructor shares
        /// the same array.
        /// </summary>
        public bool[] SelectedUseDefaults
        {
            get { return m_selectedUseDefaults; }
            set { m_selectedUseDefaults = value; }
        }

        /// <summary>
        /// This is the format ID that SelectedFormatReportID and SelectedFormatReportName compare
        /// against FormatOption.FormatID.
        /// </summary>
        public string CurrentFormat
        {
            get { return m_curFormat; }
            set { m_curFormat = value; }
        }

        /// <summary>
        /// SerializeDestinationObject clears this, so it is null after deserialization and must be
        /// set again.
        /// </summary>
        public InfoObjects Obj
        {
            get { return m_obj; }
            set { m_obj = value; }
        }

        public bool ShowDirPlaceholders
        {
            get { return m_showDirPlaceholders; }
            set { m_showDirPlaceholders = value; }
        }

        /// <summary>
        /// Read-only alias of IsDeliverPerUser over the same field.
        /// </summary>
        public bool GetIsDeliverPerUser
        {
            get { return this.m_isDeliverPerUser; }
        }

        public bool IsDeliverPerUser
        {
            get { return m_isDeliverPerUser; }
            set { m_isDeliverPerUser = value; }
        }

        public bool ShowDeliverPerUser
        {
            get { return m_showDeliverPerUser; }
            set { m_showDeliverPerUser = value; }
        }

        public bool[] SelectedDeliverPerUser
        {
            get { return m_selectedDeliverPerUser; }
            set { m_selectedDeliverPerUser = value; }
        }

        /// <summary>
        /// Also cleared by SerializeDestinationObject, and not carried over by the copy
        /// constructor.
        /// </summary>
        public InfoObjects DestPluginObjects
        {
            get { return m_destPlugins; }
            set { m_destPlugins = value; }
        }

        /// <summary>
        /// The cleanup flag is read through IsCleanup and written through the set-only Cleanup. The
        /// SMTP attachment, inbox recipients, over-limit and component flags below use the same
        /// split between a getter and a separate setter.
        /// </summary>
        public bool IsCleanup
        {
            get { return m_cleanup; }
        }

        public bool Cleanup
        {
            set { m_cleanup = value; }
        }

        public string DestinationName
        {
            get { return m_destinationName; }
            set { m_destinationName = value; }
        }

        /// <summary>
        /// Convert.ToString on a bool gives "True" or "False", and ToLower turns that into "true"
        /// or "false". The other Is...AddExtension, Is...CreateUniqueFileName and
        /// IsSmtpAttachmentsDisabled string properties produce their values the same way.
        /// </summary>
        public string IsDiskAddExtension
        {
            get { return Convert.ToString(this.DiskAddExtension).ToLower(); }
        }

        public bool DiskAddExtension
        {
            get { return m_diskAddExtension; }
            set { m_diskAddExtension = value; }
        }

        public string IsDiskCreateUniqueFileName
        {
            get { return Convert.ToString(this.DiskCreateUniqueFileName).ToLower(); }
        }

        public bool DiskCreateUniqueFileName
        {
            get { return m_diskCreateUniqueFileName; }
            set { m_diskCreateUniqueFileName = value; }
        }

        public string DiskDirectory
        {
            get { return m_diskDirectory; }
            set { m_diskDirectory = value; }
        }

        public string DiskFilename
        {
            get { return m_diskFilename; }
            set { m_diskFilename = value; }
        }

        public string DiskFileType
        {
            get { return m_diskFileType; }
            set { m_diskFileType = value; }
        }

        public string DiskPassword
        {
            get { return m_diskPassword; }
            set { m_diskPassword = value; }
        }

        public string DiskUser
        {
            get { return m_diskUser; }
            set { m_diskUser = value; }
        }

        public bool DoSearch
        {
            get { return m_doSearch; }
            set { m_doSearch = value; }
        }

        public string FtpAccount
        {
            get { return m_ftpAccount; }
            set { m_ftpAccount = value; }
        }

        public string IsFtpAddExtension
        {
            get { return Convert.ToString(this.FtpAddExtension).ToLower(); }
        }

        public bool FtpAddExtension
        {
            get { return m_ftpAddExtension; }
            set { m_ftpAddExtension = value; }
        }

        public string IsFtpCreateUniqueFileName
        {
            get { return Convert.ToString(this.FtpCreateUniqueFileName).ToLower(); }
        }

        public bool FtpCreateUniqueFileName
        {
            get { return m_ftpCreateUniqueFileName; }
            set { m_ftpCreateUniqueFileName = value; }
        }

        public string FtpDirectory
        {
            get { return m_ftpDirectory; }
            set { m_ftpDirectory = value; }
        }

        public string FtpFilename
        {
            get { return m_ftpFilename; }
            set { m_ftpFilename = value; }
        }

        public string FtpFileType
        {
            get { return m_ftpFileType; }
            set { m_ftpFileType = value; }
        }

        public string FtpHost
        {
            get { return m_ftpHost; }
            set { m_ftpHost = value; }
        }

        public string FtpPassword
        {
            get { return m_ftpPassword; }
            set { m_ftpPassword = value; }
        }

        /// <summary>
        /// Starts at 21 from the default constructor; no range check is made on values set here.
        /// </summary>
        public int FtpPort
        {
            get { return m_ftpPort; }
            set { m_ftpPort = value; }
        }

        public string FtpUser
        {
            get { return m_ftpUser; }
            set { m_ftpUser = value; }
        }

        public string InboxCurrentlyUsed
        {
            get { return m_inboxCurrentlyUsed; }
            set { m_inboxCurrentlyUsed = value; }
        }

        public string InboxFileName
        {
            get { return m_inboxFileName; }
            set { m_inboxFileName = value; }
        }

        public string InboxFileType
        {
            get { return m_inboxFileType; }
            set { m_inboxFileType = value; }
        }

        public string InboxFilter
        {
            get { return m_inboxFilter; }
            set { m_inboxFilter = value; }
        }

        public IList InboxGroups
        {
            get { return m_inboxGroups; }
            set { m_inboxGroups = value; }
        }

        /// <summary>
        /// Getter-only twin of InboxGroupsInitDone, reading the same field.
        /// </summary>
        public bool IsInboxGroupsInitDone
        {
            get { return m_inboxGroupsInitDone; }
        }

        public bool InboxGroupsInitDone
        {
            get { return m_inboxGroupsInitDone; }
            set { m_inboxGroupsInitDone = value; }
        }

        /// <summary>
        /// Paired with the set-only InboxGroupsOverLimit. Nothing in this class changes the flag
        /// after construction.
        /// </summary>
        public bool IsInboxGroupsOverLimit
        {
            get { return m_inboxGroupsOverLimit; }
        }

        public bool InboxGroupsOverLimit
        {
            set { m_inboxGroupsOverLimit = value; }
        }

        public string InboxSelectedGroups
        {
            get { return m_inboxSelectedGroups; }
            set { m_inboxSelectedGroups = value; }
        }

        public string InboxSelectedInboxes
        {
            get { return m_inboxSelectedInboxes; }
            set { m_inboxSelectedInboxes = value; }
        }

        public bool InboxSendAsShortcut
        {
            get { return m_inboxSendAsShortcut; }
            set { m_inboxSendAsShortcut = value; }
        }

        public bool IsInboxSendAsShortcut
        {
            get { return m_inboxSendAsShortcut; }
        }

        public bool IsInboxShowRecipients
        {
            get { return m_inboxShowRecipients; }
        }

        public bool InboxShowRecipients
        {
            set { m_inboxShowRecipients = value; }
        }

        public string InboxShowUsersOrGroups
        {
            get { return m_inboxShowUsersOrGroups; }
            set { m_inboxShowUsersOrGroups = value; }
        }

        public IList InboxUsers
        {
            get { return m_inboxUsers; }
            set { m_inboxUsers = value; }
        }

        /// <summary>
        /// Inboxes is a second name for the same m_inboxUsers list, so setting either property
        /// replaces what both return.
        /// </summary>
        public IList Inboxes
        {
            get { return m_inboxUsers; }
            set { m_inboxUsers = value; }
        }

        public bool InboxUsersInitDone
        {
            get { return m_inboxUsersInitDone; }
            set { m_inboxUsersInitDone = value; }
        }

        public bool IsInboxUsersInitDone
        {
            get { return m_inboxUsersInitDone; }
        }

        public bool IsInboxUsersOverLimit
        {
            get { return m_inboxUsersOverLimit; }
        }

        public bool InboxUsersOverLimit
        {
            set { m_inboxUsersOverLimit = value; }
        }

        public bool IsDefaultOption
        {
            get { return m_isDefaultOption; }
            set { m_isDefaultOption = value; }
        }

        /// <summary>
        /// Getter-only alias of IsDefaultOption.
        /// </summary>
        public bool IsIsDefaultOption
        {
            get { return m_isDefaultOption; }
        }

        public bool IsMultiDestination
        {
            get { return m_isMultiDestination; }
            set { m_isMultiDestination = value; }
        }

        /// <summary>
        /// Getter-only alias of IsMultiDestination.
        /// </summary>
        public bool IsIsMultiDestination
        {
            get { return m_isMultiDestination; }
        }

        public string NextDestinationName
        {
            get { return m_nextDestinationName; }
            set { m_nextDestinationName = value; }
        }

        public string OldInboxFilter
        {
            get { return m_oldInboxFilter; }
            set { m_oldInboxFilter = value; }
        }

        public string SendToChoice
        {
            get { return m_sendToChoice; }
            set { m_sendToChoice = value; }
        }

        public bool SetDestinationAllowed
        {
            get { return m_setDestinationAllowed; }
            set { m_setDestinationAllowed = value; }
        }

        public bool IsShowUnmanagedDestinations
        {
            get { return m_showUnmanagedDestinations; }
        }

        public bool ShowUnmanagedDestinations
        {
            get { return m_showUnmanagedDestinations; }
            set { m_showUnmanagedDestinations = value; }
        }

        public string IsSmtpAddExtension
        {
            get { return Convert.ToString(this.SmtpAddExtension).ToLower(); }
        }

        public bool SmtpAddExtension
        {
            get { return m_smtpAddExtension; }
            set { m_smtpAddExtension = value; }
        }

        public bool SmtpAttachmentsDisabled
        {
            get { return m_smtpAttachmentsDisabled; }
            set { m_smtpAttachmentsDisabled = value; }
        }

        /// conversion for isSmtpAttachmentsDisabled(property for this)
        /// smtp attachment disabled
        public string IsSmtpAttachmentsDisabled 
        {
            get { return Convert.ToString(this.SmtpAttachmentsDisabled).ToLower(); }
        }

        public string SmtpCc
        {
            get { return m_smtpCc; }
            set { m_smtpCc = value; }
        }

        public string IsSmtpCreateUniqueFileName
        {
            get { return Convert.ToString(this.SmtpCreateUniqueFileName).ToLower(); }
        }

        public bool SmtpCreateUniqueFileName
        {
            get { return m_smtpCreateUniqueFileName; }
            set { m_smtpCreateUniqueFileName = value; }
        }

        public string SmtpFilename
        {
            get { return m_smtpFilename; }
            set { m_smtpFilename = value; }
        }

        public string SmtpFileType
        {
            get { return m_smtpFileType; }
            set { m_smtpFileType = value; }
        }

        public string SmtpMessage
        {
            get { return m_smtpMessage; }
            set { m_smtpMessage = value; }
        }

        public string SmtpSender
        {
            get { return m_smtpSender; }
            set { m_smtpSender = value; }
        }

        public string SmtpSubject
        {
            get { return m_smtpSubject; }
            set { m_smtpSubject = value; }
        }

        public string SmtpTo
        {
            get { return m_smtpTo; }
            set { m_smtpTo = value; }
        }

        /// <summary>
        /// Attachment use is read here and written through the set-only SmtpUseAttachment.
        /// </summary>
        public bool IsSmtpUseAttachment
        {
            get { return m_smtpUseAttachment; }
        }

        public bool SmtpUseAttachment
        {
            set { m_smtpUseAttachment = value; }
        }
        /// <summary>
        /// The default constructor does not set the four zip flags, so they start false. The copy
        /// constructor copies all four.
        /// </summary>
        public bool SMTPPackageAsZip
        {
            get { return m_SMTPPackageAsZip; }
            set { m_SMTPPackageAsZip = value; }
        }

        public bool FTPPackageAsZip
        {
            get { return m_FTPPackageAsZip; }
            set { m_FTPPackageAsZip = value; }
        }

        public bool DIRPackageAsZip
        {
            get { return m_DIRPackageAsZip; }
            set { m_DIRPackageAsZip = value; }
        }

        public bool PackageAsZip
        {
            get { return m_packageAsZip; }
            set { m_packageAsZip = value; }
        }

        /// <summary>
        /// ID of the document that CurrentDoc returns; it is matched against DocumentWrapper.DocID.
        /// </summary>
        public int Current_docID
        {
            get { return m_current_docID; }
            set { m_current_docID = value; }
        }

        /// <summary>
        /// Written here and read through IsIsComponent.
        /// </summary>
        public bool IsComponent
        {
            set { m_isComponent = value; }
        }

        public bool IsIsComponent
        {
            get { return m_isComponent; }
        }

        /// <summary>
        /// Nulls Obj, DestPluginObjects and DestinationPlugins on the bean passed in, not on a
        /// copy, so the caller's object loses them as well. The rest of the graph, including
        /// Documents and the nested wrapper objects, is written with BinaryFormatter into a memory
        /// buffer. The buffer's bytes go to EncodeUtils.base64Encode, and that string is returned.
        /// </summary>
        public static string SerializeDestinationObject(FullClientDestinationFormat bean)
        {
            MemoryStream ms = new MemoryStream();
            // These members are nulled before Serialize so that their objects are not written to
            // the stream.
            bean.Obj = null;
            bean.DestPluginObjects = null;
            bean.DestinationPlugins = null;

            try
            {
                BinaryFormatter bf = new BinaryFormatter();
                bf.Serialize(ms, bean);

                // Only IOException is caught; other exceptions from Serialize, such as
                // SerializationException, reach the caller. MemoryStream.ToArray still works after
                // Close, so the bytes remain available for the return below.
                ms.Close();
            }
            catch (IOException)
            {
            }

            return EncodeUtils.base64Encode(ms.ToArray());
        }

        /// <summary>
        /// Decodes val with EncodeUtils.base64Decode, then reads one FullClientDestinationFormat
        /// with a BinaryFormatter restricted by RestrictedTypeBinder. Any exception while reading
        /// is swallowed and null is returned, so callers must check for null. That includes a
        /// rejected type and a stream whose root object is not this class, which fails the cast.
        /// Anything thrown by the decode or the MemoryStream constructor happens before the try
        /// block and is not caught.
        /// </summary>
        public static FullClientDestinationFormat DeserializeDestinationObject(string val)
        {
            MemoryStream ms = new MemoryStream(EncodeUtils.base64Decode(val));

            FullClientDestinationFormat d = null;

            try
            {
                BinaryFormatter bf = new BinaryFormatter();
                // The binder must be set before Deserialize runs so that every type named in the
                // stream goes through BindToType.
                bf.Binder = new RestrictedTypeBinder();
                d = (FullClientDestinationFormat)bf.Deserialize(ms);

                ms.Close();
            }
            catch (Exception)
            {
            }

            return d;
        }

        /// <summary>
        /// Copies the same way as the SelectedDestinations setter: a new array of new DestOption
        /// objects, one per input element, so the stored options are independent of the caller's. A
        /// null array throws NullReferenceException, and a null element throws inside DestOption's
        /// copy constructor.
        /// </summary>
        public void SetSelectedDestinations(DestOption[] destOptions)
        {
            m_selectedDestinations = new DestOption[destOptions.Length];
            for (int i = 0; i < destOptions.Length; i++)
            {
                m_selectedDestinations[i] = new DestOption(destOptions[i]);
            }
        }

        /// only lets the types this object graph is made of be read back
        private sealed class RestrictedTypeBinder : SerializationBinder
        {
            /// <summary>
            /// Resolves the type from its name and assembly; passing false means an unknown name
            /// gives null instead of throwing. Arrays are judged by their element type. This class,
            /// any type declared directly inside it, primitives, string and ArrayList are allowed.
            /// Anything else, or a name that does not resolve, throws SerializationException. For
            /// example, bool[] passes because Boolean is primitive, and DestOption[] passes because
            /// DestOption is declared inside this class.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = Type.GetType(typeName + ", " + assemblyName, false);
                Type element = type != null && type.IsArray ? type.GetElementType() : type;
                bool allowed = element != null && (element == typeof(FullClientDestinationFormat) || element.DeclaringType == typeof(FullClientDestinationFormat)
                    || element.IsPrimitive || element == typeof(string) || element == typeof(ArrayList));
                if (!allowed)
                    throw new SerializationException("Type not allowed: " + typeName);
                return type;
            }
        }

        /// <summary>
        /// Enterprise object set; it is not written by SerializeDestinationObject and not copied by
        /// the copy constructor.
        /// </summary>
        protected InfoObjects m_obj;
        protected int m_current_docID;
        protected bool m_isComponent;
        protected bool m_showDirPlaceholders;
        /// <summary>
        /// The field initializer runs before the constructor body, and both constructors then
        /// assign this field again.
        /// </summary>
        protected Hashtable m_destinationPlugins = null;
        protected string m_sendToChoice;
        protected string m_destinationName;
        protected string m_nextDestinationName;
        protected bool m_showUnmanagedDestinations;

        protected string m_diskDirectory;
        protected string m_diskFileType;
        protected string m_diskFilename;
        protected string m_diskUser;
        protected string m_diskPassword;
        protected bool m_diskAddExtension;
        protected bool m_diskCreateUniqueFileName;

        protected string m_smtpSender;
        protected string m_smtpTo;
        protected string m_smtpCc;
        protected string m_smtpSubject;
        protected string m_smtpMessage;
        protected bool m_smtpUseAttachment;
        protected string m_smtpFileType;
        protected string m_smtpFilename;
        protected bool m_smtpAddExtension;
        protected bool m_smtpCreateUniqueFileName;
        protected bool m_smtpAttachmentsDisabled;

        protected string m_ftpHost;
        protected int m_ftpPort;
        protected string m_ftpUser;
        protected string m_ftpPassword;
        protected string m_ftpAccount;
        protected string m_ftpDirectory;
        protected string m_ftpFileType;
        protected string m_ftpFilename;
        protected bool m_ftpAddExtension;
        protected bool m_ftpCreateUniqueFileName;
        protected bool m_cleanup;

        protected bool m_isDefaultOption;
        protected bool m_isMultiDestination;

        /// <summary>
        /// The copy constructor shares the same list instance with its source instead of creating a
        /// new one.
        /// </summary>
        protected IList m_inboxUsers;
        protected IList m_inboxGroups;
        protected bool m_inboxUsersOverLimit;
        protected bool m_inboxGroupsOverLimit;
        protected string m_inboxSelectedInboxes;
        protected string m_inboxSelectedGroups;
        protected string m_inboxFileName;
        protected string m_inboxFileType;
        protected string m_inboxFilter;
        protected string m_oldInboxFilter;
        protected bool m_doSearch;
        protected string m_inboxShowUsersOrGroups;
        protected string m_inboxCurrentlyUsed;
        protected bool m_inboxSendAsShortcut;
        protected bool m_inboxUsersInitDone;
        protected bool m_inboxGroupsInitDone;
        protected bool m_inboxShowRecipients;
        protected bool m_SMTPPackageAsZip;
        protected bool m_FTPPackageAsZip;
        protected bool m_DIRPackageAsZip;
        protected bool m_packageAsZip;

        protected bool m_setDestinationAllowed;
        protected InfoObjects m_destPlugins;
        /// <summary>
        /// Stored as the caller's array, with no element copy.
        /// </summary>
        protected bool[] m_selectedUseDefaults;

        protected bool m_isDeliverPerUser;
        /// <summary>
        /// Stored as the caller's array, with no element copy, and shared by objects made with the
        /// copy constructor.
        /// </summary>
        protected bool[] m_selectedDeliverPerUser;
        protected bool m_showDeliverPerUser;


        /// <summary>
        /// Scanned by CurrentDoc and GetDocFromID; null until a caller sets Documents.
        /// </summary>
        protected IList m_documents;
        protected string m_curFormat;
        /// <summary>
        /// The only array in this object that the copy constructor and the setters rebuild with new
        /// DestOption objects.
        /// </summary>
        protected DestOption[] m_selectedDestinations;


        /// <summary>
        /// Name, ID and selection state of one inbox entry. The properties read and write the
        /// public fields directly, so both paths see the same values. A new entry starts
        /// unselected.
        /// </summary>
        [Serializable]
        public class InboxData
        {
            public InboxData(string Name, int ID)
            {
                name = Name;
                Id = ID;
                isSelected = false;
            }
            public string Name
            {
                get { return name; }
                set { name = value; }
            }
            public int ID
            {
                get { return Id; }
                set { Id = value; }
            }
            public bool IsSelected
            {
                get { return isSelected; }
                set { isSelected = value; }
            }
            public int Id;
            public string name;
            public bool isSelected;
        }

        /// <summary>
        /// Pairs a report ID with its name. The properties are read-only, but the public fields Id
        /// and name can still be written directly. The constructor takes the ID first, then the
        /// name.
        /// </summary>
        [Serializable]
        public class ReportHolder
        {
            public ReportHolder(string ID, string name)
            {
                this.name = name;
                Id = ID;
            }
            public String Name
            {
                get { return name; }
            }

            public String ID
            {
                get { return Id; }
            }
            public string Id;
            public string name;
            /// <summary>
            /// Static, so BinaryFormatter does not write it, and nothing in this class reads it.
            /// </summary>
            static long serialVersionUID = 1L;
        }

        /// Wrapper Class for Documents
        [Serializable]
        public class DocumentWrapper
        {
            /// <summary>
            /// Holds one document's ID, enterprise object, name, reports and static flag, plus its
            /// own arrays of selected formats, default formats and static destinations.
            /// </summary>
            private int m_docID;
            private bool m_isModified;
            private String m_docName;
            private InfoObject m_doc;
            protected bool m_isStatic;
            protected FormatOption[] m_selectedFormats;
            protected DestOption[] m_staticDestinations;
            private ReportHolder[] m_reports;
            protected FormatOption[] m_defaultDestinationFormats;

            /// <summary>
            /// Stores the caller's ReportHolder array as it is and starts the wrapper unmodified.
            /// Selected formats, default formats and static destinations stay null until their
            /// setters copy arrays in.
            /// </summary>
            public DocumentWrapper(int docID, InfoObject doc, String docName, ReportHolder[] reportHolders, bool isStatic)
            {
                this.m_docID = docID;
                this.m_doc = doc;
                this.m_isModified = false;
                this.m_docName = docName;
                this.m_selectedFormats = null;
                this.m_reports = reportHolders;
                this.m_isStatic = isStatic;
                this.m_defaultDestinationFormats = null;
            }

            public string DocName
            {
                get
                {
                    return this.m_docName;
                }
            }

            public InfoObject Doc
            {
                get
                {
                    return this.m_doc;
                }
            }

            /// <summary>
            /// GetDocFromID and CurrentDoc compare this value. Nothing here makes IDs unique across
            /// wrappers, so the first match in Documents wins.
            /// </summary>
            public int DocID
            {
                get
                {
                    return this.m_docID;
                }
            }

            /// <summary>
            /// Marks the wrapper as changed; nothing in this class clears the flag again.
            /// </summary>
            public void Modify()
            {
                this.m_isModified = true;
            }

            public bool IsModified
            {
                get
                {
                    return this.m_isModified;
                }
            }

            public bool IsStatic
            {
                get
                {
                    return this.m_isStatic;
                }
            }

            /// list of static destinations
            public DestOption[] StaticDestinations
            {
                get { return m_staticDestinations; }
                // Copies each DestOption into a new array, so the wrapper owns its entries. A null
                // value throws NullReferenceException.
                set
                {
                    m_staticDestinations = new DestOption[value.Length];
                    for (int i = 0; i < value.Length; i++)
                        m_staticDestinations[i] = new DestOption(value[i]);
                }
            }

            /// list of selected formats
            public FormatOption[] SelectedFormats
            {
                get { return m_selectedFormats; }
                // Each FormatOption is copied through its copy constructor, which also copies that
                // format's selected destinations. The whole tree below is therefore independent of
                // the caller's array.
                set
                {
                    m_selectedFormats = new FormatOption[value.Length];
                    for (int i = 0; i < value.Length; i++)
                        m_selectedFormats[i] = new FormatOption(value[i]);
                }
            }

            public FormatOption[] DefaultDestinationFormats
            {
                get { return m_defaultDestinationFormats; }
                // Copies the same way as SelectedFormats, one new FormatOption per input element.
                set
                {
                    m_defaultDestinationFormats = new FormatOption[value.Length];
                    for (int i = 0; i < value.Length; i++)
                        m_defaultDestinationFormats[i] = new FormatOption(value[i]);
                }
            }

            public ReportHolder[] Reports
            {
                get
                {
                    // Returns the array handed to the constructor, without copying it.
                    return m_reports;
                }
            }

            /// <summary>
            /// Static, so it takes no part in binary serialization and is not read here.
            /// </summary>
            static long serialVersionUID = 1L;
        }

        /// Wrapper class for destinations
        [Serializable]
        public class DestOption
        {
            /// <summary>
            /// Both flags start false when an option is built from names.
            /// </summary>
            protected bool m_selected;
            protected bool m_available;

            protected string m_destName;
            protected string m_displayName;

            /// <summary>
            /// The name and display name are fixed after construction; only IsSelected and
            /// IsAvailable can change later.
            /// </summary>
            public DestOption(string destName, string displayName)
            {
                m_destName = destName;
                m_displayName = displayName;
            }

            /// <summary>
            /// Copies all four fields, giving an option that changes independently of destOpt. A
            /// null destOpt throws NullReferenceException.
            /// </summary>
            public DestOption(DestOption destOpt)
            {
                m_destName = destOpt.m_destName;
                m_displayName = destOpt.m_displayName;
                m_selected = destOpt.m_selected;
                m_available = destOpt.m_available;
            }

            public string DestName
            {
                get { return m_destName; }
            }

            public string DisplayName
            {
                get { return m_displayName; }
            }

            public bool IsSelected
            {
                get { return m_selected; }
                set { m_selected = value; }
            }

            public bool IsAvailable
            {
                get { return m_available; }
                set { m_available = value; }
            }
        }

        /// Wrapper class for formats
        [Serializable]
        public class FormatOption
        {
            /// <summary>
            /// Per-format state: the selection flag, numeric and string identifiers, the chosen
            /// report, this format's own destination list and four format-kind flags.
            /// </summary>
            protected bool m_selected;
            protected int m_format;
            protected string m_formatID;
            protected string m_displayName;
            protected string m_selectedReportID;
            protected string m_selectedReportName;
            protected DestOption[] m_selectedDestinations;

            protected bool m_isFormatFullClient;
            protected bool m_isFormatExcel;
            protected bool m_isFormatPdf;
            protected bool m_isFormatMHTML;

            /// <summary>
            /// A new format starts unselected, with no report chosen, no selected destinations and
            /// every format-kind flag false.
            /// </summary>
            public FormatOption(int format, string formatID, string displayName)
            {
                m_format = format;
                m_formatID = formatID;
                m_displayName = displayName;
                m_selectedReportID = null;
                m_selectedReportName = null;
            }

            /// <summary>
            /// Copies every field. Selected destinations go through the SelectedDestinations
            /// setter, which builds new DestOption objects instead of sharing the source's; they
            /// stay null when the source has none.
            /// </summary>
            public FormatOption(FormatOption formatOpt)
            {
                m_format = formatOpt.m_format;
                m_formatID = formatOpt.m_formatID;
                m_displayName = formatOpt.m_displayName;
                m_selected = formatOpt.m_selected;
                m_selectedReportID = formatOpt.m_selectedReportID;
                m_selectedReportName = formatOpt.m_selectedReportName;
                if (formatOpt.m_selectedDestinations != null)
                    this.SelectedDestinations = formatOpt.SelectedDestinations;
                m_isFormatFullClient = formatOpt.m_isFormatFullClient;
                m_isFormatExcel = formatOpt.m_isFormatExcel;
                m_isFormatPdf = formatOpt.m_isFormatPdf;
                m_isFormatMHTML = formatOpt.m_isFormatMHTML;
            }

            public int Format
            {
                get { return m_format; }
            }

            public string FormatID
            {
                get { return m_formatID; }
            }

            public string DisplayName
            {
                get { return m_displayName; }
            }

            public bool IsSelected
            {
                get { return m_selected; }
                set { m_selected = value; }
            }

            /// <summary>
            /// The full-client flag has only a setter. The Excel, PDF and MHTML flags below have
            /// only getters, and within this class only the copy constructor gives them values.
            /// </summary>
            public bool IsFormatFullClient
            {
                set {m_isFormatFullClient = value;}
            }

            public bool IsFormatExcel
            {
                get { return m_isFormatExcel; }
            }

            public bool IsFormatPdf
            {
                get { return m_isFormatPdf; }
            }

            public bool IsFormatMHTML
            {
                get { return m_isFormatMHTML; }
            }

            /// list of selected destinations
            public DestOption[] SelectedDestinations
            {
                get { return m_selectedDestinations; }
                // Builds a new array of new DestOption objects, one per input element. A null
                // value throws at value.Length.
                set
                {
                    m_selectedDestinations = new DestOption[value.Length];
                    for (int i = 0; i < value.Length; i++)
                        m_selectedDestinations[i] = new DestOption(value[i]);
                }
            }

            /// <summary>
            /// SelectedFormatReportID reads this from the format whose FormatID matches
            /// CurrentFormat.
            /// </summary>
            public string SelectedReportID
            {
                get { return m_selectedReportID; }
                set { m_selectedReportID = value; }
            }

            public string SelectedReportName
            {
                get { return m_selectedReportName; }
                set { m_selectedReportName = value; }
            }
            /// <summary>
            /// Static, so BinaryFormatter does not write it, and nothing here reads it.
            /// </summary>
            static long serialVersionUID = 1L;
        }
    }

}
