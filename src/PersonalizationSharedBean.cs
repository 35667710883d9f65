/*
 * Page base for shared publication personalization actions that can tell form submissions apart.
 */
using System;
using System.Resources ;
using System.Web;
using System.Net.Mail;
using BusinessObjects.Enterprise.WebUtil;
using BusinessObjects.Enterprise.WebUtil.components.clientaction;
using CrystalDecisions.Enterprise;
using CrystalDecisions.Enterprise.Desktop;
using BusinessObjects.AnalyticalReporting.Shared;
using CrystalDecisions.Enterprise.Framework ;
using System.Net.Mime;

namespace BusinessObjects.AnalyticalReporting.PlatformActions.Shared_Publication_Personalization
{
	public class PersonalizationSharedBean : ClientActionPage
	{
	    /// <summary>
	    /// True only when isFormSubmit is exactly lowercase "true"; a missing parameter yields
	    /// false.
	    /// </summary>
	    private bool IsFormSubmit(HttpRequest request)
	    {
            return "true".Equals(request.Params.Get("isFormSubmit"));
	    }
	}
}
