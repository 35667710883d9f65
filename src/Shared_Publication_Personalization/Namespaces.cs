namespace BusinessObjects.AnalyticalReporting.DynamicRecipients
{
	/// <summary>
	/// Marks the namespace of the dynamic recipients, which the personalization page imports.
	/// </summary>
	internal class PersonalizationNamespaceMarker
	{
	}
}
