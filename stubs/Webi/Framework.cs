// Stand-in for the BusinessObjects Enterprise platform: the session manager of the framework's factory, which the
// Web Intelligence view action asks for.
using CrystalDecisions.Enterprise;

namespace BusinessObjects.Enterprise.Framework
{
	/// <summary>The session manager of the framework: logs users of the repository on.</summary>
	public interface ISessionMgr
	{
	}

	/// <summary>Hands out the framework's services.</summary>
	public class Factory
	{
		public static ISessionMgr GetSessionMgr() { return new FrameworkSessionMgr(); }

		private class FrameworkSessionMgr : SessionMgr, ISessionMgr
		{
		}
	}
}
