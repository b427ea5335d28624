/*
 * Reads an INI-style file into groups, each mapping keys to values, and looks settings up by group
 * and key. ReadFile returns any exception instead of throwing it, and GetSetting returns null when
 * the group or key is missing.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Scripting
{
	public class IniFile : Obnenex.Resource
	{
		private Dictionary<string, Dictionary<string, string>> _groups = new Dictionary<string, Dictionary<string, string>>();

		public IniFile()
		{
		}

		public Exception ReadFile(string filename)
		{
			Exception exception = null;
			try
			{
                var lines = File.ReadAllLines(filename);
                string currentGroupName = null;
                foreach (var rawLine in lines)
                {
                    var line = rawLine.Trim();
                    // A group header needs at least one character between the brackets, so "[]" is
                    // not a header. Lines before the first header are ignored.
                    if(line.Length > 2 && line[0] == '[' && line[line.Length - 1] == ']')
                    {
                        currentGroupName = line.Substring(1, line.Length - 2).Trim();
                        // A repeated group name, or a repeated key within a group, makes Add
                        // throw; reading stops there and ReadFile returns that exception, keeping
                        // the groups read so far.
                        _groups.Add(currentGroupName, new Dictionary<string, string>());
                    }
                    else if(currentGroupName != null)
                    {
                        var keyValue = line.Split(new char[] { '=' });
                        // Lines without exactly one '=' are skipped, including blank lines and
                        // values that contain '='.
                        if(keyValue.Length == 2)
                        {
                            var key = keyValue[0].Trim();
                            var value = keyValue[1].Trim();
                            _groups[currentGroupName].Add(key, value);
                        }
                    }
                }
			}
			catch (Exception e)
			{
				exception = e;
			}

			return exception;
		}

		public string GetSetting(string group, string key)
		{
            string result = null;
            try
            {
                result = _groups[group][key];
            }
            catch(Exception)
            {
            }
            return result;
		}
	}
}
