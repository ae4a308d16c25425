#!/usr/bin/env python3
"""KEYENCE KV PLC stand-in for GARSATEC: the KV host link (upper link) as a KV's Ethernet port
answers it over TCP. Relays R and MR (16 to a channel: R1015 is channel 10, relay 15) and data
memory DM are kept in memory. Commands: RD/RDS/RDE, WR/WRS/WRE (formats .U .S .H or none), ST, RS.
Replies end in CR LF: data, OK, or E0 (bad device) / E1 (bad command).
Usage: keyence_plc.py [port]   (default 8501)"""
import re
import socketserver
import sys
import threading

MEM = {"R": [0] * 2000, "MR": [0] * 4000, "DM": [0] * 65535}
LOCK = threading.Lock()
DEV = re.compile(r"^(MR|R|DM)(\d+)(\.[USH])?$")


def device(text):
    """(area, index, format): DM indexes words, R and MR index relays 16 to a channel."""
    m = DEV.match(text)
    if not m:
        raise KeyError
    area, num, fmt = m.group(1), int(m.group(2)), m.group(3) or ""
    if area != "DM":
        if num % 100 > 15:
            raise KeyError
        num = num // 100 * 16 + num % 100
    return area, num, fmt


def bit(area, i, val=None):
    words = MEM[area]
    if val is None:
        return words[i >> 4] >> (i & 15) & 1
    words[i >> 4] = words[i >> 4] & ~(1 << (i & 15)) | (val << (i & 15))


def word(area, i, val=None):
    """A word of DM, or 16 relays from relay i (a word format on a relay)."""
    if area == "DM":
        if val is not None:
            MEM["DM"][i] = val
        return MEM["DM"][i]
    if val is not None:
        for k in range(16):
            bit(area, i + k, val >> k & 1)
    return sum(bit(area, i + k) << k for k in range(16))


def show(v, fmt):
    if fmt == ".H":
        return "%04X" % v
    if fmt == ".S":
        return "%+06d" % (v - 65536 if v > 32767 else v)
    return "%05d" % v


def answer(line):
    p = line.split()
    if not p:
        return "E1"
    cmd, args = p[0], p[1:]
    try:
        if cmd in ("ST", "RS") and len(args) == 1:
            area, i, fmt = device(args[0])
            if area == "DM" or fmt:
                return "E0"
            bit(area, i, 1 if cmd == "ST" else 0)
            return "OK"
        if cmd in ("RD", "RDS", "RDE"):
            area, i, fmt = device(args[0])
            n = int(args[1]) if cmd != "RD" else 1
            if area != "DM" and not fmt:
                return " ".join(str(bit(area, i + k)) for k in range(n))
            step = 1 if area == "DM" else 16
            return " ".join(show(word(area, i + k * step), fmt) for k in range(n))
        if cmd in ("WR", "WRS", "WRE"):
            area, i, fmt = device(args[0])
            vals = args[1:] if cmd == "WR" else args[2:2 + int(args[1])]
            step = 1 if area == "DM" else 16
            for k, v in enumerate(vals):
                v = int(v, 16) if fmt == ".H" else int(v) & 0xFFFF
                if area != "DM" and not fmt:
                    bit(area, i + k, 1 if v else 0)
                else:
                    word(area, i + k * step, v)
            return "OK"
    except (KeyError, IndexError, ValueError):
        return "E0"
    return "E1"


class Handler(socketserver.StreamRequestHandler):
    def handle(self):
        buf = b""
        while True:
            data = self.request.recv(4096)
            if not data:
                return
            buf += data
            while b"\r" in buf:
                line, buf = buf.split(b"\r", 1)
                with LOCK:
                    reply = answer(line.decode("ascii", "replace").strip("\n"))
                self.request.sendall(reply.encode("ascii") + b"\r\n")


class Server(socketserver.ThreadingTCPServer):
    allow_reuse_address = True
    daemon_threads = True


port = int(sys.argv[1]) if len(sys.argv) > 1 else 8501
Server(("127.0.0.1", port), Handler).serve_forever()
