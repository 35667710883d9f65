// Stand-in for the BusinessObjects Enterprise platform: the profiles that personalize each document of a publication
// for its enterprise recipients (SI_PUBLICATION_DOCUMENTPROFILE_TARGETS).
using System;
using System.Collections;

namespace CrystalDecisions.Enterprise
{
	/// <summary>A profile applied to a document: to a variable of it (filter), or to the whole document when it names
	/// no variable (global target). Values: SI_PROFILE_ID, SI_VARIABLE_NAME, SI_MULTILINGUAL_VARIABLE_ID, SI_MULTILINGUAL_UNIVERSE_CUID.</summary>
	public class PubDocumentVariableMapping
	{
		internal readonly Properties bag;
		internal PubDocumentVariableMapping(Properties bag) { this.bag = bag; }

		public int ProfileID { get { return BagList.Int(bag, "SI_PROFILE_ID", 0); } set { bag.Add("SI_PROFILE_ID", value); } }
		public string VariableName { get { return BagList.Str(bag, "SI_VARIABLE_NAME"); } set { BagList.Set(bag, "SI_VARIABLE_NAME", value); } }
		public string MultilingualVariableID { get { return BagList.Str(bag, "SI_MULTILINGUAL_VARIABLE_ID"); } set { BagList.Set(bag, "SI_MULTILINGUAL_VARIABLE_ID", value); } }
		public string MultilingualUniverseCUID { get { return BagList.Str(bag, "SI_MULTILINGUAL_UNIVERSE_CUID"); } set { BagList.Set(bag, "SI_MULTILINGUAL_UNIVERSE_CUID", value); } }
	}

	/// <summary>The profile mappings of a document (M1..).</summary>
	public class PubDocumentVariableMappings : IEnumerable
	{
		private readonly BagList list;
		internal PubDocumentVariableMappings(Properties bag) { list = new BagList(bag, "M"); }

		public PubDocumentVariableMapping Add() { return new PubDocumentVariableMapping(list.Add()); }
		public void Delete(PubDocumentVariableMapping mapping) { if (mapping != null) list.Delete(mapping.bag); }
		public void Clear() { list.Clear(); }

		public IEnumerator GetEnumerator()
		{
			return list.Wrap(e => new PubDocumentVariableMapping(e));
		}
	}

	/// <summary>The profiles of one document (SI_DOCUMENT_ID, SI_VARIABLE_MAPPINGS).</summary>
	public class PublicationDocumentProfileTarget
	{
		private readonly Properties bag;
		internal PublicationDocumentProfileTarget(Properties bag) { this.bag = bag; }

		public int DocumentID { get { return BagList.Int(bag, "SI_DOCUMENT_ID", 0); } set { bag.Add("SI_DOCUMENT_ID", value); } }
		public PubDocumentVariableMappings PublicationDocumentVariableMappings { get { return new PubDocumentVariableMappings(BagList.Sub(bag, "SI_VARIABLE_MAPPINGS")); } }
	}

	/// <summary>The documents' profile targets (T1..).</summary>
	public class PublicationDocumentProfileTargets
	{
		private readonly BagList list;
		internal PublicationDocumentProfileTargets(Properties bag) { list = new BagList(bag, "T"); }

		/// <summary>The target of a document, or null.</summary>
		public PublicationDocumentProfileTarget getDocProfileTarget(int documentId)
		{
			foreach (Properties t in list.Items)
				if (BagList.Int(t, "SI_DOCUMENT_ID", 0) == documentId) return new PublicationDocumentProfileTarget(t);
			return null;
		}

		/// <summary>A new target for a document.</summary>
		public PublicationDocumentProfileTarget Add(int documentId)
		{
			PublicationDocumentProfileTarget t = new PublicationDocumentProfileTarget(list.Add());
			t.DocumentID = documentId;
			return t;
		}
	}
}
