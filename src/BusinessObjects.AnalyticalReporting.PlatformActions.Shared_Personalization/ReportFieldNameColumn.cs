/*
 * Renders one explorer column cell as an HTML table for editing which report fields a document
 * shows. Render takes the node's fields and document ID from the base class and writes one row per
 * visible field, holding a text input and a remove button. It ends with a row holding an add
 * button. Each control calls a page script with the document ID and field name, and the button
 * labels are fetched through personalization.GetString in the chosen locale.
 */
using System;
using System.Collections;
using System.Text;
using System.Globalization;
using BusinessObjects.Locale;
using BusinessObjects.CELIB;
using BusinessObjects.Components.Explorer.Model;
using BusinessObjects.Components.Explorer.Model.Impl;
using BusinessObjects.Components.Explorer.UI.Impl;
using BusinessObjects.AnalyticalReporting.Shared;
using CrystalDecisions.Enterprise;
using BusinessObjects.AnalyticalReporting.PlatformActions.Shared_Publication_Personalization;

namespace BusinessObjects.AnalyticalReporting.PlatformActions.Shared_Personalization {
	public class ReportFieldNameColumn : BasePublicationReportColumn { 
		/// <summary>
		/// Defaults to English; the constructor replaces it with the product locale, which then
		/// drives the label lookups.
		/// </summary>
		private CultureInfo locale = BusinessObjects.CELIB.Conversion.LocaleConversion.ENGLISH;

		public ReportFieldNameColumn(BusinessObjects.Components.Explorer.Model.Impl.ColumnInfo info,
				  Hashtable publicationReports, FilterViewState filterState,
				  CultureInfo productLocale)
			:base(info, "personalization.report.field", publicationReports, new ReportFieldRetriever (filterState)) {
			locale = productLocale;
		}
		
		public override CellValue Render(UINode node) {
			StringBuilder sb = new StringBuilder();

			IList reportFields = GetReportFields(node);
			// A null field list yields a null cell rather than an empty table.
			if (reportFields == null)
				return null;
			int documentId = GetDocumentId(node);
			IList visibleReportFields = GetVisibleReportFields(node);
			IList hiddenReportFields = GetHiddenReportFields(node);
			sb.Append (RenderingUtil.TableBegin());
			
				// With no visible fields the table holds only the add-button row.
				for (int i=0; i<visibleReportFields.Count; i++) {
					ReportField reportField = (ReportField) visibleReportFields[i];
					sb.Append (RenderingUtil.TableAddCell (RenderExistingFilterCombo (reportField.Name, hiddenReportFields, documentId)));  
				}
				sb.Append (RenderingUtil.TableAddCell (RenderNewFilterCombo (hiddenReportFields, documentId)));
				sb.Append (RenderingUtil.TableEnd());
			
			return new CellValue (CellValue.ValueType.HTML_STRING,
				sb.ToString());
		}
		
		private String RenderNewFilterCombo (IList availableFields, int docId) {
			String addField = personalization.GetString("personalization.add", locale);
			String callStr = "addFilterField (" + docId + ", 'foo')";
			return "<INPUT type=\"button\" value=\"" + addField + "\" onclick=\"" + callStr + "\">\n";
		}
		
		private String RenderExistingFilterCombo (String fieldName, IList availableFields, int docId) {
			String removeField = personalization.GetString("personalization.remove", locale);			
			// Example: docId 12 and field Region give the id changeFilterFieldComboBoxR12FRegion,
			// which the onchange script reads back to pass the typed value.
			String textFieldId = "changeFilterFieldComboBoxR" + docId + "F" + Encoder.EncodeHTML(fieldName);
			String textOnChangeScript = "changeFilterField (" + docId + ", '" + Encoder.EncodeJS(fieldName) +
				"', document.getElementById ('" + Encoder.EncodeJS(textFieldId) + "').value)";
			// Removal reuses changeFilterField and passes the localized remove label as the new
			// value.
			String removeOnClickScript = "changeFilterField (" + docId + ", '" + Encoder.EncodeJS(fieldName) +
				"', '" + removeField + "')";
			String textField = "<INPUT type=\"text\" id=\"" + textFieldId + "\" value=\"" + Encoder.EncodeHTML(fieldName) + "\" onchange=\"" + textOnChangeScript + "\">\n";
			String removeButton = "<INPUT type=\"button\" value=\"" + removeField + "\" onclick=\"" + removeOnClickScript + "\">\n";
			return textField + removeButton;
		}
	}
}
