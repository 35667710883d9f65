// Stand-in for the BusinessObjects Enterprise platform: the publisher's interface to the data providers that list
// a publication's dynamic recipients.
using System;
using System.Collections;
using System.Data;

namespace BusinessObjects.Publisher.DynamicRecipients
{
	/// <summary>What a data provider is asked about: the document that lists the recipients and its source.</summary>
	public interface IDataProviderContext
	{
		int DocumentID { get; }
		string SourceName { get; set; }
	}

	/// <summary>The recipients that a data provider reads: one row per recipient, one column per value.</summary>
	public interface IUREDataReader : IDataReader
	{
	}

	/// <summary>Keeps the recipients whose column holds the keyword.</summary>
	[Serializable]
	public class RecipientFilter
	{
		private readonly string column, keyword;

		public RecipientFilter(string column, string keyword) { this.column = column; this.keyword = keyword; }

		public string Column { get { return column; } }
		public string Keyword { get { return keyword; } }
	}

	/// <summary>A source of dynamic recipients, loaded by class name.</summary>
	public interface IDataProvider
	{
		/// <summary>The sources (data providers of the document) that can list recipients.</summary>
		IList GetSources(IDataProviderContext context);

		/// <summary>The recipients listed by the context's source.</summary>
		IUREDataReader GetRecipients(IDataProviderContext context);
	}
}

namespace BusinessObjects.Publisher.DynamicRecipients.Internal.PublishingException
{
	/// <summary>The data provider class could not be loaded.</summary>
	public class DataProviderClassNotFound : System.Exception
	{
		public DataProviderClassNotFound(string className, System.Exception cause)
			: base("The data provider class " + className + " could not be found.", cause)
		{
		}
	}
}
