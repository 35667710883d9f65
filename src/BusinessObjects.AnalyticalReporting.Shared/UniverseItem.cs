/*
 * Holds descriptive values for a universe as mutable properties, each a plain get/set pass-through
 * to a backing field with no validation, so null or empty strings and any ID are stored as given.
 */
namespace BusinessObjects.AnalyticalReporting.Shared
{
	public class UniverseItem
	{
		#region Class fields
		/// <summary>
		/// Fields are protected, so derived classes can read or write them directly without going
		/// through the properties.
		/// </summary>
		protected int m_id;
		protected string m_connection;
		protected string m_name;
		protected string m_domain;
		protected string m_owner;
		protected string m_description;
		#endregion

		#region Properties
		public int ID
		{
			get { return m_id; }
			set { m_id = value; }
		}

		public string Connection
		{
			get { return m_connection; }
			set { m_connection = value; }
		}

		public string Name
		{
			get { return m_name; }
			set { m_name = value; }
		}

		public string Owner
		{
			get { return m_owner; }
			set { m_owner = value; }
		}

		public string Description
		{
			get { return m_description; }
			set { m_description = value; }
		}

		public string Domain
		{
			get { return m_domain; }
			set { m_domain = value; }
		}
		#endregion
	}
}
