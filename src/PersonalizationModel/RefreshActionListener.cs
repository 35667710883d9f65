/*
 * Declares an empty class with no members, fields or behavior.
 */
using System.Web.UI;
using BusinessObjects.Components.Explorer.UI.Impl;
using BusinessObjects.Webcontrols.Explorer.UI;

namespace BusinessObjects.AnalyticalReporting.PlatformActions.Shared_Publication_Personalization {
    public class RefreshActionListener {
    }
}
