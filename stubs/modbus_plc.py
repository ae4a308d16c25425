#!/usr/bin/env python3
"""Modbus TCP PLC stand-in for GARSATEC: a device whose coils, discrete inputs, holding and input
registers are kept in memory, served on 127.0.0.1 by Debian's pymodbus (python3-pymodbus).
Usage: modbus_plc.py [port]   (default 5020)"""
import sys

from pymodbus.datastore import ModbusSequentialDataBlock, ModbusServerContext, ModbusSlaveContext
from pymodbus.server import StartTcpServer


def block():
    return ModbusSequentialDataBlock(0, [0] * 65536)


port = int(sys.argv[1]) if len(sys.argv) > 1 else 5020
store = ModbusSlaveContext(di=block(), co=block(), hr=block(), ir=block(), zero_mode=True)
StartTcpServer(context=ModbusServerContext(slaves=store, single=True), address=("127.0.0.1", port),
               allow_reuse_address=True)
