#!/usr/bin/env python3
"""Simulated LP800 loop driver: a stand-in for the LP800 hardware and the devices on its loop.

It opens a pseudo-terminal, links its slave side to --link (for example /dev/ttyUSB-lp800) and
speaks the LP800's side of the single-byte protocol that Lorletor.LP800Base implements:
handshake ACKs, set loop type, pre-address (all or a range), soft address, read addresses again,
analogue values, test LEDs, dual-address flags and removing addresses.

The loop comes from the arguments, one device per argument in loop order:
    TYPE[:AV0[:AV1]]       type ID and analogue values (decimal or 0x..), e.g. 1:25 4:16
    --dual N               the device at loop position N (1-based) reports a dual address
    --original             original hardware: no loop-type command (0x63 gets a NACK)
Example:
    python3 stubs/lp800sim.py --link /tmp/lp800 1:25 2:30 4:16 --dual 2
"""
import argparse
import os
import signal
import sys
import tty

ACK, NACK = 0x0A, 0x64
SEND_AV, RESET_DUAL, REQ_SOFT, SEND_SOFT = 0x46, 0x62, 0x4C, 0x50
DELETE, REQ_ADDR, SEND_ADDR = 0x41, 0x56, 0x57
REQ_RANGE, SEND_RANGE, LED_ON, LED_OFF, SET_LOOP = 0x60, 0x61, 0x58, 0x59, 0x63


class Loop:
    def __init__(self, devices, dual, original):
        self.devices = devices          # [(type, av0, av1)] in loop order
        self.dual = set(dual)           # loop positions flagged as dual addressed
        self.original = original
        self.addressed = 0              # the first `addressed` devices hold addresses 1..n
        self.lighting = False
        self.leds = set()
        self.param_for = None           # command whose parameter byte comes next
        self.swallow_ack = False        # the host ACKs each table or value header once

    def table(self, header):
        """Header, then each addressed device as count, address, type, 0, 0."""
        n = self.addressed
        if n == 0:
            self.swallow_ack = True
            return bytes([NACK])
        out = [header]
        for i in range(n):
            t = self.devices[i][0]
            if 0x20 <= t <= 0x23:       # the host maps 0x1C-0x1F to 0x20-0x23
                t -= 4
            out += [n, i + 1, t, 0, 0]
        self.swallow_ack = True
        return bytes(out)

    def values(self):
        if self.addressed == 0:
            return bytes([ACK])
        out = [SEND_AV]
        for i in range(self.addressed):
            t, av0, av1 = self.devices[i]
            out += [i + 1, av0] + ([av1] if self.lighting else []) + [1 if i + 1 in self.dual else 0]
        self.swallow_ack = True
        return bytes(out)

    def receive(self, b):
        """Returns the reply to one byte from the host."""
        if self.param_for is not None:
            cmd, self.param_for = self.param_for, None
            if cmd == SET_LOOP:
                if b not in (0, 1):
                    return bytes([NACK])
                self.lighting = (b == 0)
            elif cmd == REQ_RANGE:
                self.addressed = min(b, len(self.devices))
            elif cmd == LED_ON:
                self.leds.add(b)
            elif cmd == LED_OFF:
                self.leds.discard(b)
            return bytes([ACK])
        if b == ACK:
            if self.swallow_ack:
                self.swallow_ack = False
                return b''
            return bytes([ACK])
        self.swallow_ack = False
        if b in (LED_ON, LED_OFF, REQ_RANGE) or (b == SET_LOOP and not self.original):
            self.param_for = b
            return bytes([ACK])
        if b in (REQ_ADDR, REQ_SOFT):
            self.addressed = len(self.devices)
            return bytes([ACK])
        if b in (SEND_ADDR, SEND_SOFT, SEND_RANGE):
            return self.table(b)
        if b == SEND_AV:
            return self.values()
        if b == DELETE:
            self.addressed = 0
            self.leds.clear()
            return bytes([ACK])
        if b == RESET_DUAL:
            self.dual.clear()
            return bytes([ACK])
        return bytes([NACK])


def device(spec):
    vals = [int(v, 0) for v in spec.split(':')]
    if not 1 <= len(vals) <= 3 or any(not 0 <= v <= 255 for v in vals):
        raise argparse.ArgumentTypeError('device is TYPE[:AV0[:AV1]], each 0-255: %s' % spec)
    return tuple((vals + [0, 0])[:3])


def main():
    p = argparse.ArgumentParser(description='Simulated LP800 loop driver on a pseudo-terminal.')
    p.add_argument('--link', required=True, help='path of the symlink to the pty to create')
    p.add_argument('--dual', type=int, action='append', default=[], help='dual-addressed loop position')
    p.add_argument('--original', action='store_true', help='original hardware (no loop-type command)')
    p.add_argument('devices', nargs='*', type=device, help='TYPE[:AV0[:AV1]] per device, in loop order')
    a = p.parse_args()
    loop = Loop(a.devices, a.dual, a.original)

    master, slave = os.openpty()        # slave stays open here, so the host may reopen it
    tty.setraw(slave)
    if os.path.lexists(a.link):
        os.remove(a.link)
    os.symlink(os.ttyname(slave), a.link)

    def stop(*_):
        if os.path.islink(a.link):
            os.remove(a.link)
        sys.exit(0)
    signal.signal(signal.SIGTERM, stop)
    signal.signal(signal.SIGINT, stop)
    print('LP800 simulator on %s (%s), %d devices' % (a.link, os.ttyname(slave), len(a.devices)), flush=True)
    while True:
        data = os.read(master, 1)
        if data:
            reply = loop.receive(data[0])
            if reply:
                os.write(master, reply)


if __name__ == '__main__':
    main()
