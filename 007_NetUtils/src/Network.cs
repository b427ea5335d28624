using System;
using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Collections.Generic;
using Obnenex;

namespace NetUtils {
	/// <summary>
	/// Defines a network of a network adapter.
	/// </summary>
	public class Network {
		#region Private data
		/// <summary>
		/// Holds the network adapter that holds us.
		/// </summary>
		private Network.Adapter _owner;
		
		/// <summary>
		/// The IP address of this network.
		/// </summary>
		private IPAddress _interfaceAddress;
		
		/// <summary>
		/// The subnet mask of this network.
		/// </summary>
		private IPAddress _subnetMask;
		
		/// <summary>
		/// The host address that represents the entire network.
		/// </summary>
		private IPAddress _networkAddress;
		
		/// <summary>
		/// The address that serves as broadcast address for the network.
		/// </summary>
		private IPAddress _broadcastAddress;
		
		/// <summary>
		/// The first address of the network, which is the network address plus one.
		/// </summary>
		private IPAddress _firstHostAddress;
		
		/// <summary>
		/// The last address of the network, which is the broadcast address minus one.
		/// </summary>
		private IPAddress _lastHostAddress;
		
		/// <summary>
		/// The IP address of this network, represented as a 32 bit number.
		/// </summary>
		private long _interfaceAddressAsLong;
		
		/// <summary>
		/// The subnet mask of this network, represented as a 32 bit number.
		/// </summary>
		private long _subnetMaskAsLong;
		
		/// <summary>
		/// The network address this network, represented as a 32 bit number.
		/// </summary>
		private long _networkAsLong;
		
		/// <summary>
		/// The broadcast address this network, represented as a 32 bit number.
		/// </summary>
		private long _broadcastAddressAsLong;
		
		/// <summary>
		/// The first host address this network, represented as a 32 bit number.
		/// </summary>
		private long _firstHostAddressAsLong;
		
		/// <summary>
		/// The last host address this network, represented as a 32 bit number.
		/// </summary>
		private long _lastHostAddressAsLong;
		#endregion
	
		#region Public constants
		/// <summary>
		/// The local host address.
		/// </summary>
		public static readonly IPAddress LocalhostAddress = new IPAddress(new byte[] { 127, 0, 0, 1 });
		
		/// <summary>
		/// The IP limited broadcast address.
		/// </summary>
		public static readonly IPAddress LimitedBroadcastAddress = new IPAddress(new byte[] { 255, 255, 255, 255 });

		/// <summary>
		/// All ones address.
		/// </summary>
		public static readonly IPAddress AllOnes = new IPAddress(new byte[] { 255, 255, 255, 255 });
		
		/// <summary>
		/// All ones represented as a 32 bit number.
		/// </summary>
		public const long AllOnesAsLong = 0xFFFFFFFF;
		#endregion
		
		#region Public methods
		/// <summary>
		/// Helper to convert an IPv4 ip address to a 32 bit number. E.g. 192.168.129.7 will be
		/// converted to 3232268551
		/// </summary>
		public static long IpAddressAsLong(IPAddress ipAddress) {
			// Null, non-IPv4 or malformed input gives 0, which is the same value as 0.0.0.0.
			long address = 0;

			if (ipAddress != null)
			{
				if (ipAddress.AddressFamily == AddressFamily.InterNetwork)
				{
					Byte[] addressBytes = ipAddress.GetAddressBytes();

					if (addressBytes.Length == 4)
					{
						// A long keeps addresses with the top bit set, such as 192.x.x.x,
						// positive.
						address = ((((long)addressBytes[0] << 24) | ((long)addressBytes[1] << 16)) | ((long)addressBytes[2] << 8)) | addressBytes[3];
					}
				}
			}
			return address;
		}

		/// <summary>
		/// Helper to convert an IPv4 ip address as a 32 bit number to an IPAddress class.
		/// </summary>
		public static IPAddress LongAsIpAddress(long ipAddressAsLong) {
			// Each cast keeps only the low 8 bits of its shift, so only the low 32 bits of the
			// value count. For example, 0xFFFFFFFF gives 255.255.255.255.
			byte[] addressBytes = new byte[] { (byte)(ipAddressAsLong >> 24), (byte)(ipAddressAsLong >> 16), (byte)(ipAddressAsLong >> 8), (byte)ipAddressAsLong };
			IPAddress ipAddress = new IPAddress(addressBytes);
			return ipAddress;
		}
		#endregion

		#region Public fields
		/// <summary>
		/// The adapter that owns us.
		/// </summary>
		public Network.Adapter Owner {
			get {
				return _owner;
			}
		}
		
		/// <summary>
		/// The name of the network adapter that owns us.
		/// </summary>
		public string Name {
			get {
				return _owner.Name;
			}
		}
		
		/// <summary>
		/// Check whether the network adapters name equals
		/// the given one.
		/// </summary>
		/// <param name="name">The adapter name.</param>
		/// <returns>Whether it equals.</returns>
		public bool HasName(string name) {
			// Name is null when the interface cannot be read, and HasName guards against that. An
			// unnamed adapter never matches, not even a null name.
			return _owner.HasName() && string.Equals(_owner.Name, name);
		}
		
		/// <summary>
		/// The network interface address.
		/// </summary>
		public IPAddress InterfaceAddress {
			get {
				return _interfaceAddress;
			}
		}
		
		/// <summary>
		/// Whether the network interface address is the same as the given one.
		/// </summary>
		/// <param name="interfaceAddress">An IP address.</param>
		/// <returns>Whether it is the same as the given one.</returns>
		public bool HasInterfaceAddress(IPAddress interfaceAddress) {
			return IPUtils.CompareIPAddresses(InterfaceAddress, interfaceAddress) == 0;
		}

		/// <summary>
		/// The subnet mask.
		/// </summary>
		public IPAddress SubnetMask {
			get {
				return _subnetMask;
			}
		}

		/// <summary>
		/// The network address.
		/// </summary>
		public IPAddress NetworkAddress {
			get {
				return _networkAddress;
			}
		}
		
		/// <summary>
		/// Whether the network address is the same as the given one.
		/// </summary>
		/// <param name="networkAddress">An IP address.</param>
		/// <returns>Whether it is the same as the given one.</returns>
		public bool HasNetworkAddress(IPAddress networkAddress) {
			return IPUtils.CompareIPAddresses(NetworkAddress, networkAddress) == 0;
		}
		
		/// <summary>
		/// The broadcast address.
		/// </summary>
		public IPAddress BroadcastAddress {
			get {
				return _broadcastAddress;
			}
		}

		/// <summary>
		/// The first address of the network, which addess is the network address plus one
		/// </summary>
		public IPAddress FirstHostAddress {
			get {
				return _firstHostAddress;
			}
		}

		/// <summary>
		/// The last address of the network, which addess is the broadcast address minus one
		/// </summary>
		public IPAddress LastHostAddress {
			get {
				return _lastHostAddress;
			}
		}
		
		/// <summary>
		/// Whether the network has a usable interface address.
		/// Winsock can report 676 IP interfaces, 255 of which are on
		/// on the 127.0.0.0 network, 255 on the 10.0.0.0 network,
		/// 255 on the 172.0.0.0 network, and 1 on the 169.254.0.0 network.
		/// These unexpected IP interfaces may cause some Windows Sockets-based
		/// applications to fail. To prevent this problem, explicitly bind
		/// a socket to an IP interface.
		/// </summary>
		/// <returns>Whether this network has a usable interface
		/// address.</returns>
		public bool IsUsable() {
			if (InterfaceAddress.ToString() == "127.0.0.1" || NetworkAddress.ToString() == "169.254.0.0") {
				return false;
			}
			return true;
		}
		
		/// <summary>
		/// Check whether an IP address is a network broadcast address.
		/// </summary>
		/// <param name="ipAddress">The address to test.</param>
		/// <param name="includeLimitedBroadcast">Whether to consider the limited broadcast address as valid.</param>
		/// <returns>Whether the address is a network broadcast.</returns>
		public bool IsBroadcastAddress(IPAddress ipAddress, bool includeLimitedBroadcast = true) {
			if (ipAddress == null) {
				return false;
			}
			if (IPUtils.CompareIPAddresses(ipAddress, BroadcastAddress) == 0) {
				return true;
			}
			if (includeLimitedBroadcast && IPUtils.CompareIPAddresses(ipAddress, LimitedBroadcastAddress) == 0) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Check whether an IP address is the same as our interface address
		/// or the local host address.
		/// </summary>
		/// <param name="ipAddress">The address to test.</param>
		/// <returns>Whether the address is the same as our interfaceaddress
		/// or the local host address.</returns>
		public bool IsLocalAddress(IPAddress ipAddress) {
			return ipAddress != null && (IPUtils.CompareIPAddresses(ipAddress, InterfaceAddress) == 0 || IPUtils.CompareIPAddresses(ipAddress, LocalhostAddress) == 0);
		}
		
		/// <summary>
		/// Check whether an IP address is in our range of usable host
		/// addresses.
		/// </summary>
		/// <param name="ipAddress">The address to test.</param>
		/// <returns>Whether the address is in our range of usable host
		/// addresses.</returns>
		public bool HasHostAddress(IPAddress ipAddress) {
			// Null and non-IPv4 addresses become 0, which is never in range because the first host
			// is at least 1.
			long hostAddressAsLong = Network.IpAddressAsLong(ipAddress);
			// The network and broadcast addresses themselves fall outside this range.
			return hostAddressAsLong >= _firstHostAddressAsLong && hostAddressAsLong <= _lastHostAddressAsLong;
		}
		#endregion

		#region Object overrides
		/// <inheritdoc/>
		public override string ToString() {
			// Id is built from this text. Changing the format changes the settings keys, and
			// values stored under the old keys are no longer found.
			return string.Format("{0} ({1} / {2})", _owner.Name, _networkAddress, _subnetMask);
		}
		#endregion
		
		#region Adapter
		/// <summary>
		/// Holds a network adapter.
		/// </summary>
		public class Adapter {
			#region Private data
			/// <summary>
			/// Holds the network interface that represents the network adapter.
			/// </summary>
			private NetworkInterface _networkInterface;

			/// <summary>
			/// Holds the networks that this network adapter is part of.
			/// </summary>
			private List<Network> _networks = new List<Network>();
			#endregion
			
			#region Constructor
			/// <summary>
			/// No default construction.
			/// </summary>
			/// <param name="networkInterface">The network interface that
			/// represents the network adapter.</param>
			public Adapter(NetworkInterface networkInterface) {
				_networkInterface = networkInterface;

				IPInterfaceProperties properties = networkInterface.GetIPProperties();
				UnicastIPAddressInformationCollection uniCast = properties.UnicastAddresses;
				foreach (UnicastIPAddressInformation info in uniCast)
				{
					// Only IPv4 unicast addresses become networks. An adapter without any keeps an
					// empty list, not null.
					if (info.Address.AddressFamily == AddressFamily.InterNetwork)
					{
						_networks.Add(new Network(this, info.Address, info.IPv4Mask));
					}
				}
			}
			#endregion

			#region Public fields
			/// <summary>
			/// The network interface.
			/// </summary>
			public NetworkInterface NetworkInterface {
				get {
					return _networkInterface;
				}
			}

			/// <summary>
			/// The name of the network interface.
			/// </summary>
			public string Name {
				get {
					string name = null;
					// A failure reading the name yields null instead of an exception, and Id below
					// works the same way.
					try { name = _networkInterface.Name; }
					catch {}
					return name;
				}
			}

			/// <summary>
			/// Whether the network interface has a name.
			/// </summary>
			/// <returns>Whether the network interface has a name.</returns>
			public bool HasName() {
				return !String.IsNullOrEmpty(Name);
			}

			/// <summary>
			/// The ID of the network interface.
			/// </summary>
			public string Id {
				get {
					string id = null;
					try { id = _networkInterface.Id; }
					catch {}
					return id;
				}
			}

			/// <summary>
			/// Whether the network interface has an ID.
			/// </summary>
			/// <returns>Whether the network interface has an ID.</returns>
			public bool HasId() {
				return !String.IsNullOrEmpty(Id);
			}
			
			/// <summary>
			/// The IPv4 networks of the network interface.
			/// </summary>
			public List<Network> Networks {
				get {
					return _networks;
				}
			}	
			
			/// <summary>
			/// Whether the network interface has any networks.
			/// </summary>
			/// <returns>Whether the network interface has any
			/// networks.</returns>
			public bool HasNetworks() {
				return _networks != null && _networks.Count > 0;
			}
			#endregion
		}
		#endregion

		#region Adapters
		/// <summary>
		/// Holds all network adapters.
		/// </summary>
		public class Adapters : List<Network.Adapter> {
			#region Private data
			/// <summary>
			/// Holds all possible networks of the network adapters.
			/// </summary>
			private List<Network> _networks = new List<Network>();
			
			/// <summary>
			/// The configuration settings of this instance. If not provided
			/// nothing is persisted.
			/// </summary>
			private PersistentSettings _settings = null;
			
			/// <summary>
			/// The the one instance of this class.
			/// </summary>
			private static Adapters TheOne = new Adapters();
			#endregion
			
			#region Constructor
			/// <summary>
			/// No construction.
			/// </summary>
			private Adapters() {
				// The adapter list is read once, when TheOne is created. Interfaces added or
				// changed afterwards are not seen.
				NetworkInterface[] networkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
				if (networkInterfaces != null) {
					foreach (NetworkInterface networkInterface in networkInterfaces) {
						Network.Adapter adapter = new Network.Adapter(networkInterface);
						foreach (Network network in adapter.Networks) {
							// Networks are kept in adapter order, so a search without a default
							// network returns the match from the first adapter listed.
							_networks.Add(network);
						}
						Add(adapter);
					}
				}
			}
			#endregion

			#region Fixed members
			/// <summary>
			/// Holds all possible networks of the network adapters.
			/// </summary>
			public static List<Network> Networks {
				get {
					return TheOne._networks;
				}
			}
			#endregion
			
			#region Public members
			/// <summary>
			/// Persist the configuration settings so that it can be restored later.
			/// </summary>
			public static PersistentSettings Settings {
				set {
					// The field must be set before loading because each Network.LoadSettings reads
					// it back through Settings. Setting null loads nothing and leaves the current
					// values.
					TheOne._settings = value;
					TheOne.LoadSettings();
				}
				get {
					return TheOne._settings;
				}
			}

			/// <summary>
			/// Load from persistent settings.
			/// </summary>
			private void LoadSettings() {
				foreach (Network network in Networks) {
					network.LoadSettings();
				}
			}
			
			/// <summary>
			/// En-/ Disable all networks.
			/// </summary>
			/// <param name="enabled">Whether to enable
			/// all networks.</param>
			/// <returns>Whether one or more networks have been enabled/
			/// disabled.</returns>
			public static bool EnableAllNetworks(bool enabled = true) {
				bool changed = false;
				foreach (Network network in Networks) {
					// Only networks whose value differs are assigned, so only those are written to
					// the settings.
					if (network.Enabled != enabled) {
						network.Enabled = enabled;
						changed = true;
					}
				}
				return changed;
			}
			
			/// <summary>
			/// Find a network by its own interface IP address.
			/// </summary>
			/// <param name="interfaceAddress">The network to find.</param>
			/// <param name="defaultNetwork">If not null and it has the same
			/// interface address as the given interface address, we search
			/// only within its interface, e.g. test the default first. It'll
			/// always be returned when nothing else can be found first.</param>
			/// <returns>The found network or null when not found.</returns>
			public static Network FindNetworkByInterfaceAddress(IPAddress interfaceAddress, Network defaultNetwork = null) {
				if (defaultNetwork == null) {
					// Without a default, all adapters are searched, and null is returned when
					// nothing matches.
					return TheOne._networks.Find(x => x.HasInterfaceAddress(interfaceAddress));
				} else {
					// With a default, only the networks of its own adapter are searched. The
					// default itself is returned when none match, so this branch never returns
					// null.
					Network network = defaultNetwork.Owner.Networks.Find(
						x => x.HasInterfaceAddress(interfaceAddress)
					);
					if (network == null) {
						network = defaultNetwork;
					}
					return network;
				}
			}
			
			/// <summary>
			/// Find a network by its broadcast IP address.
			/// </summary>
			/// <param name="broadcastAddress">The network to find.</param>
			/// <param name="defaultNetwork">If not null and it has the same
			/// interface address as the given interface address, we search
			/// only within its interface, e.g. test the default first. It'll
			/// always be returned when nothing else can be found first.</param>
			/// <returns>The found network or null when not found.</returns>
			public static Network FindNetworkByBroadcastAddress(IPAddress broadcastAddress, Network defaultNetwork = null) {
				if (defaultNetwork == null) {
					// False keeps the limited broadcast address from matching every network.
					return TheOne._networks.Find(x => x.IsBroadcastAddress(broadcastAddress, false));
				} else {
					Network network = defaultNetwork.Owner.Networks.Find(
						x => x.IsBroadcastAddress(broadcastAddress, false)
					);
					if (network == null) {
						network = defaultNetwork;
					}
					return network;
				}
			}
			
			/// <summary>
			/// Find a network by one of its network host IP addresses
			/// (including broadcast and network address).
			/// </summary>
			/// <param name="hostAddress">The network to find.</param>
			/// <param name="defaultNetwork">If not null and it has the same
			/// interface address as the given interface address, we search
			/// only within its interface, e.g. test the default first. It'll
			/// always be returned when nothing else can be found first.</param>
			/// <returns>The found network or null when not found.</returns>
			public static Network FindNetworkByHostAddress(IPAddress hostAddress, Network defaultNetwork = null) {
				if (defaultNetwork == null) {
					return TheOne._networks.Find(x => x.HasHostAddress(hostAddress));
				} else {
					Network network = defaultNetwork.Owner.Networks.Find(
						x => x.HasHostAddress(hostAddress)
					);
					if (network == null) {
						network = defaultNetwork;
					}
					return network;
				}
			}
			
			/// <summary>
			/// Looks up the subnet for our default networks or defaults to an
			/// class C network otherwise. Mainly used to determine the subnet
			/// mask for a alias IP address for a NIC.
			/// </summary>
			/// <param name="hostAddress">The network to find.</param>
			/// <param name="defaultNetwork">If not null and it has the same
			/// interface address as the given interface address, we search
			/// only within its interface, e.g. test the default first. It'll
			/// always be returned when nothing else can be found first.</param>
			/// <returns>The found subnet mask of the network or else the default mask:
			/// class C.</returns>
			public static IPAddress GetSubnetMask(IPAddress hostAddress, Network defaultNetwork = null) {
				// With a non-null default network this never returns null. The fallback mask is
				// only used when no default is given and no network holds the address.
				Network network = FindNetworkByHostAddress(hostAddress, defaultNetwork);
				if (network != null) {
					return network.SubnetMask;
				}
				return IPUtils.GetDefaultSubnetMask(hostAddress);
			}
			#endregion
		}
		#endregion

		#region Public members
		/// <summary>
		/// Whether the network is enabled (takes effect at the next boot or
		/// reload).
		/// </summary>
		public bool Enabled {
			get {
				return _enabled;
			}
			set {
				_enabled = value;
				// Every assignment is written, even when the value is unchanged.
				SaveSettings();
			}
		}
		/// <summary>
		/// Starts true, so a network with no stored value loads as enabled.
		/// </summary>
		private bool _enabled = true;
		#endregion
		
		#region Construction
		/// <summary>
		/// Not available.
		/// </summary>
		private Network(Network.Adapter owner, IPAddress interfaceAddress, IPAddress subnetMask) {
			_owner = owner;
			_interfaceAddress = interfaceAddress;
			_subnetMask = subnetMask;
			_interfaceAddressAsLong = IpAddressAsLong(_interfaceAddress);
			_subnetMaskAsLong = IpAddressAsLong(_subnetMask);
			_networkAsLong = _interfaceAddressAsLong & _subnetMaskAsLong;
			// On a long, ~ also sets the upper 32 bits. Masking with AllOnesAsLong keeps the
			// broadcast a 32-bit value, e.g. ~0xFFFFFF00 becomes 0xFF.
			_broadcastAddressAsLong = _networkAsLong | (~_subnetMaskAsLong & AllOnesAsLong);
			_firstHostAddressAsLong = _networkAsLong + 1;
			_lastHostAddressAsLong = _broadcastAddressAsLong - 1;

			_networkAddress = LongAsIpAddress(_networkAsLong);
			_broadcastAddress = LongAsIpAddress(_broadcastAddressAsLong);
			_firstHostAddress = LongAsIpAddress(_firstHostAddressAsLong);
			_lastHostAddress = LongAsIpAddress(_lastHostAddressAsLong);
		}
		#endregion

		#region Tags
		/// <summary>
		/// @tag Whether the network interface is enabled (takes effect at next boot or reload).
		/// @group Network
		/// @type bool
		/// @tag_path NetUtils/Network/<Name IPAddres>/Enabled
		/// @default true
		/// </summary>
		private const string TagPathX_Enabled = "NetUtils/Network/{0}/Enabled";
		#endregion
		
		#region Configuration storage
		/// <summary>
		/// Load this networks configuration from persistent settings.
		/// </summary>
		private void LoadSettings() {
			PersistentSettings settings = Network.Adapters.Settings;
			if (settings != null) {
				// The key is TagPathX_Enabled with Id in place of {0}.
				string id = Id;
				// This assigns the field rather than Enabled, so loading does not write the value
				// straight back. When no key is stored, the current value is kept as the default.
				_enabled = settings.GetBool(string.Format(TagPathX_Enabled, id), _enabled);
			}
		}
		/// <summary>
		/// Save this networks configuration to persistent settings.
		/// </summary>
		private void SaveSettings() {
			PersistentSettings settings = Network.Adapters.Settings;
			if (settings != null) {
				string id = Id;
				settings.WriteBool(string.Format(TagPathX_Enabled, id), _enabled);
			}
		}
		/// <summary>
		/// Generate an id of this network, only containing characters
		/// that can be used in persistent settings.
		/// </summary>
		private string Id {
			get {
				string id = string.Empty;
				// The key depends on the adapter name, network address and mask. Networks that
				// agree on all three share one key, and renaming the adapter or changing the
				// network or mask gives a new key.
				string temp = ToString();
				for (int ii = 0; ii < temp.Length; ii++) {
					char ch = temp[ii];
					id += (char.IsLetterOrDigit(ch) ? ch : '_');
				}
				return id;
			}
		}
		#endregion
	}
}
