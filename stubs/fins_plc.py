#!/usr/bin/env python3
# Stands in for an Omron CS/CJ PLC on FINS/TCP (its Ethernet port, usually 9600): the node
# address handshake, then FINS memory area read (0101) and write (0102) on the CIO, W and DM
# areas, held in memory, by word (B0, B1, 82) or by bit (30, 31, 02).
# Usage: fins_plc.py PORT   (listens on 127.0.0.1)
import socketserver
import struct
import sys
import threading

AREAS = {0xB0: "CIO", 0xB1: "W", 0x82: "D"}
MEM = {"CIO": [0] * 6144, "W": [0] * 512, "D": [0] * 32768}
LOCK = threading.Lock()
SERVER_NODE = 1
next_node = [2]


def memory_area(cmd, body):
    """Runs one 0101/0102 command; returns (end code, response data)."""
    code, addr, bit, count = body[0], (body[1] << 8) | body[2], body[3], (body[4] << 8) | body[5]
    word_area = AREAS.get(code)
    bit_area = AREAS.get(code + 0x80) if code < 0x80 else None
    area = word_area or bit_area
    if area is None:
        return 0x1101, b""                      # no such area
    mem = MEM[area]
    data = body[6:]
    if word_area:
        if bit != 0 or addr + count > len(mem):
            return 0x1103, b""                  # address range
        if cmd == 0x0101:
            return 0, b"".join(struct.pack(">H", w) for w in mem[addr:addr + count])
        if len(data) != 2 * count:
            return 0x1003, b""                  # data count does not match
        mem[addr:addr + count] = struct.unpack(">%dH" % count, data)
        return 0, b""
    if bit > 15 or addr * 16 + bit + count > len(mem) * 16:
        return 0x1103, b""
    bits = range(addr * 16 + bit, addr * 16 + bit + count)
    if cmd == 0x0101:
        return 0, bytes((mem[b // 16] >> (b % 16)) & 1 for b in bits)
    if len(data) != count:
        return 0x1003, b""
    for b, v in zip(bits, data):
        mem[b // 16] = (mem[b // 16] | (1 << (b % 16))) if v else (mem[b // 16] & ~(1 << (b % 16)))
    return 0, b""


class Handler(socketserver.BaseRequestHandler):
    def recv(self, n):
        buf = b""
        while len(buf) < n:
            part = self.request.recv(n - len(buf))
            if not part:
                raise ConnectionError
            buf += part
        return buf

    def send(self, cmd, err, payload=b""):
        self.request.sendall(b"FINS" + struct.pack(">III", 8 + len(payload), cmd, err) + payload)

    def handle(self):
        try:
            while True:
                magic, length, cmd, err = struct.unpack(">4sIII", self.recv(16))
                body = self.recv(length - 8)
                if magic != b"FINS":
                    return self.send(3, 1)
                if cmd == 0:                    # node address data send
                    client = struct.unpack(">I", body[:4])[0]
                    if client == 0:
                        with LOCK:
                            client, next_node[0] = next_node[0], next_node[0] % 253 + 2
                    self.send(1, 0, struct.pack(">II", client, SERVER_NODE))
                elif cmd == 2 and len(body) >= 12:  # FINS frame
                    head, mrc = body[:10], (body[10] << 8) | body[11]
                    if mrc in (0x0101, 0x0102) and len(body) >= 18:
                        with LOCK:
                            end, data = memory_area(mrc, body[12:])
                    else:
                        end, data = 0x0401, b""  # undefined command
                    # Response header: ICF C0, destination and source swapped, same SID.
                    resp = bytes([0xC0, 0, 2, head[6], head[7], head[8], head[3], head[4], head[5], head[9]])
                    self.send(2, 0, resp + body[10:12] + struct.pack(">H", end) + data)
                else:
                    return self.send(3, 3)      # command not supported; the PLC closes
        except (ConnectionError, struct.error):
            pass


class Server(socketserver.ThreadingTCPServer):
    allow_reuse_address = True
    daemon_threads = True


if __name__ == "__main__":
    Server(("127.0.0.1", int(sys.argv[1])), Handler).serve_forever()
