/*
 * Base service class in which every device operation defaults to NotSupported or false;
 * GetServices probes the device and picks a subclass that overrides them. Probing runs in a fixed
 * order: first a parameter CGI check, followed by an Onvif parameter check that chooses between
 * two variants, then a brand parameter check, then an Isapi device-info request. The first probe
 * that answers wins, and the same SpiDriver is handed to the new object. The class also holds
 * state shared by subclasses, namely a cached HTTP client and the current progress value with its
 * delegate, along with logging and binary file helpers.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Obnenex;
using Http = Obnenex.Http;

namespace GARTETRO
{
	public class SpiServices
	{
		public delegate void ProgressDelegate(int progress);
		/// <summary>
		/// Called from the Progress setter whenever the value changes; null means nobody listens.
		/// </summary>
		ProgressDelegate _progressDelegate = null;
		int _progress = 0;

		SpiDriver _driver = null;
		/// <summary>
		/// Cache behind GetHttpClient; the probes use NewHttpClient instead, so their settings stay
		/// out of it.
		/// </summary>
		Http.Client _httpClient = null;

		protected Device Device
		{
			get
			{
				return _driver.Device;
			}
		}

		public bool DebugProgress = false;

		public SpiServices(SpiDriver driver)
		{
			_driver = driver;
		}

		public void SetProgressDelegate(ProgressDelegate progressDelegate)
		{
			_progressDelegate = progressDelegate;
		}

		public ProgressDelegate GetProgressDelegate()
		{
			return _progressDelegate;
		}

		/// <summary>
		/// If no probe matches, or the first probe matches but the generation stays Unknown because
		/// the Onvif request got no response, this object itself is returned and every operation
		/// reports NotSupported. A new object starts with no progress delegate and DebugProgress
		/// false, so set these on it after this call.
		/// </summary>
		public SpiServices GetServices()
		{
			SpiServices services = this;
			if (CheckSQ())
			{
				switch (GetObnenexGeneration())
				{
					case ObnenexGenerations.PreOnvif: services = new SpiPreOnvifServices(_driver); break;
					case ObnenexGenerations.PostOnvif: services = new SpiPostOnvifServices(_driver); break;
				}
			}
			else if (CheckDC())
			{
				services = new SpiDcServices(_driver);
			}
			else if (CheckHV())
			{
				services = new SpiHvServices(_driver);
			}
			return services;
		}

		bool CheckSQ()
		{
			var httpClient = NewHttpClient();
			// Probe clients have system logging turned off; a failed probe just returns false.
			httpClient.SystemLogEnabled = false;
			var relativeUrl = "/params/get.cgi?General.UnitName";
			Exception error;
			var response = httpClient.Get(relativeUrl,out error);
			if (response == null)
			{
				return false;
			}
			var responseLines = response.AsStringList();
			response.Dispose();
			// Any line that contains the parameter name counts as a match; the value is not
			// checked.
			if (responseLines.Find(x => x.Contains("General.UnitName")) == null)
			{
				return false;
			}
			return true;
		}

		bool CheckDC()
		{
			var httpClient = NewHttpClient();
			httpClient.SystemLogEnabled = false;
			var relativeUrl = "/cgi-bin/admin/param.cgi?action=list&group=Brand";
			Exception error;
			var response = httpClient.Get(relativeUrl, out error);
			if (response == null)
			{
				return false;
			}
			var responseLines = response.AsStringList();
			response.Dispose();
			if (responseLines.Find(x => x.Contains("root.Brand.Brand")) == null)
			{
				return false;
			}
			return true;
		}

		bool CheckHV()
		{
			using (var isapiClient = new Isapi.Client(Device.IPAddress, Device.Port, Device.Username, Device.Password))
			{
				using (var isapiResponse = Isapi.Ipmd.DeviceInfo.Get(isapiClient))
				{
					if (isapiResponse == null)
					{
						return false;
					}
					if (isapiResponse.IsError())
					{
						return false;
					}
					return true;
				}
			}
		}

		enum ObnenexGenerations
		{
			Unknown,
			PreOnvif,
			PostOnvif
		}

		ObnenexGenerations GetObnenexGeneration()
		{
			var obnenexGeneration = ObnenexGenerations.Unknown;
			var httpClient = NewHttpClient();
			httpClient.SystemLogEnabled = false;
			var url = "/params/get.cgi?Services.Onvif.Enable";
			Exception error;
			var response = httpClient.Get(url, out error);
			if (response != null)
			{
				List<string> responseLines = response.AsStringList();
				response.Dispose();
				string line = responseLines.Find(x => x.Contains("Services.Onvif.Enable"));
				// A missing line, or one containing #error, means the parameter is unknown and
				// gives PreOnvif; any other line, whatever its value, gives PostOnvif. No response
				// at all leaves the result as Unknown.
				if (line == null || line.Contains("#error"))
				{
					obnenexGeneration = ObnenexGenerations.PreOnvif;
				}
				else
				{
					obnenexGeneration = ObnenexGenerations.PostOnvif;
				}
			}
			return obnenexGeneration;
		}

		public virtual Obnenex.Error ChangePassword(string newPassword, Obnenex.Log log = null)
		{
			return new Obnenex.Error(Obnenex.Error.Codes.NotSupported);
		}

		public virtual bool CanBackupToFolder(string folder)
		{
			return false;
		}

		public virtual Obnenex.Error BackupToFolder(string folder, Obnenex.Log log = null)
		{
			return new Obnenex.Error(Obnenex.Error.Codes.NotSupported);
		}

		public virtual Obnenex.Error RestoreFromFolder(string folder, bool keepNetworkSettings, bool keepCertificates, Obnenex.Log log = null)
		{
			return new Obnenex.Error(Obnenex.Error.Codes.NotSupported);
		}

		public virtual Obnenex.Error BackupToFile(string filename, Obnenex.Log log = null)
		{
			return new Obnenex.Error(Obnenex.Error.Codes.NotSupported);
		}

		public virtual Obnenex.Error RestoreFromFile(string filename, Obnenex.Log log = null)
		{
			return new Obnenex.Error(Obnenex.Error.Codes.NotSupported);
		}

		public virtual string GetFirmwareModel()
		{
			return new FirmwareModel(_driver.Device.ModelName).ToString();
		}

		public virtual bool CanUpgradeFirmwareFromFile(string filename)
		{
			return false;
		}

		public virtual bool CanUpgradeFirmwareFromFolder(string folder)
		{
			return false;
		}

		public virtual Obnenex.Error UpgradeFirmwareFromFile(string filename, Obnenex.Log log = null)
		{
			return new Obnenex.Error(Obnenex.Error.Codes.NotSupported);
		}

		public virtual Obnenex.Error UpgradeFirmwareFromFolder(string folder, Obnenex.Log log = null)
		{
			return new Obnenex.Error(Obnenex.Error.Codes.NotSupported);
		}

		public virtual Obnenex.Error FactoryDefaults(bool keepNetworkSettings, Obnenex.Log log = null)
		{
			return new Obnenex.Error(Obnenex.Error.Codes.NotSupported);
		}

		/// <summary>
		/// Writes the message to the caller's log, and also to the system log prefixed with the
		/// device name and address. It then returns the same error, so callers can write return
		/// LogError(...).
		/// </summary>
		public Obnenex.Error LogError(Error error, Log log)
		{
			var message = error.GetMessageEx();
			Obnenex.Log.Error(log, message);
			Obnenex.SystemLog.Error(string.Format("{0}: {1}", Device.GetNameAndIPAddress(), message));
			return error;
		}

		public void LogError(Log log, string message, bool includeSystemLog = true)
		{
			Obnenex.Log.Error(log, message);
			if (includeSystemLog)
			{
				Obnenex.SystemLog.Error(string.Format("{0}: {1}", Device.GetNameAndIPAddress(), message));
			}
		}

		public void LogWarning(Log log, string message, bool includeSystemLog = true)
		{
			Obnenex.Log.Warning(log, message);
			if (includeSystemLog)
			{
				Obnenex.SystemLog.Warning(string.Format("{0}: {1}", Device.GetNameAndIPAddress(), message));
			}
		}

		public void LogInfo(Log log, string message, bool includeSystemLog = true)
		{
			Obnenex.Log.Info(log, message);
			if (includeSystemLog)
			{
				Obnenex.SystemLog.Info(string.Format("{0}: {1}", Device.GetNameAndIPAddress(), message));
			}
		}

		public void LogDebug(Log log, string message, bool includeSystemLog = true)
		{
			Obnenex.Log.Debug(log, message);
			if (includeSystemLog)
			{
				Obnenex.SystemLog.Debug(string.Format("{0}: {1}", Device.GetNameAndIPAddress(), message));
			}
		}

		/// <summary>
		/// One cached client while the device's credentials stay the same, so settings such as
		/// KeepAlive or ContentType set by one call carry over to later calls.
		/// </summary>
		protected Http.Client GetHttpClient()
		{
			// If the credentials on Device change, the client is replaced and settings made on the
			// old one are lost.
			if (_httpClient == null || _httpClient.Username != Device.Username || _httpClient.Password != Device.Password)
			{
				_httpClient = NewHttpClient();
			}
			return _httpClient;
		}

		protected Http.Client NewHttpClient()
		{
			return new Http.Client(Device.Hostname, Device.Port, Device.Username, Device.Password);
		}

		protected int Progress
		{
			get
			{
				return _progress;
			}
			set
			{
				// Logged on every set, even when the value is unchanged.
				if (DebugProgress)
				{
					Obnenex.SystemLog.Debug(string.Format("SpiServices.Progress = {0}", value));
				}
				// The delegate fires only on a change; for example, setting 40 twice notifies
				// once.
				if (_progress != value)
				{
					_progress = value;
					if (_progressDelegate != null)
					{
						_progressDelegate(_progress);
					}
				}
			}
		}

		/// <summary>
		/// Returns null after logging for an empty file, a short read or any exception. Reads in
		/// 8192-byte blocks, so a 20000-byte file takes blocks of 8192, 8192 and 3616 and ends with
		/// bytesRead at 20000.
		/// </summary>
		public byte[] ReadBinaryFile(string filename, Obnenex.Log log = null)
		{
			try
			{
				using (FileStream fs = File.OpenRead(filename))
				{
					long fileSize = fs.Length;
					if (fileSize <= 0)
					{
						Obnenex.Log.Error(log, string.Format("File {0} is invalid", filename));
						return null;
					}
					var data = new byte[fileSize];
					long bytesRead = 0;
					while (bytesRead < fileSize)
					{
						var block = new byte[8192];
						int blockSize = fs.Read(block, 0, 8192);
						if (blockSize > 0)
						{
							// This guard keeps Array.Copy inside data if more bytes arrive than
							// the length seen when the file was opened.
							if ((bytesRead + blockSize) <= fileSize)
							{
								Array.Copy(block, 0, data, bytesRead, blockSize);
							}
							bytesRead += blockSize;
						}
						else
						{
							Obnenex.Log.Error(log, string.Format("Failed to read file {0}", filename));
							return null;
						}
					}
					return data;
				}
			}
			catch (Exception e)
			{
				Obnenex.Log.Error(log, string.Format("Failed to read file {0}: exception: {1}", filename, e.Message));
				return null;
			}
		}

		/// <summary>
		/// File.Create replaces any existing file; returns false after logging on any exception,
		/// including one caused by a null data array.
		/// </summary>
		public bool WriteBinaryFile(string filename, byte[] data, Obnenex.Log log = null)
		{
			bool success = false;
			try
			{
				using (FileStream fs = File.Create(filename))
				{
					fs.Write(data, 0, data.Length);
				}
				success = true;
			}
			catch (Exception e)
			{
				Obnenex.Log.Error(log, string.Format("Failed to write file {0}: exception: {1}", filename, e.Message));
			}
			return success;
		}
	}
}
