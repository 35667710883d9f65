using System;
using BusinessObjects.Components.Explorer.Model;
using BusinessObjects.Components.Explorer.UI;

namespace BusinessObjects.AnalyticalReporting.PlatformActions.Shared_DataProvider
{
	/// <summary>
	/// Defines whether a node is searchable.
	/// </summary>
	[Serializable]
	class SearchableController : INodeSearchableController
	{
		/// <summary>
		/// Every node counts as searchable. The node is never inspected, so any node, including
		/// null, yields true.
		/// </summary>
		public bool IsSearchable(IUINode node)
		{
			return true;
		}

	}
}
