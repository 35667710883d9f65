/*
 * Keeps a report's global target names split into an ordered selected list and an unselected set.
 * The constructor starts every value of the profile table as unselected, and Select, Unselect and
 * Reselect then move names between the two.
 */
using System.Collections;

using BusinessObjects.Enterprise.WebUtil.clientaction;


namespace BusinessObjects.AnalyticalReporting.PlatformActions.Shared_Publication_Personalization
{
	[System.Serializable()]
	public class DocumentGlobalTargets
	{
		private IList selectedTargets = new ArrayList();
		private Set unselectedTargets = new Set();

		public DocumentGlobalTargets (Hashtable globalProfiles)
		{
			foreach (string fieldName in globalProfiles.Values)
			{
				// all targets are deselected by default
				Unselect ( fieldName );
			}
		}

		public void Select ( string profileName )
		{
			unselectedTargets.Remove ( profileName );
			selectedTargets.Add ( profileName );
		}

		public void Unselect ( string profileName )
		{
			unselectedTargets.Add ( profileName );
			selectedTargets.Remove ( profileName );
		}

		/// <summary>
		/// The new name keeps the old one's position: with selected [A, B], Reselect(A, C) gives
		/// [C, B], C leaves the unselected set and A joins it. An old name that isn't selected
		/// changes nothing.
		/// </summary>
		public void Reselect (string oldName, string newName)
		{
			int old = selectedTargets.IndexOf ( oldName );

			//no selected target found?
			if ( old == -1 )
				return;

			selectedTargets.RemoveAt ( old );
			selectedTargets.Insert ( old, newName );

			unselectedTargets.Remove ( newName );
			unselectedTargets.Add ( oldName );
		}

		//gets the list of the names of the targets that are selected for this report
		public IList GetSelected ()
		{
			// This is a read-only wrapper over the live list, so callers can't change it but do
			// see later selections.
			return ArrayList.ReadOnly ( selectedTargets );
		}

		public IList GetUnselected ()
		{
			return new ArrayList ( unselectedTargets );
		}

		public bool IsSelectedAlready ( string profileName )
		{
			return selectedTargets.Contains ( profileName );
		}
	}
}
