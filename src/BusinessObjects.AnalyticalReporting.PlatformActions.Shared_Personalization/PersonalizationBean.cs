/*
 * A request counts as a form submit only when its isFormSubmit parameter is exactly "true"; an
 * absent parameter means no.
 */
using System;
using System.Web;
using BusinessObjects.Enterprise.WebUtil.components.clientaction;

namespace BusinessObjects.AnalyticalReporting.PlatformActions.Shared_Personalization {
	public class PersonalizationBean : ClientActionPage	{
		private bool IsFormSubmit(HttpRequest request) {
			return "true".Equals(request.Params.Get("isFormSubmit"));
		}
	}
}
