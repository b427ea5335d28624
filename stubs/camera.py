#!/usr/bin/env python3
"""Stand-in camera for the program's camera drivers and their tests. NOT a real device.

One process is one camera. It speaks one protocol family over HTTP, chosen with --proto:
  spi    /api/param.cgi, /api/ptz.cgi, reboot/identify, and the newer services set under /params,
         /backup, /restore, /firmware (010 SpiDriver*.cs, SpiServices.cs, SpiPostOnvifServices.cs)
  dc     /cgi-bin/admin/param.cgi, /cgi-bin/com/ptz*.cgi, security/backup/restore/factory/firmware
         CGIs, version pages, plus /api/param.cgi for video inputs (010 DcDriver.cs, DcServices.cs)
  mapi   /params/list.cgi, get.cgi, set.cgi, plus /api/param.cgi and /api/ptz.cgi (010 MapiDriver.cs)
  isapi  /ISAPI/... XML resources (010 IsapiDriver*.cs, SpiHvServices.cs, 005_Isapi)
Its state (parameters, users, network settings, PTZ position, presets, firmware, pictures) is kept in
memory and seeded from the command line; every answer is computed from that state and from what the
request carried. Reboot drops the connections and stops listening for --reboot-seconds; network
settings written by the program take effect at the next reboot (the server then binds to the new
static address when it is one of the namespace's addresses). Backup returns the configuration as
bytes (magic "SICF" + zlib JSON) and restore loads them back. A firmware image is received with its
progress kept; a line "version=X" inside its first 4 KB becomes the firmware version at the next
reboot (no such line: the version stays). Passwords are checked with Basic or Digest (401 if wrong).
RTSP (RtspHandler): on the port(s) of the RTSP URIs that it hands out, it answers OPTIONS and DESCRIBE
of those URIs only (an SDP with the codec and, for ISAPI, the picture size; no media is sent).
The SPI family also serves its event stream /api/events.cgi (Events): each change that it sees (a
parameter written, a PTZ request, identify, reboot) goes out as one text/xml <UnitEvents> part.
Run it only in the devices' namespace, e.g.
  stubs/netns.sh dev python3 stubs/camera.py --proto isapi --addr 10.77.0.2 --port 80 --ptz
"""
import argparse, base64, copy, hashlib, ipaddress, json, os, re, resource, socket, struct, sys
import queue, select, socketserver, threading, time, zlib
import xml.etree.ElementTree as ET
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import unquote, urlsplit
from xml.sax.saxutils import escape

ALLOWED_ADDRS = {"10.77.0.%d" % i for i in range(2, 6)}   # the devices' namespace
BLOB_MAGIC = b"SICF"


def log(text):
    print(time.strftime("%H:%M:%S ") + text, flush=True)


def b2s(v):
    return ("true" if v else "false") if isinstance(v, bool) else ("" if v is None else str(v))


def is_ip(text):
    try:
        ipaddress.IPv4Address(text)
        return True
    except ValueError:
        return False


def split_query(query):
    """Query items in order, percent-decoded but '+' kept (the drivers do not escape)."""
    items = []
    for part in query.split("&") if query else []:
        if part:
            k, eq, v = part.partition("=")
            items.append((unquote(k), unquote(v) if eq else None))
    return items


# ---------------------------------------------------------------------------------------- PTZ model
class Ptz:
    """Position in the family's own units; continuous moves integrate speed over time."""
    SPACES = {"spi": (360, 180, 360, 180, 1, 100), "mapi": (360, 180, 360, 180, 1, 100),
              "dc": (360, 180, 360, 180, 0, 9999), "isapi": (3600, 3600, 3600, 2700, 0, 1000)}

    def __init__(self, proto):
        self.pc, self.pmax, self.tc, self.tmax, self.zmin, self.zmax = self.SPACES[proto]
        self.pos = [0.0, 0.0, float(self.zmin)]
        self.home = list(self.pos)
        self.speed = [0.0, 0.0, 0.0]
        self.t = time.time()
        self.presets = {}
        self.aux, self.focus, self.iris, self.autofocus = set(), 0, "stop", True

    def _norm(self):
        self.pos[0] = (self.pos[0] - (self.pmax - self.pc)) % self.pc + (self.pmax - self.pc)
        self.pos[1] = (self.pos[1] - (self.tmax - self.tc)) % self.tc + (self.tmax - self.tc)
        self.pos[2] = min(max(self.pos[2], self.zmin), self.zmax)

    def advance(self):
        now = time.time()
        dt, self.t = now - self.t, now
        # speed 100 turns 60 degrees a second and crosses the zoom range in 5 seconds
        self.pos[0] += self.speed[0] / 100.0 * self.pc / 6.0 * dt
        self.pos[1] += self.speed[1] / 100.0 * self.tc / 6.0 * dt
        self.pos[2] += self.speed[2] / 100.0 * (self.zmax - self.zmin) / 5.0 * dt
        self._norm()
        return self.pos

    def continuous(self, p=None, t=None, z=None):
        self.advance()
        for i, v in enumerate((p, t, z)):
            if v is not None:
                self.speed[i] = max(-100.0, min(100.0, float(v)))

    def absolute(self, p=None, t=None, z=None):
        self.advance()
        self.speed = [0.0, 0.0, 0.0]
        for i, v in enumerate((p, t, z)):
            if v is not None:
                self.pos[i] = float(v)
        self._norm()

    def relative(self, p=None, t=None, z=None):
        self.advance()
        self.speed = [0.0, 0.0, 0.0]
        for i, v in enumerate((p, t, z)):
            if v is not None:
                self.pos[i] += float(v)
        self._norm()

    def set_preset(self, n, name=None):
        self.presets[str(n)] = (list(self.advance()), name or "Preset%s" % n)

    def goto_preset(self, n):
        if str(n) not in self.presets:
            return False
        self.absolute(*self.presets[str(n)][0])
        return True

    def clear_preset(self, n):
        return self.presets.pop(str(n), None) is not None

    def state(self):
        return {"home": self.home, "presets": self.presets}

    def load(self, st):
        self.home = st.get("home", self.home)
        self.presets = {k: (v[0], v[1]) for k, v in st.get("presets", {}).items()}


# --------------------------------------------------------------------------------- parameter table
class Param:
    def __init__(self, get, put=None, kind="str", readable=True):
        self.get, self.put, self.kind, self.readable = get, put, kind, readable


class Table:
    """Ordered name -> Param. Plain params hold their value in self.values (saved by backup)."""

    def __init__(self):
        self.p, self.values = {}, {}

    def plain(self, name, value, kind="str", writable=True, readable=True):
        self.values[name] = b2s(value)
        self.p[name] = Param(lambda: self.values[name],
                             (lambda v: self.values.__setitem__(name, v)) if writable else None, kind, readable)

    def bound(self, name, get, put=None, kind="str"):
        self.p[name] = Param(get, put, kind)

    def match(self, pattern):
        if pattern == "*":
            return list(self.p)
        if pattern.endswith("*"):
            pre = pattern[:-1].lower()
            return [n for n in self.p if n.lower().startswith(pre)]
        return [n for n in self.p if n.lower() == pattern.lower()]

    def read(self, name):
        names = self.match(name)
        return (names[0], self.p[names[0]]) if names else (None, None)

    def write(self, name, value):
        """Returns (name, error text or None)."""
        real, p = self.read(name)
        if p is None:
            return name, "501 Parameter not supported"
        if p.put is None:
            return real, "403 Read-only parameter"
        err = check_kind(p.kind, value)
        if err:
            return real, "400 " + err
        p.put(value.lower() if p.kind == "bool" else value)
        return real, None


def check_kind(kind, value):
    if kind == "bool" and value.lower() not in ("true", "false"):
        return "Invalid value, expected true or false"
    if kind == "ip" and not is_ip(value):
        return "Invalid IP address"
    if kind.startswith("int"):
        lo, hi = [int(x) for x in kind[4:].split(",")] if ":" in kind else (-2 ** 31, 2 ** 31 - 1)
        if not re.fullmatch(r"-?\d+", value) or not lo <= int(value) <= hi:
            return "Invalid integer value"
    if kind.startswith("enum:") and value not in kind[5:].split(","):
        return "Invalid value, expected one of " + kind[5:]
    if kind.startswith("str") and len(value) > 64:
        return "Value too long"
    return None


def mapi_definition(name, p):
    access = "w/o" if not p.readable else ("r/w" if p.put else "r/o")
    head = "%s Access=%s ReadAccessLevel=%s WriteAccessLevel=Admin" % (
        name, access, "Private" if not p.readable else "Viewer")
    if p.kind == "bool":
        return head + ' Type=Enum Range="false,true"'
    if p.kind.startswith("enum:"):
        return head + ' Type=Enum Range="%s"' % p.kind[5:]
    if p.kind.startswith("int"):
        lo, hi = p.kind[4:].split(",") if ":" in p.kind else ("0", "65535")
        return head + " Type=Integer RangeMin=%s RangeMax=%s Radix=Decimal" % (lo, hi)
    return head + " Type=String MinLength=0 MaxLength=%d" % (15 if p.kind == "ip" else 64)


# ---------------------------------------------------------------------------------------- XML help
def xel(tag, spec=None):
    """Element from a spec: dict (children in order; a list value repeats the tag) or a scalar."""
    e = ET.Element(tag)
    if isinstance(spec, dict):
        for k, v in spec.items():
            for item in (v if isinstance(v, list) else [v]):
                e.append(item if isinstance(item, ET.Element) else xel(k, item))
    elif spec is not None:
        e.text = b2s(spec)
    return e


def xml_bytes(e):
    return b'<?xml version="1.0" encoding="UTF-8"?>\n' + ET.tostring(e, encoding="utf-8")


def parse_xml(body):
    try:
        root = ET.fromstring(body)
    except ET.ParseError:
        return None
    for e in root.iter():
        if isinstance(e.tag, str) and "}" in e.tag:
            e.tag = e.tag.split("}", 1)[1]
    return root


def merge(dst, src):
    """PUT semantics: given leaves replace, list items are matched by their <id>, new ones added."""
    for c in src:
        if len(c):
            cid, match = c.findtext("id"), None
            for d in dst.findall(c.tag):
                if cid is None or d.findtext("id") == cid:
                    match = d
                    break
            if match is None:
                dst.append(copy.deepcopy(c))
            else:
                merge(match, c)
        else:
            d = dst.find(c.tag)
            if d is None:
                dst.append(copy.deepcopy(c))
            else:
                d.text = c.text


def find_id(parent, tag, ident):
    for e in parent.findall(tag):
        if e.findtext("id") == str(ident):
            return e
    return None


def status_xml(url, code=1, sub="ok"):
    names = {1: "OK", 2: "Device Busy", 3: "Device Error", 4: "Invalid Operation", 5: "Invalid XML Format",
             6: "Invalid XML Content", 7: "Reboot Required"}
    return xml_bytes(xel("ResponseStatus", {"requestURL": url, "statusCode": code,
                                            "statusString": names.get(code, "?"), "subStatusCode": sub}))


def multipart_parts(body, ctype):
    """{name: (filename, bytes)} of a multipart/form-data body."""
    m = re.search(r'boundary="?([^";]+)"?', ctype or "")
    parts = {}
    if not m:
        return parts
    for chunk in body.split(b"--" + m.group(1).encode())[1:]:
        if chunk.startswith(b"--"):
            break
        head, _, data = chunk.partition(b"\r\n\r\n")
        name = re.search(rb'name="([^"]*)"', head)
        fname = re.search(rb'filename="([^"]*)"', head)
        if name:
            parts[name.group(1).decode()] = (fname.group(1).decode() if fname else None,
                                             data[:-2] if data.endswith(b"\r\n") else data)
    return parts


def bmp_size(data):
    if len(data) >= 26 and data[:2] == b"BM":
        w, h = struct.unpack("<ii", data[18:26])
        return w, abs(h)
    return None


# ------------------------------------------------------------------------------------------ camera
class Camera:
    def __init__(self, a):
        self.a = a
        self.proto = a.proto
        self.lock = threading.RLock()
        self.bound_addr = a.addr
        self.boot_time = time.time()
        self.rebooting = False
        self.server = None
        self.conns = set()
        self.nonces = set()
        self.identify_until = 0.0
        self.upgrade = {"upgrading": False, "percent": 0, "pending": None, "image": None}
        self.dc_export = None
        self.dc_prepared = False
        self.pictures = {}
        self.time_offset = 0.0
        self.tl = threading.local()
        self.factory(keep_network=False, password=a.password)

    @property
    def after(self):
        """What the current request leaves to do once its answer is sent (per handler thread)."""
        return getattr(self.tl, "after", None)

    @after.setter
    def after(self, f):
        self.tl.after = f

    # ---- seeded state, factory defaults, backup and restore
    def factory(self, keep_network, password=None):
        a = self.a
        with self.lock:
            self.name = a.name
            self.users = {a.user: password if password is not None else a.factory_password}
            if not keep_network or not hasattr(self, "net"):
                self.net = {"dhcp": a.dhcp, "ip": a.addr, "mask": a.netmask, "gw": a.gateway, "dns": a.dns}
            if not hasattr(self, "applied"):
                self.applied = dict(self.net)
            if not hasattr(self, "firmware"):
                self.firmware = a.firmware
                self.dc_versions = {"userland": a.firmware, "mcu": a.firmware + "-mcu"}
            self.ptz = Ptz(self.proto)
            self.build()

    def backup(self):
        with self.lock:
            blob = {"proto": self.proto, "name": self.name, "users": self.users, "net": self.net,
                    "values": self.table.values, "spi": self.spi.values if self.spi is not self.table else {},
                    "ptz": self.ptz.state(), "time_offset": self.time_offset,
                    "isapi": {k: ET.tostring(v, encoding="unicode") for k, v in self.x.items()}}
        return BLOB_MAGIC + zlib.compress(json.dumps(blob).encode())

    def restore(self, data, keep_network=False):
        """Returns None or an error text."""
        try:
            if not data.startswith(BLOB_MAGIC):
                return "not a configuration file of this device"
            blob = json.loads(zlib.decompress(data[len(BLOB_MAGIC):]).decode())
        except (zlib.error, ValueError):
            return "corrupt configuration file"
        if blob.get("proto") != self.proto:
            return "configuration file of another device kind (%s)" % blob.get("proto")
        with self.lock:
            self.name, self.users = blob["name"], blob["users"]
            if not keep_network:
                self.net = blob["net"]
            self.time_offset = blob.get("time_offset", 0.0)
            self.build()
            self.table.values.update({k: v for k, v in blob["values"].items() if k in self.table.values})
            if self.spi is not self.table:
                self.spi.values.update({k: v for k, v in blob["spi"].items() if k in self.spi.values})
            self.ptz.load(blob.get("ptz", {}))
            for k, v in blob.get("isapi", {}).items():
                self.x[k] = ET.fromstring(v)
        return None

    # ---- current (applied) network values
    def cur(self, key):
        ap = self.applied
        if key == "ip":
            return self.bound_addr
        if ap["dhcp"]:
            return {"mask": self.a.netmask, "gw": self.a.gateway, "dns": self.a.dns}[key]
        return ap[key]

    def net_setter(self, key):
        def put(v):
            self.net[key] = (v.lower() == "true") if key == "dhcp" else v
        return put

    def name_setter(self, v):
        self.name = v

    # ---- tables of the parameter families
    def media_params(self, t):
        a = self.a
        t.bound("VideoInput.Capabilities.EntityCount", lambda: str(a.video_inputs), kind="int")
        t.plain("VideoInput.Capabilities.RtspSupported", True, "bool", False)
        for n in range(1, a.video_inputs + 1):
            t.plain("VideoInput.%d.Capabilities.CodecList" % n, "H264,MJPEG", writable=False)
            for codec, count in (("H264", 2), ("MJPEG", 1)):
                t.plain("VideoInput.%d.%s.Capabilities.StreamCount" % (n, codec), count, "int", False)
                for s in range(1, count + 1):
                    pre = "VideoInput.%d.%s.%d.Rtsp." % (n, codec, s)
                    t.plain(pre + "Port", a.rtsp_port, "int:1,65535")
                    t.bound(pre + "IpAddress", lambda: self.cur("ip"))
                    t.plain(pre + "AbsolutePath", "/stream/%d/%s/%d" % (n, codec.lower(), s))
        t.bound("PTZ.Capabilities.EntityCount", lambda: "1" if a.ptz else "0", kind="int")

    def build(self):
        a, t = self.a, Table()
        self.table = t
        if self.proto == "spi":
            t.bound("General.UnitName", lambda: self.name, self.name_setter)
            t.plain("General.Brand.CompanyName", a.brand, writable=False)
            t.plain("General.Brand.ModelName", a.model, writable=False)
            t.plain("General.Brand.ProductType", a.product_type, writable=False)
            t.bound("General.FirmwareVersion", lambda: self.firmware)
            t.plain("General.SerialNumber", a.serial, writable=False)
            t.plain("General.ProtocolVersion", "1.0", writable=False)
            for cap in ("RebootSupported", "IdentifySupported", "FirmwareUpgradeSupported"):
                t.plain("General.Capabilities." + cap, True, "bool", False)
            t.bound("General.Identify.Active", lambda: b2s(time.time() < self.identify_until), kind="bool")
            t.plain("General.DateTime.Mode", "NTP", "enum:NTP,Manual")
            t.bound("General.DateTime.CurrentUTCDateTime", lambda: time.strftime(
                "%Y-%m-%dT%H:%M:%SZ", time.gmtime(time.time() + self.time_offset)))
            t.plain("Network.Capabilities.EntityCount", 1, "int", False)
            t.plain("Network.Services.Http.Port", a.port, "int:1,65535", False)
            t.plain("Network.Services.Ntp.ServerAddress", a.gateway, "ip")
            t.plain("Network.Services.Ntp.PollInterval", 60, "int:16,86400")
            t.plain("Network.1.MacAddress", a.mac, writable=False)
            t.bound("Network.1.Dhcp", lambda: b2s(self.net["dhcp"]), self.net_setter("dhcp"), "bool")
            for key, nm in (("ip", "IpAddress"), ("mask", "SubnetMask"), ("gw", "DefaultGateway")):
                t.bound("Network.1.Static" + nm, lambda key=key: self.net[key], self.net_setter(key), "ip")
                t.bound("Network.1.Current" + nm, lambda key=key: self.cur(key), kind="ip")
            t.plain("Services.Onvif.Enable", True, "bool")
            self.media_params(t)
            self.spi = t
        elif self.proto == "mapi":
            t.bound("General.UnitName", lambda: self.name, self.name_setter)
            t.plain("General.UserLabel1", self.name[:16])
            t.plain("General.UserLabel2", self.name[16:32])
            t.plain("General.ProductName", a.model, writable=False)
            t.plain("General.ProductDescription", a.product_type, writable=False)
            t.bound("General.ProductVersion", lambda: self.firmware)
            t.plain("General.SerialNumber", a.serial, writable=False)
            t.plain("General.MacAddress", a.mac, writable=False)
            t.bound("General.HostName", lambda: self.name.replace(" ", "-"))
            t.bound("General.ActualHostName", lambda: self.name.replace(" ", "-"))
            t.bound("General.DhcpEnable", lambda: b2s(self.net["dhcp"]), self.net_setter("dhcp"), "bool")
            t.bound("General.ActualDhcpState", lambda: b2s(self.applied["dhcp"]), kind="bool")
            for key, st, ac in (("ip", "IpAddress", "ActualIpAddress"), ("mask", "SubnetMask", "ActualSubnetMask"),
                                ("gw", "DefaultGateway", "ActualGateway")):
                t.bound("General." + st, lambda key=key: self.net[key], self.net_setter(key), "ip")
                t.bound("General." + ac, lambda key=key: self.cur(key), kind="ip")
            t.plain("General.Brightness", 50, "int:0,100")
            t.p["General.Reset"] = Param(lambda: "None", self.mapi_reset,
                                         "enum:None,Reboot,User defaults + reboot,User and network defaults + reboot",
                                         readable=False)
            self.spi = Table()
            self.media_params(self.spi)
        elif self.proto == "dc":
            t.plain("Brand.Brand", a.brand, writable=False)
            t.plain("Brand.ProdShortName", a.model, writable=False)
            t.plain("Brand.ProdFullName", "%s %s" % (a.brand, a.model), writable=False)
            t.plain("Brand.ProdType", a.product_type, writable=False)
            t.bound("Network.HostName", lambda: self.name, self.name_setter)
            t.bound("Network.BootProto", lambda: "dhcp" if self.net["dhcp"] else "none",
                    lambda v: self.net.__setitem__("dhcp", v == "dhcp"), "enum:none,dhcp")
            for key, nm in (("ip", "IPAddress"), ("mask", "SubnetMask"), ("gw", "DefaultRouter"),
                            ("dns", "DNSServer1")):
                t.bound("Network." + nm, lambda key=key: self.net[key], self.net_setter(key), "ip")
            t.plain("Network.eth0.MACAddress", a.mac, writable=False)
            t.bound("Properties.Firmware.Version", lambda: self.dc_versions["userland"])
            t.plain("Properties.System.SerialNumber", a.serial, writable=False)
            t.plain("Properties.PTZ.PTZ", "yes" if a.ptz else "no", writable=False)
            t.plain("Image.I0.Appearance.Brightness", 50, "int:0,100")
            t.plain("Time.NTP.Server", a.gateway, "ip")
            self.spi = Table()
            self.media_params(self.spi)
        else:
            self.spi = t
        self.x = self.isapi_store() if self.proto == "isapi" else {}

    def mapi_reset(self, value):
        if value == "Reboot":
            self.after = self.reboot
        elif value.startswith("User"):
            keep = value == "User defaults + reboot"
            self.after = lambda: (self.factory(keep_network=keep), self.reboot())

    # ---- ISAPI stored resources (the dynamic ones are built per request)
    def isapi_store(self):
        a, x = self.a, {}
        x["DeviceInfo"] = xel("DeviceInfo", {"deviceName": self.name, "deviceID": "1",
                                             "deviceDescription": a.product_type, "deviceLocation": "lab",
                                             "systemContact": "admin", "telecontrolID": 1, "supportBeep": False})
        x["DeviceCap"] = xel("DeviceCap", {"SysCap": {"isSupportDst": True}, "voicetalkNums": 0,
                                           "isSupportSnapshot": True, "SecurityCap": {"supportUserNums": 16},
                                           "EventCap": {}, "ImageCap": {}})
        x["TimeCfg"] = xel("TimeCfg", {"timeMode": "NTP", "timeZone": "CST+0:00:00"})
        x["NTPServerList"] = xel("NTPServerList", {"NTPServer": xel("NTPServer", {
            "id": 1, "addressingFormatType": "ipaddress", "ipAddress": a.gateway, "portNo": 123,
            "synchronizeInterval": 60})})
        x["NetworkCap"] = xel("NetworkCap", {"isSupportWireless": False, "isSupportPPPoE": False,
                                             "isSupportBond": False, "isSupport802_1x": True, "isSupportNtp": True,
                                             "isSupportFtp": False, "isSupportUpnp": True, "isSupportDdns": True,
                                             "isSupportHttps": False, "SnmpCap": {"isSupport": True}})
        x["NetworkInterfaceList"] = xel("NetworkInterfaceList", {"NetworkInterface": xel("NetworkInterface", {
            "id": 1,
            "Discovery": {"UPnP": {"enabled": True}, "Zeroconf": {"enabled": False}},
            "Link": {"MACAddress": a.mac, "autoNegotiation": True, "speed": 100, "duplex": "full", "MTU": 1500},
            "Ieee802_1x": {"enabled": False, "authenticationProtocolType": "EAP-MD5", "userName": "",
                           "EAPOLVersion": 1}, "defaultConnection": True})})
        x["DDNSList"] = xel("DDNSList", {"DDNS": xel("DDNS", {
            "id": 1, "enabled": False, "provider": "DynDNS",
            "serverAddress": {"addressingFormatType": "hostname", "hostName": "members.example"},
            "portNo": 80, "deviceDomainName": "", "userName": ""})})
        x["SNMP"] = xel("SNMP", {"SNMPv1c": {"enabled": False, "readCommunity": "public", "writeCommunity": "private"},
                                 "SNMPv2c": {"enabled": True, "readCommunity": "public", "writeCommunity": "private"},
                                 "SNMPAdvanced": {"localEngineID": "0102", "notificationEnabled": True, "enabled": True},
                                 "listenPort": 161})
        x["AdminAccessProtocolList"] = xel("AdminAccessProtocolList", {"AdminAccessProtocol": [
            xel("AdminAccessProtocol", {"id": 1, "enabled": True, "protocol": "HTTP", "portNo": a.port}),
            xel("AdminAccessProtocol", {"id": 2, "enabled": True, "protocol": "RTSP", "portNo": a.rtsp_port})]})
        x["SecurityCap"] = xel("SecurityCap", {"supportUserNums": 16, "userBondIpNums": 0, "userBondMacNums": 0})
        x["VideoInputChannelList"] = xel("VideoInputChannelList", {"VideoInputChannel": [
            xel("VideoInputChannel", {"id": n, "inputPort": n, "videoInputEnabled": True, "name": "Camera %02d" % n,
                                      "videoFormat": "PAL", "portType": "Digital", "resDesc": "1920*1080P"})
            for n in range(1, a.video_inputs + 1)]})
        chans = []
        for n in range(1, a.video_inputs + 1):
            for s, (w, h, codec) in ((1, (1920, 1080, "H.264")), (2, (640, 360, "H.264"))):
                chans.append(xel("StreamingChannel", {
                    "id": n * 100 + s, "channelName": "Camera %02d" % n, "enabled": True,
                    "Transport": {"maxPacketSize": 1000, "ControlProtocolList": {"ControlProtocol": {
                        "streamingTransport": "RTSP"}}, "Unicast": {"enabled": True, "rtpTransportType": "RTP/TCP"},
                        "Multicast": {"enabled": False, "destIPAddress": "0.0.0.0", "videoDestPortNo": 8860}},
                    "Video": {"enabled": True, "videoInputChannelID": n, "videoCodecType": codec,
                              "videoScanType": "progressive", "videoResolutionWidth": w, "videoResolutionHeight": h,
                              "videoQualityControlType": "VBR", "constantBitRate": 2048, "fixedQuality": 60,
                              "vbrUpperCap": 2048, "maxFrameRate": 2500, "GovLength": 50, "SVC": {"enabled": False},
                              "smoothing": 50},
                    "Audio": {"enabled": False, "audioInputChannelID": 1, "audioCompressionType": "G.711ulaw"}}))
            x["ImageOverlayList/%d" % n] = xel("ImageOverlayList", {"ImageOverlay": xel("ImageOverlay", {
                "id": 1, "enabled": False, "imageName": "", "positionX": 0, "positionY": 0,
                "transparentColorEnabled": 0, "transparentColor": "000000", "imageWidth": 0, "imageHeight": 0})})
            x["ImageModeList/%d" % n] = xel("ImageModeList", {"ImageMode": [
                xel("ImageMode", {"type": t, "brightnessLevel": b, "contrastLevel": 50, "sharpnessLevel": 50,
                                  "saturationLevel": 50, "hueLevel": 50, "deNoiseLevel": 50})
                for t, b in (("standard", 50), ("indoor", 45), ("outdoor", 55))]})
        x["StreamingChannelList"] = xel("StreamingChannelList", {"StreamingChannel": chans})
        x["PTZCtrlCap"] = xel("PTZCtrlCap", {"maxPTZChannleNum": 1 if a.ptz else 0})
        x["PTZChannelList"] = xel("PTZChannelList", {"PTZChannel": [xel("PTZChannel", {
            "id": 1, "enabled": True, "videoInputID": 1, "panMaxSpeed": 100, "tiltMaxSpeed": 100, "presetSpeed": 4,
            "autoPatrolSpeed": 4, "keyBoardControlSpeed": "normal", "controlProtocol": "ISAPI", "defaultPresetID": 1,
            })] if a.ptz else []})
        return x

    # ---- reboot: answer first, then drop connections and stop listening for a moment
    def reboot(self):
        with self.lock:
            if self.rebooting:
                return
            self.rebooting = True
        threading.Timer(0.5, self._shutdown).start()

    def _shutdown(self):
        log("reboot: dropping connections, down for %ss" % self.a.reboot_seconds)
        srv = self.server
        if srv:
            srv.shutdown()
        for c in list(self.conns):
            try:
                c.shutdown(socket.SHUT_RDWR)
            except OSError:
                pass

    def boot(self):
        """Called by the main loop while down: apply what waits for a reboot."""
        with self.lock:
            self.applied = dict(self.net)
            new_addr = self.a.addr if self.net["dhcp"] else self.net["ip"]
            if new_addr != self.bound_addr:
                if new_addr in ALLOWED_ADDRS:
                    log("boot: moving to the new address %s" % new_addr)
                    self.bound_addr = new_addr
                else:
                    log("boot: address %s is not one of the namespace's addresses, staying on %s"
                        % (new_addr, self.bound_addr))
            if self.upgrade["pending"]:
                kind, version = self.upgrade["pending"]
                self.dc_versions[kind] = version
                self.firmware = self.dc_versions["userland"]
                log("boot: %s version is now %s" % (kind, version))
            self.upgrade.update(pending=None, upgrading=False)
            self.ptz.speed = [0.0, 0.0, 0.0]
            self.boot_time = time.time()
            self.rebooting = False

    def receive_firmware(self, data, fname=None):
        m = re.search(rb"version=([\w.\-]+)", data[:4096], re.I)
        with self.lock:
            self.upgrade["image"] = (fname, len(data), hashlib.sha1(data).hexdigest())
            if m:
                # a DC image names its part (userland, mcu) in its file name; the rest is userland
                kind = next((k for k in self.dc_versions if self.proto == "dc" and k in (fname or "").lower()),
                            "userland")
                self.upgrade["pending"] = (kind, m.group(1).decode())
        log("firmware image %s: %d bytes, sha1 %s, version %s" % (
            fname, len(data), self.upgrade["image"][2], m.group(1).decode() if m else "(none: unchanged)"))


# -------------------------------------------------------------------------------------------- HTTP
class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"
    server_version = "StandInCamera/1.0"
    cam = None  # set in main

    def log_message(self, fmt, *args):
        pass

    def setup(self):
        super().setup()
        self.cam.conns.add(self.connection)

    def finish(self):
        self.cam.conns.discard(self.connection)
        try:
            super().finish()
        except OSError:
            pass

    def do_GET(self):
        self.handle_any("GET")

    def do_PUT(self):
        self.handle_any("PUT")

    def do_POST(self):
        self.handle_any("POST")

    def do_DELETE(self):
        self.handle_any("DELETE")

    def read_body(self, progress=None):
        if self.headers.get("Transfer-Encoding", "").lower() == "chunked":
            out = b""
            while True:
                size = int(self.rfile.readline().split(b";")[0].strip() or b"0", 16)
                if size == 0:
                    self.rfile.readline()
                    return out
                out += self.rfile.read(size)
                self.rfile.readline()
                if progress:
                    progress(len(out), 0)
        total = int(self.headers.get("Content-Length") or 0)
        out = bytearray()
        while len(out) < total:
            chunk = self.rfile.read(min(65536, total - len(out)))
            if not chunk:
                break
            out += chunk
            if progress:
                progress(len(out), total)
        return bytes(out)

    def authorized(self, method):
        cam, h = self.cam, self.headers.get("Authorization") or ""
        scheme, _, rest = h.partition(" ")
        if scheme.lower() == "basic":
            try:
                user, _, pw = base64.b64decode(rest).decode("latin-1").partition(":")
            except ValueError:
                return None
            return user if user in cam.users and cam.users[user] == pw else None
        if scheme.lower() == "digest":
            f = dict((k, v1 or v2) for k, v1, v2 in re.findall(r'(\w+)=(?:"([^"]*)"|([^,\s]*))', rest))
            user = f.get("username")
            if user not in cam.users or f.get("nonce") not in cam.nonces:
                return None
            md5 = lambda s: hashlib.md5(s.encode("latin-1")).hexdigest()
            ha1 = md5("%s:%s:%s" % (user, f.get("realm"), cam.users[user]))
            ha2 = md5("%s:%s" % (method, f.get("uri")))
            if f.get("qop"):
                want = md5(":".join((ha1, f["nonce"], f.get("nc", ""), f.get("cnonce", ""), f["qop"], ha2)))
            else:
                want = md5("%s:%s:%s" % (ha1, f["nonce"], ha2))
            return user if want == f.get("response") else None
        return None

    def challenge(self):
        realm, heads = "StandInCamera", []
        if self.cam.a.auth in ("digest", "both"):
            nonce = hashlib.md5(os.urandom(16)).hexdigest()
            self.cam.nonces.add(nonce)
            heads.append('Digest realm="%s", nonce="%s", qop="auth", algorithm=MD5' % (realm, nonce))
        if self.cam.a.auth in ("basic", "both"):
            heads.append('Basic realm="%s"' % realm)
        return heads

    def handle_any(self, method):
        cam = self.cam
        path, _, query = self.path.partition("?")
        progress = None
        if (method, path) in (("PUT", "/ISAPI/System/updateFirmware"), ("POST", "/firmware/upgrade.cgi"),
                              ("POST", "/cgi-bin/admin/firmwareupgrade.cgi")):
            def progress(done, total):
                cam.upgrade["upgrading"] = True
                cam.upgrade["percent"] = int(done * 50 / total) if total else 25
        body = self.read_body(progress)
        user = self.authorized(method)
        if user is None:
            cam.upgrade["upgrading"] = False
            text = b"401 Unauthorized\r\n"
            self.send_response(401)
            for h in self.challenge():
                self.send_header("WWW-Authenticate", h)
            self.send_header("Content-Type", "text/plain")
            self.send_header("Content-Length", str(len(text)))
            self.end_headers()
            self.wfile.write(text)
            log("%s %s %s -> 401 (%s)" % (self.client_address[0], method, self.path[:120],
                                          "no login" if "Authorization" not in self.headers else "wrong login"))
            return
        if cam.proto == "spi" and path == Events.PATH and method == "GET":
            return cam.events.serve(self)
        cam.after = None
        try:
            status, ctype, out, note = getattr(self, "route_" + cam.proto)(method, path, query, body)
        except Exception as e:  # a stand-in fault shows as 500 and in the log
            status, ctype, out, note = 500, "text/plain", ("500 %s\r\n" % e).encode(), "exception %r" % e
        self.send_response(status)
        self.send_header("Content-Type", ctype)
        self.send_header("Content-Length", str(len(out)))
        if cam.after is not None:
            self.send_header("Connection", "close")
            self.close_connection = True
        self.end_headers()
        self.wfile.write(out)
        self.wfile.flush()
        log("%s %s %s -> %d %s" % (self.client_address[0], method, self.path[:120], status, note or ""))
        after, cam.after = cam.after, None
        if after:
            after()

    # ---- common answers
    @staticmethod
    def text(lines, status=200, note=""):
        return status, "text/plain", ("".join(l + "\r\n" for l in lines)).encode(), note

    @staticmethod
    def not_found(note="unknown request"):
        return 404, "text/plain", b"404 Not Found\r\n", note

    def spi_read(self, table, names):
        lines = []
        for n in names:
            found = table.match(n)
            if not found:
                lines.append("#error.%s=%s" % (n, "404 Invalid parameter. Wildcard matches nothing" if "*" in n
                                               else "501 Parameter not supported"))
            for m in found:
                p = table.p[m]
                if p.readable:
                    lines.append("%s=%s" % (m, p.get()))
                elif "*" not in n:
                    lines.append("#error.%s=403 Write-only parameter" % m)
        return lines

    def spi_write(self, table, pairs):
        lines = []
        with self.cam.lock:
            for name, value in pairs:
                real, err = table.write(name, value or "")
                shown = (table.p[real].get() if table.p[real].readable else value) if not err else None
                lines.append("#error.%s=%s" % (real, err) if err else "%s=%s" % (real, shown))
                if not err:
                    self.cam.events.publish("ParameterChanged", Name=real, Value=shown)
        return lines

    def spi_ptz(self, items):
        """/api/ptz.cgi (SPI and MAPI)."""
        cam, z = self.cam, self.cam.ptz
        q = dict(items)
        if not cam.a.ptz or q.get("PTZNumber", "1") != "1":
            return self.text(["#error.PTZ.%s=404 No such PTZ unit" % q.get("PTZNumber", "1")], 200, "no PTZ")
        lines = []
        with cam.lock:
            nums = lambda v: [float(s) for s in v.split(",")]
            if any(k in q for k in ("PanSpeed", "TiltSpeed", "ZoomSpeed")):
                z.continuous(q.get("PanSpeed"), q.get("TiltSpeed"), q.get("ZoomSpeed"))
            if "GotoAbsolutePosition" in q:
                z.absolute(*nums(q["GotoAbsolutePosition"]))
            if "GotoRelativePosition" in q:
                z.relative(*nums(q["GotoRelativePosition"]))
            if "SetPreset" in q:
                z.set_preset(q["SetPreset"])
                lines.append("PTZ.1.Preset.%s=%s" % (q["SetPreset"], ",".join("%.0f" % v for v in z.pos)))
            if "GotoPreset" in q and not z.goto_preset(q["GotoPreset"]):
                lines.append("#error.PTZ.1.Preset.%s=404 Preset not defined" % q["GotoPreset"])
            if "ClearPreset" in q and not z.clear_preset(q["ClearPreset"]):
                lines.append("#error.PTZ.1.Preset.%s=404 Preset not defined" % q["ClearPreset"])
            if "GoHome" in q:
                z.absolute(*z.home)
            for k, on in (("SetAuxOn", True), ("SetAuxOff", False)):
                if k in q:
                    (z.aux.add if on else z.aux.discard)(q[k])
                    lines.append("PTZ.1.Aux.%s=%s" % (q[k], "on" if on else "off"))
            if "FocusSpeed" in q:
                z.focus = int(q["FocusSpeed"])
                lines.append("PTZ.1.FocusSpeed=%d" % z.focus)
            if "IrisSpeed" in q:
                z.iris = q["IrisSpeed"]
                lines.append("PTZ.1.IrisSpeed=%s" % z.iris)
            p = z.advance()
            lines.append("PTZ.1.Position=%.0f,%.0f,%.0f" % tuple(p))
        return self.text(lines, note="position %.0f,%.0f,%.0f" % tuple(p))

    # ---- SPI family
    def route_spi(self, method, path, query, body):
        cam, t = self.cam, self.cam.table
        items = split_query(query)
        if path == "/api/param.cgi" and method == "GET":
            return self.text(self.spi_read(t, [v for k, v in items if k == "req" and v]))
        if path == "/api/param.cgi" and method == "POST":
            pairs = [l.partition("=")[::2] for l in body.decode("utf-8", "replace").splitlines() if "=" in l]
            return self.text(self.spi_write(t, pairs), note="%d written" % len(pairs))
        if path == "/api/reboot.cgi":
            cam.after = cam.reboot
            cam.events.publish("Reboot")
            return self.text(["Reboot=OK"], note="rebooting")
        if path == "/api/identify.cgi":
            cam.identify_until = time.time() + 10
            cam.events.publish("Identify", Seconds=10)
            return self.text(["Identify=OK"], note="identifying for 10 s")
        if path == "/api/ptz.cgi":
            return cam.events.ptz(items, self.spi_ptz(items))
        if path == "/params/get.cgi":
            return self.text(self.spi_read(t, [k for k, v in items]))
        if path == "/params/set.cgi":
            lines = []
            for k, v in items:
                if k == "Services.UserManagement.StoreUser":
                    m = re.fullmatch(r"\[(.*)\],\[([^,]*),([^,]*),(.*)\]", v or "")
                    if not m:
                        lines.append("#error.%s=400 Invalid user record" % k)
                        continue
                    with cam.lock:
                        cam.users[m.group(2)] = m.group(4)
                    lines.append("%s=[%s],[%s,%s]" % (k, m.group(1), m.group(2), m.group(3)))
                else:
                    lines += self.spi_write(t, [(k, v)])
            return self.text(lines)
        if path == "/params/json.cgi" and method == "POST":
            try:
                reset = json.loads(body.decode())["General"]["Reset"]
            except (ValueError, KeyError, TypeError):
                return self.text(["#error.General.Reset=400 Invalid request"], note="bad json")
            if reset not in ("User defaults + reboot", "User and network defaults + reboot"):
                return self.text(["#error.General.Reset=400 Invalid value"], note="bad reset")
            keep = reset == "User defaults + reboot"
            cam.after = lambda: (cam.factory(keep_network=keep), cam.reboot())
            return 200, "application/json", json.dumps({"General": {"Reset": reset}}).encode(), "factory defaults"
        if path == "/backup/backup.cgi":
            data = cam.backup()
            return 200, "application/octet-stream", data, "%d bytes" % len(data)
        if path == "/restore/restore.cgi" and method == "POST":
            q = dict(items)
            err = cam.restore(body, keep_network=q.get("keepnetwork") == "true")
            if err:
                return self.text(['"%s"' % err], note=err)
            cam.after = cam.reboot
            return self.text(['"restore in progress"'], note="restored, rebooting")
        if path == "/firmware/upgrade.cgi" and method == "POST":
            parts = multipart_parts(body, self.headers.get("Content-Type"))
            if "filename" not in parts:
                return 200, "text/xml", self.spi_result("failure", False, "missing firmware file"), "no file"
            fname, data = parts["filename"]
            cam.receive_firmware(data, fname)
            cam.upgrade.update(upgrading=False, percent=100)
            cam.after = cam.reboot
            return 200, "text/xml", self.spi_result("success", True, "firmware %s accepted" % fname), "upgrade"
        return self.not_found()

    @staticmethod
    def spi_result(status, reboot, message):
        return xml_bytes(xel("result", {"status": status, "reboot": reboot, "message": message,
                                        "timestamp": time.strftime("%Y-%m-%dT%H:%M:%S")}))

    # ---- MAPI family
    def route_mapi(self, method, path, query, body):
        cam, t = self.cam, self.cam.table
        items = split_query(query)
        if path == "/params/list.cgi":
            lines = []
            for k, v in items:
                found = t.match(k)
                lines += [mapi_definition(n, t.p[n]) for n in found] or ["#error.%s=501 Parameter not supported" % k]
            return self.text(lines)
        if path == "/params/get.cgi":
            return self.text(self.spi_read(t, [k for k, v in items]))
        if path == "/params/set.cgi":
            return self.text(self.spi_write(t, [(k, v) for k, v in items]))
        if path == "/api/param.cgi" and method == "GET":
            return self.text(self.spi_read(cam.spi, [v for k, v in items if k == "req" and v]))
        if path == "/api/ptz.cgi":
            return self.spi_ptz(items)
        return self.not_found()

    # ---- DC family
    def route_dc(self, method, path, query, body):
        cam, t, z = self.cam, self.cam.table, self.cam.ptz
        items = split_query(query)
        q = dict(items)
        if path == "/cgi-bin/admin/param.cgi":
            action = q.get("action")
            if action == "list":
                groups = [v for k, v in items if k == "group"] or ["*"]
                lines = []
                for g in groups:
                    g = g[5:] if g.startswith("root.") else g
                    found = t.match("*") if g == "*" else [n for n in t.p if n == g or n.startswith(g + ".")]
                    if not found:
                        lines.append("# Error: Error -1 getting param in group '%s'" % g)
                    lines += ["root.%s=%s" % (n, t.p[n].get()) for n in found]
                return self.text(lines)
            if action == "update":
                lines = []
                with cam.lock:
                    for k, v in items:
                        if k == "action":
                            continue
                        real, err = t.write(k[5:] if k.startswith("root.") else k, v or "")
                        lines.append("# Error: %s: %s" % (real, err) if err else "OK")
                return self.text(lines)
            return self.text(["# Error: invalid action"], note="bad action")
        if path == "/api/param.cgi" and method == "GET":
            return self.text(self.spi_read(cam.spi, [v for k, v in items if k == "req" and v]))
        if path in ("/cgi-bin/com/ptz.cgi", "/cgi-bin/com/ptzconfig.cgi"):
            if not cam.a.ptz:
                return self.text(["# Error: no PTZ unit"], note="no PTZ")
            lines = []
            num = lambda k: float(q[k]) if k in q else None
            with cam.lock:
                if "continuouspantiltmove" in q:
                    p, tl = (q["continuouspantiltmove"].split(",") + ["0"])[:2]
                    z.continuous(p, tl)
                if "continuouszoommove" in q:
                    z.continuous(z=q["continuouszoommove"])
                if any(k in q for k in ("pan", "tilt", "zoom")):
                    z.absolute(num("pan"), num("tilt"), num("zoom"))
                if any(k in q for k in ("rpan", "rtilt", "rzoom")):
                    z.relative(num("rpan"), num("rtilt"), num("rzoom"))
                if "setserverpresetno" in q:
                    z.set_preset(q["setserverpresetno"])
                if "gotoserverpresetno" in q and not z.goto_preset(q["gotoserverpresetno"]):
                    lines.append("# Error: preset %s is not defined" % q["gotoserverpresetno"])
                if "removeserverpresetno" in q and not z.clear_preset(q["removeserverpresetno"]):
                    lines.append("# Error: preset %s is not defined" % q["removeserverpresetno"])
                if q.get("move") == "home":
                    z.absolute(*z.home)
                if q.get("home") == "yes":
                    z.home = list(z.advance())
                if "continuousfocusmove" in q:
                    z.focus = int(q["continuousfocusmove"])
                if "autofocus" in q:
                    z.autofocus = q["autofocus"] == "on"
                if "continuousirismove" in q:
                    z.iris = q["continuousirismove"]
                p = z.advance()
                if q.get("query") == "position":
                    lines += ["pan=%.2f" % p[0], "tilt=%.2f" % p[1], "zoom=%d" % round(p[2])]
            return self.text(lines, note="position %.2f,%.2f,%d" % (p[0], p[1], round(p[2])))
        if path == "/cgi-bin/security.cgi":
            user, pw, confirm = q.get("security_user"), q.get("security_userpass_0"), q.get("confirm")
            if not user or pw is None or pw != confirm:
                return self.text(["<html><body>Error: passwords do not match</body></html>"], note="refused")
            with cam.lock:
                cam.users[user] = pw
            return self.text(["<html><body>OK</body></html>"], note="password of %s changed" % user)
        if path == "/cgi-bin/exportconfig.cgi":
            cam.dc_export = cam.backup()
            return self.text(["<html><body>Export OK: /lang1/linktgz/config_file.bin</body></html>"],
                             note="%d bytes exported" % len(cam.dc_export))
        if path == "/lang1/linktgz/config_file.bin":
            if cam.dc_export is None:
                return self.not_found("nothing exported")
            return 200, "application/octet-stream", cam.dc_export, "%d bytes" % len(cam.dc_export)
        if path == "/cgi-bin/upgradeconfig.cgi" and method == "POST":
            parts = multipart_parts(body, self.headers.get("Content-Type"))
            data = parts.get("filename", (None, b""))[1]
            err = cam.restore(data)
            if err:
                return self.text(["<html><body>Error: %s</body></html>" % err], note=err)
            cam.after = cam.reboot
            restored = ["param.conf", "users.conf", "network.conf", "ptz.conf"]
            return self.text(["restore config files:"] + restored + ["<html><body>Restore OK, rebooting</body></html>"],
                             note="restored, rebooting")
        if path in ("/cgi-bin/admin/factorydefault.cgi", "/cgi-bin/admin/hardfactorydefault.cgi"):
            keep = path.endswith("/factorydefault.cgi")
            cam.after = lambda: (cam.factory(keep_network=keep), cam.reboot())
            return self.text(["<html><body>Restore factory defaults (%s), rebooting</body></html>" %
                              ("keep network" if keep else "full")], note="factory defaults")
        if path == "/cgi-bin/admin/restart.cgi":
            cam.after = cam.reboot
            return self.text(["<html><body>Restarting</body></html>"], note="rebooting")
        if path == "/cgi-bin/admin/beforeupgrade.cgi":
            cam.dc_prepared = True
            return self.text(["<html><body>Ready for upgrade</body></html>"], note="prepared")
        if path == "/cgi-bin/admin/firmwareupgrade.cgi" and method == "POST":
            parts = multipart_parts(body, self.headers.get("Content-Type"))
            fname, data = next(iter(parts.values()), (None, b""))
            if not data:
                return self.text(["<html><body>Error: no firmware file</body></html>"], note="no file")
            cam.receive_firmware(data, q.get("filename") or fname)
            cam.upgrade.update(upgrading=False, percent=100)
            cam.dc_prepared = False
            cam.after = cam.reboot
            return self.text(["<html><body>Upgrade OK (%d bytes), rebooting</body></html>" % len(data)],
                             note="upgrade")
        if path in ("/lang1/server_version.html", "/cgi-bin/server_version.cgi"):
            spans = "".join('<span id="%s">%s</span>\r\n' % kv for kv in cam.dc_versions.items())
            return 200, "text/html", ("<html><body>\r\n%s</body></html>\r\n" % spans).encode(), ""
        if path == "/cgi-bin/readVersion.cgi":
            names = {"CPU": "cpuV", "mcu": "mcuV"}
            kind = q.get("type")
            if kind not in names:
                return self.not_found("no %s module" % kind)
            key = "userland" if kind == "CPU" else "mcu"
            return self.text(["", '%s = "%s"' % (names[kind], cam.dc_versions[key])])
        return self.not_found()

    # ---- ISAPI family
    def route_isapi(self, method, path, query, body):
        cam, x, a = self.cam, self.cam.x, self.cam.a
        p = path.rstrip("/")
        xml = lambda e, note="": (200, "application/xml", xml_bytes(e), note)
        st = lambda code=1, sub="ok", http=200, note="": (http, "application/xml", status_xml(path, code, sub), note)
        bad = lambda: st(5, "badXmlFormat", 400, "bad XML")
        doc = parse_xml(body) if method in ("PUT", "POST") and body else None

        def put_stored(key, root):
            if doc is None or doc.tag != root:
                return bad()
            with cam.lock:
                merge(x[key], doc)
            return st(note="stored")

        def stored(key, root, sub=None, ident=None):
            """GET/PUT of a stored resource, or of one item of a stored list."""
            if ident is None:
                return xml(x[key]) if method == "GET" else put_stored(key, root) if method == "PUT" else st(4, "notSupport", 403)
            item = find_id(x[key], sub, ident)
            if item is None:
                return st(4, "invalidID", 404, "no %s %s" % (sub, ident))
            if method == "GET":
                return xml(item)
            if method == "PUT":
                if doc is None or doc.tag != sub:
                    return bad()
                with cam.lock:
                    merge(item, doc)
                return st(note="stored")
            return st(4, "notSupport", 403)

        if p == "/ISAPI/System/deviceInfo":
            if method == "PUT":
                if doc is None or doc.tag != "DeviceInfo":
                    return bad()
                with cam.lock:
                    merge(x["DeviceInfo"], doc)
                    cam.name = doc.findtext("deviceName") or cam.name
                return st(note="name %s" % cam.name)
            e = copy.deepcopy(x["DeviceInfo"])
            for k, v in (("deviceName", cam.name), ("model", a.model), ("serialNumber", a.serial),
                         ("macAddress", a.mac), ("firmwareVersion", cam.firmware),
                         ("firmwareReleasedDate", "build 240101"), ("encoderVersion", "V1.0"),
                         ("deviceType", "IPDome" if a.ptz else "IPCamera")):
                (e.find(k) if e.find(k) is not None else ET.SubElement(e, k)).text = v
            return xml(e)
        if p == "/ISAPI/System/capabilities":
            return stored("DeviceCap", "DeviceCap")
        if p == "/ISAPI/System/status":
            ru = resource.getrusage(resource.RUSAGE_SELF)
            up = time.time() - cam.boot_time
            return xml(xel("DeviceStatus", {
                "currentDeviceTime": time.strftime("%Y-%m-%dT%H:%M:%S+00:00", time.gmtime(time.time() + cam.time_offset)),
                "deviceUpTime": int(up),
                "CPUList": {"CPU": {"cpuDescription": "stand-in", "cpuUtilization":
                                    min(100, int(100 * (ru.ru_utime + ru.ru_stime) / max(up, 1)))}},
                "MemoryList": {"Memory": {"memoryDescription": "stand-in", "memoryUsage": ru.ru_maxrss // 1024,
                                          "memoryAvailable": 256}}}))
        if p == "/ISAPI/System/time":
            if method == "PUT":
                if doc is None or doc.tag != "Time":
                    return bad()
                with cam.lock:
                    for k in ("timeMode", "timeZone"):
                        if doc.findtext(k):
                            x["TimeCfg"].find(k).text = doc.findtext(k)
                    lt = doc.findtext("localTime")
                    if lt and x["TimeCfg"].findtext("timeMode") == "manual":
                        try:
                            t0 = time.mktime(time.strptime(lt[:19], "%Y-%m-%dT%H:%M:%S")) - time.timezone
                            cam.time_offset = t0 - time.time()
                        except ValueError:
                            return st(6, "badParameters", 400, "bad time")
                return st()
            return xml(xel("Time", {"timeMode": x["TimeCfg"].findtext("timeMode"), "localTime": time.strftime(
                "%Y-%m-%dT%H:%M:%S+00:00", time.gmtime(time.time() + cam.time_offset)),
                "timeZone": x["TimeCfg"].findtext("timeZone")}))
        if p.lower() == "/isapi/system/time/ntpservers":
            return stored("NTPServerList", "NTPServerList")
        if p == "/ISAPI/System/time/ntpServers/test":
            return xml(xel("NTPTestResult", {"errorDescription": self.ntp_test()}))
        if p == "/ISAPI/System/upgradeStatus":
            return xml(xel("upgradeStatus", {"upgrading": cam.upgrade["upgrading"], "percent": cam.upgrade["percent"]}))
        if p == "/ISAPI/System/reboot" and method == "PUT":
            cam.after = cam.reboot
            return st(note="rebooting")
        if p == "/ISAPI/System/factoryReset" and method == "PUT":
            if query not in ("basic", "full"):
                return st(6, "badParameters", 400, "mode %s" % query)
            cam.after = lambda: (cam.factory(keep_network=query == "basic"), cam.reboot())
            return st(note="factory defaults (%s)" % query)
        if p == "/ISAPI/System/configurationData":
            if method == "GET":
                data = cam.backup()
                return 200, "application/octet-stream", data, "%d bytes" % len(data)
            if method == "PUT":
                err = cam.restore(body)
                return st(6, "importErrorData", 400, err) if err else st(7, "rebootRequired", note="restored")
        if p == "/ISAPI/System/updateFirmware" and method == "PUT":
            if len(body) < 16:
                cam.upgrade["upgrading"] = False
                return st(6, "badParameters", 400, "empty image")
            for pc in range(50, 101, 10):  # writing the image to flash
                cam.upgrade["percent"] = pc
                time.sleep(0.3)
            cam.receive_firmware(body, "updateFirmware")
            cam.upgrade["upgrading"] = False
            return st(7, "rebootRequired", note="upgrade written")
        m = re.fullmatch(r"/ISAPI/System/Network/interfaces(?:/(\w+)(/.*)?)?", p)
        if m:
            ident, sub = m.group(1), m.group(2)
            lst = x["NetworkInterfaceList"]
            if ident is None:
                if method == "GET":
                    e = copy.deepcopy(lst)
                    for i in e.findall("NetworkInterface"):
                        i.insert(1, self.isapi_ip())
                    return xml(e)
                return put_stored("NetworkInterfaceList", "NetworkInterfaceList")
            item = find_id(lst, "NetworkInterface", ident)
            if item is None:
                return st(4, "invalidID", 404, "no interface %s" % ident)
            if sub is None:
                if method == "GET":
                    e = copy.deepcopy(item)
                    e.insert(1, self.isapi_ip())
                    return xml(e)
                if doc is None or doc.tag != "NetworkInterface":
                    return bad()
                ipdoc = doc.find("IPAddress")
                if ipdoc is not None:
                    doc.remove(ipdoc)
                with cam.lock:
                    merge(item, doc)
                return self.isapi_put_ip(path, ipdoc) if ipdoc is not None else st()
            if sub == "/ipAddress":
                if method == "GET":
                    return xml(self.isapi_ip())
                if doc is None or doc.tag != "IPAddress":
                    return bad()
                return self.isapi_put_ip(path, doc)
            for s, tag in (("/link", "Link"), ("/discovery", "Discovery"), ("/ieee802.1x", "Ieee802_1x")):
                if sub == s:
                    if method == "GET":
                        return xml(item.find(tag))
                    if doc is None or doc.tag != tag:
                        return bad()
                    with cam.lock:
                        merge(item.find(tag), doc)
                    return st()
            if sub == "/wireless/accessPointList":
                return xml(xel("WirelessAccessPointList"), "wired interface")
            return self.not_found()
        m = re.fullmatch(r"/ISAPI/System/Network/DDNS(?:/(\w+))?", p)
        if m:
            return stored("DDNSList", "DDNSList", "DDNS", m.group(1))
        if p == "/ISAPI/System/Network/SNMP":
            return stored("SNMP", "SNMP")
        if p == "/ISAPI/System/Network/capabilities":
            return stored("NetworkCap", "NetworkCap")
        m = re.fullmatch(r"/ISAPI/Security/adminAccesses(?:/(\w+))?", p)
        if m:
            return stored("AdminAccessProtocolList", "AdminAccessProtocolList", "AdminAccessProtocol", m.group(1))
        if p == "/ISAPI/Security/capabilities":
            return stored("SecurityCap", "SecurityCap")
        m = re.fullmatch(r"/ISAPI/Security/users(?:/(\w+))?", p)
        if m:
            return self.isapi_users(method, path, m.group(1), doc)
        m = re.fullmatch(r"/ISAPI/Streaming/channels(?:/(\w+))?", p)
        if m:
            return stored("StreamingChannelList", "StreamingChannelList", "StreamingChannel", m.group(1))
        m = re.fullmatch(r"/ISAPI/System/Video/inputs/channels(?:/(\d+)(/image(?:/(\w+))?)?)?", p)
        if m:
            ch, img, imgid = m.group(1), m.group(2), m.group(3)
            if img is None:
                return stored("VideoInputChannelList", "VideoInputChannelList", "VideoInputChannel", ch)
            key = "ImageOverlayList/%s" % ch
            if key not in x:
                return st(4, "invalidID", 404, "no video input %s" % ch)
            if imgid == "picture":
                if method != "POST":
                    return st(4, "notSupport", 403)
                size = bmp_size(body)
                if size is None:
                    return st(6, "badParameters", 400, "not a BMP picture")
                with cam.lock:
                    cam.pictures[ch] = body
                    ov = x[key].find("ImageOverlay")
                    ov.find("imageWidth").text, ov.find("imageHeight").text = str(size[0]), str(size[1])
                    ov.find("imageName").text = "picture%s.bmp" % ch
                return st(note="picture %dx%d, %d bytes kept" % (size[0], size[1], len(body)))
            return stored(key, "ImageOverlayList", "ImageOverlay", imgid)
        m = re.fullmatch(r"/ISAPI/Image/channels/(\d+)/imageModes", p)
        if m and "ImageModeList/%s" % m.group(1) in x:
            return stored("ImageModeList/%s" % m.group(1), "ImageModeList")
        if p == "/ISAPI/PTZCtrl/capabilities":
            return stored("PTZCtrlCap", "PTZCtrlCap")
        m = re.fullmatch(r"/ISAPI/PTZCtrl/channels(?:/(\w+)(/.*)?)?", p)
        if m:
            if m.group(2) is None:
                return stored("PTZChannelList", "PTZChannelList", "PTZChannel", m.group(1))
            if not a.ptz or m.group(1) != "1":
                return st(4, "invalidID", 404, "no PTZ channel %s" % m.group(1))
            return self.isapi_ptz(method, m.group(2), doc, st, xml, bad)
        return st(4, "notSupport", 404, "unknown resource")

    def ntp_test(self):
        """Asks the configured NTP server, but only when it is inside the namespaces."""
        srv = self.cam.x["NTPServerList"].find("NTPServer")
        addr = srv.findtext("ipAddress") if srv is not None else None
        if not addr or not is_ip(addr) or ipaddress.IPv4Address(addr) not in ipaddress.IPv4Network("10.77.0.0/24"):
            return "connect server fail"
        try:
            with socket.socket(socket.AF_INET, socket.SOCK_DGRAM) as s:
                s.bind((self.cam.bound_addr, 0))
                s.settimeout(1.0)
                s.sendto(b"\x1b" + 47 * b"\0", (addr, int(srv.findtext("portNo") or 123)))
                s.recvfrom(512)
            return "ok"
        except OSError:
            return "connect server fail"

    def isapi_ip(self):
        n = self.cam.net
        cur = self.cam.cur
        dhcp = n["dhcp"]
        return xel("IPAddress", {"ipVersion": "v4", "addressingType": "dynamic" if dhcp else "static",
                                 "ipAddress": cur("ip") if dhcp else n["ip"], "subnetMask": cur("mask") if dhcp else n["mask"],
                                 "DefaultGateway": {"ipAddress": cur("gw") if dhcp else n["gw"]},
                                 "PrimaryDNS": {"ipAddress": n["dns"]}})

    def isapi_put_ip(self, path, doc):
        cam, n = self.cam, self.cam.net
        kind = doc.findtext("addressingType") or ("dynamic" if n["dhcp"] else "static")
        new = dict(n, dhcp=kind == "dynamic")
        for key, where in (("ip", "ipAddress"), ("mask", "subnetMask"), ("gw", "DefaultGateway/ipAddress"),
                           ("dns", "PrimaryDNS/ipAddress")):
            v = doc.findtext(where)
            if v:
                if not is_ip(v):
                    return 400, "application/xml", status_xml(path, 6, "badIPv4Address"), "bad %s" % v
                new[key] = v
        if not new["dhcp"] and not (new["ip"] and new["mask"]):
            return 400, "application/xml", status_xml(path, 6, "badParameters"), "incomplete"
        with cam.lock:
            changed = new != n
            cam.net = new
        note = "network %s" % ("dhcp" if new["dhcp"] else "%s/%s gw %s" % (new["ip"], new["mask"], new["gw"]))
        return 200, "application/xml", status_xml(path, 7 if changed else 1,
                                                  "rebootRequired" if changed else "ok"), note

    def isapi_users(self, method, path, ident, doc):
        cam = self.cam
        st = lambda code=1, sub="ok", http=200, note="": (http, "application/xml", status_xml(path, code, sub), note)
        names = list(cam.users)

        def user_el(i, u):
            return xel("User", {"id": i + 1, "userName": u, "userLevel": "Administrator" if i == 0 else "Operator"})
        if method == "GET":
            if ident is None:
                return 200, "application/xml", xml_bytes(xel("UserList", {"User": [
                    user_el(i, u) for i, u in enumerate(names)]})), ""
            if not ident.isdigit() or not 1 <= int(ident) <= len(names):
                return st(4, "invalidID", 404, "no user %s" % ident)
            return 200, "application/xml", xml_bytes(user_el(int(ident) - 1, names[int(ident) - 1])), ""
        if method == "DELETE":
            if ident is None or not ident.isdigit() or not 2 <= int(ident) <= len(names):
                return st(4, "invalidOperation", 403, "cannot delete user %s" % ident)
            with cam.lock:
                del cam.users[names[int(ident) - 1]]
            return st(note="user deleted")
        if doc is None:
            return st(5, "badXmlFormat", 400)
        recs = [doc] if doc.tag == "User" else doc.findall("User") if doc.tag == "UserList" else []
        if not recs:
            return st(5, "badXmlFormat", 400)
        with cam.lock:
            for r in recs:
                uid = ident or r.findtext("id")
                name, pw = r.findtext("userName"), r.findtext("password")
                if method == "PUT" and uid and uid.isdigit() and 1 <= int(uid) <= len(names):
                    old = names[int(uid) - 1]
                    if name and name != old:
                        cam.users[name] = cam.users.pop(old)
                        old = name
                    if pw:
                        cam.users[old] = pw
                elif method == "POST" and name and pw:
                    cam.users[name] = pw
                else:
                    return st(4, "invalidID", 404, "no user %s" % uid)
        return st(note="users changed")

    def isapi_ptz(self, method, sub, doc, st, xml, bad):
        cam, z = self.cam, self.cam.ptz
        num = lambda e, k: int(e.findtext(k)) if e is not None and e.findtext(k) not in (None, "") else None
        with cam.lock:
            if sub == "/continuous" and method == "PUT":
                if doc is None or doc.tag != "PTZData":
                    return bad()
                z.continuous(num(doc, "pan"), num(doc, "tilt"), num(doc, "zoom"))
                return st(note="speeds %s" % z.speed)
            if sub == "/absolute" and method == "PUT":
                if doc is None or doc.tag != "PTZData" or doc.find("AbsoluteHigh") is None:
                    return bad()
                h = doc.find("AbsoluteHigh")
                z.absolute(num(h, "azimuth"), num(h, "elevation"), num(h, "absoluteZoom"))
                return st(note="position %s" % z.pos)
            if sub == "/status" and method == "GET":
                pa, ti, zo = z.advance()
                return xml(xel("PTZStatus", {"AbsoluteHigh": {"elevation": round(ti), "azimuth": round(pa),
                                                              "absoluteZoom": round(zo)}}))
            if sub == "/presets" and method == "GET":
                return xml(xel("PTZPresetList", {"PTZPreset": [
                    xel("PTZPreset", {"enabled": True, "id": k, "presetName": v[1]})
                    for k, v in sorted(z.presets.items(), key=lambda kv: int(kv[0]) if kv[0].isdigit() else 0)]}))
            m = re.fullmatch(r"/presets/(\w+)(/goto)?", sub)
            if m:
                pid = m.group(1)
                if m.group(2):
                    return st(note="goto %s" % pid) if method == "PUT" and z.goto_preset(pid) else \
                        st(4, "invalidID", 404, "preset %s not set" % pid)
                if method == "GET":
                    if pid not in z.presets:
                        return st(4, "invalidID", 404, "preset %s not set" % pid)
                    return xml(xel("PTZPreset", {"enabled": True, "id": pid, "presetName": z.presets[pid][1]}))
                if method == "PUT":
                    z.set_preset(pid, doc.findtext("presetName") if doc is not None else None)
                    return st(note="preset %s at %s" % (pid, z.pos))
                if method == "DELETE":
                    return st(note="preset %s cleared" % pid) if z.clear_preset(pid) else \
                        st(4, "invalidID", 404, "preset %s not set" % pid)
            if sub == "/homeposition":
                if method == "PUT":
                    z.home = list(z.advance())
                    return st(note="home %s" % z.home)
                if method == "DELETE":
                    z.home = [0.0, 0.0, float(z.zmin)]
                    return st(note="home reset")
            if sub == "/homeposition/goto" and method == "PUT":
                z.absolute(*z.home)
                return st(note="home")
        return st(4, "notSupport", 404, "unknown PTZ request")


# ---------------------------------------------------------------------------------------- RTSP
class RtspServer(socketserver.ThreadingTCPServer):
    daemon_threads = True
    allow_reuse_address = True


class RtspHandler(socketserver.StreamRequestHandler):
    """RTSP/1.0 for the video player's stand-in control: OPTIONS and DESCRIBE of the stream URIs that
    the camera hands out now (the SPI family's VideoInput.N.<codec>.S.Rtsp.* parameters; ISAPI's
    enabled streaming channels on the RTSP port of its admin accesses). DESCRIBE answers an SDP with
    the codec and, where the camera knows it, the picture size (a=x-dimensions); no media is sent.
    Other URIs: 404; other methods: 501. The connection stays open until the client closes it."""
    cam = None
    REASONS = {200: "OK", 400: "Bad Request", 404: "Not Found", 501: "Not Implemented"}

    @classmethod
    def streams(cls):
        """{(host, port, path): (codec, (width, height) or None)} of the RTSP URIs handed out now."""
        cam, out = cls.cam, {}
        with cam.lock:
            if cam.proto == "isapi":
                port = next((int(e.findtext("portNo")) for e in cam.x["AdminAccessProtocolList"]
                             if e.findtext("protocol") == "RTSP"), 554)
                for ch in cam.x["StreamingChannelList"]:
                    codec, v = ch.findtext("Video/videoCodecType"), ch.find("Video")
                    if ch.findtext("enabled") == "true" and v.findtext("enabled") == "true" and \
                            codec in ("MPEG4", "H.264", "HK.264"):
                        size = (int(v.findtext("videoResolutionWidth")), int(v.findtext("videoResolutionHeight")))
                        out[(cam.cur("ip"), port, "/streaming/channels/%s" % ch.findtext("id"))] = (codec, size)
                return out
            t = cam.spi
            val = lambda name: t.p[name].get() if name in t.p else ""
            for n in range(1, int(val("VideoInput.Capabilities.EntityCount") or 0) + 1):
                for codec in filter(None, val("VideoInput.%d.Capabilities.CodecList" % n).split(",")):
                    for s in range(1, int(val("VideoInput.%d.%s.Capabilities.StreamCount" % (n, codec)) or 0) + 1):
                        pre = "VideoInput.%d.%s.%d.Rtsp." % (n, codec, s)
                        port = int(val(pre + "Port") or 0)
                        path = val(pre + "AbsolutePath") or "VideoInput/%d/%s/%d" % (n, codec, s)
                        out[(val(pre + "IpAddress") or cam.cur("ip"), port if port > 0 else 554,
                             "/" + path.lstrip("/"))] = (codec, None)
        return out

    @classmethod
    def start(cls):
        """One listener for each port that the URIs name on the camera's address (made at each boot)."""
        servers = []
        for port in sorted({p for h, p, _ in cls.streams() if h == cls.cam.bound_addr}):
            try:
                srv = RtspServer((cls.cam.bound_addr, port), cls)
            except OSError as e:
                log("RTSP: cannot listen on %s:%d (%s)" % (cls.cam.bound_addr, port, e))
                continue
            threading.Thread(target=srv.serve_forever, args=(0.2,), daemon=True).start()
            log("RTSP on %s:%d" % (cls.cam.bound_addr, port))
            servers.append(srv)
        return servers

    def handle(self):
        self.cam.conns.add(self.connection)
        try:
            while True:
                line = self.rfile.readline(8192)
                if not line:
                    return
                req = line.decode("latin-1").split()
                if not req:
                    continue
                heads = {}
                for h in iter(lambda: self.rfile.readline(8192).decode("latin-1").strip(), ""):
                    k, _, v = h.partition(":")
                    heads[k.strip().lower()] = v.strip()
                self.rfile.read(int(heads.get("content-length") or 0))
                status, extra, body = self.answer(req)
                head = ["RTSP/1.0 %d %s" % (status, self.REASONS[status]), "CSeq: %s" % heads.get("cseq", "0"),
                        "Server: StandInCamera/1.0"] + extra + ["Content-Length: %d" % len(body)]
                self.wfile.write(("\r\n".join(head) + "\r\n\r\n").encode() + body)
                log("%s RTSP %s -> %d" % (self.client_address[0], " ".join(req[:2]), status))
        except OSError:
            pass
        finally:
            self.cam.conns.discard(self.connection)

    def answer(self, req):
        if len(req) != 3 or not req[2].startswith("RTSP/"):
            return 400, [], b""
        method, uri = req[0], req[1]
        public = ["Public: OPTIONS, DESCRIBE"]
        if method == "OPTIONS" and uri == "*":
            return 200, public, b""
        try:
            u = urlsplit(uri)
            port = u.port or 554
        except ValueError:
            return 400, [], b""
        stream = self.streams().get((u.hostname, port, u.path)) \
            if u.scheme == "rtsp" and port == self.server.server_address[1] else None
        if stream is None:
            return 404, [], b""
        if method == "OPTIONS":
            return 200, public, b""
        if method != "DESCRIBE":
            return 501, public, b""
        codec, size = stream
        rtp = "96 H264/90000" if "264" in codec else "26 JPEG/90000" if codec == "MJPEG" else "96 MP4V-ES/90000"
        sdp = ["v=0", "o=- %d 1 IN IP4 %s" % (self.cam.boot_time, u.hostname), "s=%s" % self.cam.name,
               "c=IN IP4 0.0.0.0", "t=0 0", "m=video 0 RTP/AVP %s" % rtp.split()[0], "a=rtpmap:" + rtp,
               "a=control:trackID=1"] + (["a=x-dimensions:%d,%d" % size] if size else [])
        return 200, ["Content-Base: %s/" % uri, "Content-Type: application/sdp"], \
            ("\r\n".join(sdp) + "\r\n").encode()


# ------------------------------------------------------------------------------ SPI event stream
class Events:
    """/api/events.cgi of the SPI family: one long multipart/x-mixed-replace answer. Each change that the
    camera itself sees (a parameter written, a PTZ request that moves or sets, identify, reboot) goes
    out as one text/xml part, <UnitEvents Id=N Timestamp="..."> with one child element, on every
    open stream; Id runs from 1 in the camera process. Nothing is sent on a timer."""
    PATH = "/api/events.cgi"
    BOUNDARY = "StandInCameraEvents"

    def __init__(self, cam):
        self.cam, self.lock, self.last_id, self.streams = cam, threading.Lock(), 0, []

    def publish(self, tag, **attrs):
        with self.lock:
            self.last_id += 1
            stamp = time.strftime("%Y-%m-%d %H:%M:%S", time.gmtime(time.time() + self.cam.time_offset))
            child = "<%s%s/>" % (tag, "".join(' %s="%s"' % (k, escape(str(v), {'"': "&quot;"}))
                                              for k, v in attrs.items()))
            body = ('<UnitEvents Id=%d Timestamp="%s">\r\n%s\r\n</UnitEvents>\r\n' % (
                self.last_id, stamp, child)).encode()
            part = ("--%s\r\nContent-Type: text/xml\r\nContent-Length: %d\r\n\r\n" % (
                self.BOUNDARY, len(body))).encode() + body
            for q in self.streams:
                q.put(part)
            if self.streams:
                log("event %d %s to %d stream(s)" % (self.last_id, child, len(self.streams)))

    def ptz(self, items, answer):
        """Publishes a PTZ request (not a position query) that the camera answered without an error."""
        req = [(k, v) for k, v in items if k not in ("PTZNumber", "GetPTZPosition")]
        text = answer[2].decode()
        pos = re.search(r"PTZ\.1\.Position=(\S+)", text)
        if req and "#error" not in text:
            self.publish("PTZ", Number=dict(items).get("PTZNumber", "1"), Position=pos.group(1) if pos else "",
                         Request="&".join(k if v is None else "%s=%s" % (k, v) for k, v in req))
        return answer

    def serve(self, h):
        """Runs the stream on the request's connection until the client or a reboot closes it."""
        h.close_connection = True
        h.send_response(200)
        h.send_header("Content-Type", "multipart/x-mixed-replace; boundary=" + self.BOUNDARY)
        h.send_header("Connection", "close")
        h.end_headers()
        h.wfile.flush()
        q, conn = queue.Queue(), h.connection
        with self.lock:
            self.streams.append(q)
        log("%s GET %s -> 200 event stream opened" % (h.client_address[0], self.PATH))
        try:
            while True:
                if select.select([conn], [], [], 0)[0] and not conn.recv(1, socket.MSG_PEEK):
                    break
                try:
                    part = q.get(timeout=0.5)
                except queue.Empty:
                    continue
                h.wfile.write(part)
                h.wfile.flush()
        except OSError:
            pass
        finally:
            with self.lock:
                self.streams.remove(q)
            log("%s event stream closed" % h.client_address[0])


# -------------------------------------------------------------------------------------------- main
def main():
    ap = argparse.ArgumentParser(description="Stand-in camera (not a real device).")
    ap.add_argument("--proto", required=True, choices=("spi", "dc", "mapi", "isapi"))
    ap.add_argument("--addr", required=True, help="address to bind (10.77.0.2 to .5, devices' namespace)")
    ap.add_argument("--port", type=int, default=80)
    ap.add_argument("--name", default="Camera")
    ap.add_argument("--model", default="CAM-1000")
    ap.add_argument("--serial", default="SN000001")
    ap.add_argument("--mac", default=None, help="default: 02:00 + the address")
    ap.add_argument("--firmware", default="1.0.0")
    ap.add_argument("--brand", default="Stand-in")
    ap.add_argument("--product-type", default="IP camera")
    ap.add_argument("--netmask", default="255.255.255.0")
    ap.add_argument("--gateway", default="10.77.0.1")
    ap.add_argument("--dns", default="10.77.0.1")
    ap.add_argument("--dhcp", action="store_true")
    ap.add_argument("--user", default="admin")
    ap.add_argument("--password", default="admin")
    ap.add_argument("--factory-password", default=None, help="password after factory defaults (default: --password)")
    ap.add_argument("--video-inputs", type=int, default=1)
    ap.add_argument("--ptz", action="store_true")
    ap.add_argument("--rtsp-port", type=int, default=554)
    ap.add_argument("--auth", choices=("basic", "digest", "both"), default=None,
                    help="challenge scheme (default: digest for isapi, basic otherwise)")
    ap.add_argument("--reboot-seconds", type=float, default=3.0)
    a = ap.parse_args()
    if a.addr not in ALLOWED_ADDRS:
        sys.exit("camera.py: --addr must be one of the devices' namespace addresses %s" % sorted(ALLOWED_ADDRS))
    a.mac = a.mac or "02:00:%02x:%02x:%02x:%02x" % tuple(int(o) for o in a.addr.split("."))
    a.factory_password = a.factory_password if a.factory_password is not None else a.password
    a.auth = a.auth or ("digest" if a.proto == "isapi" else "basic")
    cam = Camera(a)
    Handler.cam = RtspHandler.cam = cam
    cam.events = Events(cam)
    ThreadingHTTPServer.daemon_threads = True
    ThreadingHTTPServer.allow_reuse_address = True
    log("camera %s (%s, %s) proto %s on %s:%d, user %s" % (a.name, a.model, a.mac, a.proto, a.addr, a.port, a.user))
    while True:
        for attempt in range(50):
            try:
                cam.server = ThreadingHTTPServer((cam.bound_addr, a.port), Handler)
                break
            except OSError as e:
                log("bind %s:%d failed (%s), retrying" % (cam.bound_addr, a.port, e))
                time.sleep(0.2)
        else:
            sys.exit("camera.py: cannot bind %s:%d" % (cam.bound_addr, a.port))
        rtsp = RtspHandler.start()
        log("listening on %s:%d" % (cam.bound_addr, a.port))
        try:
            cam.server.serve_forever(poll_interval=0.2)
        except KeyboardInterrupt:
            return
        cam.server.server_close()
        for srv in rtsp:
            srv.shutdown()
            srv.server_close()
        time.sleep(a.reboot_seconds)
        cam.boot()


if __name__ == "__main__":
    main()
