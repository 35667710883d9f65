/*
 * Renders a read-only date box with a popup-calendar link, plus hour, minute and optional AM/PM
 * drop-down lists laid out in the order of the viewing culture's short time pattern. Page_Load
 * registers the shared client script once per page, data-binds on the first request and then calls
 * BuildForm on every request. BuildForm reads the pattern, picks the option arrays, adds the lists
 * and separator literals to the placeholder, and chooses the selected items. Values pushed in
 * through setHour, setMinute, setAmpm or the Date setter wait in private fields until BuildForm
 * applies them. The Date getter rebuilds a DateTime from the hidden yyyy.MM.dd field and the
 * posted drop-down values.
 */
namespace BusinessObjects.AnalyticalReporting.PlatformActions.Controls
{
    using System;
    using System.Data;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;
    using Utilities = BusinessObjects.Enterprise.WebUtil.clientaction.Utilities;
    using InfoViewPage = BusinessObjects.Enterprise.WebUtil.clientaction.InfoViewPage;
    using System.Resources;
    using System.Reflection;
    using System.Globalization;
    using System.Text;

    /// <summary>
    ///		Calendar.
    /// </summary>
    public class Calendar : System.Web.UI.UserControl
    {
        //--- Declarations ------------------------------------------------------

        private string hoursToSet = string.Empty;
        /// <summary>
        /// Pending values from the setters, kept as strings and parsed with int.Parse in BuildForm;
        /// an empty string means nothing was pushed in, and BuildForm then selects index 0 or the
        /// current time.
        /// </summary>
        private string minutesToSet = string.Empty;
        /// <summary>
        /// Holds a list index ("0" for AM, "1" for PM) when set by the Date setter, but setAmpm
        /// stores whatever string it is given, and BuildForm parses that string as an index.
        /// </summary>
        private string ampmToSet = string.Empty;
        /// <summary>
        /// Visibility flags that BuildForm applies only on the branch where a date or time was
        /// pushed in; other branches leave the lists visible or set them visible.
        /// </summary>
        private bool isAmpmDropDownListVisible = true;
        private bool isMinutesDropDownListVisible = true;
        private bool isHoursDropDownListVisible = true;
        
        // controls
        protected System.Web.UI.WebControls.TextBox dateDisplayTextBox;
        /// <summary>
        /// Receives the hour, minute and AM/PM lists and the literal separators, in pattern order,
        /// from BuildForm.
        /// </summary>
        protected System.Web.UI.WebControls.PlaceHolder placeHolder;
        protected System.Web.UI.WebControls.HyperLink calendarLink;
        protected System.Web.UI.WebControls.DropDownList ampmDropDownList;
        protected System.Web.UI.WebControls.DropDownList minutesDropDownList;
        protected System.Web.UI.WebControls.DropDownList hoursDropDownList;
        /// <summary>
        /// Carries the date as yyyy.MM.dd between requests; the Date getter splits it on '.' to
        /// rebuild the value.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlInputHidden dateHidden;
        //--- PreferredViewingLocale Public Properties ----------------------

        private CultureInfo preferredViewingLocale;
        /// <summary>
        /// Falls back to en-US when no culture was assigned, building a new CultureInfo on each
        /// such read.
        /// </summary>
        public CultureInfo PreferredViewingLocale
        {
            set { preferredViewingLocale = value; }
            get
            {
                if (this.preferredViewingLocale != null && !("".Equals(this.preferredViewingLocale)))
                    return this.preferredViewingLocale;
                else 
                    return new CultureInfo("en-US");
            }
        }

        /// <summary>
        /// Filled lazily by the DateTimeFormatInfo property and then reused, so changing
        /// PreferredViewingLocale after the first read does not change the time pattern used.
        /// </summary>
        protected DateTimeFormatInfo dtfi;
        protected ResourceManager rm;
        protected InfoViewPage m_InfoViewPage;
        /// <summary>
        /// The default DateTime, whose Year is 1, means "no date pushed in"; BuildForm and the Date
        /// getter test Year != 1 for that.
        /// </summary>
        private DateTime dateToSet;

        /// <summary>
        /// this method builds the drop down lists for hours,minutes and am_pm.
        /// if ampm is true, it considers 12 hour format 
        /// if false, it considers 24 hour format
        /// to build the above lists appropriately,there are different string arrays declared
        /// namely:
        /// cal_hours_H, cal_hours_HH, cal_hours_h, cal_hours_hh, cal_minutes_m, cal_minutes_mm, cal_ampm;
        /// the approriate array is used to build the hours and minutes list.
        /// 
        /// the drop down lists are added to the placeholder in the order in which they are found in the format.
        /// the literals are inserted appropriately.
        /// Escaping : and \: are considered.
        /// TimeFormat is used to figure out the format.
        /// </summary>
        protected virtual void BuildForm()
        {
            // get format
            String format = DateTimeFormatInfo.ShortTimePattern; 

            // -1 marks a part that is absent from the pattern; the layout loop compares positions
            // against these, and -1 never matches a position.
            int indexHour = -1, indexMinute = -1, indexAMPM = -1;

            // do not allow users to input their own value for date fields
            this.dateDisplayTextBox.ReadOnly = true;
            
            string[] ampm = null;

            // time Format for AM/PM
            if (findUnescapedIndexOf(format, "tt") != -1)
            {
                // "tt" lists the full designators and a single "t" lists only their first
                // characters; "tt" is tested first because the search for "t" would also hit the
                // first letter of "tt". Example: "h:mm tt" gives indexAMPM 5 and items
                // {AMDesignator, PMDesignator}.
                indexAMPM = findUnescapedIndexOf(format, "tt");
                ampm = new string[] { DateTimeFormatInfo.AMDesignator, DateTimeFormatInfo.PMDesignator };
            }
            else if (findUnescapedIndexOf(format, "t") != -1)
            {
                indexAMPM = findUnescapedIndexOf(format, "t");
                ampm = new string[] { DateTimeFormatInfo.AMDesignator[0].ToString(), DateTimeFormatInfo.PMDesignator[0].ToString() };
            }
            else
            {
                indexAMPM = -1;
                // With no designator in the pattern, ampm stays null, and that null selects the
                // 24-hour arrays here and the 24-hour index arithmetic further down.
                ampmDropDownList.Visible = false;
            }

            if (ampm != null)
                ampmDropDownList.DataSource = ampm;

            // time Format for hour
            if (ampm == null)
            {
                // The doubled token is tested before the single one for the same reason as "tt": a
                // search for "H" would also hit the first letter of "HH".
                if (findUnescapedIndexOf(format, "HH") != -1)
                {
                    hoursDropDownList.DataSource = cal_hours_HH;
                    indexHour = findUnescapedIndexOf(format, "HH");
                }
                else if (findUnescapedIndexOf(format, "H") != -1)
                {
                    hoursDropDownList.DataSource = cal_hours_H;
                    indexHour = findUnescapedIndexOf(format, "H");
                }
            }
            else
            {
                // The 12-hour arrays have 12 entries starting at 1, so a 12-hour value maps to
                // list index hour - 1.
                if (findUnescapedIndexOf(format, "hh") != -1)
                {
                    hoursDropDownList.DataSource = cal_hours_hh;
                    indexHour = findUnescapedIndexOf(format, "hh");
                }
                else if (findUnescapedIndexOf(format, "h") != -1)
                {
                    hoursDropDownList.DataSource = cal_hours_h;
                    indexHour = findUnescapedIndexOf(format, "h");
                }
            }

            // time Format for Minute
            if (findUnescapedIndexOf(format, "mm") != -1)
            {
                // Same doubled-first order for minutes; both minute arrays start at 0, so list
                // index equals the minute.
                indexMinute = findUnescapedIndexOf(format, "mm");
                minutesDropDownList.DataSource = cal_minutes_mm;
            }
            else if (findUnescapedIndexOf(format, "m") != -1)
            {
                indexMinute = findUnescapedIndexOf(format, "m");
                minutesDropDownList.DataSource = cal_minutes_m;
            }

            // Collects the pattern text between parts and is flushed as one LiteralControl just
            // before each drop-down is added.
            StringBuilder currentLiteral = new StringBuilder();
            
            // finally iterate the format string and add controls to the Place Holder
            // if control not found literate it!
            for ( int i = 0; i < format.Length; i++)
            {
                // Worked trace for "h:mm tt": i=0 adds hours; i=1 appends TimeSeparator; i=2
                // flushes that literal, adds minutes and skips i=3; i=4 appends a space; i=5
                // flushes " ", adds AM/PM and skips i=6.
                if(i == indexHour)
                {
                    if ( currentLiteral.Length > 0 )
                    {
                        placeHolder.Controls.Add(new LiteralControl(currentLiteral.ToString()));
                        currentLiteral.Remove(0, currentLiteral.Length);
                    }
                    placeHolder.Controls.Add(hoursDropDownList);
                    // Only a doubled token advances i past its second letter, so that letter is
                    // not copied as literal text; a single letter takes up one character.
                    if (format[i] == 'h' && i+1 < format.Length && format[i+1] == 'h')
                        i++;
                    if (format[i] == 'H' && i+1 < format.Length && format[i+1] == 'H')
                        i++;
                }
                else if ( i == indexMinute)
                {
                    if ( currentLiteral.Length > 0 )
                    {
                        placeHolder.Controls.Add(new LiteralControl(currentLiteral.ToString()));
                        currentLiteral.Remove(0, currentLiteral.Length);
                    }
                    placeHolder.Controls.Add(minutesDropDownList);
                    if (i+1 < format.Length && format[i+1] == 'm')
                        i++;
                }
                else if ( i == indexAMPM)
                {
                    if ( currentLiteral.Length > 0 )
                    {
                        placeHolder.Controls.Add(new LiteralControl(currentLiteral.ToString()));
                        currentLiteral.Remove(0, currentLiteral.Length);
                    }
                    placeHolder.Controls.Add(ampmDropDownList);
                    if (i+1 < format.Length && format[i+1] == 't')
                        i++;
                } 
                else if ( format[i] == ':' )
                {
                    // A colon in the pattern becomes the culture's own time separator instead of
                    // being copied.
                    currentLiteral.Append(DateTimeFormatInfo.TimeSeparator);
                }
                else if (format[i] == '\\')
                {
                    // accommodating a ':' and '\' only on escaped for literal. 
                    currentLiteral.Append(format[i]);
                    // The backslash and the character after it are both kept as literal text, so
                    // an escaped letter is shown instead of being read as a token.
                    currentLiteral.Append(format[i+1]);
                    i++;
                }
                else 
                {
                    currentLiteral.Append(format[i]);
                }
            }

            // Binds the DataSource arrays into list items; the SelectedIndex assignments below
            // need those items to exist.
            placeHolder.DataBind();

            if (this.hoursToSet != string.Empty)
            {
                // hoursToSet is 0-23. In 12-hour mode, 13-23 lose 12 and 0 becomes 12, then the
                // index is hour - 1. Example: 15 becomes 3, index 2; 0 becomes 12, index 11. In
                // 24-hour mode the index equals the hour.
                int intHours = int.Parse(this.hoursToSet);
                if (ampm != null && intHours > 12) intHours = intHours - 12;
                if (ampm != null && intHours == 0) intHours = 12;
                hoursDropDownList.SelectedIndex = ampm == null ? intHours : intHours - 1;
            }
            else
                hoursDropDownList.SelectedIndex = 0;

            // The minute value is used directly as the index into the 60-entry minute list.
            if (this.minutesToSet != string.Empty)
                minutesDropDownList.SelectedIndex = int.Parse(this.minutesToSet);
            else
                minutesDropDownList.SelectedIndex = 0;

            // The stored value is used as an index into the AM/PM list: 0 for AM, 1 for PM.
            if (ampmToSet != null && ampmToSet != string.Empty)
                ampmDropDownList.SelectedIndex = int.Parse(this.ampmToSet);
            else
                ampmDropDownList.SelectedIndex = 0;

            DateTime now = DateTime.Now;
            // A pushed-in date is shown in the culture's short date pattern, formatted with
            // PreferredViewingLocale.
            if (this.dateToSet.Year != 1)
                this.dateDisplayTextBox.Text = this.dateToSet.ToString(DateTimeFormatInfo.ShortDatePattern, this.PreferredViewingLocale);

            // First request with nothing pushed in: show today's date, store it in the hidden
            // field and preselect the current time.
            if (!Page.IsPostBack && this.dateToSet.Year == 1)
            {
                // Set hidden date
                dateHidden.Value = now.ToString("yyyy.MM.dd");
                                
                // set display date               
                dateDisplayTextBox.Text = now.ToString( DateTimeFormatInfo.ShortDatePattern, this.PreferredViewingLocale);

                // Set time
                minutesDropDownList.SelectedIndex = now.Minute;

                // In 12-hour mode, hour 0 maps to "12" (index 11) and stays AM. Hour 13 sets PM
                // (index 1) and maps to "1" (index 0). Hour 12 stays 12, giving index 11 with PM.
                if (ampm == null)
                    hoursDropDownList.SelectedIndex = now.Hour;
                else {
                    if (now.Hour >= 12)
                        ampmDropDownList.SelectedIndex = 1;
                    if (now.Hour == 0)
                        hoursDropDownList.SelectedIndex = 11;
                    else
                    {
                        int hours = now.Hour;
                        if (now.Hour > 12)
                            hours = hours - 12;
                        hoursDropDownList.SelectedIndex = hours - 1;
                    }
                }
            } else if (this.dateToSet.Year != 1 || this.hoursToSet != string.Empty || this.minutesToSet != string.Empty || 
                       this.ampmToSet != string.Empty )
            {
                // A date or time was pushed in, so the configured visibility flags decide which
                // lists render.
                minutesDropDownList.Visible = this.isMinutesDropDownListVisible;
                hoursDropDownList.Visible = this.isHoursDropDownListVisible;
                ampmDropDownList.Visible = this.isAmpmDropDownListVisible;
                // Also hides the placeholder's second child, which for a pattern such as "h:mm" is
                // the separator literal before the minutes.
                if (!this.isMinutesDropDownListVisible)
                    placeHolder.Controls[1].Visible = false;
            } else
            {
                // Postback with nothing pushed in: reselects the values posted from the browser;
                // getAmpm yields null when the request carries no AM/PM value, and then the AM/PM
                // selection is left as it is.
                this.minutesDropDownList.SelectedValue = this.getMinute();
                this.minutesDropDownList.Visible = true; 
                this.hoursDropDownList.SelectedValue = this.getHour();
                this.hoursDropDownList.Visible = true; 
                if (this.getAmpm() != null) this.ampmDropDownList.SelectedValue = this.getAmpm();
            }
        }

        /// <summary>
        /// Leading zero for numbers less than 10
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        protected virtual string leadZero(int value)
        {
            // Pads to two digits: 7 gives "07", while 12 stays "12".
            if (value > 9) return value.ToString();
            return "0" + value.ToString();
        }

        /// <summary>
        /// Index of the first occurrence of toFind that is not preceded by an escape character
        /// </summary>
        /// <param name="s"></param>
        /// <param name="toFind"></param>
        /// <returns></returns>
        protected virtual int findUnescapedIndexOf(string s, string toFind)
        {
            // get first occurence
            int index = s.IndexOf(toFind);

            // A match at position 0 cannot be preceded by a backslash, and returning here keeps
            // the loop from reading s[-1].
            if ( index == 0) return index;

            // search if not found and first char is escaped '\'
            while ( index != -1 && s[index-1] == '\\' )
            {
                // Resumes the search one character past an escaped match. Example: for "\hh" and
                // "h", index 1 follows '\', so the search restarts at 2 and returns 2.
                index = s.IndexOf(toFind, index+1);
            }

            return index;
        }

        /// <summary>
        /// Gets the Culture for working with Date Time Formatting
        /// </summary>
        private DateTimeFormatInfo DateTimeFormatInfo
        {
            get
            {
                // Cached in dtfi on the first read; see that field for what follows from the
                // caching.
                if (dtfi == null) dtfi = PreferredViewingLocale.DateTimeFormat;
                return dtfi;
            }
        }

        private ResourceManager ResourceManager
        {
            get
            {
                // Loaded lazily from the "res.ARResources" base name in the executing assembly and
                // reused afterward.
                if (rm == null) rm = new ResourceManager("res.ARResources", Assembly.GetExecutingAssembly());
                return rm;
            }
        }

        /// <summary>
        /// Method link that strips out encoded escape characters from the source string
        /// </summary>
        /// <param name="source">Encoded string</param>
        /// <returns>Unencoded String</returns>
        private string StringFromCSharpLiteral(string source)
        {
            // Null or empty input is returned as is; otherwise backslash escapes are decoded one
            // character at a time.
            if (source != null && source != string.Empty) {
                StringBuilder sb = new StringBuilder(source.Length);
                for (int i = 0; i < source.Length; i++) {
                    char c = source[i];
                    // A backslash consumes the next character, which selects the escape; a
                    // trailing lone backslash throws.
                    if (c == '\\') {
                        i++;
                        if (i >= source.Length)
                            throw new ArgumentException("Missing escape sequence");
                        switch (source[i]) {
                            case '\'': c = '\''; break;
                            case '"': c = '\"'; break;
                            case '\\': c = '\\'; break;
                            case '0': c = '\0'; break;
                            case 'a': c = '\a'; break;
                            case 'b': c = '\b'; break;
                            case ' ': c = ' '; break;                   // Allow escape of space character
                            case 'f': c = '\f'; break;
                            case 'n': c = '\n'; break;
                            case 'r': c = '\r'; break;
                            case 't': c = '\t'; break;
                            case 'v': c = '\v'; break;
                            // \x takes one to four hex digits. Example: "\x41z" yields 'A' and
                            // then 'z'. If no hex digit follows, hexValue is empty and int.Parse
                            // throws FormatException.
                            case 'x': {
                                StringBuilder hexValue = new StringBuilder(10);
                                i++;
                                if (i >= source.Length)
                                    throw new ArgumentException("Missing escape sequence");
                                c = source[i];
                                if (char.IsDigit(c) || ((c >= 'a' && c <= 'f') || (c >= 'A' && c <= 'F'))) {
                                    hexValue.Append(c);
                                    i++;
                                    if (i < source.Length) {
                                        c = source[i];
                                        if (char.IsDigit(c) || ((c >= 'a' && c <= 'f') || (c >= 'A' && c <= 'F'))) {
                                            hexValue.Append(c);
                                            i++;
                                            if (i < source.Length) {
                                                c = source[i];
                                                if (char.IsDigit(c) || ((c >= 'a' && c <= 'f') || (c >= 'A' && c <= 'F'))) {
                                                    hexValue.Append(c);
                                                    i++;
                                                    if (i < source.Length) {
                                                        c = source[i];
                                                        if (char.IsDigit(c) || ((c >= 'a' && c <= 'f') || (c >= 'A' && c <= 'F'))) {
                                                            hexValue.Append(c);
                                                            i++;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                // After the digit loop, i sits one past the last digit; the
                                // decrement lets the outer loop's i++ land on that next character.
                                c = (char)int.Parse(hexValue.ToString(), NumberStyles.HexNumber);
                                i--;
                                break;
                            }
                            case 'u': {
                                i++;
                                if (i + 3 >= source.Length)
                                    throw new ArgumentException("Unrecognized escape sequence");
                                try {
                                    uint unichar = uint.Parse(source.Substring(i, 4), NumberStyles.HexNumber);
                                    c = (char)unichar;
                                    i += 3;
                                } catch (SystemException) {
                                    throw new ArgumentException("Unrecognized escape sequence");
                                }
                                break;
                            }
                            // \U needs eight hex digits whose value fits in one char (at most
                            // 0xFFFF); larger values throw.
                            case 'U': {
                                i++;
                                if (i + 7 >= source.Length)
                                    throw new ArgumentException("Unrecognized escape sequence");
                                try {
                                    uint unichar = uint.Parse(source.Substring(i, 8), NumberStyles.HexNumber);
                                    if (unichar > 0xFFFF)
                                        throw new ArgumentException("Unrecognized escape sequence");
                                    c = (char)unichar;
                                    i += 7;
                                } catch (SystemException) {
                                    throw new ArgumentException("Unrecognized escape sequence");
                                }
                                break;
                            }
                            // Any escape letter not listed above throws.
                            default:
                            {
                                throw new ArgumentException("Unrecognized escape sequence");
                            }
                        }
                    }
                    sb.Append(c);
                }
                return sb.ToString();
            } else {
                return source;
            }
        }
        
        /// <summary>
        /// 24 entries starting at 0, so the list index equals the hour.
        /// </summary>
        protected static string[] cal_hours_H = { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9",
            "10", "11", "12" ,"13", "14", "15", "16", "17", "18", "19", "20", "21", "22", "23"};

        protected static string[] cal_hours_HH = { "00", "01", "02", "03", "04", "05", "06", "07", "08", "09",
            "10", "11", "12" ,"13", "14", "15", "16", "17", "18", "19", "20", "21", "22", "23"};

        /// <summary>
        /// 12 entries starting at 1, so the list index is hour - 1.
        /// </summary>
        protected static string[] cal_hours_h = { "1", "2", "3", "4", "5", "6", "7", "8", "9",
            "10", "11", "12"};

        protected static string[] cal_hours_hh = { "01", "02", "03", "04", "05", "06", "07", "08", "09",
            "10", "11", "12"};

        /// <summary>
        /// 60 entries starting at 0, so the list index equals the minute.
        /// </summary>
        protected static string[] cal_minutes_m = {"0", "1", "2", "3", "4", "5", "6", "7", "8", "9",
            "10", "11", "12", "13", "14", "15", "16", "17", "18", "19", "20", "21", "22", "23",  
            "24", "25", "26", "27", "28", "29", "30", "31", "32", "33", "34", "35", "36", "37",   
            "38", "39", "40", "41", "42", "43", "44", "45", "46", "47", "48", "49", "50", "51",   
            "52", "53", "54", "55", "56", "57", "58", "59"};

        protected static string[] cal_minutes_mm = {"00", "01", "02", "03", "04", "05", "06", "07", "08", "09",
            "10", "11", "12", "13", "14", "15", "16", "17", "18", "19", "20", "21", "22", "23",  
            "24", "25", "26", "27", "28", "29", "30", "31", "32", "33", "34", "35", "36", "37",   
            "38", "39", "40", "41", "42", "43", "44", "45", "46", "47", "48", "49", "50", "51",   
            "52", "53", "54", "55", "56", "57", "58", "59"};

        //--- Init ------------------------------------------------------

        private void Calendar_Init(object sender, System.EventArgs e)
        {
            // The lists are created in code during Init so they exist before BuildForm adds them
            // to the placeholder. Their fixed IDs give stable UniqueIDs, which the get methods use
            // to read posted values.
            this.minutesDropDownList            = new DropDownList();
            this.minutesDropDownList.TabIndex   = 1;
            this.minutesDropDownList.ID         = "minutesDropDownList";
            this.ampmDropDownList               = new DropDownList();
            this.ampmDropDownList.TabIndex      = 2;
            this.ampmDropDownList.ID            = "ampmDropDownList";
            this.hoursDropDownList              = new DropDownList();
            this.hoursDropDownList.ID           = "hoursDropDownList";
        }

        //--- Page_Load ------------------------------------------------------

        /// <summary>
        /// Method add to PageLoad to control building of the form.
        /// </summary>
        protected virtual void Page_Load(object sender, System.EventArgs e)
        {             
            // The script block is keyed "CalendarInclude", so it is emitted once per page even
            // when several of these controls are present.
            if (! Page.IsClientScriptBlockRegistered("CalendarInclude")) 
            {
                calendarLink.Attributes.Add("href","javascript:OnClickPopup();");                

                // create action button "..." to invoke javascript gurus calendar
                string BTN_SELECT = StringFromCSharpLiteral(ResourceManager.GetResourceSet( PreferredViewingLocale ,true, true).GetString("schedule.calendar.title"));
                string BTN_TODAY = StringFromCSharpLiteral(ResourceManager.GetResourceSet( PreferredViewingLocale ,true, true).GetString("schedule.calendar.today"));               

                string sInclude = "<script language='javascript'>\n";
                sInclude += string.Format("var L_CALENDAR=\"{0}\";\n", BTN_SELECT);
                sInclude += string.Format("var L_TODAY=\"{0}\";\n", BTN_TODAY);
                sInclude += "</script>\n";

                // Appends the date-format script produced for the culture's short date pattern.
                sInclude +=  Utilities.FormatJsDate(PreferredViewingLocale.DateTimeFormat.ShortDatePattern, PreferredViewingLocale);

                sInclude += string.Format("<script language='JavaScript' src='..{0}Calendar/keydownevent.js'></script>\n", Utilities.GetApplicationPath());                                
                sInclude += string.Format("<script language='JavaScript' src='..{0}Calendar/calendar.js'></script>\n", Utilities.GetApplicationPath());
                
                this.Page.RegisterClientScriptBlock("CalendarInclude", sInclude);
            }

            // Binding runs only on the first request; on postback the lists keep their state from
            // the request.
            if (!Page.IsPostBack)
                this.DataBind();

            calendarLink.ImageUrl = "../../images/Calendar2.gif";

            // show page
            BuildForm();

            //make a call to the HTML page instantiation of setDateField
            string js = "setDateField({0}_{1},{0}_{2},'{3}');";
            string windowOpenFormat = "top.newWin=window.open('..{0}Calendar/calendar.html','cal','dependent=yes,width=230,height=240,screenX=200,screenY=300,titlebar=yes');";

            // The language code comes from InfoViewPage.UserCulture, not from
            // PreferredViewingLocale.
            js = String.Format( js, this.ID, dateDisplayTextBox.ID, dateHidden.ID, InfoViewPage.UserCulture.TwoLetterISOLanguageName);
            windowOpenFormat = String.Format(windowOpenFormat, Utilities.GetApplicationPath());            
            // onclick first runs setDateField and then opens calendar.html in a 230x240 window.
            calendarLink.Attributes.Add("onclick", js + windowOpenFormat);
            
            // The link's own navigation is replaced with a call to doNothing; the work happens in
            // onclick.
            calendarLink.NavigateUrl = "javascript:doNothing();";
        }

        //--- Time Settings ------------------------------------------------------

		public virtual void setHour(int hour) { 
            hoursToSet = hour.ToString(); 
        }
        public virtual string getHour() {             
			// Reads the posted value by UniqueID; it is null on a first request or when the list
			// was not posted.
			return this.Request[this.hoursDropDownList.UniqueID];
		}

		public virtual void setMinute(int min) { 
            this.minutesToSet = min.ToString();
        }
		public virtual string getMinute() {             
			return this.Request[this.minutesDropDownList.UniqueID];
		}

		public virtual void setAmpm(string ampm) { 
            ampmToSet = ampm; 
        }
		public virtual string getAmpm() {               
            return this.Request[this.ampmDropDownList.UniqueID];
		}

        public bool hoursDropDownListVisible
        {
            set { 
                this.isHoursDropDownListVisible = value; 
            }
            get { 
                return this.isHoursDropDownListVisible; 
            }
        }

        public bool minutesDropDownListVisible
        {
            set { 
                this.isMinutesDropDownListVisible = value; 
            }
            get { 
                return this.isMinutesDropDownListVisible; 
            }
        }

        public bool ampmDropDownListVisible
        {
            set { 
                this.isAmpmDropDownListVisible = value; 
            }
            get { 
                return this.isAmpmDropDownListVisible; 
            }
        }


        //--- Misc ------------------------------------------------------

		public virtual DateTime Date
        {
		    get {
		        // A pushed-in date wins; otherwise the value is rebuilt from the hidden field and
		        // the posted lists.
		        if (this.dateToSet.Year != 1) return this.dateToSet;
				string s = dateHidden.Value;
				// A missing hidden value, a value without exactly three dot-separated parts, or a
				// part that fails to convert each return the current time.
				if(s == null) return DateTime.Now;
				string[] d = s.Split('.');
				if(d.Length != 3) return DateTime.Now;

                int[] date = new int[3];

                for(int i = 0; i < d.Length; i++)
                {
            		try
                    {
                        date[i] = Convert.ToInt32(d[i]);
			        }
                    catch
                    {
                        return DateTime.Now;
			        }
                }

				// Convert.ToInt32 turns a null posted value into 0.
				int hour = Convert.ToInt32(getHour());
                string ampm = getAmpm();
                if (ampm != null)
                {
                    // Converts the 12-hour value back to 24 hours. PM adds 12 except to 12, and AM
                    // maps 12 to 0. Example: "3" PM becomes 15, "12" PM stays 12, "12" AM becomes
                    // 0.
                    if (ampm == DateTimeFormatInfo.PMDesignator ||
                        ampm == DateTimeFormatInfo.PMDesignator[0].ToString()
                        ) 
                        if (hour != 12)
                            hour +=12;
                }
                if (ampm != null)
                    if ((hour == 12) 
                        && (ampm == DateTimeFormatInfo.AMDesignator 
                                || ampm == DateTimeFormatInfo.AMDesignator[0].ToString() 
                            )
                        ) 
                        hour = 0;
				int minute = Convert.ToInt32(getMinute());

				// Seconds are always zero. Out-of-range parts make the DateTime constructor throw.
				DateTime dt = new DateTime(date[0],date[1],date[2],hour,minute,0);
				return dt;
            }
			set{
                // Splits the value into the pending fields: ampmToSet becomes "0" before noon and
                // "1" from noon on. The hidden field is updated at once, so dateHidden must
                // already exist.
                this.dateToSet = value;
                this.minutesToSet = value.Minute.ToString();
                this.hoursToSet = value.Hour.ToString();
                this.ampmToSet = value.Hour < 12 ? "0" : "1";
                dateHidden.Value = this.dateToSet.ToString("yyyy.MM.dd");
			}
        }

        #region Web Form Designer generated code
        override protected void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            // InitializeComponent hooks Load and Init before the base OnInit raises Init, so
            // Calendar_Init runs during this call.
            base.OnInit(e);
        }
        /// <summary>
        ///		Required method for Designer support - do not modify
        ///		the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.Load += new System.EventHandler(this.Page_Load);
            this.Init += new System.EventHandler(this.Calendar_Init);

        }
        #endregion
    }
}
