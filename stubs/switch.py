#!/usr/bin/env python3
"""Stand-in network switch for the program's XSNet driver (010 XSNetDriver*.cs: Telnet CLI). NOT a real
device.

A Telnet server (TCP 23) with a line CLI: "login:" / "Password:" with its user and password, then the
prompts name>, name# (enable), name(config)# (configure terminal), name(config-if)# (interface X).
It keeps a running configuration (hostname, base lines, interface sections) and a startup
configuration in memory. Configuration commands change the running configuration (a line replaces
the line of the same setting; "no X" removes a setting or records "no X" for an on/off setting);
"write memory" saves it; "reload" answers "please wait", drops the sessions, stops listening for
--reboot-seconds and comes back with the saved configuration. The show commands (version, brand,
mac, ip interface brief, running-config paged with --More--, startup-config, route-table, users,
memory-usage, system-time, privilege) are computed from that state. Changing the address of
interface vlan1.1 moves the listener to the new address when it is one of the namespace's addresses.
Telnet options: it offers WILL ECHO, WILL SUPPRESS-GO-AHEAD and DO NAWS, accepts NAWS and refuses
the rest. Run it only in the devices' namespace, e.g.
  stubs/netns.sh dev python3 stubs/switch.py --addr 10.77.0.5 --hostname SW1 --password secret
"""
import argparse, copy, ipaddress, resource, select, socket, sys, threading, time

ALLOWED_ADDRS = {"10.77.0.%d" % i for i in range(2, 6)}
IAC, DONT, DO, WONT, WILL, SB, SE = 255, 254, 253, 252, 251, 250, 240
ECHO, SGA, NAWS = 1, 3, 31
# settings whose value follows these words (longest prefix wins); other lines are on/off settings
KEYED = ["hostname", "ip default-gateway", "ip address", "ntp server", "ntp polling-interval",
         "snmp-server community get", "snmp-server community set", "snmp-server contact", "snmp-server description",
         "snmp-server location", "snmp-server trap-community *", "snmp-server trap-ipaddress *", "snmp-server v3-user",
         "snmp-server mac-notification interval", "snmp-server mac-notification history-size", "dhcp-server range",
         "dhcp-server subnet-mask", "dhcp-server lease-time", "remote-log server", "mtu", "flowcontrol", "vlan mode",
         "clock timezone", "spanning-tree force-version", "spanning-tree link-type",
         "spanning-tree portfast bpdu-filter", "spanning-tree portfast bpdu-guard", "poe fixed-power-limit",
         "poe power-priority", "poe system-power-budget", "poe schedule-time", "bridge-group", "switchport mode"]
CONFIG_WORDS = {"hostname", "ip", "ntp", "snmp-server", "dhcp-server", "remote-log", "lldp", "vlan", "clock", "line",
                "poe", "bridge", "mtu", "flowcontrol", "switchport", "bridge-group", "spanning-tree", "shutdown"}


def log(text):
    print(time.strftime("%H:%M:%S ") + text, flush=True)


def setting_key(words):
    """(words naming the setting of a configuration line without its "no", whether it carries a value)."""
    best = None
    for k in KEYED:
        kw = k.split()
        if len(words) >= len(kw) and all(a == b or a == "*" for a, b in zip(kw, words)) and \
                (best is None or len(kw) > len(best)):
            best = kw
    return (tuple(words[:len(best)]), True) if best else (tuple(words), False)


class Config:
    def __init__(self, hostname, base, interfaces):
        self.hostname, self.base, self.interfaces = hostname, base, interfaces

    def apply(self, section, line):
        """Applies one configuration line to the base (section None) or an interface section."""
        words = line.split()
        neg = words[0] == "no"
        body = words[1:] if neg else words
        if body[0] == "hostname":
            if not neg and len(body) == 2:
                self.hostname = body[1]
                return None
            return "% Incomplete command."
        lines = self.base if section is None else self.interfaces.setdefault(section, [])
        key, keyed = setting_key(body)
        if keyed and not neg and len(body) == len(key):
            return "% Incomplete command."
        pos = None
        for i in range(len(lines) - 1, -1, -1):
            w = lines[i].split()
            if setting_key(w[1:] if w[0] == "no" else w)[0] == key:
                del lines[i]
                pos = i
        if neg and keyed:
            return None
        new = " ".join(["no"] + body if neg else body)
        lines.insert(len(lines) if pos is None else pos, new)
        return None

    def text(self):
        out = ["!", "hostname " + self.hostname, "!"] + self.base + ["!"]
        for name, lines in self.interfaces.items():
            out += ["interface " + name] + [" " + l for l in lines] + ["!"]
        return out + ["end"]

    def mgmt(self):
        for l in self.interfaces.get("vlan1.1", []):
            if l.startswith("ip address "):
                return l.split()[2]
        return None


class Switch:
    def __init__(self, a):
        self.a = a
        self.lock = threading.RLock()
        self.boot_time = time.time()
        self.bound_addr = a.addr
        self.move_to = None
        self.sessions = []
        prefix = ipaddress.IPv4Network("0.0.0.0/%s" % a.netmask).prefixlen
        base = ["ip default-gateway " + a.gateway, "ntp server " + a.gateway, "ntp polling-interval 60",
                "ntp enable", "snmp-server enable", "snmp-server community get public",
                "snmp-server community set private", "snmp-server contact admin", "snmp-server location lab",
                "snmp-server description stand-in switch", "lldp enable"]
        interfaces = {"vlan1.1": ["ip address %s/%d" % (a.addr, prefix)]}
        for n in range(1, a.ports + 1):
            interfaces["ge%d" % n] = ["mtu 1518", "flowcontrol off", "spanning-tree link-type point-to-point",
                                      "poe enable", "poe power-priority low"]
        self.startup = Config(a.hostname, base, interfaces)
        self.running = copy.deepcopy(self.startup)
        self.users = {a.user: a.password}

    def mac(self, n=0):
        b = bytes.fromhex(self.a.mac.replace(":", ""))
        v = (int.from_bytes(b, "big") + n).to_bytes(6, "big")
        return ":".join("%02x" % x for x in v)

    def reload(self):
        log("reload: dropping sessions, down for %ss" % self.a.reboot_seconds)
        with self.lock:
            for s in list(self.sessions):
                s.close()
            self.running = copy.deepcopy(self.startup)
            self.move_to = ("reload", self.running.mgmt())


class Session:
    def __init__(self, sw, conn, peer):
        self.sw, self.conn, self.peer = sw, conn, peer
        self.buf, self.pending_cr, self.closed = b"", False, False
        self.echo, self.width, self.height = True, 80, 24
        self.mode, self.intf = "exec", None

    # ---- telnet byte layer
    def send(self, data):
        if isinstance(data, str):
            data = data.encode("latin-1", "replace")
        try:
            self.conn.sendall(data.replace(b"\xff", b"\xff\xff") if data[:1] != bytes([IAC]) else data)
        except OSError:
            self.close()

    def close(self):
        if not self.closed:
            self.closed = True
            try:
                self.conn.shutdown(socket.SHUT_RDWR)
            except OSError:
                pass

    def raw(self):
        while not self.buf:
            if self.closed:
                raise EOFError
            try:
                data = self.conn.recv(1024)
            except OSError:
                data = b""
            if not data:
                raise EOFError
            self.buf = data
        b, self.buf = self.buf[0], self.buf[1:]
        return b

    def getc(self):
        """Next data byte; Telnet commands are answered on the way."""
        while True:
            b = self.raw()
            if b != IAC:
                return b
            cmd = self.raw()
            if cmd == IAC:
                return IAC
            if cmd in (WILL, WONT, DO, DONT):
                opt = self.raw()
                if cmd == DO and opt not in (ECHO, SGA):
                    self.send(bytes([IAC, WONT, opt]))
                elif cmd == DONT and opt == ECHO:
                    self.echo = False
                elif cmd == WILL and opt != NAWS:
                    self.send(bytes([IAC, DONT, opt]))
            elif cmd == SB:
                sub = bytearray()
                while True:
                    x = self.raw()
                    if x == IAC and self.raw() == SE:
                        break
                    sub.append(x)
                if sub[:1] == bytes([NAWS]) and len(sub) >= 5:
                    self.width, self.height = sub[1] << 8 | sub[2], sub[3] << 8 | sub[4]

    def readline(self, echo=True):
        line = ""
        while True:
            b = self.getc()
            if self.pending_cr and b in (0, 10):
                self.pending_cr = False
                continue
            self.pending_cr = False
            if b in (13, 10):
                self.pending_cr = b == 13
                if echo and self.echo:
                    self.send("\r\n")
                return line
            if b in (8, 127):
                if line:
                    line = line[:-1]
                    if echo and self.echo:
                        self.send("\b \b")
            elif 32 <= b < 127:
                line += chr(b)
                if echo and self.echo:
                    self.send(chr(b))

    # ---- CLI
    def prompt(self):
        name = self.sw.running.hostname
        return name + {"exec": ">", "priv": "#", "config": "(config)#", "config-if": "(config-if)#"}[self.mode]

    def run(self):
        sw = self.sw
        self.send(bytes([IAC, WILL, ECHO, IAC, WILL, SGA, IAC, DO, NAWS]))
        self.send("\r\n%s %s switch\r\n\r\n" % (sw.a.brand, sw.a.model))
        for attempt in range(3):
            self.send("login: ")
            user = self.readline()
            self.send("Password: ")
            pw = self.readline(echo=False)
            self.send("\r\n")
            if sw.users.get(user) == pw:
                log("%s: login %s" % (self.peer, user))
                self.user = user
                break
            log("%s: login refused for %r" % (self.peer, user))
            self.send("Login incorrect\r\n\r\n")
        else:
            return
        self.send("\r\n" + self.prompt())
        while not self.closed:
            line = self.readline().strip()
            if line:
                log("%s: [%s] %s" % (self.peer, self.mode, line))
                out = self.command(line)
                if self.closed:
                    return
                if out:
                    if not self.page(out):
                        return
            self.send(self.prompt())

    def page(self, lines):
        per = max(5, self.sw.a.page_lines)
        for i, l in enumerate(lines):
            if i and i % per == 0 and len(lines) > per:
                self.send("--More--")
                key = self.getc()
                if key in (ord("q"), ord("Q")):
                    self.send("\r\n")
                    return True
            self.send(l + "\r\n")
        return True

    def command(self, line):
        sw, words = self.sw, line.split()
        m = self.mode
        if words[0] == "show" and m in ("exec", "priv"):
            return self.show(words[1:])
        if m == "exec":
            if line == "enable":
                self.mode = "priv"
                return None
            if words[0] in ("exit", "logout", "quit"):
                self.close()
                return None
        elif m == "priv":
            if line == "disable":
                self.mode = "exec"
                return None
            if line in ("configure terminal", "config terminal", "conf t"):
                self.mode = "config"
                return None
            if line in ("write memory", "write", "copy running-config startup-config"):
                with sw.lock:
                    sw.startup = copy.deepcopy(sw.running)
                return ["Building configuration...", "[OK]"]
            if line == "reload":
                self.send("System will reboot, please wait...\r\n")
                threading.Timer(0.3, sw.reload).start()
                return None
            if words[0] in ("exit", "logout", "quit"):
                self.close()
                return None
        else:
            if line == "end":
                self.mode, self.intf = "priv", None
                return None
            if line == "exit":
                self.mode, self.intf = ("config", None) if m == "config-if" else ("priv", None)
                return None
            if words[0] == "interface" and len(words) == 2:
                self.mode, self.intf = "config-if", words[1]
                with sw.lock:
                    sw.running.interfaces.setdefault(words[1], [])
                return None
            body = words[1:] if words[0] == "no" else words
            if body and body[0] in CONFIG_WORDS:
                with sw.lock:
                    before = sw.running.mgmt()
                    err = sw.running.apply(self.intf if m == "config-if" else None, line)
                    after = sw.running.mgmt()
                if after != before and after:
                    sw.move_to = ("address", after)
                return [err] if err else None
        return ["% Invalid input detected at '^' marker."]

    def show(self, what):
        sw, a, cfg = self.sw, self.sw.a, self.sw.running
        w = " ".join(what)
        up = int(time.time() - sw.boot_time)
        if w == "version":
            return ["%s %s" % (a.brand, a.model), "version %s" % a.firmware,
                    "uptime %dd %02d:%02d:%02d" % (up // 86400, up // 3600 % 24, up // 60 % 60, up % 60)]
        if w == "brand":
            return [a.brand]
        if w == "mac":
            return ["Switch MAC: %s" % sw.mac()] + ["Port ge%d MAC: %s" % (n, sw.mac(n)) for n in range(1, a.ports + 1)]
        if w == "ip interface brief":
            rows = ["Interface        IP-Address          Status    Protocol"]
            for name, lines in cfg.interfaces.items():
                ip = next((l.split()[2] for l in lines if l.startswith("ip address ")), "unassigned")
                down = "shutdown" in lines
                rows.append("%-16s %-19s %-9s %s" % (name, ip, "down" if down else "up", "down" if down else "up"))
            return rows
        if w in ("running-config", "startup-config"):
            return (cfg if w == "running-config" else sw.startup).text()
        if w == "route-table":
            gw = next((l.split()[2] for l in cfg.base if l.startswith("ip default-gateway ")), None)
            ip = cfg.mgmt()
            rows = []
            if gw:
                rows += ["Gateway of last resort is %s to network 0.0.0.0" % gw, "S    0.0.0.0/0 via %s, vlan1.1" % gw]
            if ip:
                rows.append("C    %s is directly connected, vlan1.1" % ipaddress.IPv4Interface(ip).network)
            return rows
        if w == "users":
            return ["Line     User       Host"] + ["vty %d    %-10s %s" % (i, getattr(s, "user", "-"), s.peer)
                                                  for i, s in enumerate(sw.sessions)]
        if w == "memory-usage":
            used = resource.getrusage(resource.RUSAGE_SELF).ru_maxrss
            return ["total: %d KB, used: %d KB, free: %d KB" % (131072, used, 131072 - used)]
        if w == "system-time":
            return [time.strftime("%Y-%m-%d %H:%M:%S UTC", time.gmtime())]
        if w == "privilege":
            return ["Current privilege level is %d" % (15 if self.mode != "exec" else 1)]
        return ["% Invalid input detected at '^' marker."]


def listen(addr, port):
    s = socket.socket(socket.AF_INET, socket.SOCK_STREAM)
    s.setsockopt(socket.SOL_SOCKET, socket.SO_REUSEADDR, 1)
    s.bind((addr, port))
    s.listen(8)
    log("listening on %s:%d" % (addr, port))
    return s


def serve(sw, conn, peer):
    sess = Session(sw, conn, "%s:%d" % peer)
    with sw.lock:
        sw.sessions.append(sess)
    log("%s: connected" % sess.peer)
    try:
        sess.run()
    except EOFError:
        pass
    finally:
        with sw.lock:
            if sess in sw.sessions:
                sw.sessions.remove(sess)
        sess.close()
        conn.close()
        log("%s: disconnected" % sess.peer)


def main():
    ap = argparse.ArgumentParser(description="Stand-in switch with a Telnet CLI (not a real device).")
    ap.add_argument("--addr", required=True, help="address to bind (10.77.0.2 to .5, devices' namespace)")
    ap.add_argument("--port", type=int, default=23)
    ap.add_argument("--hostname", default="SW1")
    ap.add_argument("--user", default="admin")
    ap.add_argument("--password", default="admin")
    ap.add_argument("--brand", default="Stand-in")
    ap.add_argument("--model", default="XS-8P")
    ap.add_argument("--firmware", default="2.1.0")
    ap.add_argument("--mac", default=None, help="default: 02:01 + the address")
    ap.add_argument("--ports", type=int, default=8)
    ap.add_argument("--netmask", default="255.255.255.0")
    ap.add_argument("--gateway", default="10.77.0.1")
    ap.add_argument("--page-lines", type=int, default=20, help="lines per --More-- page")
    ap.add_argument("--reboot-seconds", type=float, default=3.0)
    a = ap.parse_args()
    if a.addr not in ALLOWED_ADDRS:
        sys.exit("switch.py: --addr must be one of %s" % sorted(ALLOWED_ADDRS))
    a.mac = a.mac or "02:01:%02x:%02x:%02x:%02x" % tuple(int(o) for o in a.addr.split("."))
    sw = Switch(a)
    log("switch %s (%s, %s) on %s:%d, user %s" % (a.hostname, a.model, a.mac, a.addr, a.port, a.user))
    lst = listen(sw.bound_addr, a.port)
    while True:
        if select.select([lst], [], [], 0.2)[0]:
            conn, peer = lst.accept()
            threading.Thread(target=serve, args=(sw, conn, peer), daemon=True).start()
        if sw.move_to:
            why, addr = sw.move_to
            sw.move_to = None
            if why == "address":
                time.sleep(0.5)  # the answer to the command goes out on the old address first
                with sw.lock:
                    for s in list(sw.sessions):
                        s.close()
            lst.close()
            if why == "reload":
                time.sleep(a.reboot_seconds)
                sw.boot_time = time.time()
            new = addr.split("/")[0] if addr else sw.bound_addr
            if new != sw.bound_addr and new not in ALLOWED_ADDRS:
                log("address %s is not one of the namespace's addresses, staying on %s" % (new, sw.bound_addr))
                new = sw.bound_addr
            sw.bound_addr = new
            for attempt in range(50):
                try:
                    lst = listen(sw.bound_addr, a.port)
                    break
                except OSError as e:
                    log("bind %s:%d failed (%s), retrying" % (sw.bound_addr, a.port, e))
                    time.sleep(0.2)
            else:
                sys.exit("switch.py: cannot bind %s:%d" % (sw.bound_addr, a.port))


if __name__ == "__main__":
    main()
