/*
 * Drives the Send menu for the history list. For each instance, PopulateDataNode records a
 * sendable flag, true only when the schedule status is success, along with the object ID. Render
 * then turns each row into a script that assigns that flag into a sendable array indexed by ID.
 * Render depends on PopulateDataNode having set both properties, which it does even when reading
 * the status throws.
 */
using System;
using System.Collections;
using System.Text;
using System.Resources;
using CrystalDecisions.Enterprise;
using BusinessObjects.Components.Explorer.Model;
using BusinessObjects.Components.Explorer.UI.Impl;
using BusinessObjects.Components.Explorer.Model.Impl;

namespace BusinessObjects.AnalyticalReporting.PlatformActions.Shared_History
{
    public class SendToAbleCustomColumn : BaseColumn
    {
        private static string RESOURCE_BUNDLE = "";
        private static string SCHEDULE_STATUS = "SI_SCHEDULE_STATUS";
        
        public SendToAbleCustomColumn(ColumnInfo info) : base(info)
        {
            // Fetching the schedule status is what lets SchedulingInfo.Status be read below.
            AddProperty(SCHEDULE_STATUS);
        }
        
        /// <summary>
        /// Add sendable flag node
        /// </summary>
        /// <param name="node">data node</param>
        /// <param name="infoObject">infoobject</param>
        /// <param name="infoObjects">infoobject list</param>
        public override void PopulateDataNode(DataNode node, object infoObject, Hashtable infoObjects)
        {
            InfoObject io = null;
            if (infoObject != null)
            {
                io = ((InfoObject)infoObject);
                bool isSendable = false;
                try
                {
                    
                    // Only success counts; failed, paused, pending and running instances stay
                    // false.
                    if (io.SchedulingInfo.Status == CeScheduleStatus.success)
                        isSendable = true;
                    node.AddProperty("sendable", isSendable);
                    node.AddProperty("id", io.ID);
                }
                catch (Exception ex)
                {
                    // Even on failure both properties are recorded, sendable as false, so Render
                    // can always find them.
                    node.AddProperty("sendable", isSendable);
                    node.AddProperty("id", io.ID);
                    Console.Write(ex.Message);
                }
           }
        }
        
        public override CellValue Render(UINode cell)
        {
            // bool.ToString gives "True" or "False"; it is mapped to the lowercase script literal.
            string sendable = ((bool)cell.GetProperty("sendable")).ToString();
            if (sendable == "True")
                sendable = "true";
            else
                sendable = "false";
            StringBuilder sb = new StringBuilder();
            sb.Append("<script>sendable[");
            // The ID is parsed back to an int before being written. For example, ID 512 with a
            // success status renders "<script>sendable[512] = true;</script>".
            sb.Append(int.Parse(cell.GetProperty("id").ToString()));
            sb.Append("] = ");
            sb.Append(sendable);
            sb.Append(";</script>");
            CellValue cellValue = new CellValue(CellValue.ValueType.Html, sb.ToString());
            return cellValue;
        }

    }

}
