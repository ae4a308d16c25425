# Stand-in for an Allen-Bradley Micro800 PLC on EtherNet/IP (channel "AB_CIP;IP;PORT"):
# encapsulation RegisterSession / UnRegisterSession / SendRRData, with CIP Unconnected Send
# carrying Read Tag (0x4C) and Write Tag (0x4D) on the tags of a small program kept in memory.
# Usage: cip_plc.py PORT
import socketserver
import struct
import sys
import threading

SIZE = {0xC1: 1, 0xC2: 1, 0xC3: 2, 0xC4: 4, 0xC5: 8, 0xC7: 2, 0xC8: 4, 0xCA: 4, 0xDA: 1}
# The program's tags: name -> [CIP type, element count, bytes]. SHORT_STRING (0xDA) elements
# are one length byte and up to 82 characters.
TAGS = {}
for name, typ, n in (("Run", 0xC1, 1), ("Small", 0xC2, 1), ("Count", 0xC3, 10), ("Total", 0xC4, 1),
                     ("Speed", 0xCA, 1), ("Big", 0xC5, 1), ("Name", 0xDA, 1)):
    TAGS[name] = [typ, n, bytearray(83 if typ == 0xDA else SIZE[typ] * n)]
lock = threading.Lock()


def parse_path(p):
    """Symbolic (0x91) and element (0x28/0x29/0x2A) segments -> (tag name, first element)."""
    names, elem, i = [], 0, 0
    while i < len(p):
        if p[i] == 0x91:
            n = p[i + 1]
            names.append(p[i + 2:i + 2 + n].decode("ascii"))
            i += 2 + n + (n & 1)
        elif p[i] == 0x28:
            elem, i = p[i + 1], i + 2
        elif p[i] == 0x29:
            elem, i = struct.unpack_from("<H", p, i + 2)[0], i + 4
        elif p[i] == 0x2A:
            elem, i = struct.unpack_from("<I", p, i + 2)[0], i + 6
        else:
            raise KeyError(p[i])
    return ".".join(names), elem


def tag_service(req):
    """One Read Tag or Write Tag request -> its reply."""
    svc, words = req[0], req[1]
    path, data = req[2:2 + 2 * words], req[2 + 2 * words:]
    try:
        name, elem = parse_path(path)
        typ, n, mem = TAGS[name]
    except (KeyError, UnicodeDecodeError, IndexError):
        return bytes([svc | 0x80, 0, 0x05, 0])                  # path destination unknown
    with lock:
        if typ == 0xDA:
            if svc == 0x4C:
                return bytes([0xCC, 0, 0, 0]) + struct.pack("<H", typ) + mem[:1 + mem[0]]
            if svc == 0x4D and struct.unpack_from("<H", data)[0] == typ and data[4] <= 82:
                mem[:1 + data[4]] = data[4:5 + data[4]]
                return bytes([0xCD, 0, 0, 0])
            return bytes([svc | 0x80, 0, 0xFF, 0])
        size = SIZE[typ]
        if svc == 0x4C:
            count = struct.unpack_from("<H", data)[0]
            if elem + count > n:
                return bytes([0xCC, 0, 0x05, 0])
            return bytes([0xCC, 0, 0, 0]) + struct.pack("<H", typ) + mem[elem * size:(elem + count) * size]
        if svc == 0x4D:
            wtyp, count = struct.unpack_from("<HH", data)
            body = data[4:4 + count * size]
            if wtyp != typ or elem + count > n or len(body) != count * size:
                return bytes([0xCD, 0, 0xFF, 0])                # type mismatch or too much data
            mem[elem * size:(elem + count) * size] = body
            return bytes([0xCD, 0, 0, 0])
    return bytes([svc | 0x80, 0, 0x08, 0])                      # service not supported


def cip(msg):
    """Unconnected Send (0x52 to the Connection Manager) unwraps to its embedded request."""
    if msg[0] == 0x52:
        words = msg[1]
        i = 2 + 2 * words + 2
        size = struct.unpack_from("<H", msg, i)[0]
        return tag_service(msg[i + 2:i + 2 + size])
    return tag_service(msg)


class Handler(socketserver.BaseRequestHandler):
    def handle(self):
        s = self.request
        session = 0
        while True:
            head = recv(s, 24)
            if not head:
                return
            cmd, length, sess, status, ctx, opt = struct.unpack("<HHII8sI", head)
            data = recv(s, length)
            if cmd == 0x65:                                    # RegisterSession
                session = 0x1234 + self.server.sessions
                self.server.sessions += 1
                reply = data[:4]
            elif cmd == 0x66:                                  # UnRegisterSession
                return
            elif cmd == 0x6F and sess == session and session:   # SendRRData
                count = struct.unpack_from("<H", data, 6)[0]
                i, msg = 8, b""
                for _ in range(count):
                    typ, n = struct.unpack_from("<HH", data, i)
                    if typ == 0xB2:
                        msg = data[i + 4:i + 4 + n]
                    i += 4 + n
                r = cip(msg)
                reply = data[:6] + struct.pack("<HHHHH", 2, 0, 0, 0xB2, len(r)) + r
            else:
                s.sendall(struct.pack("<HHII8sI", cmd, 0, sess, 0x64 if cmd == 0x6F else 0x01, ctx, 0))
                continue
            s.sendall(struct.pack("<HHII8sI", cmd, len(reply), session, 0, ctx, 0) + reply)


def recv(s, n):
    b = b""
    while len(b) < n:
        part = s.recv(n - len(b))
        if not part:
            return b""
        b += part
    return b


class Server(socketserver.ThreadingTCPServer):
    allow_reuse_address = True
    daemon_threads = True
    sessions = 0


if __name__ == "__main__":
    Server(("127.0.0.1", int(sys.argv[1])), Handler).serve_forever()
