/*
 * Sets up the global target view: it resolves a display locale, builds one GlobalTargetColumn from
 * the publication reports, and adds that single instance to each root node and to the view's
 * column list.
 */
using System;

using System.Collections;
using System.Globalization;

using BusinessObjects.Enterprise.WebUtil.clientaction;



using BusinessObjects.Components.Explorer.Model.Impl;
using BusinessObjects.Components.Explorer.UI.Impl;
using BOsE.JSP.Localization;


namespace BusinessObjects.AnalyticalReporting.PlatformActions.Shared_Publication_Personalization
{
	public class GlobalTargetURE : BaseRecipientMappingURE
	{
		public GlobalTargetURE (System.Web.HttpRequest request, ICollection docIds, Hashtable publicationReports)
			: base ( request, docIds )
		{
			CultureInfo prLocale;
			// Only SDKException falls back to English here; any other exception from the session
			// or locale lookup leaves the constructor.
			try
			{
				CrystalDecisions.Enterprise.EnterpriseSession session = ActionHelper.GetEnterpriseSession(request);
				prLocale = ActionHelper.GetLocale(request,session);
			}
			catch (BusinessObjects.Enterprise.Exception.SDKException /*e*/)
			{
				prLocale = CELIB.Conversion.LocaleConversion.ENGLISH;
			}


			// create the necessary columns
			IList rootNodes = RootNodes;
			ColumnList listColumns = ListColumns;

			GlobalTargetColumn globalTargetColumn = GlobalTargetColumn.CreateGlobalTargetColumn ( publicationReports, prLocale );

			for (int i = 0; i < rootNodes.Count; i ++)
			{
				RootNode rn = (RootNode) rootNodes[i] ;
				rn.ListColumns.Add ( globalTargetColumn );
			}

			listColumns.Add ( globalTargetColumn );
		}
	}
}
