using System;
using System.Collections.Generic;
using System.IO;
using Path = System.IO.Path;
using System.IO.Compression;
using System.Text;
using Obnenex;

namespace GARTETRO
{
	/// <summary>
	/// Writes a copy of an SQRFW firmware file without its upgrade rules. The firmware file is a
	/// tar archive (plain or gzip-compressed) of the firmware parts; the rules are the members
	/// named "rules" or "*.rules", or lying in a folder named "rules" (any case). Every other
	/// member is copied unchanged, with its own headers, in the same order, and the copy is
	/// compressed when the original was. Reached from the Tools menu, which shows only while the
	/// SqrfwNoRules service is granted (Program.SqrfwNoRulesServiceEnabled).
	/// </summary>
	public static class SqrfwNoRules
	{
		private const int BlockSize = 512;
		private const int RecordSize = 20 * BlockSize;
		private const string RulesName = "rules";
		private const string RulesExtension = ".rules";

		/// <summary>
		/// Reads inputFilename and writes outputFilename without the rules. False, with the
		/// reason in the system log, when the input cannot be read, is no tar archive or the
		/// output cannot be written; the input file is never changed.
		/// </summary>
		public static bool Convert(string inputFilename, string outputFilename)
		{
			if (string.IsNullOrEmpty(inputFilename) || string.IsNullOrEmpty(outputFilename))
			{
				SystemLog.Error("SqrfwNoRules.Convert: invalid file names");
				return false;
			}
			try
			{
				if (string.Equals(Path.GetFullPath(inputFilename), Path.GetFullPath(outputFilename), StringComparison.OrdinalIgnoreCase))
				{
					SystemLog.Error(string.Format("SqrfwNoRules.Convert( {0} ): the output file must differ from the input file", inputFilename));
					return false;
				}
				byte[] data = File.ReadAllBytes(inputFilename);
				bool compressed = IsGZip(data);
				if (compressed)
				{
					data = GUnzip(data);
				}
				List<string> removed = new List<string>();
				byte[] converted = RemoveRules(data, removed);
				if (converted == null)
				{
					SystemLog.Error(string.Format("SqrfwNoRules.Convert( {0} ): not a valid firmware file", inputFilename));
					return false;
				}
				if (compressed)
				{
					converted = GZip(converted);
				}
				File.WriteAllBytes(outputFilename, converted);
				if (removed.Count > 0)
				{
					SystemLog.Info(string.Format("SqrfwNoRules.Convert( {0}, {1} ): removed {2}", inputFilename, outputFilename, string.Join(", ", removed)));
				}
				else
				{
					SystemLog.Warning(string.Format("SqrfwNoRules.Convert( {0}, {1} ): the firmware file has no rules", inputFilename, outputFilename));
				}
				return true;
			}
			catch (Exception x)
			{
				SystemLog.Error(string.Format("SqrfwNoRules.Convert( {0}, {1} ): exception: {2}", inputFilename, outputFilename, x.Message));
				return false;
			}
		}

		/// <summary>
		/// True when a member of this path is an upgrade rule.
		/// </summary>
		public static bool IsRulesEntry(string path)
		{
			if (string.IsNullOrEmpty(path))
			{
				return false;
			}
			string[] names = path.Replace('\\', '/').Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
			for (int i = 0; i < names.Length; i++)
			{
				string name = names[i].ToLowerInvariant();
				if (name == RulesName)
				{
					return true;
				}
				// Only the last name is a file name; ".rules" folders hold no rule themselves.
				if (i == names.Length - 1 && name.EndsWith(RulesExtension))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Copies the tar archive in data without the rule members; their extension headers
		/// (GNU long names 'L'/'K', pax 'x') go with them. Null when data is no tar archive.
		/// </summary>
		private static byte[] RemoveRules(byte[] data, List<string> removed)
		{
			using (MemoryStream output = new MemoryStream())
			{
				// Extension headers of the coming member: kept or dropped with it.
				MemoryStream pending = new MemoryStream();
				string longName = null;
				string paxPath = null;
				int offset = 0;
				int memberCount = 0;
				bool ended = false;
				while (offset + BlockSize <= data.Length)
				{
					if (IsZeroBlock(data, offset))
					{
						ended = true;
						break;
					}
					if (!IsValidHeader(data, offset))
					{
						return null;
					}
					long size = ReadOctal(data, offset + 124, 12);
					char type = (char)data[offset + 156];
					long dataBlocks = (size + BlockSize - 1) / BlockSize;
					long end = offset + BlockSize + dataBlocks * BlockSize;
					if (size < 0 || end > data.Length)
					{
						return null;
					}
					int length = (int)(end - offset);
					switch (type)
					{
					case 'L':
						// GNU long name of the next member
						longName = ReadString(data, offset + BlockSize, (int)size);
						pending.Write(data, offset, length);
						break;
					case 'K':
						// GNU long link name of the next member
						pending.Write(data, offset, length);
						break;
					case 'x':
						// pax header of the next member
						paxPath = ReadPaxPath(data, offset + BlockSize, (int)size) ?? paxPath;
						pending.Write(data, offset, length);
						break;
					default:
						{
							string path = paxPath ?? longName ?? GetHeaderPath(data, offset);
							memberCount++;
							if (IsRulesEntry(path))
							{
								removed.Add(path);
							}
							else
							{
								pending.WriteTo(output);
								output.Write(data, offset, length);
							}
							pending.SetLength(0);
							longName = null;
							paxPath = null;
						}
						break;
					}
					offset = (int)end;
				}
				// An archive has at least one member and ends with zero blocks or at its end.
				if (memberCount == 0 || (!ended && offset != data.Length))
				{
					return null;
				}
				// End of archive: two zero blocks, the whole padded to full records as tar does.
				output.Write(new byte[2 * BlockSize], 0, 2 * BlockSize);
				long padding = (RecordSize - output.Length % RecordSize) % RecordSize;
				output.Write(new byte[padding], 0, (int)padding);
				return output.ToArray();
			}
		}

		/// <summary>
		/// Member path of a ustar header: prefix/name, or the name of an old tar header.
		/// </summary>
		private static string GetHeaderPath(byte[] data, int offset)
		{
			string name = ReadString(data, offset, 100);
			string magic = ReadString(data, offset + 257, 6);
			if (magic == "ustar")
			{
				string prefix = ReadString(data, offset + 345, 155);
				if (prefix.Length > 0)
				{
					return prefix + "/" + name;
				}
			}
			return name;
		}

		/// <summary>
		/// The "path" record of pax header data ("LEN path=VALUE\n" lines), or null.
		/// </summary>
		private static string ReadPaxPath(byte[] data, int offset, int size)
		{
			string text = Encoding.UTF8.GetString(data, offset, size);
			foreach (string line in text.Split('\n'))
			{
				int space = line.IndexOf(' ');
				if (space > 0 && line.Substring(space + 1).StartsWith("path="))
				{
					return line.Substring(space + 1 + "path=".Length);
				}
			}
			return null;
		}

		/// <summary>
		/// The header checksum: the byte sum of the header with the checksum field read as spaces.
		/// </summary>
		private static bool IsValidHeader(byte[] data, int offset)
		{
			long stored = ReadOctal(data, offset + 148, 8);
			if (stored < 0)
			{
				return false;
			}
			long sum = 0;
			for (int i = 0; i < BlockSize; i++)
			{
				sum += (i >= 148 && i < 156) ? (byte)' ' : data[offset + i];
			}
			return sum == stored;
		}

		private static bool IsZeroBlock(byte[] data, int offset)
		{
			for (int i = 0; i < BlockSize; i++)
			{
				if (data[offset + i] != 0)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// An octal number field (NUL or space terminated); -1 when it holds no number.
		/// </summary>
		private static long ReadOctal(byte[] data, int offset, int length)
		{
			long value = 0;
			bool hasDigit = false;
			for (int i = 0; i < length; i++)
			{
				byte b = data[offset + i];
				if (b >= (byte)'0' && b <= (byte)'7')
				{
					value = value * 8 + (b - (byte)'0');
					hasDigit = true;
				}
				else if (b == 0 || b == (byte)' ')
				{
					if (hasDigit)
					{
						break;
					}
				}
				else
				{
					return -1;
				}
			}
			return hasDigit ? value : -1;
		}

		/// <summary>
		/// A NUL-terminated text field.
		/// </summary>
		private static string ReadString(byte[] data, int offset, int length)
		{
			int count = 0;
			while (count < length && offset + count < data.Length && data[offset + count] != 0)
			{
				count++;
			}
			return Encoding.UTF8.GetString(data, offset, count);
		}

		private static bool IsGZip(byte[] data)
		{
			return data.Length >= 2 && data[0] == 0x1F && data[1] == 0x8B;
		}

		private static byte[] GUnzip(byte[] data)
		{
			using (MemoryStream input = new MemoryStream(data))
			using (GZipStream gzip = new GZipStream(input, CompressionMode.Decompress))
			using (MemoryStream output = new MemoryStream())
			{
				gzip.CopyTo(output);
				return output.ToArray();
			}
		}

		private static byte[] GZip(byte[] data)
		{
			using (MemoryStream output = new MemoryStream())
			{
				using (GZipStream gzip = new GZipStream(output, CompressionMode.Compress))
				{
					gzip.Write(data, 0, data.Length);
				}
				return output.ToArray();
			}
		}
	}
}
