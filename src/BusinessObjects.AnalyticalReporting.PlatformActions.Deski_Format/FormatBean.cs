/*
 * Holds a selection of documents and the output formats chosen for each one in a single
 * serializable object, and converts it to a string and back. A FormatBean keeps a list of
 * DocumentWrapper entries, each with its ReportHolder array and FormatOption array, plus a current
 * document ID and a current format ID. The current-document lookups scan that list for the
 * matching ID, and the selected-report getters then scan that document's FormatOption array for
 * the current format ID. SerializeDestinationBean writes the object graph with BinaryFormatter and
 * encodes it with EncodeUtils, and DeserializeDestinationBean reverses this through a binder that
 * admits only listed types, which is why prepareForSerializing clears each wrapper's InfoObject
 * first.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections;
using CELIB = BusinessObjects.CELIB;
using CRSDK = CrystalDecisions.Enterprise;
using CRSDKFramework = CrystalDecisions.Enterprise.Framework;
using CRSDKInfoStore = CrystalDecisions.Enterprise.InfoStore;
namespace BusinessObjects.AnalyticalReporting.PlatformActions.Deski_Format
{
	/// <summary> FormatBean class stores information about document(s) selected and the formats specific to each document.
	/// </summary>
	[Serializable]
	public class FormatBean
	{
		private static long serialVersionUID = 1L;
		
		/// <summary>
		/// Pairs a report ID with its name; the constructor takes the ID first, and both values can
		/// be read through the public fields or the read-only properties.
		/// </summary>
		[Serializable]
		public class ReportHolder
		{
			public string Name 
			{
				get{
					return name;
				}
			}
			public string ID 
			{
				get{
					return id;
				}
			}
			public string id;
			public string name;

			public ReportHolder(string ID, string name)
			{
				this.name=name;
				this.id=ID;
			}
            private static long serialVersionUID = 1L;
		}
		/// <summary>
		/// Represents one selected document: the numeric ID used by the FormatBean lookups, the
		/// platform InfoObject, its reports, a static flag, a modified flag and the formats chosen
		/// for it.
		/// </summary>
		[Serializable]
		public class DocumentWrapper
		{
			/// <returns> Returns the mDocName.
			/// </returns>
			public string DocName
			{
				get
				{
					return m_docName;
				}
				
			}

			/// <returns> Returns the mDoc.
			/// </returns>
			public CRSDK.InfoObject Doc
			{
				get
				{
					return m_doc;
				}
				
			}

			/// <returns> Returns the mDocID.
			/// </returns>
			public int DocID
			{
				get
				{
					return m_docID;
				}

			}

			/// <summary> Sets the document as modified.</summary>
			public void Modify()
			{
				// Nothing in this class resets the flag, so once set it stays true for this
				// wrapper.
				m_isModified = true;
			}

			/// <returns> Returns the mIsModified. True if the document was modified.
			/// </returns>
			public bool IsModified
			{
				get
				{
					return m_isModified;
				}
				
			}

			/// <returns> Returns the m_isStatic. False if the document is Dynamic.
			/// </returns>
			public bool IsStatic
			{
				get
				{
					return m_isStatic;
				}
				
			}

            /// <summary>  Returns the m_selectedFormats.</summary>
			/// <returns> the associated <code>FormatOption</code> instances.
			/// </returns>
			public FormatOption[] SelectedFormats
			{
				get
				{
					return m_selectedFormats;
				}
				// Stores a copy: each FormatOption is rebuilt through the copy constructor, so
				// later edits to the caller's objects do not reach this wrapper, while the getter
				// hands out the stored array itself. A null value throws NullReferenceException on
				// value.Length.
				set
				{
					m_selectedFormats = new FormatOption[value.Length];
					for(int i = 0; i < value.Length; i++)
					{
						m_selectedFormats[i] = new FormatOption(value[i]);
					}
				}
			}

			/// <summary>  Returns the reportholders which belong to this document.</summary>
			/// <returns> the associated <code>ReportHolder</code> instances.
			/// </returns>
			public ReportHolder[] Reports
			{
				get
				{
					return m_reports;
				}
				
			}
            private int m_docID;
			private bool m_isModified;
			private string m_docName;
			private  CRSDK.InfoObject  m_doc;
			protected  bool m_isStatic;
			protected  FormatOption[] m_selectedFormats;
			private ReportHolder[] m_reports;

			/// <summary>
			/// Selected formats start as null, so SelectedFormats and the report lookups in
			/// FormatBean need the setter to have run first.
			/// </summary>
			public DocumentWrapper(int docID, CRSDK.InfoObject doc, string docName, ReportHolder[] reportHolders, bool isStatic)
			{
				m_docID = docID;
				m_doc = doc;
				m_isModified = false;
				m_docName = docName;
				m_selectedFormats = null;
				m_reports = reportHolders;
				m_isStatic = isStatic;
			}
			
			/// <summary>
			/// Drops the InfoObject reference so SerializeDestinationBean does not write it; the
			/// deserialization binder admits no InfoObject type, so a wrapper still holding one
			/// would not load.
			/// </summary>
			public void  prepareForSerializing()
			{
				m_doc = null;
			}
            private static long serialVersionUID = 1L;
		}
		/// <summary>
		/// Represents one output format offered for a document, with whether it is selected and
		/// which report it applies to.
		/// </summary>
		[Serializable]
		public class FormatOption
		{

			/// <summary> Returns the mSelected.
			/// </summary>
			public bool IsSelected
			{
				get
				{
					return m_selected;
				}

				set
				{
					m_selected = value;
				}

			}

            /// <summary>
			/// Sets the mIsFormatDeski
			/// </summary>

            public bool IsFormatDeski
            {
                set
                {
                    m_isFormatDeski = value;
                }
            }

            /// <returns> Returns the mIsFormatExcel.
            /// </returns>
            public bool IsFormatExcel
            {
                get
                {
                    return m_isFormatExcel;
                }
            }

            /// <returns> Returns the mIsFormatPdf.
            /// </returns>
            public bool IsFormatPdf
            {
                get
                {
                    return m_isFormatPdf;
                }
            }
            
            /// <returns> Returns the mIsFormatMHTML.
            /// </returns>
            public bool IsFormatMHTML
            {
                get
                {
                    return m_isFormatMHTML;
                }
            }
            /// <returns> Returns the mFormatID.
			/// </returns>
			public string FormatID
			{
				get
				{
					return m_formatID;
				}
				
			}
			/// <returns> Returns the m_format.
			/// </returns>
			public int Format
			{
				get
				{
					return m_format;
				}
				
			}


			/// <returns> Returns the mDisplayName
			/// </returns>
			public string DisplayName
			{
				get
				{
					return m_displayName;
				}
				
			}


			/// <summary>  Returns the mSelectedReportID </summary>
			/// <returns> Report ID of the selected report.
			/// </returns>
	
			public string SelectedReportID
			{
				get
				{
					return m_selectedReportID;
				}
				set
				{
					m_selectedReportID = value;
				}
			}

			/// <returns>  Returns the mSelectedReportName </returns>
			public string SelectedReportName
			{
				get
				{
					return m_selectedReportName;
				}
				set
				{
					m_selectedReportName = value;
				}
			}
			protected  bool m_selected;
			protected int m_format;
			protected string m_formatID;
			protected string m_displayName;
			protected string m_selectedReportID;
			protected string m_selectedReportName;
            protected bool m_isFormatDeski;
            protected bool m_isFormatExcel;
            protected bool m_isFormatPdf;
            protected bool m_isFormatMHTML;


			/// <summary>
			/// Leaves IsSelected and every format flag false, and the report ID and name null,
			/// until they are set.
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
			/// Copies all ten instance fields one by one; a field added to FormatOption needs a
			/// line here too, or it is lost when DocumentWrapper.SelectedFormats is assigned.
			/// </summary>
			public FormatOption(FormatOption formatOpt)
			{
				m_format = formatOpt.m_format;
				m_formatID = formatOpt.m_formatID;
				m_displayName = formatOpt.m_displayName;
				m_selected = formatOpt.m_selected;
				m_selectedReportID = formatOpt.m_selectedReportID;
				m_selectedReportName = formatOpt.m_selectedReportName;
                m_isFormatDeski = formatOpt.m_isFormatDeski;
                m_isFormatExcel = formatOpt.m_isFormatExcel;
                m_isFormatPdf = formatOpt.m_isFormatPdf;
                m_isFormatMHTML = formatOpt.m_isFormatMHTML;

			}
            private static long serialVersionUID = 1L;
		}

		/// <summary> Restricts deserialization to the types that make up a <code>FormatBean</code>.</summary>
		private sealed class FormatBeanBinder : SerializationBinder
		{
			/// <summary>
			/// Resolves the type named in the stream with Type.GetType without throwing, then
			/// raises SerializationException when the type cannot be loaded or IsAllowed refuses
			/// it; DeserializeDestinationBean turns that exception into a null result.
			/// </summary>
			public override Type BindToType(string assemblyName, string typeName)
			{
				Type type = Type.GetType(typeName + ", " + assemblyName, false);
				if(type == null || !IsAllowed(type))
					throw new SerializationException("Unexpected type in serialized FormatBean: " + typeName);
				return type;
			}

			/// <summary>
			/// Checks recursively: arrays by their element type, generics only when they are
			/// List&lt;T&gt; with every argument allowed, and otherwise FormatBean, a type nested
			/// directly in it, ArrayList, string, object or a primitive. For example,
			/// FormatOption[] passes through its element type FormatOption, whose DeclaringType is
			/// FormatBean, while any Dictionary fails the generic check.
			/// </summary>
			private static bool IsAllowed(Type type)
			{
				if(type.IsArray) return IsAllowed(type.GetElementType());
				if(type.IsGenericType)
				{
					if(type.GetGenericTypeDefinition() != typeof(System.Collections.Generic.List<>)) return false;
					foreach(Type arg in type.GetGenericArguments())
					{
						if(!IsAllowed(arg)) return false;
					}
					return true;
				}
				return type == typeof(FormatBean) || type.DeclaringType == typeof(FormatBean)
					|| type == typeof(ArrayList) || type == typeof(string) || type == typeof(object) || type.IsPrimitive;
			}
		}

		/// <summary>
		/// Shares the same document list object rather than copying it, so adding or changing
		/// documents through one bean shows in the other; the current ID and format are copied as
		/// values.
		/// </summary>
		public FormatBean(FormatBean db)
		{
            this.m_documents = db.m_documents;
            this.m_current_docID = db.m_current_docID;
            this.m_curFormat = db.m_curFormat;
		}
		/// <summary> Creates an empty <code>FormatBean</code> instance.</summary>
		public FormatBean()
		{
			// The document list starts null, so GetDocFromID, GetCurrentDoc and everything built
			// on them throw NullReferenceException until Documents is assigned.
			m_documents = null;
			m_current_docID = 0;
			m_curFormat = "";
		}
        protected int m_current_docID;
		/// <summary>
		/// Must hold only DocumentWrapper items, since the lookups cast each element; for
		/// DeserializeDestinationBean to read it back, its concrete type must be ArrayList or a
		/// List&lt;T&gt; of allowed types.
		/// </summary>
		protected IList m_documents;
		protected String m_curFormat;


		public IList Documents
		{
			get
			{
				return m_documents;
			}
			set
			{
				m_documents = value;
			}
		}



        /// <summary>
        /// Scans the list in order and returns the first wrapper with a matching DocID, so a later
        /// wrapper with a duplicate ID is never found; returns null when none matches.
        /// </summary>
        public DocumentWrapper GetDocFromID(int docID)
		{
            IEnumerator enumerator = m_documents.GetEnumerator();
			while(enumerator.MoveNext())
			{
                DocumentWrapper doc = (DocumentWrapper)enumerator.Current;
				if(doc.DocID == docID) return doc;
			}
			return null;
		}

        /// <summary>
        /// Performs the same scan as GetDocFromID using Current_docID; IsCurrentDocStatic,
        /// SelectedFormats and the two report getters dereference its result, so they throw
        /// NullReferenceException when no document has the current ID.
        /// </summary>
        public DocumentWrapper GetCurrentDoc()
		{
            IEnumerator enumerator = m_documents.GetEnumerator();
			while(enumerator.MoveNext())
			{
                DocumentWrapper doc = (DocumentWrapper)enumerator.Current;
				if(doc.DocID == m_current_docID) return doc;
			}
			return null;
		}

		public bool IsCurrentDocStatic
		{
			get
			{
            return GetCurrentDoc().IsStatic;
			}
		}

		//get the selected formats of current document
		public  FormatOption[] SelectedFormats
		{
            get
            {
                return GetCurrentDoc().SelectedFormats;
            }
		}

		/// <summary>
		/// Calls GetCurrentDoc on every pass, so each step rescans the document list, and compares
		/// each FormatID to CurrentFormat with case-sensitive string Equals. For example, with
		/// formats whose IDs are A and B and CurrentFormat B, it returns the report name stored on
		/// the second option; with no match it returns null.
		/// </summary>
		public String GetSelectedFormatReportName()
		{
            for(int i = 0; i < GetCurrentDoc().SelectedFormats.Length; i++)
			{
                if(GetCurrentDoc().SelectedFormats[i].FormatID.Equals(CurrentFormat))
                    return GetCurrentDoc().SelectedFormats[i].SelectedReportName;
			}
			return null;
		}

		/// <summary>
		/// Runs the same search as GetSelectedFormatReportName but returns the matching option's
		/// report ID instead.
		/// </summary>
		public String GetSelectedFormatReportID()
 	    {
            for(int i = 0; i < GetCurrentDoc().SelectedFormats.Length; i++)
  	        {
                if(GetCurrentDoc().SelectedFormats[i].FormatID.Equals(CurrentFormat))
				    return GetCurrentDoc().SelectedFormats[i].SelectedReportID;
  	        }
  	        return null;
		}

		public string CurrentFormat
		{
			get
			{
				return m_curFormat;
			}
			set
			{
				m_curFormat = value;
			}
		}

		public int Current_docID
		{
			get
			{
				return m_current_docID;
			}
			set
			{
				m_current_docID = value;
			}
		}

		/// <summary> Serializes the given <code>FormatBean</code> into a string.</summary>
		/// <returns> An encoded string.
		/// 
		/// </returns>
		public static String SerializeDestinationBean(FormatBean bean)
		{
			// Does not call prepareForSerializing itself, so each wrapper's InfoObject should be
			// cleared first. Only IOException is caught, in which case the stack trace goes to the
			// console and whatever bytes were written are still encoded; a SerializationException
			// reaches the caller.
			System.IO.MemoryStream memStream = new System.IO.MemoryStream();
			try
			{
				BinaryFormatter fmt = new BinaryFormatter();
				fmt.Serialize(memStream, bean);
				memStream.Close();
			}
			catch (IOException e)
			{
				Console.Write(e.StackTrace);
			}

			// MemoryStream.ToArray still works after Close, so the closed stream's bytes can be
			// encoded here.
			return CELIB.Conversion.EncodeUtils.base64Encode(memStream.ToArray());
		}

		/// <param name="val">
		/// </param>
		/// <returns> Returns the deserialized <code>FormatBean</code> from the value string.
		/// 
		/// </returns>
		public static FormatBean DeserializeDestinationBean(String val)
		{
            // Decoding happens outside the try block, so a failure in base64Decode reaches the
            // caller.
            System.IO.MemoryStream memStream = new System.IO.MemoryStream(CELIB.Conversion.EncodeUtils.base64Decode(val));
			FormatBean bean = null;
			try
			{
                BinaryFormatter fmt = new BinaryFormatter();
                fmt.Binder = new FormatBeanBinder();
                bean = (FormatBean)fmt.Deserialize(memStream);
				memStream.Close();
			}
			catch (Exception)
			{
			}
			// Any deserialization failure, including a type refused by FormatBeanBinder or a root
			// object that is not a FormatBean, is swallowed and yields null here, so callers must
			// check for null.
			return bean;
		}
	}
}
