// Stand-in for the BusinessObjects Enterprise platform: the options of the destination plug-ins, read and written in
// the plug-in's SI_DEST_SCHEDULEOPTIONS bag. Disk and FTP: SI_USERNAME, SI_PASSWORD, SI_OUTPUT_FILES (paths), FTP also
// SI_SERVERNAME, SI_PORT, SI_ACCOUNT. Email: SI_SENDER_NAME, SI_SUBJECT, SI_MESSAGE, SI_ENABLE_ATTACHMENTS,
// SI_TO_ADDRESSES, SI_CC_ADDRESSES, SI_ATTACHMENTS (SI_MIME_TYPE, SI_EMBED_NAME). Inbox: SI_DESTINATION_OPTION,
// SI_SEND_OPTION, SI_OUTPUT_FILES (the name of the object made), SI_DESTINATIONS (user and group ids),
// SI_SOURCE_OBJECTS, SI_CREATE_NEW_OBJECT, SI_INSTANCE_AS_PARENT.
using System;
using System.Collections.Generic;

namespace CrystalDecisions.Enterprise.Dest
{
	public class DiskUnmanagedOptions : DestinationOptions
	{
		internal DiskUnmanagedOptions(Properties bag) : base(bag) { }
		public DiskUnmanagedOptions(DestinationOptions options) : base(options.bag) { }

		public string UserName { get { return Str("SI_USERNAME"); } set { bag.Add("SI_USERNAME", value ?? ""); } }
		public string Password { get { return Str("SI_PASSWORD"); } set { bag.Add("SI_PASSWORD", value ?? ""); } }
		public DiskUnmanagedDestFiles DestinationFiles { get { return new DiskUnmanagedDestFiles(List("SI_OUTPUT_FILES")); } }
	}

	public class FtpOptions : DestinationOptions
	{
		internal FtpOptions(Properties bag) : base(bag) { }
		public FtpOptions(DestinationOptions options) : base(options.bag) { }

		public string ServerName { get { return Str("SI_SERVERNAME"); } set { bag.Add("SI_SERVERNAME", value ?? ""); } }
		public int Port { get { return Int("SI_PORT"); } set { bag.Add("SI_PORT", value); } }
		public string UserName { get { return Str("SI_USERNAME"); } set { bag.Add("SI_USERNAME", value ?? ""); } }
		public string Password { get { return Str("SI_PASSWORD"); } set { bag.Add("SI_PASSWORD", value ?? ""); } }
		public string Account { get { return Str("SI_ACCOUNT"); } set { bag.Add("SI_ACCOUNT", value ?? ""); } }
		public FtpDestFiles DestinationFiles { get { return new FtpDestFiles(List("SI_OUTPUT_FILES")); } }
	}

	public class SmtpOptions : DestinationOptions
	{
		internal SmtpOptions(Properties bag) : base(bag) { }
		public SmtpOptions(DestinationOptions options) : base(options.bag) { }

		public string SenderAddress { get { return Str("SI_SENDER_NAME"); } set { bag.Add("SI_SENDER_NAME", value ?? ""); } }
		public string Subject { get { return Str("SI_SUBJECT"); } set { bag.Add("SI_SUBJECT", value ?? ""); } }
		public string Message { get { return Str("SI_MESSAGE"); } set { bag.Add("SI_MESSAGE", value ?? ""); } }
		public bool EnableAttachments { get { return Bool("SI_ENABLE_ATTACHMENTS"); } set { bag.Add("SI_ENABLE_ATTACHMENTS", value); } }
		public SMTPAddresses ToAddresses { get { return new SMTPAddresses(List("SI_TO_ADDRESSES")); } }
		public SMTPAddresses CCAddresses { get { return new SMTPAddresses(List("SI_CC_ADDRESSES")); } }
		public Attachments Attachments { get { return new Attachments(List("SI_ATTACHMENTS")); } }
	}

	/// <summary>A list of strings (paths, addresses), numbered from 1.</summary>
	public abstract class DestStrings : NumberedBag
	{
		internal DestStrings(Properties bag) : base(bag) { }
		public string this[int index] { get { return Convert.ToString(ValueAt(index)); } }
		internal override object ItemAt(int index) { return this[index]; }
		public void Add(string value) { Append(value); }
		public void Delete(object value) { Remove(value); }
	}

	public class DiskUnmanagedDestFiles : DestStrings { internal DiskUnmanagedDestFiles(Properties bag) : base(bag) { } }
	public class FtpDestFiles : DestStrings { internal FtpDestFiles(Properties bag) : base(bag) { } }

	/// <summary>Email addresses; as text, the addresses separated by "; ".</summary>
	public class SMTPAddresses : DestStrings
	{
		internal SMTPAddresses(Properties bag) : base(bag) { }
		public override string ToString() { List<string> l = new List<string>(); foreach (string a in this) l.Add(a); return string.Join("; ", l.ToArray()); }
	}

	/// <summary>A file attached to the email (SI_MIME_TYPE) and the name it carries.</summary>
	public class Attachment
	{
		internal readonly Properties bag;
		internal Attachment(Properties bag) { this.bag = bag; }
		public string EmbedName { get { return Convert.ToString(bag.GetValue("SI_EMBED_NAME") ?? ""); } }
	}

	public class Attachments : NumberedBag
	{
		internal Attachments(Properties bag) : base(bag) { }
		public Attachment this[int index] { get { return new Attachment(BagAt(index)); } }
		internal override object ItemAt(int index) { return this[index]; }

		public Attachment Add(string mimeType, string embedName)
		{
			Properties p = AppendBag();
			p.Add("SI_MIME_TYPE", mimeType ?? "");
			p.Add("SI_EMBED_NAME", embedName ?? "");
			return new Attachment(p);
		}

		public void Delete(object attachment) { Attachment a = attachment as Attachment; Remove(a == null ? attachment : a.bag); }
	}

	/// <summary>How an inbox destination sends the output: a copy or a shortcut.</summary>
	public enum CeManagedSendOption { SEND_AS_CLONE = 0, SEND_POST = 0, SEND_AS_SHORTCUT = 1, SEND_SHORTCUT = 1 }

	/// <summary>Where an inbox destination puts the output: the inboxes of the listed users and groups, or the listed folders.</summary>
	public enum CeManagedDestinationOption { ADD_PLATFORM_SERVER = 0, USE_SPECIFIED_FOLDER = 1 }

	/// <summary>The ids of the users and groups (or folders) that receive the output.</summary>
	public class ManagedDestinations : NumberedBag
	{
		internal ManagedDestinations(Properties bag) : base(bag) { }
		public void Add(int id) { Append(id); }
	}

	/// <summary>The ids of the objects sent, when they are not the output of the schedule.</summary>
	public class ManagedSourceObjects : NumberedBag
	{
		internal ManagedSourceObjects(Properties bag) : base(bag) { }
	}
}

namespace BusinessObjects.Enterprise.Dest
{
	using CrystalDecisions.Enterprise;
	using CrystalDecisions.Enterprise.Dest;

	/// <summary>The options of the inbox (managed) destination.</summary>
	public class ManagedOptions : DestinationOptions
	{
		internal ManagedOptions(Properties bag) : base(bag) { }
		public ManagedOptions(DestinationOptions options) : base(options.bag) { }

		public CeManagedDestinationOption DestinationOption { get { return (CeManagedDestinationOption)Int("SI_DESTINATION_OPTION"); } set { bag.Add("SI_DESTINATION_OPTION", (int)value); } }
		public CeManagedSendOption SendOption { get { return (CeManagedSendOption)Int("SI_SEND_OPTION"); } set { bag.Add("SI_SEND_OPTION", (int)value); } }
		public bool CreateNewObject { get { return Bool("SI_CREATE_NEW_OBJECT"); } set { bag.Add("SI_CREATE_NEW_OBJECT", value); } }
		public bool InstanceAsParent { get { return Bool("SI_INSTANCE_AS_PARENT"); } }

		/// <summary>The name of the object made in the inboxes; null when none is set.</summary>
		public string TargetObjectName
		{
			get { Property files = bag["SI_OUTPUT_FILES"]; return files == null || !files.IsBag ? null : Convert.ToString(files.Properties.GetValue("1")); }
			set { Properties files = List("SI_OUTPUT_FILES"); files.Clear(); files.Add("1", value ?? ""); files.Add("SI_TOTAL", 1); }
		}

		public ManagedDestinations Destinations { get { return new ManagedDestinations(List("SI_DESTINATIONS")); } }
		public ManagedSourceObjects SourceObjects { get { return new ManagedSourceObjects(List("SI_SOURCE_OBJECTS")); } }
	}
}
