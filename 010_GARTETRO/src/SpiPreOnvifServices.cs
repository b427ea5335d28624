/*
 * Implements only password change and factory reset, for devices on which GetServices found no
 * usable Services.Onvif.Enable parameter. Each operation is a single GET through the cached HTTP
 * client, and any non-null response counts as success; all other operations keep the not-supported
 * defaults.
 */
using System;
using Obnenex;
using Http = Obnenex.Http;

namespace GARTETRO
{
	public class SpiPreOnvifServices : SpiSpiServices
	{
		public SpiPreOnvifServices(SpiDriver driver) : base(driver)
		{
		}

		public override Obnenex.Error ChangePassword(string newPassword, Obnenex.Log log = null)
		{
			var httpClient = GetHttpClient();
			// Name and password are placed in the query escaped.
			var relativeUrl = String.Format("/cgi/modifyuser.cgi?name={0}&password={1}", Uri.EscapeDataString(Device.Username ?? String.Empty), Uri.EscapeDataString(newPassword ?? String.Empty));
			Exception error;
			using (var response = httpClient.Get(relativeUrl, out error))
			{
				if (response == null)
				{
					return LogError(new Error(Error.Codes.NoResponse, null, error), log);
				}
				return null;
			}
		}

		public override Obnenex.Error FactoryDefaults(bool keepNetworkSettings, Obnenex.Log log = null)
		{
			var httpClient = GetHttpClient();
			// keepNetworkSettings only selects which of the two fixed query strings is sent.
			var relativeUrl = keepNetworkSettings ? "/empty.html?%(0,7,1)%=2" : "/empty.html?%(0,7,1)%=3";
			Exception error;
			using (var httpResponse = httpClient.Get(relativeUrl, out error))
			{
				if (httpResponse == null)
				{
					return LogError(new Error(Error.Codes.NoResponse, null, error), log);
				}
				return null;
			}
		}
	}
}
