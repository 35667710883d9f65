// Stand-in for the BusinessObjects Enterprise platform: the members that the dynamic recipients page of a publication
// calls: the event on which a publication reads its recipients, the root folder's id and the data providers of a desktop
// document.

namespace CrystalDecisions.Enterprise
{
	public partial class InfoStore
	{
		public partial class CeSecurityID
		{
			/// <summary>Ids of the top folders.</summary>
			public class Folder
			{
				/// <summary>Public Folders.</summary>
				public const int ROOT = 23;
			}
		}
	}
}

namespace BusinessObjects.Enterprise.WebUtil
{
	public partial class WebutilConstants
	{
		/// <summary>The event on which a publication reads its dynamic recipients: the SI_EVENT_ID of its handlers in
		/// SI_PUBLICATION_EVENT_HANDLERS, written as text (the page converts it to a whole number).</summary>
		public const string SI_ON_READ_RECIPIENTS = "1";
	}
}

namespace BusinessObjects.Enterprise.Desktop
{
	/// <summary>A data provider of a desktop document, by name.</summary>
	public class DataProvider
	{
		private readonly string name;
		internal DataProvider(string name) { this.name = name; }
		public string Name { get { return name; } }
	}
}
