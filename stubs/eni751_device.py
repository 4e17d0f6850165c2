#!/usr/bin/env python3
"""Stand-in for the ENI-751 three-channel measuring device (no device is attached here).

A Modbus RTU slave on a pseudo-terminal whose slave side is linked at a /dev/ttyUSB* path,
so that SerialPort.GetPortNames() lists it. Holding registers 0..16: 0-2 channel values
(raw 0..25000, uA), 4-6 averaging, 8-10 measuring interval, 12 address, 13 baud code (0..6),
16 channel states (two bits a channel: 0 normal, 1 below 4 mA, 2 above 20 mA); 3, 7, 11, 14
and 15 read as 0. Function 03 reads, 06 writes 4-6, 8-10, 12, 13 (else exception 02, a value
out of range exception 03), any other function exception 01. A frame with a bad CRC, another
address or a line speed other than the device's own baud rate gets no answer.

Usage: eni751_device.py [LINK_PATH] [ADDRESS]   (defaults: /dev/ttyUSB0 1)
"""
import math
import os
import select
import signal
import sys
import termios
import time
import tty

BAUD_RATES = [2400, 4800, 9600, 19200, 38400, 57600, 115200]
# Writable registers and the values each accepts.
WRITABLE = {4: (1, 255), 5: (1, 255), 6: (1, 255), 8: (1, 255), 9: (1, 255), 10: (1, 255),
            12: (1, 255), 13: (0, 6)}


def crc16(data):
    """Modbus CRC-16 (polynomial 0xA001 reflected, start 0xFFFF), low byte first."""
    crc = 0xFFFF
    for byte in data:
        crc ^= byte
        for _ in range(8):
            crc = (crc >> 1) ^ 0xA001 if crc & 1 else crc >> 1
    return bytes([crc & 0xFF, crc >> 8])


class Device:
    def __init__(self, address):
        self.registers = [0] * 17
        self.registers[4:7] = [1, 1, 1]
        self.registers[8:11] = [1, 1, 1]
        self.registers[12] = address
        self.registers[13] = 3
        self.start = time.monotonic()

    def measure(self):
        """Three sine signals 0.5..24.5 mA, a third of a period apart, crossing 4 and 20 mA."""
        t = time.monotonic() - self.start
        states = 0
        for channel in range(3):
            value = int(12500 + 12000 * math.sin(2 * math.pi * (t / 30 + channel / 3)))
            self.registers[channel] = value
            state = 1 if value < 4000 else 2 if value > 20000 else 0
            states |= state << (2 * channel)
        self.registers[16] = states

    def exception(self, function, code):
        return bytes([self.registers[12], function | 0x80, code])

    def answer(self, frame):
        """The reply to one request frame, or None where a device stays silent."""
        if len(frame) < 4 or crc16(frame[:-2]) != frame[-2:] or frame[0] != self.registers[12]:
            return None
        function = frame[1]
        if function == 0x03 and len(frame) == 8:
            start = int.from_bytes(frame[2:4], "big")
            count = int.from_bytes(frame[4:6], "big")
            if count < 1 or start + count > len(self.registers):
                body = self.exception(function, 0x02)
            else:
                self.measure()
                body = bytes([self.registers[12], function, 2 * count]) + b"".join(
                    r.to_bytes(2, "big") for r in self.registers[start:start + count])
        elif function == 0x06 and len(frame) == 8:
            register = int.from_bytes(frame[2:4], "big")
            value = int.from_bytes(frame[4:6], "big")
            if register not in WRITABLE:
                body = self.exception(function, 0x02)
            elif not WRITABLE[register][0] <= value <= WRITABLE[register][1]:
                body = self.exception(function, 0x03)
            else:
                # The echo goes out from the old address and at the old rate; then the new holds.
                body = frame[:6]
                self.registers[register] = value
        else:
            body = self.exception(function, 0x01)
        return body + crc16(body)


def line_speed(fd):
    speed = termios.tcgetattr(fd)[5]
    for rate in BAUD_RATES:
        if getattr(termios, "B%d" % rate) == speed:
            return rate
    return 0


def main():
    link = sys.argv[1] if len(sys.argv) > 1 else "/dev/ttyUSB0"
    device = Device(int(sys.argv[2]) if len(sys.argv) > 2 else 1)
    master, slave = os.openpty()
    tty.setraw(slave)
    attributes = termios.tcgetattr(slave)
    attributes[4] = attributes[5] = termios.B19200
    termios.tcsetattr(slave, termios.TCSANOW, attributes)
    if os.path.lexists(link):
        os.remove(link)
    os.symlink(os.ttyname(slave), link)
    signal.signal(signal.SIGTERM, lambda *_: sys.exit(0))
    try:
        frame = b""
        while True:
            # A frame ends with a pause on the line; the program writes each request at once.
            ready, _, _ = select.select([master], [], [], 0.005 if frame else None)
            if ready:
                frame += os.read(master, 256)
                continue
            reply = None
            if line_speed(slave) == BAUD_RATES[device.registers[13]]:
                reply = device.answer(frame)
            frame = b""
            if reply:
                os.write(master, reply)
    finally:
        os.remove(link)


if __name__ == "__main__":
    main()
