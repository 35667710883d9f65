// Stand-in for the BusinessObjects Enterprise platform: what the destination pages of a schedule use around the
// destinations themselves: the set of ids of the client-action framework, base64 of serialized beans, and the
// exception for an object that changed since the page read it.
using System;
using System.Collections;

namespace BusinessObjects.Enterprise.WebUtil.clientaction
{
	/// <summary>A set of values (ids of users and groups, ...).</summary>
	public class Set : BusinessObjects.Enterprise.Lib.Collections.Set
	{
		public Set() { }
		public Set(ICollection values) : base(values) { }
	}
}

namespace CrystalDecisions.Enterprise
{
	/// <summary>The object was changed by someone else since the page read it (its SI_UPDATE_TS differs).</summary>
	public class OriginalObjectChangedException : BusinessObjects.Enterprise.Exception.SDKException
	{
		public OriginalObjectChangedException() : base("The object has been changed since it was read.") { }
	}
}
