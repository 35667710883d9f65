using System;
using System.Collections;

using BusinessObjects.Enterprise.Lib;


namespace BusinessObjects.AnalyticalReporting.PlatformActions.Shared_Publication_Personalization
{
	public class FilterViewState
	{
		private Hashtable filterTableState = new Hashtable (); // doc Id -> state

		/// <summary>
		/// Gets the visible Fields set for the specified report
		/// </summary>
		/// <param name="docId">the report ID</param>
		/// <returns>a IList, containing the String field names.</returns>
		public IList GetVisibleFields ( int docId )
		{
			string strDocId = docId.ToString();

			if ( filterTableState.ContainsKey ( int.Parse( strDocId ) ) )
				return ( IList ) filterTableState[int.Parse (strDocId) ];

			return SupportClassCELIB.CollectionsManager.EMPTY_LIST;
		}

		public void MakeFieldVisible ( int docId, string showFieldName )
		{
			IList visibleFields = ( IList ) filterTableState[docId];

			// create the list on first use
			if ( visibleFields == null )
			{
				visibleFields = new ArrayList ();
				filterTableState.Add ( docId, visibleFields );
			}

			visibleFields.Add ( showFieldName );
		}

		public void MakeFieldHidden ( int docId, string hideFieldName )
		{
			IList visibleFields = ( IList ) filterTableState[docId];

			if ( visibleFields != null )
				visibleFields.Remove ( hideFieldName );
		}

		public void ReplaceField(int docId, string hideFieldName, string showFieldName)
		{
			IList visibleFields = ( IList ) filterTableState[docId];

			if ( visibleFields == null )
				return;


			//get the postion in the filter, and then replace the field
			int lastSelected = visibleFields.IndexOf ( hideFieldName );

			if ( lastSelected == -1 )
				return;

			visibleFields.RemoveAt ( lastSelected );
			visibleFields.Insert ( lastSelected, showFieldName );
		}
	}
}
