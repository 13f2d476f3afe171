#!/usr/bin/env python3
"""Simulated EasiCheck emergency-lighting panel: a plain stand-in for the real panel on the other
end of the serial line, speaking the panel's side of the configuration transfer that
005 (Lorletor.SI.EasiCheckTrans, ECTransfer.cs/Retrieve.cs) implements: frames
ff fc tag data number checksum ff fd, runs of ff sent as ff ff n, acks ff fb checksum.
It opens a pseudo-terminal and links its slave side to --link, for the program to open
(with the pty shim preloaded):

  python3 stubs/easichecksim.py --link /tmp/ttyUSB-easicheck download panel.txt

  download CONFIG  the panel sends the configuration in CONFIG (the PC's "download from panel")
  send OUT         the panel asks for a configuration (StartSend), acknowledges every packet and
                   writes what it received to OUT in the same format
  --repeat N       (download) sends packet N a second time with the same number, as after a lost ack

CONFIG holds one item a line, in the order the packets go out (lines starting '#' are
comments); the text field comes last and takes the rest of the line:
  panel address=0 inputmode=1 typeid=4 rfserial=0 rffreq=0 rfsystemid=0 rssical=0 freqcal=0 name=Site
  scael loop=1 address=1 zone=1 celltype=1 cells=4 power=120 typeid=1 rfserial=0 text=Exit
  slave loop=1 address=2 zone=1 current=300 ignorecurrent=0 typeid=2 text=Corridor
  test zone=0 time=2024-05-01T10:30 interval=1 mode=2 duration=30
"""
import argparse
import datetime
import os
import select
import sys
import time
import tty

END, START_SEND, GEN, SCAEL, TESTS, SLAVE = 0x00, 0x20, 0x21, 0x22, 0x23, 0x25
TEXT_KEYS = ("name", "text")


def log(msg):
    sys.stderr.write("easichecksim: %s\n" % msg)
    sys.stderr.flush()


class Line:
    """The panel's end of a pseudo-terminal; the program opens the other end at the link."""

    def __init__(self, link):
        self.master, slave = os.openpty()
        tty.setraw(slave)
        name = os.ttyname(slave)
        os.close(slave)
        if os.path.lexists(link):
            os.remove(link)
        os.symlink(name, link)
        self.buf = b""

    def wait_open(self):
        """Blocks until the program opens the port (the master stops reporting a hang-up)."""
        p = select.poll()
        p.register(self.master, select.POLLHUP)
        while p.poll(100):
            time.sleep(0.05)
        time.sleep(0.3)

    def wait_closed(self, timeout):
        """Gives the program time to read the last bytes and close the port."""
        p = select.poll()
        p.register(self.master, select.POLLHUP)
        p.poll(timeout * 1000)

    def read(self, timeout):
        if not self.buf:
            if not select.select([self.master], [], [], timeout)[0]:
                raise TimeoutError()
            try:
                self.buf = os.read(self.master, 4096)
            except OSError:
                self.buf = b""
            if not self.buf:
                raise EOFError("the PC closed the port")
        b, self.buf = self.buf[0], self.buf[1:]
        return b

    def write(self, data):
        os.write(self.master, bytes(data))


def checksum(tag, data):
    return (0xFF - tag - sum(data)) & 0xFF


def encode(tag, payload, number):
    """ff fc tag, then payload, number and checksum with runs of ff sent as ff ff n, then ff fd."""
    body = list(payload) + [number, checksum(tag, list(payload) + [number])]
    out, run = [0xFF, 0xFC, tag], 0
    for b in body:
        if b == 0xFF:
            run += 1
            continue
        if run:
            out += [0xFF, 0xFF, run]
            run = 0
        out.append(b)
    if run:
        out += [0xFF, 0xFF, run]
    return out + [0xFF, 0xFD], body[-1]


def await_ack(line, timeout):
    """Returns the checksum of the next ff fb ack, or None if none comes in time."""
    deadline = time.time() + timeout
    state = 0
    while True:
        left = deadline - time.time()
        if left <= 0:
            return None
        try:
            b = line.read(left)
        except TimeoutError:
            return None
        if state == 1 and b == 0xFB:
            return line.read(1)
        state = 1 if b == 0xFF else 0


def send_packet(line, tag, payload, number, tries=10):
    """Sends a frame until the PC acknowledges it with the same checksum."""
    frame, cs = encode(tag, payload, number)
    for _ in range(tries):
        line.write(frame)
        if await_ack(line, 1.0) == cs:
            return
    raise SystemExit("no acknowledgement for packet %d (tag %02x)" % (number, tag))


def receive_frame(line, timeout):
    """Reads one frame as the PC's receiver does: returns (ack wanted, tag, data with number+cs)."""
    while line.read(timeout) != 0xFF:
        pass
    kind = line.read(timeout)
    if kind not in (0xFC, 0xFE):
        return None
    data = []
    while True:
        b = line.read(timeout)
        if b != 0xFF:
            data.append(b)
            continue
        b = line.read(timeout)
        if b == 0xFD:
            break
        if b == 0xFF:
            data += [0xFF] * line.read(timeout)
        elif b in (0xFC, 0xFE):
            kind, data = b, []
        else:
            data += [0xFF, b]
    if not data:
        return None
    return kind == 0xFC, data[0], data[1:]


def parse_config(path):
    items = []
    with open(path, encoding="ascii") as f:
        for raw in f:
            raw = raw.strip()
            if not raw or raw.startswith("#"):
                continue
            kind, _, rest = raw.partition(" ")
            fields = {}
            while rest:
                key, _, rest = rest.partition("=")
                key = key.strip()
                if key in TEXT_KEYS:
                    fields[key] = rest
                    break
                value, _, rest = rest.partition(" ")
                fields[key] = value
            items.append((kind, fields))
    return items


def text_bytes(text):
    raw = text.encode("ascii")[:32]
    return [32] + list(raw) + [0] * (32 - len(raw))


def le24(v):
    return [v & 0xFF, (v >> 8) & 0xFF, (v >> 16) & 0xFF]


def build_packets(items):
    """Packet payloads in input order; consecutive tests share one schedule packet."""
    devices = sum(1 for k, _ in items if k in ("scael", "slave"))
    tests = sum(1 for k, _ in items if k == "test")
    packets = []
    for kind, f in items:
        n = {k: int(v) for k, v in f.items() if k not in TEXT_KEYS and k != "time"}
        if kind == "panel":
            now = datetime.datetime.now()
            count = 1 + devices + tests
            payload = [0, count & 0xFF, count >> 8, 0, n.get("panels", 1),
                       now.year - 2000, now.month, now.day, now.hour, now.minute, now.second,
                       n["address"]] + text_bytes(f.get("name", ""))
            payload += [n["inputmode"], n["typeid"]] + le24(n["rfserial"])
            payload += [n["rffreq"], n["rfsystemid"], n["rssical"], n["freqcal"]]
            packets.append((GEN, payload))
        elif kind == "scael":
            payload = [n["loop"], n["address"], n["zone"], (n["celltype"] & 7) | ((n["cells"] & 15) << 4),
                       n["power"] // 10] + text_bytes(f.get("text", "")) + [n["typeid"]] + le24(n["rfserial"])
            packets.append((SCAEL, payload))
        elif kind == "slave":
            flags = 0x08 if n["ignorecurrent"] else 0
            payload = [n["loop"], n["address"], n["zone"], n["current"] & 0xFF,
                       ((n["current"] >> 8) & 3) | flags] + text_bytes(f.get("text", "")) + [n["typeid"]]
            packets.append((SLAVE, payload))
        elif kind == "test":
            t = datetime.datetime.strptime(f["time"], "%Y-%m-%dT%H:%M")
            test = [n["zone"] & 0x7F, t.year - 2000, t.month, t.day, t.hour, t.minute,
                    n["interval"] & 0xFF, ((n["interval"] >> 8) & 0x1F) | ((n["mode"] & 7) << 5), n["duration"]]
            if packets and packets[-1][0] == TESTS and packets[-1][1][0] < 28:
                packets[-1][1][0] += 1
                packets[-1][1].extend(test)
            else:
                packets.append((TESTS, [1] + test))
        else:
            raise SystemExit("unknown item %r" % kind)
    return packets + [(END, [])]


def download(line, config, repeat):
    number = 0
    for i, (tag, payload) in enumerate(build_packets(parse_config(config)), 1):
        number = (number + 1) & 0xFF
        send_packet(line, tag, payload, number)
        if i == repeat:
            send_packet(line, tag, payload, number)
    log("configuration sent")


def text_of(data, start):
    raw = bytes(data[start + 1:start + 1 + data[start]])
    return raw.split(b"\0", 1)[0].decode("ascii")


def decode(tag, d):
    """One received packet (payload only) as config lines."""
    if tag == GEN:
        log("general settings: %d packets, %d panels, clock 20%02d-%02d-%02d %02d:%02d:%02d"
            % ((d[1] | d[2] << 8, d[4]) + tuple(d[5:11])))
        return ["panel address=%d inputmode=%d typeid=%d rfserial=%d rffreq=%d rfsystemid=%d rssical=%d freqcal=%d name=%s"
                % (d[11], d[45], d[46], d[47] | d[48] << 8 | d[49] << 16, d[50], d[51], d[52], d[53], text_of(d, 12))]
    if tag == SCAEL:
        return ["scael loop=%d address=%d zone=%d celltype=%d cells=%d power=%d typeid=%d rfserial=%d text=%s"
                % (d[0], d[1], d[2], d[3] & 7, d[3] >> 4, d[4] * 10, d[38], d[39] | d[40] << 8 | d[41] << 16, text_of(d, 5))]
    if tag == SLAVE:
        return ["slave loop=%d address=%d zone=%d current=%d ignorecurrent=%d typeid=%d text=%s"
                % (d[0], d[1], d[2], d[3] | (d[4] & 3) << 8, 1 if d[4] & 0x08 else 0, d[38], text_of(d, 5))]
    if tag == TESTS:
        lines = []
        for k in range(d[0]):
            t = d[1 + 9 * k:10 + 9 * k]
            lines.append("test zone=%d time=20%02d-%02d-%02dT%02d:%02d interval=%d mode=%d duration=%d"
                         % (t[0], t[1], t[2], t[3], t[4], t[5], t[6] | (t[7] & 0x1F) << 8, t[7] >> 5, t[8]))
        return lines
    log("ignored packet with tag %02x" % tag)
    return []


def receive(line, out):
    # Ask for the configuration until the PC acknowledges.
    send_packet(line, START_SEND, [], 1)
    panel, rest, last = [], [], None
    while True:
        frame = receive_frame(line, 30)
        if frame is None:
            continue
        ack, tag, data = frame
        cs = checksum(tag, data[:-1])
        if ack:
            line.write([0xFF, 0xFB, cs])
        if len(data) < 2 or cs != data[-1] or (tag, data) == last:
            continue
        last = (tag, data)
        if tag == END:
            break
        lines = decode(tag, data[:-2])
        (panel if tag == GEN else rest).extend(lines)
    with open(out, "w", encoding="ascii") as f:
        f.write("".join(l + "\n" for l in panel + rest))
    log("configuration received into %s" % out)
    line.wait_closed(5)


def main():
    p = argparse.ArgumentParser(description="Simulated EasiCheck panel on a pseudo-terminal.")
    p.add_argument("--link", required=True, help="path of the symlink to the pty to create")
    p.add_argument("--repeat", type=int, default=0, help="download: send packet N twice")
    p.add_argument("mode", choices=("download", "send"))
    p.add_argument("file", help="download: configuration to send; send: where to write what arrives")
    a = p.parse_args()
    line = Line(a.link)
    log("waiting on %s" % a.link)
    try:
        line.wait_open()
        if a.mode == "download":
            download(line, a.file, a.repeat)
        else:
            receive(line, a.file)
    finally:
        if os.path.islink(a.link):
            os.remove(a.link)


if __name__ == "__main__":
    main()
