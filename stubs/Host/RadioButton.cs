// Not a platform stand-in: a workaround for Mono's RadioButton. Under Mono a RadioButton posts its ID as its value,
// whatever "value" attribute the page gives it (ASP.NET posts that attribute); web/Web.config maps asp:RadioButton to
// this class, which gives that attribute to Mono's RadioButton as its value.
using System;
using System.Web.UI.WebControls;

namespace AnalyticalReporting.MonoCompat
{
	/// <summary>A RadioButton whose "value" attribute is the value it posts.</summary>
	public class ValueRadioButton : RadioButton
	{
		private static readonly bool mono = Type.GetType("Mono.Runtime") != null;

		protected override void OnPreRender(EventArgs e)
		{
			string value = Attributes["value"];
			if (mono && value != null)
			{
				ViewState["Value"] = value;
				Attributes.Remove("value");
			}
			base.OnPreRender(e);
		}
	}
}
