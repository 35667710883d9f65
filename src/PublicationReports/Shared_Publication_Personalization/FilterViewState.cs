using System;
using System.Collections;

using BusinessObjects.Enterprise.Lib;


namespace BusinessObjects.AnalyticalReporting.PlatformActions.Shared_Publication_Personalization
{
	/// <summary>
	/// This class maintains objects that manages visible and hidding fields of a datatable
	/// </summary>
	public class FilterViewState
	{
		/// <summary>
		/// filtered data table
		/// The filter state is maintained in a hashtable, where the document id is the key
		/// and the value is the visible fields of the document
		/// </summary>
		private Hashtable filterTableState = new Hashtable (); // doc Id -> state

		/// <summary>
		/// Gets the visible Fields set for the specified report
		/// </summary>
		/// <param name="docId">the report ID</param>
		/// <returns>a IList, containing the String field names.</returns>
		public IList GetVisibleFields ( int docId )
		{
			// For a known document this is the stored list itself, so changes to it show through;
			// an unknown document gets the shared empty list, which is not stored under docId.
			if ( filterTableState.ContainsKey ( docId ) )
				return ( IList ) filterTableState[docId];

			return SupportClassCELIB.CollectionsManager.EMPTY_LIST;
		}

		/// <summary>
		/// Add showField to the visible fields of a specified document.
		/// </summary>
		/// <param name="docId">
		/// Document that contains visible fields, add and hide fields
		/// </param>
		/// <param name="showFieldName">
		/// The field to show in the table
		/// </param>
		public void MakeFieldVisible ( int docId, string showFieldName )
		{
			// The Hashtable indexer yields null for a missing key, so no ContainsKey check is
			// needed.
			IList visibleFields = ( IList ) filterTableState[docId];

			// create the list on first use
			// If no tableName state yet, make the table field visible containing only showFieldName.
			if ( visibleFields == null )
			{
				visibleFields = new ArrayList ();
				filterTableState.Add ( docId, visibleFields );
			}

			// Duplicates are not checked: showing a field twice lists it twice, and
			// MakeFieldHidden removes only the first occurrence.
			visibleFields.Add ( showFieldName );
		}

		/// <summary>
		/// Removes the showField from the visible of fields specified document.
		/// </summary>
		/// <param name="docId">
		/// Removes visible field from the specified document.
		/// </param>
		/// <param name="hideFieldName">
		/// The field to remove from the specified document.
		/// </param>
		public void MakeFieldHidden ( int docId, string hideFieldName )
		{
			IList visibleFields = ( IList ) filterTableState[docId];

			// If no state or no field, the remove does nothing.
			if ( visibleFields != null )
				visibleFields.Remove ( hideFieldName );
		}

		/// <summary>
		/// Replaces the field showField with hideFieldName 
		/// </summary>
		/// <param name="docId">
		/// The document whose field is replaced
		/// </param>
		/// <param name="hideFieldName">
		/// The hidden field
		/// </param>
		/// <param name="showFieldName">
		/// the visible field that replaced the hidden field
		/// </param>
		public void ReplaceField(int docId, string hideFieldName, string showFieldName)
		{
			IList visibleFields = ( IList ) filterTableState[docId];

			// If no existing visibleFields for tableName, can't hide field.
			if ( visibleFields == null )
				return;


			//get the postion in the filter, and then replace the field
			int lastSelected = visibleFields.IndexOf ( hideFieldName );

			// If no match, can't hide field.
			if ( lastSelected == -1 )
				return;

			// Else, discard hideFieldName, and replace with showFieldName.
			visibleFields.RemoveAt ( lastSelected );
			// Inserting at the freed index keeps the display order; if showFieldName was already
			// visible it now appears twice.
			visibleFields.Insert ( lastSelected, showFieldName );
		}
	}
}
