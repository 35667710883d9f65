// Stand-in for the BusinessObjects Enterprise platform: TEMPORARY call path for the pages' GetNewInfoObjectsFromDelta and
// SetNewInfoObjectsToDelta (a new object kept in the delta store of a sequence), until the project's shared members are in.
using BusinessObjects.Enterprise.Desktop;
using CrystalDecisions.Enterprise;

namespace BusinessObjects.Enterprise.WebUtil.components.clientaction
{
	using BusinessObjects.Enterprise.WebUtil.clientaction;

	public partial class CheckSessionAction
	{
		/// <summary>A collection holding a new object of the kind, with the changes kept for it in the delta store.</summary>
		protected InfoObjects GetNewInfoObjectsFromDelta(DeltaStore deltaStore, string kind)
		{
			InfoStore store = GetInfoStore();
			InfoObjects objects = store.NewInfoObjectCollection();
			InfoObject obj = objects.Add(store.PluginManager.GetPluginInfo(kind));
			string delta = deltaStore == null ? null : deltaStore.GetStoredDelta(ActionHelper.NEWINFOOBJECT_DELTA_PARAM);
			if (delta != null)
				obj.ApplyDelta(delta);
			return objects;
		}

		/// <summary>Keeps the new object's changes in the delta store.</summary>
		protected void SetNewInfoObjectsToDelta(InfoObject obj, DeltaStore deltaStore)
		{
			deltaStore.SetDeltaParams(ActionHelper.NEWINFOOBJECT_DELTA_PARAM, obj.Delta);
		}
	}
}
