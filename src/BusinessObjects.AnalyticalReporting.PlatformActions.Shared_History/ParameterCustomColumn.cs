/*
 * Adds the parameters column to the history list. The constructor picks which prompt property to
 * fetch based on the report kind. For each InfoObject row, PopulateDataNode stores the text from
 * Utility.GetParametersStr under that property.
 */
using System;
using System.Collections;
using CrystalDecisions.Enterprise;
using CeKind = CrystalDecisions.Enterprise.InfoStore.CeKind;
using CrystalDecisions.Enterprise.Localization;
using BusinessObjects.AnalyticalReporting.Shared;
using BusinessObjects.Components.Explorer.Model.Impl;
using BusinessObjects.Components.Explorer.UI.Impl;

namespace BusinessObjects.AnalyticalReporting.PlatformActions.Shared_History
{
    /// <summary> A ParameterCustomColumn class provides representation for parameters column.
    /// </summary>
    [Serializable()]
    public class ParameterCustomColumn : BaseColumn
    {
        private string PARAMETER_WEBI_PROPERTY_STRING = "SI_PROCESSINFO.SI_WEBI_PROMPTS";
        private string PARAMETER_FULLCLIENT_PROPERTY_STRING = "SI_PROCESSINFO.SI_FULLCLIENT_PROMPTS";

        /// <summary> Constructor</summary>
        /// <param name="info"> ColumnInfo</param>
        /// <param name="kind"> Kind</param>	
        public ParameterCustomColumn(ColumnInfo info, string kind)
            : base(info)
        {
            // The FullClient kind reads SI_FULLCLIENT_PROMPTS; any other kind, including null,
            // reads SI_WEBI_PROMPTS.
            if (CeKind.FullClient.Equals(kind))
                AddProperty(PARAMETER_FULLCLIENT_PROPERTY_STRING);
            else
                AddProperty(PARAMETER_WEBI_PROPERTY_STRING);

            // The prompt properties live in the info objects table, so that table is added to the
            // query.
            AddAdditionalTable(SqlConstants.CI_INFOOBJECTS);

        }

        /// <summary> Populate parameters else N/A.</summary>
        /// <param name="node"> UINode</param>
        /// <param name="infoObject"> object</param>
        /// <param name="infoObjects"> Hashtable</param>	
        /// <returns></returns>		
        public override void PopulateDataNode(DataNode node, object infoObject, Hashtable infoObjects)
        {
            if (infoObject != null && infoObject is InfoObject)
            {
                InfoObject io = ((InfoObject)infoObject);
                // Defaults to empty text so the cell stays blank when the lookup fails.
                string parametersStr = "";

                try
                {
                    parametersStr = Utility.GetParametersStr(io, Localizable.ProductLocale);
                }
                catch (Exception ex)
                {
                    // Any exception is written to the console and not rethrown, so one bad row
                    // does not stop the list from being filled.
                    Console.Write(ex.Message);
                }
                

                // Properties[0] is the one prompt property chosen in the constructor.
                node.AddProperty(Properties[0], parametersStr);
            }
        }
    }
}
