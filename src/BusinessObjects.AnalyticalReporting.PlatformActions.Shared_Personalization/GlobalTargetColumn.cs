/*
 * Renders, per document node, the HTML cell for editing a report's global targets. Render reads
 * the node's DocumentGlobalTargets and shows a localized "no profiles" text when it has neither
 * selected nor unselected entries. Otherwise it writes a table with one combo per selected target,
 * which offers the other targets or removal, and, when unselected targets remain, a combo for
 * adding one. The combos call the client-side addGlobalTarget and changeGlobalTarget script
 * functions with the document id and the chosen value. Visible and hidden fields come from a
 * GlobalTargetFieldRetriever, which maps them to selected and unselected targets.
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
	using Components.Explorer;
	using CrystalDecisions.Enterprise;
	using BusinessObjects.AnalyticalReporting.PlatformActions.Shared_Publication_Personalization;

	/// <summary>
	/// This class will be used to create the global target column.
	/// This created the column for the left side pane.
	/// </summary>
	public class GlobalTargetColumn: BasePublicationReportColumn
	{
	    /// <summary>
	    /// The constructor replaces this English default with the passed product locale, which is
	    /// used for the add, remove and no-profiles texts.
	    /// </summary>
	    private CultureInfo locale = BusinessObjects.CELIB.Conversion.LocaleConversion.ENGLISH;

		public GlobalTargetColumn(Components.Explorer.Model.Impl.ColumnInfo info, Hashtable publicationReports, CultureInfo  productLocale): 
            base(info, "personalization.enterprise.recipient.mapping", publicationReports, new GlobalTargetFieldRetriever())
		{
		    locale = productLocale;
		}

		public static GlobalTargetColumn CreateGlobalTargetColumn(Hashtable publicationReports, CultureInfo productLocale)
		{
			Components.Explorer.Model.Impl.ColumnInfo info = new Components.Explorer.Model.Impl.ColumnInfo();
			info.Width = 250;
			info.Header =  personalization.GetString("personalization.enterprise.recipient.mapping" , productLocale );
			return new GlobalTargetColumn(info, publicationReports , productLocale );
		}

		public override Components.Explorer.UI.Impl.CellValue Render(Components.Explorer.UI.Impl.UINode node)
		{
            StringBuilder sb = new StringBuilder();
	        int docId= GetDocumentId(node);

		    // When no targets object is found, both lists stay null and the result is an empty
		    // table, not the no-profiles text.
		    DocumentGlobalTargets globalTargets =  GetGlobalTargets( node );
		    IList existingFilters = null;
		    IList availableFilters = null;
		    if( globalTargets != null )
		    {
		        existingFilters = globalTargets.GetSelected();
		        availableFilters = globalTargets.GetUnselected();

		        // The message is returned only when a targets object exists and both of its lists
		        // are empty.
		        if( existingFilters.Count == 0 && availableFilters.Count == 0 ) 
		        {
		            return new Components.Explorer.UI.Impl.CellValue(Components.Explorer.UI.
                        Impl.CellValue.ValueType.Html, RenderingUtil.RenderNormalText(personalization.GetString( "personalization.no.profiles" , locale  )));
		        }
		    }

			sb.Append(RenderingUtil.TableBegin());
            if (existingFilters != null)
            {
                for (int i=0;  i < existingFilters.Count; i++)
                {
                    String filter = (String)existingFilters[i];
                    sb.Append(RenderingUtil.TableAddCell(RenderExistingFilterCombo(filter, availableFilters, docId)));       
                }	
            }

            // The add combo is shown only when at least one unselected target exists.
            if (availableFilters != null &&  availableFilters.Count> 0 )
                sb.Append(RenderingUtil.TableAddCell(RenderNewFilterCombo(availableFilters, docId)));

			sb.Append(RenderingUtil.TableEnd());

            return new Components.Explorer.UI.Impl.CellValue(Components.Explorer.UI.Impl.CellValue.ValueType.Html, sb.ToString()); 
		}

        private string RenderNewFilterCombo( IList availableFields, int docId )
        {
            // A new ArrayList copies the entries, so inserting the prompt leaves the list from
            // GetUnselected unchanged.
            IList toRender = new ArrayList(availableFields);
            String promptText = personalization.GetString ("personalization.add", locale);
            // The prompt goes first and is also passed as the current choice.
            toRender.Insert(0, promptText);
            // For docId 42 the id is "addGlobalTargetComboBoxR42" and the action is
            // "addGlobalTarget (42, document.getElementById
            // ('addGlobalTargetComboBoxR42').value)".
            String id    = "addGlobalTargetComboBoxR" + docId;
            String onChangeAction = "addGlobalTarget (" + docId + ", document.getElementById ('" + id + "').value)";
            
            return RenderingUtil.RenderComboBox(toRender, id, promptText, onChangeAction);
        }

        private string RenderExistingFilterCombo(String fieldName, IList availableFields,  int docId)
        {
            IList toRender = new ArrayList(availableFields);
            // The entries are the current target first, then every unselected target, then the
            // localized remove option, with the current target preselected.
            toRender.Insert(0, fieldName);
            toRender.Add(personalization.GetString ("personalization.remove", locale));

            // The field name is HTML-encoded inside the id, and both the name and the id are
            // JS-encoded where they sit in single-quoted script strings.
            String id    = "changeGlobalTargetComboBoxR" + docId + "F" + Encoder.EncodeHTML(fieldName);
            String onChangeAction =  "changeGlobalTarget ("  + docId + ", '" + Encoder.EncodeJS(fieldName) + "', document.getElementById ('" +  Encoder.EncodeJS(id) + "').value)";
            
            return RenderingUtil.RenderComboBox(toRender, id, fieldName, onChangeAction);
        }
	}
}
