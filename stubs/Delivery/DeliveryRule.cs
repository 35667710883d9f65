// Stand-in for the BusinessObjects Enterprise platform: the delivery rule of a Desktop Intelligence document, read and
// written in its processing-info bag (SI_PROCESSINFO of the object, or the processing info a publication keeps for it):
//   SI_DELIVERY_RULE_EXPRESSION     the formula (an alert) that decides whether the document is delivered
//   SI_DELIVER_IF_ALERT_IS_TRUE     deliver only when the formula holds
using System;
using CrystalDecisions.Enterprise;

namespace BusinessObjects.Enterprise.Desktop
{
	public partial class FullClient
	{
		/// <summary>The formula that decides whether the document is delivered (empty when none).</summary>
		public string DeliveryRuleExpression
		{
			get { return Convert.ToString(ProcessingInfo.Properties.GetValue("SI_DELIVERY_RULE_EXPRESSION") ?? ""); }
			set { ProcessingInfo.Properties.Add("SI_DELIVERY_RULE_EXPRESSION", value ?? ""); }
		}

		/// <summary>Whether the document is delivered only when its delivery rule holds.</summary>
		public bool DeliverIfAlertIsTrue
		{
			get { return Convert.ToBoolean(ProcessingInfo.Properties.GetValue("SI_DELIVER_IF_ALERT_IS_TRUE") ?? false); }
			set { ProcessingInfo.Properties.Add("SI_DELIVER_IF_ALERT_IS_TRUE", value); }
		}
	}
}

namespace CrystalDecisions.Enterprise
{
	internal partial class PropertyIds
	{
		/// <summary>When the object (or instance) was made.</summary>
		public const int SI_CREATION_TIME = 100;
	}
}

namespace BusinessObjects.Enterprise.Infostore
{
	public partial class CePropertyID
	{
		public const int SI_CREATION_TIME = PropertyIds.SI_CREATION_TIME;
	}
}
