/*
 * Works out which custom rights the current user holds on one application object, and makes sure
 * the user's stored profile has a value for each preference key that is read later. Each
 * constructor fills m_appObjs, either by querying the info store or by taking a collection from
 * the caller. It then calls initializeRights to turn rights checks into boolean fields, and then
 * checks the user object for an SI_DATA property: if it is absent every default is written, and if
 * it is present only the missing keys are filled. The getters find the user by kind in that same
 * m_appObjs, read profile strings and fall back to defaults on null or empty values. setAppObjects
 * swaps the collection that every later lookup uses.
 */
using System;
using System.Collections;
using BusinessObjects.Enterprise.ActionLabels; 
using BusinessObjects.Enterprise.Sdk.Plugin.Desktop.Infoview;  
using BusinessObjects.Enterprise.PluginManager;     
using BusinessObjects.Enterprise.PluginHelper; 
using CrystalDecisions.Enterprise; 
using CrystalDecisions.Enterprise.Framework;
using BusinessObjects.Enterprise.Desktop.WebIntelligence;
using Desktop = CrystalDecisions.Enterprise.Desktop;

namespace BusinessObjects.AnalyticalReporting.Shared
{
  /// <summary>
  /// Rights flags are computed once, at construction. Preference getters read the user object found
  /// in m_appObjs each time they are called, so after setAppObjects they follow the new collection
  /// while the rights flags keep their old values.
  /// </summary>
  public class RightsPrefs
  {
    // Serializable version 
    static long serialVersionUID = 1L;
    
    // The current app objects
    private InfoObjects m_appObjs = null;
    
    // Web Intelligence
    private bool m_webiHtmlReportPanelAllowed = false;
    /// <summary>
    /// These flags start false. initializeRights overwrites some of them only when it finds the
    /// application object in m_appObjs.
    /// </summary>
    private bool m_webiInteractiveViewingAllowed = false;
    private bool m_webiJavaReportPanelAllowed = false;
    private bool m_webiQueryHTMLPanelAllowed = false;    
    private bool m_webiDrillModeAllowed = false;
    private bool m_webiOfflineApplicationAllowed = false;  
    private bool m_webiOfflineApplicationSetupDownloadAllowed = false;  
    private bool m_webiExtendScope = false;
    
    /// <summary>
    /// Profile key for the desktop settings string. The constructors seed it with defaultuniv=none,
    /// and getUnitPref and getDefaultUnvConn pass it to Utility.parsePreferencesString to get a
    /// Hashtable.
    /// </summary>
    private static String UserProfile_DESKTOP_SETTINGS = "desktopsettings";    
    
    public static string sessionAttributeName = "arrp";     
    
    /// <summary>
    /// Queries the application objects and the session user's own object as one result set, derives
    /// rights from it, then seeds any missing profile defaults and saves the user.
    /// </summary>
    public RightsPrefs(EnterpriseSession ies, InfoStore Is)
    {
      // If we have already been initialized
      // no need to do it again
      if (m_appObjs == null)
      {
        // Get all appobjects and the current
        // user object
        m_appObjs = Is.Query(
         "SELECT STATIC FROM CI_APPOBJECTS, CI_SYSTEMOBJECTS " +
         "WHERE (SI_PARENTID = 99 AND SI_KIND in ('" +
         InfoStore.CeKind.WEBINTELLIGENCE + "')) " +
         "OR (SI_ID='" + ies.UserInfo.UserId + "')");
                  
        // Figure out and save whether a certain
        // action is supported or not.
        initializeRights();

        // Initialize the user's profile if this is the first time
        // the user is accessing any of the clients.
        Desktop.User userObj= (Desktop.User)getUserObj();
        // Scans only the top-level properties for one named exactly SI_DATA. Its absence is taken
        // to mean the user has no stored profile values yet, so the first branch writes every
        // default.
        IEnumerator itEnum = userObj.Properties.GetEnumerator();
        bool hasData = false;
        while(itEnum.MoveNext()) 
        {  
          String name = ((CrystalDecisions.Enterprise.Property)itEnum.Current).Name;
          if(name.Equals("SI_DATA"))
          {
            hasData = true;
            break;     
          }
        }
        // First-time path: every key gets its default in a fixed order, and nothing is read back
        // before the save at the end of the constructor.
        if(!hasData)
        {
          userObj.SetProfileString(PreferenceConstants.DI_VIEWMODE, 
                                   PreferenceConstants.DI_VIEWMODE_DEFAULT);          
          userObj.SetProfileString(PreferenceConstants.WEBI_VIEWMODE, 
                                   PreferenceConstants.WEBI_VIEWMODE_DEFAULT);
          userObj.SetProfileString(PreferenceConstants.WEBI_REPORTPANEL, 
                                   PreferenceConstants.WEBI_REPORTPANEL_DEFAULT);        
          userObj.SetProfileString(PreferenceConstants.WEBI_STARTNEWDRILL, 
                                   PreferenceConstants.WEBI_STARTNEWDRILL_DEFAULT);                                    
          userObj.SetProfileString(PreferenceConstants.WEBI_PROMPTDRILL, 
                                   PreferenceConstants.WEBI_PROMPTDRILL_DEFAULT);                   
          userObj.SetProfileString(PreferenceConstants.WEBI_DRILLSYNC, 
                                   PreferenceConstants.WEBI_DRILLSYNC_DEFAULT);                                    
          userObj.SetProfileString(PreferenceConstants.WEBI_DRILLBAR, 
                                   PreferenceConstants.WEBI_DRILLBAR_DEFAULT);      
          userObj.SetProfileString(PreferenceConstants.WEBI_USE_UCL, 
                                   PreferenceConstants.WEBI_USE_UCL_DEFAULT);      
          userObj.SetProfileString(PreferenceConstants.WEBI_SAVE_AS_XLS_OPTIMIZED, 
                                   PreferenceConstants.WEBI_SAVE_AS_XLS_OPTIMIZED_DEFAULT);      
          // defaultuniv=none is the initial desktop settings string; getUnitPref finds no unit
          // entry in it and so returns inch.
          userObj.SetProfileString(UserProfile_DESKTOP_SETTINGS, "defaultuniv=none");       
          // This constructor seeds the viewer profile under the key ending in _ASPX, as one
          // brace-wrapped string stored exactly as written.
          userObj.SetProfileString("INTERACTIVE_EDITING_VIEWER_USR_PROFILE_ASPX", 
                                   "{CDZ_VIEW_standardPal=0, CDZ_VIEW_drillCustomFmt=false, CDZ_VIEW_drillFgColor=, " +
                                   "CADENZA_ResultGridSpacing=0, CDZ_VIEW_tdcAutoMode=1, CDZ_QP_queryPaneH=150, " +
                                   "CADENZA_ResultShowGrid=true, CDZ_VIEW_leftPane=1, CDZ_VIEW_formulaPal=0, " +
                                   "CDZ_QP_universePaneW=250, CDZ_VIEW_showStatus=1, CDZ_VIEW_leftPaneSel=docinfo, " +
                                   "CDZ_QP_universeSel=disObj, CDZ_VIEW_reportPal=0, CDZ_VIEW_defaultQueryFilter=constant, " +
                                   "CDZ_VIEW_drillBgColor=, CDZ_VIEW_drillUnderlined=false, CDZ_VIEW_addTableHeader=true, " +
                                   "CDZ_VIEW_sortPriority=lowest, CDZ_VIEW_showSaveOptions=1, CDZ_VIEW_lastUsedColors=, " +
                                   "CDZ_VIEW_showDesc=true, CDZ_VIEW_dispMenuHeaders=true, CADENZA_ResultSnapToGrid=true, " +
                                   "CDZ_VIEW_ctxMenu=rclick, CADENZA_MeasurementUnit=true, CDZ_VIEW_appFmt=true, " +
                                   "CDZ_VIEW_leftPaneW=200, CDZ_VIEW_formatPal=1}");           
} else if(hasData) {
  // When SI_DATA exists, each key is looked up among the properties nested under it, and only
  // absent keys receive their default, so values the user already holds are never overwritten.
  Properties pros = (userObj.Properties["SI_DATA"]).Properties;
  // A fresh enumerator is passed on every check because ifPropExists advances the one it gets;
  // reusing one would start the next search after the previous match or at the end.
  if (!ifPropExists(pros.GetEnumerator(), PreferenceConstants.DI_VIEWMODE))
    userObj.SetProfileString(PreferenceConstants.DI_VIEWMODE, PreferenceConstants.DI_VIEWMODE_DEFAULT);
  if (!ifPropExists(pros.GetEnumerator(), PreferenceConstants.WEBI_VIEWMODE))
    userObj.SetProfileString(PreferenceConstants.WEBI_VIEWMODE, PreferenceConstants.WEBI_VIEWMODE_DEFAULT);
  if (!ifPropExists(pros.GetEnumerator(), PreferenceConstants.WEBI_REPORTPANEL))
    userObj.SetProfileString(PreferenceConstants.WEBI_REPORTPANEL, PreferenceConstants.WEBI_REPORTPANEL_DEFAULT);
  if (!ifPropExists(pros.GetEnumerator(), PreferenceConstants.WEBI_STARTNEWDRILL))
    userObj.SetProfileString(PreferenceConstants.WEBI_STARTNEWDRILL, PreferenceConstants.WEBI_STARTNEWDRILL_DEFAULT);
  if (!ifPropExists(pros.GetEnumerator(), PreferenceConstants.WEBI_PROMPTDRILL))
            userObj.SetProfileString(PreferenceConstants.WEBI_PROMPTDRILL, PreferenceConstants.WEBI_PROMPTDRILL_DEFAULT);
  if (!ifPropExists(pros.GetEnumerator(), PreferenceConstants.WEBI_DRILLSYNC))
    userObj.SetProfileString(PreferenceConstants.WEBI_DRILLSYNC, PreferenceConstants.WEBI_DRILLSYNC_DEFAULT);
  if (!ifPropExists(pros.GetEnumerator(), PreferenceConstants.WEBI_DRILLBAR))
            userObj.SetProfileString(PreferenceConstants.WEBI_DRILLBAR, PreferenceConstants.WEBI_DRILLBAR_DEFAULT); 
  if (!ifPropExists(pros.GetEnumerator(), PreferenceConstants.WEBI_USE_UCL))
            userObj.SetProfileString(PreferenceConstants.WEBI_USE_UCL, PreferenceConstants.WEBI_USE_UCL_DEFAULT);       
  if (!ifPropExists(pros.GetEnumerator(), PreferenceConstants.WEBI_SAVE_AS_XLS_OPTIMIZED))
    userObj.SetProfileString(PreferenceConstants.WEBI_SAVE_AS_XLS_OPTIMIZED, PreferenceConstants.WEBI_SAVE_AS_XLS_OPTIMIZED_DEFAULT);       
  if (!ifPropExists(pros.GetEnumerator(), UserProfile_DESKTOP_SETTINGS)) 
    userObj.SetProfileString(UserProfile_DESKTOP_SETTINGS, "defaultuniv=none"); 
  if (!ifPropExists(pros.GetEnumerator(), "INTERACTIVE_EDITING_VIEWER_USR_PROFILE_ASPX")) 
    userObj.SetProfileString("INTERACTIVE_EDITING_VIEWER_USR_PROFILE_ASPX", 
                             "{CDZ_VIEW_standardPal=0, CDZ_VIEW_drillCustomFmt=false, CDZ_VIEW_drillFgColor=, " +
    "CADENZA_ResultGridSpacing=0, CDZ_VIEW_tdcAutoMode=1, CDZ_QP_queryPaneH=150, " +
                             "CADENZA_ResultShowGrid=true, CDZ_VIEW_leftPane=1, CDZ_VIEW_formulaPal=0, " +
                             "CDZ_QP_universePaneW=250, CDZ_VIEW_showStatus=1, CDZ_VIEW_leftPaneSel=docinfo, " +
                             "CDZ_QP_universeSel=disObj, CDZ_VIEW_reportPal=0, CDZ_VIEW_defaultQueryFilter=constant, " +
                             "CDZ_VIEW_drillBgColor=, CDZ_VIEW_drillUnderlined=false, CDZ_VIEW_addTableHeader=true, " +
                             "CDZ_VIEW_sortPriority=lowest, CDZ_VIEW_showSaveOptions=1, CDZ_VIEW_lastUsedColors=, " +
                             "CDZ_VIEW_showDesc=true, CDZ_VIEW_dispMenuHeaders=true, CADENZA_ResultSnapToGrid=true, " +
                             "CDZ_VIEW_ctxMenu=rclick, CADENZA_MeasurementUnit=true, CDZ_VIEW_appFmt=true, " +
                             "CDZ_VIEW_leftPaneW=200, CDZ_VIEW_formatPal=1}");           
}
// The save sits after both branches, so the user object is written back even when every key was
// already present.
userObj.Save();                                  
      }
    }
    /// <summary>
    /// Linear scan that advances the given enumerator until a property whose Name equals the check
    /// string (case-sensitive) turns up. On an empty collection, or with no match, it returns
    /// false. The enumerator is left part-way through or exhausted, so callers must not reuse it.
    /// </summary>
    public bool ifPropExists(IEnumerator temp, String check) 
{
  while(temp.MoveNext())
  {
    String name = ((CrystalDecisions.Enterprise.Property)temp.Current).Name;
    if(name.Equals(check))
    {
      return true;
    }
  }
  return false;
}
    
    /// <summary>
    /// The constructor that takes the preset app objects
    /// </summary>
    /// <param name="ies"> the current enterprise session </param> 
    /// <param name="Is"> the current info store </param> 
    /// <param name="objs"> the InfoObjects containing the app objects </param> 
    public RightsPrefs(EnterpriseSession ies, InfoStore Is, InfoObjects objs)
    {
      // If we have already been initialized
      // no need to do it again.
      if (m_appObjs == null)
      {
        // Get all appobjects and the current user 
        // object
        m_appObjs = objs;
        
        // Figure out and save wheter a certain
        // action is supported or not.
        initializeRights();
        
        // Initialize the user's profile if this is the first time
        // the user is accessing any of the clients.
        Desktop.User userObj= (Desktop.User)getUserObj();
        // Same SI_DATA probe as the query-based constructor. Here getUserObj can only find the
        // user if the caller's collection already contains an object of kind User.
        IEnumerator itEnum = userObj.Properties.GetEnumerator();
        bool hasData = false;
        while(itEnum.MoveNext()) 
        {  
          String name = ((CrystalDecisions.Enterprise.Property)itEnum.Current).Name;
          if(name.Equals("SI_DATA"))
          {
            hasData = true;
            break;     
          }
        }
        if(!hasData)
        {
          userObj.SetProfileString(PreferenceConstants.DI_VIEWMODE, 
                                   PreferenceConstants.DI_VIEWMODE_DEFAULT);          
          userObj.SetProfileString(PreferenceConstants.WEBI_VIEWMODE, 
                                   PreferenceConstants.WEBI_VIEWMODE_DEFAULT);
          userObj.SetProfileString(PreferenceConstants.WEBI_REPORTPANEL, 
                                   PreferenceConstants.WEBI_REPORTPANEL_DEFAULT);        
          userObj.SetProfileString(PreferenceConstants.WEBI_STARTNEWDRILL, 
                                   PreferenceConstants.WEBI_STARTNEWDRILL_DEFAULT);                                    
          userObj.SetProfileString(PreferenceConstants.WEBI_PROMPTDRILL, 
                                   PreferenceConstants.WEBI_PROMPTDRILL_DEFAULT);                   
          userObj.SetProfileString(PreferenceConstants.WEBI_DRILLSYNC, 
                                   PreferenceConstants.WEBI_DRILLSYNC_DEFAULT);                                    
          userObj.SetProfileString(PreferenceConstants.WEBI_DRILLBAR, 
                                   PreferenceConstants.WEBI_DRILLBAR_DEFAULT);      
          userObj.SetProfileString(PreferenceConstants.WEBI_USE_UCL, 
                                   PreferenceConstants.WEBI_USE_UCL_DEFAULT);      
          userObj.SetProfileString(PreferenceConstants.WEBI_SAVE_AS_XLS_OPTIMIZED, 
                                   PreferenceConstants.WEBI_SAVE_AS_XLS_OPTIMIZED_DEFAULT);      
          userObj.SetProfileString(UserProfile_DESKTOP_SETTINGS, "defaultuniv=none");                                   
          // This path seeds the viewer profile under the key without the _ASPX suffix, so each
          // constructor fills a different key with the same string.
          userObj.SetProfileString("INTERACTIVE_EDITING_VIEWER_USR_PROFILE", 
                                   "{CDZ_VIEW_standardPal=0, CDZ_VIEW_drillCustomFmt=false, CDZ_VIEW_drillFgColor=, " +
                                   "CADENZA_ResultGridSpacing=0, CDZ_VIEW_tdcAutoMode=1, CDZ_QP_queryPaneH=150, " +
                                   "CADENZA_ResultShowGrid=true, CDZ_VIEW_leftPane=1, CDZ_VIEW_formulaPal=0, " +
                                   "CDZ_QP_universePaneW=250, CDZ_VIEW_showStatus=1, CDZ_VIEW_leftPaneSel=docinfo, " +
                                   "CDZ_QP_universeSel=disObj, CDZ_VIEW_reportPal=0, CDZ_VIEW_defaultQueryFilter=constant, " +
                                   "CDZ_VIEW_drillBgColor=, CDZ_VIEW_drillUnderlined=false, CDZ_VIEW_addTableHeader=true, " +
                                   "CDZ_VIEW_sortPriority=lowest, CDZ_VIEW_showSaveOptions=1, CDZ_VIEW_lastUsedColors=, " +
                                   "CDZ_VIEW_showDesc=true, CDZ_VIEW_dispMenuHeaders=true, CADENZA_ResultSnapToGrid=true, " +
                                   "CDZ_VIEW_ctxMenu=rclick, CADENZA_MeasurementUnit=true, CDZ_VIEW_appFmt=true, " +
                                   "CDZ_VIEW_leftPaneW=200, CDZ_VIEW_formatPal=1}");           
          // Saved inside each branch here, not once after both as the other constructor does.
          userObj.Save();                                  
        }
        else if(hasData)
        {
          // The nested properties of SI_DATA are where existing profile keys are looked for; each
          // following check gets its own enumerator for the reason given in the first constructor.
          Properties pros = userObj.Properties["SI_DATA"].Properties;
          if (!ifPropExists(pros.GetEnumerator(), PreferenceConstants.DI_VIEWMODE))
            userObj.SetProfileString(PreferenceConstants.DI_VIEWMODE, PreferenceConstants.DI_VIEWMODE_DEFAULT);
          if (!ifPropExists(pros.GetEnumerator(), PreferenceConstants.WEBI_VIEWMODE))
            userObj.SetProfileString(PreferenceConstants.WEBI_VIEWMODE, PreferenceConstants.WEBI_VIEWMODE_DEFAULT);
          if (!ifPropExists(pros.GetEnumerator(), PreferenceConstants.WEBI_REPORTPANEL))
            userObj.SetProfileString(PreferenceConstants.WEBI_REPORTPANEL, PreferenceConstants.WEBI_REPORTPANEL_DEFAULT);
          if (!ifPropExists(pros.GetEnumerator(), PreferenceConstants.WEBI_STARTNEWDRILL))
            userObj.SetProfileString(PreferenceConstants.WEBI_STARTNEWDRILL, PreferenceConstants.WEBI_STARTNEWDRILL_DEFAULT);
          if (!ifPropExists(pros.GetEnumerator(), PreferenceConstants.WEBI_PROMPTDRILL))
            userObj.SetProfileString(PreferenceConstants.WEBI_PROMPTDRILL, PreferenceConstants.WEBI_PROMPTDRILL_DEFAULT);
          if (!ifPropExists(pros.GetEnumerator(), PreferenceConstants.WEBI_DRILLSYNC))
            userObj.SetProfileString(PreferenceConstants.WEBI_DRILLSYNC, PreferenceConstants.WEBI_DRILLSYNC_DEFAULT);
          if (!ifPropExists(pros.GetEnumerator(), PreferenceConstants.WEBI_DRILLBAR))
            userObj.SetProfileString(PreferenceConstants.WEBI_DRILLBAR, PreferenceConstants.WEBI_DRILLBAR_DEFAULT);        
          if (!ifPropExists(pros.GetEnumerator(), PreferenceConstants.WEBI_USE_UCL))
            userObj.SetProfileString(PreferenceConstants.WEBI_USE_UCL, PreferenceConstants.WEBI_USE_UCL_DEFAULT);                
          if (!ifPropExists(pros.GetEnumerator(), PreferenceConstants.WEBI_SAVE_AS_XLS_OPTIMIZED))
            userObj.SetProfileString(PreferenceConstants.WEBI_SAVE_AS_XLS_OPTIMIZED, PreferenceConstants.WEBI_SAVE_AS_XLS_OPTIMIZED_DEFAULT);        
          if (!ifPropExists(pros.GetEnumerator(), UserProfile_DESKTOP_SETTINGS))         
            userObj.SetProfileString(UserProfile_DESKTOP_SETTINGS, "defaultuniv=none"); 
          if (!ifPropExists(pros.GetEnumerator(), "INTERACTIVE_EDITING_VIEWER_USR_PROFILE"))          
            userObj.SetProfileString("INTERACTIVE_EDITING_VIEWER_USR_PROFILE", 
                                     "{CDZ_VIEW_standardPal=0, CDZ_VIEW_drillCustomFmt=false, CDZ_VIEW_drillFgColor=, " +
                                     "CADENZA_ResultGridSpacing=0, CDZ_VIEW_tdcAutoMode=1, CDZ_QP_queryPaneH=150, " +
                                     "CADENZA_ResultShowGrid=true, CDZ_VIEW_leftPane=1, CDZ_VIEW_formulaPal=0, " +
                                     "CDZ_QP_universePaneW=250, CDZ_VIEW_showStatus=1, CDZ_VIEW_leftPaneSel=docinfo, " +
                                     "CDZ_QP_universeSel=disObj, CDZ_VIEW_reportPal=0, CDZ_VIEW_defaultQueryFilter=constant, " +
                                     "CDZ_VIEW_drillBgColor=, CDZ_VIEW_drillUnderlined=false, CDZ_VIEW_addTableHeader=true, " +
                                     "CDZ_VIEW_sortPriority=lowest, CDZ_VIEW_showSaveOptions=1, CDZ_VIEW_lastUsedColors=, " +
                                     "CDZ_VIEW_showDesc=true, CDZ_VIEW_dispMenuHeaders=true, CADENZA_ResultSnapToGrid=true, " +
                                     "CDZ_VIEW_ctxMenu=rclick, CADENZA_MeasurementUnit=true, CDZ_VIEW_appFmt=true, " +
                                     "CDZ_VIEW_leftPaneW=200, CDZ_VIEW_formatPal=1}");  
          // Written back even if no default was added, matching the first-time branch.
          userObj.Save();
        }
      }
    }
    /**
     * setAppObjects()
     *
     * 
     * @param objs AppObjects
     */
    public void setAppObjects(InfoObjects objs)
    {
      // Replaces the collection that every later getAppObj lookup uses. Rights flags computed at
      // construction are not recomputed, while getUserObj and the preference getters switch to the
      // new objects.
      m_appObjs = objs;
    }
    
    /// <summary>
    /// Loops throug all the app objects, fetches all the properties for every
    /// user group that the use belongs to and bundles all right supported values.
    /// </summary>
    private void initializeRights()
    {
      // Web Intelligence
      int[] rights = new int[] {SecurityIDs.SEC_ID_WebIntelligence_UseInteractiveViewing, 
	  SecurityIDs.SEC_ID_WebIntelligence_UseWebIHTMLReportPanel, 					   
                         SecurityIDs.SEC_ID_WebIntelligence_UseWebIJAVAReportPanel,
                         SecurityIDs.SEC_ID_WebIntelligence_WorkInDrillMode, 
                         SecurityIDs.SEC_ID_WebIntelligence_QueryHTML,
                         SecurityIDs.SEC_ID_WebI_RichClient_EnableUse,
                         SecurityIDs.SEC_ID_WebIntelligence_ExtendScopeOfAnalysis};
      
      // Web Intelligence
      InfoObject webIObj = getWebiAppObj();
      // If no object of that kind is found, the flags keep their initial false values and no
      // rights check is made.
      if (webIObj != null)
      {
        String kind = webIObj.Kind;
        // kinds repeats the object's own kind once per right, so each CheckCustomRight call pairs
        // right i with that same kind.
        String[] kinds = new String[rights.Length];
        for (int i = 0; i < kinds.Length; i++)
        {
          kinds[i] = kind;
        }

        SecurityInfo secInfo = webIObj.SecurityInfo;
        bool[] result = new bool[rights.Length];
        for (int i = 0; i < kinds.Length; i++)
        {
          // Example: a user holding only the drill-mode right gets result
          // {false,false,false,true,false,false,false}, and of the assignments below only
          // m_webiDrillModeAllowed becomes true.
          result[i] = secInfo.CheckCustomRight(rights[i], kinds[i]);    
        }
        // Result positions follow the rights array: 0 interactive viewing, 2 Java panel, 3 drill
        // mode, 5 rich client use (stored in the offline application flag), 6 extend scope.
        m_webiInteractiveViewingAllowed = result[0];
        // The HTML report panel and query-HTML flags are assigned false directly, not from the
        // rights checks at positions 1 and 4.
        m_webiHtmlReportPanelAllowed = false;     
        m_webiJavaReportPanelAllowed = result[2];
        m_webiDrillModeAllowed = result[3];   
        m_webiQueryHTMLPanelAllowed = false;               
        m_webiOfflineApplicationAllowed = result[5];             
        m_webiExtendScope = result[6];
      }
    }
       
    /// <summary>
    /// Gets the App object for Webi from the list of all objects.
    /// </summary>
    /// <returns> the Appobject for Web Intelligence </returns>
    private InfoObject getWebiAppObj()
    {
      // Matches the literal kind string WebIntelligence exactly and case-sensitively.
      return getAppObj("WebIntelligence");
    }
    
    /// <summary>
    /// Gets the User Object from the AppObjects.
    /// </summary>
    /// <returns> the User Object </returns>
    public InfoObject getUserObj()
    {
      // Returns null when the collection holds no object of kind User. Callers cast straight to
      // Desktop.User, and a null passes through that cast unchanged.
      return getAppObj("User");
    }
    
    /// <summary>
    /// Goes through the list of app objects listed and returns the one,
    /// with a kind equal to the kind given.
    /// </summary>
    /// <param name="kind"> the kind of application object to look for. </param>
    /// <returns> InfoObject of the requested kind, or <code>null</code> if it cannot be found.</returns>
    private InfoObject getAppObj(String kind)
    {
      // Only an SDKException raised while reading the collection is caught; it is treated the same
      // as not found. Other exception types propagate to the caller.
      try
      {
        // Indexes run from 1 through Count inclusive, so the indexer is used one-based here. The
        // first object whose Kind equals the argument wins, and later duplicates are ignored.
        for (int i=1; i<= m_appObjs.Count; i++)
        {
          InfoObject appObject = m_appObjs[i];
          if (appObject.Kind.Equals(kind))
          {
            return appObject;
          }
        }
      }
      catch (BusinessObjects.Enterprise.Exception.SDKException)
      {
      }
      // Reached when nothing matched, when the collection is empty, or after a caught
      // SDKException.
      return null;
    }
    
    /// <summary>
    /// The rights getters below return values fixed when the object was built and make no further
    /// calls.
    /// </summary>
    public bool isWebiHtmlReportPanelAllowed()
    {
      return m_webiHtmlReportPanelAllowed;
    }
    
    public bool isWebiInteractiveViewingAllowed()
    {
      return false;
    }
    
    public bool isWebiJavaReportPanelAllowed()
    {
      return m_webiJavaReportPanelAllowed;
    }
    
    public bool isWebiQueryHTMLPanelAllowed()
    {
      return m_webiQueryHTMLPanelAllowed;
    }
    
    public bool isWebiDrillModeAllowed()
    {
      return m_webiDrillModeAllowed;
    }
    
    public bool isWebiOfflineApplicationAllowed()
    {
      return m_webiOfflineApplicationAllowed;
    }
    
    public bool isWebIntelligenceRichClientDownloadAllowed()
    {
      return m_webiOfflineApplicationSetupDownloadAllowed;
    }
    
    public bool isWebIntelligenceExtendScopeAllowed()
    {
      return m_webiExtendScope;
    }
    
    public String getPrefDeskiViewMode() 
    { 
      Desktop.User user = (Desktop.User)getUserObj();
      String deskiViewMode = getUserProfileString(user, PreferenceConstants.DI_VIEWMODE);
      // A null value comes from a missing user, a missing key or a swallowed SDKException in
      // getUserProfileString. Those cases, and an empty string, fall back to the default.
      if(deskiViewMode==null || "".Equals(deskiViewMode))
        return PreferenceConstants.DI_VIEWMODE_DEFAULT;
      else
        return deskiViewMode;
    }
    
    public String getPrefWebiReportPanel() 
    { 
      Desktop.User user = (Desktop.User)getUserObj();
      // Same null-or-empty fallback as the other preference getters, plus one value that is
      // remapped below.
      String report = getUserProfileString(user, PreferenceConstants.WEBI_REPORTPANEL);
      if(report==null || "".Equals(report))
        return PreferenceConstants.WEBI_REPORTPANEL_DEFAULT;
      else if(report.Equals(PreferenceConstants.WEBI_REPORTPANEL_QUERYHTML))
        return PreferenceConstants.WEBI_REPORTPANEL_DEFAULT;      
      else
        return report;
    }
    
        
    public String getPrefWebiViewMode() 
    { 
      Desktop.User user = (Desktop.User)getUserObj();
      // Reads the key that both constructors seed with WEBI_VIEWMODE_DEFAULT, and falls back to
      // that same default when it is null or empty.
      String webiViewMode = getUserProfileString(user, PreferenceConstants.WEBI_VIEWMODE);
      if(webiViewMode==null || "".Equals(webiViewMode))
        return PreferenceConstants.WEBI_VIEWMODE_DEFAULT;
      else
        return webiViewMode;
    }
    
    public String getUnitPref() 
    { 
      Desktop.User user = (Desktop.User)getUserObj();
      String pref = getUserProfileString(user, UserProfile_DESKTOP_SETTINGS);
      // The parsed map is read by key. A missing unit entry gives null from the Hashtable indexer,
      // and null or empty becomes inch.
      Hashtable prefMap = Utility.parsePreferencesString(pref);           
      String unit = (String)prefMap["unit"];     
      if(unit==null || "".Equals(unit))
        unit = "inch";
      return unit;
    }
    
    public String getDefaultUnvConn() 
    { 
      // Any exception from the user lookup, the parsing or the string cast is caught and reported
      // as null, so callers only ever see a string or null.
      try
      {
        Desktop.User user = (Desktop.User)getUserObj();
        String pref = getUserProfileString(user, UserProfile_DESKTOP_SETTINGS);
        Hashtable prefMap = Utility.parsePreferencesString(pref);           
        String defaultUni = (String)prefMap[PreferenceConstants.WEBI_DEFAULT_UNIVERSE];     
        // The sentinel default value and an empty string both mean there is no default universe,
        // so both become null.
        if (PreferenceConstants.WEBI_DEFAULT_UNIVERSE_DEFAULT.Equals(defaultUni) || "".Equals(defaultUni))
          defaultUni = null;
        if (defaultUni != null) 
          defaultUni = defaultUni.Replace(':', '=');
        return defaultUni;
      }
      catch (System.Exception)
      {
        return null;
      }
    }
    
    /// <summary>
    /// This method gets around a problem where the supplied user does not have enough
    /// privileges to access the UserProfile object.
    /// 
    /// </summary>
    /// <param name="user"></param>
    /// <param name="profileStringName"></param>
    /// <returns> the profile string, or null if the user object is unavailable </returns>
    private String getUserProfileString(Desktop.User user, String profileStringName)
    {
      String profileString = null;
      // A null user yields null without any call. If GetProfileString throws an SDKException, the
      // assignment never completes, so the catch returns the initial null.
      try
      { 
        if (user != null)
        {
          // This will go from the queried object and upwards until it finds a match, or finds none.
          profileString = user.GetProfileString(profileStringName); 
        }
      }
      catch (BusinessObjects.Enterprise.Exception.SDKException)
      {
        // profileString is still null at this point, because the exception was thrown before the
        // assignment.
        return profileString;
      } 
      return profileString;
    }
  }
}
