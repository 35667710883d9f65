/*
 * Keeps prompt state for one or more documents: a list of DocumentWrapper objects, each holding a
 * document's id, name, entry string and a list of PromptInfo entries. The constructor leaves
 * Documents null, so callers must assign it before UpdateDocPrompts or GetDocFromID. Both of those
 * methods enumerate the list directly. UpdateDocPrompts finds the stored wrapper with a matching
 * DocID, copies the new prompts and entry onto it, and flags it modified. GetDocFromID returns the
 * matching wrapper or null. PromptInfo keeps the full prompt value text but exposes a copy cut to
 * PROMPT_TXTVALUES_SIZE characters, with the full text available as the tooltip.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Collections;
using System.Diagnostics.CodeAnalysis;

using System.Resources;

using BusinessObjects.Enterprise.WebUtil;
using BusinessObjects.Enterprise.WebUtil.clientaction;
using BusinessObjects.Enterprise.Desktop;
using BusinessObjects.Enterprise.Desktop.ClientAction;
using BusinessObjects.Enterprise.Desktop.ClientAction.Excel;
using BusinessObjects.Enterprise.Desktop.ClientAction.Word;
using BusinessObjects.Enterprise.Desktop.ClientAction.Pdf;
using BusinessObjects.Enterprise.Desktop.ClientAction.Powerpoint;
using BusinessObjects.Enterprise.Desktop.ClientAction.XML;
using CrystalDecisions.Enterprise;

namespace BusinessObjects.AnalyticalReporting.Shared.Prompts
{
	public class PromptsUtils 
	{	
		#region Document Wrapper    
	
		/// <summary>
		/// Wraps a document together with its prompts.
		/// </summary>
		public class DocumentWrapper {

            private int     m_docID;
			private bool	m_isModified;
            private string  m_sEntry;
            private string  m_docName;
			/// <summary>
			/// Holds PromptInfo objects appended by addPrompt. The Prompts setter can replace it
			/// with any IList, including null, which would make a later addPrompt throw.
			/// </summary>
			private IList   m_promptInfos;
		
			public IList Prompts
			{
				get
				{
					return m_promptInfos;
				}
				set
				{
					m_promptInfos = value;
				}
			}

			public string Sentry
			{
				get
				{
					return m_sEntry;
				}
				set
				{
					m_sEntry = value;
				}
			}

            public string DocName{ 
                get{ 
                    return m_docName; 
                }
            }

            public int DocID{ 
                get{ 
                    return m_docID; 
                } 
            }

			public bool IsModified
			{
				get
				{
					return m_isModified;
				}
				set
				{
					m_isModified = value;
				}
			}

            /// <summary>
            /// A new wrapper starts unmodified with an empty ArrayList. Only Modify or the
            /// IsModified setter change the flag.
            /// </summary>
            public DocumentWrapper(int docID, string sEntry, string docName){
                m_docID		    = docID;
				m_isModified	= false;
                m_docName       = docName;
                m_sEntry        = sEntry;
                m_promptInfos   = new ArrayList();
            }

            public void addPrompt(PromptInfo promptInf){
                m_promptInfos.Add(promptInf);
            }

			public void Modify()
			{
				m_isModified = true;
			}
		}
    
		#endregion       
	   
		#region All the constants 

		public static String SESSION_ENTERPRISESESSION = "CE_ENTERPRISESESSION";
		
		public static int PROMPT_TOOLTIP_SIZE = 600;
		/// <summary>
		/// This is the cut-off length in characters for PromptInfo.PromptValues. It is read both
		/// when a PromptInfo is built and each time PromptValues is read.
		/// </summary>
		public static int PROMPT_TXTVALUES_SIZE = 200;

		#endregion
        
        #region Data Members

        protected String m_sEntry = null;
        protected String m_entSession = SESSION_ENTERPRISESESSION;
        protected int m_viewerId = 0;
        protected int m_id = 0;
        protected String m_action = null;
        protected String m_lang = null;
        protected bool m_isInstance = false;
        protected IList m_documents;
        protected int m_documentID;
        protected String m_objType;
        protected bool m_isPublication;

        #endregion

        #region Properties

        public int ID {
            get{
                return m_id;
            }
            set{
                m_id = value;
            }
        }

        public String ObjKind {
            get{
                return m_objType;
            }
            set{
                m_objType = value;
            }
        }

        public String Action { 
            get{ 
                return m_action; 
            }
            set{
                m_action = value;
            }
        }

        public String Lang {
            get{
                return m_lang;
            }
            set{
                m_lang = value;
            }
        }

        public bool isInstance
        {
            get {
                return m_isInstance;
            }
            set {
                m_isInstance = value;
            }
        }

        public IList Documents {
            get{
                return m_documents;
            }
            set{
                m_documents = value;
            }
        }

        public bool isPublication
        {
            get {
                return m_isPublication;
            } 
            set{
                m_isPublication = value;
            }
        }

        #endregion
	   
		#region Constructor
        /// <summary>
        /// constructs a new promptsUtils object using the supplied values
        /// </summary>
        public PromptsUtils()
        {
            // Documents starts null, so it must be assigned before UpdateDocPrompts or
            // GetDocFromID is called, because both call GetEnumerator on it without a check.
            m_documents = null;
            m_documentID = 0;
            m_isPublication = false;
            m_objType = "";
        }
        #endregion
      
		#region Utility Functions

		/// <summary>
		/// Replaces the DocumentWrapper for the provided Document with the
		/// latest values.
		/// </summary>
		/// <param name="docWrap">DocumentWrapper</param>
		public void UpdateDocPrompts(DocumentWrapper docWrap){
                    
            // The first stored wrapper with the same DocID receives the update. If none matches,
            // nothing changes and the passed wrapper is not added to the list. Every element must
            // be a DocumentWrapper, or the cast throws InvalidCastException.
            IEnumerator iEnum = this.m_documents.GetEnumerator();
            while(iEnum.MoveNext()){
                DocumentWrapper dw = (DocumentWrapper) iEnum.Current;
                if(dw.DocID == docWrap.DocID){
                    // This assigns the list reference, so the stored wrapper and docWrap share the
                    // same prompt list afterwards.
                    dw.Prompts = docWrap.Prompts;
                    dw.Sentry = docWrap.Sentry;
                    dw.Modify();
                    // This only clears the local parameter. The caller's reference to the wrapper
                    // is unaffected.
                    docWrap = null;
                    break;
                }
            }

		}

		/// <summary>
		/// Returns the DocumentWrapper from the provided DocID
		/// </summary>
		/// <param name="docID">Document ID</param>
        /// <returns>DocumentWrapper</returns>
		public DocumentWrapper GetDocFromID(int docID){
            // This is a linear search that returns the first wrapper whose DocID matches. It
            // returns null when nothing matches or the list is empty.
            IEnumerator iEnum = this.m_documents.GetEnumerator();
            while(iEnum.MoveNext()){
                DocumentWrapper dw = (DocumentWrapper) iEnum.Current;
                if(dw.DocID == docID)
                    return dw;
            }
            return null;
		}

		#endregion

		#region PromptInfo    

		/// <summary>
		/// This class encapsulates all the relevant attributes of a document prompt.
		/// </summary>
		[SuppressMessage("Microsoft.Usage", "CA2240:ImplementISerializableCorrectly")]
		public class PromptInfo
		{
			private String m_PromptName ;
			private String m_PromptValues ;
			private bool m_isOptional;
			private bool m_valuesSizeOverflow;
			
			private static long serialVersionUID = 1L;
			
			public PromptInfo (String promptName, String promptValues, bool isOptional)
			{
				m_PromptName   = promptName;
				// The overflow flag is fixed at construction from the length. With the limit at
				// 200, a 250-character value sets it to true, while a value of exactly 200
				// characters does not, because the test is strictly greater. A null promptValues
				// throws NullReferenceException here.
				m_valuesSizeOverflow = (promptValues.Length>PROMPT_TXTVALUES_SIZE);
				m_PromptValues = promptValues;
				m_isOptional   = isOptional;
			}
		
			public String PromptName 		{	get {return m_PromptName;    } 	}
			public String PromptValues {
				get {
					// For a 250-character value this returns the first 200 characters, while
					// PromptValuesTooltip returns all 250. If PROMPT_TXTVALUES_SIZE has since been
					// raised above the stored length, Substring throws
					// ArgumentOutOfRangeException.
					if(m_valuesSizeOverflow)
						return m_PromptValues.Substring(0,PROMPT_TXTVALUES_SIZE);
					return m_PromptValues;
				}
			}
			public String PromptValuesTooltip {	
				get{
					return m_PromptValues;
				}
			}
			public bool IsOptional 			{  get { return m_isOptional; } }
			/// <summary>
			/// This is true when PromptValues is shorter than the stored text, so callers can use
			/// it to decide whether to show the tooltip.
			/// </summary>
			public bool IsValuesSizeOverflow {  get{ return m_valuesSizeOverflow;} }
		}
        #endregion
	}
}
