// Stand-in for the BusinessObjects Enterprise platform: its exceptions.
namespace BusinessObjects.Enterprise.Exception
{
	public partial class SDKException : System.Exception
	{
		public SDKException() { }
		public SDKException(string message) : base(message) { }

		public class InvalidArgumentException : SDKException
		{
			public InvalidArgumentException() : base("Invalid argument.") { }
		}

		/// <summary>An object id that names no object.</summary>
		public class InvalidObjectIDException : SDKException
		{
			public InvalidObjectIDException(string id) : base("Invalid object id: " + id + ".") { }
		}
	}
}
