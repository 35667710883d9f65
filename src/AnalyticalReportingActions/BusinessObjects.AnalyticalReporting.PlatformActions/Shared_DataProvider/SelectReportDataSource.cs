using System;
using System.Text;
using BusinessObjects.Components.Explorer.Model;
using BusinessObjects.Components.Explorer.Model.Impl;
using CrystalDecisions.Enterprise;

namespace BusinessObjects.AnalyticalReporting.PlatformActions.Shared_DataProvider
{
	/// <summary>
	/// This is the datasource used by select report page.
	/// It inherites from BusinessObjects.Components.Explorer.Model.Impl.FolderBranchDataSource,
	/// the difference is that data of instance is also read from CMS for each batch.
	/// </summary>
	class SelectReportDataSource : FolderBranchDataSource
	{
		/// <summary>
		/// Create branch datasource.
		/// </summary>
		/// <returns></returns>
		protected override IBranchDataSource CreateBranchDataSource()
		{
			SelectReportDataSource datasource = new SelectReportDataSource();

			return datasource;
		}

		/// <summary>
		/// Get SQL clause.
		/// </summary>
		/// <param name="parent">Parent</param>
		/// <returns>Where clause.</returns>
		public override string GetSQLWhereClause(DataNode parent)
		{
			StringBuilder whereClause = new StringBuilder();
			whereClause.Append(base.GetSQLWhereClause(parent));
		
			if ("Webi".Equals(parent.Kind) || "FullClient".Equals(parent.Kind))
			{
				if (!parent.Instance)
				{
					whereClause.Append(" AND (SI_SCHEDULE_STATUS=" + CeScheduleStatus.ceStatusSuccess + ")");
				}
			}
			
			return whereClause.ToString();	
		}
	}
}
