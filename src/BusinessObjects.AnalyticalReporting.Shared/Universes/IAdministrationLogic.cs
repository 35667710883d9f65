using CrystalDecisions.Enterprise;

namespace BusinessObjects.AnalyticalReporting.Shared
{
    /// <summary>
    /// The administration tasks that the actions ask of AdministrationLogic.
    /// </summary>
    public interface IAdministrationLogic
    {
        /// <summary>
        /// Determines whether the system lets documents be scheduled to destinations.
        /// </summary>
        /// <param name="session">The current EnterpriseSession</param>
        bool CanScheduleToDestinationBySystem(EnterpriseSession session);
    }
}
