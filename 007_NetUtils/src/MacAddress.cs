using System;

namespace NetUtils
{
	/// <summary>
	/// Defines a mac address.
	/// </summary>
	public class MacAddress
	{
		#region Private data
		/// <summary>
		/// Holds the mac address.
		/// </summary>
		private string _macAddress;
		#endregion
	
		#region Public methods
		/// <summary>
		/// Normalizes the given mac address to a format where 48 bit
		/// (6 octx) mac addresses have the form XX-XX-XX-XX-XX-XX.
		/// </summary>
		/// <param name="macAddress">The mac address, can be a raw one or already be formatted
		/// using.characters.</param>
		/// <param name="separator">If non-empty, the characters that serve as seperator between
		/// individual bytes. Example using the ':' character: 00:25:90:00:9C:BA</param>
		/// <returns>The normalized mac address or null on error.</returns>
		public static string Format(string macAddress, string separator = ":")
		{
			// The result stays null for null or empty input.
			string normalizedMacString = null;
			if (!string.IsNullOrEmpty(macAddress))
			{
				// Separators ':', '.' and '-' are removed so raw and formatted input give the same
				// result, e.g. "0025.9001.c616" and "00-25-90-01-C6-16" both become
				// "00:25:90:01:C6:16".
				string uppercaseMacString = macAddress.Replace(":", "").Replace(".", "").Replace("-", "").ToUpper();
				if (!string.IsNullOrEmpty(separator))
				{
					normalizedMacString = "";
					// Characters are taken in pairs. The bound ii + 1 < length keeps the second
					// index in range, so a trailing unpaired character is left out.
					for (int i = uppercaseMacString.Length, ii = 0; (ii + 1) < i; ii += 2)
					{
						normalizedMacString += string.Format("{0}{1}{2}", ii > 0 ? separator : "", uppercaseMacString[ii], uppercaseMacString[ii + 1]);
					}
				}
				else
				{
					normalizedMacString = uppercaseMacString;
				}
			}
			return normalizedMacString;
		}
		
		/// <summary>
		/// Standard constructor.
		/// </summary>
		public MacAddress()
		{
			_macAddress = null;
		}
		
		/// <summary>
		/// Initialize this with a 48 bit mac address.
		/// </summary>
		/// <param name="macAddress">Something like 00.25.90.01.C6.16. See
		/// Format() for which mac address formats are allowed.</param>
		public MacAddress(string macAddress)
		{
			_macAddress = Format(macAddress, ":");
		}
		#endregion

		#region Object overrides
		/// <inheritdoc/>
		public override string ToString()
		{
			return _macAddress;
		}
		#endregion
	}
}
