/*
 * Node selection controller whose IsSelectable answers false for every node; the recipient mapping
 * root nodes use it.
 */
using BusinessObjects.Components.Explorer.Model;
using BusinessObjects.Components.Explorer.UI;

namespace BusinessObjects.AnalyticalReporting.PlatformActions.Shared_Publication_Personalization
{
	public class NodeSelectionControllerExtended: NodeSelectionController
	{
		public bool IsSelectable(IUINode arg0)
		{
			return false;
		}
	}
}
