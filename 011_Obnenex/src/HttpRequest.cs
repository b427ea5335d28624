using System;
using System.IO;
using System.Net;

namespace Obnenex
{
	public partial class Http
	{
		/// <summary>
		/// One prepared request of a client. GetResponse sends it (each call sends it anew) and
		/// reads the whole reply; Abort, from any thread, cancels a request in progress.
		/// </summary>
		public class Request
		{
			/// <summary>
			/// The body is written in blocks of 64 KiB so progress can be reported between them.
			/// For example, a 200 KiB body is written as 64, 64, 64 and 8 KiB.
			/// </summary>
			private const int WriteBlockSize = 64 * 1024;

			private Client _client;
			private Methods _method;
			private string _uri;
			private Client.Content _content;
			private int _timeoutMilliseconds;
			private ProgressDelegate _progress;

			/// <summary>
			/// Guards _webRequest and _aborted, which GetResponse and Abort share across threads.
			/// </summary>
			private object _lock = new object();
			private HttpWebRequest _webRequest = null;
			private bool _aborted = false;

			internal Request(Client client, Methods method, string uri, Client.Content content, int timeoutMilliseconds, ProgressDelegate progress)
			{
				_client = client;
				_method = method;
				_uri = uri;
				_content = content;
				_timeoutMilliseconds = timeoutMilliseconds;
				_progress = progress;
			}

			public Client Client { get { return _client; } }
			public Methods Method { get { return _method; } }
			public string Uri { get { return _uri; } }
			public Client.Content Content { get { return _content; } }

			/// <summary>
			/// Sends the request and reads the reply. Never throws: a refused connection, a
			/// timeout, an abort or an HTTP error status (4xx, 5xx) give null and the exception
			/// (a WebException, whose Response is already closed).
			/// </summary>
			public Response GetResponse(out Exception catchedException)
			{
				catchedException = null;
				Response response = null;
				string methodString = GetMethodString(_method);
				try
				{
					HttpWebRequest webRequest = _client.CreateWebRequest(_method, _uri, _timeoutMilliseconds);
					// The flag is tested and the request published under one lock. An Abort either
					// finds the request and aborts it, or has already set the flag and the request
					// is never sent.
					lock (_lock)
					{
						if (_aborted)
						{
							// Thrown into the catch below, so an abort before sending is returned
							// like any other failure.
							throw new WebException("The request was aborted", WebExceptionStatus.RequestCanceled);
						}
						_webRequest = webRequest;
					}
					if (Debug) SystemLog.Debug(string.Format("{0}: {1} {2}{3}", _client, methodString, webRequest.RequestUri, _content != null ? " " + _content.ToString() : ""));

					if (_content != null)
					{
						WriteContent(webRequest);
					}
					else if (_method == Methods.PUT || _method == Methods.POST)
					{
						// A PUT or POST without content gets an explicit length of zero for its
						// empty body.
						webRequest.ContentLength = 0;
					}

					using (HttpWebResponse webResponse = (HttpWebResponse)webRequest.GetResponse())
					{
						byte[] data;
						using (Stream stream = webResponse.GetResponseStream())
						{
							data = ReadAll(stream);
						}
						response = new Response((int)webResponse.StatusCode, webResponse.StatusDescription, webResponse.ContentType, data);
					}
					if (Debug) SystemLog.Debug(string.Format("{0}: {1} {2}: {3}", _client, methodString, _uri, response));
				}
				catch (Exception exception)
				{
					WebException webException = exception as WebException;
					// Closing the reply of an HTTP error releases its stream. A failing Close is
					// ignored so that the first exception is the one returned.
					if (webException != null && webException.Response != null)
					{
						try { webException.Response.Close(); }
						catch { }
					}
					catchedException = exception;
					response = null;
					if (_client.SystemLogEnabled || Debug)
					{
						SystemLog.Warning(string.Format("{0}: {1} {2} failed: {3}", _client, methodString, _uri, exception.Message));
					}
				}
				finally
				{
					// Cleared in every outcome so that a later Abort does not touch a finished
					// request. _aborted is never reset, so after an Abort every later GetResponse
					// fails at once.
					lock (_lock)
					{
						_webRequest = null;
					}
				}
				return response;
			}

			/// <summary>
			/// Cancels the request in progress (its GetResponse then returns null and a
			/// WebException) or, before GetResponse, the coming one.
			/// </summary>
			public void Abort()
			{
				HttpWebRequest webRequest;
				lock (_lock)
				{
					_aborted = true;
					webRequest = _webRequest;
				}
				// Null means no request is in flight; the flag alone then stops the next one.
				if (webRequest != null)
				{
					webRequest.Abort();
				}
			}

			private void WriteContent(HttpWebRequest webRequest)
			{
				byte[] body = _content.GetBytes();
				// A MultiPart body always keeps its own content type. Other content uses the
				// client's content type when one is set.
				bool ownContentType = _content is MultiPart || string.IsNullOrEmpty(_client.ContentType);
				webRequest.ContentType = ownContentType ? _content.ContentType : _client.ContentType;
				// A client ContentLength of zero or more overrides the body length; a negative one
				// means the body length.
				webRequest.ContentLength = _client.ContentLength >= 0 ? _client.ContentLength : body.Length;

				int lastProgress = -1;
				// With an empty body the total is 0, so this reports 100 at once. Later reports of
				// the same value are dropped.
				ReportProgress(0, body.Length, ref lastProgress);
				using (Stream stream = webRequest.GetRequestStream())
				{
					int offset = 0;
					while (offset < body.Length)
					{
						int count = Math.Min(WriteBlockSize, body.Length - offset);
						stream.Write(body, offset, count);
						offset += count;
						ReportProgress(offset, body.Length, ref lastProgress);
					}
				}
				ReportProgress(body.Length, body.Length, ref lastProgress);
			}

			private void ReportProgress(long done, long total, ref int lastProgress)
			{
				if (_progress == null)
				{
					return;
				}
				// Computed in long so that done * 100 cannot overflow. For example, 150000 of
				// 200000 gives 75. Truncation means 100 only appears once everything is written.
				int progress = total > 0 ? (int)(done * 100 / total) : 100;
				// Only changes are passed on, so the delegate gets at most 101 calls per body.
				if (progress != lastProgress)
				{
					lastProgress = progress;
					_progress(progress);
				}
			}

			private static byte[] ReadAll(Stream stream)
			{
				using (MemoryStream memoryStream = new MemoryStream())
				{
					// The whole body is held in memory until the reply ends.
					stream.CopyTo(memoryStream);
					return memoryStream.ToArray();
				}
			}

			public override string ToString()
			{
				return string.Format("Http.Request( {0} {1} )", GetMethodString(_method), _uri);
			}
		}
	}
}
