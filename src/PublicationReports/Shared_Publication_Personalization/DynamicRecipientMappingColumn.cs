using System;
using System.Collections;
using System.Text;
using System.Globalization;

using BusinessObjects.Components.Explorer.Model.Impl;
using BusinessObjects.Components.Explorer.UI.Impl;


namespace BusinessObjects.AnalyticalReporting.PlatformActions.Shared_Publication_Personalization
{
	public class DynamicRecipientMappingColumn : BasePublicationReportColumn
	{
		public static DynamicRecipientMappingColumn CreateFilterDynamicRecipientMappingColumn(
			Hashtable publicationReports,
			FilterViewState filtersState,
			CultureInfo productLocale)
		{
			ColumnInfo colInfo = new ColumnInfo ();
			colInfo.Width = 250;
			colInfo.Header = personalizationshared.GetString ("personalization.dynamic.recipient.mapping", productLocale);

			return new DynamicRecipientMappingColumn (colInfo, publicationReports,
													  new ReportFieldRetriever(filtersState),
													  personalizationshared.FILTER_TABLE_KIND);
		}

		private string tableKind;
		private DynamicRecipientMappingColumn(ColumnInfo info, Hashtable publicationReports, FieldRetriever fieldRetriever, string tableKind)
			: base(info, "personalization.dynamic.recipient.mapping", publicationReports, fieldRetriever)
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

				// create a combo box for each visible report field. This combo box will contain all the recipient from the
				// dynamc recipient dataset
				IList choices = field.GetDynamicRecipientMappingChoices ();
				string comboId =  GetComboId ( this.tableKind, GetDocumentId ( node ), i );
				string selection = field.GetCurrentDynamicRecipientMapping ();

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
			return "DynRecMapComboT" + tableKind + "R" + reportId + "F" + fieldOrder;
		}


	}
}
