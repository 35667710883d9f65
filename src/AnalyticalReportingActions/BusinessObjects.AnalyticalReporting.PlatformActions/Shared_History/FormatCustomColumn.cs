using System;
using System.Collections;
using BusinessObjects.Components.Explorer.Model.Impl;
using BusinessObjects.AnalyticalReporting.Shared;
using CrystalDecisions.Enterprise;

namespace BusinessObjects.AnalyticalReporting.PlatformActions.Shared_History
{
	/// <summary>
	/// This class defines the column for report format.
	/// </summary>
	[Serializable]
	public class FormatCustomColumn : BaseColumn
	{
		private static string FORMAT_PROPERTY_STRING = "SI_PROGID, SI_PROCESSINFO";
		private static string FORMAT_NAME_PROPERTY_STRING = "SI_FORMAT_NAME";

		/// <summary>  
		/// Create format column.
		/// </summary>
		/// <param name="info">Column info,</param>
		public FormatCustomColumn(ColumnInfo info)
			: base(info)
		{
			AddProperty(FORMAT_PROPERTY_STRING);
			AddProperty(FORMAT_NAME_PROPERTY_STRING);
			AddAdditionalTable("CI_INFOOBJECTS");
		}
		
		/// <summary>
		/// Replace setproperty with add property to avoid searching indicies, since
		/// it's equal in SQL provider.
		/// </summary>
		/// <param name="node">Data node</param>
		/// <param name="infoObject">Info object</param>
		/// <param name="infoObjects">Info objects</param>
		public override void PopulateDataNode(DataNode node, object infoObject, Hashtable infoObjects)
		{
			// Anything that is not an InfoObject, including null, is skipped, and the node is left
			// without a format value.
			if (infoObject != null && infoObject is InfoObject)
			{
				InfoObject instance = (InfoObject)infoObject;

				// The format text is always resolved with Localizable.ProductLocale, so every row
				// uses the same locale.
				string property = Utility.GetFormatStr(instance, Localizable.ProductLocale);				
				node.AddProperty(Properties[0], property);
			}
		}	
	}
}
