// Stand-in for Upnp, the program's wrapper over the Windows UPnP device finder (the COM class
// "UPnP.UPnPDeviceFinder" of upnp.dll, reached through UPNPLib). Own code, with only the members that
// UPnP.cs uses: Start, Stop, Dispose, the abstract DeviceAdded(Device) that UPnP.WindowsUPnP overrides,
// and the nested Device with the properties UPnP.cs reads.
// Start asks the system for the COM finder. Where there is none (Linux and Mono have no COM and no
// finder), Start throws, as the wrapper does on a machine without the finder; UPnP.cs then logs the
// exception, turns this source off and keeps its own SSDP search (MyUPnP). Where the finder exists,
// Start runs an asynchronous search for root devices through late binding and reports each device the
// finder adds through DeviceAdded(Device).
using System;
using System.Net;
using System.Reflection;

namespace GARTETRO
{
	public abstract class Upnp : IDisposable, UPNPLib.IUPnPDeviceFinderCallback
	{
		/// <summary>
		/// COM programmatic identifier of the Windows UPnP device finder.
		/// </summary>
		public const string FinderProgId = "UPnP.UPnPDeviceFinder";

		/// <summary>
		/// Search target of the asynchronous find: every root device.
		/// </summary>
		public const string SearchTarget = "upnp:rootdevice";

		private object _finder;
		private int _findData;
		private bool _searching;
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
		/// Starts the asynchronous search. Throws when the system has no UPnP device finder.
		/// </summary>
		public void Start()
		{
			if (_searching)
			{
				return;
			}

			Type finderType = null;
			try
			{
				finderType = Type.GetTypeFromProgID(FinderProgId, false);
			}
			catch (Exception)
			{
				finderType = null;
			}
			if (finderType == null)
			{
				throw new InvalidOperationException(string.Format("The UPnP device finder ({0}) is not available on this system", FinderProgId));
			}

			_finder = Activator.CreateInstance(finderType);
			_findData = (int)Invoke("CreateAsyncFind", SearchTarget, 0, this);
			Invoke("StartAsyncFind", _findData);
			_searching = true;
		}

		/// <summary>
		/// Cancels the running search; does nothing when none runs.
		/// </summary>
		public void Stop()
		{
			if (_searching)
			{
				_searching = false;
				Invoke("CancelAsyncFind", _findData);
			}
		}

		private object Invoke(string method, params object[] args)
		{
			return _finder.GetType().InvokeMember(method, BindingFlags.InvokeMethod, null, _finder, args);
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
					if (_finder != null && System.Runtime.InteropServices.Marshal.IsComObject(_finder))
					{
						System.Runtime.InteropServices.Marshal.ReleaseComObject(_finder);
					}
					_finder = null;
				}
				_disposed = true;
			}
		}

		#region UPNPLib.IUPnPDeviceFinderCallback (called by the finder)

		void UPNPLib.IUPnPDeviceFinderCallback.DeviceAdded(int lFindData, UPNPLib.UPnPDevice pDevice)
		{
			if (_searching && lFindData == _findData && pDevice != null)
			{
				DeviceAdded(new Device(pDevice));
			}
		}

		// The program keeps the devices it was told of (UPnP.cs reports additions only), so a lost
		// device and the end of the first search pass change nothing here.
		void UPNPLib.IUPnPDeviceFinderCallback.DeviceRemoved(int lFindData, string bstrUDN)
		{
			return;
		}

		void UPNPLib.IUPnPDeviceFinderCallback.SearchComplete(int lFindData)
		{
			return;
		}

		#endregion
	}
}
