using System;
using System.Collections.Generic;
using System.Net;
using Obnenex;

namespace GARTETRO
{
	/// <summary>
	/// A list of IP addresses, used as the blacklist or the whitelist of the device filter (see
	/// Filter.Manager).
	/// </summary>
	public class Filter : List<IPAddress>
	{
		public Filter()
		{
		}

		public Filter(Filter filter)
		{
			if (filter != null)
			{
				AddRange(filter);
			}
		}

		/// <summary>
		/// True when the address is in the list.
		/// </summary>
		public bool Has(IPAddress ipAddress)
		{
			if (ipAddress == null)
			{
				return false;
			}
			// By index, so a list changed meanwhile on another thread (the lists are edited from
			// the options and the device menu) does not throw.
			for (int i = 0; i < Count; i++)
			{
				IPAddress item;
				try
				{
					item = this[i];
				}
				catch (ArgumentOutOfRangeException)
				{
					break;
				}
				if (IPUtils.CompareIPAddresses(item, ipAddress) == 0)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Sorts the addresses in address order (IPAddress itself cannot be compared).
		/// </summary>
		public new void Sort()
		{
			base.Sort(IPUtils.CompareIPAddresses);
		}

		/// <summary>
		/// Makes this list hold the addresses of the other list, in its order.
		/// </summary>
		/// <returns>True when the contents changed.</returns>
		public bool Assign(Filter filter)
		{
			Filter source = new Filter(filter);
			bool changed = (source.Count != Count);
			for (int i = 0; !changed && i < Count; i++)
			{
				changed = IPUtils.CompareIPAddresses(this[i], source[i]) != 0;
			}
			if (changed)
			{
				Clear();
				AddRange(source);
			}
			return changed;
		}

		/// <summary>
		/// The filter of the program: an address on the blacklist is never allowed; when the
		/// whitelist is not empty, only the addresses on it are allowed. Devices are neither added
		/// nor contacted at addresses that are not allowed.
		/// </summary>
		public static class Manager
		{
			private const string SettingsPath_BlacklistCount = "Filter/Blacklist/Count";
			private const string SettingsPath_BlacklistItemX = "Filter/Blacklist/Item{0}";
			private const string SettingsPath_WhitelistCount = "Filter/Whitelist/Count";
			private const string SettingsPath_WhitelistItemX = "Filter/Whitelist/Item{0}";

			private static Filter _blacklist = new Filter();
			private static Filter _whitelist = new Filter();

			public static Filter Blacklist
			{
				get { return _blacklist; }
			}

			public static Filter Whitelist
			{
				get { return _whitelist; }
			}

			/// <summary>
			/// True when devices may be at the address.
			/// </summary>
			public static bool IsAllowed(IPAddress ipAddress)
			{
				if (ipAddress == null)
				{
					return false;
				}
				lock (_blacklist)
				{
					if (_blacklist.Has(ipAddress))
					{
						return false;
					}
				}
				lock (_whitelist)
				{
					return _whitelist.Count == 0 || _whitelist.Has(ipAddress);
				}
			}

			/// <summary>
			/// Writes both lists to the settings.
			/// </summary>
			public static void BackupToSettings(PersistentSettings settings)
			{
				lock (_blacklist)
				{
					WriteList(settings, _blacklist, SettingsPath_BlacklistCount, SettingsPath_BlacklistItemX);
				}
				lock (_whitelist)
				{
					WriteList(settings, _whitelist, SettingsPath_WhitelistCount, SettingsPath_WhitelistItemX);
				}
			}

			/// <summary>
			/// Reads both lists from the settings; entries that are not addresses are skipped.
			/// </summary>
			public static void RestoreFromSettings(PersistentSettings settings)
			{
				Filter blacklist = ReadList(settings, SettingsPath_BlacklistCount, SettingsPath_BlacklistItemX);
				Filter whitelist = ReadList(settings, SettingsPath_WhitelistCount, SettingsPath_WhitelistItemX);
				lock (_blacklist)
				{
					_blacklist.Assign(blacklist);
				}
				lock (_whitelist)
				{
					_whitelist.Assign(whitelist);
				}
			}

			private static void WriteList(PersistentSettings settings, Filter filter, string countPath, string itemPath)
			{
				// Items beyond the count are removed, so a shorter list leaves none behind.
				int oldCount = settings.GetInt(countPath, 0);
				for (int i = filter.Count + 1; i <= oldCount; i++)
				{
					settings.RemoveNode(string.Format(itemPath, i));
				}
				settings.WriteInt(countPath, filter.Count);
				for (int i = 1; i <= filter.Count; i++)
				{
					settings.WriteString(string.Format(itemPath, i), filter[i - 1].ToString());
				}
			}

			private static Filter ReadList(PersistentSettings settings, string countPath, string itemPath)
			{
				Filter filter = new Filter();
				int count = settings.GetInt(countPath, 0);
				for (int i = 1; i <= count; i++)
				{
					IPAddress ipAddress;
					if (IPAddress.TryParse(settings.GetString(string.Format(itemPath, i), ""), out ipAddress) && !filter.Has(ipAddress))
					{
						filter.Add(ipAddress);
					}
				}
				filter.Sort();
				return filter;
			}
		}
	}
}
