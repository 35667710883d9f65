using System;
using System.Collections;
using System.Text;
using System.Globalization;

using BusinessObjects.Components.Explorer.Model.Impl;
using BusinessObjects.Components.Explorer.UI.Impl;


namespace BusinessObjects.AnalyticalReporting.PlatformActions.Shared_Publication_Personalization
{
	public class EnterpriseRecipientMappingColumn : BasePublicationReportColumn
	{
		public static EnterpriseRecipientMappingColumn CreateFilterEnterpriseRecipientMappingColumn (
			Hashtable publicationReports,
			FilterViewState filtersState,
			CultureInfo productLocale)
		{
			ColumnInfo colInfo = new ColumnInfo ();
			colInfo.Width = 250;
			colInfo.Header = personalizationshared.GetString ("personalization.enterprise.recipient.mapping", productLocale);

			return new EnterpriseRecipientMappingColumn (colInfo, publicationReports,
														 new ReportFieldRetriever ( filtersState ),
														 personalizationshared.FILTER_TABLE_KIND);
		}

		private string tableKind;
		private EnterpriseRecipientMappingColumn(ColumnInfo info, Hashtable publicationReports, FieldRetriever fieldRetriever, string tableKind)
			: base(info, "personalization.enterprise.recipient.mapping", publicationReports, fieldRetriever)
		{
			this.tableKind = tableKind;
		}

		public override CellValue Render (UINode node)
		{
			StringBuilder strBld = new StringBuilder ();

			IList visibleReportFields = GetVisibleReportFields (node);

			// the cases in which no report fields are present
			if ( visibleReportFields == null )
				return null;

			//the table with the fields mapped
			strBld.Append ( RenderingUtil.TableBegin () );

			for (int i = 0; i < visibleReportFields.Count; i ++)
			{
				ReportField field = (ReportField) visibleReportFields[i];

				// create a combo box for each visible report field. This combo box will contain all the
				// enterprise recipient choices
				IList choices = field.GetEnterpriseRecipientMappingChoices ();
				string comboId =  GetComboId ( this.tableKind, GetDocumentId ( node ), i );
				string selection = field.GetCurrentEnterpriseRecipientMapping();

				strBld.Append ( RenderingUtil.TableAddCell ( RenderingUtil.RenderComboBox ( choices, comboId, selection ) ) );
			}

			// add an empty cell when hidden report fields are present
			if ( GetHiddenReportFields ( node ).Count > 0 )
				strBld.Append ( RenderingUtil.TableAddCell ( "&nbsp;" ) );

			strBld.Append ( RenderingUtil.TableEnd () );

			return new CellValue ( CellValue.ValueType.TEXT,
								   strBld.ToString () );
		}


		// Utility functions for creating combo box IDs
		public static string GetComboId ( string tableKind, int reportId, int fieldOrder )
		{
			return "EntRecMapComboT" + tableKind + "R" + reportId + "F" + fieldOrder;
		}
	}
}
