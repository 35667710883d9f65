// Stand-in for the BusinessObjects Enterprise platform: the exception for an object id that names no object.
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
}
