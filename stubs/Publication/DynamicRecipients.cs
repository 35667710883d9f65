// Stand-in for the BusinessObjects Enterprise platform: the dynamic recipients of a publication (the source that
// lists them, its columns, how they map to the documents' variables, who is included, excluded or re-run).
using System;
using System.Collections;

namespace CrystalDecisions.Enterprise
{
	/// <summary>The dynamic recipients' mappings (SI_DYNAMIC_RECIPIENTS_PROFILE_VALUE_MAPPINGS): the source columns
	/// that give the recipient's id, full name and e-mail address, the source's columns and the per-document mappings.</summary>
	public class PublicationDynaRecipientProfileValueMappings
	{
		private readonly Properties bag;
		internal PublicationDynaRecipientProfileValueMappings(Properties bag) { this.bag = bag; }

		public string Name { get { return BagList.Str(bag, "SI_NAME"); } set { BagList.Set(bag, "SI_NAME", value); } }
		public string FullName { get { return BagList.Str(bag, "SI_FULL_NAME"); } set { BagList.Set(bag, "SI_FULL_NAME", value); } }
		public string EmailAddress { get { return BagList.Str(bag, "SI_EMAIL_ADDRESS"); } set { BagList.Set(bag, "SI_EMAIL_ADDRESS", value); } }

		public DynamicRecipientProviderColumns getProviderColumns() { return new DynamicRecipientProviderColumns(BagList.Sub(bag, "SI_PROVIDER_COLUMNS")); }
		public DynamicRecipientPerDocProfileMappings getPerDocProfileValueMappings() { return new DynamicRecipientPerDocProfileMappings(BagList.Sub(bag, "SI_PER_DOC_MAPPINGS")); }
	}

	/// <summary>A column of the recipients' source (SI_INDEX, SI_NAME).</summary>
	public class DynamicRecipientProviderColumn
	{
		private readonly Properties bag;
		internal DynamicRecipientProviderColumn(Properties bag) { this.bag = bag; }

		public int Index { get { return BagList.Int(bag, "SI_INDEX", -1); } }
		public string ProviderColumnName { get { return BagList.Str(bag, "SI_NAME"); } }
	}

	/// <summary>The columns of the recipients' source (C1..), numbered from 1.</summary>
	public class DynamicRecipientProviderColumns : IEnumerable
	{
		private readonly BagList list;
		internal DynamicRecipientProviderColumns(Properties bag) { list = new BagList(bag, "C"); }

		public int Count { get { return list.Count; } }

		public void Add(int index, string name)
		{
			Properties c = list.Add();
			c.Add("SI_INDEX", index);
			c.Add("SI_NAME", name);
		}

		public void Delete(int position) { list.Delete(position); }

		public IEnumerator GetEnumerator()
		{
			return list.Wrap(e => new DynamicRecipientProviderColumn(e));
		}
	}

	/// <summary>The mappings of one document (SI_SOURCE_DOCUMENT_ID, SI_VARIABLE_MAPPINGS).</summary>
	public class DynamicRecipientPerDocProfileMapping
	{
		internal readonly Properties bag;
		internal DynamicRecipientPerDocProfileMapping(Properties bag) { this.bag = bag; }

		public int SourceDocumentID { get { return BagList.Int(bag, "SI_SOURCE_DOCUMENT_ID", 0); } set { bag.Add("SI_SOURCE_DOCUMENT_ID", value); } }

		public DynamicRecipientProfileValueMappings GetDynamicRecipientVariableMappings()
		{
			return new DynamicRecipientProfileValueMappings(BagList.Sub(bag, "SI_VARIABLE_MAPPINGS"));
		}
	}

	/// <summary>The per-document mappings (D1..).</summary>
	public class DynamicRecipientPerDocProfileMappings
	{
		private readonly BagList list;
		internal DynamicRecipientPerDocProfileMappings(Properties bag) { list = new BagList(bag, "D"); }

		/// <summary>The mappings of a document, or null.</summary>
		public DynamicRecipientPerDocProfileMapping Find(int documentId)
		{
			foreach (Properties d in list.Items)
				if (BagList.Int(d, "SI_SOURCE_DOCUMENT_ID", 0) == documentId) return new DynamicRecipientPerDocProfileMapping(d);
			return null;
		}

		public DynamicRecipientPerDocProfileMapping Add() { return new DynamicRecipientPerDocProfileMapping(list.Add()); }

		public void Delete(DynamicRecipientPerDocProfileMapping mapping) { if (mapping != null) list.Delete(mapping.bag); }
	}

	/// <summary>A document variable filled from a column of the recipients' source
	/// (SI_INDEX, SI_VARIABLE_NAME, SI_PROVIDER_COLUMN_INDEX, SI_MULTILINGUAL_VARIABLE_ID).</summary>
	public class DynamicRecipientProfileValueMapping
	{
		internal readonly Properties bag;
		internal DynamicRecipientProfileValueMapping(Properties bag) { this.bag = bag; }

		public int Index { get { return BagList.Int(bag, "SI_INDEX", 0); } set { bag.Add("SI_INDEX", value); } }
		public string VariableName { get { return BagList.Str(bag, "SI_VARIABLE_NAME"); } set { BagList.Set(bag, "SI_VARIABLE_NAME", value); } }
		public int ProviderColumnIndex { get { return BagList.Int(bag, "SI_PROVIDER_COLUMN_INDEX", -1); } set { bag.Add("SI_PROVIDER_COLUMN_INDEX", value); } }
		public string MultilingualVariableID { get { return BagList.Str(bag, "SI_MULTILINGUAL_VARIABLE_ID"); } set { BagList.Set(bag, "SI_MULTILINGUAL_VARIABLE_ID", value); } }
	}

	/// <summary>The variable mappings of a document (M1..).</summary>
	public class DynamicRecipientProfileValueMappings : IEnumerable
	{
		private readonly BagList list;
		internal DynamicRecipientProfileValueMappings(Properties bag) { list = new BagList(bag, "M"); }

		public int Count { get { return list.Count; } }
		public DynamicRecipientProfileValueMapping Add() { return new DynamicRecipientProfileValueMapping(list.Add()); }
		public void Delete(DynamicRecipientProfileValueMapping mapping) { if (mapping != null) list.Delete(mapping.bag); }
		public void Clear() { list.Clear(); }

		public IEnumerator GetEnumerator()
		{
			return list.Wrap(e => new DynamicRecipientProfileValueMapping(e));
		}
	}

	/// <summary>A dynamic recipient: its id in the source (SI_ID) and the values kept with it.</summary>
	public class PublicationDynamicRecipient
	{
		private readonly Properties bag;
		private readonly int position;
		internal PublicationDynamicRecipient(Properties bag, int position) { this.bag = bag; this.position = position; }

		/// <summary>A value kept with the recipient; asked by its position in the list, the recipient's id.</summary>
		public object GetProfileValue(string name)
		{
			object v = bag.GetValue(name);
			if (v == null && position.ToString().Equals(name)) v = bag.GetValue("SI_ID");
			return v;
		}
	}

	/// <summary>A list of dynamic recipients (R1..), numbered from 1: those included, excluded or re-run.</summary>
	public class PublicationDynamicRecipientsReRun
	{
		private readonly BagList list;
		internal PublicationDynamicRecipientsReRun(Properties bag) { list = new BagList(bag, "R"); }

		public int Count { get { return list.Count; } }
		public PublicationDynamicRecipient this[int index] { get { return new PublicationDynamicRecipient(list[index], index); } }

		/// <summary>Adds the recipient of that id.</summary>
		public void Add(object recipientId) { list.Add().Add("SI_ID", Convert.ToString(recipientId)); }

		public void Delete(int index) { list.Delete(index); }
	}

	/// <summary>A plug-in that a publication runs on an event (SI_PLUGIN_CLASS_NAME, SI_DYNAMIC_DATA_DOCUMENT_ID,
	/// SI_SOURCE_NAME, SI_GENERIC_PARAMETER): for reading recipients, the data provider, its document and source.</summary>
	public class PublicationEventHandlerInfo
	{
		private readonly Properties bag;
		internal PublicationEventHandlerInfo(Properties bag) { this.bag = bag; }

		public string PluginClassName { get { return BagList.Str(bag, "SI_PLUGIN_CLASS_NAME"); } set { BagList.Set(bag, "SI_PLUGIN_CLASS_NAME", value); } }
		public int DynamicDataDocumentID { get { return BagList.Int(bag, "SI_DYNAMIC_DATA_DOCUMENT_ID", 0); } set { bag.Add("SI_DYNAMIC_DATA_DOCUMENT_ID", value); } }
		public string SourceName { get { return BagList.Str(bag, "SI_SOURCE_NAME"); } set { BagList.Set(bag, "SI_SOURCE_NAME", value); } }
		public object GenericParamater { get { return bag.GetValue("SI_GENERIC_PARAMETER"); } set { BagList.Set(bag, "SI_GENERIC_PARAMETER", value); } }
	}

	/// <summary>The handlers of one event (SI_EVENT_ID, I1..), numbered from 1.</summary>
	public class PublicationEventHandler
	{
		private readonly BagList list;
		internal PublicationEventHandler(Properties bag) { list = new BagList(bag, "I"); }

		public int Count { get { return list.Count; } }
		public PublicationEventHandlerInfo this[int index] { get { return new PublicationEventHandlerInfo(list[index]); } }
		public PublicationEventHandlerInfo Add() { return new PublicationEventHandlerInfo(list.Add()); }
	}

	/// <summary>The event handlers of a publication (H1..), one per event.</summary>
	public class PublicationEventHandlers
	{
		private readonly BagList list;
		internal PublicationEventHandlers(Properties bag) { list = new BagList(bag, "H"); }

		/// <summary>The handlers of an event, or null.</summary>
		public PublicationEventHandler GetPublicationEventHandler(int eventId)
		{
			foreach (Properties h in list.Items)
				if (BagList.Int(h, "SI_EVENT_ID", 0) == eventId) return new PublicationEventHandler(h);
			return null;
		}

		/// <summary>The handlers of an event, made when there are none.</summary>
		public PublicationEventHandler AddPublicationEventHandler(int eventId)
		{
			PublicationEventHandler existing = GetPublicationEventHandler(eventId);
			if (existing != null) return existing;
			Properties h = list.Add();
			h.Add("SI_EVENT_ID", eventId);
			return new PublicationEventHandler(h);
		}
	}
}
