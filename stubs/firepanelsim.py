#!/usr/bin/env python3
"""Simulated fire panel: stands in for a fire alarm panel's configuration port, which can't be
had here. It speaks the panel's side of the configuration transfer that 007 FireConfigTransfer
implements (38400 8N1, Mod8-checked blocks, result bytes OK/Fail/BadData/Resend, context offers
closed by a CRC-32) on a pseudo-terminal that it links at --link.

  download SITE  -- the PC retrieves: the panel sends the configuration of a fire panel from the
                    site file SITE (.xsi, or .zsi holding settings.xsi; --panel picks which).
  send OUT       -- the PC sends: the panel receives, acknowledges and checks each block, and
                    writes what it received into the site file OUT (.xsi).

It serves one transfer after another until stopped (--once: just one). --bad-checksum N spoils
the checksum of the N-th block (counting from the packet sizes) the first time it is sent.
Run it with the pty shim preloaded into the program, e.g.
  python3 stubs/firepanelsim.py --link /tmp/ttyFirePanel download site.xsi
"""
import argparse, os, select, signal, struct, sys, time, tty, uuid, zlib, zipfile
import xml.etree.ElementTree as ET

OK, FAIL, BADDATA, RESEND = 0x4D, 0x5D, 0x6D, 0x7D
SIZES = (33, 51, 60, 4, 8, 68, 11)  # zone, device, output, input, loop, panel, isolate
TIMEOUT = 5.0


class Abort(Exception):
    pass


class Timeout(Abort):
    pass


def mod8(data):
    return sum(data) & 0xFF


def text_bytes(text, enc, size):
    b = (text or '').encode(enc, 'replace')[:size - 1]
    return b + bytes(size - len(b))


def text_of(data, enc):
    return data.split(b'\0')[0].decode(enc, 'replace').strip()


class Port:
    """The panel's end of a pseudo-terminal; the program opens the other end at the link."""

    def __init__(self, link):
        self.master, slave = os.openpty()
        tty.setraw(slave)
        name = os.ttyname(slave)
        os.close(slave)
        if os.path.lexists(link):
            os.remove(link)
        os.symlink(name, link)
        self.crc = 0  # CRC-32 of the blocks accepted since the packet sizes

    def wait_open(self):
        """Blocks until the program opens the port (the master stops reporting a hang-up)."""
        p = select.poll()
        p.register(self.master, select.POLLHUP)
        while p.poll(100):
            time.sleep(0.05)
        time.sleep(0.3)  # let the program finish setting up its end

    def read(self, n, timeout=TIMEOUT):
        buf = b''
        end = time.time() + timeout
        while len(buf) < n:
            left = end - time.time()
            if left <= 0 or not select.select([self.master], [], [], left)[0]:
                raise Timeout('timed out waiting for the PC')
            try:
                chunk = os.read(self.master, n - len(buf))
            except OSError:
                chunk = b''
            if not chunk:
                raise Abort('the PC closed the port')
            buf += chunk
        return buf

    def write(self, data):
        os.write(self.master, bytes(data))

    def flush_in(self):
        while select.select([self.master], [], [], 0.2)[0]:
            try:
                if not os.read(self.master, 1024):
                    return
            except OSError:
                return


class Sender:
    """Sends blocks with their Mod8 until the PC answers OK; spoils one checksum on request."""

    def __init__(self, port, bad_block):
        self.port, self.bad_block, self.count = port, bad_block, 0

    def block(self, data):
        data = bytes(data)
        self.count += 1
        for attempt in range(10):
            cs = mod8(data)
            if self.count == self.bad_block and attempt == 0:
                cs ^= 0xFF
            self.port.write(data + bytes([cs]))
            r = self.port.read(1)[0]
            if r == OK:
                self.port.crc = zlib.crc32(data, self.port.crc)
                return
            if r != RESEND:
                raise Abort('the PC answered 0x%02X to block %d' % (r, self.count))
            print('resend: block %d' % self.count, flush=True)
        raise Abort('block %d never accepted' % self.count)

    def expect_ok(self, what):
        r = self.port.read(1)[0]
        if r != OK:
            raise Abort('the PC answered 0x%02X to %s' % (r, what))

    def context(self, ctx, packets):
        self.port.write([ctx, 0])
        self.expect_ok('context %d' % ctx)
        for pid, data in packets:
            self.port.write([pid, len(data)])
            self.expect_ok('packet %d/%d' % (ctx, pid))
            self.block(data)
        self.port.write([255, 0])


def recv_block(port, n):
    for attempt in range(10):
        data = port.read(n)
        if port.read(1)[0] == mod8(data):
            port.write([OK])
            port.crc = zlib.crc32(data, port.crc)
            return data
        print('resend: bad checksum', flush=True)
        port.flush_in()
        port.write([RESEND])
    port.write([FAIL])
    raise Abort('too many bad blocks')


def version_block(fw):
    v = bytes(fw[:3])
    return v + bytes([mod8(v)])


def read_pc_version(port):
    for attempt in range(10):
        v = port.read(4)
        if mod8(v[:3]) == v[3]:
            port.write([OK])
            return
        port.write([RESEND])
    raise Abort('bad version block from the PC')


# ---- the panel's side of a download (the PC retrieves) ----

def time_field(hms):
    h, m, s = hms
    return bytes([s, m, h, 1, 0, 1, 0])


def alloc_value(e):
    return (e['Panel'] + e['Loop'] + e['Address'] + e['Zone']) & 0xFF


def download(port, panel, fw, bad_block):
    enc = 'cp1252'
    # Handshake: repeat the version until the PC acknowledges it, then take the PC's version.
    while True:
        port.write(version_block(fw))
        try:
            if port.read(1, 1.0)[0] == OK:
                break
        except Timeout:
            pass
    read_pc_version(port)
    port.crc = 0
    s = Sender(port, bad_block)
    contexts = tuple(fw) >= (1, 70)
    s.block(struct.pack('<7H', *SIZES) + bytes([1 if contexts else 0, 0]))

    loops = sorted(panel['loops'], key=lambda l: l['Number'])
    a = bytearray(SIZES[5])
    a[0] = panel['Address']
    a[1:33] = text_bytes(panel['Text'], enc, 32)
    a[33], a[34] = len(panel['zones']), len(loops)
    a[35:42] = time_field(panel['DayStart'])
    a[42:49] = time_field(panel['NightStart'])
    a[49] = 1
    a[50] = panel['TypeID']
    a[51:58] = time_field((12, 0, 0))
    a[59:61] = struct.pack('<h', 1252)
    a[61:64] = struct.pack('<I', panel['RFSerial'])[:3]
    a[64:68] = bytes([panel['RFSystemID'], panel['RFSystemFreq'], panel['RFOffsetCalibrationFreq'],
                      panel['RFOffsetCalibrationRSSI']])
    s.block(a)

    for z in sorted(panel['zones'], key=lambda z: z['Number']):
        s.block(bytes([z['Number']]) + text_bytes(z['Text'], enc, SIZES[0] - 1))

    def isolated(i):
        return i['Trigger'] != 12 and i['alloc']

    for l in loops:
        devs = l['devices']
        s.block(bytes([l['Number'], len(devs)]) + struct.pack(
            '<3H', sum(len(d['inputs']) for d in devs),
            sum(1 for d in devs for i in d['inputs'] if isolated(i)),
            sum(len(d['outputs']) for d in devs)))
    for l in loops:
        for d in l['devices']:
            b = bytearray(SIZES[1])
            t = d['TypeID']
            if panel['TypeID'] != 10 and 32 <= t <= 35:
                t -= 4
            b[0:4] = bytes([d['Address'], (d['ZoneNumber'] - 1) & 0xFF, l['Number'], t])
            b[4] = (d['Volume'] & 0x0F) | ((d['Tone'] & 0x0F) << 4)
            b[5:37] = text_bytes(d['Text'], enc, 32)
            b[37] = d['ZoneAddress']
            b[38] = 1
            b[39:42] = struct.pack('<I', d['RFSerial'])[:3]
            b[42] = d['SourceAddress']
            if d['inputs'] and d['inputs'][0]['Trigger'] == 12:
                first = d['inputs'][0]
                b[43] = first['DelaySecs']
                for j, e in enumerate(first['alloc'][:7]):
                    b[44 + j] = e['Zone']
            s.block(b)
    for l in loops:
        for d in l['devices']:
            for i in d['inputs']:
                s.block([l['Number'], d['Address'], i['Number'],
                         (i['Trigger'] & 0x0F) | (0x10 if i['DayNight'] else 0) | (0x20 if i['NonLatching'] else 0)])
    for l in loops:
        for d in l['devices']:
            for i in d['inputs']:
                if isolated(i):
                    b = bytearray(SIZES[6])
                    b[0:3] = bytes([l['Number'], d['Address'], i['Number']])
                    for j, e in enumerate(i['alloc'][:8]):
                        b[3 + j] = alloc_value(e)
                    s.block(b)
    pulses = tuple(fw) < (3, 3, 51)
    for l in loops:
        for d in l['devices']:
            for o in d['outputs']:
                b = bytearray(SIZES[2])
                b[0:3] = bytes([l['Number'], d['Address'], o['Number']])
                stages = o['stages'][:3]
                b[3] = (max(len(stages), 1) - 1) << 6
                for j, st in enumerate(stages):
                    b[3 + 3 * j] |= ((1 if st['Continuous'] else 2) | (4 if st['DoubleKnock'] else 0) |
                                     (8 if st['Delay'] else 0) | (16 if st['DependencyTypeC'] else 0) |
                                     (32 if st['MCPOverride'] else 0))
                    b[4 + 3 * j] = (st['Trigger'] & 0x0F) | ((st['Delay'] & 0x0F) << 4)
                    if pulses:
                        b[5 + 3 * j] = (st['PulsingOffDuration'] & 0x0F) | ((st['PulsingOnDuration'] & 0x0F) << 4)
                    elif j == 0:
                        b[5] = (1 if o['T1T2Dependent'] else 0) | (2 if o['ExcludeFromEvac'] else 0)
                    for k, e in enumerate(st['alloc'][:16]):
                        b[12 + 16 * j + k] = alloc_value(e)
                s.block(b)

    pouts, pins = panel['outputs'], panel['inputs']
    s.block([len(pouts), len(pins)])
    for o in pouts:
        b = bytearray(19)
        b[0] = o['Type'] & 0xFF
        b[1] = ((1 if o['Continuous'] else 2) | (4 if o['DoubleKnock'] else 0) | (8 if o['Delay'] else 0) |
                (16 if o['DependencyTypeC'] else 0) | (32 if o['MCPOverride'] else 0))
        b[2] = (o['Trigger'] & 0x0F) | ((o['Delay'] & 0x0F) << 4)
        for j, e in enumerate(o['alloc'][:8]):
            if o['Trigger'] == 1:
                b[3 + 2 * j] = e['Zone']
            else:
                b[3 + 2 * j], b[4 + 2 * j] = e['Address'], e['Loop']
        s.block(b)
    for i in pins:
        b = bytearray(18)
        b[0], b[1] = i['Type'] & 0xFF, i['Trigger']
        for j, e in enumerate(i['alloc'][:8]):
            if i['Trigger'] == 5:
                b[2 + 2 * j], b[3 + 2 * j] = e['Address'], e['Loop']
            else:
                b[2 + 2 * j] = e['Zone']
        s.block(b)

    if not contexts:
        return
    if panel['groups']:
        s.context(5, [(1, bytes([g['Number']] + [v for e in g['alloc'] for v in (e['Panel'], e['Zone'])]))
                      for g in panel['groups']])
    s.context(6, [(1, bytes([panel['Address']]) + struct.pack('<H', panel['ZoneBaseAddress']))])
    for ctx in sorted(set(p['ContextID'] for p in panel['data'])):
        s.context(ctx, [(p['PacketID'], bytes(p['Data'])) for p in panel['data'] if p['ContextID'] == ctx])
    s.context(4, [(1, struct.pack('<I', port.crc))])
    port.write([255, 0])


# ---- the panel's side of a send (the PC sends) ----

def receive(port, fw):
    # Handshake: offer OK once (a repeat would put the PC's version reads out of step), wait for
    # the PC's OK, give the panel's version, then take the PC's.
    port.write([OK])
    while True:
        try:
            if port.read(1, 1.0)[0] == OK:
                break
        except Timeout:
            pass
    port.write(version_block(fw))
    r = port.read(1)[0]
    if r != OK:
        raise Abort('the PC answered 0x%02X to the version' % r)
    read_pc_version(port)
    port.crc = 0

    sz = struct.unpack('<7H', recv_block(port, 16)[:14])
    a = recv_block(port, sz[5])
    enc = 'cp%d' % struct.unpack('<h', a[59:61])[0]
    panel = new_panel()
    panel.update(Address=a[0], Text=text_of(a[1:33], enc), DayStart=(a[37], a[36], a[35]),
                 NightStart=(a[44], a[43], a[42]), TypeID=a[50], RFSerial=a[61] | a[62] << 8 | a[63] << 16,
                 RFSystemID=a[64], RFSystemFreq=a[65], RFOffsetCalibrationFreq=a[66],
                 RFOffsetCalibrationRSSI=a[67])
    for _ in range(a[33]):
        z = recv_block(port, sz[0])
        panel['zones'].append({'Number': z[0], 'Text': text_of(z[1:], enc)})
    counts = []
    for _ in range(a[34]):
        l = recv_block(port, sz[4])
        panel['loops'].append({'Number': l[0], 'devices': []})
        counts.append(struct.unpack('<B3H', l[1:8]))
    loops = {l['Number']: l for l in panel['loops']}
    devices = {}
    for _ in range(sum(c[0] for c in counts)):
        b = recv_block(port, sz[1])
        t = b[3] + 4 if 28 <= b[3] <= 31 and panel['TypeID'] != 10 else b[3]
        d = new_device(Address=b[0], ZoneNumber=b[1] + 1, TypeID=t, Volume=b[4] & 0x0F, Tone=b[4] >> 4,
                       Text=text_of(b[5:37], enc), ZoneAddress=b[37], SourceAddress=b[42],
                       RFSerial=(b[39] | b[40] << 8 | b[41] << 16) if b[38] & 1 else 0)
        d['cascade'] = b[43:51]
        loops[b[2]]['devices'].append(d)
        devices[(b[2], b[0])] = d
    for _ in range(sum(c[1] for c in counts)):
        b = recv_block(port, sz[3])
        d = devices[(b[0], b[1])]
        i = {'Number': b[2], 'Trigger': b[3] & 0x0F, 'DayNight': bool(b[3] & 0x10),
             'NonLatching': bool(b[3] & 0x20), 'DelaySecs': d['cascade'][0], 'alloc': []}
        if i['Trigger'] == 12:
            i['alloc'] = [entry(Zone=v) for v in d['cascade'][1:8] if v]
        d['inputs'].append(i)
    for _ in range(sum(c[2] for c in counts)):
        b = recv_block(port, sz[6])
        i = [i for i in devices[(b[0], b[1])]['inputs'] if i['Number'] == b[2]][0]
        i['alloc'] = [entry(Address=v) if i['Trigger'] == 5 else entry(Zone=v) for v in b[3:11] if v]
    pulses = tuple(fw) < (3, 3, 51)
    for _ in range(sum(c[3] for c in counts)):
        b = recv_block(port, sz[2])
        o = {'Number': b[2], 'T1T2Dependent': pulses or bool(b[5] & 1),
             'ExcludeFromEvac': not pulses and bool(b[5] & 2), 'stages': []}
        for j in range(min((b[3] >> 6) + 1, 3)):
            f, t = b[3 + 3 * j], b[4 + 3 * j]
            key = {4: 'Address', 1: 'Zone', 9: 'Zone', 2: 'Panel'}.get(t & 0x0F)
            o['stages'].append({
                'Continuous': bool(f & 1) or not f & 2, 'DoubleKnock': bool(f & 4), 'DependencyTypeC': bool(f & 16),
                'MCPOverride': bool(f & 32), 'Trigger': t & 0x0F, 'Delay': t >> 4,
                'PulsingOffDuration': b[5 + 3 * j] & 0x0F if pulses else 0,
                'PulsingOnDuration': b[5 + 3 * j] >> 4 if pulses else 0,
                'alloc': [entry(**({key: v} if key else {})) for v in b[12 + 16 * j:28 + 16 * j] if v not in (0, 255)]})
        devices[(b[0], b[1])]['outputs'].append(o)
    if tuple(fw) < (1, 70):
        return panel

    while True:
        ctx = port.read(2)[0]
        if ctx == 255:
            return panel
        port.write([OK])
        while True:
            pid, size = port.read(2)
            if pid == 255:
                break
            port.write([OK])
            crc = port.crc
            b = recv_block(port, size)
            if ctx == 1:
                o = {'Type': b[0], 'Continuous': bool(b[1] & 1), 'DoubleKnock': bool(b[1] & 4),
                     'DependencyTypeC': bool(b[1] & 16), 'MCPOverride': bool(b[1] & 32), 'Trigger': b[2] & 0x0F,
                     'Delay': b[2] >> 4, 'alloc': []}
                for j in range(8):
                    e = entry(Zone=b[3 + 2 * j]) if o['Trigger'] == 1 else entry(Address=b[3 + 2 * j], Loop=b[4 + 2 * j])
                    if e['Zone'] or e['Address']:
                        o['alloc'].append(e)
                panel['outputs'].append(o)
            elif ctx == 2:
                i = {'Type': b[0], 'Trigger': b[1], 'alloc': []}
                for j in range(8):
                    e = entry(Address=b[2 + 2 * j], Loop=b[3 + 2 * j]) if i['Trigger'] == 5 else entry(Zone=b[2 + 2 * j])
                    if e['Zone'] or e['Address']:
                        i['alloc'].append(e)
                panel['inputs'].append(i)
            elif ctx == 4:
                if struct.unpack('<I', b)[0] != crc:
                    raise Abort('CRC-32 mismatch: the PC sent %08X, the panel totalled %08X'
                                 % (struct.unpack('<I', b)[0], crc))
                print('crc: ok', flush=True)
            elif ctx == 5:
                panel['groups'].append({'Number': b[0], 'alloc': [entry(Panel=b[k], Zone=b[k + 1])
                                                                   for k in range(1, len(b), 2)]})
            elif ctx == 6:
                if b[0] == panel['Address']:
                    panel['ZoneBaseAddress'] = b[1] | b[2] << 8
            elif 7 <= ctx <= 9:
                panel['data'].append({'ContextID': ctx, 'PacketID': pid, 'Data': list(b)})


# ---- the panel model and the site file ----

def entry(**kw):
    e = {'Panel': 0, 'Loop': 0, 'Address': 0, 'Zone': 0}
    e.update(kw)
    return e


def new_panel():
    return {'Address': 1, 'Text': '', 'TypeID': 0, 'DayStart': (0, 0, 0), 'NightStart': (0, 0, 0),
            'RFSerial': 0, 'RFSystemID': 0, 'RFSystemFreq': 0, 'RFOffsetCalibrationFreq': 0,
            'RFOffsetCalibrationRSSI': 0, 'ZoneBaseAddress': 0, 'zones': [], 'loops': [], 'outputs': [],
            'inputs': [], 'groups': [], 'data': []}


def new_device(**kw):
    d = {'Address': 0, 'ZoneNumber': 1, 'TypeID': 0, 'Text': '', 'Volume': 0, 'Tone': 0, 'ZoneAddress': 0,
         'RFSerial': 0, 'SourceAddress': 0, 'inputs': [], 'outputs': []}
    d.update(kw)
    return d



def load_site(path, index):
    """Reads the index-th fire panel of a site file (.xsi, or .zsi holding the .xsi)."""
    if zipfile.is_zipfile(path):
        with zipfile.ZipFile(path) as z:
            root = ET.fromstring(z.read([n for n in z.namelist() if n.endswith('.xsi')][0]))
    else:
        root = ET.parse(path).getroot()
    el = root.findall('./FireSites/FireSite/Panels/FirePanel')[index]

    def num(e, tag):
        c = e.find(tag)
        return int(c.text) if c is not None and c.text else 0

    def flag(e, tag):
        c = e.find(tag)
        return c is not None and c.text == 'true'

    def txt(e, tag):
        c = e.find(tag)
        return (c.text or '') if c is not None else ''

    def allocs(e):
        return [entry(**{k: num(a, k) for k in ('Panel', 'Loop', 'Address', 'Zone')})
                for a in e.findall('./Allocated/AllocatedEntry')]

    panel = new_panel()
    for k in ('Address', 'TypeID', 'RFSerial', 'RFSystemID', 'RFSystemFreq', 'RFOffsetCalibrationFreq',
              'RFOffsetCalibrationRSSI', 'ZoneBaseAddress'):
        panel[k] = num(el, k)
    panel['Text'] = txt(el, 'Text')
    panel['zones'] = [{'Number': num(z, 'Number'), 'Text': txt(z, 'Text')} for z in el.findall('./Zones/FireZone')]
    for l in el.findall('./Loops/FireLoop'):
        loop = {'Number': num(l, 'Number'), 'devices': []}
        for d in l.findall('./Devices/FireDevice'):
            dev = new_device(**{k: num(d, k) for k in ('Address', 'ZoneNumber', 'TypeID', 'ZoneAddress', 'RFSerial',
                                                       'SourceAddress')})
            dev['Text'] = txt(d, 'Text')
            snd = d.find('Sounder')
            if snd is not None:
                dev['Volume'], dev['Tone'] = num(snd, 'Volume'), num(snd, 'Tone')
            dev['inputs'] = [{'Number': num(i, 'Number'), 'Trigger': num(i, 'Trigger'), 'DayNight': flag(i, 'DayNight'),
                              'NonLatching': flag(i, 'NonLatching'), 'DelaySecs': num(i, './Cascade/DelaySecs'),
                              'alloc': allocs(i)} for i in sorted(d.findall('./Inputs/FireInput'), key=lambda i: num(i, 'Number'))]
            for o in sorted(d.findall('./Outputs/FireOutput'), key=lambda o: num(o, 'Number')):
                stages = [{k: num(st, k) for k in ('Trigger', 'Delay', 'PulsingOffDuration', 'PulsingOnDuration')}
                          for st in o.findall('./Stages/FireOutputStage')][:max(num(o, 'StageCount'), 1)]
                for st, e in zip(stages, o.findall('./Stages/FireOutputStage')):
                    st.update({k: flag(e, k) for k in ('Continuous', 'DoubleKnock', 'MCPOverride', 'DependencyTypeC')})
                    st['alloc'] = allocs(e)
                dev['outputs'].append({'Number': num(o, 'Number'), 'T1T2Dependent': flag(o, 'T1T2Dependent'),
                                       'ExcludeFromEvac': flag(o, 'ExcludeFromEvac'), 'stages': stages})
            loop['devices'].append(dev)
        loop['devices'].sort(key=lambda d: d['Address'])
        panel['loops'].append(loop)
    for o in el.findall('./Outputs/FirePanelOutput'):
        if num(o, 'Type') < 256:  # UL outputs travel in their own contexts, not as panel outputs
            panel['outputs'].append(dict({k: num(o, k) for k in ('Type', 'Trigger', 'Delay')}, alloc=allocs(o),
                                         **{k: flag(o, k) for k in ('Continuous', 'DoubleKnock', 'MCPOverride',
                                                                    'DependencyTypeC')}))
    panel['inputs'] = [{'Type': num(i, 'Type'), 'Trigger': num(i, 'Trigger'), 'alloc': allocs(i)}
                       for i in el.findall('./Inputs/FirePanelInput')]
    panel['groups'] = [{'Number': num(g, 'Number'), 'alloc': allocs(g)}
                       for g in el.findall('./ZoneGroups/Groups/FireZoneGroup')]
    panel['data'] = [{'ContextID': num(d, 'ContextID'), 'PacketID': num(d, 'PacketID'),
                      'Data': [int(b.text) for b in d.findall('./Data/unsignedByte')]}
                     for d in el.findall('./Data/FirePanelData')]
    return panel


def save_site(path, panel):
    """Writes the received panel as the one fire panel of a site file the program can open."""
    def sub(parent, tag, value=None, ident=False):
        e = ET.SubElement(parent, tag)
        if ident:
            ET.SubElement(e, 'ID').text = str(uuid.uuid4())
        if value is not None:
            e.text = str(value).lower() if isinstance(value, bool) else str(value)
        return e

    def fields(e, d, keys):
        for k in keys:
            sub(e, k, d[k])

    def allocs(e, items):
        a = sub(e, 'Allocated')
        for x in items:
            fields(sub(a, 'AllocatedEntry'), x, ('Panel', 'Loop', 'Address', 'Zone'))

    root = ET.Element('SISettings')
    ET.SubElement(root, 'ID').text = str(uuid.uuid4())
    site = sub(sub(root, 'FireSites'), 'FireSite', ident=True)
    sub(site, 'Name', 'Received from the PC')
    p = sub(sub(site, 'Panels'), 'FirePanel', ident=True)
    fields(p, panel, ('Address', 'TypeID', 'Text'))
    loops = sub(p, 'Loops')
    for l in panel['loops']:
        le = sub(loops, 'FireLoop', ident=True)
        sub(le, 'Number', l['Number'])
        devs = sub(le, 'Devices')
        for d in l['devices']:
            de = sub(devs, 'FireDevice', ident=True)
            fields(de, d, ('Address', 'TypeID', 'ZoneNumber', 'Text', 'RFSerial', 'SourceAddress', 'ZoneAddress'))
            if d['Volume'] or d['Tone']:
                fields(sub(de, 'Sounder', ident=True), d, ('Tone', 'Volume'))
            ins = sub(de, 'Inputs')
            for i in d['inputs']:
                ie = sub(ins, 'FireInput', ident=True)
                fields(ie, i, ('Trigger', 'NonLatching', 'DayNight'))
                allocs(ie, i['alloc'])
                sub(ie, 'Number', i['Number'])
                sub(sub(ie, 'Cascade', ident=True), 'DelaySecs', i['DelaySecs'])
            outs = sub(de, 'Outputs')
            for o in d['outputs']:
                oe = sub(outs, 'FireOutput', ident=True)
                sub(oe, 'StageCount', len(o['stages']))
                fields(oe, o, ('T1T2Dependent', 'ExcludeFromEvac'))
                stages = sub(oe, 'Stages')
                for n, st in enumerate(o['stages'], 1):
                    se = sub(stages, 'FireOutputStage')
                    fields(se, st, ('Trigger', 'Continuous', 'DoubleKnock', 'Delay', 'MCPOverride', 'DependencyTypeC'))
                    allocs(se, st['alloc'])
                    sub(se, 'Number', n)
                    fields(se, st, ('PulsingOffDuration', 'PulsingOnDuration'))
                sub(oe, 'Number', o['Number'])
    zones = sub(p, 'Zones')
    for z in panel['zones']:
        fields(sub(zones, 'FireZone', ident=True), z, ('Number', 'Text'))
    outs = sub(p, 'Outputs')
    for o in panel['outputs']:
        oe = sub(outs, 'FirePanelOutput', ident=True)
        fields(oe, o, ('Type', 'Continuous', 'DoubleKnock', 'Trigger', 'Delay', 'DependencyTypeC'))
        allocs(oe, o['alloc'])
        sub(oe, 'MCPOverride', o['MCPOverride'])
    ins = sub(p, 'Inputs')
    for i in panel['inputs']:
        ie = sub(ins, 'FirePanelInput', ident=True)
        fields(ie, i, ('Type', 'Trigger'))
        allocs(ie, i['alloc'])
    fields(p, panel, ('ZoneBaseAddress', 'RFSerial', 'RFSystemFreq', 'RFSystemID', 'RFOffsetCalibrationRSSI',
                      'RFOffsetCalibrationFreq'))
    groups = sub(sub(p, 'ZoneGroups', ident=True), 'Groups')
    for g in panel['groups']:
        ge = sub(groups, 'FireZoneGroup', ident=True)
        sub(ge, 'Number', g['Number'])
        allocs(ge, g['alloc'])
    data = sub(p, 'Data')
    for d in panel['data']:
        de = sub(data, 'FirePanelData', ident=True)
        fields(de, d, ('ContextID', 'PacketID'))
        bytes_el = sub(de, 'Data')
        for b in d['Data']:
            sub(bytes_el, 'unsignedByte', b)
    sub(root, 'ECSites')
    ET.ElementTree(root).write(path, encoding='utf-8', xml_declaration=True)


def main():
    ap = argparse.ArgumentParser(description='Simulated fire panel on a pseudo-terminal.')
    ap.add_argument('--link', required=True, help='path of the port the program opens')
    ap.add_argument('--firmware', default='3.3.51', help='panel firmware version (default 3.3.51)')
    ap.add_argument('--once', action='store_true', help='serve one transfer, then exit')
    ap.add_argument('--panel', type=int, default=0, help='which fire panel of the site (0 = first)')
    ap.add_argument('--bad-checksum', type=int, default=0, metavar='N')
    ap.add_argument('mode', choices=('download', 'send'))
    ap.add_argument('file', help='site file to send (download) or to write (send)')
    args = ap.parse_args()
    fw = [int(x) for x in args.firmware.split('.')] + [0, 0]
    panel = load_site(args.file, args.panel) if args.mode == 'download' else None
    port = Port(args.link)
    signal.signal(signal.SIGTERM, lambda *a: sys.exit(0))  # so the link is removed
    print('ready', flush=True)
    try:
        while True:
            port.wait_open()
            try:
                if args.mode == 'download':
                    download(port, panel, fw, args.bad_checksum)
                else:
                    save_site(args.file, receive(port, fw))
                print('done', flush=True)
            except Abort as e:
                print('failed: %s' % e, flush=True)
            # wait for the program to close its end before serving the next transfer
            p = select.poll()
            p.register(port.master, select.POLLHUP)
            while not p.poll(200):
                port.flush_in()
            if args.once:
                break
    finally:
        os.remove(args.link)


if __name__ == '__main__':
    main()
