using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Obnenex
{
	public partial class Http
	{
		/// <summary>
		/// One field of a multipart/form-data body: a form field name, an optional file name and
		/// the data.
		/// </summary>
		public abstract class Part
		{
			private string _name;
			private string _filename;

			protected Part(string name, string filename)
			{
				_name = name;
				_filename = filename;
			}

			public string Name { get { return _name; } }
			/// <summary>
			/// File name sent with the field; null: a plain form field.
			/// </summary>
			public string Filename { get { return _filename; } }
			public abstract string ContentType { get; }
			public abstract byte[] GetBytes();
		}

		/// <summary>
		/// Text field (UTF-8).
		/// </summary>
		public class TextPart : Part
		{
			private string _text;

			public TextPart(string name, string filename, string text)
				: base(name, filename)
			{
				_text = text;
			}
			public string Text { get { return _text; } }
			public override string ContentType { get { return "text/plain; charset=utf-8"; } }
			public override byte[] GetBytes() { return Encoding.UTF8.GetBytes(_text ?? ""); }
		}

		/// <summary>
		/// Binary field, typically a file.
		/// </summary>
		public class BinaryPart : Part
		{
			private byte[] _data;

			public BinaryPart(string name, string filename, byte[] data)
				: base(name, filename)
			{
				_data = data;
			}
			public byte[] Data { get { return _data; } }
			public override string ContentType { get { return "application/octet-stream"; } }
			public override byte[] GetBytes() { return _data ?? new byte[0]; }
		}

		/// <summary>
		/// multipart/form-data request body made of parts, as a browser posts a form with file
		/// fields.
		/// </summary>
		public class MultiPart : Client.Content
		{
			private List<Part> _parts;
			private string _boundary;

			public MultiPart(List<Part> parts)
			{
				_parts = parts ?? new List<Part>();
				_boundary = "----------" + Guid.NewGuid().ToString("N");
			}

			public List<Part> Parts { get { return _parts; } }
			public string Boundary { get { return _boundary; } }
			public override string ContentType { get { return "multipart/form-data; boundary=" + _boundary; } }

			public override byte[] GetBytes()
			{
				using (MemoryStream stream = new MemoryStream())
				{
					foreach (Part part in _parts)
					{
						StringBuilder header = new StringBuilder();
						header.AppendFormat("--{0}\r\n", _boundary);
						header.AppendFormat("Content-Disposition: form-data; name=\"{0}\"", part.Name);
						if (part.Filename != null)
						{
							header.AppendFormat("; filename=\"{0}\"\r\n", System.IO.Path.GetFileName(part.Filename));
							header.AppendFormat("Content-Type: {0}\r\n", part.ContentType);
						}
						else
						{
							header.Append("\r\n");
						}
						header.Append("\r\n");
						Write(stream, Encoding.UTF8.GetBytes(header.ToString()));
						Write(stream, part.GetBytes());
						Write(stream, Encoding.UTF8.GetBytes("\r\n"));
					}
					Write(stream, Encoding.UTF8.GetBytes(string.Format("--{0}--\r\n", _boundary)));
					return stream.ToArray();
				}
			}

			private static void Write(Stream stream, byte[] data)
			{
				stream.Write(data, 0, data.Length);
			}

			public override string ToString()
			{
				return string.Format("MultiPart( {0} parts )", _parts.Count);
			}
		}
	}
}
