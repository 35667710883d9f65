/*
 * Builds the column that shows, for each visible report field of a document node, a drop-down of
 * enterprise recipient mapping choices with the field's current mapping preselected. The static
 * factory sets a 250-wide localized header and wraps the filter view state in a
 * ReportFieldRetriever before calling the private constructor, which keeps the table kind. Render
 * later combines that table kind, the node's document id and each field's position through
 * GetComboId to name every combo.
 */
namespace BusinessObjects.AnalyticalReporting.PlatformActions.Shared_Personalization
{
	using System;
	using System.Collections;
	using System.Text;
	using System.Globalization;
	using BusinessObjects.Components.Explorer.UI;
	using System.Web;
	using BusinessObjects.Components.Explorer.Model;
	using BusinessObjects.AnalyticalReporting.PlatformActions.Shared_Publication_Personalization;


    /// <summary>
    /// This class will be used to create enterprise recipient mapping column.
	/// This created the column for the left side pane.
    /// </summary>
    public class EnterpriseRecipientMappingColumn : BasePublicationReportColumn
	{

		
		/// <summary>
		/// Becomes part of every combo id; the factory passes the filter table kind.
		/// </summary>
		private string tableKind;


		public static EnterpriseRecipientMappingColumn CreateFilterEnterpriseRecipientMappingColumn(Hashtable publicationReports,  FilterViewState filtersState, CultureInfo productLocale)
        {
			Components.Explorer.Model.Impl.ColumnInfo info = new Components.Explorer.Model.Impl.ColumnInfo();
			info.Width = 250;
			info.Header =  personalization.GetString("personalization.enterprise.recipient.mapping" , productLocale );
			return new EnterpriseRecipientMappingColumn(info, publicationReports, new ReportFieldRetriever(filtersState), personalization.FILTER_TABLE_KIND);
        }


        private EnterpriseRecipientMappingColumn(Components.Explorer.Model.Impl.ColumnInfo info, Hashtable publicationReports, 
                                                 FieldRetriever fieldRetriever, string tableKind): base(info, "personalization.enterprise.recipient.mapping", publicationReports, fieldRetriever)
		{
			this.tableKind = tableKind;
		}


        public override Components.Explorer.UI.Impl.CellValue Render(Components.Explorer.UI.Impl.UINode node){
			StringBuilder sb = new StringBuilder();
			IList fields = GetVisibleReportFields(node);
            // A node with no visible field list yields a null cell instead of an empty table.
            if (fields == null)
                return null;
			sb.Append(RenderingUtil.TableBegin());
			for(int i=0; i < fields.Count; i++)
			{
                ReportField field   = (ReportField) fields[i];
                IList enterpriseRecipientMappingChoices   = field.GetEnterpriseRecipientMappingChoices();
				// Index i is the field's position in the visible list, so the same position in
				// another document or table kind gets a different id.
				string comboId = GetComboId(tableKind, GetDocumentId(node), i);
                String currentChoice = field.GetCurrentEnterpriseRecipientMapping();
				sb.Append(RenderingUtil.TableAddCell(RenderingUtil.RenderComboBox(enterpriseRecipientMappingChoices,comboId, currentChoice)));
			}
			// A blank trailing cell is added after the combos, even when the field list is empty.
			sb.Append(RenderingUtil.TableAddCell("&nbsp;"));
			sb.Append(RenderingUtil.TableEnd());

            return new Components.Explorer.UI.Impl.CellValue(Components.Explorer.UI.Impl.CellValue.ValueType.Html, sb.ToString());
		}

		/// <summary>
		/// Created a unique id for the combobox
		/// </summary>
		/// <param name="tableKind"></param>
		/// <param name="reportId"></param>
		/// <param name="fieldOrder"></param>
		/// <returns></returns>
        public static string GetComboId(string tableKind, int reportId, int fieldOrder)
		{
			// For example, table kind "X", report 42 and field 3 give "EntRecMapComboTXR42F3".
			return "EntRecMapComboT" + tableKind + "R" + reportId+ "F" +fieldOrder;
		}

    }
}
