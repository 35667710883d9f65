using System;
using BusinessObjects.Components.Explorer.Model;
using BusinessObjects.Components.Explorer.UI;

namespace BusinessObjects.AnalyticalReporting.PlatformActions.Shared_DataProvider
{
	/// <summary>
	/// Local selection controller for data provider browing page
	/// </summary>
	[Serializable]
	public class LocalSelectionController : NodeSelectionController
	{
		// Favorites folder and Folder are not selectable
		public bool IsSelectable(IUINode node)
		{
			return ((!node.Kind.Equals("FavoritesFolder")) && (!node.Kind.Equals("Folder")));
		}
	}
}
