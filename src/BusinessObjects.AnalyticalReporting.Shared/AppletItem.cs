namespace BusinessObjects.AnalyticalReporting.Shared
{
	/// <summary>
	/// Summary description for AppletItem.
	/// </summary>
	public class AppletItem
	{
		//--------------MEMBERS------------
		protected string m_wiSession;
		protected string m_cdzSession;
		/// <summary>
		/// DocID starts as an empty string, while the session and connection fields start as null
		/// until they are set.
		/// </summary>
		protected string m_docID = "";
		protected string m_conn;
		/// <summary>
		/// True if this AppletItem represents a blank new document.
		/// </summary>
		protected bool m_isNewDocument = false;
		//--------------METHODS------------
		public AppletItem()
		{
		}

		public string WiSession
		{
			get { return m_wiSession; }
			set { m_wiSession = value; }
		}
		public string CdzSession
		{
			get { return m_cdzSession; }
			set { m_cdzSession = value; }
		}
		public string DocID
		{
			get { return m_docID; }
			set { m_docID = value; }
		}
		public string Conn
		{
			get { return m_conn; }
			set { m_conn = value; }
		}
		/// <summary>
		/// True if this AppletItem represents a blank new document.
		/// </summary>
		public bool IsNewDocument
		{
			get { return m_isNewDocument; }
			set { m_isNewDocument = value; }
		}
	}
}
