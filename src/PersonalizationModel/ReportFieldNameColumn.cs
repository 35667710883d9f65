using System;
using System.Text;
using System.Collections;
using System.Globalization;
using BusinessObjects.CELIB.Conversion;
using BusinessObjects.Components.Explorer.Model.Impl;
using BusinessObjects.Components.Explorer.UI.Impl;

namespace BusinessObjects.AnalyticalReporting.PlatformActions.Shared_Publication_Personalization
{
    /// <summary>
    /// This column is displayed for the 'report fields' associated with a particular publication.
    /// Each instance of this column is associated with a single publication.
    /// When the column is displayed, it displays a list of all the possible non-global filters that could be associated with the Document.
    /// </summary>
    public class ReportFieldNameColumn : BasePublicationReportColumn
    {
        private CultureInfo locale = LocaleConversion.ENGLISH;

        /// <param name="info">String identifying the column</param>
        /// <param name="publicationReports">A collection of PublicationReport objects for all publications. This can then be filtered
        ///                                 to get just the publications of interest.</param>
        /// <param name="filterState">A description of the state of the UI.</param>
        public ReportFieldNameColumn(ColumnInfo info, Hashtable publicationReports, FilterViewState filterState, CultureInfo productLocale)
            :base(  info,
                    "personalization.report.field",
                    publicationReports,
                    new ReportFieldRetriever(filterState))
        {
            locale = productLocale;
        }

        public override CellValue Render(UINode node)
        {
            StringBuilder sb = new StringBuilder();

            IList reportFields = GetReportFields(node);
            if (reportFields == null) {
                return null;
            }
            
            if (reportFields.Count == 0) {
                return new CellValue(CellValue.ValueType.HTML, RenderingUtil.RenderNormalText(personalizationshared.GetString("personalization.no.fields", locale)));
            }
            int docId = GetDocumentId(node);

            IList visibleReportFields = GetVisibleReportFields(node);
            IList hiddenReportFields = GetHiddenReportFields(node);

            sb.Append(RenderingUtil.TableBegin());

            for (int i = 0; i < visibleReportFields.Count; i++) {
                ReportField filterField = (ReportField) visibleReportFields[i];
                sb.Append(RenderingUtil.TableAddCell(RenderExistingFilterCombo(filterField.Name, hiddenReportFields, docId)));
            }
            if (hiddenReportFields.Count > 0) {
                sb.Append(RenderingUtil.TableAddCell(RenderNewFilterCombo(hiddenReportFields, docId)));
            }

            sb.Append(RenderingUtil.TableEnd());
            return new CellValue(CellValue.ValueType.HTML, sb.ToString());
        }

        private String RenderNewFilterCombo(IList availableFields, int docId) {
            IList options = new ArrayList(availableFields);
            options.Insert(0, personalizationshared.GetString("personalization.add", locale));
            String name = "addFilterFieldComboBoxR" + docId;
            String onChange = "addFilterField ("
                                + docId
                                + ", document.getElementById ('"
                                + name + "').value)";
            return RenderingUtil.RenderComboBox(options, name,
                                "Insert new filter", onChange);
        }

        private String RenderExistingFilterCombo(String fieldName, IList availableFields, int docId) {
            IList options = new ArrayList(availableFields);
            options.Insert(0, fieldName);
            options.Add(personalizationshared.GetString("personalization.remove",locale));
            String name = "changeFilterFieldComboBoxR" + docId + "F" + Encoder.EncodeHTML(fieldName);
            String onChange = "changeFilterField ("
                                + docId
                                + ", '"
                                + Encoder.EncodeJS(fieldName)
                                + "', document.getElementById ('"
                                + Encoder.EncodeJS(name) + "').value)";
            return RenderingUtil.RenderComboBox(options, name, fieldName, onChange);
        }
    }
}
