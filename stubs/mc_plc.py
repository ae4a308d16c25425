#!/usr/bin/env python3
"""Mitsubishi PLC stand-in for GARSATEC: a device answering MC protocol frames over TCP on
127.0.0.1, either the QnA-compatible 3E binary frame (subheader 50 00, as a Q CPU or an FX with an
Ethernet module) or the A-compatible 1E binary frame (as an FX3U-ENET). Its X, Y and M points and D
registers are kept in memory; batch read and batch write in bit and word units are answered.
Usage: mc_plc.py port 3E|1E   (device numbers are plain numbers: X1F0 on a Q is 0x1F0, X17 on an
FX is 15)"""
import socketserver
import struct
import sys

POINTS = 65536
bits = {"X": bytearray(POINTS), "Y": bytearray(POINTS), "M": bytearray(POINTS)}
D = [0] * POINTS
CODE_3E = {0x9C: "X", 0x9D: "Y", 0x90: "M", 0xA8: "D"}
CODE_1E = {ord("X"): "X", ord("Y"): "Y", ord("M"): "M", ord("D"): "D"}


def read_words(dev, head, n):
    if dev == "D":
        return D[head:head + n]
    b = bits[dev]
    return [sum(b[head + 16 * i + j] << j for j in range(16)) for i in range(n)]


def write_words(dev, head, words):
    for i, w in enumerate(words):
        if dev == "D":
            D[head + i] = w
        else:
            for j in range(16):
                bits[dev][head + 16 * i + j] = (w >> j) & 1


def read_bits(dev, head, n):
    """Two points a byte, the first in the high nibble."""
    pts = [bits[dev][head + i] for i in range(n)] + [0]
    return bytes((pts[i] << 4) | pts[i + 1] for i in range(0, n, 2))


def write_bits(dev, head, n, data):
    for i in range(n):
        bits[dev][head + i] = 1 if (data[i // 2] >> (0 if i % 2 else 4)) & 0x0F else 0


def answer_3e(req):
    """req is a whole request; the reply repeats its route (network to station)."""
    cmd, sub = struct.unpack_from("<HH", req, 11)
    head = int.from_bytes(req[15:18], "little")
    dev = CODE_3E.get(req[18])
    n = struct.unpack_from("<H", req, 19)[0]
    data, end = b"", 0
    if dev is None or head + n * (16 if sub == 0 and dev != "D" else 1) > POINTS:
        end = 0xC056
    elif cmd == 0x0401 and sub == 0:
        data = struct.pack("<%dH" % n, *read_words(dev, head, n))
    elif cmd == 0x0401 and sub == 1 and dev != "D":
        data = read_bits(dev, head, n)
    elif cmd == 0x1401 and sub == 0:
        write_words(dev, head, struct.unpack_from("<%dH" % n, req, 21))
    elif cmd == 0x1401 and sub == 1 and dev != "D":
        write_bits(dev, head, n, req[21:])
    else:
        end = 0xC059
    if end:
        data = req[2:7] + req[11:15]
    return b"\xD0\x00" + req[2:7] + struct.pack("<HH", 2 + len(data), end) + data


def answer_1e(req):
    cmd = req[0]
    head = struct.unpack_from("<I", req, 4)[0]
    dev = CODE_1E.get(req[9]) if req[8] == 0x20 else None
    n = req[10] or 256
    data = b""
    if dev is None or head + n * (16 if cmd in (1, 3) and dev != "D" else 1) > POINTS:
        return bytes([cmd | 0x80, 0x5B, 0x10])
    if cmd == 0x00 and dev != "D":
        data = read_bits(dev, head, n)
    elif cmd == 0x01:
        data = struct.pack("<%dH" % n, *read_words(dev, head, n))
    elif cmd == 0x02 and dev != "D":
        write_bits(dev, head, n, req[12:])
    elif cmd == 0x03:
        write_words(dev, head, struct.unpack_from("<%dH" % n, req, 12))
    else:
        return bytes([cmd | 0x80, 0x50])
    return bytes([cmd | 0x80, 0x00]) + data


def length(buf, mode):
    """Length of the request at the start of buf, or 0 while its header is incomplete."""
    if mode == "3E":
        return 9 + struct.unpack_from("<H", buf, 7)[0] if len(buf) >= 9 else 0
    if len(buf) < 12:
        return 0
    n = buf[10] or 256
    return 12 + {2: (n + 1) // 2, 3: 2 * n}.get(buf[0], 0)


class Handler(socketserver.BaseRequestHandler):
    def handle(self):
        buf = b""
        while True:
            chunk = self.request.recv(4096)
            if not chunk:
                return
            buf += chunk
            while length(buf, MODE) and len(buf) >= length(buf, MODE):
                n = length(buf, MODE)
                req, buf = buf[:n], buf[n:]
                self.request.sendall(answer_3e(req) if MODE == "3E" else answer_1e(req))


class Server(socketserver.ThreadingTCPServer):
    allow_reuse_address = True
    daemon_threads = True


if __name__ == "__main__":
    MODE = sys.argv[2].upper() if len(sys.argv) > 2 else "3E"
    Server(("127.0.0.1", int(sys.argv[1])), Handler).serve_forever()
