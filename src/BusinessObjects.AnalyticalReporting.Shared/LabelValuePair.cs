using System;
using System.Collections;

namespace BusinessObjects.AnalyticalReporting.Shared
{
	/// <summary>
	/// Label-value pair object used by applets.
	/// </summary>
	public class LabelValuePair
	{

        #region Constant properties

        public int KeyType
		{
			get {return KEY;}
		}
		
		public int StringType
		{
			get {return STRING;}
		}
		
		public int DateType
		{
			get {return DATE;}
		}
		
		public int NumType
		{
			get {return NUM;}
		}
		
		public int LabelOnlyType
		{
			get {return LABEL_ONLY;}
		}
		public int ListType
		{
			get {return LIST;}
		}
		public int LogType
		{
			get {return LOG;}
		}
		#endregion

		public static readonly int KEY = 0;
		public static readonly int STRING = 1;
		public static readonly int DATE = 2;
		public static readonly int NUM = 3;
		public static readonly int LABEL_ONLY = 4;
		public static readonly int LIST= 5;
		public static readonly int LOG = 6;

		private Object m_labelKey = null; 
		private Object m_value = null; 
		private bool m_isContainer = false; 
		private int m_valueType = STRING; 

		/// <summary>
		/// Constructor.
		/// </summary>
		public LabelValuePair() : this(null, null) {}
		
		/// <summary>
		/// Constructor. 
		/// </summary>
		/// <param name="labelKey"> Key of a label</param>
		/// <param name="valueParam"> Value of a label</param>
		public LabelValuePair(Object labelKey, Object valueParam) : this(labelKey, valueParam, STRING) {}
		
		/// <summary>
		/// Constructor. 
		/// </summary>
		/// <param name="labelKey"> Key of a label</param>
		/// <param name="value"> value of a label</param>
		/// <param name="valueType"> type of value</param>
		public LabelValuePair(Object labelKey, Object value, int valueType)
		{
			m_labelKey = labelKey;
			m_value = value;
			m_valueType = valueType;
			if (valueType == LIST || value is IList)
				m_isContainer = true;
		}
		
		/// <summary>
		/// Does the value of the pair is a list?
		/// </summary>
		/// <returns>true if the value is a list value</returns>
		public bool IsContainer()
		{
			return m_isContainer;
		}

		public Object LabelKey
		{
			get { return m_labelKey; }
		}
		
		public Object Value
		{
			get { return m_value; }
		}
		
		public int ValueType
		{
			get{ return m_valueType; }
		}
	}
}
