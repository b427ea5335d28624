/*
 * Persists the application's options in a PersistentSettings store and exposes each one as a typed
 * property. Each getter reads a slash-separated key with a fallback default, and each setter
 * writes the value straight back. Nothing is cached except the credentials list and the
 * auto-detect driver order. The two list-valued options are spread over a Count key plus numbered
 * Item keys, and enum options are kept as their names. DetermineAutoDetectDriversOrder must run
 * before AutoDetectDriversOrder returns anything but null. Apply pushes stored values into static
 * runtime switches across drivers, devices and the UI, then copies the switches' resulting values
 * back into the store.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Windows.Forms;
using System.Collections.Generic;
using Obnenex;
using NetUtils;
using DeviceIO;
using Isapi;
using Scripting;

namespace GARTETRO
{
	// Application options kept in XML file e.g. %APPDATA\Obnenex\30-GARTETRO\etc\SettingsV1.13.xml

	public class Options
	{
		public const int DefaultHttpPort = 80;
		/// <summary>
		/// Together with DefaultPassword this forms the pair that CredentialsList seeds when no
		/// credentials are stored, and appends whenever a loaded or assigned list lacks it.
		/// </summary>
		public const string DefaultUsername = "Admin";
		public const string DefaultPassword = "1234";

		#region Initialisation

		/// <summary>
		/// The one store behind every property. Getters go back to it on each read, so a value
		/// written through a setter shows up on the next get, except for the cached credentials
		/// list and the static driver order.
		/// </summary>
		private Obnenex.PersistentSettings _settings;

		/// <summary>
		/// Static, so it can run without constructing an Options; it only forwards to
		/// PersistentSettings.Clean.
		/// </summary>
		public static void Clean()
		{
			Obnenex.PersistentSettings.Clean();
		}

		public Options()
		{
			// The portable-deployment check is made once here and its result handed to the store
			// constructor. This instance keeps that store for its lifetime, since nothing else
			// assigns _settings.
			_settings = new Obnenex.PersistentSettings(Obnenex.PersistentSettings.IsPortableDeployment());
		}

		#endregion
		#region Settings

		public Obnenex.PersistentSettings Settings
		{
			get
			{
				// Exposes the raw store so callers can reach keys that have no typed property
				// here. Writes made through it skip the null-to-empty conversion that the string
				// setters apply.
				return _settings;
			}
		}

		// EULA file

		const string SettingsPath_EulaFilename = "Eula/Filename";

		/// <summary>
		/// An instance field rather than a constant, so a caller can change the fallback on this
		/// one object before reading EulaFilename. The same holds for the other non-static Default_
		/// strings in this class.
		/// </summary>
		public string Default_EulaFilename = "eula.rtf";

		public string EulaFilename
		{
			get
			{
				// The second argument is the fallback handed to the store along with the key. This
				// get-with-default, write-on-set shape repeats for every simple option below.
				return _settings.GetString(SettingsPath_EulaFilename, Default_EulaFilename);
			}
			set
			{
				// A null value is turned into an empty string before writing, so this setter never
				// passes null to the store. The other string setters that use the same conditional
				// behave alike.
				_settings.WriteString(SettingsPath_EulaFilename, (!string.IsNullOrEmpty(value) ? value : ""));
			}
		}

		// EULA acceptance file

		const string SettingsPath_EulaAgreementFilename = "Eula/AgreementFilename";

		public string Default_EulaAgreementFilename = "eulaAccepted.txt";

		public string EulaAgreementFilename
		{
			get
			{
				return _settings.GetString(SettingsPath_EulaAgreementFilename, Default_EulaAgreementFilename);
			}
			set
			{
				_settings.WriteString(SettingsPath_EulaAgreementFilename, (!string.IsNullOrEmpty(value) ? value : ""));
			}
		}

		// Maximum number of device background threads

		const string SettingsPath_MaxDeviceBackgroundThreadCount = "MaxDeviceBackgroundThreadCount";

		public int MaxDeviceBackgroundThreadCount
		{
			get
			{
				// The fallback of 16 is a literal rather than a Default_ member. Apply neither
				// reads nor rewrites this key, so only an explicit assignment stores it.
				return _settings.GetInt(SettingsPath_MaxDeviceBackgroundThreadCount, 16);
			}
			set
			{
				_settings.WriteInt(SettingsPath_MaxDeviceBackgroundThreadCount, value);
			}
		}

		// Device list sort mode

		const string SettingsPath_DeviceListSortMode = "DeviceList/SortMode";

		public const int Default_DeviceListSortMode = 0;

		public int DeviceListSortMode
		{
			get
			{
				// Apply reassigns this to itself, which stores the effective value, fallback
				// included, without passing it to any runtime variable.
				return _settings.GetInt(SettingsPath_DeviceListSortMode, Default_DeviceListSortMode);
			}
			set
			{
				_settings.WriteInt(SettingsPath_DeviceListSortMode, value);
			}
		}

		// Pop-up status with driver name?

		// deprecated
		public bool ShowDriverNameInStatus
		{
			get
			{
				return false;
			}
			set
			{
			}
		}

		// Pop-up status with (de/)activating check?

		const string SettingsPath_ShowCheckConnectionStatus = "Browser/ShowCheckConnectionStatus";

		/// <summary>
		/// Static readonly, so the fallback is whatever Device.ShowCheckConnectionStatus holds when
		/// this class is first initialised, which can be before Apply has pushed a stored value
		/// into it. The other defaults taken from runtime switches work the same way.
		/// </summary>
		public static readonly bool Default_ShowCheckConnectionStatus = Device.ShowCheckConnectionStatus;

		public bool ShowCheckConnectionStatus
		{
			get
			{
				return _settings.GetBool(SettingsPath_ShowCheckConnectionStatus, Default_ShowCheckConnectionStatus);
			}
			set
			{
				_settings.WriteBool(SettingsPath_ShowCheckConnectionStatus, value);
			}
		}

		// Show firmware version column?

		const string SettingsPath_ShowFirmwareVersionColumn = "Browser/ShowFirmwareVersionColumn";

		public const bool Default_ShowFirmwareVersionColumn = false;

		public bool ShowFirmwareVersionColumn
		{
			get
			{
				return _settings.GetBool(SettingsPath_ShowFirmwareVersionColumn, Default_ShowFirmwareVersionColumn);
			}
			set
			{
				_settings.WriteBool(SettingsPath_ShowFirmwareVersionColumn, value);
			}
		}

		// Show subnetmask column?

		const string SettingsPath_ShowSubnetMaskColumn = "Browser/ShowSubnetMaskColumn";

		public const bool Default_ShowSubnetMaskColumn = false;

		public bool ShowSubnetMaskColumn
		{
			get
			{
				return _settings.GetBool(SettingsPath_ShowSubnetMaskColumn, Default_ShowSubnetMaskColumn);
			}
			set
			{
				_settings.WriteBool(SettingsPath_ShowSubnetMaskColumn, value);
			}
		}

		// Show default gateway column?

		const string SettingsPath_ShowDefaultGatewayColumn = "Browser/ShowDefaultGatewayColumn";

		public const bool Default_ShowDefaultGatewayColumn = false;

		public bool ShowDefaultGatewayColumn
		{
			get
			{
				return _settings.GetBool(SettingsPath_ShowDefaultGatewayColumn, Default_ShowDefaultGatewayColumn);
			}
			set
			{
				_settings.WriteBool(SettingsPath_ShowDefaultGatewayColumn, value);
			}
		}

		// Delay in ms between updating devices list view
		// If 0:    Update immediately
		// If -1:   Don't update automatically

		const string SettingsPath_UpdateDevicesListViewDelayMilliseconds = "Browser/UpdateDevicesListViewDelayMilliseconds";

		public const int Default_UpdateDevicesListViewDelayMilliseconds = 500;

		/// <summary>
		/// Apply only writes this back to the store. The special 0 and -1 values pass through as
		/// plain integers with no range check here.
		/// </summary>
		public int UpdateDevicesListViewDelayMilliseconds
		{
			get
			{
				return _settings.GetInt(SettingsPath_UpdateDevicesListViewDelayMilliseconds, Default_UpdateDevicesListViewDelayMilliseconds);
			}
			set
			{
				_settings.WriteInt(SettingsPath_UpdateDevicesListViewDelayMilliseconds, value);
			}
		}

		// Colours in device list?

		const string SettingsPath_UseDeviceListColors = "Browser/UseDeviceListColors";

		public static readonly bool Default_UseDeviceListColors = true;

		public bool UseDeviceListColors
		{
			get
			{
				return _settings.GetBool(SettingsPath_UseDeviceListColors, Default_UseDeviceListColors);
			}
			set
			{
				_settings.WriteBool(SettingsPath_UseDeviceListColors, value);
			}
		}

		// System log logging level

		const string SettingsPath_SystemLogLevel = "SystemLog/Level";

		/// <summary>
		/// Equal to what the SystemLogLevel getter hard-codes, as Verbose, for both its fallback
		/// and its no-match result; the getter does not read this constant.
		/// </summary>
		public const Obnenex.SystemLog.LogLevels Default_SystemLogLevel = Obnenex.SystemLog.LogLevels.Verbose;

		/// <summary>
		/// These are the names the getter will accept. A LogLevels value outside this array is
		/// still written by the setter, but on the next read its name matches nothing and Verbose
		/// comes back.
		/// </summary>
		public static Obnenex.SystemLog.LogLevels[] SystemLogLevels = new Obnenex.SystemLog.LogLevels[] { Obnenex.SystemLog.LogLevels.None, Obnenex.SystemLog.LogLevels.Minimal, Obnenex.SystemLog.LogLevels.Normal, Obnenex.SystemLog.LogLevels.Verbose, Obnenex.SystemLog.LogLevels.Debug };

		public Obnenex.SystemLog.LogLevels SystemLogLevel
		{
			get
			{
				// The level is stored as its enum name, not its number, so the store holds text
				// such as Normal.
				string s = _settings.GetString(SettingsPath_SystemLogLevel, Obnenex.SystemLog.LogLevels.Verbose.ToString());
				// Each accepted name is compared in turn, exactly and case-sensitively. Text such
				// as normal in lower case, or a numeric value, matches none and falls through.
				foreach (Obnenex.SystemLog.LogLevels level in SystemLogLevels)
				{
					if (s == level.ToString())
					{
						return level;
					}
				}
				// This is the fallback for missing or unrecognised text. Apply then pushes it into
				// SystemLog.LogLevel and writes it back, which replaces the unrecognised text in
				// the store.
				return Obnenex.SystemLog.LogLevels.Verbose;
			}
			set
			{
				_settings.WriteString(SettingsPath_SystemLogLevel, value.ToString());
			}
		}

		// System log max line count

		const string SettingsPath_SystemLogMaxLineCount = "SystemLog/MaxLineCount";

		/// <summary>
		/// The -1 fallback is passed through as is. Whatever SystemLog.MaxLineCount does with it
		/// decides the value that Apply writes back.
		/// </summary>
		public static readonly int Default_SystemLogMaxLineCount = -1;

		public int SystemLogMaxLineCount
		{
			get
			{
				return _settings.GetInt(SettingsPath_SystemLogMaxLineCount, Default_SystemLogMaxLineCount);
			}
			set
			{
				_settings.WriteInt(SettingsPath_SystemLogMaxLineCount, value);
			}
		}

		// System log save at exit

		const string SettingsPath_SaveSystemLogAtExit = "SystemLog/SaveAtExit";

		public static readonly bool Default_SaveSystemLogAtExit = false;

		public bool SaveSystemLogAtExit
		{
			get
			{
				return _settings.GetBool(SettingsPath_SaveSystemLogAtExit, Default_SaveSystemLogAtExit);
			}
			set
			{
				_settings.WriteBool(SettingsPath_SaveSystemLogAtExit, value);
			}
		}

		// System log save at exit filename

		const string SettingsPath_SaveSystemLogAtExitFilename = "SystemLog/SaveAtExitFilename";

		public static readonly string Default_SaveSystemLogAtExitFilename = "GARTETRO.log";

		public string SaveSystemLogAtExitFilename
		{
			get
			{
				return _settings.GetString(SettingsPath_SaveSystemLogAtExitFilename, Default_SaveSystemLogAtExitFilename);
			}
			set
			{
				_settings.WriteString(SettingsPath_SaveSystemLogAtExitFilename, (!string.IsNullOrEmpty(value) ? value : ""));
			}
		}

		// System log save at exit append?

		const string SettingsPath_SaveSystemLogAtExitAppend = "SystemLog/SaveAtExitAppend";

		public static readonly bool Default_SaveSystemLogAtExitAppend = false;

		public bool SaveSystemLogAtExitAppend
		{
			get
			{
				return _settings.GetBool(SettingsPath_SaveSystemLogAtExitAppend, Default_SaveSystemLogAtExitAppend);
			}
			set
			{
				_settings.WriteBool(SettingsPath_SaveSystemLogAtExitAppend, value);
			}
		}

		// Enable system log server connection?

		const string SettingsPath_SystemLogServerConnectionEnabled = "SystemLog/ServerConnectionEnabled";

		public static readonly bool Default_SystemLogServerConnectionEnabled = false;

		public bool SystemLogServerConnectionEnabled
		{
			get
			{
				// Apply writes this and the other log-server settings back to the store without
				// handing them to any runtime variable.
				return _settings.GetBool(SettingsPath_SystemLogServerConnectionEnabled, Default_SystemLogServerConnectionEnabled);
			}
			set
			{
				_settings.WriteBool(SettingsPath_SystemLogServerConnectionEnabled, value);
			}
		}

		// System log server hostname

		const string SettingsPath_SystemLogServerHostname = "SystemLog/ServerHostname";

		public static readonly string Default_SystemLogServerHostname = "127.0.0.1";

		public string SystemLogServerHostname
		{
			get
			{
				return _settings.GetString(SettingsPath_SystemLogServerHostname, Default_SystemLogServerHostname);
			}
			set
			{
				_settings.WriteString(SettingsPath_SystemLogServerHostname, (!string.IsNullOrEmpty(value) ? value : ""));
			}
		}

		// System log server port

		const string SettingsPath_SystemLogServerPort = "SystemLog/ServerPort";

		public const int Default_SystemLogServerPort = 8654 /* SDM */;

		public int SystemLogServerPort
		{
			get
			{
				return _settings.GetInt(SettingsPath_SystemLogServerPort, Default_SystemLogServerPort);
			}
			set
			{
				_settings.WriteInt(SettingsPath_SystemLogServerPort, value);
			}
		}

		// System log server reconnect delay

		const string SettingsPath_SystemLogServerReconnectDelay = "SystemLog/ServerReconnectDelay";

		public const int Default_SystemLogServerReconnectDelay = 1000;

		public int SystemLogServerReconnectDelay
		{
			get
			{
				return _settings.GetInt(SettingsPath_SystemLogServerReconnectDelay, Default_SystemLogServerReconnectDelay);
			}
			set
			{
				_settings.WriteInt(SettingsPath_SystemLogServerReconnectDelay, value);
			}
		}

		// Show system log at startup

		const string SettingsPath_ShowSystemLogAtStartup = "SystemLog/ShowAtStartup";

		public static readonly bool Default_ShowSystemLogAtStartup = false;

		public bool ShowSystemLogAtStartup
		{
			get
			{
				return _settings.GetBool(SettingsPath_ShowSystemLogAtStartup, Default_ShowSystemLogAtStartup);
			}
			set
			{
				_settings.WriteBool(SettingsPath_ShowSystemLogAtStartup, value);
			}
		}

		// Enable built-in syslog server

		const string SettingsPath_EnableSyslogServer = "SystemLog/EnableSyslogServer";

		public static readonly bool Default_EnableSyslogServer = false;

		public bool EnableSyslogServer
		{
			get
			{
				// Apply only rewrites this flag; it pushes it to no runtime switch.
				return _settings.GetBool(SettingsPath_EnableSyslogServer, Default_EnableSyslogServer);
			}
			set
			{
				_settings.WriteBool(SettingsPath_EnableSyslogServer, value);
			}
		}

		const string SettingsPath_SyslogServerPort = "SystemLog/SyslogServerPort";

		public const int Default_SyslogServerPort = 514;

		public int SyslogServerPort
		{
			get
			{
				return _settings.GetInt(SettingsPath_SyslogServerPort, Default_SyslogServerPort);
			}
			set
			{
				_settings.WriteInt(SettingsPath_SyslogServerPort, value);
			}
		}

		// Show third-party devices in visual view and browser?

		const string SettingsPath_ShowThirdPartyDevices = "ShowThirdPartyDevices";

		public bool ShowThirdPartyDevices
		{
			get
			{
				// The fallback is the literal false. Apply leaves this key alone, so only an
				// explicit assignment stores it.
				return _settings.GetBool(SettingsPath_ShowThirdPartyDevices, false);
			}
			set
			{
				_settings.WriteBool(SettingsPath_ShowThirdPartyDevices, value);
			}
		}

		// Use external browser application?

		const string SettingsPath_UseExternalBrowserApplication = "Browser/UseExternalApplication";

		public const bool Default_UseExternalBrowserApplication = false;

		public bool UseExternalBrowserApplication
		{
			get
			{
				return _settings.GetBool(SettingsPath_UseExternalBrowserApplication, Default_UseExternalBrowserApplication);
			}
			set
			{
				_settings.WriteBool(SettingsPath_UseExternalBrowserApplication, value);
			}
		}

		// External browser application

		const string SettingsPath_ExternalBrowserApplicationFilename = "Browser/ExternalApplicationFilename";

		/// <summary>
		/// The ${ProgramFilesX86} placeholder is stored and returned verbatim; nothing in this
		/// class expands it.
		/// </summary>
		public string Default_ExternalBrowserApplicationFilename = "${ProgramFilesX86}\\Internet Explorer\\iexplore.exe";

		public string ExternalBrowserApplicationFilename
		{
			get
			{
				return _settings.GetString(SettingsPath_ExternalBrowserApplicationFilename, Default_ExternalBrowserApplicationFilename);
			}
			set
			{
				_settings.WriteString(SettingsPath_ExternalBrowserApplicationFilename, (!string.IsNullOrEmpty(value) ? value : ""));
			}
		}

		// Enable auto-detection (device/net scanner) after startup?

		const string SettingsPath_AutoDetectionEnabledAfterStartup = "Detectors/EnabledAfterStartup";

		public const bool Default_AutoDetectionEnabledAfterStartup = true;

		public bool AutoDetectionEnabledAfterStartup
		{
			get
			{
				// Apply rewrites this flag and the file-opened flag below to the store, without
				// applying either to a runtime switch.
				return _settings.GetBool(SettingsPath_AutoDetectionEnabledAfterStartup, Default_AutoDetectionEnabledAfterStartup);
			}
			set
			{
				_settings.WriteBool(SettingsPath_AutoDetectionEnabledAfterStartup, value);
			}
		}

		// Enable auto-detection (device/net scanner) after file opened?

		const string SettingsPath_AutoDetectionEnabledAfterFileOpened = "Detectors/EnabledAfterFileOpened";

		public const bool Default_AutoDetectionEnabledAfterFileOpened = false;

		public bool AutoDetectionEnabledAfterFileOpened
		{
			get
			{
				return _settings.GetBool(SettingsPath_AutoDetectionEnabledAfterFileOpened, Default_AutoDetectionEnabledAfterFileOpened);
			}
			set
			{
				_settings.WriteBool(SettingsPath_AutoDetectionEnabledAfterFileOpened, value);
			}
		}

		// Automatically re-opened on startup?

		const string SettingsPath_ReopenLastUsedDocument = "Startup/ReopenLastSavedDocument";

		public const bool Default_ReopenLastUsedDocument = false;

		public bool ReopenLastUsedDocument
		{
			get
			{
				return _settings.GetBool(SettingsPath_ReopenLastUsedDocument, Default_ReopenLastUsedDocument);
			}
			set
			{
				_settings.WriteBool(SettingsPath_ReopenLastUsedDocument, value);
			}
		}

		// Last used document

		const string SettingsPath_LastUsedDocumentFilename = "Startup/LastSavedDocumentFilename";

		/// <summary>
		/// An empty fallback. Combined with the null-to-empty setter, an unset last document and a
		/// cleared one both read back as an empty string.
		/// </summary>
		public string Default_LastUsedDocumentFilename = "";

		public string LastUsedDocumentFilename
		{
			get
			{
				return _settings.GetString(SettingsPath_LastUsedDocumentFilename, Default_LastUsedDocumentFilename);
			}
			set
			{
				_settings.WriteString(SettingsPath_LastUsedDocumentFilename, (!string.IsNullOrEmpty(value) ? value : ""));
			}
		}

		// Only use networks selected in the network adapters list / ignore other networks when device scanning?

		const string SettingsPath_UseSelectedNetworks = "Networks/UseSelectedNetworks";

		public const bool Default_UseSelectedNetworks = false;

		public bool UseSelectedNetworks
		{
			get
			{
				// Apply reads this again right after rewriting it, to decide whether all network
				// adapters get enabled.
				return _settings.GetBool(SettingsPath_UseSelectedNetworks, Default_UseSelectedNetworks);
			}
			set
			{
				_settings.WriteBool(SettingsPath_UseSelectedNetworks, value);
			}
		}

		// Configured usernames and passwords
		const string SettingsPath_CredentialsListCount = "Credentials/Configured/Count";
		/// <summary>
		/// Item keys here are numbered from 1, unlike the driver-order keys, which start at 0. Both
		/// the getter and the setter below follow this numbering.
		/// </summary>
		const string SettingsPath_CredentialsListXUsername = "Credentials/Configured/Item{0}/Username";
		const string SettingsPath_CredentialsListXPassword = "Credentials/Configured/Item{0}/Password";
		/// <summary>
		/// Shared by every instance. The getter fills a fresh list from it and the setter builds a
		/// new list from it, so callers are never handed this object itself.
		/// </summary>
		private static readonly CredentialsList Default_CredentialsList =
			new CredentialsList
			{
				new Credentials(DefaultUsername, DefaultPassword)
			};
		/// <summary>
		/// Per-instance cache, null until the first get or set. Once it is filled, later reads skip
		/// the store entirely.
		/// </summary>
		private CredentialsList _credentialsList;
		public CredentialsList CredentialsList
		{
			get
			{
				// The list is loaded only on first access, so later changes made to these keys
				// through the raw store are not seen by this property.
				if (_credentialsList == null)
				{
					_credentialsList = new CredentialsList();
					// A missing Count key and a stored 0 both take the default branch.
					int count = _settings.GetInt(SettingsPath_CredentialsListCount, 0);
					if (count == 0)
					{
						// Use default credentials
						_credentialsList.Copy(Default_CredentialsList);
					}
					else
					{
						// Reads Item1 through ItemN. Example: Count 3 with an empty username in
						// Item2 yields Item1 and Item3, then the default pair is appended if Has
						// reports it missing.
						for (int i = 1; i <= count; i++)
						{
							string username = _settings.GetString(string.Format(SettingsPath_CredentialsListXUsername, i), "");
							string password = _settings.GetString(string.Format(SettingsPath_CredentialsListXPassword, i), "");
							// An entry is kept only when its username is non-empty; an empty
							// password is accepted as is.
							if (!string.IsNullOrEmpty(username))
							{
								_credentialsList.Add(new Credentials(username, password));
							}
						}
						// The default pair always goes last, after every stored entry, when it is
						// reported missing.
						if (!_credentialsList.Has(DefaultUsername, DefaultPassword))
						{
							// Always add default username/password to list
							_credentialsList.Add(new Credentials(DefaultUsername, DefaultPassword));
						}
					}
				}
				// Returns the cached list itself. Changes a caller makes to it stay in memory
				// until the list is assigned back through the setter, which is what writes the
				// store.
				return _credentialsList;
			}
			set
			{
				// The cache is replaced by a new CredentialsList built from the value, or from the
				// default list when the value is null.
				_credentialsList = new CredentialsList((value != null ? value : Default_CredentialsList));
				if (!_credentialsList.Has(DefaultUsername, DefaultPassword))
				{
					// Always add default username/password to list
					_credentialsList.Add(new Credentials(DefaultUsername, DefaultPassword));
				}
				// Count is taken after the default pair may have been appended. Example: assigning
				// two entries without the default pair writes Count 3 and Item1 to Item3.
				int count = _credentialsList.Count;
				_settings.WriteInt(SettingsPath_CredentialsListCount, count);
				// Only Item1 to Count are written. Higher-numbered items left from a longer
				// earlier list stay in the store, but the getter never reads past Count.
				for (int i = 1; i <= count; i++)
				{
					_settings.WriteString(string.Format(SettingsPath_CredentialsListXUsername, i), _credentialsList[i-1].Username);
					_settings.WriteString(string.Format(SettingsPath_CredentialsListXPassword, i), _credentialsList[i-1].Password);
				}
			}
		}
		
		// Document modified on auto-detection?
		
		const string SettingsPath_DocumentModifiedOnAutoDetection = "Document/ModifiedOnAutoDetection";
		
		public const bool Default_DocumentModifiedOnAutoDetection = false;
		
		public bool DocumentModifiedOnAutoDetection
		{
			get
			{
				return _settings.GetBool(SettingsPath_DocumentModifiedOnAutoDetection, Default_DocumentModifiedOnAutoDetection);
			}
			set
			{
				_settings.WriteBool(SettingsPath_DocumentModifiedOnAutoDetection, value);
			}
		}
		/// <summary>
		/// Disconnect timeout (time in milliseconds a device is considered connected
		/// after some packets have been received).
		/// 
		/// Applies to all documents created after setting this property.
		/// </summary>
		const string SettingsPath_DeviceDisconnectedTimeout = "Advanced/DeviceDisconnectedTimeout";

		public const int Default_DeviceDisconnectedTimeout = 10000;

		public int DeviceDisconnectedTimeout
		{
			get
			{
				// Apply pushes this into Device.DisconnectedTimeout and writes back what that
				// property then holds, so if the device class adjusts the value, the store gets
				// the adjusted value too.
				return _settings.GetInt(SettingsPath_DeviceDisconnectedTimeout, Default_DeviceDisconnectedTimeout);
			}
			set
			{
				_settings.WriteInt(SettingsPath_DeviceDisconnectedTimeout, value);
			}
		}

		/// <summary>
		/// Device is considered idle after being connected if no 
		/// packets are received (needed for connection test mode).
		/// 
		/// Applies to all documents created after setting this property.
		/// </summary>
		const string SettingsPath_DeviceConnectedIdleTimeout = "Advanced/DeviceConnectedIdleTimeout";

		public const int Default_DeviceConnectedIdleTimeout = 60000;

		public int DeviceConnectedIdleTimeout
		{
			get
			{
				// Apply routes this through Device.ConnectedIdleTimeout, setting it first and
				// reading it back, the same way as the disconnect timeout.
				return _settings.GetInt(SettingsPath_DeviceConnectedIdleTimeout, Default_DeviceConnectedIdleTimeout);
			}
			set
			{
				_settings.WriteInt(SettingsPath_DeviceConnectedIdleTimeout, value);
			}
		}

		/// <summary>
		/// Mutex timeout of devices.
		/// </summary>
		const string SettingsPath_DeviceLockTimeout = "Advanced/DeviceLockTimeout";

		public const int Default_DeviceLockTimeout = 10000;

		public int DeviceLockTimeout
		{
			get
			{
				// On Apply this goes into Obnenex.Device.LockMillisecondsTimeout. That is a
				// separate value from TaskLockTimeout, which Apply sends to
				// Obnenex.Task.LockMillisecondsTimeout.
				return _settings.GetInt(SettingsPath_DeviceLockTimeout, Default_DeviceLockTimeout);
			}
			set
			{
				_settings.WriteInt(SettingsPath_DeviceLockTimeout, value);
			}
		}

		// Device manager debugging?

		const string SettingsPath_DebugDeviceManager = "Advanced/DebugDeviceManager";

		/// <summary>
		/// Captures Obnenex.Device.Manager.Debug when the class is initialised. The defaults below
		/// that read Task, XSNetDriver, Driver, Http, UPnP and Device switches work the same way.
		/// </summary>
		public static readonly bool Default_DebugDeviceManager = Obnenex.Device.Manager.Debug;

		public bool DebugDeviceManager
		{
			get
			{
				return _settings.GetBool(SettingsPath_DebugDeviceManager, Default_DebugDeviceManager);
			}
			set
			{
				_settings.WriteBool(SettingsPath_DebugDeviceManager, value);
			}
		}

		// Device manager locking debugging?

		const string SettingsPath_DebugDeviceManagerLocking = "Advanced/DebugDeviceManagerLocking";

		public static readonly bool Default_DebugDeviceManagerLocking = Obnenex.Device.Manager.DebugLocking;

		public bool DebugDeviceManagerLocking
		{
			get
			{
				return _settings.GetBool(SettingsPath_DebugDeviceManagerLocking, Default_DebugDeviceManagerLocking);
			}
			set
			{
				_settings.WriteBool(SettingsPath_DebugDeviceManagerLocking, value);
			}
		}

		// Task debugging?

		const string SettingsPath_DebugTask = "Advanced/DebugTask";

		public static readonly bool Default_DebugTask = Obnenex.Task.Debug;

		public bool DebugTask
		{
			get
			{
				return _settings.GetBool(SettingsPath_DebugTask, Default_DebugTask);
			}
			set
			{
				_settings.WriteBool(SettingsPath_DebugTask, value);
			}
		}

		// Task locking debugging?

		const string SettingsPath_DebugTaskLocking = "Advanced/DebugTaskLocking";

		public static readonly bool Default_DebugTaskLocking = Obnenex.Task.DebugLocking;

		public bool DebugTaskLocking
		{
			get
			{
				return _settings.GetBool(SettingsPath_DebugTaskLocking, Default_DebugTaskLocking);
			}
			set
			{
				_settings.WriteBool(SettingsPath_DebugTaskLocking, value);
			}
		}

		const string SettingsPath_TaskLockTimeout = "Advanced/TaskLockTimeout";

		public const int Default_TaskLockTimeout = 10000;

		public int TaskLockTimeout
		{
			get
			{
				return _settings.GetInt(SettingsPath_TaskLockTimeout, Default_TaskLockTimeout);
			}
			set
			{
				_settings.WriteInt(SettingsPath_TaskLockTimeout, value);
			}
		}
		// Start of IP range for manual scans

		const string SettingsPath_ManualScanStartIPAddress = "ManualScan/StartIPAddress";

		public const string Default_ManualScanStartIPAddress = "172.19.255.1";

		/// <summary>
		/// Kept as text, with no parsing here. Apply does not touch the manual-scan keys, so they
		/// are stored only by explicit assignment.
		/// </summary>
		public string ManualScanStartIPAddress
		{
			get
			{
				return _settings.GetString(SettingsPath_ManualScanStartIPAddress, Default_ManualScanStartIPAddress);
			}
			set
			{
				_settings.WriteString(SettingsPath_ManualScanStartIPAddress, (!string.IsNullOrEmpty(value) ? value : ""));
			}
		}

		// End of IP range for manual scans

		const string SettingsPath_ManualScanEndIPAddress = "ManualScan/EndIPAddress";

		public const string Default_ManualScanEndIPAddress = "172.19.255.254";

		public string ManualScanEndIPAddress
		{
			get
			{
				return _settings.GetString(SettingsPath_ManualScanEndIPAddress, Default_ManualScanEndIPAddress);
			}
			set
			{
				_settings.WriteString(SettingsPath_ManualScanEndIPAddress, (!string.IsNullOrEmpty(value) ? value : ""));
			}
		}

		// Subnet mask for manual scans

		const string SettingsPath_ManualScanSubnetMask = "ManualScan/SubnetMask";

		public const string Default_ManualScanSubnetMask = "255.255.0.0";

		public string ManualScanSubnetMask
		{
			get
			{
				return _settings.GetString(SettingsPath_ManualScanSubnetMask, Default_ManualScanSubnetMask);
			}
			set
			{
				_settings.WriteString(SettingsPath_ManualScanSubnetMask, (!string.IsNullOrEmpty(value) ? value : ""));
			}
		}

		// SPI driver
		// Suspend SPI event listener while system rebooting (in ms)

		const string SettingsPath_SpiDriverSystemRebootTimeout = "Drivers/SPI/SystemRebootTimeout";

		public const int Default_SpiDriverSystemRebootTimeout = 5000;

		public int SpiDriverSystemRebootTimeout
		{
			get
			{
				return _settings.GetInt(SettingsPath_SpiDriverSystemRebootTimeout, Default_SpiDriverSystemRebootTimeout);
			}
			set
			{
				_settings.WriteInt(SettingsPath_SpiDriverSystemRebootTimeout, value);
			}
		}

		// Location of the program readme RTF file

		const string SettingsPath_ReadmeFilename = "Help/ReadmeFilename";

		public string Default_ReadmeFilename = "readme.rtf";

		public string ReadmeFilename
		{
			get
			{
				return _settings.GetString(SettingsPath_ReadmeFilename, Default_ReadmeFilename);
			}
			set
			{
				_settings.WriteString(SettingsPath_ReadmeFilename, (!string.IsNullOrEmpty(value) ? value : ""));
			}
		}

		// XSNet terminal debugging?

		const string SettingsPath_DebugXSNetDriverTerminal = "Drivers/XSNet/DebugTerminal";

		public static readonly bool Default_DebugXSNetDriverTerminal = XSNetDriver.Terminal.Debug;

		public bool DebugXSNetDriverTerminal
		{
			get
			{
				return _settings.GetBool(SettingsPath_DebugXSNetDriverTerminal, Default_DebugXSNetDriverTerminal);
			}
			set
			{
				_settings.WriteBool(SettingsPath_DebugXSNetDriverTerminal, value);
			}
		}

		// XSNet terminal IO debugging?

		const string SettingsPath_DebugXSNetDriverTerminalIO = "Drivers/XSNet/DebugTerminalIO";

		public static readonly bool Default_DebugXSNetDriverTerminalIO = XSNetDriver.Terminal.DebugIO;

		public bool DebugXSNetDriverTerminalIO
		{
			get
			{
				return _settings.GetBool(SettingsPath_DebugXSNetDriverTerminalIO, Default_DebugXSNetDriverTerminalIO);
			}
			set
			{
				_settings.WriteBool(SettingsPath_DebugXSNetDriverTerminalIO, value);
			}
		}

		// XSNet terminal receiver debugging?

		const string SettingsPath_DebugXSNetDriverTerminalReceiver = "Drivers/XSNet/DebugTerminalReceiver";

		public static readonly bool Default_DebugXSNetDriverTerminalReceiver = XSNetDriver.Terminal.DebugReceiver;

		public bool DebugXSNetDriverTerminalReceiver
		{
			get
			{
				return _settings.GetBool(SettingsPath_DebugXSNetDriverTerminalReceiver, Default_DebugXSNetDriverTerminalReceiver);
			}
			set
			{
				_settings.WriteBool(SettingsPath_DebugXSNetDriverTerminalReceiver, value);
			}
		}
		// Serial number column visible?

		const string SettingsPath_SerialNumberColumnVisible = "Advanced/SerialNumberColumnVisible";

		public const bool Default_SerialNumberColumnVisible = false;

		public bool SerialNumberColumnVisible
		{
			get
			{
				return _settings.GetBool(SettingsPath_SerialNumberColumnVisible, Default_SerialNumberColumnVisible);
			}
			set
			{
				_settings.WriteBool(SettingsPath_SerialNumberColumnVisible, value);
			}
		}

		// Product type column visible?

		const string SettingsPath_ProductTypeColumnVisible = "Advanced/ProductTypeColumnVisible";

		public const bool Default_ProductTypeColumnVisible = true;

		public bool ProductTypeColumnVisible
		{
			get
			{
				return _settings.GetBool(SettingsPath_ProductTypeColumnVisible, Default_ProductTypeColumnVisible);
			}
			set
			{
				_settings.WriteBool(SettingsPath_ProductTypeColumnVisible, value);
			}
		}

		// XSNet driver debugging?

		const string SettingsPath_DebugXSNetDriver = "Drivers/XSNet/Debug";

		public static readonly bool Default_DebugXSNetDriver = XSNetDriver.Debug;

		public bool DebugXSNetDriver
		{
			get
			{
				return _settings.GetBool(SettingsPath_DebugXSNetDriver, Default_DebugXSNetDriver);
			}
			set
			{
				_settings.WriteBool(SettingsPath_DebugXSNetDriver, value);
			}
		}

		// XSNet driver ignored line debugging?

		const string SettingsPath_DebugXSNetDriverIgnoredLines = "Drivers/XSNet/DebugIgnoredLines";

		public static readonly bool Default_DebugXSNetDriverIgnoredLines = XSNetDriver.DebugIgnoredLines;

		public bool DebugXSNetDriverIgnoredLines
		{
			get
			{
				return _settings.GetBool(SettingsPath_DebugXSNetDriverIgnoredLines, Default_DebugXSNetDriverIgnoredLines);
			}
			set
			{
				_settings.WriteBool(SettingsPath_DebugXSNetDriverIgnoredLines, value);
			}
		}

		// Driver param definition debugging?

		const string SettingsPath_DebugDriverParamDefinitions = "Drivers/DebugParamDefinitions";

		public static readonly bool Default_DebugDriverParamDefinitions = Driver.DebugParamDefinitions;

		public bool DebugDriverParamDefinitions
		{
			get
			{
				return _settings.GetBool(SettingsPath_DebugDriverParamDefinitions, Default_DebugDriverParamDefinitions);
			}
			set
			{
				_settings.WriteBool(SettingsPath_DebugDriverParamDefinitions, value);
			}
		}

		// Task scheduler thread stop wait

		const string SettingsPath_TaskSchedulerThreadStopWaitMilliseconds = "Advanced/TaskSchedulerThreadStopWaitMilliseconds";

		/// <summary>
		/// Apply hands this to Obnenex.Task.Scheduler.ThreadStopWaitMilliseconds and stores the
		/// value the scheduler then reports.
		/// </summary>
		public const int Default_TaskSchedulerThreadStopWaitMilliseconds = -1;

		public int TaskSchedulerThreadStopWaitMilliseconds
		{
			get
			{
				return _settings.GetInt(SettingsPath_TaskSchedulerThreadStopWaitMilliseconds, Default_TaskSchedulerThreadStopWaitMilliseconds);
			}
			set
			{
				_settings.WriteInt(SettingsPath_TaskSchedulerThreadStopWaitMilliseconds, value);
			}
		}

		// List of brands made by Obnenex or its subsidiaries
		// These brands display their identity in the SPI discover message's

		const string SettingsPath_OurBrands = "Advanced/OurBrands";

		/// <summary>
		/// Private and static, so it cannot be changed from outside. It is the whole fallback
		/// string, and the getter splits it exactly like a stored value.
		/// </summary>
		private static string Default_OurBrandsString = "Bratetra,Obnenex,MIRAVIO,Lorrifen,DALVOFEN,Bratetra-DALVOFEN";

		/// <summary>
		/// The same character is used to join and to split, so a brand name containing a comma
		/// would be read back as two brands.
		/// </summary>
		const char OurBrandsStringSeparator = ',';

		public List<string> OurBrands
		{
			set
			{
				// Brands are joined with a bare comma and no spaces. The length check keeps a
				// separator from being placed before the first brand.
				StringBuilder stringBuilder = new StringBuilder();
				// The value must not be null, because enumerating null throws. An empty list
				// writes an empty string.
				foreach (string brand in value)
				{
					if(stringBuilder.Length > 0)
					{
						stringBuilder.Append(OurBrandsStringSeparator);
					}
					stringBuilder.Append(brand);
				}
				_settings.WriteString(SettingsPath_OurBrands, stringBuilder.ToString());
			}
			get
			{
				// Split keeps empty parts. A stored empty string therefore gives a one-element
				// list holding an empty brand, and a trailing comma adds an empty entry at the
				// end.
				string[] brands = _settings.GetString(SettingsPath_OurBrands, Default_OurBrandsString).Split(OurBrandsStringSeparator);
				List<string> brandList = new List<string>();
				foreach (string brand in brands)
				{
					// Trimming makes A , B read the same as A,B.
					brandList.Add(brand.Trim());
				}
				// A new list is built on every call, so editing it has no effect until it is
				// assigned back through the setter.
				return brandList;
			}
		}

		// HTTP debugging?

		const string SettingsPath_DebugHttp = "Advanced/DebugHttp";

		public static readonly bool Default_DebugHttp = Obnenex.Http.Debug;

		public bool DebugHttp
		{
			get
			{
				return _settings.GetBool(SettingsPath_DebugHttp, Default_DebugHttp);
			}
			set
			{
				_settings.WriteBool(SettingsPath_DebugHttp, value);
			}
		}

		// Is using subsidiary DC services library allowed to upload firmware files that are identical to
		// existing firmware files on device?

		const string SettingsPath_SpiDcServicesUploadDifferentFirmwareFilesOnly = "Drivers/SPI/DcServicesUploadDifferentFirmwareFilesOnly";

		public static readonly bool Default_SpiDcServicesUploadDifferentFirmwareFilesOnly = true;

		public bool SpiDcServicesUploadDifferentFirmwareFilesOnly
		{
			get
			{
				return _settings.GetBool(SettingsPath_SpiDcServicesUploadDifferentFirmwareFilesOnly, Default_SpiDcServicesUploadDifferentFirmwareFilesOnly);
			}
			set
			{
				_settings.WriteBool(SettingsPath_SpiDcServicesUploadDifferentFirmwareFilesOnly, value);
			}
		}

		// Is using subsidiary DC services library allowed to simulate uploading firmware files?

		const string SettingsPath_SpiDcServicesSimulateUploadFirmwareFiles = "Drivers/SPI/DcServicesSimulateUploadFirmwareFiles";

		public static readonly bool Default_SpiDcServicesSimulateUploadFirmwareFiles = false;

		public bool SpiDcServicesSimulateUploadFirmwareFiles
		{
			get
			{
				return _settings.GetBool(SettingsPath_SpiDcServicesSimulateUploadFirmwareFiles, Default_SpiDcServicesSimulateUploadFirmwareFiles);
			}
			set
			{
				_settings.WriteBool(SettingsPath_SpiDcServicesSimulateUploadFirmwareFiles, value);
			}
		}
		// Record video device settings (PTZ positions etc.)?

		const string SettingsPath_VideoRecordingEnabled = "Advanced/VideoRecordingEnabled";

		public static readonly bool Default_VideoRecordingEnabled = false;

		public bool VideoRecordingEnabled
		{
			get
			{
				return _settings.GetBool(SettingsPath_VideoRecordingEnabled, Default_VideoRecordingEnabled);
			}
			set
			{
				_settings.WriteBool(SettingsPath_VideoRecordingEnabled, value);
			}
		}

		// Show diag events?

		const string SettingsPath_DiagEventsEnabled = "Advanced/DiagEventsEnabled";

		public static readonly bool Default_DiagEventsEnabled = false;

		public bool DiagEventsEnabled
		{
			get
			{
				return _settings.GetBool(SettingsPath_DiagEventsEnabled, Default_DiagEventsEnabled);
			}
			set
			{
				_settings.WriteBool(SettingsPath_DiagEventsEnabled, value);
			}
		}

		// Enabled profilers

		const string SettingsPath_Profilers = "Advanced/Profilers";

		/// <summary>
		/// A comma-separated list of profiler names held as one string; this class neither splits
		/// nor checks it.
		/// </summary>
		public static readonly string Default_Profilers = "Document.Close,Device.Stop,Task.Stop,DeviceDetector.Stop";

		public string Profilers
		{
			get
			{
				return _settings.GetString(SettingsPath_Profilers, Default_Profilers);
			}
			set
			{
				_settings.WriteString(SettingsPath_Profilers, value);
			}
		}

		// Profiler minimum elapsed time in ms

		const string SettingsPath_ProfilerMinElapsedTimeMilliseconds = "Advanced/ProfilerMinElapsedTimeMilliseconds";

		public static readonly int Default_ProfilerMinElapsedTimeMilliseconds = 100;

		public int ProfilerMinElapsedTimeMilliseconds
		{
			get
			{
				return _settings.GetInt(SettingsPath_ProfilerMinElapsedTimeMilliseconds, Default_ProfilerMinElapsedTimeMilliseconds);
			}
			set
			{
				_settings.WriteInt(SettingsPath_ProfilerMinElapsedTimeMilliseconds, value);
			}
		}

		// Send MX broadcast requests to limited or unlimited IP address, using Windows socket API or class?
		// The limited IP address is like NETWORK.255.255 for a 255.255.0.0 subnetmask,
		// the unlimited IP address is always 255.255.255.255.

		const string SettingsPath_MxSendUnlimitedBroadcast = "Drivers/MX/SendUnlimitedBroadcast";

		public static readonly bool Default_MxSendUnlimitedBroadcast = true;

		public bool MxSendUnlimitedBroadcast
		{
			get
			{
				return _settings.GetBool(SettingsPath_MxSendUnlimitedBroadcast, Default_MxSendUnlimitedBroadcast);
			}
			set
			{
				_settings.WriteBool(SettingsPath_MxSendUnlimitedBroadcast, value);
			}
		}

		// Mx driver debugging

		const string SettingsPath_DebugMx = "Drivers/MX/Debug";

		public static readonly bool Default_DebugMx = false;

		public bool DebugMx
		{
			get
			{
				return _settings.GetBool(SettingsPath_DebugMx, Default_DebugMx);
			}
			set
			{
				_settings.WriteBool(SettingsPath_DebugMx, value);
			}
		}

		// Mx command debugging

		const string SettingsPath_DebugMxCommand = "Advanced/DebugMxCommand";

		public static readonly bool Default_DebugMxCommand = false;

		public bool DebugMxCommand
		{
			get
			{
				return _settings.GetBool(SettingsPath_DebugMxCommand, Default_DebugMxCommand);
			}
			set
			{
				_settings.WriteBool(SettingsPath_DebugMxCommand, value);
			}
		}

		// Mx device debugging

		const string SettingsPath_DebugMxDevice = "Advanced/DebugMxDevice";

		public static readonly bool Default_DebugMxDevice = false;

		public bool DebugMxDevice
		{
			get
			{
				return _settings.GetBool(SettingsPath_DebugMxDevice, Default_DebugMxDevice);
			}
			set
			{
				_settings.WriteBool(SettingsPath_DebugMxDevice, value);
			}
		}

		// MxManager debugging

		const string SettingsPath_DebugMxManager = "Drivers/MX/DebugManager";

		public static readonly bool Default_DebugMxManager = false;

		public bool DebugMxManager
		{
			get
			{
				return _settings.GetBool(SettingsPath_DebugMxManager, Default_DebugMxManager);
			}
			set
			{
				_settings.WriteBool(SettingsPath_DebugMxManager, value);
			}
		}

		// MxSocket debugging

		const string SettingsPath_DebugMxSocket = "Drivers/MX/DebugSocket";

		public static readonly bool Default_DebugMxSocket = false;

		public bool DebugMxSocket
		{
			get
			{
				return _settings.GetBool(SettingsPath_DebugMxSocket, Default_DebugMxSocket);
			}
			set
			{
				_settings.WriteBool(SettingsPath_DebugMxSocket, value);
			}
		}

		// MxSocketConnection debugging

		const string SettingsPath_DebugMxSocketConnection = "Drivers/MX/DebugSocketConnection";

		public static readonly bool Default_DebugMxSocketConnection = false;

		public bool DebugMxSocketConnection
		{
			get
			{
				return _settings.GetBool(SettingsPath_DebugMxSocketConnection, Default_DebugMxSocketConnection);
			}
			set
			{
				_settings.WriteBool(SettingsPath_DebugMxSocketConnection, value);
			}
		}

		// MxSocketConnectionSendPdu debugging

		const string SettingsPath_DebugMxSocketConnectionSendPdu = "Drivers/MX/DebugSocketConnectionSendPdu";

		public static readonly bool Default_DebugMxSocketConnectionSendPdu = false;

		public bool DebugMxSocketConnectionSendPdu
		{
			get
			{
				return _settings.GetBool(SettingsPath_DebugMxSocketConnectionSendPdu, Default_DebugMxSocketConnectionSendPdu);
			}
			set
			{
				_settings.WriteBool(SettingsPath_DebugMxSocketConnectionSendPdu, value);
			}
		}

		// MxSocketConnectionReceivedPdu debugging

		const string SettingsPath_DebugMxSocketConnectionReceivedPdu = "Drivers/MX/DebugSocketConnectionReceivedPdu";

		public static readonly bool Default_DebugMxSocketConnectionReceivedPdu = false;

		public bool DebugMxSocketConnectionReceivedPdu
		{
			get
			{
				return _settings.GetBool(SettingsPath_DebugMxSocketConnectionReceivedPdu, Default_DebugMxSocketConnectionReceivedPdu);
			}
			set
			{
				_settings.WriteBool(SettingsPath_DebugMxSocketConnectionReceivedPdu, value);
			}
		}

		// MxSocketServer debugging

		const string SettingsPath_DebugMxSocketServer = "Drivers/MX/DebugSocketServer";

		public static readonly bool Default_DebugMxSocketServer = false;

		public bool DebugMxSocketServer
		{
			get
			{
				return _settings.GetBool(SettingsPath_DebugMxSocketServer, Default_DebugMxSocketServer);
			}
			set
			{
				_settings.WriteBool(SettingsPath_DebugMxSocketServer, value);
			}
		}

		// MxSocketServerSendPdu debugging

		const string SettingsPath_DebugMxSocketServerSendPdu = "Drivers/MX/DebugSocketServerSendPdu";

		public static readonly bool Default_DebugMxSocketServerSendPdu = false;

		public bool DebugMxSocketServerSendPdu
		{
			get
			{
				return _settings.GetBool(SettingsPath_DebugMxSocketServerSendPdu, Default_DebugMxSocketServerSendPdu);
			}
			set
			{
				_settings.WriteBool(SettingsPath_DebugMxSocketServerSendPdu, value);
			}
		}

		// MxSocketServerRcMessages debugging

		const string SettingsPath_DebugMxSocketServerRcMessages = "Drivers/MX/DebugSocketServerRcMessages";

		public static readonly bool Default_DebugMxSocketServerRcMessages = false;

		public bool DebugMxSocketServerRcMessages
		{
			get
			{
				return _settings.GetBool(SettingsPath_DebugMxSocketServerRcMessages, Default_DebugMxSocketServerRcMessages);
			}
			set
			{
				_settings.WriteBool(SettingsPath_DebugMxSocketServerRcMessages, value);
			}
		}

		// MxSocketClient debugging

		const string SettingsPath_DebugMxSocketClient = "Drivers/MX/DebugSocketClient";

		public static readonly bool Default_DebugMxSocketClient = false;

		public bool DebugMxSocketClient
		{
			get
			{
				return _settings.GetBool(SettingsPath_DebugMxSocketClient, Default_DebugMxSocketClient);
			}
			set
			{
				_settings.WriteBool(SettingsPath_DebugMxSocketClient, value);
			}
		}

		// MxSocketClientSendPdu debugging

		const string SettingsPath_DebugMxSocketClientSendPdu = "Drivers/MX/DebugSocketClientSendPdu";

		public static readonly bool Default_DebugMxSocketClientSendPdu = false;

		public bool DebugMxSocketClientSendPdu
		{
			get
			{
				return _settings.GetBool(SettingsPath_DebugMxSocketClientSendPdu, Default_DebugMxSocketClientSendPdu);
			}
			set
			{
				_settings.WriteBool(SettingsPath_DebugMxSocketClientSendPdu, value);
			}
		}

		// MxSocketClientRcMessages debugging

		const string SettingsPath_DebugMxSocketClientRcMessages = "Drivers/MX/DebugSocketClientRcMessages";

		public static readonly bool Default_DebugMxSocketClientRcMessages = false;

		public bool DebugMxSocketClientRcMessages
		{
			get
			{
				return _settings.GetBool(SettingsPath_DebugMxSocketClientRcMessages, Default_DebugMxSocketClientRcMessages);
			}
			set
			{
				_settings.WriteBool(SettingsPath_DebugMxSocketClientRcMessages, value);
			}
		}

		// The type of MX socket connection

		const string SettingsPath_MxSocketConnectionType = "Drivers/MX/SocketConnectionType";

		/// <summary>
		/// None is both the fallback for a missing key and the result for unrecognised text.
		/// </summary>
		public static readonly MxSocket.Adapter.ConnectionTypes Default_MxSocketConnectionType = MxSocket.Adapter.ConnectionTypes.None;

		public MxSocket.Adapter.ConnectionTypes MxSocketConnectionType
		{
			get
			{
				// The value is stored as the enum name and compared exactly. For example, Server
				// returns Server, while server in lower case, or a number, returns None.
				string connectionType = _settings.GetString(SettingsPath_MxSocketConnectionType, Default_MxSocketConnectionType.ToString());
				if (connectionType == MxSocket.Adapter.ConnectionTypes.None.ToString())
				{
					return MxSocket.Adapter.ConnectionTypes.None;
				}
				else if (connectionType == MxSocket.Adapter.ConnectionTypes.Client.ToString())
				{
					return MxSocket.Adapter.ConnectionTypes.Client;
				}
				else if (connectionType == MxSocket.Adapter.ConnectionTypes.Server.ToString())
				{
					return MxSocket.Adapter.ConnectionTypes.Server;
				}
				else
				{
					return MxSocket.Adapter.ConnectionTypes.None;
				}
			}
			set
			{
				// Writes the value's ToString, so any ConnectionTypes member other than the three
				// matched above would be read back as None.
				_settings.WriteString(SettingsPath_MxSocketConnectionType, value.ToString());
			}
		}

		// Allow RC connections? (If not allowed the connection is refused.)
		// Used only if MxSocketConnectionType is Server.

		const string SettingsPath_MxSocketRcServerEnabled = "Drivers/MX/SocketRcServerEnabled";

		public static readonly bool Default_MxSocketRcServerEnabled = true;

		public bool MxSocketRcServerEnabled
		{
			get
			{
				return _settings.GetBool(SettingsPath_MxSocketRcServerEnabled, Default_MxSocketRcServerEnabled);
			}
			set
			{
				_settings.WriteBool(SettingsPath_MxSocketRcServerEnabled, value);
			}
		}

		// Max number of RC connections?
		// Used only if MxSocketConnectionType is Server.

		const string SettingsPath_MxSocketMaxServerConnectionsCount = "Drivers/MX/SocketMaxServerConnectionsCount";

		public static readonly int Default_MxSocketMaxServerConnectionsCount = 10;

		public int MxSocketMaxServerConnectionsCount
		{
			get
			{
				return _settings.GetInt(SettingsPath_MxSocketMaxServerConnectionsCount, Default_MxSocketMaxServerConnectionsCount);
			}
			set
			{
				_settings.WriteInt(SettingsPath_MxSocketMaxServerConnectionsCount, value);
			}
		}

		// Allow remote RC connections (from another PC)?
		// Used only if MxSocketConnectionType is Server.

		const string SettingsPath_MxSocketRemoteServerConnectionsAllowed = "Drivers/MX/SocketRemoteServerConnectionsAllowed";

		public static readonly bool Default_MxSocketRemoteServerConnectionsAllowed = false;

		public bool MxSocketRemoteServerConnectionsAllowed
		{
			get
			{
				return _settings.GetBool(SettingsPath_MxSocketRemoteServerConnectionsAllowed, Default_MxSocketRemoteServerConnectionsAllowed);
			}
			set
			{
				_settings.WriteBool(SettingsPath_MxSocketRemoteServerConnectionsAllowed, value);
			}
		}

		// Server socket connection idle time allowed
		// Used only if MxSocketConnectionType is Server.

		const string SettingsPath_MxSocketServerConnectionIdleTimeMilliseconds = "Drivers/MX/SocketServerConnectionIdleTimeMilliseconds";

		/// <summary>
		/// In milliseconds, so the default is three minutes.
		/// </summary>
		public static readonly int Default_MxSocketServerConnectionIdleTimeMilliseconds = 180000;

		public int MxSocketServerConnectionIdleTimeMilliseconds
		{
			get
			{
				return _settings.GetInt(SettingsPath_MxSocketServerConnectionIdleTimeMilliseconds, Default_MxSocketServerConnectionIdleTimeMilliseconds);
			}
			set
			{
				_settings.WriteInt(SettingsPath_MxSocketServerConnectionIdleTimeMilliseconds, value);
			}
		}

		// Client socket connection server address (if empty, try all discovered active SD addresses)
		// Used only if MxSocketConnectionType is Client.

		const string SettingsPath_MxSocketClientConnectionServerAddress = "Drivers/MX/SocketClientConnectionServerAddress";

		public static readonly string Default_MxSocketClientConnectionServerAddress = string.Empty;

		public string MxSocketClientConnectionServerAddress
		{
			get
			{
				return _settings.GetString(SettingsPath_MxSocketClientConnectionServerAddress, Default_MxSocketClientConnectionServerAddress);
			}
			set
			{
				_settings.WriteString(SettingsPath_MxSocketClientConnectionServerAddress, value);
			}
		}
		// Debugging detected device information?

		const string SettingsPath_DebugDetectedDevices = "Advanced/DebugDetectedDevices";

		public static readonly bool Default_DebugDetectedDevices = false;

		public bool DebugDetectedDevices
		{
			get
			{
				return _settings.GetBool(SettingsPath_DebugDetectedDevices, Default_DebugDetectedDevices);
			}
			set
			{
				_settings.WriteBool(SettingsPath_DebugDetectedDevices, value);
			}
		}
		
		/// <summary>
		///  Debugging TCP/UDP communication and packet handling inside device.
		/// </summary>
		const string SettingsPath_DebugDevice = "Advanced/DebugDevice";

		public static readonly bool Default_DebugDevice = Device.Debug;

		public bool DebugDevice
		{
			get
			{
				return _settings.GetBool(SettingsPath_DebugDevice, Default_DebugDevice);
			}
			set
			{
				_settings.WriteBool(SettingsPath_DebugDevice, value);
			}
		}

		/// <summary>
		///  Debugging state.
		/// </summary>
		const string SettingsPath_DebugDeviceState = "Advanced/DebugDeviceState";

		public static readonly bool Default_DebugDeviceState = Device.DebugState;

		public bool DebugDeviceState
		{
			get
			{
				return _settings.GetBool(SettingsPath_DebugDeviceState, Default_DebugDeviceState);
			}
			set
			{
				_settings.WriteBool(SettingsPath_DebugDeviceState, value);
			}
		}

		/// <summary>
		///  Debugging substate.
		/// </summary>
		const string SettingsPath_DebugDeviceSubState = "Advanced/DebugDeviceSubState";

		public static readonly bool Default_DebugDeviceSubState = Device.DebugSubState;

		public bool DebugDeviceSubState
		{
			get
			{
				return _settings.GetBool(SettingsPath_DebugDeviceSubState, Default_DebugDeviceSubState);
			}
			set
			{
				_settings.WriteBool(SettingsPath_DebugDeviceSubState, value);
			}
		}

		/// <summary>
		///  Debugging testconnection task.
		/// </summary>
		const string SettingsPath_DebugDeviceTestConnectionTask = "Advanced/DebugDeviceTestConnectionTask";

		public static readonly bool Default_DebugDeviceTestConnectionTask = Device.TestConnectionTask.Debug;

		public bool DebugDeviceTestConnectionTask
		{
			get
			{
				return _settings.GetBool(SettingsPath_DebugDeviceTestConnectionTask, Default_DebugDeviceTestConnectionTask);
			}
			set
			{
				_settings.WriteBool(SettingsPath_DebugDeviceTestConnectionTask, value);
			}
		}

		/// <summary>
		///  Debugging get info task.
		/// </summary>
		const string SettingsPath_DebugDeviceGetInfoTask = "Advanced/DebugDeviceGetInfoTask";

		public static readonly bool Default_DebugDeviceGetInfoTask = Device.GetInfoTask.Debug;

		public bool DebugDeviceGetInfoTask
		{
			get
			{
				return _settings.GetBool(SettingsPath_DebugDeviceGetInfoTask, Default_DebugDeviceGetInfoTask);
			}
			set
			{
				_settings.WriteBool(SettingsPath_DebugDeviceGetInfoTask, value);
			}
		}

		// MxDriver debugging

		const string SettingsPath_DebugMxDriver = "Drivers/MX/DebugDriver";

		public static readonly bool Default_DebugMxDriver = false;

		public bool DebugMxDriver
		{
			get
			{
				return _settings.GetBool(SettingsPath_DebugMxDriver, Default_DebugMxDriver);
			}
			set
			{
				_settings.WriteBool(SettingsPath_DebugMxDriver, value);
			}
		}

		/// <summary>
		/// Time in ms to wait for a direct response. 
		/// 
		/// ResponseTimeout applies to all requests
		/// ResponseExtraTimeout applies to all requests that are sent multiple times
		/// GetDirectResponseTimeout applies to all "single device" device info requests
		/// GetWildcardResponseTimeout applies to all "all device" device info requests
		/// </summary>
		const string SettingsPath_MxRequestResponseTimeoutMilliseconds = "Drivers/MX/RequestResponseTimeoutMilliseconds";

		public static readonly int Default_MxRequestResponseTimeoutMilliseconds = 5000;

		public int MxRequestResponseTimeoutMilliseconds
		{
			get
			{
				// Apply copies this into MxRequest.ResponseTimeoutMilliseconds and the extra
				// timeout into MxRequest.ExtraResponseTimeoutMilliseconds. The direct and wildcard
				// timeouts below go to MxDriver instead.
				return _settings.GetInt(SettingsPath_MxRequestResponseTimeoutMilliseconds, Default_MxRequestResponseTimeoutMilliseconds);
			}
			set
			{
				_settings.WriteInt(SettingsPath_MxRequestResponseTimeoutMilliseconds, value);
			}
		}

		const string SettingsPath_MxRequestExtraResponseTimeoutMilliseconds = "Drivers/MX/RequestExtraResponseTimeoutMilliseconds";

		public static readonly int Default_MxRequestExtraResponseTimeoutMilliseconds = 2000;

		public int MxRequestExtraResponseTimeoutMilliseconds
		{
			get
			{
				return _settings.GetInt(SettingsPath_MxRequestExtraResponseTimeoutMilliseconds, Default_MxRequestExtraResponseTimeoutMilliseconds);
			}
			set
			{
				_settings.WriteInt(SettingsPath_MxRequestExtraResponseTimeoutMilliseconds, value);
			}
		}

		const string SettingsPath_MxDriverDirectRequestResponseTimeoutMilliseconds = "Drivers/MX/DirectRequestResponseTimeoutMilliseconds";

		public static readonly int Default_MxDriverDirectRequestResponseTimeoutMilliseconds = 3000;

		public int MxDriverDirectRequestResponseTimeoutMilliseconds
		{
			get
			{
				return _settings.GetInt(SettingsPath_MxDriverDirectRequestResponseTimeoutMilliseconds, Default_MxDriverDirectRequestResponseTimeoutMilliseconds);
			}
			set
			{
				_settings.WriteInt(SettingsPath_MxDriverDirectRequestResponseTimeoutMilliseconds, value);
			}
		}

		const string SettingsPath_MxDriverWildcardRequestResponseTimeoutMilliseconds = "Drivers/MX/WildcardRequestResponseTimeoutMilliseconds";

		public static readonly int Default_MxDriverWildcardRequestResponseTimeoutMilliseconds = 3000;

		public int MxDriverWildcardRequestResponseTimeoutMilliseconds
		{
			get
			{
				return _settings.GetInt(SettingsPath_MxDriverWildcardRequestResponseTimeoutMilliseconds, Default_MxDriverWildcardRequestResponseTimeoutMilliseconds);
			}
			set
			{
				_settings.WriteInt(SettingsPath_MxDriverWildcardRequestResponseTimeoutMilliseconds, value);
			}
		}

		// DC Legacy driver debugging

		const string SettingsPath_DebugDcLegacy = "Detectors/DcLegacy/Debug";

		public static readonly bool Default_DebugDcLegacy = false;

		public bool DebugDcLegacy
		{
			get
			{
				return _settings.GetBool(SettingsPath_DebugDcLegacy, Default_DebugDcLegacy);
			}
			set
			{
				_settings.WriteBool(SettingsPath_DebugDcLegacy, value);
			}
		}

		// UPnP detection timeout in ms

		const string SettingsPath_UPnPDetectionTimeout = "Detectors/UPnP/DetectionTimeout";

		public const int Default_UPnPDetectionTimeout = 30000;

		public int UPnPDetectionTimeout
		{
			get
			{
				// Although it is named for UPnP, Apply sends this to
				// DeviceDetector.DetectionTimeoutMilliseconds and reads it back from there.
				return _settings.GetInt(SettingsPath_UPnPDetectionTimeout, Default_UPnPDetectionTimeout);
			}
			set
			{
				_settings.WriteInt(SettingsPath_UPnPDetectionTimeout, value);
			}
		}

		// Report UPnP detection timeout?

		const string SettingsPath_ReportUPnPDetectionTimeout = "Detectors/UPnP/ReportDetectionTimeout";

		public const bool Default_ReportUPnPDetectionTimeout = true;

		public bool ReportUPnPDetectionTimeout
		{
			get
			{
				return _settings.GetBool(SettingsPath_ReportUPnPDetectionTimeout, Default_ReportUPnPDetectionTimeout);
			}
			set
			{
				_settings.WriteBool(SettingsPath_ReportUPnPDetectionTimeout, value);
			}
		}

		// UPnP troubleshooting

		const string SettingsPath_UPnPTroubleshootingFilename = "Detectors/UPnP/TroubleshootingFilename";

		public string Default_UPnPTroubleshootingFilename = "UPnPTroubleshooting.pdf";

		public string UPnPTroubleshootingFilename
		{
			get
			{
				return _settings.GetString(SettingsPath_UPnPTroubleshootingFilename, Default_UPnPTroubleshootingFilename);
			}
			set
			{
				_settings.WriteString(SettingsPath_UPnPTroubleshootingFilename, (!string.IsNullOrEmpty(value) ? value : ""));
			}
		}

		// Use WindowsUPnP?

		const string SettingsPath_UseWindowsUPnP = "Detectors/UPnP/UseWindowsUPnP";

		public static readonly bool Default_UseWindowsUPnP = UPnP.UseWindowsUPnP;

		public bool UseWindowsUPnP
		{
			get
			{
				// Apply sets UPnP.UseWindowsUPnP from this key and UPnP.UseMyUPnP from its own
				// key; nothing in this class stops both from being on.
				return _settings.GetBool(SettingsPath_UseWindowsUPnP, Default_UseWindowsUPnP);
			}
			set
			{
				_settings.WriteBool(SettingsPath_UseWindowsUPnP, value);
			}
		}

		// Use MyUPnP?

		const string SettingsPath_UseMyUPnP = "Detectors/UPnP/UseMyUPnP";

		public static readonly bool Default_UseMyUPnP = UPnP.UseMyUPnP;

		public bool UseMyUPnP
		{
			get
			{
				return _settings.GetBool(SettingsPath_UseMyUPnP, Default_UseMyUPnP);
			}
			set
			{
				_settings.WriteBool(SettingsPath_UseMyUPnP, value);
			}
		}

		// Driver discovery order

		const string SettingsPath_AutoDetectDriversOrderCount = "Drivers/AutoDetect/Order/Count";
		/// <summary>
		/// Item keys here start at 0, so a stored Count of 5 means Item0 to Item4.
		/// </summary>
		const string SettingsPath_AutoDetectDriversOrderAtX = "Drivers/AutoDetect/Order/Item{0}";

		/// <summary>
		/// Public, static and mutable. When no usable order is stored,
		/// DetermineAutoDetectDriversOrder uses this list object itself, so drivers appended there
		/// end up in this default list too.
		/// </summary>
		public static List<string> Default_AutoDetectDriversOrder = new List<string>
		{
			// Device drivers
				"SPI",
				"ISAPI",
				"DC",
				"MX",
				"XSNet",
		};

		/// <summary>
		/// Drivers that should not be part of the auto-detect order.
		/// </summary>
		public static List<string> Default_AutoDetectDriversExcludeList = new List<string>
		{
			// Unmaintained non-device drivers
				"MAPI",
			// Partially maintained non-device drivers
				"SNMP"
		};

		const string SettingsPath_AutoDetectDriversExcludeListCount = "Drivers/AutoDetect/ExcludeList/Count";
		const string SettingsPath_AutoDetectDriversExcludeListAtX = "Drivers/AutoDetect/ExcludeList/Item{0}";

		/// <summary>
		/// Static, so the order is built once per process and shared by every Options instance,
		/// whichever instance's store was used to build it.
		/// </summary>
		private static List<string> _AutoDetectDriversOrder = null;
		/// <summary>
		/// Guards the one-time build, so two threads calling DetermineAutoDetectDriversOrder
		/// together cannot both fill the list.
		/// </summary>
		private static object AutoDetectDriversOrderLock = new object();

		public List<string> AutoDetectDriversOrder
		{
			get
			{
				// Null until DetermineAutoDetectDriversOrder has run. It returns the shared list
				// itself, and the read takes no lock.
				return _AutoDetectDriversOrder;
			}
		}

		/// <summary>
		/// Determine auto-detection driver order.
		/// </summary>
		public void DetermineAutoDetectDriversOrder()
		{
			// Builds the order in three steps: load the stored order or the default, load the
			// stored exclude list or the default, then append drivers the manager knows that are
			// neither listed nor excluded, and write the result back.
			lock (AutoDetectDriversOrderLock)
			{
				// Later calls do nothing, even from another instance, so stored-order changes made
				// after the first call take effect only in a new process.
				if (_AutoDetectDriversOrder == null)
				{
					// A missing Count and a stored 0 both select the built-in order.
					int count = _settings.GetInt(SettingsPath_AutoDetectDriversOrderCount, 0);
					if (count == 0)
					{
						// The default list is assigned by reference, not copied.
						_AutoDetectDriversOrder = Default_AutoDetectDriversOrder;
					}
					else
					{
						_AutoDetectDriversOrder = new List<string>();
						for(int i = 0; i < count; i++)
						{
							// The null fallback lets missing and empty items be skipped alike by
							// the IsNullOrEmpty test below.
							string driverName = _settings.GetString(string.Format(SettingsPath_AutoDetectDriversOrderAtX, i), null);
							if (!string.IsNullOrEmpty(driverName))
							{
								_AutoDetectDriversOrder.Add(driverName);
							}
						}
						// If every stored item was empty, the built-in order is used instead,
						// again by reference.
						if (_AutoDetectDriversOrder.Count == 0)
						{
							_AutoDetectDriversOrder = Default_AutoDetectDriversOrder;
						}
					}

					// Exclude list

					List<string> excludeList = null;
					// A stored exclude list replaces the built-in one completely rather than
					// adding to it. Saving an exclude list without the built-in entries therefore
					// lets those drivers be appended.
					int excludeListCount = _settings.GetInt(SettingsPath_AutoDetectDriversExcludeListCount, 0);
					if (excludeListCount == 0)
					{
						excludeList = Default_AutoDetectDriversExcludeList;
					}
					else
					{
						excludeList = new List<string>();
						for (int i = 0; i < excludeListCount; i++)
						{
							// Exclude items also start at Item0, and empty names are skipped.
							// Unlike the order, an exclude list whose items are all empty stays
							// empty instead of falling back to the default.
							string driverName = _settings.GetString(string.Format(SettingsPath_AutoDetectDriversExcludeListAtX, i), null);
							if (!string.IsNullOrEmpty(driverName))
							{
								excludeList.Add(driverName);
							}
						}
					}

					// Add any new drivers that aren't listed in the settings to the end of the list; except for drivers in the exclude list

					foreach(string driverName in Driver.Manager.DriverNames)
					{
						// List.Find returns null for an absent string, and that is the not-found
						// test here. The exclude list is consulted only for drivers missing from
						// the order, so an excluded driver already in a stored order stays in it.
						if (_AutoDetectDriversOrder.Find((string x) => { return x == driverName; }) == null)
						{
							if (excludeList.Find((string x) => { return x == driverName; }) == null)
							{
								// Example: with the built-in order and manager names SPI, SNMP and
								// Foo, SPI is already listed, SNMP is skipped as excluded, and Foo
								// is appended as the sixth entry.
								_AutoDetectDriversOrder.Add(driverName);
							}
						}
					}
					// The full order, appended drivers included, is written back with its new
					// Count, so the next start reads them as stored entries. The exclude list is
					// never written here.
					count = _AutoDetectDriversOrder.Count;
					_settings.WriteInt(SettingsPath_AutoDetectDriversOrderCount, count);
					for (int i = 0; i < count; i++)
					{
						_settings.WriteString(string.Format(SettingsPath_AutoDetectDriversOrderAtX, i), _AutoDetectDriversOrder[i]);
					}
				}
			}
		}

		// Device detector timer interval in ms

		const string SettingsPath_DetectorsPollIntervalMilliseconds = "Detectors/PollIntervalMilliseconds";

		/// <summary>
		/// Sixty seconds in milliseconds. Apply divides it by 1000 for the managers that take
		/// seconds.
		/// </summary>
		public static readonly int Default_DetectorsPollIntervalMilliseconds = 1000 * 60;

		public int DetectorsPollIntervalMilliseconds
		{
			get
			{
				// Apply feeds this one value to several detection managers and to Mx.IdleTime.
				return _settings.GetInt(SettingsPath_DetectorsPollIntervalMilliseconds, Default_DetectorsPollIntervalMilliseconds);
			}
			set
			{
				_settings.WriteInt(SettingsPath_DetectorsPollIntervalMilliseconds, value);
			}
		}

		/// <summary>
		/// Link to web page that has newest version
		/// </summary>
		public const string Old20180412_Default_UpdatesUrl = "https://www.group-vendor.example/support/software";
		public const string Default_UpdatesUrl = "https://vendor.example/downloads/software/";
		const string SettingsPath_UpdatesUrl = "Web/UpdatesUrl";
		public string UpdatesUrl
		{
			set
			{
				_settings.WriteString(SettingsPath_UpdatesUrl, value);
			}
			get
			{
				string url = _settings.GetString(SettingsPath_UpdatesUrl, Default_UpdatesUrl);
				// A stored value equal to the older constant, ignoring case, is returned as the
				// current default. Because Apply writes UpdatesUrl back, that replacement then
				// reaches the store.
				if (url.ToLower() == Old20180412_Default_UpdatesUrl.ToLower())
				{
					url = Default_UpdatesUrl;
				}
				return url;
			}
		}

		/// <summary>
		/// GARTETRO.exe -> Help -> SWMF FAQ...
		/// </summary>
		public const string Default_FaqUrl = "https://helpdesk.vendor.example/hc/en-gb/sections/115000341573-SDM-Device-Manager";
		const string SettingsPath_FaqUrl = "Web/FaqUrl";
		public string FaqUrl
		{
			set
			{
				_settings.WriteString(SettingsPath_FaqUrl, value);
			}
			get
			{
				// Unlike UpdatesUrl and HomePageUrl, no older value is remapped here.
				return _settings.GetString(SettingsPath_FaqUrl, Default_FaqUrl);
			}
		}

		/// <summary>
		/// Obnenex Device Manager is a s/w tool of Obnenex
		/// </summary>
		public const string Old20180412_Default_HomePageUrl = "http://www.group-vendor.example";
		public const string Default_HomePageUrl = "https://vendor.example/";
		const string SettingsPath_HomePageUrl = "Web/HomePageUrl";
		public string HomePageUrl
		{
			set
			{
				_settings.WriteString(SettingsPath_HomePageUrl, value);
			}
			get
			{
				string url = _settings.GetString(SettingsPath_HomePageUrl, Default_HomePageUrl);
				// Same remapping as UpdatesUrl, but against the older home page constant.
				if (url.ToLower() == Old20180412_Default_HomePageUrl.ToLower())
				{
					url = Default_HomePageUrl;
				}
				return url;
			}
		}

		// Enabled logging when file opened is configured?

		const string SettingsPath_LoggingLogFile = "Logging/LogFile";

		public const string Default_LoggingLogFile = "Logging.csv";

		public string LoggingLogFile
		{
			get
			{
				return _settings.GetString(SettingsPath_LoggingLogFile, Default_LoggingLogFile);
			}
			set
			{
				_settings.WriteString(SettingsPath_LoggingLogFile, value);
			}
		}

		// Enabled logging interval (in seconds)

		const string SettingsPath_LoggingIntervalSeconds = "Logging/IntervalSeconds";

		/// <summary>
		/// In seconds, unlike the millisecond intervals elsewhere in this class.
		/// </summary>
		public const int Default_LoggingIntervalSeconds = 10;

		public int LoggingIntervalSeconds
		{
			get
			{
				return _settings.GetInt(SettingsPath_LoggingIntervalSeconds, Default_LoggingIntervalSeconds);
			}
			set
			{
				_settings.WriteInt(SettingsPath_LoggingIntervalSeconds, value);
			}
		}

		// Filename of video control installer on distribution media or in download location

		const string SettingsPath_VideoControlInstallerFilename = "Video/VideoControlInstallerFilename";

		public const string Default_VideoControlInstallerFilename = "Obnenex Controls SDK.msi";

		public string VideoControlInstallerFilename
		{
			get
			{
				return Default_VideoControlInstallerFilename;
			}
			set
			{
				_settings.WriteString(SettingsPath_VideoControlInstallerFilename, value);
			}
		}
		#endregion
		#region Applying

		/// <summary>
		/// Apply settings to the corresponding variables all over the place.
		/// Sometimes it also modifies those settings like in the case of range limiting.
		/// </summary>
		public void Apply()
		{
			// A self-assignment runs the getter and then the setter, so the effective value,
			// fallback included, is written to the store. Every line below that assigns a property
			// to itself does only this.
			DeviceListSortMode = DeviceListSortMode;
			// Runtime switches are set from the store and then read back into it. If a switch's
			// setter adjusts a value, the store ends up holding what the runtime actually uses.
			Obnenex.SystemLog.LogLevel = SystemLogLevel;
			// An unrecognised stored level arrives here as Verbose, so this write also replaces
			// the unrecognised text.
			SystemLogLevel = Obnenex.SystemLog.LogLevel;
			Obnenex.SystemLog.MaxLineCount = SystemLogMaxLineCount;
			SystemLogMaxLineCount = Obnenex.SystemLog.MaxLineCount;
			SystemLogServerConnectionEnabled = SystemLogServerConnectionEnabled;
			SystemLogServerHostname = SystemLogServerHostname;
			SystemLogServerPort = SystemLogServerPort;
			SystemLogServerReconnectDelay = SystemLogServerReconnectDelay;
			EnableSyslogServer = EnableSyslogServer;
			Device.DisconnectedTimeout = DeviceDisconnectedTimeout;
			DeviceDisconnectedTimeout = Device.DisconnectedTimeout;
			Device.ConnectedIdleTimeout = DeviceConnectedIdleTimeout;
			DeviceConnectedIdleTimeout = Device.ConnectedIdleTimeout;
			Obnenex.Device.LockMillisecondsTimeout = DeviceLockTimeout;
			DeviceLockTimeout = Obnenex.Device.LockMillisecondsTimeout;
			Obnenex.Device.Manager.Debug = DebugDeviceManager;
			DebugDeviceManager = Obnenex.Device.Manager.Debug;
			Obnenex.Device.Manager.DebugLocking = DebugDeviceManagerLocking;
			DebugDeviceManagerLocking = Obnenex.Device.Manager.DebugLocking;
			Obnenex.Task.Debug = DebugTask;
			DebugTask = Obnenex.Task.Debug;
			Obnenex.Task.DebugLocking = DebugTaskLocking;
			DebugTaskLocking = Obnenex.Task.DebugLocking;
			Obnenex.Task.LockMillisecondsTimeout = TaskLockTimeout;
			TaskLockTimeout = Obnenex.Task.LockMillisecondsTimeout;
			SpiDriver.SystemRebootTimeout = SpiDriverSystemRebootTimeout;
			SpiDriverSystemRebootTimeout = SpiDriver.SystemRebootTimeout;
			ReadmeFilename = ReadmeFilename;
			DeviceDetector.DetectionTimeoutMilliseconds = UPnPDetectionTimeout;
			UPnPDetectionTimeout = DeviceDetector.DetectionTimeoutMilliseconds;
			ReportUPnPDetectionTimeout = ReportUPnPDetectionTimeout;
			UPnPTroubleshootingFilename = UPnPTroubleshootingFilename;
			// Reading and writing the URL here turns a stored older default into the current one
			// in the store.
			UpdatesUrl = UpdatesUrl;
			FaqUrl = FaqUrl;
			HomePageUrl = HomePageUrl;
			AutoDetectionEnabledAfterStartup = AutoDetectionEnabledAfterStartup;
			AutoDetectionEnabledAfterFileOpened = AutoDetectionEnabledAfterFileOpened;
			XSNetDriver.Terminal.Debug = DebugXSNetDriverTerminal;
			DebugXSNetDriverTerminal = XSNetDriver.Terminal.Debug;
			XSNetDriver.Terminal.DebugIO = DebugXSNetDriverTerminalIO;
			DebugXSNetDriverTerminalIO = XSNetDriver.Terminal.DebugIO;
			XSNetDriver.Terminal.DebugReceiver= DebugXSNetDriverTerminalReceiver;
			DebugXSNetDriverTerminalReceiver = XSNetDriver.Terminal.DebugReceiver;
			SerialNumberColumnVisible = SerialNumberColumnVisible;
			ProductTypeColumnVisible = ProductTypeColumnVisible;
			LoggingLogFile = LoggingLogFile;
			LoggingIntervalSeconds = LoggingIntervalSeconds;
			XSNetDriver.Debug = DebugXSNetDriver;
			DebugXSNetDriver = XSNetDriver.Debug;
			XSNetDriver.DebugIgnoredLines = DebugXSNetDriverIgnoredLines;
			DebugXSNetDriverIgnoredLines = XSNetDriver.DebugIgnoredLines;
			Driver.DebugParamDefinitions = DebugDriverParamDefinitions;
			DebugDriverParamDefinitions = Driver.DebugParamDefinitions;
			Device.ShowDriverNameInStatus = ShowDriverNameInStatus;
			ShowDriverNameInStatus = Device.ShowDriverNameInStatus;
			Device.ShowCheckConnectionStatus= ShowCheckConnectionStatus;
			ShowCheckConnectionStatus= Device.ShowCheckConnectionStatus;
			Obnenex.Task.Scheduler.ThreadStopWaitMilliseconds = TaskSchedulerThreadStopWaitMilliseconds;
			TaskSchedulerThreadStopWaitMilliseconds = Obnenex.Task.Scheduler.ThreadStopWaitMilliseconds;
			// Splitting and rejoining normalises the stored brand text; for example, A , B becomes
			// A,B.
			OurBrands = OurBrands;
			ShowFirmwareVersionColumn = ShowFirmwareVersionColumn;
			ShowSubnetMaskColumn = ShowSubnetMaskColumn;
			ShowDefaultGatewayColumn = ShowDefaultGatewayColumn;
			UPnP.UseWindowsUPnP = UseWindowsUPnP;
			UseWindowsUPnP = UPnP.UseWindowsUPnP;
			UPnP.UseMyUPnP = UseMyUPnP;
			UseMyUPnP = UPnP.UseMyUPnP;
			Obnenex.Http.Debug = DebugHttp;
			DebugHttp = Obnenex.Http.Debug;
			SpiDcServices.UploadDifferentFirmwareFilesOnly = SpiDcServicesUploadDifferentFirmwareFilesOnly;
			SpiDcServicesUploadDifferentFirmwareFilesOnly = SpiDcServices.UploadDifferentFirmwareFilesOnly;
			SpiDcServices.SimulateUploadFirmwareFiles = SpiDcServicesSimulateUploadFirmwareFiles;
			SpiDcServicesSimulateUploadFirmwareFiles = SpiDcServices.SimulateUploadFirmwareFiles;
			VideoRecordingEnabled = VideoRecordingEnabled;
			UpdateDevicesListViewDelayMilliseconds = UpdateDevicesListViewDelayMilliseconds;
			DiagEventsEnabled = DiagEventsEnabled;
			Profilers = Profilers;
			// Only Document receives the stored value. Device, Task and DeviceDetector then copy
			// Document's resulting value, so Document's setter decides all four and the store gets
			// that same value. These lines must stay in this order.
			Document.Profiler_MinElapsedTimeMilliseconds = ProfilerMinElapsedTimeMilliseconds;
			Obnenex.Device.Profiler_MinElapsedTimeMilliseconds = Document.Profiler_MinElapsedTimeMilliseconds;
			Obnenex.Task.Profiler_MinElapsedTimeMilliseconds = Document.Profiler_MinElapsedTimeMilliseconds;
			DeviceDetector.Profiler_MinElapsedTimeMilliseconds = Document.Profiler_MinElapsedTimeMilliseconds;
			ProfilerMinElapsedTimeMilliseconds = Document.Profiler_MinElapsedTimeMilliseconds;
			SaveSystemLogAtExit = SaveSystemLogAtExit;
			SaveSystemLogAtExitFilename = SaveSystemLogAtExitFilename;
			SaveSystemLogAtExitAppend = SaveSystemLogAtExitAppend;
			MainForm.UseDeviceListColors = UseDeviceListColors;
			UseDeviceListColors = MainForm.UseDeviceListColors;
			Mx.SendUnlimitedBroadcast = MxSendUnlimitedBroadcast;
			MxSendUnlimitedBroadcast = Mx.SendUnlimitedBroadcast;
			Mx.Debug = DebugMx;
			DebugMx = Mx.Debug;
			Mx.Manager.Debug = DebugMxManager;
			DebugMxManager = Mx.Manager.Debug;
			MxSocket.Adapter.Debug = DebugMxSocket;
			DebugMxSocket = MxSocket.Adapter.Debug;
			MxSocket.Adapter.DebugConnection = DebugMxSocketConnection;
			DebugMxSocketConnection = MxSocket.Adapter.DebugConnection;
			MxSocket.Adapter.DebugConnectionSendPdu = DebugMxSocketConnectionSendPdu;
			DebugMxSocketConnectionSendPdu = MxSocket.Adapter.DebugConnectionSendPdu;
			MxSocket.Adapter.DebugConnectionReceivedPdu = DebugMxSocketConnectionReceivedPdu;
			DebugMxSocketConnectionReceivedPdu = MxSocket.Adapter.DebugConnectionReceivedPdu;
			MxSocket.Adapter.DebugServer = DebugMxSocketServer;
			DebugMxSocketServer = MxSocket.Adapter.DebugServer;
			MxSocket.Adapter.DebugServerSendPdu = DebugMxSocketServerSendPdu;
			DebugMxSocketServerSendPdu = MxSocket.Adapter.DebugServerSendPdu;
			MxSocket.Adapter.DebugServerRcMessages = DebugMxSocketServerRcMessages;
			DebugMxSocketServerRcMessages = MxSocket.Adapter.DebugServerRcMessages;
			MxSocket.Adapter.DebugClient = DebugMxSocketClient;
			DebugMxSocketClient = MxSocket.Adapter.DebugClient;
			MxSocket.Adapter.DebugClientSendPdu = DebugMxSocketClientSendPdu;
			DebugMxSocketClientSendPdu = MxSocket.Adapter.DebugClientSendPdu;
			MxSocket.Adapter.DebugClientRcMessages = DebugMxSocketClientRcMessages;
			DebugMxSocketClientRcMessages = MxSocket.Adapter.DebugClientRcMessages;
			// The self-assignment turns an unrecognised stored connection type into None in the
			// store.
			MxSocketConnectionType = MxSocketConnectionType;
			MxSocketRcServerEnabled = MxSocketRcServerEnabled;
			MxSocketMaxServerConnectionsCount = MxSocketMaxServerConnectionsCount;
			MxSocketRemoteServerConnectionsAllowed = MxSocketRemoteServerConnectionsAllowed;
			MxSocketServerConnectionIdleTimeMilliseconds = MxSocketServerConnectionIdleTimeMilliseconds;
			MxSocketClientConnectionServerAddress = MxSocketClientConnectionServerAddress;
			MainForm.DebugDetectedDevices = DebugDetectedDevices;
			DebugDetectedDevices = MainForm.DebugDetectedDevices;
			Device.Debug = DebugDevice;
			DebugDevice = Device.Debug;
			Device.DebugState = DebugDeviceState;
			DebugDeviceState = Device.DebugState;
			Device.DebugSubState = DebugDeviceSubState;
			DebugDeviceSubState = Device.DebugSubState;
			Device.TestConnectionTask.Debug = DebugDeviceTestConnectionTask;
			DebugDeviceTestConnectionTask = Device.TestConnectionTask.Debug;
			Device.GetInfoTask.Debug = DebugDeviceGetInfoTask;
			DebugDeviceGetInfoTask = Device.GetInfoTask.Debug;
			// The getter loads or builds the list, and Clone makes a separate object. The setter
			// then adds the default pair if missing and rewrites Count and every item. If Clone
			// returned something other than a CredentialsList, the as cast would give null and the
			// setter would fall back to the default list.
			CredentialsList = CredentialsList.Clone() as CredentialsList;
			MxDriver.Debug = DebugMxDriver;
			DebugMxDriver = MxDriver.Debug;
			MxRequest.ResponseTimeoutMilliseconds = MxRequestResponseTimeoutMilliseconds;
			MxRequestResponseTimeoutMilliseconds = MxRequest.ResponseTimeoutMilliseconds;
			MxRequest.ExtraResponseTimeoutMilliseconds = MxRequestExtraResponseTimeoutMilliseconds;
			MxRequestExtraResponseTimeoutMilliseconds = MxRequest.ExtraResponseTimeoutMilliseconds;
			MxDriver.GetDirect_ResponseTimeoutMilliseconds = MxDriverDirectRequestResponseTimeoutMilliseconds;
			MxDriverDirectRequestResponseTimeoutMilliseconds = MxDriver.GetDirect_ResponseTimeoutMilliseconds;
			MxDriver.GetWildcard_ResponseTimeoutMilliseconds = MxDriverWildcardRequestResponseTimeoutMilliseconds;
			MxDriverWildcardRequestResponseTimeoutMilliseconds = MxDriver.GetWildcard_ResponseTimeoutMilliseconds;
			DcLegacy.Debug = DebugDcLegacy;
			DebugDcLegacy = DcLegacy.Debug;
			// When the option is off, EnableAllNetworks is called with true. When it is on, the
			// adapter selection is left as it stands.
			UseSelectedNetworks = UseSelectedNetworks;
			if (!UseSelectedNetworks)
			{
				NetUtils.Network.Adapters.EnableAllNetworks(true);
			}
			// The poll interval is read once and stored back. The managers below take seconds, so
			// it is divided by 1000 with integer division: 60000 gives 60, 1500 gives 1, and
			// anything under 1000 gives 0.
			int interval = DetectorsPollIntervalMilliseconds;
			DetectorsPollIntervalMilliseconds = interval;
			MyUPnP.Manager.RunSeconds = interval / 1000;
			Sadp.Manager.RunSeconds = interval / 1000;
			// Mx.IdleTime is the only one given the raw millisecond value.
			Mx.IdleTime = interval;
			DcLegacy.Manager.RunSeconds = interval / 1000;
			Sunell.Manager.RunSeconds = interval / 1000;
			// This is only rewritten to the store; no runtime switch receives it.
			ShowSystemLogAtStartup = ShowSystemLogAtStartup;
		}

		#endregion
	}
}
