/*
 * Shows a form with one delivery-rule condition text box for each desktop document in a
 * publication, and writes the posted conditions and a global delivery rule back to that
 * publication. On a first render, InitBean reads the publication from the repository and fills two
 * parallel lists (documents and their conditions). It then stores this page object in session
 * under "deliveryBean", so a later post can reuse that data. On a post flagged isFormSubmit=true,
 * the session object is reused and only the global-rule fields are replaced from the form. Inputs
 * named "<reportId>:formula", written by PopulateStaticItems, are read back under the same names
 * by SetObjectProperties. The locales, enterprise session and stylesheet URL left in session are
 * what DeliverySelect reads.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using CrystalDecisions.Enterprise;
using CeKind = CrystalDecisions.Enterprise.InfoStore.CeKind;
using BusinessObjects.Enterprise.WebUtil;
using BusinessObjects.Enterprise.WebUtil.components.model;
using BusinessObjects.Enterprise.WebUtil.components.clientaction;
using BusinessObjects.Enterprise.WebUtil.clientaction;
using System.Globalization;
using System.Resources;

using BusinessObjects.Enterprise.Desktop;
using BusinessObjects.AnalyticalReporting.Shared;

namespace BusinessObjects.AnalyticalReporting.PlatformActions.Deski_DeliveryRule
{
	/// <summary>
	/// Code-behind for the delivery rule page of a publication. It lets the user set a delivery
	/// rule condition for each scheduled document and a global delivery rule for the publication.
	/// </summary>
	[Serializable]
	public class Delivery:ClientActionPage, ICreateAction
	{
		private static long serialVersionUID = 1L;
		private static string TRUE_STRING = "true";
		/// <summary>
		/// Request parameter that marks a post of this form; IsFormSubmit treats only the exact
		/// lowercase value "true" as a post.
		/// </summary>
		private static string IS_FORM_SUBMIT_STRING = "isFormSubmit";
        protected System.Web.UI.HtmlControls.HtmlInputHidden deltaId;
        protected System.Web.UI.HtmlControls.HtmlInputHidden ts;
        protected System.Web.UI.HtmlControls.HtmlInputHidden reportName;
        protected System.Web.UI.HtmlControls.HtmlInputHidden globalReportID;
        protected System.Web.UI.WebControls.Button hiddenSubmit;


        /// <summary>
        /// The Delivery instance whose data is rendered and saved. On a first render it is this
        /// page. On a post it is the instance kept in session from the earlier request.
        /// </summary>
        protected Delivery deliveryBean = null;

        private bool m_isGlobalDelivery = false;
        /// <summary>
        /// Default text, kept until PopulateBeanFromInfoStore finds an
        /// SI_GLOBAL_DELIVERY_RULE_EXPRESSION property on a publication that has a global rule
        /// document.
        /// </summary>
        private string m_globalDeliveryRuleExpression = "no global delivery rule set";
        private string m_globalReportName = "";
        private string m_globalReportID = "";
        private string m_scheduledReportName = "";

        /// <summary>
        /// Parallel lists filled together in PopulateBeanFromInfoStore: entry i of each describes
        /// the same desktop document, in the publication's order.
        /// </summary>
        private IList m_scheduledReports;
        private IList m_docFormulas;

        protected string contextPath = "";

        
        protected ActionResourceSet rSet = null;
        protected string styleSheetCssUrl = "";

        protected string paramLoc = "";
        protected string paramPvl = "";
        protected string sourceKind = "";
        protected string prefString = "";
        protected string strUrl = "";
		
		/// <summary>
		/// Pairs a document id with its repository object. The constructor casts to FullClient, so
		/// passing any other kind of object throws InvalidCastException.
		/// </summary>
		[Serializable]
			public class ReportWrapper
		{
			private static long serialVersionUID = 1L;
			public FullClient m_report;
			public int m_reportId;
			
			public ReportWrapper(int reportId, InfoObject obj)
			{
				this.m_reportId = reportId;
				this.m_report = (FullClient)obj;
			}
			
			public FullClient Report
			{
				get{return m_report;}
			}
			
			public int ReportId
			{
				get{return m_reportId;}
				set{this.m_reportId = value;}
			}
			public string ReportName
			{
				get{return this.m_report.Title;}
			}
		}
		
		/// <summary>
		/// Holds one document's delivery-rule condition as shown in the form; the formula is empty
		/// when the document has no SI_DELIVERY_RULE_EXPRESSION option.
		/// </summary>
		[Serializable]
			public class DocFormulaWrapper
		{
			private static long serialVersionUID = 1L;
			public int m_reportId;
			public string m_formula="";
			public string m_reportName="";
			
			public DocFormulaWrapper(int reportId, string reportName, string formula)
			{
				this.m_reportId = reportId;
				this.m_reportName = reportName;
				this.m_formula = formula;
			}
			
			public string Formula
			{
				get{return m_formula;}
				set{this.m_formula = value;}
			}
			public string ReportName
			{
				get{return this.m_reportName;}
				set{this.m_reportName = value;}
			}
			public int ReportId
			{
				get{return m_reportId;}
				set{this.m_reportId = value;}
			}
		}
		
		/// <summary>
		/// Called when the delivery rule page loads
		/// </summary>
        private void Page_Load(object sender, System.EventArgs e)
        {
            // The resource set follows the product locale and supplies every label
            // PopulateStaticItems writes.
            CultureInfo locale = GetProductLocale(Request);
            this.rSet = Utility.GetResourceSet(locale);

            this.InitializeParameters();                    
        }

        private void InitializeParameters()
        {            
            // InitBean must run before the hidden fields are filled at the end of this method,
            // because they read deliveryBean, which InitBean assigns.
            this.contextPath = GetContextPath();

            InitBean(this.Request);

            // Both InitBean paths normally leave deliveryBean set already; these two checks only
            // fill the gaps when the session or the field is still empty.
            if (Session["deliveryBean"] == null)
                Session["deliveryBean"] = this;

            if (this.deliveryBean == null)
                this.deliveryBean = (Delivery)Session["deliveryBean"];

            // Kept in session so DeliverySelect can link the same stylesheet without rebuilding
            // the URL.
            this.styleSheetCssUrl = this.GetApplicationService() + "?" + "service=skinning&amp;resource=stylesheet";
            this.Session["styleSheetCssUrl"] = this.styleSheetCssUrl;

            this.paramLoc = GetProductLocale(this.Request).Name;
            this.paramPvl = GetPreferredViewingLocale(this.Request).Name;

            // DeliverySelect reads "pvl", "pl" and "es" from session to configure its explorer
            // control, so these must be stored before that page is opened.
            Session["pvl"] = GetPreferredViewingLocale(this.Request);
            Session["pl"] = GetProductLocale(this.Request);
            Session["es"] = this.GetEnterpriseSession();

            this.sourceKind = CrystalDecisions.Enterprise.InfoStore.CeKind.FullClient;
            this.prefString = Request[ActionHelper.USER_PREF_PARAM];
            Response.Expires = 0;

            // Base URL of the document picker page; query parameters are appended after the
            // trailing "?".
            this.strUrl = GetContextPath() + "/PlatformActions/Deski_DeliveryRule/DeliverySelect.aspx?";
                
            // The timestamp and temporary object id travel in hidden fields so the post carries
            // them back.
            ts.Value = GetLastUpdateTS();
            deltaId.Value = GetTempObjectID();
            reportName.Value = m_scheduledReportName;                
            globalReportID.Value = this.deliveryBean.GlobalReportID;
        }

        /// <summary>
        /// Writes the condition table straight into the response, one row per entry in
        /// deliveryBean.DocFormulas. Each input is named from the document id, so id 1234 gives
        /// "1234:formula", the key SetObjectProperties looks up. Document names and formulas are
        /// HTML-encoded before output.
        /// </summary>
        protected void PopulateStaticItems()
        {            
            Response.Write("<table border='0' cellpadding='4' cellspacing='2'>");

            int previousReportId = 0;
            foreach (Delivery.DocFormulaWrapper reportFormula in this.deliveryBean.DocFormulas)
            {                
                previousReportId = reportFormula.ReportId;
                Response.Write("<tr>");

                Response.Write("<td><asp:Label>" + this.rSet.GetString("deliveryrule.document.name.colon"));
                Response.Write("</asp:Label></td>");

                Response.Write("<td>");
                Response.Write(Encoder.EncodeHTML(reportFormula.ReportName));
                Response.Write("</td>");
                Response.Write("<td><asp:label>" + this.rSet.GetString("deliveryrule.condition.colon") + " &nbsp;</asp:label></td>");
                Response.Write("<td><input type=\"text\" name='" + Server.HtmlEncode(reportFormula.ReportId.ToString()) + ":formula'" + " value='" + Encoder.EncodeHTML(reportFormula.Formula) + "'" + " size=\"40\"></td>"); 
                Response.Write("</tr>");
            }
            Response.Write("</table>");
        }

		/// <summary>
		/// Initializes the global delivery rule expression, the global report name and ID,
		/// the scheduledReports and the docFormulas.
        /// Form post --> this.deliveryBean is assigned the session bean (populated from the info store when the session has none), and the global report properties are read from the posted form.
        /// View rendering --> this.deliveryBean is assigned by calling PopulateBeanFromInfoStore() method, and all properties set
		/// </summary>
        protected override void InitBean(HttpRequest request)
        {
            // A first render always reloads from the repository. A post keeps the session copy so
            // the per-document lists match what was shown.
            if (!IsFormSubmit(this.Request))
            {
                //base.InitBean from the parent class
                base.InitBean(request);
                PopulateBeanFromInfoStore(request);
            }
            else
            {
                // If the session expired, the data is rebuilt from the repository before the
                // posted global fields are applied.
                this.deliveryBean = (Delivery)this.Session["deliveryBean"];
                if (this.deliveryBean == null)
                    PopulateBeanFromInfoStore(request);

                // These form values replace the stored ones unconditionally; a field missing from
                // the post sets the property to null.
                this.deliveryBean.GlobalReportID = this.Request.Form["globalReportID"];
                this.deliveryBean.GlobalReportName = this.Request.Form["globalReportName"];
                this.deliveryBean.GlobalDeliveryRuleExpression = this.Request.Form["globalReportFormula"];
            }

            // m_docFormulas is non-null only when this instance itself was populated from the
            // repository during this request.
            if (m_docFormulas != null)
                Session["docFormulas"] = m_docFormulas;
		}

		protected override bool IsBulkAction
		{
			get{ return false;}
		}

		public override string Properties
		{
			get{
				// Repository properties requested for the object. The two
				// SI_GLOBAL_DELIVERY_RULE_* entries are what PopulateBeanFromInfoStore reads.
				return "SI_NAME, "
					+ "SI_SCHEDULEINFO, "
					+ "SI_PROCESSINFO, "
					+ "SI_COMPONENT, "
					+ "SI_PARENTID, "
					+ "SI_SCHEDULE_STATUS, "
					+ "SI_OWNERID, "
                    + "SI_UPDATE_TS, "
                    + "SI_CUID, "
					+ "SI_PUBLICATION_DOCUMENTS, "
					+ "SI_GLOBAL_DELIVERY_RULE_DOC_OBJECT_ID, "
					+ "SI_GLOBAL_DELIVERY_RULE_EXPRESSION";
			}
		}
		
		/// <summary>
		/// Defaults to the publication kind unless the validated request data carries an explicit
		/// new-object kind parameter.
		/// </summary>
		public string GetObjectKind()
		{
			string kind = CrystalDecisions.Enterprise.InfoStore.CeKind.PUBLICATION;
			if (this.validatedRequestData.ContainsKey(ActionHelper.NEWINFOOBJECT_KIND_PARAM))
				kind = ((ValidParameter)this.validatedRequestData.Get(ActionHelper.NEWINFOOBJECT_KIND_PARAM))
					.StringValue;
			return kind;
		}

        private bool IsFormSubmit(HttpRequest request)
        {
            if (request[IS_FORM_SUBMIT_STRING] == null)
                return false;
            else if (request[IS_FORM_SUBMIT_STRING].Equals(TRUE_STRING.ToLower()))
                return true;
            else
                return false;
        }

		/// <summary>
		/// Reads the publication and fills the global-rule fields and the two per-document lists.
		/// It then makes this page the session bean. Objects that are not publications leave the
		/// lists null.
		/// </summary>
		private void PopulateBeanFromInfoStore(HttpRequest request)
		{
			InfoObject obj = GetInfoObject();
            
			if (obj.Kind.Equals(CrystalDecisions.Enterprise.InfoStore.CeKind.PUBLICATION))
			{
				Publication pub = (Publication)obj;
                int pubId = pub.ID;
				
				//Determine if the object is a monitor
				bool isMonitor = false;
				// A publication that exposes SI_GLOBAL_DELIVERY_RULE_DOC_OBJECT_ID takes its
				// global document id from that raw property value; otherwise the typed
				// GlobalDeliveryRuleDocID is used.
				foreach (Property prop in pub.Properties)
				{
					string name = prop.Name;
					if (name.Equals("SI_GLOBAL_DELIVERY_RULE_DOC_OBJECT_ID"))
					{
						isMonitor = true;
						break;
					}
				}
                
				int docId;                
				if (isMonitor)
				{
					docId = (int)pub.Properties["SI_GLOBAL_DELIVERY_RULE_DOC_OBJECT_ID"].Value;					
				}
				else
				{
                    docId = pub.GlobalDeliveryRuleDocID;
				}
				
				//Populate the global report id and name and the global delivery rule expression.
				if (docId > 0)
				{
                    m_globalReportID = docId.ToString();
					foreach (Property prop in pub.Properties)
					{
						string name = prop.Name;
						if (name.Equals("SI_GLOBAL_DELIVERY_RULE_EXPRESSION"))
						{
							m_globalDeliveryRuleExpression = prop.Value.ToString();
							break;
						}
					}
					// Fetches only the title of the global rule document; if the query returns
					// nothing, the name stays empty.
					InfoObjects objs = ClientUtils.GetInfoStore(GetEnterpriseSession()).Query("SELECT SI_NAME FROM CI_INFOOBJECTS WHERE SI_ID = " + this.m_globalReportID);
					if (objs.Count > 0)
						this.m_globalReportName = objs[1].Title;
				}

				this.m_scheduledReports = new ArrayList();
				this.m_docFormulas = new ArrayList();
				// Only FullClient documents are kept, so both lists can be shorter than the
				// schedulable document count.
				for (int i = 0; i < pub.GetSchedulableDocumentsCount(); i++)
				{
					InfoObject report = pub.GetSchedulableDocumentsItem(i);					
					if (!report.Kind.Equals(CrystalDecisions.Enterprise.InfoStore.CeKind.FullClient)) continue;
					FullClient tempFullClient = (FullClient)report.GetPluginInterface(CrystalDecisions.Enterprise.InfoStore.CeKind.FullClient);
					int reportId = tempFullClient.ID;
					string reportName = tempFullClient.Title;
					ReportWrapper repWrap = new ReportWrapper(reportId, tempFullClient);

					//populate docFormulas
					PublicationPerDocProcessingInfo docProc = pub.GetDocumentProcessingInfoObject(reportId);
					Properties docOptions = pub.GetDocumentProcessingInfo(reportId);
					
					string delRule = "";
					bool hasDeliveryRule = false;
					// The option is indexed only after the loop has confirmed it exists, so
					// documents without a rule keep an empty formula.
					foreach (Property docOption in docOptions)
					{
						string name = docOption.Name;
						if (name.Equals("SI_DELIVERY_RULE_EXPRESSION"))
						{
							hasDeliveryRule = true;
							break;
						}
					}
					if (hasDeliveryRule)
						delRule = docOptions["SI_DELIVERY_RULE_EXPRESSION"].Value.ToString();
					DocFormulaWrapper docFormulaWrap = new DocFormulaWrapper(reportId, reportName, delRule);
					
					m_scheduledReports.Add(repWrap);
					m_docFormulas.Add(docFormulaWrap);
				}
			}
			else
			{
				//We shouldn't ever be in this situation since there is no way for a user
				//to drilldown to a report and get to this page for a report...
				int reportId = GetInfoObject().ID;
			}
            // Runs on every path, so the session always holds the instance that was just
            // populated.
            Session["deliveryBean"] = this;
            deliveryBean = this;
		}

		/// <summary>
		/// Writes the posted conditions into the publication. For each document in the session
		/// bean's list, the value under "&lt;id&gt;:formula" becomes its delivery rule expression.
		/// DeliverIfAlertIsTrue is set to true whatever the value. If the input is absent from the
		/// request, the expression is set to null.
		/// </summary>
		protected override void SetObjectProperties()
		{
            HttpRequest request = BasicPage.GetRequest;
			if (GetInfoObject().Kind.Equals(CrystalDecisions.Enterprise.InfoStore.CeKind.PUBLICATION))
			{
				Publication pub = (Publication)GetInfoObject();
				
				//Set the delivery rule expressions for the reports
				foreach (ReportWrapper reportWrap in deliveryBean.ScheduledReports)
				{
					FullClient report = reportWrap.Report;
					
					//Set the document's delivery rule expression					
					FullClient procInfo = Utility.GetFullClientProcInfo(report);
					string formula = request.Params.Get(reportWrap.ReportId + ":formula");
					procInfo.DeliveryRuleExpression = formula;
					procInfo.DeliverIfAlertIsTrue = true;
					pub.SetDocumentProcessingInfo(report.ID, report.Kind, procInfo.ProcessingInfo.Properties);
				}

				//Set the global delivery rule expression
				if (!this.deliveryBean.m_globalReportID.Equals(""))
				{
					pub.GlobalDeliveryRuleDocID = System.Int32.Parse(this.deliveryBean.m_globalReportID);
					pub.GlobalDeliveryRuleExpression = this.deliveryBean.GlobalDeliveryRuleExpression;
					// Delivery on a true global alert is switched on only when the expression is
					// non-empty; for example, "" turns it off.
					pub.setGlobalDeliverIfAlertIsTrue(!this.deliveryBean.m_globalDeliveryRuleExpression.Equals(""));
				}
			}
		}

        protected void hiddenSubmit_Click(object sender, EventArgs e)
        {
            Update();
        }

		/// <summary>
		/// Exposes the flag as text. Boolean.Parse accepts "true" or "false" in any case and throws
		/// FormatException on other text.
		/// </summary>
		public string DeliverIndividual
		{
			get{return m_isGlobalDelivery.ToString();}
			set{this.m_isGlobalDelivery = System.Boolean.Parse(value);}
		}
		
		public string GlobalDeliveryRuleExpression
		{
			get{return m_globalDeliveryRuleExpression;}
			set{this.m_globalDeliveryRuleExpression = value;}
		}
		
		public string GlobalReportID
		{
			get{return m_globalReportID;}
			set{this.m_globalReportID = value;}
		}
		
		public string GlobalReportName
		{
			get{return m_globalReportName;}
			set{this.m_globalReportName = value;}
		}
		
		public string ScheduledReportName
		{
			get{return m_scheduledReportName;}
		}
		
		public IList ScheduledReports
		{
			get{return m_scheduledReports;}
		}
		
		public IList DocFormulas
		{
			get{return m_docFormulas;}
		}

		/// <summary>
		/// Read from the current request on every access rather than cached.
		/// </summary>
		public string AppKind
		{
			get
			{
				return BasicPage.GetRequest.Params.Get( ActionHelper.APP_KIND_PARAM );
			}
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
			this.hiddenSubmit.Click += new System.EventHandler(this.hiddenSubmit_Click);
		}
		#endregion
	}
}
