// Stand-in for the BusinessObjects Enterprise platform: what the destination pages of a schedule use around the
// destinations themselves: the set of ids of the client-action framework, base64 of serialized beans, and the
// exceptions for an object that is missing or that changed since the page read it.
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

namespace BusinessObjects.CELIB.Conversion
{
	/// <summary>Base64 of bytes.</summary>
	public class EncodeUtils
	{
		public static string base64Encode(byte[] data) { return Convert.ToBase64String(data ?? new byte[0]); }
		public static byte[] base64Decode(string text) { return Convert.FromBase64String(text ?? ""); }
	}
}

namespace BusinessObjects.Enterprise.Exception
{
	public partial class SDKException
	{
		/// <summary>No object of that id.</summary>
		public class InvalidObjectIDException : SDKException
		{
			public InvalidObjectIDException(string id) : base("The object with ID " + id + " does not exist.") { }
		}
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
