using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Web;
using System.Web.Hosting;

// the tests share one web application and its in-memory repository: they run one after the other
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace AnalyticalReporting.Tests
{
	/// <summary>The response of one request to the web application.</summary>
	[Serializable]
	public class Reply
	{
		public int Status;
		public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		public byte[] Body = new byte[0];
		public string Text { get { return Encoding.UTF8.GetString(Body); } }
		public string Header(string name) { string v; return Headers.TryGetValue(name, out v) ? v : null; }
	}

	/// <summary>Runs requests through ASP.NET in the application domain of web/ (the real pages, markup and Web.config).</summary>
	public class PageHost : MarshalByRefObject
	{
		/// <summary>
		/// returning null gives the proxy no lease, so the cached host in the other domain stays
		/// reachable for the whole test run
		/// </summary>
		public override object InitializeLifetimeService() { return null; }

		public Reply Process(string pathAndQuery, string cookie, string postBody, string referer)
		{
			Reply reply = new Reply();
			int q = pathAndQuery.IndexOf('?');
			string page = q < 0 ? pathAndQuery : pathAndQuery.Substring(0, q);
			string query = q < 0 ? "" : pathAndQuery.Substring(q + 1);
			HttpRuntime.ProcessRequest(new Request(page, query, cookie, postBody, reply) { Referer = referer });
			return reply;
		}

		private class Request : SimpleWorkerRequest
		{
			private readonly string cookie, body;
			private readonly Reply reply;
			private readonly MemoryStream output = new MemoryStream();
			private readonly string path;
			public string Referer;

			public Request(string page, string query, string cookie, string body, Reply reply) : base(page.TrimStart('/'), query, new StringWriter())
			{
				this.cookie = cookie; this.body = body; this.reply = reply;
				// "/AnalyticalReporting" and "InfoView/logon.aspx" give
				// "/AnalyticalReporting/InfoView/logon.aspx"; an application at "/" gives
				// "/InfoView/logon.aspx"
				path = HttpRuntime.AppDomainAppVirtualPath.TrimEnd('/') + "/" + page.TrimStart('/');
			}

			// the handlers of the host have no file: the whole path is the page
			public override string GetUriPath() { return path; }
			public override string GetFilePath() { return path; }
			public override string GetPathInfo() { return ""; }

			/// <summary>
			/// only a null body means GET; an empty string is a POST with no content
			/// </summary>
			public override string GetHttpVerbName() { return body == null ? "GET" : "POST"; }
			public override byte[] GetPreloadedEntityBody() { return body == null ? null : Encoding.UTF8.GetBytes(body); }
			public override bool IsEntireEntityBodyIsPreloaded() { return true; }

			public override string GetKnownRequestHeader(int index)
			{
				if (index == HeaderCookie) return cookie;
				if (index == HeaderReferer) return Referer;
				if (body != null && index == HeaderContentType) return "application/x-www-form-urlencoded";
				// the length counts UTF-8 bytes, matching the preloaded body
				if (body != null && index == HeaderContentLength) return Encoding.UTF8.GetByteCount(body).ToString();
				return base.GetKnownRequestHeader(index);
			}

			public override void SendStatus(int statusCode, string statusDescription) { reply.Status = statusCode; }
			public override void SendKnownResponseHeader(int index, string value) { Add(GetKnownResponseHeaderName(index), value); }
			public override void SendUnknownResponseHeader(string name, string value) { Add(name, value); }
			/// <summary>
			/// a header sent more than once, such as two Set-Cookie, is kept as one value joined
			/// with "; "
			/// </summary>
			private void Add(string name, string value) { string old; reply.Headers[name] = reply.Headers.TryGetValue(name, out old) ? old + "; " + value : value; }
			public override void SendResponseFromMemory(byte[] data, int length) { output.Write(data, 0, length); }
			/// <summary>
			/// each flush overwrites Body with everything written so far, so the reply is complete
			/// after the last flush
			/// </summary>
			public override void FlushResponse(bool finalFlush) { reply.Body = output.ToArray(); }
			public override void EndOfRequest() { reply.Body = output.ToArray(); }
		}
	}

	/// <summary>A browser on the web application: keeps the session cookie between requests and sends the last page as referer.</summary>
	public class Browser
	{
		private static PageHost host;
		private string cookie, referer;

		public static string WebRoot
		{
			get
			{
				string dir = AppDomain.CurrentDomain.BaseDirectory;
				while (dir != null && !File.Exists(Path.Combine(dir, "web", "Web.config"))) dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
				return Path.Combine(dir, "web");
			}
		}

		private static PageHost Host
		{
			get
			{
				// the lock keeps two threads from creating two application domains
				lock (typeof(Browser))
				{
					if (host == null)
						host = (PageHost)ApplicationHost.CreateApplicationHost(typeof(PageHost), "/AnalyticalReporting", WebRoot);
					return host;
				}
			}
		}

		/// <summary>The referer of the next request (a page of another site, or null for none): the last page otherwise.</summary>
		public string Referer { set { referer = value; } }

		public Reply Get(string url) { return Send(url, null); }
		public Reply Post(string url, string form) { return Send(url, form); }

		private Reply Send(string url, string form)
		{
			// the virtual directory is removed because Process puts it back in front of the page
			string path = url.StartsWith("/AnalyticalReporting/") ? url.Substring("/AnalyticalReporting/".Length) : url;
			Reply r = Host.Process(path, cookie, form, referer);
			referer = "http://localhost/AnalyticalReporting/" + path;
			string set = r.Header("Set-Cookie");
			// only the first name=value pair is kept, which drops the attributes and any later
			// joined cookie
			if (set != null) cookie = set.Split(';')[0];
			return r;
		}

		/// <summary>Logs on through the host's logon page.</summary>
		public Browser LogOn(string user, string password)
		{
			Reply r = Post("InfoView/logon.aspx", "user=" + user + "&password=" + password + "&return=");
			if (r.Status != 302) throw new InvalidOperationException("logon failed: " + r.Text);
			return this;
		}
	}
}
