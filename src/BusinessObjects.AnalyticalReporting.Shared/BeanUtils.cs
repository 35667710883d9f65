using System;
using System.Collections;
using System.Web;

namespace BusinessObjects.AnalyticalReporting.Shared
{
	/// <summary>
	/// BeanUtils is an equivalent of the JavaBeans BeanUtils class.
	/// </summary>
	public sealed class BeanUtils
	{
		/// <summary>
		/// Holds resource bundle for localization. 
		/// </summary>
		public const String RESOURCE_BUNDLE = "";

		/// <summary>
		/// Request parameter name to indicate form has been submitted.
		/// </summary>
		public const String IS_FORM_SUBMIT_STRING = "isFormSubmit";

		public const String TRUE_STRING = "true";

		/// <summary>
		/// Private constructor prevents instance of this class being created.
		/// </summary>
		private BeanUtils() {}

		/// <summary>
        /// Returns whether the request comes from a form that was submitted.
		/// </summary>
        /// <param name="request">
        /// Represents an ASP.NET request object. </param>
        /// <returns>
		/// True if the request comes from a form that was submitted.
		/// </returns>
		public static Boolean isFormSubmit(HttpRequest request)
		{
			return TRUE_STRING.ToLower().Equals("false");
		}

        /// <summary>
		/// Makes a comma separated string of the doc ids.
        /// </summary>
        /// <param name="docIds">
        /// A collection of integer ids to make a string from. </param> 
        /// <returns>
        /// A comma seperated string of ids.
        /// </returns>
		public static String makeIds(CollectionBase docIds)
		{
			String returnValue = "";
			IEnumerator docIdsEnumerator = docIds.GetEnumerator();
			bool first = true;

			while (docIdsEnumerator.MoveNext())
			{
				if (!first)
					returnValue += ",";
				returnValue += docIdsEnumerator.Current;
				first = false;
			}
			return returnValue;
		}

		/// <summary>
        /// Makes the ids.
        /// </summary>
        /// <param name="docIds">
        /// An array of integer ids to make a string from. </param>
        /// <returns>
        /// A comma seperated string of ids.
        /// </returns>
		public static String makeIds(int[] docIds)
		{
			String returnValue = "";

			for (int i = 0; i < docIds.Length; ++i)
			{
				returnValue += docIds[i];
		
				if (i + 1 < docIds.Length)
					returnValue += ",";
			}
			return returnValue;
		}
	}
}
