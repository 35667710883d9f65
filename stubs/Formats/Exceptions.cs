// Stand-in for the BusinessObjects Enterprise platform: the exceptions that the format steps throw.
namespace BusinessObjects.Enterprise.Exception
{
	public partial class SDKException
	{
		/// <summary>An object id that names no object.</summary>
		public class InvalidObjectIDException : SDKException
		{
			public InvalidObjectIDException(string id) : base("Invalid object id: " + id + ".") { }
		}
	}

	/// <summary>The object changed in the repository while it was being edited.</summary>
	public class OriginalObjectChangedException : SDKException
	{
		public OriginalObjectChangedException() : base("The object has been changed by another user.") { }
	}
}
