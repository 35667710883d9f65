/*
 * Supplies the query for the history list. It extends the folder data source with three instance
 * filters (completed status, a time range and an owner) and appends each as an AND condition to
 * the base where clause. HistoryBean.processAction sets the filter fields, and
 * CreateBranchDataSource copies them into each child source it creates, so child branches query
 * with the same filters. Time bounds are converted to UTC strings, using the local machine time
 * zone, before they go into the condition. As a container source it tags every child with a fixed
 * folder program ID.
 */
using System;
using System.Collections;
using System.Text;
using CrystalDecisions.Enterprise;
using CrystalDecisions.Enterprise.Framework;
using CeKind = CrystalDecisions.Enterprise.InfoStore.CeKind;
using CrystalDecisions.Enterprise.Utils;
using BusinessObjects.Components.Explorer.Model;
using BusinessObjects.Components.Explorer.Model.Actions;
using BusinessObjects.WebControls.Explorer.UI;
using BusinessObjects.Components.Explorer.UI.ToolBar;
using BusinessObjects.WebControls.Explorer.Events;
using BusinessObjects.WebControls.Explorer.Components;
using BusinessObjects.Components.Explorer.Model.Impl;
using BusinessObjects.Components.Explorer.UI.Impl;
using BusinessObjects.Enterprise.WebUtil.components.model;
using BusinessObjects.Enterprise.WebUtil.components.clientaction;

namespace BusinessObjects.AnalyticalReporting.PlatformActions.Shared_History
{
    /// <summary> DataSource of history.
    /// </summary>
    public class HistoryBranchDataSource : FolderBranchDataSource, IContainerDataSource
    {
        private bool m_filterCompleted = false;
        private string m_ownerFilterStr = "";
        // specify which tables to return.
        private static string[] TABLES = new string[] { "CI_SYSTEMOBJECTS", "CI_INFOOBJECTS", "CI_APPOBJECTS" };
        private DateTime m_startDate, m_endDate;
        /// <summary>
        /// Never assigned, so it holds default(DateTime), the same value HistoryBean passes to mean
        /// "no time filter".
        /// </summary>
        private DateTime dummyDate;
        /// <summary>
        /// constructor
        /// </summary>
	    public HistoryBranchDataSource() : base(TABLES) 
        {
        }

        /// <summary>
        /// Create a branch data source.
        /// </summary>
        /// <returns>A branch datasource</returns>
        protected override IBranchDataSource CreateBranchDataSource() 
        {
            // The new source gets all three filter settings; without these copies a child branch
            // would start with no filters.
            HistoryBranchDataSource hbds = new HistoryBranchDataSource();
            hbds.FilterCompleted = m_filterCompleted;
            hbds.OwnerFilter = m_ownerFilterStr;
            hbds.FilterDates(m_startDate, m_endDate);

            return hbds;
        }

        /// <summary>
        /// Both bounds are set together; a default value in either one disables the time filter.
        /// </summary>
        public void FilterDates(DateTime startDate, DateTime endDate)
        {
            m_startDate = startDate;
            m_endDate = endDate;
        }

        public DateTime StartDate
        {
            get{
                return m_startDate;
                }
            set{
                m_startDate = value; 
                }
        }

        /// <summary>
        /// Get the Where clause
        /// </summary>
        /// <param name="parent">True, is root node.</param>
        /// <returns></returns>
        public override string GetSQLWhereClause(BusinessObjects.Components.Explorer.Model.Impl.DataNode parent)
        {
            StringBuilder sb = new StringBuilder();
            // The base clause comes first, then the completed, time and owner conditions, each
            // with a leading AND.
            sb.Append(base.GetSQLWhereClause(parent));
          
            if (m_filterCompleted)
            {
                // The enum status codes are written as quoted integers, so only instances that
                // succeeded or failed pass this filter.
                sb.Append(" AND SI_SCHEDULE_STATUS IN ('");
                sb.Append(Convert.ToInt32(CrystalDecisions.Enterprise.CeScheduleStatus.success));
                sb.Append("','");
                sb.Append(Convert.ToInt32(CrystalDecisions.Enterprise.CeScheduleStatus.failure));
                sb.Append("')");
            }
            // Both bounds must differ from the default; if either is the default, the whole time
            // condition is skipped.
            if(!m_startDate.Equals(dummyDate) && !m_endDate.Equals(dummyDate))
            {
                sb.Append(" AND (");
                sb.Append(GenerateSearchTimeByConstraint(m_startDate, m_endDate));
                sb.Append(")");
            }
            // An empty string means no owner filter. Single quotes are doubled, so an owner a'b is
            // written as 'a''b'.
            if (!m_ownerFilterStr.Equals(""))
            {
                sb.Append(" AND SI_OWNER='");
                sb.Append(m_ownerFilterStr.Replace("'", "''"));
                sb.Append("'");
            }
            return sb.ToString();
        }

        /// <summary>
        /// Genarate search condition by time period
        /// </summary>
        /// <param name="startTime">start time</param>
        /// <param name="endTime">end time</param>
        /// <returns>search condition</returns>
        private string GenerateSearchTimeByConstraint(DateTime startTime, DateTime endTime)
        {
            string startTimeConstraint = LocalDateTimeToUTCString(startTime);
            string endTimeConstraint = LocalDateTimeToUTCString(endTime);

            // Placeholders 0 to 4 are status codes and 5 and 6 are the bounds, both inclusive.
            // Succeeded and failed instances are matched on end time; paused, pending and running
            // instances are matched on last update. Instances in any other status never match
            // while the filter is on.
            String formatString = " (SI_SCHEDULE_STATUS IN ('{0}', '{1}') and SI_ENDTIME >= '{5}' and SI_ENDTIME <= '{6}') OR "
                    + "(SI_SCHEDULE_STATUS IN ('{2}', '{3}', '{4}') and SI_UPDATE_TS >= '{5}' and SI_UPDATE_TS <= '{6}') ";

            return String.Format(formatString, Convert.ToInt32(CrystalDecisions.Enterprise.CeScheduleStatus.success),
            	Convert.ToInt32(CrystalDecisions.Enterprise.CeScheduleStatus.failure),
                Convert.ToInt32(CrystalDecisions.Enterprise.CeScheduleStatus.paused),
                Convert.ToInt32(CrystalDecisions.Enterprise.CeScheduleStatus.pending),
                Convert.ToInt32(CrystalDecisions.Enterprise.CeScheduleStatus.running),
                startTimeConstraint,
                endTimeConstraint
                );
        }

        public static string LocalDateTimeToUTCString(DateTime dt)
        {
            // Uses the server machine's time zone, so a bound the user typed is treated as server
            // local time before conversion.
            CeTimeZone timezone = CeTimeZone.LocalMachineTimeZone;

            UTCConverter utcConverter = new UTCConverter();
            return utcConverter.ConvertToUTC(dt, timezone);
        }

        private string ConvertDate(DateTime date)
        {
            return date.ToString();
        }

        /// <summary>
        /// Before Root node is rendered, must set the owner filter.
        /// </summary>
        public string OwnerFilter
        {
            get { return m_ownerFilterStr; }
            set { m_ownerFilterStr = value; }
        }

        /// <summary>
        /// Before Root node is rendered, must set the status filter.
        /// </summary>
        public bool FilterCompleted
        {
            get { return m_filterCompleted; }
            set { m_filterCompleted = value; }
        }

        /// <summary>
        /// Set the Container progid of all nodes.
        /// </summary>
        /// <param name="containers">All containers of returned children.</param>
        /// <param name="children">The children to set progID.</param>
        public void SetContainerProgId(Hashtable containers, IList children)
        {
            // The containers argument is not read; every child gets the same folder program ID.
            IEnumerator itor = children.GetEnumerator();
            while (itor.MoveNext())
            {
                ((DataNode)itor.Current).AddProperty("ContainerProgId", "CrystalEnterprise.Folder");
            }
        }

        /// <summary>
        /// No need to implement.
        /// </summary>
        /// <param name="children">Children of containers</param>
        /// <returns>Null</returns>
        public string GetWhereClause(IList children)
        {
            // Returning null adds no extra container condition.
            return null;
        }
    }
}
