/*
 * Builds the columns of the recipient-mapping filter view: a report field name column, an
 * enterprise recipient mapping column and a dynamic recipient mapping column. All three share the
 * publication reports and the FilterViewState. The same three instances are added to each root
 * node and to the view's own column list.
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
	/// <summary>
	/// URE for mapping report fields to enterprise and dynamic recipients.
	/// </summary>
	public class FilterRecipientMappingURE : BaseRecipientMappingURE
	{
		public FilterRecipientMappingURE (System.Web.HttpRequest request, ICollection docIds, Hashtable publicationReports, FilterViewState filterState) : base ( request, docIds )
		{
			// Any failure while getting the session or its locale falls back to English, so the
			// headers still get text.
			CultureInfo prLocale = null;
			try
			{
				CrystalDecisions.Enterprise.EnterpriseSession session = ActionHelper.GetEnterpriseSession(request);
				prLocale = ActionHelper.GetLocale(request,session);
			}
			catch (System.Exception /*e*/)
			{
				prLocale = CELIB.Conversion.LocaleConversion.ENGLISH;
			}

			// create the necessary columns
			IList rootNodes = RootNodes;
			ColumnList listColumns = ListColumns;


			ColumnInfo fieldNameColInfo = new ColumnInfo ();
			fieldNameColInfo.Width = 250;
			fieldNameColInfo.Header = personalizationshared.GetString ( "personalization.report.field", prLocale );

			ReportFieldNameColumn fieldNameColumn =
				new ReportFieldNameColumn ( fieldNameColInfo,
											publicationReports,
											filterState,
											prLocale );

			// Both mapping columns use FILTER_TABLE_KIND, so their combo IDs read as the prefix,
			// T, that kind, R, the document id, F and the index of the visible field.
			DynamicRecipientMappingColumn dynamicRecipientMappingColumn =
				DynamicRecipientMappingColumn.CreateFilterDynamicRecipientMappingColumn ( publicationReports,
																						  filterState,
																						  prLocale );

			EnterpriseRecipientMappingColumn enterpriseRecipientMappingColumn =
				EnterpriseRecipientMappingColumn.CreateFilterEnterpriseRecipientMappingColumn ( publicationReports,
																								filterState,
																								prLocale );

			// Field name, enterprise mapping and dynamic mapping are added in the same order here
			// and in listColumns.
			for (int i = 0; i < rootNodes.Count; i ++)
			{
				RootNode rn = (RootNode) rootNodes[i] ;
				rn.ListColumns.Add ( fieldNameColumn );
				rn.ListColumns.Add ( enterpriseRecipientMappingColumn );
				rn.ListColumns.Add ( dynamicRecipientMappingColumn );
			}

			listColumns.Add ( fieldNameColumn );
			listColumns.Add ( enterpriseRecipientMappingColumn );
			listColumns.Add ( dynamicRecipientMappingColumn );
		}
	}
}
