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
	}
}
