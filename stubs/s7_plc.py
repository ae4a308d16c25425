#!/usr/bin/env python3
"""Siemens S7 PLC stand-in for GARSATEC: a device speaking S7comm over ISO-on-TCP (TPKT, COTP
connect, S7 setup communication, read var and write var) on 127.0.0.1, with its memory areas
kept in memory: I, Q, M (64 KiB each) and DB1..DB16 (64 KiB each; an S7-200 reads V as DB1).
Usage: s7_plc.py [port]   (default 102)"""
import socketserver
import struct
import sys

AREAS = {0x81: bytearray(65536), 0x82: bytearray(65536), 0x83: bytearray(65536)}
DBS = {n: bytearray(65536) for n in range(1, 17)}


def memory(area, db):
    return DBS.get(db) if area == 0x84 else AREAS.get(area)


def read_item(item):
    """One read item: (return code, data)."""
    ts, count, db, area, a = struct.unpack(">BHHB3s", item[3:12])
    addr = int.from_bytes(a, "big")
    mem = memory(area, db)
    if mem is None:
        return 0x0A, b""
    if ts == 1:                                   # one bit
        start = addr >> 3
        if start >= len(mem):
            return 0x05, b""
        return 0xFF, bytes([(mem[start] >> (addr & 7)) & 1])
    n = count * {2: 1, 4: 2, 6: 4}.get(ts, 1)     # bytes, words, double words
    start = addr >> 3
    if start + n > len(mem):
        return 0x05, b""
    return 0xFF, bytes(mem[start:start + n])


def write_item(item, data):
    ts, count, db, area, a = struct.unpack(">BHHB3s", item[3:12])
    addr = int.from_bytes(a, "big")
    mem = memory(area, db)
    if mem is None:
        return 0x0A
    start = addr >> 3
    if ts == 1:
        if start >= len(mem):
            return 0x05
        if data[0] & 1:
            mem[start] |= 1 << (addr & 7)
        else:
            mem[start] &= ~(1 << (addr & 7)) & 0xFF
        return 0xFF
    if start + len(data) > len(mem):
        return 0x05
    mem[start:start + len(data)] = data
    return 0xFF


def job(pdu):
    """An S7 job (header, parameters, data) -> the ack-data reply's parameters, data and error."""
    plen, dlen = struct.unpack(">HH", pdu[6:10])
    param, data = pdu[10:10 + plen], pdu[10 + plen:10 + plen + dlen]
    fun = param[0]
    if fun == 0xF0:                               # setup communication: grant the PDU size asked
        return param[:8], b"", 0
    if fun == 0x04:
        out = b""
        for i in range(param[1]):
            code, val = read_item(param[2 + 12 * i:14 + 12 * i])
            bits = param[2 + 12 * i + 3] == 1
            out += bytes([code, 3 if bits else 4 if code == 0xFF else 0])
            out += struct.pack(">H", len(val) if bits else len(val) * 8) + val
            if len(val) % 2 and i < param[1] - 1:
                out += b"\0"
        return param[:2], out, 0
    if fun == 0x05:
        out, pos = b"", 0
        for i in range(param[1]):
            ts, n = data[pos + 1], struct.unpack(">H", data[pos + 2:pos + 4])[0]
            size = n if ts == 9 else (n + 7) // 8
            out += bytes([write_item(param[2 + 12 * i:14 + 12 * i], data[pos + 4:pos + 4 + size])])
            pos += 4 + size + (size % 2)
        return param[:2], out, 0
    return b"", b"", 0x8104                       # function not implemented


class PLC(socketserver.BaseRequestHandler):
    def recv_tpkt(self):
        head = self.recv(4)
        return head and head + self.recv(struct.unpack(">H", head[2:4])[0] - 4)

    def recv(self, n):
        buf = b""
        while len(buf) < n:
            part = self.request.recv(n - len(buf))
            if not part:
                return b""
            buf += part
        return buf

    def handle(self):
        while True:
            frame = self.recv_tpkt()
            if not frame:
                return
            cotp = frame[4:5 + frame[4]]
            if cotp[1] == 0xE0:                   # connection request -> connection confirm
                cc = bytes([cotp[0], 0xD0]) + cotp[4:6] + b"\x00\x01\x00" + cotp[7:]
                self.request.sendall(b"\x03\x00" + struct.pack(">H", 4 + len(cc)) + cc)
                continue
            pdu = frame[5 + frame[4]:]
            if cotp[1] != 0xF0 or len(pdu) < 10 or pdu[0] != 0x32 or pdu[1] != 1:
                return
            param, data, err = job(pdu)
            s7 = b"\x32\x03\x00\x00" + pdu[4:6] + struct.pack(">HHH", len(param), len(data), err)
            body = b"\x02\xF0\x80" + s7 + param + data
            self.request.sendall(b"\x03\x00" + struct.pack(">H", 4 + len(body)) + body)


class Server(socketserver.ThreadingTCPServer):
    allow_reuse_address = True
    daemon_threads = True


port = int(sys.argv[1]) if len(sys.argv) > 1 else 102
Server(("127.0.0.1", port), PLC).serve_forever()
