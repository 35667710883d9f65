using System;
using System.Text;

namespace BusinessObjects.AnalyticalReporting.PlatformActions.Shared_DataProvider
{
	/// <summary>
	/// This class defines the id list used to pass to CMS.
	/// </summary>
	[Serializable]
	public class IdList
	{
		private StringBuilder str;

		public IdList(string str)
		{
			this.str = new StringBuilder(str == null ? "" : str);
		}

		public override string ToString()
		{
			return str.ToString();
		}

		public void Clear()
		{
			str.Remove(0, str.Length);
		}

		public void Append(string id)
		{
			if (str.Length > 0)
			{
				// Must append comma, instead of space for CMS reason
				str.Append(", ");
			}

			str.Append(id);
		}
	}
}
