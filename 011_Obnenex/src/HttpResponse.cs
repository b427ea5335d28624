using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Obnenex
{
	public partial class Http
	{
		/// <summary>
		/// Successful reply of a request, read in full: status, content type and body. The body
		/// reads as text, lines, bytes or XML; after Dispose these give null.
		/// </summary>
		public class Response : IDisposable
		{
			private int _statusCode;
			private string _statusDescription;
			private string _contentType;
			private byte[] _data;

			public Response(int statusCode, string statusDescription, string contentType, byte[] data)
			{
				_statusCode = statusCode;
				_statusDescription = statusDescription;
				_contentType = contentType;
				_data = data ?? new byte[0];
			}

			public void Dispose()
			{
				_data = null;
			}

			public int StatusCode { get { return _statusCode; } }
			public string StatusDescription { get { return _statusDescription; } }
			public string ContentType { get { return _contentType; } }

			/// <summary>
			/// Body as sent.
			/// </summary>
			public byte[] AsBytes()
			{
				return _data;
			}

			/// <summary>
			/// Body as text, decoded with the charset of the content type (UTF-8 when none); a
			/// byte order mark is dropped.
			/// </summary>
			public string AsString()
			{
				if (_data == null)
				{
					return null;
				}
				using (StreamReader reader = new StreamReader(new MemoryStream(_data), GetEncoding(), true))
				{
					return reader.ReadToEnd();
				}
			}

			/// <summary>
			/// Body as text lines, without their line ends (\r\n, \n or \r).
			/// </summary>
			public List<string> AsStringList()
			{
				string text = AsString();
				if (text == null)
				{
					return null;
				}
				List<string> lines = new List<string>();
				using (StringReader reader = new StringReader(text))
				{
					string line;
					while ((line = reader.ReadLine()) != null)
					{
						lines.Add(line);
					}
				}
				return lines;
			}

			/// <summary>
			/// Body as an XML document; null when it is not XML.
			/// </summary>
			public MyXml AsXml()
			{
				string text = AsString();
				if (text == null)
				{
					return null;
				}
				MyXml xml = new MyXml();
				if (!xml.ReadText(text))
				{
					return null;
				}
				return xml;
			}

			private Encoding GetEncoding()
			{
				if (!string.IsNullOrEmpty(_contentType))
				{
					foreach (string parameter in _contentType.Split(';'))
					{
						string[] nameValue = parameter.Split(new char[] { '=' }, 2);
						if (nameValue.Length == 2 && nameValue[0].Trim().Equals("charset", StringComparison.OrdinalIgnoreCase))
						{
							try
							{
								return Encoding.GetEncoding(nameValue[1].Trim().Trim('"'));
							}
							catch (ArgumentException)
							{
							}
						}
					}
				}
				return new UTF8Encoding(false);
			}

			public override string ToString()
			{
				return string.Format("Http.Response( {0} {1}, {2}, {3} bytes )", _statusCode, _statusDescription, _contentType, _data != null ? _data.Length : 0);
			}
		}
	}
}
