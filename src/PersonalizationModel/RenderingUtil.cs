/*
 * Static helpers that build HTML fragments as strings for personalization cells. A table is
 * produced by concatenating TableBegin, one TableAddCell result per row, then TableEnd, so callers
 * must keep that order themselves. RenderComboBox builds a select element whose option values are
 * HTML-encoded through Encoder, while TableAddCell and RenderNormalText insert their contents
 * unchanged.
 */
using System;
using System.Text;
using System.Collections;

namespace BusinessObjects.AnalyticalReporting.PlatformActions.Shared_Publication_Personalization {
	public class RenderingUtil
	{
        /// <summary>
        /// The private constructor prevents instances, so every member is used through the class.
        /// </summary>
        private RenderingUtil() {}

        static private String TABLE_START = "<TABLE class=\"UREInnerTable\">\n";

        static private String TABLE_END = "</TABLE>\n";

        static private String CELL_START = "<tr class=\"UREInnerTableRow\"><td class=\"UREInnerTableCell\">\n";

        static private String CELL_END = "</td></tr>\n";

        public static String TableBegin()
        {
            return TABLE_START;
        }

        public static String TableEnd()
        {
            return TABLE_END;
        }

        /// <summary>
        /// Wraps the contents in a single-cell row, so each call adds one row to the table.
        /// </summary>
        public static String TableAddCell(String contents)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(CELL_START);
            sb.Append(contents);
            sb.Append(CELL_END);
            return sb.ToString();
        }

        static private String SELECT_START = @"<SELECT class=""UREComboBox"" id=""{0}"" name=""{1}"" onchange=""{2}"">
";
        static private String SELECT_END = @"</SELECT>
";

        /// <summary>
        /// The same placeholder is used twice, so each option's submitted value and its shown text
        /// are the same encoded string.
        /// </summary>
        static private String OPTION = @"<OPTION value=""{0}"">
{0}
</OPTION>
";

        static private String OPTION_SELECTED = @"<OPTION selected value=""{0}"">
{0}
</OPTION>
";

        public static String RenderComboBox(IList options,
        								    String id,
                                  	        String initialSelection) {
            // Passes the id as the element name, so both attributes of the select get that one
            // string.
            return RenderComboBox(options, id, initialSelection, "");
        }

		public static String RenderComboBox( 	IList options,
												String name,
												String initialSelection,
												String onChangeScript) {
			StringBuilder sb = new StringBuilder();
			
			// A null list yields an empty string rather than an empty select element.
			if( options == null )
				return "";

			// The name fills both the id and name attributes, which lets script find the element
			// with getElementById.
			sb.Append(String.Format(SELECT_START, name, name, onChangeScript));
			
			IEnumerator iter = options.GetEnumerator();
			while (iter.MoveNext()) {
				String value = iter.Current.ToString();
				// Matching is an exact, case-sensitive comparison against the unencoded value, so
				// with options "A" and "B" and a selection of "B", only the second option is
				// marked selected.
				if (value.Equals(initialSelection)) 
					sb.Append( String.Format(OPTION_SELECTED, Encoder.EncodeHTML(value)) );
				else
					sb.Append( String.Format(OPTION, Encoder.EncodeHTML(value)) );
            }
            sb.Append(SELECT_END);
            return sb.ToString();
        }
        static private String SPAN = @"<SPAN class=""URENormalText"">{0}</SPAN>";

        public static String RenderNormalText(String contents) {
            return "<SPAN class=\"URENormalText\">" + contents + "</SPAN>";
        }
    }
} 
