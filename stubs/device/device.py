#!/usr/bin/env python3
"""Stand-in for the device at the other end of the Gateway (a printer or hub).

On TCP it listens on 127.0.0.1:PORT and speaks the frame that piSocket reads and writes; on a
serial line (one end of a socat pty pair, the gateway's COM port names the other end) it speaks
piComMessage's frame. It sends what it is told (files to save, data lines, ACKs, counts), answers
keep-alives, pings and count requests from its own state, and prints every message it gets.
The frames are written here from the gateway's reading code (piSocket.extractReadCommand,
piComMessage.checkForMessage), not by calling the gateway.

usage: device.py (--tcp PORT | --serial PTY) [COMMAND ...]
Commands run in order once the link is up, then one per line from standard input:
  save NAME TEXT...   ask the gateway to save a file NAME holding TEXT (\\n becomes a new line)
  savefile PATH       ask the gateway to save the file PATH under its own name
  data A|B|TABLE      send a data line
  ack TEXT            send an ACK holding TEXT (ACCEPT, REJECT, HOLD_OFF_DATA_ENABLED, ...)
  send TYPE [TEXT]    send a message of type TYPE (a number)
  count N             the count it answers to count requests
  mute / unmute       stop / go on answering keep-alives, pings and count requests
  sleep SECONDS
  quit
"""
import os, select, socket, struct, sys, time, tty

# message types (PIM codes, see piComMessage.MessageType and piComMessage.Ids)
HEARTBEAT, ACK, PING, GET_SLIDE_COUNT, CLOSE_CONNECTION = 14, 6, 23, 41, 45
SAVE_REQUEST, DATA_LINE = 37, 11
NAMES = {2: "NEW_DEVICE", 6: "ACK", 11: "DATA_LINE", 14: "HEARTBEAT", 18: "SEND_XML_VIA_ORDER",
         23: "PING", 25: "DEVICE_READY", 37: "SAVE_REQUEST", 41: "GET_SLIDE_COUNT",
         45: "CLOSE_CONNECTION", 46: "TEST_DEVICE", 47: "DEVICE_DISCONNECTED"}
MEMBER_DELIM = b"\x1f"


class TcpFrame:
    """piSocket: 0x01, 5 bytes, member length (4, high first), type, sum (4), xor (4), 0,
    members, 4 closing bytes; sum and xor are those of the members."""
    HEADER = 0x01

    @staticmethod
    def encode(mtype, members):
        s = sum(members) & 0xFFFFFFFF
        x = 0
        for b in members:
            x ^= b
        return (bytes([TcpFrame.HEADER]) + b"FETFE" + struct.pack(">IBIIB", len(members), mtype, s, x, 0)
                + members + b"\x03\x04\x02\x00")

    @staticmethod
    def decode(buf):
        """(messages, rest of buf)"""
        out = []
        while len(buf) >= 10:
            if buf[0] != TcpFrame.HEADER:
                buf = buf[1:]
                continue
            n = struct.unpack(">I", buf[6:10])[0]
            if len(buf) < 24 + n:
                break
            mtype, s, x = struct.unpack(">BII", buf[10:19])
            members = buf[20:20 + n]
            xc = 0
            for b in members:
                xc ^= b
            if s == sum(members) & 0xFFFFFFFF and x == xc:
                out.append((mtype, members))
                buf = buf[24 + n:]
            else:
                print("!! bad sums, byte dropped", flush=True)
                buf = buf[1:]
        return out, buf


class SerialFrame:
    """piComMessage: "pyramid", length of type + payload (int32 LE), type (uint16 LE), header
    checksum (byte sum of the 13 bytes before it), payload, payload checksum (int32 LE: each byte
    times its position from 1, added up)."""
    PREAMBLE = b"pyramid"

    @staticmethod
    def payload_sum(payload):
        return sum((i + 1) * b for i, b in enumerate(payload)) & 0xFFFFFFFF

    @staticmethod
    def encode(mtype, payload):
        head = SerialFrame.PREAMBLE + struct.pack("<iH", len(payload) + 2, mtype)
        return head + bytes([sum(head) & 0xFF]) + payload + struct.pack("<I", SerialFrame.payload_sum(payload))

    @staticmethod
    def decode(buf):
        out = []
        while True:
            i = buf.find(SerialFrame.PREAMBLE)
            if i < 0:
                return out, buf[-6:]
            buf = buf[i:]
            if len(buf) < 14:
                return out, buf
            length, mtype = struct.unpack("<iH", buf[7:13])
            if buf[13] != sum(buf[:13]) & 0xFF or length < 2:
                buf = buf[1:]
                continue
            n = length - 2
            if len(buf) < 14 + n + 4:
                return out, buf
            payload = buf[14:14 + n]
            if struct.unpack("<I", buf[14 + n:18 + n])[0] == SerialFrame.payload_sum(payload):
                out.append((mtype, payload))
                buf = buf[18 + n:]
            else:
                buf = buf[1:]


class Device:
    def __init__(self, frame, write):
        self.frame, self.write = frame, write
        self.count, self.mute = 0, False

    def send(self, mtype, payload):
        self.write(self.frame.encode(mtype, payload))
        print("-> %s %r" % (NAMES.get(mtype, mtype), payload.decode("ascii", "replace")), flush=True)

    def received(self, mtype, payload):
        print("<- %s %r" % (NAMES.get(mtype, mtype), payload.decode("ascii", "replace")), flush=True)
        if self.mute:
            return
        if mtype in (HEARTBEAT, PING):
            self.send(mtype, b"")
        elif mtype == GET_SLIDE_COUNT:
            self.send(GET_SLIDE_COUNT, str(self.count).encode("ascii"))

    def command(self, line):
        words = line.split(None, 1)
        if not words:
            return True
        cmd, rest = words[0], (words[1] if len(words) > 1 else "")
        if cmd == "save":
            name, _, text = rest.partition(" ")
            self.send(SAVE_REQUEST, name.encode("ascii") + MEMBER_DELIM + text.replace("\\n", "\n").encode("ascii"))
        elif cmd == "savefile":
            with open(rest, "rb") as f:
                self.send(SAVE_REQUEST, os.path.basename(rest).encode("ascii") + MEMBER_DELIM + f.read())
        elif cmd == "data":
            self.send(DATA_LINE, rest.encode("ascii"))
        elif cmd == "ack":
            self.send(ACK, rest.encode("ascii"))
        elif cmd == "send":
            mtype, _, text = rest.partition(" ")
            self.send(int(mtype), text.encode("ascii"))
        elif cmd == "count":
            self.count = int(rest)
        elif cmd in ("mute", "unmute"):
            self.mute = cmd == "mute"
        elif cmd == "sleep":
            time.sleep(float(rest))
        elif cmd == "quit":
            return False
        else:
            print("?? " + line, flush=True)
        return True


def serve(fd_read, write, frame, commands):
    """Runs the link until it closes (False) or quit is given (True)."""
    dev = Device(frame, write)
    for c in commands:
        if not dev.command(c):
            return True
    buf, stdin_open = b"", True
    while True:
        fds = [fd_read] + ([sys.stdin] if stdin_open else [])
        ready = select.select(fds, [], [], 0.5)[0]
        if fd_read in ready:
            data = os.read(fd_read, 65536) if isinstance(fd_read, int) else fd_read.recv(65536)
            if not data:
                return False
            msgs, buf = frame.decode(buf + data)
            for mtype, payload in msgs:
                dev.received(mtype, payload)
        if sys.stdin in ready:
            line = sys.stdin.readline()
            if not line:
                stdin_open = False
            elif not dev.command(line.strip()):
                return True


def main(argv):
    if len(argv) < 3 or argv[1] not in ("--tcp", "--serial"):
        print(__doc__)
        return 2
    commands = argv[3:]
    if argv[1] == "--tcp":
        server = socket.socket()
        server.setsockopt(socket.SOL_SOCKET, socket.SO_REUSEADDR, 1)
        server.bind(("127.0.0.1", int(argv[2])))
        server.listen(1)
        print("listening on 127.0.0.1:%s" % argv[2], flush=True)
        while True:
            conn, addr = server.accept()
            print("connected: %s:%d" % addr, flush=True)
            done = serve(conn, conn.sendall, TcpFrame, commands)
            conn.close()
            print("disconnected", flush=True)
            if done:
                return 0
            commands = []
    fd = os.open(argv[2], os.O_RDWR | os.O_NOCTTY)
    tty.setraw(fd)
    print("serial line " + argv[2], flush=True)
    serve(fd, lambda b: os.write(fd, b), SerialFrame, commands)
    return 0


if __name__ == "__main__":
    sys.exit(main(sys.argv))
