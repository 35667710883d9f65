using System;
using Page = System.Web.UI.Page;
using CrystalDecisions.Enterprise;
using BusinessObjects.Enterprise.Desktop;
using BusinessObjects.Enterprise.WebUtil;
using BusinessObjects.Enterprise.WebUtil.clientaction;

namespace BusinessObjects.AnalyticalReporting
{
	/// <summary>
	/// The object that a client-action sequence creates (no objId yet), kept in the sequence's delta store
	/// from one step to the next. Every page of the project reaches these as this.GetNewInfoObjectsFromDelta
	/// and this.SetNewInfoObjectsToDelta.
	/// </summary>
	public static class NewInfoObjectDelta
	{
		/// <summary>
		/// A new object of the plug-in kind, with the properties that the earlier steps kept for it.
		/// </summary>
		public static InfoObjects GetNewInfoObjectsFromDelta(this Page page, DeltaStore deltaStore, String kind)
		{
			// Each call builds a new collection holding one object of the plug-in kind, so
			// repeated calls never return the same instance.
			PluginInfo pluginInfo;
			InfoStore infoStore = ClientUtils.GetInfoStore(ActionHelper.GetEnterpriseSession(page.Request));

			// Create a collection
			pluginInfo = infoStore.PluginManager.GetPluginInfo(kind);
			InfoObjects infoObjects = infoStore.NewInfoObjectCollection();
			InfoObject infoObject = infoObjects.Add(pluginInfo);

			// The timestamp is added before the stored delta is applied. A delta that carries
			// SI_UPDATE_TS replaces it.
			infoObject.Properties.Add(WebutilConstants.SI_UPDATE_TS, DateTime.Now);

			// With a null deltaStore the object carries only the plug-in kind and the timestamp.
			if (deltaStore != null)
			{
				// SetupProperties runs before the stored delta is read, and this order is kept on
				// every path.
				deltaStore.SetupProperties();
				String delta = deltaStore.GetStoredDelta(ActionHelper.NEWINFOOBJECT_DELTA_PARAM);
				infoObject.ApplyDelta(delta);
			}

			return infoObjects;
		}

		/// <summary>
		/// Keeps the new object's properties in the delta store for the next steps.
		/// </summary>
		public static void SetNewInfoObjectsToDelta(this Page page, InfoObject infoObject, DeltaStore deltaStore)
		{
			// The timestamp is added before Delta is read, so it goes into the stored delta.
			// deltaStore is used without a null check here, unlike in the getter.
			infoObject.Properties.Add(WebutilConstants.SI_UPDATE_TS, DateTime.Now);
			deltaStore.SetDeltaParams(ActionHelper.NEWINFOOBJECT_DELTA_PARAM, infoObject.Delta);
		}
	}
}
