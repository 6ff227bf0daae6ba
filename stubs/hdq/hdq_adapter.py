#!/usr/bin/env python3
"""Stand-in for the wired HDQ adapter with a rescue tool and a battery behind it.

A device that can't be had here. socat makes a pseudo-terminal pair and runs this script on one
end; the program opens the other end as the adapter's serial port (appSettings "HDQInterfacePort"):

    socat PTY,link=/tmp/hdq-adapter,raw,echo=0 \
        EXEC:"python3 stubs/hdq/hdq_adapter.py ToolDefinitions.json stubs/hdq/state.json",pty,raw,echo=0

It learns the request codes from the program's tool definitions file and answers the frames
ToolService sends from the state file: a read request [0x55, code] gets [0x55, code, value, CRC];
a command [0xAA, code, value, CRC] on a writable request stores the value and is answered like a
read. Extended requests travel with every DLE doubled and a DLE ETX footer. A tool that is not
"present" stays silent. Options "--corrupt NAME=COUNT" spoil the CRC of the next COUNT answers
for that request, to stand for a noisy line. It says "HDQ adapter stand-in ready" on stderr once it
answers.
"""
import json
import os
import sys

DLE, ETX = 0x10, 0x03
READ, COMMAND = 0x55, 0xAA


def crc8(data):
    crc = 0
    for b in data:
        crc ^= b
        for _ in range(8):
            crc = ((crc << 1) ^ 0x07 if crc & 0x80 else crc << 1) & 0xFF
    return crc


def escape(frame):
    out = bytearray()
    for b in frame:
        out.append(b)
        if b == DLE:
            out.append(DLE)
    return out + bytes([DLE, ETX])


class Adapter:
    def __init__(self, definitions_path, state_path, corrupt):
        with open(definitions_path) as f:
            tools = json.load(f)["Tools"]
        with open(state_path) as f:
            self.state = json.load(f)
        self.requests = {}  # code -> (tool name, descriptor)
        for tool in tools:
            for d in tool["knownrequests"]:
                self.requests[d["request"]] = (tool["name"], d)
        self.corrupt = corrupt
        self.event_index = 0

    def size(self, d):
        return d.get("responsesize", 5) - (5 if d.get("extended") else 3)

    def encode(self, tool, d):
        """The request's value as its data bytes: numbers MSB first, text as zero-padded ASCII,
        structured blocks from [offset, length, value] fields."""
        name, n = d["name"], self.size(d)
        if name == "ResetIterator":
            self.event_index = 0
            value = len(tool["errorlog"])
        elif name == "IterateEventLog":
            events = tool["errorlog"]
            value = events[self.event_index] if self.event_index < len(events) else []
            self.event_index += 1
        else:
            value = tool["values"][name]
        if isinstance(value, str):
            return value.encode("ascii")[:n].ljust(n, b"\0")
        if isinstance(value, list):
            data = bytearray(n)
            for offset, length, field in value:
                data[offset:offset + length] = (field & ((1 << 8 * length) - 1)).to_bytes(length, "big")
            return bytes(data)
        return (value & ((1 << 8 * n) - 1)).to_bytes(n, "big")

    def decode(self, tool, d, data):
        """Stores a written value in the form the state file holds it."""
        old = tool["values"].get(d["name"])
        if isinstance(old, str):
            tool["values"][d["name"]] = data.split(b"\0")[0].decode("ascii")
        else:
            value = int.from_bytes(data, "big")
            tool["values"][d["name"]] = value - (1 << 8 * len(data)) if value >> (8 * len(data) - 1) else value
        if d["name"] == "ResetErrorlog":
            tool["errorlog"] = []

    def answer(self, kind, code):
        tool_name, d = self.requests[code]
        tool = self.state[tool_name]
        frame = bytearray([kind, code]) + self.encode(tool, d)
        crc = crc8(frame)
        if self.corrupt.get(d["name"], 0) > 0:
            self.corrupt[d["name"]] -= 1
            crc ^= 0xFF
        frame.append(crc)
        return escape(frame) if d.get("extended") else frame

    def handle(self, read_byte):
        """Reads one frame and returns the answer, or None for silence."""
        kind = read_byte()
        if kind not in (READ, COMMAND):
            return None
        code = read_byte()
        if code not in self.requests:
            return None
        tool_name, d = self.requests[code]
        frame = bytes([kind, code]) + (self.read_command(read_byte, d) if kind == COMMAND else b"")
        if not self.state[tool_name].get("present"):
            return None
        if kind == READ:
            return self.answer(kind, code)
        if crc8(frame[:-1]) != frame[-1] or not d.get("writable"):
            return None
        self.decode(self.state[tool_name], d, frame[2:-1])
        return self.answer(kind, code)

    def read_command(self, read_byte, d):
        """The data and CRC of a command: a fixed count, or up to the DLE ETX footer."""
        if not d.get("extended"):
            return bytes(read_byte() for _ in range(self.size(d) + 1))
        body = bytearray()
        while True:
            b = read_byte()
            if b == DLE:
                b = read_byte()
                if b == ETX:
                    return bytes(body)
            body.append(b)


def main():
    args = [a for a in sys.argv[1:] if not a.startswith("--corrupt")]
    corrupt = {}
    for a in sys.argv[1:]:
        if a.startswith("--corrupt="):
            name, count = a[len("--corrupt="):].split("=")
            corrupt[name] = int(count)
    adapter = Adapter(args[0], args[1], corrupt)
    print("HDQ adapter stand-in ready", file=sys.stderr, flush=True)

    def read_byte():
        b = os.read(0, 1)
        if not b:
            sys.exit(0)
        return b[0]

    while True:
        reply = adapter.handle(read_byte)
        if reply:
            os.write(1, bytes(reply))


if __name__ == "__main__":
    main()
