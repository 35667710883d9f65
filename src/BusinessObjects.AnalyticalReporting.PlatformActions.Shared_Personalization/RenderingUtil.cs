/*
 * Builds HTML fragments as strings with fixed style classes for the personalization pages. The
 * table pieces are concatenated in order: TableBegin, then any number of TableAddCell rows, then
 * TableEnd. The combo box and text helpers give standalone fragments that can sit inside a cell.
 */
using System;
using System.Collections;
using System.Text;
using BusinessObjects.Enterprise.WebUtil;

namespace BusinessObjects.AnalyticalReporting.PlatformActions.Shared_Personalization
{
	public class RenderingUtil {
		private static String TABLE_START = "<TABLE class=\"UREInnerTable\">\n";
		private static String TABLE_END = "</TABLE>\n";
		private static String CELL_START = "<tr class=\"UREInnerTableRow\"><td class=\"UREInnerTableCell\">\n";																		 
		private static String CELL_END = "</td></tr>\n";
		private static String SELECT_START = "<SELECT class=\"UREComboBox\" id=\"{0}\" name=\"{1}\" onchange=\"{2}\">\n";
		private static String SELECT_END = "</SELECT>\n";
		
		private static String OPTION = "<OPTION value=\"{0}\">\n{0}\n</OPTION>\n";
		private static String OPTION_SELECTED = "<OPTION selected value=\"{0}\">\n{0}\n</OPTION>\n";
		private static String SPAN = "<SPAN class=\"URENormalText\">{0}</SPAN>";

		/// <summary>
		/// Private constructor: the class is used only through its static methods.
		/// </summary>
		private RenderingUtil () {}
		
		public static String TableBegin () {
			return TABLE_START;
		}
		
		public static String TableEnd () {
			return TABLE_END;
		}
        
		public static String TableAddCell (String contents) {
			StringBuilder sb = new StringBuilder();
			sb.Append(CELL_START);
			sb.Append(contents);
			sb.Append(CELL_END);
			return sb.ToString();
		}

		public static String RenderComboBox (IList options, String id, String initialSelection) {
			// Delegates with an empty onchange script, so the list fires no handler.
			return RenderComboBox(options, id, initialSelection, "");
		}
		
		/// <summary>
		/// Null options give an empty string. Otherwise name fills both the id and the name
		/// attribute. With options A, B and initialSelection "B", only B is marked selected.
		/// </summary>
		public static String RenderComboBox (IList options, String name, String initialSelection, String onChangeScript){ 
			StringBuilder sb = new StringBuilder();
			if (options == null)
				return "";
			sb.Append(String.Format(SELECT_START, name, name, onChangeScript));
			foreach (Object ob in options) {
				String s = ob.ToString();
				// The comparison uses the raw text before encoding and is case-sensitive, so a
				// null selection marks nothing.
				if (s.Equals(initialSelection))
					sb.Append (String.Format (OPTION_SELECTED, Encoder.EncodeHTML(s)));
				else sb.Append (String.Format (OPTION, Encoder.EncodeHTML(s)));
			} 
			sb.Append (SELECT_END);
			return sb.ToString();
		}
        
		public static String RenderNormalText (String contents) {
			return "<SPAN class=\"URENormalText\">" + contents + "</SPAN>";
		}
	}
}
