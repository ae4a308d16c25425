#!/usr/bin/env bash
# Starts the PLC stand-ins of stubs/ on 127.0.0.1, then the example host under Mono
# (on the desktop when DISPLAY is set, else under Xvfb). The stand-ins stop with it.
set -e
cd "$(dirname "$0")/.."
dotnet build -v q -nologo example/GARSATEC.Example.csproj
trap 'kill $(jobs -p) 2>/dev/null' EXIT
/usr/bin/python3 stubs/modbus_plc.py 5020 &
/usr/bin/python3 stubs/fins_plc.py 5600 &
cd example/bin/Debug/net48
export MONO_IOMAP=all
if [ -n "${DISPLAY:-}" ]; then mono GARSATEC.Example.exe; else xvfb-run -a mono GARSATEC.Example.exe; fi
