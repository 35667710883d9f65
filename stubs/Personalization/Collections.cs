// Stand-in for the BusinessObjects Enterprise platform: what the personalization pages need of the CE library's
// collections (a set copied into a list, the shared empty list).
using System;
using System.Collections;

namespace BusinessObjects.Enterprise.Lib.Collections
{
	/// <summary>A set is a collection: a list can be made from it.</summary>
	public partial class Set : ICollection
	{
		public void CopyTo(Array array, int index) { items.CopyTo(array, index); }
		public bool IsSynchronized { get { return false; } }
		public object SyncRoot { get { return items.SyncRoot; } }
	}
}

namespace BusinessObjects.Enterprise.Lib
{
	public class SupportClassCELIB
	{
		public class CollectionsManager
		{
			/// <summary>An empty list that cannot be changed.</summary>
			public static readonly IList EMPTY_LIST = ArrayList.ReadOnly(new ArrayList());
		}
	}
}
