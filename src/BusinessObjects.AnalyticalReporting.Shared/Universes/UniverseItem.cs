/*
 * Holds one universe's validity flag, ID, name, description and connection list, all set once by
 * the constructor and exposed only through getters, with HasConnections as a null-safe check on
 * the list.
 */
using System.Collections;

namespace BusinessObjects.AnalyticalReporting.Shared.Universes
{
    /// <summary>
    /// Represents a Universe item.
    /// </summary>
    public class UniverseItem
    {
        private bool m_valid;
        private object m_ID;
        private string m_name;
        private string m_description;
        private ArrayList m_connections;

        /// <summary>
        /// The full constructor.  Populates all the fields.
        /// </summary>
        public UniverseItem(bool valid, object ID, string name, string description, ArrayList connections)
        {
            m_valid = valid;
            m_ID = ID;
            m_name = name;
            m_description = description;
            // Keeps the caller's ArrayList reference itself, so changes made through the caller's
            // reference or through Connections show in both.
            m_connections = connections;
        }

        public bool Valid
        {
            get { return m_valid; }
        }

        public object ID
        {
            get { return m_ID; }
        }

        public string Name
        {
            get { return m_name; }
        }

        public string Description
        {
            get { return m_description; }
        }

        public ArrayList Connections
        {
            get { return m_connections; }
        }

        /// <summary>
        /// True if there are connections.
        /// </summary>
        public bool HasConnections
        {
            // False for a null or empty list; Connections may return null, so test this first.
            get { return (m_connections != null && m_connections.Count > 0); }
        }
    }
}
