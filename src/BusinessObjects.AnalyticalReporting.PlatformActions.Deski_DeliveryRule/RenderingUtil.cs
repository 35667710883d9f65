/*
 * Static helpers that return HTML fragments for the explorer: table start and end, a single-cell
 * row, a select list and a styled text span, all using URE CSS classes. The private constructor
 * prevents instances.
 */
using System;
using System.Collections;

using BusinessObjects.Enterprise.WebUtil;

namespace BusinessObjects.AnalyticalReporting.PlatformActions.Deski_DeliveryRule {

   /// <summary>
    /// For internal use only. Common methods used in table-based rendering.
    /// </summary>
public class RenderingUtil {

    private RenderingUtil() {
		//static utility class; cannot create instances
	}
			
	
	private static String TABLE_START= "<TABLE class=\"UREInnerTable\">\n";
    private static String TABLE_END="</TABLE>\n";
	private static String CELL_START = "<tr class=\"UREInnerTableRow\"><td class=\"UREInnerTableCell\">\n";
	private static String CELL_END = "</td></tr>\n";
	private static String SELECT_START = "<SELECT class=\"UREComboBox\" id=\"{0}\" name=\"{1}\" onchange=\"{2}\">\n";
	private static String SELECT_END="</SELECT>\n";
	private static String OPTION ="<OPTION value=\"{0}\">\n{0}\n</OPTION>\n";
	private static String OPTION_SELECTED ="<OPTION selected value=\"{0}\">\n{0}\n</OPTION>\n";
	private static String SPAN ="<SPAN class=\"URENormalText\">{0}</SPAN>";


	public static String TableBegin () {
		return TABLE_START;
	}

	public static String TableEnd () {
		return TABLE_END;
	}

	/// <summary>
	/// Wraps the given contents in one row with one cell; the contents are inserted as given,
	/// without encoding.
	/// </summary>
	public static String TableAddCell (String contents) {
		System.Text.StringBuilder html = new System.Text.StringBuilder();
		html.Append(CELL_START);
		html.Append(contents);
		html.Append(CELL_END);

		return html.ToString();
	}

	/// <summary>
	/// Same as the four-argument overload, with an empty onchange script.
	/// </summary>
	public static String RenderComboBox (IList options, String id, String initialSelection) {
		return RenderComboBox(options, id, initialSelection, "");
	}

	/// <summary>
	/// Returns "" when options is null. The name is used for both the id and name attributes. An
	/// option is marked selected when its ToString() text equals initialSelection exactly, compared
	/// before encoding. For example, options "A" and "B" with selection "B" mark only the second
	/// option.
	/// </summary>
	public static String RenderComboBox (IList options, String name, String initialSelection, String onChangeScript) {
	    System.Text.StringBuilder html = new System.Text.StringBuilder();

		if ( options == null ) {
			return "";
		}

		html.Append("<SELECT class=\"UREComboBox\" id=\"" + name + "\" name=\"" + name + "\" onchange=\"" + onChangeScript + "\">\n");
		
		IEnumerator optIter = options.GetEnumerator();
		while (optIter.MoveNext()) {
			Object option = optIter.Current;
			if ( option.ToString().Equals ( initialSelection ) ) {
				html.Append("<OPTION selected value=\"" + Encoder.EncodeHTML(option.ToString()) + "\">\n"
							+ Encoder.EncodeHTML(option.ToString()) 
							+ "\n</OPTION>\n");
			} else {
				html.Append("<OPTION value=\"" + Encoder.EncodeHTML(option.ToString()) + "\">\n"
							+ Encoder.EncodeHTML(option.ToString()) + 
							"\n</OPTION>\n");
			}
		}

		html.Append(SELECT_END);

		return html.ToString();
	}

	/// <summary>
	/// HTML-encodes the text before wrapping it, so markup in a title is shown as text.
	/// </summary>
	public static String RenderNormalText (String contents) {
		return "<SPAN class=\"URENormalText\">" + Encoder.EncodeHTML(contents) + "</SPAN>";
	}

  
}//end class

}//end namespace
