// Stand-in for the maker's web-server plug-in: serves a folder over HTTP and has the host fill the tags of its pages.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using FlexInterop;

namespace FlexPlugIn
{
	/// <summary>
	/// Serves the files under a root folder. A tag &lt;!--#echo var="name" --&gt; in a parsed page is
	/// replaced by the ValueOut the host gives to the "shtml" event with the FlexArg "Tag" = name.
	/// A request with the query parameters Name and Value raises "setparam" with them first.
	/// Each request raises "connected" when it comes in and "disconnected" when it is answered.
	/// </summary>
	public class FlexPlugInLewis : FlexPlugInBase
	{
		private static readonly Regex TAG = new Regex("<!--#echo\\s+var=\"([^\"]*)\"\\s*-->");
		/// <summary>The text files, by extension; only these are parsed for tags.</summary>
		private static readonly Dictionary<string, string> TEXT_TYPES = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
		{
			{ ".html", "text/html" }, { ".htm", "text/html" }, { ".shtml", "text/html" }, { ".xml", "text/xml" },
			{ ".xsl", "text/xsl" }, { ".css", "text/css" }, { ".js", "application/javascript" }, { ".txt", "text/plain" }
		};

		private HttpListener m_listener;
		private string m_root;
		private string m_logFile;
		private int m_connections;
		/// <summary>Served files, read once until ResetCache: pages as text (before their tags are filled), other files as bytes.</summary>
		private readonly Dictionary<string, string> m_pages = new Dictionary<string, string>();
		private readonly Dictionary<string, byte[]> m_files = new Dictionary<string, byte[]>();

		public FlexPlugInLewis(IFlexPlugIn iFlexPlugIn, Control parentControl)
			: base(iFlexPlugIn, parentControl)
		{
		}

		/// <summary>True: every text file is parsed for tags; false: only .shtml files.</summary>
		public bool ParseAllFileTypes { get; set; }

		/// <summary>Requests being answered right now.</summary>
		public int NumberOfConnections { get { return m_connections; } }

		/// <summary>Writes a line per request to the file.</summary>
		public void SetLogging(string file)
		{
			m_logFile = file;
		}

		/// <summary>Serves root on the port on every address (the first argument is not used); errors go to the host.</summary>
		public bool Start(int reserved, int port, string root)
		{
			try
			{
				m_root = Path.GetFullPath(root);
				m_listener = new HttpListener();
				m_listener.Prefixes.Add("http://*:" + port + "/");
				m_listener.Start();
				m_listener.BeginGetContext(OnRequest, null);
				return true;
			}
			catch (Exception exc)
			{
				RaiseError(exc.Message, "Can't start the web server on port " + port);
				return false;
			}
		}

		public void Stop()
		{
			if (m_listener != null)
				m_listener.Close();
			m_listener = null;
		}

		/// <summary>Served files are read afresh: the pages, the other files, or both.</summary>
		public void ResetCache(bool b_pages, bool b_files)
		{
			lock (m_pages)
			{
				if (b_pages)
					m_pages.Clear();
				if (b_files)
					m_files.Clear();
			}
		}

		private void OnRequest(IAsyncResult result)
		{
			HttpListener listener = m_listener;
			HttpListenerContext context;
			try
			{
				context = listener.EndGetContext(result);
				listener.BeginGetContext(OnRequest, null);
			}
			catch (Exception)
			{
				// The server was stopped.
				return;
			}
			Interlocked.Increment(ref m_connections);
			RaiseEvent("connected", null, "HTTP connection");
			try
			{
				Serve(context.Request, context.Response);
			}
			catch (Exception exc)
			{
				RaiseError(exc.Message, "HTTP request " + context.Request.RawUrl);
			}
			finally
			{
				context.Response.Close();
				Interlocked.Decrement(ref m_connections);
				RaiseEvent("disconnected", null, "HTTP connection closed");
			}
		}

		private void Serve(HttpListenerRequest request, HttpListenerResponse response)
		{
			if (request.QueryString["Name"] != null && request.QueryString["Value"] != null)
			{
				FlexArgList args = new FlexArgList();
				args.Add("Name", request.QueryString["Name"]);
				args.Add("Value", request.QueryString["Value"]);
				RaiseEvent("setparam", args, "Parameter set by a web page");
			}

			string path = Path.Combine(m_root, Uri.UnescapeDataString(request.Url.AbsolutePath).TrimStart('/'));
			string extension = Path.GetExtension(path);
			if (Directory.Exists(path))
			{
				// A folder shows its index page; the root, which has none, the pages under http/.
				string page = File.Exists(Path.Combine(path, "index.html")) ? "index.html" : "http/index.html";
				response.Redirect(request.Url.AbsolutePath.TrimEnd('/') + "/" + page);
			}
			else if (!File.Exists(path))
			{
				response.StatusCode = 404;
			}
			else
			{
				byte[] body;
				string contentType;
				if (TEXT_TYPES.TryGetValue(extension, out contentType))
				{
					string page = Cached(m_pages, path, File.ReadAllText);
					if (ParseAllFileTypes || extension.Equals(".shtml", StringComparison.OrdinalIgnoreCase))
						page = TAG.Replace(page, FillTag);
					body = Encoding.UTF8.GetBytes(page);
					contentType += "; charset=utf-8";
				}
				else
				{
					body = Cached(m_files, path, File.ReadAllBytes);
					contentType = "application/octet-stream";
				}
				response.ContentType = contentType;
				response.ContentLength64 = body.Length;
				response.OutputStream.Write(body, 0, body.Length);
			}

			if (m_logFile != null)
			{
				lock (this)
					File.AppendAllText(m_logFile, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + request.RemoteEndPoint + " "
						+ request.HttpMethod + " " + request.RawUrl + " " + response.StatusCode + Environment.NewLine);
			}
		}

		private T Cached<T>(Dictionary<string, T> cache, string path, Func<string, T> read)
		{
			lock (m_pages)
			{
				T content;
				if (!cache.TryGetValue(path, out content))
					cache[path] = content = read(path);
				return content;
			}
		}

		private string FillTag(Match tag)
		{
			FlexArgList args = new FlexArgList();
			args.Add("Tag", tag.Groups[1].Value);
			RaiseEvent("shtml", args, "Server-side include");
			return args[0].ValueOut ?? "";
		}
	}
}
