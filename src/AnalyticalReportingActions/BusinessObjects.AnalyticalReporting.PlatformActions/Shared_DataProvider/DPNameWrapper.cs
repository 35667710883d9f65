using System;

namespace BusinessObjects.AnalyticalReporting.PlatformActions.Shared_DataProvider
{
	/// <summary>
	/// In case there are two data providers with the same name, we need to append ids to them to distinguish.
	/// </summary>
	[Serializable]
	public class DPNameWrapper
	{
		private static long serialVersionUID = 1L;
		public String name;
		public String locale;
		public int id;
		public DPNameWrapper(String name)
		{
			this.name = name;
		}
		public String Name
		{
			get
			{
				return name;
			}
		}
	}
}
