#!/usr/bin/env bash
# Starts the PLC stand-ins of stubs/ on 127.0.0.1, then the example host under Mono
# (on the desktop when DISPLAY is set, else under Xvfb). The stand-ins stop with it.
set -e
cd "$(dirname "$0")/.."
dotnet build -v q -nologo example/GARSATEC.Example.csproj
trap 'kill $(jobs -p) 2>/dev/null' EXIT
/usr/bin/python3 stubs/modbus_plc.py 5020 &
/usr/bin/python3 stubs/s7_plc.py 5102 &
/usr/bin/python3 stubs/keyence_plc.py 5501 &
/usr/bin/python3 stubs/mewtocol_plc.py 5094 &
/usr/bin/python3 stubs/cip_plc.py 5818 &
(: </dev/tcp/127.0.0.1/1883) 2>/dev/null || { mosquitto -p 1883 & }
bash stubs/pdf_printer.sh
/usr/bin/python3 stubs/mc_plc.py 5030 3E &
/usr/bin/python3 stubs/mc_plc.py 5031 3E &
/usr/bin/python3 stubs/mc_plc.py 5032 1E &
/usr/bin/python3 stubs/fins_plc.py 5600 &
cd example/bin/Debug/net48
export MONO_IOMAP=all
if [ -n "${DISPLAY:-}" ]; then mono GARSATEC.Example.exe; else xvfb-run -a mono GARSATEC.Example.exe; fi
