// Stand-in for Upnp, the program's wrapper over the Windows UPnP device finder (the COM class
// "UPnP.UPnPDeviceFinder" of upnp.dll, reached through UPNPLib). Own code, with only the members that
// UPnP.cs uses: Start, Stop, Dispose, the abstract DeviceAdded(Device) that UPnP.WindowsUPnP overrides,
// and the nested Device with the properties UPnP.cs reads from a finder's device (UPNPLib.UPnPDevice).
// The finder is Windows COM, which Linux and Mono do not have, so Start throws, as the wrapper does on a
// machine without the finder; UPnP.cs then logs the exception, turns this source off and keeps its own
// SSDP search (MyUPnP). (011's UPNPLib.IUPnPDeviceFinderCallback, the callback a running finder needs,
// carries [TypeIdentifier] and so cannot be implemented from this assembly.)
using System;
using System.Net;

namespace GARTETRO
{
	public abstract class Upnp : IDisposable
	{
		/// <summary>
		/// COM programmatic identifier of the Windows UPnP device finder.
		/// </summary>
		public const string FinderProgId = "UPnP.UPnPDeviceFinder";

		private bool _disposed;

		/// <summary>
		/// A device that the finder reported: the finder's COM device and the address taken from its
		/// presentation URL (null when the URL names no address).
		/// </summary>
		public class Device
		{
			private UPNPLib.UPnPDevice _device;
			private IPAddress _ipAddress;

			public Device(UPNPLib.UPnPDevice device)
			{
				_device = device;
				_ipAddress = GetAddress(device.PresentationURL);
			}

			private static IPAddress GetAddress(string url)
			{
				Uri uri;
				IPAddress address;
				if (!string.IsNullOrEmpty(url) && Uri.TryCreate(url, UriKind.Absolute, out uri) && IPAddress.TryParse(uri.Host, out address))
				{
					return address;
				}
				return null;
			}

			public bool IsRootDevice
			{
				get { return _device.IsRootDevice; }
			}

			public IPAddress IPAddress
			{
				get { return _ipAddress; }
			}

			public string FriendlyName
			{
				get { return _device.FriendlyName; }
			}

			public string ManufacturerName
			{
				get { return _device.ManufacturerName; }
			}

			public string ModelName
			{
				get { return _device.ModelName; }
			}

			public string Description
			{
				get { return _device.Description; }
			}

			public string SerialNumber
			{
				get { return _device.SerialNumber; }
			}
		}

		/// <summary>
		/// Called for each device that the running search finds.
		/// </summary>
		public abstract void DeviceAdded(Device device);

		/// <summary>
		/// Starts the search for root devices: throws, since this system has no UPnP device finder.
		/// </summary>
		public void Start()
		{
			throw new InvalidOperationException(string.Format("The UPnP device finder ({0}) is not available on this system", FinderProgId));
		}

		/// <summary>
		/// Ends the search; no search runs without the finder.
		/// </summary>
		public void Stop()
		{
			return;
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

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
	}
}
