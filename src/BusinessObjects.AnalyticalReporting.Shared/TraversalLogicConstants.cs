/*
 * Default paging sizes for the TraversalLogic overloads that take none: 20 objects per page times
 * 10 pages makes each index query fetch TOP 200.
 */
namespace BusinessObjects.AnalyticalReporting.Shared
{
	public class TraversalLogicConstants
	{
        public const int OBJS_PER_PAGE = 20;
        public const int PAGES_PER_INDEX = 10;

        public TraversalLogicConstants()
        {
        }
	}
}
