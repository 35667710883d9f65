/*
 * Defines a column that registers the property name given to its constructor with the base column.
 * It puts no data into the nodes it populates.
 */
using System;
using System.Collections;
using BusinessObjects.Components.Explorer.Model.Impl;
using BusinessObjects.Enterprise.WebUtil;
using CrystalDecisions.Enterprise;

namespace BusinessObjects.AnalyticalReporting.PlatformActions.Shared_DataProvider
{
	public class ResultSetCustomColumn : BaseColumn
	{	
		public ResultSetCustomColumn(ColumnInfo info,String property):base(info)        
		{
			AddProperty(property);
		}

		public override void PopulateDataNode(DataNode node, Object infoObject, Hashtable infoObjects) 
		{  }

		static long serialVersionUID = 1L;
	}
	
}
