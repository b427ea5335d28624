/*
 * Sets the driver's static defaults once and builds VarDefDB, a table that pairs each parameter
 * path with a typed definition: string, int, double, bool, IP address or enum string. Each
 * definition carries a read delegate, often a write delegate, and for some entries a min, max,
 * unit or display format. Records are grouped so that every path in a group shares one read method
 * and, where present, one write method; for example, all streaming-channel paths use
 * ReadIsapiStreamingChannel. Two four-entry path lists are then built from the same constants. A
 * small extension method lets the table be written as { key, value } initialisers.
 */
using static Obnenex.Variable;
using System.Collections.Generic;

namespace GARTETRO
{
    public partial class IsapiDriver : Driver
    {
        #region VarDefDB
        /// <summary>
        /// Runs once per process, before the first use of any static member or the first
        /// IsapiDriver instance, so every value set here is in place before other driver code reads
        /// it. Static field initialisers elsewhere in the partial class run before this body, so
        /// the assignments below override them. Every Read and Write method group passed into the
        /// table must be static, because there is no instance here to bind it to. If any step
        /// throws, including the Database constructor, the runtime reports a
        /// TypeInitializationException and the type stays unusable for the rest of the process.
        /// </summary>
        static IsapiDriver()
        {
            // The hold-off time starts from its Default_ constant. Because this property is
            // static, one value is shared by every driver instance. Because the constructor runs
            // only once, a later change to the property is never reset by it.
            ReadIsapiDeviceInfoHoldOffMilliseconds = Default_ReadIsapiDeviceInfoHoldOffMilliseconds;
            // The reboot timeout is likewise taken from its default constant. Neither of these
            // assignments depends on the other or on anything built later in this constructor.
            SystemRebootTimeout = DefaultSystemRebootTimeout;

            // The pan flag starts false. Being static, a change made anywhere is seen by every
            // IsapiDriver instance.
            ForcePositiveAbsolutePanPositions = false;
            // The tilt flag is set separately from the pan flag, so either one can later be
            // changed without touching the other.
            ForcePositiveAbsoluteTiltPositions = false;

            // Debug starts false on each process start. Nothing in this constructor reads it, so
            // it has no effect on how the table below is built.
            Debug = false;

            // Each record pairs a path constant with a definition. The first argument is the read
            // delegate and the second, when given, is the write delegate, so records with one
            // delegate or writeDelegate: null, such as every ImageModes entry, have no writer.
            // Named arguments declare bounds: TelecontrolID 1 to 255, WPA key length 8 to 63,
            // signal strength at most 0. Memory sets min to double.MinValue so that no finite
            // reading lies below it, and its "{0:F3}" format shows 12.5 as 12.500. MaxFrameRate's
            // unit reads 1/100 fps, so 2500 stands for 25 fps. The List itself accepts duplicate
            // keys.
            VarDefDB = new Definition.Database(new List<KeyValuePair<string, Definition>> {
            // Begin of Variable Definitions

            { ParamPath_DeviceName, new StringDefinition(ReadIsapiDeviceInfo, WriteIsapiDeviceInfo) },

            { ParamPath_FirmwareVersion, new StringDefinition(ReadIsapiDeviceInfo) },

            { ParamPath_BootVersion, new StringDefinition(ReadIsapiDeviceInfo) },

            { ParamPath_HardwareVersion, new StringDefinition(ReadIsapiDeviceInfo) },

            { ParamPath_EncoderVersion, new StringDefinition(ReadIsapiDeviceInfo) },

            { ParamPath_DecoderVersion, new StringDefinition(ReadIsapiDeviceInfo) },

            { ParamPath_Location, new StringDefinition(ReadIsapiDeviceInfo,  WriteIsapiDeviceInfo) },

            { ParamPath_SystemContact, new StringDefinition(ReadIsapiDeviceInfo,  WriteIsapiDeviceInfo) },

            { ParamPath_SerialNumber, new StringDefinition(ReadIsapiDeviceInfo) },

            { ParamPath_TelecontrolID, new IntDefinition(ReadIsapiDeviceInfo,  WriteIsapiDeviceInfo, 1, 255) },

            { ParamPath_SupportBeep, new BoolDefinition(ReadIsapiDeviceInfo,  WriteIsapiDeviceInfo) },
            
            { ParamPath_DeviceBrand, new StringDefinition(ReadIsapiDeviceInfo) },

            { ParamPath_DeviceModel, new StringDefinition(ReadIsapiDeviceInfo) },

            { ParamPath_ProductType, new StringDefinition(ReadIsapiDeviceInfo, WriteIsapiDeviceInfo) },

            { ParamPath_IsSupportDst, new BoolDefinition(ReadIsapiDeviceCap) },

            { ParamPath_CurrentDeviceTime, new StringDefinition(ReadIsapiDeviceStatus) },

            { ParamPath_DeviceUpTime, new IntDefinition(ReadIsapiDeviceStatus) },

            { ParamPath_TemperatureListXTempSensorDescription, new StringDefinition(ReadIsapiDeviceStatus) },

            { ParamPath_TemperatureListXTemperature, new DoubleDefinition(ReadIsapiDeviceStatus) },

            { ParamPath_FanListXFanDescription, new StringDefinition(ReadIsapiDeviceStatus) },

            { ParamPath_FanListXSpeed, new IntDefinition(ReadIsapiDeviceStatus) },

            { ParamPath_PressureListXPressureSensorDescription, new StringDefinition(ReadIsapiDeviceStatus) },

            { ParamPath_PressureListXPressure, new IntDefinition(ReadIsapiDeviceStatus) },

            { ParamPath_TamperListXTamperSensorDescription, new StringDefinition(ReadIsapiDeviceStatus) },

            { ParamPath_TamperListXTamper, new IntDefinition(ReadIsapiDeviceStatus) },

            { ParamPath_CpuListXCpuDescription, new StringDefinition(ReadIsapiDeviceStatus) },

            { ParamPath_CpuListXCpuUtilization, new IntDefinition(ReadIsapiDeviceStatus, min: 0, max: 100, unit: "%") },

            { ParamPath_MemoryListXMemoryDescription, new StringDefinition(ReadIsapiDeviceStatus) },

            { ParamPath_MemoryListXMemoryUsage, new DoubleDefinition(ReadIsapiDeviceStatus, min: double.MinValue, format: "{0:F3}", unit: "MB") },

            { ParamPath_MemoryListXMemoryAvailable, new DoubleDefinition(ReadIsapiDeviceStatus, min: double.MinValue, format: "{0:F3}", unit: "MB") },

            { ParamPath_TimeMode, new EnumStringDefinition(ReadIsapiTime, WriteIsapiTime, Isapi.Ipmd.Time.TimeMode_EnumList) },

            { ParamPath_LocalTime, new StringDefinition(ReadIsapiTime, WriteIsapiTime) },

            { ParamPath_TimeZone, new StringDefinition(ReadIsapiTime, WriteIsapiTime) },

            { ParamPath_NtpServersXId, new StringDefinition(ReadIsapiNtpServers, WriteIsapiNtpServers) },

            { ParamPath_NtpServersXAddressingFormatType, new EnumStringDefinition(ReadIsapiNtpServers, WriteIsapiNtpServers, Isapi.Ipmd.NtpServer.AddressingFormatType_EnumList) },

            { ParamPath_NtpServersXHostName, new StringDefinition(ReadIsapiNtpServers, WriteIsapiNtpServers) },

            { ParamPath_NtpServersXIpAddress, new StringDefinition(ReadIsapiNtpServers, WriteIsapiNtpServers) },

            { ParamPath_NtpServersXIpv6Address, new StringDefinition(ReadIsapiNtpServers, WriteIsapiNtpServers) },

            { ParamPath_NtpServersXPortNo, new IntDefinition(ReadIsapiNtpServers, WriteIsapiNtpServers) },

            { ParamPath_NtpServersXSynchronizeInterval, new IntDefinition(ReadIsapiNtpServers, WriteIsapiNtpServers, unit: "minutes") },


            { ParamPath_NetworkIsSupportWireless, new BoolDefinition(ReadIsapiNetworkCap) },

            { ParamPath_NetworkIsSupportPPPoE, new BoolDefinition(ReadIsapiNetworkCap) },

            { ParamPath_NetworkIsSupportBond, new BoolDefinition(ReadIsapiNetworkCap) },

            { ParamPath_NetworkIsSupport802_1x, new BoolDefinition(ReadIsapiNetworkCap) },

            { ParamPath_NetworkIsSupportNtp, new BoolDefinition(ReadIsapiNetworkCap) },

            { ParamPath_NetworkIsSupportFtp, new BoolDefinition(ReadIsapiNetworkCap) },

            { ParamPath_NetworkIsSupportUpnp, new BoolDefinition(ReadIsapiNetworkCap) },

            { ParamPath_NetworkIsSupportPNP, new BoolDefinition(ReadIsapiNetworkCap) },

            { ParamPath_NetworkIsSupportDdns, new BoolDefinition(ReadIsapiNetworkCap) },

            { ParamPath_NetworkIsSupportHttps, new BoolDefinition(ReadIsapiNetworkCap) },

            { ParamPath_NetworkIsSupportSnmp, new BoolDefinition(ReadIsapiNetworkCap) },

            { ParamPath_NetworkIsSupportExtNetCfg, new BoolDefinition(ReadIsapiNetworkCap) },

            { ParamPath_NetworkIsSupportIPFilter, new BoolDefinition(ReadIsapiNetworkCap) },

            { ParamPath_NetworkIsSupportEZVIZ, new BoolDefinition(ReadIsapiNetworkCap) },

            { ParamPath_NetworkIsSupportEhome, new BoolDefinition(ReadIsapiNetworkCap) },


            { ParamPath_NetworkInterfacesXId, new StringDefinition(ReadIsapiNetworkInterfaces) },

            { ParamPath_NetworkInterfacesXIpAddressIpVersion, new StringDefinition(ReadIsapiNetworkInterfaces) },

            { ParamPath_NetworkInterfacesXIpAddressAddressingType, new EnumStringDefinition(ReadIsapiNetworkInterfaces, writeDelegate: null, enumList: Isapi.Ipmd.Network.IPAddress.AddressingType_EnumList) },

            { ParamPath_NetworkInterfacesXIpAddressIpAddress, new StringDefinition(ReadIsapiNetworkInterfaces) },

            { ParamPath_NetworkInterfacesXIpAddressSubnetMask, new StringDefinition(ReadIsapiNetworkInterfaces) },

            { ParamPath_NetworkInterfacesXIpAddressIpv6Address, new StringDefinition(ReadIsapiNetworkInterfaces) },

            { ParamPath_NetworkInterfacesXIpAddressBitMask, new IntDefinition(ReadIsapiNetworkInterfaces) },

            { ParamPath_NetworkInterfacesXIpAddressDefaultGatewayIpAddress, new StringDefinition(ReadIsapiNetworkInterfaces) },

            { ParamPath_NetworkInterfacesXIpAddressDefaultGatewayIpv6Address, new StringDefinition(ReadIsapiNetworkInterfaces) },

            { ParamPath_NetworkInterfacesXIpAddressPrimaryDnsIpAddress, new StringDefinition(ReadIsapiNetworkInterfaces) },

            { ParamPath_NetworkInterfacesXIpAddressPrimaryDnsIpv6Address, new StringDefinition(ReadIsapiNetworkInterfaces) },

            { ParamPath_NetworkInterfacesXIpAddressSecondaryDnsIpAddress, new StringDefinition(ReadIsapiNetworkInterfaces) },

            { ParamPath_NetworkInterfacesXIpAddressSecondaryDnsIpv6Address, new StringDefinition(ReadIsapiNetworkInterfaces) },

            { ParamPath_NetworkInterfacesXIpAddressIpv6ModeIpv6AddressingType, new StringDefinition(ReadIsapiNetworkInterfaces) },

            { ParamPath_NetworkInterfacesXIpAddressIpv6ModeV6AddressesYId, new StringDefinition(ReadIsapiNetworkInterfaces) },

            { ParamPath_NetworkInterfacesXIpAddressIpv6ModeV6AddressesYType, new EnumStringDefinition(ReadIsapiNetworkInterfaces, writeDelegate: null, enumList: Isapi.Ipmd.Network.IPAddress.V6Address.Type_EnumList) },

            { ParamPath_NetworkInterfacesXIpAddressIpv6ModeV6AddressesYAddress, new StringDefinition(ReadIsapiNetworkInterfaces) },

            { ParamPath_NetworkInterfacesXIpAddressIpv6ModeV6AddressesYBitMask, new IntDefinition(ReadIsapiNetworkInterfaces) },

            { ParamPath_NetworkInterfacesXWirelessEnabled, new BoolDefinition(ReadIsapiNetworkInterfaces) },

            { ParamPath_NetworkInterfacesXWirelessWirelessNetworkMode, new EnumStringDefinition(ReadIsapiNetworkInterfaces, writeDelegate: null, enumList: Isapi.Ipmd.Network.Wireless.WirelessNetworkMode_EnumList) },

            { ParamPath_NetworkInterfacesXWirelessChannel, new EnumStringDefinition(ReadIsapiNetworkInterfaces, writeDelegate: null, enumList: Isapi.Ipmd.Network.Wireless.Channel_EnumList) },

            { ParamPath_NetworkInterfacesXWirelessSsid, new StringDefinition(ReadIsapiNetworkInterfaces) },

            { ParamPath_NetworkInterfacesXWirelessWmmEnabled, new BoolDefinition(ReadIsapiNetworkInterfaces) },

            { ParamPath_NetworkInterfacesXWirelessSecurityMode, new EnumStringDefinition(ReadIsapiNetworkInterfaces, writeDelegate: null, enumList: Isapi.Ipmd.Network.Wireless.WirelessSecurity.SecurityMode_EnumList) },

            { ParamPath_NetworkInterfacesXWirelessSecurityWepAuthenticationType, new EnumStringDefinition(ReadIsapiNetworkInterfaces, writeDelegate: null, enumList: Isapi.Ipmd.Network.Wireless.Wep.AuthenticationType_EnumList) },

            { ParamPath_NetworkInterfacesXWirelessSecurityWepDefaultTransmitKeyIndex, new IntDefinition(ReadIsapiNetworkInterfaces) },

            { ParamPath_NetworkInterfacesXWirelessSecurityWepKeyLength, new EnumStringDefinition(ReadIsapiNetworkInterfaces, writeDelegate: null, enumList: Isapi.Ipmd.Network.Wireless.Wep.KeyLength_EnumList) },

            { ParamPath_NetworkInterfacesXWirelessSecurityWpaAlgorithmType, new EnumStringDefinition(ReadIsapiNetworkInterfaces, writeDelegate: null, enumList: Isapi.Ipmd.Network.Wireless.Wpa.AlgorithmType_EnumList) },

            { ParamPath_NetworkInterfacesXWirelessSecurityWpaSharedKey, new StringDefinition(ReadIsapiNetworkInterfaces) },

            { ParamPath_NetworkInterfacesXWirelessSecurityWpaKeyLength, new IntDefinition(ReadIsapiNetworkInterfaces, min: 8, max: 63) },


            { ParamPath_NetworkInterfacesXDiscoveryUPnPEnabled, new BoolDefinition(ReadIsapiNetworkInterfaces, writeDelegate: null) },

            { ParamPath_NetworkInterfacesXDiscoveryZeroconfEnabled, new BoolDefinition(ReadIsapiNetworkInterfaces) },


            { ParamPath_NetworkInterfacesXLinkMacAddress, new StringDefinition(ReadIsapiNetworkInterfaces) },

            { ParamPath_NetworkInterfacesXLinkAutoNegotiation, new BoolDefinition(ReadIsapiNetworkInterfaces) },

            { ParamPath_NetworkInterfacesXLinkSpeed, new EnumStringDefinition(ReadIsapiNetworkInterfaces, writeDelegate: null, enumList: Isapi.Ipmd.Network.Link.Speed_EnumList) },

            { ParamPath_NetworkInterfacesXLinkDuplex, new EnumStringDefinition(ReadIsapiNetworkInterfaces, writeDelegate: null, enumList: Isapi.Ipmd.Network.Link.Duplex_EnumList) },

            { ParamPath_NetworkInterfacesXLinkMtu, new IntDefinition(ReadIsapiNetworkInterfaces) },


            { ParamPath_NetworkInterfacesXDefaultConnection, new BoolDefinition(ReadIsapiNetworkInterfaces) },


            { ParamPath_NetworkInterfacesXWirelessAccessPointsYId, new IntDefinition(ReadIsapiWirelessAccessPoints) },

            { ParamPath_NetworkInterfacesXWirelessAccessPointsYNetworkMode, new EnumStringDefinition(ReadIsapiWirelessAccessPoints, writeDelegate: null, enumList: Isapi.Ipmd.Network.WirelessAccessPoint.NetworkMode_EnumList) },

            { ParamPath_NetworkInterfacesXWirelessAccessPointsYChannel, new EnumStringDefinition(ReadIsapiWirelessAccessPoints, writeDelegate: null, enumList: Isapi.Ipmd.Network.WirelessAccessPoint.Channel_EnumList) },

            { ParamPath_NetworkInterfacesXWirelessAccessPointsYSsid, new StringDefinition(ReadIsapiWirelessAccessPoints) },

            { ParamPath_NetworkInterfacesXWirelessAccessPointsYSpeed, new IntDefinition(ReadIsapiWirelessAccessPoints, unit: "Mbps") },

            { ParamPath_NetworkInterfacesXWirelessAccessPointsYSignalStrength, new IntDefinition(ReadIsapiWirelessAccessPoints, max: 0) },

            { ParamPath_NetworkInterfacesXWirelessAccessPointsYSecurityMode, new EnumStringDefinition(ReadIsapiWirelessAccessPoints, writeDelegate: null, enumList: Isapi.Ipmd.Network.WirelessAccessPoint.SecurityMode_EnumList) },


            { ParamPath_Dhcp, new BoolDefinition(ReadNetwork1, WriteNetwork1) },

            { ParamPath_StaticIpAddress, new IPAddressDefinition(ReadNetwork1, WriteNetwork1) },

            { ParamPath_StaticSubnetMask, new IPAddressDefinition(ReadNetwork1, WriteNetwork1) },

            { ParamPath_StaticDefaultGateway, new IPAddressDefinition(ReadNetwork1, WriteNetwork1) },

            { ParamPath_CurrentIpAddress, new IPAddressDefinition(ReadNetwork1) },

            { ParamPath_CurrentSubnetMask, new IPAddressDefinition(ReadNetwork1) },

            { ParamPath_CurrentDefaultGateway, new IPAddressDefinition(ReadNetwork1) },

            { ParamPath_MacAddress, new StringDefinition(ReadIsapiDeviceInfo) },



            { ParamPath_NetworkInterfaceXIeee802_1xEnabled, new BoolDefinition(ReadIsapiIeee802_1x, WriteIsapiIeee802_1x) },

            { ParamPath_NetworkInterfaceXIeee802_1xAuthenticationProtocolType, new EnumStringDefinition(ReadIsapiIeee802_1x, WriteIsapiIeee802_1x, Isapi.Ipmd.Network.Ieee802_1x.AuthenticationProtocolType_EnumList) },

            { ParamPath_NetworkInterfaceXIeee802_1xInnerTTLSAuthenticationMethod, new EnumStringDefinition(ReadIsapiIeee802_1x, WriteIsapiIeee802_1x, Isapi.Ipmd.Network.Ieee802_1x.InnerTTLSAuthenticationMethod_EnumList) },

            { ParamPath_NetworkInterfaceXIeee802_1xInnerEAPProtocolType, new EnumStringDefinition(ReadIsapiIeee802_1x, WriteIsapiIeee802_1x, Isapi.Ipmd.Network.Ieee802_1x.InnerEAPProtocolType_EnumList) },

            { ParamPath_NetworkInterfaceXIeee802_1xValidateServerEnabled, new BoolDefinition(ReadIsapiIeee802_1x, WriteIsapiIeee802_1x) },

            { ParamPath_NetworkInterfaceXIeee802_1xUserName, new StringDefinition(ReadIsapiIeee802_1x, WriteIsapiIeee802_1x) },

            { ParamPath_NetworkInterfaceXIeee802_1xPassword, new StringDefinition(ReadIsapiIeee802_1x, WriteIsapiIeee802_1x) },

            { ParamPath_NetworkInterfaceXIeee802_1xAnonymousID, new StringDefinition(ReadIsapiIeee802_1x, WriteIsapiIeee802_1x) },

            { ParamPath_NetworkInterfaceXIeee802_1xAutoPACProvisioningEnabled, new BoolDefinition(ReadIsapiIeee802_1x, WriteIsapiIeee802_1x) },

            { ParamPath_NetworkInterfaceXIeee802_1xEAPOLVersion, new EnumStringDefinition(ReadIsapiIeee802_1x, WriteIsapiIeee802_1x, Isapi.Ipmd.Network.Ieee802_1x.EAPOLVersion_EnumList) },

            
            { ParamPath_DdnsXId, new StringDefinition(ReadIsapiDdnss) },

            { ParamPath_DdnsXEnabled, new BoolDefinition(ReadIsapiDdnss, WriteIsapiDdns) },

            { ParamPath_DdnsXProvider, new StringDefinition(ReadIsapiDdnss, WriteIsapiDdns) },

            { ParamPath_DdnsXServerAddressingFormatType, new EnumStringDefinition(ReadIsapiDdnss, WriteIsapiDdns, Isapi.Ipmd.Network.Ddns.ServerAddress.AddressingFormatType_EnumList) },

            { ParamPath_DdnsXServerHostname, new StringDefinition(ReadIsapiDdnss, WriteIsapiDdns) },

            { ParamPath_DdnsXServerIPAddress, new StringDefinition(ReadIsapiDdnss, WriteIsapiDdns) },

            { ParamPath_DdnsXServerIPv6Address, new StringDefinition(ReadIsapiDdnss, WriteIsapiDdns) },

            { ParamPath_DdnsXPortNo, new IntDefinition(ReadIsapiDdnss, WriteIsapiDdns) },

            { ParamPath_DdnsXDeviceDomainName, new StringDefinition(ReadIsapiDdnss, WriteIsapiDdns) },

            { ParamPath_DdnsXUsername, new StringDefinition(ReadIsapiDdnss, WriteIsapiDdns) },

            { ParamPath_DdnsXPassword, new StringDefinition(ReadIsapiDdnss, WriteIsapiDdns) },


            { ParamPath_SnmpV1_notificationEnabled, new BoolDefinition(ReadIsapiSnmp, WriteIsapiSnmp) },

            { ParamPath_SnmpV1_TrapReceiversX_id, new StringDefinition(ReadIsapiSnmp, null) },

            { ParamPath_SnmpV1_TrapReceiversX_ReceiverAddress, new StringDefinition(ReadIsapiSnmp, null) },

            { ParamPath_SnmpV1_TrapReceiversX_notificationType, new StringDefinition(ReadIsapiSnmp, null) },

            { ParamPath_SnmpV1_TrapReceiversX_communityString, new StringDefinition(ReadIsapiSnmp, WriteIsapiSnmp) },

            { ParamPath_SnmpV1_enabled, new BoolDefinition(ReadIsapiSnmp, WriteIsapiSnmp) },

            { ParamPath_SnmpV1_writeCommunity, new StringDefinition(ReadIsapiSnmp, WriteIsapiSnmp) },

            { ParamPath_SnmpV1_readCommunity, new StringDefinition(ReadIsapiSnmp, WriteIsapiSnmp) },

            { ParamPath_SnmpV2_notificationEnabled, new BoolDefinition(ReadIsapiSnmp, WriteIsapiSnmp) },

            { ParamPath_SnmpV2_TrapReceiversX_id, new StringDefinition(ReadIsapiSnmp, WriteIsapiSnmp) },

            { ParamPath_SnmpV2_TrapReceiversX_ReceiverAddress, new StringDefinition(ReadIsapiSnmp, WriteIsapiSnmp) },

            { ParamPath_SnmpV2_TrapReceiversX_notificationType, new StringDefinition(ReadIsapiSnmp, WriteIsapiSnmp) },

            { ParamPath_SnmpV2_TrapReceiversX_communityString, new StringDefinition(ReadIsapiSnmp, WriteIsapiSnmp) },

            { ParamPath_SnmpV2_enabled, new BoolDefinition(ReadIsapiSnmp, WriteIsapiSnmp) },

            { ParamPath_SnmpV2_writeCommunity, new StringDefinition(ReadIsapiSnmp, WriteIsapiSnmp) },

            { ParamPath_SnmpV2_readCommunity, new StringDefinition(ReadIsapiSnmp, WriteIsapiSnmp) },

            { ParamPath_SnmpAdvanced_localEngineID, new StringDefinition(ReadIsapiSnmp) },

            { ParamPath_SnmpAdvanced_authenticationNotificationEnabled, new BoolDefinition(ReadIsapiSnmp, WriteIsapiSnmp) },

            { ParamPath_SnmpAdvancedUsersX_id, new StringDefinition(ReadIsapiSnmp, WriteIsapiSnmp) },

            { ParamPath_SnmpAdvancedUsersX_userName, new StringDefinition(ReadIsapiSnmp, WriteIsapiSnmp) },

            { ParamPath_SnmpAdvancedUsersX_remoteEngineID, new StringDefinition(ReadIsapiSnmp, null) },

            { ParamPath_SnmpAdvancedUsersX_snmpAuthenticationMethod, new StringDefinition(ReadIsapiSnmp, WriteIsapiSnmp) },

            { ParamPath_SnmpAdvancedUsersX_snmpAuthenticationKey, new StringDefinition(ReadIsapiSnmp, WriteIsapiSnmp) },

            { ParamPath_SnmpAdvancedUsersX_snmpAuthenticationPassword, new StringDefinition(ReadIsapiSnmp, WriteIsapiSnmp) },

            { ParamPath_SnmpAdvancedUsersX_snmpPrivacyMethod, new StringDefinition(ReadIsapiSnmp, WriteIsapiSnmp) },

            { ParamPath_SnmpAdvancedUsersX_snmpPrivacyKey, new StringDefinition(ReadIsapiSnmp, WriteIsapiSnmp) },

            { ParamPath_SnmpAdvancedUsersX_snmpPrivacyPassword, new StringDefinition(ReadIsapiSnmp, WriteIsapiSnmp) },

            { ParamPath_SnmpAdvanced_notificationEnabled, new BoolDefinition(ReadIsapiSnmp, WriteIsapiSnmp) },

            { ParamPath_SnmpAdvanced_enabled, new BoolDefinition(ReadIsapiSnmp, WriteIsapiSnmp) },

            { ParamPath_Snmp_listenPort, new IntDefinition(ReadIsapiSnmp, WriteIsapiSnmp) },



            { ParamPath_VideoInputXId, new StringDefinition(ReadIsapiVideoInputX, WriteIsapiVideoInputX) },

            { ParamPath_VideoInputXInputPort, new StringDefinition(ReadIsapiVideoInputX, WriteIsapiVideoInputX) },

            { ParamPath_VideoInputXVideoInputEnabled, new BoolDefinition(ReadIsapiVideoInputX, WriteIsapiVideoInputX) },

            { ParamPath_VideoInputXName, new StringDefinition(ReadIsapiVideoInputX, WriteIsapiVideoInputX) },

            { ParamPath_VideoInputXVideoFormat, new EnumStringDefinition(ReadIsapiVideoInputX, WriteIsapiVideoInputX, Isapi.Ipmd.Video.Input.Channel.VideoFormat_EnumList) },

            { ParamPath_VideoInputXPortType, new EnumStringDefinition(ReadIsapiVideoInputX, WriteIsapiVideoInputX, Isapi.Ipmd.Video.Input.Channel.PortType_EnumList) },

            { ParamPath_VideoInputXResDesc, new StringDefinition(ReadIsapiVideoInputX, WriteIsapiVideoInputX) },

            { ParamPath_VideoInputXImageOverlayYId, new StringDefinition(ReadIsapiVideoInputXImageOverlayY, null) },

            { ParamPath_VideoInputXImageOverlayYEnabled, new BoolDefinition(ReadIsapiVideoInputXImageOverlayY, WriteIsapiVideoInputXImageOverlayY) },

            { ParamPath_VideoInputXImageOverlayYImageName, new StringDefinition(ReadIsapiVideoInputXImageOverlayY, WriteIsapiVideoInputXImageOverlayY) },

            { ParamPath_VideoInputXImageOverlayYPositionX, new IntDefinition(ReadIsapiVideoInputXImageOverlayY, WriteIsapiVideoInputXImageOverlayY) },

            { ParamPath_VideoInputXImageOverlayYPositionY, new IntDefinition(ReadIsapiVideoInputXImageOverlayY, WriteIsapiVideoInputXImageOverlayY) },

            { ParamPath_VideoInputXImageOverlayYTransparentColorEnabled, new IntDefinition(ReadIsapiVideoInputXImageOverlayY, WriteIsapiVideoInputXImageOverlayY) },

            { ParamPath_VideoInputXImageOverlayYImageWidth, new IntDefinition(ReadIsapiVideoInputXImageOverlayY, WriteIsapiVideoInputXImageOverlayY) },

            { ParamPath_VideoInputXImageOverlayYImageHeight, new IntDefinition(ReadIsapiVideoInputXImageOverlayY, WriteIsapiVideoInputXImageOverlayY) },

            { ParamPath_VideoInputXImageOverlayYWidthRatio, new DoubleDefinition(ReadIsapiVideoInputXImageOverlayY, WriteIsapiVideoInputXImageOverlayY) },

            { ParamPath_VideoInputXImageOverlayYHeightRatio, new DoubleDefinition(ReadIsapiVideoInputXImageOverlayY, WriteIsapiVideoInputXImageOverlayY) },


            { ParamPath_ImageModesXType, new EnumStringDefinition(ReadIsapiImageModes, writeDelegate: null, enumList: Isapi.Image.ImageMode.Type_EnumList) },

            { ParamPath_ImageModesXBrightnessLevel, new IntDefinition(ReadIsapiImageModes, writeDelegate: null, min: 0, max: 100) },

            { ParamPath_ImageModesXContrastLevel, new IntDefinition(ReadIsapiImageModes, writeDelegate: null, min: 0, max: 100) },

            { ParamPath_ImageModesXSharpnessLevel, new IntDefinition(ReadIsapiImageModes, writeDelegate: null, min: 0, max: 100) },

            { ParamPath_ImageModesXSaturationLevel, new IntDefinition(ReadIsapiImageModes, writeDelegate: null, min: 0, max: 100) },

            { ParamPath_ImageModesXHueLevel, new IntDefinition(ReadIsapiImageModes, writeDelegate: null, min: 0, max: 100) },

            { ParamPath_ImageModesXDeNoiseLevel, new IntDefinition(ReadIsapiImageModes, writeDelegate: null, min: 0, max: 100) },


            { ParamPath_SecurityAdminAccessXId, new StringDefinition(ReadIsapiAdminAccess) },

            { ParamPath_SecurityAdminAccessXProtocol, new EnumStringDefinition(ReadIsapiAdminAccess, writeDelegate: null, enumList: Isapi.Ipmd.Security.AdminAccess.Protocol_EnumList) },

            { ParamPath_SecurityAdminAccessXPortNo, new IntDefinition(ReadIsapiAdminAccess, WriteIsapiAdminAccess) },


            { ParamPath_StreamingChannelsXId, new StringDefinition(ReadIsapiStreamingChannel) },

            { ParamPath_StreamingChannelsXChannelName, new StringDefinition(ReadIsapiStreamingChannel) },

            { ParamPath_StreamingChannelsXEnabled, new BoolDefinition(ReadIsapiStreamingChannel, WriteIsapiStreamingChannel) },

            { ParamPath_StreamingChannelsXTransportMaxPacketSize, new IntDefinition(ReadIsapiStreamingChannel, WriteIsapiStreamingChannel) },

            { ParamPath_StreamingChannelsXTransportAudioPacketLength, new IntDefinition(ReadIsapiStreamingChannel, WriteIsapiStreamingChannel) },

            { ParamPath_StreamingChannelsXTransportAudioInboundPacketLength, new IntDefinition(ReadIsapiStreamingChannel, WriteIsapiStreamingChannel) },

            { ParamPath_StreamingChannelsXTransportAudioInboundPortNo, new IntDefinition(ReadIsapiStreamingChannel, WriteIsapiStreamingChannel) },

            { ParamPath_StreamingChannelsXTransportVideoSourcePortNo, new IntDefinition(ReadIsapiStreamingChannel, WriteIsapiStreamingChannel) },

            { ParamPath_StreamingChannelsXTransportAudioSourcePortNo, new IntDefinition(ReadIsapiStreamingChannel, WriteIsapiStreamingChannel) },

            { ParamPath_StreamingChannelsXTransportControlProtocolListStreamingTransport, new EnumStringDefinition(ReadIsapiStreamingChannel, WriteIsapiStreamingChannel, Isapi.Ipmd.Streaming.Channel.Transport.ControlProtocolList.StreamingTransport_EnumList) },

            { ParamPath_StreamingChannelsXTransportUnicastEnabled, new BoolDefinition(ReadIsapiStreamingChannel, WriteIsapiStreamingChannel) },

            { ParamPath_StreamingChannelsXTransportUnicastInterfaceID, new StringDefinition(ReadIsapiStreamingChannel) },

            { ParamPath_StreamingChannelsXTransportUnicastRtpTransportType, new EnumStringDefinition(ReadIsapiStreamingChannel, WriteIsapiStreamingChannel, Isapi.Ipmd.Streaming.Channel.Transport.Unicast.RtpTransportType_EnumList) },

            { ParamPath_StreamingChannelsXTransportMulticastEnabled, new BoolDefinition(ReadIsapiStreamingChannel, WriteIsapiStreamingChannel) },

            { ParamPath_StreamingChannelsXTransportMulticastUserTriggerThreshold, new IntDefinition(ReadIsapiStreamingChannel, WriteIsapiStreamingChannel) },

            { ParamPath_StreamingChannelsXTransportMulticastDestIPAddress, new StringDefinition(ReadIsapiStreamingChannel, WriteIsapiStreamingChannel) },

            { ParamPath_StreamingChannelsXTransportMulticastVideoDestPortNo, new IntDefinition(ReadIsapiStreamingChannel, WriteIsapiStreamingChannel) },

            { ParamPath_StreamingChannelsXTransportMulticastAudioDestPortNo, new IntDefinition(ReadIsapiStreamingChannel, WriteIsapiStreamingChannel) },

            { ParamPath_StreamingChannelsXTransportMulticastDestIPv6Address, new StringDefinition(ReadIsapiStreamingChannel, WriteIsapiStreamingChannel) },

            { ParamPath_StreamingChannelsXTransportMulticastTtl, new IntDefinition(ReadIsapiStreamingChannel, WriteIsapiStreamingChannel) },

            { ParamPath_StreamingChannelsXTransportSecurityEnabled, new BoolDefinition(ReadIsapiStreamingChannel, WriteIsapiStreamingChannel) },

            { ParamPath_StreamingChannelsXVideoEnabled, new BoolDefinition(ReadIsapiStreamingChannel, WriteIsapiStreamingChannel) },

            { ParamPath_StreamingChannelsXVideoVideoInputChannelID, new StringDefinition(ReadIsapiStreamingChannel, WriteIsapiStreamingChannel) },

            { ParamPath_StreamingChannelsXVideoVideoCodecType, new EnumStringDefinition(ReadIsapiStreamingChannel, WriteIsapiStreamingChannel, Isapi.Ipmd.Streaming.Channel.Video.VideoCodecType_EnumList) },

            { ParamPath_StreamingChannelsXVideoVideoScanType, new EnumStringDefinition(ReadIsapiStreamingChannel, WriteIsapiStreamingChannel, Isapi.Ipmd.Streaming.Channel.Video.VideoScanType_EnumList) },

            { ParamPath_StreamingChannelsXVideoVideoResolutionWidth, new IntDefinition(ReadIsapiStreamingChannel, WriteIsapiStreamingChannel) },

            { ParamPath_StreamingChannelsXVideoVideoResolutionHeight, new IntDefinition(ReadIsapiStreamingChannel, WriteIsapiStreamingChannel) },

            { ParamPath_StreamingChannelsXVideoVideoPositionX, new IntDefinition(ReadIsapiStreamingChannel, WriteIsapiStreamingChannel) },

            { ParamPath_StreamingChannelsXVideoVideoPositionY, new IntDefinition(ReadIsapiStreamingChannel, WriteIsapiStreamingChannel) },

            { ParamPath_StreamingChannelsXVideoVideoQualityControlType, new EnumStringDefinition(ReadIsapiStreamingChannel, WriteIsapiStreamingChannel, Isapi.Ipmd.Streaming.Channel.Video.VideoQualityControlType_EnumList) },

            { ParamPath_StreamingChannelsXVideoConstantBitRate, new IntDefinition(ReadIsapiStreamingChannel, WriteIsapiStreamingChannel, unit: "kbps") },

            { ParamPath_StreamingChannelsXVideoFixedQuality, new IntDefinition(ReadIsapiStreamingChannel, WriteIsapiStreamingChannel, max: 100, unit: "%") },

            { ParamPath_StreamingChannelsXVideoVbrUpperCap, new IntDefinition(ReadIsapiStreamingChannel, WriteIsapiStreamingChannel, min: int.MinValue, unit: "kbps") },

            { ParamPath_StreamingChannelsXVideoVbrLowerCap, new IntDefinition(ReadIsapiStreamingChannel, WriteIsapiStreamingChannel, min: int.MinValue, unit: "kbps") },

            { ParamPath_StreamingChannelsXVideoMaxFrameRate, new IntDefinition(ReadIsapiStreamingChannel, WriteIsapiStreamingChannel, unit: "1/100 fps") },

            { ParamPath_StreamingChannelsXVideoKeyFrameInterval, new IntDefinition(ReadIsapiStreamingChannel, WriteIsapiStreamingChannel, unit: "ms") },

            { ParamPath_StreamingChannelsXVideoRotationDegree, new IntDefinition(ReadIsapiStreamingChannel, WriteIsapiStreamingChannel, max: 360, unit: "deg") },

            { ParamPath_StreamingChannelsXVideoMirrorEnabled, new BoolDefinition(ReadIsapiStreamingChannel, WriteIsapiStreamingChannel) },

            { ParamPath_StreamingChannelsXVideoSnapShotImageType, new EnumStringDefinition(ReadIsapiStreamingChannel, WriteIsapiStreamingChannel, Isapi.Ipmd.Streaming.Channel.Video.SnapShotImageType_EnumList) },

            { ParamPath_StreamingChannelsXVideoMpeg4Profile, new EnumStringDefinition(ReadIsapiStreamingChannel, WriteIsapiStreamingChannel, Isapi.Ipmd.Streaming.Channel.Video.Mpeg4Profile_EnumList) },

            { ParamPath_StreamingChannelsXVideoH264Profile, new EnumStringDefinition(ReadIsapiStreamingChannel, WriteIsapiStreamingChannel, Isapi.Ipmd.Streaming.Channel.Video.H264Profile_EnumList) },

            { ParamPath_StreamingChannelsXVideoGovLength, new IntDefinition(ReadIsapiStreamingChannel, WriteIsapiStreamingChannel) },

            { ParamPath_StreamingChannelsXVideoSVCenabled, new BoolDefinition(ReadIsapiStreamingChannel, WriteIsapiStreamingChannel) },

            { ParamPath_StreamingChannelsXVideoSmoothing, new IntDefinition(ReadIsapiStreamingChannel, WriteIsapiStreamingChannel) },

            { ParamPath_StreamingChannelsXAudioEnabled, new BoolDefinition(ReadIsapiStreamingChannel, WriteIsapiStreamingChannel) },

            { ParamPath_StreamingChannelsXAudioAudioInputChannelID, new StringDefinition(ReadIsapiStreamingChannel, WriteIsapiStreamingChannel) },

            { ParamPath_StreamingChannelsXAudioAudioCompressionType, new EnumStringDefinition(ReadIsapiStreamingChannel, WriteIsapiStreamingChannel, Isapi.Ipmd.Streaming.Channel.Audio.AudioCompressionType_EnumList) },

            { ParamPath_StreamingChannelsXAudioAudioInboundCompressionType, new EnumStringDefinition(ReadIsapiStreamingChannel, WriteIsapiStreamingChannel, Isapi.Ipmd.Streaming.Channel.Audio.AudioInboundCompressionType_EnumList) },

            { ParamPath_StreamingChannelsXAudioAudioBitRate, new IntDefinition(ReadIsapiStreamingChannel, WriteIsapiStreamingChannel, unit: "kbps") },

            { ParamPath_StreamingChannelsXAudioAudioSamplingRate, new DoubleDefinition(ReadIsapiStreamingChannel, WriteIsapiStreamingChannel, max: int.MaxValue, unit: "kHz") },

            { ParamPath_StreamingChannelsXAudioAudioResolution, new IntDefinition(ReadIsapiStreamingChannel, WriteIsapiStreamingChannel, unit: "bits") },

            { ParamPath_StreamingChannelsXEnableCABAC, new BoolDefinition(ReadIsapiStreamingChannel, WriteIsapiStreamingChannel) },

            { ParamPath_StreamingChannelsXSubStreamRecStatus, new BoolDefinition(ReadIsapiStreamingChannel, WriteIsapiStreamingChannel) },


            { ParamPath_PtzCapabilitiesChannelsCount, new IntDefinition(ReadIsapiPtzCapabilities) },

            { ParamPath_PtzChannelsXId, new StringDefinition(ReadIsapiPtzChannel, WriteIsapiPtzChannel) },

            { ParamPath_PtzChannelsXEnabled, new BoolDefinition(ReadIsapiPtzChannel) },

            { ParamPath_PtzChannelsXVideoInputId, new IntDefinition(ReadIsapiPtzChannel, WriteIsapiPtzChannel) },

            { ParamPath_PtzChannelsXPanMaxSpeed, new IntDefinition(ReadIsapiPtzChannel) },

            { ParamPath_PtzChannelsXTiltMaxSpeed, new IntDefinition(ReadIsapiPtzChannel) },

            { ParamPath_PtzChannelsXPresetSpeed, new IntDefinition(ReadIsapiPtzChannel, WriteIsapiPtzChannel) },

            { ParamPath_PtzChannelsXAutoPatrolSpeed, new IntDefinition(ReadIsapiPtzChannel, WriteIsapiPtzChannel) },

            { ParamPath_PtzChannelsXKeyboardControlSpeed, new IntDefinition(ReadIsapiPtzChannel, WriteIsapiPtzChannel) },

            { ParamPath_PtzChannelsXControlProtocol, new StringDefinition(ReadIsapiPtzChannel, WriteIsapiPtzChannel) },

            { ParamPath_PtzChannelsXControlAddressEnabled, new BoolDefinition(ReadIsapiPtzChannel, WriteIsapiPtzChannel) },

            { ParamPath_PtzChannelsXControlAddressAddress, new StringDefinition(ReadIsapiPtzChannel, WriteIsapiPtzChannel) },

            { ParamPath_PtzChannelsXDefaultPresetId, new StringDefinition(ReadIsapiPtzChannel, WriteIsapiPtzChannel) },

            { ParamPath_PtzChannelsXRs485Baudrate, new IntDefinition(ReadIsapiPtzChannel, WriteIsapiPtzChannel) },

            { ParamPath_PtzChannelsXRs485Databits, new IntDefinition(ReadIsapiPtzChannel, WriteIsapiPtzChannel) },

            { ParamPath_PtzChannelsXRs485Parity, new StringDefinition(ReadIsapiPtzChannel, WriteIsapiPtzChannel) },

            { ParamPath_PtzChannelsXRs485Stopbits, new StringDefinition(ReadIsapiPtzChannel, WriteIsapiPtzChannel) },

            { ParamPath_PtzChannelsXRs485FlowCtrl, new StringDefinition(ReadIsapiPtzChannel, WriteIsapiPtzChannel) },

            }, '.');
   
            // Concrete paths for network interface 1, made by filling each template's placeholder
            // with "1" through string.Format. A template without a {0} slot would come back
            // unchanged, and one using a higher index would throw FormatException during type
            // initialisation. The four entries are addressing type, address, mask and gateway.
            // They sit in the same order as the four paths in Network1ParamPaths below: addressing
            // type beside Dhcp, address beside the static address, and so on. They are built after
            // VarDefDB but do not read it.
            NetworkInterface1ParamPaths = new List<string>
            {
                string.Format(ParamPath_NetworkInterfacesXIpAddressAddressingType, "1"),
                string.Format(ParamPath_NetworkInterfacesXIpAddressIpAddress, "1"),
                string.Format(ParamPath_NetworkInterfacesXIpAddressSubnetMask, "1"),
                string.Format(ParamPath_NetworkInterfacesXIpAddressDefaultGatewayIpAddress, "1")
            };

            // Holds the four paths that have both ReadNetwork1 and WriteNetwork1 in the table. The
            // three Current paths, which have only ReadNetwork1, are left out. These constants are
            // used as they stand, with no string.Format step. Like the list above, this is a
            // single static List assigned once per process, so code that adds to or removes from
            // it changes it for every driver instance.
            Network1ParamPaths = new List<string>
            {
                ParamPath_Dhcp,
                ParamPath_StaticIpAddress,
                ParamPath_StaticSubnetMask,
                ParamPath_StaticDefaultGateway
            };
        }
        #endregion // VarDefDB
    }

    /// <summary>
    /// Lets a List of KeyValuePair take { key, value } collection initialisers, as VarDefDB's
    /// records are written.
    /// </summary>
    static class KeyValuePairListExtensions
    {
        /// <summary>
        /// List has no Add that takes two arguments, so the compiler binds each inner { key, value
        /// } in a collection initialiser to this extension. Both type parameters are inferred from
        /// the list, here string and Definition, so a value that cannot convert to Definition fails
        /// at compile time rather than at run time. With no access modifier on the class, the
        /// helper is internal and is visible to any code in the assembly that builds such lists.
        /// </summary>
        public static void Add<TKey, TValue>(this List<KeyValuePair<TKey, TValue>> list, TKey key, TValue value)
        {
            // Wraps the pair and appends it at the end, so records keep their written order.
            // List.Add does no key check, so a repeated key is stored twice rather than replacing
            // the first.
            list.Add(new KeyValuePair<TKey, TValue>(key, value));
        }
    }
}
