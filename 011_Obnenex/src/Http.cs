using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace Obnenex
{
	/// <summary>
	/// HTTP client of the device drivers, built on HttpWebRequest. Http holds the nested types
	/// (Methods, Client, Request, Response, the multipart parts); Client derives from Http so that
	/// the same types are also reached as Http.Client.Response and the like.
	/// A failed request (refused connection, timeout, HTTP error status) never throws: it gives a
	/// null Response and the caught exception.
	/// </summary>
	public partial class Http
	{
		/// <summary>
		/// Writes every request and its outcome to the system log.
		/// </summary>
		public static bool Debug = false;

		/// <summary>
		/// A timeout of this value means the default timeout of the web request.
		/// </summary>
		public const int DefaultTimeout = int.MinValue;

		protected Http()
		{
		}

		/// <summary>
		/// Request methods; both spellings stand for the same verb.
		/// </summary>
		public enum Methods
		{
			GET,
			PUT,
			POST,
			DELETE,
			Get = GET,
			Put = PUT,
			Post = POST,
			Delete = DELETE
		}

		/// <summary>
		/// HTTP verb of a method.
		/// </summary>
		public static string GetMethodString(Methods method)
		{
			switch (method)
			{
				case Methods.GET: return "GET";
				case Methods.PUT: return "PUT";
				case Methods.POST: return "POST";
				case Methods.DELETE: return "DELETE";
				default: return method.ToString().ToUpperInvariant();
			}
		}

		/// <summary>
		/// Upload progress in percent (0 to 100) of a request body.
		/// </summary>
		public delegate void ProgressDelegate(int progress);
	}
}
