using System;
using System.Net;
using System.Text;

namespace Obnenex
{
	public partial class Http
	{
		/// <summary>
		/// Client of one HTTP server (a device): host, port and login are fixed at construction;
		/// the request settings (KeepAlive, ContentType, ...) apply to every later request.
		/// Relative URIs ("/ISAPI/System/deviceInfo") are sent to http://hostname:port.
		/// </summary>
		public class Client : Http
		{
			private string _hostname;
			private int _httpPort;
			private string _username;
			private string _password;
			/// <summary>
			/// Path and query of the URL given to the URL constructor, used by Get(out Exception).
			/// </summary>
			private string _pathAndQuery = "/";

			#region Constructors
			public Client(string hostname, int httpPort, string username, string password)
			{
				_hostname = hostname;
				_httpPort = httpPort;
				_username = username;
				_password = password;
			}

			/// <summary>
			/// Client of the server named in an absolute URL; Get(out Exception) reads that URL.
			/// </summary>
			public Client(string url)
			{
				Uri uri = new Uri(url);
				_hostname = uri.Host;
				_httpPort = uri.Port;
				_pathAndQuery = uri.PathAndQuery;
				if (!string.IsNullOrEmpty(uri.UserInfo))
				{
					string[] userInfo = uri.UserInfo.Split(new char[] { ':' }, 2);
					_username = Uri.UnescapeDataString(userInfo[0]);
					_password = userInfo.Length > 1 ? Uri.UnescapeDataString(userInfo[1]) : null;
				}
			}
			#endregion Constructors

			#region Properties
			public string Hostname { get { return _hostname; } }
			public int HttpPort { get { return _httpPort; } }
			public string Username { get { return _username; } }
			public string Password { get { return _password; } }

			/// <summary>
			/// Failed requests are written to the system log as warnings; probes that expect to
			/// fail turn this off.
			/// </summary>
			public bool SystemLogEnabled = true;
			/// <summary>
			/// Keep the connection open after a request (off: "Connection: close").
			/// </summary>
			public bool KeepAlive = false;
			/// <summary>
			/// Content type of request bodies; null: the type of the content (text, binary).
			/// A multipart body always goes with its own type (it carries the boundary).
			/// </summary>
			public string ContentType = null;
			/// <summary>
			/// Length sent for request bodies; negative: the length of the content.
			/// </summary>
			public long ContentLength = -1;
			/// <summary>
			/// Buffer request bodies, so that they can be sent again after an authentication
			/// challenge or a redirect.
			/// </summary>
			public bool AllowWriteStreamBuffering = true;
			public int MaximumAutomaticRedirections = 50;
			public bool AllowAutoRedirect = true;

			/// <summary>
			/// Scheme, host and port that relative URIs are appended to.
			/// </summary>
			public string BaseUri
			{
				get
				{
					string host = _hostname ?? "";
					if (host.Contains(":") && !host.StartsWith("["))
					{
						// IPv6 literal
						host = "[" + host + "]";
					}
					return string.Format("http://{0}:{1}", host, _httpPort);
				}
			}
			#endregion Properties

			#region Content
			/// <summary>
			/// Body of a request.
			/// </summary>
			public abstract class Content
			{
				/// <summary>
				/// Content type sent when the client sets none.
				/// </summary>
				public abstract string ContentType { get; }
				public abstract byte[] GetBytes();
			}

			/// <summary>
			/// Text body, sent UTF-8 encoded.
			/// </summary>
			public class TextContent : Content
			{
				private string _text;

				public TextContent(string text)
				{
					_text = text;
				}
				public string Text { get { return _text; } }
				public override string ContentType { get { return "text/plain; charset=utf-8"; } }
				public override byte[] GetBytes() { return Encoding.UTF8.GetBytes(_text ?? ""); }
				public override string ToString() { return _text; }
			}

			/// <summary>
			/// Binary body, sent as given.
			/// </summary>
			public class BinaryContent : Content
			{
				private byte[] _data;

				public BinaryContent(byte[] data)
				{
					_data = data;
				}
				public byte[] Data { get { return _data; } }
				public override string ContentType { get { return "application/octet-stream"; } }
				public override byte[] GetBytes() { return _data ?? new byte[0]; }
				public override string ToString() { return string.Format("BinaryContent( {0} bytes )", _data != null ? _data.Length : 0); }
			}
			#endregion Content

			#region Requests
			/// <summary>
			/// Prepares a request; nothing is sent until Request.GetResponse.
			/// </summary>
			/// <param name="timeoutMilliseconds">int.MinValue: the default timeout</param>
			/// <param name="progress">called with the upload progress of the body (percent)</param>
			public Request NewRequest(Methods method, string uri, Content content = null, int timeoutMilliseconds = DefaultTimeout, ProgressDelegate progress = null)
			{
				return new Request(this, method, uri, content, timeoutMilliseconds, progress);
			}

			/// <summary>
			/// Absolute URI of a request: relative URIs are appended to BaseUri.
			/// </summary>
			public string GetAbsoluteUri(string uri)
			{
				Uri absoluteUri;
				if (uri != null && Uri.TryCreate(uri, UriKind.Absolute, out absoluteUri) && (absoluteUri.Scheme == Uri.UriSchemeHttp || absoluteUri.Scheme == Uri.UriSchemeHttps))
				{
					return uri;
				}
				if (string.IsNullOrEmpty(uri))
				{
					return BaseUri + "/";
				}
				return BaseUri + (uri.StartsWith("/") ? uri : "/" + uri);
			}

			/// <summary>
			/// Builds the web request of one attempt with the client's settings and login.
			/// </summary>
			internal HttpWebRequest CreateWebRequest(Methods method, string uri, int timeoutMilliseconds)
			{
				string absoluteUri = GetAbsoluteUri(uri);
				HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(absoluteUri);
				webRequest.Method = GetMethodString(method);
				webRequest.KeepAlive = KeepAlive;
				webRequest.AllowWriteStreamBuffering = AllowWriteStreamBuffering;
				webRequest.AllowAutoRedirect = AllowAutoRedirect;
				if (AllowAutoRedirect && MaximumAutomaticRedirections > 0)
				{
					webRequest.MaximumAutomaticRedirections = MaximumAutomaticRedirections;
				}
				// Devices are reached directly, not through a proxy of the environment.
				webRequest.Proxy = null;
				// Devices do not answer "Expect: 100-continue"; the body goes out at once.
				webRequest.ServicePoint.Expect100Continue = false;
				if (timeoutMilliseconds != DefaultTimeout)
				{
					webRequest.Timeout = timeoutMilliseconds;
					webRequest.ReadWriteTimeout = timeoutMilliseconds;
				}
				if (!string.IsNullOrEmpty(_username))
				{
					// The device chooses the scheme in its challenge: Basic or Digest. No
					// pre-authentication: a Basic header sent ahead would keep the Digest answer from
					// being tried.
					NetworkCredential credential = new NetworkCredential(_username, _password ?? "");
					Uri prefix = new Uri(webRequest.RequestUri.GetLeftPart(UriPartial.Authority));
					CredentialCache credentials = new CredentialCache();
					credentials.Add(prefix, "Basic", credential);
					credentials.Add(prefix, "Digest", credential);
					webRequest.Credentials = credentials;
				}
				return webRequest;
			}

			private Response Send(Methods method, string uri, Content content, out Exception catchedException, int timeoutMilliseconds, ProgressDelegate progress)
			{
				return NewRequest(method, uri, content, timeoutMilliseconds, progress).GetResponse(out catchedException);
			}

			private static Content ToContent(string content) { return content != null ? new TextContent(content) : null; }
			private static Content ToContent(byte[] content) { return content != null ? new BinaryContent(content) : null; }
			#endregion Requests

			#region GET
			/// <summary>
			/// GET of the URL given to the URL constructor.
			/// </summary>
			public Response Get(out Exception catchedException, int timeoutMilliseconds = DefaultTimeout)
			{
				return Send(Methods.GET, _pathAndQuery, null, out catchedException, timeoutMilliseconds, null);
			}
			public Response Get(string uri, int timeoutMilliseconds = DefaultTimeout)
			{
				Exception catchedException;
				return Send(Methods.GET, uri, null, out catchedException, timeoutMilliseconds, null);
			}
			public Response Get(string uri, out Exception catchedException, int timeoutMilliseconds = DefaultTimeout)
			{
				return Send(Methods.GET, uri, null, out catchedException, timeoutMilliseconds, null);
			}
			#endregion GET

			#region PUT
			public Response Put(string uri, int timeoutMilliseconds = DefaultTimeout)
			{
				Exception catchedException;
				return Send(Methods.PUT, uri, null, out catchedException, timeoutMilliseconds, null);
			}
			public Response Put(string uri, out Exception catchedException, int timeoutMilliseconds = DefaultTimeout)
			{
				return Send(Methods.PUT, uri, null, out catchedException, timeoutMilliseconds, null);
			}
			public Response Put(string uri, string content, int timeoutMilliseconds = DefaultTimeout, ProgressDelegate progress = null)
			{
				Exception catchedException;
				return Send(Methods.PUT, uri, ToContent(content), out catchedException, timeoutMilliseconds, progress);
			}
			public Response Put(string uri, string content, out Exception catchedException, int timeoutMilliseconds = DefaultTimeout, ProgressDelegate progress = null)
			{
				return Send(Methods.PUT, uri, ToContent(content), out catchedException, timeoutMilliseconds, progress);
			}
			public Response Put(string uri, byte[] content, int timeoutMilliseconds = DefaultTimeout, ProgressDelegate progress = null)
			{
				Exception catchedException;
				return Send(Methods.PUT, uri, ToContent(content), out catchedException, timeoutMilliseconds, progress);
			}
			public Response Put(string uri, byte[] content, out Exception catchedException, int timeoutMilliseconds = DefaultTimeout, ProgressDelegate progress = null)
			{
				return Send(Methods.PUT, uri, ToContent(content), out catchedException, timeoutMilliseconds, progress);
			}
			public Response Put(string uri, Content content, int timeoutMilliseconds = DefaultTimeout, ProgressDelegate progress = null)
			{
				Exception catchedException;
				return Send(Methods.PUT, uri, content, out catchedException, timeoutMilliseconds, progress);
			}
			public Response Put(string uri, Content content, out Exception catchedException, int timeoutMilliseconds = DefaultTimeout, ProgressDelegate progress = null)
			{
				return Send(Methods.PUT, uri, content, out catchedException, timeoutMilliseconds, progress);
			}
			#endregion PUT

			#region POST
			public Response Post(string uri, int timeoutMilliseconds = DefaultTimeout)
			{
				Exception catchedException;
				return Send(Methods.POST, uri, null, out catchedException, timeoutMilliseconds, null);
			}
			public Response Post(string uri, out Exception catchedException, int timeoutMilliseconds = DefaultTimeout)
			{
				return Send(Methods.POST, uri, null, out catchedException, timeoutMilliseconds, null);
			}
			public Response Post(string uri, string content, int timeoutMilliseconds = DefaultTimeout, ProgressDelegate progress = null)
			{
				Exception catchedException;
				return Send(Methods.POST, uri, ToContent(content), out catchedException, timeoutMilliseconds, progress);
			}
			public Response Post(string uri, string content, out Exception catchedException, int timeoutMilliseconds = DefaultTimeout, ProgressDelegate progress = null)
			{
				return Send(Methods.POST, uri, ToContent(content), out catchedException, timeoutMilliseconds, progress);
			}
			public Response Post(string uri, byte[] content, int timeoutMilliseconds = DefaultTimeout, ProgressDelegate progress = null)
			{
				Exception catchedException;
				return Send(Methods.POST, uri, ToContent(content), out catchedException, timeoutMilliseconds, progress);
			}
			public Response Post(string uri, byte[] content, out Exception catchedException, int timeoutMilliseconds = DefaultTimeout, ProgressDelegate progress = null)
			{
				return Send(Methods.POST, uri, ToContent(content), out catchedException, timeoutMilliseconds, progress);
			}
			public Response Post(string uri, Content content, int timeoutMilliseconds = DefaultTimeout, ProgressDelegate progress = null)
			{
				Exception catchedException;
				return Send(Methods.POST, uri, content, out catchedException, timeoutMilliseconds, progress);
			}
			public Response Post(string uri, Content content, out Exception catchedException, int timeoutMilliseconds = DefaultTimeout, ProgressDelegate progress = null)
			{
				return Send(Methods.POST, uri, content, out catchedException, timeoutMilliseconds, progress);
			}
			#endregion POST

			#region DELETE
			public Response Delete(string uri, int timeoutMilliseconds = DefaultTimeout)
			{
				Exception catchedException;
				return Send(Methods.DELETE, uri, null, out catchedException, timeoutMilliseconds, null);
			}
			public Response Delete(string uri, out Exception catchedException, int timeoutMilliseconds = DefaultTimeout)
			{
				return Send(Methods.DELETE, uri, null, out catchedException, timeoutMilliseconds, null);
			}
			#endregion DELETE

			public override string ToString()
			{
				return string.Format("Http.Client( {0}:{1} )", _hostname, _httpPort);
			}
		}
	}
}
