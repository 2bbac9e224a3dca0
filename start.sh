#!/usr/bin/env bash
# Starts the app on the Android stand-in against the local API server stand-in.
# The device reads commands from the terminal (tap, type, check, answer, scan, push, back, wait, quit).
set -euo pipefail
cd "$(dirname "$0")"
dotnet build Galnetro.sln -nologo -v q >/dev/null
port=${GALNETRO_PORT:-5080}
dotnet stubs/ApiServer/bin/Debug/net10.0/ApiServer.dll --urls "http://127.0.0.1:$port" >/dev/null 2>&1 &
server=$!
trap 'kill $server 2>/dev/null' EXIT
until (exec 3<>/dev/tcp/127.0.0.1/$port) 2>/dev/null; do sleep 0.2; done
export GALNETRO_API_URL=${GALNETRO_API_URL:-http://127.0.0.1:$port/}
export GALNETRO_API_STAGING_URL=${GALNETRO_API_STAGING_URL:-http://localhost:$port/}
export GALNETRO_DATA_DIR=${GALNETRO_DATA_DIR:-$PWD/data}
dotnet stubs/AndroidHost/bin/Debug/net10.0/AndroidHost.dll
