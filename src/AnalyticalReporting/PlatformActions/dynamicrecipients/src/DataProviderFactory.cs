/*
 * Loads an assembly by partial name and creates an IDataProvider from a class named in it. A blank
 * name or any load, create or cast failure surfaces as DataProviderClassNotFound.
 */
using BusinessObjects.Publisher.DynamicRecipients;
using BusinessObjects.Publisher.DynamicRecipients.Internal.PublishingException;
using System;
using System.Reflection;


namespace BusinessObjects.AnalyticalReporting.PlatformActions.Shared_DataProvider
{
	public class DataProviderFactory
	{
		public static IDataProvider GetDataProvider(string AssemblyName, string FullClassName)
		{

			if ((FullClassName == null) || (FullClassName.Trim().Length < 1))
				throw new DataProviderClassNotFound(FullClassName, new System.Exception());

			IDataProvider dataProvider = null;
			Assembly dpAssembly;

			try 
			{
				dpAssembly = Assembly.LoadWithPartialName(AssemblyName);
				// If the type is absent, CreateInstance returns null, the cast passes it through,
				// and null is returned. A wrong type throws InvalidCastException, which the catch
				// wraps.
				dataProvider = (IDataProvider)dpAssembly.CreateInstance(FullClassName);
			}
			catch (System.Exception ex)
			{
				throw new DataProviderClassNotFound(FullClassName, ex);
			}	
			
			return dataProvider;
		}		
	}
}
