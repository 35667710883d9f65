/*
 * Holds the export format choices for a set of documents and turns them into a base64 string and
 * back. Each DocumentWrapper in the Documents list carries a document's reports and its own copies
 * of FormatOption objects, and is found by its DocID. Current_docID and CurrentFormat pick the
 * document and format that GetCurrentDoc, SelectedFormats and GetSelectedFormatReportID read.
 * SerializeDestinationBean writes the whole bean with BinaryFormatter. DeserializeDestinationBean
 * reads it back through FormatBeanBinder, which accepts only this class's own types and two list
 * types, and returns null whenever reading fails.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections;
using CrystalDecisions.Enterprise;
using BusinessObjects.CELIB.Conversion;

namespace BusinessObjects.AnalyticalReporting.PlatformActions.Webi_Format
{
    [Serializable]
    public class FormatBean
    {
        /// <summary>
        /// The DocID that GetCurrentDoc and the properties built on it look for in m_documents.
        /// </summary>
        protected int m_current_docID;
        /// <summary>
        /// Every element is cast to DocumentWrapper during lookups, so the list should hold only
        /// wrappers.
        /// </summary>
        protected IList m_documents;
        /// <summary>
        /// Matched against FormatOption.FormatID in GetSelectedFormatReportID.
        /// </summary>
        protected String m_curFormat;
        /// <summary>
        /// Being static, this value is not part of the data BinaryFormatter writes.
        /// </summary>
        private static long serialVersionUID = 1L;



        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="db"></param>
        public FormatBean(FormatBean db)
        {
            // Only the list reference is copied, so both beans share one list and see each other's
            // additions and removals.
            m_documents = db.m_documents;
            m_current_docID = db.m_current_docID;
            m_curFormat = db.m_curFormat;
        }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public FormatBean()
        {
            // Documents must be assigned before any lookup, since the lookups enumerate this list.
            m_documents = null;
            m_current_docID = 0;
            m_curFormat = "";
        }



        /// <summary>
        /// Pairs a report's id with its name. The public fields and the read-only properties return
        /// the same values.
        /// </summary>
        [Serializable]
        public class ReportHolder
        {
            public String id;
            public String name;
            private static long serialVersionUID = 1L;

            /// <summary>
            /// Takes the id first and the name second, the reverse of the field order.
            /// </summary>
            public ReportHolder(String ID, String name)
            {
                this.name = name;
                this.id = ID;
            }

            public String Name
            {
                get
                {
                    return name;
                }
            }

            public String ID
            {
                get
                {
                    return id;
                }
            }
        }


        /// <summary>
        /// Wraps one document with its DocID, name, reports, format choices and a modified flag.
        /// </summary>
        [Serializable]
        public class DocumentWrapper
        {
            private int m_docID;
            private bool m_isModified;
            private String m_docName;
            /// <summary>
            /// The document object itself; prepareForSerializing sets it to null before the bean is
            /// written.
            /// </summary>
            private InfoObject m_doc;
            protected bool m_isStatic = false;
            protected FormatOption[] m_selectedFormats;
            private ReportHolder[] m_reports;
            private static long serialVersionUID = 1L;
            /// <summary>
            /// constructor
            /// </summary>
            /// <param name="docID"></param>
            /// <param name="doc"></param>
            /// <param name="docName"></param>
            /// <param name="reportHolders"></param>
            /// <param name="isStatic"></param>
            public DocumentWrapper(int docID, InfoObject doc, String docName, ReportHolder[] reportHolders, bool isStatic)
            {
                m_docID = docID;
                m_doc = doc;
                // Starts false; Modify only ever sets it to true.
                m_isModified = false;
                m_docName = docName;
                m_selectedFormats = null;
                m_reports = reportHolders;
                m_isStatic = isStatic;
            }

            public String DocName
            {
                get
                {
                    return m_docName;
                }
            }

            public InfoObject Doc
            {
                get
                {
                    return m_doc;
                }
            }

            public int DocID
            {

                get
                {
                    return m_docID;
                }
            }

            /// <summary>
            /// Marks the document as modified.
            /// </summary>
            public void Modify()
            {
                m_isModified = true;
            }

            public bool IsModified
            {

                get
                {
                    return m_isModified;
                }
            }

            public bool IsStatic
            {
                get
                {
                    return m_isStatic;
                }
            }


            public FormatOption[] SelectedFormats
            {
                get
                {
                    return m_selectedFormats;
                }
                set
                {
                    // Each option is copied, so later changes to the caller's array or options do
                    // not reach this wrapper. The value must not be null.
                    m_selectedFormats = new FormatOption[value.Length];
                    for (int i = 0; i < value.Length; i++)
                    {
                        m_selectedFormats[i] = new FormatOption(value[i]);
                    }
                }
            }

            public ReportHolder[] Reports
            {
                get
                {
                    return m_reports;
                }
            }

            /// <summary>
            /// FormatBeanBinder rejects InfoObject, because its full name does not start with
            /// FormatBean's name and it is not one of the allowed lists. A bean written while any
            /// wrapper still holds a document therefore comes back as null from
            /// DeserializeDestinationBean.
            /// </summary>
            public void prepareForSerializing()
            {
                // we set to null the infoObject to avoid serializing it
                this.m_doc = null;
            }
        }


        /// <summary>
        /// One export format the user can pick, with the report chosen for it.
        /// </summary>
        [Serializable]
        public class FormatOption
        {
            protected bool m_selected;
            protected int m_format;
            protected String m_formatID;
            protected String m_displayName;
            /// <summary>
            /// The report picked for this format; null until the setter is called.
            /// </summary>
            protected String m_selectedReportID = null;
            protected bool m_isFormatWebi = false;
            protected bool m_isFormatExcel = false;
            protected bool m_isFormatPdf = false;
            protected bool m_isFormatMHTML = false;
            private static long serialVersionUID = 1L;

            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="format"></param>
            /// <param name="formatID"></param>
            /// <param name="displayName"></param>
            public FormatOption(int format, String formatID, String displayName)
            {

                // The selection flag and the four format-kind flags keep their false defaults
                // here; only the copy constructor carries them over.
                this.m_format = format;
                this.m_formatID = formatID;
                this.m_displayName = displayName;
                m_selectedReportID = null;
            }

            /// <summary>
            /// Copy constructor
            /// </summary>
            /// <param name="formatOpt"></param>
            public FormatOption(FormatOption formatOpt)
            {

                this.m_format = formatOpt.m_format;
                this.m_formatID = formatOpt.m_formatID;
                this.m_displayName = formatOpt.m_displayName;
                this.m_selected = formatOpt.m_selected;
                this.m_selectedReportID = formatOpt.m_selectedReportID;
                this.m_isFormatWebi = formatOpt.m_isFormatWebi;
                this.m_isFormatExcel = formatOpt.m_isFormatExcel;
                this.m_isFormatPdf = formatOpt.m_isFormatPdf;
                this.m_isFormatMHTML = formatOpt.m_isFormatMHTML;
            }



            public int Format
            {
                get
                {
                    return m_format;
                }
            }

            public String FormatID
            {
                get
                {
                    return m_formatID;
                }

            }

            public String DisplayName
            {
                get
                {
                    return m_displayName;
                }

            }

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

            public bool IsFormatWebi
            {
                get
                {
                    return m_isFormatWebi;
                }
            }

            public bool IsFormatExcel
            {
                get
                {
                    return m_isFormatExcel;
                }
            }

            public bool IsFormatPdf
            {
                get
                {
                    return m_isFormatPdf;
                }
            }

            public bool IsFormatMHTML
            {
                get
                {
                    return m_isFormatMHTML;
                }
            }

            public String SelectedReportID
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
        }

        /// <summary>
        /// Restricts deserialization to the types this bean is made of.
        /// </summary>
        private sealed class FormatBeanBinder : SerializationBinder
        {
            /// <summary>
            /// Full name of this assembly, compared exactly with the assembly name found in the
            /// stream.
            /// </summary>
            private static readonly String OwnAssembly = typeof(FormatBean).Assembly.FullName;
            /// <summary>
            /// Every nested type's full name begins with this, for example
            /// FormatBean+DocumentWrapper.
            /// </summary>
            private static readonly String OwnTypePrefix = typeof(FormatBean).FullName;

            /// <summary>
            /// From this assembly, names starting with FormatBean's full name are accepted. From
            /// any other assembly, only ArrayList or a generic List of a FormatBean nested type is
            /// accepted. So an ArrayList of DocumentWrapper passes, but a Hashtable fails. Anything
            /// else throws, which aborts the whole deserialization.
            /// </summary>
            public override Type BindToType(String assemblyName, String typeName)
            {
                bool allowed;
                if (assemblyName == OwnAssembly)
                    allowed = typeName.StartsWith(OwnTypePrefix, StringComparison.Ordinal);
                else
                    allowed = typeName == "System.Collections.ArrayList"
                        || typeName.StartsWith("System.Collections.Generic.List`1[[" + OwnTypePrefix + "+", StringComparison.Ordinal);

                if (!allowed)
                    throw new SerializationException("Unexpected type in serialized data: " + typeName);

                // Passing true makes GetType throw instead of returning null when the type cannot
                // be loaded.
                return Type.GetType(String.Format("{0}, {1}", typeName, assemblyName), true);
            }
        }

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
        /// Linear scan that returns the first wrapper with a matching DocID, or null if none
        /// matches.
        /// </summary>
        public DocumentWrapper GetDocFromID(int docID)
        {
            IEnumerator iter = m_documents.GetEnumerator();
            while (iter.MoveNext())
            {
                DocumentWrapper d = (DocumentWrapper)iter.Current;
                if (d.DocID == docID)
                    return d;
            }

            return null;
        }

        /// <summary>
        /// Same scan as GetDocFromID, keyed on m_current_docID.
        /// </summary>
        public DocumentWrapper GetCurrentDoc()
        {
            IEnumerator iter = m_documents.GetEnumerator();
            while (iter.MoveNext())
            {
                DocumentWrapper d = (DocumentWrapper)iter.Current;
                if (d.DocID == this.m_current_docID)
                    return d;
            }

            return null;
        }

        /// <summary>
        /// Requires a wrapper with the current DocID to exist; otherwise GetCurrentDoc's null is
        /// dereferenced.
        /// </summary>
        public bool IsCurrentDocStatic
        {
            get
            {
                return this.GetCurrentDoc().IsStatic;
            }
        }


        /// <summary>
        /// Returns the current wrapper's own array, not a copy, so changes to these options change
        /// the stored state.
        /// </summary>
        public FormatOption[] SelectedFormats
        {
            get
            {

                return this.GetCurrentDoc().SelectedFormats;
            }

        }

        /// <summary>
        /// Walks the current document's options and returns the SelectedReportID of the first one
        /// whose FormatID equals CurrentFormat. For example, with CurrentFormat "xls" and options
        /// with IDs "pdf" and "xls", it returns the second option's report ID. It returns null when
        /// nothing matches or that report was never set. The current document must exist and have
        /// SelectedFormats assigned.
        /// </summary>
        public String GetSelectedFormatReportID()
        {
            for (int i = 0; i < this.GetCurrentDoc().SelectedFormats.Length; i++)
            {
                FormatOption formatOption = this.GetCurrentDoc().SelectedFormats[i];
                if (formatOption.FormatID.Equals(this.CurrentFormat))
                    return this.GetCurrentDoc().SelectedFormats[i].SelectedReportID;
            }
            return null;

        }

        public String CurrentFormat
        {
            get
            {
                return this.m_curFormat;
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


        /// <summary>
        /// Writes the bean with BinaryFormatter and returns the bytes as base64. Wrappers should be
        /// prepared with prepareForSerializing first.
        /// </summary>
        public static String SerializeDestinationBean(FormatBean bean)
        {
            MemoryStream ms = new MemoryStream();
            try
            {
                BinaryFormatter bf = new BinaryFormatter();
                bf.Serialize(ms, bean);
                ms.Close();
            }
            catch (IOException e)
            {
                // Only IOException is caught here; after it, whatever bytes were already written
                // are still encoded and returned. Other exceptions reach the caller.
                Console.Write(e.StackTrace);
            }

            // MemoryStream.ToArray still returns the buffer after Close.
            byte[] b = ms.ToArray();

            return EncodeUtils.base64Encode(b);


        }


        /// <summary>
        /// Reverses SerializeDestinationBean: base64 decode, then BinaryFormatter with
        /// FormatBeanBinder. The decode runs before the try block, so only failures after it become
        /// a null result.
        /// </summary>
        public static FormatBean DeserializeDestinationBean(String val)
        {
            MemoryStream ms = new MemoryStream(EncodeUtils.base64Decode(val));
            FormatBean genParams = null;
            try
            {
                BinaryFormatter bf = new BinaryFormatter();
                // The binder has to be set before Deserialize so that every type in the stream is
                // checked.
                bf.Binder = new FormatBeanBinder();
                genParams = (FormatBean)bf.Deserialize(ms);
                ms.Close();

            }
            catch (Exception)
            {
            }


            // Null when the binder rejected a type, the data was malformed, or the root object was
            // not a FormatBean.
            return genParams;
        }
    }

}
