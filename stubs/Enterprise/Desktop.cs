// Stand-in for the BusinessObjects Enterprise platform: the desktop plug-in objects (documents with a stored file, users).
using System;
using System.IO;

namespace CrystalDecisions.Enterprise.Desktop
{
	/// <summary>An object whose content is its first stored file.</summary>
	public abstract class FileDocument : InfoObject, BusinessObjects.Enterprise.Infostore.IContent
	{
		/// <summary>The processing settings (prompts, format) through the interface of the plug-in of that kind: those of the Webi or FullClient run that made a Pdf or Excel instance.</summary>
		public object getPluginProcessingInterface(string kind) { return BusinessObjects.Enterprise.Desktop.ProcessingInterface.Of(this, kind); }

		protected abstract string DefaultMimeType { get; }
		public string MimeType { get { return Convert.ToString(Properties.GetValue("SI_MIME_TYPE") ?? DefaultMimeType); } }

		/// <summary>Copies the stored file to the stream.</summary>
		public void WriteContent(Stream output)
		{
			byte[] bytes = Files.ReadFirst();
			output.Write(bytes, 0, bytes.Length);
		}
	}

	[Kind("Pdf")] public class Pdf : FileDocument { protected override string DefaultMimeType { get { return "application/pdf"; } } }
	[Kind("Excel")] public class Excel : FileDocument { protected override string DefaultMimeType { get { return "application/vnd.ms-excel"; } } }
	[Kind("Word")] public class Word : FileDocument { protected override string DefaultMimeType { get { return "application/msword"; } } }
	[Kind("Rtf")] public class Rtf : FileDocument { protected override string DefaultMimeType { get { return "application/rtf"; } } }
	[Kind("Txt")] public class Txt : FileDocument { protected override string DefaultMimeType { get { return "text/plain"; } } }
	[Kind("Powerpoint")] public class Powerpoint : FileDocument { protected override string DefaultMimeType { get { return "application/vnd.ms-powerpoint"; } } }

	/// <summary>A user; profile strings are kept in its SI_DATA bag.</summary>
	[Kind("User")]
	public class User : InfoObject
	{
		public string GetProfileString(string name)
		{
			Property data = Properties["SI_DATA"];
			return data == null ? null : Convert.ToString(data.Properties.GetValue(name));
		}

		public void SetProfileString(string name, string value) { Bag("SI_DATA").Add(name, value); }
	}
}
