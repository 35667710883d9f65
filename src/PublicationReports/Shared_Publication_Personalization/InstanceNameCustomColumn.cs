using System;
using System.Collections;

using BusinessObjects.Components.Explorer.Model.Impl;
using BusinessObjects.Components.Explorer.UI;
using BusinessObjects.Components.Explorer.UI.Impl;

using BusinessObjects.Enterprise.Infostore;

using CrystalDecisions.Enterprise;

using BusinessObjects.Enterprise.WebUtil.clientaction;
using System.Globalization;
namespace BusinessObjects.AnalyticalReporting.PlatformActions.Shared_Publication_Personalization
{
	/// <summary>
	/// The Name Column receives data from Properties SI_NAME and SI_CREATION_TIME
	/// </summary>
	[Serializable()]
	public class InstanceNameCustomColumn: BaseColumn
	{
		private static string SI_NAME = "SI_NAME";
		private static string SI_CREATION_TIME = "SI_CREATION_TIME";

		private CultureInfo locale;

		public InstanceNameCustomColumn (ColumnInfo info, CultureInfo locale): base ( info )
		{
			this.locale = locale;
			// Add the name and creation time as properties.
			AddProperty ( SI_NAME );
			AddProperty ( SI_CREATION_TIME );

			AddAdditionalTable ( "CI_INFOOBJECTS" );
		}

		// implemnetation of IColumn

		/// <summary>
		/// Renders the node as a cell value
		/// </summary>
		/// <param name="node">the node to be rendered</param>
		/// <returns>a CellValue object representing the current value for the node data.</returns>
		public CellValue Render(UINode node)
		{
			String value = (String) node.GetProperty ( Properties[0] );

			return new CellValue ( CellValue.ValueType.TEXT, RenderingUtil.RenderNormalText ( value ));
		}

		public override void PopulateDataNode (DataNode node, Object infoObject, Hashtable infoObjects)
		{
			if ( (infoObject != null) && (infoObject is InfoObject))
			{
				InfoObject io = (InfoObject) infoObject;
				string title = io.Title;

				// set the name in the node
				node.AddProperty ( Properties[0], title );
			}
		}
	}
}
