/*
 * Holds the fixed vocabulary and shared runtime state of the ISAPI driver. Most of it is a large
 * set of dotted parameter keys. Each key is built at compile time by joining a group prefix that
 * ends in a dot with a leaf name, so no separator ever has to be added by hand. Keys whose group
 * contains {0} or {1} are templates for entries in indexed lists, and they become real keys only
 * after the index is filled in; for example, index 1 turns NtpServers.{0}.HostName into
 * NtpServers.1.HostName. The remaining members are timing values, two small index tables and
 * instance fields: a client, an initialization flag, a write counter, a firmware update request
 * and cached PTZ capabilities with their refresh deadline. Because the class is partial, every
 * member here can be reached from any declaration of IsapiDriver.
 */
using DeviceIO;
using Isapi;
using System;

namespace GARTETRO
{
    public partial class IsapiDriver : Driver
    {
        #region Driver Implement

        #region Constants

        /// <summary>
        /// This constant is public, so its text is copied into every assembly that references it
        /// when that assembly is compiled. If the value changes, those callers must be rebuilt too,
        /// or they keep the old text.
        /// </summary>
        public const string DriverName = "ISAPI";

        /// <summary>
        /// The value is 3000 milliseconds, which is 3 seconds. Like DriverName, it is a public
        /// constant and is embedded in referencing assemblies at compile time.
        /// </summary>
        public const int Default_ReadIsapiDeviceInfoHoldOffMilliseconds = 3000;
        /// <summary>
        /// The name gives no unit for 5000. Check how the value is consumed before treating it as
        /// milliseconds. As a public constant, it is baked into callers in the same way as the
        /// values above.
        /// </summary>
        public const int DefaultSystemRebootTimeout = 5000;

        /// <summary>
        /// This is a bare base name with no directory and no extension. Any folder or suffix has to
        /// be added wherever the name is used.
        /// </summary>
        private const string BackupFilename = "config";

        //一般信息。
        private const string GroupPath_General = "General.";
        /// <summary>
        /// 品牌。
        /// </summary>
        private const string GroupPath_Brand = "General.Brand.";

        //设备性能。
        private const string GroupPath_DeviceCap = "DeviceCap.";
        //设备状态。
        private const string GroupPath_DeviceStatus = "DeviceStatus.";
        /// <summary>
        /// Each status list comes as a pair: a plain list prefix and a {0} item template.
        /// Formatting the template with an index always gives text that starts with the plain
        /// prefix. For example, index 2 gives TemperatureList.2., so a prefix test on
        /// TemperatureList. covers every sensor entry.
        /// </summary>
        private const string GroupPath_TemperatureList = "TemperatureList.";
        /// <summary>
        /// The {0} is a composite-format slot. It has to be replaced with an index, in the way
        /// string.Format does, before the text is used as a key. Otherwise the literal braces stay
        /// in the key.
        /// </summary>
        private const string GroupPath_TemperatureListX = "TemperatureList.{0}.";
        private const string GroupPath_FanList = "FanList.";
        private const string GroupPath_FanListX = "FanList.{0}.";
        private const string GroupPath_PressureList = "PressureList.";
        private const string GroupPath_PressureListX = "PressureList.{0}.";
        private const string GroupPath_TamperList = "TamperList.";
        private const string GroupPath_TamperListX = "TamperList.{0}.";
        /// <summary>
        /// The CPU and memory lists use the same list-plus-item layout as the sensor lists above
        /// them. A new status list should add both the plain prefix and the {0} template, spelled
        /// the same way.
        /// </summary>
        private const string GroupPath_CpuList = "CpuList.";
        private const string GroupPath_CpuListX = "CpuList.{0}.";
        private const string GroupPath_MemoryList = "MemoryList.";
        private const string GroupPath_MemoryListX = "MemoryList.{0}.";
        //时间信息。
        private const string GroupPath_Time = "Time.";
        /// <summary>
        /// The NTP server list sits at the root. It is not nested under Time., even though the
        /// other time settings are. Its keys begin with NtpServers. and contain no Time. segment.
        /// </summary>
        private const string GroupPath_NtpServers = "NtpServers.";
        private const string GroupPath_NtpServersX = "NtpServers.{0}.";

        //网络。
        private const string GroupPath_Network = "Network.";
        /// <summary>
        /// Every group from here down to the SNMP block hangs under the Network. root. The
        /// per-interface groups are templated by the interface index in {0}.
        /// </summary>
        private const string GroupPath_NetworkCapabilities = "Network.Capabilities.";
        private const string GroupPath_NetworkInterfaces = "Network.Interfaces.";
        private const string GroupPath_NetworkInterfacesX = "Network.Interfaces.{0}.";
        /// <summary>
        /// Each deeper interface group is written out as a full literal rather than built from its
        /// parent constant. Renaming a shared segment such as IPAddress therefore means editing
        /// every string that repeats it, not just one constant.
        /// </summary>
        private const string GroupPath_NetworkInterfacesXIpAddress = "Network.Interfaces.{0}.IPAddress.";
        private const string GroupPath_NetworkInterfacesXIpAddressDefaultGateway = "Network.Interfaces.{0}.IPAddress.DefaultGateway.";
        private const string GroupPath_NetworkInterfacesXIpAddressPrimaryDns = "Network.Interfaces.{0}.IPAddress.PrimaryDNS.";
        private const string GroupPath_NetworkInterfacesXIpAddressSecondaryDns = "Network.Interfaces.{0}.IPAddress.SecondaryDNS.";
        private const string GroupPath_NetworkInterfacesXIpAddressIpv6Mode = "Network.Interfaces.{0}.IPAddress.IPv6Mode.";
        private const string GroupPath_NetworkInterfacesXIpAddressIpv6ModeV6Addresses = "Network.Interfaces.{0}.IPAddress.IPv6Mode.IPv6Addresses.";
        /// <summary>
        /// This template has two slots. {0} takes the interface index and {1} takes the index of
        /// the IPv6 address entry, in that order. Formatting with 1 and 2 gives
        /// Network.Interfaces.1.IPAddress.IPv6Mode.IPv6Addresses.2., which is the prefix shared by
        /// that entry's ID, Type, Address and BitMask keys.
        /// </summary>
        private const string GroupPath_NetworkInterfacesXIpAddressIpv6ModeV6AddressesY = "Network.Interfaces.{0}.IPAddress.IPv6Mode.IPv6Addresses.{1}.";
        /// <summary>
        /// The wireless groups nest three levels deep, ending with separate WEP and WPA branches.
        /// Every level still carries the interface {0} slot, so even the innermost key needs only
        /// the interface index.
        /// </summary>
        private const string GroupPath_NetworkInterfacesXWireless = "Network.Interfaces.{0}.Wireless.";
        private const string GroupPath_NetworkInterfacesXWirelessSecurity = "Network.Interfaces.{0}.Wireless.Security.";
        private const string GroupPath_NetworkInterfacesXWirelessSecurityWep = "Network.Interfaces.{0}.Wireless.Security.WEP.";
        private const string GroupPath_NetworkInterfacesXWirelessSecurityWpa = "Network.Interfaces.{0}.Wireless.Security.WPA.";
        private const string GroupPath_NetworkInterfacesXDiscovery = "Network.Interfaces.{0}.Discovery.";
        private const string GroupPath_NetworkInterfacesXLink = "Network.Interfaces.{0}.Link.";
        private const string GroupPath_NetworkInterfacesXWirelessAccessPoints= "Network.Interfaces.{0}.Wireless.AccessPoints.";
        /// <summary>
        /// An access point key needs both indexes: the interface goes in {0} and the access point
        /// entry in {1}. Formatting with 1 and 4 gives
        /// Network.Interfaces.1.Wireless.AccessPoints.4.
        /// </summary>
        private const string GroupPath_NetworkInterfacesXWirelessAccessPointsY = "Network.Interfaces.{0}.Wireless.AccessPoints.{1}.";
        /// <summary>
        /// Unlike the Network.Interfaces.{0} templates, this group has the index 1 written into the
        /// literal. Keys built from it are therefore complete and need no formatting, and they
        /// always address entry 1.
        /// </summary>
        private const string GroupPath_Network1 = "Network.1.";
        /// <summary>
        /// The constant name says Interface in the singular, but the key segment is Interfaces, the
        /// same as in the other interface templates. Formatting with 1 gives
        /// Network.Interfaces.1.Ieee802_1x.
        /// </summary>
        private const string GroupPath_NetworkInterfaceXIeee802_1x = "Network.Interfaces.{0}.Ieee802_1x.";
        /// <summary>
        /// The DDNS groups live under Network., not at the root. Formatting the item template with
        /// 2 gives Network.DDNS.2.
        /// </summary>
        private const string GroupPath_Ddns = "Network.DDNS.";
        private const string GroupPath_DdnsX = "Network.DDNS.{0}.";
        private const string GroupPath_Snmp = "Network.SNMP.";
        /// <summary>
        /// The key segment is V1c, even though the constant is named V1. Likewise, the V2 group
        /// below maps to V2c. Use these constants instead of retyping the segment, or the resulting
        /// key will not match.
        /// </summary>
        private const string GroupPath_SnmpV1 = "Network.SNMP.V1c.";
        private const string GroupPath_SnmpV1_TrapReceivers = "Network.SNMP.V1c.TrapReceivers.";
        private const string GroupPath_SnmpV1_TrapReceiversX = "Network.SNMP.V1c.TrapReceivers.{0}.";
        private const string GroupPath_SnmpV2 = "Network.SNMP.V2c.";
        private const string GroupPath_SnmpV2_TrapReceivers = "Network.SNMP.V2c.TrapReceivers.";
        private const string GroupPath_SnmpV2_TrapReceiversX = "Network.SNMP.V2c.TrapReceivers.{0}.";
        /// <summary>
        /// The Advanced branch is the third SNMP group, next to V1c and V2c. It holds its own user
        /// list, templated by the user index in {0}.
        /// </summary>
        private const string GroupPath_SnmpAdvanced = "Network.SNMP.Advanced.";
        private const string GroupPath_SnmpAdvancedUsers = "Network.SNMP.Advanced.Users.";
        private const string GroupPath_SnmpAdvancedUsersX = "Network.SNMP.Advanced.Users.{0}.";
        //视频输入。
        private const string GroupPath_Video = "Video.";
        /// <summary>
        /// Video inputs are indexed by {0}. Each input also owns a nested list of image overlays.
        /// </summary>
        private const string GroupPath_VideoInput = "Video.Input.";
        private const string GroupPath_VideoInputX = "Video.Input.{0}.";
        private const string GroupPath_VideoInputXImageOverlays = "Video.Input.{0}.ImageOverlays.";
        /// <summary>
        /// The overlay template takes the video input index in {0} and the overlay index in {1}.
        /// Formatting with 1 and 3 gives Video.Input.1.ImageOverlays.3.
        /// </summary>
        private const string GroupPath_VideoInputXImageOverlayY = "Video.Input.{0}.ImageOverlays.{1}.";
        //图像信息。
        private const string GroupPath_Image = "Image.";
        private const string GroupPath_ImageModes = "Image.ImageModes.";
        /// <summary>
        /// Image modes form a flat list indexed by {0}. They hang under Image. and are not nested
        /// per video input.
        /// </summary>
        private const string GroupPath_ImageModesX = "Image.ImageModes.{0}.";
        //安全。
        private const string GroupPath_Security = "Security.";
        private const string GroupPath_SecurityAdminAccess = "Security.AdminAccess.";
        /// <summary>
        /// Admin access entries form a list indexed by {0}. Each entry is addressed through the
        /// leaf names declared further down in this file.
        /// </summary>
        private const string GroupPath_SecurityAdminAccessX = "Security.AdminAccess.{0}.";
        //流媒体信息。
        private const string GroupPath_Streaming = "Streaming.";
        private const string GroupPath_StreamingChannels = "Streaming.Channels.";
        /// <summary>
        /// Streaming channels are indexed by {0}. Each channel has Transport, Video and Audio
        /// subgroups, and a few leaves attach to the channel directly.
        /// </summary>
        private const string GroupPath_StreamingChannelsX = "Streaming.Channels.{0}.";

        /// <summary>
        /// Every Transport subgroup repeats the full channel prefix with its {0} slot. Formatting
        /// ControlProtocolList with 101 gives Streaming.Channels.101.Transport.ControlProtocolList.
        /// </summary>
        private const string GroupPath_StreamingChannelsXTransport = "Streaming.Channels.{0}.Transport.";
        private const string GroupPath_StreamingChannelsXTransportControlProtocolList = "Streaming.Channels.{0}.Transport.ControlProtocolList.";
        private const string GroupPath_StreamingChannelsXTransportUnicast = "Streaming.Channels.{0}.Transport.Unicast.";
        private const string GroupPath_StreamingChannelsXTransportMulticast = "Streaming.Channels.{0}.Transport.Multicast.";
        private const string GroupPath_StreamingChannelsXTransportSecurity = "Streaming.Channels.{0}.Transport.Security.";
        /// <summary>
        /// Video and Audio are siblings of Transport under the same channel. A single channel index
        /// therefore reaches keys in all three subgroups.
        /// </summary>
        private const string GroupPath_StreamingChannelsXVideo = "Streaming.Channels.{0}.Video.";
        private const string GroupPath_StreamingChannelsXAudio = "Streaming.Channels.{0}.Audio.";
        //PTZ。
        private const string GroupPath_Ptz = "PTZ.";
        /// <summary>
        /// The capabilities group has no placeholder and is a single fixed prefix. The channel
        /// groups are indexed by {0}.
        /// </summary>
        private const string GroupPath_PtzCapabilities = "PTZ.Capabilities.";
        private const string GroupPath_PtzChannels = "PTZ.Channels.";
        private const string GroupPath_PtzChannelsX = "PTZ.Channels.{0}.";
        private const string GroupPath_PtzChannelsXControlAddress = "PTZ.Channels.{0}.ControlAddress.";
        /// <summary>
        /// RS485 settings nest under a PTZ channel. The channel index in {0} is the only value
        /// needed to complete them.
        /// </summary>
        private const string GroupPath_PtzChannelsXRs485 = "PTZ.Channels.{0}.RS485.";

        //一般信息。
        private const string ParamPath_DeviceName = GroupPath_General + "UnitName";
        /// <summary>
        /// Every General leaf is a complete key with no placeholder. Note that ParamPath_DeviceName
        /// maps to the leaf UnitName, so the stored key is General.UnitName, which does not match
        /// the constant's name.
        /// </summary>
        private const string ParamPath_FirmwareVersion = GroupPath_General + "FirmwareVersion";
        private const string ParamPath_BootVersion = GroupPath_General + "BootVersion";
        private const string ParamPath_HardwareVersion = GroupPath_General + "HardwareVersion";
        private const string ParamPath_EncoderVersion = GroupPath_General + "EncoderVersion";
        private const string ParamPath_DecoderVersion = GroupPath_General + "DecoderVersion";
        private const string ParamPath_Location = GroupPath_General + "Location";
        private const string ParamPath_SystemContact = GroupPath_General + "SystemContact";
        private const string ParamPath_SerialNumber = GroupPath_General + "SerialNumber";
        private const string ParamPath_TelecontrolID = GroupPath_General + "TelecontrolID";
        /// <summary>
        /// SupportBeep is another fixed leaf under General., giving the complete key
        /// General.SupportBeep.
        /// </summary>
        private const string ParamPath_SupportBeep = GroupPath_General + "SupportBeep";
        //品牌
        private const string ParamPath_DeviceBrand = GroupPath_Brand + "CompanyName";
        /// <summary>
        /// The brand leaves do not match their constant names. DeviceBrand reads CompanyName and
        /// DeviceModel reads ModelName, so ParamPath_DeviceModel is General.Brand.ModelName.
        /// </summary>
        private const string ParamPath_DeviceModel = GroupPath_Brand + "ModelName";
        private const string ParamPath_ProductType = GroupPath_Brand + "ProductType";

        //设备性能。
        private const string ParamPath_IsSupportDst = GroupPath_DeviceCap + "IsSupportDst";

        //设备状态。
        private const string ParamPath_CurrentDeviceTime = GroupPath_DeviceStatus + "CurrentDeviceTime";
        /// <summary>
        /// The device status leaves here are complete keys, as is ParamPath_IsSupportDst, which
        /// resolves to DeviceCap.IsSupportDst.
        /// </summary>
        private const string ParamPath_DeviceUpTime = GroupPath_DeviceStatus + "DeviceUpTime";
        /// <summary>
        /// From here on, the status leaves inherit {0} from their list template. For example, index
        /// 3 turns ParamPath_TemperatureListXTemperature into TemperatureList.3.Temperature. Each
        /// list pairs a description leaf with one or more value leaves.
        /// </summary>
        private const string ParamPath_TemperatureListXTempSensorDescription = GroupPath_TemperatureListX + "TempSensorDescription";
        private const string ParamPath_TemperatureListXTemperature = GroupPath_TemperatureListX + "Temperature";
        private const string ParamPath_FanListXFanDescription = GroupPath_FanListX + "FanDescription";
        private const string ParamPath_FanListXSpeed = GroupPath_FanListX + "Speed";
        private const string ParamPath_PressureListXPressureSensorDescription = GroupPath_PressureListX + "PressureSensorDescription";
        private const string ParamPath_PressureListXPressure = GroupPath_PressureListX + "Pressure";
        private const string ParamPath_TamperListXTamperSensorDescription = GroupPath_TamperListX + "TamperSensorDescription";
        /// <summary>
        /// Each tamper entry follows the same two-leaf pattern as the temperature, fan and pressure
        /// entries: a description and a single reading.
        /// </summary>
        private const string ParamPath_TamperListXTamper = GroupPath_TamperListX + "Tamper";
        private const string ParamPath_CpuListXCpuDescription = GroupPath_CpuListX + "CpuDescription";
        private const string ParamPath_CpuListXCpuUtilization = GroupPath_CpuListX + "CpuUtilization";
        private const string ParamPath_MemoryListXMemoryDescription = GroupPath_MemoryListX + "MemoryDescription";
        private const string ParamPath_MemoryListXMemoryUsage = GroupPath_MemoryListX + "MemoryUsage";
        /// <summary>
        /// Memory is the only list with two value leaves, usage and available, alongside its
        /// description. A memory entry therefore yields three keys per index.
        /// </summary>
        private const string ParamPath_MemoryListXMemoryAvailable = GroupPath_MemoryListX + "MemoryAvailable";
        //时间信息。
        private const string ParamPath_TimeMode = GroupPath_Time + "TimeMode";
        /// <summary>
        /// Local time and time zone are complete keys under Time., for example Time.TimeZone, and
        /// need no index.
        /// </summary>
        private const string ParamPath_LocalTime = GroupPath_Time + "LocalTime";
        private const string ParamPath_TimeZone = GroupPath_Time + "TimeZone";
        /// <summary>
        /// These NTP leaves use the spellings IpAddress and Ipv6Address, while the
        /// Network.Interfaces groups use IPAddress and IPv6Address. A leaf name copied from one
        /// group does not produce the same text in the other.
        /// </summary>
        private const string ParamPath_NtpServersXId = GroupPath_NtpServersX + "ID";
        private const string ParamPath_NtpServersXAddressingFormatType = GroupPath_NtpServersX + "AddressingFormatType";
        private const string ParamPath_NtpServersXHostName = GroupPath_NtpServersX + "HostName";
        private const string ParamPath_NtpServersXIpAddress = GroupPath_NtpServersX + "IpAddress";
        private const string ParamPath_NtpServersXIpv6Address = GroupPath_NtpServersX + "Ipv6Address";
        private const string ParamPath_NtpServersXPortNo = GroupPath_NtpServersX + "PortNo";
        /// <summary>
        /// Every NTP leaf carries the {0} slot inherited from its item template. Index 1 turns this
        /// one into NtpServers.1.SynchronizeInterval.
        /// </summary>
        private const string ParamPath_NtpServersXSynchronizeInterval = GroupPath_NtpServersX + "SynchronizeInterval";

        //网络
        private const string ParamPath_NetworkIsSupportWireless = GroupPath_NetworkCapabilities + "SupportsWireless";
        /// <summary>
        /// Each capability flag turns IsSupport in the constant name into a Supports leaf; for
        /// example, ParamPath_NetworkIsSupportPPPoE is Network.Capabilities.SupportsPPPoE. None of
        /// these flags has a placeholder.
        /// </summary>
        private const string ParamPath_NetworkIsSupportPPPoE = GroupPath_NetworkCapabilities + "SupportsPPPoE";
        private const string ParamPath_NetworkIsSupportBond = GroupPath_NetworkCapabilities + "SupportsBond";
        private const string ParamPath_NetworkIsSupport802_1x = GroupPath_NetworkCapabilities + "Supports802_1x";
        private const string ParamPath_NetworkIsSupportNtp = GroupPath_NetworkCapabilities + "SupportsNtp";
        private const string ParamPath_NetworkIsSupportFtp = GroupPath_NetworkCapabilities + "SupportsFtp";
        private const string ParamPath_NetworkIsSupportUpnp = GroupPath_NetworkCapabilities + "SupportsUpnp";
        private const string ParamPath_NetworkIsSupportPNP = GroupPath_NetworkCapabilities + "SupportsPNP";
        private const string ParamPath_NetworkIsSupportDdns = GroupPath_NetworkCapabilities + "SupportsDdns";
        private const string ParamPath_NetworkIsSupportHttps = GroupPath_NetworkCapabilities + "SupportsHttps";
        private const string ParamPath_NetworkIsSupportSnmp = GroupPath_NetworkCapabilities + "SupportsSnmp";
        private const string ParamPath_NetworkIsSupportExtNetCfg = GroupPath_NetworkCapabilities + "SupportsExtNetCfg";
        private const string ParamPath_NetworkIsSupportIPFilter = GroupPath_NetworkCapabilities + "SupportsIPFilter";
        private const string ParamPath_NetworkIsSupportEZVIZ = GroupPath_NetworkCapabilities + "SupportsEZVIZ";
        private const string ParamPath_NetworkIsSupportEhome = GroupPath_NetworkCapabilities + "SupportsEhome";
        /// <summary>
        /// Interface leaves carry {0} from their group. Index 1 gives Network.Interfaces.1.ID and
        /// Network.Interfaces.1.IPAddress.IPVersion.
        /// </summary>
        private const string ParamPath_NetworkInterfacesXId = GroupPath_NetworkInterfacesX + "ID";
        private const string ParamPath_NetworkInterfacesXIpAddressIpVersion = GroupPath_NetworkInterfacesXIpAddress + "IPVersion";
        private const string ParamPath_NetworkInterfacesXIpAddressAddressingType = GroupPath_NetworkInterfacesXIpAddress + "AddressingType";
        private const string ParamPath_NetworkInterfacesXIpAddressIpAddress = GroupPath_NetworkInterfacesXIpAddress + "IPAddress";
        private const string ParamPath_NetworkInterfacesXIpAddressSubnetMask = GroupPath_NetworkInterfacesXIpAddress + "SubnetMask";
        private const string ParamPath_NetworkInterfacesXIpAddressIpv6Address = GroupPath_NetworkInterfacesXIpAddress + "IPv6Address";
        private const string ParamPath_NetworkInterfacesXIpAddressBitMask = GroupPath_NetworkInterfacesXIpAddress + "BitMask";
        /// <summary>
        /// DefaultGateway, PrimaryDNS and SecondaryDNS each offer an IPAddress leaf and an
        /// IPv6Address leaf. That gives six related keys, all completed by the same interface
        /// index.
        /// </summary>
        private const string ParamPath_NetworkInterfacesXIpAddressDefaultGatewayIpAddress = GroupPath_NetworkInterfacesXIpAddressDefaultGateway + "IPAddress";
        private const string ParamPath_NetworkInterfacesXIpAddressDefaultGatewayIpv6Address = GroupPath_NetworkInterfacesXIpAddressDefaultGateway + "IPv6Address";
        private const string ParamPath_NetworkInterfacesXIpAddressPrimaryDnsIpAddress = GroupPath_NetworkInterfacesXIpAddressPrimaryDns + "IPAddress";
        private const string ParamPath_NetworkInterfacesXIpAddressPrimaryDnsIpv6Address = GroupPath_NetworkInterfacesXIpAddressPrimaryDns + "IPv6Address";
        private const string ParamPath_NetworkInterfacesXIpAddressSecondaryDnsIpAddress = GroupPath_NetworkInterfacesXIpAddressSecondaryDns + "IPAddress";
        private const string ParamPath_NetworkInterfacesXIpAddressSecondaryDnsIpv6Address = GroupPath_NetworkInterfacesXIpAddressSecondaryDns + "IPv6Address";
        /// <summary>
        /// The IPv6 addressing type needs only the interface index. The per-address leaves that
        /// follow need both indexes.
        /// </summary>
        private const string ParamPath_NetworkInterfacesXIpAddressIpv6ModeIpv6AddressingType = GroupPath_NetworkInterfacesXIpAddressIpv6Mode + "IPv6AddressingType";
        /// <summary>
        /// These four leaves take the interface index in {0} and the address entry index in {1}.
        /// Formatting with 1 and 2 gives
        /// Network.Interfaces.1.IPAddress.IPv6Mode.IPv6Addresses.2.ID.
        /// </summary>
        private const string ParamPath_NetworkInterfacesXIpAddressIpv6ModeV6AddressesYId = GroupPath_NetworkInterfacesXIpAddressIpv6ModeV6AddressesY + "ID";
        private const string ParamPath_NetworkInterfacesXIpAddressIpv6ModeV6AddressesYType = GroupPath_NetworkInterfacesXIpAddressIpv6ModeV6AddressesY + "Type";
        private const string ParamPath_NetworkInterfacesXIpAddressIpv6ModeV6AddressesYAddress = GroupPath_NetworkInterfacesXIpAddressIpv6ModeV6AddressesY + "Address";
        private const string ParamPath_NetworkInterfacesXIpAddressIpv6ModeV6AddressesYBitMask = GroupPath_NetworkInterfacesXIpAddressIpv6ModeV6AddressesY + "BitMask";
        /// <summary>
        /// The wireless leaves under one interface share a single {0}. For example,
        /// Network.Interfaces.1.Wireless.SSID is the SSID key for interface 1.
        /// </summary>
        private const string ParamPath_NetworkInterfacesXWirelessEnabled = GroupPath_NetworkInterfacesXWireless + "Enabled";
        private const string ParamPath_NetworkInterfacesXWirelessWirelessNetworkMode = GroupPath_NetworkInterfacesXWireless + "WirelessNetworkMode";
        private const string ParamPath_NetworkInterfacesXWirelessChannel = GroupPath_NetworkInterfacesXWireless + "Channel";
        private const string ParamPath_NetworkInterfacesXWirelessSsid = GroupPath_NetworkInterfacesXWireless + "SSID";
        private const string ParamPath_NetworkInterfacesXWirelessWmmEnabled = GroupPath_NetworkInterfacesXWireless + "WMMEnabled";
        private const string ParamPath_NetworkInterfacesXWirelessSecurityMode = GroupPath_NetworkInterfacesXWirelessSecurity + "SecurityMode";
        private const string ParamPath_NetworkInterfacesXWirelessSecurityWepAuthenticationType = GroupPath_NetworkInterfacesXWirelessSecurityWep + "AuthenticationType";
        private const string ParamPath_NetworkInterfacesXWirelessSecurityWepDefaultTransmitKeyIndex = GroupPath_NetworkInterfacesXWirelessSecurityWep + "DefaultTransmitKeyIndex";
        /// <summary>
        /// The WEP and WPA branches each have their own KeyLength leaf. The two length keys differ
        /// only in the WEP or WPA segment, so pick the constant that matches the security branch.
        /// </summary>
        private const string ParamPath_NetworkInterfacesXWirelessSecurityWepKeyLength = GroupPath_NetworkInterfacesXWirelessSecurityWep + "KeyLength";
        private const string ParamPath_NetworkInterfacesXWirelessSecurityWpaAlgorithmType = GroupPath_NetworkInterfacesXWirelessSecurityWpa + "AlgorithmType";
        private const string ParamPath_NetworkInterfacesXWirelessSecurityWpaSharedKey = GroupPath_NetworkInterfacesXWirelessSecurityWpa + "SharedKey";
        private const string ParamPath_NetworkInterfacesXWirelessSecurityWpaKeyLength = GroupPath_NetworkInterfacesXWirelessSecurityWpa + "KeyLength";
        /// <summary>
        /// The discovery flags hang under the Discovery group of each interface, for example
        /// Network.Interfaces.1.Discovery.UPnPEnabled.
        /// </summary>
        private const string ParamPath_NetworkInterfacesXDiscoveryUPnPEnabled = GroupPath_NetworkInterfacesXDiscovery + "UPnPEnabled";
        private const string ParamPath_NetworkInterfacesXDiscoveryZeroconfEnabled = GroupPath_NetworkInterfacesXDiscovery + "ZeroconfEnabled";
        /// <summary>
        /// The link leaves describe the physical link of an interface. They take the same interface
        /// index as every other per-interface key.
        /// </summary>
        private const string ParamPath_NetworkInterfacesXLinkMacAddress = GroupPath_NetworkInterfacesXLink + "MACAddress";
        private const string ParamPath_NetworkInterfacesXLinkAutoNegotiation = GroupPath_NetworkInterfacesXLink + "AutoNegotiation";
        private const string ParamPath_NetworkInterfacesXLinkSpeed = GroupPath_NetworkInterfacesXLink + "Speed";
        private const string ParamPath_NetworkInterfacesXLinkDuplex = GroupPath_NetworkInterfacesXLink + "Duplex";
        private const string ParamPath_NetworkInterfacesXLinkMtu = GroupPath_NetworkInterfacesXLink + "MTU";
        /// <summary>
        /// DefaultConnection attaches directly to the interface, not to one of its subgroups, which
        /// gives Network.Interfaces.1.DefaultConnection for index 1.
        /// </summary>
        private const string ParamPath_NetworkInterfacesXDefaultConnection = GroupPath_NetworkInterfacesX + "DefaultConnection";
        /// <summary>
        /// An access point leaf cannot be completed from the interface index alone. Both {0} and
        /// {1} must be filled, for example
        /// Network.Interfaces.1.Wireless.AccessPoints.4.SignalStrength.
        /// </summary>
        private const string ParamPath_NetworkInterfacesXWirelessAccessPointsYId = GroupPath_NetworkInterfacesXWirelessAccessPointsY + "ID";
        private const string ParamPath_NetworkInterfacesXWirelessAccessPointsYNetworkMode = GroupPath_NetworkInterfacesXWirelessAccessPointsY + "NetworkMode";
        private const string ParamPath_NetworkInterfacesXWirelessAccessPointsYChannel = GroupPath_NetworkInterfacesXWirelessAccessPointsY + "Channel";
        private const string ParamPath_NetworkInterfacesXWirelessAccessPointsYSsid = GroupPath_NetworkInterfacesXWirelessAccessPointsY + "SSID";
        private const string ParamPath_NetworkInterfacesXWirelessAccessPointsYSpeed = GroupPath_NetworkInterfacesXWirelessAccessPointsY + "Speed";
        private const string ParamPath_NetworkInterfacesXWirelessAccessPointsYSignalStrength = GroupPath_NetworkInterfacesXWirelessAccessPointsY + "SignalStrength";
        private const string ParamPath_NetworkInterfacesXWirelessAccessPointsYSecurityMode = GroupPath_NetworkInterfacesXWirelessAccessPointsY + "SecurityMode";

        //网络
        private const string ParamPath_Dhcp = GroupPath_Network1 + "Dhcp";
        /// <summary>
        /// Network.1. leaves are complete keys. ParamPath_Dhcp here and the AddressingType leaf
        /// under Network.Interfaces take the same position, 0, in the two index tables near the end
        /// of this file.
        /// </summary>
        private const string ParamPath_StaticIpAddress = GroupPath_Network1 + "StaticIpAddress";
        private const string ParamPath_StaticSubnetMask = GroupPath_Network1 + "StaticSubnetMask";
        private const string ParamPath_StaticDefaultGateway = GroupPath_Network1 + "StaticDefaultGateway";
        private const string ParamPath_CurrentIpAddress = GroupPath_Network1 + "CurrentIpAddress";
        private const string ParamPath_CurrentSubnetMask = GroupPath_Network1 + "CurrentSubnetMask";
        private const string ParamPath_CurrentDefaultGateway = GroupPath_Network1 + "CurrentDefaultGateway";
        /// <summary>
        /// MacAddress also sits under the fixed Network.1. prefix. It is separate from the
        /// per-interface Link.MACAddress template, and the two keys differ in both path and case.
        /// </summary>
        private const string ParamPath_MacAddress = GroupPath_Network1 + "MacAddress";
        /// <summary>
        /// DDNS leaves carry {0} from Network.DDNS.{0}.; index 1 gives Network.DDNS.1.Provider. The
        /// server can be addressed by hostname, by IPv4 address or by IPv6 address, each through
        /// its own leaf.
        /// </summary>
        private const string ParamPath_DdnsXId = GroupPath_DdnsX + "ID";
        private const string ParamPath_DdnsXEnabled = GroupPath_DdnsX + "Enabled";
        private const string ParamPath_DdnsXProvider = GroupPath_DdnsX + "Provider";
        private const string ParamPath_DdnsXServerAddressingFormatType = GroupPath_DdnsX + "ServerAddressingFormatType";
        private const string ParamPath_DdnsXServerHostname = GroupPath_DdnsX + "ServerHostname";
        private const string ParamPath_DdnsXServerIPAddress = GroupPath_DdnsX + "ServerIPAddress";
        private const string ParamPath_DdnsXServerIPv6Address = GroupPath_DdnsX + "ServerIPv6Address";
        private const string ParamPath_DdnsXPortNo = GroupPath_DdnsX + "PortNo";
        private const string ParamPath_DdnsXDeviceDomainName = GroupPath_DdnsX + "DeviceDomainName";
        private const string ParamPath_DdnsXUsername = GroupPath_DdnsX + "Username";
        private const string ParamPath_DdnsXPassword = GroupPath_DdnsX + "Password";
        /// <summary>
        /// These 802.1x leaves resolve under Network.Interfaces.{0}.Ieee802_1x. and need the
        /// interface index. Index 1 gives Network.Interfaces.1.Ieee802_1x.Enabled.
        /// </summary>
        private const string ParamPath_NetworkInterfaceXIeee802_1xEnabled = GroupPath_NetworkInterfaceXIeee802_1x + "Enabled";
        private const string ParamPath_NetworkInterfaceXIeee802_1xAuthenticationProtocolType = GroupPath_NetworkInterfaceXIeee802_1x + "AuthenticationProtocolType";
        private const string ParamPath_NetworkInterfaceXIeee802_1xInnerTTLSAuthenticationMethod = GroupPath_NetworkInterfaceXIeee802_1x + "InnerTTLSAuthenticationMethod";
        private const string ParamPath_NetworkInterfaceXIeee802_1xInnerEAPProtocolType = GroupPath_NetworkInterfaceXIeee802_1x + "InnerEAPProtocolType";
        private const string ParamPath_NetworkInterfaceXIeee802_1xValidateServerEnabled = GroupPath_NetworkInterfaceXIeee802_1x + "ValidateServerEnabled";
        private const string ParamPath_NetworkInterfaceXIeee802_1xUserName = GroupPath_NetworkInterfaceXIeee802_1x + "UserName";
        private const string ParamPath_NetworkInterfaceXIeee802_1xPassword = GroupPath_NetworkInterfaceXIeee802_1x + "Password";
        private const string ParamPath_NetworkInterfaceXIeee802_1xAnonymousID = GroupPath_NetworkInterfaceXIeee802_1x + "AnonymousID";
        private const string ParamPath_NetworkInterfaceXIeee802_1xAutoPACProvisioningEnabled = GroupPath_NetworkInterfaceXIeee802_1x + "AutoPACProvisioningEnabled";
        private const string ParamPath_NetworkInterfaceXIeee802_1xEAPOLVersion = GroupPath_NetworkInterfaceXIeee802_1x + "EAPOLVersion";
        /// <summary>
        /// NotificationEnabled is a complete key under Network.SNMP.V1c., while the trap receiver
        /// leaves that follow need a receiver index.
        /// </summary>
        private const string ParamPath_SnmpV1_notificationEnabled = GroupPath_SnmpV1 + "NotificationEnabled";
        private const string ParamPath_SnmpV1_TrapReceiversX_id = GroupPath_SnmpV1_TrapReceiversX + "ID";
        private const string ParamPath_SnmpV1_TrapReceiversX_ReceiverAddress = GroupPath_SnmpV1_TrapReceiversX + "ReceiverAddress";
        private const string ParamPath_SnmpV1_TrapReceiversX_notificationType = GroupPath_SnmpV1_TrapReceiversX + "NotificationType";
        private const string ParamPath_SnmpV1_TrapReceiversX_communityString = GroupPath_SnmpV1_TrapReceiversX + "CommunityString";
        /// <summary>
        /// The enable flag and both community leaves sit directly under the V1c group and need no
        /// index.
        /// </summary>
        private const string ParamPath_SnmpV1_enabled = GroupPath_SnmpV1 + "Enabled";
        private const string ParamPath_SnmpV1_writeCommunity = GroupPath_SnmpV1 + "WriteCommunity";
        private const string ParamPath_SnmpV1_readCommunity = GroupPath_SnmpV1 + "ReadCommunity";
        /// <summary>
        /// The V2c block mirrors V1c leaf for leaf. A change to one version's set of leaves usually
        /// needs the same change in the other, or the two blocks stop lining up.
        /// </summary>
        private const string ParamPath_SnmpV2_notificationEnabled = GroupPath_SnmpV2 + "NotificationEnabled";
        private const string ParamPath_SnmpV2_TrapReceiversX_id = GroupPath_SnmpV2_TrapReceiversX + "ID";
        private const string ParamPath_SnmpV2_TrapReceiversX_ReceiverAddress = GroupPath_SnmpV2_TrapReceiversX + "ReceiverAddress";
        private const string ParamPath_SnmpV2_TrapReceiversX_notificationType = GroupPath_SnmpV2_TrapReceiversX + "NotificationType";
        private const string ParamPath_SnmpV2_TrapReceiversX_communityString = GroupPath_SnmpV2_TrapReceiversX + "CommunityString";
        private const string ParamPath_SnmpV2_enabled = GroupPath_SnmpV2 + "Enabled";
        private const string ParamPath_SnmpV2_writeCommunity = GroupPath_SnmpV2 + "WriteCommunity";
        private const string ParamPath_SnmpV2_readCommunity = GroupPath_SnmpV2 + "ReadCommunity";
        /// <summary>
        /// The Advanced leaves without a user index are complete keys, such as
        /// Network.SNMP.Advanced.LocalEngineID.
        /// </summary>
        private const string ParamPath_SnmpAdvanced_localEngineID = GroupPath_SnmpAdvanced + "LocalEngineID";
        private const string ParamPath_SnmpAdvanced_authenticationNotificationEnabled = GroupPath_SnmpAdvanced + "AuthenticationNotificationEnabled";
        /// <summary>
        /// Per-user leaves take the user index in {0}. Index 2 gives
        /// Network.SNMP.Advanced.Users.2.Username, and the authentication and privacy keys follow
        /// the same pattern.
        /// </summary>
        private const string ParamPath_SnmpAdvancedUsersX_id = GroupPath_SnmpAdvancedUsersX + "ID";
        private const string ParamPath_SnmpAdvancedUsersX_userName = GroupPath_SnmpAdvancedUsersX + "Username";
        private const string ParamPath_SnmpAdvancedUsersX_remoteEngineID = GroupPath_SnmpAdvancedUsersX + "RemoteEngineID";
        private const string ParamPath_SnmpAdvancedUsersX_snmpAuthenticationMethod = GroupPath_SnmpAdvancedUsersX + "SnmpAuthenticationMethod";
        private const string ParamPath_SnmpAdvancedUsersX_snmpAuthenticationKey = GroupPath_SnmpAdvancedUsersX + "SnmpAuthenticationKey";
        private const string ParamPath_SnmpAdvancedUsersX_snmpAuthenticationPassword = GroupPath_SnmpAdvancedUsersX + "SnmpAuthenticationPassword";
        private const string ParamPath_SnmpAdvancedUsersX_snmpPrivacyMethod = GroupPath_SnmpAdvancedUsersX + "SnmpPrivacyMethod";
        private const string ParamPath_SnmpAdvancedUsersX_snmpPrivacyKey = GroupPath_SnmpAdvancedUsersX + "SnmpPrivacyKey";
        private const string ParamPath_SnmpAdvancedUsersX_snmpPrivacyPassword = GroupPath_SnmpAdvancedUsersX + "SnmpPrivacyPassword";
        private const string ParamPath_SnmpAdvanced_notificationEnabled = GroupPath_SnmpAdvanced + "NotificationEnabled";
        private const string ParamPath_SnmpAdvanced_enabled = GroupPath_SnmpAdvanced + "Enabled";
        /// <summary>
        /// ListenPort sits directly under Network.SNMP. rather than under V1c, V2c or Advanced. Its
        /// complete key is Network.SNMP.ListenPort.
        /// </summary>
        private const string ParamPath_Snmp_listenPort = GroupPath_Snmp + "ListenPort";

        //图像选项设置
        private const string ParamPath_VideoInputXId = GroupPath_VideoInputX + "ID";
        /// <summary>
        /// Video input leaves take the input index in {0}. Index 1 gives Video.Input.1.InputPort.
        /// </summary>
        private const string ParamPath_VideoInputXInputPort = GroupPath_VideoInputX + "InputPort";
        private const string ParamPath_VideoInputXVideoInputEnabled = GroupPath_VideoInputX + "VideoInputEnabled";
        private const string ParamPath_VideoInputXName = GroupPath_VideoInputX + "Name";
        private const string ParamPath_VideoInputXVideoFormat = GroupPath_VideoInputX + "VideoFormat";
        private const string ParamPath_VideoInputXPortType = GroupPath_VideoInputX + "PortType";
        private const string ParamPath_VideoInputXResDesc = GroupPath_VideoInputX + "ResDesc";
        /// <summary>
        /// Overlay leaves need the input index in {0} and the overlay index in {1}. Formatting with
        /// 1 and 3 gives Video.Input.1.ImageOverlays.3.ImageName.
        /// </summary>
        private const string ParamPath_VideoInputXImageOverlayYId = GroupPath_VideoInputXImageOverlayY + "ID";
        private const string ParamPath_VideoInputXImageOverlayYEnabled = GroupPath_VideoInputXImageOverlayY + "Enabled";
        private const string ParamPath_VideoInputXImageOverlayYImageName = GroupPath_VideoInputXImageOverlayY + "ImageName";
        private const string ParamPath_VideoInputXImageOverlayYPositionX = GroupPath_VideoInputXImageOverlayY + "PositionX";
        private const string ParamPath_VideoInputXImageOverlayYPositionY = GroupPath_VideoInputXImageOverlayY + "PositionY";
        private const string ParamPath_VideoInputXImageOverlayYTransparentColorEnabled = GroupPath_VideoInputXImageOverlayY + "TransparentColorEnabled";
        private const string ParamPath_VideoInputXImageOverlayYImageWidth = GroupPath_VideoInputXImageOverlayY + "ImageWidth";
        private const string ParamPath_VideoInputXImageOverlayYImageHeight = GroupPath_VideoInputXImageOverlayY + "ImageHeight";
        /// <summary>
        /// Alongside the absolute width and height, each overlay has separate width and height
        /// ratio leaves. All four share the same pair of indexes.
        /// </summary>
        private const string ParamPath_VideoInputXImageOverlayYWidthRatio = GroupPath_VideoInputXImageOverlayY + "WidthRatio";
        private const string ParamPath_VideoInputXImageOverlayYHeightRatio = GroupPath_VideoInputXImageOverlayY + "HeightRatio";

        //图像信息。
        private const string ParamPath_ImageModesXType = GroupPath_ImageModesX + "Type";
        /// <summary>
        /// Each image level leaf takes the mode index in {0}. Index 2 gives
        /// Image.ImageModes.2.BrightnessLevel.
        /// </summary>
        private const string ParamPath_ImageModesXBrightnessLevel = GroupPath_ImageModesX + "BrightnessLevel";
        private const string ParamPath_ImageModesXContrastLevel = GroupPath_ImageModesX + "ContrastLevel";
        private const string ParamPath_ImageModesXSharpnessLevel = GroupPath_ImageModesX + "SharpnessLevel";
        private const string ParamPath_ImageModesXSaturationLevel = GroupPath_ImageModesX + "SaturationLevel";
        private const string ParamPath_ImageModesXHueLevel = GroupPath_ImageModesX + "HueLevel";
        private const string ParamPath_ImageModesXDeNoiseLevel = GroupPath_ImageModesX + "DeNoiseLevel";

        //安全
        private const string ParamPath_SecurityAdminAccessXId = GroupPath_SecurityAdminAccessX + "ID";
        /// <summary>
        /// The leaf name is kept as its own constant, and the full path on the next line is built
        /// from it. A leaf can therefore be matched on its own, and renaming the leaf changes both
        /// constants together.
        /// </summary>
        private const string ParamName_SecurityAdminAccessXProtocol = "Protocol";
        private const string ParamPath_SecurityAdminAccessXProtocol = GroupPath_SecurityAdminAccessX + ParamName_SecurityAdminAccessXProtocol;
        /// <summary>
        /// The port leaf uses the same name-plus-path pairing as Protocol. Index 1 gives the path
        /// Security.AdminAccess.1.PortNo.
        /// </summary>
        private const string ParamName_SecurityAdminAccessXPortNo = "PortNo";
        private const string ParamPath_SecurityAdminAccessXPortNo = GroupPath_SecurityAdminAccessX + ParamName_SecurityAdminAccessXPortNo;

        //流媒体信息
        private const string ParamPath_StreamingChannelsXId = GroupPath_StreamingChannelsX + "ID";
        /// <summary>
        /// Channel leaves take the channel index in {0}. Index 101 gives
        /// Streaming.Channels.101.ChannelName.
        /// </summary>
        private const string ParamPath_StreamingChannelsXChannelName = GroupPath_StreamingChannelsX + "ChannelName";
        private const string ParamPath_StreamingChannelsXEnabled = GroupPath_StreamingChannelsX + "Enabled";
        private const string ParamPath_StreamingChannelsXTransportMaxPacketSize = GroupPath_StreamingChannelsXTransport + "MaxPacketSize";
        private const string ParamPath_StreamingChannelsXTransportAudioPacketLength = GroupPath_StreamingChannelsXTransport + "AudioPacketLength";
        private const string ParamPath_StreamingChannelsXTransportAudioInboundPacketLength = GroupPath_StreamingChannelsXTransport + "AudioInboundPacketLength";
        private const string ParamPath_StreamingChannelsXTransportAudioInboundPortNo = GroupPath_StreamingChannelsXTransport + "AudioInboundPortNo";
        private const string ParamPath_StreamingChannelsXTransportVideoSourcePortNo = GroupPath_StreamingChannelsXTransport + "VideoSourcePortNo";
        private const string ParamPath_StreamingChannelsXTransportAudioSourcePortNo = GroupPath_StreamingChannelsXTransport + "AudioSourcePortNo";
        /// <summary>
        /// The StreamingTransport leaf sits one level below Transport, inside ControlProtocolList.
        /// Its full key for channel 1 is
        /// Streaming.Channels.1.Transport.ControlProtocolList.StreamingTransport.
        /// </summary>
        private const string ParamPath_StreamingChannelsXTransportControlProtocolListStreamingTransport = GroupPath_StreamingChannelsXTransportControlProtocolList + "StreamingTransport";
        private const string ParamPath_StreamingChannelsXTransportUnicastEnabled = GroupPath_StreamingChannelsXTransportUnicast + "Enabled";
        private const string ParamPath_StreamingChannelsXTransportUnicastInterfaceID = GroupPath_StreamingChannelsXTransportUnicast + "InterfaceID";
        private const string ParamPath_StreamingChannelsXTransportUnicastRtpTransportType = GroupPath_StreamingChannelsXTransportUnicast + "RtpTransportType";
        private const string ParamPath_StreamingChannelsXTransportMulticastEnabled = GroupPath_StreamingChannelsXTransportMulticast + "Enabled";
        /// <summary>
        /// Multicast has separate destination ports for video and audio, plus separate IPv4 and
        /// IPv6 destination addresses, all under the same channel index.
        /// </summary>
        private const string ParamPath_StreamingChannelsXTransportMulticastUserTriggerThreshold = GroupPath_StreamingChannelsXTransportMulticast + "UserTriggerThreshold";
        private const string ParamPath_StreamingChannelsXTransportMulticastDestIPAddress = GroupPath_StreamingChannelsXTransportMulticast + "DestIPAddress";
        private const string ParamPath_StreamingChannelsXTransportMulticastVideoDestPortNo = GroupPath_StreamingChannelsXTransportMulticast + "VideoDestPortNo";
        private const string ParamPath_StreamingChannelsXTransportMulticastAudioDestPortNo = GroupPath_StreamingChannelsXTransportMulticast + "AudioDestPortNo";
        private const string ParamPath_StreamingChannelsXTransportMulticastDestIPv6Address = GroupPath_StreamingChannelsXTransportMulticast + "DestIPv6Address";
        private const string ParamPath_StreamingChannelsXTransportMulticastTtl = GroupPath_StreamingChannelsXTransportMulticast + "Ttl";
        private const string ParamPath_StreamingChannelsXTransportSecurityEnabled = GroupPath_StreamingChannelsXTransportSecurity + "Enabled";
        private const string ParamPath_StreamingChannelsXVideoEnabled = GroupPath_StreamingChannelsXVideo + "Enabled";
        private const string ParamPath_StreamingChannelsXVideoVideoInputChannelID = GroupPath_StreamingChannelsXVideo + "VideoInputChannelID";
        private const string ParamPath_StreamingChannelsXVideoVideoCodecType = GroupPath_StreamingChannelsXVideo + "VideoCodecType";
        private const string ParamPath_StreamingChannelsXVideoVideoScanType = GroupPath_StreamingChannelsXVideo + "VideoScanType";
        /// <summary>
        /// Width and height are separate leaves, so a resolution is stored as two keys rather than
        /// one combined value.
        /// </summary>
        private const string ParamPath_StreamingChannelsXVideoVideoResolutionWidth = GroupPath_StreamingChannelsXVideo + "VideoResolutionWidth";
        private const string ParamPath_StreamingChannelsXVideoVideoResolutionHeight = GroupPath_StreamingChannelsXVideo + "VideoResolutionHeight";
        private const string ParamPath_StreamingChannelsXVideoVideoPositionX = GroupPath_StreamingChannelsXVideo + "VideoPositionX";
        private const string ParamPath_StreamingChannelsXVideoVideoPositionY = GroupPath_StreamingChannelsXVideo + "VideoPositionY";
        private const string ParamPath_StreamingChannelsXVideoVideoQualityControlType = GroupPath_StreamingChannelsXVideo + "VideoQualityControlType";
        /// <summary>
        /// Constant bit rate, fixed quality and the VBR upper and lower caps are all separate
        /// leaves. Which of them applies is held in the VideoQualityControlType leaf, which is also
        /// a separate key.
        /// </summary>
        private const string ParamPath_StreamingChannelsXVideoConstantBitRate = GroupPath_StreamingChannelsXVideo + "ConstantBitRate";
        private const string ParamPath_StreamingChannelsXVideoFixedQuality = GroupPath_StreamingChannelsXVideo + "FixedQuality";
        private const string ParamPath_StreamingChannelsXVideoVbrUpperCap = GroupPath_StreamingChannelsXVideo + "VbrUpperCap";
        private const string ParamPath_StreamingChannelsXVideoVbrLowerCap = GroupPath_StreamingChannelsXVideo + "VbrLowerCap";
        private const string ParamPath_StreamingChannelsXVideoMaxFrameRate = GroupPath_StreamingChannelsXVideo + "MaxFrameRate";
        private const string ParamPath_StreamingChannelsXVideoKeyFrameInterval = GroupPath_StreamingChannelsXVideo + "KeyFrameInterval";
        private const string ParamPath_StreamingChannelsXVideoRotationDegree = GroupPath_StreamingChannelsXVideo + "RotationDegree";
        private const string ParamPath_StreamingChannelsXVideoMirrorEnabled = GroupPath_StreamingChannelsXVideo + "MirrorEnabled";
        private const string ParamPath_StreamingChannelsXVideoSnapShotImageType = GroupPath_StreamingChannelsXVideo + "SnapShotImageType";
        private const string ParamPath_StreamingChannelsXVideoMpeg4Profile = GroupPath_StreamingChannelsXVideo + "Mpeg4Profile";
        private const string ParamPath_StreamingChannelsXVideoH264Profile = GroupPath_StreamingChannelsXVideo + "H264Profile";
        private const string ParamPath_StreamingChannelsXVideoGovLength = GroupPath_StreamingChannelsXVideo + "GovLength";
        private const string ParamPath_StreamingChannelsXVideoSVCenabled = GroupPath_StreamingChannelsXVideo + "SVCenabled";
        private const string ParamPath_StreamingChannelsXVideoSmoothing = GroupPath_StreamingChannelsXVideo + "Smoothing";
        /// <summary>
        /// The audio leaves mirror the video pattern under Streaming.Channels.{0}.Audio. They keep
        /// outbound and inbound compression types as separate keys.
        /// </summary>
        private const string ParamPath_StreamingChannelsXAudioEnabled = GroupPath_StreamingChannelsXAudio + "Enabled";
        private const string ParamPath_StreamingChannelsXAudioAudioInputChannelID = GroupPath_StreamingChannelsXAudio + "AudioInputChannelID";
        private const string ParamPath_StreamingChannelsXAudioAudioCompressionType = GroupPath_StreamingChannelsXAudio + "AudioCompressionType";
        private const string ParamPath_StreamingChannelsXAudioAudioInboundCompressionType = GroupPath_StreamingChannelsXAudio + "AudioInboundCompressionType";
        private const string ParamPath_StreamingChannelsXAudioAudioBitRate = GroupPath_StreamingChannelsXAudio + "AudioBitRate";
        private const string ParamPath_StreamingChannelsXAudioAudioSamplingRate = GroupPath_StreamingChannelsXAudio + "AudioSamplingRate";
        private const string ParamPath_StreamingChannelsXAudioAudioResolution = GroupPath_StreamingChannelsXAudio + "AudioResolution";
        /// <summary>
        /// EnableCABAC and SubStreamRecStatus hang directly off the channel, not off its Video.
        /// group. For index 1 the key is Streaming.Channels.1.EnableCABAC.
        /// </summary>
        private const string ParamPath_StreamingChannelsXEnableCABAC = GroupPath_StreamingChannelsX + "EnableCABAC";
        private const string ParamPath_StreamingChannelsXSubStreamRecStatus = GroupPath_StreamingChannelsX + "SubStreamRecStatus";

        //PTZ.
        private const string ParamPath_PtzCapabilitiesChannelsCount = GroupPath_PtzCapabilities + "ChannelsCount";
        /// <summary>
        /// PTZ channel leaves take the channel index in {0}. Only ChannelsCount, under
        /// PTZ.Capabilities., is a complete key.
        /// </summary>
        private const string ParamPath_PtzChannelsXId = GroupPath_PtzChannelsX + "ID";
        private const string ParamPath_PtzChannelsXEnabled = GroupPath_PtzChannelsX + "Enabled";
        private const string ParamPath_PtzChannelsXVideoInputId = GroupPath_PtzChannelsX + "VideoInputID";
        private const string ParamPath_PtzChannelsXPanMaxSpeed = GroupPath_PtzChannelsX + "PanMaxSpeed";
        private const string ParamPath_PtzChannelsXTiltMaxSpeed = GroupPath_PtzChannelsX + "TiltMaxSpeed";
        private const string ParamPath_PtzChannelsXPresetSpeed = GroupPath_PtzChannelsX + "PresetSpeed";
        private const string ParamPath_PtzChannelsXAutoPatrolSpeed = GroupPath_PtzChannelsX + "AutoPatrolSpeed";
        private const string ParamPath_PtzChannelsXKeyboardControlSpeed = GroupPath_PtzChannelsX + "KeyboardControlSpeed";
        private const string ParamPath_PtzChannelsXControlProtocol = GroupPath_PtzChannelsX + "ControlProtocol";
        private const string ParamPath_PtzChannelsXControlAddressEnabled = GroupPath_PtzChannelsXControlAddress + "Enabled";
        private const string ParamPath_PtzChannelsXControlAddressAddress = GroupPath_PtzChannelsXControlAddress + "Address";
        private const string ParamPath_PtzChannelsXDefaultPresetId = GroupPath_PtzChannelsX + "DefaultPresetID";
        /// <summary>
        /// The RS485 serial settings need only the PTZ channel index. Index 1 gives
        /// PTZ.Channels.1.RS485.Baudrate.
        /// </summary>
        private const string ParamPath_PtzChannelsXRs485Baudrate = GroupPath_PtzChannelsXRs485 + "Baudrate";
        private const string ParamPath_PtzChannelsXRs485Databits = GroupPath_PtzChannelsXRs485 + "Databits";
        private const string ParamPath_PtzChannelsXRs485Parity = GroupPath_PtzChannelsXRs485 + "Parity";
        private const string ParamPath_PtzChannelsXRs485Stopbits = GroupPath_PtzChannelsXRs485 + "Stopbits";
        /// <summary>
        /// The constant name ends in FlowCtrl, but the leaf written into the key is FlowControl.
        /// </summary>
        private const string ParamPath_PtzChannelsXRs485FlowCtrl = GroupPath_PtzChannelsXRs485 + "FlowControl";

        #endregion

        #region Runtime Fields

        /// <summary>
        /// This is a reference field, so it is null until assigned. Any member that reads it before
        /// assignment gets null.
        /// </summary>
        private Isapi.Client _client;

        /// <summary>
        /// The field starts as false, so each new driver instance begins with the flag cleared.
        /// </summary>
        private bool _parametersInitialized;

        /// <summary>
        /// The counter starts at 0. No range is declared for it, so any limits on its value rest
        /// with the code that changes it.
        /// </summary>
        private int _beginWriteLevel;

        /// <summary>
        /// This reference starts as null. It holds at most one firmware update request object at a
        /// time.
        /// </summary>
        private Isapi.Ipmd.Commands.UpdateFirmwareRequest _isapiRequest;

        #endregion

        #region IsapiDriver + Network

        /// <summary>
        /// Positions 0 to 3 cover four per-interface settings, in this order: addressing type, IP
        /// address, subnet mask, default gateway. The Network1 table below uses the same four
        /// numbers in the same order, with Dhcp at 0.
        /// </summary>
        private const int NetworkInterface1ParamPathIndex_AddressingType = 0;
        private const int NetworkInterface1ParamPathIndex_IpAddress = 1;
        private const int NetworkInterface1ParamPathIndex_SubnetMask = 2;
        private const int NetworkInterface1ParamPathIndex_DefaultGateway = 3;

        #endregion

        #region IsapiDriver + Network 2

        /// <summary>
        /// The numbering matches the table above slot for slot. Index 1, for example, names the IP
        /// address in both tables, so the same position selects the matching item in either.
        /// </summary>
        private const int Network1ParamPathIndex_Dhcp = 0;
        private const int Network1ParamPathIndex_IpAddress = 1;
        private const int Network1ParamPathIndex_SubnetMask = 2;
        private const int Network1ParamPathIndex_DefaultGateway = 3;

        #endregion

        #region Ptz

        /// <summary>
        /// This cache starts as null, or as the type's default if PtzCapabilities is a struct,
        /// until it is first filled.
        /// </summary>
        private DeviceIO.PtzCapabilities _ptzCapabilities;
        /// <summary>
        /// The interval is 10000 milliseconds, which is 10 seconds.
        /// </summary>
        private const int PtzCapabilities_UpdateIntervalMilliseconds = 10000;
        /// <summary>
        /// A DateTime field defaults to DateTime.MinValue, which is earlier than any real clock
        /// reading. A comparison against the current time therefore finds this deadline already
        /// passed until a value is assigned.
        /// </summary>
        private DateTime _ptzCapabilitiesNextRefreshTime;

        #endregion

        #endregion
    }
}
