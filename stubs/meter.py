#!/usr/bin/env python3
"""Stand-in for the CDPM digital panel meter (a device: it is not rebuilt, only stood in for).

It sits on the far end of the pty pair that stubs/run joins with socat, and answers the text
protocol and Modbus RTU / ASCII in the frames the program sends, from its own settings:
what it is sent is kept, and what it answers is made from what it keeps.

usage: meter.py PTY [--address N] [--input V] [--state FILE] [--reset FILE]
  --address  the unit address (1-247; 248-255 for no addressing), default 1
  --input    the applied input in the range's units, default 5
  --state    after every frame the settings are written here, one key=value a line
  --reset    when this file exists it is read (key=value lines over the defaults) and removed
             (garble=N there spoils the CRC of the next N RTU replies, as a noisy line would)
"""
import argparse, os, select, struct, sys, termios, tty

RANGES = [(0, 50), (-50, 50), (0, 100), (-100, 100), (0, 200), (-200, 200), (0, 1), (-1, 1), (0, 2),
          (-2, 2), (0, 5), (-5, 5), (0, 10), (-10, 10), (0, 20), (-20, 20), (0, 50), (-50, 50),
          (0, 100), (-100, 100), (4, 20)]
KEY = b"6475"
ADMIN_REGS = (64, 70, 72, 74, 75, 76, 77)
# name: (default, type); bytes fields are kept as hex in the state file
FIELDS = {
    "address": (1, int), "input": (5.0, float), "kind": ("V", str), "interface": (4, int),
    "range": (12, int), "volts": (5, int), "serial": ("1234567", str), "version": ("01.05", str),
    "scale": (1.0, float), "preoffset": (0.0, float), "postoffset": (0.0, float), "nv": (0, int),
    "entries": ("0_10_0_10", str), "factory_scale": (1.0, float), "factory_zero": (0.0, float),
    "dac": (16, int), "brightness": (5, int), "annunciator": (0, int), "baud": (4, int),
    "parity": (0, int), "text": (b"    ", bytes), "text_mode": ("O", str), "text_secs": (0, int),
    "modbus_type": (0, int), "listen_only": (0, int), "bus_msgs": (0, int), "comm_errors": (0, int),
    "server_msgs": (0, int), "overruns": (0, int), "garble": (0, int),
}


def crc16(data):
    crc = 0xFFFF
    for b in data:
        crc ^= b
        for _ in range(8):
            crc = (crc >> 1) ^ 0xA001 if crc & 1 else crc >> 1
    return crc


def lrc(data):
    return (-sum(data)) & 0xFF


class Meter:
    def __init__(self, args):
        self.args = args
        self.manual = False
        self.defaults = {k: v for k, (v, _) in FIELDS.items()}
        self.defaults.update(address=args.address, input=args.input)
        self.s = dict(self.defaults)

    # ---- settings files ----
    def load_reset(self):
        path = self.args.reset
        if not path or not os.path.exists(path):
            return
        self.s = dict(self.defaults)
        with open(path, encoding="latin-1") as f:
            for line in f.read().splitlines():
                if "=" in line:
                    k, v = line.split("=", 1)
                    typ = FIELDS[k][1]
                    self.s[k] = bytes.fromhex(v) if typ is bytes else typ(v)
        os.remove(path)
        self.manual = False

    def save(self):
        if not self.args.state:
            return
        lines = ["model=" + self.model()]
        for k, v in self.s.items():
            lines.append("%s=%s" % (k, v.hex().upper() if isinstance(v, bytes) else v))
        tmp = self.args.state + ".tmp"
        with open(tmp, "w", encoding="latin-1") as f:
            f.write("\n".join(lines) + "\n")
        os.replace(tmp, self.args.state)

    # ---- derived values ----
    def model(self):
        return "CDPM%s%d-%02d-%02d" % (self.s["kind"], self.s["interface"], self.s["range"], self.s["volts"])

    def value(self):
        lo, hi = RANGES[self.s["range"]]
        counts = (self.s["input"] - lo) * 4000.0 / (hi - lo)
        return (counts + self.s["preoffset"]) * self.s["scale"] + self.s["postoffset"]

    # ---- text protocol ----
    def text_frame(self, frame):
        if self.manual:
            self.manual = False
            prefix = b""
        elif self.s["address"] <= 247:
            if not frame or frame[0] not in (self.s["address"], 0):
                return None
            prefix, frame = bytes([self.s["address"]]), frame[1:]
        else:
            prefix = b""
        if not frame or not (0x20 < frame[0] < 0x7F):
            return None
        if frame == b"Vc":
            body = prefix + b"A_CDPMV " + self.s["version"].encode()
            crc = crc16(body)
            return body + bytes([crc & 0xFF, crc >> 8]) + b"^"
        try:
            reply = self.text_cmd(frame)
        except (ValueError, IndexError):
            reply = b"E_2"
        return prefix + reply + b"^"

    def text_cmd(self, f):
        s = self.s
        fields = lambda: f.split(b"_")[1:]
        if f == b"V":
            return b"A_CDPMV " + s["version"].encode()
        if f == b"p":
            return b"A_" + self.model().encode()
        if f == b"z":
            return b"A_" + s["serial"].encode()
        if f == b"m":
            return b"A_%.1f" % self.value()
        if f == b"c":
            return b"A_%.7f_%.7f_%.7f" % (s["scale"], s["preoffset"], s["postoffset"])
        if f == b"n":
            return b"A_" + s["entries"].encode()
        if f == b"f":
            return b"A_%.6f_%.6f_%d_%d" % (s["factory_scale"], s["factory_zero"], s["range"], s["dac"])
        if f[:2] == b"C_":
            v = fields()
            if len(v) not in (3, 4) or (len(v) == 4 and v[3] != b"n"):
                raise ValueError
            s["scale"], s["preoffset"], s["postoffset"] = (float(x) for x in v[:3])
            s["nv"] = int(len(v) == 4)
            return b"A"
        if f[:2] == b"N_":
            v = fields()
            if len(v) != 4:
                raise ValueError
            for x in v:
                float(x)
            s["entries"] = b"_".join(v).decode()
            return b"A"
        if f[:1] == b"F" and f[5:7] in (b"S_", b"Z_", b"R_", b"D_", b"Y_", b"I_", b"z_"):
            if f[1:5] != KEY:
                return b"E_3"
            what, v = f[5:6], f[7:]
            if what == b"S":
                s["factory_scale"] = float(v)
            elif what == b"Z":
                s["factory_zero"] = float(v)
            elif what == b"z":
                if len(v) != 7:
                    raise ValueError
                s["serial"] = v.decode("latin-1")
            else:
                n = int(v) if what == b"I" else v[0]
                if len(v) != 1 or n not in {b"R": range(21), b"D": range(32), b"Y": (5, 12), b"I": (2, 4)}[what]:
                    raise ValueError
                s[{b"R": "range", b"D": "dac", b"Y": "volts", b"I": "interface"}[what]] = n
            return b"A"
        if f[:2] == b"S_":
            mode, secs = fields()
            if mode not in (b"S", b"F", b"O") or not 0 <= int(secs) <= 3600:
                raise ValueError
            s["text_mode"], s["text_secs"] = mode.decode(), int(secs)
            return b"A"
        if f[:2] == b"M_" and len(f) == 6:
            s["text"] = f[2:]
            return b"A"
        if f[:2] == b"B_":
            baud, parity = (int(x) for x in fields())
            if baud not in range(5) or parity not in range(3):
                raise ValueError
            s["baud"], s["parity"] = baud, parity
            return b"A"
        if f[:2] == b"a_" and len(f) == 3:
            if f[2] in (0, 0x5E):
                raise ValueError
            s["address"] = f[2]
            return b"A"
        for cmd, key, allowed in ((b"b_", "brightness", range(9)), (b"L_", "annunciator", range(3))):
            if f[:2] == cmd:
                n = int(f[2:])
                if n not in allowed:
                    raise ValueError
                s[key] = n
                return b"A"
        return b"E_1"

    # ---- Modbus ----
    def image(self):
        """The registers 0-79 as 160 bytes, high byte first."""
        s = self.s
        img = bytearray(160)
        put = lambda reg, data: img.__setitem__(slice(2 * reg, 2 * reg + len(data)), data)
        put(0, bytes([s["parity"], s["baud"], 0, s["address"] & 0xFF, 0, s["annunciator"], 0, s["brightness"]]))
        put(4, struct.pack(">H", ({"S": 0, "F": 1, "O": 2}[s["text_mode"]] << 12) | s["text_secs"]))
        put(5, bytes([0, s["modbus_type"]]))
        put(15, s["text"][:4])
        put(17, b"".join(e.encode().rjust(6)[:6] for e in s["entries"].split("_")) + bytes([0, s["nv"]]))
        put(36, struct.pack("<fff", s["scale"], s["preoffset"], s["postoffset"]) + bytes([0, s["nv"]]))
        put(48, b"CDPMB " + s["version"].encode() + b" ")
        put(56, self.model().encode())
        put(64, s["serial"].encode("latin-1") + b" ")
        put(70, struct.pack("<ff", s["factory_scale"], s["factory_zero"]))
        put(74, bytes([0, s["range"], 0, s["dac"], 0, s["volts"], 0, s["interface"]]))
        return img

    def modbus_frame(self, f):
        s = self.s
        s["bus_msgs"] += 1
        if len(f) < 6 or f[0] not in (s["address"], 255):
            return None
        s["server_msgs"] += 1
        fn, reg, val = f[1], (f[2] << 8) | f[3], (f[4] << 8) | f[5]
        me = bytes([s["address"] & 0xFF])
        if s["listen_only"] and not (fn == 8 and reg == 1):
            return None
        err = lambda code: me + bytes([fn | 0x80, code])
        if fn == 4:
            if reg + val > 80:
                return err(2)
            return me + bytes([4, 2 * val]) + bytes(self.image()[2 * reg:2 * (reg + val)])
        if fn == 6:
            hi, lo = f[4], f[5]
            checks = {0: (lambda: hi < 3 and lo < 5, ("parity", hi), ("baud", lo)),
                      1: (lambda: 1 <= lo <= 247, ("address", lo)), 2: (lambda: lo < 3, ("annunciator", lo)),
                      3: (lambda: lo < 9, ("brightness", lo)), 5: (lambda: lo < 2, ("modbus_type", lo)),
                      4: (lambda: (val >> 12) < 3 and (val & 0xFFF) <= 3600,
                          ("text_mode", "SFO"[min(val >> 12, 2)]), ("text_secs", val & 0xFFF))}
            if reg not in checks:
                return err(2)
            if not checks[reg][0]():
                return err(3)
            for key, v in checks[reg][1:]:
                s[key] = v
            return me + f[1:6]
        if fn == 16:
            data = f[7:]
            if len(f) < 7 or f[6] != 2 * val or len(data) != f[6]:
                return err(3)
            if reg not in (15, 17, 36) + ADMIN_REGS:
                return err(2)
            if reg in ADMIN_REGS:
                if data[:2] != struct.pack(">H", int(KEY)):
                    return err(3)
                data = data[2:]
            try:
                self.write_regs(reg, data)
            except (ValueError, IndexError, struct.error):
                return err(3)
            return me + f[1:6]
        if fn == 8:
            counters = {11: "bus_msgs", 12: "comm_errors", 14: "server_msgs", 18: "overruns"}
            if reg == 4:
                s["listen_only"] = 1
                return None
            if reg == 1:
                s["listen_only"] = 0
            elif reg == 10:
                for c in counters.values():
                    s[c] = 0
            elif reg in counters:
                return me + f[1:4] + struct.pack(">H", s[counters[reg]] & 0xFFFF)
            elif reg != 0:
                return err(1)
            return me + f[1:6]
        return err(1)

    def write_regs(self, reg, data):
        s = self.s
        if reg == 15 and len(data) == 4:
            s["text"] = bytes(data)
        elif reg == 17 and len(data) == 26:
            entries = [data[i:i + 6].decode().strip() for i in range(0, 24, 6)]
            for e in entries:
                float(e)
            s["entries"], s["nv"] = "_".join(entries), data[25]
        elif reg == 36 and len(data) == 14:
            s["scale"], s["preoffset"], s["postoffset"] = struct.unpack("<fff", data[:12])
            s["nv"] = data[13]
        elif reg == 64 and len(data) == 8:
            s["serial"] = data[:7].decode("latin-1")
        elif reg in (70, 72) and len(data) == 4:
            s["factory_scale" if reg == 70 else "factory_zero"] = struct.unpack("<f", data)[0]
        elif reg in (74, 75, 76, 77) and len(data) == 2:
            key, allowed = {74: ("range", range(21)), 75: ("dac", range(32)), 76: ("volts", (5, 12)),
                            77: ("interface", (2, 4))}[reg]
            if data[1] not in allowed:
                raise ValueError
            s[key] = data[1]
        else:
            raise ValueError

    # ---- framing ----
    def handle(self, chunk):
        self.load_reset()
        out = b""
        if chunk[:1] == b":":
            for line in chunk.split(b"\r\n"):
                if line[:1] != b":":
                    continue
                try:
                    frame = bytes.fromhex(line[1:].decode())
                except ValueError:
                    frame = b""
                if len(frame) < 2 or lrc(frame[:-1]) != frame[-1]:
                    self.s["comm_errors"] += 1
                    continue
                reply = self.modbus_frame(frame[:-1])
                if reply is not None:
                    out += b":" + (reply + bytes([lrc(reply)])).hex().upper().encode() + b"\r\n"
        elif b"?" * 12 in chunk:
            self.manual = True
            out = b"^ Manual"
        elif len(chunk) >= 4 and chunk[1] in (4, 6, 8, 16):
            if crc16(chunk[:-2]) != chunk[-2] | (chunk[-1] << 8):
                self.s["comm_errors"] += 1
            else:
                reply = self.modbus_frame(chunk[:-2])
                if reply is not None:
                    crc = crc16(reply)
                    if self.s["garble"]:  # this many replies have their CRC spoiled on the line
                        self.s["garble"] -= 1
                        crc ^= 0xFF00
                    out = reply + bytes([crc & 0xFF, crc >> 8])
        else:
            for frame in chunk.split(b"^")[:-1]:
                reply = self.text_frame(frame)
                if reply is not None:
                    out += reply
        self.save()
        return out


def main():
    ap = argparse.ArgumentParser()
    ap.add_argument("pty")
    ap.add_argument("--address", type=int, default=1)
    ap.add_argument("--input", type=float, default=5.0)
    ap.add_argument("--state")
    ap.add_argument("--reset")
    args = ap.parse_args()
    meter = Meter(args)
    fd = os.open(args.pty, os.O_RDWR | os.O_NOCTTY)
    tty.setraw(fd)
    meter.save()
    chunk = b""
    while True:
        ready, _, _ = select.select([fd], [], [], 0.005 if chunk else None)
        if ready:
            chunk += os.read(fd, 4096)
            continue
        out = meter.handle(chunk)
        chunk = b""
        if out:
            os.write(fd, out)


if __name__ == "__main__":
    main()
