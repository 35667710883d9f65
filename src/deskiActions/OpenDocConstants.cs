namespace BusinessObjects.AnalyticalReporting.PlatformActions{
	
	/// <summary>
	/// Parameter name prefixes for prompt values.
	/// </summary>
	public class OpenDocConstants {
		public OpenDocConstants(){ }

		public static string PARAM_SINGLE_PROMPT = "lsS";
		public static string PARAM_MULTIPLE_PROMPT = "lsM";
		public static string PARAM_RANGE_PROMPT = "lsR";

	}
}
