// Stand-in for the BusinessObjects Enterprise platform: an opened report engine document, its reports, data
// providers (with their rows), prompts and dictionary, read from the document's SI_REPORT_ENGINE_DATA bag in the
// repository (format at the top of stubs/data/repository.xml).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using CrystalDecisions.Enterprise;

namespace BusinessObjects.ReportEngine
{
	public enum ObjectQualification { DIMENSION, DETAIL, MEASURE, DIMENSION_DUPLICATE }

	public interface IDocumentInstance
	{
		string StorageToken { get; }
		string ServerInstance { get; }
		IReports Reports { get; }
		IDataProviders DataProviders { get; }
		IPrompts GetPrompts();
		IReportDictionary GetDictionary();

		/// <summary>Properties of the document: docrepoid is its repository id.</summary>
		NameValueCollection GetProperties();

		/// <summary>Whether the document is still open.</summary>
		bool KeepAlive();
		void CloseDocument();
	}

	public interface IReport
	{
		string ID { get; }
		string Name { get; }
	}

	public interface IReports
	{
		int Count { get; }
		IReport this[int index] { get; }
	}

	/// <summary>The universe that a data provider queries.</summary>
	public interface IDataSource
	{
		string ID { get; }
	}

	public interface IDataProvider
	{
		string ID { get; }
		string Name { get; }

		/// <summary>The rows of the data provider, restricted by the values of the prompts on it; one column per object.</summary>
		DataTable GetResult();
	}

	public interface IDataProviders
	{
		int Count { get; }
		IDataProvider this[int index] { get; }
	}

	public interface IPrompt
	{
		string Name { get; }
		void EnterValues(string[] values);

		/// <summary>The values entered since the document was opened.</summary>
		string[] GetCurrentValues();

		/// <summary>The values of the last refresh saved with the document.</summary>
		string[] GetPreviousValues();
		IDataProviders GetDataProviders();
	}

	public interface IPrompts
	{
		int Count { get; }
		IPrompt this[int index] { get; }
		IPrompt this[string name] { get; }
	}

	public interface IReportExpression
	{
		string ID { get; }
		string Name { get; }
		ObjectQualification Qualification { get; }
		IDataSource DataSource { get; }
	}

	/// <summary>An object of a data provider.</summary>
	public interface IDPExpression : IReportExpression
	{
		IDataProvider DP { get; }
	}

	/// <summary>The objects of the document: those of its data providers, in order.</summary>
	public interface IReportDictionary
	{
		int ChildCount { get; }
		IReportExpression GetChildAt(int index);
	}

	/// <summary>Items numbered from 0.</summary>
	internal class Items<T> : IEnumerable
	{
		protected readonly List<T> items;
		public Items(List<T> items) { this.items = items; }
		public int Count { get { return items.Count; } }
		public T this[int index] { get { return items[index]; } }
		public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
	}

	internal class Reports : Items<IReport>, IReports { public Reports(List<IReport> items) : base(items) { } }
	internal class DataProviders : Items<IDataProvider>, IDataProviders { public DataProviders(List<IDataProvider> items) : base(items) { } }

	internal class Prompts : Items<IPrompt>, IPrompts
	{
		public Prompts(List<IPrompt> items) : base(items) { }

		public IPrompt this[string name]
		{
			get
			{
				foreach (IPrompt p in items) if (p.Name == name) return p;
				throw new REException("The document has no prompt " + name + ".");
			}
		}
	}

	/// <summary>An opened document: the content of its bag, and the prompt values entered since it was opened.</summary>
	internal class DocumentInstance : IDocumentInstance, IReportDictionary
	{
		/// <summary>The bag of a Webi or FullClient object that holds its reports, data providers and prompts.</summary>
		public const string DATA_BAG = "SI_REPORT_ENGINE_DATA";

		public readonly ReportEngine engine;
		public readonly int ID;
		public readonly string Title;
		internal bool closed;
		internal readonly List<IReport> reports = new List<IReport>();
		internal readonly List<IDataProvider> dataProviders = new List<IDataProvider>();
		internal readonly List<IPrompt> prompts = new List<IPrompt>();
		private readonly List<IReportExpression> dictionary = new List<IReportExpression>();

		public DocumentInstance(ReportEngine engine, int id, string title, Properties data)
		{
			this.engine = engine;
			ID = id;
			Title = title;
			foreach (Property p in Bags(data, "SI_DATAPROVIDERS"))
			{
				DataProvider dp = new DataProvider(this, p);
				dataProviders.Add(dp);
				dictionary.AddRange(dp.columns);
			}
			foreach (Property p in Bags(data, "SI_REPORTS"))
				reports.Add(new DocumentReport(p.Name, Text(p.Properties, "SI_NAME"), Text(p.Properties, "SI_DATAPROVIDER")));
			foreach (Property p in Bags(data, "SI_PROMPTS"))
				prompts.Add(new Prompt(this, p.Properties));
		}

		/// <summary>The nested bags of a bag of the document's data, in order.</summary>
		internal static IEnumerable<Property> Bags(Properties data, string name)
		{
			Property bag = data[name];
			if (bag != null && bag.IsBag)
				foreach (Property p in bag.Properties)
					if (p.IsBag) yield return p;
		}

		internal static string Text(Properties p, string name)
		{
			object v = p.GetValue(name);
			return v == null ? null : v is DateTime ? ((DateTime)v).ToString("yyyy-MM-dd HH:mm:ss") : Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture);
		}

		internal static string[] List(string s) { return s == null ? new string[0] : Array.ConvertAll(s.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries), x => x.Trim()); }

		public string StorageToken { get; internal set; }
		public string ServerInstance { get; internal set; }
		public IReports Reports { get { return new Reports(reports); } }
		public IDataProviders DataProviders { get { return new DataProviders(dataProviders); } }
		public IPrompts GetPrompts() { return new Prompts(prompts); }
		public IReportDictionary GetDictionary() { return this; }

		public NameValueCollection GetProperties()
		{
			NameValueCollection c = new NameValueCollection();
			c.Add("docrepoid", ID.ToString());
			return c;
		}

		public bool KeepAlive() { return !closed && !engine.closed; }
		public void CloseDocument() { closed = true; }

		public int ChildCount { get { return dictionary.Count; } }
		public IReportExpression GetChildAt(int index) { return dictionary[index]; }

		internal DataProvider FindDataProvider(string id)
		{
			foreach (DataProvider dp in dataProviders) if (dp.ID == id) return dp;
			return null;
		}
	}

	internal class DocumentReport : IReport
	{
		public DocumentReport(string id, string name, string dataProvider) { ID = id; Name = name; DataProvider = dataProvider; }
		public string ID { get; private set; }
		public string Name { get; private set; }

		/// <summary>The id of the data provider whose block the report shows.</summary>
		public string DataProvider { get; private set; }
	}

	internal class DataSource : IDataSource
	{
		public DataSource(string id) { ID = id; }
		public string ID { get; private set; }
	}

	/// <summary>A data provider: its objects (columns) and its rows.</summary>
	internal class DataProvider : IDataProvider
	{
		private readonly DocumentInstance doc;
		internal readonly List<Column> columns = new List<Column>();
		private readonly List<Properties> rows = new List<Properties>();

		public DataProvider(DocumentInstance doc, Property bag)
		{
			this.doc = doc;
			ID = bag.Name;
			Name = DocumentInstance.Text(bag.Properties, "SI_NAME");
			DataSource = new DataSource(DocumentInstance.Text(bag.Properties, "SI_DATASOURCE"));
			foreach (Property c in DocumentInstance.Bags(bag.Properties, "SI_COLUMNS")) columns.Add(new Column(this, c));
			foreach (Property r in DocumentInstance.Bags(bag.Properties, "SI_ROWS")) rows.Add(r.Properties);
		}

		public string ID { get; private set; }
		public string Name { get; private set; }
		public DataSource DataSource { get; private set; }

		public DataTable GetResult()
		{
			DataTable t = new DataTable(Name);
			foreach (Column c in columns) t.Columns.Add(c.Name);
			List<KeyValuePair<Column, string[]>> filters = new List<KeyValuePair<Column, string[]>>();
			foreach (Prompt p in doc.prompts)
			{
				Column c = p.ColumnOf(this);
				string[] values = p.EffectiveValues;
				if (c != null && values.Length > 0) filters.Add(new KeyValuePair<Column, string[]>(c, values));
			}
			foreach (Properties r in rows)
			{
				bool keep = true;
				foreach (KeyValuePair<Column, string[]> f in filters)
					keep &= Array.Exists(f.Value, v => string.Equals(v, DocumentInstance.Text(r, f.Key.Key), StringComparison.OrdinalIgnoreCase));
				if (!keep) continue;
				DataRow row = t.NewRow();
				for (int i = 0; i < columns.Count; i++) row[i] = DocumentInstance.Text(r, columns[i].Key);
				t.Rows.Add(row);
			}
			return t;
		}
	}

	/// <summary>An object of a data provider; its id is the data provider's id and the column's key (DP0.DO1).</summary>
	internal class Column : IDPExpression
	{
		private readonly DataProvider dp;
		internal readonly string Key;

		public Column(DataProvider dp, Property bag)
		{
			this.dp = dp;
			Key = bag.Name;
			Name = DocumentInstance.Text(bag.Properties, "SI_NAME");
			string q = DocumentInstance.Text(bag.Properties, "SI_QUALIFICATION");
			Qualification = q == null ? ObjectQualification.DIMENSION : (ObjectQualification)Enum.Parse(typeof(ObjectQualification), q, true);
		}

		public string ID { get { return dp.ID + "." + Key; } }
		public string Name { get; private set; }
		public ObjectQualification Qualification { get; private set; }
		public IDataSource DataSource { get { return dp.DataSource; } }
		public IDataProvider DP { get { return dp; } }
	}

	/// <summary>A prompt: it restricts an object (by name) of the data providers it lists to the values entered,
	/// or else to those of the last refresh.</summary>
	internal class Prompt : IPrompt
	{
		private readonly DocumentInstance doc;
		private readonly string objectName;
		private readonly string[] dataProviders, previous;
		private string[] current = new string[0];

		public Prompt(DocumentInstance doc, Properties bag)
		{
			this.doc = doc;
			Name = DocumentInstance.Text(bag, "SI_NAME");
			objectName = DocumentInstance.Text(bag, "SI_OBJECT");
			dataProviders = DocumentInstance.List(DocumentInstance.Text(bag, "SI_DATAPROVIDERS"));
			List<string> values = new List<string>();
			Property v = bag["SI_VALUES"];
			if (v != null && v.IsBag)
				foreach (Property p in v.Properties) values.Add(p.ToString());
			previous = values.ToArray();
		}

		public string Name { get; private set; }
		public void EnterValues(string[] values) { current = values == null ? new string[0] : (string[])values.Clone(); }
		public string[] GetCurrentValues() { return (string[])current.Clone(); }
		public string[] GetPreviousValues() { return (string[])previous.Clone(); }
		internal string[] EffectiveValues { get { return current.Length > 0 ? current : previous; } }

		public IDataProviders GetDataProviders()
		{
			List<IDataProvider> list = new List<IDataProvider>();
			foreach (string id in dataProviders)
			{
				DataProvider dp = doc.FindDataProvider(id);
				if (dp != null) list.Add(dp);
			}
			return new DataProviders(list);
		}

		/// <summary>The column of the data provider that the prompt restricts, or null.</summary>
		internal Column ColumnOf(DataProvider dp)
		{
			if (Array.IndexOf(dataProviders, dp.ID) < 0) return null;
			foreach (Column c in dp.columns) if (string.Equals(c.Name, objectName, StringComparison.OrdinalIgnoreCase)) return c;
			return null;
		}
	}
}
