using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Obnenex;

namespace GARTETRO
{
	/// <summary>
	/// Receiver of the event stream of an SPI device: one long HTTP GET whose reply is a
	/// multipart stream of text/xml &lt;UnitEvents&gt; documents. A background thread reads the
	/// reply line by line and keeps every line, boundaries and part headers included; the
	/// caller (FormEvents) collects them with GetMessages and parses the parts itself.
	/// The stream is read once: when the device closes it or the connection fails, the thread
	/// ends, and the caller starts a new SpiEvents (FormEvents does so on its heartbeat timeout).
	/// </summary>
	public class SpiEvents : IDisposable
	{
		/// <summary>
		/// Request of the event stream, beside the other SPI CGIs under /api.
		/// </summary>
		public const string EventsUri = "/api/events.cgi";
		/// <summary>
		/// Time allowed for the connection and the reply headers; once the stream runs, a read
		/// waits until Stop.
		/// </summary>
		public static int ConnectTimeoutMilliseconds = 10000;
		/// <summary>
		/// Time Stop waits for the reader thread to end.
		/// </summary>
		public static int StopTimeoutMilliseconds = 5000;
		/// <summary>
		/// Debug
		/// </summary>
		public static bool Debug = false;

		private Device _device;
		private Thread _thread = null;
		private object _lock = new object();
		private List<string> _messages = new List<string>();
		private HttpWebRequest _webRequest = null;
		private HttpWebResponse _webResponse = null;
		private bool _stopping = false;
		private bool _disposed = false;

		/// <summary>
		/// Nothing is sent before Start.
		/// </summary>
		public SpiEvents(Device device)
		{
			_device = device;
		}

		/// <summary>
		/// The device
		/// </summary>
		public Device Device
		{
			get { return _device; }
		}

		/// <summary>
		/// Starts the reader thread. False when it already runs or after Dispose.
		/// </summary>
		public bool Start()
		{
			lock (_lock)
			{
				if (_disposed || (_thread != null && _thread.IsAlive))
				{
					return false;
				}
				_stopping = false;
				_thread = new Thread(Run);
				_thread.Name = "SpiEvents( " + _device.GetNameAndIPAddress() + " )";
				_thread.IsBackground = true;
				_thread.Start();
			}
			return true;
		}

		/// <summary>
		/// Cancels the request and waits for the reader thread to end. Lines received before
		/// are kept for GetMessages.
		/// </summary>
		public void Stop()
		{
			Thread thread;
			lock (_lock)
			{
				_stopping = true;
				thread = _thread;
				_thread = null;
			}
			Cancel();
			if (thread != null && thread != Thread.CurrentThread)
			{
				if (!thread.Join(StopTimeoutMilliseconds))
				{
					SystemLog.Warning(this + ".Stop: reader thread did not end");
				}
			}
		}

		/// <summary>
		/// True while the reader thread runs.
		/// </summary>
		public bool IsRunning()
		{
			Thread thread = _thread;
			return thread != null && thread.IsAlive;
		}

		/// <summary>
		/// The lines received since the last call, in order (an empty list when none came).
		/// </summary>
		public List<string> GetMessages()
		{
			lock (_lock)
			{
				List<string> messages = _messages;
				_messages = new List<string>();
				return messages;
			}
		}

		/// <summary>
		/// Dispose
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Dispose
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!_disposed)
			{
				if (disposing)
				{
					Stop();
				}
				_disposed = true;
			}
		}

		public override string ToString()
		{
			return "SpiEvents( " + (_device != null ? _device.GetNameAndIPAddress() : "") + " )";
		}

		/// <summary>
		/// Aborts the request in progress and closes its reply, which ends a read that waits.
		/// </summary>
		private void Cancel()
		{
			HttpWebRequest webRequest;
			HttpWebResponse webResponse;
			lock (_lock)
			{
				webRequest = _webRequest;
				webResponse = _webResponse;
			}
			if (webRequest != null)
			{
				try { webRequest.Abort(); }
				catch (Exception) { }
			}
			if (webResponse != null)
			{
				try { webResponse.Close(); }
				catch (Exception) { }
			}
		}

		/// <summary>
		/// Reader thread: sends the GET with the device's login and stores each reply line.
		/// </summary>
		private void Run()
		{
			// The client gives the absolute URI and the login the drivers use for this device.
			Http.Client client = new Http.Client(_device.Hostname, _device.Port, _device.Username, _device.Password);
			string uri = client.GetAbsoluteUri(EventsUri);
			try
			{
				HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(uri);
				webRequest.Method = "GET";
				webRequest.KeepAlive = false;
				webRequest.Proxy = null;
				webRequest.Timeout = ConnectTimeoutMilliseconds;
				webRequest.ReadWriteTimeout = Timeout.Infinite;
				if (!string.IsNullOrEmpty(client.Username))
				{
					// Basic or Digest, as the device asks in its challenge.
					webRequest.Credentials = new NetworkCredential(client.Username, client.Password ?? "");
				}
				lock (_lock)
				{
					if (_stopping)
					{
						return;
					}
					_webRequest = webRequest;
				}
				if (Debug) SystemLog.Debug(this + ": GET " + uri);
				HttpWebResponse webResponse = (HttpWebResponse)webRequest.GetResponse();
				lock (_lock)
				{
					_webResponse = webResponse;
					if (_stopping)
					{
						webResponse.Close();
						return;
					}
				}
				if (Debug) SystemLog.Debug(this + ": " + (int)webResponse.StatusCode + " " + webResponse.ContentType);
				using (webResponse)
				using (StreamReader reader = new StreamReader(webResponse.GetResponseStream(), Encoding.UTF8))
				{
					string line;
					while ((line = reader.ReadLine()) != null)
					{
						lock (_lock)
						{
							if (_stopping)
							{
								break;
							}
							_messages.Add(line);
						}
					}
				}
				if (Debug) SystemLog.Debug(this + ": stream ended");
			}
			catch (Exception x)
			{
				WebException webException = x as WebException;
				if (webException != null && webException.Response != null)
				{
					try { webException.Response.Close(); }
					catch (Exception) { }
				}
				// A failure caused by Stop is expected and not logged.
				if (!_stopping)
				{
					SystemLog.Warning(this + ": GET " + uri + " failed: " + x.Message);
				}
			}
			finally
			{
				lock (_lock)
				{
					_webRequest = null;
					_webResponse = null;
				}
			}
		}
	}
}
