using System;
using System.Web;
using BusinessObjects.Enterprise.WebUtil.clientaction;
using BusinessObjects.AnalyticalReporting.Shared;

namespace BusinessObjects.AnalyticalReporting.PlatformActions
{
    /// <summary>
    /// Holds one user's Web Intelligence preferences. Each field starts at its default and is
    /// overwritten only when the request, or the temp object, carries a value for it.
    /// </summary>
    public class User_WebiPreferencesUtils
    {
        #region MemberVariables
        public String sortProp
        {
            get { return m_sortProp; }
            set { m_sortProp = value; }
        }

        public String sortOrder
        {
            get { return m_sortOrder; }
            set { m_sortOrder = value; }
        }

        public bool webiMainContent
        {
            get { return m_webiMainContent; }
            set { m_webiMainContent = value; }
        }

        public string M_ViewMode
        {
            get { return m_viewMode; }
            set { m_viewMode = value; }
        }
        public string M_ReportPanel
        {
            get { return m_reportPanel; }
            set { m_reportPanel = value; }
        }
        public string M_DrillSession
        {
            get { return m_drillSession; }
            set { m_drillSession = value; }
        }
        public bool M_DrillPrompt
        {
            get { return m_drillPrompt; }
            set { m_drillPrompt = value; }
        }
        public bool M_DrillSync
        {
            get { return m_drillSync; }
            set { m_drillSync = value; }
        }
        public bool M_HideDrillBar
        {
            get { return m_hideDrillBar; }
            set { m_hideDrillBar = value; }
        }
        public string M_SaveAsXLSOptimized
        {
            get { return m_saveAsXLSOptimized; }
            set { m_saveAsXLSOptimized = value; }
        }
        public string M_UseUCL
        {
            get { return m_useUCL; }
            set { m_useUCL = value; }
        }
        public string M_ContentLanguage
        {
            get { return m_contentLanguage; }
            set { m_contentLanguage = value; }
        }
        public string M_DefaultUnvConn
        {
            get { return m_defaultunvConn; }
            set { m_defaultunvConn = value; }
        }
        public string M_DefaultUnvName
        {
            get { return m_defaultunvName; }
            set { m_defaultunvName = value; }
        }

        /// <summary>
        /// Stores the list of the universes
        /// </summary>
        public UniverseItem[] unvlist;

        // [WebI]View mode
        private string m_viewMode = PreferenceConstants.WEBI_VIEWMODE_HTML;
        // [WebI]Reporting panel type
        private string m_reportPanel = PreferenceConstants.WEBI_REPORTPANEL_JAVA;
        // [WebI]Drilling sessions
        private string m_drillSession = PreferenceConstants.WEBI_STARTNEWDRILL_EXISTING;
        // [WebI]Drilling sessions - prompt user
        private bool m_drillPrompt = false;
        //[WebI]Drilling Sessions - Synchronize filter
        private bool m_drillSync = false;
        // [WebI]Hide DrillBar Toolbar	
        private bool m_hideDrillBar = false;	
 
        // setting for save as XLS optimized
        private string m_saveAsXLSOptimized = "Y";
        // Set for using the UNV exchange Tool
        private string m_useUCL = "true";

        // to store the content language of the user
        private string m_contentLanguage = "";

        // [WebI] Default Universe to import Data (%connection% %name%)
        private string m_defaultunvConn = PreferenceConstants.WEBI_DEFAULT_UNIVERSE_DEFAULT;
        private string m_defaultunvName = "";

        //Determines wether the content lies in main content section.
        private bool   m_webiMainContent = true;

        private string m_sortOrder="";

        private string m_sortProp="";
        #endregion

        #region Constructor
        // Constructor for pop up window to be rendered
        public User_WebiPreferencesUtils() { }

        /// <summary>
        /// Rebuilds the preferences from the request or the temp object. Text settings keep their
        /// default when the value is null or empty. Checkbox settings become true only for the
        /// exact value "on". Content language and default universe accept an empty string and keep
        /// their default only on null.
        /// </summary>
        public User_WebiPreferencesUtils(HttpRequest request, CrystalDecisions.Enterprise.InfoObject temp)
        {
            string value = null;
            // [WebI] View Mode (HTML | Java | ActiveX)
            value = ActionHelper.GetParameter(request, temp, "viewMode");
            if ( value != null && !"".Equals(value))
                M_ViewMode = value;
            // [WebI] Report Panel (DHTML | Java | ActiveX)
            value = ActionHelper.GetParameter(request, temp, "reportPanel");
            if ( value != null && !"".Equals(value))
                M_ReportPanel = value;
            // [WebI] Drill Session (New | Existing | Filter)
            value = ActionHelper.GetParameter(request, temp, "drillSession");
            if ( value != null && !"".Equals(value))
                M_DrillSession = value;
            // [WebI] Drill Session (on | off)
            value = ActionHelper.GetParameter(request, temp, "drillPrompt");
            // A missing or non-"on" value gives false, because an unchecked HTML checkbox posts no
            // field at all.
            if ( value != null && "on".Equals(value))
                M_DrillPrompt = true;
            else
                M_DrillPrompt = false;

            //  [WebI] Drill Session Synchonization Filter (on | off)
            value = ActionHelper.GetParameter(request, temp, "drillSync");
            if (value != null && "on".Equals(value))
                M_DrillSync = true;
            else
                M_DrillSync = false;

            // [WebI] Hide drill bar toolbar
            value = ActionHelper.GetParameter(request, temp, "hideDrillBar");
            if ( value != null && "on".Equals(value))
                M_HideDrillBar = true;
            else
                M_HideDrillBar = false;

            // [WebI] Save as XLS Optimized
            value = ActionHelper.GetParameter(request, temp, "saveAsXLSOptimized");
            if ( value != null && !"".Equals(value))
                M_SaveAsXLSOptimized = value;

            // [WebI] Use UCL
            value = ActionHelper.GetParameter(request, temp, "useUCL");
            if ( value != null && !"".Equals(value))
                M_UseUCL = value;

            // [WebI] Content Language
            value = ActionHelper.GetParameter(request, temp, "contentLanguage");
            // An empty value is kept here, so the user can clear the content language.
            if (value != null)
                M_ContentLanguage = value;

            // [WebI] Default Universe (Connection)
            value = ActionHelper.GetParameter(request, temp, "defaultunvConnection");
            if (value != null)
                M_DefaultUnvConn = value;

            // [WebI] Default Universe (Name)
            value = ActionHelper.GetParameter(request, temp, "defaultunvName");
            if (value != null)
                M_DefaultUnvName = value;
        }

        // Called after pressing main preferences OK button
        public void updateMainContentFromParameters(HttpRequest request)
        {
            // Reads straight from the request, so query string, form fields and cookies are all
            // searched by name. The rules match the constructor except for the default universe
            // fields below.
            string value = null;
            // [WebI] View Mode (HTML | Java | ActiveX)
            value = request[ "viewMode"];
            if ( value != null && !"".Equals(value))
                M_ViewMode = value;
            // [WebI] Report Panel (DHTML | Java | ActiveX)
            value = request["reportPanel"];
            if ( value != null && !"".Equals(value))
                M_ReportPanel = value;
            // [WebI] Drill Session (New | Existing | Filter)
            value = request["drillSession"];
            if ( value != null && !"".Equals(value))
                M_DrillSession = value;
            // [WebI] Drill Session (on | off)
            value = request["drillPrompt"];
            if ( value != null && "on".Equals(value))
                M_DrillPrompt = true;
            else
                M_DrillPrompt = false;

            //  [WebI] Drill Session Synchonization Filter (on | off)
            value = request["drillSync"];
            if (value != null && "on".Equals(value))
                M_DrillSync = true;
            else
                M_DrillSync = false;

            // [WebI] Hide drill bar toolbar
            value = request["hideDrillBar"];
            if ( value != null && "on".Equals(value))
                M_HideDrillBar = true;
            else
                M_HideDrillBar = false;

            // [WebI] Save as XLS Optimized
            value = request["saveAsXLSOptimized"];
            if ( value != null && !"".Equals(value))
                M_SaveAsXLSOptimized = value;

            // [WebI] Use UCL
            value = request["useUCL"];
            if ( value != null && !"".Equals(value))
                M_UseUCL = value;

            // [WebI] Content Language
            value = request["contentLanguage"];
            if (value != null)
                M_ContentLanguage = value;

            // [WebI] Default Universe (Connection)
            value = request["defaultunvConnection"];
            // Unlike the constructor and updateDefaultUnvFromParameters, a missing field clears
            // the connection to "" instead of keeping the current value.
            if (value != null)
                M_DefaultUnvConn = value;
            else
                M_DefaultUnvConn = "";

            // [WebI] Default Universe (Name)
            value = request["defaultunvName"];
            // A missing name is likewise cleared to "" so that connection and name stay
            // consistent.
            if (value != null)
                M_DefaultUnvName = value;
            else
                M_DefaultUnvName = "";
        }

        // Called after pressing preferences in default universe popup window OK button
        public void updateDefaultUnvFromParameters(HttpRequest request)
        {
            // Touches only the two default universe fields. A missing field keeps the current
            // value, and all other preferences are left as they are.
            string value;

            // [WebI] Default Universe (Connection)
            value = request["defaultunvConnection"];
            if (value != null)
                M_DefaultUnvConn = value;

            // [WebI] Default Universe (Name)
            value = request["defaultunvName"];
            if (value != null)
                M_DefaultUnvName = value;
        }
        #endregion
    }
}
