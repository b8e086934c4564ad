#!/usr/bin/env bash
# Builds and starts the recorder in its output folder (which holds its data files); uses Xvfb when there is no display.
set -e
cd "$(dirname "$0")"
dotnet build 002_TReX/TReXRec.csproj -nologo -v q
cd 002_TReX/bin/Debug/net48
if [ -n "${DISPLAY:-}" ]; then exec mono TReXRec.exe; else exec xvfb-run -a mono TReXRec.exe; fi
