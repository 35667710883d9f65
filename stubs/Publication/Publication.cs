// Stand-in for the BusinessObjects Enterprise platform: publications, read and written over their property bags.
using System;
using System.Collections.Generic;
using System.Text;
using CrystalDecisions.Enterprise;

namespace CrystalDecisions.Enterprise
{
	public partial class InfoStore
	{
		public partial class CeKind
		{
			public const string Publication = PUBLICATION;
		}
	}

	/// <summary>What a publication keeps for one of its documents (an entry of SI_DOCUMENT_PROCESSING_INFO).</summary>
	public class PublicationPerDocProcessingInfo
	{
		private readonly Properties entry;
		internal PublicationPerDocProcessingInfo(Properties entry) { this.entry = entry; }

		/// <summary>The document's processing settings within the publication.</summary>
		public Properties Properties { get { return BagList.Sub(entry, "SI_PROCESSINFO"); } }
	}
}

namespace BusinessObjects.Enterprise.Desktop
{
	using Properties = CrystalDecisions.Enterprise.Properties;
	/// <summary>A publication: documents sent to recipients, personalized by profiles or by the columns of a
	/// dynamic recipients source. Its bags:
	/// SI_PUBLICATION_DOCUMENTS and SI_PUBLICATION_PROFILES (ids, one value each);
	/// SI_DOCUMENT_PROCESSING_INFO (D1..: SI_DOCUMENT_ID, SI_PROCESSINFO with SI_SOURCE_DOC_KIND);
	/// SI_PUBLICATION_DOCUMENTPROFILE_TARGETS (T1..: SI_DOCUMENT_ID, SI_VARIABLE_MAPPINGS);
	/// SI_DYNAMIC_RECIPIENTS_PROFILE_VALUE_MAPPINGS (SI_NAME, SI_FULL_NAME, SI_EMAIL_ADDRESS, SI_PROVIDER_COLUMNS, SI_PER_DOC_MAPPINGS);
	/// SI_DYNAMIC_RECIPIENTS, SI_EXCLUDED_DYNAMIC_RECIPIENTS, SI_DYNAMIC_RECIPIENTS_RERUN (R1..: SI_ID);
	/// SI_PUBLICATION_EVENT_HANDLERS (H1..: SI_EVENT_ID, I1..); and the global delivery rule values.</summary>
	[Kind("Publication")]
	public partial class Publication : InfoObject
	{
		/// <summary>The kinds of document that a publication processes; other documents are sent as they are.</summary>
		private static readonly string[] schedulableKinds = { "Webi", "FullClient", "CrystalReport" };

		public Documents Documents { get { return new Documents(Bag("SI_PUBLICATION_DOCUMENTS")); } }
		public ObjectRelativeIDs Profiles { get { return new ObjectRelativeIDs(Bag("SI_PUBLICATION_PROFILES")); } }
		public PublicationDocumentProfileTargets DocProfileTargets { get { return new PublicationDocumentProfileTargets(Bag("SI_PUBLICATION_DOCUMENTPROFILE_TARGETS")); } }
		public PublicationEventHandlers PublicationEventHandlers { get { return new PublicationEventHandlers(Bag("SI_PUBLICATION_EVENT_HANDLERS")); } }

		public PublicationDynaRecipientProfileValueMappings GetDynamicRecipientsProfileValueMappings()
		{
			return new PublicationDynaRecipientProfileValueMappings(Bag("SI_DYNAMIC_RECIPIENTS_PROFILE_VALUE_MAPPINGS"));
		}

		public PublicationDynamicRecipientsReRun GetDynamicRecipients() { return new PublicationDynamicRecipientsReRun(Bag("SI_DYNAMIC_RECIPIENTS")); }
		public PublicationDynamicRecipientsReRun GetExcludedDynamicRecipients() { return new PublicationDynamicRecipientsReRun(Bag("SI_EXCLUDED_DYNAMIC_RECIPIENTS")); }
		public PublicationDynamicRecipientsReRun GetDynamicRecipientsReRun() { return new PublicationDynamicRecipientsReRun(Bag("SI_DYNAMIC_RECIPIENTS_RERUN")); }

		/// <summary>Whether a re-run goes to every dynamic recipient rather than to those of the re-run list.</summary>
		public void setDynamicRecipientsReRunAll(bool all) { Bag("SI_DYNAMIC_RECIPIENTS_RERUN").Add("SI_RERUN_ALL", all); }

		/// <summary>The document whose alert decides whether the publication is delivered.</summary>
		public int GlobalDeliveryRuleDocID
		{
			get { return BagList.Int(Properties, "SI_GLOBAL_DELIVERY_RULE_DOC_OBJECT_ID", 0); }
			set { Properties.Add("SI_GLOBAL_DELIVERY_RULE_DOC_OBJECT_ID", value); }
		}

		public string GlobalDeliveryRuleExpression
		{
			get { return BagList.Str(Properties, "SI_GLOBAL_DELIVERY_RULE_EXPRESSION"); }
			set { BagList.Set(Properties, "SI_GLOBAL_DELIVERY_RULE_EXPRESSION", value); }
		}

		public void setGlobalDeliverIfAlertIsTrue(bool deliver) { Properties.Add("SI_GLOBAL_DELIVER_IF_ALERT_IS_TRUE", deliver); }

		private BagList DocumentInfos { get { return new BagList(Bag("SI_DOCUMENT_PROCESSING_INFO"), "D"); } }

		private Properties FindDocumentInfo(int documentId)
		{
			foreach (Properties entry in DocumentInfos.Items)
				if (BagList.Int(entry, "SI_DOCUMENT_ID", 0) == documentId) return entry;
			return null;
		}

		/// <summary>The processing settings that the publication keeps for a document (SI_SOURCE_DOC_KIND names the
		/// document's kind), or null when it keeps none.</summary>
		public Properties GetDocumentProcessingInfo(int documentId)
		{
			Properties entry = FindDocumentInfo(documentId);
			return entry == null ? null : BagList.Sub(entry, "SI_PROCESSINFO");
		}

		public PublicationPerDocProcessingInfo GetDocumentProcessingInfoObject(int documentId)
		{
			Properties entry = FindDocumentInfo(documentId);
			return entry == null ? null : new PublicationPerDocProcessingInfo(entry);
		}

		/// <summary>Keeps a copy of the processing settings for a document of the given kind.</summary>
		public void SetDocumentProcessingInfo(int documentId, string kind, Properties processingInfo)
		{
			Properties entry = FindDocumentInfo(documentId);
			if (entry == null)
			{
				entry = DocumentInfos.Add();
				entry.Add("SI_DOCUMENT_ID", documentId);
			}
			Properties copy = processingInfo == null ? new Properties() : processingInfo.Clone();
			copy.Add("SI_SOURCE_DOC_KIND", kind);
			entry.Add("SI_PROCESSINFO", copy, CePropFlags.cePropFlagBag);
		}

		/// <summary>The documents of the publication that it processes (reports, not static documents), in its order, each
		/// with the processing settings that the publication keeps for it (when it keeps some).</summary>
		private List<InfoObject> SchedulableDocuments
		{
			get
			{
				List<InfoObject> docs = new List<InfoObject>();
				StringBuilder ids = new StringBuilder();
				foreach (object id in Documents) ids.Append(ids.Length == 0 ? "" : ",").Append(id);
				if (ids.Length == 0 || store == null) return docs;
				InfoObjects found = store.Query("SELECT * FROM CI_INFOOBJECTS WHERE SI_ID IN (" + ids + ")");
				foreach (object id in Documents)
					foreach (InfoObject o in found)
						if (o.ID == (int)id && Array.IndexOf(schedulableKinds, o.Kind) >= 0) docs.Add(o);
				foreach (InfoObject o in docs)
				{
					Properties kept = GetDocumentProcessingInfo(o.ID);
					if (kept != null) o.Properties.Add("SI_PROCESSINFO", kept.Clone(), CePropFlags.cePropFlagBag);
				}
				return docs;
			}
		}

		public int GetSchedulableDocumentsCount() { return SchedulableDocuments.Count; }

		/// <summary>A processed document, by position from 0.</summary>
		public InfoObject GetSchedulableDocumentsItem(int index) { return SchedulableDocuments[index]; }
	}
}
