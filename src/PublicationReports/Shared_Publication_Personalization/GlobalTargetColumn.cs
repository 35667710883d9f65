/*
 * Renders one table cell of HTML combo boxes in which a user picks which global targets apply to a
 * publication report. Render reads the selected and unselected target names from the report's
 * DocumentGlobalTargets. Each selected name gets a combo for swapping or removing it, and one more
 * combo adds a new target while any remain unselected. Each combo's change handler calls a
 * client-side script function with the document ID and the chosen value.
 */
using System.Collections;
using System.Text;
using System.Globalization;


using BusinessObjects.Components.Explorer.Model.Impl;
using BusinessObjects.Components.Explorer.UI.Impl;


namespace BusinessObjects.AnalyticalReporting.PlatformActions.Shared_Publication_Personalization
{
	public class GlobalTargetColumn : BasePublicationReportColumn
	{
		public static GlobalTargetColumn CreateGlobalTargetColumn(
			Hashtable publicationReports,
			CultureInfo productLocale)
		{
			ColumnInfo colInfo = new ColumnInfo ();
			colInfo.Width = 250;
			colInfo.Header = personalizationshared.GetString ("personalization.enterprise.recipient.mapping", productLocale);

			return new GlobalTargetColumn (colInfo, publicationReports, productLocale);
		}
		/// <summary>
		/// The add and remove labels are looked up in this locale, and the constructor replaces the
		/// English default with the product locale.
		/// </summary>
		private CultureInfo locale = CELIB.Conversion.LocaleConversion.ENGLISH;
		public GlobalTargetColumn (ColumnInfo info, Hashtable publicationReports, CultureInfo productLocale)
			: base (info, "personalization.enterprise.recipient.mapping", publicationReports, new GlobalTargetFieldRetriever())
		{
			locale = productLocale;
		}

		public override CellValue Render (UINode node)
		{
			StringBuilder strBld = new StringBuilder ();

			int docId = GetDocumentId (node);
			DocumentGlobalTargets docGlobalTargets = GetGlobalTargets (node);
			IList selectedTargets = docGlobalTargets.GetSelected();
			IList unselectedTargets = docGlobalTargets.GetUnselected ();

			//the table with the filters
			strBld.Append ( RenderingUtil.TableBegin () );

			// build presentation for each existing filter
			for (int i = 0; i < selectedTargets.Count; i ++)
			{
				string fieldName = (string) selectedTargets[i];
				strBld.Append ( RenderingUtil.TableAddCell ( RenderExistingFilterCombo ( fieldName, unselectedTargets, docId ) ) );
			}

			// create the cell to add the new filters
			if ( unselectedTargets.Count > 0)
				strBld.Append ( RenderingUtil.TableAddCell ( RenderNewFilterCombo ( unselectedTargets, docId ) ) );

			strBld.Append ( RenderingUtil.TableEnd () );

			return new CellValue ( CellValue.ValueType.TEXT,
								   strBld.ToString () );
		}

		private string RenderNewFilterCombo(IList availableFields, int docId)
		{
			IList comboValues = new ArrayList ( availableFields );
			string addText = personalizationshared.GetString ( "personalization.add", locale );

			// The prompt text goes first and is also passed as the selection, so the combo opens
			// showing it. For document 42 the ID becomes addGlobalTargetComboBoxR42.
			comboValues.Insert ( 0, addText );

			string comboId = "addGlobalTargetComboBoxR" + docId;
			string onChangeAction = "addGlobalTarget (" + docId + ", document.getElementById ('" + comboId + "').value)";

			return RenderingUtil.RenderComboBox ( comboValues, comboId, addText, onChangeAction);
		}

		private string RenderExistingFilterCombo(string fieldName, IList availableFields, int docId)
		{
			// the combo's elements
			IList comboValues = new ArrayList ( availableFields );
			// The current name leads the list so it shows as chosen, followed by every unselected
			// target and lastly the remove entry.
			comboValues.Insert ( 0, fieldName );
			comboValues.Add ( personalizationshared.GetString ( "personalization.remove", locale ) );

			// The field name is HTML-encoded inside the element ID and JavaScript-encoded where it
			// sits inside the handler's quoted strings.
			string comboId = "changeGlobalTargetComboBoxR" + docId + "F" + Encoder.EncodeHTML ( fieldName );
			string onChangeAction = "changeGlobalTarget (" + docId + ", '" + Encoder.EncodeJS ( fieldName ) +
									"', document.getElementById ('" + Encoder.EncodeJS ( comboId ) + "').value)";

			return RenderingUtil.RenderComboBox ( comboValues, comboId, fieldName, onChangeAction );
		}
	}
}
