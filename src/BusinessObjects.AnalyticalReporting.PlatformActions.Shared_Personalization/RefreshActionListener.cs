/*
 * Class with only a public parameterless constructor; it keeps no state and has no other members.
 */
using System.Web;
using BusinessObjects.Components.Explorer.UI.Impl;
using BusinessObjects.Enterprise.WebUtil.clientaction;
using BusinessObjects.AnalyticalReporting.Shared;
using CrystalDecisions.Enterprise;

namespace BusinessObjects.AnalyticalReporting.PlatformActions.Shared_Personalization {
	public class RefreshActionListener {
		public RefreshActionListener() {}
	}
}
