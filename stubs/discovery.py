#!/usr/bin/env python3
"""Stand-in discovery responder of one stand-in camera, for the program's detectors. NOT a real device.

It answers, with the camera's own name, model, serial, MAC and address (from its arguments):
  SADP      <Probe> on UDP 37020 (multicast 239.255.255.250) -> <ProbeMatch> with the probe's Uuid and
            Types, by unicast to the prober (010 Sadp.cs)
  SSDP      M-SEARCH on UDP 1900 (multicast 239.255.255.250) -> "HTTP/1.1 200 OK" with a "Location: "
            header; the device description XML (<root><device>...) is served over HTTP on --desc-port
            (010 MyUPnP.cs, UPnP.cs)
  DcLegacy  "00,????" query on UDP 6666 (broadcast) -> "01,model,project,name,ip,port,mask,gateway,dns,
            mac,eth0,dhcp|static" to the sender's port 6667, in the encoding of DcLegacyMessage.cs
            (10 header bytes, text XOR 0xFF, 0xFF, Base64)
It joins the multicast group on the interface of --addr and hears broadcasts on the limited and
subnet broadcast addresses; every answer goes out from --addr. Run it beside camera.py in the
devices' namespace, e.g.
  stubs/netns.sh dev python3 stubs/discovery.py --addr 10.77.0.2 --name Cam1 --model CAM-1000
"""
import argparse, base64, hashlib, ipaddress, random, re, select, socket, sys, threading, time
import xml.etree.ElementTree as ET
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

ALLOWED_ADDRS = {"10.77.0.%d" % i for i in range(2, 6)}
GROUP = "239.255.255.250"
SADP_PORT, SSDP_PORT, DCL_PORT, DCL_REPLY_PORT = 37020, 1900, 6666, 6667
DCL_HEADER = bytes([0xbb, 0x86, 0x91, 0x9e, 0xbc, 0x90, 0x93, 0x90, 0x8d, 0xd3])  # as in DcLegacyMessage.cs


def log(text):
    print(time.strftime("%H:%M:%S ") + text, flush=True)


def udp(addr, port, group=None, iface=None):
    s = socket.socket(socket.AF_INET, socket.SOCK_DGRAM)
    s.setsockopt(socket.SOL_SOCKET, socket.SO_REUSEADDR, 1)
    s.bind((addr, port))
    if group:
        s.setsockopt(socket.IPPROTO_IP, socket.IP_ADD_MEMBERSHIP, socket.inet_aton(group) + socket.inet_aton(iface))
    return s


def dcl_encode(text):
    return base64.b64encode(DCL_HEADER + bytes(b ^ 0xFF for b in text.encode()) + b"\xff")


def dcl_decode(data):
    try:
        raw = base64.b64decode(data.split(b"\0")[0], validate=False)
    except ValueError:
        return None
    if raw[:len(DCL_HEADER)] != DCL_HEADER:
        return None
    return bytes(b ^ 0xFF for b in raw[len(DCL_HEADER):-1]).decode("latin-1")


class Responder:
    def __init__(self, a):
        self.a = a
        self.uuid = "uuid:%s" % hashlib.md5(("standin" + a.mac).encode()).hexdigest()
        self.uuid = "uuid:%s-%s-%s-%s-%s" % tuple(self.uuid[5:][i:j] for i, j in ((0, 8), (8, 12), (12, 16),
                                                                                     (16, 20), (20, 32)))

    def sadp(self, data):
        try:
            root = ET.fromstring(data)
        except ET.ParseError:
            return None, "not XML"
        if root.tag != "Probe" or root.findtext("Types") != "inquiry":
            return None, "not an inquiry <%s>" % root.tag
        a = self.a
        m = ET.Element("ProbeMatch")
        for k, v in (("Uuid", root.findtext("Uuid")), ("Types", "inquiry"), ("DeviceType", "IPCamera"),
                     ("DeviceDescription", a.model), ("DeviceSN", a.serial), ("CommandPort", 8000),
                     ("HttpPort", a.http_port), ("MAC", a.mac.replace(":", "-")), ("IPv4Address", a.addr),
                     ("IPv4SubnetMask", a.netmask), ("IPv4Gateway", a.gateway), ("DHCP", str(a.dhcp).lower()),
                     ("SoftwareVersion", a.firmware), ("OEMCode", "false"), ("OEMInfo", a.brand),
                     ("DeviceName", a.name)):
            ET.SubElement(m, k).text = str(v)
        return b'<?xml version="1.0" encoding="UTF-8"?>' + ET.tostring(m), "ProbeMatch uuid %s" % root.findtext("Uuid")

    def ssdp(self, data):
        text = data.decode("latin-1")
        if not text.startswith("M-SEARCH * HTTP/1.1"):
            return None, "not an M-SEARCH"
        head = dict((k.strip().upper(), v.strip()) for k, _, v in
                    (l.partition(":") for l in text.split("\r\n")[1:] if ":" in l))
        st = head.get("ST", "")
        if head.get("MAN", "").strip('"') != "ssdp:discover" or st not in ("ssdp:all", "upnp:rootdevice", self.uuid):
            return None, "M-SEARCH for %s" % st
        a = self.a
        reply = ("HTTP/1.1 200 OK\r\nCACHE-CONTROL: max-age=1800\r\nEXT:\r\n"
                 "Location: http://%s:%d/description.xml\r\nSERVER: Linux/5.0 UPnP/1.0 StandIn/1.0\r\n"
                 "ST: upnp:rootdevice\r\nUSN: %s::upnp:rootdevice\r\n\r\n" % (a.addr, a.desc_port, self.uuid))
        return reply.encode(), "reply for %s (MX %s)" % (st, head.get("MX"))

    def description(self):
        a = self.a
        return ('<?xml version="1.0"?>\r\n<root xmlns="urn:schemas-upnp-org:device-1-0">'
                "<specVersion><major>1</major><minor>0</minor></specVersion><device>"
                "<deviceType>urn:schemas-upnp-org:device:Basic:1</deviceType><friendlyName>%s</friendlyName>"
                "<manufacturer>%s</manufacturer><modelDescription>%s</modelDescription><modelName>%s</modelName>"
                "<modelNumber>%s</modelNumber><serialNumber>%s</serialNumber><UDN>%s</UDN>"
                "<presentationURL>http://%s:%d/</presentationURL></device></root>\r\n" % (
                    esc(a.name), esc(a.brand), esc(a.description), esc(a.model), esc(a.model), esc(a.serial),
                    self.uuid, a.addr, a.http_port)).encode()

    def dclegacy(self, data):
        text = dcl_decode(data)
        if text is None:
            return None, "not a DcLegacy message"
        code = re.split(r"[,;]", text)[0]
        if code not in ("00", "02"):
            return None, "message %r not answered" % text[:20]
        a = self.a
        reply = ",".join(["01", a.model, a.project, a.name, a.addr, str(a.http_port), a.netmask, a.gateway, a.dns,
                          a.mac, "eth0", "dhcp" if a.dhcp else "static"])
        return dcl_encode(reply), "query %s -> %s" % (code, reply)


def esc(text):
    return text.replace("&", "&amp;").replace("<", "&lt;").replace(">", "&gt;")


def main():
    ap = argparse.ArgumentParser(description="Stand-in discovery responder (not a real device).")
    ap.add_argument("--addr", required=True, help="the camera's address (10.77.0.2 to .5, devices' namespace)")
    ap.add_argument("--name", default="Camera")
    ap.add_argument("--model", default="CAM-1000")
    ap.add_argument("--serial", default="SN000001")
    ap.add_argument("--mac", default=None, help="default: 02:00 + the address (as camera.py)")
    ap.add_argument("--firmware", default="1.0.0")
    ap.add_argument("--brand", default="Stand-in")
    ap.add_argument("--description", default="IP camera")
    ap.add_argument("--project", default="std", help="DcLegacy project field")
    ap.add_argument("--http-port", type=int, default=80, help="the camera's HTTP port")
    ap.add_argument("--desc-port", type=int, default=49152, help="HTTP port of the UPnP description")
    ap.add_argument("--netmask", default="255.255.255.0")
    ap.add_argument("--gateway", default="10.77.0.1")
    ap.add_argument("--dns", default="10.77.0.1")
    ap.add_argument("--dhcp", action="store_true")
    ap.add_argument("--protocols", default="sadp,ssdp,dclegacy")
    a = ap.parse_args()
    if a.addr not in ALLOWED_ADDRS:
        sys.exit("discovery.py: --addr must be one of %s" % sorted(ALLOWED_ADDRS))
    a.mac = a.mac or "02:00:%02x:%02x:%02x:%02x" % tuple(int(o) for o in a.addr.split("."))
    protos = set(a.protocols.split(","))
    r = Responder(a)
    bcast = str(ipaddress.IPv4Network("%s/%s" % (a.addr, a.netmask), strict=False).broadcast_address)
    handlers = {}   # listening socket -> (protocol, answering socket, handler, reply port or None)
    if "sadp" in protos:
        tx = udp(a.addr, SADP_PORT)
        for s in (tx, udp(GROUP, SADP_PORT, GROUP, a.addr)):
            handlers[s] = ("SADP", tx, r.sadp, None)
    if "ssdp" in protos:
        tx = udp(a.addr, SSDP_PORT)
        for s in (tx, udp(GROUP, SSDP_PORT, GROUP, a.addr)):
            handlers[s] = ("SSDP", tx, r.ssdp, None)

        class Desc(BaseHTTPRequestHandler):
            def do_GET(self):
                ok = self.path.split("?")[0] in ("/description.xml", "/")
                body = r.description() if ok else b"404 Not Found\r\n"
                self.send_response(200 if ok else 404)
                self.send_header("Content-Type", "text/xml" if ok else "text/plain")
                self.send_header("Content-Length", str(len(body)))
                self.end_headers()
                self.wfile.write(body)
                log("HTTP %s GET %s -> %d" % (self.client_address[0], self.path, 200 if ok else 404))

            def log_message(self, *args):
                pass
        httpd = ThreadingHTTPServer((a.addr, a.desc_port), Desc)
        threading.Thread(target=httpd.serve_forever, daemon=True).start()
    if "dclegacy" in protos:
        tx = udp(a.addr, DCL_PORT)
        tx.setsockopt(socket.SOL_SOCKET, socket.SO_BROADCAST, 1)
        for s in (tx, udp("255.255.255.255", DCL_PORT), udp(bcast, DCL_PORT)):
            handlers[s] = ("DcLegacy", tx, r.dclegacy, DCL_REPLY_PORT)
    log("discovery for %s (%s, %s) at %s: %s" % (a.name, a.model, a.mac, a.addr, ", ".join(sorted(protos))))
    while True:
        for s in select.select(list(handlers), [], [])[0]:
            data, peer = s.recvfrom(65535)
            proto, tx, handle, reply_port = handlers[s]
            answer, note = handle(data)
            dest = (peer[0], reply_port or peer[1])
            if answer is not None:
                if proto == "SSDP":
                    time.sleep(random.uniform(0.05, 0.3))  # a device spreads its answers within MX
                tx.sendto(answer, dest)
                note += " -> %s:%d" % dest
            log("%s %s:%d: %s" % (proto, peer[0], peer[1], note))


if __name__ == "__main__":
    main()
