// Stand-in for the BusinessObjects Enterprise platform: pausing and resuming a scheduled object through the flags of
// its schedule.
namespace CrystalDecisions.Enterprise
{
	public partial class SchedulingInfo
	{
		/// <summary>The pause flag pauses a pending object (SI_SCHEDULE_STATUS paused) and the resume flag makes a paused
		/// one pending again; the change is kept when the object is committed.</summary>
		private void PauseOrResume(CeScheduleFlags flags)
		{
			if (owner == null)
				return;
			if (flags == CeScheduleFlags.ceScheduleFlagPause && Status == CeScheduleStatus.pending)
				owner.Add("SI_SCHEDULE_STATUS", CeScheduleStatus.paused);
			else if (flags == CeScheduleFlags.ceScheduleFlagResume && Status == CeScheduleStatus.paused)
				owner.Add("SI_SCHEDULE_STATUS", CeScheduleStatus.pending);
		}
	}
}
