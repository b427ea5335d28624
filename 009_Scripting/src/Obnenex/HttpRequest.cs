using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace Obnenex
{
	/// <summary>
	/// Wraps one request to a device: the URI, credentials, method and optional body are fixed at
	/// construction, and the response is read through one of the ReadResponse overloads.
	/// </summary>
	public class HttpRequest
	{
		/// <summary>
		/// Hostname part of the URI
		/// </summary>
		private string _hostname;
		/// <summary>
		/// HTTP port part of the URI
		/// </summary>
		private int _httpPort;
		/// <summary>
		/// Username part of the URI
		/// </summary>
		private string _username;
		/// <summary>
		/// Password part of the URI
		/// </summary>
		private string _password;
		/// <summary>
		/// Request type: GET, PUT or POST
		/// </summary>
		private Types _type;
		/// <summary>
		/// URL part of the URI
		/// </summary>
		private string _url;
		/// <summary>
		/// Content of HTTP request message
		/// </summary>
		private string _textContent;
		/// <summary>
		/// Binary content of HTTP request message
		/// </summary>
		private char[] _binaryContent;

		/// <summary>
		/// Create a new HTTP request
		/// </summary>
		/// <param name="hostname">Device hostname part of the URI</param>
		/// <param name="httpPort">HTTP port part of the URI</param>
		/// <param name="username">Username part of the URI</param>
		/// <param name="password">Password part of the URI</param>
		/// <param name="type">Request type</param>
		/// <param name="url">URL part of the URI</param>
		/// <param name="textContent">Content of HTTP request message as text</param>
		/// <param name="binaryContent">Content of HTTP request message as binary</param>
		public HttpRequest(string hostname, int httpPort, string username, string password, Types type, string url, string textContent = null, char[] binaryContent = null)
		{
			_hostname = hostname;
			_httpPort = httpPort;
			_username = username;
			_password = password;
			_type = type;
			_url = url;
			_textContent = textContent;
			_binaryContent = binaryContent;
		}

		/// <summary>
		/// Request types
		/// </summary>
		public enum Types
		{
			/// <summary>
			/// For retrieving data
			/// </summary>
			GET,
			/// <summary>
			/// For adding data
			/// </summary>
			PUT,
			/// <summary>
			/// For modifying data
			/// </summary>
			POST
		}

		/// <summary>
		/// Execute the request without processing the response
		/// </summary>
		/// <param name="catchedException">Catched exception. Will be null when no exception occures</param>
		/// <returns>Response</returns>
		public WebResponse GetResponse(out Exception catchedException)
		{
			catchedException = null;
			HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(String.Format("http://{0}:{1}{2}", _hostname, _httpPort, _url));
			// The enum member names are used verbatim as HTTP verbs, so renaming a member changes
			// the method sent.
			webRequest.Method = _type.ToString();
			// Text content takes precedence: when both bodies are set, only the text is sent.
			try
			{
				if (_textContent != null)
				{
					StreamWriter streamWriter = new StreamWriter(webRequest.GetRequestStream());
					// WriteLine adds a line terminator after the text, so the body is one newline
					// longer than the given content.
					streamWriter.WriteLine(_textContent);
					streamWriter.Close();
				}
				else if (_binaryContent != null)
				{
					StreamWriter streamWriter = new StreamWriter(webRequest.GetRequestStream());
					streamWriter.Write(_binaryContent);
					streamWriter.Close();
				}
			}
			catch (Exception exception)
			{
				// The host can't be reached to take the body: reported as for GetResponse.
				catchedException = exception;
				return null;
			}
			// Credentials are attached only for a non-empty user name; a password given without a
			// user name is ignored.
			if (!String.IsNullOrEmpty(_username))
			{
				// PreAuthenticate lets the credentials go out on later requests to the same URI
				// without first waiting for a challenge.
				webRequest.PreAuthenticate = true;
				NetworkCredential networkCredential = new NetworkCredential(_username, _password);
				webRequest.Credentials = networkCredential;
			}
			// Stays null when the request throws, and the ReadResponse overloads treat null as a
			// failure.
			WebResponse webData = null;
			try
			{
				// A non-success HTTP status also throws here, so such replies come back as null
				// plus an exception rather than as a response.
				webData = webRequest.GetResponse();
			}
			catch (Exception exception)
			{
				catchedException = exception;
			}
			return webData;
		}

		/// <summary>
		/// Read the response using a string buffer
		/// </summary>
		/// <param name="webResponse">The response</param>
		/// <param name="response">HTTP response result as a single-line string</param>
		/// <returns>True when the request succeeded</returns>
		public bool ReadResponse(WebResponse webResponse, out string response)
		{
			response = null;
			if (webResponse == null)
			{
				return false;
			}
			StringBuilder stringBuffer = new StringBuilder();
			// Every line is read and then rejoined with AppendLine, so the original line endings
			// become Environment.NewLine and the text always ends with one.
			StreamReader httpStreamReader = new StreamReader(webResponse.GetResponseStream());
			while (!httpStreamReader.EndOfStream)
			{
				String line = httpStreamReader.ReadLine();
				stringBuffer.AppendLine(line);
			}
			httpStreamReader.Close();
			// The response is closed only after the full body has been read; closing first would
			// cut off the stream.
			CloseResponse(webResponse);
			response = stringBuffer.ToString();
			return true;
		}

		/// <summary>
		/// Read the response using a string list
		/// </summary>
		/// <param name="webResponse">The response</param>
		/// <param name="response">HTTP response result as a list of multi-line strings</param>
		/// <returns>True when the request succeeded</returns>
		public bool ReadResponse(WebResponse webResponse, out List<string> response)
		{
			response = null;
			if (webResponse == null)
			{
				return false;
			}
			// An empty body gives an empty list, not null, so the result is true with no lines.
			response = new List<string>();
			StreamReader httpStreamReader = new StreamReader(webResponse.GetResponseStream());
			while (!httpStreamReader.EndOfStream)
			{
				String line = httpStreamReader.ReadLine();
				response.Add(line);
			}
			httpStreamReader.Close();
			CloseResponse(webResponse);
			return true;
		}

		/// <summary>
		/// Read the response using an XML document
		/// </summary>
		/// <param name="webResponse">The response</param>
		/// <param name="response">HTTP response as an XML document</param>
		/// <returns>True when the request succeeded</returns>
		public bool ReadResponse(WebResponse webResponse, out MyXml response)
		{
			response = null;
			if (webResponse == null)
			{
				return false;
			}
			StringBuilder stringBuffer = new StringBuilder();
			StreamReader httpStreamReader = new StreamReader(webResponse.GetResponseStream());
			while (!httpStreamReader.EndOfStream)
			{
				String line = httpStreamReader.ReadLine();
				stringBuffer.AppendLine(line);
			}
			httpStreamReader.Close();
			CloseResponse(webResponse);
			// Only when the text parses is the XML kept; a parse failure returns null and false
			// even though the request itself succeeded.
			response = new MyXml(null);
			if (!response.ReadText(stringBuffer.ToString()))
			{
				response = null;
				return false;
			}
			return true;
		}

		/// <summary>
		/// Read the response as a "plain" response (close only)
		/// </summary>
		/// <param name="webResponse">The response</param>
		/// <returns>True when the request succeeded</returns>
		public bool ReadResponse(WebResponse webResponse)
		{
			// Used when the caller needs only success or failure; the body is discarded unread.
			if (webResponse == null)
			{
				return false;
			}
			CloseResponse(webResponse);
			return true;
		}

		/// <summary>
		/// Close the web response
		/// </summary>
		/// <param name="webResponse">The web response to close</param>
		private void CloseResponse(WebResponse webResponse)
		{
			webResponse.Close();
			webResponse.Dispose();
		}
	}
}
