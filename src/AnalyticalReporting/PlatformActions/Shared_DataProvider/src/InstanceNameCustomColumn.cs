/*
 * Builds a column whose cell text is an InfoObject's title, with its creation time appended for
 * instance nodes. The constructor registers the two properties and the CI_INFOOBJECTS table;
 * PopulateDataNode formats the time with the culture given at construction.
 */
using System;
using System.Collections;
using System.Globalization;
using BusinessObjects.Components.Explorer.Model.Impl;
using BusinessObjects.Enterprise.WebUtil;
using CrystalDecisions.Enterprise;

namespace BusinessObjects.AnalyticalReporting.PlatformActions.Shared_DataProvider
{
	// Column to display instance's name along with its creation date.

	[Serializable]
	public class InstanceNameCustomColumn : BaseColumn
	{
		private const string SI_NAME = "SI_NAME";
		private const string SI_CREATION_TIME = "SI_CREATION_TIME";

		private CultureInfo locale;

		public InstanceNameCustomColumn(ColumnInfo info, CultureInfo locale) : base(info)
		{
			this.locale = locale;
			AddProperty(SI_NAME);
			AddProperty(SI_CREATION_TIME);
			AddAdditionalTable("CI_INFOOBJECTS");
		}
		
		public override void PopulateDataNode(DataNode node, Object infoObject, Hashtable infoObjects) 
		{
			if (infoObject != null && infoObject is InfoObject)
			{
				InfoObject io = (InfoObject) infoObject;
				String title = io.Title;
				
				if (node.Instance)
				{
					Property prop = io.Properties[WebutilConstants.SI_CREATION_TIME];
					if (prop != null)
					{
						Object value = prop.Value;
						if (value is DateTime)
						{
							// For an instance titled Sales, the cell reads "Sales - (" plus the
							// time in the locale's general date-time format plus ")".
							// Non-instances, a missing property or a non-DateTime value leave the
							// bare title. A non-InfoObject input adds no property at all.
							title = title + " - ("
								+ ((DateTime) value).ToString(locale.DateTimeFormat) + ")";
						}
					}
				}
				node.AddProperty(Properties[0], title);
			}
		}
	}
}
