#!/usr/bin/env bash
# Builds and starts the recorder in its output folder (which holds its data files); uses Xvfb when there is no display.
set -e
cd "$(dirname "$0")"
dotnet build TReXRec/TReXRec.csproj -nologo -v q
cd TReXRec/bin/Debug/net48
if [ -n "${DISPLAY:-}" ]; then exec mono TReXRec.exe; else exec xvfb-run -a mono TReXRec.exe; fi
