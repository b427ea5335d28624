using System;
using System.Windows.Forms;
using System.IO;
using Path = System.IO.Path;
using Obnenex;

namespace GARTETRO
{
	/// <summary>
	/// Provides functions for reading the modules.txt file.
	/// </summary>
	public class ModulesTxtFile
	{
		#region Debug
		public static bool Debug;
		#endregion

		const string Filename = "modules.txt";

		/// <summary>
		/// Locate, open and read the modules.txt file located in the base directory.
		/// </summary>
		/// <returns>A new MxModules instance or NULL if not found or error - use SystemLog to identify error.</returns>
		public static MxModules Read()
		{
			#region New-instance

			MxModules modules = null;

			#endregion

			#region Open-file

			// The file is looked up next to the executable, not in the current working directory,
			// so the result does not depend on where the program was started from.
			string path = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), Filename);
			if (Debug) SystemLog.Debug(String.Format("ModulesTxtFile.Read(): read file {0}", path), false);

			MxCsvFile file = new MxCsvFile(path);
			Error error = file.Read();

			#endregion

			#region Parse-lines

			if (Error.IsOK(error))
			{
				int count = file.Lines.Count;
				if (Debug) SystemLog.Debug(String.Format("ModulesTxtFile.Read(): parse {0} lines", count), false);

				modules = new MxModules();

				// Parsing stops at the first invalid line. That error then makes Read return null,
				// discarding any modules already parsed, so one bad line rejects the whole file.
				for (int i = 0; Error.IsOK(error) && i < count; i++)
				{
					MxModule module;
					if (MxModule.TryParse(file.Lines[i], out module))
					{
						modules.AddModule(module);
					}
					else
					{
						error = new Error(Error.Codes.ERROR, String.Format("ModulesTxtFile.Read: invalid line {0}", file.Lines[i]));
					}
				}
			}

			#endregion

			#region Received-values

			// A missing or unreadable file and a bad line both end here. Both return null with a
			// warning in the log.
			if (Error.IsError(error))
			{
				SystemLog.Warning(String.Format("ModulesTxtFile.Read(): error {0}", error), false);
				return null;
			}

			// modules is non-null here, since reaching this point means the file read succeeded
			// and the instance was created. An empty file gives an empty collection, not null.
			if (Debug) SystemLog.Debug(String.Format("ModulesTxtFile.Read(): ready, {0} modules", modules.Count), false);

			return modules;

			#endregion
		}
	}
}
