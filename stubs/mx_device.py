#!/usr/bin/env python3
"""Stand-in MX module for the program's MX detector and driver (010 Mx.cs, Mx*Request.cs, MxChannel.cs;
PDU and frame encoding of 006_MxSocket Pdu.cs/Frame.cs). NOT a real device.

It answers MX request PDUs on UDP (port 8655) from a variable table read from the program's own
modules.txt and variables.txt (the module given by --mid, default: the first module in modules.txt):
  Get      -> Value frames (grp/var 255 = any), Set -> changes the value (checked against the
  variable's type, range and access), SetGet -> both, GetType -> Type frames "<access>.<S|V|B|M>".
Group 1 (identification) is seeded from the command line. Replies carry the module's mid and module
address, the request's reqId and ns, and a valid header checksum (inverted XOR of bytes 0..10); they
go by unicast from --addr:port to the sender. Besides the socket bound to --addr it listens on the
limited and subnet broadcast addresses of the same port (the only way to hear the detector's
broadcast probe on Linux). Run it only in the devices' namespace, e.g.
  stubs/netns.sh dev python3 stubs/mx_device.py --addr 10.77.0.4
"""
import argparse, ipaddress, os, select, socket, sys, time

HERE = os.path.dirname(os.path.abspath(__file__))
FILES = os.path.join(HERE, "..", "010_GARTETRO")
ALLOWED_ADDRS = {"10.77.0.%d" % i for i in range(2, 6)}
REQUEST, REPLY = 1, 2
SET, GET, SETGET, VALUE, TRAP, GETTYPE, TYPE, IDENTIFY = range(1, 9)
ACTIONS = {SET: "Set", GET: "Get", SETGET: "SetGet", VALUE: "Value", TRAP: "Trap", GETTYPE: "GetType",
           TYPE: "Type", IDENTIFY: "Identify"}
ANY = 0xFF


def log(text):
    print(time.strftime("%H:%M:%S ") + text, flush=True)


# ----------------------------------------------------------------------------------- PDU encoding
def decode_pdu(buf):
    """(type, mid, reqId, ns, modAddr, [(grp, var, action, data)]) or None (as Pdu.DecodeFromBuffer)."""
    if len(buf) < 12:
        return None
    c = 0
    for b in buf[:12]:
        c ^= b
    if c != 0xFF or buf[0] >> 4 != 1 or not 0 < buf[0] & 0x0F < 4:
        return None
    mid, n = buf[1] << 8 | buf[2], buf[3]
    reqid = int.from_bytes(buf[4:8], "big")
    ns, modaddr = buf[8], buf[9] << 8 | buf[10]
    frames, i = [], 12
    for _ in range(n):
        if len(buf) < i + 4 or not 0 < buf[i + 2] < 9:
            return None
        length = buf[i + 3]
        end = i + 4 + length + ((4 - (length & 3)) & 3)
        if len(buf) < end:
            return None
        frames.append((buf[i], buf[i + 1], buf[i + 2], bytes(buf[i + 4:i + 4 + length])))
        i = end
    return buf[0] & 0x0F, mid, reqid, ns, modaddr, frames


def encode_pdu(ptype, mid, reqid, ns, modaddr, frames):
    head = bytearray([0x10 | ptype, mid >> 8 & 0xFF, mid & 0xFF, min(len(frames), 255)])
    head += (reqid & 0xFFFFFFFF).to_bytes(4, "big") + bytes([ns & 0xFF, modaddr >> 8 & 0xFF, modaddr & 0xFF])
    c = 0
    for b in head:
        c ^= b
    head.append(~c & 0xFF)
    for grp, var, action, data in frames[:255]:
        data = data[:255]
        head += bytes([grp, var, action, len(data)]) + data + bytes((4 - (len(data) & 3)) & 3)
    return bytes(head)


# ---------------------------------------------------------------------------------- variable table
def fields(path):
    rows = []
    with open(path, encoding="utf-8", errors="replace") as f:
        for line in f:
            line = line.strip()
            if line:
                rows.append([x.strip() for x in line.split(";")])
    return rows


class Var:
    """One line of variables.txt (the fields in the order MxVariable.Parse reads them)."""
    NAMES = ("mid grp grpText var varText description access type valueType unit floatDecimals floatMin floatMax "
             "floatDefault intRadix intMin intMax intDefault enumList enumDefault stringType strMin strMax strDefault "
             "enumStringList enumStringDefault maskAlarmGrp maskAlarmVar maskDefault boolList boolDefault").split()

    def __init__(self, row):
        self.f = dict(zip(self.NAMES, row))
        f = self.f
        self.grp, self.var = int(f["grp"]), int(f["var"])
        self.bools = [x.strip() for x in f["boolList"].split(",")]
        if len(self.bools) != 2:
            self.bools = ["False", "True"]
        self.value = self.default()

    def default(self):
        f, t, vt = self.f, self.f["type"], self.f["valueType"]
        if t == "String":
            if f["stringType"] == "Enum":
                items = f["enumStringList"].split(",")
                return items[int(f["enumStringDefault"])].strip()
            return "" if f["strDefault"] == "-" else f["strDefault"]
        if t == "Value":
            if vt == "Int":
                return f["intDefault"]
            if vt == "Float":
                return "%.*f" % (int(f["floatDecimals"]), float(f["floatDefault"]))
            return f["enumList"].split(",")[int(f["enumDefault"])].strip()
        if t == "Bool":
            return self.bools[1] if f["boolDefault"].lower() == "true" else self.bools[0]
        return f["maskDefault"]

    def readable(self):
        return self.f["access"] in ("R", "RW")

    def writable(self):
        return self.f["access"] in ("W", "RW")

    def type_text(self):
        return "%s.%s" % (self.f["access"], {"String": "S", "Value": "V", "Bool": "B", "Mask": "M"}[self.f["type"]])

    def check(self, text):
        """The stored form of text, or None when the variable's definition refuses it."""
        f, t, vt = self.f, self.f["type"], self.f["valueType"]
        try:
            if t == "String" and f["stringType"] == "Enum":
                return text if text in [x.strip() for x in f["enumStringList"].split(",")] else None
            if t == "String":
                return text if int(f["strMin"]) <= len(text) <= int(f["strMax"]) else None
            if t == "Value" and vt == "Int":
                v = int(text.strip())
                return str(v) if int(f["intMin"]) <= v <= int(f["intMax"]) else None
            if t == "Value" and vt == "Float":
                v = float(text.strip())
                ok = float(f["floatMin"]) <= v <= float(f["floatMax"])
                return "%.*f" % (int(f["floatDecimals"]), v) if ok else None
            if t == "Value":
                items = [x.strip() for x in f["enumList"].split(",")]
                return text if text in items else items[int(text)] if text.isdigit() and int(text) < len(items) else None
            if t == "Bool":
                low = text.strip().lower()
                if low in (self.bools[0].lower(), "false", "0"):
                    return self.bools[0]
                if low in (self.bools[1].lower(), "true", "1"):
                    return self.bools[1]
                return None
            return text
        except ValueError:
            return None


# ------------------------------------------------------------------------------------------ device
class Device:
    def __init__(self, a):
        self.a = a
        modules = fields(os.path.join(a.files, "modules.txt"))
        if not modules:
            sys.exit("mx_device.py: no module in modules.txt")
        self.mid = a.mid if a.mid is not None else int(modules[0][0])
        if self.mid not in [int(m[0]) for m in modules if m[0].isdigit()]:
            sys.exit("mx_device.py: module %d is not in modules.txt" % self.mid)
        self.vars = {}
        for row in fields(os.path.join(a.files, "variables.txt")):
            if len(row) >= 31 and row[0].isdigit() and int(row[0]) == self.mid:
                v = Var(row)
                self.vars[(v.grp, v.var)] = v
        self.modaddr = a.mod_addr
        seed = {1: a.article_code, 2: str(self.mid), 3: a.product_name, 4: a.product_description, 5: a.serial,
                6: a.version, 7: a.label1, 8: a.label2, 9: a.software_article_code, 10: str(self.modaddr),
                11: a.parent_mod_addr}
        for var, value in seed.items():
            if value is not None and (1, var) in self.vars:
                self.vars[(1, var)].value = value
        for item in a.set or []:
            key, _, value = item.partition("=")
            g, _, v = key.partition(".")
            self.vars[(int(g), int(v))].value = value

    def matching(self, grp, var):
        return [v for (g, n), v in sorted(self.vars.items()) if grp in (ANY, g) and var in (ANY, n)]

    def handle(self, pdu):
        """Reply frames for a request PDU (None: not for this module) and a note for the log."""
        ptype, mid, reqid, ns, modaddr, frames = pdu
        if ptype != REQUEST or mid not in (0xFFFF, self.mid) or modaddr not in (0xFFFF, self.modaddr):
            return None, "not for this module"
        out, notes = [], []
        for grp, var, action, data in frames:
            targets = self.matching(grp, var)
            if action in (SET, SETGET):
                text = data.replace(b"\0", b"").decode("latin-1")
                for v in targets:
                    stored = v.check(text) if v.writable() else None
                    if stored is None:
                        notes.append("refused %d.%d=%r" % (v.grp, v.var, text))
                    else:
                        v.value = stored
                        notes.append("%d.%d:=%s" % (v.grp, v.var, stored))
                if not targets:
                    notes.append("no %d.%d" % (grp, var))
            if action in (GET, SETGET):
                vs = [v for v in targets if v.readable()]
                out += [(v.grp, v.var, VALUE, v.value.encode("latin-1", "replace")) for v in vs]
                if not vs:
                    notes.append("no readable %d.%d" % (grp, var))
            elif action == GETTYPE:
                out += [(v.grp, v.var, TYPE, v.type_text().encode()) for v in targets]
            elif action not in (SET, SETGET):
                notes.append("%s %d.%d ignored" % (ACTIONS.get(action, action), grp, var))
        notes.insert(0, "%d frame(s)" % len(out))
        return out, ", ".join(notes)


def main():
    ap = argparse.ArgumentParser(description="Stand-in MX module (not a real device).")
    ap.add_argument("--addr", required=True, help="address to bind (10.77.0.2 to .5, devices' namespace)")
    ap.add_argument("--port", type=int, default=8655)
    ap.add_argument("--netmask", default="255.255.255.0")
    ap.add_argument("--files", default=FILES, help="folder of modules.txt and variables.txt")
    ap.add_argument("--mid", type=int, default=None, help="module id (default: first module in modules.txt)")
    ap.add_argument("--mod-addr", type=int, default=0, help="module address (0: the module itself)")
    ap.add_argument("--article-code")
    ap.add_argument("--product-name")
    ap.add_argument("--product-description")
    ap.add_argument("--serial")
    ap.add_argument("--version")
    ap.add_argument("--label1")
    ap.add_argument("--label2")
    ap.add_argument("--software-article-code")
    ap.add_argument("--parent-mod-addr")
    ap.add_argument("--set", action="append", metavar="GRP.VAR=TEXT", help="initial value of any variable")
    a = ap.parse_args()
    if a.addr not in ALLOWED_ADDRS:
        sys.exit("mx_device.py: --addr must be one of %s" % sorted(ALLOWED_ADDRS))
    dev = Device(a)
    bcast = str(ipaddress.IPv4Network("%s/%s" % (a.addr, a.netmask), strict=False).broadcast_address)
    socks = []
    for addr in (a.addr, "255.255.255.255", bcast):
        s = socket.socket(socket.AF_INET, socket.SOCK_DGRAM)
        s.setsockopt(socket.SOL_SOCKET, socket.SO_REUSEADDR, 1)
        s.bind((addr, a.port))
        socks.append(s)
    uni = socks[0]
    uni.setsockopt(socket.SOL_SOCKET, socket.SO_BROADCAST, 1)
    log("MX module mid %d, module address %d, %d variables, on %s:%d (and broadcasts to %s)" % (
        dev.mid, dev.modaddr, len(dev.vars), a.addr, a.port, bcast))
    while True:
        for s in select.select(socks, [], [])[0]:
            data, peer = s.recvfrom(65535)
            pdu = decode_pdu(data)
            if pdu is None:
                log("%s:%d: %d bytes, not a valid PDU" % (peer[0], peer[1], len(data)))
                continue
            frames, note = dev.handle(pdu)
            what = " ".join("%s %d.%d" % (ACTIONS.get(f[2], f[2]), f[0], f[1]) for f in pdu[5])
            if frames is None:
                log("%s:%d: reqId %d [%s]: %s" % (peer[0], peer[1], pdu[2], what, note))
                continue
            uni.sendto(encode_pdu(REPLY, dev.mid, pdu[2], pdu[3], dev.modaddr, frames), peer)
            log("%s:%d: reqId %d [%s] -> reply %s" % (peer[0], peer[1], pdu[2], what, note))


if __name__ == "__main__":
    main()
