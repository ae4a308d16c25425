#!/usr/bin/env python3
"""Panasonic FP PLC stand-in for GARSATEC: MEWTOCOL-COM as an FP's Ethernet port answers it over
TCP. Data registers DT and the contact words WX, WY, WR (X1A is word 1 of X, bit A) are kept in
memory. Commands: RD/WD on DT, RCS/RCC and WCS/WCC on X, Y, R. Frames are "%", station, "#",
command, BCC (XOR of all before it, two hex digits; "**" is taken too), CR; data words are four
hex digits, low byte first. Replies "%", station, "$" and the command, or "!" and an error code
(40 BCC, 41 format, 42 command, 61 address).
Usage: mewtocol_plc.py [port]   (default 9094)"""
import socketserver
import sys
import threading

MEM = {"D": [0] * 100000, "X": [0] * 1000, "Y": [0] * 1000, "R": [0] * 1000}
LOCK = threading.Lock()


def bcc(text):
    x = 0
    for c in text.encode("ascii"):
        x ^= c
    return "%02X" % x


def words(text):
    return [int(text[i + 2:i + 4] + text[i:i + 2], 16) for i in range(0, len(text), 4)]


def hexwords(vals):
    return "".join("%02X%02X" % (v & 0xFF, v >> 8) for v in vals)


def answer(frame):
    """The reply text before BCC and CR, for one frame without its CR."""
    st = frame[1:3]
    if len(frame) < 8 or frame[0] != "%" or frame[3] != "#":
        return "%" + st + "!41"
    if frame[-2:] != "**" and frame[-2:] != bcc(frame[:-2]):
        return "%" + st + "!40"
    cmd, body = frame[4:6], frame[6:-2]
    try:
        if cmd in ("RD", "WD"):
            if body[0] != "D":
                return "%" + st + "!61"
            a, b = int(body[1:6]), int(body[6:11])
            if a > b or b >= len(MEM["D"]):
                return "%" + st + "!61"
            if cmd == "RD":
                return "%" + st + "$RD" + hexwords(MEM["D"][a:b + 1])
            vals = words(body[11:])
            if len(vals) != b - a + 1:
                return "%" + st + "!41"
            MEM["D"][a:b + 1] = vals
            return "%" + st + "$WD"
        if cmd in ("RC", "WC"):
            mode, area = body[0], MEM[body[1]]
            if mode == "S":
                w, k = int(body[2:5]), int(body[5], 16)
                if w >= len(area):
                    return "%" + st + "!61"
                if cmd == "RC":
                    return "%" + st + "$RC" + str(area[w] >> k & 1)
                area[w] = area[w] & ~(1 << k) | (int(body[6]) & 1) << k
                return "%" + st + "$WC"
            if mode == "C":
                a, b = int(body[2:6]), int(body[6:10])
                if a > b or b >= len(area):
                    return "%" + st + "!61"
                if cmd == "RC":
                    return "%" + st + "$RC" + hexwords(area[a:b + 1])
                vals = words(body[10:])
                if len(vals) != b - a + 1:
                    return "%" + st + "!41"
                area[a:b + 1] = vals
                return "%" + st + "$WC"
    except KeyError:
        return "%" + st + "!61"
    except (IndexError, ValueError):
        return "%" + st + "!41"
    return "%" + st + "!42"


class Handler(socketserver.StreamRequestHandler):
    def handle(self):
        buf = b""
        while True:
            data = self.request.recv(4096)
            if not data:
                return
            buf += data
            while b"\r" in buf:
                frame, buf = buf.split(b"\r", 1)
                with LOCK:
                    reply = answer(frame.decode("ascii", "replace"))
                self.request.sendall((reply + bcc(reply) + "\r").encode("ascii"))


class Server(socketserver.ThreadingTCPServer):
    allow_reuse_address = True
    daemon_threads = True


port = int(sys.argv[1]) if len(sys.argv) > 1 else 9094
Server(("127.0.0.1", port), Handler).serve_forever()
